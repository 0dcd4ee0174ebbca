/*
 * Shows a bolt library file as an editable tree and writes edits back to that file. OnEvent
 * creates an empty library file, loads one when a path is selected, and clears the page on
 * deactivation or placement. Refresh rebuilds every tree row from m_BoltLibrary. The treeview's
 * init callbacks then fill each control from the model, and its change and click callbacks write
 * to the model, save the file and often rebuild the tree. m_Refreshing mutes those callbacks while
 * a rebuild is running. SetSelected shows a single bolt built from outside data, and GetSelected
 * returns the bolt whose row was last pressed, optionally converted to MKS.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Obdanix.SDK;
using Obdanix.Controls;
using Obdanix.Treeview;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BoltPropertiesPage.xaml
    /// </summary>
    public partial class BoltPropertiesPage : Page
    {
        public BoltPropertiesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Supplies translations and message text. The CREATE branch and every text-block handler
        /// call it, so it must be set before they run.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Library being shown and edited; null means nothing is loaded and Refresh leaves the tree
        /// empty. It is replaced on SELECT and by SetSelected, and cleared by SetApplication,
        /// DEACTIVATE and PLACE.
        /// </summary>
        private BoltLibraryModel m_BoltLibrary;
        /// <summary>
        /// Path that every save writes to; only CREATE and SELECT assign it.
        /// </summary>
        private string m_FileName;
        /// <summary>
        /// True only while Refresh rebuilds the tree, so the change and click handlers ignore
        /// events raised as controls are created and filled.
        /// </summary>
        private bool m_Refreshing;
        private SolidColorBrush m_HeaderBrush = ResourceHelper.CreateColorBrush(ResourceHelper.BaseColors.Accent);
        /// <summary>
        /// Only its Units are used here, to give the bolt header columns their unit tooltips; it is
        /// rebuilt whenever the units combo box is initialized or changed.
        /// </summary>
        private Model m_Model = new Model();
        /// <summary>
        /// When false, text boxes, the combo box and buttons are created disabled, and buttons get
        /// no icon.
        /// </summary>
        private bool m_Editable = true;
        /// <summary>
        /// Bolt whose row was last pressed, set in TreeView_PreviewMouseDown; null after a press
        /// anywhere else.
        /// </summary>
        private BoltModel m_SelectedBolt;
        /// <summary>
        /// When true, Refresh leaves out the library name row. SetSelected sets it, and loading a
        /// file on SELECT clears it.
        /// </summary>
        private bool m_SingleBolt;

        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            // Drops any loaded library without refreshing, so the tree keeps its rows until the
            // next Refresh.
            m_BoltLibrary = null;
        }

        public void TranslateAll()
        {
        }

        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            // Stays true for every event type except ACTIVATE on a directory path.
            bool found = true;

            switch (aEventType)
            {
                case HierarchyEventType.CREATE:
                    {
                        // The new file name is aPath plus a fixed suffix. An existing file is left
                        // untouched and a translated message is shown. Otherwise an empty
                        // BoltLibraryModel is written there. CREATE neither loads nor refreshes.
                        m_FileName = aPath + Lists.MethodDispatcher.HiddenString(288);

                        if (File.Exists(m_FileName))
                        {
                            MessageBox.Show(m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(292)));
                            break;
                        }

                        new BoltLibraryModel().SaveToFile(m_FileName);
                    }
                    break;

                case HierarchyEventType.SELECT:
                    {
                        m_FileName = aPath;
                        // Reset first so that a path with no file leaves nothing loaded and
                        // Refresh shows an empty tree.
                        m_BoltLibrary = null;

                        if (File.Exists(m_FileName))
                        {
                            m_BoltLibrary = new BoltLibraryModel();
                            m_BoltLibrary.LoadFromFile(m_FileName);
                            // A library read from disk is shown in full, including its name row.
                            m_SingleBolt = false;
                        }

                        Refresh();
                    }
                    break;

                case HierarchyEventType.ACTIVATE:
                    // ACTIVATE reports false for a directory and true for a file.
                    found = !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
                    break;

                case HierarchyEventType.DEACTIVATE:
                    // DEACTIVATE and PLACE both unload the library and empty the tree.
                    m_BoltLibrary = null;
                    Refresh();
                    break;

                case HierarchyEventType.PLACE:
                    m_BoltLibrary = null;
                    Refresh();
                    break;
            }

            return found;
        }

        public void Refresh()
        {
            // Raised before any control is built and lowered only at the end, so values pushed
            // into new controls are not saved back.
            m_Refreshing = true;

            // Expansion state is memorized before clearing and restored after rebuilding, so
            // rebuilds after an add, remove or units change keep open nodes open.
            TreeView.MemorizeExpands();
            TreeView.Clear();

            if (m_BoltLibrary != null)
            {
                // Four column sets are set up. Set 1 holds a label and a wide editor, set 2 a
                // label and a narrow button, set 3 seven header cells, and set 4 seven text boxes
                // and a 20-wide button per bolt.
                TreeView.Columns1[0].Width = 150.0;
                TreeView.Columns1.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 300.0));

                TreeView.Columns2[0].Width = 150.0;
                TreeView.Columns2.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 20.0));

                TreeView.Columns3[0].Width = 150.0;
                TreeView.Columns3.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns3.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns3.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns3.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 120.0));

                TreeView.Columns4[0].Width = 150.0;
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 100.0));
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 120.0));
                TreeView.Columns4.Add(new TreeviewColumn(Lists.MethodDispatcher.HiddenString(56), 20.0));

                // Each handler is removed before it is added. Removing an unsubscribed delegate
                // does nothing in C#, so repeated Refresh calls leave one subscription per event
                // instead of saving several times per edit.
                TreeView.OnInitTextBlock -= new ExtendedTreeview.InitTextBlockHandler(TreeView_InitTextBlock);
                TreeView.OnInitTextBox -= new ExtendedTreeview.InitTextBoxHandler(TreeView_InitTextBox);
                TreeView.OnInitComboBox -= new ExtendedTreeview.InitComboBoxHandler(TreeView_InitComboBox);
                TreeView.OnInitButton -= new ExtendedTreeview.InitButtonHandler(TreeView_InitButton);
                TreeView.OnTextBoxChanged -= new ExtendedTreeview.TextBoxChangedHandler(TreeView_TextBoxChanged);
                TreeView.OnComboBoxChanged -= new ExtendedTreeview.ComboBoxChangedHandler(TreeView_ComboBoxChanged);
                TreeView.OnButtonClick -= new ExtendedTreeview.ButtonClickHandler(TreeView_ButtonClick);
                TreeView.OnInitImage -= new ExtendedTreeview.InitImageHandler(TreeView_InitImage);
                TreeView.OnInsertButtonClick -= new ExtendedTreeview.InsertButtonClickHandler(TreeView_InsertButtonClick);

                TreeView.OnInitTextBlock += new ExtendedTreeview.InitTextBlockHandler(TreeView_InitTextBlock);
                TreeView.OnInitTextBox += new ExtendedTreeview.InitTextBoxHandler(TreeView_InitTextBox);
                TreeView.OnInitComboBox += new ExtendedTreeview.InitComboBoxHandler(TreeView_InitComboBox);
                TreeView.OnInitButton += new ExtendedTreeview.InitButtonHandler(TreeView_InitButton);
                TreeView.OnTextBoxChanged += new ExtendedTreeview.TextBoxChangedHandler(TreeView_TextBoxChanged);
                TreeView.OnComboBoxChanged += new ExtendedTreeview.ComboBoxChangedHandler(TreeView_ComboBoxChanged);
                TreeView.OnButtonClick += new ExtendedTreeview.ButtonClickHandler(TreeView_ButtonClick);
                TreeView.OnInitImage += new ExtendedTreeview.InitImageHandler(TreeView_InitImage);
                TreeView.OnInsertButtonClick += new ExtendedTreeview.InsertButtonClickHandler(TreeView_InsertButtonClick);

                // currentColumns is switched before each group of items is built: the name, units
                // and image rows, then the bolts row, the header and the bolt rows.
                TreeView.currentColumns = ColumnsIndex.COLUMNS1;

                // In single-bolt mode set by SetSelected the name row is omitted, leaving the
                // units, image and bolt rows.
                if (!m_SingleBolt)
                {
                    ExtendedTreeviewItem nameItem = new ExtendedTreeviewItem(TreeView, Lists.MethodDispatcher.HiddenString(60), 0);
                    nameItem.SetControlType(0, ControlType.LABEL_TEXT);
                    nameItem.SetControlType(1, ControlType.TEXTBOX);
                    TreeView.Items.Add(nameItem);
                }

                // Units row; TreeView_InitComboBox fills its combo box from the library's unit
                // system.
                ExtendedTreeviewItem item = new ExtendedTreeviewItem(TreeView, Lists.MethodDispatcher.HiddenString(68), 0);

                item.SetControlType(0, ControlType.LABEL_TEXT);
                item.SetControlType(1, ControlType.COMBOBOX);

                TreeView.Items.Add(item);

                ExtendedTreeviewItem item1 = new ExtendedTreeviewItem(TreeView, Lists.MethodDispatcher.HiddenString(72), 0);
                item1.SetControlType(0, ControlType.LABEL_TEXT);
                item1.SetControlType(1, ControlType.IMAGE);
                TreeView.Items.Add(item1);

                TreeView.currentColumns = ColumnsIndex.COLUMNS2;

                // Bolts row. Its button appends a bolt, and the header and bolt rows are added
                // beneath it as level-1 children.
                ExtendedTreeviewItem item2 = new ExtendedTreeviewItem(TreeView, Lists.MethodDispatcher.HiddenString(280), 0);
                item2.SetControlType(0, ControlType.LABEL_TEXT);
                item2.SetControlType(1, ControlType.BUTTON);

                TreeView.Items.Add(item2);

                // The header row appears only when at least one bolt exists; an empty library
                // shows just the add button.
                if (m_BoltLibrary.Bolts.Count > 0)
                {
                    TreeView.currentColumns = ColumnsIndex.COLUMNS3;

                    ExtendedTreeviewItem header = new ExtendedTreeviewItem(TreeView, Lists.MethodDispatcher.HiddenString(296), 1);
                    header.SetControlType(0, ControlType.LABEL_TEXT);
                    header.SetControlType(1, ControlType.LABEL_TEXT);
                    header.SetControlType(2, ControlType.LABEL_TEXT);
                    header.SetControlType(3, ControlType.LABEL_TEXT);
                    header.SetControlType(4, ControlType.LABEL_TEXT);
                    header.SetControlType(5, ControlType.LABEL_TEXT);
                    header.SetControlType(6, ControlType.LABEL_TEXT);

                    item2.Items.Add(header);
                }

                TreeView.currentColumns = ColumnsIndex.COLUMNS4;

                foreach (BoltModel bolt in m_BoltLibrary.Bolts)
                {
                    ExtendedTreeviewItem child;

                    // Every bolt row carries its BoltModel in Tag. The text box, button and insert
                    // handlers and TreeView_PreviewMouseDown cast it back, so edits go straight to
                    // the object held in the library list.
                    child = new ExtendedTreeviewItem(TreeView, Lists.MethodDispatcher.HiddenString(300), 1);

                    // Gives the row an insert button, which TreeView_InsertButtonClick handles.
                    child.Insertable = true;

                    child.Tag = bolt;

                    child.SetControlType(0, ControlType.TEXTBOX);
                    child.SetControlType(1, ControlType.TEXTBOX);
                    child.SetControlType(2, ControlType.TEXTBOX);
                    child.SetControlType(3, ControlType.TEXTBOX);
                    child.SetControlType(4, ControlType.TEXTBOX);
                    child.SetControlType(5, ControlType.TEXTBOX);
                    child.SetControlType(6, ControlType.TEXTBOX);
                    // Column 7 is the per-bolt remove button; columns 0 to 6 match the seven
                    // header captions.
                    child.SetControlType(7, ControlType.BUTTON);

                    item2.Items.Add(child);
                }
            }

            TreeView.RestoreExpands();

            m_Refreshing = false;
        }

        void TreeView_InitTextBlock(ExtendedTreeviewItem aItem, System.Windows.Controls.TextBlock aObject, string aTag, int aColumn)
        {
            // Row labels are translated and bold. The header row uses the accent brush and a
            // caption per column.
            if (aTag == Lists.MethodDispatcher.HiddenString(60))
            {
                aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(60));
                aObject.FontWeight = FontWeights.Bold;
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(68))
            {
                aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(68));
                aObject.FontWeight = FontWeights.Bold;
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(280))
            {
                aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(280));
                aObject.FontWeight = FontWeights.Bold;
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(296))
            {
                // Tooltips carry unit labels from m_Model.Units: length for columns 1, 2, 4 and 5,
                // area for column 3, angle for column 6.
                aObject.Foreground = m_HeaderBrush;

                switch (aColumn)
                {
                    case 0:
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(60));
                        break;

                    case 1:
                        // Some captions get a fixed string appended after translation.
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(304)) + Lists.MethodDispatcher.HiddenString(308);
                        aObject.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;

                    case 2:
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(312)) + Lists.MethodDispatcher.HiddenString(316);
                        aObject.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;

                    case 3:
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(320));
                        aObject.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Area);
                        break;

                    case 4:
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(324)) + Lists.MethodDispatcher.HiddenString(328);
                        aObject.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;

                    case 5:
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(332));
                        aObject.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;

                    case 6:
                        aObject.Text = m_Application.GetTranslated(Lists.MethodDispatcher.HiddenString(336));
                        aObject.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Angle);
                        break;
                }
            }
        }

        void TreeView_InitTextBox(ExtendedTreeviewItem aItem, System.Windows.Controls.TextBox aObject, string aTag, int aColumn)
        {
            // Applied to every text box, including the name box.
            aObject.IsEnabled = m_Editable;

            if (aTag == Lists.MethodDispatcher.HiddenString(60))
            {
                aObject.Text = m_BoltLibrary.Name;
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(300))
            {
                // Column order matches the header captions: name, diameter, pitch, resistant area,
                // pitch diameter, nut diameter, thread half angle.
                BoltModel bolt = (BoltModel)aItem.Tag;

                switch (aColumn)
                {
                    case 0:
                        aObject.Text = bolt.Name;
                        break;

                    case 1:
                        aObject.Text = bolt.Diameter.ToString();
                        break;

                    case 2:
                        aObject.Text = bolt.Pitch.ToString();
                        break;

                    case 3:
                        // A zero resistant area shows as an empty box. Empty text fails to parse
                        // in TreeView_TextBoxChanged and stores 0.0, so the value round-trips.
                        aObject.Text = bolt.ResistantArea != 0.0 ? bolt.ResistantArea.ToString() : "";
                        break;

                    case 4:
                        aObject.Text = bolt.PitchDiameter.ToString();
                        break;

                    case 5:
                        aObject.Text = bolt.NutDiameter.ToString();
                        break;

                    case 6:
                        aObject.Text = bolt.ThreadHalfAngle.ToString();
                        break;
                }
            }
        }

        void TreeView_InitComboBox(ExtendedTreeviewItem aItem, System.Windows.Controls.ComboBox aObject, string aTag, int aColumn)
        {
            aObject.IsEnabled = m_Editable;
            // Cleared first because the combo box is refilled each time it is initialized.
            aObject.Items.Clear();

            if (aTag == Lists.MethodDispatcher.HiddenString(68))
            {
                CommonMethods.OnInitComboBox((int)m_BoltLibrary.Units, aObject, aTag, aColumn);

                // Any unit system other than SI is treated as US for the tooltip units.
                UNITSYSTEM unitSystem = m_BoltLibrary.Units == UNITSYSTEM.SI ? UNITSYSTEM.SI : UNITSYSTEM.US;
                m_Model.Units = new Units(unitSystem);

                // Disabled regardless of m_Editable, so the units cannot be picked here.
                aObject.IsEnabled = false;
            }
        }

        void TreeView_InitButton(ExtendedTreeviewItem aItem, System.Windows.Controls.Button aObject, string aTag, int aColumn)
        {
            // With editing off, buttons are disabled and left without an icon.
            if (!m_Editable)
            {
                aObject.IsEnabled = false;
                return;
            }

            // The add button and each remove button get a 16-by-16 icon from a relative resource
            // URI.
            if (aTag == Lists.MethodDispatcher.HiddenString(280))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(Lists.MethodDispatcher.HiddenString(340), UriKind.Relative);
                bitmap.EndInit();

                Image image = new Image();
                image.Width = 16.0;
                image.Height = 16.0;
                image.Source = bitmap;

                aObject.Content = image;
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(300))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(Lists.MethodDispatcher.HiddenString(344), UriKind.Relative);
                bitmap.EndInit();

                Image image = new Image();
                image.Width = 16.0;
                image.Height = 16.0;
                image.Source = bitmap;

                aObject.Content = image;
            }
        }

        void TreeView_TextBoxChanged(ExtendedTreeviewItem aItem, System.Windows.Controls.TextBox aObject, string aTag, int aColumn)
        {
            // Events raised while Refresh fills controls are ignored so building the tree does not
            // save.
            if (m_Refreshing)
                return;

            if (aTag == Lists.MethodDispatcher.HiddenString(60))
            {
                m_BoltLibrary.Name = aObject.Text;
                // Each change event rewrites the whole library file immediately.
                m_BoltLibrary.SaveToFile(m_FileName);
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(300))
            {
                BoltModel bolt = (BoltModel)aItem.Tag;
                double value;

                // double.TryParse uses the current culture, as ToString does when filling the box.
                // Text that does not parse stores 0.0, so typing "abc" into Diameter saves 0.
                if (!double.TryParse(aObject.Text, out value))
                    value = 0.0;

                switch (aColumn)
                {
                    case 0:
                        // The name column takes the raw text; the parsed value is unused here.
                        bolt.Name = aObject.Text;
                        break;

                    case 1:
                        bolt.Diameter = value;
                        break;

                    case 2:
                        bolt.Pitch = value;
                        break;

                    case 3:
                        bolt.ResistantArea = value;
                        break;

                    case 4:
                        bolt.PitchDiameter = value;
                        break;

                    case 5:
                        bolt.NutDiameter = value;
                        break;

                    case 6:
                        bolt.ThreadHalfAngle = value;
                        break;
                }

                m_BoltLibrary.SaveToFile(m_FileName);
            }
        }

        void TreeView_ComboBoxChanged(ExtendedTreeviewItem aItem, System.Windows.Controls.ComboBox aObject, string aTag, int aColumn)
        {
            if (m_Refreshing)
                return;

            // Only the units row reacts.
            if (aTag != Lists.MethodDispatcher.HiddenString(68))
                return;

            // Index 0 means SI; any other index means US.
            UNITSYSTEM unitSystem = aObject.SelectedIndex == 0 ? UNITSYSTEM.SI : UNITSYSTEM.US;

            // No change means nothing to confirm. This also ends the re-entry caused by resetting
            // SelectedIndex below.
            if (unitSystem == m_BoltLibrary.Units)
                return;

            if (MessageBox.Show(Lists.MethodDispatcher.HiddenString(260), Lists.MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                // Declining puts the selection back to the library's units: 0 for SI, 1 otherwise.
                aObject.SelectedIndex = m_BoltLibrary.Units != UNITSYSTEM.SI ? 1 : 0;
                return;
            }

            // Only the library's unit system changes; bolt values stay as stored. The model units
            // are rebuilt and the tree refreshed so header tooltips show the new labels.
            m_BoltLibrary.Units = unitSystem;
            m_BoltLibrary.SaveToFile(m_FileName);

            UNITSYSTEM modelUnitSystem = m_BoltLibrary.Units == UNITSYSTEM.SI ? UNITSYSTEM.SI : UNITSYSTEM.US;
            m_Model.Units = new Units(modelUnitSystem);

            Refresh();
        }

        void TreeView_ButtonClick(ExtendedTreeviewItem aItem, System.Windows.Controls.Button aObject, string aTag, int aColumn)
        {
            if (m_Refreshing)
                return;

            // The bolts-row button appends a default bolt; a bolt-row button removes that bolt by
            // reference. Either way the file is saved and the tree rebuilt, since rows are created
            // only in Refresh.
            if (aTag == Lists.MethodDispatcher.HiddenString(280))
            {
                m_BoltLibrary.Bolts.Add(new BoltModel());
                m_BoltLibrary.SaveToFile(m_FileName);
                Refresh();
            }
            else if (aTag == Lists.MethodDispatcher.HiddenString(300))
            {
                BoltModel bolt = (BoltModel)aItem.Tag;
                m_BoltLibrary.Bolts.Remove(bolt);
                m_BoltLibrary.SaveToFile(m_FileName);
                Refresh();
            }
        }

        void TreeView_InsertButtonClick(ExtendedTreeviewItem aItem, System.Windows.Controls.Button aObject, string aTag, int aColumnIndex)
        {
            if (m_Refreshing)
                return;

            if (aTag == Lists.MethodDispatcher.HiddenString(300))
            {
                BoltModel bolt = (BoltModel)aItem.Tag;
                // Inserts after the clicked bolt: a click on the bolt at index 2 puts the new bolt
                // at index 3 and shifts the rest down.
                m_BoltLibrary.Bolts.Insert(m_BoltLibrary.Bolts.IndexOf(bolt) + 1, new BoltModel());
                m_BoltLibrary.SaveToFile(m_FileName);
                Refresh();
            }
        }

        void TreeView_InitImage(ExtendedTreeviewItem aItem, System.Windows.Controls.Image aObject, string aTag, int aColumn)
        {
            // Every image cell gets the same bitmap at its natural size; only the image row uses
            // an image control.
            aObject.Source = WPFUtils.CreateBitmapImage(Lists.MethodDispatcher.HiddenString(348));
            aObject.Stretch = Stretch.None;
        }

        /// <summary>
        /// GetSelected.
        /// </summary>
        public BoltModel GetSelected( bool aConvertToMKS )
        {
            // Without conversion the caller gets m_SelectedBolt itself, so changes to it reach the
            // library's list. Null is returned as is.
            if (!aConvertToMKS || m_SelectedBolt == null)
                return m_SelectedBolt;

            // The conversion uses the library's own unit system.
            Units lUnits = new Units( m_BoltLibrary.Units );

            // ConvertToMKS is applied to a new BoltModel built from the selection, not to
            // m_SelectedBolt.
            BoltModel lConvertedBolt = new BoltModel( m_SelectedBolt );
            lConvertedBolt.ConvertToMKS( lUnits );

            return lConvertedBolt;
        }

        /// <summary>
        /// SetSelected.
        /// </summary>
        public void SetSelected( UNITSYSTEM aUserUnits, Bolt aMKSBolt )
        {
            // Replaces the library with one built from an MKS bolt and the given units, and
            // switches to single-bolt mode without the name row. m_FileName is left unchanged.
            m_BoltLibrary = new BoltLibraryModel(aMKSBolt, aUserUnits);
            m_SingleBolt = true;
            Refresh();
        }

        public UNITSYSTEM GetLibraryUnitSystem()
        {
            // With nothing loaded, SI is reported.
            if (m_BoltLibrary == null)
                return UNITSYSTEM.SI;
            else
                return m_BoltLibrary.Units;
        }

        void TreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared on every press, so a press outside a bolt row leaves no selection.
            m_SelectedBolt = null;

            if (!(e.Source is ExtendedGrid))
                return;

            // The press counts only when its source is an ExtendedGrid; the grid's parent item Tag
            // then decides. Only bolt rows carry a BoltModel.
            object tag = ((ExtendedTreeviewItem)((ExtendedGrid)e.Source).Parent).Tag;

            if (tag is BoltModel)
                m_SelectedBolt = (BoltModel)tag;
        }
    }
}
