/*
 * Adds a quick finite element analysis button to the problems ribbon tab, enables it while the
 * current selection maps to FEA templates, and opens an FEA window for a new or an earlier
 * analysis folder. The host hands in the application, selection, draw and report controllers and
 * the project through the setter methods, and the analysis callbacks cache the current mode or
 * load case and related values. Control runs from RibbonTabChange and SelectionChanged to
 * OnLoadClick, then to OpenAnalysis, which first scans the study directory through
 * ChooseExistingAnalysis before building an FEAWindow. ShowWindow is a second entry that opens the
 * same window for a given model. Small geometry classes at the end hold ids for points, lines,
 * arcs, splines, surfaces and connections.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.IO;

using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Draw;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Media3D;
using devDept.Eyeshot.Translators;
using Obdanix.Engine3D;
using Obdanix.Reporting;
using Obdanix.Treeview;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Geometry;

namespace Obdanix.FEA
{
    public class FiniteElementAnalysis : IObdanixPlugin, IObdanixTranslatable, IObdanixRibbonObserver, IObdanixSelectionObserver, IObdanixDrawObserver, IObdanixProjectModelObserver, IObdanixAnalysisObserver, IObdanixReportingObserver, IObdanixFEAAnalyzer
    {
#region IObdanixPlugin Members

        public string Title
        {
            get { return "Finite Element Analysis"; }
        }

        public string Description
        {
            get { return "Test"; }
        }

        /// <summary>
        /// Read by nearly every method for translated texts and the plugin registry, so
        /// SetApplication must run before the ribbon methods or GetTranslated is called on null.
        /// </summary>
        private IObdanixApplication m_ObdanixApplication;
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_ObdanixApplication = aApplication;
        }

#endregion
#region IObdanixTranslatable Members

        public void TranslateAll()
        {
            // Reset the UIs inside this plugin.
            // Called when the UI language has been changed.
        }

#endregion
#region IObdanixRibbonObserver Members

        /// <summary>
        /// True only while the active tab's name equals the translated problems title;
        /// SelectionChanged skips the template lookup when it is false, so the button stays
        /// disabled on every other tab.
        /// </summary>
        private bool m_TabExists = false;

        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            // Just do nothing.
        }

        private RibbonGroup m_Group1;
        private RibbonButton m_Load;

        /// <summary>
        /// The comparison uses the translated title, so the match follows the current UI language;
        /// if this runs again for that tab, a fresh group and button replace the ones held in the
        /// fields.
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // Check if the tab to which we should add the functionality is active.
            if (aRibbonTabName == m_ObdanixApplication.GetTranslated("CONTEXT_PROBLEMS_TITLE"))
            {
                // Add a group on the ribbon.
                m_Group1 = new RibbonGroup();
                m_Group1.Header = m_ObdanixApplication.GetTranslated("QUICK_FEA");

                aTab.Items.Add(m_Group1);

                m_Load = new RibbonButton();

                m_Load.Label = m_ObdanixApplication.GetTranslated("CONTECT_LAUNCH_FEA");

                // The button stays disabled until something is selected.
                m_Load.IsEnabled = false;

                // The image comes from an embedded resource name, not from a file path.
                m_Load.LargeImageSource = WPFUtils.CreateBitmapImage("Obdanix.FEA.Images.FEA32x32.png");

                // The button is the only route into OnLoadClick shown here.
                m_Load.Click += new RoutedEventHandler(OnLoadClick);

                m_Group1.Items.Add(m_Load);
            }
        }

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
            // Just do nothing in this plugin.
        }

        public void RibbonTabChange(string aRibbonTabName)
        {
            // Recomputed on every tab change, so leaving the problems tab makes SelectionChanged
            // keep the button disabled.
            m_TabExists = (aRibbonTabName == m_ObdanixApplication.GetTranslated("CONTEXT_PROBLEMS_TITLE"));

            if (m_TabExists && m_Group1 != null)
            {
                // Move the quick FEA group behind the other groups of the tab.
                RibbonTab aRibbonTab = (RibbonTab)m_Group1.Parent;
                // Only a group sitting first is moved: items [Group1, A, B] become [A, B, Group1],
                // while a group already at any later index stays where it is.
                if (aRibbonTab.Items.IndexOf(m_Group1) == 0)
                {
                    aRibbonTab.Items.Remove(m_Group1);
                    aRibbonTab.Items.Add(m_Group1);
                }
                m_Group1.Visibility = Visibility.Visible;
            }
        }

        public void HidingPage(string aPagename)
        {
            // Just do nothing.
        }

#endregion
#region IObdanixSelectionObserver Members

        private SelectionController m_SelectionController;

        public void SetSelectionController(SelectionController aSelectionController)
        {
            // Go this object, if something chaged with the selection in the drawing view.
            m_SelectionController = aSelectionController;
        }

        public void SelectionChanged()
        {
            // m_Load stays null until AddControlsToRibbonTab has built the button, so selection
            // changes before that are ignored.
            if (m_Load == null)
                return;
            m_Load.IsEnabled = false;
            if (m_TabExists)
            {
                // The list is cached here, but OnLoadClick queries the factory again before using
                // it.
                m_SelectedElements = m_TemplateFactory.GetTemplatesBySelection(m_SelectionController);
                m_Load.IsEnabled = m_SelectedElements.Count > 0;
            }
        }

        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            // Just do nothing.
            // We only support the whole system type.
        }

#endregion
#region IObdanixDrawObserver members

        private DrawController m_DrawController;

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
        }

#endregion
#region IObdanixProjectModelObserver Members

        private ProjectModel m_ProjectModel = null;

        public void ProjectChanged(ProjectModel aNewProject)
        {
            m_ProjectModel = aNewProject;
            // The study type decides the default analysis name later chosen in OpenAnalysis.
            StudyModel currentStudy = m_ProjectModel.GetCurrentStudy();
            m_eModule = currentStudy.Type;
        }

        /// <summary>
        /// -1 means no mode or load case has been reported yet. OnLoadClick refuses to start in
        /// that state.
        /// </summary>
        private int _modeOrLoadCaseValue = -1;
        public void ModeOrLoadCaseValueChanged(int aModeOrLoadCaseValue)
        {
            _modeOrLoadCaseValue = aModeOrLoadCaseValue;
        }

        /// <summary>
        /// The stress id, result type and loadset callbacks each only overwrite their field with
        /// the latest value.
        /// </summary>
        private int _stressId = 0;
        public void StressIdChanged(int aStressId)
        {
            _stressId = aStressId;
        }

        private ResultType _resultType = ResultType.Stresses;
        public void ResultTypeChanged(ResultType aResultType)
        {
            _resultType = aResultType;
        }

        private int _loadset = 0;
        public void LoadsetChanged(int aLoadset)
        {
            _loadset = aLoadset;
        }

        #endregion
#region IObdanixReportingObserver Members

        private ReportController m_ReportController;

        public void SetReportController(ReportController aReportController)
        {
            m_ReportController = aReportController;
        }

        public void SetReportingView(Dictionary<ReportingProperty, object> aReportingPropertyList)
        {
        }

#endregion
#region FEA finite element analysis

        private void OnLoadClick(object sender, RoutedEventArgs e)
        {
            // The sentinel -1 means no mode or load case was reported, and the message reuses the
            // template-not-selected text key.
            if (_modeOrLoadCaseValue == -1)
            {
                MessageBox.Show(m_ObdanixApplication.GetTranslated("Error.FEA_TEMPLATE_NOT_SELECTED"));
                return;
            }

            // Check the selected FEA template.
            m_SelectedElements = m_TemplateFactory.GetTemplatesBySelection(m_SelectionController);
            // The button stays disabled after the click until a later SelectionChanged enables it
            // again.
            m_Load.IsEnabled = false;

            // One matching template opens directly; several let the user pick in
            // SelectTemplateWindow, where a null result means cancel; zero matches open nothing.
            if (m_SelectedElements.Count == 1)
            {
                OpenAnalysis(m_SelectedElements[0]);
            }
            else if (m_SelectedElements.Count > 0)
            {
                FEABaseTemplate selectedTemplate = new SelectTemplateWindow(m_ObdanixApplication, m_SelectedElements).ShowModal();
                if (selectedTemplate != null)
                {
                    OpenAnalysis(selectedTemplate);
                }
            }

            // The selection is cleared on every path past the sentinel check, including a
            // cancelled choice.
            m_SelectionController.UnselectList();
        }

        /// <summary>
        /// Opens the FEA interface for the given template, either for an existing analysis or for a new one.
        /// </summary>
        private void OpenAnalysis(FEABaseTemplate aTemplate)
        {
            FEABaseTemplate template;
            string defaultName, workingDirectory;
            IMechanicalSolution solution = null;

            // The name "FEA" is offered only when the module equals the enum's default value; any
            // other module gets "Analyse".
            defaultName = m_eModule == default(ObdanixModule) ? "FEA" : "Analyse";
            workingDirectory = m_ProjectModel.GetCurrentStudyDirectory();

            // ChooseExistingAnalysis returns null when the user cancels the choice of an earlier analysis, and
            // this stops the whole launch.
            template = ChooseExistingAnalysis(aTemplate, workingDirectory);
            // A null template means the user cancelled the dialog listing earlier analyses, so no
            // new analysis is offered either.
            if (template == null)
                return;

            // A non-empty analyseName is set only by ChooseExistingAnalysis on clones for folders that already
            // exist on disk. The template passed in still has its own value, so this check depends
            // on how that template was built.
            if (!string.IsNullOrEmpty(template.analyseName))
            {
                // An existing analysis was selected.
                foreach (IObdanixSolver solver in (m_ObdanixApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
                {
                    // The first solver plugin with a non-null solution wins; when none has one,
                    // solution stays null and is handed to FEAWindow as it is.
                    if (solver.Solution != null)
                    {
                        solution = solver.Solution;
                        break;
                    }
                }

                // This is the same folder ChooseExistingAnalysis found, so the window works inside
                // the earlier analysis rather than a new one.
                workingDirectory = Path.Combine(workingDirectory, template.analyseName);

                FEAWindow existingWindow = new FEAWindow(m_ObdanixApplication,
                    m_eModule,
                    solution,
                    _modeOrLoadCaseValue,
                    m_SelectionController,
                    m_DrawController,
                    m_ReportController,
                    template,
                    m_ProjectModel.GetCurrentStudy().StudyName,
                    template.analyseName,
                    workingDirectory);

                existingWindow.TranslateAll();
                existingWindow.ShowDialog();
                return;
            }

            // An empty string from the edit window is taken as cancel.
            string analyseName = new EditWindow().ShowModal(defaultName, m_ObdanixApplication.GetTranslated("ContextFEA.NEW_ANALYSE_TITLE"), "Analyse", "Context.NEW_ANALYSE_NAME", "Context.Quick_fea_notice");
            if (analyseName == "")
                return;

            // The name is checked for validity first and for an existing folder second; for
            // example "Beam1" with a folder Beam1 already in the study directory is refused, since
            // reopening goes through ChooseExistingAnalysis instead.
            if (!FileUtils.IsValidFilename(analyseName, true))
            {
                MessageBox.Show(m_ObdanixApplication.GetTranslated("Error.ANALYSE_NAME_INVALID"));
                return;
            }
            else if (Directory.Exists(Path.Combine(workingDirectory, analyseName)))
            {
                MessageBox.Show(m_ObdanixApplication.GetTranslated("Error.ANALYSE_NAME_EXISTS"));
                return;
            }

            foreach (IObdanixSolver solver in (m_ObdanixApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
            {
                if (solver.Solution != null)
                {
                    solution = solver.Solution;
                    break;
                }
            }

            workingDirectory = Path.Combine(workingDirectory, analyseName);

            // The folder is created before the window opens, so it remains even if the window is
            // closed without running anything.
            Directory.CreateDirectory(workingDirectory);

            FEAWindow feaWindow = new FEAWindow(m_ObdanixApplication, 
                m_eModule, 
                solution,
                _modeOrLoadCaseValue,
                m_SelectionController,
                m_DrawController,
                m_ReportController,
                template,
                m_ProjectModel.GetCurrentStudy().StudyName,
                analyseName,
                workingDirectory);

            feaWindow.TranslateAll();
            feaWindow.ShowDialog();
        }

        /// <summary>
        /// Returns aTemplate when no folder matches or when the dialog is confirmed without a
        /// selection, the chosen clone when one is picked, and null when the dialog is not
        /// confirmed.
        /// </summary>
        private FEABaseTemplate ChooseExistingAnalysis(FEABaseTemplate aTemplate, string aDirectory)
        {
            List<FEABaseTemplate> candidateList = new List<FEABaseTemplate>();

            string[] directories = Directory.GetDirectories(aDirectory);
            int i = 0;
            while (i < directories.Length)
            {
                string analyseDirectory = directories[i];
                string analyseName = Path.GetFileName(analyseDirectory);

                // A folder counts only if it holds a file named after the folder itself with the
                // template's fileExtension appended directly, e.g. folder Pipe1 needs Pipe1 plus
                // that extension inside it.
                if (File.Exists($@"{Path.Combine(analyseDirectory, analyseName)}{aTemplate.fileExtension}"))
                {
                    // Each candidate is a clone, so aTemplate keeps its own analyseName and
                    // workingDirectory.
                    FEABaseTemplate candidate = aTemplate.Clone();
                    candidate.workingDirectory = analyseDirectory;
                    candidate.analyseName = analyseName;

                    // The candidate's data file must match the current mode or load case and
                    // selection to be listed.
                    if (candidate.IsDataFileSimilar(_modeOrLoadCaseValue, m_SelectionController))
                    {
                        candidateList.Add(candidate);
                    }
                }

                i++;
            }

            if (candidateList.Count > 0)
            {
                SelectAnalysisWindow selectAnalysisWindow = new SelectAnalysisWindow(m_ObdanixApplication, candidateList);
                bool? dialogResult = selectAnalysisWindow.ShowDialog();
                // A true comparison already implies HasValue, so only a confirmed dialog returns a
                // template.
                if (dialogResult.HasValue && dialogResult == true)
                {
                    FEABaseTemplate selectedTemplate = selectAnalysisWindow.GetSelectedTemplate();
                    if (selectedTemplate != null)
                        return selectedTemplate;
                    return aTemplate;
                }
            
                return null;
            }

            return aTemplate;
        }
        #endregion

        #region Interface IObdanixFEAAnalyzer

        /// <summary>
        /// Lookup is delegated to the factory this plugin created for itself.
        /// </summary>
        public object GetTemplateByFileExtension(string aFileExtension)
        {
            return m_TemplateFactory.GetTemplateByFileExtension(aFileExtension);
        }

        public bool IsObjectValidForTemplate(object aFEATemplate, object aObject)
        {
            // The object is cast directly, so anything that is not an FEABaseTemplate throws
            // InvalidCastException before IsValid runs.
            return ((FEABaseTemplate)aFEATemplate).IsValid(aObject);
        }

        public Dictionary<string, string> ShowWindow(
            ObdanixModule aModule, 
            Obdanix.MetaPiping.Core.Model aModel, 
            IMechanicalSolution aSolution, 
            int aModeOrLoadCaseValue, 
            object aFEATemplate, 
            int aConfigurationIndex, 
            string aStudyName, 
            string aStudyDirectory, 
            string aAnalyzeName, 
            string aWorkingDirectory, 
            Dictionary<string, string> aOptions, 
            bool aKeepOnlyReport)
        {
            // The working directory is created on demand, unlike OpenAnalysis, which refuses a
            // name whose folder exists.
            if (!Directory.Exists(aWorkingDirectory))
            {
                Directory.CreateDirectory(aWorkingDirectory);
            }
            Obdanix.MetaPiping.Core.Model originalModel = null;
            try
            {
                // The selection controller's model is swapped to aModel so the window works on
                // that model; the finally block puts the previous model back even when the window
                // throws.
                originalModel = m_SelectionController.model;
                m_SelectionController.model = aModel;

                FEAWindow feaWindow = new FEAWindow(m_ObdanixApplication, aModule, aSolution, aModeOrLoadCaseValue, m_SelectionController, m_DrawController, m_ReportController, (FEABaseTemplate)aFEATemplate, aStudyName, aAnalyzeName, aWorkingDirectory);
                feaWindow.TranslateAll();
                // The dictionary returned by the window's ShowDialog is passed straight back to
                // the caller.
                return feaWindow.ShowDialog(aStudyDirectory, aOptions, aKeepOnlyReport);
            }
            finally
            {
                m_SelectionController.model = originalModel;
            }
        }

        #endregion
    
        #region private members

        /// <summary>
        /// Created with the plugin, so template lookups work before any setter has been called.
        /// </summary>
        private FEATemplateFactory m_TemplateFactory = new FEATemplateFactory();

        /// <summary>
        /// Filled by SelectionChanged and OnLoadClick from the factory's selection lookup.
        /// </summary>
        private List<FEABaseTemplate> m_SelectedElements;

        /// <summary>
        /// Set from the current study in ProjectChanged and passed to every FEAWindow opened
        /// through OpenAnalysis.
        /// </summary>
        private ObdanixModule m_eModule;
        #endregion
    }
    /// <summary>
    /// Pairs one surface id with the ids of its curves; a new instance has surface 0 and an empty
    /// curve list.
    /// </summary>
    public class FEAConnection
    {
        public int Surface = 0;
        public List<int> Curves = new List<int>();
    }

    /// <summary>
    /// A point keeps a reference to its owning FEAGeo, an id and a 3D coordinate that starts at the
    /// origin.
    /// </summary>
    public class FEAGeoPoint
    {
        public FEAGeo owner = null;
        public int id = 0;
        public System.Windows.Media.Media3D.Point3D coor = new System.Windows.Media.Media3D.Point3D(0, 0, 0);
    }

    /// <summary>
    /// A line refers to its two end points by id, not by object reference.
    /// </summary>
    public class FEAGeoLine
    {
        public int id = 0;
        public int point1id = 0;
        public int point2id = 0;

        public FEAGeoLine(int aId, int aPoint1Id, int aPoint2Id)
        {
            id = aId;
            point1id = aPoint1Id;
            point2id = aPoint2Id;
        }
    }

    /// <summary>
    /// Same layout as the line class: an id and two point ids.
    /// </summary>
    public class FEAGeoArc
    {
        public int id = 0;
        public int point1id = 0;
        public int point2id = 0;

        public FEAGeoArc(int aId, int aPoint1Id, int aPoint2Id)
        {
            id = aId;
            point1id = aPoint1Id;
            point2id = aPoint2Id;
        }
    }

    /// <summary>
    /// A spline stores its own id and a single point id.
    /// </summary>
    public class FEAGeoSpline
    {
        public int id = 0;
        public int pointid = 0;

        public FEAGeoSpline(int aId, int aPointId)
        {
            id = aId;
            pointid = aPointId;
        }
    }
    /// <summary>
    /// A surface holds only its id; links to curves are kept in FEAConnection.
    /// </summary>
    public class FEAGeoSurface
    {
        public int id = 0;

        public FEAGeoSurface(int aId)
        {
            id = aId;
        }
    }
}
