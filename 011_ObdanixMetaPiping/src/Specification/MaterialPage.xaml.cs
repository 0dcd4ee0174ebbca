/*
 * Edits a material library file in a WPF page through a custom tree view, and can also show a
 * single material read-only. OnEvent takes hierarchy events from the host: it creates new library
 * files, loads the selected file into m_MaterialLibraryModel, and accepts or refuses reads and
 * saves of the selected path. FillTreeview rebuilds the whole tree from that model, and the tree
 * then calls back InitTextBlock, InitTextBox, InitComboBox and InitButton, which pick out each row
 * by its name string and fill its controls from the model. The change and click handlers write
 * edits into the same model objects, save the whole library to m_Path at once, and rebuild the
 * tree where the row layout can change. The flags m_Refreshing, m_ResetExpands, m_Editable and
 * m_SingleMaterial tie these steps together.
 */
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for MaterialPage.xaml
    /// </summary>
    public partial class MaterialPage : Page
    {
        /// <summary>
        /// Only builds the XAML controls. SetApplication has to run before OnEvent, because OnEvent
        /// uses the application for translated messages and the view model for usage checks.
        /// </summary>
        public MaterialPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Source of the translated message text in OnEvent; set by SetApplication.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// The library on show, or null when no file is loaded, in which case FillTreeview leaves
        /// the tree empty. Every edit handler changes this object and then saves it to m_Path.
        /// </summary>
        private MaterialLibraryModel m_MaterialLibraryModel;
        /// <summary>
        /// Answers whether a library or one of its materials is used by a specification. OnEvent
        /// checks it before allowing a Read, and ButtonClick checks it before deleting a material.
        /// </summary>
        private SpecificationLibraryViewModel m_SpecificationLibraryViewModel;
        /// <summary>
        /// File the library was loaded from and the target of every save. Only the Update event in
        /// OnEvent changes it.
        /// </summary>
        private string m_Path = "";
        /// <summary>
        /// True while FillTreeview builds the tree. The change and click handlers return at once
        /// while it is set, so values written into controls during initialisation are not taken as
        /// user edits and saved.
        /// </summary>
        private bool m_Refreshing = false;
        /// <summary>
        /// While true, FillTreeview neither memorises nor restores the expand state, and material
        /// nodes start collapsed unless a single material is shown. Callers set it just around a
        /// FillTreeview call for a freshly loaded library and clear it right after.
        /// </summary>
        private bool m_ResetExpands = false;
        /// <summary>
        /// Foreground of the labels in each material's property header row.
        /// </summary>
        private SolidColorBrush m_GridLineBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)204, (byte)206, (byte)219));
        private SolidColorBrush m_LightBlue = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)220, (byte)253, (byte)255));
        /// <summary>
        /// Holds the Units object whose GetUnitLabel gives the tooltip text for value cells. It is
        /// replaced whenever a library is loaded or the library's unit system is changed.
        /// </summary>
        private Model m_Model = new Model();
        private bool m_DebugState = false;
        /// <summary>
        /// Cleared by ShowOneMaterial and set again only when OnEvent loads a library. When false,
        /// text boxes and combo boxes are disabled, buttons are disabled without icons, and
        /// InsertButtonClick does nothing.
        /// </summary>
        private bool m_Editable = true;
        /// <summary>
        /// Set by ShowOneMaterial to hide the five library-level rows and keep material nodes
        /// expanded; reset to false only when OnEvent loads a library file.
        /// </summary>
        private bool m_SingleMaterial = false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetApplication (IObdanixApplication aApplication, SpecificationLibraryViewModel aSpecificationLibraryViewModel)
        {
            m_Application = aApplication;
            m_SpecificationLibraryViewModel = aSpecificationLibraryViewModel;
            // The previous library is dropped, so nothing is shown or saved for it until an Update
            // event loads a file.
            m_MaterialLibraryModel = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TranslateAll ()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnEvent (string aPath, HierarchyEventType aEventType)
        {
            // Starts false, which is what the DeleteEvent(380) branch below reports to the caller.
            bool tReturnState = false;

            // When MethodDispatcher.DeleteEvent(380) returns true, the library is reloaded from
            // m_Path in editable library view, the tree is rebuilt, and the event type is not
            // examined.
            if (MethodDispatcher.DeleteEvent(380))
            {
                m_MaterialLibraryModel = new MaterialLibraryModel("");
                m_MaterialLibraryModel.LoadFromFile (m_Path);
                m_SingleMaterial = false;
                m_Editable = true;
                FillTreeview();
                m_ResetExpands = false;
                return tReturnState;
            }

            // From here the default answer for every event is true; only the Read and Save cases
            // can turn it to false.
            tReturnState = true;
            switch (aEventType)
            {
                case HierarchyEventType.HierarchyEventCreate:
                    // The new file's path is aPath plus a fixed suffix, and the last segment of
                    // aPath becomes the new library's name. An existing file is never overwritten:
                    // the message is shown and the event still returns true.
                    string tNewPath = aPath + MethodDispatcher.HiddenString(2120);
                    var tFilename = Path.GetFileName (aPath);

                    if (File.Exists (tNewPath))
                    {
                        System.Windows.MessageBox.Show (m_Application.GetTranslated (MethodDispatcher.HiddenString(292)));
                        break;
                    }

                    // A new empty library is written straight to disk; the page's current library
                    // and m_Path are not changed by a Create.
                    new MaterialLibraryModel (tFilename).SaveToFile (tNewPath);
                    break;

                case HierarchyEventType.HierarchyEventUpdate:
                    // The model is cleared before the file check, so an Update for a missing file
                    // leaves an empty page rather than the previous library.
                    m_Path = aPath;
                    m_MaterialLibraryModel = null;
                    m_ResetExpands = true;

                    if (File.Exists (m_Path))
                    {
                        m_MaterialLibraryModel = new MaterialLibraryModel("");
                        m_MaterialLibraryModel.LoadFromFile (m_Path);
                        // Any unit system other than EN maps to US, so m_Model.Units always holds
                        // one of these two.
                        m_Model.Units = new Units ((m_MaterialLibraryModel.Units == UNITSYSTEM.EN) ? UNITSYSTEM.EN : UNITSYSTEM.US);
                        m_SingleMaterial = false;
                        m_Editable = true;
                    }

                    // With m_ResetExpands set, the newly loaded file opens with its materials
                    // collapsed and no old expand state is reapplied.
                    FillTreeview();
                    m_ResetExpands = false;
                    break;

                case HierarchyEventType.HierarchyEventRead:
                    // With no library loaded, aPath is treated as a folder: Read is refused with a
                    // message when it holds any file or subfolder, and accepted when it is empty.
                    // aPath must be an existing directory here, as Directory.GetFiles and
                    // Directory.GetDirectories throw otherwise.
                    if (m_MaterialLibraryModel == null)
                    {
                        if (Directory.GetFiles (aPath).Length != 0 || Directory.GetDirectories (aPath).Length != 0)
                        {
                            tReturnState = false;
                            System.Windows.MessageBox.Show (m_Application.GetTranslated (MethodDispatcher.HiddenString(2128)));
                        }
                        break;
                    }

                    // With a library loaded, Read is refused while any specification still uses
                    // this library's Standard.
                    if (m_SpecificationLibraryViewModel.MaterialLibraryIsUsedInSpecification (m_MaterialLibraryModel.Standard))
                    {
                        tReturnState = false;
                        System.Windows.MessageBox.Show (m_Application.GetTranslated (MethodDispatcher.HiddenString(2124)));
                    }
                    break;

                case HierarchyEventType.HierarchyEventClose:
                    // Close and Delete both drop the model; FillTreeview with a null model only
                    // clears the tree. m_Path keeps its old value.
                    m_MaterialLibraryModel = null;
                    FillTreeview();
                    break;

                case HierarchyEventType.HierarchyEventDelete:
                    m_MaterialLibraryModel = null;
                    FillTreeview();
                    break;

                case HierarchyEventType.HierarchyEventSave:
                    // True when aPath is a file, false when it is a directory. aPath has to exist,
                    // since File.GetAttributes throws for a missing path.
                    tReturnState = !File.GetAttributes (aPath).HasFlag (FileAttributes.Directory);
                    break;

                case HierarchyEventType.HierarchyEventAdd:
                    // Add is always accepted.
                    tReturnState = true;
                    break;

                default:
                    break;
            }
            return tReturnState;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FillTreeview (bool aScrollToEnd = false)
        {
            // When MethodDispatcher.DeleteEvent(384) returns true the tree is left exactly as it
            // is.
            if (MethodDispatcher.DeleteEvent(384))
            {
                return;
            }

            // Set before Clear and before any item is created, because the tree calls the init
            // callbacks while it is built and the change handlers must ignore those calls; it is
            // cleared at the very end.
            m_Refreshing = true;

            // The expand state is saved before Clear and reapplied after the rebuild, so a refresh
            // caused by an edit keeps the user's open nodes. Both steps are skipped while
            // m_ResetExpands is set.
            if (!m_ResetExpands)
            {
                Treeview.MemorizeExpands();
            }

            Treeview.Clear();

            // With a null model only the clear above and the steps after this block run, which
            // gives the empty page after Close, Delete or an Update for a missing file.
            if (m_MaterialLibraryModel != null)
            {
                // Four column layouts, each with a 200-wide first column: Columns1 for library
                // rows and material expanders (400 value, 20 button), Columns2 for rows with only
                // a button (20), Columns3 for the property table (eleven 80-wide columns and a
                // 20-wide button column, matching twelve value cells and one button), and Columns4
                // for single-value material rows (400 and 80). Index 0 of each set must already
                // exist after Clear.
                Treeview.Columns1[0].Width = 200;
                Treeview.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400));
                Treeview.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                Treeview.Columns2[0].Width = 200;
                Treeview.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                Treeview.Columns3[0].Width = 200;
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));
                Treeview.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20));

                Treeview.Columns4[0].Width = 200;
                Treeview.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400));
                Treeview.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80));

                // Each handler is removed before being added. Removing a handler that is not
                // subscribed does nothing, so however often FillTreeview runs each callback stays
                // subscribed once and an edit is not applied and saved several times.
                Treeview.OnInitTextBlock -= InitTextBlock;
                Treeview.OnInitTextBox -= InitTextBox;
                Treeview.OnInitComboBox -= InitComboBox;
                Treeview.OnInitButton -= InitButton;
                Treeview.OnTextBoxChanged -= TextBoxChanged;
                Treeview.OnComboBoxChanged -= ComboBoxChanged;
                Treeview.OnButtonClick -= ButtonClick;
                Treeview.OnInsertButtonClick -= InsertButtonClick;

                Treeview.OnInitTextBlock += InitTextBlock;
                Treeview.OnInitTextBox += InitTextBox;
                Treeview.OnInitComboBox += InitComboBox;
                Treeview.OnInitButton += InitButton;
                Treeview.OnTextBoxChanged += TextBoxChanged;
                Treeview.OnComboBoxChanged += ComboBoxChanged;
                Treeview.OnButtonClick += ButtonClick;
                Treeview.OnInsertButtonClick += InsertButtonClick;

                // The library-level rows appear only in the full library view; ShowOneMaterial
                // hides them.
                if (!m_SingleMaterial)
                {
                    // currentColumns is switched before the items that use that layout are
                    // created.
                    Treeview.currentColumns = ColumnsIndex.Column1;

                    // Each row gets a name string that the init and change handlers later compare
                    // against to decide what to show and which model field to edit, so these names
                    // must match the ones those handlers test. The standard row shows the library
                    // Standard as read-only text; the other four rows are edited through a combo
                    // box or text box.
                    ExtendedTreeviewItem tStandard = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2132), 0);
                    tStandard.SetControlType(0, ControlType.LABEL);
                    tStandard.SetControlType(1, ControlType.LABEL);
                    Treeview.Items.Add(tStandard);

                    ExtendedTreeviewItem tTarget = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2136), 0);
                    tTarget.SetControlType(0, ControlType.LABEL);
                    tTarget.SetControlType(1, ControlType.COMBOBOX);
                    Treeview.Items.Add(tTarget);

                    ExtendedTreeviewItem tUnits = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(68), 0);
                    tUnits.SetControlType(0, ControlType.LABEL);
                    tUnits.SetControlType(1, ControlType.COMBOBOX);
                    Treeview.Items.Add(tUnits);

                    ExtendedTreeviewItem tRefTemperature = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2140), 0);
                    tRefTemperature.SetControlType(0, ControlType.LABEL);
                    tRefTemperature.SetControlType(1, ControlType.TEXTBOX);
                    Treeview.Items.Add(tRefTemperature);

                    ExtendedTreeviewItem tThermalExpansion = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2144), 0);
                    tThermalExpansion.SetControlType(0, ControlType.LABEL);
                    tThermalExpansion.SetControlType(1, ControlType.COMBOBOX);
                    Treeview.Items.Add(tThermalExpansion);
                }

                Treeview.currentColumns = ColumnsIndex.Column2;

                // The button on this row adds a new material in ButtonClick; all material
                // expanders hang below it.
                ExtendedTreeviewItem tRoot = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(532), 0);
                tRoot.SetControlType(0, ControlType.LABEL);
                tRoot.SetControlType(1, ControlType.BUTTON);
                Treeview.Items.Add(tRoot);

                // One expander per material. Every row below it carries that material in Tag, so
                // the handlers reach the model without searching.
                foreach (MaterialModel q in m_MaterialLibraryModel.Materials)
                {
                    Treeview.currentColumns = ColumnsIndex.Column1;

                    // Expander row: label, the material description in a text box that InitTextBox
                    // always disables, and a delete button.
                    ExtendedTreeviewItem mExpander = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(60), 1);
                    mExpander.Tag = q;
                    mExpander.SetControlType(0, ControlType.LABEL);
                    mExpander.SetControlType(1, ControlType.TEXTBOX);
                    mExpander.SetControlType(2, ControlType.BUTTON);
                    tRoot.Items.Add(mExpander);
                    // Example: right after an Update event (m_ResetExpands true, m_SingleMaterial
                    // false) this gives false, so a new file opens collapsed; on ordinary
                    // refreshes it gives true and RestoreExpands runs afterwards; ShowOneMaterial
                    // always gives true.
                    mExpander.IsExpanded = (!m_ResetExpands || m_SingleMaterial);

                    Treeview.currentColumns = ColumnsIndex.Column4;

                    // Five value rows follow, bound to Description, MaterialType, MaxTemperature,
                    // RO and SG. The third constructor argument goes from 0 to 3 as rows nest
                    // deeper.
                    ExtendedTreeviewItem m1m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(1308), 2);
                    m1m.Tag = q;
                    m1m.SetControlType(0, ControlType.LABEL);
                    m1m.SetControlType(1, ControlType.TEXTBOX);
                    mExpander.Items.Add(m1m);

                    Treeview.currentColumns = ColumnsIndex.Column4;

                    ExtendedTreeviewItem m2m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(1772), 2);
                    m2m.Tag = q;
                    m2m.SetControlType(0, ControlType.LABEL);
                    m2m.SetControlType(1, ControlType.COMBOBOX);
                    mExpander.Items.Add(m2m);

                    ExtendedTreeviewItem m3m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(1320), 2);
                    m3m.Tag = q;
                    m3m.SetControlType(0, ControlType.LABEL);
                    m3m.SetControlType(1, ControlType.TEXTBOX);
                    mExpander.Items.Add(m3m);

                    ExtendedTreeviewItem m4m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(1720), 2);
                    m4m.Tag = q;
                    m4m.SetControlType(0, ControlType.LABEL);
                    m4m.SetControlType(1, ControlType.TEXTBOX);
                    mExpander.Items.Add(m4m);

                    ExtendedTreeviewItem m5m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(1724), 2);
                    m5m.Tag = q;
                    m5m.SetControlType(0, ControlType.LABEL);
                    m5m.SetControlType(1, ControlType.TEXTBOX);
                    mExpander.Items.Add(m5m);

                    // HDPE materials get two rows for HDPE_EX and HDPE_Spec instead of the
                    // property table. Changing the material type in ComboBoxChanged rebuilds the
                    // tree, so the switch between the two layouts shows at once.
                    if (q.MaterialType != MaterialType.TYPE_HDPE)
                    {
                        Treeview.currentColumns = ColumnsIndex.Column2;

                        // The button on this row appends a property row through
                        // MaterialModel.AddProperties; the table rows nest under it.
                        ExtendedTreeviewItem mItem = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(296), 2);
                        mItem.Tag = q;
                        mItem.SetControlType(0, ControlType.LABEL);
                        mItem.SetControlType(1, ControlType.BUTTON);
                        mExpander.Items.Add(mItem);

                        Treeview.currentColumns = ColumnsIndex.Column3;

                        // Header row of twelve labels. InitTextBlock fills their text and unit
                        // tooltips, and its Tag is the material so column 2 can read
                        // ThermalExpansionOption.
                        ExtendedTreeviewItem m8m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2148), 3);
                        m8m.Tag = q;
                        m8m.SetControlType(0, ControlType.LABEL);
                        m8m.SetControlType(1, ControlType.LABEL);
                        m8m.SetControlType(2, ControlType.LABEL);
                        m8m.SetControlType(3, ControlType.LABEL);
                        m8m.SetControlType(4, ControlType.LABEL);
                        m8m.SetControlType(5, ControlType.LABEL);
                        m8m.SetControlType(6, ControlType.LABEL);
                        m8m.SetControlType(7, ControlType.LABEL);
                        m8m.SetControlType(8, ControlType.LABEL);
                        m8m.SetControlType(9, ControlType.LABEL);
                        m8m.SetControlType(10, ControlType.LABEL);
                        m8m.SetControlType(11, ControlType.LABEL);
                        mItem.Items.Add(m8m);

                        foreach (MaterialProperties tProperties in q.Properties)
                        {
                            // One editable row per MaterialProperties entry: cells 0 to 11 map to
                            // TE, EH, EX, SH, SY, SU, SM, CR, GH, E2, CO and DI in InitTextBox and
                            // TextBoxChanged, and cell 12 deletes the row. Tag2 holds the owning
                            // material so delete and insert can reach its Properties list;
                            // Insertable is set only on these rows, the only name
                            // InsertButtonClick acts on.
                            ExtendedTreeviewItem m9m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2152), 3);
                            m9m.Insertable = true;
                            m9m.Tag = tProperties;
                            m9m.Tag2 = q;

                            m9m.SetControlType(0, ControlType.TEXTBOX);
                            m9m.SetControlType(1, ControlType.TEXTBOX);
                            m9m.SetControlType(2, ControlType.TEXTBOX);
                            m9m.SetControlType(3, ControlType.TEXTBOX);
                            m9m.SetControlType(4, ControlType.TEXTBOX);
                            m9m.SetControlType(5, ControlType.TEXTBOX);
                            m9m.SetControlType(6, ControlType.TEXTBOX);
                            m9m.SetControlType(7, ControlType.TEXTBOX);
                            m9m.SetControlType(8, ControlType.TEXTBOX);
                            m9m.SetControlType(9, ControlType.TEXTBOX);
                            m9m.SetControlType(10, ControlType.TEXTBOX);
                            m9m.SetControlType(11, ControlType.TEXTBOX);
                            m9m.SetControlType(12, ControlType.BUTTON);

                            mItem.Items.Add(m9m);
                        }
                    }
                    else
                    {
                        // HDPE_EX is shown in a text box that InitTextBox always disables; the
                        // HDPE_Spec combo box chooses among HDPEMaterial's supported specs.
                        ExtendedTreeviewItem mItem = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2156), 2);
                        mItem.Tag = q;
                        mItem.SetControlType(0, ControlType.LABEL);
                        mItem.SetControlType(1, ControlType.TEXTBOX);
                        mExpander.Items.Add(mItem);

                        ExtendedTreeviewItem m0m = new ExtendedTreeviewItem(Treeview, MethodDispatcher.HiddenString(2160), 2);
                        m0m.Tag = q;
                        m0m.SetControlType(0, ControlType.LABEL);
                        m0m.SetControlType(1, ControlType.COMBOBOX);
                        mExpander.Items.Add(m0m);
                    }
                }
            }

            if (!m_ResetExpands)
            {
                // Reapplies the state saved by MemorizeExpands at the start of the rebuild.
                Treeview.RestoreExpands();
            }

            if (aScrollToEnd)
            {
                // ButtonClick passes true after adding a material.
                Treeview.ScrollToEnd();
            }

            m_Refreshing = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitTextBlock (ExtendedTreeviewItem aItem, TextBlock aTextBlock, string aName, int aColumn)
        {
            // Returns unless MethodDispatcher.DeleteEvent(388) returns true; a null name also
            // leaves the text block as the tree built it.
            if (!MethodDispatcher.DeleteEvent(388) || aName == null)
            {
                return;
            }

            // Most rows show their label in bold. The standard row shows its label in column 0 and
            // the library Standard as plain text in column 1.
            if (aName == MethodDispatcher.HiddenString(2132))
            {
                if (aColumn == 0)
                {
                    aTextBlock.Text = MethodDispatcher.HiddenString(2132);
                    aTextBlock.FontWeight = FontWeights.Bold;
                }
                else
                {
                    aTextBlock.Text = m_MaterialLibraryModel.Standard;
                }
            }
            else if (aName == MethodDispatcher.HiddenString(2136))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2136);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(68))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(68);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(2164))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(68);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(2140))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2172);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(2168))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2196);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(532))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(532);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(60))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(60);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(1308))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(1308);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(1772))
            {
                // The shown text need not be the row name: the material type row, for one, shows
                // HiddenString(64).
                aTextBlock.Text = MethodDispatcher.HiddenString(64);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(1320))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2176);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(1720))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2180);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(1724))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2184);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(2156))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2188);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(2160))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(2192);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(296))
            {
                aTextBlock.Text = MethodDispatcher.HiddenString(296);
                aTextBlock.FontWeight = FontWeights.Bold;
            }
            else if (aName == MethodDispatcher.HiddenString(2148))
            {
                // Header row: every column uses m_GridLineBrush, takes its text from
                // CommonMethods.TranslateMaterialPropertyByCodeIndex with one shared second
                // argument, and gets the unit label from m_Model.Units as tooltip, so tooltips
                // follow the library's unit system. Column order must stay the same as TE through
                // DI in InitTextBox and TextBoxChanged.
                aTextBlock.Foreground = m_GridLineBrush;

                switch (aColumn)
                {
                    case 0:
                        aTextBlock.Text = MethodDispatcher.HiddenString(1276);
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                        break;

                    case 1:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2200), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.YoungModulus);
                        break;

                    case 2:
                        // Column 2's unit follows the material's ThermalExpansionOption: 0 gives
                        // the expansion coefficient unit, 1 or 2 the linear expansion unit, and
                        // any other value leaves the tooltip unset.
                        MaterialModel tModel = (MaterialModel)aItem.Tag;
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2156), MethodDispatcher.HiddenString(2204));
                        int tOption = tModel.ThermalExpansionOption;
                        if (tOption == 0)
                        {
                            aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.ThermalExpansionCoefficient);
                        }
                        else if (tOption == 1 || tOption == 2)
                        {
                            aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.LinearThermalExpansion);
                        }
                        break;

                    case 3:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2208), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;

                    case 4:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(1900), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;

                    case 5:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(1896), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;

                    case 6:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2212), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;

                    case 7:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(1904), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;

                    case 8:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2216), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.YoungModulus);
                        break;

                    case 9:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2220), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.YoungModulus);
                        break;

                    case 10:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2224), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.ThermalConductivity);
                        break;

                    case 11:
                        aTextBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2228), MethodDispatcher.HiddenString(2204));
                        aTextBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.ThermalDiffusivity);
                        break;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitTextBox (ExtendedTreeviewItem aItem, TextBox aTextBox, string aName, int aColumn)
        {
            // Returns when MethodDispatcher.DeleteEvent(392) returns true.
            if (MethodDispatcher.DeleteEvent(392))
            {
                return;
            }

            // The enabled state is set before the null check, so even unnamed text boxes follow
            // m_Editable. Some rows below then force the box to disabled whatever the mode.
            aTextBox.IsEnabled = m_Editable;

            if (aName == null)
            {
                return;
            }

            MaterialModel tModel;

            if (aName == MethodDispatcher.HiddenString(2156))
            {
                tModel = (MaterialModel)aItem.Tag;
                // HDPE_EX is shown but can never be edited here.
                aTextBox.Text = tModel.HDPE_EX.ToString();
                aTextBox.ToolTip = m_Model.Units.GetUnitLabel(UNIT.LinearThermalExpansion);
                aTextBox.IsEnabled = false;
            }
            else if (aName == MethodDispatcher.HiddenString(1720))
            {
                tModel = (MaterialModel)aItem.Tag;
                aTextBox.Text = tModel.RO.ToString();
                aTextBox.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Density);
            }
            else if (aName == MethodDispatcher.HiddenString(1724))
            {
                tModel = (MaterialModel)aItem.Tag;
                aTextBox.Text = tModel.SG.ToString();
            }
            else if (aName == MethodDispatcher.HiddenString(60))
            {
                tModel = (MaterialModel)aItem.Tag;
                // The expander's description is display-only; the name row below edits it, and
                // that edit writes both Description and Denomination.
                aTextBox.Text = tModel.Description;
                aTextBox.IsEnabled = false;
            }
            else if (aName == MethodDispatcher.HiddenString(1320))
            {
                tModel = (MaterialModel)aItem.Tag;
                aTextBox.Text = tModel.MaxTemperature.ToString();
                aTextBox.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
            }
            else if (aName == MethodDispatcher.HiddenString(2140))
            {
                aTextBox.Text = m_MaterialLibraryModel.RefTemperature.ToString();
                aTextBox.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
            }
            else if (aName == MethodDispatcher.HiddenString(1308))
            {
                tModel = (MaterialModel)aItem.Tag;
                // Falls back to Denomination when Description is empty; for example Description ""
                // and Denomination "X" shows "X".
                aTextBox.Text = (tModel.Description != "") ? tModel.Description : tModel.Denomination;
            }
            else if (aName == MethodDispatcher.HiddenString(2152))
            {
                MaterialProperties tRow = (MaterialProperties)aItem.Tag;

                switch (aColumn)
                {
                    case 0:
                        // A zero value shows as an empty cell, and TextBoxChanged parses an empty
                        // or unreadable cell back to 0, so a blank cell and 0 are the same stored
                        // value. Example: TE of 20 shows "20", TE of 0 shows "".
                        aTextBox.Text = (tRow.TE != 0) ? tRow.TE.ToString() : "";
                        break;
                    case 1:
                        aTextBox.Text = (tRow.EH != 0) ? tRow.EH.ToString() : "";
                        break;
                    case 2:
                        aTextBox.Text = (tRow.EX != 0) ? tRow.EX.ToString() : "";
                        break;
                    case 3:
                        aTextBox.Text = (tRow.SH != 0) ? tRow.SH.ToString() : "";
                        break;
                    case 4:
                        aTextBox.Text = (tRow.SY != 0) ? tRow.SY.ToString() : "";
                        break;
                    case 5:
                        aTextBox.Text = (tRow.SU != 0) ? tRow.SU.ToString() : "";
                        break;
                    case 6:
                        aTextBox.Text = (tRow.SM != 0) ? tRow.SM.ToString() : "";
                        break;
                    case 7:
                        aTextBox.Text = (tRow.CR != 0) ? tRow.CR.ToString() : "";
                        break;
                    case 8:
                        aTextBox.Text = (tRow.GH != 0) ? tRow.GH.ToString() : "";
                        break;
                    case 9:
                        aTextBox.Text = (tRow.E2 != 0) ? tRow.E2.ToString() : "";
                        break;
                    case 10:
                        aTextBox.Text = (tRow.CO != 0) ? tRow.CO.ToString() : "";
                        break;
                    case 11:
                        aTextBox.Text = (tRow.DI != 0) ? tRow.DI.ToString() : "";
                        break;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitComboBox (ExtendedTreeviewItem aItem, ComboBox aComboBox, string aName, int aColumn)
        {
            // Returns unless MethodDispatcher.DeleteEvent(396) returns true.
            if (!MethodDispatcher.DeleteEvent(396))
            {
                return;
            }

            aComboBox.IsEnabled = m_Editable;
            // Cleared first, so the box holds only the entries added below for its row; a row name
            // matched by no branch ends up with an empty list.
            aComboBox.Items.Clear();

            MaterialModel tModel;

            if (aName == MethodDispatcher.HiddenString(2136))
            {
                aComboBox.Items.Add(MethodDispatcher.HiddenString(560));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2232));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2236));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2240));
                // The entries must keep the order of the MaterialLibraryType values, because the
                // selection is the enum value cast to int and ComboBoxChanged casts the index
                // straight back.
                aComboBox.SelectedIndex = (int)m_MaterialLibraryModel.Target;
            }
            else if (aName == MethodDispatcher.HiddenString(68))
            {
                // CommonMethods.OnInitComboBox fills the unit list; ComboBoxChanged reads index 0
                // as EN and any other index as US.
                CommonMethods.OnInitComboBox((int)m_MaterialLibraryModel.Units, aComboBox, aName, aColumn);
            }
            else if (aName == MethodDispatcher.HiddenString(1772))
            {
                tModel = (MaterialModel)aItem.Tag;
                // The type maps to an index through
                // CommonMethods.TransforMaterialTypeToComboIndex, and ComboBoxChanged uses
                // TransforComboIndexToMaterialType for the reverse, so the two mappings must stay
                // inverse.
                CommonMethods.OnInitComboBox(CommonMethods.TransforMaterialTypeToComboIndex((int)tModel.MaterialType), aComboBox, aName, 99);
            }
            else if (aName == MethodDispatcher.HiddenString(2144))
            {
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2244));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2248));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2252));
                // Three entries whose index equals the option value; the header tooltip in
                // InitTextBlock treats 0, 1 and 2 as the known options.
                aComboBox.SelectedIndex = m_MaterialLibraryModel.ThermalExpansionOption;
            }
            else if (aName == MethodDispatcher.HiddenString(2168))
            {
                tModel = (MaterialModel)aItem.Tag;
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2244));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2248));
                aComboBox.Items.Add(MethodDispatcher.HiddenString(2252));
                aComboBox.SelectedIndex = tModel.ThermalExpansionOption;
            }
            else if (aName == MethodDispatcher.HiddenString(2160))
            {
                tModel = (MaterialModel)aItem.Tag;
                foreach (string tDescription in HDPEMaterial.SupportedSpecDescriptions)
                {
                    aComboBox.Items.Add(tDescription);
                }
                // Descriptions and IDs are parallel lists: the selection is the position of
                // HDPE_Spec among the IDs, and -1 when it is not listed leaves nothing selected.
                aComboBox.SelectedIndex = HDPEMaterial.SupportedSpecIDs.IndexOf(tModel.HDPE_Spec);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitButton (ExtendedTreeviewItem aItem, Button aButton, string aName, int aColumn)
        {
            // Returns unless MethodDispatcher.DeleteEvent(400) returns true.
            if (!MethodDispatcher.DeleteEvent(400))
            {
                return;
            }

            if (!m_Editable)
            {
                // In read-only mode every button is disabled and keeps no icon.
                aButton.IsEnabled = false;
                return;
            }

            string tIcon;
            // Add-type rows (material root and property table) get one icon, delete-type rows
            // (material expander and property row) another; any other button is left unchanged.
            if (aName == MethodDispatcher.HiddenString(532) || aName == MethodDispatcher.HiddenString(296))
            {
                tIcon = MethodDispatcher.HiddenString(340);
            }
            else if (aName == MethodDispatcher.HiddenString(60) || aName == MethodDispatcher.HiddenString(2152))
            {
                tIcon = MethodDispatcher.HiddenString(344);
            }
            else
            {
                return;
            }

            // The icon is loaded from a relative URI and shown as a 16 by 16 image inside the
            // button.
            BitmapImage tBitmap = new BitmapImage();
            tBitmap.BeginInit();
            tBitmap.UriSource = new Uri(tIcon, UriKind.Relative);
            tBitmap.EndInit();

            Image tImage = new Image();
            tImage.Width = 16;
            tImage.Height = 16;
            tImage.Source = tBitmap;
            aButton.Content = tImage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TextBoxChanged (ExtendedTreeviewItem aItem, TextBox aTextBox, string aName, int aColumn)
        {
            // Returns unless MethodDispatcher.DeleteEvent(404) returns true.
            if (!MethodDispatcher.DeleteEvent(404))
            {
                return;
            }

            // Ignored during FillTreeview so initial values written into the boxes are not saved
            // back.
            if (m_Refreshing || aName == null)
            {
                return;
            }

            double tValue;
            MaterialModel tModel;

            if (aName == MethodDispatcher.HiddenString(2152))
            {
                MaterialProperties tRow = (MaterialProperties)aItem.Tag;
                // Empty or unreadable text stores 0; double.TryParse reads the text with the
                // current culture's number format.
                if (!double.TryParse(aTextBox.Text, out tValue))
                {
                    tValue = 0;
                }

                // The column index picks the field in the same TE to DI order that InitTextBox and
                // the header row use.
                switch (aColumn)
                {
                    case 0:
                        tRow.TE = tValue;
                        break;
                    case 1:
                        tRow.EH = tValue;
                        break;
                    case 2:
                        tRow.EX = tValue;
                        break;
                    case 3:
                        tRow.SH = tValue;
                        break;
                    case 4:
                        tRow.SY = tValue;
                        break;
                    case 5:
                        tRow.SU = tValue;
                        break;
                    case 6:
                        tRow.SM = tValue;
                        break;
                    case 7:
                        tRow.CR = tValue;
                        break;
                    case 8:
                        tRow.GH = tValue;
                        break;
                    case 9:
                        tRow.E2 = tValue;
                        break;
                    case 10:
                        tRow.CO = tValue;
                        break;
                    case 11:
                        tRow.DI = tValue;
                        break;
                }

                // Each accepted change saves the whole library to m_Path. Text edits do not call
                // FillTreeview, so the tree and the box being typed into stay in place.
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(1308))
            {
                tModel = (MaterialModel)aItem.Tag;
                // Both fields get the typed text, so later lookups by Denomination, the duplicate
                // check when adding and the specification usage check when deleting, follow the
                // new name.
                tModel.Description = aTextBox.Text;
                tModel.Denomination = tModel.Description;
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(1320))
            {
                if (!double.TryParse(aTextBox.Text, out tValue))
                {
                    tValue = 0;
                }
                ((MaterialModel)aItem.Tag).MaxTemperature = tValue;
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(2140))
            {
                if (!double.TryParse(aTextBox.Text, out tValue))
                {
                    tValue = 0;
                }
                m_MaterialLibraryModel.SetRefTemperature(tValue);
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(1720))
            {
                if (!double.TryParse(aTextBox.Text, out tValue))
                {
                    tValue = 0;
                }
                ((MaterialModel)aItem.Tag).RO = tValue;
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(2156))
            {
                if (!double.TryParse(aTextBox.Text, out tValue))
                {
                    tValue = 0;
                }
                ((MaterialModel)aItem.Tag).HDPE_EX = tValue;
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(1724))
            {
                if (!double.TryParse(aTextBox.Text, out tValue))
                {
                    tValue = 0;
                }
                ((MaterialModel)aItem.Tag).SG = tValue;
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ComboBoxChanged (ExtendedTreeviewItem aItem, ComboBox aComboBox, string aName, int aColumn)
        {
            // Returns when MethodDispatcher.DeleteEvent(408) returns true.
            if (MethodDispatcher.DeleteEvent(408))
            {
                return;
            }

            if (m_Refreshing)
            {
                return;
            }

            MaterialModel tModel;

            if (aName == MethodDispatcher.HiddenString(2136))
            {
                // The selected index becomes the enum value directly, which relies on the entry
                // order set in InitComboBox.
                m_MaterialLibraryModel.Target = (MaterialLibraryType)aComboBox.SelectedIndex;
                m_MaterialLibraryModel.SaveToFile (m_Path);
            }
            else if (aName == MethodDispatcher.HiddenString(68))
            {
                // Index 0 means EN, any other index US. An unchanged system returns at once; this
                // also stops a second pass when the selection is set back below, should that raise
                // this handler again.
                UNITSYSTEM tNewSystem = (aComboBox.SelectedIndex == 0) ? UNITSYSTEM.EN : UNITSYSTEM.US;
                if (tNewSystem == m_MaterialLibraryModel.Units)
                {
                    return;
                }

                // The change needs confirmation. On any answer but Yes the box is set back to the
                // stored system (EN gives 0, US gives 1) and nothing is saved.
                if (System.Windows.MessageBox.Show (MethodDispatcher.HiddenString(260), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    aComboBox.SelectedIndex = ((m_MaterialLibraryModel.Units != UNITSYSTEM.EN) ? 1 : 0);
                    return;
                }

                m_MaterialLibraryModel.Units = tNewSystem;
                m_MaterialLibraryModel.SaveToFile (m_Path);
                // m_Model.Units is rebuilt before FillTreeview so the new tooltips show the new
                // unit labels.
                m_Model.Units = new Units ((m_MaterialLibraryModel.Units == UNITSYSTEM.EN) ? UNITSYSTEM.EN : UNITSYSTEM.US);
                FillTreeview();
            }
            else if (aName == MethodDispatcher.HiddenString(1772))
            {
                tModel = (MaterialModel)aItem.Tag;
                tModel.MaterialType = (MaterialType)CommonMethods.TransforComboIndexToMaterialType (aComboBox.SelectedIndex);

                // Switching to HDPE sets SG to 0.45 and ThermalExpansionOption to 2; the rebuild
                // then swaps the property table for the HDPE rows. Switching away from HDPE leaves
                // both values as they are.
                if (tModel.MaterialType == MaterialType.TYPE_HDPE)
                {
                    tModel.SG = 0.45;
                    tModel.ThermalExpansionOption = 2;
                }

                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
            else if (aName == MethodDispatcher.HiddenString(2144))
            {
                // The library-wide option goes through SetThermalExpansionOption, and the rebuild
                // runs the init callbacks again with the new value.
                m_MaterialLibraryModel.SetThermalExpansionOption(aComboBox.SelectedIndex);
                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
            else if (aName == MethodDispatcher.HiddenString(2168))
            {
                tModel = (MaterialModel)aItem.Tag;
                tModel.ThermalExpansionOption = aComboBox.SelectedIndex;
                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
            else if (aName == MethodDispatcher.HiddenString(2160))
            {
                tModel = (MaterialModel)aItem.Tag;
                // The index points into SupportedSpecIDs, the list that runs parallel to the
                // descriptions shown in the box.
                tModel.HDPE_Spec = HDPEMaterial.SupportedSpecIDs [aComboBox.SelectedIndex];
                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ButtonClick (ExtendedTreeviewItem aItem, Button aButton, string aName, int aColumn)
        {
            // Returns when MethodDispatcher.DeleteEvent(412) returns true.
            if (MethodDispatcher.DeleteEvent(412))
            {
                return;
            }

            if (m_Refreshing)
            {
                return;
            }

            MaterialModel tModel;

            if (aName == MethodDispatcher.HiddenString(532))
            {
                // Add material: a modal prompt asks for the denomination, and an empty answer
                // cancels with nothing changed.
                string tDenomination = new EditWindow().ShowModal (MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(2256), "", MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (tDenomination == "")
                {
                    return;
                }

                string tNewName = m_MaterialLibraryModel.CreateNewMaterialName ();
                // Denominations must be unique within the library; a duplicate shows a message and
                // adds nothing.
                if (m_MaterialLibraryModel.MaterialDenominationExists (tDenomination))
                {
                    System.Windows.MessageBox.Show (MethodDispatcher.HiddenString(2260));
                    return;
                }

                tModel = m_MaterialLibraryModel.AddMaterial();
                tModel.Denomination = tDenomination;
                tModel.Description = tDenomination;
                // The new material takes the library's current reference temperature;
                // FillTreeview(true) then scrolls to the end of the tree.
                tModel.RefTemp = m_MaterialLibraryModel.RefTemperature;

                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview(true);
            }
            else if (aName == MethodDispatcher.HiddenString(60))
            {
                tModel = (MaterialModel)aItem.Tag;

                // A material that a specification uses, matched by library Standard and material
                // Denomination, cannot be deleted; any other needs a Yes before it is removed and
                // the library saved.
                if (m_SpecificationLibraryViewModel.MaterialIsUsedInSpecification (m_MaterialLibraryModel.Standard, tModel.Denomination))
                {
                    System.Windows.MessageBox.Show (MethodDispatcher.HiddenString(2264));
                    return;
                }

                if (System.Windows.MessageBox.Show (MethodDispatcher.HiddenString(2268), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    return;
                }

                m_MaterialLibraryModel.DeleteMaterial (tModel);
                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
            else if (aName == MethodDispatcher.HiddenString(296))
            {
                tModel = (MaterialModel)aItem.Tag;
                // Appends a property row to this material, saves, and rebuilds so the new row
                // appears in the table.
                tModel.AddProperties();
                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
            else if (aName == MethodDispatcher.HiddenString(2152))
            {
                // Property row delete: after a Yes, the row in Tag is removed from the material in
                // Tag2.
                if (System.Windows.MessageBox.Show (MethodDispatcher.HiddenString(2272), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    return;
                }

                MaterialProperties tRow = (MaterialProperties)aItem.Tag;
                tModel = (MaterialModel)aItem.Tag2;
                tModel.Deleteproperties(tRow);
                m_MaterialLibraryModel.SaveToFile (m_Path);
                FillTreeview();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InsertButtonClick (ExtendedTreeviewItem aItem, Button aButton, string aName, int aColumnIndex)
        {
            // This handler checks no DeleteEvent value; it guards on m_Editable itself as well as
            // on m_Refreshing.
            if (m_Refreshing || !m_Editable)
            {
                return;
            }

            if (aName != MethodDispatcher.HiddenString(2152))
            {
                return;
            }

            MaterialProperties tRow = (MaterialProperties)aItem.Tag;
            MaterialModel tModel = (MaterialModel)aItem.Tag2;

            // Example: rows [A, B, C] and insert on B (index 1) puts a new empty row at index 2,
            // giving [A, B, new, C]. If tRow is not in the list, IndexOf gives -1 and the new row
            // goes to the front.
            tModel.Properties.Insert(tModel.Properties.IndexOf(tRow) + 1, new MaterialProperties());

            m_MaterialLibraryModel.SaveToFile (m_Path);
            FillTreeview();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowOneMaterial (Material aMaterial, UNITSYSTEM aUserUnits)
        {
            // Read-only single-material view: library rows are hidden, editing is off, remembered
            // expand state is ignored and the material node is expanded. The model is built from
            // the material and the user's unit system, and m_Path is not changed. Only a library
            // load in OnEvent brings back the editable library view.
            m_SingleMaterial = true;
            m_Editable = false;
            m_ResetExpands = true;
            m_MaterialLibraryModel = new MaterialLibraryModel (aMaterial, aUserUnits);
            FillTreeview();
            m_ResetExpands = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowOneMaterial (MaterialModel aMaterial, UNITSYSTEM aUserUnits)
        {
            // Same single-material read-only view as the overload above, built from a
            // MaterialModel instead of a Material.
            m_SingleMaterial = true;
            m_Editable = false;
            m_ResetExpands = true;
            m_MaterialLibraryModel = new MaterialLibraryModel (aMaterial, aUserUnits);
            FillTreeview();
            m_ResetExpands = false;
        }
    }
}
