/*
 * Drives the analysis stage of a piping study inside the host application: it builds the analysis
 * ribbon controls and result tabs, picks the solver named by the current study, and shows or tears
 * down solver results as the user moves between ribbon tabs or as saved report views are applied.
 * Host callbacks hand in the application, the draw, selection, command, layer and specification
 * controllers, and the left-up frame, and most of them pass these straight on to three view models
 * made in the constructor. The shared flags _solver and _resultShown gate overlay drawing,
 * selection forwarding, animation, key handling and refreshes, so result work only happens while a
 * solver is chosen and results are on screen. TranslateAll, ProjectChanged and RibbonTabChange use
 * ribbon controls and tab items created in AddControlsToRibbonTab and FillItem, so those builders
 * must have run first.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.Reporting;
using System.Windows.Controls;
using Obdanix.Engine3D;
using System.Windows.Controls.Ribbon;
using Obdanix.Resolver;
using System;
using System.Collections.Generic;
using System.Linq;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Analysis
{

    /// <summary>
    /// The host reaches the analysis feature through the interfaces listed here; most members
    /// forward their arguments to the view models created in the constructor.
    /// </summary>
    public class Analysis : IObdanixPlugin, IObdanixTranslatable, IObdanixRibbonObserver, IObdanixProjectModelObserver, IObdanixModelObserver, IObdanixDrawObserver, IObdanixOverlayDrawable, IObdanixTabControlPlugable, IObdanixSelectionObserver, IObdanixSpecificationObserver, IObdanixCommandObserver, IObdanixLayerObserver, IObdanixLeftUpFramePlugable, IObdanixReportingObserver, IObdanixUpdateSceneObserver, IObdanixKeyEventObserver, IObdanixAnimatingObserver, IObdanixStartApplicationObserver
    {
        #region Life Cycle
        public string Title
        {
            // Title and Description come from the resolver by index and are not passed through
            // GetTranslated, so TranslateAll leaves them untouched.
            get { return FilterResolver.HiddenString(152); }
        }
        public string Description
        {
            get { return FilterResolver.HiddenString(156); }
        }

        #endregion

        #region PluginBase
        private IObdanixApplication _application;
        private AnalysisViewModel _viewModel;
        /// <summary>
        /// Translated tab name stored by AddRibbonTabToRibbon; it is later compared with incoming
        /// tab names to recognise the analysis tab, and TranslateAll does not refresh it.
        /// </summary>
        private string _ribbonTabName;
        private RibbonGroup _logoGroup;
        private RibbonGroup _analysisGroup;
        private RibbonGroup _selectionGroup;
        private RibbonButton _runButton;
        private TextBlock _codeEditionText;
        private AnalysisPage _analysisPage;
        private ResultPage _resultPage;
        private ResultFilePage _resultFilePage;
        private System.Windows.Controls.TabItem _resultTabItem;
        private System.Windows.Controls.TabItem _resultFileTabItem;
        private SelectionController _selectionController;
        /// <summary>
        /// True while solver results are on screen, either because the analysis tab is active or
        /// because a report view asked for the analysis view.
        /// </summary>
        private bool _resultShown;
        /// <summary>
        /// Host callback received in FillItem; this class only ever invokes it with false.
        /// </summary>
        private System.Action<bool> _changeTabItemVisibility;
        /// <summary>
        /// Holds the default module value when the project has no current study, which switches the
        /// help topic between results and analysis.
        /// </summary>
        private ObdanixModule _currentModule;
        private ProjectModel _project;
        private PythonViewModel _pythonViewModel;
        private ViewViewModel _viewViewModel;
        private DrawController _drawController;
        private CommandController _commandController;
        /// <summary>
        /// Stays null until ProjectChanged finds a registered solver whose name matches the study's
        /// solver name.
        /// </summary>
        private IObdanixSolver _solver;
        private System.Windows.Controls.Image _solverLogo;

        /// <summary>
        /// Created by the host's plug-in registry; the view models and the options page live as
        /// long as the plug-in.
        /// </summary>
        public Analysis()
        {
            _viewModel = new AnalysisViewModel();
            _pythonViewModel = new PythonViewModel();
            _viewViewModel = new ViewViewModel();
            // The page is built here because AddControlsToRibbonTab navigates a ribbon frame to
            // it, and it is shared with the view model.
            _analysisPage = new AnalysisPage(_viewModel);
        }
        #endregion

        #region IObdanixPlugin Members

        public void SetApplication(IObdanixApplication application)
        {
            _application = application;
            // The view models keep the application too, and the ribbon builders below call
            // GetTranslated on it, so this has to come before them.
            _viewModel.SetApplication(_application);
            _pythonViewModel.SetApplication(application);
            _viewViewModel.SetApplication(application);
        }

        public void TranslateAll()
        {
            // The group headers and button label get resolver strings when created; this replaces
            // them with translated text and needs those controls to exist already.
            _logoGroup.Header = _application.GetTranslated(FilterResolver.HiddenString(160));
            _analysisGroup.Header = _application.GetTranslated(FilterResolver.HiddenString(164));
            _selectionGroup.Header = _application.GetTranslated(FilterResolver.HiddenString(168));
            _runButton.Label = _application.GetTranslated(FilterResolver.HiddenString(172));
            _pythonViewModel.TranslateAll();
            _viewViewModel.TranslateAll();
        }

        public void AddRibbonTabToRibbon(System.Windows.Controls.Ribbon.Ribbon aRibbon)
        {
            // The tab is found or created under its translated name, then made visible and
            // selected by its position in the ribbon's items.
            _ribbonTabName = _application.GetTranslated(FilterResolver.HiddenString(164));
            RibbonTab loTab = ((IObdanixRibbonObservable)_application).GetOrCreateRibbonTab(_ribbonTabName, "");
            loTab.Visibility = System.Windows.Visibility.Visible;
            aRibbon.SelectedIndex = aRibbon.Items.IndexOf(loTab);
        }

        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // The controls are built only when the resolver check passes and the host is asking
            // about this plug-in's own tab; otherwise every ribbon field here stays null.
            if (FilterResolver.ChangeComposer(12) && aRibbonTabName == _ribbonTabName)
            {
                _logoGroup = new RibbonGroup();
                _logoGroup.Header = FilterResolver.HiddenString(176);
                aTab.Items.Add(_logoGroup);
                _solverLogo = new System.Windows.Controls.Image();
                _solverLogo.Width = 150;
                _solverLogo.Margin = new System.Windows.Thickness(0, -20, 0, 0);
                // The logo starts empty; ProjectChanged fills it from the chosen solver's GetLogo
                // result.
                _solverLogo.Source = null;
                _logoGroup.Items.Add(_solverLogo);
                _codeEditionText = new TextBlock();
                _codeEditionText.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                _codeEditionText.Margin = new System.Windows.Thickness(20, 0, 0, 0);
                _codeEditionText.Text = FilterResolver.HiddenString(180);
                _logoGroup.Items.Add(_codeEditionText);

                _analysisGroup = new RibbonGroup();
                _analysisGroup.Header = FilterResolver.HiddenString(164);
                aTab.Items.Add(_analysisGroup);
                _runButton = new RibbonButton();
                _runButton.Label = FilterResolver.HiddenString(172);
                _runButton.LargeImageSource = WPFUtils.CreateBitmapImage(FilterResolver.HiddenString(184));
                // Run starts the solver through OnRunClick; ProjectChanged enables it only after a
                // matching solver is found.
                _runButton.Click += OnRunClick;
                _analysisGroup.Items.Add(_runButton);

                _selectionGroup = new RibbonGroup();
                _selectionGroup.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                _selectionGroup.Header = FilterResolver.HiddenString(168);
                aTab.Items.Add(_selectionGroup);

                // page view
                Frame loFrame = new Frame();
                _selectionGroup.Items.Add(loFrame);
                // The selection group hosts the analysis options page through a frame, so the page
                // and its view model show inside the ribbon.
                loFrame.NavigationService.Navigate(_analysisPage);

                _viewModel.SetRibbonControls(_selectionGroup, _analysisPage);
                // The group is handed to the view model and starts hidden; this class never makes
                // it visible again itself.
                _selectionGroup.Visibility = System.Windows.Visibility.Hidden;

                // The view and scripting view models append their own groups after the analysis
                // groups on the same tab.
                _viewViewModel.AddControlsToRibbonTab(aTab);
                _pythonViewModel.AddControlsToRibbonTab(aTab);
            }
        }

        private void OnRunClick(object aSender, System.Windows.RoutedEventArgs e)
        {
            // A run is allowed only when the command controller reports the model saved; otherwise
            // the user gets a message box and nothing runs.
            if (_commandController.IsModelSaved())
            {
                // The flag passed to Run is true only when ModelHelper.distantStructures is empty,
                // for example zero distant structures gives Run(true).
                _viewModel.Run(ModelHelper.distantStructures.Count() == 0);
                return;
            }
            System.Windows.MessageBox.Show(FilterResolver.HiddenString(188));
        }

        #endregion

        #region Ribbon and Page Handling

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        public void RibbonTabChange(string aRibbonTabName)
        {
            // Tab changes are ignored unless the resolver check passes and a solver was picked for
            // the current study.
            if (!FilterResolver.ChangeComposer(16) || _solver == null)
            {
                return;
            }

            // Entering the analysis tab shows both result tabs, loads the solution and marks
            // results as shown; leaving it disposes the solution and resets the result pages.
            if (_ribbonTabName == aRibbonTabName)
            {
                _resultTabItem.Visibility = System.Windows.Visibility.Visible;
                _resultFileTabItem.Visibility = System.Windows.Visibility.Visible;
                _changeTabItemVisibility.Invoke(false);
                _viewModel.LoadSolution();
                _resultShown = true;
                _selectionController.FollowCurrentSelectionType = true;
                // Study links are forced visible in the draw and selection controllers when
                // results appear.
                _drawController.StudyLinksVisible = true;
                _selectionController.SetLinkVisibility(true);
                // If the draw controller still reports showStudyLinks, its study link state is
                // swapped once.
                if (_drawController.showStudyLinks)
                {
                    _drawController.SwapStudyLinkVisibility();
                }
                _viewViewModel.UpdateToggleButtons();
                _pythonViewModel.ShowControlTab(true);
                // The edition text in the logo group is replaced by the model code and edition
                // from the view model each time the tab is entered.
                _codeEditionText.Text = _viewModel.GetModelACodeAndEdition();
                // A study-less project (default module) points help at the results topic; any
                // study module points it at the analysis topic.
                if (_currentModule == default(ObdanixModule))
                {
                    _application.SetHelpTopic(HelpTopic.METAPIPING_RESULTS);
                }
                else
                {
                    _application.SetHelpTopic(HelpTopic.METAPIPING_ANALYSIS_TOP);
                }
            }
            else
            {
                _pythonViewModel.ShowControlTab(false);
                // The solution is disposed before the result tabs are collapsed and the view
                // model's view and pages are reset, so results do not linger on other tabs.
                _solver.DisposeSolution();
                _resultTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _resultFileTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _changeTabItemVisibility.Invoke(false);
                _viewModel.ResetView();
                _viewModel.ResetTabPage();
                _viewModel.ResetFileTabPage();
                _resultShown = false;
            }
        }

        public void HidingPage(string aPagename)
        {
        }

        #endregion

        #region IModelObserver Members

        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            // Model changes are ignored until a solver is chosen.
            if (_solver == null) { return; }
            // A non-null design model is only handed to the view model; any other model type, or a
            // null model, just triggers a refresh.
            if (aModel != null && aModelType == ModelType.Design)
            {
                _viewModel.SetDesignModel(aModel);
                return;
            }
            _viewModel.Refresh();
        }

        #endregion

        #region ProjectViewObserver Members

        public void ProjectChanged(ProjectModel aNewProject)
        {
            // When this resolver check passes the project change is skipped, and the solver,
            // module and directory from the previous project stay in place.
            if (FilterResolver.ChangeComposer(20))
            {
                return;
            }

            this._project = aNewProject;
            string loStudyDirectory = _project.GetCurrentStudyDirectory();
            _viewModel.SetWorkingDirectory(loStudyDirectory);
            // Solver state is cleared before the lookup so that a study without a matching solver
            // leaves Run disabled and no logo.
            _solver = null;
            _solverLogo.Source = null;
            _runButton.IsEnabled = false;

            StudyModel loStudy = _project.GetCurrentStudy();
            // A null study gives the default module.
            _currentModule = (loStudy != null) ? loStudy.Type : default(ObdanixModule);
            _viewModel.SetCurrentModule(_currentModule);
            _drawController.currentModule = _currentModule;

            // Only the file name part of OriginalThf is kept and joined to the study directory; an
            // empty OriginalThf or a file missing from that directory leaves the THF unset.
            if (loStudy != null && loStudy.OriginalThf != "")
            {
                string loThf = System.IO.Path.Combine(loStudyDirectory, System.IO.Path.GetFileName(loStudy.OriginalThf));
                if (System.IO.File.Exists(loThf))
                {
                    _viewModel.SetCurrentTHF(loThf);
                }
            }

            if (loStudy != null)
            {
                // Registered solver plug-ins are scanned in the registry's order and the first one
                // whose name equals the study's solver name is taken.
                foreach (IObdanixSolver solver in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
                {
                    if (!(solver.GetSolverName() == loStudy.SolverName)) continue;

                    _solver = solver;
                    _solverLogo.Source = (_solver.GetLogo() as System.Windows.Media.ImageSource);
                    _runButton.IsEnabled = true;
                    _viewModel.SetSolver(_solver);
                    break;
                }
            }

            _pythonViewModel.SetCurrentModule(_currentModule);
            _pythonViewModel.SetStudyDirectory(loStudyDirectory);
            // loStudy.SolverName is read again outside the block above, so it is guarded here too.
            if (loStudy != null)
            {
                _pythonViewModel.SetSolverName(loStudy.SolverName);
            }
            _pythonViewModel.UpdateControlsInRibbonTab();
            // The concrete button is offered only when the module is ILineSubmodel.
            _viewViewModel.ShowConcreteButton(_drawController.currentModule == ObdanixModule.ILineSubmodel);
        }

        #endregion

        #region Draw Observer members

        public void SetDrawController(DrawController aDrawController)
        {
            _drawController = aDrawController;
            // The same draw controller is shared with the analysis and view view models.
            _viewModel.SetDrawController(aDrawController);
            _viewViewModel.SetDrawController(aDrawController);
        }

        #endregion

        #region IObdanixOverlayDrawable Members

        public void DrawOverlay(object aScene)
        {
            // Result overlays are drawn only while a solver exists and results are shown.
            if ((_solver != null) && (_resultShown))
            {
                _viewModel.DrawOverlay(aScene);
            }
        }

        #endregion

        #region Plugable ribbon groups

        public void FillItem(
            int TabIndex,
            Image TabItemImage, Frame TabContent,
            Action<bool> OnChangeTabItemVisibility)
        {
            // Tab pages are built only when this resolver check passes; otherwise the host
            // callback is not stored either.
            if (FilterResolver.ChangeComposer(24))
            {
                _changeTabItemVisibility = OnChangeTabItemVisibility;
                switch (TabIndex)
                {
                    // Index 0 is the result page, 1 the result file page and 2 the scripting tab,
                    // matching the count of three returned by GetTabCount.
                    case 0:
                        _resultPage = new ResultPage(_viewModel);
                        _viewModel.SetResultPage(_resultPage);
                        // The host's frame sits inside a TabItem; keeping that item lets
                        // RibbonTabChange show or collapse the whole tab.
                        _resultTabItem = ((System.Windows.Controls.TabItem)(TabContent.Parent));
                        TabItemImage.Source = WPFUtils.CreateBitmapImage(FilterResolver.HiddenString(192));
                        TabContent.NavigationService.Navigate(_resultPage);
                        // Both result tabs start collapsed and appear only when the analysis
                        // ribbon tab is entered.
                        _resultTabItem.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case 1:
                        _resultFilePage = new ResultFilePage();
                        _viewModel.SetResultFilePage(_resultFilePage);
                        _resultFileTabItem = (System.Windows.Controls.TabItem)(TabContent.Parent);
                        TabItemImage.Source = WPFUtils.CreateBitmapImage(FilterResolver.HiddenString(196));
                        TabContent.NavigationService.Navigate(_resultFilePage);
                        _resultFileTabItem.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case 2:
                        _pythonViewModel.FillItem(TabItemImage, TabContent);
                        break;
                }
                // The callback runs with false after every filled tab, including any index outside
                // 0 to 2.
                _changeTabItemVisibility(false);
            }
        }

        public int GetTabCount(out string aRibbonTabName)
        {
            // The tab name given to the host is the same resolver string used as the analysis
            // group header, without translation.
            aRibbonTabName = FilterResolver.HiddenString(164);
            return 3;
        }

        public void SelectTab(Page aTabPage, bool aTabOpen)
        {
            if (!FilterResolver.ChangeComposer(28))
            {
                return;
            }
            // Choosing either result page sets the help topic by module, as RibbonTabChange does;
            // any other page is left to the scripting view model.
            if ((aTabPage == _resultPage) || (aTabPage == _resultFilePage))
            {
                if (_currentModule == default(ObdanixModule))
                {
                    _application.SetHelpTopic(HelpTopic.METAPIPING_RESULTS);
                }
                else
                {
                    _application.SetHelpTopic(HelpTopic.METAPIPING_ANALYSIS_TOP);
                }
            }
            else
            {
                _pythonViewModel.SelectTab(aTabPage, aTabOpen);
            }
        }

        #endregion

        #region Selection Observer Methods

        public void SetSelectionController(SelectionController aSelectionController)
        {
            _selectionController = aSelectionController;
            _viewModel.SetSelectionController(aSelectionController);
            _pythonViewModel.SetSelectionController(aSelectionController);
            _viewViewModel.SetSelectionController(aSelectionController);
            // The selection button is added to the selection group using the module current at
            // this call, so the ribbon group must already exist.
            _selectionController.AddSelectionRibbonButton(_selectionGroup, _currentModule);
        }

        public void SelectionChanged()
        {
            // Selection changes reach the view models only while a solver exists and results are
            // shown.
            if ((_solver != null) && (_resultShown))
            {
                _viewModel.SelectionChanged();
                _pythonViewModel.SelectionChanged();
            }
        }

        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
        }

        #endregion

        #region ISpecificationObserver Members
        public void SetSpecificationController(SpecController aSpecController)
        {
            _pythonViewModel.SetSpecificationController(aSpecController);
        }

        public void SpecificationChanged()
        {
        }
        #endregion

        #region ICommandObserver Members

        public void SetCommandController(CommandController aCommandController)
        {
            _pythonViewModel.SetCommandController(aCommandController);
            // Kept so OnRunClick can ask whether the model is saved.
            this._commandController = aCommandController;
        }

        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
            // While results are shown, only a layer-visibility command triggers a refresh; other
            // commands are ignored here.
            if (_resultShown && aCommand is Obdanix.MetaPiping.Core.ChangerLayerVisibility)
            {
                _viewModel.Refresh();
            }
        }

        #endregion

        public void SetLayerController(LayerController aLayerController)
        {
            _pythonViewModel.SetLayerController(aLayerController);
        }
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {

            // The analysis and scripting view models share the same left-up frame.
            _viewModel.SetLeftUpFrame(aLeftUpFrame);
            _pythonViewModel.SetLeftUpFrame(aLeftUpFrame);
            
        }

        #region IObdanixReportingObserver Members

        public void SetReportController(ReportController aReportController)
        {
        }
        /// <summary>
        /// Applies saved report view settings in dictionary order. The flexibility flag is set only
        /// by the ViewType entry. Entries handled before it in the enumeration see false and are
        /// skipped. If no flexibility view results, shown results are disposed and the design model
        /// is restored.
        /// </summary>
        public void SetReportingView(System.Collections.Generic.Dictionary<Obdanix.Reporting.ReportingProperty, object> aReportingPropertyList)
        {
            // When this check passes the whole settings list is ignored, including the teardown
            // after the loop.
            if (FilterResolver.ChangeComposer(32))
            {
                return;
            }
            bool loFlexibilityView = false;
            foreach (KeyValuePair<Obdanix.Reporting.ReportingProperty, object> pair in aReportingPropertyList)
            {
                switch (pair.Key)
                {
                    case Obdanix.Reporting.ReportingProperty.ViewType:
                        // Any ViewType entry resets the flag: only the Analysis view type sets it
                        // true, and any other value or value type sets it false, so a later
                        // ViewType entry can turn it off again.
                        loFlexibilityView = (pair.Value is Obdanix.Reporting.ReportingViewType
                            && (Obdanix.Reporting.ReportingViewType)pair.Value == Obdanix.Reporting.ReportingViewType.Analysis) ? true : false;
                        if (loFlexibilityView)
                        {
                            // The solution is loaded the first time; if a result is already loaded
                            // the view model only switches back to the analysis model.
                            if (!_viewModel.resultLoaded)
                            {
                                _viewModel.LoadSolution();
                            }
                            else
                            {
                                _viewModel.SwitchToAnalysisModel();
                            }
                            _resultShown = true;
                            // Report views hide study links, unlike entering the analysis tab,
                            // which shows them.
                            _drawController.SetStudyLinkVisibility(false);
                            _selectionController.SetLinkVisibility(false);
                            // The result type is cleared here. A later ResultType entry
                            // can set it again.
                            _viewModel.ResultType = Obdanix.MetaPiping.Core.ResultType.None;
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.LoadCase:
                        if (loFlexibilityView)
                        {
                            // The index is applied only if it lies in range; with 4 case
                            // components, values 0 to 3 are taken and 4 or -1 are ignored.
                            if ((int)pair.Value >= 0 && (int)pair.Value < _viewModel.CaseComponents.Count) _viewModel.CurrentModeOrLoadCaseIndex = (int)pair.Value;
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.ResultType:
                        if (loFlexibilityView)
                        {
                            // A value of any other type is ignored, leaving the result type
                            // cleared by the ViewType entry.
                            if (pair.Value is Obdanix.MetaPiping.Core.ResultType)
                            {
                                _viewModel.ResultType = (Obdanix.MetaPiping.Core.ResultType)pair.Value;
                                _viewModel.Refresh();
                            }
                        }

                        break;
                    case Obdanix.Reporting.ReportingProperty.Factor:
                        if (loFlexibilityView)
                        {
                            if (pair.Value is double)
                            {
                                // The saved factor is turned into a base-2 exponent and rounded
                                // for the slider, for example 8 gives 3, 1 gives 0 and 6 gives
                                // about 2.585 and so 3.
                                double scale = (double)pair.Value;
                                double luValue = Math.Log(scale, 2);
                                _viewModel.SliderFactor = Math.Round(luValue);
                            }
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.StressType:
                        if (loFlexibilityView)
                        {
                            if (pair.Value is int)
                            {
                                // The stress id is applied without a range check, then the view
                                // refreshes.
                                int stressId = (int)pair.Value;
                                _viewModel.CurrentStressId = stressId;
                                _viewModel.Refresh();
                            }
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.InputList:
                        break;
                    case Obdanix.Reporting.ReportingProperty.VisibleLayers:
                        if (loFlexibilityView)
                        {
                            // An empty list makes every model layer visible and mirrors that onto
                            // the scene layer of the same name when one exists.
                            System.Collections.Generic.List<string> hiddenLayers = ((System.Collections.Generic.List<string>)(pair.Value));
                            if (hiddenLayers.Count == 0)
                            {
                                foreach (Obdanix.MetaPiping.Core.Layer layer in _selectionController.model.Layers)
                                {
                                    layer.Visible
                                        = true;
                                    devDept.Eyeshot.Layer element;
                                    _drawController.GetMainScene().Layers
                                        .TryGetValue(layer.Name, out element);
                                    if (element != null)
                                    {
                                        element.Visible = layer.Visible;
                                    }
                                }
                            }
                            else
                                foreach (Obdanix.MetaPiping.Core.Layer layer in _selectionController.model.Layers)
                                {
                                    // With a non-empty list a layer stays visible only if its name
                                    // is in the list or equals one fixed resolver name; every
                                    // other model layer is hidden.
                                    Obdanix.MetaPiping.Core.Layer aLayer = layer;
                                    aLayer.Visible
                                        = (hiddenLayers.Contains(layer.Name) || layer.Name == FilterResolver.HiddenString(200)) ? true : false;
                                    devDept.Eyeshot.Layer element;
                                    // The scene layer is looked up by the model layer's name, and
                                    // a layer missing from the scene is skipped.
                                    _drawController.GetMainScene().Layers
                                        .TryGetValue(layer.Name, out element);
                                    if (element != null)
                                    {
                                        element.Visible = layer.Visible;
                                    }
                                }
                            // One refresh follows the whole layer pass, whichever branch ran.
                            _viewModel.Refresh();
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.ShowNodes:
                        if (loFlexibilityView)
                        {
                            // The value sets the node-name mode and node points show when it is
                            // above zero, so 0 hides points and 2 shows them.
                            _drawController.SetShowNodeName((int)pair.Value);
                            _drawController.SetShowNodePoint(((int)pair.Value > 0));
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.ShowOrigin:
                        if (loFlexibilityView)
                        {
                            // Only the value 1 shows the origin symbol; any other number hides it,
                            // and the axis and label entries below follow the same rule.
                            _drawController.GetMainScene().ActiveViewport.OriginSymbol.Visible =
                                ((int)pair.Value == 1) ? true : false;
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.ShowAxis:
                        if (loFlexibilityView)
                        {
                            _drawController.GetMainScene().ActiveViewport.CoordinateSystemIcon.Visible =
                                ((int)pair.Value == 1) ? true : false;
                        }
                        break;
                    case Obdanix.Reporting.ReportingProperty.ShowLabels:
                        if (loFlexibilityView)
                        {
                            _drawController.SetShowLabels(((int)pair.Value == 1) ? true : false);
                        }
                        break;
                    // These entries are recognised but change nothing in this view.
                    case Obdanix.Reporting.ReportingProperty.BallJointScale:
                        break;
                    case Obdanix.Reporting.ReportingProperty.VaneFactor:
                        break;
                    case Obdanix.Reporting.ReportingProperty.GussetScale:
                        break;
                    case Obdanix.Reporting.ReportingProperty.ExpandJointDirection:
                        break;
                }
            }
            // If no analysis view resulted and results were on screen, the solution is disposed,
            // the pages are reset and the design model comes back; if results were not shown
            // nothing changes.
            if (!loFlexibilityView)
            {
                if (_resultShown)
                {
                    if (_solver != null)
                    {
                        _solver.DisposeSolution();
                    }
                    _viewModel.ResetView();
                    _viewModel.ResetTabPage();
                    _viewModel.ResetFileTabPage();
                    _viewModel.SwitchToDesignModel();
                    _resultShown = false;
                }
            }
        }
        #endregion

        #region IObdanixUpdateSceneObserver Members

        public void SceneUpdated()
        {
            // Scene updates refresh the results only while they are shown.
            if (_resultShown)
            {
                _viewModel.Refresh();
            }
        }
        #endregion

        #region IObdanixKeyEventObserver Members

        public void DetectedKeyDown(System.Windows.Input.KeyEventArgs aKeyEventArgs)
        {
            // Key presses go to the result file page only while results are shown; key releases
            // are ignored.
            if (_resultShown)
            {
                _resultFilePage.DetectedKeyDown(aKeyEventArgs);
            }
        }

        public void DetectedKeyUp(System.Windows.Input.KeyEventArgs aKeyEventArgs) { }
        #endregion

        #region IObdanixAnimatingObserver Members

        public void Animating()
        {
            // Each animation tick advances the deflection animation only while results are shown.
            if (_resultShown)
            {
                _viewModel.AnimateDeflection();
            }
        }
        #endregion

        #region IObdanixStartApplicationObserver Members

        public void ApplicationStarted()
        {
            // Start-up is passed only to the scripting view model.
            _pythonViewModel.ApplicationStarted();
        }
        #endregion
    }
}
