/*
 * Shows one beam-section file as an editable tree and writes edits back to that file. The host
 * calls SetApplication first, which fills the section-type table that the type combo box reads,
 * and then drives the page through OnEvent: Create writes a new file, Open loads one and Refresh
 * rebuilds the tree. The tree control then calls the TreeView_OnInit* handlers once per cell,
 * passing the row key and column index, and each handler fills its cell from
 * m_BeamSectionModel.beamSection. The change and button handlers write user input into that same
 * section object, save it to m_FilePath and, where the set of rows depends on the change, call
 * Refresh again. While Refresh runs, m_Refreshing is true, and the change handlers ignore events
 * so the initial values are not written back.
 */
using Obdanix.Controls;
using Obdanix.SDK;
using Obdanix.Treeview;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obdanix.Lists;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BeamPropertiesPage.xaml
    /// </summary>
    public partial class BeamPropertiesPage : Page
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout, which supplies the TreeView control that
        /// every other member uses; nothing else is set up here, so SetApplication must follow
        /// before any event arrives.
        /// </summary>
        public BeamPropertiesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by SetApplication and used for every translated label, the type names and the error
        /// message on Create; the handlers dereference it without a check, so it has to be set
        /// before OnEvent or Refresh runs.
        /// </summary>
        private IObdanixApplication m_Application;

        /// <summary>
        /// Target of every save. Create sets it to the given path plus the ".pip_sbeam" extension,
        /// while Open takes the path exactly as passed, so an Open path is expected to already
        /// carry the extension.
        /// </summary>
        private string m_FilePath;

        /// <summary>
        /// True only while Refresh rebuilds the tree. Building the controls raises change events as
        /// values are filled in; the change and button handlers return at once while it is set, so
        /// those events neither change the model nor trigger a save.
        /// </summary>
        private bool m_Refreshing;

        /// <summary>
        /// Foreground for the column-name cells of the geometry, centre, property and modulus
        /// header rows, so that they stand apart from the bold group titles.
        /// </summary>
        private SolidColorBrush m_ValueBrush = ResourceHelper.CreateColorBrush(ResourceHelper.BaseColors.Accent);

        private SolidColorBrush m_HighlightBrush;

        /// <summary>
        /// Only its Units member is used here, for the unit labels in tooltips and in the
        /// computed-values message. OnInitComboBox replaces Units whenever the units row is built,
        /// so the labels follow m_UnitSystem after each Refresh.
        /// </summary>
        private Model m_Model = new Model();

        /// <summary>
        /// Null when no file is loaded. Refresh builds rows only when this and its beamSection are
        /// non-null, and the cell handlers dereference it without checks, relying on cells existing
        /// only in that case.
        /// </summary>
        private BeamSectionModel m_BeamSectionModel;

        /// <summary>
        /// Maps each translated type name to its section type. The combo box lists the keys, and
        /// OnComboBoxChanged looks up the selected text, so both sides use the same translated
        /// strings; if two translations came out equal, Dictionary.Add would throw while the table
        /// is built.
        /// </summary>
        private Dictionary<string, BeamSectionType> m_SectionTypes;

        /// <summary>
        /// Starts out true and is not changed anywhere here. It sets IsEnabled on every text box,
        /// combo box and button as each one is initialized.
        /// </summary>
        private bool m_Editable = true;

        /// <summary>
        /// Unit system read from the file's userUnits on Open. The units combo box shows it, and
        /// OnInitComboBox maps it to the Units used for labels: USI stays USI, and any other value
        /// becomes MKS.
        /// </summary>
        private UNITSYSTEM m_UnitSystem;

        /// <summary>
        /// The application reference is stored on every call, but the type table is only rebuilt
        /// while no model is loaded, so a call made with a file open keeps the table the open
        /// file's tree is already using.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            // With a model loaded, the existing table is kept as it is; rebuilding it here would
            // not change what the type combo box already shows.
            if (m_BeamSectionModel != null)
            {
                return;
            }
            // A fresh dictionary on each rebuild means a repeated call cannot collide with keys
            // added earlier.
            m_SectionTypes = new Dictionary<string, BeamSectionType>();
            m_SectionTypes.Add(m_Application.GetTranslated("I_SECTION"), BeamSectionType.ISection);
            m_SectionTypes.Add(m_Application.GetTranslated("C_SECTION"), BeamSectionType.CSection);
            m_SectionTypes.Add(m_Application.GetTranslated("L_SECTION"), BeamSectionType.LSection);
            m_SectionTypes.Add(m_Application.GetTranslated("BOX_SECTION"), BeamSectionType.BoxSection);
            m_SectionTypes.Add(m_Application.GetTranslated("TUBULAR_SECTION"), BeamSectionType.TubularSection);
            m_SectionTypes.Add(m_Application.GetTranslated("T_SECTION_ON_FLANGE"), BeamSectionType.T_SectionOnFlange);
            m_SectionTypes.Add(m_Application.GetTranslated("T_SECTION_ON_WEB"), BeamSectionType.T_SectionOnWeb);
            m_SectionTypes.Add(m_Application.GetTranslated("USER_DEFINED"), BeamSectionType.UserDefinedSection);
            m_SectionTypes.Add(m_Application.GetTranslated("RECTANGLE_SECTION"), BeamSectionType.RectangleSection);
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// Returns true for every event except Select, which returns false when the path is a
        /// directory. The caller can read that as a refusal to select folders; for example,
        /// selecting a folder gives false and selecting a file gives true.
        /// </summary>
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            bool result = true;
            switch (aEventType)
            {
                // Dropping the model makes the following Refresh leave the tree empty, because
                // Refresh builds rows only when a model is present.
                case HierarchyEventType.Clear:
                case HierarchyEventType.Delete:
                    m_BeamSectionModel = null;
                    Refresh();
                    break;
                case HierarchyEventType.Create:
                {
                    // The last path segment names the new section. For example, a path ending in
                    // "Beam1" gives the name "Beam1" and the file "Beam1.pip_sbeam" next to it.
                    string fileName = Path.GetFileName(aPath);
                    string filePath = aPath + ".pip_sbeam";
                    // An existing file is never overwritten. In that case the previous model and
                    // path are kept.
                    if (File.Exists(filePath))
                    {
                        MessageBox.Show(m_Application.GetTranslated("ERROR_GEOMETRY"));
                    }
                    else
                    {
                        // The new model is saved at once, so the file exists on disk from now on.
                        // Refresh is not called here, so the tree keeps its current content until
                        // a later Open event rebuilds it.
                        m_FilePath = filePath;
                        m_BeamSectionModel = new BeamSectionModel(fileName);
                        m_BeamSectionModel.SaveToFile(m_FilePath);
                    }
                    break;
                }
                case HierarchyEventType.Open:
                    // The model is cleared before the existence check. If the file is missing,
                    // nothing stays loaded and Refresh shows an empty tree, while m_UnitSystem
                    // keeps whatever value it had before.
                    m_FilePath = aPath;
                    m_BeamSectionModel = null;
                    if (File.Exists(m_FilePath))
                    {
                        m_BeamSectionModel = new BeamSectionModel("");
                        m_BeamSectionModel.LoadFromFile(m_FilePath);
                        // The displayed unit system comes from the file, so the units row and the
                        // unit labels match what was saved.
                        m_UnitSystem = m_BeamSectionModel.userUnits;
                    }
                    Refresh();
                    break;
                case HierarchyEventType.Select:
                    // Bitwise test of the Directory flag. File.GetAttributes throws for a path
                    // that does not exist, so Select expects an existing path.
                    result = !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the whole tree from the current model. The expansion state is recorded before
        /// Clear and reapplied at the end, so the groups the user had open stay open. The rows are
        /// grouped by column set: Columns1 for the header rows, Columns2 for geometry, Columns3 for
        /// the centre, Columns4 for section properties and Columns5 for moduli. Which groups appear
        /// depends on the section type.
        /// </summary>
        public void Refresh()
        {
            m_Refreshing = true;
            TreeView.MemorizeExpands();
            TreeView.Clear();
            if (m_BeamSectionModel != null && m_BeamSectionModel.beamSection != null)
            {
                // Each column set keeps a 150-wide first column for the row titles and gets its
                // value columns appended after it. Columns1 gets one 256-wide value column, so
                // each header row has the cells 0 and 1.
                TreeView.Columns1[0].Width = 150.0;
                TreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 256.0));
                // Geometry set: four value columns, which are indices 1 to 4 in the geometry
                // handlers.
                TreeView.Columns2[0].Width = 150.0;
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                // Centre set: two value columns, which are indices 1 and 2.
                TreeView.Columns3[0].Width = 150.0;
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                // Property set: six value columns plus a narrow seventh column at index 7, which
                // holds the compute button in the header row.
                TreeView.Columns4[0].Width = 150.0;
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
                // Modulus set: nine value columns are appended, and the modulus rows fill indices
                // 1 to 8 after the title at 0.
                TreeView.Columns5[0].Width = 150.0;
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 128.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120.0));

                // Every handler is removed before it is added, so each one stays attached exactly
                // once however often Refresh runs. Without the removals, every rebuild would add
                // another subscription, and a single edit would be applied and saved several
                // times.
                TreeView.OnInitTextBlock -= TreeView_OnInitTextBlock;
                TreeView.OnInitTextBox -= TreeView_OnInitTextBox;
                TreeView.OnInitComboBox -= TreeView_OnInitComboBox;
                TreeView.OnInitImage -= TreeView_OnInitImage;
                TreeView.OnTextBoxChanged -= TreeView_OnTextBoxChanged;
                TreeView.OnComboBoxChanged -= TreeView_OnComboBoxChanged;
                TreeView.OnInitButton -= TreeView_OnInitButton;
                TreeView.OnButtonClick -= TreeView_OnButtonClick;
                TreeView.OnInitTextBlock += TreeView_OnInitTextBlock;
                TreeView.OnInitTextBox += TreeView_OnInitTextBox;
                TreeView.OnInitComboBox += TreeView_OnInitComboBox;
                TreeView.OnInitImage += TreeView_OnInitImage;
                TreeView.OnTextBoxChanged += TreeView_OnTextBoxChanged;
                TreeView.OnComboBoxChanged += TreeView_OnComboBoxChanged;
                TreeView.OnInitButton += TreeView_OnInitButton;
                TreeView.OnButtonClick += TreeView_OnButtonClick;

                // The column set is switched before each group of rows is created, so each group
                // is laid out with the columns defined above for it.
                TreeView.currentColumns = ColumnsIndex.Columns1;
                // The third argument is 0 for rows added to the tree itself and 1 for rows nested
                // under a group row. Column 1 of this row is a text-box control, and OnInitTextBox
                // fills it with the section name instead of a number.
                ExtendedTreeviewItem nameItem = new ExtendedTreeviewItem(TreeView, "SECTION", 0);
                nameItem.SetControlType(0, ControlType.Label);
                nameItem.SetControlType(1, ControlType.Decimal);
                ((ItemsControl)TreeView).Items.Add(nameItem);

                ExtendedTreeviewItem typeItem = new ExtendedTreeviewItem(TreeView, "TYPE", 0);
                typeItem.SetControlType(0, ControlType.Label);
                typeItem.SetControlType(1, ControlType.ComboBox);
                ((ItemsControl)TreeView).Items.Add(typeItem);

                ExtendedTreeviewItem unitsItem = new ExtendedTreeviewItem(TreeView, "USIUNITS", 0);
                unitsItem.SetControlType(0, ControlType.Label);
                unitsItem.SetControlType(1, ControlType.ComboBox);
                ((ItemsControl)TreeView).Items.Add(unitsItem);

                // The row key comes from HiddenString(72). OnInitTextBlock blanks the title cell
                // for that key, and column 1 shows the icon that OnInitImage chooses by section
                // type.
                ExtendedTreeviewItem imageItem = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(72), 0);
                imageItem.SetControlType(0, ControlType.Label);
                imageItem.SetControlType(1, ControlType.Pictogram);
                ((ItemsControl)TreeView).Items.Add(imageItem);

                ExtendedTreeviewItem fabricationItem = new ExtendedTreeviewItem(TreeView, "FABRICATION", 0);
                fabricationItem.SetControlType(0, ControlType.Label);
                fabricationItem.SetControlType(1, ControlType.ComboBox);
                ((ItemsControl)TreeView).Items.Add(fabricationItem);

                // The type is read once and decides which groups follow. An ISection gets no
                // geometry or centre rows; a CSection, for example, gets geometry rows but no
                // centre rows.
                BeamSectionType type = m_BeamSectionModel.beamSection.Type;
                if (type != BeamSectionType.ISection)
                {
                    TreeView.currentColumns = ColumnsIndex.Columns2;
                    ExtendedTreeviewItem geometryItem = new ExtendedTreeviewItem(TreeView, "CSBEAM", 0);
                    geometryItem.SetControlType(0, ControlType.Label);
                    geometryItem.SetControlType(1, ControlType.Label);
                    geometryItem.SetControlType(2, ControlType.Label);
                    geometryItem.SetControlType(3, ControlType.Label);
                    geometryItem.SetControlType(4, ControlType.Label);
                    ((ItemsControl)TreeView).Items.Add(geometryItem);
                    // The value row is nested under its group row with its own key,
                    // HiddenString(84). The text-box and change handlers branch on that key to
                    // reach H, B, Tw and Tf by column index.
                    ExtendedTreeviewItem geometryValues = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(84), 1);
                    geometryValues.SetControlType(0, ControlType.Label);
                    geometryValues.SetControlType(1, ControlType.Decimal);
                    geometryValues.SetControlType(2, ControlType.Decimal);
                    geometryValues.SetControlType(3, ControlType.Decimal);
                    geometryValues.SetControlType(4, ControlType.Decimal);
                    ((ItemsControl)geometryItem).Items.Add(geometryValues);
                }

                // Only these four types get the centre group, holding Y0 and X0; for example, a
                // BoxSection shows geometry but no centre rows.
                if (type == BeamSectionType.LSection || type == BeamSectionType.T_SectionOnFlange ||
                    type == BeamSectionType.T_SectionOnWeb || type == BeamSectionType.TubularSection)
                {
                    TreeView.currentColumns = ColumnsIndex.Columns3;
                    ExtendedTreeviewItem centerItem = new ExtendedTreeviewItem(TreeView, "VBEAM", 0);
                    centerItem.SetControlType(0, ControlType.Label);
                    centerItem.SetControlType(1, ControlType.Label);
                    centerItem.SetControlType(2, ControlType.Label);
                    ((ItemsControl)TreeView).Items.Add(centerItem);
                    ExtendedTreeviewItem centerValues = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(92), 1);
                    centerValues.SetControlType(0, ControlType.Label);
                    centerValues.SetControlType(1, ControlType.Decimal);
                    centerValues.SetControlType(2, ControlType.Decimal);
                    ((ItemsControl)centerItem).Items.Add(centerValues);
                }

                // The property and modulus groups are built for every type. Column 7 of the
                // property header row is the button that runs TreeView_OnButtonClick.
                TreeView.currentColumns = ColumnsIndex.Columns4;
                ExtendedTreeviewItem propertyItem = new ExtendedTreeviewItem(TreeView, "PROPERTY", 0);
                propertyItem.SetControlType(0, ControlType.Label);
                propertyItem.SetControlType(1, ControlType.Label);
                propertyItem.SetControlType(2, ControlType.Label);
                propertyItem.SetControlType(3, ControlType.Label);
                propertyItem.SetControlType(4, ControlType.Label);
                propertyItem.SetControlType(5, ControlType.Label);
                propertyItem.SetControlType(6, ControlType.Label);
                propertyItem.SetControlType(7, ControlType.Button);
                ((ItemsControl)TreeView).Items.Add(propertyItem);
                ExtendedTreeviewItem propertyValues = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(100), 1);
                propertyValues.SetControlType(0, ControlType.Label);
                propertyValues.SetControlType(1, ControlType.Decimal);
                propertyValues.SetControlType(2, ControlType.Decimal);
                propertyValues.SetControlType(3, ControlType.Decimal);
                propertyValues.SetControlType(4, ControlType.Decimal);
                propertyValues.SetControlType(5, ControlType.Decimal);
                propertyValues.SetControlType(6, ControlType.Decimal);
                propertyValues.SetControlType(7, ControlType.Label);
                ((ItemsControl)propertyItem).Items.Add(propertyValues);

                TreeView.currentColumns = ColumnsIndex.Columns5;
                ExtendedTreeviewItem modulusItem = new ExtendedTreeviewItem(TreeView, "TBEAM", 0);
                modulusItem.SetControlType(0, ControlType.Label);
                modulusItem.SetControlType(1, ControlType.Label);
                modulusItem.SetControlType(2, ControlType.Label);
                modulusItem.SetControlType(3, ControlType.Label);
                modulusItem.SetControlType(4, ControlType.Label);
                modulusItem.SetControlType(5, ControlType.Label);
                modulusItem.SetControlType(6, ControlType.Label);
                modulusItem.SetControlType(7, ControlType.Label);
                modulusItem.SetControlType(8, ControlType.Label);
                ((ItemsControl)TreeView).Items.Add(modulusItem);
                ExtendedTreeviewItem modulusValues = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(108), 1);
                modulusValues.SetControlType(0, ControlType.Label);
                modulusValues.SetControlType(1, ControlType.Decimal);
                modulusValues.SetControlType(2, ControlType.Decimal);
                modulusValues.SetControlType(3, ControlType.Decimal);
                modulusValues.SetControlType(4, ControlType.Decimal);
                modulusValues.SetControlType(5, ControlType.Decimal);
                modulusValues.SetControlType(6, ControlType.Decimal);
                modulusValues.SetControlType(7, ControlType.Decimal);
                modulusValues.SetControlType(8, ControlType.Decimal);
                ((ItemsControl)modulusItem).Items.Add(modulusValues);
            }
            // Must pair with the MemorizeExpands call at the start; both wrap the rebuild.
            // Clearing m_Refreshing only after the rows exist lets change events through again for
            // later user edits.
            TreeView.RestoreExpands();
            m_Refreshing = false;
        }

        /// <summary>
        /// Fills the read-only text cells. Group titles are translated and bold; value-column
        /// headings show either a dimension name from ModelHelper.GetDimension or a translated
        /// property name, with the matching unit label as a tooltip. Keys not listed, and the value
        /// rows, leave the text block unchanged, except the image row, whose title is blanked.
        /// </summary>
        private void TreeView_OnInitTextBlock(ExtendedTreeviewItem item, TextBlock textblock, string key, int index)
        {
            // A null key returns before the switch, leaving the cell as the control created it.
            if (key == null)
            {
                return;
            }
            switch (key)
            {
                case "SECTION":
                case "TYPE":
                case "USIUNITS":
                case "FABRICATION":
                    textblock.Text = m_Application.GetTranslated(key);
                    textblock.FontWeight = FontWeights.Bold;
                    break;
                case "CSBEAM":
                    // Index 0 is the group title; indices 1 to 4 label the columns for H, B, TW
                    // and TF in the same order that OnInitTextBox and OnTextBoxChanged use.
                    switch (index)
                    {
                        case 0:
                            textblock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(112));
                            textblock.FontWeight = FontWeights.Bold;
                            break;
                        case 1:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "H");
                            // An empty name from GetDimension gets no unit tooltip. OnInitTextBox
                            // hides the matching edit box under the same test, so a dimension that
                            // is not shown for the current type leaves both cells blank.
                            if (textblock.Text != "")
                            {
                                textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                            }
                            break;
                        case 2:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "B");
                            if (textblock.Text != "")
                            {
                                textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                            }
                            break;
                        case 3:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "TW");
                            if (textblock.Text != "")
                            {
                                textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                            }
                            break;
                        case 4:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "TF");
                            if (textblock.Text != "")
                            {
                                textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                            }
                            break;
                    }
                    break;
                case "VBEAM":
                    // Index 1 labels Y0 and index 2 labels X0, matching the column order of the
                    // centre value row.
                    switch (index)
                    {
                        case 0:
                            textblock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(132));
                            textblock.FontWeight = FontWeights.Bold;
                            break;
                        case 1:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "Y0");
                            if (textblock.Text != "")
                            {
                                textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                            }
                            break;
                        case 2:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "X0");
                            if (textblock.Text != "")
                            {
                                textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                            }
                            break;
                    }
                    break;
                case "PROPERTY":
                    // Area units go on A, Ax and Ay (indices 1 to 3) and inertia units on It, Ix
                    // and Iy (indices 4 to 6), in the same order that the property value row
                    // stores them.
                    switch (index)
                    {
                        case 0:
                            textblock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(144));
                            textblock.FontWeight = FontWeights.Bold;
                            break;
                        case 1:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("A");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionArea);
                            break;
                        case 2:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Ax");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionArea);
                            break;
                        case 3:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Ay");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionArea);
                            break;
                        case 4:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("It");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionInertia);
                            break;
                        case 5:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Ix");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionInertia);
                            break;
                        case 6:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Iy");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionInertia);
                            break;
                    }
                    break;
                case "TBEAM":
                    // Indices 1 to 8 head Wy, Wx, WT, WEly, WElx, WPly, WPlx and Iw, in the same
                    // order as the modulus value row in OnInitTextBox and OnTextBoxChanged.
                    switch (index)
                    {
                        case 0:
                            textblock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(172));
                            textblock.FontWeight = FontWeights.Bold;
                            break;
                        case 1:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Wy");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionArea);
                            break;
                        case 2:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Wx");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionArea);
                            break;
                        case 3:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("WT");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionModulus);
                            break;
                        case 4:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("WEly");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionModulus);
                            break;
                        case 5:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("WElx");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionModulus);
                            break;
                        case 6:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("WPly");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionModulus);
                            break;
                        case 7:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("WPlx");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionModulus);
                            break;
                        case 8:
                            textblock.Foreground = m_ValueBrush;
                            textblock.Text = m_Application.GetTranslated("Iw");
                            textblock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.SectionWarping);
                            break;
                    }
                    break;
                default:
                    // Compared with the same HiddenString(72) key used when the image row was
                    // created; only that row has its title cleared.
                    if (key == MethodDispatcher.HiddenString(72))
                    {
                        textblock.Text = "";
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills the editable cells with model values formatted by ToString. OnTextBoxChanged
        /// parses with double.TryParse, and both use the current culture, so a value shown here
        /// reads back as the same number. Each value-row key has its own branch, with the column
        /// index choosing the field.
        /// </summary>
        private void TreeView_OnInitTextBox(ExtendedTreeviewItem item, TextBox textbox, string key, int index)
        {
            // Applied first, so it also covers boxes that are hidden further down.
            textbox.IsEnabled = m_Editable;
            if (key == "SECTION")
            {
                textbox.Text = ((Section)m_BeamSectionModel.beamSection).Name;
                return;
            }
            // Geometry boxes start hidden and are shown only when GetDimension names that
            // dimension for the current type. For example, if "TF" gives an empty name, column 4
            // stays hidden and its stored Tf is not displayed.
            if (key == MethodDispatcher.HiddenString(84))
            {
                textbox.Visibility = Visibility.Hidden;
                switch (index)
                {
                    case 1:
                        if (ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "H") != "")
                        {
                            textbox.Text = m_BeamSectionModel.beamSection.H.ToString();
                            textbox.Visibility = Visibility.Visible;
                        }
                        break;
                    case 2:
                        if (ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "B") != "")
                        {
                            textbox.Text = m_BeamSectionModel.beamSection.B.ToString();
                            textbox.Visibility = Visibility.Visible;
                        }
                        break;
                    case 3:
                        if (ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "TW") != "")
                        {
                            textbox.Text = m_BeamSectionModel.beamSection.Tw.ToString();
                            textbox.Visibility = Visibility.Visible;
                        }
                        break;
                    case 4:
                        if (ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "TF") != "")
                        {
                            textbox.Text = m_BeamSectionModel.beamSection.Tf.ToString();
                            textbox.Visibility = Visibility.Visible;
                        }
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(92))
            {
                // The same hide-unless-named rule applies to the centre values: Y0 at index 1 and
                // X0 at index 2.
                textbox.Visibility = Visibility.Hidden;
                if (index == 1)
                {
                    if (ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "Y0") != "")
                    {
                        textbox.Text = m_BeamSectionModel.beamSection.Y0.ToString();
                        textbox.Visibility = Visibility.Visible;
                    }
                }
                else if (index == 2)
                {
                    if (ModelHelper.GetDimension(m_BeamSectionModel.beamSection, "X0") != "")
                    {
                        textbox.Text = m_BeamSectionModel.beamSection.X0.ToString();
                        textbox.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (key == MethodDispatcher.HiddenString(100))
            {
                // Property boxes are always visible and show the stored numbers as they are, with
                // no unit conversion here.
                switch (index)
                {
                    case 1:
                        textbox.Text = ((Section)m_BeamSectionModel.beamSection).A.ToString();
                        break;
                    case 2:
                        textbox.Text = ((Section)m_BeamSectionModel.beamSection).Ax.ToString();
                        break;
                    case 3:
                        textbox.Text = ((Section)m_BeamSectionModel.beamSection).Ay.ToString();
                        break;
                    case 4:
                        textbox.Text = ((Section)m_BeamSectionModel.beamSection).It.ToString();
                        break;
                    case 5:
                        textbox.Text = ((Section)m_BeamSectionModel.beamSection).Ix.ToString();
                        break;
                    case 6:
                        textbox.Text = ((Section)m_BeamSectionModel.beamSection).Iy.ToString();
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(108))
            {
                switch (index)
                {
                    case 1:
                        textbox.Text = m_BeamSectionModel.beamSection.Wy.ToString();
                        break;
                    case 2:
                        textbox.Text = m_BeamSectionModel.beamSection.Wx.ToString();
                        break;
                    case 3:
                        textbox.Text = m_BeamSectionModel.beamSection.WT.ToString();
                        break;
                    case 4:
                        textbox.Text = m_BeamSectionModel.beamSection.WEly.ToString();
                        break;
                    case 5:
                        textbox.Text = m_BeamSectionModel.beamSection.WElx.ToString();
                        break;
                    case 6:
                        textbox.Text = m_BeamSectionModel.beamSection.WPly.ToString();
                        break;
                    case 7:
                        textbox.Text = m_BeamSectionModel.beamSection.WPlx.ToString();
                        break;
                    case 8:
                        textbox.Text = m_BeamSectionModel.beamSection.Iw.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Items are cleared first, so building the same cell again does not duplicate the entries.
        /// </summary>
        private void TreeView_OnInitComboBox(ExtendedTreeviewItem item, ComboBox combobox, string key, int index)
        {
            combobox.IsEnabled = m_Editable;
            combobox.Items.Clear();
            if (key == "TYPE")
            {
                // The selection starts empty and is set to the key whose value equals the
                // section's type. A type with no entry in the table leaves a string that matches
                // no item in the list.
                string selected = "";
                foreach (KeyValuePair<string, BeamSectionType> pair in m_SectionTypes)
                {
                    combobox.Items.Add(pair.Key);
                    if (m_BeamSectionModel.beamSection.Type == pair.Value)
                    {
                        selected = pair.Key;
                    }
                }
                combobox.SelectedItem = selected;
            }
            else if (key == "USIUNITS")
            {
                // CommonMethods fills the list and selects the entry for m_UnitSystem. The Units
                // used for every unit label are then rebuilt from that system, and the box is
                // disabled whatever m_Editable says.
                CommonMethods.OnInitComboBox((int)m_UnitSystem, combobox, key, index);
                UNITSYSTEM unitSystem = m_UnitSystem == UNITSYSTEM.USI ? UNITSYSTEM.USI : UNITSYSTEM.MKS;
                m_Model.Units = new Units(unitSystem);
                combobox.IsEnabled = false;
            }
            else if (key == "FABRICATION")
            {
                // The order of these three entries has to match the numbering of
                // BeamSectionFabrication, because the selection is converted by index in both
                // directions; for example, the second entry is index 1 and stores
                // (BeamSectionFabrication)1.
                combobox.Items.Add(m_Application.GetTranslated("SEAMLESS"));
                combobox.Items.Add(m_Application.GetTranslated("WELDED"));
                combobox.Items.Add(m_Application.GetTranslated("FORGED"));
                combobox.SelectedIndex = (int)m_BeamSectionModel.beamSection.Fabrication;
            }
        }

        /// <summary>
        /// Chooses the pictogram from the current section type. A type missing from the switch
        /// leaves the source unchanged, and Stretch.None draws the bitmap at its own pixel size
        /// instead of scaling it to the cell.
        /// </summary>
        private void TreeView_OnInitImage(ExtendedTreeviewItem item, Image image, string key, int index)
        {
            switch (m_BeamSectionModel.beamSection.Type)
            {
                case BeamSectionType.ISection:
                    image.Source = WPFUtils.CreateBitmapImage(MethodDispatcher.HiddenString(220));
                    break;
                case BeamSectionType.CSection:
                    image.Source = WPFUtils.CreateBitmapImage(@"Resources/CsbeamSymbol_24x24.png");
                    break;
                case BeamSectionType.LSection:
                    image.Source = WPFUtils.CreateBitmapImage(@"Resources/LbeamSymbol_24x24.png");
                    break;
                case BeamSectionType.BoxSection:
                    image.Source = WPFUtils.CreateBitmapImage(MethodDispatcher.HiddenString(232));
                    break;
                case BeamSectionType.TubularSection:
                    image.Source = WPFUtils.CreateBitmapImage(MethodDispatcher.HiddenString(236));
                    break;
                case BeamSectionType.T_SectionOnFlange:
                    image.Source = WPFUtils.CreateBitmapImage(@"Resources/TbeamFsymbol_24x24.png");
                    break;
                case BeamSectionType.T_SectionOnWeb:
                    image.Source = WPFUtils.CreateBitmapImage(@"Resources/TbeamWsymbol_24x24.png");
                    break;
                case BeamSectionType.UserDefinedSection:
                    image.Source = WPFUtils.CreateBitmapImage(@"Resources/UserDefinedSign_24x24.png");
                    break;
                case BeamSectionType.RectangleSection:
                    image.Source = WPFUtils.CreateBitmapImage(@"Resources/RbeamSymbol_24x24.png");
                    break;
            }
            image.Stretch = Stretch.None;
        }

        /// <summary>
        /// Builds a new 16 by 16 compute icon for each button it initializes; the relative resource
        /// path is resolved when EndInit completes the bitmap.
        /// </summary>
        private void TreeView_OnInitButton(ExtendedTreeviewItem item, Button button, string key, int index)
        {
            button.IsEnabled = m_Editable;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri("Resources/ips_compute.ico", UriKind.Relative);
            bitmapImage.EndInit();
            Image image = new Image();
            image.Width = 16.0;
            image.Height = 16.0;
            image.Source = bitmapImage;
            button.Content = image;
        }

        /// <summary>
        /// Writes one edited value into the section and saves the file. The key chooses the value
        /// group and the index chooses the field, in the same layout that OnInitTextBox reads from.
        /// </summary>
        private void TreeView_OnTextBoxChanged(ExtendedTreeviewItem item, TextBox textbox, string key, int index)
        {
            if (m_Refreshing)
            {
                return;
            }
            // The result stays 0.0 when parsing fails, so text such as an empty box or "12a"
            // stores zero in numeric fields. The section-name branch uses the raw text instead.
            double result = 0.0;
            double.TryParse(textbox.Text, out result);
            if (key == "SECTION")
            {
                ((Section)m_BeamSectionModel.beamSection).Name = textbox.Text;
            }
            else if (key == MethodDispatcher.HiddenString(84))
            {
                switch (index)
                {
                    case 1:
                        m_BeamSectionModel.beamSection.H = result;
                        break;
                    case 2:
                        m_BeamSectionModel.beamSection.B = result;
                        break;
                    case 3:
                        // For every type the third geometry column shows Tw, so its edit is
                        // stored as Tw, T sections and user-defined sections included.
                        if (m_BeamSectionModel.beamSection.Type == BeamSectionType.T_SectionOnFlange ||
                            m_BeamSectionModel.beamSection.Type == BeamSectionType.T_SectionOnWeb ||
                            m_BeamSectionModel.beamSection.Type == BeamSectionType.UserDefinedSection)
                        {
                            m_BeamSectionModel.beamSection.Tw = result;
                        }
                        else
                        {
                            m_BeamSectionModel.beamSection.Tw = result;
                        }
                        break;
                    case 4:
                        m_BeamSectionModel.beamSection.Tf = result;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(92))
            {
                if (index == 1)
                {
                    m_BeamSectionModel.beamSection.Y0 = result;
                }
                else if (index == 2)
                {
                    m_BeamSectionModel.beamSection.X0 = result;
                }
            }
            else if (key == MethodDispatcher.HiddenString(100))
            {
                switch (index)
                {
                    case 1:
                        ((Section)m_BeamSectionModel.beamSection).A = result;
                        break;
                    case 2:
                        ((Section)m_BeamSectionModel.beamSection).Ax = result;
                        break;
                    case 3:
                        ((Section)m_BeamSectionModel.beamSection).Ay = result;
                        break;
                    case 4:
                        ((Section)m_BeamSectionModel.beamSection).It = result;
                        break;
                    case 5:
                        ((Section)m_BeamSectionModel.beamSection).Ix = result;
                        break;
                    case 6:
                        ((Section)m_BeamSectionModel.beamSection).Iy = result;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(108))
            {
                switch (index)
                {
                    case 1:
                        m_BeamSectionModel.beamSection.Wy = result;
                        break;
                    case 2:
                        m_BeamSectionModel.beamSection.Wx = result;
                        break;
                    case 3:
                        m_BeamSectionModel.beamSection.WT = result;
                        break;
                    case 4:
                        m_BeamSectionModel.beamSection.WEly = result;
                        break;
                    case 5:
                        m_BeamSectionModel.beamSection.WElx = result;
                        break;
                    case 6:
                        m_BeamSectionModel.beamSection.WPly = result;
                        break;
                    case 7:
                        m_BeamSectionModel.beamSection.WPlx = result;
                        break;
                    case 8:
                        m_BeamSectionModel.beamSection.Iw = result;
                        break;
                }
            }
            // Saves after every change event that gets past the m_Refreshing check, even when the
            // key matched none of the branches above.
            m_BeamSectionModel.SaveToFile(m_FilePath);
        }

        /// <summary>
        /// Handles the three combo-box rows. A type change rebuilds the tree because the type
        /// decides which groups exist; fabrication only saves; a units change asks for confirmation
        /// before it stores anything.
        /// </summary>
        private void TreeView_OnComboBoxChanged(ExtendedTreeviewItem item, ComboBox combobox, string key, int index)
        {
            if (m_Refreshing)
            {
                return;
            }
            if (key == "TYPE")
            {
                // The selected display text is looked up in the same translated table that filled
                // the list, which gives the enum value passed to ChangeType.
                m_BeamSectionModel.beamSection.ChangeType(m_SectionTypes[(string)combobox.SelectedItem]);
                m_BeamSectionModel.SaveToFile(m_FilePath);
                Refresh();
            }
            else if (key == "USIUNITS")
            {
                // Index 0 means USI and any other index means MKS; the revert below uses the same
                // mapping in reverse. For example, with USI current, choosing index 1 gives MKS
                // and asks for confirmation.
                UNITSYSTEM unitSystem = combobox.SelectedIndex == 0 ? UNITSYSTEM.USI : UNITSYSTEM.MKS;
                // Choosing the system that is already current does nothing. This check also
                // absorbs the change event that the revert below raises, since the reverted index
                // maps back to m_UnitSystem.
                if (unitSystem == m_UnitSystem)
                {
                    return;
                }
                if (MessageBox.Show(MethodDispatcher.HiddenString(260), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    // On anything but Yes, the list goes back to the current system and the model
                    // is left untouched.
                    combobox.SelectedIndex = m_UnitSystem != UNITSYSTEM.USI ? 1 : 0;
                    return;
                }
                // The chosen system is written to the model's userUnits and saved before the tree
                // is rebuilt.
                m_BeamSectionModel.userUnits = unitSystem;
                m_BeamSectionModel.SaveToFile(m_FilePath);
                UNITSYSTEM displayUnits = m_UnitSystem == UNITSYSTEM.USI ? UNITSYSTEM.USI : UNITSYSTEM.MKS;
                m_Model.Units = new Units(displayUnits);
                Refresh();
            }
            else if (key == "FABRICATION")
            {
                // The selected index is converted straight to the enum, relying on the entry order
                // set in OnInitComboBox.
                m_BeamSectionModel.beamSection.Fabrication = (BeamSectionFabrication)combobox.SelectedIndex;
                m_BeamSectionModel.SaveToFile(m_FilePath);
            }
        }

        /// <summary>
        /// Computes section properties from the entered dimensions, shows them and, after a Yes,
        /// copies them into the model. ISection is skipped because its tree has no geometry rows.
        /// </summary>
        private void TreeView_OnButtonClick(ExtendedTreeviewItem item, Button button, string key, int index)
        {
            if (m_Refreshing)
            {
                return;
            }
            if (m_BeamSectionModel.beamSection.Type == BeamSectionType.ISection)
            {
                return;
            }
            // All work happens on a deep copy, so the model keeps its exact values if the user
            // declines.
            BeamSection beamSection = m_BeamSectionModel.beamSection.DeepClone();
            // The copy is converted to MKS before SetGeometry is called with its own type and
            // dimensions, then converted back to the user units, so the values read from it
            // afterwards are in the same units as the rest of the file.
            beamSection.ConvertToMKS(m_BeamSectionModel.userUnits);
            beamSection.SetGeometry(beamSection.Type, beamSection.H, beamSection.B, beamSection.Tw, beamSection.Tf, true);
            beamSection.ConvertFromMKS(m_BeamSectionModel.userUnits);
            // Arguments 0 to 15 are the rounded values (A, Ax, Ay, It, Ix, Iy, Wx, Wy, WT, WElx,
            // WEly, WPlx, WPly, Iw, X0, Y0), and 16 to 20 are the area, inertia, modulus, warping
            // and length unit labels. The format text must use only these 21 positions or
            // string.Format throws FormatException. Math.Round to 5 places turns 12.3456789 into
            // 12.34568.
            string message = string.Format(MethodDispatcher.HiddenString(268),
                Math.Round(((Section)beamSection).A, 5), Math.Round(((Section)beamSection).Ax, 5),
                Math.Round(((Section)beamSection).Ay, 5), Math.Round(((Section)beamSection).It, 5),
                Math.Round(((Section)beamSection).Ix, 5), Math.Round(((Section)beamSection).Iy, 5),
                Math.Round(beamSection.Wx, 5), Math.Round(beamSection.Wy, 5), Math.Round(beamSection.WT, 5),
                Math.Round(beamSection.WElx, 5), Math.Round(beamSection.WEly, 5), Math.Round(beamSection.WPlx, 5),
                Math.Round(beamSection.WPly, 5), Math.Round(beamSection.Iw, 5), Math.Round(beamSection.X0, 5),
                Math.Round(beamSection.Y0, 5),
                m_Model.Units.GetUnitLabel(UNIT.SectionArea), m_Model.Units.GetUnitLabel(UNIT.SectionInertia),
                m_Model.Units.GetUnitLabel(UNIT.SectionModulus), m_Model.Units.GetUnitLabel(UNIT.SectionWarping),
                m_Model.Units.GetUnitLabel(UNIT.Length)) + MethodDispatcher.HiddenString(272);
            // Any answer other than Yes, including closing the box, leaves the model unchanged.
            if (MessageBox.Show(message, MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            ((Section)m_BeamSectionModel.beamSection).A = Math.Round(((Section)beamSection).A, 5);
            ((Section)m_BeamSectionModel.beamSection).Ax = Math.Round(((Section)beamSection).Ax, 5);
            ((Section)m_BeamSectionModel.beamSection).Ay = Math.Round(((Section)beamSection).Ay, 5);
            ((Section)m_BeamSectionModel.beamSection).Ix = Math.Round(((Section)beamSection).Ix, 5);
            ((Section)m_BeamSectionModel.beamSection).Iy = Math.Round(((Section)beamSection).Iy, 5);
            ((Section)m_BeamSectionModel.beamSection).It = Math.Round(((Section)beamSection).It, 5);
            // Like the six Section values above, each value is rounded exactly as in the message,
            // so the model receives the same numbers the user confirmed.
            m_BeamSectionModel.beamSection.Wx = Math.Round(beamSection.Wx, 5);
            m_BeamSectionModel.beamSection.Wy = Math.Round(beamSection.Wy, 5);
            m_BeamSectionModel.beamSection.WT = Math.Round(beamSection.WT, 5);
            m_BeamSectionModel.beamSection.WElx = Math.Round(beamSection.WElx, 5);
            m_BeamSectionModel.beamSection.WEly = Math.Round(beamSection.WEly, 5);
            m_BeamSectionModel.beamSection.WPlx = Math.Round(beamSection.WPlx, 5);
            m_BeamSectionModel.beamSection.WPly = Math.Round(beamSection.WPly, 5);
            m_BeamSectionModel.beamSection.Iw = Math.Round(beamSection.Iw, 5);
            m_BeamSectionModel.beamSection.X0 = Math.Round(beamSection.X0, 5);
            m_BeamSectionModel.beamSection.Y0 = Math.Round(beamSection.Y0, 5);
            // Saved before Refresh, so the rebuilt boxes show the values that are now on disk.
            m_BeamSectionModel.SaveToFile(m_FilePath);
            Refresh();
        }

        /// <summary>
        /// Returns the section object held by the loaded model, not a copy, so changes made through
        /// it show up in later saves. A model must be loaded first, because the field is read
        /// without a null check.
        /// </summary>
        public BeamSection GetSelected()
        {
            return m_BeamSectionModel.beamSection;
        }
    }
}
