/*
 * Shows a component library file as an editable multi-column tree and writes every handled edit
 * straight back to that file. The host passes in the application with SetApplication and then
 * sends OnEvent; an Open event loads the ComponentLibraryModel and the PipingLibraryModel it
 * names, and BuildTree turns them into rows. The tree then calls the Init* callbacks to fill each
 * cell, and calls the *Changed and ButtonClicked handlers when the user edits a cell. Those
 * handlers change the model object held in the row's Tag, with the parent in Tag2, save the file,
 * and often rebuild the tree. m_Building mutes the handlers while a rebuild runs, and m_Loading
 * makes a freshly opened file start collapsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    public partial class ComponentPage : Page
    {
        public ComponentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Host application. It supplies every translated label, and it is passed to
        /// PipingLibraryViewModel and ConnectionHelper. SetApplication must be called before any
        /// event uses it.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// The library being edited. It is null when no file is open, after Delete or Exists
        /// events, and when the Open path does not exist. BuildTree shows an empty tree while it is
        /// null, and every handler assumes it is set.
        /// </summary>
        private ComponentLibraryModel m_Library;
        /// <summary>
        /// Piping library named by m_Library.PipeLibrary, loaded by LoadPipingLibrary. It stays
        /// null when that library does not exist. The four add buttons return early while it is
        /// null, because they take their DN choices from it.
        /// </summary>
        private PipingLibraryModel m_PipingLibrary;
        /// <summary>
        /// Path from the last Open event. Each save in the change and button handlers overwrites
        /// this one file with the whole library.
        /// </summary>
        private string m_FilePath;
        /// <summary>
        /// True only while BuildTree runs. The text, combo, check and button handlers test it and
        /// return, so cell initialisation during a rebuild is not taken for a user edit and saved
        /// again.
        /// </summary>
        private bool m_Building;
        /// <summary>
        /// True only during an Open event. BuildTree then skips saving and restoring expand states,
        /// and creates component and pressure rows collapsed (IsExpanded = !m_Loading), so a newly
        /// opened file starts folded.
        /// </summary>
        private bool m_Loading;
        /// <summary>
        /// Accent brush shared by all column-header rows and by the units value cell, so they stand
        /// apart from editable data.
        /// </summary>
        private SolidColorBrush m_HeaderBrush = ResourceHelper.CreateColorBrush(ResourceHelper.BaseColors.Accent);
        /// <summary>
        /// Only its Units are used here: InitTextBlock reads them for unit tooltips on header
        /// cells. LoadPipingLibrary replaces them with the piping library's units, so tooltips
        /// follow the library that was chosen.
        /// </summary>
        private Model m_Model = new Model();
        /// <summary>
        /// Passed to ConnectionHelper when the connection combo of a valve type row is filled.
        /// </summary>
        private MaterialFamily m_MaterialFamily;

        /// <summary>
        /// Stores the host and drops both libraries without rebuilding the tree. Rows stay on
        /// screen until a later OnEvent rebuilds them, and that rebuild then shows an empty tree
        /// unless the event is Open.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            m_Library = null;
            m_PipingLibrary = null;
        }

        /// <summary>
        /// Has no body. Visible text is translated each time the Init callbacks fill the cells,
        /// which happens on every BuildTree.
        /// </summary>
        public void TranslateAll()
        {
        }

        /// <summary>
        /// Handles host hierarchy events for aPath and returns the answer the host expects. Every
        /// branch except Directory returns true, and the guard below can refuse the event before
        /// any branch runs.
        /// </summary>
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            // When DeleteEvent(344) returns true, the event is refused with false and no library
            // state changes.
            if (MethodDispatcher.DeleteEvent(344))
                return false;

            switch (aEventType)
            {
                // Dropping both models and rebuilding leaves an empty tree, because BuildTree adds
                // rows only when m_Library is set.
                case HierarchyEventType.Delete:
                    m_Library = null;
                    m_PipingLibrary = null;
                    BuildTree();
                    return true;
                case HierarchyEventType.Create:
                    // New file path is aPath with the string from HiddenString(1920) appended. An
                    // existing file is never overwritten: the user gets a translated message
                    // instead. Otherwise an empty ComponentLibraryModel is saved there. Both
                    // outcomes return true.
                    string filePath = aPath + MethodDispatcher.HiddenString(1920);
                    if (File.Exists(filePath))
                        MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(292)));
                    else
                        new ComponentLibraryModel().SaveToFile(filePath);
                    return true;
                // Handled the same way as Delete: the models are cleared and the tree is rebuilt
                // empty. Only an Open event loads a library.
                case HierarchyEventType.Exists:
                    m_Library = null;
                    m_PipingLibrary = null;
                    BuildTree();
                    return true;
                case HierarchyEventType.Open:
                    // m_FilePath is set even when the file is missing. In that case m_Library
                    // stays null, so the tree is empty and later saves cannot happen through the
                    // tree.
                    m_FilePath = aPath;
                    m_Library = null;
                    m_PipingLibrary = null;
                    // m_Loading wraps both the load and the rebuild, so BuildTree neither
                    // memorises nor restores expand states and creates rows collapsed. It is reset
                    // to false only after BuildTree returns.
                    m_Loading = true;
                    if (File.Exists(m_FilePath))
                    {
                        m_Library = new ComponentLibraryModel();
                        m_Library.LoadFromFile(m_FilePath);
                        // Must run after LoadFromFile, because LoadPipingLibrary reads
                        // m_Library.PipeLibrary to find the piping library to load.
                        m_PipingLibrary = LoadPipingLibrary();
                    }
                    BuildTree();
                    m_Loading = false;
                    return true;
                case HierarchyEventType.Directory:
                    // Returns true for a path that is not a directory and false for a directory.
                    // File.GetAttributes throws if aPath does not exist.
                    return (File.GetAttributes(aPath) & FileAttributes.Directory) != FileAttributes.Directory;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns null when no component library is loaded or when the piping library it names
        /// does not exist. Otherwise it loads that library from the piping directory and, as a side
        /// effect, replaces m_Model.Units with the library's units, which changes the unit labels
        /// in header tooltips.
        /// </summary>
        private PipingLibraryModel LoadPipingLibrary()
        {
            if (m_Library == null)
                return null;

            PipingLibraryViewModel viewModel = new PipingLibraryViewModel(m_Application);
            if (!viewModel.LibraryExists(m_Library.PipeLibrary))
                return null;

            PipingLibraryModel library = PipingLibraryViewModel.LoadLibrary(viewModel.GetPipingDirectory(), m_Library.PipeLibrary);
            // Units are set before returning, so header cells built by the next BuildTree already
            // show this library's unit labels.
            m_Model.Units = new Units(library.Units);
            return library;
        }

        /// <summary>
        /// Clears the tree and recreates every row from m_Library. Each row is created with a name
        /// key, a column set and a control type per column, and the tree later calls the Init
        /// callbacks to fill those controls. Handlers call it after structural edits, and it is
        /// also called on Open, Delete and Exists.
        /// </summary>
        private void BuildTree()
        {
            // When DeleteEvent(348) returns true, nothing is rebuilt and the existing rows stay.
            if (MethodDispatcher.DeleteEvent(348))
                return;

            m_Building = true;
            // Expand states are saved before Clear and restored at the end, so a rebuild after an
            // edit keeps the user's folding. On Open both steps are skipped, and rows take
            // IsExpanded from !m_Loading.
            if (!m_Loading)
                TreeView.MemorizeExpands();
            TreeView.Clear();

            // With no library loaded, only the Clear above takes effect and the tree stays empty.
            if (m_Library != null)
            {
                // Each ColumnsN set starts with a label column, widened here to 150, and the Add
                // calls append the rest. Worked count: Columns1 ends with 3 columns (label,
                // 300-wide value, 20-wide button), matching rows that set control types for
                // columns 0 to 2.
                TreeView.Columns1[0].Width = 150;
                TreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 300));
                TreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns2 has 2 columns, a label and a 20-wide button. It is used by the branch
                // header rows and the pressure group rows, which only carry an add button.
                TreeView.Columns2[0].Width = 150;
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns3 has 3 columns: label, 100-wide PN text box and button. It is used by
                // each pressure row.
                TreeView.Columns3[0].Width = 150;
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns4 ends with 9 columns, indexes 0 to 8. Valve header and valve type rows
                // set control types up to index 8, where the button sits.
                TreeView.Columns4[0].Width = 150;
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 125));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 300));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns5 also ends with 9 columns, for flange header and flange type rows. The
                // button is again at index 8, and text boxes fill indexes 2 to 7.
                TreeView.Columns5[0].Width = 150;
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 125));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 300));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns6 ends with 11 columns, indexes 0 to 10, for bellow header and type rows.
                // Those rows place their button at index 10.
                TreeView.Columns6[0].Width = 150;
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 125));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns7 ends with 6 columns, indexes 0 to 5, for socket header and type rows.
                // The button sits at index 5.
                TreeView.Columns7[0].Width = 150;
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 125));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 300));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                // Columns8 ends with 10 columns, indexes 0 to 9, for the two flange dimension
                // rows. Neither row sets a button.
                TreeView.Columns8[0].Width = 150;
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 125));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 100));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));
                TreeView.Columns8.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 75));

                // Columns9 has 2 columns, the label and a 300-wide column, used only by the flange
                // image row.
                TreeView.Columns9[0].Width = 150;
                TreeView.Columns9.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 300));

                // Every handler is removed before being added again, so repeated BuildTree calls
                // leave exactly one subscription each instead of firing the same handler several
                // times per edit. Removing a handler that is not subscribed does nothing.
                TreeView.OnInitTextBlock -= InitTextBlock;
                TreeView.OnInitTextBox -= InitTextBox;
                TreeView.OnInitComboBox -= InitComboBox;
                TreeView.OnInitCheckBox -= InitCheckBox;
                TreeView.OnInitButton -= InitButton;
                TreeView.OnInitImage -= InitImage;
                TreeView.OnTextBoxChanged -= TextBoxChanged;
                TreeView.OnComboBoxChanged -= ComboBoxChanged;
                TreeView.OnCheckBoxCheck -= CheckBoxChecked;
                TreeView.OnButtonClick -= ButtonClicked;

                TreeView.OnInitTextBlock += InitTextBlock;
                TreeView.OnInitTextBox += InitTextBox;
                TreeView.OnInitComboBox += InitComboBox;
                TreeView.OnInitCheckBox += InitCheckBox;
                TreeView.OnInitButton += InitButton;
                TreeView.OnInitImage += InitImage;
                TreeView.OnTextBoxChanged += TextBoxChanged;
                TreeView.OnComboBoxChanged += ComboBoxChanged;
                TreeView.OnCheckBoxCheck += CheckBoxChecked;
                TreeView.OnButtonClick += ButtonClicked;

                // currentColumns is set before rows are created and is changed again wherever a
                // row needs a different column set. The name string passed to each row is the key
                // that the Init and Changed handlers compare against to tell rows apart.
                TreeView.currentColumns = ColumnsIndex.Columns1;
                // Library name row: column 1 is a text box bound through InitTextBox and
                // TextBoxChanged to m_Library.Name.
                ExtendedTreeviewItem nameItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(60), 0);
                nameItem.SetControlType(0, ControlType.TextBlock);
                nameItem.SetControlType(1, ControlType.TextBox);
                nameItem.SetControlType(2, ControlType.Button);
                TreeView.Items.Add(nameItem);

                // Piping library row: column 1 shows the library name read-only, and column 2's
                // button opens the library picker in ButtonClicked.
                ExtendedTreeviewItem libraryItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(372), 0);
                libraryItem.SetControlType(0, ControlType.TextBlock);
                libraryItem.SetControlType(1, ControlType.TextBlock);
                libraryItem.SetControlType(2, ControlType.Button);
                TreeView.Items.Add(libraryItem);

                // Units row is read-only. Units change only when ButtonClicked copies them from a
                // newly chosen piping library.
                ExtendedTreeviewItem unitsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(376), 0);
                unitsItem.SetControlType(0, ControlType.TextBlock);
                unitsItem.SetControlType(1, ControlType.TextBlock);
                unitsItem.SetControlType(2, ControlType.Button);
                TreeView.Items.Add(unitsItem);

                // Component type row: the combo in column 1 decides which of the four branches
                // below are built.
                ExtendedTreeviewItem typeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(64), 0);
                typeItem.SetControlType(0, ControlType.TextBlock);
                typeItem.SetControlType(1, ControlType.ComboBox);
                typeItem.SetControlType(2, ControlType.TextBlock);
                TreeView.Items.Add(typeItem);

                // ComponentType.None builds all four branches, while any other type builds only
                // its own. ComboBoxChanged rebuilds after a type change, so branches appear or
                // disappear at once.
                if (m_Library.Type == ComponentType.None || m_Library.Type == ComponentType.Valve)
                {
                    TreeView.currentColumns = ColumnsIndex.Columns2;
                    ExtendedTreeviewItem valvesItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1924), 0);
                    valvesItem.SetControlType(0, ControlType.TextBlock);
                    valvesItem.SetControlType(1, ControlType.Button);
                    TreeView.Items.Add(valvesItem);

                    // One DN row per valve. Its child group row adds pressure entries, and each
                    // pressure row holds a PN text box, a header row and one row per valve type.
                    foreach (ValveModel valve in m_Library.Valves)
                    {
                        TreeView.currentColumns = ColumnsIndex.Columns1;
                        ExtendedTreeviewItem valveItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1928), 1);
                        // Tag holds the valve so that InitTextBlock can show its DN and
                        // ButtonClicked can remove this exact object from m_Library.Valves.
                        valveItem.Tag = valve;
                        valveItem.SetControlType(0, ControlType.TextBlock);
                        valveItem.SetControlType(1, ControlType.TextBlock);
                        valveItem.SetControlType(2, ControlType.Button);
                        valvesItem.Items.Add(valveItem);
                        valveItem.IsExpanded = !m_Loading;

                        TreeView.currentColumns = ColumnsIndex.Columns2;
                        ExtendedTreeviewItem pressionsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1932), 2);
                        pressionsItem.Tag = valve;
                        pressionsItem.SetControlType(0, ControlType.TextBlock);
                        pressionsItem.SetControlType(1, ControlType.Button);
                        valveItem.Items.Add(pressionsItem);

                        foreach (ValvePressionItem pression in valve.Items)
                        {
                            TreeView.currentColumns = ColumnsIndex.Columns3;
                            ExtendedTreeviewItem pressionItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1936), 3);
                            // Tag is the pressure entry and Tag2 its valve. ButtonClicked needs
                            // both to remove the entry from the right list.
                            pressionItem.Tag = pression;
                            pressionItem.Tag2 = valve;
                            pressionItem.SetControlType(0, ControlType.TextBlock);
                            pressionItem.SetControlType(1, ControlType.TextBox);
                            pressionItem.SetControlType(2, ControlType.Button);
                            pressionsItem.Items.Add(pressionItem);
                            pressionItem.IsExpanded = !m_Loading;

                            TreeView.currentColumns = ColumnsIndex.Columns4;
                            ExtendedTreeviewItem headerItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1940), 4);
                            headerItem.Tag = pression;
                            headerItem.Tag2 = valve;
                            // Header cells 0 to 7 are TextBlocks that InitTextBlock labels; cell 0
                            // stays blank. The button in column 8 adds a new ValveTypeItem to this
                            // pressure entry.
                            for (int column = 0; column < 8; column++)
                                headerItem.SetControlType(column, ControlType.TextBlock);
                            headerItem.SetControlType(8, ControlType.Button);
                            pressionItem.Items.Add(headerItem);

                            // currentColumns is not set again inside this loop, so type rows reuse
                            // Columns4 from the header row above. Any new row type added inside
                            // the loop must set it back.
                            foreach (ValveTypeItem valveType in pression.Items)
                            {
                                ExtendedTreeviewItem valveTypeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1944), 4);
                                valveTypeItem.Tag = valveType;
                                valveTypeItem.Tag2 = pression;
                                // Cell map: 1 type combo, 2 to 4 length, mass and thickness
                                // factor, 5 filled-stem checkbox, 6 connection combo, 7
                                // description, 8 delete button. Init and change handlers use the
                                // same indexes.
                                valveTypeItem.SetControlType(0, ControlType.TextBlock);
                                valveTypeItem.SetControlType(1, ControlType.ComboBox);
                                valveTypeItem.SetControlType(2, ControlType.TextBox);
                                valveTypeItem.SetControlType(3, ControlType.TextBox);
                                valveTypeItem.SetControlType(4, ControlType.TextBox);
                                valveTypeItem.SetControlType(5, ControlType.CheckBox);
                                valveTypeItem.SetControlType(6, ControlType.ComboBox);
                                valveTypeItem.SetControlType(7, ControlType.TextBox);
                                valveTypeItem.SetControlType(8, ControlType.Button);
                                pressionItem.Items.Add(valveTypeItem);
                            }
                        }
                    }
                }

                if (m_Library.Type == ComponentType.None || m_Library.Type == ComponentType.Flange)
                {
                    TreeView.currentColumns = ColumnsIndex.Columns2;
                    ExtendedTreeviewItem flangesItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1396), 0);
                    flangesItem.SetControlType(0, ControlType.TextBlock);
                    flangesItem.SetControlType(1, ControlType.Button);
                    TreeView.Items.Add(flangesItem);

                    // The image row is added only when at least one flange exists. Its Image cell
                    // is filled by InitImage.
                    if (m_Library.Flanges.Count > 0)
                    {
                        TreeView.currentColumns = ColumnsIndex.Columns9;
                        ExtendedTreeviewItem imageItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1948), 1);
                        imageItem.SetControlType(0, ControlType.TextBlock);
                        imageItem.SetControlType(1, ControlType.Image);
                        flangesItem.Items.Add(imageItem);
                    }

                    // Built like the valve branch, except that each flange type row also carries
                    // two dimension child rows in Columns8.
                    foreach (PipeFlange flange in m_Library.Flanges)
                    {
                        TreeView.currentColumns = ColumnsIndex.Columns1;
                        ExtendedTreeviewItem flangeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1404), 1);
                        flangeItem.Tag = flange;
                        flangeItem.SetControlType(0, ControlType.TextBlock);
                        flangeItem.SetControlType(1, ControlType.TextBlock);
                        flangeItem.SetControlType(2, ControlType.Button);
                        flangesItem.Items.Add(flangeItem);
                        flangeItem.IsExpanded = !m_Loading;

                        TreeView.currentColumns = ColumnsIndex.Columns2;
                        ExtendedTreeviewItem pressionsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1952), 2);
                        pressionsItem.Tag = flange;
                        pressionsItem.SetControlType(0, ControlType.TextBlock);
                        pressionsItem.SetControlType(1, ControlType.Button);
                        flangeItem.Items.Add(pressionsItem);

                        foreach (FlangePressionItem pression in flange.Items)
                        {
                            TreeView.currentColumns = ColumnsIndex.Columns3;
                            ExtendedTreeviewItem pressionItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1956), 3);
                            pressionItem.Tag = pression;
                            pressionItem.Tag2 = flange;
                            pressionItem.SetControlType(0, ControlType.TextBlock);
                            pressionItem.SetControlType(1, ControlType.TextBox);
                            pressionItem.SetControlType(2, ControlType.Button);
                            pressionsItem.Items.Add(pressionItem);
                            pressionItem.IsExpanded = !m_Loading;

                            TreeView.currentColumns = ColumnsIndex.Columns5;
                            ExtendedTreeviewItem headerItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1960), 4);
                            headerItem.Tag = pression;
                            headerItem.Tag2 = flange;
                            for (int column = 0; column < 8; column++)
                                headerItem.SetControlType(column, ControlType.TextBlock);
                            headerItem.SetControlType(8, ControlType.Button);
                            pressionItem.Items.Add(headerItem);

                            // Columns5 is set again on every pass because the dimension rows below
                            // switch to Columns8. Without this line, the second and later type
                            // rows would be built with the dimension column set.
                            foreach (FlangeTypeItem flangeType in pression.Types)
                            {
                                TreeView.currentColumns = ColumnsIndex.Columns5;
                                ExtendedTreeviewItem flangeTypeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1964), 4);
                                flangeTypeItem.Tag = flangeType;
                                flangeTypeItem.Tag2 = pression;
                                flangeTypeItem.SetControlType(0, ControlType.TextBlock);
                                flangeTypeItem.SetControlType(1, ControlType.ComboBox);
                                // Columns 2 to 7 hold length, mass, thickness factor, outside
                                // diameter, thickness and description, in the order InitTextBox
                                // and TextBoxChanged use.
                                for (int column = 2; column < 8; column++)
                                    flangeTypeItem.SetControlType(column, ControlType.TextBox);
                                flangeTypeItem.SetControlType(8, ControlType.Button);
                                pressionItem.Items.Add(flangeTypeItem);

                                TreeView.currentColumns = ColumnsIndex.Columns8;
                                // Dimension rows are children of their flange type row and share
                                // its Tag and Tag2. Edits in them change the same FlangeTypeItem.
                                ExtendedTreeviewItem dimensionHeaderItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1968), 5);
                                dimensionHeaderItem.Tag = flangeType;
                                dimensionHeaderItem.Tag2 = pression;
                                for (int column = 0; column < 10; column++)
                                    dimensionHeaderItem.SetControlType(column, ControlType.TextBlock);
                                flangeTypeItem.Items.Add(dimensionHeaderItem);

                                ExtendedTreeviewItem dimensionItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1972), 5);
                                dimensionItem.Tag = flangeType;
                                dimensionItem.Tag2 = pression;
                                dimensionItem.SetControlType(0, ControlType.TextBlock);
                                // Columns 2 to 9 map to hub length, both hub diameters, bolt
                                // number, hole diameter, bolt circle diameter, raised diameter and
                                // inside diameter in InitTextBox and TextBoxChanged.
                                for (int column = 1; column < 10; column++)
                                    dimensionItem.SetControlType(column, ControlType.TextBox);
                                flangeTypeItem.Items.Add(dimensionItem);
                            }
                        }
                    }
                }

                if (m_Library.Type == ComponentType.None || m_Library.Type == ComponentType.Bellow)
                {
                    TreeView.currentColumns = ColumnsIndex.Columns2;
                    ExtendedTreeviewItem bellowsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1976), 0);
                    bellowsItem.SetControlType(0, ControlType.TextBlock);
                    bellowsItem.SetControlType(1, ControlType.Button);
                    TreeView.Items.Add(bellowsItem);

                    foreach (BellowModel bellow in m_Library.Bellows)
                    {
                        TreeView.currentColumns = ColumnsIndex.Columns1;
                        ExtendedTreeviewItem bellowItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1980), 1);
                        bellowItem.Tag = bellow;
                        bellowItem.SetControlType(0, ControlType.TextBlock);
                        bellowItem.SetControlType(1, ControlType.TextBlock);
                        bellowItem.SetControlType(2, ControlType.Button);
                        bellowsItem.Items.Add(bellowItem);
                        bellowItem.IsExpanded = !m_Loading;

                        TreeView.currentColumns = ColumnsIndex.Columns2;
                        ExtendedTreeviewItem pressionsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1984), 2);
                        pressionsItem.Tag = bellow;
                        pressionsItem.SetControlType(0, ControlType.TextBlock);
                        pressionsItem.SetControlType(1, ControlType.Button);
                        bellowItem.Items.Add(pressionsItem);

                        foreach (BellowPressionItem pression in bellow.Items)
                        {
                            TreeView.currentColumns = ColumnsIndex.Columns3;
                            ExtendedTreeviewItem pressionItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1988), 3);
                            pressionItem.Tag = pression;
                            pressionItem.Tag2 = bellow;
                            pressionItem.SetControlType(0, ControlType.TextBlock);
                            pressionItem.SetControlType(1, ControlType.TextBox);
                            pressionItem.SetControlType(2, ControlType.Button);
                            pressionsItem.Items.Add(pressionItem);
                            pressionItem.IsExpanded = !m_Loading;

                            TreeView.currentColumns = ColumnsIndex.Columns6;
                            ExtendedTreeviewItem headerItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1992), 4);
                            headerItem.Tag = pression;
                            headerItem.Tag2 = bellow;
                            // Bellow header has labels in columns 0 to 9 and its add button at 10,
                            // two more label columns than the valve header, matching the wider
                            // Columns6.
                            for (int column = 0; column < 10; column++)
                                headerItem.SetControlType(column, ControlType.TextBlock);
                            headerItem.SetControlType(10, ControlType.Button);
                            pressionItem.Items.Add(headerItem);

                            foreach (BellowTypeItem bellowType in pression.Items)
                            {
                                ExtendedTreeviewItem bellowTypeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(1996), 4);
                                bellowTypeItem.Tag = bellowType;
                                bellowTypeItem.Tag2 = pression;
                                bellowTypeItem.SetControlType(0, ControlType.TextBlock);
                                bellowTypeItem.SetControlType(1, ControlType.ComboBox);
                                // Columns 2 to 9 hold length, distributed mass, pressure area,
                                // axial, lateral, angular and torsional stiffness, and
                                // description.
                                for (int column = 2; column < 10; column++)
                                    bellowTypeItem.SetControlType(column, ControlType.TextBox);
                                bellowTypeItem.SetControlType(10, ControlType.Button);
                                pressionItem.Items.Add(bellowTypeItem);
                            }
                        }
                    }
                }

                if (m_Library.Type == ComponentType.None || m_Library.Type == ComponentType.Socket)
                {
                    TreeView.currentColumns = ColumnsIndex.Columns2;
                    ExtendedTreeviewItem socketsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2000), 0);
                    socketsItem.SetControlType(0, ControlType.TextBlock);
                    socketsItem.SetControlType(1, ControlType.Button);
                    TreeView.Items.Add(socketsItem);

                    foreach (SocketModel socket in m_Library.Sockets)
                    {
                        TreeView.currentColumns = ColumnsIndex.Columns1;
                        ExtendedTreeviewItem socketItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2004), 1);
                        socketItem.Tag = socket;
                        socketItem.SetControlType(0, ControlType.TextBlock);
                        socketItem.SetControlType(1, ControlType.TextBlock);
                        socketItem.SetControlType(2, ControlType.Button);
                        socketsItem.Items.Add(socketItem);
                        socketItem.IsExpanded = !m_Loading;

                        TreeView.currentColumns = ColumnsIndex.Columns2;
                        ExtendedTreeviewItem pressionsItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2008), 2);
                        pressionsItem.Tag = socket;
                        pressionsItem.SetControlType(0, ControlType.TextBlock);
                        pressionsItem.SetControlType(1, ControlType.Button);
                        socketItem.Items.Add(pressionsItem);

                        foreach (SocketPressionItem pression in socket.Items)
                        {
                            TreeView.currentColumns = ColumnsIndex.Columns3;
                            ExtendedTreeviewItem pressionItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2012), 3);
                            pressionItem.Tag = pression;
                            pressionItem.Tag2 = socket;
                            pressionItem.SetControlType(0, ControlType.TextBlock);
                            pressionItem.SetControlType(1, ControlType.TextBox);
                            pressionItem.SetControlType(2, ControlType.Button);
                            pressionsItem.Items.Add(pressionItem);
                            pressionItem.IsExpanded = !m_Loading;

                            TreeView.currentColumns = ColumnsIndex.Columns7;
                            ExtendedTreeviewItem headerItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2016), 4);
                            headerItem.Tag = pression;
                            headerItem.Tag2 = socket;
                            // Socket rows have no type combo, so every field sits one column left
                            // of the valve layout: length at 1 and the button at 5.
                            for (int column = 0; column < 5; column++)
                                headerItem.SetControlType(column, ControlType.TextBlock);
                            headerItem.SetControlType(5, ControlType.Button);
                            pressionItem.Items.Add(headerItem);

                            foreach (SocketTypeItem socketType in pression.Items)
                            {
                                ExtendedTreeviewItem socketTypeItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(2020), 4);
                                socketTypeItem.Tag = socketType;
                                socketTypeItem.Tag2 = pression;
                                socketTypeItem.SetControlType(0, ControlType.TextBlock);
                                for (int column = 1; column < 5; column++)
                                    socketTypeItem.SetControlType(column, ControlType.TextBox);
                                socketTypeItem.SetControlType(5, ControlType.Button);
                                pressionItem.Items.Add(socketTypeItem);
                            }
                        }
                    }
                }
            }

            // Restores the expand states memorised before Clear. This is skipped on Open, matching
            // the skipped memorise step.
            if (!m_Loading)
                TreeView.RestoreExpands();
            // Rebuild finished. From here on, control events are treated as user edits.
            m_Building = false;
        }

        /// <summary>
        /// Tree callback that sets the text of each TextBlock cell, chosen by the row's name key
        /// and the cell column. Translated labels come from m_Application. Unit tooltips come from
        /// m_Model.Units, so they reflect the piping library last loaded.
        /// </summary>
        private void InitTextBlock(ExtendedTreeviewItem item, TextBlock textBlock, string name, int column)
        {
            // Proceeds only when DeleteEvent(352) returns true and the row has a name.
            if (!MethodDispatcher.DeleteEvent(352) || name == null)
                return;

            if (name == MethodDispatcher.HiddenString(60))
            {
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(60));
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (name == MethodDispatcher.HiddenString(372))
            {
                if (column != 0)
                {
                    // Column 1 shows the stored library name as is, not translated.
                    textBlock.Text = m_Library.PipeLibrary;
                }
                else
                {
                    textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(412));
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(376))
            {
                if (column != 0)
                {
                    textBlock.Foreground = m_HeaderBrush;
                    // UNITSYSTEM.Metric selects one label and every other value selects the
                    // second, so a new unit system would show the non-metric text.
                    textBlock.Text = m_Library.Units == UNITSYSTEM.Metric
                        ? m_Application.GetTranslated(MethodDispatcher.HiddenString(420))
                        : m_Application.GetTranslated(MethodDispatcher.HiddenString(416));
                }
                else
                {
                    textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(68));
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(64))
            {
                // Only the label in column 0 is set. Column 2 of the type row is a TextBlock that
                // stays empty.
                if (column == 0)
                {
                    textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(64));
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1924) || name == MethodDispatcher.HiddenString(1396)
                || name == MethodDispatcher.HiddenString(1976) || name == MethodDispatcher.HiddenString(2000))
            {
                // The four branch headers translate their own name key, so each key doubles as the
                // text lookup.
                textBlock.Text = m_Application.GetTranslated(name);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (name == MethodDispatcher.HiddenString(1928))
            {
                if (column == 0)
                {
                    ValveModel valve = (ValveModel)item.Tag;
                    // Component rows show the DN string that ButtonClicked took from the piping
                    // library's size list when the component was added.
                    textBlock.Text = valve.DN;
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1404))
            {
                if (column == 0)
                {
                    PipeFlange flange = (PipeFlange)item.Tag;
                    textBlock.Text = flange.DN;
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1980))
            {
                if (column == 0)
                {
                    BellowModel bellow = (BellowModel)item.Tag;
                    textBlock.Text = bellow.DN;
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(2004))
            {
                if (column == 0)
                {
                    SocketModel socket = (SocketModel)item.Tag;
                    textBlock.Text = socket.DN;
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1932) || name == MethodDispatcher.HiddenString(1952)
                || name == MethodDispatcher.HiddenString(1984) || name == MethodDispatcher.HiddenString(2008))
            {
                // All four group rows show the same translated text.
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2024));
            }
            else if (name == MethodDispatcher.HiddenString(1936) || name == MethodDispatcher.HiddenString(1956)
                || name == MethodDispatcher.HiddenString(1988) || name == MethodDispatcher.HiddenString(2012))
            {
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1268));
            }
            else if (name == MethodDispatcher.HiddenString(1940))
            {
                // Valve header labels for columns 1 to 7; column 0 stays blank. Length and mass
                // get unit tooltips, while columns 6 and 7 share one translated tooltip.
                textBlock.Foreground = m_HeaderBrush;
                switch (column)
                {
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(64));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1544));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1532));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2028));
                        break;
                    case 5:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2032));
                        break;
                    case 6:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2036));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(2040));
                        break;
                    case 7:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1308));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(2040));
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1960))
            {
                // Same as the valve header for columns 1 to 4. Columns 5 and 6 sit above outside
                // diameter and thickness and both use the Diameter unit.
                textBlock.Foreground = m_HeaderBrush;
                switch (column)
                {
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(64));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1544));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1532));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2028));
                        break;
                    case 5:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2044));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 6:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2048));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 7:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1308));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(2040));
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1968))
            {
                // Labels only columns 2 to 9, the columns the dimension text boxes map to. Column
                // 5 sits above the bolt number and has no unit tooltip.
                textBlock.Foreground = m_HeaderBrush;
                switch (column)
                {
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(116));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2052));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2056));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 5:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2060));
                        break;
                    case 6:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2064));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 7:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2068));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 8:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2072));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 9:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2076));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1992))
            {
                // Bellow header labels columns 1 to 9. Pressure area uses the Area unit, axial and
                // lateral use TranslationStiffness, and angular and torsional use
                // RotationStiffness.
                textBlock.Foreground = m_HeaderBrush;
                switch (column)
                {
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(64));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1544));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1532));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2080));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Area);
                        break;
                    case 5:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2084));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                        break;
                    case 6:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2088));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                        break;
                    case 7:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2092));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.RotationStiffness);
                        break;
                    case 8:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2096));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.RotationStiffness);
                        break;
                    case 9:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1308));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(2040));
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(2016))
            {
                // Shifted one column left of the valve header, matching socket rows, which have no
                // type combo.
                textBlock.Foreground = m_HeaderBrush;
                switch (column)
                {
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1544));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1532));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(2028));
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1308));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(2040));
                        break;
                }
            }
        }

        /// <summary>
        /// Tree callback that fills each TextBox from the model in the row's Tag, choosing the
        /// field by name key and column. Numbers are written with ToString, so they use the current
        /// culture, like the double.TryParse in TextBoxChanged.
        /// </summary>
        private void InitTextBox(ExtendedTreeviewItem item, TextBox textBox, string name, int column)
        {
            // Proceeds only when DeleteEvent(356) returns true and the row has a name.
            if (!MethodDispatcher.DeleteEvent(356) || name == null)
                return;

            if (name == MethodDispatcher.HiddenString(60))
            {
                textBox.Text = m_Library.Name;
            }
            else if (name == MethodDispatcher.HiddenString(1936))
            {
                textBox.Text = ((ValvePressionItem)item.Tag).PN;
            }
            else if (name == MethodDispatcher.HiddenString(1956))
            {
                textBox.Text = ((FlangePressionItem)item.Tag).PN;
            }
            else if (name == MethodDispatcher.HiddenString(1988))
            {
                textBox.Text = ((BellowPressionItem)item.Tag).PN;
            }
            else if (name == MethodDispatcher.HiddenString(2012))
            {
                textBox.Text = ((SocketPressionItem)item.Tag).PN;
            }
            else if (name == MethodDispatcher.HiddenString(1944))
            {
                ValveTypeItem valveType = (ValveTypeItem)item.Tag;
                switch (column)
                {
                    case 2:
                        textBox.Text = valveType.Length.ToString();
                        break;
                    case 3:
                        textBox.Text = valveType.Mass.ToString();
                        break;
                    case 4:
                        // A zero thickness factor shows an empty box. Leaving it empty
                        // round-trips: TextBoxChanged parses the empty text, TryParse fails and
                        // stores 0 again.
                        textBox.Text = valveType.ThicknessFactor != 0 ? valveType.ThicknessFactor.ToString() : "";
                        break;
                    case 7:
                        textBox.Text = valveType.Description;
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1964))
            {
                FlangeTypeItem flangeType = (FlangeTypeItem)item.Tag;
                switch (column)
                {
                    case 2:
                        textBox.Text = flangeType.Length.ToString();
                        break;
                    case 3:
                        textBox.Text = flangeType.Mass.ToString();
                        break;
                    case 4:
                        textBox.Text = flangeType.ThicknessFactor != 0 ? flangeType.ThicknessFactor.ToString() : "";
                        break;
                    case 5:
                        textBox.Text = flangeType.OutsideDiameter.ToString();
                        break;
                    case 6:
                        textBox.Text = flangeType.Thickness.ToString();
                        break;
                    case 7:
                        textBox.Text = flangeType.Description;
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1972))
            {
                FlangeTypeItem flangeType = (FlangeTypeItem)item.Tag;
                switch (column)
                {
                    case 2:
                        textBox.Text = flangeType.HubLength.ToString();
                        break;
                    case 3:
                        textBox.Text = flangeType.HubDiameter0.ToString();
                        break;
                    case 4:
                        textBox.Text = flangeType.HubDiameter1.ToString();
                        break;
                    case 5:
                        // BoltNumber is an int, so it is shown without decimals. TextBoxChanged
                        // truncates the parsed double back to int.
                        textBox.Text = flangeType.BoltNumber.ToString();
                        break;
                    case 6:
                        textBox.Text = flangeType.HoleDiameter.ToString();
                        break;
                    case 7:
                        textBox.Text = flangeType.BoltCircleDiameter.ToString();
                        break;
                    case 8:
                        textBox.Text = flangeType.RaisedDiameter.ToString();
                        break;
                    case 9:
                        textBox.Text = flangeType.InsideDiameter.ToString();
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(1996))
            {
                BellowTypeItem bellowType = (BellowTypeItem)item.Tag;
                switch (column)
                {
                    case 2:
                        textBox.Text = bellowType.Length.ToString();
                        break;
                    case 3:
                        textBox.Text = bellowType.DistributedMass.ToString();
                        break;
                    case 4:
                        textBox.Text = bellowType.PressureArea.ToString();
                        break;
                    case 5:
                        textBox.Text = bellowType.AxialStiffness.ToString();
                        break;
                    case 6:
                        textBox.Text = bellowType.LateralStiffness.ToString();
                        break;
                    case 7:
                        textBox.Text = bellowType.AngularStiffness.ToString();
                        break;
                    case 8:
                        textBox.Text = bellowType.TorsionalStiffness.ToString();
                        break;
                    case 9:
                        textBox.Text = bellowType.Description;
                        break;
                }
            }
            else if (name == MethodDispatcher.HiddenString(2020))
            {
                // Socket fields start at column 1, one left of the valve layout, and thickness
                // factor uses the same empty-for-zero rule.
                SocketTypeItem socketType = (SocketTypeItem)item.Tag;
                switch (column)
                {
                    case 1:
                        textBox.Text = socketType.Length.ToString();
                        break;
                    case 2:
                        textBox.Text = socketType.Mass.ToString();
                        break;
                    case 3:
                        textBox.Text = socketType.ThicknessFactor != 0 ? socketType.ThicknessFactor.ToString() : "";
                        break;
                    case 4:
                        textBox.Text = socketType.Description;
                        break;
                }
            }
        }

        /// <summary>
        /// Tree callback that fills each combo and selects the stored value. Every index mapping
        /// here has its inverse in ComboBoxChanged, so the two must change together.
        /// </summary>
        private void InitComboBox(ExtendedTreeviewItem item, ComboBox comboBox, string name, int column)
        {
            if (!MethodDispatcher.DeleteEvent(360))
                return;

            // Items are cleared first so a second initialisation of the same combo does not add
            // duplicate entries.
            comboBox.Items.Clear();

            if (name == MethodDispatcher.HiddenString(64))
            {
                comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1780)));
                comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1924)));
                comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1396)));
                comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1976)));
                comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(2000)));
                // Index is the enum value plus one: index 0 stands for the value -1 and index k
                // for value k-1. ComboBoxChanged subtracts one, so the five entries must follow
                // the enum's numeric order.
                comboBox.SelectedIndex = (int)m_Library.Type + 1;
            }
            else if (name == MethodDispatcher.HiddenString(1944))
            {
                ValveTypeItem valveType = (ValveTypeItem)item.Tag;
                // Column 1 is the valve type, stored as a plain int equal to the index of one of
                // the three entries. Every other combo column on this row is the connection combo.
                if (column == 1)
                {
                    comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(2100)));
                    comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(2104)));
                    comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(2108)));
                    comboBox.SelectedIndex = valveType.Type;
                }
                else
                {
                    foreach (string text in ConnectionHelper.GetConnectionTypeTexts(m_Application, m_MaterialFamily, false))
                        comboBox.Items.Add(text);
                    // The connection is selected by matching the text ConnectionHelper produces
                    // for the stored value. ComboBoxChanged maps the selected text back the same
                    // way.
                    comboBox.SelectedItem = ConnectionHelper.GetConnectionTypeString(m_Application, valveType.Connection);
                }
            }
            else if (name == MethodDispatcher.HiddenString(1964))
            {
                FlangeTypeItem flangeType = (FlangeTypeItem)item.Tag;
                foreach (string text in PipeFlange.GetFlangeTypeTexts())
                    comboBox.Items.Add(m_Application.GetTranslated(text));
                // Flange type index is the enum value itself, and ComboBoxChanged casts the index
                // straight back.
                comboBox.SelectedIndex = (int)flangeType.Type;
            }
            else if (name == MethodDispatcher.HiddenString(1996))
            {
                BellowTypeItem bellowType = (BellowTypeItem)item.Tag;
                foreach (string text in BellowModel.GetBellowTypeTexts())
                    comboBox.Items.Add(m_Application.GetTranslated(text));
                // Bellow types are shifted by one: enum value 1 shows as index 0. ComboBoxChanged
                // adds one back.
                comboBox.SelectedIndex = (int)bellowType.Type - 1;
            }
        }

        /// <summary>
        /// Only valve type rows have a checkbox. It is visible only when the valve type is 2, the
        /// third combo entry, and shows unchecked for any other type even if FilledStem is stored
        /// true. A type change triggers BuildTree, which reruns this.
        /// </summary>
        private void InitCheckBox(ExtendedTreeviewItem item, CheckBox checkBox, string name, int column)
        {
            if (name != MethodDispatcher.HiddenString(1944))
                return;

            ValveTypeItem valveType = (ValveTypeItem)item.Tag;
            checkBox.Visibility = valveType.Type == 2 ? Visibility.Visible : Visibility.Hidden;
            checkBox.IsChecked = valveType.Type == 2 && valveType.FilledStem;
        }

        /// <summary>
        /// Gives each button a 16-pixel icon chosen by row kind. The first group holds rows whose
        /// button removes the row's own object, the second holds rows whose button adds a child,
        /// and the third is the piping library picker. Any other row returns early and leaves its
        /// button content unchanged.
        /// </summary>
        private void InitButton(ExtendedTreeviewItem item, Button button, string name, int column)
        {
            // When DeleteEvent(364) returns true, or the row has no name, the button is left as
            // is.
            if (MethodDispatcher.DeleteEvent(364) || name == null)
                return;

            string source;
            if (name == MethodDispatcher.HiddenString(1928) || name == MethodDispatcher.HiddenString(1404)
                || name == MethodDispatcher.HiddenString(1980) || name == MethodDispatcher.HiddenString(2004)
                || name == MethodDispatcher.HiddenString(1936) || name == MethodDispatcher.HiddenString(1956)
                || name == MethodDispatcher.HiddenString(1988) || name == MethodDispatcher.HiddenString(2012)
                || name == MethodDispatcher.HiddenString(1944) || name == MethodDispatcher.HiddenString(1964)
                || name == MethodDispatcher.HiddenString(1996) || name == MethodDispatcher.HiddenString(2020))
                source = MethodDispatcher.HiddenString(344);
            else if (name == MethodDispatcher.HiddenString(1924) || name == MethodDispatcher.HiddenString(1396)
                || name == MethodDispatcher.HiddenString(1976) || name == MethodDispatcher.HiddenString(2000)
                || name == MethodDispatcher.HiddenString(1932) || name == MethodDispatcher.HiddenString(1952)
                || name == MethodDispatcher.HiddenString(1984) || name == MethodDispatcher.HiddenString(2008)
                || name == MethodDispatcher.HiddenString(1940) || name == MethodDispatcher.HiddenString(1960)
                || name == MethodDispatcher.HiddenString(1992) || name == MethodDispatcher.HiddenString(2016))
                source = MethodDispatcher.HiddenString(340);
            else if (name == MethodDispatcher.HiddenString(372))
                source = MethodDispatcher.HiddenString(504);
            else
                return;

            // UriSource must be set between BeginInit and EndInit. The URI is relative, so the
            // path resolves against the application.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(source, UriKind.Relative);
            bitmap.EndInit();

            Image image = new Image();
            image.Width = 16;
            image.Height = 16;
            image.Source = bitmap;
            button.Content = image;
        }

        /// <summary>
        /// Every Image cell gets the same bitmap, and only the flange image row has one.
        /// Stretch.None keeps the picture at its own pixel size inside the 300-wide column.
        /// </summary>
        private void InitImage(ExtendedTreeviewItem item, Image image, string name, int column)
        {
            image.Source = WPFUtils.CreateBitmapImage(MethodDispatcher.HiddenString(2112));
            image.Stretch = Stretch.None;
        }

        /// <summary>
        /// Writes text edits into the model and saves the whole file on each handled change. Unlike
        /// combo and button edits, it does not rebuild the tree, so the edited box stays in place
        /// while typing.
        /// </summary>
        private void TextBoxChanged(ExtendedTreeviewItem item, TextBox textBox, string name, int column)
        {
            // Skips changes caused by BuildTree filling boxes; without the m_Building test every
            // rebuild would save again. Also returns when DeleteEvent(368) is true or the row has
            // no name.
            if (MethodDispatcher.DeleteEvent(368) || m_Building || name == null)
                return;

            double value;
            if (name == MethodDispatcher.HiddenString(60))
            {
                // Name changes are saved at once. The rows are not rebuilt, because nothing else
                // on screen shows the name.
                m_Library.Name = textBox.Text;
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1936))
            {
                ((ValvePressionItem)item.Tag).PN = textBox.Text;
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1956))
            {
                ((FlangePressionItem)item.Tag).PN = textBox.Text;
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1988))
            {
                ((BellowPressionItem)item.Tag).PN = textBox.Text;
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(2012))
            {
                ((SocketPressionItem)item.Tag).PN = textBox.Text;
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1944))
            {
                ValveTypeItem valveType = (ValveTypeItem)item.Tag;
                // Parse failure leaves value at 0, so non-numeric input stores 0; for example
                // "abc" typed as mass sets Mass to 0. The description column ignores value and
                // stores the raw text.
                double.TryParse(textBox.Text, out value);
                switch (column)
                {
                    case 2:
                        valveType.Length = value;
                        break;
                    case 3:
                        valveType.Mass = value;
                        break;
                    case 4:
                        valveType.ThicknessFactor = value;
                        break;
                    case 7:
                        valveType.Description = textBox.Text;
                        break;
                }
                // Saved even for a column not in the switch, in which case the file is rewritten
                // unchanged.
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1964))
            {
                FlangeTypeItem flangeType = (FlangeTypeItem)item.Tag;
                double.TryParse(textBox.Text, out value);
                switch (column)
                {
                    case 2:
                        flangeType.Length = value;
                        break;
                    case 3:
                        flangeType.Mass = value;
                        break;
                    case 4:
                        flangeType.ThicknessFactor = value;
                        break;
                    case 5:
                        flangeType.OutsideDiameter = value;
                        break;
                    case 6:
                        flangeType.Thickness = value;
                        break;
                    case 7:
                        flangeType.Description = textBox.Text;
                        break;
                }
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1972))
            {
                FlangeTypeItem flangeType = (FlangeTypeItem)item.Tag;
                double.TryParse(textBox.Text, out value);
                switch (column)
                {
                    case 2:
                        flangeType.HubLength = value;
                        break;
                    case 3:
                        flangeType.HubDiameter0 = value;
                        break;
                    case 4:
                        flangeType.HubDiameter1 = value;
                        break;
                    case 5:
                        // Truncated toward zero: "8.7" stores 8 bolts, and text that fails to
                        // parse stores 0.
                        flangeType.BoltNumber = (int)value;
                        break;
                    case 6:
                        flangeType.HoleDiameter = value;
                        break;
                    case 7:
                        flangeType.BoltCircleDiameter = value;
                        break;
                    case 8:
                        flangeType.RaisedDiameter = value;
                        break;
                    case 9:
                        flangeType.InsideDiameter = value;
                        break;
                }
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(1996))
            {
                // Fields follow the bellow columns 2 to 9. The description at 9 keeps the raw
                // text, while all others take the parsed double.
                BellowTypeItem bellowType = (BellowTypeItem)item.Tag;
                double.TryParse(textBox.Text, out value);
                switch (column)
                {
                    case 2:
                        bellowType.Length = value;
                        break;
                    case 3:
                        bellowType.DistributedMass = value;
                        break;
                    case 4:
                        bellowType.PressureArea = value;
                        break;
                    case 5:
                        bellowType.AxialStiffness = value;
                        break;
                    case 6:
                        bellowType.LateralStiffness = value;
                        break;
                    case 7:
                        bellowType.AngularStiffness = value;
                        break;
                    case 8:
                        bellowType.TorsionalStiffness = value;
                        break;
                    case 9:
                        bellowType.Description = textBox.Text;
                        break;
                }
                m_Library.SaveToFile(m_FilePath);
            }
            else if (name == MethodDispatcher.HiddenString(2020))
            {
                // Socket columns are shifted one left of the valve layout, so column 1 is length
                // here, not the type combo.
                SocketTypeItem socketType = (SocketTypeItem)item.Tag;
                double.TryParse(textBox.Text, out value);
                switch (column)
                {
                    case 1:
                        socketType.Length = value;
                        break;
                    case 2:
                        socketType.Mass = value;
                        break;
                    case 3:
                        socketType.ThicknessFactor = value;
                        break;
                    case 4:
                        socketType.Description = textBox.Text;
                        break;
                }
                m_Library.SaveToFile(m_FilePath);
            }
        }

        /// <summary>
        /// Writes combo selections into the model, saves, then rebuilds the whole tree so dependent
        /// rows match the new choice. Proceeds only when DeleteEvent(372) returns true and no
        /// rebuild is running.
        /// </summary>
        private void ComboBoxChanged(ExtendedTreeviewItem item, ComboBox comboBox, string name, int column)
        {
            if (!MethodDispatcher.DeleteEvent(372) || m_Building)
                return;

            if (name == MethodDispatcher.HiddenString(64))
            {
                // Inverse of InitComboBox's mapping: index 0 becomes ComponentType -1 and index k
                // becomes k-1. The rebuild then shows only the branches for the new type.
                m_Library.Type = (ComponentType)(comboBox.SelectedIndex - 1);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1944))
            {
                ValveTypeItem valveType = (ValveTypeItem)item.Tag;
                // Column 1 sets the int valve type, and the rebuild updates the filled-stem
                // checkbox's visibility. The other combo column stores the connection parsed back
                // from its display text.
                if (column == 1)
                    valveType.Type = comboBox.SelectedIndex;
                else
                    valveType.Connection = ConnectionHelper.GetConnectionTypeFromString(m_Application, (string)comboBox.SelectedItem);
                // Saved before the rebuild, because BuildTree reads from m_Library and a failure
                // inside it should not lose the edit.
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1964))
            {
                ((FlangeTypeItem)item.Tag).Type = (FlangeType)comboBox.SelectedIndex;
                // Index is cast straight to FlangeType, the inverse of InitComboBox.
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1996))
            {
                ((BellowTypeItem)item.Tag).Type = (BellowType)(comboBox.SelectedIndex + 1);
                // One is added back to the index, the inverse of the minus one in InitComboBox.
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
        }

        /// <summary>
        /// Stores the filled-stem flag of a valve type row and saves without rebuilding. During
        /// BuildTree the change is ignored.
        /// </summary>
        private void CheckBoxChecked(ExtendedTreeviewItem item, CheckBox checkBox, string name, int column)
        {
            if (m_Building || name != MethodDispatcher.HiddenString(1944))
                return;

            ValveTypeItem valveType = (ValveTypeItem)item.Tag;
            valveType.FilledStem = checkBox.IsChecked.Value;
            m_Library.SaveToFile(m_FilePath);
        }

        /// <summary>
        /// Performs add and remove actions by row name key, then saves and rebuilds. Add actions
        /// create a child of the object in the row's Tag, and remove actions take the object in Tag
        /// out of the list in Tag2 or in m_Library.
        /// </summary>
        private void ButtonClicked(ExtendedTreeviewItem item, Button button, string name, int column)
        {
            if (MethodDispatcher.DeleteEvent(376) || m_Building || name == null)
                return;

            if (name == MethodDispatcher.HiddenString(372))
            {
                // Lists the available piping libraries and does nothing when there are none. The
                // picker returns the chosen index, and any value of -1 or less means no choice.
                List<string> libraries = new PipingLibraryViewModel(m_Application).GetPipeLibraries();
                if (libraries.Count <= 0)
                    return;
                int index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(512), libraries, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                // Picking the library already in use changes nothing, so existing components are
                // kept.
                if (index <= -1 || m_Library.PipeLibrary == libraries[index])
                    return;
                // All four component lists are emptied, since their DN values came from the
                // previous library's size list.
                m_Library.Valves.Clear();
                m_Library.Flanges.Clear();
                m_Library.Bellows.Clear();
                m_Library.Sockets.Clear();
                // PipeLibrary must be set before LoadPipingLibrary runs, because that method looks
                // up the library by this name and resets the unit labels.
                m_Library.PipeLibrary = libraries[index];
                m_PipingLibrary = LoadPipingLibrary();
                // The component library takes its unit system from the new piping library, and the
                // units row shows it after the rebuild.
                m_Library.Units = m_PipingLibrary.Units;
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1924))
            {
                // Without a piping library there is no size list, so no valve can be added.
                if (m_PipingLibrary == null)
                    return;
                List<string> sizes = m_PipingLibrary.GetAscendantPipeSizes(99999999d);
                int index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), sizes, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (index <= -1)
                    return;
                // The chosen size string becomes the new valve's DN. The valve starts with no
                // pressure entries.
                m_Library.Valves.Add(new ValveModel() { DN = sizes[index] });
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1396))
            {
                if (m_PipingLibrary == null)
                    return;
                List<string> sizes = m_PipingLibrary.GetAscendantPipeSizes(99999999d);
                int index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), sizes, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (index <= -1)
                    return;
                // A flange gets its DN through the constructor, unlike the other three kinds.
                m_Library.Flanges.Add(new PipeFlange(sizes[index]));
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1976))
            {
                if (m_PipingLibrary == null)
                    return;
                List<string> sizes = m_PipingLibrary.GetAscendantPipeSizes(99999999d);
                int index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), sizes, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (index <= -1)
                    return;
                m_Library.Bellows.Add(new BellowModel() { DN = sizes[index] });
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(2000))
            {
                if (m_PipingLibrary == null)
                    return;
                List<string> sizes = m_PipingLibrary.GetAscendantPipeSizes(99999999d);
                int index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), sizes, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (index <= -1)
                    return;
                m_Library.Sockets.Add(new SocketModel() { DN = sizes[index] });
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1928))
            {
                ValveModel valve = (ValveModel)item.Tag;
                // Removed by reference, using the object stored in the row's Tag, so two
                // components with the same DN stay distinct.
                m_Library.Valves.Remove(valve);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1404))
            {
                PipeFlange flange = (PipeFlange)item.Tag;
                m_Library.Flanges.Remove(flange);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1980))
            {
                BellowModel bellow = (BellowModel)item.Tag;
                m_Library.Bellows.Remove(bellow);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(2004))
            {
                SocketModel socket = (SocketModel)item.Tag;
                m_Library.Sockets.Remove(socket);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1932))
            {
                // Group rows carry the component in Tag. A new, blank pressure entry is appended
                // to it, and its PN is typed into the row afterwards.
                ValveModel valve = (ValveModel)item.Tag;
                valve.Items.Add(new ValvePressionItem());
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1952))
            {
                PipeFlange flange = (PipeFlange)item.Tag;
                flange.Items.Add(new FlangePressionItem(""));
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1984))
            {
                BellowModel bellow = (BellowModel)item.Tag;
                bellow.Items.Add(new BellowPressionItem());
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(2008))
            {
                SocketModel socket = (SocketModel)item.Tag;
                socket.Items.Add(new SocketPressionItem());
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1936))
            {
                // Pressure rows store the entry in Tag and its owning component in Tag2, so the
                // entry is removed from the list it actually belongs to.
                ValvePressionItem pression = (ValvePressionItem)item.Tag;
                ValveModel valve = (ValveModel)item.Tag2;
                valve.Items.Remove(pression);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1956))
            {
                FlangePressionItem pression = (FlangePressionItem)item.Tag;
                PipeFlange flange = (PipeFlange)item.Tag2;
                flange.Items.Remove(pression);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1988))
            {
                BellowPressionItem pression = (BellowPressionItem)item.Tag;
                BellowModel bellow = (BellowModel)item.Tag2;
                bellow.Items.Remove(pression);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(2012))
            {
                SocketPressionItem pression = (SocketPressionItem)item.Tag;
                SocketModel socket = (SocketModel)item.Tag2;
                socket.Items.Remove(pression);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1940))
            {
                // Header rows carry the pressure entry in Tag, and their button appends a new type
                // row with default values.
                ValvePressionItem pression = (ValvePressionItem)item.Tag;
                pression.Items.Add(new ValveTypeItem());
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1960))
            {
                FlangePressionItem pression = (FlangePressionItem)item.Tag;
                // default(FlangeType) is the enum's zero value, which InitComboBox shows as combo
                // index 0.
                pression.Types.Add(new FlangeTypeItem(default(FlangeType)));
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1992))
            {
                BellowPressionItem pression = (BellowPressionItem)item.Tag;
                pression.Items.Add(new BellowTypeItem());
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(2016))
            {
                SocketPressionItem pression = (SocketPressionItem)item.Tag;
                pression.Items.Add(new SocketTypeItem());
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1944))
            {
                // Type rows store the type in Tag and its pressure entry in Tag2. Removing it also
                // removes the flange dimension rows built from the same object, on the next
                // rebuild.
                ValveTypeItem valveType = (ValveTypeItem)item.Tag;
                ValvePressionItem pression = (ValvePressionItem)item.Tag2;
                pression.Items.Remove(valveType);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1964))
            {
                FlangeTypeItem flangeType = (FlangeTypeItem)item.Tag;
                FlangePressionItem pression = (FlangePressionItem)item.Tag2;
                pression.Types.Remove(flangeType);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(1996))
            {
                BellowTypeItem bellowType = (BellowTypeItem)item.Tag;
                BellowPressionItem pression = (BellowPressionItem)item.Tag2;
                pression.Items.Remove(bellowType);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
            else if (name == MethodDispatcher.HiddenString(2020))
            {
                SocketTypeItem socketType = (SocketTypeItem)item.Tag;
                SocketPressionItem pression = (SocketPressionItem)item.Tag2;
                pression.Items.Remove(socketType);
                m_Library.SaveToFile(m_FilePath);
                BuildTree();
            }
        }
    }
}
