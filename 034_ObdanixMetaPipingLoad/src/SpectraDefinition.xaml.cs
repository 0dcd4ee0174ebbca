/*
 * Code-behind for a WPF dialog that edits a spectrum over several levels, each with X, Y and Z
 * curve grids. Almost every handler forwards to SpectraDefinitionViewModel, which the constructor
 * builds around this window and the model and then loads with the spectrum. The window itself only
 * adjusts column headers, grid visibility, tab headers and row labels. Database import goes
 * through SpecController, and Ok closes the dialog with a true result only when the view model's
 * Save succeeds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Dialog used to define the spectra of a seismic event.
    /// </summary>
    public partial class SpectraDefinition : Window
    {
        /// <summary>
        /// InitializeComponent runs first because the view model is handed this window, whose named
        /// controls are assigned only by that call. SetSpectrum must follow the view model's
        /// construction.
        /// </summary>
        public SpectraDefinition(IObdanixApplication aApplication, Model aModel, RSpectrum aSpectrum, SpecController aSpecController, ObdanixModule aModule)
        {
            InitializeComponent();
            application = aApplication;
            specController = aSpecController;
            viewModel = new SpectraDefinitionViewModel(this, aModel);
            viewModel.SetSpectrum(aSpectrum);
        }

        private IObdanixApplication application;
        private SpectraDefinitionViewModel viewModel;
        private SpecController specController;

        private void tabLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes the newly selected tab index so the view model switches to that level; the
            // flag is passed as false.
            viewModel.UpdateLevel(tabLevel.SelectedIndex, false);
        }

        private void cbXAxis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 picks one header string and any other index picks the other. The same text
            // goes to the first column of all three curve grids so they stay labelled alike.
            string header = cbXAxis.SelectedIndex == 0
                ? StateIdentifierWorker.HiddenString(760)
                : StateIdentifierWorker.HiddenString(756);
            dgXCurve.Columns[0].Header = header;
            dgYCurve.Columns[0].Header = header;
            dgZCurve.Columns[0].Header = header;
        }

        private void rbCurve_Checked(object sender, RoutedEventArgs e)
        {
            // The Y buttons are handled apart from the rest. rbY shows the Y curve and F12 grids,
            // and rbY_X hides them. In the else branch only rbZ shows the Z grids, and any other
            // sender hides them. Each branch touches only its own pair, so checking rbY leaves the
            // Z grids as they were.
            if (sender == rbY || sender == rbY_X)
            {
                Visibility visibility = sender == rbY ? Visibility.Visible : Visibility.Hidden;
                dgYCurve.Visibility = visibility;
                dgF12Y.Visibility = visibility;
            }
            else
            {
                Visibility visibility = sender == rbZ ? Visibility.Visible : Visibility.Hidden;
                dgZCurve.Visibility = visibility;
                dgF12Z.Visibility = visibility;
            }
        }

        private void dgCurve_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }

        private void dgXCurveHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WPFUtils.SwitchDatagridSelectionMode(dgXCurve);
        }

        private void dgYCurveHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WPFUtils.SwitchDatagridSelectionMode(dgYCurve);
        }

        private void dgZCurveHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WPFUtils.SwitchDatagridSelectionMode(dgZCurve);
        }

        private void dgCurve_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers count from one: the row at index 0 is labelled "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// Renames the selected level tab to a fixed prefix followed by the typed text, so a tab
        /// must be selected.
        /// </summary>
        private void txtLevelNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TabItem)tabLevel.SelectedItem).Header = StateIdentifierWorker.HiddenString(764) + txtLevelNumber.Text;
        }

        private void AddLevel_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddLevel();
        }

        private void RemoveLevel_Click(object sender, RoutedEventArgs e)
        {
            viewModel.RemoveLevel();
        }

        private void listSpectra_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.ViewCurves();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // When Save returns false, the dialog stays open with no result set.
            if (viewModel.Save())
            {
                DialogResult = true;
                Close();
            }
        }

        private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs, such as combo boxes and
            // grids. Only events whose source is a TabControl reach ChangeTabMain.
            if (!(e.Source is TabControl))
            {
                return;
            }
            viewModel.ChangeTabMain(tabMain.SelectedIndex);
        }

        private void DatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            double levelDX = 0;
            double levelDY = 0;
            double levelDZ = 0;
            UNITSYSTEM unitSystem = default(UNITSYSTEM);
            // Results come back through out parameters. A null damping means nothing was picked,
            // and the current level is left unchanged.
            SpectrumDamping spectrumDamping = specController.SelectDatabaseSpectrum(out levelDX, out levelDY, out levelDZ, out unitSystem);
            if (spectrumDamping == null)
            {
                return;
            }
            viewModel.FillCurrentLevelWithSpectrumDamping(spectrumDamping, levelDX, levelDY, levelDZ, unitSystem);
        }

        private void InsertRowAbove_Click(object sender, RoutedEventArgs e)
        {
            // The context menu's PlacementTarget is the grid it was opened on, so this handler and
            // the three below it serve the X, Y and Z grids alike.
            DataGrid dataGrid = ((ContextMenu)(sender as MenuItem).Parent).PlacementTarget as DataGrid;
            viewModel.InsertRowAbove(dataGrid);
        }

        private void InsertRowBelow_Click(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = ((ContextMenu)(sender as MenuItem).Parent).PlacementTarget as DataGrid;
            viewModel.InsertRowBelow(dataGrid);
        }

        private void DeleteRow_Click(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = ((ContextMenu)(sender as MenuItem).Parent).PlacementTarget as DataGrid;
            viewModel.DeleteRow(dataGrid);
        }

        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = ((ContextMenu)(sender as MenuItem).Parent).PlacementTarget as DataGrid;
            viewModel.PasteDataFromClipboard(dataGrid);
        }

        private void dgXCurve_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            // Each grid's items-changed event is forwarded together with its own grid, so the
            // three handlers differ only in their target.
            WPFUtils.ItemContainerGenerator_ItemsChanged(sender, e, dgXCurve);
        }

        private void dgYCurve_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            WPFUtils.ItemContainerGenerator_ItemsChanged(sender, e, dgYCurve);
        }

        private void dgZCurve_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            WPFUtils.ItemContainerGenerator_ItemsChanged(sender, e, dgZCurve);
        }
    }
}
