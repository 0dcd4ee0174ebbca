/*
 * Runs the WPF side page for adding, inserting, modifying and removing structural members on a
 * piping model. The constructor hosts one child page per frame. The Set* methods pass the shared
 * application and controllers down to those pages, and InitializePage must follow them because it
 * needs the selection controller. SelectionChanged clears the form and arranges frames and buttons
 * by what is selected: a free-end node gets the Create or orientation path, a node between two
 * elements gets the insertion path, and a selected Structural gets Modify and Remove. Each action
 * converts the typed text to MKS, fills piping values, hands a command to CommandController, then
 * clears the selection and notifies plugins.
 */
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    public partial class StructuralPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Creates each child page once and navigates its frame to it. OrientationPage receives
        /// AddStructural and InsertionPage receives InsertStructural as callbacks, so creation from
        /// those pages comes back into this class.
        /// </summary>
        public StructuralPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            m_LocalXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(m_LocalXPage);
            m_SectionPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(m_SectionPage);
            m_OrientationPage = new OrientationPage(AddStructural);
            OrientationFrame.NavigationService.Navigate(m_OrientationPage);
            m_InsertionPage = new InsertionPage(InsertStructural);
            InsertionFrame.NavigationService.Navigate(m_InsertionPage);
            m_EffectivePropertiesPage = new EffectivePropertiesPage();
            // The effective properties page is told which frame hosts it before that frame
            // navigates to it.
            m_EffectivePropertiesPage.SetFrame(Class1Frame);
            Class1Frame.NavigationService.Navigate(m_EffectivePropertiesPage);
            m_NextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodePage);
            m_LabelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_LabelPage);
            // These heights are read here, before SelectionChanged or SetInsertMode can set a
            // frame to 0. Read later, they could be 0, and restoring a frame would leave it
            // collapsed.
            m_OrientationFrameHeight = OrientationFrame.Height;
            // The insertion frame is laid out closed (height 0); open, it takes its page's height.
            m_InsertionFrameHeight = double.NaN;
            m_SectionFrameHeight = SectionFrame.Height;
            m_NextNodeFrameHeight = NextNodeFrame.Height;
        }
        private IObdanixApplication m_Application;
        private CommandController m_CommandController;
        private DrawController m_DrawController;
        private SpecController m_SpecController;
        private SelectionController m_SelectionController;
        private LayerController m_LayerController;
        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;
        private LocalXPage m_LocalXPage;
        private SectionPage m_SectionPage;
        private OrientationPage m_OrientationPage;
        private InsertionPage m_InsertionPage;
        private EffectivePropertiesPage m_EffectivePropertiesPage;
        private NextNodePage m_NextNodePage;
        private LabelPage m_LabelPage;
        /// <summary>
        /// The selected node's coordinates. It is zeroed on every SelectionChanged, set only for a
        /// Node selection, and read by DrawOverlay as the arrow's anchor.
        /// </summary>
        private devDept.Geometry.Point3D m_Origin = new devDept.Geometry.Point3D();
        /// <summary>
        /// Filled by ModelHelper.CalculateDirection for a selected node. Create_Click scales it by
        /// the typed length to get the new member's offset, and DrawOverlay adds it to m_Origin for
        /// the preview arrow.
        /// </summary>
        private Vector3D m_Direction;
        /// <summary>
        /// True only between SetInsertMode(true) and the next SelectionChanged,
        /// SetInsertMode(false) or FinalizePage; DrawOverlay draws the arrow only while it is set.
        /// </summary>
        private bool m_ShowPreview;
        private double m_FrameHeight;
        private double m_OrientationFrameHeight;
        private double m_InsertionFrameHeight;
        private double m_SectionFrameHeight;
        private double m_NextNodeFrameHeight;
        /// <summary>
        /// Set by InitializePage when its checks pass and cleared by FinalizePage.
        /// SelectionChanged, DrawOverlay and MouseDownWithSelection do nothing while it is false.
        /// </summary>
        private bool m_IsActive;
        /// <summary>
        /// Non-null only when the single selected item is a Node; ChkInsert_Click ignores the
        /// checkbox otherwise.
        /// </summary>
        private Node m_SelectedNode;

        /// <summary>
        /// Forwards the application to the child pages that take one. TranslateAll and the message
        /// text in SelectionChanged read m_Application, and TranslateAll does so without a null
        /// check, so this must run before TranslateAll.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_LocalXPage.SetApplication(application);
            m_SectionPage.SetApplication(application);
            m_OrientationPage.SetApplication(application);
            m_InsertionPage.SetApplication(application);
            m_EffectivePropertiesPage.SetApplication(application);
            m_NextNodePage.SetApplication(application);
        }

        /// <summary>
        /// The action methods dereference m_SelectionController and its model without null checks,
        /// so it must be set before the user can act. InitializePage and SelectionChanged stay
        /// inert until it is set.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_OrientationPage.SetSelectionController(m_SelectionController);
            m_SectionPage.SetSelectionController(m_SelectionController);
            m_EffectivePropertiesPage.SetSelectionController(m_SelectionController);
        }

        /// <summary>
        /// AddStructural, Create_Click, InsertStructural and DrawOverlay's section fallback read
        /// currentPipingValues from this controller.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            this.m_SpecController = aSpecController;

            m_SectionPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// SelectionChanged, SetInsertMode and FinalizePage call InvalidateScene on this controller
        /// without checking it; only DrawOverlay tests it for null.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            this.m_DrawController = aDrawController;
            m_OrientationPage.SetDrawController(aDrawController);
            m_InsertionPage.SetDrawController(aDrawController);
            m_LocalXPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Only the controller is stored. CurrentLayer is read when each member is created, so a
        /// layer switched later still applies to the next member.
        /// </summary>
        public void SetLayerController(LayerController aLayerController)
        {
            this.m_LayerController = aLayerController;
        }

        /// <summary>
        /// Title, description and the default message come from translated stored strings; then
        /// each child page translates itself.
        /// </summary>
        public void TranslateAll()
        {
            m_TitlePage.Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(728));
            m_TitlePage.Description.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(732));
            m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(724));
            m_LocalXPage.TranslateAll();
            m_SectionPage.TranslateAll();
            m_OrientationPage.TranslateAll();
            m_InsertionPage.TranslateAll();
            m_EffectivePropertiesPage.TranslateAll();
            m_NextNodePage.TranslateAll();
            m_LabelPage.TranslateAll();
        }

        /// <summary>
        /// Activates the page only when the InvokeReponse(684) check passes and a selection
        /// controller exists. Otherwise m_IsActive stays false and selection and drawing are
        /// ignored until a later call succeeds.
        /// </summary>
        public void InitializePage()
        {
            if (ParamsDatabaseConfig.InvokeReponse(684) == true && m_SelectionController != null)
            {
                m_IsActive = true;
                m_SectionPage.InitializePage(0);
                m_EffectivePropertiesPage.InitializePage();
                m_NextNodePage.InitializePage();
                m_LabelPage.InitializePage();
                // Called after m_IsActive is set, because SelectionChanged returns at once while
                // the page is inactive.
                SelectionChanged();
                // ShowOnDisabled lets the unit tooltip appear even when the box is disabled, as
                // Length is for a selected Structural. Each tooltip shows the model's unit label,
                // and thickness uses the Diameter unit, matching the conversions in the action
                // methods.
                Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Length.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                Mass.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Mass.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Mass);
                Thickness.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Thickness.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            }
        }

        /// <summary>
        /// Clears m_IsActive first so a SelectionChanged or DrawOverlay arriving during teardown
        /// returns early. The scene is redrawn only if a preview arrow was showing, which removes
        /// the arrow.
        /// </summary>
        public void FinalizePage()
        {
            m_IsActive = false;
            if (m_ShowPreview)
            {
                m_ShowPreview = false;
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
        /// Rebuilds the whole form from the current selection. It returns without change when the
        /// InvokeReponse(688) check fails, when no selection controller is set, or while the page
        /// is inactive, and it always ends with a redraw otherwise.
        /// </summary>
        public void SelectionChanged()
        {
            Node node;

            if (ParamsDatabaseConfig.InvokeReponse(688) == false)
            {
                return;
            }
            if (m_SelectionController == null)
            {
                return;
            }
            if (m_IsActive == false)
            {
                return;
            }
            // Drops everything tied to the previous selection, so an old node's arrow, insert mode
            // or frames cannot survive into the new one.
            m_SelectedNode = null;
            m_ShowPreview = false;
            m_Origin.X = 0;
            m_Origin.Y = 0;
            m_Origin.Z = 0;
            m_Direction.X = 0;
            m_Direction.Y = 0;
            m_Direction.Z = 0;
            ButtonFrame.Height = 0;
            SectionFrame.Height = 0;
            NextNodeFrame.Height = 0;
            // The button frame starts visible at 55. Only the two-element-node branch hides it,
            // and SetInsertMode reads that visibility to choose between the Create button and the
            // insertion frame.
            ButtonFrame.Visibility = Visibility.Visible;
            ButtonFrame.Height = 55;
            ShowInsertOption(false);
            // Exactly one selected object shows the edit panel; an empty or multiple selection
            // shows only the message frame.
            if (m_SelectionController.selectedList.Count == 1)
            {
                MessageFrame.Height = 0;
                StructuralPanel.Visibility = Visibility.Visible;
                // Zero local X with no member, so the local X page holds no values from an earlier
                // Structural.
                m_LocalXPage.SetValues(0, 0, 0, null);
                Length.Text = ParamsDatabaseConfig.HiddenString(140);
                Length.IsEnabled = true;
                Length.Text = ParamsDatabaseConfig.HiddenString(140);
                Mass.Text = ParamsDatabaseConfig.HiddenString(140);
                // An empty thickness is read back as a factor of 1 by every action method.
                Thickness.Text = "";
                // All action buttons start hidden; the branches below reveal only the ones that
                // apply.
                Create.Visibility = Visibility.Hidden;
                Modify.Visibility = Visibility.Hidden;
                Remove.Visibility = Visibility.Hidden;
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                InsertionFrame.Height = 0;
                m_InsertionPage.SetActive(false);
                // A non-Node gives null here and falls through to the Structural check.
                node = m_SelectionController.selectedList[0] as Node;
                if (node != null)
                {
                    m_SelectedNode = node;
                    m_Origin.X = node.Coor.X;
                    m_Origin.Y = node.Coor.Y;
                    m_Origin.Z = node.Coor.Z;
                    ModelHelper.CalculateDirection(node, ref m_Direction, null);
                    // A free end means exactly one attached element and neither a valve special
                    // node nor a bend node. Checking Insert then goes through SetInsertMode(true),
                    // which, with the button frame visible, hides the orientation frame again and
                    // shows Create. Unchecking brings back the orientation page, whose
                    // AddStructural callback creates the member.
                    if (node.Elements.Count == 1 && ModelHelper.IsNodeaValveSpecialNode(m_SelectionController.model, node) == null && ModelHelper.IsNodeABendNode3(m_SelectionController.model, node) == null)
                    {
                        m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                        OrientationFrame.Height = m_OrientationFrameHeight;
                        m_OrientationPage.SetActive(true);
                        ShowInsertOption(true);
                        ChkInsert.IsChecked = true;
                        // The handler is called directly because setting IsChecked in code does
                        // not raise Click, and the insert mode would otherwise not be applied.
                        ChkInsert_Click(null, null);
                    }
                    else if (node.Elements.Count == 2)
                    {
                        ButtonFrame.Height = 0;
                        ButtonFrame.Visibility = Visibility.Hidden;
                        ShowInsertOption(true);
                        ChkInsert.IsChecked = true;
                        ChkInsert_Click(null, null);
                    }
                    else
                    {
                        ShowInsertOption(false);
                        ChkInsert.IsChecked = false;
                        ChkInsert_Click(null, null);
                        Length.IsEnabled = false;
                    }
                    // Shown for every node case and hidden for a Structural, since only creation
                    // uses the next-node settings.
                    NextNodeFrame.Height = m_NextNodeFrameHeight;
                }
                else if (m_SelectionController.selectedList[0] is Structural)
                {
                    Structural structuralInstance = (Structural)m_SelectionController.selectedList[0];
                    Length.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, structuralInstance.DL.Length);
                    Length.IsEnabled = false;
                    ButtonFrame.Height = 55;
                    SectionFrame.Height = m_SectionFrameHeight;
                    m_LocalXPage.SetValues(structuralInstance.XDir.X, structuralInstance.XDir.Y, structuralInstance.XDir.Z, structuralInstance);
                    Length.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, structuralInstance.DL.Length);
                    Mass.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, structuralInstance.Mass);
                    // A factor of exactly 1 is shown as empty text, and Modify_Click turns empty
                    // text back into 1, so an unchanged factor survives a modify. Any other value
                    // is converted with the Diameter unit.
                    if (structuralInstance.ThicknessFactor != 1)
                    {
                        Thickness.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, structuralInstance.ThicknessFactor);
                    }
                    else
                    {
                        Thickness.Text = "";
                    }
                    m_LabelPage.SetLabel(structuralInstance.Label);
                    Modify.Visibility = Visibility.Visible;
                    Remove.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // The create paths leave the selection type at INSERTION_NODE_TO_STRUCTURAL before
                // clearing the selection. So right after a member is made this shows a different
                // message from an ordinary empty or multiple selection.
                if (m_Application != null)
                {
                    if (m_SelectionController.GetSelectionType() != SelectionType.INSERTION_NODE_TO_STRUCTURAL)
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(676));
                    }
                    else
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    }
                }
                MessageFrame.Height = 40;
                StructuralPanel.Visibility = Visibility.Hidden;
            }
            // Redraws so the preview arrow and node-name overlays follow the new selection.
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Callback from the orientation page, which supplies the offset aDX..aDZ and, optionally,
        /// a second node. It acts only on a single selected Node with section, pipe and material
        /// all set in currentPipingValues; otherwise it does nothing and shows no message. It has
        /// no length check because the offset comes from the caller.
        /// </summary>
        private void AddStructural(double aDX, double aDY, double aDZ, Node aNode2)
        {
            Node selectedNode;
            double thickness;
            double mass;
            double x;
            double y;
            double z;
            double diameter;
            double thk;
            if (ParamsDatabaseConfig.InvokeReponse(692) == false)
            {
                return;
            }
            if (m_SelectionController.selectedList.Count == 1)
            {
                selectedNode = m_SelectionController.selectedList[0] as Node;
                if (selectedNode != null)
                {
                    if (m_SpecController.currentPipingValues.SpecSection != null && m_SpecController.currentPipingValues.SpecPipe != null && m_SpecController.currentPipingValues.SpecMaterial != null)
                    {
                        // Mass is converted from display units to MKS; an empty thickness means a
                        // factor of 1.
                        mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
                        if (Thickness.Text == "")
                        {
                            thickness = 1;
                        }
                        else
                        {
                            thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
                        }
                        // Local X direction and effective diameter and thickness are read in MKS
                        // from their pages.
                        m_LocalXPage.GetValues(out x, out y, out z);
                        m_EffectivePropertiesPage.GetMKSProperties(out diameter, out thk);
                        // These go into the shared currentPipingValues object, so layer, label and
                        // effective properties stay there for later members as well.
                        m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
                        m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
                        m_SpecController.currentPipingValues.MKS_EffectiveDiameter = diameter;
                        m_SpecController.currentPipingValues.MKS_EffectiveThickness = thk;
                        // The next-node page can refuse the values; if it does, nothing is
                        // created.
                        if (m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
                        {
                            // The selection type is STRUCTURAL_WITH_NODE while the command runs
                            // and is INSERTION_NODE_TO_STRUCTURAL afterward. SelectionChanged
                            // reads the latter to choose its message once the list is empty.
                            m_SelectionController.SetSelectionType(SelectionType.STRUCTURAL_WITH_NODE);
                            AddStructuralCommand command = new AddStructuralCommand(m_SelectionController.model, selectedNode, aNode2, aDX, aDY, aDZ, x, y, z, mass, thickness, m_SpecController.currentPipingValues, -1);
                            m_CommandController.AddCommand(command);
                            m_SelectionController.SetSelectionType(SelectionType.INSERTION_NODE_TO_STRUCTURAL);
                            // With the list emptied, this page's SelectionChanged hides the edit
                            // panel when it next runs.
                            m_SelectionController.UnselectList();
                            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                            // Resets the next-node part of the shared values so the next member
                            // starts fresh.
                            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a member from the selected node along m_Direction. It returns at once when
        /// InvokeReponse(696) is true. Example: a direction of (1,0,0) and Length text that
        /// converts to 2 MKS length units give an offset of (2,0,0) from the node.
        /// </summary>
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            Node selectedNode;
            double length, thickness;
            double mass, x, y, z;
            double diameter, thk;
            if (ParamsDatabaseConfig.InvokeReponse(696) == true)
            {
                return;
            }
            if (m_SelectionController.selectedList.Count == 1)
            {
                selectedNode = m_SelectionController.selectedList[0] as Node;
                if (selectedNode != null)
                {
                    if (m_SpecController.currentPipingValues.SpecSection != null && m_SpecController.currentPipingValues.SpecPipe != null && m_SpecController.currentPipingValues.SpecMaterial != null)
                    {
                        length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
                        // Zero, negative and any text that converts to no positive length are
                        // rejected with a message box, and nothing is created.
                        if (length <= 0)
                        {
                            MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                        }
                        else
                        {
                            mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
                            if (Thickness.Text == "")
                            {
                                thickness = 1;
                            }
                            else
                            {
                                thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
                            }
                            m_LocalXPage.GetValues(out x, out y, out z);
                            m_EffectivePropertiesPage.GetMKSProperties(out diameter, out thk);
                            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
                            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
                            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = diameter;
                            m_SpecController.currentPipingValues.MKS_EffectiveThickness = thk;
                            if (m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
                            {
                                m_SelectionController.SetSelectionType(SelectionType.STRUCTURAL_WITH_NODE);
                                // No second node is passed, so the command receives only the
                                // offset; the final -1 is the same as in AddStructural.
                                AddStructuralCommand command = new AddStructuralCommand(
                                   m_SelectionController.model,
                                   selectedNode,
                                   null,
                                    m_Direction.X * length,
                                    m_Direction.Y * length,
                                    m_Direction.Z * length,
                                   x,
                                   y,
                                   z,
                                   mass,
                                   thickness,
                                   m_SpecController.currentPipingValues,
                                   -1);
                                m_CommandController.AddCommand(command);
                                m_SelectionController.SetSelectionType(SelectionType.INSERTION_NODE_TO_STRUCTURAL);
                                m_SelectionController.UnselectList();
                                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                                m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback from the insertion page for a node joining two elements. Unlike the create
        /// paths, it passes the length itself with the chosen InsertMode rather than an offset, so
        /// the command places the member. It also leaves the selection type unchanged.
        /// </summary>
        private void InsertStructural(InsertMode mode)
        {
            Node selectedNode;
            double length;
            double thickness;
            double mass, x, y, z;
            double diameter, thk;
            if (ParamsDatabaseConfig.InvokeReponse(700) == true)
            {
                return;
            }
            if (m_SelectionController.selectedList.Count == 1)
            {
                selectedNode = m_SelectionController.selectedList[0] as Node;
                if (selectedNode != null)
                {
                    if (m_SpecController.currentPipingValues.SpecSection != null && m_SpecController.currentPipingValues.SpecPipe != null && m_SpecController.currentPipingValues.SpecMaterial != null)
                    {
                        // The same positive-length rule as Create_Click applies: a length of 0 or
                        // less only shows the message.
                        length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
                        if (length <= 0)
                        {
                            MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                        }
                        else
                        {
                            mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
                            if (Thickness.Text == "")
                            {
                                thickness = 1;
                            }
                            else
                            {
                                thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
                            }
                            m_LocalXPage.GetValues(out x, out y, out z);
                            m_EffectivePropertiesPage.GetMKSProperties(out diameter, out thk);
                            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
                            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
                            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = diameter;
                            m_SpecController.currentPipingValues.MKS_EffectiveThickness = thk;
                            if (m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
                            {
                                InsertStructuralCommand command = new InsertStructuralCommand(
                                m_SelectionController.model,
                                selectedNode,
                                length,
                                mode,
                                x,
                                y,
                                z,
                                mass,
                                thickness,
                                m_SpecController.currentPipingValues);
                                m_CommandController.AddCommand(command);
                                m_SelectionController.UnselectList();
                                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                                m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the page's current entries to the selected Structural. It returns at once when
        /// InvokeReponse(704) is true. The Length field plays no part here.
        /// </summary>
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            Structural selectedStructural;
            double x, y, z;
            double thickness, mass, diameter, thk;
            string label;
            PipeModel pipe;
            SpecificationPipe section;
            string material;
            MaterialModel modelMaterial;
            CurrentPipingValues values;
            if (ParamsDatabaseConfig.InvokeReponse(704) == true)
            {
                return;
            }
            if (m_SelectionController.selectedList.Count == 1)
            {
                if (m_SelectionController.selectedList[0] is Structural)
                {
                    selectedStructural = (Structural)m_SelectionController.selectedList[0];
                    mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
                    if (Thickness.Text == "")
                    {
                        thickness = 1;
                    }
                    else
                    {
                        thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
                    }
                    m_LocalXPage.GetValues(out x, out y, out z);
                    m_EffectivePropertiesPage.GetMKSProperties(out diameter, out thk);
                    label = m_LabelPage.GetLabel();
                    m_SectionPage.GetSection(out pipe, out section);
                    m_SectionPage.GetMaterial(out material, out modelMaterial);
                    // Starts from a fresh values object built from the member, not the shared
                    // currentPipingValues, so modifying leaves the settings for the next new
                    // member untouched.
                    values = CurrentPipingValues.CreateCurrentPipingValuesFromPiping(m_SelectionController.model, selectedStructural);
                    // Without a section chosen in the section page, the member keeps its own
                    // section.
                    if (section != null)
                    {
                        values.SpecSection = section;
                        values.SectionName = section.ID;
                    }
                    // Pipe, material and label are taken from the pages as they stand, unlike the
                    // section, which is applied only when one is chosen.
                    values.SpecPipe = pipe;
                    values.MaterialName = material;
                    values.SpecMaterial = modelMaterial;
                    values.MKS_EffectiveDiameter = diameter;
                    values.MKS_EffectiveThickness = thk;
                    values.Label = label;
                    ModifyStructuralCommand command = new ModifyStructuralCommand(m_SelectionController.model,
                    selectedStructural,
                     x,
                    y,
                    z,
                    mass,
                    thickness,
                    values);
                    m_CommandController.AddCommand(command);
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Removes the single selected Structural through a one-element list. A selected node or a
        /// multiple selection does nothing.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            Structural selectedStructural;
            if (m_SelectionController.selectedList.Count == 1)
            {
                selectedStructural = m_SelectionController.selectedList[0] as Structural;
                if (selectedStructural != null)
                {
                    RemoveElementCommand command = new RemoveElementCommand(m_SelectionController.model, new List<Element>() { selectedStructural }, true);
                    m_CommandController.AddCommand(command);
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Reinitializes the insertion page with the typed distance, in MKS, when the selected node
        /// joins two elements, so its preview follows Length. SetInsertMode also calls it with null
        /// arguments. The conversion runs before the selection is checked.
        /// </summary>
        private void Length_SelectionChanged(object sender, RoutedEventArgs e)
        {
            double Distance;
            Node node;
            Distance = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (m_SelectionController.selectedList.Count == 1)
            {
                node = m_SelectionController.selectedList[0] as Node;
                if (node != null)
                {
                    if (node.Elements.Count == 2)
                    {
                        m_InsertionPage.InitializePage(node, Distance);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the page's overlays into the scene. It does so only when the InvokeReponse(708)
        /// check passes, a draw controller is set and the page is active.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            PipeSection section;
            if (ParamsDatabaseConfig.InvokeReponse(708) == false)
            {
                return;
            }
            if (m_DrawController != null)
            {
                if (m_IsActive == true)
                {
                    section = m_SectionPage.GetSection(m_SelectionController.model);
                    // Without a section chosen on the page, the preview falls back to the current
                    // spec pipe's outside diameter and thickness converted to MKS, when a spec
                    // pipe is chosen.
                    if (section == null && m_SpecController != null && m_SpecController.currentPipingValues.SpecPipe != null)
                    {
                        section = new PipeSection(-1, "", m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.OutsideDiameter), m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.Thickness));
                    }
                    // The orientation page draws with the section and current local X, then the
                    // insertion and local X pages draw their own overlays.
                    m_OrientationPage.DrawOverlay(aScene, section, m_LocalXPage.GetXDir());
                    m_InsertionPage.DrawOverlay(aScene);
                    m_LocalXPage.DrawOverlay(aScene);
                    if (m_ShowPreview)
                    {
                        // A blue arrow between origin plus direction and the node. Example: a node
                        // at (5,0,0) with direction (1,0,0) gives an arrow between (6,0,0) and
                        // (5,0,0).
                        m_DrawController.DrawArrowOverlay(m_Origin.X + m_Direction.X, m_Origin.Y + m_Direction.Y, m_Origin.Z + m_Direction.Z, m_Origin.X, m_Origin.Y, m_Origin.Z, System.Drawing.Color.Blue, 1.0f, 0.25);
                    }
                    // When the first selected item is an Element, including a Structural, both end
                    // nodes are labelled with their names at their coordinates.
                    if (m_SelectionController.selectedList.Count > 0)
                    {
                        if (m_SelectionController.selectedList[0] is Element)
                        {
                            Element element = (Element)m_SelectionController.selectedList[0];
                            m_DrawController.DrawTextOverlay(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, element.Node1.Name, 8.25f, System.Drawing.Color.Black, 0, 0);
                            m_DrawController.DrawTextOverlay(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, element.Node2.Name, 8.25f, System.Drawing.Color.Black, 0, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A spec change reruns the full selection refresh, which also resets insert mode, the
        /// preview and all fields.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
        }

        /// <summary>
        /// Shows or hides the insert label, and the checkbox always copies the label's visibility
        /// so the two appear together.
        /// </summary>
        private void ShowInsertOption(bool aop)
        {
            if (aop == true)
            {
                InsertText.Visibility = Visibility.Visible;
            }
            else
            {
                InsertText.Visibility = Visibility.Hidden;
            }
            ChkInsert.Visibility = InsertText.Visibility;
        }

        /// <summary>
        /// Ignored unless a Node is selected, because SetInsertMode reads that node and the insert
        /// controls only make sense for one.
        /// </summary>
        private void ChkInsert_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectedNode != null)
            { 
                SetInsertMode(ChkInsert.IsChecked.Value);
            }
        }

        /// <summary>
        /// Switches between insert mode and orientation mode; it returns at once when
        /// InvokeReponse(712) is true. On: orientation is hidden, the preview arrow is enabled, and
        /// Create or the insertion frame opens depending on whether SelectionChanged left the
        /// button frame visible. Off: orientation returns, reinitialized at the node's coordinates,
        /// and the insertion frame, preview, Create and Length are all turned off.
        /// </summary>
        private void SetInsertMode(bool aop)
        {
            Node node;
            if (ParamsDatabaseConfig.InvokeReponse(712) == true)
            {
                return;
            }
            if (aop)
            {
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                m_ShowPreview = true;
                if (ButtonFrame.Visibility == Visibility.Visible)
                {
                    Create.Visibility = Visibility.Visible;
                }
                else
                {
                    // m_InsertionFrameHeight is NaN, so the frame takes the height of its page
                    // when opened.
                    InsertionFrame.Height = m_InsertionFrameHeight;
                    m_InsertionPage.SetActive(true);
                }
                Length.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = m_OrientationFrameHeight;
                m_OrientationPage.SetActive(true);
                node = m_SelectionController.selectedList[0] as Node;
                if (node != null)
                {
                    m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                }
                InsertionFrame.Height = 0;
                m_InsertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                m_ShowPreview = false;
                Create.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
            }
            // Runs in both modes so the insertion page always holds the current Length before the
            // scene is redrawn.
            Length_SelectionChanged(null, null);
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Viewport picks go only to the orientation page, and only while this page is active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (m_IsActive == true)
            {
                m_OrientationPage.MouseDownWithSelection(aSelectedObject);
            }
        }
    }
}
