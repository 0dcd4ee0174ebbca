/*
 * Drives a WPF side panel that creates, inserts, modifies and removes bellows on a piping model.
 * The constructor places a set of sub-pages in frames and records the designed frame heights. The
 * host then injects the application and the selection, draw, layer and specification controllers,
 * and this page passes each one on to the sub-pages that use it. InitializePage marks the panel
 * active and calls SelectionChanged, which rebuilds the form from the single selected node or
 * bellow and hides or restores frames by changing their heights. Edits become AddBellowCommand,
 * InsertBellowCommand, ModifyBellowCommand or RemoveElementCommand objects handed to the
 * CommandController, after which the selection is cleared and plugins are notified.
 */
namespace Obdanix.MetaPiping.Pages {
    public partial class BellowPage : System.Windows.Controls.Page, Obdanix.MetaPiping.Conception.IObdanixLeftPage {

        /// <summary>
        /// Each sub-page is created and navigated into its frame once. OrientationPage and
        /// InsertionPage receive AddBellow and InsertBellow as callbacks, so the actual creation of
        /// a bellow is triggered from those pages' own controls.
        /// </summary>
        public BellowPage(Obdanix.MetaPiping.Core.CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            // The title page starts with empty title and description; TranslateAll fills them once
            // an application is set.
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            m_LocalXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(m_LocalXPage);
            m_SectionPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(m_SectionPage);
            m_OrientationPage = new OrientationPage(AddBellow);
            OrientationFrame.NavigationService.Navigate(m_OrientationPage);
            m_InsertionPage = new InsertionPage(InsertBellow);
            InsertionFrame.NavigationService.Navigate(m_InsertionPage);
            m_EffectivePropertiesPage = new EffectivePropertiesPage();
            // EffectivePropertiesPage is handed its host frame before it is navigated into it.
            m_EffectivePropertiesPage.SetFrame(Class1Frame);
            Class1Frame.NavigationService.Navigate(m_EffectivePropertiesPage);
            m_NextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodePage);
            m_LabelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_LabelPage);
            // These heights are the layout values from the page markup. Later code hides a frame
            // by setting its height to 0 and shows it by restoring the saved value, so they must
            // be read here, before any method zeroes them.
            m_OrientationFrameHeight = OrientationFrame.Height;
            m_InsertionFrameHeight = InsertionFrame.Height;
            m_LocalXFrameHeight = LocalXFrame.Height;
            m_SectionFrameHeight = SectionFrame.Height;
            m_NextNodeFrameHeight = NextNodeFrame.Height;
        }

        /// <summary>
        /// Null until SetApplication runs. TranslateAll uses it without a check, while
        /// SelectionChanged checks it before writing the message text.
        /// </summary>
        private Obdanix.SDK.IObdanixApplication m_Application;
        private Obdanix.MetaPiping.Core.CommandController m_CommandController;
        private Obdanix.MetaPiping.Draw.DrawController m_DrawController;
        private Obdanix.MetaPiping.Selection.SelectionController m_SelectionController;
        private Obdanix.MetaPiping.Layers.LayerController m_LayerController;
        private Obdanix.MetaPiping.Specification.SpecController m_SpecController;
        private Obdanix.MetaPiping.Pages.TitlePage m_TitlePage;
        private Obdanix.MetaPiping.Pages.MessagePage m_MessagePage;
        private Obdanix.MetaPiping.Pages.LocalXPage m_LocalXPage;
        private Obdanix.MetaPiping.Pages.SectionPage m_SectionPage;
        private Obdanix.MetaPiping.Pages.OrientationPage m_OrientationPage;
        private Obdanix.MetaPiping.Pages.InsertionPage m_InsertionPage;
        private Obdanix.MetaPiping.Pages.EffectivePropertiesPage m_EffectivePropertiesPage;
        private Obdanix.MetaPiping.Pages.NextNodePage m_NextNodePage;
        private Obdanix.MetaPiping.Pages.LabelPage m_LabelPage;
        /// <summary>
        /// Coordinates of the selected node. They are reset to the origin on every selection change
        /// and used as the arrow end point in DrawOverlay.
        /// </summary>
        private devDept.Geometry.Point3D m_Position = new devDept.Geometry.Point3D();
        /// <summary>
        /// Filled by ModelHelper.CalculateDirection for the selected node. Create_Click scales it
        /// by the entered length to get the new bellow's offset; for example, (0,0,1) with length
        /// 0.3 gives (0,0,0.3).
        /// </summary>
        private System.Windows.Media.Media3D.Vector3D m_Direction;
        /// <summary>
        /// True while the insert check box is on. DrawOverlay draws the direction arrow only in
        /// this mode, and FinalizePage redraws the scene if it was on.
        /// </summary>
        private bool m_InsertMode;
        /// <summary>
        /// Designed heights of the collapsible frames, captured in the constructor and restored
        /// whenever a frame is shown again.
        /// </summary>
        private double m_OrientationFrameHeight;
        private double m_InsertionFrameHeight;
        private double m_LocalXFrameHeight;
        private double m_SectionFrameHeight;
        private double m_NextNodeFrameHeight;
        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage. While it is false, SelectionChanged,
        /// DrawOverlay and MouseDownWithSelection do nothing.
        /// </summary>
        private bool m_IsActive;
        /// <summary>
        /// Non-null only after SelectionChanged has found exactly one node selected.
        /// ChkInsert_Click ignores clicks while it is null.
        /// </summary>
        private Obdanix.MetaPiping.Core.Node m_SelectedNode;

        /// <summary>
        /// Passes the application on to the sub-pages that translate or draw with it. The title,
        /// message and label pages do not receive it.
        /// </summary>
        public void SetApplication(Obdanix.SDK.IObdanixApplication application) {
            m_Application = application;
            m_LocalXPage.SetApplication(application);
            m_SectionPage.SetApplication(application);
            m_OrientationPage.SetApplication(application);
            m_InsertionPage.SetApplication(application);
            m_EffectivePropertiesPage.SetApplication(application);
            m_NextNodePage.SetApplication(application);
        }

        /// <summary>
        /// InitializePage and SelectionChanged return early while this controller is null. Every
        /// other method reads its selectedList and model directly, so it must be set before the
        /// panel is used.
        /// </summary>
        public void SetSelectionController(Obdanix.MetaPiping.Selection.SelectionController aSelectionController) {
            m_SelectionController = aSelectionController;
            m_OrientationPage.SetSelectionController(m_SelectionController);
            m_SectionPage.SetSelectionController(m_SelectionController);
            m_EffectivePropertiesPage.SetSelectionController(m_SelectionController);
        }

        /// <summary>
        /// SelectionChanged, FinalizePage and SetInsertMode call InvalidateScene on this controller
        /// without a null check, so it has to be set before the panel is activated.
        /// </summary>
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController) {
            m_DrawController = aDrawController;
            m_OrientationPage.SetDrawController(aDrawController);
            m_InsertionPage.SetDrawController(aDrawController);
            m_LocalXPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Read only when a bellow is added, created or inserted, to tag the new piping with the
        /// current layer.
        /// </summary>
        public void SetLayerController(Obdanix.MetaPiping.Layers.LayerController aLayerController) => m_LayerController = aLayerController;

        /// <summary>
        /// The spec controller provides the shared currentPipingValues that every add and insert
        /// path fills and checks. SectionPage also receives it.
        /// </summary>
        public void SetSpecificationController(Obdanix.MetaPiping.Specification.SpecController aSpecController) {
            m_SpecController = aSpecController;
            m_SectionPage.SetSpecificationController(aSpecController);
        }
        
        /// <summary>
        /// Returns at once when ParamsDatabaseConfig.InvokeReponse(304) is true. Otherwise it sets
        /// the title, description and message texts from HiddenString keys, then translates every
        /// sub-page.
        /// </summary>
        public void TranslateAll() {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(304)) {
                return;
            }
            m_TitlePage.Title.Text = m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(376));
            m_TitlePage.Description.Text = m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(380));
            m_MessagePage.Message.Text = m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(372));
            m_LocalXPage.TranslateAll();
            m_SectionPage.TranslateAll();
            m_OrientationPage.TranslateAll();
            m_InsertionPage.TranslateAll();
            m_EffectivePropertiesPage.TranslateAll();
            m_NextNodePage.TranslateAll();
            m_LabelPage.TranslateAll();
            // The type list is rebuilt from scratch with five entries. Item i stands for bellow
            // type i+1 everywhere in this class, so index 2 is type 3. Clearing the items drops
            // any current selection, so the box shows nothing until SelectionChanged or
            // DatabaseSelected sets an index.
            BellowType.Items.Clear();
            BellowType.Items.Add(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(384)));
            BellowType.Items.Add(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(388)));
            BellowType.Items.Add(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(392)));
            BellowType.Items.Add(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(396)));
            BellowType.Items.Add(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(400)));
        }

        /// <summary>
        /// Without a selection controller the panel stays inactive and the method returns.
        /// Sub-pages are initialised before SelectionChanged runs, so that call fills a form whose
        /// sub-pages are already prepared.
        /// </summary>
        public void InitializePage() {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(308)) {
                return;
            }
            if (m_SelectionController == null) {
                return;
            }
            m_IsActive = true;
            m_SectionPage.InitializePage(0);
            m_EffectivePropertiesPage.InitializePage();
            m_NextNodePage.InitializePage();
            m_LabelPage.InitializePage();
            SelectionChanged();

            // ShowOnDisabled keeps each unit tooltip visible even while its box is disabled. This
            // matters for Length, which SelectionChanged and SetInsertMode disable in several
            // cases.
            Length.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
            Length.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Length);

            SA.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
            SA.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.TranslationStiffness);

            SL.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
            SL.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.TranslationStiffness);

            SB.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
            SB.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.RotationStiffness);

            ST.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
            ST.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.RotationStiffness);

            Mass.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true);
            Mass.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Mass);

            A.SetValue(System.Windows.Controls.ToolTipService.ShowOnDisabledProperty, true); 
            A.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Area);
        }

        /// <summary>
        /// m_IsActive is cleared first, so the InvalidateScene call below redraws without this
        /// panel's overlays, which removes the insert arrow. The scene is redrawn only when insert
        /// mode was on.
        /// </summary>
        public void FinalizePage() {
            m_IsActive = false;
            if (m_InsertMode) {
                m_InsertMode = false;
                m_DrawController.InvalidateScene(false);
            }
            m_LabelPage.FinalizePage();
            m_NextNodePage.FinalizePage();
            m_SectionPage.FinalizePage();
            m_OrientationPage.FinalizePage();
            m_InsertionPage.FinalizePage();
            m_EffectivePropertiesPage.FinalizePage();
        }
        
        /// <summary>
        /// Rebuilds the whole form from the current selection. It returns early when
        /// InvokeReponse(312) is true, when there is no selection controller, or when the panel is
        /// inactive.
        /// </summary>
        public void SelectionChanged() {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(312)) {
                return;
            }
            if (m_SelectionController == null) {
                return;
            }
            if (!m_IsActive) {
                return;
            }
            // All per-selection state is reset first, so each branch below starts from a blank
            // form with the section and next-node frames collapsed.
            m_SelectedNode = null;
            m_InsertMode = false;
            m_Position.X = 0;
            m_Position.Y = 0;
            m_Position.Z = 0;
            m_Direction.X = 0;
            m_Direction.Y = 0;
            m_Direction.Z = 0;
            // ButtonFrame is forced visible at height 55 here. Only the two-element node branch
            // hides it again, and SetInsertMode reads that visibility to choose between the Create
            // button and the insertion frame.
            ButtonFrame.Height = 0;
            SectionFrame.Height = 0;
            NextNodeFrame.Height = 0;
            m_TitlePage.ShowDatabaseButton(false);
            ButtonFrame.Visibility = System.Windows.Visibility.Visible;
            ButtonFrame.Height = 55;
            ShowInsertOption(false);

            // With zero or several items selected, the bellow form is hidden and a 40-unit message
            // frame is shown instead. The message text depends on whether the selection type is
            // BELLOW_SELECTION.
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                if (m_Application != null) {
                    if (m_SelectionController.GetSelectionType() == Obdanix.MetaPiping.Selection.SelectionType.BELLOW_SELECTION) {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(316));
                    }
                    else {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(404));
                    }
                }
                MessageFrame.Height = 40;
                BellowFrame.Visibility = System.Windows.Visibility.Hidden;
                m_DrawController.InvalidateScene(false);
                return;
            }

            // From here exactly one object is selected. Inputs get default text, the type box is
            // cleared, and the action buttons, orientation frame and insertion frame are hidden
            // until a branch below turns on what applies.
            MessageFrame.Height = 0;
            BellowFrame.Visibility = System.Windows.Visibility.Visible;
            m_LocalXPage.SetValues(0, 0, 0, null);
            Length.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            Length.IsEnabled = true;
            SA.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            SL.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            SB.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            ST.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            A.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            Mass.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
            BellowType.SelectedIndex = -1;
            Create.Visibility = System.Windows.Visibility.Hidden;
            Modify.Visibility = System.Windows.Visibility.Hidden;
            Remove.Visibility = System.Windows.Visibility.Hidden;
            OrientationFrame.Height = 0;
            m_OrientationPage.SetActive(false);
            InsertionFrame.Height = 0;
            m_InsertionPage.SetActive(false);
            m_TitlePage.ShowDatabaseButton(true);

            // The node branch keeps the node and its coordinates for the arrow overlay and derives
            // m_Direction from the node.
            Obdanix.MetaPiping.Core.Node node = ((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] as Obdanix.MetaPiping.Core.Node;
            if (node != null) {
                m_SelectedNode = node;
                m_Position.X = node.Coor.X;
                m_Position.Y = node.Coor.Y;
                m_Position.Z = node.Coor.Z;
                Obdanix.MetaPiping.Core.ModelHelper.CalculateDirection(node, ref m_Direction, null);
                // Index 0 maps to bellow type 1, so a new bellow on a node starts with the first
                // type.
                BellowType.SelectedIndex = 0;
                // A node with one element, for which both ModelHelper checks return null, gets an
                // orientation frame at the node and insert mode switched on. Because ButtonFrame
                // is visible, this shows the Create button for extending along m_Direction.
                if (node.Elements.Count == 1 && Obdanix.MetaPiping.Core.ModelHelper.IsNodeaValveSpecialNode(m_SelectionController.model, node) == null && Obdanix.MetaPiping.Core.ModelHelper.IsNodeABendNode3(m_SelectionController.model, node) == null) {
                    m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                    OrientationFrame.Height = m_OrientationFrameHeight;
                    m_OrientationPage.SetActive(true);
                    ShowInsertOption(true);
                    ChkInsert.IsChecked = true;
                    // Calling the click handler directly applies the check box state. This works
                    // only because m_SelectedNode was assigned above.
                    ChkInsert_Click(null, null);
                }
                else if (node.Elements.Count == 2) {
                    // For a node between two elements, ButtonFrame is hidden. SetInsertMode then
                    // opens the insertion frame instead of showing Create, so the bellow is
                    // inserted into the existing run.
                    ButtonFrame.Height = 0;
                    ButtonFrame.Visibility = System.Windows.Visibility.Hidden;
                    ShowInsertOption(true);
                    ChkInsert.IsChecked = true;
                    ChkInsert_Click(null, null);
                }
                else {
                    // Any other node gets no insert option: a one-element node where a ModelHelper
                    // check returns non-null, or a node with zero or three or more elements.
                    // Insert mode is forced off, which shows the orientation frame, and Length is
                    // disabled.
                    ShowInsertOption(false);
                    ChkInsert.IsChecked = false;
                    ChkInsert_Click(null, null);
                    Length.IsEnabled = false;
                }
                // The next-node frame is restored for every single-node selection, whichever
                // branch ran.
                NextNodeFrame.Height = m_NextNodeFrameHeight;
            }
            else if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] is Obdanix.MetaPiping.Core.Bellow) {
                // A selected bellow is shown with its values converted from MKS to the model's
                // display units. Length is read-only, and only Modify and Remove are offered.
                Obdanix.MetaPiping.Core.Bellow bellow = (Obdanix.MetaPiping.Core.Bellow)((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0];
                Length.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.Length, bellow.DL.Length, 20, false);
                Length.IsEnabled = false;
                ButtonFrame.Height = 55;
                // Subtracting one inverts the index-plus-one mapping; for example, bellow type 4
                // selects index 3.
                BellowType.SelectedIndex = (int)bellow.Type - 1;
                m_LocalXPage.SetValues(bellow.XDir.X, bellow.XDir.Y, bellow.XDir.Z, bellow);
                SectionFrame.Height = m_SectionFrameHeight;
                SA.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.TranslationStiffness, bellow.SA, 20, false);
                SL.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.TranslationStiffness, bellow.SL, 20, false);
                SB.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.RotationStiffness, bellow.SB, 20, false);
                ST.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.RotationStiffness, bellow.ST, 20, false);
                A.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.Area, bellow.A, 20, false);
                Mass.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.Mass, bellow.Mass, 20, false);
                m_LabelPage.SetLabel(bellow.Label);
                Modify.Visibility = System.Windows.Visibility.Visible;
                Remove.Visibility = System.Windows.Visibility.Visible;
            }
            // Redraws so the overlays match the new selection.
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Collects all form inputs as MKS values for the add, create, insert and modify paths.
        /// When InvokeReponse(316) is true, every numeric output is 0 and type is the enum default.
        /// </summary>
        private void GetValues(out double localX, out double localY, out double localZ, out double sa, out double sl, out double sb, out double st, out double area, out double mass, out Obdanix.MetaPiping.Core.BellowType type, out double effectiveDiameter, out double effectiveThickness) {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(316)) {
                localX = localY = localZ = sa = sl = sb = st = area = mass = effectiveDiameter = effectiveThickness = 0;
                type = default(Obdanix.MetaPiping.Core.BellowType);
                return;
            }
            m_LocalXPage.GetValues(out localX, out localY, out localZ);
            // Area and mass are parsed as plain numbers first, falling back to 0 on text that does
            // not parse, and are then converted numerically. The four stiffness boxes are instead
            // converted straight from their text by Units.ConvertToMKS.
            if (!double.TryParse(A.Text, out area)) {
                area = 0;
            }
            if (!double.TryParse(Mass.Text, out mass)) {
                mass = 0;
            }
            sa = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.TranslationStiffness, SA.Text);
            sl = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.TranslationStiffness, SL.Text);
            sb = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.RotationStiffness, SB.Text);
            st = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.RotationStiffness, ST.Text);
            area = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Area, area);
            mass = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Mass, mass);
            // SelectedIndex + 1 gives the type; with nothing selected, the index of -1 yields 0.
            type = (Obdanix.MetaPiping.Core.BellowType)(BellowType.SelectedIndex + 1);
            // Effective diameter and thickness come from EffectivePropertiesPage, already in MKS.
            m_EffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);
        }

        /// <summary>
        /// Callback handed to OrientationPage. dx, dy and dz are the offset for the new bellow, and
        /// nextNode is passed on to AddBellowCommand. It proceeds only when InvokeReponse(320) is
        /// true, exactly one Node is selected, and the current specification has a section, pipe
        /// and material.
        /// </summary>
        private void AddBellow(double dx, double dy, double dz, Obdanix.MetaPiping.Core.Node nextNode) {
            if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(320)) {
                return;
            }
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                return;
            }
            Obdanix.MetaPiping.Core.Node node = ((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] as Obdanix.MetaPiping.Core.Node;
            if (node == null) {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecSection == null || m_SpecController.currentPipingValues.SpecPipe == null || m_SpecController.currentPipingValues.SpecMaterial == null) {
                return;
            }
            GetValues(out double localX, out double localY, out double localZ, out double sa, out double sl, out double sb, out double st, out double area, out double mass, out Obdanix.MetaPiping.Core.BellowType type, out double effectiveDiameter, out double effectiveThickness);
            // The shared currentPipingValues gets layer, label and effective properties before
            // NextNodePage adds its part. If that step returns false, nothing is added, but these
            // fields keep the values just written.
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues)) {
                return;
            }
            // The selection type is NONE while the command is added and BELLOW_SELECTION
            // afterwards. This way the panel stays in bellow mode once the selection is cleared
            // and plugins are notified.
            m_SelectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.NONE);
            Obdanix.MetaPiping.Core.AddBellowCommand command = new Obdanix.MetaPiping.Core.AddBellowCommand(m_SelectionController.model, node, nextNode, dx, dy, dz, localX, localY, localZ, type, sa, sl, sb, st, area, m_SpecController.currentPipingValues, -1);
            m_CommandController.AddCommand(command);
            m_SelectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.BELLOW_SELECTION);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            // NextNodePage reinitialises from the piping values, ready for the next addition.
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Adds a bellow from the selected node along m_Direction by the entered Length. Unlike
        /// AddBellow, it passes no next node. It proceeds only when InvokeReponse(324) is true and
        /// the same node and specification checks pass.
        /// </summary>
        private void Create_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(324)) {
                return;
            }
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                return;
            }
            Obdanix.MetaPiping.Core.Node node = ((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] as Obdanix.MetaPiping.Core.Node;
            if (node == null) {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecSection == null || m_SpecController.currentPipingValues.SpecPipe == null || m_SpecController.currentPipingValues.SpecMaterial == null) {
                return;
            }
            double length = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Length, Length.Text);
            // !(length > 0) rejects zero, negative and NaN results alike, showing a message box
            // before any shared state is written.
            if (!(length > 0)) {
                System.Windows.MessageBox.Show(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(332));
                return;
            }
            GetValues(out double localX, out double localY, out double localZ, out double sa, out double sl, out double sb, out double st, out double area, out double mass, out Obdanix.MetaPiping.Core.BellowType type, out double effectiveDiameter, out double effectiveThickness);
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues)) {
                return;
            }
            m_SelectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.NONE);
            // The offset is m_Direction times length; with m_Direction (1,0,0) and length 0.5, the
            // command gets dx 0.5, dy 0 and dz 0.
            Obdanix.MetaPiping.Core.AddBellowCommand command = new Obdanix.MetaPiping.Core.AddBellowCommand(m_SelectionController.model, node, null, m_Direction.X * length, m_Direction.Y * length, m_Direction.Z * length, localX, localY, localZ, type, sa, sl, sb, st, area, m_SpecController.currentPipingValues, -1);
            m_CommandController.AddCommand(command);
            m_SelectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.BELLOW_SELECTION);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Callback handed to InsertionPage, which supplies the mode. It uses the same node,
        /// specification, length and piping-value steps as Create_Click, but issues an
        /// InsertBellowCommand carrying the length itself and leaves the selection type unchanged.
        /// </summary>
        private void InsertBellow(Obdanix.MetaPiping.Core.InsertMode mode) {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(328)) {
                return;
            }
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                return;
            }
            Obdanix.MetaPiping.Core.Node node = ((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] as Obdanix.MetaPiping.Core.Node;
            if (node == null) {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecSection == null || m_SpecController.currentPipingValues.SpecPipe == null || m_SpecController.currentPipingValues.SpecMaterial == null) {
                return;
            }
            double length = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Length, Length.Text);
            if (!(length > 0)) {
                System.Windows.MessageBox.Show(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(332));
                return;
            }
            GetValues(out double localX, out double localY, out double localZ, out double sa, out double sl, out double sb, out double st, out double area, out double mass, out Obdanix.MetaPiping.Core.BellowType type, out double effectiveDiameter, out double effectiveThickness);
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues)) {
                return;
            }
            Obdanix.MetaPiping.Core.InsertBellowCommand command = new Obdanix.MetaPiping.Core.InsertBellowCommand(m_SelectionController.model, node, length, mode, localX, localY, localZ, type, sa, sl, sb, st, area, m_SpecController.currentPipingValues);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Applies the form to the selected bellow through ModifyBellowCommand. It proceeds only
        /// when InvokeReponse(332) is true and the single selected object is a Bellow.
        /// </summary>
        private void Modify_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(332)) {
                return;
            }
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1 || !(((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] is Obdanix.MetaPiping.Core.Bellow)) {
                return;
            }
            Obdanix.MetaPiping.Core.Bellow bellow = (Obdanix.MetaPiping.Core.Bellow)((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0];
            GetValues(out double localX, out double localY, out double localZ, out double sa, out double sl, out double sb, out double st, out double area, out double mass, out Obdanix.MetaPiping.Core.BellowType type, out double effectiveDiameter, out double effectiveThickness);
            m_SectionPage.GetSection(out Obdanix.MetaPiping.Core.PipeModel pipe, out Obdanix.MetaPiping.Core.SpecificationPipe section);
            m_SectionPage.GetMaterial(out string materialName, out Obdanix.MetaPiping.Core.MaterialModel material);
            Obdanix.MetaPiping.Core.CurrentPipingValues currentPipingValues = Obdanix.MetaPiping.Core.CurrentPipingValues.CreateCurrentPipingValuesFromPiping(m_SelectionController.model, bellow);
            currentPipingValues.Label = m_LabelPage.GetLabel();
            currentPipingValues.SpecSection = section;
            currentPipingValues.SectionName = section.ID;
            currentPipingValues.SpecPipe = pipe;
            currentPipingValues.MaterialName = materialName;
            currentPipingValues.SpecMaterial = material;
            currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            currentPipingValues.MKS_EffectiveThickness = effectiveThickness;
            // Only the type, the four stiffnesses and the area reach the command. The bellow's
            // length is not touched here, which matches the disabled Length box for a selected
            // bellow.
            Obdanix.MetaPiping.Core.ModifyBellowCommand command = new Obdanix.MetaPiping.Core.ModifyBellowCommand(m_SelectionController.model, bellow, type, sa, sl, sb, st, area);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Removes the single selected bellow through RemoveElementCommand, passing the bellow as
        /// the only Element in the list. Any other selection is ignored.
        /// </summary>
        private void Remove_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                return;
            }
            Obdanix.MetaPiping.Core.Bellow bellow = ((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] as Obdanix.MetaPiping.Core.Bellow;
            if (bellow == null) {
                return;
            }
            Obdanix.MetaPiping.Core.RemoveElementCommand command = new Obdanix.MetaPiping.Core.RemoveElementCommand(m_SelectionController.model, new System.Collections.Generic.List<Obdanix.MetaPiping.Core.Element>{
                bellow
            }, true);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Passes the current length to InsertionPage when the one selected object is a node with
        /// exactly two elements. SetInsertMode calls this with null arguments after every mode
        /// change, so the insertion preview follows both the mode and the length.
        /// </summary>
        private void Length_SelectionChanged(object sender, System.Windows.RoutedEventArgs e) {
            double length = m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Length, Length.Text);
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                return;
            }
            if (!(((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] is Obdanix.MetaPiping.Core.Node)) {
                return;
            }
            Obdanix.MetaPiping.Core.Node node = (Obdanix.MetaPiping.Core.Node)((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0];
            if (node.Elements.Count == 2) {
                m_InsertionPage.InitializePage(node, length);
            }
        }

        /// <summary>
        /// Draws this panel's overlays into aScene. It needs the draw controller, an active panel,
        /// the spec controller and a current spec pipe, and returns early when InvokeReponse(336)
        /// is true.
        /// </summary>
        public void DrawOverlay(object aScene) {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(336)) {
                return;
            }
            if (m_DrawController == null) {
                return;
            }
            if (!m_IsActive) {
                return;
            }
            if (m_SpecController == null) {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null) {
                return;
            }
            // When SectionPage yields no section, a temporary PipeSection with id -1 and an empty
            // name is built from the spec pipe's outside diameter and thickness, converted to MKS.
            // This gives the orientation preview a size.
            Obdanix.MetaPiping.Core.PipeSection section = m_SectionPage.GetSection(m_SelectionController.model);
            if (section == null) {
                section = new Obdanix.MetaPiping.Core.PipeSection(-1, "", m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.OutsideDiameter), m_SelectionController.model.Units.ConvertToMKS(Obdanix.MetaPiping.Core.UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.Thickness));
            }
            // The orientation preview uses the section and the local X direction from LocalXPage;
            // the insertion and local X pages then draw their own overlays.
            m_OrientationPage.DrawOverlay(aScene, section, m_LocalXPage.GetXDir());
            m_InsertionPage.DrawOverlay(aScene);
            m_LocalXPage.DrawOverlay(aScene);
            if (m_InsertMode) {
                // In insert mode, a blue arrow is drawn between the point one m_Direction step
                // away from the node and the node itself. For example, node (2,0,0) with direction
                // (0,1,0) gives the points (2,1,0) and (2,0,0).
                m_DrawController.DrawArrowOverlay(m_Position.X + m_Direction.X, m_Position.Y + m_Direction.Y, m_Position.Z + m_Direction.Z, m_Position.X, m_Position.Y, m_Position.Z, System.Drawing.Color.Blue, 1f, 0.25);
            }
            // When the first selected object is an Element, such as a selected bellow, the names
            // of both its end nodes are drawn beside them.
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count <= 0) {
                return;
            }
            if (!(((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] is Obdanix.MetaPiping.Core.Element)) {
                return;
            }
            Obdanix.MetaPiping.Core.Element element = (Obdanix.MetaPiping.Core.Element)((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0];
            m_DrawController.DrawTextOverlay(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, element.Node1.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
            m_DrawController.DrawTextOverlay(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, element.Node2.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
        }
        
        /// <summary>
        /// Shows only the inputs that apply to the chosen type. All ten stiffness and area controls
        /// are hidden first, then the switch on SelectedIndex + 1 shows some again. Type 1 shows
        /// area and all four stiffnesses, types 2 and 3 show SL and ST, and types 4 and 5 show SB
        /// and ST. An index of -1 gives 0, which leaves everything hidden.
        /// </summary>
        private void BellowType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(340)) {
                return;
            }
            int type = BellowType.SelectedIndex + 1;
            // LocalXFrame is restored to its designed height for every type.
            LocalXFrame.Height = m_LocalXFrameHeight;
            SA.Visibility = System.Windows.Visibility.Hidden;
            SL.Visibility = System.Windows.Visibility.Hidden;
            SB.Visibility = System.Windows.Visibility.Hidden;
            ST.Visibility = System.Windows.Visibility.Hidden;
            A.Visibility = System.Windows.Visibility.Hidden;
            SAText.Visibility = System.Windows.Visibility.Hidden;
            SLText.Visibility = System.Windows.Visibility.Hidden;
            SBText.Visibility = System.Windows.Visibility.Hidden;
            STText.Visibility = System.Windows.Visibility.Hidden;
            AText.Visibility = System.Windows.Visibility.Hidden;
            switch (type) {
                case 1:
                    A.Visibility = System.Windows.Visibility.Visible;
                    SA.Visibility = System.Windows.Visibility.Visible;
                    SL.Visibility = System.Windows.Visibility.Visible;
                    SB.Visibility = System.Windows.Visibility.Visible;
                    ST.Visibility = System.Windows.Visibility.Visible;
                    SAText.Visibility = System.Windows.Visibility.Visible;
                    SLText.Visibility = System.Windows.Visibility.Visible;
                    SBText.Visibility = System.Windows.Visibility.Visible;
                    STText.Visibility = System.Windows.Visibility.Visible;
                    AText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2:
                    SL.Visibility = System.Windows.Visibility.Visible;
                    ST.Visibility = System.Windows.Visibility.Visible;
                    SLText.Visibility = System.Windows.Visibility.Visible;
                    STText.Visibility = System.Windows.Visibility.Visible;
                    LocalXFrame.Height = m_LocalXFrameHeight;
                    break;
                case 3:
                    SL.Visibility = System.Windows.Visibility.Visible;
                    ST.Visibility = System.Windows.Visibility.Visible;
                    SLText.Visibility = System.Windows.Visibility.Visible;
                    STText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 4:
                    SB.Visibility = System.Windows.Visibility.Visible;
                    ST.Visibility = System.Windows.Visibility.Visible;
                    SBText.Visibility = System.Windows.Visibility.Visible;
                    STText.Visibility = System.Windows.Visibility.Visible;
                    LocalXFrame.Height = m_LocalXFrameHeight;
                    break;
                case 5:
                    SB.Visibility = System.Windows.Visibility.Visible;
                    ST.Visibility = System.Windows.Visibility.Visible;
                    SBText.Visibility = System.Windows.Visibility.Visible;
                    STText.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// A specification change rebuilds the form from the current selection, discarding any
        /// typed values.
        /// </summary>
        public void SpecificationChanged() => SelectionChanged();

        /// <summary>
        /// Fills the form from the bellow component that the current specification's piping library
        /// lists for a nominal diameter. It proceeds only when InvokeReponse(344) is true and
        /// exactly one object is selected.
        /// </summary>
        private void DatabaseSelected(object sender) {
            if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(344)) {
                return;
            }
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList).Count != 1) {
                return;
            }
            // The diameter defaults to the DN of the current spec section. For a selected bellow,
            // the section chosen in SectionPage is used instead.
            string dn = m_SpecController.currentPipingValues.SpecSection?.DN;
            string currentSpecificationName = m_SpecController.currentSpecificationName;
            Obdanix.MetaPiping.Core.PipingLibraryModel pipingLibraryOfSpec = m_SpecController.GetPipingLibraryOfSpec(currentSpecificationName);
            if (((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] is Obdanix.MetaPiping.Core.Bellow) {
                m_SectionPage.GetSection(out Obdanix.MetaPiping.Core.PipeModel _, out Obdanix.MetaPiping.Core.SpecificationPipe aSpecificationPipe);
                dn = aSpecificationPipe.DN;
            }
            // Nothing is filled without a piping library or a DN.
            if (pipingLibraryOfSpec == null || dn == null) {
                return;
            }
            Obdanix.MetaPiping.Core.UNITSYSTEM unitSystem = default(Obdanix.MetaPiping.Core.UNITSYSTEM);
            // The library's values are converted from its unit system into the model's display units.
            Obdanix.MetaPiping.Core.BellowTypeItem bellowTypeItem = m_SpecController.SelectComponentBellow(pipingLibraryOfSpec.Standard, dn, out unitSystem);
            // When no matching component is found, the form is left unchanged.
            if (bellowTypeItem == null) {
                return;
            }
            Obdanix.MetaPiping.Core.Units libraryUnits = new Obdanix.MetaPiping.Core.Units(unitSystem);
            // Values are written using the default ToString of the converted doubles. The type
            // index is set to the item's type minus one, as elsewhere.
            Length.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.Length, bellowTypeItem.Length).ToString();
            BellowType.SelectedIndex = (int)bellowTypeItem.Type - 1;
            SA.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.TranslationStiffness, bellowTypeItem.AxialStiffness).ToString();
            SL.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.TranslationStiffness, bellowTypeItem.LateralStiffness).ToString();
            SB.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.RotationStiffness, bellowTypeItem.AngularStiffness).ToString();
            ST.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.RotationStiffness, bellowTypeItem.TorsionalStiffness).ToString();
            A.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.Area, bellowTypeItem.PressureArea).ToString();
            Mass.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, Obdanix.MetaPiping.Core.UNIT.Mass, bellowTypeItem.DistributedMass).ToString();
        }

        /// <summary>
        /// The check box always takes the same visibility as its label.
        /// </summary>
        private void ShowInsertOption(bool visible) {
            InsertText.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            ChkInsert.Visibility = InsertText.Visibility;
        }

        /// <summary>
        /// Also called directly with null arguments from SelectionChanged to apply the check box
        /// state. Ignored unless a node is selected.
        /// </summary>
        private void ChkInsert_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (m_SelectedNode == null) {
                return;
            }
            SetInsertMode(ChkInsert.IsChecked.Value);
        }

        /// <summary>
        /// Switches the node form between insert mode and orientation mode. It returns without
        /// change when InvokeReponse(348) is true.
        /// </summary>
        private void SetInsertMode(bool insert) {
            if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(348)) {
                return;
            }
            if (insert) {
                // Insert mode hides the orientation frame. With ButtonFrame visible, as for a
                // one-element node, it shows Create. With ButtonFrame hidden, as for a two-element
                // node, it opens the insertion frame instead.
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                m_InsertMode = true;
                if (ButtonFrame.Visibility == System.Windows.Visibility.Visible) {
                    Create.Visibility = System.Windows.Visibility.Visible;
                }
                else {
                    InsertionFrame.Height = m_InsertionFrameHeight;
                    m_InsertionPage.SetActive(true);
                }
                Length.IsEnabled = true;
            }
            else {
                // Orientation mode shows the orientation frame at the selected node, closes
                // insertion, hides Create and disables Length, because the offset then comes from
                // OrientationPage through AddBellow. This branch reads selectedList[0], so it
                // relies on the list being non-empty, which holds while m_SelectedNode is set.
                OrientationFrame.Height = m_OrientationFrameHeight;
                m_OrientationPage.SetActive(true);
                Obdanix.MetaPiping.Core.Node node = ((System.Collections.Generic.List<object>)m_SelectionController.selectedList)[0] as Obdanix.MetaPiping.Core.Node;
                if (node != null) {
                    m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                }
                InsertionFrame.Height = 0;
                m_InsertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                m_InsertMode = false;
                Create.Visibility = System.Windows.Visibility.Hidden;
                Length.IsEnabled = false;
            }
            // The insertion page is refreshed for the current length, and the scene is redrawn so
            // the arrow and frames match the new mode.
            Length_SelectionChanged(null, null);
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Mouse picks reach OrientationPage only while the panel is active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject) {
            if (m_IsActive) {
                m_OrientationPage.MouseDownWithSelection(aSelectedObject);
            }
        }
    }
}
