/*
 * Shows one piping library file as an editable tree and writes each edit straight back to disk.
 * OnEvent reacts to hierarchy notifications, loads the selected file into m_PipingLibrary and
 * calls BuildTree, which fills the ExtendedTreeview with rows for pipe groups, bends, reducers and
 * welding tees and attaches the tree's callbacks. The tree then calls the TreeView_Init* handlers
 * to fill each cell from the model object held in the row's Tag, and calls the change and click
 * handlers, which update the model, save it to m_FileName and rebuild. SetApplication must run
 * before any event arrives. The m_IsBuilding and m_IsLoading flags tell the handlers when a
 * rebuild is under way.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
namespace Obdanix.MetaPiping.Specification
{
    public partial class PipingPage : Page
    {
        /// <summary>
        /// Only loads the XAML layout. The page has no library to show until SetApplication has run
        /// and a Selected event has arrived.
        /// </summary>
        public PipingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Supplies translated texts for the messages shown in OnEvent. It is set in SetApplication
        /// and read without a null check, so the messages in OnEvent need SetApplication to have
        /// run first.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Library currently shown and edited. It is null when nothing is selected, when the
        /// selected path has no file, or after an Unselected or Deleted event; BuildTree then
        /// leaves the tree empty. The edit handlers use it without a null check, so they depend on
        /// rows existing only while it is set.
        /// </summary>
        private PipingLibraryModel m_PipingLibrary;
        /// <summary>
        /// Answers whether a standard, schedule or pipe size is referenced by a specification. It
        /// is consulted before deletions so that entries still in use are kept.
        /// </summary>
        private SpecificationLibraryViewModel m_SpecificationLibrary;
        /// <summary>
        /// Path the library was loaded from. Every edit saves the whole library back to this same
        /// path.
        /// </summary>
        private string m_FileName;
        /// <summary>
        /// Set only while BuildTree runs. The text, combo, button and insert handlers return at
        /// once while it is true, so events raised as the tree is refilled neither write to the
        /// model nor save.
        /// </summary>
        private bool m_IsBuilding;
        /// <summary>
        /// True only while OnEvent handles a Selected event. During that build the expansion state
        /// is neither memorized nor restored, and group, reducer and tee rows start collapsed.
        /// </summary>
        private bool m_IsLoading;
        /// <summary>
        /// Accent-coloured brush used for the caption text of column header rows.
        /// </summary>
        private SolidColorBrush m_HeaderBrush = ResourceHelper.CreateColorBrush(ResourceHelper.BaseColors.Accent);
        private SolidColorBrush m_SecondBrush;
        /// <summary>
        /// Holds the Units object whose labels become the tooltips of header captions. It is
        /// replaced whenever the library's unit system is read in TreeView_InitComboBox or changed
        /// in TreeView_ComboBoxChanged.
        /// </summary>
        private Model m_Model = new Model();
        /// <summary>
        /// When true and the library is not metric, lengths and diameters are shown and read with
        /// the StrUtils imperial helpers; otherwise they are plain double text.
        /// </summary>
        private bool m_UseImperialFormat;

        /// <summary>
        /// Stores the two collaborators and forgets any loaded library. The tree is not rebuilt
        /// here, so a later Selected event is what brings a library into view.
        /// </summary>
        public void SetApplication(
          IObdanixApplication aApplication,
          SpecificationLibraryViewModel aSpecificationLibraryViewModel)
        {
            m_Application = aApplication;
            m_SpecificationLibrary = aSpecificationLibraryViewModel;
            m_PipingLibrary = null;
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// Handles one hierarchy notification for aPath. The returned bool lets the caller go ahead
        /// (true) or stop (false); this matters for Selecting and Deleting, and any event type not
        /// listed falls through to true.
        /// </summary>
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            switch (aEventType)
            {
                case HierarchyEventType.Unselected:
                    // Losing the selection drops the library. BuildTree with a null library only
                    // clears the tree.
                    m_PipingLibrary = null;
                    BuildTree();
                    return true;
                case HierarchyEventType.Created:
                    // The new library file is named as the path plus a fixed suffix string, while
                    // the model's own name is only the last segment of the path. For a path ending
                    // in segment X, the model is named X.
                    string lFileName = aPath + MethodDispatcher.HiddenString(2280);
                    string lName = System.IO.Path.GetFileName(aPath);
                    // An existing file is never overwritten. The user gets a translated message,
                    // and the event still returns true.
                    if (System.IO.File.Exists(lFileName))
                    {
                        MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(292)));
                        return true;
                    }
                    // Writes a fresh, empty library to disk. It is not loaded here; that happens
                    // when the entry is later selected.
                    new PipingLibraryModel(lName).SaveToFile(lFileName);
                    return true;
                case HierarchyEventType.Deleted:
                    // After a delete the library reference is dropped and the tree emptied, the
                    // same as for Unselected.
                    m_PipingLibrary = null;
                    BuildTree();
                    return true;
                case HierarchyEventType.Selected:
                    // Unlike Created, this uses the selected path itself as the file name. If no
                    // file exists there, m_PipingLibrary stays null and the tree is shown empty.
                    m_FileName = aPath;
                    m_PipingLibrary = null;
                    // m_IsLoading stays set across LoadFromFile and BuildTree. The new tree
                    // therefore starts collapsed instead of taking the expansion state remembered
                    // from the previous library.
                    m_IsLoading = true;
                    if (System.IO.File.Exists(m_FileName))
                    {
                        // An empty model is created first and then filled from the file; the name
                        // passed here is whatever LoadFromFile leaves in place.
                        m_PipingLibrary = new PipingLibraryModel("");
                        m_PipingLibrary.LoadFromFile(m_FileName);
                    }
                    BuildTree();
                    m_IsLoading = false;
                    return true;
                case HierarchyEventType.Selecting:
                    // Allows selection only for paths that are not directories. The attribute mask
                    // test is true for folders, so a folder yields false and a file yields true.
                    return (System.IO.File.GetAttributes(aPath) & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory;
                case HierarchyEventType.Renaming:
                    return true;
                case HierarchyEventType.Deleting:
                    // With no library loaded, the path is treated as a folder. It may be deleted
                    // only when it has no files and no subfolders; otherwise a translated message
                    // is shown and false vetoes the delete.
                    if (m_PipingLibrary == null)
                    {
                        if (System.IO.Directory.GetFiles(aPath).Length == 0 && System.IO.Directory.GetDirectories(aPath).Length == 0)
                            return true;
                        MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(2128)));
                        return false;
                    }
                    // With a library loaded, deletion is vetoed while any specification still
                    // refers to the library's Standard.
                    if (m_SpecificationLibrary.PipingLibraryIsUsedInSpecification(m_PipingLibrary.Standard))
                    {
                        MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(2284)));
                        return false;
                    }
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds every row from m_PipingLibrary. It clears the tree, sets the column layouts,
        /// re-attaches the callbacks, then adds one row per model object, with the object in Tag
        /// and, for child rows, the owning container in Tag2. The delete and insert handlers rely
        /// on those Tag2 owners. Cell contents are not set here; the tree asks the TreeView_Init*
        /// handlers for them by row group string and column.
        /// </summary>
        private void BuildTree()
        {
            m_IsBuilding = true;
            // On ordinary rebuilds the user's expanded nodes are remembered before clearing and
            // restored at the end. On a fresh load both steps are skipped.
            if (!m_IsLoading)
                TreeView.MemorizeExpands();
            TreeView.Clear();

            if (m_PipingLibrary != null)
            {
                // Every column set gets a 150-wide first column plus extra columns. The counts
                // match the rows below: for example, Columns3 receives four 100-wide and one
                // 20-wide column, the same six cells 0 to 5 that pipe rows fill with a label, four
                // text boxes and a button.
                TreeView.Columns1[0].Width = 150.0;
                TreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400.0));
                TreeView.Columns2[0].Width = 150.0;
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
                TreeView.Columns3[0].Width = 150.0;
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
                TreeView.Columns4[0].Width = 150.0;
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
                TreeView.Columns5[0].Width = 150.0;
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
                TreeView.Columns6[0].Width = 150.0;
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));

                // Each handler is removed before it is added. Repeated rebuilds therefore keep
                // exactly one subscription per event, because removing a delegate that is not
                // subscribed does nothing for an ordinary event.
                TreeView.OnInitTextBlock -= new ExtendedTreeview.InitTextBlockHandler(TreeView_InitTextBlock);
                TreeView.OnInitTextBox -= new ExtendedTreeview.InitTextBoxHandler(TreeView_InitTextBox);
                TreeView.OnInitComboBox -= new ExtendedTreeview.InitComboBoxHandler(TreeView_InitComboBox);
                TreeView.OnInitButton -= new ExtendedTreeview.InitButtonHandler(TreeView_InitButton);
                TreeView.OnTextBoxChanged -= new ExtendedTreeview.TextBoxChangedHandler(TreeView_TextBoxChanged);
                TreeView.OnComboBoxChanged -= new ExtendedTreeview.ComboBoxChangedHandler(TreeView_ComboBoxChanged);
                TreeView.OnButtonClick -= new ExtendedTreeview.ButtonClickHandler(TreeView_ButtonClick);
                TreeView.OnInsertButtonClick -= new ExtendedTreeview.InsertButtonClickHandler(TreeView_InsertButtonClick);
                TreeView.OnInitTextBlock += new ExtendedTreeview.InitTextBlockHandler(TreeView_InitTextBlock);
                TreeView.OnInitTextBox += new ExtendedTreeview.InitTextBoxHandler(TreeView_InitTextBox);
                TreeView.OnInitComboBox += new ExtendedTreeview.InitComboBoxHandler(TreeView_InitComboBox);
                TreeView.OnInitButton += new ExtendedTreeview.InitButtonHandler(TreeView_InitButton);
                TreeView.OnTextBoxChanged += new ExtendedTreeview.TextBoxChangedHandler(TreeView_TextBoxChanged);
                TreeView.OnComboBoxChanged += new ExtendedTreeview.ComboBoxChangedHandler(TreeView_ComboBoxChanged);
                TreeView.OnButtonClick += new ExtendedTreeview.ButtonClickHandler(TreeView_ButtonClick);
                TreeView.OnInsertButtonClick += new ExtendedTreeview.InsertButtonClickHandler(TreeView_InsertButtonClick);

                // currentColumns is set before a row is constructed, and rows created while it
                // holds a value belong to that column layout. The first two rows use the Header
                // layout.
                TreeView.currentColumns = ColumnsIndex.Header;
                // Row that shows the library's Standard; both of its cells are read-only text
                // blocks.
                ExtendedTreeviewItem lLibraryItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2288), 0);
                lLibraryItem.SetControlType(0, ControlType.TextBlock);
                lLibraryItem.SetControlType(1, ControlType.TextBlock);
                TreeView.Items.Add(lLibraryItem);

                // The second cell of the units row is a ComboBox. TreeView_InitComboBox fills it,
                // and a change goes through TreeView_ComboBoxChanged.
                ExtendedTreeviewItem lUnitsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2164), 0);
                lUnitsItem.SetControlType(0, ControlType.TextBlock);
                lUnitsItem.SetControlType(1, ControlType.ComboBox);
                TreeView.Items.Add(lUnitsItem);

                TreeView.currentColumns = ColumnsIndex.Global;
                // Top-level pipes row. Its button in column 1 reaches the add-group branch of
                // TreeView_ButtonClick.
                ExtendedTreeviewItem lPipesItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1340), 0);
                lPipesItem.SetControlType(0, ControlType.TextBlock);
                lPipesItem.SetControlType(1, ControlType.Button);
                TreeView.Items.Add(lPipesItem);

                // For each pipe group this adds a group row whose button deletes the group, a
                // column-header row whose button adds a pipe, and then one editable row per pipe.
                foreach (PipeGroupModel lGroup in m_PipingLibrary.PipeGroups)
                {
                    TreeView.currentColumns = ColumnsIndex.Global;
                    ExtendedTreeviewItem lGroupItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2292), 1);
                    lGroupItem.Tag = lGroup;
                    lGroupItem.SetControlType(0, ControlType.TextBlock);
                    lGroupItem.SetControlType(1, ControlType.Button);
                    lPipesItem.Items.Add(lGroupItem);
                    // Groups open expanded on an ordinary rebuild and collapsed on a fresh load.
                    // On ordinary rebuilds, RestoreExpands at the end may still change this.
                    lGroupItem.IsExpanded = !m_IsLoading;

                    TreeView.currentColumns = ColumnsIndex.GroupPipes;
                    // The header row also carries the group in Tag, so its button knows which
                    // group receives a new pipe.
                    ExtendedTreeviewItem lGroupHeader = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2296), 2);
                    lGroupHeader.Tag = lGroup;
                    lGroupHeader.SetControlType(0, ControlType.TextBlock);
                    lGroupHeader.SetControlType(1, ControlType.TextBlock);
                    lGroupHeader.SetControlType(2, ControlType.TextBlock);
                    lGroupHeader.SetControlType(3, ControlType.TextBlock);
                    lGroupHeader.SetControlType(4, ControlType.TextBlock);
                    lGroupHeader.SetControlType(5, ControlType.Button);
                    lGroupItem.Items.Add(lGroupHeader);

                    // currentColumns is not reset inside this loop, so pipe rows keep the
                    // GroupPipes layout set for the header just above.
                    foreach (PipeModel lPipe in lGroup.Pipes)
                    {
                        ExtendedTreeviewItem lPipeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1352), 2);
                        // Insertable rows are the ones TreeView_InsertButtonClick acts on. It
                        // places a new entry right after this row's model object.
                        lPipeItem.Insertable = true;
                        lPipeItem.Tag = lPipe;
                        // Tag2 keeps the owning group, which is needed to delete or insert pipes
                        // in that group's list.
                        lPipeItem.Tag2 = lGroup;
                        lPipeItem.SetControlType(0, ControlType.TextBlock);
                        lPipeItem.SetControlType(1, ControlType.TextBox);
                        lPipeItem.SetControlType(2, ControlType.TextBox);
                        lPipeItem.SetControlType(3, ControlType.TextBox);
                        lPipeItem.SetControlType(4, ControlType.TextBox);
                        lPipeItem.SetControlType(5, ControlType.Button);
                        lGroupItem.Items.Add(lPipeItem);
                    }
                }

                TreeView.currentColumns = ColumnsIndex.Global;
                // Bends have one shared header row nested under the bends row. Each bend row hangs
                // under that header, not directly under the bends row.
                ExtendedTreeviewItem lBendsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1356), 0);
                lBendsItem.SetControlType(0, ControlType.TextBlock);
                lBendsItem.SetControlType(1, ControlType.Button);
                TreeView.Items.Add(lBendsItem);

                TreeView.currentColumns = ColumnsIndex.Bends;
                ExtendedTreeviewItem lBendsHeader = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2300), 1);
                lBendsHeader.SetControlType(0, ControlType.TextBlock);
                lBendsHeader.SetControlType(1, ControlType.TextBlock);
                lBendsHeader.SetControlType(2, ControlType.TextBlock);
                lBendsHeader.SetControlType(3, ControlType.TextBlock);
                lBendsItem.Items.Add(lBendsHeader);

                // Each bend row has a DN label, three text boxes (two lengths and a mass) and a
                // delete button in cell 4.
                foreach (PipeBend lBend in m_PipingLibrary.PipeBends)
                {
                    TreeView.currentColumns = ColumnsIndex.Bends;
                    ExtendedTreeviewItem lBendItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1364), 2);
                    lBendItem.Insertable = true;
                    lBendItem.Tag = lBend;
                    lBendItem.SetControlType(0, ControlType.TextBlock);
                    lBendItem.SetControlType(1, ControlType.TextBox);
                    lBendItem.SetControlType(2, ControlType.TextBox);
                    lBendItem.SetControlType(3, ControlType.TextBox);
                    lBendItem.SetControlType(4, ControlType.Button);
                    lBendsHeader.Items.Add(lBendItem);
                }

                TreeView.currentColumns = ColumnsIndex.Global;
                // Top-level reducers row. Its button opens the size list used to add a reducer.
                ExtendedTreeviewItem lReducersItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1368), 0);
                lReducersItem.SetControlType(0, ControlType.TextBlock);
                lReducersItem.SetControlType(1, ControlType.Button);
                TreeView.Items.Add(lReducersItem);

                // Each reducer gets a row with a delete button, a header row whose button adds a
                // size, and one editable row per reducer item. Tag2 on each item row points back
                // to its reducer.
                foreach (PipeReducer lReducer in m_PipingLibrary.PipeReducers)
                {
                    TreeView.currentColumns = ColumnsIndex.Global;
                    ExtendedTreeviewItem lReducerItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2304), 1);
                    lReducerItem.Tag = lReducer;
                    lReducerItem.SetControlType(0, ControlType.TextBlock);
                    lReducerItem.SetControlType(1, ControlType.Button);
                    lReducersItem.Items.Add(lReducerItem);
                    lReducerItem.IsExpanded = !m_IsLoading;

                    TreeView.currentColumns = ColumnsIndex.ReducerItem;
                    ExtendedTreeviewItem lReducerHeader = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2308), 2);
                    lReducerHeader.Tag = lReducer;
                    lReducerHeader.SetControlType(0, ControlType.TextBlock);
                    lReducerHeader.SetControlType(1, ControlType.TextBlock);
                    lReducerHeader.SetControlType(2, ControlType.TextBlock);
                    lReducerHeader.SetControlType(3, ControlType.Button);
                    lReducerItem.Items.Add(lReducerHeader);

                    foreach (PipeReducerItem lItem in lReducer.Items)
                    {
                        TreeView.currentColumns = ColumnsIndex.ReducerItem;
                        // Reducer item rows are siblings of the header row under the reducer row,
                        // and they share the ReducerItem layout: DN, length, mass and a delete
                        // button.
                        ExtendedTreeviewItem lSizeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1380), 2);
                        lSizeItem.Insertable = true;
                        lSizeItem.Tag = lItem;
                        lSizeItem.Tag2 = lReducer;
                        lSizeItem.SetControlType(0, ControlType.TextBlock);
                        lSizeItem.SetControlType(1, ControlType.TextBox);
                        lSizeItem.SetControlType(2, ControlType.TextBox);
                        lSizeItem.SetControlType(3, ControlType.Button);
                        lReducerItem.Items.Add(lSizeItem);
                    }
                }

                TreeView.currentColumns = ColumnsIndex.Global;
                // Top-level tees row. Its button adds a tee for a pipe size that has none yet.
                ExtendedTreeviewItem lTeesItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2312), 0);
                lTeesItem.SetControlType(0, ControlType.TextBlock);
                lTeesItem.SetControlType(1, ControlType.Button);
                TreeView.Items.Add(lTeesItem);

                // Each tee gets a row, a length row that edits the tee's own Length, a branch
                // header whose button adds a branch size, and one row per branch.
                foreach (WeldingTee lTee in m_PipingLibrary.WeldingTees)
                {
                    TreeView.currentColumns = ColumnsIndex.Global;
                    ExtendedTreeviewItem lTeeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1828), 1);
                    lTeeItem.Tag = lTee;
                    lTeeItem.SetControlType(0, ControlType.TextBlock);
                    lTeeItem.SetControlType(1, ControlType.Button);
                    lTeesItem.Items.Add(lTeeItem);
                    lTeeItem.IsExpanded = !m_IsLoading;

                    TreeView.currentColumns = ColumnsIndex.TeeToBranchSize;
                    // The length row has only a caption cell and one text box bound to the tee's
                    // Length.
                    ExtendedTreeviewItem lLengthItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2316), 2);
                    lLengthItem.Tag = lTee;
                    lLengthItem.SetControlType(0, ControlType.TextBlock);
                    lLengthItem.SetControlType(1, ControlType.TextBox);
                    lTeeItem.Items.Add(lLengthItem);

                    // The branch header reuses the ReducerItem layout: label, length, mass and a
                    // button in cells 0 to 3.
                    TreeView.currentColumns = ColumnsIndex.ReducerItem;
                    ExtendedTreeviewItem lBranchesHeader = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2320), 2);
                    lBranchesHeader.Tag = lTee;
                    lBranchesHeader.SetControlType(0, ControlType.TextBlock);
                    lBranchesHeader.SetControlType(1, ControlType.TextBlock);
                    lBranchesHeader.SetControlType(2, ControlType.TextBlock);
                    lBranchesHeader.SetControlType(3, ControlType.Button);
                    lTeeItem.Items.Add(lBranchesHeader);

                    // Branch rows keep the ReducerItem layout set for the header, and Tag2 holds
                    // the tee for delete and insert.
                    foreach (PipeBranchItem lBranch in lTee.Branches)
                    {
                        ExtendedTreeviewItem lBranchItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2324), 2);
                        lBranchItem.Insertable = true;
                        lBranchItem.Tag = lBranch;
                        lBranchItem.Tag2 = lTee;
                        lBranchItem.SetControlType(0, ControlType.TextBlock);
                        lBranchItem.SetControlType(1, ControlType.TextBox);
                        lBranchItem.SetControlType(2, ControlType.TextBox);
                        lBranchItem.SetControlType(3, ControlType.Button);
                        lTeeItem.Items.Add(lBranchItem);
                    }
                }

                // Five blank rows, with an empty group string and no column layout, close the
                // tree.
                TreeView.currentColumns = ColumnsIndex.None;
                TreeView.Items.Add(new ExtendedTreeviewItem(TreeView, "", 0));
                TreeView.Items.Add(new ExtendedTreeviewItem(TreeView, "", 0));
                TreeView.Items.Add(new ExtendedTreeviewItem(TreeView, "", 0));
                TreeView.Items.Add(new ExtendedTreeviewItem(TreeView, "", 0));
                TreeView.Items.Add(new ExtendedTreeviewItem(TreeView, "", 0));
            }

            // The memorized expansion state is put back only on non-load rebuilds, after every row
            // exists. m_IsBuilding is cleared last, so the handlers ignore everything up to this
            // point.
            if (!m_IsLoading)
                TreeView.RestoreExpands();
            m_IsBuilding = false;
        }

        /// <summary>
        /// Fills a read-only cell for the row group aGroup and column aColumn. Data rows show the
        /// DN of the model object in Tag, section rows show a bold fixed label, and header rows
        /// show accent-coloured captions whose tooltips carry unit labels from m_Model.Units. A
        /// null or unmatched group leaves the text block untouched. Each cast relies on the row
        /// having been created with the matching model type in Tag for that group string.
        /// </summary>
        private void TreeView_InitTextBlock(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          TextBlock aTextBlock,
          string aGroup,
          int aColumn)
        {
            if (aGroup == null)
                return;

            // Bend rows show the DN of their PipeBend. Every column that is a text block gets the
            // same text, though only column 0 is one.
            if (aGroup == MethodDispatcher.HiddenString(1364))
            {
                aTextBlock.Text = ((PipeBend)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1356))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(1356);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1340))
            {
                // The pipes section row shows a label string that differs from its own group
                // string.
                aTextBlock.Text = MethodDispatcher.HiddenString(2344);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2324))
            {
                // Branch rows show the branch DN, taken from the PipeBranchItem in Tag.
                aTextBlock.Text = ((PipeBranchItem)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1404))
            {
                // Rows of this group are expected to carry a PipeFlange in Tag.
                aTextBlock.Text = ((PipeFlange)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2164))
            {
                // The units row caption in column 0. Column 1 of that row is a combo box and never
                // reaches this method.
                aTextBlock.Text = MethodDispatcher.HiddenString(68);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1396))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(1396);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2292))
            {
                // Group rows show the group DN, which is also the name matched against bends,
                // reducers and tees elsewhere.
                aTextBlock.Text = ((PipeGroupModel)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1368))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(1368);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1848))
            {
                aTextBlock.Text = ((Weldolet)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2332))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2332);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1776))
            {
                // Flange type rows leave column 0 blank and show the type name from
                // PipeFlange.GetFlangeTypeString in column 1; any other column is left unchanged.
                FlangeTypeItem lFlangeType = (FlangeTypeItem)aExtendedTreeviewItem.Tag;
                if (aColumn == 0)
                    aTextBlock.Text = "";
                else if (aColumn == 1)
                    aTextBlock.Text = PipeFlange.GetFlangeTypeString(lFlangeType.Type);
            }
            else if (aGroup == MethodDispatcher.HiddenString(1828))
            {
                // Tee rows show the DN of their WeldingTee.
                aTextBlock.Text = ((WeldingTee)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(1380))
            {
                aTextBlock.Text = ((PipeReducerItem)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2304))
            {
                // Reducer rows show the DN of the reducer, which later sets the size threshold for
                // its items.
                aTextBlock.Text = ((PipeReducer)aExtendedTreeviewItem.Tag).DN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2312))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2352);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2288))
            {
                // On the library row, column 0 is a bold caption and every other column shows the
                // library's Standard.
                if (aColumn == 0)
                {
                    aTextBlock.Text = MethodDispatcher.HiddenString(2132);
                    aTextBlock.FontWeight = FontWeights.Bold;
                }
                else
                {
                    aTextBlock.Text = m_PipingLibrary.Standard;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2328))
            {
                // Header caption in the accent brush with a single fixed text.
                aTextBlock.Foreground = m_HeaderBrush;
                aTextBlock.Text = MethodDispatcher.HiddenString(1268);
            }
            else if (aGroup == MethodDispatcher.HiddenString(2300))
            {
                // Bend header captions. Column 0 is plain text, columns 1 and 2 are lengths with
                // length-unit tooltips, and column 3 is mass with a mass-unit tooltip; columns
                // outside 0 to 3 stay unchanged.
                aTextBlock.Foreground = m_HeaderBrush;
                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = MethodDispatcher.HiddenString(524);
                        break;
                    case 1:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1524);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1528);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1532);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2296))
            {
                // Pipe group header captions. Column 0 is blank, column 1 is plain, columns 2 and
                // 3 carry diameter-unit tooltips, and column 4 carries a linear-mass tooltip.
                aTextBlock.Foreground = m_HeaderBrush;
                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = "";
                        break;
                    case 1:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1424);
                        break;
                    case 2:
                        aTextBlock.Text = MethodDispatcher.HiddenString(2348);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 3:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1536);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 4:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1448);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.LinearMass);
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2340))
            {
                aTextBlock.Foreground = m_HeaderBrush;
                aTextBlock.Text = MethodDispatcher.HiddenString(2024);
            }
            else if (aGroup == MethodDispatcher.HiddenString(2320))
            {
                // Branch header captions for the label, length and mass columns. Cell 3 is the add
                // button.
                aTextBlock.Foreground = m_HeaderBrush;
                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1560);
                        break;
                    case 1:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1544);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1532);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(1960))
            {
                // Flange type header captions. Column 0 is blank, column 1 is plain, column 2 is
                // length and column 3 is mass.
                aTextBlock.Foreground = m_HeaderBrush;
                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = "";
                        break;
                    case 1:
                        aTextBlock.Text = MethodDispatcher.HiddenString(64);
                        break;
                    case 2:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1544);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1532);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2316))
            {
                // Caption of the tee length row, with a length-unit tooltip; the column is not
                // checked.
                aTextBlock.Foreground = m_HeaderBrush;
                aTextBlock.Text = MethodDispatcher.HiddenString(1544);
                aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
            }
            else if (aGroup == MethodDispatcher.HiddenString(2308))
            {
                // Reducer header captions matching the item rows: label, length and mass.
                aTextBlock.Foreground = m_HeaderBrush;
                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1540);
                        break;
                    case 1:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1544);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1532);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2336))
            {
                // Five-column header caption set: blank, plain, length, diameter and mass.
                aTextBlock.Foreground = m_HeaderBrush;
                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = "";
                        break;
                    case 1:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1424);
                        break;
                    case 2:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1544);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        aTextBlock.Text = MethodDispatcher.HiddenString(2356);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 4:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1532);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the current model value into an editable cell. Lengths and diameters go through
        /// StrUtils.WriteImperialLength when imperial format is on and the library is not metric.
        /// Masses, linear masses, PN texts and weldolet values always use plain ToString, which
        /// formats with the current culture.
        /// </summary>
        private void TreeView_InitTextBox(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          TextBox aTextBox,
          string aGroup,
          int aColumn)
        {
            if (aGroup == null)
                return;

            if (aGroup == MethodDispatcher.HiddenString(1364))
            {
                PipeBend lBend = (PipeBend)aExtendedTreeviewItem.Tag;
                switch (aColumn)
                {
                    case 1:
                        // Example: for an Imperial library with m_UseImperialFormat false, LR =
                        // 12.5 shows as 12.5; only when both conditions hold is the imperial
                        // writer used.
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                            aTextBox.Text = StrUtils.WriteImperialLength(lBend.LR, 1.0, 20);
                        else
                            aTextBox.Text = lBend.LR.ToString();
                        break;
                    case 2:
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                            aTextBox.Text = StrUtils.WriteImperialLength(lBend.SR, 1.0, 20);
                        else
                            aTextBox.Text = lBend.SR.ToString();
                        break;
                    case 3:
                        // Mass is always plain text, whatever the unit system.
                        aTextBox.Text = lBend.Mass.ToString();
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(1352))
            {
                PipeModel lPipe = (PipeModel)aExtendedTreeviewItem.Tag;
                switch (aColumn)
                {
                    case 1:
                        // PN is free text and is shown exactly as stored.
                        aTextBox.Text = lPipe.PN;
                        break;
                    case 2:
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                            aTextBox.Text = StrUtils.WriteImperialLength(lPipe.OutsideDiameter, 1.0, 20);
                        else
                            aTextBox.Text = lPipe.OutsideDiameter.ToString();
                        break;
                    case 3:
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                            aTextBox.Text = StrUtils.WriteImperialLength(lPipe.Thickness, 1.0, 20);
                        else
                            aTextBox.Text = lPipe.Thickness.ToString();
                        break;
                    case 4:
                        // Linear mass is never formatted as an imperial length.
                        aTextBox.Text = lPipe.LinearMass.ToString();
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2324))
            {
                // Branch rows edit the length in column 1 and the mass in column 2.
                PipeBranchItem lBranch = (PipeBranchItem)aExtendedTreeviewItem.Tag;
                if (aColumn == 1)
                {
                    if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                        aTextBox.Text = StrUtils.WriteImperialLength(lBranch.Length, 1.0, 20);
                    else
                        aTextBox.Text = lBranch.Length.ToString();
                }
                else if (aColumn == 2)
                {
                    aTextBox.Text = lBranch.Mass.ToString();
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(1776))
            {
                FlangeTypeItem lFlangeType = (FlangeTypeItem)aExtendedTreeviewItem.Tag;
                // For flange types, column 2 is the length and column 3 the mass. Column 1 is a
                // text block filled in TreeView_InitTextBlock.
                if (aColumn == 2)
                {
                    if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                        aTextBox.Text = StrUtils.WriteImperialLength(lFlangeType.Length, 1.0, 20);
                    else
                        aTextBox.Text = lFlangeType.Length.ToString();
                }
                else if (aColumn == 3)
                {
                    aTextBox.Text = lFlangeType.Mass.ToString();
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2360))
            {
                // Weldolet values are written plainly, with no imperial formatting even for
                // Length.
                WeldoletItem lWeldolet = (WeldoletItem)aExtendedTreeviewItem.Tag;
                switch (aColumn)
                {
                    case 1:
                        aTextBox.Text = lWeldolet.PN;
                        break;
                    case 2:
                        aTextBox.Text = lWeldolet.Length.ToString();
                        break;
                    case 3:
                        aTextBox.Text = lWeldolet.Rp.ToString();
                        break;
                    case 4:
                        aTextBox.Text = lWeldolet.Mass.ToString();
                        break;
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(1380))
            {
                // Reducer items edit the length in column 1 and the mass in column 2; only the
                // length follows the imperial setting.
                PipeReducerItem lItem = (PipeReducerItem)aExtendedTreeviewItem.Tag;
                if (aColumn == 1)
                {
                    if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                        aTextBox.Text = StrUtils.WriteImperialLength(lItem.Length, 1.0, 20);
                    else
                        aTextBox.Text = lItem.Length.ToString();
                }
                else if (aColumn == 2)
                {
                    aTextBox.Text = lItem.Mass.ToString();
                }
            }
            else if (aGroup == MethodDispatcher.HiddenString(2328))
            {
                // The flange pressure row holds its PN text in a text cell, whatever the column.
                aTextBox.Text = ((FlangePressionItem)aExtendedTreeviewItem.Tag).PN;
            }
            else if (aGroup == MethodDispatcher.HiddenString(2316))
            {
                // The tee length row has one text box, so the column is not checked.
                WeldingTee lTee = (WeldingTee)aExtendedTreeviewItem.Tag;
                if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                    aTextBox.Text = StrUtils.WriteImperialLength(lTee.Length, 1.0, 20);
                else
                    aTextBox.Text = lTee.Length.ToString();
            }
        }

        /// <summary>
        /// Every combo box is emptied first, and only the units row is refilled, by
        /// CommonMethods.OnInitComboBox with the library's unit system passed as an int. It also
        /// resets m_Model.Units so header tooltips match the library: Metric stays Metric, and any
        /// other value becomes Imperial.
        /// </summary>
        private void TreeView_InitComboBox(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          ComboBox aComboBox,
          string aGroup,
          int aColumn)
        {
            aComboBox.Items.Clear();
            if (aGroup == MethodDispatcher.HiddenString(2164))
            {
                CommonMethods.OnInitComboBox((int)m_PipingLibrary.Units, aComboBox, MethodDispatcher.HiddenString(68), aColumn);
                m_Model.Units = new Units(m_PipingLibrary.Units == UNITSYSTEM.Metric ? UNITSYSTEM.Metric : UNITSYSTEM.Imperial);
            }
        }

        /// <summary>
        /// Gives each button a 16x16 icon chosen by group. The first list holds section and header
        /// groups, most of whose clicks in TreeView_ButtonClick add entries. The second holds data
        /// rows, most of whose clicks delete them. A group in neither list keeps its button content
        /// unchanged.
        /// </summary>
        private void TreeView_InitButton(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          Button aButton,
          string aGroup,
          int aColumn)
        {
            if (aGroup == null)
                return;

            string lIcon;
            if (aGroup == MethodDispatcher.HiddenString(1356) ||
                aGroup == MethodDispatcher.HiddenString(1340) ||
                aGroup == MethodDispatcher.HiddenString(1396) ||
                aGroup == MethodDispatcher.HiddenString(1368) ||
                aGroup == MethodDispatcher.HiddenString(2332) ||
                aGroup == MethodDispatcher.HiddenString(2312) ||
                aGroup == MethodDispatcher.HiddenString(2296) ||
                aGroup == MethodDispatcher.HiddenString(2340) ||
                aGroup == MethodDispatcher.HiddenString(2320) ||
                aGroup == MethodDispatcher.HiddenString(1960) ||
                aGroup == MethodDispatcher.HiddenString(2308) ||
                aGroup == MethodDispatcher.HiddenString(2336))
            {
                lIcon = MethodDispatcher.HiddenString(340);
            }
            else if (aGroup == MethodDispatcher.HiddenString(1364) ||
                     aGroup == MethodDispatcher.HiddenString(1352) ||
                     aGroup == MethodDispatcher.HiddenString(2324) ||
                     aGroup == MethodDispatcher.HiddenString(1404) ||
                     aGroup == MethodDispatcher.HiddenString(2292) ||
                     aGroup == MethodDispatcher.HiddenString(1848) ||
                     aGroup == MethodDispatcher.HiddenString(1776) ||
                     aGroup == MethodDispatcher.HiddenString(1828) ||
                     aGroup == MethodDispatcher.HiddenString(1380) ||
                     aGroup == MethodDispatcher.HiddenString(2304) ||
                     aGroup == MethodDispatcher.HiddenString(2360) ||
                     aGroup == MethodDispatcher.HiddenString(2328))
            {
                lIcon = MethodDispatcher.HiddenString(344);
            }
            else
            {
                return;
            }

            // The UriSource assignment sits between BeginInit and EndInit, which BitmapImage
            // requires when properties are set after construction; changing it after EndInit
            // throws.
            BitmapImage lBitmap = new BitmapImage();
            lBitmap.BeginInit();
            lBitmap.UriSource = new Uri(lIcon, UriKind.Relative);
            lBitmap.EndInit();
            Image lImage = new Image();
            lImage.Width = 16.0;
            lImage.Height = 16.0;
            lImage.Source = lBitmap;
            aButton.Content = lImage;
        }

        /// <summary>
        /// Writes an edited cell back into the model object in Tag and saves the whole library to
        /// m_FileName right away, so each reported change causes a file write. Text that cannot be
        /// read becomes 0.0 rather than being rejected; for example, abc in a thickness cell stores
        /// 0. The tree is not rebuilt, so the text box keeps what the user typed.
        /// </summary>
        private void TreeView_TextBoxChanged(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          TextBox aTextBox,
          string aGroup,
          int aColumn)
        {
            if (m_IsBuilding)
                return;
            if (aGroup == null)
                return;

            // Shared parse result, reset to 0.0 so that failed reads in every branch store zero.
            double lValue = 0.0;
            if (aGroup == MethodDispatcher.HiddenString(1352))
            {
                PipeModel lPipe = (PipeModel)aExtendedTreeviewItem.Tag;
                switch (aColumn)
                {
                    case 1:
                        // PN is copied as raw text with no validation; an empty string is stored
                        // as-is.
                        lPipe.PN = aTextBox.Text;
                        break;
                    case 2:
                        // In imperial mode only ReadImperialLength is tried; otherwise
                        // double.TryParse with the current culture is used. With a metric library
                        // and a culture using a dot as the decimal mark, 114.3 gives 114.3, while
                        // 114,3 gives 0 in that culture.
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                        {
                            if (!StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                                lValue = 0.0;
                        }
                        else if (!double.TryParse(aTextBox.Text, out lValue))
                            lValue = 0.0;
                        lPipe.OutsideDiameter = lValue;
                        break;
                    case 3:
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                        {
                            if (!StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                                lValue = 0.0;
                        }
                        else if (!double.TryParse(aTextBox.Text, out lValue))
                            lValue = 0.0;
                        lPipe.Thickness = lValue;
                        break;
                    case 4:
                        // Linear mass is always read as a plain double, even in imperial mode.
                        if (!double.TryParse(aTextBox.Text, out lValue))
                            lValue = 0.0;
                        lPipe.LinearMass = lValue;
                        break;
                }
                // Saved after every pipe edit, including PN text changes.
                m_PipingLibrary.SaveToFile(m_FileName);
            }
            else if (aGroup == MethodDispatcher.HiddenString(1364))
            {
                PipeBend lBend = (PipeBend)aExtendedTreeviewItem.Tag;
                // Bend cells are first parsed as plain doubles. For the length columns in imperial
                // mode, ReadImperialLength then replaces that value, and if it fails the value
                // becomes 0 even when the plain parse succeeded. The mass column keeps the plain
                // result.
                if (!double.TryParse(aTextBox.Text, out lValue))
                    lValue = 0.0;
                switch (aColumn)
                {
                    case 1:
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric && !StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                            lValue = 0.0;
                        lBend.LR = lValue;
                        break;
                    case 2:
                        if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric && !StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                            lValue = 0.0;
                        lBend.SR = lValue;
                        break;
                    case 3:
                        lBend.Mass = lValue;
                        break;
                }
                m_PipingLibrary.SaveToFile(m_FileName);
            }
            else if (aGroup == MethodDispatcher.HiddenString(2324))
            {
                // Same order as for bends: a plain parse first, then the imperial read replaces it
                // for the length in column 1 only.
                PipeBranchItem lBranch = (PipeBranchItem)aExtendedTreeviewItem.Tag;
                if (!double.TryParse(aTextBox.Text, out lValue))
                    lValue = 0.0;
                if (aColumn == 1)
                {
                    if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric && !StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                        lValue = 0.0;
                    lBranch.Length = lValue;
                }
                else if (aColumn == 2)
                {
                    lBranch.Mass = lValue;
                }
                m_PipingLibrary.SaveToFile(m_FileName);
            }
            else if (aGroup == MethodDispatcher.HiddenString(1776))
            {
                // Flange type length (column 2) and mass (column 3) follow the bend pattern; other
                // columns leave the item unchanged but still save.
                FlangeTypeItem lFlangeType = (FlangeTypeItem)aExtendedTreeviewItem.Tag;
                if (!double.TryParse(aTextBox.Text, out lValue))
                    lValue = 0.0;
                if (aColumn == 2)
                {
                    if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric && !StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                        lValue = 0.0;
                    lFlangeType.Length = lValue;
                }
                else if (aColumn == 3)
                {
                    lFlangeType.Mass = lValue;
                }
                m_PipingLibrary.SaveToFile(m_FileName);
            }
            else if (aGroup == MethodDispatcher.HiddenString(1380))
            {
                // Reducer item length and mass use the same plain-then-imperial order as bends.
                PipeReducerItem lItem = (PipeReducerItem)aExtendedTreeviewItem.Tag;
                if (!double.TryParse(aTextBox.Text, out lValue))
                    lValue = 0.0;
                if (aColumn == 1)
                {
                    if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric && !StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                        lValue = 0.0;
                    lItem.Length = lValue;
                }
                else if (aColumn == 2)
                {
                    lItem.Mass = lValue;
                }
                m_PipingLibrary.SaveToFile(m_FileName);
            }
            else if (aGroup == MethodDispatcher.HiddenString(2328))
            {
                ((FlangePressionItem)aExtendedTreeviewItem.Tag).PN = aTextBox.Text;
                // The pressure PN is stored as raw text just before this save.
                m_PipingLibrary.SaveToFile(m_FileName);
            }
            else if (aGroup == MethodDispatcher.HiddenString(2316))
            {
                // Like pipe diameters, exactly one parser is chosen by mode, and a failed read
                // stores 0.
                WeldingTee lTee = (WeldingTee)aExtendedTreeviewItem.Tag;
                if (m_UseImperialFormat && m_PipingLibrary.Units != UNITSYSTEM.Metric)
                {
                    if (!StrUtils.ReadImperialLength(aTextBox.Text, ref lValue, 1.0))
                        lValue = 0.0;
                }
                else if (!double.TryParse(aTextBox.Text, out lValue))
                    lValue = 0.0;
                lTee.Length = lValue;
                m_PipingLibrary.SaveToFile(m_FileName);
            }
        }

        /// <summary>
        /// Only the units row reacts. Index 0 means Metric and any other index means Imperial. For
        /// example, choosing index 1 on a Metric library asks for confirmation, answering anything
        /// but Yes sets the index back to 0, and choosing the current system does nothing.
        /// </summary>
        private void TreeView_ComboBoxChanged(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          ComboBox aComboBox,
          string aGroup,
          int aColumn)
        {
            if (m_IsBuilding)
                return;
            if (aGroup != MethodDispatcher.HiddenString(2164))
                return;

            UNITSYSTEM lNewUnit = aComboBox.SelectedIndex == 0 ? UNITSYSTEM.Metric : UNITSYSTEM.Imperial;
            if (lNewUnit == m_PipingLibrary.Units)
                return;

            if (MessageBox.Show(MethodDispatcher.HiddenString(260),
                                MethodDispatcher.HiddenString(264),
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                // If resetting SelectedIndex fires this handler again, lNewUnit then equals the
                // stored units and the handler returns at the check above.
                aComboBox.SelectedIndex = m_PipingLibrary.Units != UNITSYSTEM.Metric ? 1 : 0;
                return;
            }

            // Only the Units value is changed and saved here. The model then gets a matching Units
            // object, and the tree is rebuilt so cells and tooltips render in the new system with
            // the expansion state kept.
            m_PipingLibrary.Units = lNewUnit;
            m_PipingLibrary.SaveToFile(m_FileName);
            m_Model.Units = new Units(m_PipingLibrary.Units == UNITSYSTEM.Metric ? UNITSYSTEM.Metric : UNITSYSTEM.Imperial);
            BuildTree();
        }

        /// <summary>
        /// Dispatches a button press by row group. On data rows it removes the model object in Tag
        /// from its owner (the library, or the container in Tag2), usually after a Yes/No
        /// confirmation. On section and header rows it adds an entry, often picked from a list of
        /// pipe sizes in a ComboWindow. Each change is followed by SaveToFile and BuildTree, which
        /// recreates every row, so no row object is used after that.
        /// </summary>
        private void TreeView_ButtonClick(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          Button aButton,
          string aGroup,
          int aColumn)
        {
            if (m_IsBuilding)
                return;
            if (aGroup == null)
                return;

            if (aGroup == MethodDispatcher.HiddenString(1364))
            {
                // Deleting a bend needs only a Yes answer; no specification check is made for
                // bends.
                if (MessageBox.Show(MethodDispatcher.HiddenString(2388), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                PipeBend lBend = (PipeBend)aExtendedTreeviewItem.Tag;
                m_PipingLibrary.DeletePipeBend(lBend);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1352))
            {
                PipeModel lPipe = (PipeModel)aExtendedTreeviewItem.Tag;
                // A pipe whose PN is referenced by a specification for this Standard cannot be
                // deleted. This check comes before the confirmation, so the user is not asked
                // first.
                if (m_SpecificationLibrary.ScheduleIsUsedInSpecification(m_PipingLibrary.Standard, lPipe.PN))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2380));
                    return;
                }
                if (MessageBox.Show(MethodDispatcher.HiddenString(2384), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                ((PipeGroupModel)aExtendedTreeviewItem.Tag2).DeletePipe(lPipe);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1356))
            {
                // Candidates are pipe group DNs that have no bend yet, in group order. If every
                // group already has one, the click does nothing and shows no message.
                List<string> lNames = new List<string>();
                foreach (PipeGroupModel lGroup in m_PipingLibrary.PipeGroups)
                {
                    if (!m_PipingLibrary.PipeBendNameExists(lGroup.DN))
                        lNames.Add(lGroup.DN);
                }
                if (lNames.Count <= 0)
                    return;
                // ShowModal returns an index into lNames. Values of -1 or below end the handler;
                // any other value is used directly to pick the name.
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                m_PipingLibrary.AddPipeBend(lNames[lIndex]);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1340))
            {
                // An empty returned name stops the handler. A name for which
                // PipeGroupNameExists(name, false) holds is refused with a message, so no
                // duplicate group is created.
                string lName = new EditWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), "", MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (!(lName != ""))
                    return;
                if (m_PipingLibrary.PipeGroupNameExists(lName, false))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2364));
                    return;
                }
                m_PipingLibrary.AddPipeGroup(lName);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2324))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2400), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                // Tag holds the branch and Tag2 the tee that owns it; the tee removes the branch
                // from its own list.
                PipeBranchItem lBranch = (PipeBranchItem)aExtendedTreeviewItem.Tag;
                WeldingTee lTee = (WeldingTee)aExtendedTreeviewItem.Tag2;
                lTee.DeleteItem(lBranch);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1404))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2408), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                PipeFlange lFlange = (PipeFlange)aExtendedTreeviewItem.Tag;
                m_PipingLibrary.DeleteFlange(lFlange);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1396))
            {
                // Flange candidates follow the bend rule: group DNs without a flange yet, with no
                // message when none remain.
                List<string> lNames = new List<string>();
                foreach (PipeGroupModel lGroup in m_PipingLibrary.PipeGroups)
                {
                    if (!m_PipingLibrary.FlangeNameExists(lGroup.DN))
                        lNames.Add(lGroup.DN);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                m_PipingLibrary.AddFlange(lNames[lIndex]);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2292))
            {
                // A group cannot be deleted while PipeGroupNameUsed reports its DN in use within
                // this library, nor while a specification for this Standard uses that size. Both
                // checks come before the confirmation.
                PipeGroupModel lGroup = (PipeGroupModel)aExtendedTreeviewItem.Tag;
                if (m_PipingLibrary.PipeGroupNameUsed(lGroup.DN))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2368));
                    return;
                }
                if (m_SpecificationLibrary.PipeSizeIsUsedInSpecification(m_PipingLibrary.Standard, lGroup.DN))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2372));
                    return;
                }
                if (MessageBox.Show(MethodDispatcher.HiddenString(2376), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                m_PipingLibrary.DeletePipeGroup(lGroup);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1368))
            {
                List<string> lNames = new List<string>();
                // Reducer candidates leave out the size returned by FindSmallestPipeSize as well
                // as sizes that already have a reducer. With groups A, B and C, where A is the
                // smallest and B already has a reducer, only C is offered.
                string lSmallest = m_PipingLibrary.FindSmallestPipeSize();
                foreach (PipeGroupModel lGroup in m_PipingLibrary.PipeGroups)
                {
                    if (!m_PipingLibrary.PipeReducerNameExists(lGroup.DN) && lGroup.DN != lSmallest)
                        lNames.Add(lGroup.DN);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                m_PipingLibrary.AddPipeReducer(lNames[lIndex]);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1828))
            {
                // Deleting a tee removes it together with its branches, since they are held by the
                // tee object.
                if (MessageBox.Show(MethodDispatcher.HiddenString(2396), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                WeldingTee lTee = (WeldingTee)aExtendedTreeviewItem.Tag;
                m_PipingLibrary.DeleteWeldingTee(lTee);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1776))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2416), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                // Tag2 holds the FlangePressionItem that owns this type, and the type is removed
                // from that owner.
                FlangeTypeItem lFlangeType = (FlangeTypeItem)aExtendedTreeviewItem.Tag;
                FlangePressionItem lPression = (FlangePressionItem)aExtendedTreeviewItem.Tag2;
                lPression.DeleteFlangeType(lFlangeType);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1380))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2392), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                PipeReducerItem lItem = (PipeReducerItem)aExtendedTreeviewItem.Tag;
                PipeReducer lReducer = (PipeReducer)aExtendedTreeviewItem.Tag2;
                lReducer.DeleteItem(lItem);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2312))
            {
                // Tee candidates are group DNs that have no welding tee yet.
                List<string> lNames = new List<string>();
                foreach (PipeGroupModel lGroup in m_PipingLibrary.PipeGroups)
                {
                    if (!m_PipingLibrary.WeldingTeeNameExists(lGroup.DN))
                        lNames.Add(lGroup.DN);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                m_PipingLibrary.AddWeldingTee(lNames[lIndex]);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2304))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2392), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                // The reducer row's delete removes the whole reducer with its items, after the
                // same confirmation text used for a single item.
                PipeReducer lReducer = (PipeReducer)aExtendedTreeviewItem.Tag;
                m_PipingLibrary.DeletePipeReducer(lReducer);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2328))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2404), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                FlangePressionItem lPression = (FlangePressionItem)aExtendedTreeviewItem.Tag;
                // Tag2 holds the PipeFlange that owns this pressure entry.
                PipeFlange lFlange = (PipeFlange)aExtendedTreeviewItem.Tag2;
                lFlange.DeleteFlangePression(lPression);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2296))
            {
                // Adds a pipe to the group held in the header row's Tag, with no confirmation or
                // prompt; its values are filled in afterwards in the new row.
                PipeGroupModel lGroup = (PipeGroupModel)aExtendedTreeviewItem.Tag;
                lGroup.AddPipe();
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2340))
            {
                PipeFlange lFlange = (PipeFlange)aExtendedTreeviewItem.Tag;
                // Adds a pressure entry with empty PN text, to be filled in through the new row's
                // text box.
                lFlange.AddFlangePression("");
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2320))
            {
                List<string> lNames = new List<string>();
                WeldingTee lTee = (WeldingTee)aExtendedTreeviewItem.Tag;
                // The size list comes from a threshold 0.01 above the tee's own diameter, and
                // sizes the tee already has are dropped. A DN with diameter 114.3 gives 114.31, so
                // that size itself sits below the threshold. The reducer branch uses 0.01 below
                // instead (114.29), which puts its own size above the threshold.
                double lDiameter = m_PipingLibrary.FindPipeDiameterByName(lTee.DN) + 0.01;
                foreach (string lSize in m_PipingLibrary.GetAscendantPipeSizes(lDiameter))
                {
                    if (!lTee.PipeSizeExists(lSize))
                        lNames.Add(lSize);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                lTee.AddItem(lNames[lIndex]);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1960))
            {
                FlangePressionItem lPression = (FlangePressionItem)aExtendedTreeviewItem.Tag;
                List<string> lTexts = PipeFlange.GetFlangeTypeTexts();
                List<string> lNames = new List<string>();
                // lType starts at -1 and is raised before each check, so the n-th text is tested
                // as FlangeType n-1: with three texts they map to types 0, 1 and 2. This pairing
                // holds only if GetFlangeTypeTexts lists texts in enum order.
                int lType = -1;
                foreach (string lText in lTexts)
                {
                    lType++;
                    if (!lPression.FlangeTypeExists((FlangeType)lType))
                        lNames.Add(lText);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(2412), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                // The chosen text is turned back into its FlangeType by name, because lIndex
                // indexes the filtered list, not the full set of types.
                FlangeType lFlangeType = PipeFlange.GetFlangeTypeFromString(lNames[lIndex]);
                lPression.AddFlangeType(lFlangeType);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2308))
            {
                List<string> lNames = new List<string>();
                PipeReducer lReducer = (PipeReducer)aExtendedTreeviewItem.Tag;
                // Sizes for a reducer come from a threshold 0.01 below the reducer's own diameter,
                // minus the sizes it already lists.
                double lDiameter = m_PipingLibrary.FindPipeDiameterByName(lReducer.DN) - 0.01;
                foreach (string lSize in m_PipingLibrary.GetAscendantPipeSizes(lDiameter))
                {
                    if (!lReducer.PipeSizeExists(lSize))
                        lNames.Add(lSize);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                lReducer.AddItem(lNames[lIndex]);
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
        }

        /// <summary>
        /// Inserts a new entry right after the clicked row's model object in its owner's list, then
        /// saves and rebuilds. Only pipe, bend, reducer item and tee branch rows are handled. Apart
        /// from pipes, each offers a size picked in a ComboWindow, using the same candidate rules
        /// as the matching add buttons in TreeView_ButtonClick.
        /// </summary>
        private void TreeView_InsertButtonClick(
          ExtendedTreeviewItem aExtendedTreeviewItem,
          Button aButton,
          string aGroup, int aColumnIndex)
        {
            if (m_IsBuilding)
                return;

            if (aGroup == MethodDispatcher.HiddenString(1352))
            {
                PipeModel lPipe = (PipeModel)aExtendedTreeviewItem.Tag;
                PipeGroupModel lGroup = (PipeGroupModel)aExtendedTreeviewItem.Tag2;
                // A new pipe with empty texts goes right after the clicked one, so a click on the
                // pipe at index 2 inserts at 3. No prompt is shown.
                lGroup.Pipes.Insert(lGroup.Pipes.IndexOf(lPipe) + 1, new PipeModel("", ""));
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1364))
            {
                // The candidate list is library-wide and ignores lBend, which only sets the
                // insertion position.
                PipeBend lBend = (PipeBend)aExtendedTreeviewItem.Tag;
                List<string> lNames = new List<string>();
                foreach (PipeGroupModel lGroup in m_PipingLibrary.PipeGroups)
                {
                    if (!m_PipingLibrary.PipeBendNameExists(lGroup.DN))
                        lNames.Add(lGroup.DN);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                // The new bend is made directly from the chosen name and placed after the clicked
                // bend, instead of being appended through AddPipeBend.
                m_PipingLibrary.PipeBends.Insert(m_PipingLibrary.PipeBends.IndexOf(lBend) + 1, new PipeBend(lNames[lIndex]));
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(1380))
            {
                PipeReducerItem lItem = (PipeReducerItem)aExtendedTreeviewItem.Tag;
                PipeReducer lReducer = (PipeReducer)aExtendedTreeviewItem.Tag2;
                List<string> lNames = new List<string>();
                // Uses the same threshold 0.01 below the reducer's diameter as the add-size button
                // on the reducer header.
                double lDiameter = m_PipingLibrary.FindPipeDiameterByName(lReducer.DN) - 0.01;
                foreach (string lSize in m_PipingLibrary.GetAscendantPipeSizes(lDiameter))
                {
                    if (!lReducer.PipeSizeExists(lSize))
                        lNames.Add(lSize);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                // The new item is placed after the clicked one in the reducer's Items, instead of
                // being added through AddItem.
                lReducer.Items.Insert(lReducer.Items.IndexOf(lItem) + 1, new PipeReducerItem(lNames[lIndex]));
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
            else if (aGroup == MethodDispatcher.HiddenString(2324))
            {
                PipeBranchItem lBranch = (PipeBranchItem)aExtendedTreeviewItem.Tag;
                WeldingTee lTee = (WeldingTee)aExtendedTreeviewItem.Tag2;
                List<string> lNames = new List<string>();
                // Uses the same threshold 0.01 above the tee's diameter as the add-branch button
                // on the branch header.
                double lDiameter = m_PipingLibrary.FindPipeDiameterByName(lTee.DN) + 0.01;
                foreach (string lSize in m_PipingLibrary.GetAscendantPipeSizes(lDiameter))
                {
                    if (!lTee.PipeSizeExists(lSize))
                        lNames.Add(lSize);
                }
                if (lNames.Count <= 0)
                    return;
                int lIndex = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), lNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (lIndex <= -1)
                    return;
                // The new branch follows the clicked one in the tee's Branches list; Tag2 supplies
                // that tee.
                lTee.Branches.Insert(lTee.Branches.IndexOf(lBranch) + 1, new PipeBranchItem(lNames[lIndex]));
                m_PipingLibrary.SaveToFile(m_FileName);
                BuildTree();
            }
        }
    }
}
