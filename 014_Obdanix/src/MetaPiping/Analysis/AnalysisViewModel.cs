/*
 * Turns a mechanical solver's solution into the results view: modal displacements, load-case
 * displacements, element forces, stresses, joint and anchor stresses, and restraint reactions.
 * Each one becomes data-grid rows and colored scene geometry. The bindable setters for case index,
 * result type, stress component, loadset and magnification all call ShowResults, which clears the
 * scene and rebuilds it from m_Results. The resultLoaded flag keeps the last solver fetch, so
 * later redraws reuse the array. The Set methods must supply the application, solver, ribbon page,
 * result pages, draw controller and selection controller before a solution is loaded or run,
 * because the setters dereference them without checks. Plugins that implement the observer
 * interfaces are told about model, solution, case, result-type, stress and loadset changes.
 * DrawOverlay and the animation methods work from the state that the last ShowResults left behind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Obdanix.Home.Script;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Specification;

namespace Obdanix.MetaPiping.Analysis
{
    /// <summary>
    /// Raises PropertyChanged for the selection properties, so the ribbon combo boxes and slider
    /// bound to them follow changes made in code, such as the resets done when a solution is shown
    /// or cleared.
    /// </summary>
    public class AnalysisViewModel : INotifyPropertyChanged 
    {
        /// <summary>
        /// Starts with empty lists; a solution fills them when it is shown.
        /// </summary>
        public AnalysisViewModel()
        {
            m_CaseComponents = new ObservableCollection<CaseComponent>();
            m_StressComponents = new ObservableCollection<string>();
            m_LoadsetComponents = new ObservableCollection<string>();
            m_RowDataItems = new ObservableCollection<RowDataItem>();
            m_ColoredLines = new List<ColoredLine>();
            m_ColoredArrows = new List<ColoredArrow>();
            m_ForceDiagrams = new List<List<double>>();
            // Multiplier applied to the force-diagram offsets in DrawOverlay; ChangeForceFactor
            // doubles or halves it.
            m_ForceFactor = 1;
            // Starting displacement and reaction magnification, matching SliderFactor 0 because
            // 2^0 = 1.
            m_Factor = 1;
            // Phase increment for each animation tick; at pi/10 a full cosine cycle takes 20 calls
            // to AnimateDeflection.
            m_AnimationStep = Math.PI / 10;
        }

        #region Definitions and declarations

        /// <summary>
        /// Cast to the plugin registry wherever observers are notified, so it must implement that
        /// interface too.
        /// </summary>
        private IObdanixApplication m_Application;

        /// <summary>
        /// The design model supplies unit labels for stress columns and the extent used for arrow
        /// scaling; the analysis model comes from the solution and its node, element and restraint
        /// order defines the layout of every result array.
        /// </summary>
        private Model m_DesignModel;
        private Model m_AnalysisModel;
        private IObdanixSolver m_Solver;
        private string m_WorkingDirectory;
        private string m_THFFilename;
        private ObdanixModule m_CurrentModule;
        private Frame m_LeftUpFrame;
        /// <summary>
        /// Id of the selected CaseComponent, which every solver query takes: the mode index for
        /// modes, the load case number for load cases, 0 for the operational total and -1 for the
        /// sustained case.
        /// </summary>
        private int m_CurrentCaseId;
        private DrawController m_DrawController;
        /// <summary>
        /// Segments of the deformed shape last handed to the draw controller; ResetView nulls it
        /// before each rebuild.
        /// </summary>
        private List<ColoredLine> m_ColoredLines;
        /// <summary>
        /// Reaction arrows drawn by DrawOverlay on each repaint; null until a reactions view places
        /// them.
        /// </summary>
        private List<ColoredArrow> m_ColoredArrows;
        /// <summary>
        /// Eight lists in the order fx, fy, fz, mx, my, mz, force resultant, moment resultant. Each
        /// element adds four values to each list: normalized and raw value at the first end, then
        /// at the second end. Element i therefore starts at 4*i.
        /// </summary>
        private List<List<double>> m_ForceDiagrams;
        public RibbonGroup resultsGroup;
        public AnalysisPage analysisPage;
        private ResultPage m_ResultPage;
        private ResultFilePage m_ResultFilePage;
        /// <summary>
        /// True once m_Results holds the current case, loadset and result type; any change to those
        /// clears it so the next ShowResults fetches again.
        /// </summary>
        public bool resultLoaded = false;
        /// <summary>
        /// Set by the colorisation toggles so the stresses view rebuilds its rows from the cached
        /// array without asking the solver again.
        /// </summary>
        public bool colorisationChanged = false;
        /// <summary>
        /// Flat result buffer whose layout depends on the result type: 6 values per node for
        /// displacements, 12 per element for forces, 2*stressCount per element for stresses and
        /// joints, stressCount per restraint for anchors, and 6 per restrained node for reactions.
        /// </summary>
        private double[] m_Results;
        private SelectionController m_SelectionController;
        /// <summary>
        /// Length in model units of the largest reaction arrow at Factor 1; set to a tenth of the
        /// design model's maximum extent.
        /// </summary>
        private double m_ModelScale;
        /// <summary>
        /// Color-scale bounds of the current view, in internal units for displacements and stresses
        /// and in display units for reactions.
        /// </summary>
        private double m_MinValue;
        private double m_MaxValue;
        /// <summary>
        /// Largest force and moment resultants in display units, used to normalize the force
        /// diagrams to the range -1 to 1.
        /// </summary>
        private double m_MaxForce;
        private double m_MaxMoment;
        private double m_ForceFactor;
        private double m_AnimationPhase;
        private double m_AnimationStep;
        private ObservableCollection<CaseComponent> m_CaseComponents;
        private ObservableCollection<string> m_StressComponents;
        private ObservableCollection<string> m_LoadsetComponents;
        private ObservableCollection<RowDataItem> m_RowDataItems;
        private bool m_IsAnimating;
        private bool m_IsDynamicAnimation;
        /// <summary>
        /// Index into CaseComponents; modes come first, so any index below the frequency count is a
        /// mode and the rest are load cases. -1 means nothing is selected.
        /// </summary>
        private int m_CurrentModeOrLoadCaseIndex;
        /// <summary>
        /// Index into the stress ID list of the current case; 0 is the component that the
        /// over-stress colouring uses, and -1 means none.
        /// </summary>
        private int m_CurrentStressId;
        /// <summary>
        /// One-based selector of the force diagram drawn by DrawOverlay; 0 draws no diagram.
        /// </summary>
        private int m_CurrentForceId;
        private bool m_MaxStressColorisation;
        private bool m_OverStressColorisation;
        /// <summary>
        /// Base-2 exponent of the magnification; Factor is 2 raised to this value.
        /// </summary>
        private double m_SliderFactor;
        private double m_Factor;
        private ResultType m_ResultType;
        /// <summary>
        /// Index of the loadset passed to solver queries; -1 is a transient reset state that lets a
        /// case switch pick loadset 0 without an extra redraw.
        /// </summary>
        private int loadset;
        /// <summary>
        /// Bound by the ribbon and the result page; their contents are cleared and refilled in
        /// place on each rebuild.
        /// </summary>
        public ObservableCollection<CaseComponent> CaseComponents { get => m_CaseComponents; set => m_CaseComponents = value; }
        public ObservableCollection<string> StressComponents { get => m_StressComponents; set => m_StressComponents = value; }
        public ObservableCollection<string> LoadsetComponents { get => m_LoadsetComponents; set => m_LoadsetComponents = value; }
        public ObservableCollection<RowDataItem> RowDataItems { get => m_RowDataItems; set => m_RowDataItems = value; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the setters call this
        /// without arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string info = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Selecting a case resets every result button and then enables only the ones whose data
        /// the solver reports for that case.
        /// </summary>
        public int CurrentModeOrLoadCaseIndex
        {
            get => m_CurrentModeOrLoadCaseIndex;
            set
            {
                // Runs even when the value is unchanged, so choosing the same case again still
                // stops the animation and greys out the result buttons.
                StopAnimatingDeflection();

                analysisPage.displ.IsEnabled = false;
                analysisPage.force.IsEnabled = false;
                analysisPage.react.IsEnabled = false;
                analysisPage.stress.IsEnabled = false;
                analysisPage.anchor.Visibility = m_CurrentModule == ObdanixModule.Structure ? Visibility.Visible : Visibility.Hidden;
                analysisPage.joint.Visibility = m_CurrentModule == ObdanixModule.Structure ? Visibility.Visible : Visibility.Hidden;
                analysisPage.anchor.IsEnabled = false;
                analysisPage.joint.IsEnabled = false;

                if (value == m_CurrentModeOrLoadCaseIndex)
                    return;

                m_CurrentModeOrLoadCaseIndex = value;
                // A different case makes the cached m_Results stale, so the next ShowResults
                // fetches again.
                resultLoaded = false;

                // -1 clears the selection: the buttons stay disabled and only the notifications
                // below are raised.
                if (value != -1)
                {
                    m_CurrentCaseId = CaseComponents[value].Id;

                    // Modes only have a deformed shape, so only Displacements is enabled and the
                    // loadset combo is hidden.
                    if (CurrentModeOrLoadCaseIndex < m_Solver.Solution.GetFrequencies().Count)
                    {
                        // User selects a Mode, show the Displacement results
                        analysisPage.displ.IsEnabled = true;
                        analysisPage.loadset.Visibility = Visibility.Collapsed;

                        // The ResultType setter returns early when the value is unchanged, so an
                        // explicit ShowResults is needed in that case; otherwise the setter itself
                        // redraws.
                        if (ResultType == ResultType.Displacements)
                            ShowResults();
                        else
                            ResultType = ResultType.Displacements;
                    }
                    else
                    {
                        // Ids of 0 and below are the operational total and sustained cases, which
                        // offer stresses only.
                        if (m_CurrentCaseId > 0)
                        {
                            analysisPage.displ.IsEnabled = true;
                            analysisPage.force.IsEnabled = true;
                            analysisPage.react.IsEnabled = true;
                        }

                        // Moving to -1 never redraws, and FillLoadsetCombobox later moves from -1
                        // to 0, which doesn't redraw either, so the case change ends with a single
                        // ShowResults.
                        Loadset = -1;
                        bool refresh = true;

                        StressComponents.Clear();
                        // The stress component names for this case become the entries of the
                        // stress combo box, in solver order.
                        List<string> stressIds = m_Solver.Solution.GetStressIDList(m_CurrentCaseId);
                        if (stressIds.Count > 0)
                        {
                            analysisPage.stress.IsEnabled = true;
                            for (int i = 0; i < stressIds.Count; i++)
                                StressComponents.Add(stressIds[i]);

                            // The total and sustained cases have no displacements or forces, so
                            // the view is forced onto stresses.
                            if (m_CurrentCaseId <= 0)
                                ResultType = ResultType.Stresses;

                            if (ResultType == ResultType.Stresses)
                            {
                                // Setting CurrentStressId calls ShowResults from inside its setter
                                // when the value changes, so in that case the refresh at the end is
                                // skipped to avoid drawing twice.
                                refresh = CurrentStressId == 0;
                                // If the stress id was already 0, its setter returns without
                                // drawing, so refresh stays true and the ShowResults at the end
                                // draws once.
                                CurrentStressId = 0;
                            }
                        }

                        // Anchor and joint stresses are optional interfaces of the solution; each
                        // button is enabled only if the solution implements it and lists at least
                        // one ID for this case.
                        if (m_Solver.Solution is IAnchorSolution anchorSolution)
                        {
                            List<string> anchors = anchorSolution.GetAnchorStressIDList(m_CurrentCaseId);
                            if (anchors.Count > 0)
                                analysisPage.anchor.IsEnabled = true;
                        }

                        if (m_Solver.Solution is IJointSolution jointSolution)
                        {
                            List<string> joints = jointSolution.GetJointStressIDList(m_CurrentCaseId);
                            if (joints.Count > 0)
                                analysisPage.joint.IsEnabled = true;
                        }

                        // The loadset count depends on both the case and the result type, so the
                        // combo is rebuilt after both are settled.
                        FillLoadsetCombobox();

                        if (refresh)
                            ShowResults();
                    }
                }

                OnPropertyChanged();
                // Returns keyboard focus to the 3D scene after the ribbon combo box changes.
                m_DrawController.GetMainScene().Focus();

                // Observers receive the case Id, not the combo index.
                foreach (IObdanixAnalysisObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixAnalysisObserver>())
                {
                    plugin.ModeOrLoadCaseValueChanged(m_CurrentCaseId);
                }
            }
        }

        /// <summary>
        /// Index into the stress ID list; choosing another component redraws the color map and grid
        /// immediately.
        /// </summary>
        public int CurrentStressId
        {
            get => m_CurrentStressId;
            set
            {
                if (value == m_CurrentStressId)
                    return;

                m_CurrentStressId = value;
                // The over-stress option exists only for component 0 in the stresses view.
                analysisPage.showOverStress.Visibility = m_ResultType == ResultType.Stresses && m_CurrentStressId == 0 ? Visibility.Visible : Visibility.Collapsed;

                // Unticks the over-stress box when another component is picked, since that option
                // applies only to component 0.
                if (m_CurrentStressId != 0)
                    analysisPage.showOverStress.IsChecked = false;

                ShowResults();
                OnPropertyChanged();

                foreach (IObdanixAnalysisObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixAnalysisObserver>())
                {
                    plugin.StressIdChanged(m_CurrentStressId);
                }
            }
        }

        /// <summary>
        /// The force diagrams are already cached in m_ForceDiagrams, so the ShowResults call here
        /// leaves the rows alone and only repaints the scene, where DrawOverlay picks the new
        /// diagram.
        /// </summary>
        public int CurrentForceId
        {
            get => m_CurrentForceId;
            set
            {
                if (value == m_CurrentForceId)
                    return;

                m_CurrentForceId = value;
                ShowResults();
                OnPropertyChanged();
                m_DrawController.GetMainScene().Focus();
            }
        }
        /// <summary>
        /// Switches the stresses view to one row per element showing its most stressed end, and
        /// colors each element by the higher ratio of its two ends.
        /// </summary>
        public bool MaxStressColorisation
        {
            get => m_MaxStressColorisation;
            set
            {
                if (value == m_MaxStressColorisation)
                    return;
                else m_MaxStressColorisation = value;
                colorisationChanged = true;
                ShowResults();
            }
        }
        /// <summary>
        /// Colors each element with only two colors, depending on whether its larger end stress
        /// exceeds 1, instead of a continuous scale.
        /// </summary>
        public bool OverStressColorisation
        {
            get => m_OverStressColorisation;
            set
            {
                if (value == m_OverStressColorisation)
                    return;
                else m_OverStressColorisation = value;
                colorisationChanged = true;
                ShowResults();
            }
        }

        /// <summary>
        /// Exponential slider mapping: a value of 3 gives Factor 8, -1 gives 0.5 and 0 gives 1. The
        /// Factor setter performs the redraw.
        /// </summary>
        public double SliderFactor
        {
            get => m_SliderFactor;
            set
            {
                if (value == m_SliderFactor)
                    return;

                m_SliderFactor = value;
                Factor = Math.Pow(2, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Magnification of the drawn deformed shape and of reaction arrow lengths; grid values are
        /// unaffected.
        /// </summary>
        public double Factor
        {
            get => m_Factor;
            set
            {
                if (value == m_Factor)
                    return;
                else m_Factor = value;
                ShowResults();
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Switching the result type hides or shows the type-specific controls, refills loadsets,
        /// redraws, and sets what a scene click selects so that it matches the row items.
        /// </summary>
        public ResultType ResultType
        {
            get => m_ResultType;
            set
            {
                if (value == m_ResultType)
                    return;

                m_ResultType = value;
                // A different result type needs a different array layout, so the cache is dropped.
                resultLoaded = false;

                // The magnification slider is shown only for results that scale scene geometry,
                // and the animation button only for displacements.
                analysisPage.slider.Visibility = m_ResultType == ResultType.Displacements || m_ResultType == ResultType.Reactions ? Visibility.Visible : Visibility.Collapsed;
                analysisPage.AnimationButton.Visibility = m_ResultType == ResultType.Displacements ? Visibility.Visible : Visibility.Collapsed;
                analysisPage.showOverStress.Visibility = m_ResultType == ResultType.Stresses && m_CurrentStressId == 0 ? Visibility.Visible : Visibility.Collapsed;

                // The animation only moves displacement lines, so it is stopped on any type
                // change.
                StopAnimatingDeflection();

                analysisPage.ForcePanel.Visibility = m_ResultType == ResultType.Forces ? Visibility.Visible : Visibility.Collapsed;
                // The loadset count is queried per result type, so the combo must be refilled
                // before the redraw uses Loadset.
                FillLoadsetCombobox();

                switch (value)
                {
                    case ResultType.Stresses:
                        // Selects component 0 when the case has any stresses, otherwise -1, which
                        // shows an empty grid.
                        int stressId = StressComponents.Count > 0 ? 0 : -1;
                        bool unchanged = stressId == CurrentStressId;
                        // The CurrentStressId setter draws only when the value actually changes;
                        // the unchanged case is drawn explicitly just below.
                        CurrentStressId = stressId;
                        if (unchanged)
                            ShowResults();
                        // Stress, force and joint rows hold elements, reaction and anchor rows
                        // hold restraint data, and displacement rows hold nodes. The selection
                        // type follows that mapping.
                        m_SelectionController.SetSelectionType(SelectionType.Element);
                        break;
                    case ResultType.Forces:
                        ShowResults();
                        m_SelectionController.SetSelectionType(SelectionType.Element);
                        break;
                    case ResultType.Joints:
                        ShowResults();
                        m_SelectionController.SetSelectionType(SelectionType.Element);
                        break;
                    case ResultType.Reactions:
                        ShowResults();
                        m_SelectionController.SetSelectionType(SelectionType.Restraint);
                        break;
                    case ResultType.Anchors:
                        ShowResults();
                        m_SelectionController.SetSelectionType(SelectionType.Restraint);
                        break;
                    case ResultType.Displacements:
                        ShowResults();
                        m_SelectionController.SetSelectionType(SelectionType.Node);
                        break;
                    default:
                        break;
                }

                OnPropertyChanged();

                foreach (IObdanixAnalysisObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixAnalysisObserver>())
                {
                    plugin.ResultTypeChanged(m_ResultType);
                }
            }
        }

        /// <summary>
        /// Index of the loadset shown: 0 is the functional entry and higher values are time steps
        /// or numbered loadsets.
        /// </summary>
        public int Loadset
        {
            get => loadset;
            set
            {
                if (value == loadset)
                    return;

                // A redraw happens only when moving between two real loadsets, for example 0 to 2.
                // Moves to or from -1 only store the value, so callers can reset and reselect
                // without drawing twice.
                bool recreate = value >= 0 && loadset >= 0;
                loadset = value;
                if (recreate)
                {
                    resultLoaded = false;
                    ShowResults();
                }
                OnPropertyChanged();

                foreach (IObdanixAnalysisObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixAnalysisObserver>())
                {
                    plugin.LoadsetChanged(loadset);
                }
            }
        }

        #endregion

        #region Solver Management

        /// <summary>
        /// Rebuilds the loadset combo for the current case and result type and leaves Loadset at 0.
        /// With one loadset or fewer the combo stays hidden.
        /// </summary>
        void FillLoadsetCombobox()
        {
            if (m_Solver.Solution == null)
                return;

            // Hidden by default; only the branch with several loadsets shows it again.
            analysisPage.loadset.Visibility = Visibility.Collapsed;

            // Clean the list
            LoadsetComponents.Clear();

            if (CurrentModeOrLoadCaseIndex == -1)
                return;

            // Compute Nframe
            int offset = m_Solver.Solution.GetFrequencies().Count;

            if (CurrentModeOrLoadCaseIndex < offset)
                return;

            int length = m_Solver.Solution.GetNumberOfLoadsets(m_CurrentCaseId, m_ResultType);
            if (length <= 1)
            {
                // A single loadset needs no choice, so loadset 0 is selected silently.
                Loadset = 0;
                return;
            }

            analysisPage.loadset.Visibility = Visibility.Visible;
            // Entry 0 is always the functional loadset; entries 1 to length-1 follow. For length 3
            // on an ordinary case the list is Functional, 1, 2.
            LoadsetComponents.Add("Functional");

            // The bounds check keeps the appended total and sustained entries, which have no load
            // case of their own, on the numbered branch. Time-history cases label entry i with
            // timeSteps[i-1].
            if (CurrentModeOrLoadCaseIndex - offset < m_Solver.Solution.GetLoadCases().Count && m_Solver.Solution.GetLoadCases()[CurrentModeOrLoadCaseIndex - offset] is THFCase)
            {
                var timeSteps = m_Solver.Solution.GetTimeSteps(m_CurrentCaseId, m_ResultType);
                for (int i = 1; i < length; i++)
                    LoadsetComponents.Add(string.Format("{0}", timeSteps[i - 1]));
            }
            else
            {
                for (int i = 1; i < length; i++)
                    LoadsetComponents.Add(string.Format("{0}", i));
            }

            // If Loadset was already 0, this does nothing; after a reset to -1 it selects 0
            // without redrawing.
            Loadset = 0;
        }

        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
        }
        public void SetSolver(IObdanixSolver aSolver)
        {
            m_Solver = aSolver;
        }
        /// <summary>
        /// Replacing the design model discards the solver's solution and the analysis model derived
        /// from it.
        /// </summary>
        public void SetDesignModel(Model aModel)
        {
            DisposeSolution();
            m_DesignModel = aModel;
            m_AnalysisModel = null;
            // Get the height of the model in order to scale the loads representation
            // Take the 10% of the max dimension.
            m_ModelScale = m_DesignModel.GetMaxExtent() * 0.1;
        }
        public void SetCurrentModule(ObdanixModule aObdanixModule)
        {
            m_CurrentModule = aObdanixModule;
        }
        public void SetCurrentTHF(string aFilename)
        {
            m_THFFilename = aFilename;
        }
        public void SetRibbonControls(RibbonGroup resultsGroup, AnalysisPage analysisPage)
        {
            this.resultsGroup = resultsGroup;
            this.analysisPage = analysisPage;
        }

        /// <summary>
        /// Clears the view first, so a failed load leaves an empty results state rather than stale
        /// rows.
        /// </summary>
        public void LoadSolution()
        {
            ClearSolution();
            if (m_Solver.LoadSolution(m_DesignModel, m_WorkingDirectory))
                ShowSolution(SolutionState.Computed);
        }
        public void DisposeSolution()
        {
            if (m_Solver != null)
                m_Solver.DisposeSolution();
        }
        /// <summary>
        /// Returns the code name followed by a space and the edition label, or just the name and
        /// space if the edition key isn't in the table. An unknown code or no model gives an empty
        /// string.
        /// </summary>
        public string GetModelACodeAndEdition()
        {
            // Prefers the analysis model once a solution exists.
            var currentModel = m_AnalysisModel ?? m_DesignModel;
            if (currentModel == null)
                return "";

            string text = "";
            CodeEditionsDef codeEdition = null;
            var target = currentModel.CalculationCode.Target;

            if (target == CodeTarget.Piping)
                codeEdition = PipingCode.Defs.Find(x => x.Code == currentModel.CalculationCode.Code);
            else if (target == CodeTarget.Structure)
                codeEdition = StructureCode.Defs.Find(x => x.Code == currentModel.CalculationCode.Code);

            if (codeEdition != null)
            {
                text = $"{codeEdition.Name} ";
                if (codeEdition.Editions.TryGetValue(currentModel.CalculationCode.Edition, out string value))
                {
                    text += value;
                }
            }

            return text;
        }

        #endregion

        #region Analysis Running
        public void SetWorkingDirectory(string directory)
        {
            m_WorkingDirectory = directory;
        }
        /// <summary>
        /// The grid is bound to RowDataItems once here; every later rebuild clears and refills that
        /// same collection rather than replacing it.
        /// </summary>
        public void SetResultPage(ResultPage aResultPage)
        {
            m_ResultPage = aResultPage;
            m_ResultPage.dataGrid.ItemsSource = RowDataItems;
        }
        public void SetResultFilePage(ResultFilePage aResultFilePage)
        {
            m_ResultFilePage = aResultFilePage;
        }
        /// <summary>
        /// Rebuilds the case list in a fixed order: one entry per mode, then one per load case,
        /// then optionally the operational total and the sustained case. Index-based code elsewhere
        /// depends on modes coming first.
        /// </summary>
        public void FillLoadcaseComboboxWithSolution()
        {
            CaseComponents.Clear();

            IReadOnlyList<double> frequencies = m_Solver.Solution.GetFrequencies();

            if (frequencies != null)
            {
                for (int i = 0; i < frequencies.Count; i++)
                {
                    // Mode entries use the mode index as Id; the title shows the frequency with
                    // two decimals, so 3.14159 becomes 3.14.
                    CaseComponents.Add(new CaseComponent()
                    {
                        Id = i,
                        Title = "Load source " + (i + 1) + ". 1st frequency: " + frequencies[i].ToString("0.00") + " Hz."
                    });
                }
            }

            IReadOnlyList<LoadCase> loadCases = m_Solver.Solution.GetLoadCases();

            if (loadCases != null)
            {
                for (int lc = 0; lc < loadCases.Count; lc++)
                {
                    // Load case entries use the load case number as Id, which is what the solver
                    // queries expect.
                    CaseComponents.Add(new CaseComponent() { Id = loadCases[lc].Number, Title = string.Format("{0} - {1}", loadCases[lc].Number, loadCases[lc].Title) });
                }
            }

            PipingCode code = m_DesignModel.CalculationCode as PipingCode;

            // The extra total and sustained entries are offered only for piping code class NC
            // solved by the solver with this exact name.
            if (code == null || code.Class != PipingClass.NC || m_Solver.GetSolverName() != "CWAN STRUCT NG")
                return;

            // Add the static load case results if available
            if (m_DesignModel.LoadSets.Count > 0 && m_Solver.Solution.GetNumberOfLoadsets(0, ResultType.Stresses) != 0)
                CaseComponents.Add(new CaseComponent() { Id = 0, Title = "Total - Operational load" });

            // The sustained entry, with Id -1, is considered only for piping code 'R'.
            if (code.Code != 'R')
                return;

            // Add the sustained load case results if available
            if (m_Solver.Solution.GetNumberOfLoadsets(-1, ResultType.Stresses) != 0)
            {
                CaseComponents.Add(new CaseComponent() { Id = -1, Title = "Sustained load" });
            }
        }

        public void FillResultFiles()
        {
            m_ResultFilePage.LoadFiles(m_Solver, m_WorkingDirectory);
        }

        public Model GetAnalysisModel() { return m_AnalysisModel; }
        /// <summary>
        /// Runs the solver on the design model. On success the new solution is shown; on failure
        /// only the result file list is filled, so the files written by the run can still be
        /// opened.
        /// </summary>
        public void Run(bool aSingleModel)
        {
            if (m_Solver.Solution != null)
                m_Solver.DisposeSolution();
            // Keeps the solver window open after the run finishes.
            m_Solver.SetAutoCloseWindow(false);

            ClearSolution();

            if (m_Solver.Run(m_DesignModel, m_WorkingDirectory, m_THFFilename))
            {
                ShowSolution(SolutionState.Loaded);
            }
            else FillResultFiles();
        }
        /// <summary>
        /// Notifies model observers that the analysis model is now the active model, without
        /// changing the results view.
        /// </summary>
        public void SwitchToAnalysisModel()
        {
            if (m_Solver.Solution == null)
                return;

            m_AnalysisModel = m_Solver.Solution.GetAnalysisModel();

            foreach (IObdanixModelObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixModelObserver>())
            {
                plugin.ModelChanged(m_AnalysisModel, ModelType.Analysis, false);
            }
        }
        /// <summary>
        /// Hands the design model back to the observers; m_AnalysisModel is kept so results stay
        /// valid.
        /// </summary>
        public void SwitchToDesignModel()
        {
            foreach (IObdanixModelObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixModelObserver>())
            {
                plugin.ModelChanged(m_DesignModel, ModelType.Design, false);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// The analysis model must be taken from the solution before the case list and results are
        /// built, since every array layout follows its node, element and restraint order.
        /// </summary>
        void ShowSolution(SolutionState state)
        {
            m_AnalysisModel = m_Solver.Solution.GetAnalysisModel();

            foreach (IObdanixModelObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixModelObserver>())
            {
                plugin.ModelChanged(m_AnalysisModel, ModelType.Analysis, false);
            }

            foreach (IObdanixMechanicalSolutionObserver plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixMechanicalSolutionObserver>())
            {
                plugin.MechanicalSolutionChanged(m_Solver.Solution, state);
            }

            FillLoadcaseComboboxWithSolution();
            FillResultFiles();

            // The first case is selected through the setters, which triggers drawing. SliderFactor
            // 0 returns magnification to 1 and the force factor goes back to 1, so each new
            // solution starts unscaled.
            if (CaseComponents.Count > 0)
            {
                resultsGroup.Visibility = Visibility.Visible;
                SliderFactor = 0;
                CurrentModeOrLoadCaseIndex = 0;
                ResultType = ResultType.Displacements;
                m_ForceFactor = 1;
            }

            if (m_LeftUpFrame != null)
                m_LeftUpFrame.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Resets selections through their setters, so buttons, plugins and the grid follow. Index
        /// -1 and type None make any ShowResults triggered here return early after clearing.
        /// </summary>
        void ClearSolution()
        {
            CurrentModeOrLoadCaseIndex = -1;
            ResultType = ResultType.None;
            CurrentStressId = -1;
            CurrentForceId = 0;
            resultsGroup.Visibility = Visibility.Hidden;
            // With no diagrams, DrawOverlay stops drawing force diagrams until a new forces view
            // is built.
            m_ForceDiagrams = null;
            ResetTabPage();
            ResetFileTabPage();
        }

        /// <summary>
        /// Rebuilds the scene and, when the cache is stale, the grid for the current case, result
        /// type and loadset. Fetched arrays are kept in m_Results so magnification or colorisation
        /// changes avoid new solver calls.
        /// </summary>
        void ShowResults()
        {
            // Always clears lines, element colors, arrows and the legend first; every branch below
            // adds back only what it needs.
            ResetView();

            if (m_Solver.Solution == null || CurrentModeOrLoadCaseIndex == -1)
            {
                ResetTabPage();
                return;
            }

            int frequencyCount = m_Solver.Solution.GetFrequencies().Count;

            // Only the deformed shape is available for a mode
            if (CurrentModeOrLoadCaseIndex < frequencyCount && ResultType != ResultType.Displacements)
            {
                ResetTabPage();
                return;
            }

            if (m_AnalysisModel == null)
            {
                ResetTabPage();
                return;
            }

            switch (ResultType)
            {
                case ResultType.Displacements:
                    {
                        bool isMode = CurrentModeOrLoadCaseIndex < frequencyCount;
                        double displacementMultiplier;
                        string displacementUnit;
                        double rotationMultiplier;
                        string rotationUnit;

                        // Mode shapes have arbitrary scale, so values are shown raw with no unit
                        // suffix.
                        if (isMode)
                        {
                            // Mode shapes have no unit
                            displacementMultiplier = 1;
                            displacementUnit = "";
                            rotationMultiplier = 1;
                            rotationUnit = "";
                        }
                        else
                        {
                            displacementMultiplier = m_AnalysisModel.Units.GetUnitMultiplier(UNIT.Displacement);
                            displacementUnit = m_AnalysisModel.Units.GetUnitLabel(UNIT.Displacement);
                            rotationMultiplier = m_AnalysisModel.Units.GetUnitMultiplier(UNIT.Rotation);
                            rotationUnit = m_AnalysisModel.Units.GetUnitLabel(UNIT.Rotation);
                        }

                        if (!resultLoaded)
                        {
                            int nodeCount = m_AnalysisModel.Nodes.Count;
                            // Six values per node in node order: three translations then three
                            // rotations, so node i starts at 6*i.
                            m_Results = new double[nodeCount * 6];
                            if (isMode)
                                m_Solver.Solution.GetModeShape(m_CurrentCaseId, ref m_Results);
                            else
                                m_Solver.Solution.GetDisplacements(m_CurrentCaseId, Loadset, ref m_Results);

                            resultLoaded = true;
                            ResetTabPage();

                            string displacementSuffix = displacementUnit != "" ? " (" + displacementUnit + ")" : "";
                            // Nine columns: node name, three translations, three rotations,
                            // translation magnitude and rotation magnitude, matching the eight
                            // values of each row.
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "", "", 50, FontWeights.Bold, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + displacementSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + displacementSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + displacementSuffix, "", 50, FontWeights.Regular, "");
                            string rotationSuffix = rotationUnit != "" ? " (" + rotationUnit + ")" : "";
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + rotationSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + rotationSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + rotationSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + displacementSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + rotationSuffix, "", 50, FontWeights.Regular, "");

                            // Largest translation magnitude in internal units, used to normalize
                            // segment colors and as the legend maximum.
                            m_MaxValue = double.MinValue;
                            int offset = 0;
                            for (int i = 0; i < nodeCount; i++)
                            {
                                // A node moved by (3, 4, 0) has translation magnitude 5.
                                double translation = Math.Sqrt(Math.Pow(m_Results[offset], 2) + Math.Pow(m_Results[offset + 1], 2) + Math.Pow(m_Results[offset + 2], 2));
                                if (translation > m_MaxValue)
                                    m_MaxValue = translation;
                                double rotation = Math.Sqrt(Math.Pow(m_Results[offset + 3], 2) + Math.Pow(m_Results[offset + 4], 2) + Math.Pow(m_Results[offset + 5], 2));

                                RowDataItems.Add(new RowDataItem()
                                {
                                    Item = m_AnalysisModel.Nodes[i],
                                    Name = m_AnalysisModel.Nodes[i].Name,
                                    Values = new double[]
                                    {
                                        m_Results[offset] / displacementMultiplier,
                                        m_Results[offset + 1] / displacementMultiplier,
                                        m_Results[offset + 2] / displacementMultiplier,
                                        m_Results[offset + 3] / rotationMultiplier,
                                        m_Results[offset + 4] / rotationMultiplier,
                                        m_Results[offset + 5] / rotationMultiplier,
                                        translation / displacementMultiplier,
                                        rotation / rotationMultiplier
                                    }
                                });
                                offset += 6;
                            }
                        }

                        // Written as a negated comparison so that both a zero maximum and NaN skip
                        // drawing; with no movement there is nothing to color.
                        if (!(m_MaxValue > 0))
                            break;

                        m_ColoredLines = new List<ColoredLine>();
                        List<Vector3D> startDisplacements = new List<Vector3D>();
                        List<Vector3D> endDisplacements = new List<Vector3D>();

                        foreach (Element element in m_AnalysisModel.Elements)
                        {
                            if (!element.Layer.Visible)
                                continue;

                            // The node's Index property is used as its position in the result
                            // array.
                            int index = element.Node1.Index;
                            Vector3D startDisplacement = new Vector3D(m_Results[6 * index], m_Results[6 * index + 1], m_Results[6 * index + 2]);
                            Point3D begin = element.Node1.Coor;

                            index = element.Node2.Index;
                            Vector3D endDisplacement = new Vector3D(m_Results[6 * index], m_Results[6 * index + 1], m_Results[6 * index + 2]);
                            Point3D end = element.Node2.Coor;

                            // A bend is drawn as 10 straight segments along its arc, each with its
                            // own interpolated displacement and color.
                            if (element is Bend bend)
                            {
                                // Split the bend in segments along its arc
                                int segments = 10;
                                Point3D[] points = new Point3D[segments + 1];
                                points[0] = begin;
                                Point3D current = begin;

                                // Displacements vary linearly between the two end nodes; segment k
                                // uses start + k*step.
                                Vector3D step = (endDisplacement - startDisplacement) / segments;
                                Vector3D dl1 = bend.DL1;
                                Vector3D dl2 = bend.DL2;
                                double cos = Math.Cos(bend.Angle);
                                double sin = Math.Sin(bend.Angle);
                                // Each arc point is reached by adding a tangent step at the
                                // current point and one at the next point, both scaled by ratio =
                                // tan(angle/20)/tan(angle/2) relative to the leg vectors DL1 and
                                // DL2.
                                double ratio = Math.Tan(bend.Angle / (2 * segments)) / Math.Tan(bend.Angle / 2);
                                double angle = bend.Angle;
                                // Rotates tangent directions in the plane of the legs. At angle
                                // equal to the bend angle, radial*sin + dl2*cos simplifies to dl1,
                                // and at angle 0 it is dl2, so the direction sweeps from DL1 to
                                // DL2.
                                Vector3D radial = (dl1 - dl2 * cos) / sin;
                                Vector3D next = dl1 * ratio;

                                for (int k = 0; k < segments; k++)
                                {
                                    Vector3D previous = next;
                                    if (k != segments - 1)
                                    {
                                        angle -= bend.Angle / segments;
                                        next = (radial * Math.Sin(angle) + dl2 * Math.Cos(angle)) * ratio;
                                    }
                                    else
                                        next = dl2 * ratio;

                                    current += previous + next;
                                    points[k + 1] = current;
                                }

                                for (int k = 0; k < segments; k++)
                                {
                                    Vector3D segmentStart = startDisplacement + k * step;
                                    Vector3D segmentEnd = startDisplacement + (k + 1) * step;

                                    // Colors use the true segment displacement divided by the
                                    // maximum, while the drawn offset below is multiplied by
                                    // m_Factor, so magnification never changes colors.
                                    m_ColoredLines.Add(new ColoredLine(points[k], points[k + 1],
                                        WPFUtils.GetMapColor(segmentStart.Length / m_MaxValue),
                                        WPFUtils.GetMapColor(segmentEnd.Length / m_MaxValue),
                                        segmentStart.Length, segmentEnd.Length));
                                    startDisplacements.Add(segmentStart * m_Factor);
                                    endDisplacements.Add(segmentEnd * m_Factor);
                                }
                            }
                            else
                            {
                                m_ColoredLines.Add(new ColoredLine(begin, end,
                                    WPFUtils.GetMapColor(startDisplacement.Length / m_MaxValue),
                                    WPFUtils.GetMapColor(endDisplacement.Length / m_MaxValue),
                                    startDisplacement.Length, endDisplacement.Length));
                                startDisplacements.Add(startDisplacement * m_Factor);
                                endDisplacements.Add(endDisplacement * m_Factor);
                            }
                        }

                        // The draw controller stores each segment's start and end displacement,
                        // which is what SetAnimatingFactorToColoredLines scales during animation.
                        m_DrawController.AddLines(m_ColoredLines, startDisplacements, endDisplacements, 3f);

                        string legendUnit = displacementUnit != "" ? "" + displacementUnit + "" : "";
                        m_DrawController.ShowLegend(24, 0d, m_MaxValue / displacementMultiplier, "" + legendUnit, CaseComponents[CurrentModeOrLoadCaseIndex].Title);
                    }
                    break;

                case ResultType.Forces:
                    // Once cached, forces need no redraw here: DrawOverlay paints the diagrams
                    // from m_ForceDiagrams on each repaint.
                    if (resultLoaded)
                        break;
                    {
                        int elementCount = m_AnalysisModel.Elements.Count;
                        // Twelve values per element: six for the first end, then six for the
                        // second, each as three forces followed by three moments.
                        m_Results = new double[elementCount * 12];
                        m_Solver.Solution.GetForces(m_CurrentCaseId, Loadset, ref m_Results);

                        string forceUnit = m_AnalysisModel.Units.GetUnitLabel(UNIT.Force);
                        string momentUnit = m_AnalysisModel.Units.GetUnitLabel(UNIT.Moment);
                        double forceMultiplier = m_AnalysisModel.Units.GetUnitMultiplier(UNIT.Force);
                        double momentMultiplier = m_AnalysisModel.Units.GetUnitMultiplier(UNIT.Moment);
                        resultLoaded = true;

                        ResetTabPage();
                        // Three text columns (description, node pair, end node) followed by the
                        // eight force and moment values.
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "", "", 50, FontWeights.Bold, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "", "", 50, FontWeights.Bold, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "", "", 50, FontWeights.Bold, "");
                        string forceSuffix = " (" + forceUnit + ")";
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                        string momentSuffix = " (" + momentUnit + ")";
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                        WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");

                        // Maxima start at 0, so they stay non-negative and are in display units.
                        m_MaxForce = 0;
                        m_MaxMoment = 0;

                        int offset = 0;
                        for (int i = 0; i < elementCount; i++)
                        {
                            Element element = m_AnalysisModel.Elements[i];
                            for (int end = 0; end < 2; end++)
                            {
                                double force = Math.Sqrt(Math.Pow(m_Results[offset], 2) + Math.Pow(m_Results[offset + 1], 2) + Math.Pow(m_Results[offset + 2], 2));
                                double moment = Math.Sqrt(Math.Pow(m_Results[offset + 3], 2) + Math.Pow(m_Results[offset + 4], 2) + Math.Pow(m_Results[offset + 5], 2));

                                RowDataItems.Add(new RowDataItem()
                                {
                                    Item = element,
                                    Name = element.Description,
                                    Text = element.Node1.Name + " - " + element.Node2.Name,
                                    Text2 = end == 0 ? element.Node1.Name : element.Node2.Name,
                                    Values = new double[]
                                    {
                                        m_Results[offset] / forceMultiplier,
                                        m_Results[offset + 1] / forceMultiplier,
                                        m_Results[offset + 2] / forceMultiplier,
                                        m_Results[offset + 3] / momentMultiplier,
                                        m_Results[offset + 4] / momentMultiplier,
                                        m_Results[offset + 5] / momentMultiplier,
                                        force / forceMultiplier,
                                        moment / momentMultiplier
                                    }
                                });
                                offset += 6;

                                if (force / forceMultiplier > m_MaxForce)
                                    m_MaxForce = force / forceMultiplier;
                                if (moment / momentMultiplier > m_MaxMoment)
                                    m_MaxMoment = moment / momentMultiplier;
                            }
                        }

                        // Each diagram holds, for each element end, the normalized value followed by the raw value
                        m_ForceDiagrams = new List<List<double>>();
                        List<double> fx = new List<double>();
                        m_ForceDiagrams.Add(fx);
                        List<double> fy = new List<double>();
                        m_ForceDiagrams.Add(fy);
                        List<double> fz = new List<double>();
                        m_ForceDiagrams.Add(fz);
                        List<double> mx = new List<double>();
                        m_ForceDiagrams.Add(mx);
                        List<double> my = new List<double>();
                        m_ForceDiagrams.Add(my);
                        List<double> mz = new List<double>();
                        m_ForceDiagrams.Add(mz);
                        List<double> forceResultant = new List<double>();
                        m_ForceDiagrams.Add(forceResultant);
                        List<double> momentResultant = new List<double>();
                        m_ForceDiagrams.Add(momentResultant);

                        offset = 0;
                        for (int i = 0; i < elementCount; i++)
                        {
                            for (int end = 0; end < 2; end++)
                            {
                                // The second end's value is negated. With fx = 5 at the first end
                                // and -5 at the second and a maximum of 5, both ends store 1 and
                                // plot on the same side.
                                int sign = end == 0 ? 1 : -1;

                                // Normalized by the largest resultant of its kind, so the longest
                                // ordinate is 1; the raw value in internal units follows and is
                                // what DrawOverlay prints as the label.
                                fx.Add(sign * (m_Results[offset] / forceMultiplier) / m_MaxForce);
                                fx.Add(m_Results[offset]);
                                fy.Add(sign * (m_Results[offset + 1] / forceMultiplier) / m_MaxForce);
                                fy.Add(m_Results[offset + 1]);
                                fz.Add(sign * (m_Results[offset + 2] / forceMultiplier) / m_MaxForce);
                                fz.Add(m_Results[offset + 2]);
                                mx.Add(sign * (m_Results[offset + 3] / momentMultiplier) / m_MaxMoment);
                                mx.Add(m_Results[offset + 3]);
                                my.Add(sign * (m_Results[offset + 4] / momentMultiplier) / m_MaxMoment);
                                my.Add(m_Results[offset + 4]);
                                mz.Add(sign * (m_Results[offset + 5] / momentMultiplier) / m_MaxMoment);
                                mz.Add(m_Results[offset + 5]);

                                double force = Math.Sqrt(Math.Pow(m_Results[offset], 2) + Math.Pow(m_Results[offset + 1], 2) + Math.Pow(m_Results[offset + 2], 2));
                                double moment = Math.Sqrt(Math.Pow(m_Results[offset + 3], 2) + Math.Pow(m_Results[offset + 4], 2) + Math.Pow(m_Results[offset + 5], 2));

                                // Resultants are magnitudes and are not sign-flipped.
                                forceResultant.Add(force / forceMultiplier / m_MaxForce);
                                forceResultant.Add(force);
                                momentResultant.Add(moment / momentMultiplier / m_MaxMoment);
                                momentResultant.Add(moment);

                                offset += 6;
                            }
                        }
                    }
                    break;

                case ResultType.Stresses:
                    {
                        // Prepares the color tables before elements are added to the color list
                        // below.
                        m_DrawController.DefineAllColorsAndTextures();
                        List<string> stressIds = m_Solver.Solution.GetStressIDList(m_CurrentCaseId);

                        // No selected component or no stresses for this case leaves an empty grid
                        // and no colors.
                        if (CurrentStressId == -1 || stressIds.Count == 0)
                        {
                            m_ResultPage.dataGrid.Columns.Clear();
                            RowDataItems.Clear();
                            break;
                        }

                        int elementCount = m_AnalysisModel.Elements.Count;
                        // Each component has its own unit: multipliers come from the analysis
                        // model, labels from the design model.
                        List<UNIT> stressUnits = m_Solver.Solution.GetStressUnitList(m_CurrentCaseId);
                        int stressCount = stressIds.Count;
                        double[] multipliers = new double[stressCount];
                        string[] unitLabels = new string[stressCount];

                        for (int i = 0; i < stressCount; i++)
                        {
                            multipliers[i] = m_AnalysisModel.Units.GetUnitMultiplier(stressUnits[i]);
                            unitLabels[i] = m_DesignModel.Units.GetUnitLabel(stressUnits[i]);
                        }

                        double multiplier = multipliers[CurrentStressId];
                        string unit = unitLabels[CurrentStressId];
                        string stressName = stressIds[CurrentStressId];

                        // Rows are rebuilt after a new fetch or after a colorisation toggle, which
                        // only regroups the cached values into other rows; the scene coloring
                        // below runs every time.
                        if (!resultLoaded || colorisationChanged)
                        {
                            if (!resultLoaded)
                            {
                                // Layout per element: a block of stressCount values for the first
                                // end, then one for the second. With 3 components, element 1 end 1
                                // component 2 is at (2*1+1)*3+2 = 11.
                                m_Results = new double[elementCount * 2 * stressCount];
                                m_Solver.Solution.GetAllStresses(m_CurrentCaseId, Loadset, ref m_Results);
                                resultLoaded = true;
                            }
                            else
                                colorisationChanged = false;

                            ResetTabPage();
                            WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");
                            WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");
                            // The end-node column appears only in the per-end layout; the max
                            // layout has one row per element.
                            if (!m_MaxStressColorisation)
                                WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");

                            for (int i = 0; i < stressCount; i++)
                                WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, stressIds[i] + " (" + unitLabels[i] + ")", string.Format("", i), "", 50, FontWeights.Regular, Brushes.LightGoldenrodYellow, "");

                            int offset = 0;
                            if (m_MaxStressColorisation)
                            {
                                // One row per element, with the most stressed end
                                for (int i = 0; i < elementCount; i++)
                                {
                                    Element element = m_AnalysisModel.Elements[i];
                                    // Chooses the end with the larger raw first component; a tie
                                    // picks the second end.
                                    int start = m_Results[offset] > m_Results[offset + stressCount] ? offset : offset + stressCount;
                                    double[] values = new double[stressCount];
                                    for (int j = 0; j < stressCount; j++)
                                        values[j] = m_Results[start + j] / multipliers[j];

                                    RowDataItems.Add(new RowDataItem()
                                    {
                                        Item = element,
                                        Name = element.Description,
                                        Text = element.Node1.Name + " - " + element.Node2.Name,
                                        Brush = values[0] > 1.0 ? Brushes.Red : Brushes.Black,
                                        Values = values
                                    });
                                    offset += 2 * stressCount;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < elementCount; i++)
                                {
                                    Element element = m_AnalysisModel.Elements[i];
                                    for (int end = 0; end < 2; end++)
                                    {
                                        double[] values = new double[stressCount];
                                        for (int j = 0; j < stressCount; j++)
                                            values[j] = m_Results[offset + j] / multipliers[j];

                                        RowDataItems.Add(new RowDataItem()
                                        {
                                            Item = element,
                                            Name = element.Description,
                                            Text = element.Node1.Name + " - " + element.Node2.Name,
                                            Text2 = end == 0 ? element.Node1.Name : element.Node2.Name,
                                            Brush = values[0] > 1.0 ? Brushes.Red : Brushes.Black,
                                            Values = values
                                        });
                                        offset += stressCount;
                                    }
                                }
                            }
                        }

                        // The range covers the selected component at both ends of every element,
                        // skipping elements whose two ends are both exactly zero.
                        m_MinValue = double.MaxValue;
                        m_MaxValue = double.MinValue;
                        int index = CurrentStressId;
                        for (int i = 0; i < elementCount; i++)
                        {
                            double startStress = m_Results[index];
                            double endStress = m_Results[index + stressCount];
                            if (startStress != 0 || endStress != 0)
                            {
                                double min = Math.Min(startStress, endStress);
                                double max = Math.Max(startStress, endStress);
                                if (max > m_MaxValue)
                                    m_MaxValue = max;
                                if (min < m_MinValue)
                                    m_MinValue = min;
                            }
                            index += 2 * stressCount;
                        }

                        // If every element was skipped, both bounds fall back to 0, and the check
                        // below then skips coloring.
                        if (m_MinValue == double.MaxValue)
                            m_MinValue = 0;
                        if (m_MaxValue == double.MinValue)
                            m_MaxValue = 0;

                        // Coloring needs a positive, finite maximum.
                        if (!(m_MaxValue > 0) || !(m_MaxValue < double.PositiveInfinity))
                            break;

                        double range = m_MaxValue - m_MinValue;
                        index = CurrentStressId;
                        for (int i = 0; i < elementCount; i++)
                        {
                            double startStress = m_Results[index];
                            double endStress = m_Results[index + stressCount];
                            double maxStress = Math.Max(startStress, endStress);

                            if (startStress == 0 && endStress == 0)
                            {
                                // Elements with no stress at either end are shown gray, outside
                                // the scale.
                                m_DrawController.AddElementToColorList(m_AnalysisModel.Elements[i], System.Drawing.Color.Gray);
                            }
                            else
                            {
                                // With min 20, max 120 and an end stress of 70, the ratio is 0.5.
                                // When all values are equal the range is 0 and every element takes
                                // the top color.
                                double startRatio = range != 0 ? (startStress - m_MinValue) / range : 1;
                                double endRatio = range != 0 ? (endStress - m_MinValue) / range : 1;
                                // 1 when the larger end exceeds 1, otherwise 0, giving the
                                // two-color map.
                                double overStress = maxStress > 1 ? 1 : 0;

                                // Over-stress colouring wins only for component 0; otherwise max
                                // colouring gives one color per element, and the default shades
                                // the element from its start color to its end color.
                                if (CurrentStressId == 0 && m_OverStressColorisation)
                                    m_DrawController.AddElementToColorList(m_AnalysisModel.Elements[i], WPFUtils.GetMapColor(overStress));
                                else if (m_MaxStressColorisation)
                                    m_DrawController.AddElementToColorList(m_AnalysisModel.Elements[i], WPFUtils.GetMapColor(Math.Max(startRatio, endRatio)));
                                else
                                    m_DrawController.AddElementToColorList(m_AnalysisModel.Elements[i], WPFUtils.GetMapColor(startRatio), WPFUtils.GetMapColor(endRatio));
                            }
                            index += 2 * stressCount;
                        }

                        string legendUnit = unit != "" ? "" + unit + "" : "";
                        // The two-color legend runs from 0 to the maximum; the normal legend spans
                        // min to max, both converted to display units.
                        if (m_OverStressColorisation)
                            m_DrawController.Show2ColorsLegend(24, 0d, m_MaxValue / multiplier, stressName + "" + legendUnit, CaseComponents[CurrentModeOrLoadCaseIndex].Title);
                        else
                            m_DrawController.ShowLegend(24, m_MinValue / multiplier, m_MaxValue / multiplier, stressName + "" + legendUnit, CaseComponents[CurrentModeOrLoadCaseIndex].Title);
                    }
                    break;

                case ResultType.Joints:
                    // Joint results aren't drawn in the scene, so once the rows exist nothing
                    // needs rebuilding.
                    if (resultLoaded)
                        break;
                    {
                        int elementCount = m_AnalysisModel.Elements.Count;
                        // The joint button is only enabled when the solution implements this
                        // interface, so this cast expects that to hold.
                        IJointSolution jointSolution = (IJointSolution)m_Solver.Solution;
                        List<string> stressIds = jointSolution.GetJointStressIDList(m_CurrentCaseId);
                        List<UNIT> stressUnits = jointSolution.GetJointStressUnitList(m_CurrentCaseId);
                        int stressCount = stressIds.Count;
                        double[] multipliers = new double[stressCount];
                        string[] unitLabels = new string[stressCount];

                        for (int i = 0; i < stressCount; i++)
                        {
                            multipliers[i] = m_AnalysisModel.Units.GetUnitMultiplier(stressUnits[i]);
                            unitLabels[i] = m_DesignModel.Units.GetUnitLabel(stressUnits[i]);
                        }

                        // Same per-element, per-end layout as stresses: 2*stressCount values per
                        // element.
                        m_Results = new double[elementCount * 2 * stressCount];
                        jointSolution.GetJointStresses(m_CurrentCaseId, Loadset, ref m_Results);
                        resultLoaded = true;

                        ResetTabPage();
                        WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");
                        WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");
                        for (int i = 0; i < stressCount; i++)
                            WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, stressIds[i] + " (" + unitLabels[i] + ")", string.Format("", i), "", 50, FontWeights.Regular, Brushes.LightGoldenrodYellow, "");

                        int offset = 0;
                        for (int i = 0; i < elementCount; i++)
                        {
                            Element element = m_AnalysisModel.Elements[i];
                            for (int end = 0; end < 2; end++)
                            {
                                double[] values = new double[stressCount];
                                for (int j = 0; j < stressCount; j++)
                                    values[j] = m_Results[offset + j] / multipliers[j];

                                RowDataItems.Add(new RowDataItem()
                                {
                                    Item = element,
                                    Name = end == 0 ? element.Description : "",
                                    Text = end == 0 ? element.Node1.Name : element.Node2.Name,
                                    Brush = values.Length > 0 && values[0] > 1.0 ? Brushes.Red : Brushes.Black,
                                    Values = values
                                });
                                offset += stressCount;
                            }
                        }
                    }
                    break;

                case ResultType.Anchors:
                    if (resultLoaded)
                        break;
                    {
                        int restraintCount = m_AnalysisModel.Restraints.Count;
                        IAnchorSolution anchorSolution = (IAnchorSolution)m_Solver.Solution;
                        List<string> stressIds = anchorSolution.GetAnchorStressIDList(m_CurrentCaseId);
                        List<UNIT> stressUnits = anchorSolution.GetAnchorStressUnitList(m_CurrentCaseId);
                        int stressCount = stressIds.Count;
                        double[] multipliers = new double[stressCount];
                        string[] unitLabels = new string[stressCount];

                        for (int i = 0; i < stressCount; i++)
                        {
                            multipliers[i] = m_AnalysisModel.Units.GetUnitMultiplier(stressUnits[i]);
                            unitLabels[i] = m_DesignModel.Units.GetUnitLabel(stressUnits[i]);
                        }

                        // One block of stressCount values per restraint, in the analysis model's
                        // restraint order.
                        m_Results = new double[restraintCount * stressCount];
                        anchorSolution.GetAnchorStresses(m_CurrentCaseId, Loadset, ref m_Results);
                        resultLoaded = true;

                        ResetTabPage();
                        WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");
                        WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, "", "", "", 50, FontWeights.Bold, Brushes.LightGoldenrodYellow, "");
                        for (int i = 0; i < stressCount; i++)
                            WPFUtils.AddDatagridColoredFontColumn(m_ResultPage.dataGrid, stressIds[i] + " (" + unitLabels[i] + ")", string.Format("", i), "", 50, FontWeights.Regular, Brushes.LightGoldenrodYellow, "");

                        int offset = 0;
                        for (int i = 0; i < restraintCount; i++)
                        {
                            Restraint restraint = m_AnalysisModel.Restraints[i];
                            double[] values = new double[stressCount];
                            for (int j = 0; j < stressCount; j++)
                                values[j] = m_Results[offset + j] / multipliers[j];

                            RowDataItems.Add(new RowDataItem()
                            {
                                Item = restraint,
                                Name = restraint.Description,
                                Text = restraint.Node.Name,
                                Brush = values.Length > 0 && values[0] > 1.0 ? Brushes.Red : Brushes.Black,
                                Values = values
                            });
                            offset += stressCount;
                        }
                    }
                    break;

                case ResultType.Reactions:
                    {
                        string forceUnit = m_AnalysisModel.Units.GetUnitLabel(UNIT.Force);
                        string momentUnit = m_AnalysisModel.Units.GetUnitLabel(UNIT.Moment);
                        double forceMultiplier = m_AnalysisModel.Units.GetUnitMultiplier(UNIT.Force);
                        double momentMultiplier = m_AnalysisModel.Units.GetUnitMultiplier(UNIT.Moment);

                        if (!resultLoaded)
                        {
                            // Six values per restrained node, in the order of RestrainedNodes.
                            int nodeCount = m_AnalysisModel.RestrainedNodes.Count;
                            m_Results = new double[nodeCount * 6];
                            m_Solver.Solution.GetReactions(m_CurrentCaseId, Loadset, ref m_Results);
                            resultLoaded = true;

                            ResetTabPage();
                            string forceSuffix = " (" + forceUnit + ")";
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "", "", 50, FontWeights.Bold, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                            string momentSuffix = " (" + momentUnit + ")";
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + forceSuffix, "", 50, FontWeights.Regular, "");
                            WPFUtils.AddDatagridColumn(m_ResultPage.dataGrid, "" + momentSuffix, "", 50, FontWeights.Regular, "");

                            m_MaxValue = double.MinValue;
                            int offset = 0;
                            for (int i = 0; i < nodeCount; i++)
                            {
                                double force = Math.Sqrt(Math.Pow(m_Results[offset], 2) + Math.Pow(m_Results[offset + 1], 2) + Math.Pow(m_Results[offset + 2], 2));
                                double moment = Math.Sqrt(Math.Pow(m_Results[offset + 3], 2) + Math.Pow(m_Results[offset + 4], 2) + Math.Pow(m_Results[offset + 5], 2));
                                // The scale maximum is the larger of the force and moment
                                // resultants in display units. With 500 force units and 300 moment
                                // units it is 500, so both arrow kinds share one scale.
                                double ratio = Math.Max(force / forceMultiplier, moment / momentMultiplier);
                                if (ratio > m_MaxValue)
                                    m_MaxValue = ratio;

                                RowDataItems.Add(new RowDataItem()
                                {
                                    Item = m_AnalysisModel.RestrainedNodes[i],
                                    Name = m_AnalysisModel.RestrainedNodes[i].Name,
                                    Values = new double[]
                                    {
                                        m_Results[offset] / forceMultiplier,
                                        m_Results[offset + 1] / forceMultiplier,
                                        m_Results[offset + 2] / forceMultiplier,
                                        m_Results[offset + 3] / momentMultiplier,
                                        m_Results[offset + 4] / momentMultiplier,
                                        m_Results[offset + 5] / momentMultiplier,
                                        force / forceMultiplier,
                                        moment / momentMultiplier
                                    }
                                });
                                offset += 6;
                            }
                        }

                        // A negated comparison so that zero or NaN skips placing arrows.
                        if (!(m_MaxValue > 0))
                            break;

                        // Place force arrows
                        m_ColoredArrows = new List<ColoredArrow>();
                        // The largest resultant gives an arrow of length m_Factor*m_ModelScale.
                        // With a model scale of 2, Factor 1 and maximum 500, a 250-unit force is 1
                        // unit long.
                        double forceScale = m_Factor * m_ModelScale / (m_MaxValue * forceMultiplier);
                        double momentScale = m_Factor * m_ModelScale / (m_MaxValue * momentMultiplier);

                        int position = 0;
                        for (int i = 0; i < m_AnalysisModel.RestrainedNodes.Count; i++)
                        {
                            Node node = m_AnalysisModel.RestrainedNodes[i];
                            // Nodes on hidden layers get no arrows, but position still advances so
                            // later nodes read their own values.
                            if (ModelHelper.IsNodeLayeredVisible(node, m_AnalysisModel))
                            {
                                Point3D coor = node.Coor;

                                Point3D forceTip = new Point3D(coor.X + m_Results[position] * forceScale, coor.Y + m_Results[position + 1] * forceScale, coor.Z + m_Results[position + 2] * forceScale);
                                double ratio = Math.Sqrt(Math.Pow(m_Results[position], 2) + Math.Pow(m_Results[position + 1], 2) + Math.Pow(m_Results[position + 2], 2)) / forceMultiplier / m_MaxValue;
                                // The arrow runs from the scaled tip to the node; the final flag
                                // marks the moment arrow.
                                m_ColoredArrows.Add(new ColoredArrow(forceTip, node.Coor, WPFUtils.GetMapColor(ratio), false));

                                Point3D momentTip = new Point3D(coor.X + m_Results[position + 3] * momentScale, coor.Y + m_Results[position + 4] * momentScale, coor.Z + m_Results[position + 5] * momentScale);
                                ratio = Math.Sqrt(Math.Pow(m_Results[position + 3], 2) + Math.Pow(m_Results[position + 4], 2) + Math.Pow(m_Results[position + 5], 2)) / momentMultiplier / m_MaxValue;
                                m_ColoredArrows.Add(new ColoredArrow(momentTip, node.Coor, WPFUtils.GetMapColor(ratio), true));
                            }
                            position += 6;
                        }

                        string legendUnit = forceUnit != "" ? "" + forceUnit + "" + momentUnit + "" : "";
                        // m_MaxValue is already in display units here, so it isn't divided again.
                        m_DrawController.ShowLegend(24, 0d, m_MaxValue, "" + legendUnit, CaseComponents[CurrentModeOrLoadCaseIndex].Title);
                    }
                    break;

                default:
                    break;
            }

            // Repaints so DrawOverlay can redraw force diagrams or arrows from the new state.
            m_DrawController.InvalidateScene(false);
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
        }

        /// <summary>
        /// Called for each scene repaint; draws reaction arrows or the selected force diagram,
        /// whichever the current result type uses.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            ResultType resultType = ResultType;

            if (resultType == ResultType.Reactions)
            {
                if (m_ColoredArrows != null)
                    m_DrawController.DrawColoredArrowsOverlay(m_ColoredArrows, 3f, 0.25);
                return;
            }

            if (resultType != ResultType.Forces)
                return;
            // Nothing is drawn before a forces view builds the diagrams, without an analysis
            // model, or when no force component is chosen.
            if (m_ForceDiagrams == null || m_AnalysisModel == null || m_CurrentForceId < 1)
                return;

            List<double> diagram = m_ForceDiagrams[m_CurrentForceId - 1];
            // The scene is the graphics library's Design control; its first viewport's camera
            // gives the view direction.
            devDept.Eyeshot.Design scene = (devDept.Eyeshot.Design)aScene;
            var camera = scene.Viewports[0].Camera;
            Vector3D viewNormal = new Vector3D(camera.ViewNormal.X, camera.ViewNormal.Y, camera.ViewNormal.Z);

            int index = 0;
            for (int i = 0; i < m_AnalysisModel.Elements.Count; i++)
            {
                Element element = m_AnalysisModel.Elements[i];
                if (!element.Layer.Visible)
                {
                    // Hidden elements still consume their four diagram entries, keeping the index
                    // aligned with the element order.
                    index += 4;
                    continue;
                }

                bool selected = m_SelectionController.selectedList.Contains(element);
                System.Drawing.Color color = selected ? System.Drawing.Color.Fuchsia : System.Drawing.Color.ForestGreen;

                Vector3D startOffset;
                Vector3D endOffset;
                if (element is Bend bend)
                {
                    Vector3D dl1 = new Vector3D(bend.DL1.X, bend.DL1.Y, bend.DL1.Z);
                    dl1.Normalize();
                    Vector3D dl2 = new Vector3D(bend.DL2.X, bend.DL2.Y, bend.DL2.Z);
                    dl2.Normalize();
                    // Crossing the element direction with the view normal gives an offset lying in
                    // the screen plane and perpendicular to the element, so diagrams stay visible
                    // from any angle. Bends use each leg's direction at its own end.
                    startOffset = Vector3D.CrossProduct(dl1, viewNormal) * m_ForceFactor;
                    endOffset = Vector3D.CrossProduct(dl2, viewNormal) * m_ForceFactor;
                }
                else
                {
                    Vector3D dl = new Vector3D(element.DL.X, element.DL.Y, element.DL.Z);
                    dl.Normalize();
                    startOffset = Vector3D.CrossProduct(dl, viewNormal) * m_ForceFactor;
                    endOffset = startOffset;
                }

                Point3D begin = element.Node1.Coor;
                Point3D end = element.Node2.Coor;
                // Ordinates are the normalized values times m_ForceFactor, so the largest value
                // gives an offset of length m_ForceFactor.
                Point3D beginTip = begin + startOffset * diagram[index];
                Point3D endTip = end + endOffset * diagram[index + 2];

                // Two thin ordinates at the ends and a thicker line joining their tips.
                m_DrawController.DrawMonoColorLineOverlay(begin.X, begin.Y, begin.Z, beginTip.X, beginTip.Y, beginTip.Z, color, 1f);
                m_DrawController.DrawMonoColorLineOverlay(beginTip.X, beginTip.Y, beginTip.Z, endTip.X, endTip.Y, endTip.Z, color, 2f);
                m_DrawController.DrawMonoColorLineOverlay(end.X, end.Y, end.Z, endTip.X, endTip.Y, endTip.Z, color, 1f);

                // Only selected elements are labelled, with the raw end values rounded to three
                // decimals.
                if (selected)
                {
                    m_DrawController.DrawTextOverlay(beginTip.X, beginTip.Y, beginTip.Z, Math.Round(diagram[index + 1], 3).ToString(), 10f, System.Drawing.Color.Black, 0f, 0f);
                    m_DrawController.DrawTextOverlay(endTip.X, endTip.Y, endTip.Z, Math.Round(diagram[index + 3], 3).ToString(), 10f, System.Drawing.Color.Black, 0f, 0f);
                }

                index += 4;
            }
        }

        #endregion

        #region UI Handlers
        /// <summary>
        /// Clears everything ShowResults may have added to the scene; the null check allows calls
        /// before a draw controller is set.
        /// </summary>
        public void ResetView()
        {
            if (m_DrawController == null)
                return;

            m_DrawController.InitializeLines();
            m_DrawController.UncolorList();
            m_ColoredLines = null;
            m_ColoredArrows = null;
            m_DrawController.HideLegend();
        }

        public void ResetTabPage()
        {
            m_ResultPage.dataGrid.Columns.Clear();
            RowDataItems.Clear();
            // Sort orders from the previous column set are dropped, since the new columns may
            // differ.
            CollectionViewSource.GetDefaultView(RowDataItems).SortDescriptions.Clear();
        }
        public void ResetFileTabPage()
        {
            m_ResultFilePage.ClearFiles();
        }
        /// <summary>
        /// Starts in global selection; the result type later narrows it to nodes, elements or
        /// restraints.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_SelectionController.SetSelectionType(SelectionType.Global);
        }

        /// <summary>
        /// Mirrors a grid row click into the scene: selects the matching model object, notifies
        /// plugins and centers the view on it.
        /// </summary>
        public void ResultPageRowSelection(object rowObject)
        {
            m_SelectionController.UnselectList();

            RowDataItem selectedRowData = (RowDataItem)rowObject;

            switch (ResultType)
            {
                case ResultType.Displacements:
                    m_SelectionController.AddNodeToSelection((Node)selectedRowData.Item);
                    break;
                case ResultType.Stresses:
                case ResultType.Forces:
                case ResultType.Joints:
                    m_SelectionController.AddElementToSelection((Element)selectedRowData.Item);
                    break;
                case ResultType.Anchors:
                    m_SelectionController.AddRestraintToSelection((Restraint)selectedRowData.Item);
                    break;
                // Reaction rows hold nodes, so every restraint attached to that node is selected.
                case ResultType.Reactions:
                    {
                        Node node = (Node)selectedRowData.Item;

                        foreach (Restraint restraint in m_AnalysisModel.Restraints)
                        {
                            if (ReferenceEquals(restraint.Node, node))
                            {
                                m_SelectionController.AddRestraintToSelection(restraint);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            m_SelectionController.NotifyAllPluginsFromSelectionChanged();

            m_DrawController.CenterViewToSelected(m_SelectionController.selectedList, true, false);
        }

        /// <summary>
        /// Mirrors a single scene selection into the grid by selecting and scrolling to the first
        /// row that holds the same object.
        /// </summary>
        public void SelectionChanged()
        {
            if (m_SelectionController == null)
                return;

            if (RowDataItems.Count == 0)
                return;

            if (m_SelectionController.selectedList.Count != 1)
                return;

            var selectedObject = m_SelectionController.selectedList[0];

            // In the reactions view a restraint is selected but rows hold nodes, so the lookup
            // uses the restraint's node.
            if (ResultType == ResultType.Reactions)
            {
                selectedObject = (selectedObject as Restraint).Node;
            }

            // A multi-row grid selection isn't overwritten by a scene change.
            if (m_ResultPage.dataGrid.SelectedItems.Count > 1)
                return;

            // Returns early when the selected row already shows this object, so a row click that
            // triggered this call doesn't reselect and scroll again.
            if (m_ResultPage.dataGrid.SelectedItem != null && ((RowDataItem)m_ResultPage.dataGrid.SelectedItem).Item == selectedObject)
                return;

            foreach (RowDataItem data in RowDataItems)
            {
                if (ReferenceEquals(data.Item, selectedObject))
                {
                    m_ResultPage.dataGrid.SelectedItem = data;
                    m_ResultPage.dataGrid.ScrollIntoView(data);
                    return;
                }
            }
        }

        public void Refresh()
        {
            ShowResults();
        }

        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            m_LeftUpFrame = aLeftUpFrame;
        }

        #region Animating
        /// <summary>
        /// The animation button toggles between starting and stopping the deflection animation.
        /// </summary>
        public void Animate()
        {
            m_IsAnimating = !m_IsAnimating;

            if (m_IsAnimating == false)
            {
                StopAnimatingDeflection();
                return;
            }

            StartAnimatingDeflection();
        }
        public void StartAnimatingDeflection()
        {
            // Modes always swing both ways; a load case does so only if it is marked dynamic.
            int offset = m_Solver.Solution.GetFrequencies().Count;
            if (CurrentModeOrLoadCaseIndex < offset)
                m_IsDynamicAnimation = true;
            else
            {
                LoadCase frame = m_Solver.Solution.GetLoadCases()[CurrentModeOrLoadCaseIndex - offset];
                m_IsDynamicAnimation = frame.IsDynamic;
            }
            m_AnimationPhase = 0.0;
            // Starts from full deflection, matching cos(0) = 1.
            m_DrawController.SetAnimatingFactorToColoredLines(1);
            m_DrawController.InvalidateScene(false);
            m_DrawController.StartEngineAnimation();
        }
        /// <summary>
        /// Each tick advances the phase by m_AnimationStep and scales the drawn deflection by its
        /// cosine. For a static case the absolute value is used, so the shape goes 1, 0, 1 instead
        /// of reversing through -1.
        /// </summary>
        public void AnimateDeflection()
        {
            if (ResultType != ResultType.Displacements)
                return;

            m_AnimationPhase += m_AnimationStep;
            double factor = Math.Cos(m_AnimationPhase);
            if (!m_IsDynamicAnimation)
                factor = Math.Abs(factor);
            m_DrawController.SetAnimatingFactorToColoredLines(factor);
            m_DrawController.InvalidateScene(false);
        }
        /// <summary>
        /// Stops the animation of the deflection
        /// </summary>
        public void StopAnimatingDeflection()
        {
            m_DrawController.StopEngineAnimation();
            m_AnimationPhase = 0;
            // Restores full deflection so the static view matches the legend.
            m_DrawController.SetAnimatingFactorToColoredLines(1);
            m_DrawController.InvalidateScene(false);
            m_IsAnimating = false;
        }
        #endregion

        /// <summary>
        /// The increase button doubles the diagram offset and any other sender halves it, so 1
        /// becomes 2 then 4. Only a repaint is needed, since DrawOverlay reads m_ForceFactor
        /// directly.
        /// </summary>
        public void ChangeForceFactor(object sender)
        {
            if (sender == analysisPage.IncreaseForceFactor)
                m_ForceFactor *= 2;
            else
                m_ForceFactor /= 2;
            m_DrawController.InvalidateScene(false);
        }
        #endregion
    }
}
