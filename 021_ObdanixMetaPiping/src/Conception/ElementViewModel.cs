/*
 * Drives the left-hand editing frame of the conception module and the ribbon buttons that open it.
 * The constructor builds one page per element kind plus a restraint page. AddControlsToRibbonTab
 * puts the buttons into an elements group and a restraints group. The click handlers,
 * SelectionChanged and SelectionTypeChanged then switch the draw tool, the selection type and the
 * page the frame shows. The collaborators arrive after construction through the Set* methods,
 * which store each one and pass it on to the pages; they must run before any handler, because only
 * SelectionChanged checks the selection controller for null. Every navigation takes the same path:
 * it sets the tool, shows the frame, navigates to the page, and initializes the page only when the
 * ribbon page controller's SelectButton returns true.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Conception
{
    public class ElementViewModel
    {
        /// <summary>
        /// Shared selection state. SelectionChanged reads its selectedList to choose a page, and
        /// every handler sets its selection type before navigating.
        /// </summary>
        private SelectionController _selectionController;
        /// <summary>
        /// Stored here and also handed to each page, including the restraint page, by
        /// SetSpecificationController.
        /// </summary>
        private SpecController _specController;
        private LayerController _layerController;
        /// <summary>
        /// Host for the pages. It shows one page at a time, and handlers toggle its Visibility
        /// between Visible and Collapsed as pages open and close.
        /// </summary>
        private Frame _frame;
        /// <summary>
        /// The constructor creates one instance per element kind. That same instance is navigated
        /// to every time its button is clicked or its kind is selected.
        /// </summary>
        private BellowPage _bellowPage;
        private NodePage _nodePage;
        private PipePage _pipePage;
        private FlangePage _flangePage;
        private MatrixPage _matrixPage;
        private ValvePage _valvePage;
        private RigidPage _rigidPage;
        private RestraintDefinitionPage _restraintPage;
        private SpringPage _springPage;
        private BeamPage _beamPage;
        private ElbowPage _elbowPage;
        private BranchPage _branchPage;
        private SocketPage _socketPage;
        private StructuralPage _structuralPage;
        private ReducerGlobalPage _reducerPage;

        /// <summary>
        /// Both groups are created in AddControlsToRibbonTab. TranslateAll overwrites their
        /// headers, so it dereferences these fields and must not run before that method.
        /// </summary>
        private RibbonGroup _elementsGroup;
        private RibbonGroup _restraintsGroup;

        /// <summary>
        /// Each button is created in AddControlsToRibbonTab and kept here so the handlers can pass
        /// it, with its page, to the ribbon page controller's SelectButton.
        /// </summary>
        private RibbonButton _bellowButton;
        private RibbonButton _structuralButton;
        private RibbonButton _reducerButton;
        private RibbonButton _rigidButton;
        private RibbonButton _beamButton;
        private RibbonButton _nodeButton;
        private RibbonButton _flangeButton;
        private RibbonButton _valveButton;
        private RibbonButton _pipeButton;
        private RibbonButton _branchButton;
        private RibbonButton _restraintButton;
        private RibbonButton _springButton;
        private RibbonButton _socketButton;
        private RibbonButton _spareButton;

        private RibbonButton _elbowButton;
        private RibbonButton _matrixButton;

        /// <summary>
        /// Set by SetApplication and read only by TranslateAll, which needs it to look up
        /// translated group headers.
        /// </summary>
        private IObdanixApplication _application;
        private CommandController _commandController;
        private List<string> _names;

        /// <summary>
        /// Given at construction and never replaced. SelectionChanged does nothing while its Active
        /// flag is false, and StartPipeAt moves its start point.
        /// </summary>
        private DrawController _auxiliaryDrawController;
        /// <summary>
        /// Main draw controller, set through SetDrawController. Every handler writes its
        /// currentTool, and SelectionChanged reads that tool to decide which page a single selected
        /// node opens.
        /// </summary>
        private Obdanix.MetaPiping.Draw.DrawController _drawController;
        /// <summary>
        /// Set through SetRibbonPageController. Its SelectButton result decides whether a page is
        /// initialized; FinalizeCurrentPage runs whenever the frame collapses, and UnselectButton
        /// runs when the selection type changes.
        /// </summary>
        private RibbonPageController _ribbonPageController;

        /// <summary>
        /// Creates the element and restraint pages shown in the left frame of the design page. Every
        /// page issues its commands through the one command controller; the pipe page also moves
        /// the workplane's start point.
        /// </summary>
        public ElementViewModel(Frame aFrame, CommandController aCommandController, DrawController aAuxiliaryDrawController)
        {
            // The frame and the two controllers are kept as given, with no null checks, so a null
            // here only fails later, when a handler uses it.
            _frame = aFrame;
            _commandController = aCommandController;
            _auxiliaryDrawController = aAuxiliaryDrawController;
            _names = new List<string>();

            // The node page receives StartPipeAt as a callback. Through it, the node page can
            // switch the frame to the pipe page and set the auxiliary start point to given
            // coordinates.
            _nodePage = new NodePage(aCommandController, StartPipeAt, ObdanixModule.CONCEPTION);
            // The pipe page is the only page that receives the auxiliary draw controller at
            // construction.
            _pipePage = new PipePage(aCommandController, aAuxiliaryDrawController);
            _flangePage = new FlangePage(aCommandController);
            _valvePage = new ValvePage(aCommandController);
            // Restraint, rigid, spring, beam, node and matrix pages also take a module argument,
            // always CONCEPTION here; the other pages take only the command controller.
            _restraintPage = new RestraintDefinitionPage(aCommandController, ObdanixModule.CONCEPTION);
            _rigidPage = new RigidPage(aCommandController, ObdanixModule.CONCEPTION);
            _springPage = new SpringPage(aCommandController, ObdanixModule.CONCEPTION);
            _bellowPage = new BellowPage(aCommandController);
            _beamPage = new BeamPage(aCommandController, ObdanixModule.CONCEPTION);
            _elbowPage = new ElbowPage(aCommandController);
            _branchPage = new BranchPage(aCommandController);
            _socketPage = new SocketPage(aCommandController);
            _structuralPage = new StructuralPage(aCommandController);
            _reducerPage = new ReducerGlobalPage(aCommandController);
            _matrixPage = new MatrixPage(aCommandController, ObdanixModule.CONCEPTION);
        }

        /// <summary>
        /// Stores the application and hands the same instance to all fifteen pages. TranslateAll
        /// dereferences the stored field, so this method must run before it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            _application = application;
            _nodePage.SetApplication(application);
            _pipePage.SetApplication(application);
            _flangePage.SetApplication(application);
            _valvePage.SetApplication(application);
            _restraintPage.SetApplication(application);
            _rigidPage.SetApplication(application);
            _springPage.SetApplication(application);
            _bellowPage.SetApplication(application);
            _beamPage.SetApplication(application);
            _elbowPage.SetApplication(application);
            _branchPage.SetApplication(application);
            _socketPage.SetApplication(application);
            _structuralPage.SetApplication(application);
            _reducerPage.SetApplication(application);
            _matrixPage.SetApplication(application);
        }

        /// <summary>
        /// Stores the selection controller and passes it to all fifteen pages. Until this runs,
        /// SelectionChanged returns at once through its null check, while the click handlers would
        /// fail on the null field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            _selectionController = aSelectionController;
            _nodePage.SetSelectionController(_selectionController);
            _pipePage.SetSelectionController(_selectionController);
            _flangePage.SetSelectionController(_selectionController);
            _valvePage.SetSelectionController(_selectionController);
            _restraintPage.SetSelectionController(_selectionController);
            _rigidPage.SetSelectionController(_selectionController);
            _springPage.SetSelectionController(_selectionController);
            _bellowPage.SetSelectionController(_selectionController);
            _beamPage.SetSelectionController(_selectionController);
            _elbowPage.SetSelectionController(_selectionController);
            _branchPage.SetSelectionController(_selectionController);
            _socketPage.SetSelectionController(_selectionController);
            _structuralPage.SetSelectionController(_selectionController);
            _reducerPage.SetSelectionController(_selectionController);
            _matrixPage.SetSelectionController(_selectionController);
        }

        /// <summary>
        /// Stores the main draw controller and passes it to all fifteen pages. Every click handler
        /// writes its currentTool, so it must be set before any ribbon button can be clicked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            _drawController = aDrawController;
            _nodePage.SetDrawController(aDrawController);
            _pipePage.SetDrawController(aDrawController);
            _flangePage.SetDrawController(aDrawController);
            _valvePage.SetDrawController(aDrawController);
            _restraintPage.SetDrawController(aDrawController);
            _rigidPage.SetDrawController(aDrawController);
            _springPage.SetDrawController(aDrawController);
            _bellowPage.SetDrawController(aDrawController);
            _beamPage.SetDrawController(aDrawController);
            _elbowPage.SetDrawController(aDrawController);
            _branchPage.SetDrawController(aDrawController);
            _socketPage.SetDrawController(aDrawController);
            _structuralPage.SetDrawController(aDrawController);
            _reducerPage.SetDrawController(aDrawController);
            _matrixPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Stores the specification controller and passes the same instance to all fifteen pages,
        /// in an order that differs from the other setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecController)
        {
            _specController = aSpecController;
            _nodePage.SetSpecificationController(aSpecController);
            _pipePage.SetSpecificationController(aSpecController);
            _elbowPage.SetSpecificationController(aSpecController);
            _branchPage.SetSpecificationController(aSpecController);
            _socketPage.SetSpecificationController(aSpecController);
            _structuralPage.SetSpecificationController(aSpecController);
            _reducerPage.SetSpecificationController(aSpecController);
            _flangePage.SetSpecificationController(aSpecController);
            _valvePage.SetSpecificationController(aSpecController);
            _rigidPage.SetSpecificationController(aSpecController);
            _springPage.SetSpecificationController(aSpecController);
            _bellowPage.SetSpecificationController(aSpecController);
            _beamPage.SetSpecificationController(aSpecController);
            _restraintPage.SetSpecificationController(aSpecController);
            _matrixPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Stores the layer controller and passes it on to the element pages called below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLayerController(LayerController aLayerController)
        {
            _layerController = aLayerController;
            _restraintPage.SetLayerController(_layerController);
            _pipePage.SetLayerController(_layerController);
            _flangePage.SetLayerController(_layerController);
            _valvePage.SetLayerController(_layerController);
            _restraintPage.SetLayerController(_layerController);
            _rigidPage.SetLayerController(_layerController);
            _springPage.SetLayerController(_layerController);
            _bellowPage.SetLayerController(_layerController);
            _beamPage.SetLayerController(_layerController);
            _elbowPage.SetLayerController(_layerController);
            _branchPage.SetLayerController(_layerController);
            _socketPage.SetLayerController(_layerController);
            _structuralPage.SetLayerController(_layerController);
            _reducerPage.SetLayerController(_layerController);
            _matrixPage.SetLayerController(_layerController);
        }

        /// <summary>
        /// Only stores the controller; the pages do not receive it here. It must be set before any
        /// navigation, since every handler and SelectionChanged call its methods unguarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRibbonPageController(RibbonPageController aRibbonPageController)
        {
            _ribbonPageController = aRibbonPageController;
        }

        /// <summary>
        /// Only the pipe, beam and restraint pages receive the working directory and the study
        /// model. The other pages take nothing when the current study changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudy(string aWorkingDirectory, StudyModel aStudyModel)
        {
            _pipePage.SetCurrentStudy(aWorkingDirectory, aStudyModel);
            _beamPage.SetCurrentStudy(aWorkingDirectory, aStudyModel);
            _restraintPage.SetCurrentStudy(aWorkingDirectory, aStudyModel);
        }

        /// <summary>
        /// Builds a BitmapImage whose source is a URI of kind Relative. The source is set between
        /// BeginInit and EndInit, which BitmapImage needs before it loads. A string that parses
        /// only as an absolute URI makes the Uri constructor throw a UriFormatException.
        /// </summary>
        private static BitmapImage LoadImage(string aUri)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(aUri, UriKind.Relative);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Fills the tab with two groups: fourteen buttons in the elements group and the restraint
        /// button in the restraints group. Each group is added to the tab before its buttons are
        /// added. Each button gets a label, a click handler, a large image and a help-topic tag,
        /// and is stored in its field for later SelectButton calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            // This is the initial header text; TranslateAll later replaces it with a translated
            // string.
            _elementsGroup = new RibbonGroup();
            _elementsGroup.Header = ParamsDatabaseConfig.HiddenString(1988);
            aTab.Items.Add(_elementsGroup);

            // The image variable is reused, but each LoadImage call returns a new BitmapImage, so
            // no two buttons share an image object.
            BitmapImage image = LoadImage(ParamsDatabaseConfig.HiddenString(1992));
            _pipeButton = new RibbonButton();
            _pipeButton.Label = ParamsDatabaseConfig.HiddenString(1996);
            // The pipe button is wired to OnPencilClick. That handler opens the node page instead
            // of the pipe page while the model has no nodes.
            _pipeButton.Click += new RoutedEventHandler(OnPencilClick);
            _pipeButton.LargeImageSource = image;
            // Tag holds the button's help topic; nothing in this class reads it.
            _pipeButton.Tag = HelpTopic.ELEMENT_PIPE;
            _elementsGroup.Items.Add(_pipeButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2000));
            _nodeButton = new RibbonButton();
            _nodeButton.Label = ParamsDatabaseConfig.HiddenString(2004);
            // The node button goes to OnNodeClick, which allows node selection, unlike the
            // empty-model branch of OnPencilClick.
            _nodeButton.Click += new RoutedEventHandler(OnNodeClick);
            _nodeButton.LargeImageSource = image;
            _nodeButton.Tag = HelpTopic.ELEMENT_NODE;
            _elementsGroup.Items.Add(_nodeButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2008));
            _elbowButton = new RibbonButton();
            _elbowButton.Label = ParamsDatabaseConfig.HiddenString(2012);
            // The elbow button's tool also decides, in SelectionChanged, that several selected
            // nodes open the elbow page instead of the node page.
            _elbowButton.Click += new RoutedEventHandler(OnElbowClick);
            _elbowButton.LargeImageSource = image;
            _elbowButton.Tag = HelpTopic.ELEMENT_ELBOW;
            _elementsGroup.Items.Add(_elbowButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2016));
            _reducerButton = new RibbonButton();
            _reducerButton.Label = ParamsDatabaseConfig.HiddenString(2020);
            _reducerButton.Click += new RoutedEventHandler(OnReducerClick);
            _reducerButton.LargeImageSource = image;
            _reducerButton.Tag = HelpTopic.ELEMENT_REDUCER;
            _elementsGroup.Items.Add(_reducerButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2024));
            _branchButton = new RibbonButton();
            _branchButton.Label = ParamsDatabaseConfig.HiddenString(2028);
            _branchButton.Click += new RoutedEventHandler(OnBranchClick);
            _branchButton.LargeImageSource = image;
            _branchButton.Tag = HelpTopic.ELEMENT_BRANCH;
            _elementsGroup.Items.Add(_branchButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2032));
            _flangeButton = new RibbonButton();
            _flangeButton.Label = ParamsDatabaseConfig.HiddenString(2036);
            _flangeButton.Click += new RoutedEventHandler(OnFlangeClick);
            _flangeButton.LargeImageSource = image;
            _flangeButton.Tag = HelpTopic.ELEMENT_FLANGE;
            _elementsGroup.Items.Add(_flangeButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2040));
            _valveButton = new RibbonButton();
            _valveButton.Label = ParamsDatabaseConfig.HiddenString(2044);
            _valveButton.Click += new RoutedEventHandler(OnValveClick);
            _valveButton.LargeImageSource = image;
            _valveButton.Tag = HelpTopic.ELEMENT_VALVE;
            _elementsGroup.Items.Add(_valveButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2048));
            _bellowButton = new RibbonButton();
            _bellowButton.Label = ParamsDatabaseConfig.HiddenString(2052);
            _bellowButton.Click += new RoutedEventHandler(OnBellowClick);
            _bellowButton.LargeImageSource = image;
            _bellowButton.Tag = HelpTopic.ELEMENT_BELLOW;
            _elementsGroup.Items.Add(_bellowButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2056));
            _socketButton = new RibbonButton();
            _socketButton.Label = ParamsDatabaseConfig.HiddenString(2060);
            _socketButton.Click += new RoutedEventHandler(OnSocketClick);
            _socketButton.LargeImageSource = image;
            _socketButton.Tag = HelpTopic.ELEMENT_SOCKET;
            _elementsGroup.Items.Add(_socketButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2064));
            _structuralButton = new RibbonButton();
            _structuralButton.Label = ParamsDatabaseConfig.HiddenString(2068);
            // The structural button goes to OnStructuralClick, which sets STRUCTURAL_TOOL.
            _structuralButton.Click += new RoutedEventHandler(OnStructuralClick);
            _structuralButton.LargeImageSource = image;
            _structuralButton.Tag = HelpTopic.ELEMENT_STRUCTURAL;
            _elementsGroup.Items.Add(_structuralButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2072));
            _rigidButton = new RibbonButton();
            _rigidButton.Label = ParamsDatabaseConfig.HiddenString(2076);
            // Rigid and spring sit in the elements group even though their pages are constructed
            // with a module argument like the restraint page.
            _rigidButton.Click += new RoutedEventHandler(OnRigidClick);
            _rigidButton.LargeImageSource = image;
            _rigidButton.Tag = HelpTopic.ELEMENT_RIGID;
            _elementsGroup.Items.Add(_rigidButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2080));
            _springButton = new RibbonButton();
            _springButton.Label = ParamsDatabaseConfig.HiddenString(2084);
            _springButton.Click += new RoutedEventHandler(OnSpringClick);
            _springButton.LargeImageSource = image;
            _springButton.Tag = HelpTopic.ELEMENT_SPRING;
            _elementsGroup.Items.Add(_springButton);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2088));
            _beamButton = new RibbonButton();
            _beamButton.Label = ParamsDatabaseConfig.HiddenString(2092);
            _beamButton.Click += new RoutedEventHandler(OnBeamClick);
            _beamButton.LargeImageSource = image;
            _beamButton.Tag = HelpTopic.ELEMENT_BEAM;
            _elementsGroup.Items.Add(_beamButton);

            // The matrix image comes from WPFUtils.CreateBitmapImage, not from LoadImage, so it
            // can follow different loading rules.
            _matrixButton = new RibbonButton();
            _matrixButton.Label = ParamsDatabaseConfig.HiddenString(2096);
            _matrixButton.Click += new RoutedEventHandler(OnMatrixClick);
            _matrixButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2100));
            _matrixButton.Tag = HelpTopic.ELEMENT_MATRIX;
            _elementsGroup.Items.Add(_matrixButton);

            // The restraints group holds a single button. SelectionChanged also reaches its page
            // for one or several selected restraints.
            _restraintsGroup = new RibbonGroup();
            _restraintsGroup.Header = ParamsDatabaseConfig.HiddenString(2104);
            aTab.Items.Add(_restraintsGroup);

            image = LoadImage(ParamsDatabaseConfig.HiddenString(2108));
            _restraintButton = new RibbonButton();
            _restraintButton.Label = ParamsDatabaseConfig.HiddenString(2112);
            _restraintButton.Click += new RoutedEventHandler(OnRestraintClick);
            _restraintButton.LargeImageSource = image;
            _restraintButton.Tag = HelpTopic.ELEMENT_RESTRAINT;
            _restraintsGroup.Items.Add(_restraintButton);
        }

        /// <summary>
        /// Starts pipe drawing, except on an empty model. When the command controller has a model
        /// with zero nodes, the node tool and node page open with selection turned off. Otherwise,
        /// including when the model is null, the pipe tool opens with node selection. Example: a
        /// new study with 0 nodes gets the node page; once one node exists, the same click opens
        /// the pipe page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPencilClick(object sender, RoutedEventArgs e)
        {
            if (_commandController.model != null && _commandController.model.Nodes.Count == 0)
            {
                _drawController.currentTool = DrawTool.NODE_TOOL;
                // NONE_SELECTION_TYPE differs from OnNodeClick, which turns node selection on for
                // the same tool and page.
                _selectionController.SetSelectionType(SelectionType.NONE_SELECTION_TYPE);
                _frame.Visibility = Visibility.Visible;
                _frame.NavigationService.Navigate(_nodePage);
                // When SelectButton returns false, the page is shown without InitializeSelectMode
                // or InitializePage, so whatever it held is left as is.
                if (_ribbonPageController.SelectButton(_nodeButton, _nodePage, false))
                {
                    // Passing false puts the node page into its non-select mode, the same mode
                    // SelectionChanged uses for NODE_TOOL.
                    _nodePage.InitializeSelectMode(false);
                    _nodePage.InitializePage();
                }
            }
            else
            {
                // This branch also runs when the model is null, because the null test is joined by
                // && to the node-count test.
                _drawController.currentTool = DrawTool.PIPE_TOOL;
                _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
                _frame.Visibility = Visibility.Visible;
                _frame.NavigationService.Navigate(_pipePage);
                if (_ribbonPageController.SelectButton(_pipeButton, _pipePage, false))
                {
                    _pipePage.InitializePage();
                }
            }
        }

        /// <summary>
        /// Opens the node page in non-select mode with NODE_TOOL while node picking stays enabled.
        /// Its steps match the empty-model branch of OnPencilClick except for the selection type.
        /// </summary>
        private void OnNodeClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.NODE_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_nodePage);
            if (_ribbonPageController.SelectButton(_nodeButton, _nodePage, false))
            {
                _nodePage.InitializeSelectMode(false);
                _nodePage.InitializePage();
            }
        }

        private void OnEmptyClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each element handler below runs the same steps in the same order. It sets the tool
        /// first, so that a later single-node pick routes back to this page through
        /// SelectionChanged's switch. It enables node selection, shows and navigates the frame, and
        /// initializes the page only when SelectButton returns true.
        /// </summary>
        private void OnElbowClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.ELBOW_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_elbowPage);
            if (_ribbonPageController.SelectButton(_elbowButton, _elbowPage, false))
            {
                _elbowPage.InitializePage();
            }
        }

        /// <summary>
        /// The reducer page is also opened for a selected Core.Reducer, whatever tool is current.
        /// </summary>
        private void OnReducerClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.REDUCER_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_reducerPage);
            if (_ribbonPageController.SelectButton(_reducerButton, _reducerPage, false))
            {
                _reducerPage.InitializePage();
            }
        }

        /// <summary>
        /// Uses node selection with the branch tool. SelectionTypeChanged maps
        /// BRANCH_SELECTION_TYPE to this same tool.
        /// </summary>
        private void OnBranchClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.BRANCH_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_branchPage);
            if (_ribbonPageController.SelectButton(_branchButton, _branchPage, false))
            {
                _branchPage.InitializePage();
            }
        }

        /// <summary>
        /// While FLANGE_TOOL stays current, a single node pick shows the flange page again instead
        /// of the node page.
        /// </summary>
        private void OnFlangeClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.FLANGE_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_flangePage);
            if (_ribbonPageController.SelectButton(_flangeButton, _flangePage, false))
            {
                _flangePage.InitializePage();
            }
        }

        /// <summary>
        /// Valve tool with node selection. A selected Core.Valve opens this page too, whichever
        /// tool is set.
        /// </summary>
        private void OnValveClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.VALVE_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_valvePage);
            if (_ribbonPageController.SelectButton(_valveButton, _valvePage, false))
            {
                _valvePage.InitializePage();
            }
        }

        /// <summary>
        /// Rigid tool with node selection. The rigid page also opens when a single Core.Rigid is
        /// selected.
        /// </summary>
        private void OnRigidClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.RIGID_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_rigidPage);
            if (_ribbonPageController.SelectButton(_rigidButton, _rigidPage, false))
            {
                _rigidPage.InitializePage();
            }
        }

        /// <summary>
        /// Bellow tool with node selection. A selected Core.Bellow leads to the same page.
        /// </summary>
        private void OnBellowClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.BELLOW_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_bellowPage);
            if (_ribbonPageController.SelectButton(_bellowButton, _bellowPage, false))
            {
                _bellowPage.InitializePage();
            }
        }

        /// <summary>
        /// The restraint page is reached from this button, and from SelectionChanged for one
        /// restraint or several of any concrete restraint classes.
        /// </summary>
        private void OnRestraintClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.RESTRAINT_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_restraintPage);
            if (_ribbonPageController.SelectButton(_restraintButton, _restraintPage, false))
            {
                _restraintPage.InitializePage();
            }
        }

        /// <summary>
        /// Spring tool with node selection. A selected Core.Spring leads to the same page.
        /// </summary>
        private void OnSpringClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.SPRING_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_springPage);
            if (_ribbonPageController.SelectButton(_springButton, _springPage, false))
            {
                _springPage.InitializePage();
            }
        }

        /// <summary>
        /// Socket tool with node selection. A selected Core.Socket leads to the same page.
        /// </summary>
        private void OnSocketClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.SOCKET_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_socketPage);
            if (_ribbonPageController.SelectButton(_socketButton, _socketPage, false))
            {
                _socketPage.InitializePage();
            }
        }

        /// <summary>
        /// Structural tool with node selection. A selected Core.Structural leads to the same page.
        /// </summary>
        private void OnStructuralClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.STRUCTURAL_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_structuralPage);
            if (_ribbonPageController.SelectButton(_structuralButton, _structuralPage, false))
            {
                _structuralPage.InitializePage();
            }
        }

        /// <summary>
        /// Matrix tool with node selection. A selected Core.Matrix opens this page whatever tool is
        /// current.
        /// </summary>
        private void OnMatrixClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.MATRIX_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_matrixPage);
            if (_ribbonPageController.SelectButton(_matrixButton, _matrixPage, false))
            {
                _matrixPage.InitializePage();
            }
        }

        /// <summary>
        /// The beam page is one of the three pages that also receive the working directory and
        /// study in SetCurrentStudy.
        /// </summary>
        private void OnBeamClick(object sender, RoutedEventArgs e)
        {
            _drawController.currentTool = DrawTool.BEAM_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_beamPage);
            if (_ribbonPageController.SelectButton(_beamButton, _beamPage, false))
            {
                _beamPage.InitializePage();
            }
        }

        /// <summary>
        /// Callback given to the node page in the constructor. It opens the pipe page the same way
        /// the non-empty branch of OnPencilClick does. It then sets the auxiliary draw controller's
        /// start point to (x, y, z), after the page has been initialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartPipeAt(double x, double y, double z, string aName)
        {
            _drawController.currentTool = DrawTool.PIPE_TOOL;
            _selectionController.SetSelectionType(SelectionType.NODE_SELECTION_TYPE);
            _frame.Visibility = Visibility.Visible;
            _frame.NavigationService.Navigate(_pipePage);
            if (_ribbonPageController.SelectButton(_pipeButton, _pipePage, false))
            {
                _pipePage.InitializePage();
            }

            _auxiliaryDrawController.SetStartPoint(x, y, z);
        }

        /// <summary>
        /// Replaces both group headers with translations looked up through the application, then
        /// lets all fifteen pages translate themselves. SetApplication and AddControlsToRibbonTab
        /// must both have run, since the application and the two groups are dereferenced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            _elementsGroup.Header = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(2116));
            _restraintsGroup.Header = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(2120));
            _nodePage.TranslateAll();
            _pipePage.TranslateAll();
            _valvePage.TranslateAll();
            _flangePage.TranslateAll();
            _restraintPage.TranslateAll();
            _rigidPage.TranslateAll();
            _springPage.TranslateAll();
            _bellowPage.TranslateAll();
            _beamPage.TranslateAll();
            _elbowPage.TranslateAll();
            _branchPage.TranslateAll();
            _socketPage.TranslateAll();
            _structuralPage.TranslateAll();
            _reducerPage.TranslateAll();
            _matrixPage.TranslateAll();
        }

        /// <summary>
        /// Returns true when every selected object has the same runtime type, counting any
        /// Core.Restraint as that base type whatever its concrete class. A list of zero or one item
        /// counts as uniform. Example: two restraints of different concrete classes give true; a
        /// Node with a Pipe gives false. The loop also compares the first item with itself.
        /// </summary>
        private bool HasUniformSelection()
        {
            if (_selectionController.selectedList.Count <= 1)
            {
                return true;
            }

            Type firstType;
            // Restraints are folded to the base type so that mixed restraint kinds count as one
            // kind and can open the restraint page together.
            if (_selectionController.selectedList[0] is Core.Restraint)
            {
                firstType = typeof(Core.Restraint);
            }
            else
            {
                // Other objects use their exact runtime type, so an instance of a subclass does
                // not match an instance of its base class.
                firstType = _selectionController.selectedList[0].GetType();
            }

            foreach (object item in _selectionController.selectedList)
            {
                Type itemType;
                if (item is Core.Restraint)
                {
                    itemType = typeof(Core.Restraint);
                }
                else
                {
                    itemType = item.GetType();
                }

                if (itemType != firstType)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses the frame's page after the selection changes. It returns early with no selection
        /// controller, while the auxiliary controller is inactive, or when the current tool's value
        /// is above NODE_SELECT_TOOL. An empty or mixed selection collapses the frame. Several
        /// items of one kind open node, elbow or restraint pages. A single node opens the current
        /// tool's page, and any other single object opens the page of its own type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            if (_selectionController == null)
            {
                return;
            }

            if (!_auxiliaryDrawController.Active)
            {
                return;
            }

            // This comparison depends on the underlying values of the DrawTool enum: any tool
            // declared with a larger value leaves the frame and page exactly as they are.
            if (_drawController.currentTool > DrawTool.NODE_SELECT_TOOL)
            {
                return;
            }

            // Because of the short-circuit, HasUniformSelection is only called for a non-empty
            // list. Example: a Node and a Valve selected together collapse the frame.
            if (_selectionController.selectedList.Count == 0 || !HasUniformSelection())
            {
                _frame.Visibility = Visibility.Collapsed;
                // Each collapse of the frame is paired with FinalizeCurrentPage, here and in the
                // multi-selection fallback below.
                _ribbonPageController.FinalizeCurrentPage();
                return;
            }

            _frame.Visibility = Visibility.Visible;
            // With a uniform selection, the first item stands for the kind of the whole list.
            object selected = _selectionController.selectedList[0];

            // Several items: only nodes and restraints get a page here, and every other kind
            // collapses the frame.
            if (_selectionController.selectedList.Count != 1)
            {
                if (selected is Core.Node)
                {
                    // Example: selecting three nodes with ELBOW_TOOL active opens the elbow page.
                    // With any other tool, the node page opens in select mode.
                    if (_drawController.currentTool == DrawTool.ELBOW_TOOL)
                    {
                        _frame.NavigationService.Navigate(_elbowPage);
                        if (_ribbonPageController.SelectButton(_elbowButton, _elbowPage, false))
                        {
                            _elbowPage.InitializePage();
                        }
                    }
                    else
                    {
                        _frame.NavigationService.Navigate(_nodePage);
                        if (_ribbonPageController.SelectButton(_nodeButton, _nodePage, false))
                        {
                            // Passing true puts the node page in select mode, which is used for a
                            // multi-node selection.
                            _nodePage.InitializeSelectMode(true);
                            _nodePage.InitializePage();
                        }
                    }
                }
                else if (selected is Core.Restraint)
                {
                    _frame.NavigationService.Navigate(_restraintPage);
                    if (_ribbonPageController.SelectButton(_restraintButton, _restraintPage, false))
                    {
                        _restraintPage.InitializePage();
                    }
                }
                else
                {
                    _frame.Visibility = Visibility.Collapsed;
                    _ribbonPageController.FinalizeCurrentPage();
                }

                // Stops the multi-selection case from falling into the single-selection dispatch
                // below.
                return;
            }

            // A single node keeps the page of the tool in use, so picking a node with FLANGE_TOOL
            // shows the flange page. Tools without a case here, such as SELECT_TOOL, leave the
            // now-visible frame on the page it already shows.
            if (selected is Core.Node)
            {
                switch (_drawController.currentTool)
                {
                    // NODE_TOOL opens the node page in non-select mode, and NODE_SELECT_TOOL below
                    // opens it in select mode.
                    case DrawTool.NODE_TOOL:
                        _frame.NavigationService.Navigate(_nodePage);
                        if (_ribbonPageController.SelectButton(_nodeButton, _nodePage, false))
                        {
                            _nodePage.InitializeSelectMode(false);
                            _nodePage.InitializePage();
                        }
                        break;
                    case DrawTool.NODE_SELECT_TOOL:
                        _frame.NavigationService.Navigate(_nodePage);
                        if (_ribbonPageController.SelectButton(_nodeButton, _nodePage, false))
                        {
                            _nodePage.InitializeSelectMode(true);
                            _nodePage.InitializePage();
                        }
                        break;
                    // Both pipe tools share the pipe page.
                    case DrawTool.PIPE_ROUTE_TOOL:
                    case DrawTool.PIPE_TOOL:
                        _frame.NavigationService.Navigate(_pipePage);
                        if (_ribbonPageController.SelectButton(_pipeButton, _pipePage, false))
                        {
                            _pipePage.InitializePage();
                        }
                        break;
                    case DrawTool.FLANGE_TOOL:
                        _frame.NavigationService.Navigate(_flangePage);
                        if (_ribbonPageController.SelectButton(_flangeButton, _flangePage, false))
                        {
                            _flangePage.InitializePage();
                        }
                        break;
                    case DrawTool.VALVE_TOOL:
                        _frame.NavigationService.Navigate(_valvePage);
                        if (_ribbonPageController.SelectButton(_valveButton, _valvePage, false))
                        {
                            _valvePage.InitializePage();
                        }
                        break;
                    case DrawTool.RESTRAINT_TOOL:
                        _frame.NavigationService.Navigate(_restraintPage);
                        if (_ribbonPageController.SelectButton(_restraintButton, _restraintPage, false))
                        {
                            _restraintPage.InitializePage();
                        }
                        break;
                    case DrawTool.RIGID_TOOL:
                        _frame.NavigationService.Navigate(_rigidPage);
                        if (_ribbonPageController.SelectButton(_rigidButton, _rigidPage, false))
                        {
                            _rigidPage.InitializePage();
                        }
                        break;
                    case DrawTool.BELLOW_TOOL:
                        _frame.NavigationService.Navigate(_bellowPage);
                        if (_ribbonPageController.SelectButton(_bellowButton, _bellowPage, false))
                        {
                            _bellowPage.InitializePage();
                        }
                        break;
                    case DrawTool.SPRING_TOOL:
                        _frame.NavigationService.Navigate(_springPage);
                        if (_ribbonPageController.SelectButton(_springButton, _springPage, false))
                        {
                            _springPage.InitializePage();
                        }
                        break;
                    case DrawTool.BEAM_TOOL:
                        _frame.NavigationService.Navigate(_beamPage);
                        if (_ribbonPageController.SelectButton(_beamButton, _beamPage, false))
                        {
                            _beamPage.InitializePage();
                        }
                        break;
                    // The elbow page is reached both from ELBOW_TOOL here and from a selected
                    // Core.Bend further down.
                    case DrawTool.ELBOW_TOOL:
                        _frame.NavigationService.Navigate(_elbowPage);
                        if (_ribbonPageController.SelectButton(_elbowButton, _elbowPage, false))
                        {
                            _elbowPage.InitializePage();
                        }
                        break;
                    case DrawTool.BRANCH_TOOL:
                        _frame.NavigationService.Navigate(_branchPage);
                        if (_ribbonPageController.SelectButton(_branchButton, _branchPage, false))
                        {
                            _branchPage.InitializePage();
                        }
                        break;
                    case DrawTool.SOCKET_TOOL:
                        _frame.NavigationService.Navigate(_socketPage);
                        if (_ribbonPageController.SelectButton(_socketButton, _socketPage, false))
                        {
                            _socketPage.InitializePage();
                        }
                        break;
                    case DrawTool.STRUCTURAL_TOOL:
                        _frame.NavigationService.Navigate(_structuralPage);
                        if (_ribbonPageController.SelectButton(_structuralButton, _structuralPage, false))
                        {
                            _structuralPage.InitializePage();
                        }
                        break;
                    case DrawTool.REDUCER_TOOL:
                        _frame.NavigationService.Navigate(_reducerPage);
                        if (_ribbonPageController.SelectButton(_reducerButton, _reducerPage, false))
                        {
                            _reducerPage.InitializePage();
                        }
                        break;
                    case DrawTool.MATRIX_TOOL:
                        _frame.NavigationService.Navigate(_matrixPage);
                        if (_ribbonPageController.SelectButton(_matrixButton, _matrixPage, false))
                        {
                            _matrixPage.InitializePage();
                        }
                        break;
                }
            }
            else if (selected is Core.Pipe)
            {
                // A single object that is not a node opens the page of its own type regardless of
                // the tool. Example: a Pipe selected while VALVE_TOOL is set still shows the pipe
                // page. The chain of is tests goes in order, so a type that passes two tests takes
                // the first branch.
                _frame.NavigationService.Navigate(_pipePage);
                if (_ribbonPageController.SelectButton(_pipeButton, _pipePage, false))
                {
                    _pipePage.InitializePage();
                }
            }
            else if (selected is Core.Flange)
            {
                _frame.NavigationService.Navigate(_flangePage);
                if (_ribbonPageController.SelectButton(_flangeButton, _flangePage, false))
                {
                    _flangePage.InitializePage();
                }
            }
            else if (selected is Core.Restraint)
            {
                // Any concrete restraint class passes this test, matching how HasUniformSelection
                // folds restraints together.
                _frame.NavigationService.Navigate(_restraintPage);
                if (_ribbonPageController.SelectButton(_restraintButton, _restraintPage, false))
                {
                    _restraintPage.InitializePage();
                }
            }
            else if (selected is Core.Valve)
            {
                _frame.NavigationService.Navigate(_valvePage);
                if (_ribbonPageController.SelectButton(_valveButton, _valvePage, false))
                {
                    _valvePage.InitializePage();
                }
            }
            else if (selected is Core.Rigid)
            {
                _frame.NavigationService.Navigate(_rigidPage);
                if (_ribbonPageController.SelectButton(_rigidButton, _rigidPage, false))
                {
                    _rigidPage.InitializePage();
                }
            }
            else if (selected is Core.Spring)
            {
                _frame.NavigationService.Navigate(_springPage);
                if (_ribbonPageController.SelectButton(_springButton, _springPage, false))
                {
                    _springPage.InitializePage();
                }
            }
            else if (selected is Core.Bellow)
            {
                _frame.NavigationService.Navigate(_bellowPage);
                if (_ribbonPageController.SelectButton(_bellowButton, _bellowPage, false))
                {
                    _bellowPage.InitializePage();
                }
            }
            else if (selected is Core.Beam)
            {
                _frame.NavigationService.Navigate(_beamPage);
                if (_ribbonPageController.SelectButton(_beamButton, _beamPage, false))
                {
                    _beamPage.InitializePage();
                }
            }
            else if (selected is Core.Bend)
            {
                // A Core.Bend maps to the elbow page, the same page as the elbow tool.
                _frame.NavigationService.Navigate(_elbowPage);
                if (_ribbonPageController.SelectButton(_elbowButton, _elbowPage, false))
                {
                    _elbowPage.InitializePage();
                }
            }
            else if (selected is Core.Socket)
            {
                _frame.NavigationService.Navigate(_socketPage);
                if (_ribbonPageController.SelectButton(_socketButton, _socketPage, false))
                {
                    _socketPage.InitializePage();
                }
            }
            else if (selected is Core.Structural)
            {
                _frame.NavigationService.Navigate(_structuralPage);
                if (_ribbonPageController.SelectButton(_structuralButton, _structuralPage, false))
                {
                    _structuralPage.InitializePage();
                }
            }
            else if (selected is Core.Reducer)
            {
                _frame.NavigationService.Navigate(_reducerPage);
                if (_ribbonPageController.SelectButton(_reducerButton, _reducerPage, false))
                {
                    _reducerPage.InitializePage();
                }
            }
            else if (selected is Core.Matrix)
            {
                // An object of a type not tested in this chain leaves the frame visible with the
                // page it already shows.
                _frame.NavigationService.Navigate(_matrixPage);
                if (_ribbonPageController.SelectButton(_matrixButton, _matrixPage, false))
                {
                    _matrixPage.InitializePage();
                }
            }
        }

        /// <summary>
        /// Clears the ribbon's button selection, then sets the draw tool matching the new selection
        /// type. Types not listed, such as NONE_SELECTION_TYPE, leave the tool unchanged. Example:
        /// NODE_SELECTION_TYPE sets NODE_SELECT_TOOL, so a later single-node pick opens the node
        /// page in select mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            _ribbonPageController.UnselectButton();

            switch (aSelectionType)
            {
                case SelectionType.BRANCH_SELECTION_TYPE:
                    _drawController.currentTool = DrawTool.BRANCH_TOOL;
                    break;
                case SelectionType.RESTRAINT_SELECTION_TYPE:
                    _drawController.currentTool = DrawTool.RESTRAINT_TOOL;
                    break;
                case SelectionType.OBJECT_SELECTION_TYPE:
                    // SELECT_TOOL has no case in SelectionChanged's node switch, so a node picked
                    // in object selection keeps the page already shown.
                    _drawController.currentTool = DrawTool.SELECT_TOOL;
                    break;
                case SelectionType.NODE_SELECTION_TYPE:
                    _drawController.currentTool = DrawTool.NODE_SELECT_TOOL;
                    break;
            }
        }

        /// <summary>
        /// Only the pipe page is told that the current piping values changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CurrentPipingValuesChanged()
        {
            this._pipePage.CurrentPipingValuesChanged();
        }

        /// <summary>
        /// Tells the pages that the specification changed, in a fixed order. The restraint page is
        /// not called here, though SetSpecificationController gave it the controller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpecificationChanged()
        {
            _nodePage.SpecificationChanged();
            _pipePage.SpecificationChanged();
            _flangePage.SpecificationChanged();
            _valvePage.SpecificationChanged();
            _rigidPage.SpecificationChanged();
            _springPage.SpecificationChanged();
            _bellowPage.SpecificationChanged();
            _elbowPage.SpecificationChanged();
            _branchPage.SpecificationChanged();
            _socketPage.SpecificationChanged();
            _structuralPage.SpecificationChanged();
            _reducerPage.SpecificationChanged();
            _beamPage.SpecificationChanged();
            _matrixPage.SpecificationChanged();
        }

        /// <summary>
        /// Passes the same scene object to all fifteen pages in turn, whichever page the frame
        /// currently shows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            _nodePage.DrawOverlay(aScene);
            _pipePage.DrawOverlay(aScene);
            _flangePage.DrawOverlay(aScene);
            _valvePage.DrawOverlay(aScene);
            _restraintPage.DrawOverlay(aScene);
            _rigidPage.DrawOverlay(aScene);
            _springPage.DrawOverlay(aScene);
            _bellowPage.DrawOverlay(aScene);
            _beamPage.DrawOverlay(aScene);
            _elbowPage.DrawOverlay(aScene);
            _branchPage.DrawOverlay(aScene);
            _socketPage.DrawOverlay(aScene);
            _structuralPage.DrawOverlay(aScene);
            _reducerPage.DrawOverlay(aScene);
            _matrixPage.DrawOverlay(aScene);
        }

        /// <summary>
        /// Forwards a picked object to twelve pages, regardless of which page is visible. The node,
        /// restraint and elbow pages are not called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MouseDownWithSelection(object aSelectedObject)
        {
            _pipePage.MouseDownWithSelection(aSelectedObject);
            _flangePage.MouseDownWithSelection(aSelectedObject);
            _valvePage.MouseDownWithSelection(aSelectedObject);
            _rigidPage.MouseDownWithSelection(aSelectedObject);
            _springPage.MouseDownWithSelection(aSelectedObject);
            _bellowPage.MouseDownWithSelection(aSelectedObject);
            _beamPage.MouseDownWithSelection(aSelectedObject);
            _branchPage.MouseDownWithSelection(aSelectedObject);
            _socketPage.MouseDownWithSelection(aSelectedObject);
            _structuralPage.MouseDownWithSelection(aSelectedObject);
            _reducerPage.MouseDownWithSelection(aSelectedObject);
            _matrixPage.MouseDownWithSelection(aSelectedObject);
        }
    }
}
