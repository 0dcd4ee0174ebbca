/*
 * Drives a WPF side page for creating, modifying and removing pipe bends in a piping model. The
 * constructor places child pages in frames. The host then injects the application and controllers
 * through the Set methods, and InitializePage switches the page on so that SelectionChanged can
 * read the selection and show, hide or collapse panels for each case it recognises. For a single
 * node, BuildBendPreview computes an arc polyline, a bend center and an exit-arrow point from the
 * node, the orientation and angle boxes and the bend length reported by BendPage, and DrawOverlay
 * paints them. The click handlers copy the child pages' values into piping values and pass add,
 * insert, modify or remove commands to the CommandController.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Pages
{
    public partial class ElbowPage : System.Windows.Controls.Page, Obdanix.MetaPiping.Conception.IObdanixLeftPage
    {

        /// <summary>
        /// Each child page is created once and shown in its own frame. BendPage reports bend-length
        /// changes through BendLengthChanged, and SectionPage reports section changes through
        /// SectionChanged.
        /// </summary>
        public ElbowPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_commandController = aCommandController;
            m_titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_titlePage);
            m_messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_messagePage);
            m_bendPage = new BendPage(BendLengthChanged);
            ElbowFrame.NavigationService.Navigate(m_bendPage);
            m_sectionPage = new SectionPage(SectionChanged);
            SectionFrame.NavigationService.Navigate(m_sectionPage);
            m_longWeldPage = new LongWeldPage();
            LongWeldFrame.NavigationService.Navigate(m_longWeldPage);
            m_nextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_nextNodePage);
            m_labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_labelPage);
            // The heights laid out in XAML are saved here because SelectionChanged collapses these
            // panels by setting Height to 0 and later restores them from these fields.
            m_orientationPanelHeight = OrientationPanel.Height;
            m_anglePanelHeight = AnglePanel.Height;
            m_centerPanelHeight = CenterPanel.Height;
            m_sectionFrameHeight = SectionFrame.Height;
            m_nextNodeFrameHeight = NextNodeFrame.Height;
        }
        private IObdanixApplication m_application;
        private CommandController m_commandController;
        private DrawController m_drawController;
        private SpecController m_specController;
        private SelectionController m_selectionController;
        private LayerController m_layerController;
        private TitlePage m_titlePage;
        private MessagePage m_messagePage;
        private BendPage m_bendPage;
        private double m_orientationPanelHeight;
        private double m_anglePanelHeight;
        private double m_centerPanelHeight;
        private double m_sectionFrameHeight;
        private double m_nextNodeFrameHeight;
        private SectionPage m_sectionPage;
        private LongWeldPage m_longWeldPage;
        private NextNodePage m_nextNodePage;
        private LabelPage m_labelPage;
        /// <summary>
        /// First selected node. It is the bend start for the preview and for single-node creation;
        /// when m_node2 is also set, the pair is the two nodes a bend is added between.
        /// </summary>
        private Node m_node1;
        private Node m_node2;
        /// <summary>
        /// Coordinates of m_node1, copied by SelectionChanged and used as the start of the
        /// previewed arc.
        /// </summary>
        private Point3D temp_pos1;
        /// <summary>
        /// Bend center computed by BuildBendPreview, one bend length away from temp_pos1.
        /// </summary>
        private Point3D m_center;
        /// <summary>
        /// Point one bend length along the exit tangent beyond the arc end. It is the start of the
        /// preview arrow and the second point of the exit line in LoginReader.
        /// </summary>
        private Point3D temp_pos_point3d;
        /// <summary>
        /// Entry direction at m_node1. After BuildBendPreview it is scaled to the bend length, so
        /// LoginReader normalizes a copy before using it.
        /// </summary>
        private Vector3D m_direction;
        /// <summary>
        /// Bend radius last reported by BendPage. While it is zero, BuildBendPreview does nothing.
        /// </summary>
        private double temp_bend_length;
        /// <summary>
        /// Set only in the single-node cases that build a preview; DrawOverlay draws the arc only
        /// while it is true.
        /// </summary>
        private bool m_drawBendPreview;
        /// <summary>
        /// Arc polyline: the start point followed by one point per angular step. LoginReader treats
        /// its last entry as the bend end point.
        /// </summary>
        private List<devDept.Geometry.Point3D> m_filter_point_list = new List<devDept.Geometry.Point3D>();
        /// <summary>
        /// True between InitializePage and FinalizePage; SelectionChanged and DrawOverlay return at
        /// once while it is false.
        /// </summary>
        private bool m_initialized;

        /// <summary>
        /// Passes the application to the bend, section, long-weld and next-node pages; the label
        /// page is not given it. TranslateAll reads m_application without a null check, so this
        /// must be called before TranslateAll.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_application = application;
            m_bendPage.SetApplication(application);
            m_sectionPage.SetApplication(application);
            m_longWeldPage.SetApplication(application);
            m_nextNodePage.SetApplication(application);
        }

        /// <summary>
        /// The section, long-weld and bend pages share this selection controller. InitializePage
        /// and SelectionChanged do nothing while it is null.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_selectionController = aSelectionController;
            m_sectionPage.SetSelectionController(m_selectionController);
            m_longWeldPage.SetSelectionController(m_selectionController);
            m_bendPage.SetSelectionController(m_selectionController);
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_drawController = aDrawController;
        }

        /// <summary>
        /// The bend, section and long-weld pages share this controller. Its currentPipingValues is
        /// the shared state that SelectionChanged, SectionChanged and LoginReader read and write.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            m_specController = aSpecController;
            m_bendPage.SetSpecificationController(aSpecController);
            m_sectionPage.SetSpecificationController(aSpecController);
            m_longWeldPage.SetSpecificationController(aSpecController);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            m_layerController = aLayerController;
        }

        /// <summary>
        /// Sets the title, description and message from translated strings, then has each of the
        /// five child pages translate its own controls.
        /// </summary>
        public void TranslateAll()
        {
            m_titlePage.Title.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(468));
            m_titlePage.Description.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(472));
            m_messagePage.Message.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(476));
            m_bendPage.TranslateAll();
            m_sectionPage.TranslateAll();
            m_longWeldPage.TranslateAll();
            m_nextNodePage.TranslateAll();
            m_labelPage.TranslateAll();
        }

        public void InitializePage()
        {
            string angularUnit;

            if (ParamsDatabaseConfig.InvokeReponse(404))
                return;

            // Without a selection controller the page stays uninitialized, so SelectionChanged and
            // DrawOverlay keep returning early.
            if (m_selectionController == null)
                return;

            // The flag is set before SelectionChanged is called below, because SelectionChanged
            // returns at once while it is false.
            m_initialized = true;
            m_bendPage.InitializePage();
            m_sectionPage.InitializePage(0);
            m_longWeldPage.InitializePage();
            m_nextNodePage.InitializePage();
            m_labelPage.InitializePage();

            SelectionChanged();

            // The angle unit label of the model becomes the tooltip of all four angle boxes, and
            // the tooltip stays visible even while a box is disabled.
            angularUnit = m_selectionController.model.Units.GetUnitLabel(UNIT.Angle);

            Azimuth.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Azimuth.ToolTip = angularUnit;
            Elevation.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Elevation.ToolTip = m_selectionController.model.Units.GetUnitLabel(UNIT.Angle);
            Rotation.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Rotation.ToolTip = m_selectionController.model.Units.GetUnitLabel(UNIT.Angle);
            Angle.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Angle.ToolTip = m_selectionController.model.Units.GetUnitLabel(UNIT.Angle);
        }

        public void FinalizePage()
        {
            // Clearing the flag first stops DrawOverlay from drawing. The scene is redrawn only if
            // a preview was showing, so that the preview disappears.
            m_initialized = false;
            m_labelPage.FinalizePage();
            m_nextNodePage.FinalizePage();
            m_sectionPage.FinalizePage();
            m_longWeldPage.FinalizePage();

            if (m_drawBendPreview)
            {
                m_drawBendPreview = false;
                m_drawController.InvalidateScene(false);
            }
        }

        /// <summary>
        /// Rebuilds the page state from the current selection. After its guards it resets the node
        /// fields and the layout, then handles three cases: one node or one bend, exactly two
        /// nodes, or anything else, which shows a message instead of the elbow panel. It ends by
        /// invalidating the scene, so m_drawController must already be set.
        /// </summary>
        public void SelectionChanged()
        {
            Node n;
            bool isValidNode;
            double outsideDiameter;
            SpecificationBend b;
            Pipe pipe1, pipe2;
            Bend bd;
            SpecOptions option;
            bool isUserRadius, isShortRadius;
            PipeGroupModel pgm;
            PipeModel pm;
            SpecificationBend myb;
            double radius, spacing;

            if (!ParamsDatabaseConfig.InvokeReponse(408))
                return;

            if (m_selectionController == null)
                return;

            if (!m_initialized)
                return;

            if (m_specController == null)
                return;

            // Without a current spec pipe there is no diameter, DN or PN to look bends up by, so
            // the previous state is left untouched.
            if (m_specController.currentPipingValues.SpecPipe == null)
                return;

            // Reset before the cases below so that nodes from an earlier selection cannot reach
            // LoginReader. temp_bend_length and the point list are not reset here.
            temp_pos1.X = 0.0;
            temp_pos1.Y = 0.0;
            temp_pos1.Z = 0.0;
            m_node1 = null;
            m_node2 = null;
            m_direction.X = 0.0;
            m_direction.Y = 0.0;
            m_direction.Z = 0.0;

            // Default layout: the orientation and section panels are collapsed, all three buttons
            // are hidden, and the angle, center and next-node panels are restored to their saved
            // heights. Each case below reopens what it needs.
            OrientationPanel.Height = 0.0;
            Create.Visibility = Visibility.Hidden;
            Modify.Visibility = Visibility.Hidden;
            Remove.Visibility = Visibility.Hidden;
            AnglePanel.Height = m_anglePanelHeight;
            CenterPanel.Height = m_centerPanelHeight;
            NextNodeFrame.Height = m_nextNodeFrameHeight;
            m_drawBendPreview = false;
            SectionFrame.Height = 0.0;

            if (m_selectionController.selectedList.Count == 1)
            {
                n = m_selectionController.selectedList[0] as Node;
                if (n != null)
                {
                    m_node1 = n;

                    // A node qualifies when it has zero or one element, or exactly two elements
                    // for which NodeIsBetween2NonColinearPipes returns true. A node with three or
                    // more elements never qualifies.
                    isValidNode = false;
                    if (n.Elements.Count < 2)
                    {
                        isValidNode = true;
                    }
                    else if (n.Elements.Count == 2)
                    {
                        isValidNode = ModelHelper.NodeIsBetween2NonColinearPipes(n);
                    }

                    if (isValidNode)
                    {
                        MessageFrame.Height = 0.0;
                        ElbowPanel.Visibility = Visibility.Visible;

                        // The orientation and angle boxes get fixed default texts, and the bend
                        // page angle defaults to a right angle given in radians.
                        Azimuth.Text = ParamsDatabaseConfig.HiddenString(140);
                        Elevation.Text = ParamsDatabaseConfig.HiddenString(140);
                        Rotation.Text = ParamsDatabaseConfig.HiddenString(140);
                        Angle.Text = ParamsDatabaseConfig.HiddenString(480);
                        m_bendPage.SetAngle(Math.PI / 2.0);

                        // The outside diameter is converted to MKS here and back again below, so
                        // the fallback user radius equals the spec pipe's outside diameter in
                        // display units.
                        outsideDiameter = m_specController.model.Units.ConvertToMKS(UNIT.Diameter, m_specController.currentPipingValues.SpecPipe.OutsideDiameter);

                        // Looks up the spec bend for the current pipe's DN and PN and the current
                        // material. When one is found, it becomes currentPipingValues.SpecBend and
                        // its short and long radii are offered.
                        b = m_specController.GetPipeBendByName(m_specController.currentPipingValues.SpecPipe.DN, m_specController.currentPipingValues.SpecPipe.PN, m_specController.currentPipingValues.SpecMaterial.Description, false);
                        if (b != null)
                        {
                            m_specController.currentPipingValues.SpecBend = b;
                            m_bendPage.RadioSR.IsEnabled = true;
                            m_bendPage.RadioLR.IsEnabled = true;
                            m_bendPage.SRadius.Text = m_specController.currentPipingValues.SpecBend.SR.ToString();
                            m_bendPage.LRadius.Text = m_specController.currentPipingValues.SpecBend.LR.ToString();
                            m_bendPage.UserRadius.Text = "";
                        }
                        else
                        {
                            // With no spec bend only a user radius is possible. It is pre-filled
                            // with the outside diameter, and the short and long radius choices are
                            // disabled; currentPipingValues.SpecBend keeps whatever it held
                            // before.
                            radius = m_specController.model.Units.ConvertFromMKS(UNIT.Diameter, outsideDiameter);
                            m_bendPage.UserRadius.Text = radius.ToString();
                            m_bendPage.RadioUR.IsChecked = true;
                            m_bendPage.SRadius.Text = "";
                            m_bendPage.LRadius.Text = "";
                            m_bendPage.RadioSR.IsEnabled = false;
                            m_bendPage.RadioLR.IsEnabled = false;
                        }

                        // Copied before BuildBendPreview, which starts the arc at this point.
                        temp_pos1.X = n.Coor.X;
                        temp_pos1.Y = n.Coor.Y;
                        temp_pos1.Z = n.Coor.Z;

                        // The preview is also built for a two-element node, but that branch clears
                        // m_drawBendPreview again, so the preview is not drawn.
                        BuildBendPreview();
                        m_drawBendPreview = true;

                        // A free node gets the orientation panel. A node between two pipes needs
                        // no angle, center or next-node input because its angle comes from the
                        // pipes. A node with one element keeps the default layout.
                        if (n.Elements.Count == 0)
                        {
                            OrientationPanel.Height = m_orientationPanelHeight;
                        }
                        else if (n.Elements.Count == 2)
                        {
                            AnglePanel.Height = 0.0;
                            CenterPanel.Height = 0.0;
                            NextNodeFrame.Height = 0.0;
                            m_drawBendPreview = false;

                            pipe1 = n.Elements[0] as Pipe;
                            if (pipe1 != null)
                            {
                                pipe2 = n.Elements[1] as Pipe;
                                if (pipe2 != null)
                                {
                                    // The angle is computed from the two pipes, with false as the
                                    // third argument. If either element is not a Pipe, the
                                    // right-angle default stays.
                                    m_bendPage.SetAngle(ModelHelper.CalculateAngle(pipe1, pipe2, false));
                                }
                            }
                        }

                        Create.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // The message is set only when an application has been injected, but the
                        // elbow panel is hidden either way.
                        if (m_application != null)
                        {
                            m_messagePage.Message.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(484));
                        }
                        MessageFrame.Height = 40.0;
                        ElbowPanel.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // A single selected Bend switches the page to modify mode. Its specification
                    // is loaded into the controller without radius checking, and the section frame
                    // is opened.
                    bd = m_selectionController.selectedList[0] as Bend;
                    if (bd != null)
                    {
                        option = new SpecOptions() { CheckRadius = false };
                        m_specController.InitializeSelectionSpecificationOfElement(bd, option, 0);

                        isUserRadius = false;
                        isShortRadius = false;

                        ElbowPanel.Visibility = Visibility.Visible;
                        SectionFrame.Height = m_sectionFrameHeight;

                        // The DN comes from the pipe group and the PN from the pipe model matched
                        // to the bend's diameter, thickness and linear mass. If either lookup
                        // fails, the radius controls keep their previous state.
                        pgm = m_specController.GetPipeGroupByDimensions(bd.Section.Diameter, bd.Section.Thickness, true);
                        pm = m_specController.GetPipeModelByDimensions(bd.Section.Diameter, bd.Section.Thickness, ((Section)bd.Section).LinearMass, true);

                        if ((pgm != null) && (pm != null))
                        {
                            myb = m_specController.GetPipeBendByName(pgm.DN, pm.PN, bd.Material.Description, true);
                            if (myb != null)
                            {
                                m_specController.currentPipingValues.SpecBend = myb;
                                m_bendPage.RadioSR.IsEnabled = true;
                                m_bendPage.RadioLR.IsEnabled = true;
                                m_bendPage.SRadius.Text = myb.SR.ToString();
                                m_bendPage.LRadius.Text = myb.LR.ToString();
                                m_bendPage.UserRadius.Text = "";

                                // The bend radius in display units is compared with the spec radii
                                // within 1e-9. For example, with SR 1.5 and LR 2.25, a radius of
                                // 1.5 checks SR, 2.25 checks LR, and 1.8 becomes a user radius.
                                radius = m_specController.model.Units.ConvertFromMKS(UNIT.Diameter, bd.Radius);
                                if (Compare.Equal(radius, myb.SR, 0.000000001))
                                {
                                    m_bendPage.RadioSR.IsChecked = true;
                                    isShortRadius = true;
                                }
                                else if (Compare.Equal(radius, myb.LR, 0.000000001))
                                {
                                    m_bendPage.RadioLR.IsChecked = true;
                                }
                                else
                                {
                                    m_bendPage.UserRadius.Text = radius.ToString();
                                    m_bendPage.RadioUR.IsChecked = true;
                                    isUserRadius = true;
                                }
                            }
                            else
                            {
                                // With no matching spec bend, the stored radius is shown as a user
                                // radius and the short and long choices are disabled.
                                radius = m_specController.model.Units.ConvertFromMKS(UNIT.Diameter, bd.Radius);
                                m_bendPage.UserRadius.Text = radius.ToString();
                                m_bendPage.RadioUR.IsChecked = true;
                                m_bendPage.UserRadius.IsEnabled = true;
                                isUserRadius = true;
                                m_bendPage.SRadius.Text = "";
                                m_bendPage.LRadius.Text = "";
                                m_bendPage.RadioSR.IsEnabled = false;
                                m_bendPage.RadioLR.IsEnabled = false;
                            }
                        }

                        // A nonzero spacing selects miter type index 1, and zero selects index 0.
                        // Miter_Click is then called directly with null arguments so that the bend
                        // page reacts to the Miter value just set.
                        m_bendPage.Miter.IsChecked = bd.Miter;
                        spacing = m_specController.model.Units.ConvertFromMKS(UNIT.Diameter, bd.Spacing);
                        m_bendPage.Spacing.Text = spacing.ToString();
                        m_bendPage.MiterType.SelectedIndex = spacing != 0.0 ? 1 : 0;
                        m_bendPage.Miter_Click(null, null);

                        // The user radius text is set again after Miter_Click, so the value read
                        // from the bend is what the box shows after that call.
                        if (isUserRadius)
                        {
                            radius = m_specController.model.Units.ConvertFromMKS(UNIT.Diameter, bd.Radius);
                            m_bendPage.UserRadius.Text = radius.ToString();
                            m_bendPage.UserRadius.IsEnabled = true;
                        }

                        m_bendPage.Elements.Text = bd.NbDivisions.ToString();

                        // A user flexibility of zero is shown as an empty box.
                        if (bd.UserFlex != 0.0)
                        {
                            m_bendPage.Flexibility.Text = bd.UserFlex.ToString();
                        }
                        else
                        {
                            m_bendPage.Flexibility.Text = "";
                        }

                        // NbFlanges is used directly as the index of the flange combo box.
                        m_bendPage.Flange.SelectedIndex = bd.NbFlanges;
                        m_bendPage.SetAngle(bd.Angle);
                        m_bendPage.Spacing.Text = spacing.ToString();

                        // The radio chosen from the bend radius is re-checked after Miter_Click
                        // and SetAngle have run.
                        if (isShortRadius)
                        {
                            m_bendPage.RadioSR.IsChecked = true;
                        }

                        if (isUserRadius)
                        {
                            m_bendPage.RadioUR.IsChecked = true;
                        }

                        // In modify mode the geometry is fixed, so the angle, center and next-node
                        // inputs are collapsed and only Modify and Remove are offered.
                        AnglePanel.Height = 0.0;
                        CenterPanel.Height = 0.0;
                        NextNodeFrame.Height = 0.0;
                        m_labelPage.SetLabel(bd.Label);
                        Modify.Visibility = Visibility.Visible;
                        Remove.Visibility = Visibility.Visible;
                        MessageFrame.Height = 0.0;
                    }
                }
            }
            else if ((m_selectionController.selectedList.Count == 2) &&
                (m_selectionController.selectedList[0] is Node) &&
                (m_selectionController.selectedList[1] is Node))
            {
                // Two nodes mean the bend is added between them, so no preview or orientation
                // input is used. LoginReader tests m_node2 first in order to take this path.
                m_node1 = (Node)m_selectionController.selectedList[0];
                m_node2 = (Node)m_selectionController.selectedList[1];

                AnglePanel.Height = 0.0;
                CenterPanel.Height = 0.0;
                NextNodeFrame.Height = 0.0;
                m_drawBendPreview = false;
                Create.Visibility = Visibility.Visible;
            }
            else
            {
                // Any other selection gets one of two messages, chosen by whether the selection
                // type is Element.
                if (m_application != null)
                {
                    if (m_selectionController.GetSelectionType() == SelectionType.Element)
                    {
                        m_messagePage.Message.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(488));
                    }
                    else
                    {
                        m_messagePage.Message.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(492));
                    }
                }
                MessageFrame.Height = 40.0;
                ElbowPanel.Visibility = Visibility.Hidden;
            }

            // Redraws so that DrawOverlay reflects the new m_drawBendPreview value and the new
            // selection.
            m_drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Computes the preview for a bend starting at temp_pos1 with radius temp_bend_length:
        /// m_center, the arc points in m_filter_point_list, and the exit-arrow start
        /// temp_pos_point3d. The entry direction comes from CalculateDirection on m_node1 and may
        /// be turned by elevation and then azimuth; the bend plane is then turned by rotation about
        /// that direction. It is called from SelectionChanged, BendLengthChanged and PushReader.
        /// </summary>
        private void BuildBendPreview()
        {
            double azimuth = 0.0;
            double elevation = 0.0;
            double rotation = 0.0;
            double angle = 0.0;
            double absolut_x = 0.0;
            double absolut_y = 0.0;
            double absolut_z = 0.0;
            double relative_x = 0.0;
            double relative_y = 0.0;
            double relative_z = 0.0;
            double center_x = 0.0;
            double center_y = 0.0;
            double center_z = 0.0;
            double point_x = 0.0;
            double point_y = 0.0;
            double point_z = 0.0;
            Vector3D normal_bend_plane, radial_direction;
            int nb_x, i;
            double arcAngle;

            if (!ParamsDatabaseConfig.InvokeReponse(412))
                return;

            // No preview is built until BendLengthChanged has supplied a nonzero bend length. Until
            // then m_center, m_direction and the point list keep their previous values.
            if (temp_bend_length == 0.0)
                return;

            if (m_node1 == null)
                return;

            // Recomputes the entry direction at m_node1 into m_direction, replacing the scaled
            // vector left by a previous call.
            ModelHelper.CalculateDirection(m_node1, ref m_direction, null);

            // Text that cannot be parsed counts as zero.
            if (!double.TryParse(Azimuth.Text, out azimuth))
                azimuth = 0.0;
            if (!double.TryParse(Elevation.Text, out elevation))
                elevation = 0.0;
            if (!double.TryParse(Rotation.Text, out rotation))
                rotation = 0.0;
            if (!double.TryParse(Angle.Text, out angle))
                angle = 0.0;

            absolut_x = m_direction.X;
            absolut_y = m_direction.Y;
            absolut_z = m_direction.Z;
            // With Y vertical, elevation is applied about Z and azimuth about Y. Otherwise
            // elevation is negated and applied about Y, then azimuth is applied about Z.
            if (m_drawController.ModelYVertical())
            {
                Geometry.RotateZ(absolut_x, absolut_y, absolut_z, elevation,
                    out relative_x, out relative_y, out relative_z);
                Geometry.RotateY(relative_x, relative_y, relative_z, azimuth,
                    out absolut_x, out absolut_y, out absolut_z);
            }
            else
            {
                Geometry.RotateY(absolut_x, absolut_y, absolut_z, -elevation,
                    out relative_x, out relative_y, out relative_z);
                Geometry.RotateZ(relative_x, relative_y, relative_z, azimuth,
                    out absolut_x, out absolut_y, out absolut_z);
            }

            // The test uses the unrotated direction. The rotated vector replaces it only when that
            // direction is not within 0.9999 of plus or minus Z, so for a direction along Z the
            // azimuth and elevation boxes have no effect.
            m_direction.Normalize();
            if ((m_direction.Z < 0.9999) && (m_direction.Z > -0.9999))
            {
                m_direction.X = absolut_x;
                m_direction.Y = absolut_y;
                m_direction.Z = absolut_z;
            }

            // direction from the start point to the bend center
            if ((m_direction.Z < 0.9999) && (m_direction.Z > -0.9999))
            {
                // The radial direction is perpendicular to both the entry direction and the
                // model's downward axis. When the entry direction is within 0.9999 of plus or
                // minus Z, the X axis is used instead.
                if (m_drawController.ModelYVertical())
                {
                    radial_direction = Vector3D.CrossProduct(m_direction, new Vector3D(0.0, -1.0, 0.0));
                }
                else
                {
                    radial_direction = Vector3D.CrossProduct(m_direction, new Vector3D(0.0, 0.0, -1.0));
                }
                radial_direction.Normalize();
            }
            else
            {
                radial_direction = new Vector3D(1.0, 0.0, 0.0);
            }

            // The first center lies one bend length from the start along the radial direction. For
            // example, start (0,0,0), radial (0,1,0) and length 0.5 give (0,0.5,0).
            m_center.X = temp_pos1.X + radial_direction.X * temp_bend_length;
            m_center.Y = temp_pos1.Y + radial_direction.Y * temp_bend_length;
            m_center.Z = temp_pos1.Z + radial_direction.Z * temp_bend_length;

            // rotate the bend plane around the current direction
            Geometry.RotateAroundAxis(m_center.X, m_center.Y, m_center.Z,
                temp_pos1.X, temp_pos1.Y, temp_pos1.Z,
                m_direction.X, m_direction.Y, m_direction.Z,
                rotation,
                out center_x, out center_y, out center_z);

            // The radial direction and the bend-plane normal are rebuilt from the rotated center,
            // so the arc below turns about an axis through m_center that is perpendicular to the
            // rotated plane.
            radial_direction = new Vector3D(center_x - temp_pos1.X, center_y - temp_pos1.Y, center_z - temp_pos1.Z);
            radial_direction.Normalize();

            normal_bend_plane = Vector3D.CrossProduct(m_direction, radial_direction);
            normal_bend_plane.Normalize();

            m_center.X = center_x;
            m_center.Y = center_y;
            m_center.Z = center_z;

            // From here on, m_direction is the entry tangent scaled to the bend length, and
            // temp_pos1 + m_direction is the point rotated to give the exit arrow below.
            m_direction.X *= temp_bend_length;
            m_direction.Y *= temp_bend_length;
            m_direction.Z *= temp_bend_length;

            // collect bend points
            m_filter_point_list.Clear();
            m_filter_point_list.Add(new devDept.Geometry.Point3D(temp_pos1.X,
                temp_pos1.Y, temp_pos1.Z));

            // One arc point is made for every whole 5 units of angle. Angle 90 gives nb_x 18 and
            // arcAngle 5, so 19 points counting the start; angle 92 gives 18 steps of about 5.11.
            // An angle under 5 gives nb_x 0, the loop does not run, and the list holds only the
            // start point, which LoginReader rejects.
            nb_x = (int)(angle / 5.0);
            arcAngle = angle / nb_x;
            i = 0;
            while (i < nb_x)
            {
                // Each point is the start point turned about the center by (i + 1) steps, so the
                // last point is turned by nb_x * arcAngle, which is the full angle.
                Geometry.RotateAroundAxis(temp_pos1.X, temp_pos1.Y, temp_pos1.Z,
                    m_center.X, m_center.Y, m_center.Z,
                    normal_bend_plane.X, normal_bend_plane.Y, normal_bend_plane.Z,
                    (i + 1) * arcAngle,
                    out point_x, out point_y, out point_z);

                m_filter_point_list.Add(new devDept.Geometry.Point3D(point_x, point_y, point_z));

                i++;
            }

            // start of the exit arrow
            Geometry.RotateAroundAxis(temp_pos1.X + m_direction.X, temp_pos1.Y + m_direction.Y, temp_pos1.Z + m_direction.Z,
                m_center.X, m_center.Y, m_center.Z,
                normal_bend_plane.X, normal_bend_plane.Y, normal_bend_plane.Z,
                angle,
                out point_x, out point_y, out point_z);

            // Turning the point one bend length ahead of the start by the full angle lands one
            // bend length along the exit tangent from the arc end. DrawOverlay draws the arrow
            // between this point and that end.
            temp_pos_point3d.X = point_x;
            temp_pos_point3d.Y = point_y;
            temp_pos_point3d.Z = point_z;
        }

        /// <summary>
        /// Stores the bend length that BuildBendPreview uses as the radius, then rebuilds the preview
        /// and redraws.
        /// </summary>
        private void BendLengthChanged(double bend_length)
        {
            temp_bend_length = bend_length;
            BuildBendPreview();

            m_drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Creates a bend in one of three ways, tried in order: between two selected nodes,
        /// inserted at a node joining two elements, or grown from m_node1 using the preview
        /// geometry. Each path writes the bend page, layer, label and long-weld values into the
        /// shared currentPipingValues before building its command, then clears the selection and
        /// notifies plugins.
        /// </summary>
        private void LoginReader(object sender, RoutedEventArgs e)
        {
            LongWeldType longWeldType;
            double longWeldMismatch;
            Vector3D direction;
            Point3D endPoint;
            Vector3D V2;
            Point3D p;
            double angle;

            if (!ParamsDatabaseConfig.InvokeReponse(416))
                return;

            // bend between two selected nodes
            if ((m_node1 != null) && (m_node2 != null))
            {
                m_longWeldPage.GetMKSLongWeldProperties(out longWeldType, out longWeldMismatch);
                m_bendPage.SetPropertiesToCurrentPipingValues(m_specController.currentPipingValues);
                m_specController.currentPipingValues.Layer = m_layerController.CurrentLayer;
                m_specController.currentPipingValues.Label = m_labelPage.GetLabel();
                m_specController.currentPipingValues.LongWeldType = longWeldType;
                m_specController.currentPipingValues.MKS_LongWeldMismatch = longWeldMismatch;

                AddBendCommand bc = new AddBendCommand(m_selectionController.model, m_node1, m_node2, m_specController.currentPipingValues, -1);
                m_commandController.AddCommand(bc);
                m_selectionController.UnselectList();
                m_selectionController.NotifyAllPluginsFromSelectionChanged();
                return;
            }

            // bend inserted between the two elements of a node
            if ((m_node1 != null) && (m_node1.Elements.Count == 2))
            {
                m_longWeldPage.GetMKSLongWeldProperties(out longWeldType, out longWeldMismatch);
                m_bendPage.SetPropertiesToCurrentPipingValues(m_specController.currentPipingValues);
                m_specController.currentPipingValues.Layer = m_layerController.CurrentLayer;
                m_specController.currentPipingValues.Label = m_labelPage.GetLabel();
                m_specController.currentPipingValues.LongWeldType = longWeldType;
                m_specController.currentPipingValues.MKS_LongWeldMismatch = longWeldMismatch;

                InsertBendCommand ic = new InsertBendCommand(m_selectionController.model, m_node1, m_specController.currentPipingValues);
                m_commandController.AddCommand(ic);
                m_selectionController.UnselectList();
                m_selectionController.NotifyAllPluginsFromSelectionChanged();
                return;
            }

            // The preview path needs at least one arc point after the start. For instance, an
            // angle under 5 leaves only the start point, so a message is shown instead.
            if (m_filter_point_list.Count <= 1)
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(496));
                return;
            }

            m_longWeldPage.GetMKSLongWeldProperties(out longWeldType, out longWeldMismatch);
            m_bendPage.SetPropertiesToCurrentPipingValues(m_specController.currentPipingValues);

            // NextNodePage can stop creation by returning false. By then the bend page values are
            // already in currentPipingValues.
            if (!m_nextNodePage.SetPropertiesToCurrentPipingValues(m_selectionController.model, m_specController.currentPipingValues))
                return;

            // m_direction holds the scaled entry tangent, so a normalized copy is used as the
            // direction of the entry line.
            direction = m_direction;
            direction.Normalize();

            endPoint = new Point3D(m_filter_point_list[m_filter_point_list.Count - 1].X, m_filter_point_list[m_filter_point_list.Count - 1].Y, m_filter_point_list[m_filter_point_list.Count - 1].Z);

            // V2 points from the arc end along the exit tangent toward temp_pos_point3d.
            V2 = temp_pos_point3d - endPoint;
            V2.Normalize();

            // p is where the entry line through temp_pos1 meets the exit line through the arc end.
            // It is passed to AddBendCommand together with the end point.
            p = Geometry.IntersectionCoplanarLines(temp_pos1, direction, endPoint, V2);

            if (!double.TryParse(Angle.Text, out angle))
                angle = 0.0;

            // Only angles strictly between 0 and 180 create a bend. The value is converted from
            // degrees to radians for the command.
            if ((angle > 0.0) && (angle < 180.0))
            {
                angle = Geometry.DegreeToRadian(angle);
                m_specController.currentPipingValues.Layer = m_layerController.CurrentLayer;
                m_specController.currentPipingValues.Label = m_labelPage.GetLabel();
                m_specController.currentPipingValues.LongWeldType = longWeldType;
                m_specController.currentPipingValues.MKS_LongWeldMismatch = longWeldMismatch;

                AddBendCommand bc = new AddBendCommand(m_selectionController.model, m_node1, endPoint.X, endPoint.Y, endPoint.Z, p.X, p.Y, p.Z, angle, m_specController.currentPipingValues, -1);
                m_commandController.AddCommand(bc);
                m_selectionController.UnselectList();
                m_selectionController.NotifyAllPluginsFromSelectionChanged();
            }
            else
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(496));
            }

            // Runs whether or not a bend was created, but is skipped when NextNodePage returned
            // false.
            m_nextNodePage.InitializeCurrentPipingValues(m_specController.currentPipingValues);
        }

        /// <summary>
        /// Modifies the single selected Bend. It starts from piping values built from the bend
        /// itself, overrides section, material, label and long weld from the child pages, then
        /// applies the bend page. The controller's currentPipingValues is not touched.
        /// </summary>
        private void MapReader(object sender, RoutedEventArgs e)
        {
            Bend b;
            PipeModel Spipe;
            SpecificationPipe Snone;
            string mn;
            MaterialModel m;
            LongWeldType lwt;
            double mklmm;
            CurrentPipingValues cpv;
            ModifyBendCommand mc;

            if (!ParamsDatabaseConfig.InvokeReponse(420))
                return;

            if (m_selectionController.selectedList.Count != 1)
                return;

            b = m_selectionController.selectedList[0] as Bend;
            if (b == null)
                return;

            m_sectionPage.GetSection(out Spipe, out Snone);
            m_sectionPage.GetMaterial(out mn, out m);
            m_longWeldPage.GetMKSLongWeldProperties(out lwt, out mklmm);

            cpv = CurrentPipingValues.CreateCurrentPipingValuesFromPiping(m_selectionController.model, b);
            cpv.Label = m_labelPage.GetLabel();
            cpv.SpecSection = Snone;
            cpv.SectionName = Snone.ID;
            cpv.SpecPipe = Spipe;
            cpv.MaterialName = mn;
            cpv.SpecMaterial = m;
            cpv.LongWeldType = lwt;
            cpv.MKS_LongWeldMismatch = mklmm;

            m_bendPage.SetPropertiesToCurrentPipingValues(cpv);

            mc = new ModifyBendCommand(m_selectionController.model, b, cpv);
            m_commandController.AddCommand(mc);
            m_selectionController.UnselectList();
            m_selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Removes the single selected Bend through a RemoveElementCommand, so the change goes
        /// through the command controller; any other selection does nothing.
        /// </summary>
        private void InitReader(object sender, RoutedEventArgs e)
        {
            Bend b;

            if (m_selectionController.selectedList.Count != 1)
                return;

            b = m_selectionController.selectedList[0] as Bend;
            if (b == null)
                return;

            // remove from model
            RemoveElementCommand c = new RemoveElementCommand(m_selectionController.model, new List<Element> { b }, true);
            m_commandController.AddCommand(c);
            m_selectionController.UnselectList();
            m_selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Handles changes to the orientation and angle inputs. An elevation above 90 or below -90
        /// has its text replaced by a fixed string, then the preview is rebuilt from the box texts
        /// and redrawn.
        /// </summary>
        private void PushReader(object sender, RoutedEventArgs e)
        {
            double angle, elevation;

            if (!double.TryParse(Elevation.Text, out elevation))
            {
                elevation = 0.0;
            }

            // test elevation bounds
            if (elevation > 90)
            {
                Elevation.Text = ParamsDatabaseConfig.HiddenString(480);
            }
            else if (elevation < -90)
            {
                Elevation.Text = ParamsDatabaseConfig.HiddenString(500);
            }

            // BuildBendPreview reads Elevation.Text again, so the replaced text, not the local
            // value, is what the preview uses.
            BuildBendPreview();
            m_drawController.InvalidateScene(false);

            if (!double.TryParse(Angle.Text, out angle))
            {
                angle = 0.0;
            }

            // The Angle text is read in degrees and passed to the bend page in radians, matching
            // the Math.PI / 2.0 default set in SelectionChanged.
            m_bendPage.SetAngle(Geometry.DegreeToRadian(angle));
        }

        /// <summary>
        /// Paints overlays on each scene draw. While m_drawBendPreview is set, it draws the blue
        /// exit arrow from temp_pos_point3d to the arc end, gray lines from m_center to both ends
        /// of the arc, and the blue arc polyline.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            devDept.Geometry.Point3D lastPoint;

            if (!ParamsDatabaseConfig.InvokeReponse(424))
                return;

            if (!m_initialized)
                return;

            if (m_drawController == null)
                return;

            if (m_drawBendPreview)
            {
                if (m_filter_point_list.Count > 0)
                {
                    lastPoint = m_filter_point_list[m_filter_point_list.Count - 1];

                    m_drawController.DrawArrowOverlay(temp_pos_point3d.X, temp_pos_point3d.Y, temp_pos_point3d.Z, lastPoint.X, lastPoint.Y, lastPoint.Z, System.Drawing.Color.Blue, 1.0f, 0.25);
                    m_drawController.DrawMonoColorLineOverlay(m_center.X, m_center.Y, m_center.Z, lastPoint.X, lastPoint.Y, lastPoint.Z, System.Drawing.Color.Gray, 1.0f);
                    m_drawController.DrawMonoColorLineOverlay(m_center.X, m_center.Y, m_center.Z, temp_pos1.X, temp_pos1.Y, temp_pos1.Z, System.Drawing.Color.Gray, 1.0f);
                }

                m_drawController.DrawLinesOverlay(m_filter_point_list, System.Drawing.Color.Blue, 1.0f);
            }

            // When the first selected item is an Element, the names of its two nodes are drawn in
            // black at their coordinates.
            if (m_selectionController.selectedList.Count > 0)
            {
                if (m_selectionController.selectedList[0] is Element e)
                {
                    m_drawController.DrawTextOverlay(e.Node1.Coor.X, e.Node1.Coor.Y, e.Node1.Coor.Z, e.Node1.Name, 8.25f, System.Drawing.Color.Black, 0.0f, 0.0f);
                    m_drawController.DrawTextOverlay(e.Node2.Coor.X, e.Node2.Coor.Y, e.Node2.Coor.Z, e.Node2.Name, 8.25f, System.Drawing.Color.Black, 0.0f, 0.0f);
                }
            }
        }

        public void SpecificationChanged()
        {
            // Re-reads the selection first, so that its bend lookup uses the new specification,
            // then lets the child pages refresh.
            SelectionChanged();
            m_bendPage.SpecificationChanged();
            m_sectionPage.SpecificationChanged();
            m_longWeldPage.SpecificationChanged();
        }

        /// <summary>
        /// Callback from SectionPage. Both outputs must be non-null. The chosen pipe becomes the
        /// current spec pipe, and the bend is looked up again by that pipe's DN and PN and the
        /// section's material, so SpecBend becomes null when nothing matches. The bend page then
        /// refreshes from the new values.
        /// </summary>
        private void SectionChanged(int code)
        {
            PipeModel Spipe;
            SpecificationPipe lst;

            // get pipe
            m_sectionPage.GetSection(out Spipe, out lst);
            if (lst == null) return;
            if (Spipe == null) return;

            m_specController.currentPipingValues.SpecPipe = Spipe;
            // get bend
            m_specController.currentPipingValues.SpecBend = m_specController.GetPipeBendByName(Spipe.DN, Spipe.PN, lst.Material, true);

            m_bendPage.SpecificationChanged();
        }
    }
}
