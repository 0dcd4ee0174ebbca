/*
 * Drives a WPF side panel that lets the user create, insert, modify and remove valves on the
 * single node or valve selected in the piping model. The constructor hosts child pages in frames
 * and hands AddValve and InsertValve to the orientation and insertion pages as callbacks, so their
 * confirmations come back here. Controllers arrive later through the Set methods and must be in
 * place before InitializePage, which starts the selection-driven flow: SelectionChanged sets the
 * list index, ValveList_SelectionChanged lays out the form, and UpdateTangentMode switches between
 * tangent and orientation entry. Edits become command objects sent to the CommandController, after
 * which the selection is cleared and plugins are notified. DrawOverlay draws previews from the
 * arrow and node-name flags that those methods set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for ValvePage.xaml
    /// </summary>
    public partial class ValvePage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Each child page is built and navigated into its frame here; the title page starts with
        /// empty texts until TranslateAll fills them.
        /// </summary>
        public ValvePage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            m_OrientationPage = new OrientationPage(AddValve);
            OrientationFrame.NavigationService.Navigate(m_OrientationPage);
            m_InsertionPage = new InsertionPage(InsertValve);
            InsertionFrame.NavigationService.Navigate(m_InsertionPage);
            m_LocalXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(m_LocalXPage);
            m_SectionPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(m_SectionPage);
            m_EffectivePropertiesPage = new EffectivePropertiesPage();
            // The effective-properties page also receives its host frame, besides being navigated
            // into it.
            m_EffectivePropertiesPage.SetFrame(Class1Frame);
            Class1Frame.NavigationService.Navigate(m_EffectivePropertiesPage);
            m_NextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodePage);
            m_LabelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_LabelPage);
            // Design heights are captured before any code collapses these frames to 0; later code
            // restores a frame by assigning the saved value, so reading them after a collapse
            // would store 0 and the frame could not reappear.
            m_OrientationHeight = OrientationFrame.Height;
            m_InsertionHeight = InsertionFrame.Height;
            m_SectionHeight = SectionFrame.Height;
            m_NextNodeHeight = NextNodeFrame.Height;
        }
        /// <summary>
        /// Stays null until SetApplication; SelectionChanged checks for null before writing
        /// translated messages.
        /// </summary>
        IObdanixApplication m_Application = null;
        CommandController m_CommandController;
        /// <summary>
        /// Used without a null check in FinalizePage, UpdateTangentMode and
        /// ValveList_SelectionChanged, so SetDrawController must run before the page is used.
        /// </summary>
        DrawController m_DrawController;
        SelectionController m_SelectionController;
        /// <summary>
        /// AddValve and InsertValve read CurrentLayer from it, so it must be set before a valve is
        /// created or inserted.
        /// </summary>
        LayerController m_LayerController = null;
        SpecController m_SpecController;

        TitlePage m_TitlePage;
        MessagePage m_MessagePage;
        OrientationPage m_OrientationPage;
        InsertionPage m_InsertionPage;
        LocalXPage m_LocalXPage;
        SectionPage m_SectionPage;
        EffectivePropertiesPage m_EffectivePropertiesPage;

        NextNodePage m_NextNodePage;
        LabelPage m_LabelPage;

        /// <summary>
        /// The arrow preview runs between m_ArrowOrigin and m_ArrowOrigin plus m_Direction; both
        /// are reset to zero on every valve-type change and refilled only for an insertable node.
        /// </summary>
        devDept.Geometry.Point3D m_ArrowOrigin = new devDept.Geometry.Point3D();
        Vector3D m_Direction;
        /// <summary>
        /// Read by DrawOverlay: the arrow flag is raised in tangent or two-element insertion mode,
        /// and the node-name flag only when a valve is being edited.
        /// </summary>
        bool m_ShowArrow = false;
        bool m_ShowNodeNames = false;
        /// <summary>
        /// Saved frame heights taken in the constructor; each collapsible frame is shown by
        /// assigning its saved height and hidden by assigning 0.
        /// </summary>
        double m_OrientationHeight;
        double m_InsertionHeight;
        double m_FrameHeight;
        double m_SectionHeight;
        double m_NextNodeHeight;
        /// <summary>
        /// True between InitializePage and FinalizePage; while false, SelectionChanged, DrawOverlay
        /// and MouseDownWithSelection do nothing.
        /// </summary>
        bool m_IsActive;

        /// <summary>
        /// The application is forwarded to the child pages that take it; TranslateAll and the
        /// message texts in SelectionChanged depend on it.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_OrientationPage.SetApplication(application);
            m_InsertionPage.SetApplication(application);
            m_LocalXPage.SetApplication(application);
            m_SectionPage.SetApplication(application);
            m_EffectivePropertiesPage.SetApplication(application);
            m_NextNodePage.SetApplication(application);
        }

        /// <summary>
        /// The orientation, section and effective-properties pages share this same controller;
        /// InitializePage returns early until it is set.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_OrientationPage.SetSelectionController(m_SelectionController);
            m_SectionPage.SetSelectionController(m_SelectionController);
            m_EffectivePropertiesPage.SetSelectionController(m_SelectionController);
        }

        /// <summary>
        /// The orientation, insertion and local-X pages draw through the same controller this page
        /// uses for its arrow and labels.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            m_OrientationPage.SetDrawController(aDrawController);
            m_InsertionPage.SetDrawController(aDrawController);
            m_LocalXPage.SetDrawController(aDrawController);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        /// <summary>
        /// The section page gets the spec controller too; AddValve, InsertValve and DrawOverlay
        /// read its currentPipingValues.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
            m_SectionPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Runs only when the ParamsDatabaseConfig check passes, then translates this page's texts
        /// and cascades to every child page.
        /// </summary>
        public void TranslateAll()
        {
            if (ParamsDatabaseConfig.InvokeReponse(1132))
            {
                m_TitlePage.Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1284));
                m_TitlePage.Description.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1288));
                m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1292));
                // Clearing first keeps the list at exactly three entries on repeated calls; their
                // positions 0, 1 and 2 are the type indices used by GetValveTypeIndex,
                // IsValidValve and the commands.
                ValveList.Items.Clear();
                ValveList.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1296)));
                ValveList.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1300)));
                ValveList.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1304)));
                m_OrientationPage.TranslateAll();
                m_InsertionPage.TranslateAll();
                m_LocalXPage.TranslateAll();
                m_SectionPage.TranslateAll();
                m_EffectivePropertiesPage.TranslateAll();
                m_NextNodePage.TranslateAll();
                m_LabelPage.TranslateAll();
            }
        }

        /// <summary>
        /// Returns early when the ParamsDatabaseConfig check passes or when no selection controller
        /// is set; otherwise activates the page and builds the form for the current selection.
        /// </summary>
        public void InitializePage()
        {
            if (ParamsDatabaseConfig.InvokeReponse(1136))
            {
                return;
            }
            if (m_SelectionController == null)
            {
                return;
            }
            // The flag must be set before SelectionChanged below, which returns without doing
            // anything while the page is inactive.
            m_IsActive = true;
            m_SectionPage.InitializePage(0);
            m_EffectivePropertiesPage.InitializePage();
            m_NextNodePage.InitializePage();
            m_LabelPage.InitializePage();
            SelectionChanged();
            // ShowOnDisabled lets the unit tooltips appear on disabled fields; Length is disabled
            // outside tangent and insertion modes.
            Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Length.ToolTip = (m_SelectionController.model.Units.GetUnitLabel(UNIT.Length));
            Mass.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Mass.ToolTip = (m_SelectionController.model.Units.GetUnitLabel(UNIT.Mass));
            Thickness.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            // Thickness shows the Diameter unit label, matching the UNIT.Diameter conversion
            // applied to thickness when a valve is saved.
            Thickness.ToolTip = (m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter));
            Bx.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Bx.ToolTip = (m_SelectionController.model.Units.GetUnitLabel(UNIT.Length));
            By.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            By.ToolTip = (m_SelectionController.model.Units.GetUnitLabel(UNIT.Length));
            Bz.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Bz.ToolTip = (m_SelectionController.model.Units.GetUnitLabel(UNIT.Length));
        }

        /// <summary>
        /// Marks the page inactive first, so the redraws requested below draw no overlay from it.
        /// </summary>
        public void FinalizePage()
        {
            m_IsActive = false;
            // Each flag that was raised is cleared and the scene invalidated, so a leftover arrow
            // or node label disappears when the page closes.
            if (m_ShowArrow)
            {
                m_ShowArrow = false;
                m_DrawController.InvalidateScene(false);
            }
            if (m_ShowNodeNames)
            {
                m_ShowNodeNames = false;
                m_DrawController.InvalidateScene(false);
            }
            m_LabelPage.FinalizePage();
            m_NextNodePage.FinalizePage();
            m_OrientationPage.FinalizePage();
            m_InsertionPage.FinalizePage();
            m_SectionPage.FinalizePage();
            m_EffectivePropertiesPage.FinalizePage();
        }

        /// <summary>
        /// Resets the form to defaults, then branches on the selection: exactly one object of a
        /// handled class shows the valve form, one object of another class shows a message, and any
        /// other count shows a message chosen by selection type.
        /// </summary>
        public void SelectionChanged()
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1140))
            {
                return;
            }
            if (m_SelectionController == null)
            {
                return;
            }
            if (!m_IsActive)
            {
                return;
            }

            Length.Text = ParamsDatabaseConfig.HiddenString(140);
            Mass.Text = ParamsDatabaseConfig.HiddenString(140);
            // A blank Thickness means the default factor 3 when the valve is saved.
            Thickness.Text = "";
            Bx.Text = ParamsDatabaseConfig.HiddenString(312);
            By.Text = ParamsDatabaseConfig.HiddenString(140);
            Bz.Text = ParamsDatabaseConfig.HiddenString(140);
            Fluid.IsChecked = false;
            m_TitlePage.ShowDatabaseButton(false);
            // Resetting to -1 first means the later assignment from GetValveTypeIndex always
            // changes the selection, so ValveList_SelectionChanged runs even if the index equals
            // the previous one.
            ValveList.SelectedIndex = -1;
            Tangent.IsEnabled = false;
            TangentText.IsEnabled = false;
            // These frames stay collapsed unless a branch below or ValveList_SelectionChanged
            // reopens them.
            SectionFrame.Height = 0;
            NextNodeFrame.Height = 0;

            if (m_SelectionController.selectedList.Count == 1)
            {
                // The local-X page is cleared to a zero vector with no valve; for a selected valve
                // ValveList_SelectionChanged then fills it from the valve's XDir.
                m_LocalXPage.SetValues(0, 0, 0, null);
                // An empty class type means the selected object is not one this page handles, and
                // the message branch is taken.
                if (m_SelectionController.GetSelectedObjectsClassType() != "")
                {
                    m_TitlePage.ShowDatabaseButton(true);
                    // Setting the index raises ValveList_SelectionChanged synchronously, which
                    // fills the fields and frames for the selected node or valve.
                    ValveList.SelectedIndex = GetValveTypeIndex();
                    MessageFrame.Height = 0;
                    ValveFrame.Visibility = Visibility.Visible;

                    // A selected valve stops here, leaving the next-node frame collapsed and the
                    // tangent box disabled.
                    Node lNode = m_SelectionController.selectedList[0] as Node;
                    if (lNode == null)
                    {
                        return;
                    }

                    // Tangent entry is offered only on a node with one or two elements that is
                    // neither a special valve node nor a bend node; for example a node with 2
                    // plain pipe elements qualifies, while a free node with 0 elements or a
                    // junction with 3 does not.
                    if (lNode.Elements.Count > 0
                        && lNode.Elements.Count < 3
                        && ModelHelper.IsNodeaValveSpecialNode(m_SelectionController.model, lNode) == null
                        && ModelHelper.IsNodeABendNode3(m_SelectionController.model, lNode) == null)
                    {
                        // UpdateTangentMode also checks the box, so every eligible node starts in
                        // tangent mode.
                        UpdateTangentMode(true);
                        Tangent.IsEnabled = true;
                        TangentText.IsEnabled = true;
                    }
                    else
                    {
                        UpdateTangentMode(false);
                        Tangent.IsEnabled = false;
                        TangentText.IsEnabled = false;
                    }
                    NextNodeFrame.Height = m_NextNodeHeight;
                }
                else
                {
                    if (m_Application != null)
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1308));
                    }
                    // The message gets a fixed 40-unit frame while the valve form is hidden.
                    MessageFrame.Height = 40;
                    ValveFrame.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (m_Application != null)
                {
                    // With several or no objects selected, the message depends on whether the
                    // selection type is USER.
                    if (m_SelectionController.GetSelectionType() == SelectionType.USER)
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    }
                    else
                    {
                        m_MessagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1312));
                    }
                }
                MessageFrame.Height = 40;
                ValveFrame.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Maps the selected object's runtime type name to a list position: a match with the first
        /// configured name gives 0; a match with the second casts to Valve and counts its set
        /// ports, so PB null gives 0, PB only gives 1, PB and PC give 2; any other type gives 0.
        /// </summary>
        int GetValveTypeIndex()
        {
            int lIndex = 0;
            string type;

            type = m_SelectionController.selectedList[0].GetType().Name;
            if (type == ParamsDatabaseConfig.HiddenString(856))
            {
                lIndex = 0;
            }
            else if (type == ParamsDatabaseConfig.HiddenString(1284))
            {
                Valve lValve = (Valve)m_SelectionController.selectedList[0];
                if (lValve.PB != null)
                {
                    lIndex = 1;
                    // PC is examined only when PB is set, so a valve with PC alone still reports
                    // 0.
                    if (lValve.PC != null)
                    {
                        lIndex = 2;
                    }
                }
            }

            return lIndex;
        }

        bool CanInsertOn (Element e)
        {
            return true;
        }

        /// <summary>
        /// A node with one element checks that element, a node with two passes if either passes,
        /// and any other element count is accepted.
        /// </summary>
        bool CanInsertAtNode(Node e)
        {
            switch (e.Elements.Count)
            {
                case 1:
                    return CanInsertOn(e.Elements[0]);
                case 2:
                    if (CanInsertOn(e.Elements[0]))
                        return true;
                    return CanInsertOn(e.Elements[1]);
            }
            return true;
        }

        /// <summary>
        /// Returns at once when the ParamsDatabaseConfig check passes; otherwise resets the arrow,
        /// hides buttons and offset fields, collapses the optional frames, then lays out the form
        /// for the selected node or valve and requests a redraw.
        /// </summary>
        void ValveList_SelectionChanged (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ParamsDatabaseConfig.InvokeReponse(1144))
            {
                return;
            }

            m_ArrowOrigin.X = 0.00d;
            m_ArrowOrigin.Y = 0.00d;
            m_ArrowOrigin.Z = 0.00d;
            m_Direction.X = 0.00d;
            m_Direction.Y = 0.00d;
            m_Direction.Z = 0.00d;
            m_ShowArrow = false;
            m_ShowNodeNames = false;

            Create.Visibility = Visibility.Hidden;
            Modify.Visibility = Visibility.Hidden;
            Remove.Visibility = Visibility.Hidden;
            Insert.Visibility = Visibility.Hidden;
            BxText.Visibility = Visibility.Hidden;
            ByText.Visibility = Visibility.Hidden;
            BzText.Visibility = Visibility.Hidden;
            FluidText.Visibility = Visibility.Hidden;
            Bx.Visibility = Visibility.Hidden;
            By.Visibility = Visibility.Hidden;
            Bz.Visibility = Visibility.Hidden;
            Fluid.Visibility = Visibility.Hidden;

            Length.IsEnabled = false;
            LengthText.IsEnabled = false;
            OrientationFrame.Height = 0;
            m_OrientationPage.SetActive(false);
            InsertionFrame.Height = 0;
            m_InsertionPage.SetActive(false);

            // The button bar starts visible at 55; two-element insertion mode hides it, and
            // UpdateTangentMode uses its visibility to choose between the Create button and the
            // insertion frame.
            ButtonFrame.Height = 55;
            ButtonFrame.Visibility = Visibility.Visible;
            SectionFrame.Height = 0;
            NextNodeFrame.Height = 0;

            // Index 2 is the only type that shows the B offsets and the fluid box; IsValidValve
            // requires a non-zero offset for it.
            if (ValveList.SelectedIndex == 2)
            {
                BxText.Visibility = Visibility.Visible;
                ByText.Visibility = Visibility.Visible;
                BzText.Visibility = Visibility.Visible;
                FluidText.Visibility = Visibility.Visible;
                Bx.Visibility = Visibility.Visible;
                By.Visibility = Visibility.Visible;
                Bz.Visibility = Visibility.Visible;
                Fluid.Visibility = Visibility.Visible;
            }

            if (m_SelectionController.selectedList.Count > 0)
            {
                Node lNode = m_SelectionController.selectedList[0] as Node;
                if (lNode != null)
                {
                    if (CanInsertAtNode(lNode))
                    {
                        m_ArrowOrigin.X = lNode.Coor.X;
                        m_ArrowOrigin.Y = lNode.Coor.Y;
                        m_ArrowOrigin.Z = lNode.Coor.Z;
                        m_OrientationPage.InitializePage(lNode.Coor.X, lNode.Coor.Y, lNode.Coor.Z, false);
                        // CalculateDirection writes into m_Direction by reference; DrawOverlay
                        // uses it for the arrow and Create_Click scales it by the typed length.
                        ModelHelper.CalculateDirection(lNode, ref m_Direction, null);

                        // A free node has no direction from connected elements, so only the
                        // orientation page is offered, and its callback AddValve creates the
                        // valve.
                        if (lNode.Elements.Count == 0)
                        {
                            OrientationFrame.Height = m_OrientationHeight;
                            m_OrientationPage.SetActive(true);
                            UpdateTangentMode(false);
                            Tangent.IsEnabled = false;
                            TangentText.IsEnabled = false;
                        }
                        else
                        {
                            // A node between two elements gets in-line insertion: the insertion
                            // page replaces the button bar and calls InsertValve, starting with
                            // length 0 until Length_SelectionChanged supplies the typed value.
                            if (lNode.Elements.Count == 2)
                            {
                                m_ShowArrow = true;
                                Length.IsEnabled = true;
                                LengthText.IsEnabled = true;
                                InsertionFrame.Height = m_InsertionHeight;
                                ButtonFrame.Height = 0;
                                ButtonFrame.Visibility = Visibility.Hidden;
                                m_InsertionPage.SetActive(true);
                                m_InsertionPage.InitializePage(lNode, 0);
                            }

                            // Tangent mode places the valve along m_Direction using the Length
                            // field; otherwise the orientation page supplies the vector.
                            if (Tangent.IsChecked.Value)
                            {
                                Create.Visibility = Visibility.Visible;
                                Length.IsEnabled = true;
                                LengthText.IsEnabled = true;
                                m_ShowArrow = true;
                                UpdateTangentMode(true);
                            }
                            else
                            {
                                OrientationFrame.Height = m_OrientationHeight;
                                m_OrientationPage.SetActive(true);
                                UpdateTangentMode(false);
                            }
                            Tangent.IsEnabled = true;
                            TangentText.IsEnabled = true;
                        }
                        // The next-node frame opens for any node that passes CanInsertAtNode,
                        // whatever its element count.
                        NextNodeFrame.Height = m_NextNodeHeight;
                    }
                }
                else if (m_SelectionController.selectedList[0] is Valve)
                {
                    Create.Visibility = Visibility.Hidden;
                    Modify.Visibility = Visibility.Visible;
                    Remove.Visibility = Visibility.Visible;

                    Valve lValve = (Valve)m_SelectionController.selectedList[0];
                    // The stored ThicknessFactor is converted with the Diameter unit, the inverse
                    // of the conversion applied when saving.
                    double lThickness = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Diameter, lValve.ThicknessFactor);
                    m_LocalXPage.SetValues(lValve.XDir.X, lValve.XDir.Y, lValve.XDir.Z, lValve);
                    Length.Text = String.Format(ParamsDatabaseConfig.HiddenString(528), m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lValve.DL.Length));
                    Mass.Text = String.Format(ParamsDatabaseConfig.HiddenString(528), m_SelectionController.model.Units.ConvertFromMKS(UNIT.Mass, lValve.Mass));
                    // A value of exactly 3 is shown blank, pairing with the save rule that a blank
                    // field means 3, so an untouched default round-trips as the default.
                    Thickness.Text = lThickness == 3.00 ? "" : String.Format(ParamsDatabaseConfig.HiddenString(528), lThickness);
                    Bx.Text = String.Format(ParamsDatabaseConfig.HiddenString(528), m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lValve.BL.X));
                    By.Text = String.Format(ParamsDatabaseConfig.HiddenString(528), m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lValve.BL.Y));
                    Bz.Text = String.Format(ParamsDatabaseConfig.HiddenString(528), m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lValve.BL.Z));
                    // The box shows the stem as filled when it is not empty, and the commands
                    // receive the box state as the filled-stem flag.
                    Fluid.IsChecked = !lValve.IsStemEmpty;
                    SectionFrame.Height = m_SectionHeight;
                    m_LabelPage.SetLabel(lValve.Label);
                    // Makes DrawOverlay label the valve's two end nodes.
                    m_ShowNodeNames = true;
                }
            }
            // Redraws so the arrow and node-name flags set above take effect.
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Runs only when the ParamsDatabaseConfig check passes. True hides orientation entry,
        /// enables Length and shows the arrow, with the Create button when the button bar is
        /// visible or the insertion frame when it is hidden; false restores orientation entry at
        /// the selected node and disables Length.
        /// </summary>
        void UpdateTangentMode (bool newTangent)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1148))
            {
                return;
            }

            if (newTangent)
            {
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                Tangent.IsChecked = true;
                m_ShowArrow = true;
                if (ButtonFrame.Visibility == Visibility.Visible)
                {
                    Create.Visibility = Visibility.Visible;
                }
                else
                {
                    InsertionFrame.Height = m_InsertionHeight;
                    m_InsertionPage.SetActive(true);
                }
                Length.IsEnabled = true;
                LengthText.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = m_OrientationHeight;
                m_OrientationPage.SetActive(true);
                // Requires a non-empty selection; callers reach this only with at least one
                // selected object.
                Node lNode = m_SelectionController.selectedList[0] as Node;
                if (lNode != null)
                {
                    m_OrientationPage.InitializePage(lNode.Coor.X, lNode.Coor.Y, lNode.Coor.Z, false);
                }
                InsertionFrame.Height = 0;
                m_InsertionPage.SetActive(false);
                Tangent.IsChecked = false;
                m_ShowArrow = false;
                Create.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
                LengthText.IsEnabled = false;
            }

            // Pushes the current Length value to the insertion page so its preview matches after
            // the mode switch.
            Length_SelectionChanged(null, null);
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Called by the orientation page with a displacement and an optional target node, and by
        /// Create_Click with a null node. It needs exactly one selected node and a section, pipe
        /// and material in the current piping values, and builds an AddValveCommand from the form
        /// fields.
        /// </summary>
        void AddValve(double dx, double dy, double dz, Node lNode)
        {
            Node lFirstNode;
            double length, xDirX, xDirY, xDirZ, X, Y, Z, Mass, Thickness;

            if (ParamsDatabaseConfig.InvokeReponse(1152))
            {
                return;
            }
            if (m_SelectionController.selectedList.Count != 1)
            {
                return;
            }

            lFirstNode = m_SelectionController.selectedList[0] as Node;
            if (lFirstNode == null || m_SpecController.currentPipingValues.SpecSection == null || m_SpecController.currentPipingValues.SpecPipe == null || m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            #region "PopulateAndValidate"

            // The valve length is the displacement's magnitude; for example dx 3, dy 4, dz 0 gives
            // 5, and a zero vector gives 0, which IsValidValve rejects.
            length = Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (!IsValidValve(length))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }

            Mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, this.Mass.Text);
            X = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bx.Text);
            Y = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, By.Text);
            Z = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bz.Text);
            // An unparsable or empty thickness falls back to 3, and then goes through the same
            // unit conversion as typed values, as in InsertValve and Modify_Click.
            if (!double.TryParse(this.Thickness.Text, out Thickness))
            {
                Thickness = 3;
            }
            Thickness = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness);

            // The local X direction comes from the local-X page, which SelectionChanged reset to a
            // zero vector unless the user has since entered one.
            m_LocalXPage.GetValues(out xDirX, out xDirY, out xDirZ);

            #endregion

            #region "PopulateMaterialAndSection"

            double EffectiveDiameter;
            double EffectiveThickness;
            m_EffectivePropertiesPage.GetMKSProperties(out EffectiveDiameter, out EffectiveThickness);

            // Layer, label and effective properties are written into the spec controller's shared
            // currentPipingValues, so they remain there even if the next-node page vetoes the add
            // below.
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = m_LabelPage.GetLabel();

            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = EffectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = EffectiveThickness;

            #endregion

            // The next-node page can refuse, in which case no command is created and the selection
            // is left as it is.
            if (m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                // AddCommand is called while the selection type is NONE; the type is restored to
                // USER before the selection is cleared, so plugins are notified under USER.
                m_SelectionController.SetSelectionType(SelectionType.NONE);

                #region "PopulateCommand"

                AddValveCommand lCommand;
                // List positions 0, 1 and 2 are passed as valve types 1, 2 and 3.
                lCommand = new AddValveCommand(m_SelectionController.model, lFirstNode, lNode, dx, dy, dz, xDirX, xDirY, xDirZ, ValveList.SelectedIndex + 1, X, Y, Z, Fluid.IsChecked.Value, Mass, Thickness, m_SpecController.currentPipingValues, -1);

                m_CommandController.AddCommand(lCommand);
                m_SelectionController.SetSelectionType(SelectionType.USER);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                // Re-seeds the next-node page from the updated current piping values for the next
                // placement.
                m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
                #endregion
            }
        }

        /// <summary>
        /// Called by the insertion page with the chosen insert mode; unlike AddValve, the length
        /// comes from the Length field, and the node stays the insertion point between its
        /// elements.
        /// </summary>
        void InsertValve(InsertMode aInsertMode)
        {
            Node lNode;
            double length, dx, dy, dz, X, Y, Z, Mass, Thickness;

            if (ParamsDatabaseConfig.InvokeReponse(1156))
            {
                return;
            }
            if (m_SelectionController.selectedList.Count != 1 || !(m_SelectionController.selectedList[0] is Node) || m_SpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null || m_SpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            #region "PopulateAndValidate"

            lNode = (Node)m_SelectionController.selectedList[0];
            length = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (!IsValidValve(length))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }

            Mass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, this.Mass.Text);
            X = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bx.Text);
            Y = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, By.Text);
            Z = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bz.Text);
            // A blank field maps to the default factor 3, matching the display rule for selected
            // valves; any other text goes to the string overload of ConvertToMKS.
            Thickness = this.Thickness.Text == "" ? m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, 3) : m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, this.Thickness.Text);

            // Here dx, dy and dz hold the local X direction from the local-X page, not a
            // displacement, and are passed to the command as such.
            m_LocalXPage.GetValues(out dx, out dy, out dz);
            #endregion

            #region "PopulateMaterialAndSection"

            double EffectiveDiameter;
            double EffectiveThickness;
            string lLabel;
            m_EffectivePropertiesPage.GetMKSProperties(out EffectiveDiameter, out EffectiveThickness);
            lLabel = m_LabelPage.GetLabel();
            m_SpecController.currentPipingValues.Layer = m_LayerController.CurrentLayer;
            m_SpecController.currentPipingValues.Label = lLabel;
            m_SpecController.currentPipingValues.MKS_EffectiveDiameter = EffectiveDiameter;
            m_SpecController.currentPipingValues.MKS_EffectiveThickness = EffectiveThickness;

            #endregion

            // As in AddValve, the next-node page may refuse, and the shared current piping values
            // keep the fields written above.
            if (m_NextNodePage.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
            {
                #region "PopulateCommand"

                InsertValveCommand lCommand;
                lCommand = new InsertValveCommand(m_SelectionController.model, lNode, length, aInsertMode, dx, dy, dz, ValveList.SelectedIndex + 1, X, Y, Z, Fluid.IsChecked.Value, Mass, Thickness, m_SpecController.currentPipingValues);
                m_CommandController.AddCommand(lCommand);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                m_NextNodePage.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);

                #endregion
            }
        }

        /// <summary>
        /// The displacement is the typed length times m_Direction; for example length 2 with
        /// direction (0, 0, 1) gives (0, 0, 2), and AddValve recomputes length 2 from it. With
        /// direction (0, 0, 2) the displacement and the resulting length would be 4.
        /// </summary>
        void Create_Click (object sender, RoutedEventArgs e)
        {
            double lLength = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (lLength > 0 && m_Direction.Length > 0)
            {
                AddValve(lLength * m_Direction.X, lLength * m_Direction.Y, lLength * m_Direction.Z, null);
            }
            else
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
            }
        }

        /// <summary>
        /// Runs only when the ParamsDatabaseConfig check passes and exactly one valve is selected;
        /// it validates the form like AddValve and sends a ModifyValveCommand.
        /// </summary>
        void Modify_Click (object sender, RoutedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1160))
            {
                return;
            }
            if (m_SelectionController.selectedList.Count != 1 || !(m_SelectionController.selectedList[0] is Valve))
            {
                return;
            }

            Valve lValve = (Valve)m_SelectionController.selectedList[0];
            double lLength = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (!IsValidValve(lLength))
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                return;
            }
            double lMass = m_SelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double lX = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bx.Text);
            double lY = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, By.Text);
            double lZ = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bz.Text);
            double lThickness = Thickness.Text == "" ? m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, 3) : m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);

            double lXDirX, lXDirY, lXDirZ;
            m_LocalXPage.GetValues(out lXDirX, out lXDirY, out lXDirZ);

            #region "PopulateMaterialAndSection"

            // Section, pipe and material come from the section page; section.ID also becomes the
            // section name.
            m_SectionPage.GetSection(out PipeModel pipe, out SpecificationPipe section);

            string materialName;
            MaterialModel material;
            m_SectionPage.GetMaterial(out materialName, out material);

            double EffectiveDiameter;
            double EffectiveThickness;
            string lLabel;
            m_EffectivePropertiesPage.GetMKSProperties(out EffectiveDiameter, out EffectiveThickness);
            lLabel = m_LabelPage.GetLabel();

            // The piping values start from the valve itself rather than from
            // m_SpecController.currentPipingValues, and the page's section, material, effective
            // properties and label are applied on top.
            CurrentPipingValues lProperties = CurrentPipingValues.CreateCurrentPipingValuesFromPiping(m_SelectionController.model, lValve);
            lProperties.SpecSection = section;
            lProperties.SectionName = section.ID;
            lProperties.SpecPipe = pipe;

            lProperties.MaterialName = materialName;
            lProperties.SpecMaterial = material;

            lProperties.MKS_EffectiveDiameter = EffectiveDiameter;
            lProperties.MKS_EffectiveThickness = EffectiveThickness;

            lProperties.Label = lLabel;

            #endregion

            #region "PopulateCommandValidationAndUpdate"

            // The next-node page is not consulted here, unlike in add and insert.
            ModifyValveCommand lModifyCommand = new ModifyValveCommand(m_SelectionController.model, lValve, lXDirX, lXDirY, lXDirZ, ValveList.SelectedIndex + 1, lX, lY, lZ, Fluid.IsChecked.Value, lMass, lThickness, lProperties);

            m_CommandController.AddCommand(lModifyCommand);
            m_SelectionController.UnselectList();
            #endregion
            // Plugins are notified after the selection is cleared, so they see an empty selection.
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Removes the single selected valve through a RemoveElementCommand with a one-element
        /// list; any other selection is ignored.
        /// </summary>
        void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectionController.selectedList.Count == 1)
            {
                Valve lNode = m_SelectionController.selectedList[0] as Valve;

                if (lNode != null)
                {
                    RemoveElementCommand removeCommand = new RemoveElementCommand(m_SelectionController.model, new List<Element>() { lNode }, true);
                    m_CommandController.AddCommand(removeCommand);
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        void Insert_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Draws only when the ParamsDatabaseConfig check passes, the page is active and a spec
        /// pipe is chosen; the preview body is the section page's section, or one built from the
        /// spec pipe's outside diameter and thickness in MKS.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            PipeSection lBody;
            if (!ParamsDatabaseConfig.InvokeReponse(1164))
            {
                return;
            }
            if (m_DrawController == null || !m_IsActive || m_SpecController == null)
            {
                return;
            }
            if (m_SpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }

            lBody = m_SectionPage.GetSection(m_SelectionController.model);
            if (lBody == null)
            {
                lBody = new PipeSection(-1, "", m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.OutsideDiameter), m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.Thickness));
            }
            // The orientation preview uses the body section and the local-X direction so the valve
            // is drawn in its planned size and orientation.
            m_OrientationPage.DrawOverlay(aScene, lBody, m_LocalXPage.GetXDir());
            m_InsertionPage.DrawOverlay(aScene);
            m_LocalXPage.DrawOverlay(aScene);

            // The arrow is passed the point origin plus direction first and the node origin
            // second.
            if (m_ShowArrow)
            {
                m_DrawController.DrawArrowOverlay(m_ArrowOrigin.X + m_Direction.X, m_ArrowOrigin.Y + m_Direction.Y, m_ArrowOrigin.Z + m_Direction.Z, m_ArrowOrigin.X, m_ArrowOrigin.Y, m_ArrowOrigin.Z, Color.Blue, 1f, 0.25);
            }

            if (m_ShowNodeNames && m_SelectionController.selectedList.Count > 0)
            {
                // The node-name flag is raised only in the valve branch of
                // ValveList_SelectionChanged, which is where the selected object is an element
                // with two end nodes.
                Element lValve = (Element)m_SelectionController.selectedList[0];
                m_DrawController.DrawTextOverlay(lValve.Node1.Coor.X, lValve.Node1.Coor.Y, lValve.Node1.Coor.Z, lValve.Node1.Name, 8.25f, Color.Black, 0f, 0f);
                m_DrawController.DrawTextOverlay(lValve.Node2.Coor.X, lValve.Node2.Coor.Y, lValve.Node2.Coor.Z, lValve.Node2.Name, 8.25f, Color.Black, 0f, 0f);
            }
        }

        /// <summary>
        /// Converts the Length text to MKS and, for a single selected node between two elements,
        /// re-initializes the insertion page with it so the insertion preview follows the typed
        /// length.
        /// </summary>
        void Length_SelectionChanged(object sender, RoutedEventArgs e)
        {
            double lLength;
            Node lNode;

            lLength = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (m_SelectionController.selectedList.Count == 1 && m_SelectionController.selectedList[0] is Node)
            {
                lNode = (Node)m_SelectionController.selectedList[0];
                if (lNode.Elements.Count == 2)
                {
                    m_InsertionPage.InitializePage(lNode, lLength);
                }
            }
        }

        /// <summary>
        /// The checkbox state after the click selects the mode.
        /// </summary>
        void Tangent_Click (object sender, RoutedEventArgs e)
        {
            UpdateTangentMode(Tangent.IsChecked.Value);
        }

        /// <summary>
        /// When the ParamsDatabaseConfig check fails, the B offsets are read and a distance that is
        /// not positive is rejected (NaN too, since NaN &gt; 0 is false); otherwise the offsets
        /// stay 0 and the distance is not checked. Types other than index 2 then pass, while index
        /// 2 needs a non-zero offset: offsets (0, 0, 0.5) pass and (0, 0, 0) fail.
        /// </summary>
        bool IsValidValve(double distance)
        {
            double X = 0, Y = 0, Z = 0;
            if (!ParamsDatabaseConfig.InvokeReponse(1168))
            {
                X = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bx.Text);
                Y = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, By.Text);
                Z = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Bz.Text);
                if (!(distance > 0))
                {
                    return false;
                }
            }
            if (ValveList.SelectedIndex != 2)
            {
                return true;
            }
            return X != 0 || Y != 0 || Z != 0;
        }

        /// <summary>
        /// Rebuilds the form for the current selection before the section page reacts to the new
        /// specification.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
            m_SectionPage.SpecificationChanged();
        }

        /// <summary>
        /// Fills the form from a valve item in the current specification's piping library. It runs
        /// only when the ParamsDatabaseConfig check passes and exactly one object is selected.
        /// </summary>
        void ApplyComponentValve(object input)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1172))
            {
                return;
            }
            if (m_SelectionController.selectedList.Count != 1)
            {
                return;
            }

            // The null-conditional gives a null DN when no section is set, which ends the method
            // at the check below.
            string lDN = m_SpecController.currentPipingValues.SpecSection?.DN;
            string lSpecName = m_SpecController.currentSpecificationName;
            PipingLibraryModel lSpecPipe = m_SpecController.GetPipingLibraryOfSpec(lSpecName);
            // For a selected valve the DN comes from the section page instead of the current
            // piping values.
            if (m_SelectionController.selectedList[0] is Valve)
            {
                m_SectionPage.GetSection(out PipeModel pipe, out SpecificationPipe section);
                lDN = section.DN;
            }
            if (lSpecPipe == null || lDN == null)
            {
                return;
            }

            UNITSYSTEM lUnitType = new UNITSYSTEM();
            ValveTypeItem valveValue = m_SpecController.SelectComponentValve(lSpecPipe.Standard, lDN, out lUnitType);

            if (valveValue == null)
            {
                return;
            }

            // The index is set before the fields because the change raises
            // ValveList_SelectionChanged, which refills the fields of a selected valve; writing
            // the library values afterwards keeps them.
            ValveList.SelectedIndex = valveValue.Type;

            // Library values are stored in the library's own unit system and are converted into
            // the model's display units.
            Units libraryUnits = new Units(lUnitType);
            Length.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Length, valveValue.Length).ToString();
            Mass.Text = m_SelectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Mass, valveValue.Mass).ToString();
            // A thickness factor of 0 is shown blank, which saves as the default factor 3.
            Thickness.Text = valveValue.ThicknessFactor != 0 ? valveValue.ThicknessFactor.ToString() : "";
            Fluid.IsChecked = (valveValue.FilledStem);
        }

        /// <summary>
        /// Picks in the scene reach the orientation page only while this page is active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (m_IsActive)
            {
                m_OrientationPage.MouseDownWithSelection(aSelectedObject);
            }
        }
    }
}
