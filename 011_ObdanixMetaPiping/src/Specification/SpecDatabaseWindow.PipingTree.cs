/*
 * Rebuilds the window's piping tree from scratch out of the four collections of m_PipingLibrary:
 * pipe groups, pipe bends, pipe reducers and welding tees. RefreshPipingTreeView clears the rows,
 * makes sure each column set has its extra columns, and reattaches the control handlers. It then
 * adds one top-level row per collection, with a row per library object beneath it. Each row stores
 * its library object in Tag, and child rows also store their owning object in Tag2. The rows'
 * controls are given types here; filling and editing them is left to the attached Init and Changed
 * handlers.
 */
using Obdanix.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.SDK.General;
using Obdanix.SDK.Helpers;
using Obdanix.Treeview;
using System.Windows;
using ToolTip = System.Windows.Controls.ToolTip;


namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        /// <summary>
        /// Can be called again after the library changes; every call rebuilds the whole tree, and
        /// the parameter is not read.
        /// </summary>
        private void RefreshPipingTreeView(int i = 0)
        {
            // Returns before touching the tree when the dispatcher call returns false, so the
            // existing rows stay as they are.
            if (!MethodDispatcher.DeleteEvent(668))
                return;

            // Paired with RestoreExpands at the end of the method, and must come before
            // Items.Clear while the old rows still exist.
            PipingTreeView.MemorizeExpands();
            PipingTreeView.Items.Clear();

            // The first column's width is reset on every call, but extra columns are added only
            // while a set still holds its single starting column. Repeated refreshes therefore do
            // not pile up columns.
            PipingTreeView.Columns2[0].Width = 150;
            // After this block Columns2 has two columns, matching the two control slots, 0 and 1,
            // set on rows built under _2ctrl.
            if (PipingTreeView.Columns2.Count == 1)
            {
                PipingTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            }

            // Columns3 grows to six columns (the first plus five), matching the six slots, 0 to 5,
            // set on pipe rows and their group header.
            PipingTreeView.Columns3[0].Width = 150;
            if (PipingTreeView.Columns3.Count == 1)
            {
                PipingTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            }

            // Columns4 ends with five columns; bend rows set slots 0 to 4, and the bend header
            // sets only 0 to 3.
            PipingTreeView.Columns4[0].Width = 150;
            if (PipingTreeView.Columns4.Count == 1)
            {
                PipingTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            }

            // Columns5 ends with four columns, matching slots 0 to 3 on reducer and tee-branch
            // rows.
            PipingTreeView.Columns5[0].Width = 150;
            if (PipingTreeView.Columns5.Count == 1)
            {
                PipingTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            }

            // Columns6 ends with three columns, while the tee row built under _6ctrl sets only
            // slots 0 and 1.
            PipingTreeView.Columns6[0].Width = 150;
            if (PipingTreeView.Columns6.Count == 1)
            {
                PipingTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                PipingTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));
            }

            // Removing each handler before adding it leaves exactly one subscription per handler,
            // however many times the tree is refreshed.
            PipingTreeView.OnInitTextBlock -= InitTextBlock;
            PipingTreeView.OnInitTextBox -= InitTextBox;
            PipingTreeView.OnInitComboBox -= InitComboBox;
            PipingTreeView.OnInitButton -= InitButton;
            PipingTreeView.OnTextBoxChanged -= TextBoxChanged;
            PipingTreeView.OnComboBoxChanged -= ComboBoxChanged;
            PipingTreeView.OnButtonClick -= ButtonClick;

            PipingTreeView.OnInitTextBlock += InitTextBlock;
            PipingTreeView.OnInitTextBox += InitTextBox;
            PipingTreeView.OnInitComboBox += InitComboBox;
            PipingTreeView.OnInitButton += InitButton;
            PipingTreeView.OnTextBoxChanged += TextBoxChanged;
            PipingTreeView.OnComboBoxChanged += ComboBoxChanged;
            PipingTreeView.OnButtonClick += ButtonClick;

            // currentColumns is read when an ExtendedTreeviewItem is constructed, so it is set
            // before each new row to pick that row's column layout.
            PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

            // First top-level section. It uses an Info cell plus a TextBox, the same layout as the
            // other three section rows.
            ExtendedTreeviewItem item_0 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1340), 0);
            item_0.SetControlType(0, ControlType.Info);
            item_0.SetControlType(1, ControlType.TextBox);

            PipingTreeView.Items.Add(item_0);

            // For each pipe group there is a group row, a header row under it, then one row per
            // pipe. All of these are children of the group row.
            foreach (var componentBase in m_PipingLibrary.PipeGroups)
            {
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

                ExtendedTreeviewItem item_1 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2292), 1);
                item_1.Tag = componentBase;
                item_1.SetControlType(0, ControlType.Info);
                item_1.SetControlType(1, ControlType.TextBox);

                item_0.Items.Add(item_1);

                // The header row uses the six-column layout: five Info cells followed by a
                // TextBox.
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._3ctrl;

                ExtendedTreeviewItem item_2 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2296), 2);
                item_2.Tag = componentBase;
                item_2.SetControlType(0, ControlType.Info);
                item_2.SetControlType(1, ControlType.Info);
                item_2.SetControlType(2, ControlType.Info);
                item_2.SetControlType(3, ControlType.Info);
                item_2.SetControlType(4, ControlType.Info);
                item_2.SetControlType(5, ControlType.TextBox);

                item_1.Items.Add(item_2);


                // currentColumns is not reset inside this loop, so pipe rows keep the _3ctrl
                // layout set for the header just above.
                foreach (var pipeModel in componentBase.Pipes)
                {
                    ExtendedTreeviewItem item_3 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1352), 2);
                    item_3.Tag = pipeModel;

                    // Tag holds the pipe and Tag2 holds its group, so a row carries both its own
                    // object and the one that contains it.
                    item_3.Tag2 = componentBase;
                    item_3.SetControlType(0, ControlType.Info);
                    item_3.SetControlType(1, ControlType.ComboBox);
                    item_3.SetControlType(2, ControlType.ComboBox);
                    item_3.SetControlType(3, ControlType.ComboBox);
                    item_3.SetControlType(4, ControlType.ComboBox);
                    item_3.SetControlType(5, ControlType.TextBox);

                    item_1.Items.Add(item_3);
                }

            }

            // Second section. A single header row sits under it, and the bend rows hang below that
            // header instead of under the section itself.
            PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

            item_0 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1356), 0);
            item_0.SetControlType(0, ControlType.Info);
            item_0.SetControlType(1, ControlType.TextBox);

            PipingTreeView.Items.Add(item_0);

            PipingTreeView.currentColumns = Treeview.ColumnsIndex._4ctrl;

            ExtendedTreeviewItem header_0 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2300), 1);
            header_0.SetControlType(0, ControlType.Info);
            header_0.SetControlType(1, ControlType.Info);
            header_0.SetControlType(2, ControlType.Info);
            header_0.SetControlType(3, ControlType.Info);

            item_0.Items.Add(header_0);

            // Bend rows have three ComboBoxes and a TextBox, and no Tag2 because bends have no
            // parent group.
            foreach (var item in m_PipingLibrary.PipeBends)
            {
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._4ctrl;

                ExtendedTreeviewItem item_1 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1364), 2);
                item_1.Tag = item;
                item_1.SetControlType(0, ControlType.Info);
                item_1.SetControlType(1, ControlType.ComboBox);
                item_1.SetControlType(2, ControlType.ComboBox);
                item_1.SetControlType(3, ControlType.ComboBox);
                item_1.SetControlType(4, ControlType.TextBox);

                header_0.Items.Add(item_1);
            }

            // Third section. Each reducer gets a reducer row, a header row, and one row per entry
            // in its Items, all under the reducer row.
            PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

            item_0 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1368), 0);
            item_0.SetControlType(0, ControlType.Info);
            item_0.SetControlType(1, ControlType.TextBox);

            PipingTreeView.Items.Add(item_0);

            foreach (var item in m_PipingLibrary.PipeReducers)
            {
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

                ExtendedTreeviewItem item_1 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2304), 1);
                item_1.Tag = item;
                item_1.SetControlType(0, ControlType.Info);
                item_1.SetControlType(1, ControlType.TextBox);

                item_0.Items.Add(item_1);

                // The layout switches to _5ctrl for the header, and every entry row inside the
                // inner loop sets it again.
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._5ctrl;

                ExtendedTreeviewItem item_2 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2308), 2);
                item_2.Tag = item;
                item_2.SetControlType(0, ControlType.Info);
                item_2.SetControlType(1, ControlType.Info);
                item_2.SetControlType(2, ControlType.Info);
                item_2.SetControlType(3, ControlType.TextBox);

                item_1.Items.Add(item_2);

                // Each entry row keeps the entry in Tag and its reducer in Tag2.
                foreach (var reducerItem in item.Items)
                {
                    PipingTreeView.currentColumns = Treeview.ColumnsIndex._5ctrl;

                    ExtendedTreeviewItem item_3 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1380), 2);
                    item_3.Tag = reducerItem;
                    item_3.Tag2 = item;
                    item_3.SetControlType(0, ControlType.Info);
                    item_3.SetControlType(1, ControlType.ComboBox);
                    item_3.SetControlType(2, ControlType.ComboBox);
                    item_3.SetControlType(3, ControlType.TextBox);

                    item_1.Items.Add(item_3);
                }
            }

            // Fourth section. Each welding tee gets a tee row with two rows that use different
            // layouts, followed by one row per branch.
            PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

            item_0 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2312), 0);
            item_0.SetControlType(0, ControlType.Info);
            item_0.SetControlType(1, ControlType.TextBox);

            PipingTreeView.Items.Add(item_0);

            foreach (var componentBase in m_PipingLibrary.WeldingTees) 
            {
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._2ctrl;

                ExtendedTreeviewItem item_1 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(1828), 1);
                item_1.Tag = componentBase;
                item_1.SetControlType(0, ControlType.Info);
                item_1.SetControlType(1, ControlType.TextBox);

                item_0.Items.Add(item_1);

                // This row uses _6ctrl with an Info cell and a ComboBox. It is added before the
                // _5ctrl header row, so it appears first under the tee.
                PipingTreeView.currentColumns = Treeview.ColumnsIndex._6ctrl;
                ExtendedTreeviewItem new_0 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2316), 2);
                new_0.Tag = componentBase;
                new_0.SetControlType(0, ControlType.Info);
                new_0.SetControlType(1, ControlType.ComboBox);

                item_1.Items.Add(new_0);

                PipingTreeView.currentColumns = Treeview.ColumnsIndex._5ctrl;
                ExtendedTreeviewItem new_1 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2320), 2);
                new_1.Tag = componentBase;
                new_1.SetControlType(0, ControlType.Info);
                new_1.SetControlType(1, ControlType.Info);
                new_1.SetControlType(2, ControlType.Info);
                new_1.SetControlType(3, ControlType.TextBox);

                item_1.Items.Add(new_1);


                // Branch rows are built without resetting currentColumns, so they reuse the _5ctrl
                // layout left by the header row above.
                foreach (var pipeBranchItem in componentBase.Branches)
                {
                    ExtendedTreeviewItem item_2 = new ExtendedTreeviewItem(PipingTreeView, MethodDispatcher.HiddenString(2324), 2);

                    // Branch rows are the only rows in the tree marked Insertable.
                    item_2.Insertable = true;
                    item_2.Tag = pipeBranchItem;
                    item_2.Tag2 = componentBase;
                    item_2.SetControlType(0, ControlType.Info);
                    item_2.SetControlType(1, ControlType.ComboBox);
                    item_2.SetControlType(2, ControlType.ComboBox);
                    item_2.SetControlType(3, ControlType.TextBox);

                    item_1.Items.Add(item_2);
                }
            }

            // Runs after all four sections exist, so the state memorized before the clear can be
            // applied to the rebuilt rows.
            PipingTreeView.RestoreExpands();
        }
    }
}
