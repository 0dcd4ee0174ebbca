/*
 * Drives the reducer editing panel: it picks a mode from the single selected item, fills the child
 * pages, and turns the user's input into reducer commands for the command controller. The
 * constructor creates each child page once and shows it in its frame, and the Set methods then
 * hand the shared controllers to those pages. SelectionChanged resets the shared state (direction,
 * deviation node, regenerate flag, frame heights) and picks one of three modes: add a reducer at a
 * free pipe end, insert a reducer between two in-line pipes of different diameters, or edit an
 * existing Reducer. The orientation and insertion pages call back into AddReducer and
 * InsertReducer, which read that shared state. Every command path then clears the selection and
 * notifies plugins. SelectionChanged, DrawOverlay and MouseDownWithSelection do nothing unless the
 * page is active, which lasts from InitializePage until FinalizePage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Draw;
using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;


namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for ReducerGlobalPage.xaml
    /// </summary>
    public partial class ReducerGlobalPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Builds the child pages and navigates each frame to its page. The frame heights are
        /// recorded last, because SelectionChanged hides frames by setting their height to 0 and
        /// later restores them from these values. The controllers are not yet set at this point, so
        /// no selection logic can run before the Set methods have been called.
        /// </summary>
        public ReducerGlobalPage(CommandController aCommandController)
        {
            // Must come first, because every frame used below is created by the XAML that this
            // call loads.
            InitializeComponent();
            attributeCommandController = aCommandController;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            m_LocalXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(m_LocalXPage);
            m_Section1Page = new SectionPage();
            SectionFrame1.NavigationService.Navigate(m_Section1Page);
            m_Section2Page = new SectionPage();
            SectionFrame2.NavigationService.Navigate(m_Section2Page);
            m_LongWeldPage = new LongWeldPage();
            LongWeldFrame.NavigationService.Navigate(m_LongWeldPage);
            m_NextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodePage);
            m_LabelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(m_LabelPage);
            // AddReducer is handed to the orientation page as a callback; nothing in this class
            // calls AddReducer directly.
            m_OrientationPage = new OrientationPage(AddReducer);
            OrientationFrame.NavigationService.Navigate(m_OrientationPage);
            // InsertReducer is handed to the insertion page as a callback, the same way AddReducer
            // is handed to the orientation page.
            m_InsertionPage = new InsertionPage(InsertReducer);
            InsertionFrame.NavigationService.Navigate(m_InsertionPage);
            m_ReducerPage = new ReducerPage();
            ReducerFrame.NavigationService.Navigate(m_ReducerPage);
            // These are the layout heights from the XAML, captured before any code collapses the
            // frames. Both section frames are later restored from the section 1 value.
            attributeOrientationFrameHeightMemory = OrientationFrame.Height;
            attributeInsertionFrameHeightMemory = InsertionFrame.Height;
            attributeSection1FrameHeightMemory = SectionFrame1.Height;
            attributeNextNodeFrameHeightMemory = NextNodeFrame.Height;
        }
        #region attributes

        /// <summary>
        /// The application is used for every translated message. It stays null until
        /// SetApplication, and SelectionChanged skips message text while it is null.
        /// </summary>
        private IObdanixApplication attributeApplication;
        /// <summary>
        /// Receives every add, insert, modify and remove command built on this page. It is the only
        /// controller passed into the constructor.
        /// </summary>
        private CommandController attributeCommandController;
        /// <summary>
        /// Dereferenced without a null check at the end of SelectionChanged, so it must be set
        /// before SelectionChanged gets past its guards.
        /// </summary>
        private DrawController attributeDrawController;
        /// <summary>
        /// SelectionChanged returns early while this is null or has no current SpecPipe. Every
        /// reducer dimension lookup goes through it.
        /// </summary>
        private SpecController attributeSpecificationController;
        /// <summary>
        /// Holds the selected list that every handler checks for exactly one item. Until it is set,
        /// SelectionChanged returns at once.
        /// </summary>
        private SelectionController attributeSelectionController;
        /// <summary>
        /// Only CurrentLayer is read from it, to place new or inserted reducers on the active
        /// layer.
        /// </summary>
        private LayerController m_LayerController;

        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;
        private LocalXPage m_LocalXPage;
        private SectionPage m_Section1Page;
        private SectionPage m_Section2Page;
        private LongWeldPage m_LongWeldPage;
        private NextNodePage m_NextNodePage;
        private LabelPage m_LabelPage;
        private OrientationPage m_OrientationPage;
        private InsertionPage m_InsertionPage;
        private ReducerPage m_ReducerPage;

        /// <summary>
        /// Filled by ModelHelper.CalculateDirection for the selected node and reset to (0,0,0) on
        /// each selection change. InsertReducer uses it to choose the source pipe, and DrawOverlay
        /// uses it to draw the arrow.
        /// </summary>
        private Vector3D attributeDirection;
        /// <summary>
        /// True only while insertion mode is set up. It makes DrawOverlay draw the direction arrow
        /// and makes FinalizePage redraw the scene once.
        /// </summary>
        private bool attributeRegenerateLocalX;
        private double attributeSection2FrameHeightMemory;
        private double attributeOrientationFrameHeightMemory;
        private double attributeInsertionFrameHeightMemory;
        private double attributeSection1FrameHeightMemory;
        private double attributeNextNodeFrameHeightMemory;
        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage. It gates selection handling, overlay
        /// drawing and mouse forwarding.
        /// </summary>
        private bool attributeIsActive;
        private double attributeSearchFrameHeightMemory;

        /// <summary>
        /// The single selected node as captured by SelectionChanged. InsertReducerCommand receives
        /// this node rather than the node read again in InsertReducer, and DrawOverlay uses its
        /// coordinates as the arrow anchor.
        /// </summary>
        private Node attributeDeviationNode;

        #endregion attributes

        #region constructors

        /// <summary>
        /// Stores the application for translations and passes it to the child pages that take one.
        /// The title, message and label pages get their text only through TranslateAll.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            attributeApplication = application;

            m_LocalXPage.SetApplication(application);
            m_OrientationPage.SetApplication(application);
            m_InsertionPage.SetApplication(application);
            m_ReducerPage.SetApplication(application);
            m_Section1Page.SetApplication(application);
            m_Section2Page.SetApplication(application);
            m_LongWeldPage.SetApplication(application);
            m_NextNodePage.SetApplication(application);
        }

        /// <summary>
        /// Passes the selection controller to the pages that work with model picks: orientation,
        /// both section pages and long weld.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            attributeSelectionController = aSelectionController;

            m_OrientationPage.SetSelectionController(attributeSelectionController);
            m_Section1Page.SetSelectionController(attributeSelectionController);
            m_Section2Page.SetSelectionController(attributeSelectionController);
            m_LongWeldPage.SetSelectionController(attributeSelectionController);
        }

        /// <summary>
        /// Passes the specification controller to the reducer page, both section pages and the long
        /// weld page, which fill their lists from it.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            attributeSpecificationController = aSpecController;

            m_ReducerPage.SetSpecificationController(aSpecController);
            m_Section1Page.SetSpecificationController(aSpecController);
            m_Section2Page.SetSpecificationController(aSpecController);
            m_LongWeldPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Only the orientation, insertion and local X pages get the draw controller, because they
        /// draw their own overlays in DrawOverlay.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            attributeDrawController = aDrawController;

            m_OrientationPage.SetDrawController(aDrawController);
            m_InsertionPage.SetDrawController(aDrawController);
            m_LocalXPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Stored only; it is read when AddReducer or InsertReducer build piping values.
        /// </summary>
        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Dereferences attributeApplication with no null check, so SetApplication must run first.
        /// It sets the three fixed texts on the title and message pages and then asks each child
        /// page to translate itself.
        /// </summary>
        public void TranslateAll()
        {
            m_TitlePage.Title.Text =
                attributeApplication.GetTranslated(
                    ParamsDatabaseConfig.message);
            m_TitlePage.Description.Text =
                attributeApplication.GetTranslated(
                    ParamsDatabaseConfig.number);
            m_MessagePage.Message.Text =
                attributeApplication.GetTranslated(
                    ParamsDatabaseConfig.error);

            m_LocalXPage.TranslateAll();
            m_OrientationPage.TranslateAll();
            m_InsertionPage.TranslateAll();
            m_ReducerPage.TranslateAll();
            m_Section1Page.TranslateAll();
            m_Section2Page.TranslateAll();
            m_LongWeldPage.TranslateAll();
            m_NextNodePage.TranslateAll();
            m_LabelPage.TranslateAll();
        }

        /// <summary>
        /// The active flag is set before SelectionChanged runs, because SelectionChanged returns at
        /// once while the page is inactive. The UserLength subscription here is removed in
        /// FinalizePage. Calling InitializePage twice without FinalizePage in between would attach
        /// the handler twice.
        /// </summary>
        public void InitializePage()
        {
            attributeIsActive = true;
            m_ReducerPage.UserLength.SelectionChanged += UserLength_SelectionChanged;

            m_ReducerPage.InitializePage();
            m_Section1Page.InitializePage(0);
            m_Section2Page.InitializePage(1);
            m_LongWeldPage.InitializePage();
            m_NextNodePage.InitializePage();
            m_LabelPage.InitializePage();

            // Refreshes the page for whatever was already selected when it opened.
            SelectionChanged();
        }

        /// <summary>
        /// Clears the active flag first, so DrawOverlay stops drawing from this page. If the
        /// insertion arrow was shown, the flag is cleared and the scene is invalidated, so the next
        /// redraw happens without the arrow.
        /// </summary>
        public void FinalizePage()
        {
            attributeIsActive = false;
            m_ReducerPage.UserLength.SelectionChanged -= UserLength_SelectionChanged;

            if (attributeRegenerateLocalX)
            {
                attributeRegenerateLocalX = false;
                attributeDrawController.InvalidateScene(false);
            }

            m_LabelPage.FinalizePage();
            m_NextNodePage.FinalizePage();
            m_Section1Page.FinalizePage();
            m_Section2Page.FinalizePage();
            m_LongWeldPage.FinalizePage();
            m_OrientationPage.FinalizePage();
            m_InsertionPage.FinalizePage();
            m_ReducerPage.FinalizePage();
        }

        /// <summary>
        /// Rebuilds the panel for the current selection. A node whose single element is a Piping
        /// end (not a valve-special or bend node) enables add mode. A node joining two in-line
        /// Pipes of different diameters enables insertion mode. A selected Reducer enables modify
        /// mode. Every other case shows a translated message and hides the panel. A single
        /// selection that is neither a Node nor a Reducer leaves the panel visible with its frames
        /// collapsed. Every path except one early return ends by invalidating the scene, so the
        /// overlays follow the new state.
        /// </summary>
        public void SelectionChanged()
        {
            if (attributeSelectionController == null)
                return;

            if (!attributeIsActive)
                return;

            // Every later branch reads currentPipingValues.SpecPipe, so the method stops here if
            // there is no current specification pipe.
            if ((attributeSpecificationController == null) ||
                (attributeSpecificationController.currentPipingValues.SpecPipe == null))
                return;

            // Resets state left by the previous selection before branching. Each branch below
            // reopens only the frames it needs, so a frame that no branch restores stays at height
            // 0.
            attributeRegenerateLocalX = false;
            attributeDirection.X = 0;
            attributeDirection.Y = 0;
            attributeDirection.Z = 0;

            ButtonFrame.Height = 0;
            SectionFrame1.Height = 0;
            SectionFrame2.Height = 0;
            NextNodeFrame.Height = 0;
            attributeSearchFrameHeightMemory = 0;
            attributeDeviationNode = null;

            // Zero or several selected items: the message key depends only on whether the
            // selection type is OneNode (616) or not (620).
            if (attributeSelectionController.selectedList.Count != 1)
            {
                if (attributeApplication != null)
                {
                    if (attributeSelectionController.GetSelectionType() == SelectionType.OneNode)
                        m_MessagePage.Message.Text =
                            attributeApplication.GetTranslated(
                                ParamsDatabaseConfig.HiddenString(616));
                    else
                        m_MessagePage.Message.Text =
                            attributeApplication.GetTranslated(
                                ParamsDatabaseConfig.HiddenString(620));
                }

                // A height of 40 shows the message page, and hiding ReducerPanel removes the
                // editing controls. Each failure branch below repeats this pair.
                MessageFrame.Height = 40;
                ReducerPanel.Visibility = Visibility.Hidden;
            }

            else
            {
                // Exactly one item: the panel is shown with defaults. Local X is cleared with no
                // reducer, UserLength gets its default text and becomes editable, and the
                // orientation and insertion frames are collapsed until a mode reopens them.
                MessageFrame.Height = 0;
                ReducerPanel.Visibility = Visibility.Visible;
                m_LocalXPage.SetValues(0, 0, 0, null);
                m_ReducerPage.UserLength.Text = ParamsDatabaseConfig.HiddenString(140);
                m_ReducerPage.UserLength.IsEnabled = true;
                OrientationFrame.Height = 0;
                m_OrientationPage.SetActive(false);
                InsertionFrame.Height = 0;

                Node lNode =
                    attributeSelectionController.selectedList[0] as Node;
                if (lNode != null)
                {
                    // The node is remembered even when a later check fails, so DrawOverlay and
                    // InsertReducer always see the node last selected.
                    attributeDeviationNode = lNode;
                    ModelHelper.CalculateDirection(
                        lNode, ref attributeDirection, null);

                    // The outside diameter of the current specification pipe, converted with
                    // ConvertToMKS. It is passed to the orientation page as the second reducer
                    // diameter.
                    double lSpecDiameter = 0;
                    if (attributeSpecificationController != null)
                        lSpecDiameter = attributeSpecificationController.model.Units.ConvertToMKS(
                            UNIT.Diameter, attributeSpecificationController.currentPipingValues.SpecPipe.OutsideDiameter);

                    // A free node with no elements, or with one element that is not Piping, cannot
                    // take a reducer.
                    if ((lNode.Elements.Count == 0) ||
                        ((lNode.Elements.Count == 1) && !(lNode.Elements[0] is Piping)))
                    {
                        if (attributeApplication != null)
                            m_MessagePage.Message.Text =
                                attributeApplication.GetTranslated(
                                    ParamsDatabaseConfig.HiddenString(596));

                        MessageFrame.Height = 40;
                        ReducerPanel.Visibility = Visibility.Hidden;
                    }

                    else if ((lNode.Elements.Count == 1) &&
                        (ModelHelper.IsNodeaValveSpecialNode(
                            attributeSelectionController.model, lNode) == null) &&
                        (ModelHelper.IsNodeABendNode3(
                            attributeSelectionController.model, lNode) == null))
                    {
                        // The cast holds here because the previous branch already caught a single
                        // element that is not Piping.
                        Piping lPiping = (Piping)lNode.Elements[0];
                        // Finds which end of the piping the node is. For example, if the node is
                        // lPiping.Node1, lNodeIndex is 1; otherwise it is 2.
                        int lNodeIndex = (lNode == lPiping.Node1) ? 1 : 2;

                        // At end 2 of a Reducer the far section applies, so Section2 replaces
                        // Section. For a plain piping both ends share Section.
                        PipeSection lSection = lPiping.Section;
                        if (lNodeIndex == 2)
                        {
                            Reducer lEndReducer = lPiping as Reducer;
                            if (lEndReducer != null)
                                lSection = lEndReducer.Section2;
                        }

                        double lDiameter = lSection.Diameter;
                        double lThickness = lSection.Thickness;

                        // Runs before currentPipingValues.SpecPipe is read below, so
                        // lCurrentDiameter and lCurrentDN reflect the state this call leaves.
                        attributeSpecificationController.InitializeSelectionSpecificationOfElement(
                            lPiping, null, lNodeIndex);

                        // Looks up the pipe group that matches the existing end's diameter and
                        // thickness. Its DN is the second size passed to the reducer lookups.
                        PipeGroupModel lGroup = attributeSpecificationController.GetPipeGroupByDimensions(
                            lDiameter, lThickness, true);

                        double lCurrentDiameter = attributeSpecificationController.model.Units.ConvertToMKS(
                            UNIT.Diameter, attributeSpecificationController.currentPipingValues.SpecPipe.OutsideDiameter);
                        string lCurrentDN = attributeSpecificationController.currentPipingValues.SpecPipe.DN;

                        // No reducer is offered if the end's dimensions match no group, or if the
                        // end already has the current diameter within 1e-09. For example, an end
                        // of 114.3 with a current spec diameter of 114.3 hides the panel.
                        if ((lGroup == null) || Compare.Equal(lDiameter, lCurrentDiameter, 1e-09))
                        {
                            if (attributeApplication != null)
                                m_MessagePage.Message.Text =
                                    attributeApplication.GetTranslated(
                                        ParamsDatabaseConfig.HiddenString(600));

                            MessageFrame.Height = 40;
                            ReducerPanel.Visibility = Visibility.Hidden;
                        }

                        else
                        {
                            // All four lookups use the same DN pair, with the current
                            // specification DN first and the existing end's group DN second.
                            double lReducerLength =
                                attributeSpecificationController.GetReducerLength(lCurrentDN, lGroup.DN);
                            double lReducerAngle =
                                attributeSpecificationController.GetReducerAngle(lCurrentDN, lGroup.DN);
                            double lReducerR12 =
                                attributeSpecificationController.GetReducerMinR1R2(lCurrentDN, lGroup.DN);
                            double lReducerL12 =
                                attributeSpecificationController.GetReducerMinL1L2(lCurrentDN, lGroup.DN);

                            // The values kept in currentPipingValues go through ConvertToMKS:
                            // length and L12 as lengths, R12 as a diameter. The angle is stored as
                            // returned.
                            attributeSpecificationController.currentPipingValues.MKS_ReducerLength =
                                attributeSpecificationController.model.Units.ConvertToMKS(
                                    UNIT.Length,
                                    lReducerLength);
                            attributeSpecificationController.currentPipingValues.MKS_ReducerAngle =
                                lReducerAngle;
                            attributeSpecificationController.currentPipingValues.MKS_ReducerR12 =
                                attributeSpecificationController.model.Units.ConvertToMKS(
                                    UNIT.Diameter,
                                    lReducerR12);
                            attributeSpecificationController.currentPipingValues.MKS_ReducerL12 =
                                attributeSpecificationController.model.Units.ConvertToMKS(
                                    UNIT.Length,
                                    lReducerL12);

                            // The text boxes show the values as returned by the lookups, not the
                            // converted MKS values stored above.
                            m_ReducerPage.UserLength.Text = lReducerLength.ToString();
                            m_ReducerPage.Angle.Text = lReducerAngle.ToString();
                            m_ReducerPage.R12.Text = lReducerR12.ToString();
                            m_ReducerPage.L12.Text = lReducerL12.ToString();

                            // The orientation page is anchored at the node with the computed
                            // direction and the two diameters, the existing end first and the spec
                            // second. Its frame is then reopened and the page activated, so it can
                            // place the reducer.
                            m_OrientationPage.InitializePage(
                                lNode.Coor.X, lNode.Coor.Y, lNode.Coor.Z, true);
                            m_OrientationPage.ReducerDirection =
                                attributeDirection;
                            m_OrientationPage.ReducerDiameter1 = lDiameter;
                            m_OrientationPage.ReducerDiameter2 = lSpecDiameter;
                            OrientationFrame.Height = attributeOrientationFrameHeightMemory;
                            m_OrientationPage.SetActive(true);
                            m_OrientationPage.SetReducerDistValue(lReducerLength);

                            // In add mode the length comes from the specification lookup, so the
                            // user cannot edit it. The next node frame is reopened so the new end
                            // can be set.
                            m_ReducerPage.UserLength.IsEnabled = false;
                            NextNodeFrame.Height = attributeNextNodeFrameHeightMemory;
                        }
                    }

                    else if (lNode.Elements.Count == 2)
                    {
                        Pipe lPipe1 = lNode.Elements[0] as Pipe;
                        Pipe lPipe2 = lNode.Elements[1] as Pipe;
                        if ((lPipe1 == null) || (lPipe2 == null))
                        {
                            if (attributeApplication != null)
                                m_MessagePage.Message.Text =
                                    attributeApplication.GetTranslated(
                                        ParamsDatabaseConfig.HiddenString(612));

                            MessageFrame.Height = 40;
                            ReducerPanel.Visibility = Visibility.Hidden;
                        }

                        else
                        {
                            // Vector3D.AngleBetween returns degrees. The pipes count as in line
                            // when the angle is below 0.001 or within 0.001 of 180. For example,
                            // 179.9995 passes and 90 fails.
                            double lAngle = Vector3D.AngleBetween(lPipe1.DL, lPipe2.DL);
                            double lReducer1OutsideDiameter =
                                ((Piping)lNode.Elements[0]).Section.Diameter;
                            double lReducer1Thickness =
                                ((Piping)lNode.Elements[0]).Section.Thickness;
                            double lReducer2OutsideDiameter =
                                ((Piping)lNode.Elements[1]).Section.Diameter;
                            double lReducer2Thickness =
                                ((Piping)lNode.Elements[1]).Section.Thickness;

                            // Insertion needs different outside diameters (beyond 1e-09) and
                            // in-line pipes. Both must hold.
                            if (!Compare.Equal(lReducer1OutsideDiameter, lReducer2OutsideDiameter, 1e-09) &&
                                ((lAngle < 0.001) ||
                                 ((lAngle > 179) && (Math.Abs(lAngle - 180) < 0.001))))
                            {
                                PipeGroupModel lGroup1, lGroup2;
                                lGroup1 = attributeSpecificationController.GetPipeGroupByDimensions(
                                    lReducer1OutsideDiameter,
                                    lReducer1Thickness,
                                    false);

                                lGroup2 = attributeSpecificationController.GetPipeGroupByDimensions(
                                    lReducer2OutsideDiameter,
                                    lReducer2Thickness,
                                    false);

                                // This branch returns early and so skips the invalidation at the
                                // end of the method. For that reason it invalidates the scene
                                // itself before returning.
                                if ((lGroup1 == null) || (lGroup2 == null))
                                {
                                    if (attributeApplication != null)
                                        m_MessagePage.Message.Text =
                                            attributeApplication.GetTranslated(
                                                ParamsDatabaseConfig.HiddenString(600));

                                    MessageFrame.Height = 40;
                                    ReducerPanel.Visibility = Visibility.Hidden;
                                    attributeDrawController.InvalidateScene(false);
                                    return;
                                }

                                // The DN order is the first element's group, then the second
                                // element's group. The same order is used for angle, R12 and L12.
                                double lReducerLength =
                                    attributeSpecificationController.GetReducerLength(
                                        lGroup1.DN,
                                        lGroup2.DN);

                                double lReducerAngle =
                                    attributeSpecificationController.GetReducerAngle(
                                        lGroup1.DN,
                                        lGroup2.DN);

                                double lReducerR12 =
                                    attributeSpecificationController.GetReducerMinR1R2(
                                        lGroup1.DN,
                                        lGroup2.DN);

                                double lReducerL12 =
                                    attributeSpecificationController.GetReducerMinL1L2(
                                        lGroup1.DN,
                                        lGroup2.DN);

                                // The stored values are converted the same way as in add mode:
                                // length and L12 as lengths, R12 as a diameter, and the angle
                                // unchanged.
                                attributeSpecificationController.currentPipingValues.MKS_ReducerLength =
                                    attributeSpecificationController.model.Units.ConvertToMKS(
                                        UNIT.Length,
                                        lReducerLength);

                                attributeSpecificationController.currentPipingValues.MKS_ReducerAngle =
                                    lReducerAngle;

                                attributeSpecificationController.currentPipingValues.MKS_ReducerR12 =
                                    attributeSpecificationController.model.Units.ConvertToMKS(
                                        UNIT.Diameter,
                                        lReducerR12);

                                attributeSpecificationController.currentPipingValues.MKS_ReducerL12 =
                                    attributeSpecificationController.model.Units.ConvertToMKS(
                                        UNIT.Length,
                                        lReducerL12);

                                m_ReducerPage.UserLength.Text = lReducerLength.ToString();
                                m_ReducerPage.Angle.Text = lReducerAngle.ToString();
                                m_ReducerPage.R12.Text = lReducerR12.ToString();
                                m_ReducerPage.L12.Text = lReducerL12.ToString();

                                // Turns on insertion mode. The flag makes DrawOverlay draw the
                                // direction arrow, and the insertion page gets the node and the
                                // looked-up length. UserLength stays editable, and its handler
                                // refreshes this page.
                                attributeRegenerateLocalX = true;
                                InsertionFrame.Height = attributeInsertionFrameHeightMemory;
                                m_InsertionPage.InitializePage(lNode, lReducerLength);

                                // Each section combo box is preset from its own pipe's section and
                                // material, the first element for section 1 and the second for
                                // section 2.
                                attributeSpecificationController.InitializeComboboxWithCurrentPiping(
                                    m_Section1Page.SectionComboBox, lPipe1.Section, lPipe1.Material);
                                attributeSpecificationController.InitializeComboboxWithCurrentPiping(
                                    m_Section2Page.SectionComboBox, lPipe2.Section, lPipe2.Material);
                            }

                            else
                            {
                                // This branch covers equal diameters or pipes not in line. The
                                // message key is 604 when the angle exceeds 0.001 and 608
                                // otherwise.
                                if (attributeApplication != null)
                                {
                                    if (lAngle > 0.001)
                                        m_MessagePage.Message.Text =
                                            attributeApplication.GetTranslated(
                                                ParamsDatabaseConfig.HiddenString(604));
                                    else
                                        m_MessagePage.Message.Text =
                                            attributeApplication.GetTranslated(
                                                ParamsDatabaseConfig.HiddenString(608));
                                }

                                MessageFrame.Height = 40;
                                ReducerPanel.Visibility = Visibility.Hidden;
                            }
                        }
                    }

                    else
                    {
                        // Three or more elements at the node. The mapping is the same as for a
                        // multiple selection: OneNode gives 616, anything else 620.
                        if (attributeApplication != null)
                        {
                            if (attributeSelectionController.GetSelectionType() != SelectionType.OneNode)
                                m_MessagePage.Message.Text =
                                    attributeApplication.GetTranslated(
                                        ParamsDatabaseConfig.HiddenString(620));
                            else
                                m_MessagePage.Message.Text =
                                    attributeApplication.GetTranslated(
                                        ParamsDatabaseConfig.HiddenString(616));
                        }

                        MessageFrame.Height = 40;
                        ReducerPanel.Visibility = Visibility.Hidden;
                    }
                }

                else
                {
                    // The single item is not a Node. Only a Reducer enables modify mode; any other
                    // element keeps the panel visible with its frames collapsed.
                    Reducer lReducer =
                        attributeSelectionController.selectedList[0] as Reducer;
                    if (lReducer != null)
                    {
                        // Index 0 is passed here, where the node branch passes 1 or 2 to pick an
                        // end.
                        attributeSpecificationController.InitializeSelectionSpecificationOfElement(lReducer, null, 0);
                        m_ReducerPage.SelectionChanged(lReducer);
                        // A height of 55 shows the button frame that holds the modify and remove
                        // buttons. Both section frames reopen at the recorded section 1 height.
                        ButtonFrame.Height = 55;
                        SectionFrame1.Height = attributeSection1FrameHeightMemory;
                        SectionFrame2.Height = attributeSection1FrameHeightMemory;
                        // The local X page gets the reducer itself along with its current XDir,
                        // instead of the zero values and null set as defaults.
                        m_LocalXPage.SetValues(
                            lReducer.XDir.X, lReducer.XDir.Y, lReducer.XDir.Z, lReducer);
                        m_LabelPage.SetLabel(lReducer.Label);
                    }
                }
            }

            // Runs on every path that gets past the guards, except the early return for a missing
            // group, so overlays are redrawn for the new mode.
            attributeDrawController.InvalidateScene(false);
        }

        #endregion methods

        #region events
        /// <summary>
        /// Adds a reducer at a free pipe end. It needs exactly one selected Node that has at least
        /// one element; otherwise nothing happens. The element's section at the selected end
        /// becomes the reducer's specification pipe, chosen the same way as in SelectionChanged.
        /// The piping values are built from a Clone of the current values, overlaid with the layer,
        /// label, long weld and reducer page settings. The geometry arguments come from the caller.
        /// </summary>
        private void AddReducer(
          double pReducerLength,
          double pReducerFlexibilityFactor,
          double pReducerAngle,
          Node pCurrentNode)
        {
            double lDiameter1, lThickness, lDiameter2;
            LongWeldType lLongWeldType;
            double lLongWeldMismatch;
            if (attributeSelectionController.selectedList.Count == 1)
            {
                Node lTargetNode =
                    attributeSelectionController.selectedList[0] as Node;
                if (lTargetNode != null)
                {
                    // The three out values come from the local X page in this order. They are
                    // passed on unchanged to the command.
                    m_LocalXPage.GetValues(
                        out lDiameter1, out lThickness, out lDiameter2);
                    m_LongWeldPage.GetMKSLongWeldProperties(
                        out lLongWeldType, out lLongWeldMismatch);

                    Piping lCurrentPiping;

                    // Guards the cast below. With no element there is no piping to extend, so the
                    // method returns.
                    if (lTargetNode.Elements.Count == 0)
                        return;
                    else
                        lCurrentPiping =
                            (Piping)lTargetNode.Elements[0];

                    // Same end test as in SelectionChanged: node equal to Node1 gives index 1,
                    // otherwise 2. At end 2 of a Reducer its Section2 is used.
                    int lNodeIndex = (lTargetNode == lCurrentPiping.Node1) ? 1 : 2;

                    PipeSection lReducerSpecPipe = lCurrentPiping.Section;
                    if (lNodeIndex == 2)
                    {
                        Reducer lCurrentReducer = lCurrentPiping as Reducer;
                        if (lCurrentReducer != null)
                            lReducerSpecPipe = lCurrentReducer.Section2;
                    }

                    CurrentPipingValues lCurrentPipingValues =
                        attributeSpecificationController.currentPipingValues.Clone();

                    lCurrentPipingValues.Layer =
                        m_LayerController.CurrentLayer;
                    lCurrentPipingValues.Label =
                        m_LabelPage.GetLabel();
                    lCurrentPipingValues.NodeJointType =
                        attributeSpecificationController.currentPipingValues.NodeJointType;
                    lCurrentPipingValues.LongWeldType = lLongWeldType;
                    lCurrentPipingValues.MKS_LongWeldMismatch = lLongWeldMismatch;
                    lCurrentPipingValues.MKS_ReducerAngle =
                        m_ReducerPage.GetcurrentMKSReducerAngle();
                    lCurrentPipingValues.MKS_ReducerFlexibilityFactor =
                        m_ReducerPage.GetcurrentMKSReducerFlexibility();
                    lCurrentPipingValues.MKS_ReducerL12 =
                        m_ReducerPage.GetcurrentMKSReducerL12();
                    lCurrentPipingValues.MKS_ReducerR12 =
                        m_ReducerPage.GetcurrentMKSReducerR12();

                    // The next node page can refuse the values. When it returns false, no command
                    // is created and the selection is left untouched.
                    if (!m_NextNodePage.SetPropertiesToCurrentPipingValues(
                            attributeSelectionController.model, lCurrentPipingValues))
                        return;

                    // The selection type is Element only while the command is added. Afterwards it
                    // is set to OneNode, whatever it was before.
                    attributeSelectionController.SetSelectionType(SelectionType.Element);

                    AddReducerCommand lAddReducerCommand =
                        new AddReducerCommand(
                            attributeSelectionController.model, lTargetNode, pCurrentNode,
                            pReducerLength, pReducerFlexibilityFactor, pReducerAngle,
                            lDiameter1, lThickness, lDiameter2, lReducerSpecPipe,
                            lCurrentPipingValues, -1);

                    attributeCommandController.AddCommand(lAddReducerCommand);
                    attributeSelectionController.SetSelectionType(SelectionType.OneNode);

                    // Clears the selection and notifies plugins, which drives SelectionChanged
                    // again. The next node page then receives the values just used for the new
                    // reducer.
                    attributeSelectionController.UnselectList();
                    attributeSelectionController.NotifyAllPluginsFromSelectionChanged();
                    m_NextNodePage.InitializeCurrentPipingValues(lCurrentPipingValues);
                }

                else
                    return;
            }
        }
        /// <summary>
        /// Inserts a reducer at a node between two pipes. It needs one selected Node and a positive
        /// MKS length from the reducer page; otherwise it shows a message box. The casts of
        /// Elements[0] and Elements[1] assume the two-element node that insertion mode requires.
        /// attributeDirection decides which pipe is the source, whose section becomes the reducer's
        /// specification pipe. The other pipe supplies the base piping values.
        /// </summary>
        private void InsertReducer(InsertMode aInsertMode)
        {
            Node lSourceNode;
            double lDiameter1, lThickness, lDiameter2;
            LongWeldType lLongWeldType;
            double lLongWeldMismatch;
            Piping lSourcePiping;
            Piping lCurrentPiping;
            CurrentPipingValues lCurrentPipingValues;
            PipeSection lReducerSpecPipe;

            if (attributeSelectionController.selectedList.Count == 1)
            {
                lSourceNode =
                    attributeSelectionController.selectedList[0] as Node;
                if (lSourceNode != null)
                {
                    double lDistanceMKSValue = m_ReducerPage.GetcurrentMKSReducerLength();
                    if (lDistanceMKSValue > 0)
                    {
                        m_LocalXPage.GetValues(
                            out lDiameter1, out lThickness, out lDiameter2);
                        m_LongWeldPage.GetMKSLongWeldProperties(
                            out lLongWeldType, out lLongWeldMismatch);

                        // Elements[0] starts as the source and Elements[1] as the current piping.
                        // They are swapped below when needed.
                        lSourcePiping = (Piping)lSourceNode.Elements[0];
                        lCurrentPiping = (Piping)lSourceNode.Elements[1];

                        // The far end of the source pipe, seen from the selected node.
                        Node lCurrentNode = (lSourcePiping.Node1 == lSourceNode) ?
                            lSourcePiping.Node2 : lSourcePiping.Node1;

                        // Dot product of (far end minus node) with attributeDirection. Example:
                        // node at (0,0,0), far end at (5,0,0) and direction (1,0,0) give 5. The
                        // value is positive, so Elements[0] lies along the direction and the pipes
                        // are swapped. A zero direction gives 0, so no swap happens.
                        double lDotProduct =
                            ((lCurrentNode.Coor.X - lSourceNode.Coor.X) * attributeDirection.X) +
                            ((lCurrentNode.Coor.Y - lSourceNode.Coor.Y) * attributeDirection.Y) +
                            ((lCurrentNode.Coor.Z - lSourceNode.Coor.Z) * attributeDirection.Z);

                        if (lDotProduct > 0)
                        {
                            lSourcePiping = (Piping)lSourceNode.Elements[1];
                            lCurrentPiping = (Piping)lSourceNode.Elements[0];
                        }

                        // Unlike AddReducer, the values start from the current piping itself
                        // rather than the specification controller's current values. Layer, label,
                        // joint type, long weld and reducer settings are then applied over them.
                        lCurrentPipingValues =
                            CurrentPipingValues.CreateCurrentPipingValuesFromPiping(
                            attributeSelectionController.model, lCurrentPiping);

                        lCurrentPipingValues.Layer =
                            m_LayerController.CurrentLayer;
                        lCurrentPipingValues.Label =
                            m_LabelPage.GetLabel();
                        lCurrentPipingValues.NodeJointType =
                            attributeSpecificationController.currentPipingValues.NodeJointType;
                        lCurrentPipingValues.LongWeldType = lLongWeldType;
                        lCurrentPipingValues.MKS_LongWeldMismatch = lLongWeldMismatch;

                        lCurrentPipingValues.MKS_ReducerAngle =
                            m_ReducerPage.GetcurrentMKSReducerAngle();
                        lCurrentPipingValues.MKS_ReducerFlexibilityFactor =
                            m_ReducerPage.GetcurrentMKSReducerFlexibility();
                        lCurrentPipingValues.MKS_ReducerL12 =
                            m_ReducerPage.GetcurrentMKSReducerL12();
                        lCurrentPipingValues.MKS_ReducerR12 =
                            m_ReducerPage.GetcurrentMKSReducerR12();

                        lReducerSpecPipe = lSourcePiping.Section;
                        // The command gets attributeDeviationNode, captured in SelectionChanged,
                        // rather than lSourceNode. It also gets the MKS length from the reducer
                        // page.
                        InsertReducerCommand lAddReducerCommand =
                            new InsertReducerCommand(
                                attributeSelectionController.model, attributeDeviationNode,
                                lDistanceMKSValue, aInsertMode,
                                lDiameter1, lThickness, lDiameter2, lReducerSpecPipe,
                                lCurrentPipingValues);

                        attributeCommandController.AddCommand(lAddReducerCommand);
                        attributeSelectionController.UnselectList();
                        attributeSelectionController.NotifyAllPluginsFromSelectionChanged();
                    }

                    else
                        MessageBox.Show(ParamsDatabaseConfig.argument_range);
                }
            }
        }
        /// <summary>
        /// Builds a ModifyReducerCommand for the single selected Reducer; any other selection is
        /// ignored. The first values object takes section 1, the long weld settings and the label.
        /// The second takes section 2, the material from the section 2 page and the same long weld
        /// settings. Angle, R12, L12 and flexibility are read as MKS values from the reducer page,
        /// and the three local X values are passed alongside.
        /// </summary>
        private void ModifyButton_Click(object sender, RoutedEventArgs args)
        {
            if (attributeSelectionController.selectedList.Count != 1)
                return;

            Reducer lReducer =
                attributeSelectionController.selectedList[0] as Reducer;
            if (lReducer != null)
            {
                string lMaterialName;
                MaterialModel lMaterialModel;
                PipeModel lSection1PipeModel;
                SpecificationPipe lSection1Section;
                PipeModel lSection2PipeModel;
                SpecificationPipe lSection2Section;
                LongWeldType lLongWeldType;
                double lLongWeldMismatch;
                double lDiameter1, lThickness, lDiameter2;

                m_Section1Page.GetSection(out
                    lSection1PipeModel, out lSection1Section);

                m_Section2Page.GetSection(out
                    lSection2PipeModel, out lSection2Section);

                m_Section2Page.GetMaterial(out
                    lMaterialName, out lMaterialModel);

                m_LongWeldPage.GetMKSLongWeldProperties(out
                    lLongWeldType, out lLongWeldMismatch);

                double lReducerAngle =
                    m_ReducerPage.GetcurrentMKSReducerAngle();

                double lReducerR12 =
                    m_ReducerPage.GetcurrentMKSReducerR12();

                double lReducerL12 =
                    m_ReducerPage.GetcurrentMKSReducerL12();

                double lReducerFlexibility =
                    m_ReducerPage.GetcurrentMKSReducerFlexibility();

                m_LocalXPage.GetValues(
                    out lDiameter1,
                    out lThickness,
                    out lDiameter2);

                CurrentPipingValues lCurrentPipingValues =
                    new CurrentPipingValues();

                lCurrentPipingValues.SpecSection = lSection1Section;
                // SectionName is the ID of the chosen specification section, and the same is done
                // for section 2 below.
                lCurrentPipingValues.SectionName = lSection1Section.ID;
                lCurrentPipingValues.SpecPipe = lSection1PipeModel;
                lCurrentPipingValues.LongWeldType = lLongWeldType;
                lCurrentPipingValues.MKS_LongWeldMismatch = lLongWeldMismatch;
                lCurrentPipingValues.Label =
                    m_LabelPage.GetLabel();

                CurrentPipingValues lOldCurrentPipingValues =
                    new CurrentPipingValues();

                lOldCurrentPipingValues.SpecSection = lSection2Section;
                lOldCurrentPipingValues.SectionName = lSection2Section.ID;
                lOldCurrentPipingValues.SpecPipe = lSection2PipeModel;
                lOldCurrentPipingValues.MaterialName = lMaterialName;
                lOldCurrentPipingValues.SpecMaterial = lMaterialModel;
                lOldCurrentPipingValues.LongWeldType = lLongWeldType;
                lOldCurrentPipingValues.MKS_LongWeldMismatch = lLongWeldMismatch;

                ModifyReducerCommand lModifyReducerCommand =
                    new ModifyReducerCommand(
                        attributeSelectionController.model, lReducer,
                        lDiameter1, lThickness, lDiameter2,
                        lReducerAngle, lReducerFlexibility,
                        lReducerR12, lReducerL12,
                        lCurrentPipingValues,
                        lOldCurrentPipingValues);

                attributeCommandController.AddCommand(lModifyReducerCommand);
                attributeSelectionController.UnselectList();
                attributeSelectionController.NotifyAllPluginsFromSelectionChanged();
            }
        }

        /// <summary>
        /// Refreshes the insertion preview when the length is edited. The length is read first,
        /// then the handler needs one selected Node, and the insertion page is reinitialized only
        /// when its Height is not 0.
        /// </summary>
        private void UserLength_SelectionChanged(object sender, RoutedEventArgs args)
        {
            double lReducerLength = m_ReducerPage.GetcurrentMKSReducerLength();
            if (attributeSelectionController.selectedList.Count != 1)
                return;

            Node lDeviationNode = attributeSelectionController.selectedList[0] as Node;
            if (lDeviationNode == null)
                return;

            if (m_InsertionPage.Height != 0)
                m_InsertionPage.InitializePage(lDeviationNode, lReducerLength);
        }

        /// <summary>
        /// Runs SelectionChanged first so the mode and lookups use the new specification, then lets
        /// the section and long weld pages update their lists.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
            m_Section1Page.SpecificationChanged();
            m_Section2Page.SpecificationChanged();
            m_LongWeldPage.SpecificationChanged();
        }

        /// <summary>
        /// Removes the single selected Reducer through a RemoveElementCommand holding a one-item
        /// list. Any other selection returns with nothing queued.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs args)
        {
            if (this.attributeSelectionController.selectedList.Count == 1)
            {
                Reducer lReducer = this.attributeSelectionController.selectedList[0] as Reducer;

                if (lReducer != null)
                {
                    RemoveElementCommand lRemoveReducerCommand = new RemoveElementCommand(
                        this.attributeSelectionController.model, new List<Element>() { lReducer }, true);

                    attributeCommandController.AddCommand(lRemoveReducerCommand);
                    // Clearing the selection and notifying plugins refreshes this page, which then
                    // shows the empty-selection message.
                    this.attributeSelectionController.UnselectList();
                    attributeSelectionController.NotifyAllPluginsFromSelectionChanged();
                }
                else
                    return;
            }
            else
                return;
        }

        /// <summary>
        /// Writes the trace
        /// </summary>
        public void DrawOverlay(Object aScene)
        {
            // Draws nothing before a draw controller is set or while the page is inactive. The
            // child pages then draw their own overlays; the orientation page also gets the
            // controller's AxisZ.
            if (this.attributeDrawController == null)
                return;

            if (!attributeIsActive)
                return;

            this.m_OrientationPage.DrawOverlay(aScene, null, attributeDrawController.AxisZ);
            this.m_InsertionPage.DrawOverlay(aScene);
            this.m_LocalXPage.DrawOverlay(aScene);
            // Drawn only in insertion mode. The arrow runs between the point one direction vector
            // from the deviation node and the node itself, in blue.
            if (attributeRegenerateLocalX)
            {
                attributeDrawController.DrawArrowOverlay(this.attributeDeviationNode.Coor.X + this.attributeDirection.X,
                    this.attributeDeviationNode.Coor.Y + this.attributeDirection.Y,
                    this.attributeDeviationNode.Coor.Z + this.attributeDirection.Z,
                    this.attributeDeviationNode.Coor.X,
                    this.attributeDeviationNode.Coor.Y,
                    this.attributeDeviationNode.Coor.Z,
                    System.Drawing.Color.Blue, 1, 0.25);
            }

            // When the first selected item is an Element, the names of both its end nodes are
            // drawn at their coordinates in black 8.25-point text.
            if (this.attributeSelectionController.selectedList.Count > 0)
            {
                Element lPipingSelected = this.attributeSelectionController.selectedList[0] as Element;

                if (lPipingSelected != null)
                {
                    attributeDrawController.DrawTextOverlay(lPipingSelected.Node1.Coor.X,
                        lPipingSelected.Node1.Coor.Y, lPipingSelected.Node1.Coor.Z, lPipingSelected.Node1.Name,
                        8.25F, System.Drawing.Color.Black, 0, 0);

                    attributeDrawController.DrawTextOverlay(lPipingSelected.Node2.Coor.X,
                        lPipingSelected.Node2.Coor.Y, lPipingSelected.Node2.Coor.Z, lPipingSelected.Node2.Name,
                        8.25F, System.Drawing.Color.Black, 0, 0);
                }
            }
        }
        /// <summary>
        /// Clicks in the scene reach the orientation page only while this page is active.
        /// </summary>
        public void MouseDownWithSelection(Object aSelectedObject)
        {
            if (attributeIsActive)
                this.m_OrientationPage.MouseDownWithSelection(aSelectedObject);
        }

        #endregion events
    }
}
