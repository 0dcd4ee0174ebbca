/*
 * Drives a side page for creating, inserting, changing and removing sockets on a piping model,
 * based on what is currently selected. The constructor hosts a set of child pages in frames and
 * hands CreateSocket and InsertSocket to the orientation and insertion pages as callbacks. The
 * Set* methods pass the application and controllers down to those pages, and they must run before
 * InitializePage, which does nothing until a selection controller exists. SelectionChanged looks
 * at the single selected node or socket and collapses or restores frames and buttons to pick a
 * layout. Each action reads the Length, Mass and Thickness boxes, converts them to MKS, fills
 * piping values, hands a command to the command controller and clears the selection. DrawOverlay
 * draws previews while the page is active.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Layers;
using Obdanix.SDK;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// SocketPage.xaml 的互動邏輯
    /// </summary>
    public partial class SocketPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Each child page is created and navigated into its own frame. The orientation and
        /// insertion pages get CreateSocket and InsertSocket as callbacks, so their own controls
        /// trigger socket creation on this page. The effective-properties page is also handed its
        /// frame.
        /// </summary>
        public SocketPage(CommandController aCommandController)
        {
            InitializeComponent();
            this.m_CommandController = aCommandController;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            m_LocalXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(m_LocalXPage);
            m_SectionPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(m_SectionPage);
            m_OrientationPage = new OrientationPage(CreateSocket);
            OrientationFrame.NavigationService.Navigate(m_OrientationPage);
            m_InsertionPage = new InsertionPage(InsertSocket);
            InsertionFrame.NavigationService.Navigate(m_InsertionPage);
            m_EffectivePropertiesPage = new EffectivePropertiesPage();
            m_EffectivePropertiesPage.SetFrame(EffectivePropertiesFrame);
            EffectivePropertiesFrame.NavigationService.Navigate(m_EffectivePropertiesPage);
            m_NextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodePage);
            m_LabelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_LabelPage);
            // These are the only copy of the frames' designed heights. SelectionChanged and
            // UpdateInsertMode later set these frames to 0.0 to hide them and restore these values
            // to show them again, so the heights must be read here, before any of that runs.
            m_OrientationFrameHeight = OrientationFrame.Height;
            m_InsertionFrameHeight = InsertionFrame.Height;
            m_SectionFrameHeight = SectionFrame.Height;
            m_NextNodeFrameHeight = NextNodeFrame.Height;
        }
        /// <summary>
        /// TranslateAll uses this without a null check, so SetApplication must be called before
        /// translation. SelectionChanged checks it for null before writing its message.
        /// </summary>
        IObdanixApplication application = null;
        CommandController m_CommandController;
        DrawController m_DrawController;
        SpecController m_SpecController;
        SelectionController m_SelectionController;
        LayerController m_LayerController;
        TitlePage m_TitlePage;
        MessagePage m_MessagePage;
        LocalXPage m_LocalXPage;
        SectionPage m_SectionPage;
        OrientationPage m_OrientationPage;
        InsertionPage m_InsertionPage;
        EffectivePropertiesPage m_EffectivePropertiesPage;
        NextNodePage m_NextNodePage;
        LabelPage m_LabelPage;
        /// <summary>
        /// Holds the selected node's coordinates, zeroed on every selection change. DrawOverlay
        /// uses it as one end of the direction arrow.
        /// </summary>
        devDept.Geometry.Point3D m_SelectedNodeCoordinates = new devDept.Geometry.Point3D();
        /// <summary>
        /// CalculateDirection fills this by ref. Create_Click scales it by the typed length, so a
        /// direction of (0,0,1) and a length of 0.3 give an offset of (0,0,0.3). DrawOverlay adds
        /// it to the node coordinates for the other end of the arrow.
        /// </summary>
        Vector3D m_NodeDirection;
        /// <summary>
        /// True while insert mode is checked for a node. DrawOverlay draws the arrow only in this
        /// state, and FinalizePage redraws the scene only if it was set.
        /// </summary>
        bool isCreatingMode = false;

        double distance;
        /// <summary>
        /// Designed heights saved by the constructor and restored when the matching frame must
        /// reappear. A value of 0.0 in the frame itself means it is collapsed.
        /// </summary>
        double m_OrientationFrameHeight = 0;
        double m_InsertionFrameHeight = 0;
        double m_SectionFrameHeight = 0;
        double m_NextNodeFrameHeight = 0;

        /// <summary>
        /// True only between InitializePage and FinalizePage. SelectionChanged, DrawOverlay and
        /// MouseDownWithSelection do nothing while it is false.
        /// </summary>
        bool m_IsActive = false;

        /// <summary>
        /// Non-null only after SelectionChanged finds exactly one node selected. ChkInsert_Click
        /// returns early when this is null, so a socket selection never toggles insert mode.
        /// </summary>
        Node m_SelectedNode = null;

        /// <summary>
        /// Passes the application to the child pages that take one (the title, message and label
        /// pages do not) and keeps it for translation and messages.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_InsertionPage.SetApplication(application);
            m_LocalXPage.SetApplication(application);
            m_EffectivePropertiesPage.SetApplication(application);
            m_SectionPage.SetApplication(application);
            m_OrientationPage.SetApplication(application);
            this.application = application;
            m_NextNodePage.SetApplication(application);
        }

        /// <summary>
        /// The orientation, section and effective-properties pages share this controller.
        /// InitializePage and SelectionChanged return early until it is set.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.m_SelectionController = aSelectionController;
            m_OrientationPage.SetSelectionController(this.m_SelectionController);
            m_SectionPage.SetSelectionController(this.m_SelectionController);
            m_EffectivePropertiesPage.SetSelectionController(this.m_SelectionController);
        }

        /// <summary>
        /// Only the section page receives the spec controller. This page reads its shared
        /// currentPipingValues in every create and insert action.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            this.m_SpecController = aSpecController;
            m_SectionPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// SelectionChanged and UpdateInsertMode call InvalidateScene on this controller without a
        /// null check, so it must be set before the page becomes active.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            this.m_DrawController = aDrawController;
            m_OrientationPage.SetDrawController(aDrawController);
            m_InsertionPage.SetDrawController(aDrawController);
            m_LocalXPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// The create and insert actions copy CurrentLayer from this controller into the piping
        /// values. Without it those actions would fail.
        /// </summary>
        public void SetLayerController(LayerController aLayerController)
        {
            this.m_LayerController = aLayerController;
        }

        /// <summary>
        /// Sets the title, the description and the default message from translated
        /// ParamsDatabaseConfig strings, then lets each child page translate itself.
        /// </summary>
        public void TranslateAll()
        {
            m_TitlePage.Title.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(668));
            m_TitlePage.Description.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(672));
            m_MessagePage.Message.Text = this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(664));
            m_LocalXPage.TranslateAll();
            m_SectionPage.TranslateAll();
            m_OrientationPage.TranslateAll();
            m_InsertionPage.TranslateAll();
            m_EffectivePropertiesPage.TranslateAll();
            m_NextNodePage.TranslateAll();
            m_LabelPage.TranslateAll();
        }

        /// <summary>
        /// m_IsActive is set before SelectionChanged runs, because SelectionChanged returns at once
        /// while the page is inactive. The unit tooltips use ShowOnDisabled because the boxes are
        /// disabled in several layouts, such as Length for a selected socket.
        /// </summary>
        public void InitializePage()
        {
            if (m_SelectionController == null)
            {
                return;
            }

            m_IsActive = true;
            m_SectionPage.InitializePage(0);
            m_EffectivePropertiesPage.InitializePage();
            m_NextNodePage.InitializePage();
            m_LabelPage.InitializePage();
            SelectionChanged();

            Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Length.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            Mass.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Mass.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Mass);
            Thickness.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Thickness.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
        }

        /// <summary>
        /// Clearing m_IsActive first makes any selection or overlay callbacks during the child
        /// pages' finalization return early. The scene is redrawn only when the insert arrow may
        /// still be on screen.
        /// </summary>
        public void FinalizePage()
        {
            m_IsActive = false;
            if (isCreatingMode)
            {
                isCreatingMode = false;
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
        /// Resets all per-selection state to a baseline and then picks one of three layouts. Fewer
        /// or more than one selected item shows a message, one node shows the create or insert
        /// layout, and one socket shows the edit layout.
        /// </summary>
        public void SelectionChanged()
        {
            if (m_SelectionController == null)
            {
                return;
            }
            if (!m_IsActive)
            {
                return;
            }

            m_SelectedNode = null;
            isCreatingMode = false;
            m_SelectedNodeCoordinates.X = 0.0;
            m_SelectedNodeCoordinates.Y = 0.0;
            m_SelectedNodeCoordinates.Z = 0.0;
            m_NodeDirection.X = 0.0;
            m_NodeDirection.Y = 0.0;
            m_NodeDirection.Z = 0.0;
            // ButtonFrame ends this reset visible at 55. Only the two-element node branch hides it
            // again, and UpdateInsertMode reads that visibility to choose between the Create
            // button and the insertion frame.
            ButtonFrame.Height = 0.0;
            SectionFrame.Height = 0.0;
            NextNodeFrame.Height = 0.0;
            m_TitlePage.ShowDatabaseButton(false);
            ButtonFrame.Visibility = Visibility.Visible;
            ButtonFrame.Height = 55.0;
            UpdateInsertVisibility(false);

            // The cast requires selectedList to be a List<object>; any other type throws here.
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            // With zero or several items selected, the message depends on whether the selection
            // type is SOCKET.
            if (selectedList.Count != 1)
            {
                if (application != null)
                {
                    if (m_SelectionController.GetSelectionType() != SelectionType.SOCKET)
                    {
                        m_MessagePage.Message.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(676));
                    }
                    else
                    {
                        m_MessagePage.Message.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    }
                }
                // The early return still invalidates the scene so overlays from the previous
                // selection disappear.
                MessageFrame.Height = 40.0;
                SocketPanel.Visibility = Visibility.Hidden;
                m_DrawController.InvalidateScene(false);
                return;
            }

            MessageFrame.Height = 0.0;
            SocketPanel.Visibility = Visibility.Visible;
            // Baseline field values for a one-item selection. Local X is zeroed with no owning
            // socket, and Thickness is left empty, which every action reads as factor 2.0.
            m_LocalXPage.SetValues(0.0, 0.0, 0.0, null);
            Length.Text = ParamsDatabaseConfig.HiddenString(140);
            Length.IsEnabled = true;
            Mass.Text = ParamsDatabaseConfig.HiddenString(140);
            Thickness.Text = "";
            Create.Visibility = Visibility.Hidden;
            Modify.Visibility = Visibility.Hidden;
            Remove.Visibility = Visibility.Hidden;
            OrientationFrame.Height = 0.0;
            m_OrientationPage.SetActive(false);
            InsertionFrame.Height = 0.0;
            m_InsertionPage.SetActive(false);
            m_TitlePage.ShowDatabaseButton(true);

            Node node = selectedList[0] as Node;
            if (node != null)
            {
                m_SelectedNode = node;
                m_SelectedNodeCoordinates.X = node.Coor.X;
                m_SelectedNodeCoordinates.Y = node.Coor.Y;
                m_SelectedNodeCoordinates.Z = node.Coor.Z;
                ModelHelper.CalculateDirection(node, ref m_NodeDirection, null);

                // An end node with one element that is neither a valve special node nor a bend
                // node starts in append mode. The orientation page is set up first, then
                // UpdateInsertMode(true) collapses it again. Because ButtonFrame is still visible,
                // the Create button appears, and unchecking the box brings the orientation page
                // back.
                if (node.Elements.Count == 1
                    && ModelHelper.IsNodeaValveSpecialNode(m_SelectionController.model, node) == null
                    && ModelHelper.IsNodeABendNode3(m_SelectionController.model, node) == null)
                {
                    m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                    OrientationFrame.Height = m_OrientationFrameHeight;
                    m_OrientationPage.SetActive(true);
                    UpdateInsertVisibility(true);
                    ChkInsert.IsChecked = true;
                    // Passing null for sender and arguments runs the same logic as a user click.
                    // It depends on m_SelectedNode having been set just above.
                    ChkInsert_Click(null, null);
                }
                else if (node.Elements.Count == 2)
                {
                    // A node between two elements gets no Create button. With ButtonFrame hidden,
                    // UpdateInsertMode(true) opens the insertion frame instead.
                    ButtonFrame.Height = 0.0;
                    ButtonFrame.Visibility = Visibility.Hidden;
                    UpdateInsertVisibility(true);
                    ChkInsert.IsChecked = true;
                    ChkInsert_Click(null, null);
                }
                else
                {
                    // Any other node, including a one-element valve or bend node, gets the
                    // checkbox hidden and unchecked. UpdateInsertMode(false) then shows the
                    // orientation page.
                    UpdateInsertVisibility(false);
                    ChkInsert.IsChecked = false;
                    ChkInsert_Click(null, null);
                    Length.IsEnabled = false;
                }
                // The next-node frame is shown for every single-node selection, whatever the
                // branch.
                NextNodeFrame.Height = m_NextNodeFrameHeight;
            }
            else if (selectedList[0] is Socket)
            {
                // The edit layout fills the fields from the existing socket in model units. Length
                // is read-only because Modify_Click does not take a length.
                Socket socket = (Socket)selectedList[0];
                Length.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, socket.DL.Length, 20, false);
                Length.IsEnabled = false;
                ButtonFrame.Height = 55.0;
                m_LocalXPage.SetValues(socket.XDir.X, socket.XDir.Y, socket.XDir.Z, socket);
                SectionFrame.Height = m_SectionFrameHeight;
                Mass.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, socket.Mass, 20, false);
                // A factor of 2.0 is shown as an empty box. The actions turn an empty box back
                // into 2.0, so an unchanged socket round-trips.
                if (socket.ThicknessFactor != 2.0)
                {
                    Thickness.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, socket.ThicknessFactor, 20, false);
                }
                else
                {
                    Thickness.Text = "";
                }
                m_LabelPage.SetLabel(socket.Label);
                Modify.Visibility = Visibility.Visible;
                Remove.Visibility = Visibility.Visible;
            }

            // The scene is redrawn for both the node and the socket layouts.
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Callback run by the orientation page, which supplies the offset dx, dy, dz and an
        /// optional next node; the Length box is not read here. It needs exactly one selected node
        /// and a spec section, pipe and material; otherwise it returns without doing anything.
        /// </summary>
        private void CreateSocket(double dx, double dy, double dz, Node aNextNode)
        {
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null || m_SpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            // An empty Thickness box means factor 2.0. The same rule appears in all four actions
            // and matches how SelectionChanged displays 2.0.
            double mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            m_LocalXPage.GetValues(out xDirX, out xDirY, out xDirZ);
            double effectiveDiameter, effectiveThickness;
            m_EffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            // These writes go into the spec controller's shared currentPipingValues object, not a
            // copy made here. They stay set for later actions.
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;

            // The next-node page can reject the values, which stops creation before any command is
            // built.
            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                return;
            }

            // The selection type is NONE while the command is added and set back to SOCKET
            // afterwards. The selection is then cleared and plugins are notified.
            m_SelectionController.SetSelectionType(SelectionType.NONE);
            AddSocketCommand command = new AddSocketCommand(m_SelectionController.model, node, aNextNode, dx, dy, dz,
                xDirX, xDirY, xDirZ, mass, thickness, m_SpecController.currentPipingValues, -1);
            m_CommandController.AddCommand(command);
            m_SelectionController.SetSelectionType(SelectionType.SOCKET);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            // Lets the next-node page reset its part of the shared piping values for the next
            // creation.
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Appends a socket along the node's direction. The offset is m_NodeDirection times the
        /// typed Length, and no next node is passed.
        /// </summary>
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            double length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            // The negated test also rejects NaN, not only zero and negative lengths.
            if (!(length > 0.0))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }

            double mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            m_LocalXPage.GetValues(out xDirX, out xDirY, out xDirZ);
            double effectiveDiameter, effectiveThickness;
            m_EffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;

            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                return;
            }

            m_SelectionController.SetSelectionType(SelectionType.NONE);
            AddSocketCommand command = new AddSocketCommand(m_SelectionController.model, node, null,
                m_NodeDirection.X * length, m_NodeDirection.Y * length, m_NodeDirection.Z * length,
                xDirX, xDirY, xDirZ, mass, thickness, m_SpecController.currentPipingValues, -1);
            m_CommandController.AddCommand(command);
            m_SelectionController.SetSelectionType(SelectionType.SOCKET);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Callback from the insertion page, which supplies the insert mode. It passes the typed
        /// length and the node to InsertSocketCommand. Unlike the create paths, it does not change
        /// the selection type around the command.
        /// </summary>
        private void InsertSocket(InsertMode insertMode)
        {
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            double length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (!(length > 0.0))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }

            double mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            m_LocalXPage.GetValues(out xDirX, out xDirY, out xDirZ);
            double effectiveDiameter, effectiveThickness;
            m_EffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;

            if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                return;
            }

            InsertSocketCommand command = new InsertSocketCommand(m_SelectionController.model, node, length, insertMode,
                xDirX, xDirY, xDirZ, mass, thickness, m_SpecController.currentPipingValues);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
        }

        /// <summary>
        /// Builds new piping values from the existing socket instead of using the shared
        /// currentPipingValues. Section, material, effective properties and label from the child
        /// pages override those values, while mass, thickness and local X come from the boxes.
        /// </summary>
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            if (!(selectedList[0] is Socket))
            {
                return;
            }
            Socket socket = (Socket)selectedList[0];

            double mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            m_LocalXPage.GetValues(out xDirX, out xDirY, out xDirZ);

            PipeModel pipe;
            SpecificationPipe specificationPipe;
            m_SectionPage.GetSection(out pipe, out specificationPipe);
            string materialName;
            MaterialModel material;
            m_SectionPage.GetMaterial(out materialName, out material);
            double effectiveDiameter, effectiveThickness;
            m_EffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            CurrentPipingValues pipingValues = CurrentPipingValues.CreateCurrentPipingValuesFromPiping(m_SelectionController.model, socket);
            pipingValues.SpecSection = specificationPipe;
            pipingValues.SectionName = specificationPipe.ID;
            pipingValues.SpecPipe = pipe;
            pipingValues.MaterialName = materialName;
            pipingValues.SpecMaterial = material;
            pipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            pipingValues.MKS_EffectiveThickness = effectiveThickness;
            pipingValues.Label = m_LabelPage.GetLabel();

            ModifySocketCommand command = new ModifySocketCommand(m_SelectionController.model, socket, xDirX, xDirY, xDirZ, mass, thickness, pipingValues);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Removes only a single selected socket, wrapped in a one-element list for the generic
        /// remove command.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Socket socket = selectedList[0] as Socket;
            if (socket == null)
            {
                return;
            }

            RemoveElementCommand command = new RemoveElementCommand(m_SelectionController.model, new List<Element>() { socket }, true);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Only for a node between two elements does it refresh the insertion page with the node
        /// and the converted length. UpdateInsertMode calls it with null arguments after each mode
        /// switch so the preview follows the mode.
        /// </summary>
        private void Length_SelectionChanged(object sender, RoutedEventArgs e)
        {
            double length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null)
            {
                return;
            }
            if (node.Elements.Count != 2)
            {
                return;
            }
            m_InsertionPage.InitializePage(node, length);
        }

        /// <summary>
        /// Draws nothing until the draw and spec controllers are set, the page is active and a spec
        /// pipe is chosen.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (m_DrawController == null)
            {
                return;
            }
            if (!m_IsActive)
            {
                return;
            }
            if (m_SpecController == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }

            // When the section page yields no section, a temporary one with id -1 and an empty
            // name is built from the spec pipe's outside diameter and thickness, converted to MKS.
            PipeSection section = m_SectionPage.GetSection(m_SelectionController.model);
            if (section == null)
            {
                section = new PipeSection(-1, "",
                    m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.OutsideDiameter),
                    m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.Thickness));
            }
            m_OrientationPage.DrawOverlay(aScene, section, m_LocalXPage.GetXDir());
            m_InsertionPage.DrawOverlay(aScene);
            m_LocalXPage.DrawOverlay(aScene);

            // The arrow runs between the node shifted by m_NodeDirection and the node itself, so
            // its drawn length equals the direction vector's length.
            if (isCreatingMode)
            {
                m_DrawController.DrawArrowOverlay(m_SelectedNodeCoordinates.X + m_NodeDirection.X, m_SelectedNodeCoordinates.Y + m_NodeDirection.Y, m_SelectedNodeCoordinates.Z + m_NodeDirection.Z,
                    m_SelectedNodeCoordinates.X, m_SelectedNodeCoordinates.Y, m_SelectedNodeCoordinates.Z, System.Drawing.Color.Blue, 1f, 0.25);
            }

            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            // Only the first selected item is checked. If it is an element, the names of both its
            // end nodes are drawn at their coordinates.
            if (selectedList.Count > 0 && selectedList[0] is Element)
            {
                Element sampleElement = (Element)selectedList[0];
                m_DrawController.DrawTextOverlay(sampleElement.Node1.Coor.X, sampleElement.Node1.Coor.Y, sampleElement.Node1.Coor.Z,
                    sampleElement.Node1.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
                m_DrawController.DrawTextOverlay(sampleElement.Node2.Coor.X, sampleElement.Node2.Coor.Y, sampleElement.Node2.Coor.Z,
                    sampleElement.Node2.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
            }
        }

        /// <summary>
        /// A change of spec reruns the whole selection layout so the fields reflect the new spec.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
        }

        /// <summary>
        /// Looks up a catalog socket by the spec library's standard and a DN, then writes its
        /// length, mass and thickness factor into the boxes.
        /// </summary>
        private void LoadSocketDefaults(object sender)
        {
            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }

            // Without a chosen section, the size must come from the tag page of a selected socket.
            string dN = m_SpecController.currentPipingValues.SpecSection != null ? m_SpecController.currentPipingValues.SpecSection.DN : null;
            string specName = m_SpecController.currentSpecificationName;
            PipingLibraryModel specLibrary = m_SpecController.GetPipingLibraryOfSpec(specName);
            // For a selected socket, the DN comes from the section page and replaces the one from
            // the current spec section.
            if (selectedList[0] is Socket)
            {
                PipeModel pipe;
                SpecificationPipe specificationPipe;
                m_SectionPage.GetSection(out pipe, out specificationPipe);
                dN = specificationPipe.DN;
            }
            if (dN == null)
            {
                return;
            }
            if (specLibrary == null)
            {
                return;
            }

            // The default is overwritten by the out argument of SelectComponentSocket.
            UNITSYSTEM uNITSYSTEM = default(UNITSYSTEM);
            SocketTypeItem curSocket = m_SpecController.SelectComponentSocket(specLibrary.Standard, dN, out uNITSYSTEM);
            if (curSocket == null)
            {
                return;
            }
            // Catalog values are in the unit system the library reports, so they are converted
            // into the model's units. The thickness factor is written as a raw number, with 2.0
            // shown as empty.
            Units libraryUnits = new Units(uNITSYSTEM);
            Length.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Length, curSocket.Length).ToString();
            Mass.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Mass, curSocket.Mass).ToString();
            Thickness.Text = ((curSocket.ThicknessFactor == 2.0) ? "" : curSocket.ThicknessFactor.ToString());
        }

        /// <summary>
        /// The checkbox copies the label's visibility, so the two are always shown or hidden
        /// together.
        /// </summary>
        private void UpdateInsertVisibility(bool e)
        {
            InsertText.Visibility = (e ? Visibility.Visible : Visibility.Hidden);
            ChkInsert.Visibility = InsertText.Visibility;
        }

        /// <summary>
        /// Does nothing unless a single node is selected, since only then is m_SelectedNode set.
        /// </summary>
        private void ChkInsert_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectedNode == null)
            {
                return;
            }
            UpdateInsertMode(ChkInsert.IsChecked.Value);
        }

        /// <summary>
        /// Switches between inserting or appending (true) and orienting (false). In the true
        /// branch, the ButtonFrame visibility left by SelectionChanged decides the control: the
        /// Create button for an end node, or the insertion frame for a node between two elements.
        /// </summary>
        private void UpdateInsertMode(bool insert)
        {
            if (insert)
            {
                OrientationFrame.Height = 0.0;
                m_OrientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                isCreatingMode = true;
                if (ButtonFrame.Visibility == Visibility.Visible)
                {
                    Create.Visibility = Visibility.Visible;
                }
                else
                {
                    InsertionFrame.Height = m_InsertionFrameHeight;
                    m_InsertionPage.SetActive(true);
                }
                Length.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = m_OrientationFrameHeight;
                m_OrientationPage.SetActive(true);
                // This assumes exactly one item is selected. It is reached only through
                // ChkInsert_Click, which requires m_SelectedNode, and that is set only when one node
                // is selected.
                Node node = ((List<object>)m_SelectionController.selectedList)[0] as Node;
                if (node != null)
                {
                    // Puts the orientation page back at the node's coordinates each time insert
                    // mode is turned off.
                    m_OrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                }
                InsertionFrame.Height = 0.0;
                m_InsertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                isCreatingMode = false;
                Create.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
            }
            // Refreshes the insertion preview for the new mode, then redraws the scene so the
            // arrow appears or disappears.
            Length_SelectionChanged(null, null);
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Mouse picks reach the orientation page only while this page is active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (m_IsActive)
                m_OrientationPage.MouseDownWithSelection(aSelectedObject);
        }
    }
}
