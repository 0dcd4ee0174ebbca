/*
 * Shows one spectrum library file as an editable tree and writes changes straight back to that
 * file. OnEvent takes open, close, reinit, save, rename and update notices from the host
 * hierarchy; opening loads a SpectrumLibraryModel into m_Library, and RebuildTree lays out one row
 * per library setting plus, under the Dampings row, a block of rows for each damping with one row
 * per point index. The tree then calls InitTextBlock, InitTextBox, InitComboBox and InitButton to
 * fill each cell by row tag and column, and calls TextBoxChanged, ComboBoxChanged, ButtonClick and
 * InsertButtonClick when the user edits or clicks. The edit handlers change m_Library, save it to
 * m_FilePath and rebuild the tree when rows appear or vanish. m_IsRefreshing makes those handlers
 * ignore events fired while the tree is being built.
 */
namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SpectraPage.xaml
    /// </summary>
    public partial class SpectraPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// The field initializers, including m_Model, have already run by now; InitializeComponent
        /// then creates the controls declared in the markup, among them the TreeView that
        /// RebuildTree fills.
        /// </summary>
        public SpectraPage()
        {
            InitializeComponent();
        }

        #region Fields (7) 

        /// <summary>
        /// Host application set by SetApplication and used for every GetTranslated call. It must be
        /// set before a Save event arrives or before any tree cell is filled, since both
        /// dereference it without a check.
        /// </summary>
        private Obdanix.SDK.IObdanixApplication m_Application;
        /// <summary>
        /// The library being shown, or null when no file is open or the opened path did not exist.
        /// RebuildTree builds rows and attaches the cell handlers only inside its non-null branch,
        /// so those handlers are first wired once a library has been loaded.
        /// </summary>
        private Obdanix.MetaPiping.Core.SpectrumLibraryModel m_Library;
        /// <summary>
        /// Path received with the last Open event. It is stored even when no file exists there; in
        /// that case m_Library stays null and nothing is saved to it.
        /// </summary>
        private string m_FilePath;
        /// <summary>
        /// Starts as true so that any tree callback arriving before the first RebuildTree finishes
        /// is ignored by the change and click handlers.
        /// </summary>
        private bool m_IsRefreshing = true;
        /// <summary>
        /// Text colour for the column headings drawn in the Header and Reference rows.
        /// </summary>
        private System.Windows.Media.SolidColorBrush m_HeaderBrush = System.Windows.Media.Brushes.Blue;
        /// <summary>
        /// Background of the damping value text box in each Damping row.
        /// </summary>
        private System.Windows.Media.SolidColorBrush m_DampingBrush = System.Windows.Media.Brushes.Green;
        /// <summary>
        /// Taken from Main.AppState when the page is created. The page replaces its Units in
        /// InitComboBox and ComboBoxChanged and reads Units for tooltips, so any other code holding
        /// this same object sees those replacements.
        /// </summary>
        private Obdanix.MetaPiping.Core.Model m_Model = Obdanix.MetaPiping.Specification.Main.AppState;

        #endregion Fields 

        #region Methods (13) 

        // Public Methods (3) 

        public void SetApplication(Obdanix.SDK.IObdanixApplication aApplication)
        {
            // The library is dropped but the tree is not rebuilt here, so rows built earlier stay
            // on screen until the next Reinit, Open or Close event rebuilds it.
            m_Application = aApplication;
            m_Library = null;
        }

        public void TranslateAll()
        {

        }

        /// <summary>
        /// Returns the host's answer for the event; lResult stays true for every event type except
        /// Rename, and for any type not listed in the switch.
        /// </summary>
        public bool OnEvent(string aPath, Obdanix.Controls.HierarchyEventType aEventType)
        {
            bool lResult = true;

            switch(aEventType)
            {
                case Obdanix.Controls.HierarchyEventType.Reinit:
                {
                    // Reinit and Close both drop the library and rebuild, which leaves the tree
                    // empty because RebuildTree adds rows only for a non-null library.
                    m_Library = null;
                    RebuildTree();
                }
                break;

                case Obdanix.Controls.HierarchyEventType.Save:
                {
                    // Here aPath names a folder and the library file inside it is Spectra.cws; the
                    // separator is always a forward slash.
                    string lPath = aPath + "/" + "Spectra.cws";

                    // An existing file is never overwritten; the user only gets a translated
                    // message and nothing is written.
                    if (System.IO.File.Exists(lPath))
                    {
                        System.Windows.MessageBox.Show(m_Application.GetTranslated("ID_spectra_page_652"));
                    }
                    else
                    {
                        // A freshly constructed library model is written, not m_Library, and
                        // neither m_Library nor m_FilePath changes, so the page keeps showing
                        // whatever was open before.
                        Obdanix.MetaPiping.Core.SpectrumLibraryModel lModel = new Obdanix.MetaPiping.Core.SpectrumLibraryModel();

                        lModel.SaveToFile(lPath);
                    }
                }
                break;

                case Obdanix.Controls.HierarchyEventType.Close:
                {
                    m_Library = null;
                    RebuildTree();
                }
                break;

                case Obdanix.Controls.HierarchyEventType.Open:
                {
                    // The path is stored and the old library dropped before the existence check,
                    // so a missing file leaves m_Library null with m_FilePath pointing at the
                    // missing path.
                    m_FilePath = aPath;
                    m_Library = null;

                    if (System.IO.File.Exists(m_FilePath))
                    {
                        m_Library = new Obdanix.MetaPiping.Core.SpectrumLibraryModel();
                        m_Library.LoadFromFile(m_FilePath);
                    }

                    // The rebuild runs whether or not a file was loaded; with no file the tree
                    // ends up empty.
                    RebuildTree();
                }
                break;

                case Obdanix.Controls.HierarchyEventType.Rename:
                {
                    // Rename is allowed only when the path is not a directory. The mask isolates
                    // the Directory flag: attributes of Directory plus ReadOnly masked with
                    // Directory give Directory, so the result is false; a plain file's attributes
                    // mask to zero, so the result is true.
                    lResult = (System.IO.File.GetAttributes(aPath) & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory;
                }
                break;

                case Obdanix.Controls.HierarchyEventType.Update:
                {
                    lResult = true;
                }
                break;
            }

            return lResult;
        }

        // Private Methods (10) 

        private void RebuildTree()
        {
            // Set before any control is created so that value writes made while cells are filled
            // do not reach TextBoxChanged or ComboBoxChanged and get saved back.
            m_IsRefreshing = true;

            // Expansion state is captured before Clear removes the items and is reapplied by
            // RestoreExpands at the end, so the user's open and closed nodes survive every
            // rebuild.
            TreeView.MemorizeExpands();
            TreeView.Clear();

            if (m_Library != null)
            {
                Obdanix.Treeview.ExtendedTreeviewItem lTvName;
                Obdanix.Treeview.ExtendedTreeviewItem lTvUnits;
                Obdanix.Treeview.ExtendedTreeviewItem lTvHeader;
                Obdanix.Treeview.ExtendedTreeviewItem lTvDirections;
                Obdanix.Treeview.ExtendedTreeviewItem lTvSource;
                Obdanix.Treeview.ExtendedTreeviewItem lTvDampings;

                // These column sets are widened on every rebuild. RebuildTree runs after each
                // edit, add, delete, paste and type change, so the calls to Add run again each
                // time.
                TreeView.Columns1[0].Width = 150;

                TreeView.Columns1.Add(new Obdanix.Treeview.TreeviewColumn("", 240));
                TreeView.Columns1.Add(new Obdanix.Treeview.TreeviewColumn("", 20));

                TreeView.Columns2[0].Width = 150;

                TreeView.Columns2.Add(new Obdanix.Treeview.TreeviewColumn("", 20));

                TreeView.Columns3[0].Width = 150;

                TreeView.Columns3.Add(new Obdanix.Treeview.TreeviewColumn("", 80));
                TreeView.Columns3.Add(new Obdanix.Treeview.TreeviewColumn("", 80));
                TreeView.Columns3.Add(new Obdanix.Treeview.TreeviewColumn("", 80));

                TreeView.Columns4[0].Width = 150;

                TreeView.Columns4.Add(new Obdanix.Treeview.TreeviewColumn("", 260));
                TreeView.Columns4.Add(new Obdanix.Treeview.TreeviewColumn("", 260));
                TreeView.Columns4.Add(new Obdanix.Treeview.TreeviewColumn("", 240));

                TreeView.Columns5[0].Width = 150;

                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 110));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 110));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 20));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 20));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 110));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 110));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 20));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 20));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 110));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 110));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 20));
                TreeView.Columns5.Add(new Obdanix.Treeview.TreeviewColumn("", 20));

                TreeView.Columns6[0].Width = 150;

                TreeView.Columns6.Add(new Obdanix.Treeview.TreeviewColumn("", 240));

                // Every handler is removed before being added again. With ordinary delegate
                // events, removing a handler that is not attached does nothing, so each handler
                // ends up attached once no matter how many times the tree is rebuilt.
                TreeView.OnInitTextBlock -= new Obdanix.Treeview.ExtendedTreeview.InitTextBlockHandler(InitTextBlock);
                TreeView.OnInitTextBox -= new Obdanix.Treeview.ExtendedTreeview.InitTextBoxHandler(InitTextBox);
                TreeView.OnInitComboBox -= new Obdanix.Treeview.ExtendedTreeview.InitComboBoxHandler(InitComboBox);
                TreeView.OnInitButton -= new Obdanix.Treeview.ExtendedTreeview.InitButtonHandler(InitButton);
                TreeView.OnTextBoxChanged -= new Obdanix.Treeview.ExtendedTreeview.TextBoxChangedHandler(TextBoxChanged);
                TreeView.OnComboBoxChanged -= new Obdanix.Treeview.ExtendedTreeview.ComboBoxChangedHandler(ComboBoxChanged);
                TreeView.OnButtonClick -= new Obdanix.Treeview.ExtendedTreeview.ButtonClickHandler(ButtonClick);
                TreeView.OnInsertButtonClick -= new Obdanix.Treeview.ExtendedTreeview.InsertButtonClickHandler(InsertButtonClick);

                TreeView.OnInitTextBlock += new Obdanix.Treeview.ExtendedTreeview.InitTextBlockHandler(InitTextBlock);
                TreeView.OnInitTextBox += new Obdanix.Treeview.ExtendedTreeview.InitTextBoxHandler(InitTextBox);
                TreeView.OnInitComboBox += new Obdanix.Treeview.ExtendedTreeview.InitComboBoxHandler(InitComboBox);
                TreeView.OnInitButton += new Obdanix.Treeview.ExtendedTreeview.InitButtonHandler(InitButton);
                TreeView.OnTextBoxChanged += new Obdanix.Treeview.ExtendedTreeview.TextBoxChangedHandler(TextBoxChanged);
                TreeView.OnComboBoxChanged += new Obdanix.Treeview.ExtendedTreeview.ComboBoxChangedHandler(ComboBoxChanged);
                TreeView.OnButtonClick += new Obdanix.Treeview.ExtendedTreeview.ButtonClickHandler(ButtonClick);
                TreeView.OnInsertButtonClick += new Obdanix.Treeview.ExtendedTreeview.InsertButtonClickHandler(InsertButtonClick);

                // currentColumns chooses the column set that the next items are built against.
                // Name and Units use Columns1: a caption, an editor and a third cell.
                TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns1;
                lTvName = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Name", 0);
                {
                    lTvName.SetControlType(0, Obdanix.SDK.ControlType.Label);
                    lTvName.SetControlType(1, Obdanix.SDK.ControlType.Textbox);
                    lTvName.SetControlType(2, Obdanix.SDK.ControlType.Button);
                }
                TreeView.Items.Add(lTvName);

                lTvUnits = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Units", 0);
                {
                    lTvUnits.SetControlType(0, Obdanix.SDK.ControlType.Label);
                    lTvUnits.SetControlType(1, Obdanix.SDK.ControlType.Combobox);
                    lTvUnits.SetControlType(2, Obdanix.SDK.ControlType.Label);
                }
                TreeView.Items.Add(lTvUnits);

                // Header and Directions share Columns3 so that their four cells line up. The three
                // Directions text boxes sit under the three Header headings and hold DX, DY and
                // DZ.
                TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns3;
                lTvHeader = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Header", 0);
                {
                    lTvHeader.SetControlType(0, Obdanix.SDK.ControlType.Label);
                    lTvHeader.SetControlType(1, Obdanix.SDK.ControlType.Label);
                    lTvHeader.SetControlType(2, Obdanix.SDK.ControlType.Label);
                    lTvHeader.SetControlType(3, Obdanix.SDK.ControlType.Label);
                }
                TreeView.Items.Add(lTvHeader);

                lTvDirections = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Directions", 0);
                {
                    lTvDirections.SetControlType(0, Obdanix.SDK.ControlType.Label);
                    lTvDirections.SetControlType(1, Obdanix.SDK.ControlType.Textbox);
                    lTvDirections.SetControlType(2, Obdanix.SDK.ControlType.Textbox);
                    lTvDirections.SetControlType(3, Obdanix.SDK.ControlType.Textbox);
                }
                TreeView.Items.Add(lTvDirections);

                // Source goes back to the Columns1 layout: caption, type combo and a button cell.
                TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns1;
                lTvSource = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Source", 0);
                {
                    lTvSource.SetControlType(0, Obdanix.SDK.ControlType.Label);
                    lTvSource.SetControlType(1, Obdanix.SDK.ControlType.Combobox);
                    lTvSource.SetControlType(2, Obdanix.SDK.ControlType.Button);
                }
                TreeView.Items.Add(lTvSource);

                // The Dampings heading has only a caption and one button; ButtonClick treats that
                // button as adding a damping.
                TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns2;
                lTvDampings = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Dampings", 0);
                {
                    lTvDampings.SetControlType(0, Obdanix.SDK.ControlType.Label);
                    lTvDampings.SetControlType(1, Obdanix.SDK.ControlType.Button);
                }
                TreeView.Items.Add(lTvDampings);

                // For each damping this adds Damping, Label, Curves and Reference rows followed by
                // its point rows, all as level-1 children of the Dampings row in that order. Each
                // row's Tag holds the damping so the handlers can reach it from the row alone.
                foreach (Obdanix.MetaPiping.Core.SpectrumDamping lDamping in m_Library.Dampings)
                {
                    TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns1;
                    Obdanix.Treeview.ExtendedTreeviewItem lTvDamping = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Damping", 1);
                    {
                        lTvDamping.Tag = lDamping;
                        lTvDamping.SetControlType(0, Obdanix.SDK.ControlType.Label);
                        lTvDamping.SetControlType(1, Obdanix.SDK.ControlType.Textbox);
                        lTvDamping.SetControlType(2, Obdanix.SDK.ControlType.Button);
                        lTvDamping.SetControlType(3, Obdanix.SDK.ControlType.Button);
                    }
                    lTvDampings.Items.Add(lTvDamping);

                    // Columns6 gives the Label row a caption and one wide text box.
                    TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns6;
                    Obdanix.Treeview.ExtendedTreeviewItem lTvLabel = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Label", 1);
                    {
                        lTvLabel.Tag = lDamping;
                        lTvLabel.SetControlType(0, Obdanix.SDK.ControlType.Label);
                        lTvLabel.SetControlType(1, Obdanix.SDK.ControlType.Textbox);
                    }
                    lTvDampings.Items.Add(lTvLabel);

                    // Columns4 gives the Curves row three wide cells, one per curve, which
                    // InitTextBlock fills with curve type names.
                    TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns4;
                    Obdanix.Treeview.ExtendedTreeviewItem lTvCurves = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Curves", 1);
                    {
                        lTvCurves.Tag = lDamping;
                        lTvCurves.SetControlType(0, Obdanix.SDK.ControlType.Label);
                        lTvCurves.SetControlType(1, Obdanix.SDK.ControlType.Label);
                        lTvCurves.SetControlType(2, Obdanix.SDK.ControlType.Label);
                        lTvCurves.SetControlType(3, Obdanix.SDK.ControlType.Label);
                    }
                    lTvDampings.Items.Add(lTvCurves);

                    // Columns5 holds thirteen cells: a caption, then one group of four cells per
                    // curve. Curve k uses columns 1+4k and 2+4k for its headings and 3+4k and 4+4k
                    // for its add and paste buttons, so curve 1 uses 5 to 8 and curve 2 uses 9 to
                    // 12.
                    TreeView.currentColumns = Obdanix.Treeview.ColumnsIndex.Columns5;
                    Obdanix.Treeview.ExtendedTreeviewItem lTvReference = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Reference", 1);
                    {
                        lTvReference.Tag = lDamping;
                        lTvReference.SetControlType(0, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(1, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(2, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(3, Obdanix.SDK.ControlType.Button);
                        lTvReference.SetControlType(4, Obdanix.SDK.ControlType.Button);
                        lTvReference.SetControlType(5, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(6, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(7, Obdanix.SDK.ControlType.Button);
                        lTvReference.SetControlType(8, Obdanix.SDK.ControlType.Button);
                        lTvReference.SetControlType(9, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(10, Obdanix.SDK.ControlType.Label);
                        lTvReference.SetControlType(11, Obdanix.SDK.ControlType.Button);
                        lTvReference.SetControlType(12, Obdanix.SDK.ControlType.Button);
                    }
                    lTvDampings.Items.Add(lTvReference);

                    // One point row is needed for every index that exists in any curve. For curves
                    // holding 3, 5 and 2 points, lMaxPoints is 5, and rows 3 and 4 show values
                    // only for the second curve.
                    int lMaxPoints = 0;
                    foreach (Obdanix.MetaPiping.Core.SpectrumCurve lCurve in lDamping.Curves)
                    {
                        lMaxPoints = System.Math.Max(lMaxPoints, lCurve.Points.Count);
                    }

                    // currentColumns is still Columns5, so point rows line up with the Reference
                    // headings. Per curve k, column 1+4k is X, 2+4k is Y and 3+4k is a delete
                    // button; Tag2 carries the row's point index for the handlers.
                    for(int lIndex = 0; lIndex < lMaxPoints; ++lIndex)
                    {
                        Obdanix.Treeview.ExtendedTreeviewItem lTvPoint = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, "Point", 1);
                        {
                            // Marks the row as insertable; insert clicks on Point rows come to
                            // InsertButtonClick, which adds a point after this index.
                            lTvPoint.Insertable = true;
                            lTvPoint.Tag = lDamping;
                            lTvPoint.Tag2 = lIndex;
                            lTvPoint.SetControlType(0, Obdanix.SDK.ControlType.Label);
                            lTvPoint.SetControlType(1, Obdanix.SDK.ControlType.Textbox);
                            lTvPoint.SetControlType(2, Obdanix.SDK.ControlType.Textbox);
                            lTvPoint.SetControlType(3, Obdanix.SDK.ControlType.Button);
                            lTvPoint.SetControlType(4, Obdanix.SDK.ControlType.Label);
                            lTvPoint.SetControlType(5, Obdanix.SDK.ControlType.Textbox);
                            lTvPoint.SetControlType(6, Obdanix.SDK.ControlType.Textbox);
                            lTvPoint.SetControlType(7, Obdanix.SDK.ControlType.Button);
                            lTvPoint.SetControlType(8, Obdanix.SDK.ControlType.Label);
                            lTvPoint.SetControlType(9, Obdanix.SDK.ControlType.Textbox);
                            lTvPoint.SetControlType(10, Obdanix.SDK.ControlType.Textbox);
                            lTvPoint.SetControlType(11, Obdanix.SDK.ControlType.Button);
                        }
                        lTvDampings.Items.Add(lTvPoint);
                    }
                }
            }

            // The flag is cleared only after every row exists, so edits from here on are saved.
            TreeView.RestoreExpands();
            m_IsRefreshing = false;
        }

        /// <summary>
        /// Called by the tree for each label cell, with the row tag and the column index. A tag or
        /// column not handled here leaves that cell as the tree built it.
        /// </summary>
        private void InitTextBlock(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.TextBlock aText, string aTag, int aIndex)
        {
            switch(aTag)
            {
                case "Dampings" :
                {
                    aText.Text = m_Application.GetTranslated("ID_spectra_page_147");
                    aText.FontWeight = System.Windows.FontWeights.Bold;
                }
                break;

                case "Header" :
                {
                    switch(aIndex)
                    {
                        case 0 :
                        {
                            aText.Text = m_Application.GetTranslated("ID_spectra_page_132");
                            aText.FontWeight = System.Windows.FontWeights.Bold;
                        }
                        break;

                        case 1 :
                        {
                            aText.Foreground = m_HeaderBrush;
                            aText.Text = m_Application.GetTranslated("ID_spectra_page_157");
                            // The tooltip joins a translated text with the length unit label from
                            // m_Model.Units, so it follows whichever unit system was last put
                            // there, for example by InitComboBox for the Units row.
                            aText.ToolTip = m_Application.GetTranslated("ID_spectra_page_166") + " " + m_Model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Length);
                        }
                        break;

                        case 2 :
                        {
                            aText.Foreground = m_HeaderBrush;
                            aText.Text = m_Application.GetTranslated("ID_spectra_page_160");
                            aText.ToolTip = m_Application.GetTranslated("ID_spectra_page_166") + " " + m_Model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Length);
                        }
                        break;

                        case 3 :
                        {
                            aText.Foreground = m_HeaderBrush;
                            aText.Text = m_Application.GetTranslated("ID_spectra_page_163");
                            aText.ToolTip = m_Application.GetTranslated("ID_spectra_page_166") + " " + m_Model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Length);
                        }
                        break;
                    }
                }
                break;

                case "Name" :
                {
                    aText.Text = m_Application.GetTranslated("Name");
                    aText.FontWeight = System.Windows.FontWeights.Bold;
                }
                break;

                case "Source" :
                {
                    aText.Text = m_Application.GetTranslated("ID_spectra_page_137");
                    aText.FontWeight = System.Windows.FontWeights.Bold;
                }
                break;

                case "Curves" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;

                    switch(aIndex)
                    {
                        case 1 :
                        {
                            // Column 1 reads Curves[0] without a count check, so this row needs
                            // each damping to have at least one curve; columns 2 and 3 show a type
                            // only when a second or third curve exists.
                            aText.Text = lDamping.CurveTypeToString(lDamping.Curves[0].Type);
                        }
                        break;

                        case 2 :
                        {
                            if(lDamping.Curves.Count > 1)
                            {
                                aText.Text = lDamping.CurveTypeToString(lDamping.Curves[1].Type);
                            }
                        }
                        break;

                        case 3 :
                        {
                            if(lDamping.Curves.Count > 2)
                            {
                                aText.Text = lDamping.CurveTypeToString(lDamping.Curves[2].Type);
                            }
                        }
                        break;
                    }

                    // Bold is set for whatever column of the Curves row is being filled, including
                    // cells that got no text.
                    aText.FontWeight = System.Windows.FontWeights.Bold;
                }
                break;

                case "Damping" :
                {
                    aText.Text = m_Application.GetTranslated("ID_spectra_page_288");
                }
                break;

                case "Reference" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;

                    switch(aIndex)
                    {
                        case 1 :
                        {
                            // Columns 1 and 2 head the first curve's X and Y columns in the point
                            // rows below, with the acceleration unit from m_Model.Units as the Y
                            // tooltip; columns 5, 6 and 9, 10 do the same for the second and third
                            // curves.
                            aText.Foreground = m_HeaderBrush;
                            aText.Text = m_Application.GetTranslated("ID_spectra_page_352");
                            aText.ToolTip = "DataHeader";
                        }
                        break;

                        case 2 :
                        {
                            aText.Foreground = m_HeaderBrush;
                            aText.Text = m_Application.GetTranslated("ID_spectra_page_356");
                            aText.ToolTip = m_Model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Acceleration);
                        }
                        break;

                        case 5 :
                        {
                            // The colour is set even when the curve is missing, but the text is
                            // set only when it exists, so columns for absent curves stay blank.
                            aText.Foreground = m_HeaderBrush;

                            if(lDamping.Curves.Count > 1)
                            {
                                aText.Text = m_Application.GetTranslated("ID_spectra_page_352");
                                aText.ToolTip = "DataHeader";
                            }
                        }
                        break;

                        case 6 :
                        {
                            aText.Foreground = m_HeaderBrush;

                            if(lDamping.Curves.Count > 1)
                            {
                                aText.Text = m_Application.GetTranslated("ID_spectra_page_356");
                                aText.ToolTip = m_Model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Acceleration);
                            }
                        }
                        break;

                        case 9 :
                        {
                            aText.Foreground = m_HeaderBrush;

                            if(lDamping.Curves.Count > 2)
                            {
                                aText.Text = m_Application.GetTranslated("ID_spectra_page_352");
                                aText.ToolTip = "DataHeader";
                            }
                        }
                        break;

                        case 10 :
                        {
                            aText.Foreground = m_HeaderBrush;

                            if(lDamping.Curves.Count > 2)
                            {
                                aText.Text = m_Application.GetTranslated("ID_spectra_page_356");
                                aText.ToolTip = m_Model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Acceleration);
                            }
                        }
                        break;
                    }
                }
                break;

                case "Label" :
                {
                    aText.Text = m_Application.GetTranslated("ID_spectra_page_168");
                }
                break;

                case "Units" :
                {
                    // Only the caption column gets text here; the third Units cell is left
                    // unchanged.
                    if(aIndex == 0)
                    {
                        aText.Text = m_Application.GetTranslated("Units");
                        aText.FontWeight = System.Windows.FontWeights.Bold;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Called for each text box cell; fills it with the current value from the library, the
        /// row's damping or one point of one curve.
        /// </summary>
        private void InitTextBox(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.TextBox aText, string aTag, int aIndex)
        {
            if (aTag == "Name")
            {
                aText.Text = m_Library.Name;
            }
            else if(aTag == "Directions")
            {
                switch(aIndex)
                {
                    case 1 :
                    {
                        // ToString uses the current culture, as does the double.TryParse in
                        // TextBoxChanged, so a value shown here parses back to the same number
                        // when left unchanged.
                        aText.Text = m_Library.DX.ToString();
                    }
                    break;

                    case 2 :
                    {
                        aText.Text = m_Library.DY.ToString();
                    }
                    break;

                    case 3 :
                    {
                        aText.Text = m_Library.DZ.ToString();
                    }
                    break;
                }
            }
            else if(aTag == "Damping")
            {
                // The green background marks the damping value box; it is the only text box given
                // a colour here.
                aText.Background = m_DampingBrush;

                Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                aText.Text = lDamping.Value.ToString();
            }
            else if(aTag == "Label")
            {
                Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                aText.Text = lDamping.Label;
            }
            else if(aTag == "Point")
            {
                Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                // Tag2 holds the point index boxed as an int by RebuildTree, so the unboxing cast
                // matches it exactly.
                int lIndex = (int)aItem.Tag2;

                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = null;

                // Maps the column to its curve: 1 and 2 to the first, 5 and 6 to the second, 9 and
                // 10 to the third; the second and third are used only when that many curves exist.
                switch(aIndex)
                {
                    case 1 :
                    case 2 :
                    {
                        lCurve = lDamping.Curves[0];
                    }
                    break;

                    case 5 :
                    case 6 :
                    {
                        if(lDamping.Curves.Count > 1)
                        {
                            lCurve = lDamping.Curves[1];
                        }
                    }
                    break;

                    case 9 :
                    case 10 :
                    {
                        if(lDamping.Curves.Count > 2)
                        {
                            lCurve = lDamping.Curves[2];
                        }
                    }
                    break;

                    default :
                    {
                        // Any other column is not a value cell, so the box is left untouched.
                        return;
                    }
                }

                if(lCurve != null && lIndex < lCurve.Points.Count)
                {
                    // Columns 1, 5 and 9 hold X and the rest hold Y. For example, column 6 of row
                    // 2 shows Curves[1].Points[2].Y when the second curve has at least three
                    // points.
                    bool lIsX = aIndex == 1 || aIndex == 5 || aIndex == 9;

                    if(lIsX)
                    {
                        aText.Text = lCurve.Points[lIndex].X.ToString();
                    }
                    else
                    {
                        aText.Text = lCurve.Points[lIndex].Y.ToString();
                    }
                }
                else
                {
                    // Hidden, not Collapsed, keeps the cell's space so the remaining cells stay
                    // aligned under their headings when this curve is shorter than the longest
                    // one.
                    aText.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Called for each combo box cell; fills the Source combo with the spectrum types and the
        /// Units combo through CommonMethods.
        /// </summary>
        private void InitComboBox(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.ComboBox aCombo, string aTag, int aIndex)
        {
            // Cleared first so the combo holds exactly the entries added below, even if it had
            // entries before this call.
            aCombo.Items.Clear();

            if(aTag == "Source")
            {
                // Five entries, in the same order as the five SpectrumType values used here.
                aCombo.Items.Add(m_Library.SpectrumTypeToString(Obdanix.MetaPiping.Core.SpectrumType.SDRS));
                aCombo.Items.Add(m_Library.SpectrumTypeToString(Obdanix.MetaPiping.Core.SpectrumType.TimeSeries));
                aCombo.Items.Add(m_Library.SpectrumTypeToString(Obdanix.MetaPiping.Core.SpectrumType.GroundAcceleration));
                aCombo.Items.Add(m_Library.SpectrumTypeToString(Obdanix.MetaPiping.Core.SpectrumType.RRS));
                aCombo.Items.Add(m_Library.SpectrumTypeToString(Obdanix.MetaPiping.Core.SpectrumType.AbsoluteAcceleration));

                // The combo is filled in the same order as the SpectrumType values, so the enum
                // value doubles as the selected index. ComboBoxChanged relies on the same order
                // when it casts SelectedIndex back to the type.
                aCombo.SelectedIndex = (int)m_Library.Type;
            }
            else if(aTag == "Units")
            {
                CommonMethods.OnInitComboBox((int)m_Library.Units, aCombo, aTag, aIndex);

                // Any stored value other than SI is treated as User, so m_Model.Units is always
                // built for one of those two systems.
                Obdanix.MetaPiping.Core.UNITSYSTEM lUnits = m_Library.Units == Obdanix.MetaPiping.Core.UNITSYSTEM.SI ? Obdanix.MetaPiping.Core.UNITSYSTEM.SI : Obdanix.MetaPiping.Core.UNITSYSTEM.User;
                // The shared model's units are replaced while the tree is being filled, so
                // tooltips that read m_Model.Units after this call show the library's unit labels.
                m_Model.Units = new Obdanix.MetaPiping.Core.Units(lUnits);

                // The unit combo is always disabled here, so ComboBoxChanged's Units branch only
                // runs if the combo is enabled elsewhere.
                aCombo.IsEnabled = false;
            }
        }

        /// <summary>
        /// Called for each button cell; gives the button a 16 by 16 image chosen by row tag and
        /// column, or leaves it without content when the column has nothing to act on.
        /// </summary>
        private void InitButton(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.Button aButton, string aTag, int aIndex)
        {
            switch(aTag)
            {
                case "Dampings" :
                {
                    // The image read into add is the same one used for the add buttons in the
                    // Reference rows; ButtonClick answers this button by appending a damping.
                    System.Windows.Media.Imaging.BitmapImage add = new System.Windows.Media.Imaging.BitmapImage();
                    {
                        add.BeginInit();
                        add.UriSource = new System.Uri("Resources/AddLight.1394.normal.ico", System.UriKind.Relative);
                        add.EndInit();
                    }

                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    {
                        image.Width = 16;
                        image.Height = 16;
                        image.Source = add;

                        aButton.Content = image;
                    }
                }
                break;

                case "Reference" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;

                    bool lAdd = false;
                    bool lPaste = false;

                    // Columns 3, 7 and 11 are add buttons and 4, 8 and 12 paste buttons for the
                    // first, second and third curve. A button for a missing curve gets no image;
                    // with two curves, columns 11 and 12 stay empty.
                    switch(aIndex)
                    {
                        case 3 :
                        {
                            lAdd = true;
                        }
                        break;

                        case 4 :
                        {
                            lPaste = true;
                        }
                        break;

                        case 7 :
                        {
                            lAdd = lDamping.Curves.Count > 1;
                        }
                        break;

                        case 8 :
                        {
                            lPaste = lDamping.Curves.Count > 1;
                        }
                        break;

                        case 11 :
                        {
                            lAdd = lDamping.Curves.Count > 2;
                        }
                        break;

                        case 12 :
                        {
                            lPaste = lDamping.Curves.Count > 2;
                        }
                        break;
                    }

                    if(lAdd)
                    {
                        System.Windows.Media.Imaging.BitmapImage add = new System.Windows.Media.Imaging.BitmapImage();
                        {
                            add.BeginInit();
                            add.UriSource = new System.Uri("Resources/AddLight.1394.normal.ico", System.UriKind.Relative);
                            add.EndInit();
                        }

                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        {
                            image.Width = 16;
                            image.Height = 16;
                            image.Source = add;

                            aButton.Content = image;
                        }
                    }
                    else if(lPaste)
                    {
                        System.Windows.Media.Imaging.BitmapImage paste = new System.Windows.Media.Imaging.BitmapImage();
                        {
                            paste.BeginInit();
                            paste.UriSource = new System.Uri("Resources/PasteLight.2096.normal.ico", System.UriKind.Relative);
                            paste.EndInit();
                        }

                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        {
                            image.Width = 16;
                            image.Height = 16;
                            image.Source = paste;

                            aButton.Content = image;
                            // Only the paste button gets a tooltip; it is the literal word, not a
                            // translated text.
                            aButton.ToolTip = "Paste";
                        }
                    }
                }
                break;

                case "Damping" :
                {
                    // Column 2 gets the image held in delete and column 3 the one held in draw;
                    // ButtonClick answers them by removing the damping and by opening its spectrum
                    // window.
                    switch(aIndex)
                    {
                        case 2 :
                        {
                            System.Windows.Media.Imaging.BitmapImage delete = new System.Windows.Media.Imaging.BitmapImage();
                            {
                                delete.BeginInit();
                                delete.UriSource = new System.Uri("Resources/Image.2092.normal.ico", System.UriKind.Relative);
                                delete.EndInit();
                            }

                            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                            {
                                image.Width = 16;
                                image.Height = 16;
                                image.Source = delete;

                                aButton.Content = image;
                            }
                        }
                        break;

                        case 3 :
                        {
                            System.Windows.Media.Imaging.BitmapImage draw = new System.Windows.Media.Imaging.BitmapImage();
                            {
                                draw.BeginInit();
                                draw.UriSource = new System.Uri("Resources/GraphicsIcon.3624.normal.ico", System.UriKind.Relative);
                                draw.EndInit();
                            }

                            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                            {
                                image.Width = 16;
                                image.Height = 16;
                                image.Source = draw;

                                aButton.Content = image;
                            }
                        }
                        break;
                    }
                }
                break;

                case "Point" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                    int lIndex = (int)aItem.Tag2;

                    Obdanix.MetaPiping.Core.SpectrumCurve lCurve = null;

                    // Only each curve's button column, 3, 7 or 11, can pick a curve; other columns
                    // leave lCurve null and the button empty.
                    switch(aIndex)
                    {
                        case 3 :
                        {
                            lCurve = lDamping.Curves[0];
                        }
                        break;

                        case 7 :
                        {
                            if(lDamping.Curves.Count > 1)
                            {
                                lCurve = lDamping.Curves[1];
                            }
                        }
                        break;

                        case 11 :
                        {
                            if(lDamping.Curves.Count > 2)
                            {
                                lCurve = lDamping.Curves[2];
                            }
                        }
                        break;
                    }

                    // The same test as in InitTextBox: the button gets an image only where this
                    // row has a point in that curve, so the button next to a hidden value box
                    // stays empty.
                    if(lCurve != null && lIndex < lCurve.Points.Count)
                    {
                        System.Windows.Media.Imaging.BitmapImage delete = new System.Windows.Media.Imaging.BitmapImage();
                        {
                            delete.BeginInit();
                            delete.UriSource = new System.Uri("Resources/Image.2092.normal.ico", System.UriKind.Relative);
                            delete.EndInit();
                        }

                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        {
                            image.Width = 16;
                            image.Height = 16;
                            image.Source = delete;

                            aButton.Content = image;
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Writes an edited text back into the library and saves; it does not rebuild, so the text
        /// box keeps exactly what the user typed.
        /// </summary>
        private void TextBoxChanged(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.TextBox aText, string aTag, int aIndex)
        {
            // Values written while RebuildTree fills the boxes would otherwise be saved back as
            // edits.
            if(m_IsRefreshing)
            {
                return;
            }

            switch(aTag)
            {
                case "Name" :
                {
                    m_Library.Name = aText.Text;
                    // Every accepted edit saves the whole library to m_FilePath at once; there
                    // is no separate save step for page edits.
                    m_Library.SaveToFile(m_FilePath);
                }
                break;

                case "Directions" :
                {
                    // Text that does not parse in the current culture is stored as 0. For example,
                    // typing "abc" saves 0 while the box still shows "abc" until the next rebuild.
                    double lValue = 0;

                    if(double.TryParse(aText.Text, out double lOutput))
                    {
                        lValue = lOutput;
                    }
                    else
                    {
                        lValue = 0;
                    }

                    // Only columns 1 to 3 map to DX, DY and DZ; any other column changes and saves
                    // nothing.
                    switch(aIndex)
                    {
                        case 1 :
                        {
                            m_Library.DX = lValue;
                            m_Library.SaveToFile(m_FilePath);
                        }
                        break;

                        case 2 :
                        {
                            m_Library.DY = lValue;
                            m_Library.SaveToFile(m_FilePath);
                        }
                        break;

                        case 3 :
                        {
                            m_Library.DZ = lValue;
                            m_Library.SaveToFile(m_FilePath);
                        }
                        break;
                    }
                }
                break;

                case "Damping" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;

                    double lValue = 0;

                    if(double.TryParse(aText.Text, out double lOutput))
                    {
                        lValue = lOutput;
                    }
                    else
                    {
                        lValue = 0;
                    }

                    // The parsed damping value goes into the row's damping object, which is part
                    // of m_Library.Dampings, so saving the library writes it out.
                    lDamping.Value = lValue;
                    m_Library.SaveToFile(m_FilePath);
                }
                break;

                case "Label" :
                {
                    ((Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag).Label = aText.Text;
                    // The label is assigned through the row's Tag, the damping this row was built
                    // for.
                    m_Library.SaveToFile(m_FilePath);
                }
                break;

                case "Point" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                    int lIndex = (int)aItem.Tag2;

                    double lValue = 0;

                    if(double.TryParse(aText.Text, out double lOutput))
                    {
                        lValue = lOutput;
                    }
                    else
                    {
                        lValue = 0;
                    }

                    // Uses the same column map as InitTextBox. The indexing has no count checks,
                    // so edits arrive only from boxes that InitTextBox left visible, which exist
                    // only for points that are there.
                    switch(aIndex)
                    {
                        case 1 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[0];
                            // System.Windows.Point is a value type, so the indexer returns a copy;
                            // the copy is changed and then stored back, since changing the copy
                            // alone would leave the curve unchanged.
                            System.Windows.Point lPoint = lCurve.Points[lIndex];

                            lPoint.X = lValue;
                            lCurve.Points[lIndex] = lPoint;
                        }
                        break;

                        case 2 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[0];
                            System.Windows.Point lPoint = lCurve.Points[lIndex];

                            lPoint.Y = lValue;
                            lCurve.Points[lIndex] = lPoint;
                        }
                        break;

                        case 5 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[1];
                            System.Windows.Point lPoint = lCurve.Points[lIndex];

                            lPoint.X = lValue;
                            lCurve.Points[lIndex] = lPoint;
                        }
                        break;

                        case 6 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[1];
                            System.Windows.Point lPoint = lCurve.Points[lIndex];

                            lPoint.Y = lValue;
                            lCurve.Points[lIndex] = lPoint;
                        }
                        break;

                        case 9 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[2];
                            System.Windows.Point lPoint = lCurve.Points[lIndex];

                            lPoint.X = lValue;
                            lCurve.Points[lIndex] = lPoint;
                        }
                        break;

                        case 10 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[2];
                            System.Windows.Point lPoint = lCurve.Points[lIndex];

                            lPoint.Y = lValue;
                            lCurve.Points[lIndex] = lPoint;
                        }
                        break;
                    }

                    // The library is saved after any Point edit, even when the column matched none
                    // of the cases.
                    m_Library.SaveToFile(m_FilePath);
                }
                break;
            }
        }

        /// <summary>
        /// Applies combo changes. Source changes the library's spectrum type; Units changes the
        /// unit system only after the user confirms.
        /// </summary>
        private void ComboBoxChanged(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.ComboBox aCombo, string aTag, int aIndex)
        {
            if(m_IsRefreshing)
            {
                return;
            }

            if(aTag == "Source")
            {
                m_Library.Type = (Obdanix.MetaPiping.Core.SpectrumType)aCombo.SelectedIndex;
                m_Library.SaveToFile(m_FilePath);

                // Rebuilt so every cell is filled again from the library with its new type.
                RebuildTree();
            }
            else if(aTag == "Units")
            {
                // Index 0 means SI and any other index means User, matching how InitComboBox maps
                // the stored value.
                Obdanix.MetaPiping.Core.UNITSYSTEM lUser = aCombo.SelectedIndex == 0 ? Obdanix.MetaPiping.Core.UNITSYSTEM.SI : Obdanix.MetaPiping.Core.UNITSYSTEM.User;

                // Picking the system the library already has does nothing, so no prompt is shown.
                if(lUser != m_Library.Units)
                {
                    // A Yes/No question with an exclamation icon; the strings are passed to the
                    // message box as written, without GetTranslated.
                    if(System.Windows.MessageBox.Show("ID_word_472644436_ID_428144320_ID_557716732_ID_428144320", "ID_word_37136720_ID_428144320", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
                    {
                        m_Library.Units = lUser;
                        m_Library.SaveToFile(m_FilePath);

                        // The shared model's units are rebuilt from the value just stored, using
                        // the same SI-or-User rule as InitComboBox, before the rebuild redraws the
                        // unit tooltips.
                        Obdanix.MetaPiping.Core.UNITSYSTEM lUnits = m_Library.Units == Obdanix.MetaPiping.Core.UNITSYSTEM.SI ? Obdanix.MetaPiping.Core.UNITSYSTEM.SI : Obdanix.MetaPiping.Core.UNITSYSTEM.User;
                        m_Model.Units = new Obdanix.MetaPiping.Core.Units(lUnits);

                        RebuildTree();
                    }
                    else
                    {
                        // On No the selection is put back to match the library, 1 for any non-SI
                        // system and 0 for SI. If that selection change comes back to this
                        // handler, the chosen system now equals the library's, so no second prompt
                        // appears.
                        aCombo.SelectedIndex = m_Library.Units != Obdanix.MetaPiping.Core.UNITSYSTEM.SI ? 1 : 0;
                    }
                }
            }
        }

        /// <summary>
        /// Handles button clicks by row tag and column: adding or removing dampings, opening the
        /// spectrum window, adding or pasting curve points, and deleting a point.
        /// </summary>
        private void ButtonClick(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.Button aButton, string aTag, int aIndex)
        {
            if(m_IsRefreshing)
            {
                return;
            }

            switch(aTag)
            {
                case "Dampings" :
                {
                    // The new damping is built from the library's current Type and appended after
                    // the existing dampings; the rebuild then shows its rows at the end.
                    m_Library.Dampings.Add(new Obdanix.MetaPiping.Core.SpectrumDamping(m_Library.Type));

                    m_Library.SaveToFile(m_FilePath);
                    RebuildTree();
                }
                break;

                case "Damping" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;

                    if(aIndex == 2)
                    {
                        // Removal happens only when the user answers Yes; on No nothing changes
                        // and nothing is saved.
                        if(System.Windows.MessageBox.Show("ID_Validation6", "ID_word_37136720_ID_428144320", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
                        {
                            m_Library.Dampings.Remove(lDamping);

                            m_Library.SaveToFile(m_FilePath);
                            RebuildTree();
                        }
                    }
                    else if(aIndex == 3)
                    {
                        // The window opens modally on this damping; nothing is saved or rebuilt
                        // after it closes.
                        ShowSpectrumWindow lWindow = new ShowSpectrumWindow(lDamping);
                        lWindow.ShowDialog();
                    }
                }
                break;

                case "Reference" :
                {
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;

                    switch(aIndex)
                    {
                        case 3 :
                        {
                            Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[0];
                            // A default Point, (0, 0), is appended to the first curve; the rebuild
                            // adds a point row if this curve is now the longest.
                            lCurve.Points.Add(new System.Windows.Point());

                            m_Library.SaveToFile(m_FilePath);
                            RebuildTree();
                        }
                        break;

                        case 4 :
                        {
                            // Pasting needs text on the clipboard; otherwise the click changes
                            // nothing. PasteCurve replaces all points of the curve.
                            if(System.Windows.Clipboard.ContainsText())
                            {
                                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[0];
                                PasteCurve(lCurve);

                                m_Library.SaveToFile(m_FilePath);
                                RebuildTree();
                            }
                        }
                        break;

                        case 7 :
                        {
                            // Buttons for the second and third curve act only when the damping has
                            // that many curves, matching InitButton, which leaves such buttons
                            // without an image.
                            if(lDamping.Curves.Count > 1)
                            {
                                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[1];
                                lCurve.Points.Add(new System.Windows.Point());

                                m_Library.SaveToFile(m_FilePath);
                                RebuildTree();
                            }
                        }
                        break;

                        case 8 :
                        {
                            if(lDamping.Curves.Count > 1 && System.Windows.Clipboard.ContainsText())
                            {
                                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[1];
                                PasteCurve(lCurve);

                                m_Library.SaveToFile(m_FilePath);
                                RebuildTree();
                            }
                        }
                        break;

                        case 11 :
                        {
                            if(lDamping.Curves.Count > 2)
                            {
                                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[2];
                                lCurve.Points.Add(new System.Windows.Point());

                                m_Library.SaveToFile(m_FilePath);
                                RebuildTree();
                            }
                        }
                        break;

                        case 12 :
                        {
                            if(lDamping.Curves.Count > 2 && System.Windows.Clipboard.ContainsText())
                            {
                                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = lDamping.Curves[2];
                                PasteCurve(lCurve);

                                m_Library.SaveToFile(m_FilePath);
                                RebuildTree();
                            }
                        }
                        break;
                    }
                }
                break;

                case "Point" :
                {
                    // Deletes the point of this row from the curve whose button column was
                    // clicked: 3 for the first curve, 7 for the second and 11 for the third.
                    Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                    int lIndex = (int)aItem.Tag2;

                    Obdanix.MetaPiping.Core.SpectrumCurve lCurve = null;

                    switch(aIndex)
                    {
                        case 3 :
                        {
                            lCurve = lDamping.Curves[0];
                        }
                        break;

                        case 7 :
                        {
                            if(lDamping.Curves.Count > 1)
                            {
                                lCurve = lDamping.Curves[1];
                            }
                        }
                        break;

                        case 11 :
                        {
                            if(lDamping.Curves.Count > 2)
                            {
                                lCurve = lDamping.Curves[2];
                            }
                        }
                        break;
                    }

                    if(lCurve != null && lIndex < lCurve.Points.Count)
                    {
                        // RemoveAt moves every later point down one index; the rebuild renumbers
                        // Tag2 on the rows so they match again.
                        lCurve.Points.RemoveAt(lIndex);

                        m_Library.SaveToFile(m_FilePath);
                        RebuildTree();
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Adds a default point right after this row's point in the chosen curve, then saves and
        /// rebuilds.
        /// </summary>
        private void InsertButtonClick(Obdanix.Treeview.ExtendedTreeviewItem aItem, System.Windows.Controls.Button aButton, string aTag, int aColumnIndex)
        {
            if(m_IsRefreshing)
            {
                return;
            }

            if(aTag == "Point")
            {
                Obdanix.MetaPiping.Core.SpectrumDamping lDamping = (Obdanix.MetaPiping.Core.SpectrumDamping)aItem.Tag;
                int lIndex = (int)aItem.Tag2;
                // The column is read from the button's FontSize cast to int and compared with the
                // button columns 3, 7 and 11, one per curve.
                int lColumn = (int)aButton.FontSize;

                Obdanix.MetaPiping.Core.SpectrumCurve lCurve = null;

                switch(lColumn)
                {
                    case 3 :
                    {
                        lCurve = lDamping.Curves[0];
                    }
                    break;

                    case 7 :
                    {
                        if(lDamping.Curves.Count > 1)
                        {
                            lCurve = lDamping.Curves[1];
                        }
                    }
                    break;

                    case 11 :
                    {
                        if(lDamping.Curves.Count > 2)
                        {
                            lCurve = lDamping.Curves[2];
                        }
                    }
                    break;
                }

                // Inserting at lIndex + 1 places the new point after this row's point: on row 2 of
                // a five-point curve it becomes index 3 and the old points 3 and 4 move to 4 and
                // 5.
                if(lCurve != null && lIndex < lCurve.Points.Count)
                {
                    lCurve.Points.Insert(lIndex + 1, new System.Windows.Point());
                }

                // Saving and rebuilding run even when no curve matched or the row had no point in
                // that curve.
                m_Library.SaveToFile(m_FilePath);
                RebuildTree();
            }
        }

        /// <summary>
        /// Replaces all points of aCurve with pairs read from the clipboard text, one point per
        /// non-empty line.
        /// </summary>
        private void PasteCurve(Obdanix.MetaPiping.Core.SpectrumCurve aCurve)
        {
            // The existing points are dropped first, so the curve holds only what this paste
            // produces, which is nothing if every line turns out empty.
            aCurve.Points.Clear();

            string lText = System.Windows.Clipboard.GetText();
            // Lines are split on Environment.NewLine or a bare "\n", and empty entries are
            // dropped, so blank lines and a trailing line break add no points.
            string[] lElements = lText.Split(new string[] { System.Environment.NewLine, "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int lIndex = 0; lIndex < lElements.Length; ++lIndex)
            {
                // Columns are split on tabs. For example, "0.1\t2.5" gives the point (0.1, 2.5),
                // and a third column, if present, is ignored.
                string[] lColumns = lElements[lIndex].Split('\t');

                if (lColumns.Length >= 2)
                {
                    double    lX, lY;

                    // A field that fails to parse in the current culture gives 0 through TryParse,
                    // so a line such as "abc\t1" still adds the point (0, 1).
                    double.TryParse(lColumns[0], out lX);
                    double.TryParse(lColumns[1], out lY);

                    aCurve.Points.Add(new System.Windows.Point(lX, lY));
                }
                else if(lColumns.Length == 1)
                {
                    // A line without a tab gives X only, with Y set to 0; "0.5" becomes (0.5, 0).
                    double lX;

                    double.TryParse(lColumns[0], out lX);
                    aCurve.Points.Add(new System.Windows.Point(lX, 0));
                }
            }
        }

        #endregion Methods 
    }
}
