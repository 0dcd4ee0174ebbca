/*
 * Hosts a node page and an element page, both built on the same GridViewModel and force-active
 * callback, and shows each in its own frame. Translation, refresh and selection-change calls are
 * passed on to both pages in turn. A tab switch clears the shared selection, sets the selection
 * type to match the tab, and redraws the scene.
 */
using System.Windows.Controls;
using Obdanix.MetaPiping.Selection;

namespace Obdanix.MetaStructure.GridEditor
{
    public partial class GridEditorPage : Page
    {
        private readonly GridViewModel gridViewModel;
        private readonly NodePage nodePage;
        private readonly ElementPage elementPage;

        public GridEditorPage(GridViewModel aGridViewModel, System.Action aForceActiveMethod)
        {
            InitializeComponent();

            gridViewModel = aGridViewModel;

            nodePage = new NodePage(aGridViewModel, aForceActiveMethod);
            elementPage = new ElementPage(aGridViewModel, aForceActiveMethod);
            // The frames come from the XAML, so navigation is only possible after
            // InitializeComponent has run.
            NodeFrame.NavigationService.Navigate(nodePage);
            ElementFrame.NavigationService.Navigate(elementPage);
        }

        public void TranslateAll()
        {
            nodePage.TranslateAll();
            elementPage.TranslateAll();
        }

        public void Refresh()
        {
            var lStopwatch = System.Diagnostics.Stopwatch.StartNew();
            nodePage.Refresh();
            nodePage.RefreshHeader();
            elementPage.Refresh();
            elementPage.RefreshHeader();
            lStopwatch.Stop();
        }

        private void OnChangeTab(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles up from selectors inside the
            // tabs, so only a TabControl's own change is handled here.
            if (!(e.Source is TabControl))
                return;

            gridViewModel.SelectedElement = null;
            gridViewModel.SelectedNode = null;

            object lSelectedTab = (sender as TabControl)?.SelectedItem;
            // If neither tab matches, the selection type is left as it was, but the selection is
            // still cleared and the scene redrawn.
            if (lSelectedTab == NodeTab)
            {
                gridViewModel.selectionController.SetSelectionType(SelectionType.Node);
            }
            else if (lSelectedTab == ElementTab)
            {
                gridViewModel.selectionController.SetSelectionType(SelectionType.Element);
            }

            gridViewModel.drawController.UncolorList();
            gridViewModel.drawController.InvalidateScene(false);
        }

        public void SelectionChanged()
        {
            nodePage.SelectionChanged();
            elementPage.SelectionChanged();
        }
    }
}
