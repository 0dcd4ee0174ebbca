/*
 * Builds the specification page's tree view from the specification named by the caller, along with
 * the material and piping libraries that specification names. ShowSpecification first resets the
 * page state. It then loads the libraries and sizes eight column sets (Columns1 to Columns8),
 * adding each set's columns only once. Next it reattaches the tree's control events and adds fixed
 * rows for general data, with one row per pipe, bend, reducer entry, tee entry and flange. Before
 * each row is created, SpecificationTreeView.currentColumns is pointed at the column set that fits
 * the control indexes the row uses. Rows nest under section rows, so the third constructor
 * argument is 0, 1 or 2 to match each row's depth.
 */
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.Treeview;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    public partial class SpecificationPage : Page
    {
        /// <summary>
        /// Rebuilds the whole page for one specification. _isUpdating stays false from the
        /// start of the rebuild until one of the three normal exits sets it back to true. If any
        /// step throws, it stays false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSpecification(string specificationName)
        {
            // When MethodDispatcher.DeleteEvent(196) returns false, the method leaves before
            // touching any field, so the tree, the loaded models and _isUpdating all keep their
            // previous values.
            if (!MethodDispatcher.DeleteEvent(196))
                return;

            // From here on, every exit except a thrown exception ends by setting _isUpdating back
            // to true.
            _isUpdating = false;
            // These four fields are set to null before the tree is cleared, so nothing from the
            // previous tree is still held in them when the new rows are built.
            _secondComboBox = null;
            _thirdComboBox = null;
            _fourthComboBox = null;
            _fifthComboBox = null;
            // The tree is cleared on every path past the guard, so even an empty or unloadable
            // name leaves an empty tree rather than the previous specification.
            SpecificationTreeView.Clear();

            // Only the exact empty string takes this exit. A null name is not equal to "" and goes
            // on to LoadLibrary.
            if (specificationName == "")
            {
                _specificationLibraryModel = null;
                _currentLibraryName = "";
                _materialLibraryModel = null;
                _pipingLibraryModel = null;
                _isUpdating = true;
                return;
            }

            _specificationLibraryModel = SpecificationLibraryViewModel.LoadLibrary(_specificationLibraryViewModel.GetSpecificationDirectory(), specificationName);
            // A name that does not load is handled like an empty name, and the requested name is
            // not kept in _currentLibraryName.
            if (_specificationLibraryModel == null)
            {
                _currentLibraryName = "";
                _materialLibraryModel = null;
                _pipingLibraryModel = null;
                _isUpdating = true;
                return;
            }

            // The name is recorded only after the specification has loaded.
            _currentLibraryName = specificationName;
            // Both library names come from the loaded specification, so these loads have to follow
            // the null check above. Their results are stored as returned, with no null check
            // before the rows are built.
            _materialLibraryModel = MaterialLibraryViewModel.LoadLibrary(_materialLibraryViewModel.GetMaterialDirectory(), _specificationLibraryModel.MaterialLibrary);
            _pipingLibraryModel = PipingLibraryViewModel.LoadLibrary(_pipingLibraryViewModel.GetPipingDirectory(), _specificationLibraryModel.PipeLibrary);

            // Column layouts
            SpecificationTreeView.Columns1[0].Width = 150.0;
            // Columns are added only while the set still holds just its first column, so the added
            // widths are fixed on the first call. Later calls only reset the first column's width,
            // and in sets 3 and 6 the widths that depend on the kind of specification.
            if (SpecificationTreeView.Columns1.Count == 1)
            {
                // Set 1 ends up with three columns (150, 500, 20). The general data rows set
                // control types only on columns 0 and 1.
                SpecificationTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 500.0));
                SpecificationTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
            }

            SpecificationTreeView.Columns2[0].Width = 150.0;
            if (SpecificationTreeView.Columns2.Count == 1)
            {
                // Set 2 ends up with widths 150, 20, 480, which match the pipes section row: a
                // text block in column 0, a button in column 1 and a text block in column 2.
                SpecificationTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
                SpecificationTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 480.0));
            }

            SpecificationTreeView.Columns3[0].Width = 60.0;
            if (SpecificationTreeView.Columns3.Count == 1)
            {
                // These ten widths fill columns 1 to 10 of set 3, after the first column at 60.
                foreach (double width in new[] { 110.0, 110.0, 110.0, 70.0, 110.0, 70.0, 70.0, 70.0, 70.0, 70.0 })
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), width));

                // Columns 11 and 12 are always created, so the later indexes stay fixed. Only
                // their starting widths depend on IsClass1.
                if (_specificationLibraryModel.IsClass1())
                {
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
                }
                else
                {
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 0.0));
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 0.0));
                }

                // Columns 13, 14 and 15 show at 70 for a composite specification and are created
                // at width 0 otherwise.
                double compositeWidth = _specificationLibraryModel.IsComposite() ? 70.0 : 0.0;
                for (int n = 0; n < 3; n++)
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), compositeWidth));

                // Columns 16 to 20 close the set. In total: 1 + 10 + 2 + 3 + 5 = 21 columns,
                // indexes 0 to 20, which is what the pipe rows use (column 20 is their button).
                foreach (double width in new[] { 70.0, 70.0, 70.0, 200.0, 20.0 })
                    SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), width));
            }
            // Starting widths were fixed by the first specification shown, so the kind-dependent
            // columns are sized again on every call. Example: the first specification is not
            // Class1, so columns 11 and 12 are created at 0. A later Class1 specification then
            // sets them to 110 and 70 here.
            SpecificationTreeView.Columns3[11].Width = _specificationLibraryModel.IsClass1() ? 110.0 : 0.0;
            SpecificationTreeView.Columns3[12].Width = _specificationLibraryModel.IsClass1() ? 70.0 : 0.0;
            // Indexes 13 to 15 are the three composite columns added in the loop above.
            for (int n = 13; n < 16; n++)
                SpecificationTreeView.Columns3[n].Width = _specificationLibraryModel.IsComposite() ? 70.0 : 0.0;

            // Set 4 never gets extra columns. Every row built with set Four sets a control only on
            // column 0.
            SpecificationTreeView.Columns4[0].Width = 150.0;

            SpecificationTreeView.Columns5[0].Width = 170.0;
            if (SpecificationTreeView.Columns5.Count == 1)
            {
                // Set 5 grows to five columns, indexes 0 to 4, matching the bend header and bend
                // rows.
                foreach (double width in new[] { 110.0, 110.0, 70.0, 110.0 })
                    SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), width));
            }

            SpecificationTreeView.Columns6[0].Width = 170.0;
            if (SpecificationTreeView.Columns6.Count == 1)
            {
                // These fill columns 1 to 3. Set 6 reaches six columns only after the two columns
                // below are added.
                foreach (double width in new[] { 110.0, 110.0, 70.0 })
                    SpecificationTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), width));

                // Reducer rows set up columns 0 to 5, which need these two extra columns. For
                // other specifications they are still created with zero width.
                if (_specificationLibraryModel.IsClass1())
                {
                    SpecificationTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
                    SpecificationTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
                }
                else
                {
                    SpecificationTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 0.0));
                    SpecificationTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 0.0));
                }
            }
            // Columns 4 and 5 are both resized to 110 or 0 on each call, for the same reason as
            // columns 11 and 12 of set 3.
            SpecificationTreeView.Columns6[4].Width = SpecificationTreeView.Columns6[5].Width = _specificationLibraryModel.IsClass1() ? 110.0 : 0.0;

            SpecificationTreeView.Columns7[0].Width = 170.0;
            if (SpecificationTreeView.Columns7.Count == 1)
            {
                // Twelve widths added to the first column give 13 columns, indexes 0 to 12, as
                // used by the tee header and tee entry rows.
                foreach (double width in new[] { 110.0, 110.0, 70.0, 110.0, 110.0, 110.0, 110.0, 110.0, 110.0, 110.0, 110.0, 70.0 })
                    SpecificationTreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), width));
            }

            SpecificationTreeView.Columns8[0].Width = 170.0;
            if (SpecificationTreeView.Columns8.Count == 1)
            {
                // Set 8 reaches six columns, indexes 0 to 5. Flange header and flange rows use
                // columns 0 to 4.
                foreach (double width in new[] { 110.0, 110.0, 70.0, 110.0, 110.0 })
                    SpecificationTreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), width));
            }

            // Event handlers
            SpecificationTreeView.OnInitTextBlock -= InitTextBlock;
            SpecificationTreeView.OnInitTextBox -= InitTextBox;
            SpecificationTreeView.OnInitComboBox -= InitComboBox;
            SpecificationTreeView.OnInitButton -= InitButton;
            SpecificationTreeView.OnTextBoxChanged -= TextBoxChanged;
            SpecificationTreeView.OnComboBoxChanged -= ComboBoxChanged;
            SpecificationTreeView.OnButtonClick -= ButtonClick;
            // Each handler was removed just above, so after these additions each one is attached
            // once, even when the page is rebuilt many times.
            SpecificationTreeView.OnInitTextBlock += InitTextBlock;
            SpecificationTreeView.OnInitTextBox += InitTextBox;
            SpecificationTreeView.OnInitComboBox += InitComboBox;
            SpecificationTreeView.OnInitButton += InitButton;
            SpecificationTreeView.OnTextBoxChanged += TextBoxChanged;
            SpecificationTreeView.OnComboBoxChanged += ComboBoxChanged;
            SpecificationTreeView.OnButtonClick += ButtonClick;

            // General data
            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            // The first general row pairs a text block in column 0 with an editable text box in
            // column 1. Depth 0 puts it at the top level of the tree.
            ExtendedTreeviewItem firstItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1308), 0);
            firstItem.SetControlType(0, ControlType.TextBlock);
            firstItem.SetControlType(1, ControlType.TextBox);
            SpecificationTreeView.Items.Add(firstItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            // The second, third and fourth general rows use a combo box instead of a text box in
            // column 1.
            ExtendedTreeviewItem secondItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(68), 0);
            secondItem.SetControlType(0, ControlType.TextBlock);
            secondItem.SetControlType(1, ControlType.ComboBox);
            SpecificationTreeView.Items.Add(secondItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            ExtendedTreeviewItem thirdItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1312), 0);
            thirdItem.SetControlType(0, ControlType.TextBlock);
            thirdItem.SetControlType(1, ControlType.ComboBox);
            SpecificationTreeView.Items.Add(thirdItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            ExtendedTreeviewItem fourthItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1316), 0);
            fourthItem.SetControlType(0, ControlType.TextBlock);
            fourthItem.SetControlType(1, ControlType.ComboBox);
            SpecificationTreeView.Items.Add(fourthItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            // The fifth and sixth general rows go back to a text box in column 1.
            ExtendedTreeviewItem fifthItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1320), 0);
            fifthItem.SetControlType(0, ControlType.TextBlock);
            fifthItem.SetControlType(1, ControlType.TextBox);
            SpecificationTreeView.Items.Add(fifthItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            ExtendedTreeviewItem sixthItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1324), 0);
            sixthItem.SetControlType(0, ControlType.TextBlock);
            sixthItem.SetControlType(1, ControlType.TextBox);
            SpecificationTreeView.Items.Add(sixthItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            // The group row has only a text block and hides its vertical lines. Its two combo box
            // rows are added to groupItem.Items at depth 1 rather than to the tree itself.
            ExtendedTreeviewItem groupItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1328), 0);
            groupItem.ShowVerticalLines(false);
            groupItem.SetControlType(0, ControlType.TextBlock);
            SpecificationTreeView.Items.Add(groupItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            ExtendedTreeviewItem groupFirstItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1332), 1);
            groupFirstItem.SetControlType(0, ControlType.TextBlock);
            groupFirstItem.SetControlType(1, ControlType.ComboBox);
            groupItem.Items.Add(groupFirstItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.One;
            ExtendedTreeviewItem groupSecondItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1336), 1);
            groupSecondItem.SetControlType(0, ControlType.TextBlock);
            groupSecondItem.SetControlType(1, ControlType.ComboBox);
            groupItem.Items.Add(groupSecondItem);

            // Pipes
            SpecificationTreeView.currentColumns = ColumnsIndex.Two;
            // The pipes section row uses set Two: text block, button, text block in columns 0 to
            // 2.
            ExtendedTreeviewItem pipesItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1340), 0);
            pipesItem.SetControlType(0, ControlType.TextBlock);
            pipesItem.SetControlType(1, ControlType.Button);
            pipesItem.SetControlType(2, ControlType.TextBlock);
            SpecificationTreeView.Items.Add(pipesItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.Three;
            // Set Three is chosen before the header row is created, and it stays current for the
            // unit row and every pipe row below. The header and unit rows fill columns 0 to 19
            // with text blocks.
            ExtendedTreeviewItem pipesHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1344), 1);
            for (int column = 0; column <= 19; column++)
                pipesHeaderItem.SetControlType(column, ControlType.TextBlock);
            pipesItem.Items.Add(pipesHeaderItem);

            ExtendedTreeviewItem pipesUnitItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1348), 1);
            for (int column = 0; column <= 19; column++)
                pipesUnitItem.SetControlType(column, ControlType.TextBlock);
            pipesItem.Items.Add(pipesUnitItem);

            // Each pipe in the specification gets one row under the pipes section, in the order of
            // the Pipes collection. An empty collection leaves only the header and unit rows.
            foreach (SpecificationPipe pipe in _specificationLibraryModel.Pipes)
            {
                ExtendedTreeviewItem pipeItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1352), 1);
                // The SpecificationPipe object is kept on the row in Tag.
                pipeItem.Tag = pipe;
                pipeItem.SetControlType(0, ControlType.TextBlock);
                pipeItem.SetControlType(1, ControlType.ComboBox);
                pipeItem.SetControlType(2, ControlType.ComboBox);
                pipeItem.SetControlType(3, ControlType.ComboBox);
                pipeItem.SetControlType(4, ControlType.TextBox);
                pipeItem.SetControlType(5, ControlType.ComboBox);
                for (int column = 6; column <= 10; column++)
                    pipeItem.SetControlType(column, ControlType.TextBox);
                // Column 11 is a combo box, and it sits on the column whose width depends on
                // IsClass1.
                pipeItem.SetControlType(11, ControlType.ComboBox);
                for (int column = 12; column <= 19; column++)
                    pipeItem.SetControlType(column, ControlType.TextBox);
                // Column 20 is the last column of set 3, the one 20 wide.
                pipeItem.SetControlType(20, ControlType.Button);
                pipesItem.Items.Add(pipeItem);
            }

            // Bends
            SpecificationTreeView.currentColumns = ColumnsIndex.Four;
            // Set Four is enough for the section row, since it uses only column 0. The header and
            // bend rows then switch to set Five.
            ExtendedTreeviewItem bendsItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1356), 0);
            bendsItem.SetControlType(0, ControlType.TextBlock);
            SpecificationTreeView.Items.Add(bendsItem);

            SpecificationTreeView.currentColumns = ColumnsIndex.Five;
            ExtendedTreeviewItem bendsHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1360), 1);
            for (int column = 0; column <= 4; column++)
                bendsHeaderItem.SetControlType(column, ControlType.TextBlock);
            bendsItem.Items.Add(bendsHeaderItem);

            foreach (SpecificationBend bend in _specificationLibraryModel.Bends)
            {
                // Each bend row shows columns 0 to 3 as text blocks. Only column 4 is editable.
                ExtendedTreeviewItem bendItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1364), 1);
                bendItem.Tag = bend;
                for (int column = 0; column <= 3; column++)
                    bendItem.SetControlType(column, ControlType.TextBlock);
                bendItem.SetControlType(4, ControlType.TextBox);
                bendsItem.Items.Add(bendItem);
            }

            // Reducers
            SpecificationTreeView.currentColumns = ColumnsIndex.Four;
            // The reducers section uses set Four, and each reducer gets a depth-1 row with a
            // header and its entries at depth 2.
            ExtendedTreeviewItem reducersItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1368), 0);
            reducersItem.SetControlType(0, ControlType.TextBlock);
            SpecificationTreeView.Items.Add(reducersItem);

            foreach (SpecificationReducer reducer in _specificationLibraryModel.Reducers)
            {
                // currentColumns is set again on every pass because the inner part of the previous
                // pass left it at Six.
                SpecificationTreeView.currentColumns = ColumnsIndex.Four;
                ExtendedTreeviewItem reducerItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1372), 1);
                reducerItem.Tag = reducer;
                reducerItem.SetControlType(0, ControlType.TextBlock);
                reducersItem.Items.Add(reducerItem);

                SpecificationTreeView.currentColumns = ColumnsIndex.Six;
                // The reducer header and entry rows use set Six, columns 0 to 5. Columns 4 and 5
                // are the ones sized 110 or 0 by IsClass1.
                ExtendedTreeviewItem reducerHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1376), 2);
                for (int column = 0; column <= 5; column++)
                    reducerHeaderItem.SetControlType(column, ControlType.TextBlock);
                reducerItem.Items.Add(reducerHeaderItem);

                foreach (SpecificationReducerItem reducerEntry in reducer.Items)
                {
                    SpecificationTreeView.currentColumns = ColumnsIndex.Six;
                    ExtendedTreeviewItem reducerEntryItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1380), 2);
                    reducerEntryItem.Tag = reducerEntry;
                    // Each entry row keeps its SpecificationReducerItem in Tag and its owning
                    // SpecificationReducer in Tag2, so the row refers to both the entry and its
                    // reducer.
                    reducerEntryItem.Tag2 = reducer;
                    for (int column = 0; column <= 2; column++)
                        reducerEntryItem.SetControlType(column, ControlType.TextBlock);
                    for (int column = 3; column <= 5; column++)
                        reducerEntryItem.SetControlType(column, ControlType.TextBox);
                    reducerItem.Items.Add(reducerEntryItem);
                }
            }
            // This brings currentColumns back to Four after the reducer loop, which may have left
            // it at Six, so the tees section row is created with set Four.
            SpecificationTreeView.currentColumns = ColumnsIndex.Four;

            // Tees
            ExtendedTreeviewItem teesItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1384), 0);
            teesItem.SetControlType(0, ControlType.TextBlock);
            SpecificationTreeView.Items.Add(teesItem);

            foreach (SpecificationTee tee in _specificationLibraryModel.Tees)
            {
                // As with reducers, set Four is restored on each pass, since the previous tee's
                // entries left it at Seven.
                SpecificationTreeView.currentColumns = ColumnsIndex.Four;
                ExtendedTreeviewItem teeItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(28), 1);
                teeItem.Tag = tee;
                teeItem.SetControlType(0, ControlType.TextBlock);
                teesItem.Items.Add(teeItem);

                SpecificationTreeView.currentColumns = ColumnsIndex.Seven;
                // The tee header fills all 13 columns of set Seven, indexes 0 to 12.
                ExtendedTreeviewItem teeHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1388), 2);
                for (int column = 0; column <= 12; column++)
                    teeHeaderItem.SetControlType(column, ControlType.TextBlock);
                teeItem.Items.Add(teeHeaderItem);

                foreach (SpecificationTeeItem teeEntry in tee.Items)
                {
                    SpecificationTreeView.currentColumns = ColumnsIndex.Seven;
                    ExtendedTreeviewItem teeEntryItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1392), 2);
                    // Only tee entry rows turn on horizontal lines.
                    teeEntryItem.ShowHorizontalLines(true);
                    teeEntryItem.Tag = teeEntry;
                    // Tag2 holds the owning SpecificationTee, as Tag2 does for reducer entries.
                    teeEntryItem.Tag2 = tee;
                    teeEntryItem.SetControlType(0, ControlType.TextBlock);
                    teeEntryItem.SetControlType(1, ControlType.ComboBox);
                    for (int column = 2; column <= 4; column++)
                        teeEntryItem.SetControlType(column, ControlType.TextBox);
                    // Columns 1 and 5 are combo boxes, columns 2 to 4 and 6 to 9 are text boxes,
                    // and columns 10 to 12 are text blocks only.
                    teeEntryItem.SetControlType(5, ControlType.ComboBox);
                    for (int column = 6; column <= 9; column++)
                        teeEntryItem.SetControlType(column, ControlType.TextBox);
                    for (int column = 10; column <= 12; column++)
                        teeEntryItem.SetControlType(column, ControlType.TextBlock);
                    teeItem.Items.Add(teeEntryItem);
                }
            }
            // This resets currentColumns to Four after the tee loop, so the flanges section row is
            // created with set Four.
            SpecificationTreeView.currentColumns = ColumnsIndex.Four;

            // Flanges
            ExtendedTreeviewItem flangesItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1396), 0);
            flangesItem.SetControlType(0, ControlType.TextBlock);
            SpecificationTreeView.Items.Add(flangesItem);

            // Set Eight stays current for the flange header and every flange row.
            SpecificationTreeView.currentColumns = ColumnsIndex.Eight;
            ExtendedTreeviewItem flangesHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1400), 1);
            for (int column = 0; column <= 4; column++)
                flangesHeaderItem.SetControlType(column, ControlType.TextBlock);
            flangesItem.Items.Add(flangesHeaderItem);

            foreach (SpecificationFlange flange in _specificationLibraryModel.Flanges)
            {
                // Each flange row keeps its SpecificationFlange in Tag. Columns 1 and 2 are combo
                // boxes, and columns 3 and 4 are text blocks.
                ExtendedTreeviewItem flangeItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1404), 1);
                flangeItem.Tag = flange;
                flangeItem.SetControlType(0, ControlType.TextBlock);
                flangeItem.SetControlType(1, ControlType.ComboBox);
                flangeItem.SetControlType(2, ControlType.ComboBox);
                flangeItem.SetControlType(3, ControlType.TextBlock);
                flangeItem.SetControlType(4, ControlType.TextBlock);
                flangesItem.Items.Add(flangeItem);
            }

            // This is the third normal exit. It is reached only after every section has been
            // added.
            _isUpdating = true;
        }
    }
}
