/*
 * Drives a side panel for adding, inserting, modifying and removing rigid elements in a piping
 * model. It hosts several child pages in frames and shows or hides them as the selection changes.
 * The host passes in the application and controllers through the setters, then calls
 * InitializePage, which sets the active flag that SelectionChanged, MouseDownWithSelection and
 * DrawOverlay check; FinalizePage clears that flag. SelectionChanged looks at the single selected
 * object: a free end node gets orientation picking or the Create button, a node between two
 * elements gets in-line insertion, and a rigid gets Modify and Remove. Each edit action reads
 * length, mass, local X axis, label, layer and material from the panel, sends an add, insert,
 * modify or remove command through the command controller, and then clears the selection.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using devDept.Geometry;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour RigidPage.xaml
    /// </summary>
    public partial class RigidPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Creates each child page once and points its frame at it. AddRigid is handed to the
        /// orientation page and InsertRigid to the insertion page as callbacks, so those pages
        /// start the creation. The controllers do not exist yet; they arrive later through the Set
        /// methods.
        /// </summary>
        public RigidPage(CommandController aCommandController, ObdanixModule aModule)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_ObdanixModule = aModule;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            m_OrientationPage = new OrientationPage(AddRigid);
            OrientationFrame.NavigationService.Navigate(m_OrientationPage);
            m_InsertionPage = new InsertionPage(InsertRigid);
            InsertionFrame.NavigationService.Navigate(m_InsertionPage);
            m_LocalXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(m_LocalXPage);
            m_MaterialPage = new MaterialPage();
            MaterialFrame.NavigationService.Navigate(m_MaterialPage);
            m_NextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodePage);
            m_LabelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_LabelPage);
            // These heights are read after InitializeComponent because SelectionChanged and
            // SetInsertMode collapse these frames to 0 and later restore them from these values.
            m_OrientationFrameDefaultHeight = OrientationFrame.Height;
            m_NextNodeFrameDefaultHeight = NextNodeFrame.Height;
            m_InsertionFrameDefaultHeight = InsertionFrame.Height;
        }
        #region Private Members

        private IObdanixApplication m_Application;
        private CommandController m_CommandController = null;//for undo, redo
        private Draw.DrawController m_DrawController = null;
        private SelectionController m_SelectionController = null;
        private Layers.LayerController m_LayerController = null;
        private Specification.SpecController m_SpecController = null;
        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;
        private OrientationPage m_OrientationPage;
        private InsertionPage m_InsertionPage;
        private LocalXPage m_LocalXPage;
        private MaterialPage m_MaterialPage;
        private NextNodePage m_NextNodePage;
        private LabelPage m_LabelPage;
        /// <summary>
        /// Coordinates of the selected start node. They are reset to the origin whenever one object
        /// is selected, and DrawOverlay uses them as the arrow tip.
        /// </summary>
        private Point3D m_To = new Point3D();
        /// <summary>
        /// Filled by ModelHelper.CalculateDirection for the selected node. Create_Click multiplies
        /// it by the typed length to get the rigid's extent, and DrawOverlay draws it as an arrow.
        /// </summary>
        private System.Windows.Media.Media3D.Vector3D m_Direction;
        /// <summary>
        /// True only while insert mode is on (set in SetInsertMode); DrawOverlay draws the
        /// direction arrow only then.
        /// </summary>
        private bool m_DirectionNew;
        private double m_OrientationFrameDefaultHeight;
        private double m_LocalXFrameDefaultHeight;
        private double m_NextNodeFrameDefaultHeight;
        private double m_InsertionFrameDefaultHeight;
        /// <summary>
        /// Gate for the selection, mouse and overlay callbacks, which do nothing while it is false.
        /// </summary>
        private bool m_startPageActive = false;
        private ObdanixModule m_ObdanixModule;
        /// <summary>
        /// Set only when exactly one node is selected, and null otherwise. ChkInsert_Click ignores
        /// clicks while it is null.
        /// </summary>
        private Node m_StartNode;

        #endregion Private Members

        #region IObdanixLeftPage Members

        /// <summary>
        /// Forwards the application to the five child pages that take it. TranslateAll and the
        /// message branch of SelectionChanged read m_Application.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_OrientationPage.SetApplication(application);
            m_InsertionPage.SetApplication(application);
            m_LocalXPage.SetApplication(application);
            m_MaterialPage.SetApplication(application);
            m_NextNodePage.SetApplication(application);
        }

        /// <summary>
        /// The orientation page is the only child that receives the selection controller.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_OrientationPage.SetSelectionController(m_SelectionController);
        }

        public void SetDrawController(Draw.DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            m_OrientationPage.SetDrawController(aDrawController);
            m_InsertionPage.SetDrawController(aDrawController);
            m_LocalXPage.SetDrawController(aDrawController);
        }

        public void SetLayerController(Layers.LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        public void SetSpecificationController(Specification.SpecController aSpecController)
        {
            m_SpecController = aSpecController;
            m_MaterialPage.SetSpecificationController(aSpecController);
        }


        /// <summary>
        /// Fills the title, description and message texts from translated keys, then lets each
        /// listed child page translate its own controls.
        /// </summary>
        public void TranslateAll()
        {
            m_TitlePage.Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(636));
            m_TitlePage.Description.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(640));
            m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(644));
            m_OrientationPage.TranslateAll();
            m_InsertionPage.TranslateAll();
            m_LocalXPage.TranslateAll();
            m_NextNodePage.TranslateAll();
            m_LabelPage.TranslateAll();
        }

        /// <summary>
        /// Without a selection controller the page stays inactive. The flag must be set before
        /// SelectionChanged runs, because that method returns early while it is false.
        /// </summary>
        public void InitializePage()
        {
            if (m_SelectionController == null)
                return;
            m_startPageActive = true;
            m_NextNodePage.InitializePage();
            m_LabelPage.InitializePage();
            SelectionChanged();
            // ShowOnDisabled lets the unit label tooltip appear even when the box is disabled,
            // which SelectionChanged does in most layouts.
            Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Length.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            Mass.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Mass.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Mass);
        }

        /// <summary>
        /// The flag is cleared first, so selection or draw callbacks that arrive while the child
        /// pages finalize are ignored.
        /// </summary>
        public void FinalizePage()
        {
            m_startPageActive = false;
            m_LabelPage.FinalizePage();
            m_NextNodePage.FinalizePage();
            m_OrientationPage.FinalizePage();
            m_InsertionPage.FinalizePage();
        }

        /// <summary>
        /// Rebuilds the whole layout on every call. It resets the start node and arrow flag, hides
        /// the insert checkbox, shows the button frame at 55 and collapses the next-node frame,
        /// then branches on the selection. Example: one node with a single plain element opens the
        /// orientation frame, then ticks insert and calls ChkInsert_Click. SetInsertMode(true) then
        /// collapses the orientation frame again, shows Create because the button frame is visible,
        /// and enables Length.
        /// </summary>
        public void SelectionChanged()
        {
            if (ParamsDatabaseConfig.InvokeReponse(560)) return;
            if (m_SelectionController == null)
                return;
            if (m_startPageActive == false) return;
            m_StartNode = null;
            m_DirectionNew = false;
            TestInsertVisibility(false);
            ButtonFrame.Visibility = System.Windows.Visibility.Visible;
            ButtonFrame.Height = 55;
            NextNodeFrame.Height = 0;
            // Exactly one selected object; zero or several fall through to the message branch.
            if (m_SelectionController.selectedList.Count == 1)
            {
                MessageFrame.Height = 0;
                RigidFrame.Visibility = System.Windows.Visibility.Visible;
                // Resetting the target, local X, text boxes and buttons here means a rigid or any
                // other object never shows values left from an earlier node.
                m_To.X = 0;
                m_To.Y = 0;
                m_To.Z = 0;
                m_LocalXPage.SetValues(0, 0, 0, null);
                Length.Text = ParamsDatabaseConfig.HiddenString(140);
                Mass.Text = ParamsDatabaseConfig.HiddenString(140);
                // All three buttons start hidden; the node and rigid branches show again only the
                // ones that apply.
                Create.Visibility = System.Windows.Visibility.Hidden;
                Modify.Visibility = System.Windows.Visibility.Hidden;
                Remove.Visibility = System.Windows.Visibility.Hidden;
                Length.IsEnabled = false;
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                InsertionFrame.Height = 0;
                m_InsertionPage.SetActive(false);
                var node = m_SelectionController.selectedList[0] as Node;
                if (node != null)
                {
                    m_StartNode = node;
                    m_To.X = node.Coor.X;
                    m_To.Y = node.Coor.Y;
                    m_To.Z = node.Coor.Z;
                    // The direction is computed for every selected node, whichever branch follows,
                    // so Create_Click and the arrow always use the current node.
                    ModelHelper.CalculateDirection(node, ref m_Direction, null);
                    // A free end: exactly one attached element, and neither the valve-special nor
                    // the bend helper matches the node.
                    if (node.Elements.Count == 1
                        && ModelHelper.IsNodeaValveSpecialNode(m_SelectionController.model, node) == null
                        && ModelHelper.IsNodeABendNode3(m_SelectionController.model, node) == null)
                    {
                        m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                        OrientationFrame.Height = m_OrientationFrameDefaultHeight;
                        m_OrientationPage.SetActive(true);
                        TestInsertVisibility(true);
                        ChkInsert.IsChecked = true;
                        ChkInsert_Click(null, null);
                    }
                    else if (node.Elements.Count == 2)
                    {
                        ButtonFrame.Height = 0;
                        ButtonFrame.Visibility = System.Windows.Visibility.Hidden;
                        TestInsertVisibility(true);
                        ChkInsert.IsChecked = true;
                        ChkInsert_Click(null, null);
                    }
                    else
                    {
                        TestInsertVisibility(false);
                        ChkInsert.IsChecked = false;
                        ChkInsert_Click(null, null);
                        Length.IsEnabled = false;
                    }
                    // New rigids start with the material held in the shared current piping values.
                    m_MaterialPage.SetCurrentMaterial(m_SpecController.currentPipingValues.SpecMaterial);
                    NextNodeFrame.Height = m_NextNodeFrameDefaultHeight;
                }
                else
                {
                    var rigid = m_SelectionController.selectedList[0] as Rigid;
                    if (rigid != null)
                    {
                        // When getLinkedModelWithSelection returns something, the form is hidden
                        // and no edit button is offered for this rigid.
                        if (ModelHelper.getLinkedModelWithSelection(rigid) != null)
                        {
                            MessageFrame.Height = 0;
                            RigidFrame.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            Modify.Visibility = System.Windows.Visibility.Visible;
                            Remove.Visibility = System.Windows.Visibility.Visible;
                            // Mass and DL length are stored in MKS and converted to display units
                            // before they are formatted into the boxes.
                            double mass = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Mass, rigid.Mass);
                            double length = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, rigid.DL.Length);
                            m_LocalXPage.SetValues(rigid.XDir.X, rigid.XDir.Y, rigid.XDir.Z, rigid);
                            Length.Text = string.Format(ParamsDatabaseConfig.HiddenString(528), length);
                            Mass.Text = string.Format(ParamsDatabaseConfig.HiddenString(528), mass);
                            m_LabelPage.SetLabel(rigid.Label);
                            m_MaterialPage.SetCurrentMaterial(m_SelectionController.model, rigid.Material);
                            ButtonFrame.Height = 55;
                        }
                    }
                }
                // The material page refreshes for every single selection, including objects that
                // are neither a node nor a rigid.
                m_MaterialPage.SelectionChanged(m_SelectionController.model);
            }
            else
            {
                // The message depends on whether the selection type is NODE. The text is skipped
                // when no application is set, but the 40-pixel message frame is still shown.
                if (m_Application != null)
                {
                    if (m_SelectionController.GetSelectionType() != SelectionType.NODE)
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(648));
                    }
                    else
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    }
                }
                MessageFrame.Height = 40;
                RigidFrame.Visibility = System.Windows.Visibility.Hidden;
            }
            // Requires SetDrawController to have been called before any selection reaches this
            // point.
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// A specification change rebuilds the panel the same way a selection change does, which
        /// picks up the new current material.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
        }

        /// <summary>
        /// Only the orientation page reacts to mouse picks.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (m_startPageActive == false) return;
            m_OrientationPage.MouseDownWithSelection(aSelectedObject);
        }

        /// <summary>
        /// Draws the child page overlays, then the insert arrow running from m_To plus the
        /// direction to m_To. Example: node at (1,0,0) with direction (0,0,1) gives a blue arrow
        /// from (1,0,1) to (1,0,0). When an element is selected, both of its node names are
        /// labelled.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (ParamsDatabaseConfig.InvokeReponse(572)) return;
            if (m_startPageActive == false) return;
            if (m_DrawController == null) return;
            m_OrientationPage.DrawOverlay(aScene, null, m_DrawController.AxisZ);
            m_InsertionPage.DrawOverlay(aScene);
            m_LocalXPage.DrawOverlay(aScene);
            if (m_DirectionNew == true)
            {
                m_DrawController.DrawArrowOverlay(m_To.X + m_Direction.X, m_To.Y + m_Direction.Y, m_To.Z + m_Direction.Z, m_To.X, m_To.Y, m_To.Z, System.Drawing.Color.Blue, 1, 0.25);
            }
            if (m_SelectionController.selectedList.Count > 0)
            {
                if (m_SelectionController.selectedList[0] is Element)
                {
                    Element element = (Element)m_SelectionController.selectedList[0];
                    m_DrawController.DrawTextOverlay(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, element.Node1.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
                    m_DrawController.DrawTextOverlay(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, element.Node2.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
                }
            }
        }

        #endregion IObdanixLeftPage Members

        #region Private Methods

        /// <summary>
        /// Callback from the orientation page with an offset (dx, dy, dz) and an optional end node.
        /// The Length box is not read; only the mass text and local X values are used. Layer, label
        /// and material are written into the shared current piping values before the next-node page
        /// validates them, so an aborted call still leaves those writes in place.
        /// </summary>
        private void AddRigid(double dx, double dy, double dz, Node endNode)
        {
            if (ParamsDatabaseConfig.InvokeReponse(564)) return;
            if (m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(328)));
                return;
            }
            if (m_SelectionController.selectedList.Count != 1) return;
            var node = m_SelectionController.selectedList[0] as Node;
            if (node == null) return;
            double resizedMass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            m_LocalXPage.GetValues(out double localX, out double localY, out double localZ);
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            var selectedMaterial = m_MaterialPage.GetSelectedMaterial();
            if (selectedMaterial != null)
            {
                m_SpecController.currentPipingValues.SpecMaterial = selectedMaterial;
            }
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                return;
            }
            // The selection type is NORMAL while the command is added and is set back to NODE
            // afterwards.
            m_SelectionController.SetSelectionType(SelectionType.NORMAL);
            var addRigidCommand = new AddRigidCommand(m_SelectionController.model, node, endNode, dx, dy, dz, localX, localY, localZ, 0.01, resizedMass, m_SpecController.currentPipingValues, -1);
            m_CommandController.AddCommand(addRigidCommand);
            m_SelectionController.SetSelectionType(SelectionType.NODE);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            // Reloads the next-node page from the updated shared values, ready for the next rigid.
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Callback from the insertion page. Unlike AddRigid, a missing spec material makes it
        /// return silently without a message.
        /// </summary>
        private void InsertRigid(InsertMode insertMode)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(568)) return;
            if (m_SelectionController.selectedList.Count != 1) return;
            var node = m_SelectionController.selectedList[0] as Node;
            if (node == null || m_SpecController.currentPipingValues.SpecMaterial == null) return;
            double length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            double resizedMass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            m_LocalXPage.GetValues(out double localX, out double localY, out double localZ);
            // Written as !(length > 0) so that zero, negative values and NaN are all rejected.
            if (!(length > 0))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            var selectedMaterial = m_MaterialPage.GetSelectedMaterial();
            if (selectedMaterial != null)
            {
                m_SpecController.currentPipingValues.SpecMaterial = selectedMaterial;
            }
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                return;
            }
            var insertRigidCommand = new InsertRigidCommand(m_SelectionController.model, node, length, insertMode, localX, localY, localZ, 0.01, resizedMass, m_SpecController.currentPipingValues);
            m_CommandController.AddCommand(insertRigidCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        #endregion Private Methods

        #region Handle XAML events

        /// <summary>
        /// Removes only a single selected rigid, wrapped in a one-item list, through the command
        /// controller so the removal can be undone.
        /// </summary>
        void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectionController.selectedList.Count == 1)
            {
                var rigid = m_SelectionController.selectedList[0] as Rigid;
                if (rigid != null)
                {
                    var removeEltsCommand = new RemoveElementCommand(m_SelectionController.model, new List<Element>() { rigid }, true);
                    m_CommandController.AddCommand(removeEltsCommand);
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Re-runs the insertion preview with the current length, but only for a node with two
        /// elements. SetInsertMode also calls it with null arguments.
        /// </summary>
        void Length_SelectionChanged(object sender, RoutedEventArgs e)
        {
            double length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);

            if (m_SelectionController.selectedList.Count == 1)
            {
                var node = m_SelectionController.selectedList[0] as Node;
                if (node != null && node.Elements.Count == 2)
                {
                    m_InsertionPage.InitializePage(node, length);
                }
            }
        }

        /// <summary>
        /// The label and checkbox always change together. Hidden keeps their layout space, unlike
        /// Collapsed.
        /// </summary>
        void TestInsertVisibility(bool visible)
        {
            if (visible == true)
            {
                InsertText.Visibility = System.Windows.Visibility.Visible;
                ChkInsert.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                InsertText.Visibility = System.Windows.Visibility.Hidden;
                ChkInsert.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// SelectionChanged also calls this directly with null arguments after setting IsChecked,
        /// so the checkbox state decides the mode.
        /// </summary>
        void ChkInsert_Click(object sender, RoutedEventArgs e)
        {
            if (m_StartNode == null)
                return;
            SetInsertMode(ChkInsert.IsChecked.Value);
        }

        /// <summary>
        /// Builds a rigid along m_Direction scaled by the typed length, with no end node. Example:
        /// direction (1,0,0) and a length that converts to 2 in MKS give dx=2, dy=0, dz=0. Material
        /// and length are checked before any shared value is changed.
        /// </summary>
        void Create_Click(object sender, RoutedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(580)) return;
            if (m_SelectionController.selectedList.Count != 1) return;
            var node = m_SelectionController.selectedList[0] as Node;
            if (node == null) return;
            if (m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(328)));
                return;
            }
            double length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (!(length > 0))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }
            double resizedMass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            m_LocalXPage.GetValues(out double localX, out double localY, out double localZ);
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            var selectedMaterial = m_MaterialPage.GetSelectedMaterial();
            if (selectedMaterial != null)
            {
                m_SpecController.currentPipingValues.SpecMaterial = selectedMaterial;
            }
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                return;
            }
            m_SelectionController.SetSelectionType(SelectionType.NORMAL);
            var addRigidCommand = new AddRigidCommand(m_SelectionController.model, node, null, (m_Direction.X * length), (m_Direction.Y * length), (m_Direction.Z * length), localX, localY, localZ, 0.01, resizedMass, m_SpecController.currentPipingValues, -1);
            m_CommandController.AddCommand(addRigidCommand);
            m_SelectionController.SetSelectionType(SelectionType.NODE);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Builds a fresh set of piping values from the rigid's own material rather than editing
        /// the shared ones. Only layer, label and joint type are copied in, plus the picked
        /// material if any. The rigid keeps its diameter, and the Length box is not read.
        /// </summary>
        void Modify_Click(object sender, RoutedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(576)) return;
            if (m_SelectionController.selectedList.Count != 1) return;
            var rigid = m_SelectionController.selectedList[0] as Rigid;
            if (rigid != null)
            {
                double resizedMass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
                m_LocalXPage.GetValues(out double localX, out double localY, out double localZ);
                var currentPipingValues = CurrentPipingValues.CreateCurrentPipingValuesFromMaterial(m_SelectionController.model, rigid.Material);
                currentPipingValues.Layer = m_LayerController.CurrentLayer;
                currentPipingValues.Label = m_LabelPage.GetLabel();
                currentPipingValues.NodeJointType = m_SpecController.currentPipingValues.NodeJointType;
                var selectedMaterial = m_MaterialPage.GetSelectedMaterial();
                if (selectedMaterial != null)
                {
                    currentPipingValues.SpecMaterial = selectedMaterial;
                }
                var modifiedRigid = new ModifyRigidCommand(m_SelectionController.model, rigid, localX, localY, localZ, rigid.Diameter, resizedMass, currentPipingValues);
                m_CommandController.AddCommand(modifiedRigid);//for undo,redo
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            }
        }

        /// <summary>
        /// Switches between two layouts. With insert on, orientation picking is closed and the
        /// arrow is shown; a visible button frame (free end) shows Create, otherwise the insertion
        /// frame opens. With insert off, orientation picking is restored at the node, insertion is
        /// closed, Create is hidden and Length is disabled.
        /// </summary>
        void SetInsertMode(bool insert)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(584)) return;
            if (insert == true)
            {
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                m_DirectionNew = true;
                if (ButtonFrame.Visibility == System.Windows.Visibility.Visible)
                {
                    Create.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    InsertionFrame.Height = m_InsertionFrameDefaultHeight;
                    m_InsertionPage.SetActive(true);
                }
                Length.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = m_OrientationFrameDefaultHeight;
                m_OrientationPage.SetActive(true);
                // Reached through ChkInsert_Click only after m_StartNode was set from a single
                // selected node, so the list holds one item.
                var node = m_SelectionController.selectedList[0] as Node;
                if (node != null)
                {
                    m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                }
                InsertionFrame.Height = 0;
                m_InsertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                m_DirectionNew = false;
                Create.Visibility = System.Windows.Visibility.Hidden;
                Length.IsEnabled = false;
            }
            // Refreshes the insertion preview for the new mode, then redraws so the arrow appears
            // or disappears.
            Length_SelectionChanged(null, null);
            m_DrawController.InvalidateScene(false);
        }

        #endregion Handle XAML events
    }
}
