/*
 * Rebuilds the soil tree shown in the specification database window, and checks whether a tab with
 * a given header exists. RefreshSoilTreeView saves the tree's expanded state, empties the tree and
 * sets up four column layouts. It then attaches the cell handlers and adds one root row with one
 * branch per soil in m_Soils, before restoring the expanded state. Each branch alternates header
 * rows made only of paragraph cells with rows that carry the soil in Tag and hold item cells.
 * HasTab scans the Tabs control for a matching header.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshSoilTreeView(int i = 0)
        {
            // A false result leaves the tree exactly as it was, including its rows, expanded state
            // and handlers.
            if (MethodDispatcher.DeleteEvent(664) == false)
            {
                return;
            }

            // Expanded state is recorded before Clear removes the rows and is reapplied only after
            // every new row exists, so this call must stay ahead of Clear.
            SoilTreeView.MemorizeExpands();
            SoilTreeView.Clear();

            // Each column set keeps its first column, widened to 150, and gains more columns. Set
            // 1 ends with 2 columns, set 2 with 3, set 3 with 5 and set 4 with 3. Each count
            // equals the highest control index plus one on the rows built under that set. Indexing
            // [0] requires every set to already hold a column.
            SoilTreeView.Columns1[0].Width = 150; SoilTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            SoilTreeView.Columns2[0].Width = 150; SoilTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400));
            SoilTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            SoilTreeView.Columns3[0].Width = 150; SoilTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
            SoilTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
            SoilTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
            SoilTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
            SoilTreeView.Columns4[0].Width = 150; SoilTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
            SoilTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));

            // Removing each handler before adding it again keeps repeated refreshes from attaching
            // the same handler more than once.
            SoilTreeView.OnInitTextBlock -= new ExtendedTreeview.InitTextBlockHandler(InitTextBlock);
            SoilTreeView.OnInitTextBox -= new ExtendedTreeview.InitTextBoxHandler(InitTextBox);
            SoilTreeView.OnInitButton -= new ExtendedTreeview.InitButtonHandler(InitButton);
            SoilTreeView.OnTextBoxChanged -= new ExtendedTreeview.TextBoxChangedHandler(TextBoxChanged);
            SoilTreeView.OnButtonClick -= new ExtendedTreeview.ButtonClickHandler(ButtonClick);

            SoilTreeView.OnInitTextBlock += new ExtendedTreeview.InitTextBlockHandler(InitTextBlock);
            SoilTreeView.OnInitTextBox += new ExtendedTreeview.InitTextBoxHandler(InitTextBox);
            SoilTreeView.OnInitButton += new ExtendedTreeview.InitButtonHandler(InitButton);
            SoilTreeView.OnTextBoxChanged += new ExtendedTreeview.TextBoxChangedHandler(TextBoxChanged);
            SoilTreeView.OnButtonClick += new ExtendedTreeview.ButtonClickHandler(ButtonClick);

            // currentColumns is switched before each group of rows is created. Each row is
            // therefore built while the set matching its cell count is active: set 1 for the root,
            // set 2 for soil rows, set 3 for five-cell rows and set 4 for three-cell rows.
            SoilTreeView.currentColumns = ColumnsIndex.Column1;

            // The last constructor argument follows tree depth: 0 for this single root, 1 for each
            // soil row and 2 for the rows under it.
            ExtendedTreeviewItem oRead = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3036), 0);
            oRead.SetControlType(0, ControlType.RoleParagraph);
            oRead.SetControlType(1, ControlType.RoleImage);
            SoilTreeView.Items.Add(oRead);

            // With an empty m_Soils only the root row is added. Each pass ends on set 4, so the
            // next soil switches back to set 2.
            foreach (Soil oGrid in this.m_Soils)
            {
                SoilTreeView.currentColumns = ColumnsIndex.Column2;

                // The soil row and every item-cell row below it hold the soil in Tag, so the soil
                // can be reached from the row. Header rows have no Tag.
                ExtendedTreeviewItem oView = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3040), 1);
                oView.Tag = oGrid;
                oView.SetControlType(0, ControlType.RoleParagraph);
                oView.SetControlType(1, ControlType.RoleItem);
                oView.SetControlType(2, ControlType.RoleImage);
                oRead.Items.Add(oView);

                SoilTreeView.currentColumns = ColumnsIndex.Column3;

                // Children come in pairs: an all-paragraph row, then a row whose cells after the
                // first are items. Three five-cell pairs are followed by one three-cell pair.
                ExtendedTreeviewItem oTitle = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3044), 2);
                oTitle.SetControlType(0, ControlType.RoleParagraph);
                oTitle.SetControlType(1, ControlType.RoleParagraph);
                oTitle.SetControlType(2, ControlType.RoleParagraph);
                oTitle.SetControlType(3, ControlType.RoleParagraph);
                oTitle.SetControlType(4, ControlType.RoleParagraph);
                oView.Items.Add(oTitle);

                ExtendedTreeviewItem oCreate = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3048), 2);
                oCreate.Tag = oGrid;
                oCreate.SetControlType(0, ControlType.RoleParagraph);
                oCreate.SetControlType(1, ControlType.RoleItem);
                oCreate.SetControlType(2, ControlType.RoleItem);
                oCreate.SetControlType(3, ControlType.RoleItem);
                oCreate.SetControlType(4, ControlType.RoleItem);
                oView.Items.Add(oCreate);

                ExtendedTreeviewItem oImages = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3052), 2);
                oImages.SetControlType(0, ControlType.RoleParagraph);
                oImages.SetControlType(1, ControlType.RoleParagraph);
                oImages.SetControlType(2, ControlType.RoleParagraph);
                oImages.SetControlType(3, ControlType.RoleParagraph);
                oImages.SetControlType(4, ControlType.RoleParagraph);
                oView.Items.Add(oImages);

                ExtendedTreeviewItem oText = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3056), 2);
                oText.Tag = oGrid;
                oText.SetControlType(0, ControlType.RoleParagraph);
                oText.SetControlType(1, ControlType.RoleItem);
                oText.SetControlType(2, ControlType.RoleItem);
                oText.SetControlType(3, ControlType.RoleItem);
                oText.SetControlType(4, ControlType.RoleItem);
                oView.Items.Add(oText);

                ExtendedTreeviewItem oBitmap = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3060), 2);
                oBitmap.SetControlType(0, ControlType.RoleParagraph);
                oBitmap.SetControlType(1, ControlType.RoleParagraph);
                oBitmap.SetControlType(2, ControlType.RoleParagraph);
                oBitmap.SetControlType(3, ControlType.RoleParagraph);
                oBitmap.SetControlType(4, ControlType.RoleParagraph);
                oView.Items.Add(oBitmap);

                ExtendedTreeviewItem oList = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3064), 2);
                oList.Tag = oGrid;
                oList.SetControlType(0, ControlType.RoleParagraph);
                oList.SetControlType(1, ControlType.RoleItem);
                oList.SetControlType(2, ControlType.RoleItem);
                oList.SetControlType(3, ControlType.RoleItem);
                oList.SetControlType(4, ControlType.RoleItem);
                oView.Items.Add(oList);

                SoilTreeView.currentColumns = ColumnsIndex.Column4;

                ExtendedTreeviewItem oStream = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3068), 2);
                oStream.SetControlType(0, ControlType.RoleParagraph);
                oStream.SetControlType(1, ControlType.RoleParagraph);
                oStream.SetControlType(2, ControlType.RoleParagraph);
                oView.Items.Add(oStream);

                ExtendedTreeviewItem oUpload = new ExtendedTreeviewItem(SoilTreeView, MethodDispatcher.HiddenString(3072), 2);
                oUpload.Tag = oGrid;
                oUpload.SetControlType(0, ControlType.RoleParagraph);
                oUpload.SetControlType(1, ControlType.RoleItem);
                oUpload.SetControlType(2, ControlType.RoleItem);
                oView.Items.Add(oUpload);
            }

            // Runs after the loop so the saved expanded state is matched against the finished set
            // of rows.
            SoilTreeView.RestoreExpands();
        }

        /// <summary>
        /// Returns true when any tab's header equals header by ordinal string comparison, and false
        /// when Tabs has no items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasTab(string header)
        {
            bool Result = false;

            foreach (TabItem tab in Tabs.Items)
            {
                // The explicit cast throws InvalidCastException for a non-string Header, and a
                // null Header matches only a null argument. The loop keeps going after a match,
                // but the result is the same as stopping at the first one.
                if ((string)tab.Header == header) { Result = true; }
            }

            return Result;
        }
    }
}
