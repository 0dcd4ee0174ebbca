/*
 * Edits a rating-curve library (materials, rating groups and temperature/pressure pairs) that
 * lives in a JSON file picked from the host's hierarchy. OnEvent chooses or creates the file and
 * loads it into m_Library. Refresh then rebuilds the tree from the model, storing model objects in
 * each item's Tag and Tag2. The tree's init callbacks fill each control from those tags, and its
 * change and button callbacks write edits back to the model, save the whole library to m_Mapping
 * and usually rebuild. m_IsChanging stays set while Refresh runs, so control updates made during a
 * rebuild are not treated as user edits.
 */
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Obdanix.MetaPiping.Specification;
using System.IO;
using System.Windows.Media.Imaging;
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace

namespace Obdanix.MetaPiping.Pages
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class RatingPropertiesPage : Page
    {
        private IObdanixApplication m_Application;
        /// <summary>
        /// Loaded library, or null when no file is selected or the hierarchy closed or updated;
        /// Refresh then clears the tree and builds nothing.
        /// </summary>
        private RatingCurveLibraryModel m_Library;
        /// <summary>
        /// Path of the library file; every save writes the whole model here.
        /// </summary>
        private string m_Mapping;
        /// <summary>
        /// True only while Refresh runs; each change and click handler returns at once while it is
        /// set.
        /// </summary>
        private bool m_IsChanging;
        /// <summary>
        /// Set only around the Refresh that follows a single click: expansion state is then neither
        /// memorized nor restored, and material rows start collapsed.
        /// </summary>
        private bool m_IsCandidate;
        private SolidColorBrush m_MetricForeground = ResourceHelper.CreateColorBrush(ResourceHelper.BaseColors.Accent);
        /// <summary>
        /// Only its Units are used: they supply the unit labels shown as tooltips on the
        /// temperature and pressure headers, and the combo-box handlers replace them.
        /// </summary>
        private Model m_Annotation = new Model();
        /// <summary>
        /// When false, rating groups are shown without their values and every text box, combo box
        /// and button is disabled.
        /// </summary>
        private bool m_AllowChangeTemperature = true;
        /// <summary>
        /// Rating group under the last mouse press, read through GetSelected.
        /// </summary>
        private RatingGroup m_Selected;
        public RatingPropertiesPage()
        {
            InitializeComponent();
        }

        public void SetApplication(IObdanixApplication aApplication)
        {
            // Dropping the library makes the next Refresh show an empty tree until a file is
            // picked.
            m_Application = aApplication;
            m_Library = null;
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// Returns true for every event except a double-click on a directory.
        /// </summary>
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            bool result = true;
            switch (aEventType)
            {
                case HierarchyEventType.OnClose:
                    m_Library = null;
                    Refresh();
                    break;
                case HierarchyEventType.OnNewCommand:
                    // The library file sits next to the hierarchy path, e.g. "Plant" gives
                    // "Plant.RatingCurveLibraryTable.json".
                    m_Mapping = aPath + ".RatingCurveLibraryTable.json";
                    if (File.Exists(m_Mapping))
                    {
                        // An existing file is never overwritten; m_Mapping still points to it, but
                        // nothing is loaded or refreshed.
                        MessageBox.Show(m_Application.GetTranslated("LibNotAmongOpen"));
                        break;
                    }
                    // Writes an empty library only; it is not loaded, so the page shows it after a
                    // later single click.
                    new RatingCurveLibraryModel().SaveToFile(m_Mapping);
                    break;
                case HierarchyEventType.Updating:
                    m_Library = null;
                    Refresh();
                    break;
                case HierarchyEventType.OnSingleClick:
                    // Here the clicked path is the library file itself; if it does not exist,
                    // m_Library stays null and the tree is emptied.
                    m_Mapping = aPath;
                    m_Library = null;
                    m_IsCandidate = true;
                    if (File.Exists(m_Mapping))
                    {
                        m_Library = new RatingCurveLibraryModel();
                        m_Library.LoadFromFile(m_Mapping);
                    }
                    Refresh();
                    m_IsCandidate = false;
                    break;
                case HierarchyEventType.OnDoubleClick:
                    // False for a directory and true for a file.
                    result = !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
                    break;
                case HierarchyEventType.OnDrop:
                    result = true;
                    break;
            }
            return result;
        }

        public void Refresh()
        {
            // Rebuilding sets control values and may raise change events; the flag makes the
            // handlers ignore them.
            m_IsChanging = true;
            if (!m_IsCandidate)
            {
                TreeView.MemorizeExpands();
            }
            TreeView.Clear();
            if (m_Library != null)
            {
                TreeView.Columns1[0].Width = 150;
                TreeView.Columns1.Add(new TreeviewColumn("RatingValues", 300));
                TreeView.Columns2[0].Width = 150;
                TreeView.Columns2.Add(new TreeviewColumn("RatingValues", 150));
                TreeView.Columns2.Add(new TreeviewColumn("RatingValues", 150));
                TreeView.Columns2.Add(new TreeviewColumn("RatingValues", 20));
                TreeView.Columns3[0].Width = 150;
                TreeView.Columns3.Add(new TreeviewColumn("RatingValues", 20));
                TreeView.Columns4[0].Width = 150;
                TreeView.Columns4.Add(new TreeviewColumn("RatingValues", 300));
                TreeView.Columns4.Add(new TreeviewColumn("RatingValues", 20));

                // Removing each handler before adding it keeps exactly one subscription, however
                // often Refresh runs.
                TreeView.OnInitTextBlock -= TreeView_InitTextBlock;
                TreeView.OnInitTextBox -= TreeView_InitTextBox;
                TreeView.OnInitButton -= TreeView_InitButton;
                TreeView.OnInitComboBox -= TreeView_InitComboBox;
                TreeView.OnTextBoxChanged -= TreeView_TextBoxChanged;
                TreeView.OnComboBoxChanged -= TreeView_ComboBoxChanged;
                TreeView.OnButtonClick -= TreeView_ButtonClick;
                TreeView.OnInsertButtonClick -= TreeView_InsertButtonClick;
                TreeView.OnInitTextBlock += TreeView_InitTextBlock;
                TreeView.OnInitTextBox += TreeView_InitTextBox;
                TreeView.OnInitButton += TreeView_InitButton;
                TreeView.OnInitComboBox += TreeView_InitComboBox;
                TreeView.OnTextBoxChanged += TreeView_TextBoxChanged;
                TreeView.OnComboBoxChanged += TreeView_ComboBoxChanged;
                TreeView.OnButtonClick += TreeView_ButtonClick;
                TreeView.OnInsertButtonClick += TreeView_InsertButtonClick;

                // The column layout is switched before each kind of item is created, so each row
                // kind is built with its own set of columns.
                TreeView.currentColumns = ColumnsIndex.top;
                // Level 0 holds the library name, the unit system and the Materials node with its
                // add button.
                ExtendedTreeviewItem i = new ExtendedTreeviewItem(TreeView, "RatingCurveLibraryRepository", 0);
                i.SetControlType(0, ControlType.None);
                i.SetControlType(1, ControlType.TextBox);
                TreeView.Items.Add(i);

                ExtendedTreeviewItem unitsItem = new ExtendedTreeviewItem(TreeView, "ManageRatingValues", 0);
                unitsItem.SetControlType(0, ControlType.None);
                unitsItem.SetControlType(1, ControlType.ComboBox);
                TreeView.Items.Add(unitsItem);

                TreeView.currentColumns = ColumnsIndex.ratingColumns;
                ExtendedTreeviewItem materialsItem = new ExtendedTreeviewItem(TreeView, "Materials", 0);
                materialsItem.SetControlType(0, ControlType.None);
                materialsItem.SetControlType(1, ControlType.Button);
                TreeView.Items.Add(materialsItem);

                foreach (MaterialGroup material in m_Library.Materials)
                {
                    TreeView.currentColumns = ColumnsIndex.materialColumns;
                    ExtendedTreeviewItem m = new ExtendedTreeviewItem(TreeView, "Material", 1);
                    // Tags carry the model objects to the callbacks; a material row's button
                    // removes this material, and the Rating row's button adds a group to it.
                    m.Tag = material;
                    m.SetControlType(0, ControlType.None);
                    m.SetControlType(1, ControlType.TextBox);
                    m.SetControlType(2, ControlType.Button);
                    materialsItem.Items.Add(m);
                    m.IsExpanded = !m_IsCandidate;

                    TreeView.currentColumns = ColumnsIndex.ratingColumns;
                    ExtendedTreeviewItem j = new ExtendedTreeviewItem(TreeView, "Rating", 2);
                    j.Tag = material;
                    j.SetControlType(0, ControlType.None);
                    j.SetControlType(1, ControlType.Button);
                    m.Items.Add(j);

                    foreach (RatingGroup k in material.Ratings)
                    {
                        TreeView.currentColumns = ColumnsIndex.materialColumns;
                        ExtendedTreeviewItem l = new ExtendedTreeviewItem(TreeView, "RatingGroup", 3);
                        l.Tag = k;
                        // Tag2 holds the owning material so the delete button can remove the group
                        // from its list.
                        l.Tag2 = material;
                        l.SetControlType(0, ControlType.None);
                        l.SetControlType(1, ControlType.TextBox);
                        l.SetControlType(2, ControlType.Button);
                        j.Items.Add(l);

                        if (m_AllowChangeTemperature)
                        {
                            TreeView.currentColumns = ColumnsIndex.temperaturPressureColumns;
                            // Header row for the group's values; its button appends a value, and
                            // it carries the group as Tag so a click on it also selects that
                            // group.
                            ExtendedTreeviewItem n = new ExtendedTreeviewItem(TreeView, "RatingGroupHeader", 4);
                            n.Tag = k;
                            n.SetControlType(0, ControlType.None);
                            n.SetControlType(1, ControlType.None);
                            n.SetControlType(2, ControlType.None);
                            n.SetControlType(3, ControlType.Button);
                            l.Items.Add(n);

                            foreach (RatingValue o in k.Values)
                            {
                                ExtendedTreeviewItem p = new ExtendedTreeviewItem(TreeView, "RatingValue", 5);
                                // Only value rows get an insert button, handled by
                                // TreeView_InsertButtonClick.
                                p.Insertable = true;
                                p.Tag = o;
                                // Tag2 holds the owning group, which delete and insert both need.
                                p.Tag2 = k;
                                p.SetControlType(0, ControlType.None);
                                p.SetControlType(1, ControlType.TextBox);
                                p.SetControlType(2, ControlType.TextBox);
                                p.SetControlType(3, ControlType.Button);
                                n.Items.Add(p);
                            }
                        }
                    }
                }
            }
            if (!m_IsCandidate)
            {
                TreeView.RestoreExpands();
            }
            m_IsChanging = false;
        }

        /// <summary>
        /// Chooses a label by row name; unknown names leave the text block untouched.
        /// </summary>
        private void TreeView_InitTextBlock(ExtendedTreeviewItem aItem, TextBlock aTextBlock, string aName, int aColumn)
        {
            switch (aName)
            {
                case "Materials":
                    aTextBlock.Text = m_Application.GetTranslated("MaterialRepository");
                    aTextBlock.FontWeight = FontWeights.Bold;
                    break;
                case "RatingGroupHeader":
                    aTextBlock.Foreground = m_MetricForeground;
                    switch (aColumn)
                    {
                        case 0:
                            aTextBlock.Text = m_Application.GetTranslated("RatingValueHeader");
                            break;
                        case 1:
                            aTextBlock.Text = m_Application.GetTranslated("Temperature");
                            // The label depends on m_Annotation.Units, which the combo-box
                            // handlers set, so it follows the library's unit system once the units
                            // row has been initialized.
                            aTextBlock.ToolTip = m_Annotation.Units.GetUnitLabel(UNIT.Temperature);
                            break;
                        case 2:
                            aTextBlock.Text = m_Application.GetTranslated("Pressure");
                            aTextBlock.ToolTip = m_Annotation.Units.GetUnitLabel(UNIT.Pressure);
                            break;
                    }
                    break;
                case "RatingGroup":
                    aTextBlock.Text = m_Application.GetTranslated("RatingGroup");
                    aTextBlock.FontWeight = FontWeights.Bold;
                    break;
                case "RatingCurveLibraryRepository":
                    aTextBlock.Text = m_Application.GetTranslated("RatingCurveLibraryRepository");
                    aTextBlock.FontWeight = FontWeights.Bold;
                    break;
                case "ManageRatingValues":
                    aTextBlock.Text = m_Application.GetTranslated("ManageRatingValues");
                    aTextBlock.FontWeight = FontWeights.Bold;
                    break;
                case "Material":
                    aTextBlock.Text = m_Application.GetTranslated("Material");
                    aTextBlock.FontWeight = FontWeights.Bold;
                    break;
                case "Rating":
                    aTextBlock.Text = m_Application.GetTranslated("Rating");
                    aTextBlock.FontWeight = FontWeights.Bold;
                    break;
            }
        }

        private void TreeView_InitTextBox(ExtendedTreeviewItem aItem, TextBox aTextBox, string aName, int aColumn)
        {
            // Editing is allowed only when m_AllowChangeTemperature is set.
            aTextBox.IsEnabled = m_AllowChangeTemperature;
            switch (aName)
            {
                case "RatingCurveLibraryRepository":
                    aTextBox.Text = m_Library.Name;
                    break;
                case "Material":
                    MaterialGroup l = (MaterialGroup)aItem.Tag;
                    aTextBox.Text = l.Name;
                    break;
                case "RatingGroup":
                    RatingGroup k = (RatingGroup)aItem.Tag;
                    aTextBox.Text = k.Name;
                    break;
                case "RatingValue":
                    RatingValue j = (RatingValue)aItem.Tag;
                    if (aColumn == 1)
                    {
                        // ToString and double.TryParse in TreeView_TextBoxChanged both use the
                        // current culture, so shown values parse back to the same number.
                        aTextBox.Text = j.Temperature.ToString();
                    }
                    else if (aColumn == 2)
                    {
                        aTextBox.Text = j.Pressure.ToString();
                    }
                    break;
            }
        }

        private void TreeView_InitButton(ExtendedTreeviewItem aItem, Button aButton, string aName, int aColumn)
        {
            // With editing off every button is disabled and gets no image.
            if (!m_AllowChangeTemperature)
            {
                aButton.IsEnabled = false;
                return;
            }
            string source;
            switch (aName)
            {
                // Rows whose button adds an element get the backward image; rows whose button
                // deletes their own element get the forward image.
                case "Materials":
                case "Rating":
                case "RatingGroupHeader":
                    source = "/Obdanix.MetaPiping.Specification;component/images/backward.png";
                    break;
                case "Material":
                case "RatingGroup":
                case "RatingValue":
                    source = "/Obdanix.MetaPiping.Specification;component/images/forward.png";
                    break;
                default:
                    // Any other row name leaves the button without content.
                    return;
            }
            BitmapImage j = new BitmapImage();
            j.BeginInit();
            // Relative pack URI into the images of the Obdanix.MetaPiping.Specification assembly.
            j.UriSource = new Uri(source, UriKind.Relative);
            j.EndInit();
            Image k = new Image();
            k.Width = 16;
            k.Height = 16;
            k.Source = j;
            aButton.Content = k;
        }

        private void TreeView_InitComboBox(ExtendedTreeviewItem aItem, ComboBox aComboBox, string aName, int aColumn)
        {
            aComboBox.IsEnabled = m_AllowChangeTemperature;
            // Items are cleared for every combo box; only the units row is refilled.
            aComboBox.Items.Clear();
            if (aName != "ManageRatingValues")
            {
                return;
            }
            // The library's unit system, cast to int, is passed to fill the list and pick the
            // entry.
            CommonMethods.OnInitComboBox((int)m_Library.Units, aComboBox, aName, aColumn);
            UNITSYSTEM j;
            // Any value other than SI is treated as ENGLISH.
            if (m_Library.Units == UNITSYSTEM.SI) j = UNITSYSTEM.SI;
            else j = UNITSYSTEM.ENGLISH;
            m_Annotation.Units = new Units(j);
            // The units box always ends up disabled, whatever m_AllowChangeTemperature says.
            aComboBox.IsEnabled = false;
        }

        private void TreeView_TextBoxChanged(ExtendedTreeviewItem aItem, TextBox aTextBox, string aName, int aColumn)
        {
            if (m_IsChanging)
            {
                return;
            }
            switch (aName)
            {
                case "RatingCurveLibraryRepository":
                    m_Library.Name = aTextBox.Text;
                    // Each keystroke-level change saves the whole library at once; no Refresh
                    // follows, so the text box keeps its focus.
                    m_Library.SaveToFile(m_Mapping);
                    break;
                case "Material":
                    ((MaterialGroup)aItem.Tag).Name = aTextBox.Text;
                    m_Library.SaveToFile(m_Mapping);
                    break;
                case "RatingGroup":
                    ((RatingGroup)aItem.Tag).Name = aTextBox.Text;
                    m_Library.SaveToFile(m_Mapping);
                    break;
                case "RatingValue":
                    double j;
                    // Text that does not parse is stored as 0, e.g. "12a" saves 0 while the box
                    // still shows "12a" until the next rebuild.
                    if (!double.TryParse(aTextBox.Text, out j))
                    {
                        j = 0;
                    }
                    RatingValue k = (RatingValue)aItem.Tag;
                    if (aColumn == 1)
                    {
                        k.Temperature = j;
                    }
                    else if (aColumn == 2)
                    {
                        k.Pressure = j;
                    }
                    m_Library.SaveToFile(m_Mapping);
                    break;
            }
        }

        private void TreeView_ComboBoxChanged(ExtendedTreeviewItem aItem, ComboBox aComboBox, string aName, int aColumn)
        {
            if (m_IsChanging)
            {
                return;
            }
            if (aName != "ManageRatingValues")
            {
                return;
            }
            UNITSYSTEM j;
            // Index 0 means SI and any other index ENGLISH.
            if (aComboBox.SelectedIndex == 0) j = UNITSYSTEM.SI;
            else j = UNITSYSTEM.ENGLISH;
            // Re-selecting the current system does nothing; this also ends the handler if the
            // revert below raises the event again.
            if (j == m_Library.Units)
            {
                return;
            }
            if (MessageBox.Show("UnitsWarning", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                // On refusal the box goes back to the stored system: SI gives 0, anything else
                // gives 1.
                aComboBox.SelectedIndex = m_Library.Units != UNITSYSTEM.SI ? 1 : 0;
                return;
            }
            // Only the unit flag changes; the stored temperature and pressure numbers are not
            // converted here.
            m_Library.Units = j;
            m_Library.SaveToFile(m_Mapping);
            UNITSYSTEM k;
            if (m_Library.Units == UNITSYSTEM.SI) k = UNITSYSTEM.SI;
            else k = UNITSYSTEM.ENGLISH;
            m_Annotation.Units = new Units(k);
            // Rebuilding redraws the headers with the new unit labels.
            Refresh();
        }

        private void TreeView_ButtonClick(ExtendedTreeviewItem aItem, Button aButton, string aName, int aColumn)
        {
            RatingGroup j = null;
            MaterialGroup k = null;
            RatingValue l = null;
            if (m_IsChanging)
            {
                return;
            }
            // Each case edits one list, saves and rebuilds, because the tree holds items for
            // objects that may now be gone; unknown names do nothing.
            switch (aName)
            {
                case "Materials":
                    m_Library.Materials.Add(new MaterialGroup());
                    m_Library.SaveToFile(m_Mapping);
                    Refresh();
                    break;
                case "Rating":
                    k = (MaterialGroup)aItem.Tag;
                    k.Ratings.Add(new RatingGroup());
                    m_Library.SaveToFile(m_Mapping);
                    Refresh();
                    break;
                case "Material":
                    k = (MaterialGroup)aItem.Tag;
                    // Removing a material also drops all its rating groups and values with it.
                    m_Library.Materials.Remove(k);
                    m_Library.SaveToFile(m_Mapping);
                    Refresh();
                    break;
                case "RatingGroup":
                    j = (RatingGroup)aItem.Tag;
                    k = (MaterialGroup)aItem.Tag2;
                    k.Ratings.Remove(j);
                    m_Library.SaveToFile(m_Mapping);
                    Refresh();
                    break;
                case "RatingGroupHeader":
                    j = (RatingGroup)aItem.Tag;
                    j.Values.Add(new RatingValue());
                    m_Library.SaveToFile(m_Mapping);
                    Refresh();
                    break;
                case "RatingValue":
                    l = (RatingValue)aItem.Tag;
                    j = (RatingGroup)aItem.Tag2;
                    j.Values.Remove(l);
                    m_Library.SaveToFile(m_Mapping);
                    Refresh();
                    break;
            }
        }

        private void TreeView_InsertButtonClick(ExtendedTreeviewItem aItem, Button aButton, string aName, int aColumnIndex)
        {
            RatingValue j = null;
            RatingGroup k = null;
            if (m_IsChanging)
            {
                return;
            }
            if (aName != "RatingValue")
            {
                return;
            }
            j = (RatingValue)aItem.Tag;
            k = (RatingGroup)aItem.Tag2;
            // Inserts a new value directly after the clicked one, e.g. in [a, b, c] a click on b
            // (index 1) inserts at 2, giving [a, b, new, c].
            k.Values.Insert(k.Values.IndexOf(j) + 1, new RatingValue());
            m_Library.SaveToFile(m_Mapping);
            Refresh();
        }

        /// <summary>
        /// Null until a rating-group row is pressed, and again after any press elsewhere.
        /// </summary>
        public RatingGroup GetSelected() { return m_Selected; }

        private void TreeView_PreviewMouseDown(object aSender, MouseButtonEventArgs aArgs)
        {
            // Cleared on every press, so a press outside a rating group removes the selection.
            m_Selected = null;
            if (aArgs.Source is ExtendedGrid)
            {
                // A press on a row's grid reads the Tag of the tree item that owns the grid.
                object s = ((ExtendedTreeviewItem)((ExtendedGrid)aArgs.Source).Parent).Tag;
                // Only RatingGroup tags count, which covers the group row and its header row;
                // value rows carry a RatingValue and select nothing.
                if (s is RatingGroup)
                {
                    m_Selected = (RatingGroup)s;
                }
            }
            else if (aArgs.Source is TextBlock)
            {
                // A press on a label climbs from the text block to its grid and then to the tree
                // item.
                object s = ((ExtendedTreeviewItem)((ExtendedGrid)((TextBlock)aArgs.Source).Parent).Parent).Tag;
                if (s is RatingGroup)
                {
                    m_Selected = (RatingGroup)s;
                }
            }
        }

        public UNITSYSTEM GetLibraryUnitSystem()
        {
            if (m_Library != null)
            {
                return m_Library.Units;
            }
            // Reports SI when no library is loaded.
            return UNITSYSTEM.SI;
        }
    }
}
