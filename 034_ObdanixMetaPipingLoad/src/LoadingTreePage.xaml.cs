/*
 * Shows the load model's cases as a two-level tree: one row for each entry of a ribbon category
 * menu, and under it one row for each case in the matching model list, with add, delete and insert
 * buttons and drag-and-drop reordering. Refresh rebuilds all rows from the menu items and the view
 * model. The tree then calls InitCaseText and InitCaseButton to fill each cell, and the click
 * handlers to act on its buttons. Case rows carry their case object, owning menu item, list index
 * and list in Tag to Tag4, which the edit, insert, delete and move handlers read back. Each
 * handler that edits the model sets freezeRefresh so that nested Refresh calls return at once,
 * then clears it and rebuilds once itself.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.SDK;
using Obdanix.Treeview;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Obdanix.MetaPiping.Specification.Specification;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaktionslogik für LoadingTreePage.xaml
    /// </summary>
    public partial class LoadingTreePage : Page
    {
        /// <summary>
        /// The view model supplies the case lists, the current category and case, and every edit
        /// command used below.
        /// </summary>
        public LoadingTreePage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            _ViewModel = aViewModel;
        }

        private LoadingViewModel _ViewModel;
        private RibbonMenuButton _CategoryMenuButton;
        /// <summary>
        /// m_IsRebuilding is true only while Refresh runs, and the button handlers return while it
        /// is set. m_FiredByViewModel holds Refresh's argument for the same span, so CloneConfig
        /// can skip selection changes made by the rebuild.
        /// </summary>
        private bool m_IsRebuilding, m_FiredByViewModel;
        /// <summary>
        /// Row that a drag starts from. CompareConfig and CloneConfig set it, and Refresh clears it
        /// because the rows it could point to are discarded.
        /// </summary>
        private ExtendedTreeviewItem dragSource;
        private bool isDragging;
        /// <summary>
        /// While true, Refresh returns without doing anything.
        /// </summary>
        private bool freezeRefresh;
        private bool inButtonAction;
        private double m_Record;

        /// <summary>
        /// Must be called before the first Refresh, because Refresh enumerates this button's items.
        /// </summary>
        public void InitializeLoadCategories(RibbonMenuButton aCategoryMenuButton)
        {
            _CategoryMenuButton = aCategoryMenuButton;
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// Lets outside code suspend Refresh, for example around a batch of view-model changes.
        /// </summary>
        public void SetFreezeRefresh(bool aValue)
        {
            freezeRefresh = aValue;
        }

        /// <summary>
        /// Rebuilds the whole tree from the category menu items. Expanded states are saved before
        /// the tree is cleared and restored afterwards. m_IsRebuilding marks the rebuild so that button
        /// clicks are ignored while it runs.
        /// </summary>
        public void Refresh(bool aFiredByLoadingViewModel = false)
        {
            // The rebuild runs only when StateIdentifierWorker.DefineInterpreter(104) returns true
            // and refresh is not frozen.
            if (!StateIdentifierWorker.DefineInterpreter(104))
                return;
            if (freezeRefresh)
                return;

            m_FiredByViewModel = aFiredByLoadingViewModel;
            m_IsRebuilding = true;
            // Expanded states are memorized before Clear drops the rows, and they are restored
            // after all rows are rebuilt.
            Treeview.MemorizeExpands();
            Treeview.Clear();
            dragSource = null;
            // Columns1 serves plain categories: a 300-wide label column plus two 20-wide columns.
            Treeview.Columns1[0].Width = 300;
            Treeview.Columns1.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 20));
            Treeview.Columns1.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 20));
            Treeview.Columns2[0].Width = 300;
            Treeview.Columns2.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 20));

            // Each combination slot adds a 35-wide case-number column and a 40-wide multiplier
            // column. With maxCombiCase 3, Columns2 has columns 0 to 7: label, button, then three
            // pairs.
            for (int idx = 0; idx < _ViewModel.maxCombiCase; idx++)
            {
                Treeview.Columns2.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 35));
                Treeview.Columns2.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 40));
            }

            // Columns3 always has three case/multiplier pairs after label and button, which
            // matches the three stress slots read in columns 2 to 7 by InitCaseText.
            Treeview.Columns3[0].Width = 300;
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 20));
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 35));
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 40));
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 35));
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 40));
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 35));
            Treeview.Columns3.Add(new TreeviewColumn("{206E6F31-3362-4EE0-AE26-398C801EF29A}", 40));

            // Handlers are removed before they are added, so repeated refreshes leave exactly one
            // subscription each. Removing a handler that is not attached does nothing.
            Treeview.OnInitTextBlock -= InitCaseText;
            Treeview.OnInitButton -= InitCaseButton;
            Treeview.OnButtonClick -= CaseButton_Click;
            Treeview.OnInsertButtonClick -= InsertButton_Click;

            Treeview.OnInitTextBlock += InitCaseText;
            Treeview.OnInitButton += InitCaseButton;
            Treeview.OnButtonClick += CaseButton_Click;
            Treeview.OnInsertButtonClick += InsertButton_Click;

            foreach (RibbonMenuItem item in _CategoryMenuButton.Items)
            {
                // Each menu item's Tag must be a boxed int, or the cast throws. The number selects
                // both the row layout and the model list.
                int itemTag = (int)item.Tag;
                ExtendedTreeviewItem categoryItem;
                switch (itemTag)
                {
                    case 5:
                        // Tag 5 lists CombiCases. Its category row gets a label, a button, and one
                        // label pair per combination slot at columns slot*2+2 and slot*2+3, so
                        // slot 1 uses columns 4 and 5.
                        Treeview.currentColumns = ColumnsIndex.CASES;
                        categoryItem = new ExtendedTreeviewItem(Treeview, "{1107CE57-B849-48A2-B09B-7E4A6B6B09BF}", 0);
                        categoryItem.Tag = item;
                        categoryItem.SetControlType(0, ControlType.Label);
                        categoryItem.SetControlType(1, ControlType.Button);
                        for (int column = 0; column < _ViewModel.maxCombiCase; column++)
                        {
                            categoryItem.SetControlType(column * 2 + 2, ControlType.Label);
                            categoryItem.SetControlType(column * 2 + 3, ControlType.Label);
                        }
                        Treeview.Items.Add(categoryItem);
                        break;
                    case 6:
                        // Tag 6 lists StressCases and gets labels in the fixed columns 2 to 7 for
                        // the three stress slots.
                        Treeview.currentColumns = ColumnsIndex.STRESSEVEN;
                        categoryItem = new ExtendedTreeviewItem(Treeview, "{1107CE57-B849-48A2-B09B-7E4A6B6B09BF}", 0);
                        categoryItem.Tag = item;
                        categoryItem.SetControlType(0, ControlType.Label);
                        categoryItem.SetControlType(1, ControlType.Button);
                        categoryItem.SetControlType(2, ControlType.Label);
                        categoryItem.SetControlType(3, ControlType.Label);
                        categoryItem.SetControlType(4, ControlType.Label);
                        categoryItem.SetControlType(5, ControlType.Label);
                        categoryItem.SetControlType(6, ControlType.Label);
                        categoryItem.SetControlType(7, ControlType.Label);
                        Treeview.Items.Add(categoryItem);
                        break;
                    default:
                        // Every other tag gets only a label and an add button.
                        Treeview.currentColumns = ColumnsIndex.EXCLINSERT;
                        categoryItem = new ExtendedTreeviewItem(Treeview, "{1107CE57-B849-48A2-B09B-7E4A6B6B09BF}", 0);
                        categoryItem.Tag = item;
                        categoryItem.SetControlType(0, ControlType.Label);
                        categoryItem.SetControlType(1, ControlType.Button);
                        Treeview.Items.Add(categoryItem);
                        break;
                }

                // column_idx is the case's position in its model list. AddCaseRow stores it in
                // Tag3, which the index-based view-model calls read back.
                int column_idx = 0;
                switch (itemTag)
                {
                    case 0:
                        foreach (StaticCase item_case in _ViewModel.model.StaticCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.StaticCases);
                            column_idx++;
                        }
                        break;
                    case 1:
                        foreach (RSpectrum item_case in _ViewModel.model.RSpectra)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.RSpectra);
                            column_idx++;
                        }
                        break;
                    case 2:
                        foreach (RPrimCase item_case in _ViewModel.model.RPrimCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.RPrimCases);
                            column_idx++;
                        }
                        break;
                    case 3:
                        foreach (RSecCase item_case in _ViewModel.model.RSecCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.RSecCases);
                            column_idx++;
                        }
                        break;
                    case 4:
                        foreach (THFCase item_case in _ViewModel.model.THFCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.THFCases);
                            column_idx++;
                        }
                        break;
                    case 5:
                        // Tags 5 and 6 set currentColumns again before their case rows are added.
                        // Other tags keep the EXCLINSERT set from the first switch. Tags above 10
                        // get a category row with no children.
                        Treeview.currentColumns = ColumnsIndex.CASES;
                        foreach (CombiCase item_case in _ViewModel.model.CombiCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.CombiCases);
                            column_idx++;
                        }
                        break;
                    case 6:
                        Treeview.currentColumns = ColumnsIndex.STRESSEVEN;
                        foreach (StressCase item_case in _ViewModel.model.StressCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.StressCases);
                            column_idx++;
                        }
                        break;
                    case 7:
                        foreach (ThermalCase item_case in _ViewModel.model.ThermalCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.ThermalCases);
                            column_idx++;
                        }
                        break;
                    case 8:
                        foreach (LoadSet item_case in _ViewModel.model.LoadSets)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.LoadSets);
                            column_idx++;
                        }
                        break;
                    case 9:
                        foreach (ExternalCase item_case in _ViewModel.model.ExternalCases)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.ExternalCases);
                            column_idx++;
                        }
                        break;
                    case 10:
                        foreach (THFEvent item_case in _ViewModel.model.THFEvents)
                        {
                            AddCaseRow(categoryItem, item_case, itemTag, column_idx, _ViewModel.model.THFEvents);
                            column_idx++;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Restores the expanded states memorized before Clear.
            Treeview.RestoreExpands();

            m_IsRebuilding = false;
            m_FiredByViewModel = false;
        }

        /// <summary>
        /// T only types the list parameter. No row is added when
        /// StateIdentifierWorker.DefineInterpreter(108) returns false.
        /// </summary>
        private void AddCaseRow<T>(ExtendedTreeviewItem categoryItem, object item_case, int itemTag, int idx, List<T> coll)
        {
            if (StateIdentifierWorker.DefineInterpreter(108))
            {
                ExtendedTreeviewItem caseItem = new ExtendedTreeviewItem(Treeview, "{EF92C555-1C34-48E1-AB26-2D8A69722D29}", 1);
                caseItem.Insertable = true;

                caseItem.Tag = item_case;
                // Tag2 holds the category's menu item. Handlers use it to tell case rows apart
                // from category rows, whose own Tag is the menu item.
                caseItem.Tag2 = categoryItem.Tag;
                caseItem.Tag3 = idx;
                // Tag4 keeps the whole list, so MapConfig can build a move command for it without
                // knowing the category.
                caseItem.Tag4 = coll;
                caseItem.SetControlType(0, ControlType.Label);
                caseItem.SetControlType(1, ControlType.Button);
                // The cell layout must match the header layout that Refresh gives the category
                // row, so combination and stress cases repeat the same label columns.
                if (item_case is CombiCase)
                {
                    for (int column = 0; column < _ViewModel.maxCombiCase; column++)
                    {
                        caseItem.SetControlType(column * 2 + 2, ControlType.Label);
                        caseItem.SetControlType(column * 2 + 3, ControlType.Label);
                    }
                }
                else if (item_case is StressCase)
                {
                    caseItem.SetControlType(2, ControlType.Label);
                    caseItem.SetControlType(3, ControlType.Label);
                    caseItem.SetControlType(4, ControlType.Label);
                    caseItem.SetControlType(5, ControlType.Label);
                    caseItem.SetControlType(6, ControlType.Label);
                    caseItem.SetControlType(7, ControlType.Label);
                }

                categoryItem.Items.Add(caseItem);
                // Restores the selection of the view model's current case. When Refresh was called
                // with true, CloneConfig ignores the selection change this causes.
                if (_ViewModel.currentCategory == itemTag && _ViewModel.currentCase == idx)
                    caseItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Called by the tree for each text cell. groupTag tells a category row from a case row,
        /// and column is the cell's position with 0 as the label.
        /// </summary>
        private void InitCaseText(ExtendedTreeviewItem aCase, TextBlock control, string groupTag, int column)
        {
            if (!StateIdentifierWorker.DefineInterpreter(112))
                return;

            int idx;
            if (groupTag == "{1107CE57-B849-48A2-B09B-7E4A6B6B09BF}")
            {
                RibbonMenuItem categoryItem = (RibbonMenuItem)aCase.Tag;
                if (column == 0)
                {
                    // The category row shows the menu item's Header, which must be a string.
                    control.Text = (string)categoryItem.Header;
                }
                else
                {
                    int categoryItemTag = (int)categoryItem.Tag;
                    switch (categoryItemTag)
                    {
                        case 5:
                            // Column 1 is the button, so text columns start at 2. Even columns
                            // head case numbers as "Cases" and odd ones head multipliers as
                            // "Scripts".
                            control.Text = column % 2 == 0 ? "Cases" : "Scripts";
                            break;
                        case 6:
                            if (column % 2 == 0)
                            {
                                // Stress headers come from StateIdentifierWorker.HiddenString: 20
                                // for column 2, 16 for column 4 and 12 for column 6.
                                if (column == 4)
                                    control.Text = StateIdentifierWorker.HiddenString(16);
                                else if (column == 2)
                                    control.Text = StateIdentifierWorker.HiddenString(20);
                                else
                                    control.Text = StateIdentifierWorker.HiddenString(12);
                            }
                            else
                            {
                                control.Text = "Scripts";
                            }
                            break;
                        default:
                            control.Text = "";
                            break;
                    }
                    control.HorizontalAlignment = HorizontalAlignment.Right;
                    control.Margin = new Thickness(0, 0, 3, 0);
                }
                // Only category rows are bold.
                control.FontWeight = FontWeights.Bold;
            }
            else if (groupTag == "{EF92C555-1C34-48E1-AB26-2D8A69722D29}")
            {
                if (column == 0)
                {
                    // This returns before the right alignment below, so case titles stay
                    // left-aligned.
                    control.Text = _ViewModel.GetLoadCaseNumberAndTitleString(aCase.Tag);
                    return;
                }

                CombiCase combiCase;
                StressCase stressCase;
                if ((combiCase = aCase.Tag as CombiCase) != null)
                {
                    if (column % 2 != 0)
                    {
                        // Odd columns show multipliers. Column 3 gives (3-1)/2-1 = 0, so
                        // Multipliers[0], and column 5 gives Multipliers[1]. Slots past the list's
                        // end stay blank.
                        idx = (column - 1) / 2 - 1;
                        if (idx < combiCase.Multipliers.Count)
                        {
                            double num = combiCase.Multipliers[idx];
                            control.Text = num.ToString();
                        }
                        else
                        {
                            control.Text = "";
                        }
                    }
                    else
                    {
                        // Even columns show case numbers. Column 2 gives 2/2-1 = 0 and column 4
                        // gives Cases[1].
                        idx = column / 2 - 1;
                        if (idx < combiCase.Cases.Count)
                        {
                            LoadCase loadCase = combiCase.Cases[idx];
                            control.Text = loadCase.Number.ToString();
                        }
                        else
                        {
                            control.Text = "";
                        }
                    }
                }
                else if ((stressCase = aCase.Tag as StressCase) != null)
                {
                    // Stress cases have no bounds check, so Cases and Multipliers need at least
                    // three entries. A null case or a zero multiplier shows as blank.
                    switch (column)
                    {
                        case 2:
                        case 4:
                        case 6:
                            idx = column / 2 - 1;
                            control.Text = stressCase.Cases[idx] != null ? stressCase.Cases[idx].Number.ToString() : "";
                            break;
                        case 3:
                        case 5:
                        case 7:
                            idx = (column - 1) / 2 - 1;
                            control.Text = stressCase.Multipliers[idx] != 0.0 ? stressCase.Multipliers[idx].ToString() : "";
                            break;
                    }
                }
                control.HorizontalAlignment = HorizontalAlignment.Right;
                control.Margin = new Thickness(0, 0, 3, 0);
            }
        }

        /// <summary>
        /// Proceeds only when StateIdentifierWorker.DefineInterpreter(116) returns false. Category
        /// rows get a 16x16 add icon and case rows a delete icon, each loaded as a new BitmapImage
        /// from a relative URI.
        /// </summary>
        private void InitCaseButton(ExtendedTreeviewItem aCase, Button control, string groupTag, int column)
        {
            if (StateIdentifierWorker.DefineInterpreter(116))
                return;

            BitmapImage bitmapImage;
            Image image;
            if (groupTag == "{1107CE57-B849-48A2-B09B-7E4A6B6B09BF}")
            {
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("/Content/Images/AddButton.png", UriKind.Relative);
                bitmapImage.EndInit();
                image = new Image();
                image.Width = 16;
                image.Height = 16;
                image.Source = bitmapImage;
                control.Content = image;
            }
            else if (groupTag == "{EF92C555-1C34-48E1-AB26-2D8A69722D29}")
            {
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("/Content/Images/DeleteButton.png", UriKind.Relative);
                bitmapImage.EndInit();
                image = new Image();
                image.Width = 16;
                image.Height = 16;
                image.Source = bitmapImage;
                control.Content = image;
            }
        }

        /// <summary>
        /// Handles the per-row button. Nothing happens during a rebuild or when
        /// StateIdentifierWorker.DefineInterpreter(120) returns false.
        /// </summary>
        private void CaseButton_Click(ExtendedTreeviewItem aCase, Button btControl, string groupTag, int aColumn)
        {
            if (!StateIdentifierWorker.DefineInterpreter(120))
                return;
            if (m_IsRebuilding)
                return;

            if (groupTag == "{1107CE57-B849-48A2-B09B-7E4A6B6B09BF}")
            {
                inButtonAction = true;
                aCase.IsSelected = true;
                // freezeRefresh keeps any Refresh triggered inside NewLoadcase from rebuilding. A
                // single explicit Refresh follows once the flag is cleared.
                freezeRefresh = true;
                // The add button passes -1. The insert button passes an explicit position instead.
                _ViewModel.NewLoadcase(-1);
                freezeRefresh = false;
                Refresh(false);
                inButtonAction = false;
            }
            else if (groupTag == "{EF92C555-1C34-48E1-AB26-2D8A69722D29}")
            {
                // DeleteLoadcase takes no argument, so the clicked row is selected before it is
                // called.
                aCase.IsSelected = true;
                inButtonAction = true;
                freezeRefresh = true;
                _ViewModel.DeleteLoadcase();
                // The row's category menu item is clicked after the delete, then the tree is
                // rebuilt.
                RibbonMenuItem ribbonMenuItem = aCase.Tag2 as RibbonMenuItem;
                if (ribbonMenuItem != null)
                    ribbonMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                freezeRefresh = false;
                Refresh(false);
                inButtonAction = false;
            }
        }

        /// <summary>
        /// Handles the insert button, which only case rows show because AddCaseRow marks them
        /// Insertable. There is no StateIdentifierWorker check here.
        /// </summary>
        private void InsertButton_Click(ExtendedTreeviewItem aCase, Button btControl, string groupTag, int aColumnIndex)
        {
            if (m_IsRebuilding)
                return;

            if (groupTag == "{EF92C555-1C34-48E1-AB26-2D8A69722D29}")
            {
                RibbonMenuItem ribbonMenuItem = aCase.Tag2 as RibbonMenuItem;
                if (ribbonMenuItem != null)
                {
                    freezeRefresh = true;
                    // NewLoadcase receives only a position, so the row's category menu item is
                    // clicked first.
                    ribbonMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    // The new case goes after the row: a row at index 2 calls NewLoadcase(3).
                    _ViewModel.NewLoadcase((int)aCase.Tag3 + 1);
                    freezeRefresh = false;
                    Refresh(false);
                }
            }
        }

        /// <summary>
        /// Mouse-button handler that opens the case behind a clicked text cell. It walks TextBlock
        /// to ExtendedGrid to ExtendedTreeviewItem, and reacts only when every step matches and the
        /// row is a case row.
        /// </summary>
        private void CalcConfig(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = e.OriginalSource as TextBlock;
            if (textBlock != null)
            {
                ExtendedGrid extendedGrid = textBlock.Parent as ExtendedGrid;
                if (extendedGrid != null)
                {
                    ExtendedTreeviewItem extendedTreeviewItem = extendedGrid.Parent as ExtendedTreeviewItem;
                    if (extendedTreeviewItem != null)
                    {
                        RibbonMenuItem ribbonMenuItem = extendedTreeviewItem.Tag2 as RibbonMenuItem;
                        if (ribbonMenuItem != null)
                        {
                            freezeRefresh = true;
                            // Order matters: category menu item first, then the case index within
                            // it, then the edit.
                            ribbonMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                            _ViewModel.SetLoadCaseByIndex((int)extendedTreeviewItem.Tag3);
                            _ViewModel.EditLoadcase();
                            freezeRefresh = false;
                            Refresh(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides the drag effect while dragging over the tree.
        /// </summary>
        private void NewConfig(object sender, DragEventArgs e)
        {
            ExtendedTreeviewItem extendedTreeviewItem = FindCaseRowAt(e.GetPosition(Treeview));
            // A move is allowed only onto a different case row under the same category row as the
            // source. Anything else shows no effect, and e.Handled is set only for refusals.
            if (extendedTreeviewItem == null || dragSource == null || !(extendedTreeviewItem.Tag2 is RibbonMenuItem) || extendedTreeviewItem == dragSource || dragSource.Parent != extendedTreeviewItem.Parent)
                e.Effects = DragDropEffects.None;
            else
                e.Effects = DragDropEffects.Move;
            // dragSource is set by the mouse-down handler before a drag from this tree starts; a drag
            // from elsewhere leaves it null and is refused.
            e.Handled = e.Effects == DragDropEffects.None;
        }

        /// <summary>
        /// Drop handler. Proceeds only when StateIdentifierWorker.DefineInterpreter(124) returns
        /// false, and repeats the checks made in NewConfig.
        /// </summary>
        private void MapConfig(object sender, DragEventArgs e)
        {
            if (StateIdentifierWorker.DefineInterpreter(124))
                return;

            if (dragSource != null)
            {
                ExtendedTreeviewItem sCase = FindCaseRowAt(e.GetPosition(Treeview));

                if (sCase != null && sCase != dragSource && sCase.Tag2 is RibbonMenuItem && dragSource.Parent == sCase.Parent)
                {
                    // The move command is built by reflection for the dragged case's runtime type,
                    // so Tag4 must be a List of that same type for Invoke to accept it.
                    Type selected = dragSource.Tag.GetType();
                    int index_from = (int)dragSource.Tag3;
                    int index_to = (int)sCase.Tag3;
                    object connectionCommand = typeof(MoveLoadcaseCommand<>).MakeGenericType(selected).GetConstructor(new Type[] { typeof(Model), selected, typeof(List<>).MakeGenericType(selected), typeof(int) }).Invoke(new object[] { _ViewModel.model, dragSource.Tag, dragSource.Tag4, index_to });

                    // The parent row is the category row, whose Tag is its menu item. Without it
                    // the command is not issued.
                    RibbonMenuItem ribbonMenuItem = ((ExtendedTreeviewItem)dragSource.Parent).Tag as RibbonMenuItem;
                    if (ribbonMenuItem != null)
                    {
                        freezeRefresh = true;
                        _ViewModel.SelectLoadComponent(-1);
                        // The command goes through commandController with refresh frozen. Then the
                        // category is re-activated and the moved case selected.
                        _ViewModel.commandController.AddCommand((BaseCommand)connectionCommand);
                        ribbonMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        // When moving down, the selected index is one less than the target:
                        // dragging index 1 onto index 4 selects 3. Dragging index 4 onto 1 selects
                        // 1.
                        _ViewModel.SetLoadCaseByIndex(index_to > index_from ? index_to - 1 : index_to);
                        freezeRefresh = false;
                        Refresh(false);
                    }
                }
            }
            // The drag ends here whether or not the move happened.
            isDragging = false;
        }

        /// <summary>
        /// Mouse-down handler that resets the drag state and takes the clicked text cell's row as
        /// drag source. The casts throw if that TextBlock is not inside an ExtendedGrid within an
        /// ExtendedTreeviewItem.
        /// </summary>
        private void CompareConfig(object sender, MouseButtonEventArgs e)
        {
            dragSource = null;
            isDragging = false;
            // A category row can become the source, but it never shares a parent with a case row,
            // so NewConfig and MapConfig refuse its drop.
            if (e.Source is TextBlock)
                dragSource = (ExtendedTreeviewItem)((ExtendedGrid)((TextBlock)e.Source).Parent).Parent;
        }

        /// <summary>
        /// Mouse-move handler. With the left button down and a source set, it starts a move drag
        /// carrying the source row. DoDragDrop returns only when the drag ends.
        /// </summary>
        private void InitConfig(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && dragSource != null)
            {
                isDragging = true;
                DragDrop.DoDragDrop(Treeview, dragSource, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Hit-tests the point and walks from the hit element to its ExtendedGrid and then to its
        /// ExtendedTreeviewItem. It returns that row only when it is a case row and returns null at
        /// any failed step.
        /// </summary>
        private ExtendedTreeviewItem FindCaseRowAt(Point aPoint)
        {
            FrameworkElement frameworkElement = VisualTreeHelper.HitTest(Treeview, aPoint).VisualHit as FrameworkElement;
            if (frameworkElement == null || frameworkElement.Parent == null)
                return null;

            ExtendedGrid extendedGrid = frameworkElement.Parent as ExtendedGrid;
            if (extendedGrid == null || extendedGrid.Parent == null)
                return null;

            ExtendedTreeviewItem extendedTreeviewItem = extendedGrid.Parent as ExtendedTreeviewItem;
            if (extendedTreeviewItem == null || !(extendedTreeviewItem.Tag2 is RibbonMenuItem))
                return null;

            return extendedTreeviewItem;
        }

        /// <summary>
        /// Selection-change handler. It does nothing when
        /// StateIdentifierWorker.DefineInterpreter(128) returns false or the change comes from a
        /// rebuild started by the view model.
        /// </summary>
        private void CloneConfig(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A category row and a case row both activate their menu item. A case row also selects
            // its index and becomes the drag source. freezeRefresh is held true so that the view-model
            // updates do not rebuild the tree during the selection change.
            if (StateIdentifierWorker.DefineInterpreter(128) && !m_FiredByViewModel)
            {
                freezeRefresh = true;
                // A cleared selection leaves everything unchanged apart from the freezeRefresh
                // toggle.
                if (e.NewValue != null)
                {
                    ExtendedTreeviewItem extendedTreeviewItem;
                    if ((extendedTreeviewItem = e.NewValue as ExtendedTreeviewItem) != null && extendedTreeviewItem.Tag != null)
                    {
                        RibbonMenuItem ribbonMenuItem;
                        if ((ribbonMenuItem = extendedTreeviewItem.Tag as RibbonMenuItem) != null)
                        {
                            ribbonMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                            dragSource = null;
                            isDragging = false;
                        }
                        else
                        {
                            RibbonMenuItem ribbonMenuItem2;
                            if ((ribbonMenuItem2 = extendedTreeviewItem.Tag2 as RibbonMenuItem) != null)
                            {
                                ribbonMenuItem2.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                                // Tag3 is the case's index in its list, set by AddCaseRow.
                                _ViewModel.SetLoadCaseByIndex((int)extendedTreeviewItem.Tag3);
                                dragSource = extendedTreeviewItem;
                                isDragging = false;
                            }
                        }
                    }
                }
                freezeRefresh = false;
            }
        }
    }
}
