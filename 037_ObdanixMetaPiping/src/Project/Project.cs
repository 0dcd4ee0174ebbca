/*
 * Hosts a project and study workflow page inside a ribbon-based application and wires ribbon
 * buttons and host notifications to it. SetApplication must run first: it creates the page and the
 * view model and hands the page to every project-ribbon plugin. The host then calls
 * AddRibbonTabToRibbon and AddControlsToRibbonTab to build the repository tab, whose button clicks
 * either run study operations on the view model or add graph nodes to the page. Host notifications
 * (tab changes, project and study changes, solver results, controllers, start-up arguments) go to
 * the same view model and page. Most state-changing paths end with UpdateWorkflowPage so the page
 * shows the new state.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.Diagrams;
using Obdanix.Graph;
using Obdanix.Helper;
using System.Windows;
using Microsoft.Win32;
using Obdanix.MetaPiping.Specification;
using System.Windows.Shapes;
using Obdanix.MetaPiping.Project;

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// The host calls most of the public members through the implemented interfaces.
    /// PreviewRibbonTabChange, HidingPage, SpecificationChanged, ModelChangedByCommand,
    /// CurrentProjectDataSourceChanged and DeleteProject have empty bodies and do nothing when
    /// called.
    /// </summary>
    public class Project : IObdanixPlugin, IObdanixRibbonObserver, IObdanixTranslatable, IObdanixProjectObserver, IObdanixProjectModelObserver, IObdanixMechanicalSolutionObserver, IObdanixApplicationArgumentObserver, IObdanixSpecificationObserver, IObdanixCommandObserver
    {
        public string Title { get { return "ProjectController"; } }
        public string Description { get { return "ProjectController"; } }

        /// <summary>
        /// Set by SetApplication, and almost every other member uses it. It is cast with "as" to
        /// host interfaces (plugin registry, ribbon, page observable) at each use, so a host that
        /// lacks one of them gives a null and a NullReferenceException at that call.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Created only once, because SetApplication checks for null. A later SetApplication call
        /// reuses the same page but initialises it again with the new view model.
        /// </summary>
        private ProjectWorkflowPage m_WorkflowPage;
        /// <summary>
        /// Replaced on every SetApplication call, so any state held by a previous view model is
        /// dropped.
        /// </summary>
        private ProjectViewModel _ViewModel;
        /// <summary>
        /// This ribbon group and the buttons below are created only in AddControlsToRibbonTab.
        /// TranslateAll and ProjectChanged use them without null checks, so the repository tab must
        /// be built before either of them runs.
        /// </summary>
        private RibbonGroup m_RepositoryGroup;
        private RibbonGroup scriptGroup;
        private RibbonGroup m_SolverGroup;
        private RibbonGroup _SolutionAnalysisGroup;
        private RibbonGroup reportWriterGroup;
        private RibbonGroup _AnalysesGroup;
        private RibbonButton _ImportProjectButton;
        private RibbonButton _InstantiateButton;
        private RibbonButton excludeButton;
        private RibbonButton autoSolveButton;
        private RibbonButton writeButton;
        private RibbonButton _IncludeButton;
        private RibbonButton specificationButton;
        private RibbonButton _SolveButton;
        private RibbonButton defineTemplateButton;
        private RibbonButton _CreateProjectButton;
        private RibbonButton m_CompleteButton;
        private RibbonButton _WeightBalanceButton;
        /// <summary>
        /// Holds the translated repository tab name set in AddRibbonTabToRibbon.
        /// AddControlsToRibbonTab matches against it, so a call made before AddRibbonTabToRibbon
        /// compares against null and matches no real tab name.
        /// </summary>
        private string _RepositoryTabName;
        /// <summary>
        /// Holds the tab that was selected before the current one. It starts as null, which differs
        /// from "Active Tools", so the first visit to the repository page re-initialises the
        /// current study.
        /// </summary>
        private string m_LastTabName;

        /// <summary>
        /// The shared refresh step called after each action that changes studies or projects. It
        /// always passes false to Update.
        /// </summary>
        private void UpdateWorkflowPage()
        {
            m_WorkflowPage.Update(false);
        }

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;

            // Every plugin that supports the project-ribbon interface is collected here, but each
            // one receives the page only after InitializeComponents below, so plugins are given a
            // page that is already initialised.
            var ribbonPlugins = (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>();

            if (m_WorkflowPage == null)
                m_WorkflowPage = new ProjectWorkflowPage();

            // The view model must exist before InitializeComponents, because the page is
            // initialised with it.
            _ViewModel = new ProjectViewModel(m_Application);

            m_WorkflowPage.InitializeComponents(m_Application, _ViewModel);
            foreach (IObdanixProjectRibbonPlugable plugin in ribbonPlugins)
            {
                plugin.SetProjectWorkflowPage(m_WorkflowPage);
            }
        }
        public void AddRibbonTabToRibbon(System.Windows.Controls.Ribbon.Ribbon aRibbon)
        {
            (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_Application.GetTranslated("Active Tools"), "");

            // The result of the first GetOrCreateRibbonTab call is ignored; that call only makes
            // sure the "Active Tools" tab exists before the repository tab is created.
            _RepositoryTabName = m_Application.GetTranslated("Repository");
            RibbonTab fRibbonTab = (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(_RepositoryTabName, "");

            // The repository tab is hidden but still made the selected tab just below, and the
            // workflow page is then shown for it under the page name "Repository".
            fRibbonTab.Visibility = System.Windows.Visibility.Hidden;

            aRibbon.SelectedItem = fRibbonTab;

            (m_Application as IObdanixPageObservable).ShowPage(m_WorkflowPage, "Repository");
        }
        /// <summary>
        /// Builds the repository tab's groups. The insert positions set the order: Repository goes
        /// to 0 and Designer Script to 1. Solver goes to 2, and Solution Analysis is then also
        /// inserted at 2, which moves Solver to 3. On an empty tab the order is therefore
        /// Repository, Designer Script, Solution Analysis, Solver, then Report Writer and any
        /// plugin groups appended at the end. Items already on the tab end up after the first four
        /// groups but before the appended ones.
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // Only the repository tab is filled; for any other tab name this method does nothing.
            if (aRibbonTabName == _RepositoryTabName)
            {
                m_RepositoryGroup = new RibbonGroup();
                m_RepositoryGroup.Header = "Repository";
                aTab.Items.Insert(0, m_RepositoryGroup);

                _ImportProjectButton = new RibbonButton();
                _ImportProjectButton.Label = "Import Project";
                // Enabled from CanUseModule for ProjectRepository. This is checked once, when the
                // tab is built, and nothing in this class checks it again.
                _ImportProjectButton.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/project.png");
                // A click adds an empty study of the ProjectRepository module type.
                _ImportProjectButton.Click += AddRepositoryStudy_Click;
                _ImportProjectButton.IsEnabled = m_Application.CanUseModule(ObdanixModule.ProjectRepository);

                m_RepositoryGroup.Items.Add(_ImportProjectButton);

                _InstantiateButton = new RibbonButton();
                _InstantiateButton.Label = "Instantiate";
                _InstantiateButton.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/instantiate.png");
                // A click adds an empty study of the Python module type; apart from the module,
                // the path is the same as the import button's.
                _InstantiateButton.Click += AddPythonStudy_Click;
                _InstantiateButton.IsEnabled = m_Application.CanUseModule(ObdanixModule.Python);

                m_RepositoryGroup.Items.Add(_InstantiateButton);

                // UriSource must be set between BeginInit and EndInit; the image loads from the
                // relative pack URI when EndInit is called.
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/duplicate.png", UriKind.Relative);
                bitmap.EndInit();
                excludeButton = new RibbonButton();
                excludeButton.Label = "Exclude";
                excludeButton.LargeImageSource = bitmap;
                // A click duplicates the current study and refreshes the page.
                excludeButton.Click += DuplicateStudy_Click;

                m_RepositoryGroup.Items.Add(excludeButton);

                BitmapImage request = new BitmapImage();
                request.BeginInit();
                request.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/request.png", UriKind.Relative);
                request.EndInit();
                autoSolveButton = new RibbonButton();
                autoSolveButton.Label = "Auto Solve";
                autoSolveButton.LargeImageSource = request;
                // A click deletes the current study after confirmation, but only when more than
                // one study exists.
                autoSolveButton.Click += DeleteStudy_Click;

                m_RepositoryGroup.Items.Add(autoSolveButton);

                BitmapImage writebitmap = new BitmapImage();
                writebitmap.BeginInit();
                writebitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/rename.png", UriKind.Relative);
                writebitmap.EndInit();
                writeButton = new RibbonButton();
                writeButton.Label = "Write";
                writeButton.LargeImageSource = writebitmap;
                // A click opens the rename dialog for the current study.
                writeButton.Click += RenameStudy_Click;

                m_RepositoryGroup.Items.Add(writeButton);

                // The registry is queried again for each group instead of reusing the list from
                // SetApplication. If the result is not an IEnumerable of the plugin type, the "as"
                // cast yields null and the foreach throws.
                foreach (IObdanixProjectRibbonPlugable p in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(m_RepositoryGroup);
                }

                scriptGroup = new RibbonGroup();
                scriptGroup.Header = "Designer Script";
                scriptGroup.Tag = "Designer Script Group";
                aTab.Items.Insert(1, scriptGroup);

                BitmapImage Includebitmap = new BitmapImage();
                Includebitmap.BeginInit();
                Includebitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/Data.png", UriKind.Relative);
                Includebitmap.EndInit();
                _IncludeButton = new RibbonButton();
                _IncludeButton.Label = "Include";
                _IncludeButton.LargeImageSource = Includebitmap;
                // A click adds a FILE node to the graph.
                _IncludeButton.Click += AddFileNode_Click;
                scriptGroup.Items.Add(_IncludeButton);

                defineTemplateButton = new RibbonButton();
                defineTemplateButton.Label = "Define Language Template";
                defineTemplateButton.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/newProject.png");
                // A click adds a LINK node to the graph.
                defineTemplateButton.Click += new RoutedEventHandler(AddLinkNode_Click);
                scriptGroup.Items.Add(defineTemplateButton);

                _CreateProjectButton = new RibbonButton();
                _CreateProjectButton.Label = "Create Project";
                _CreateProjectButton.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/newProject.png");
                // A click adds a STRUCTURESLINK node. ProjectChanged later shows this button only
                // for ProjectRepository studies.
                _CreateProjectButton.Click += AddStructuresLinkNode_Click;
                scriptGroup.Items.Add(_CreateProjectButton);

                foreach (IObdanixProjectRibbonPlugable p in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(scriptGroup);
                }

                m_SolverGroup = new System.Windows.Controls.Ribbon.RibbonGroup();
                m_SolverGroup.Header = "Solver";

                aTab.Items.Insert(2, m_SolverGroup);

                BitmapImage solveEnablebitmap = new BitmapImage();
                solveEnablebitmap.BeginInit();
                solveEnablebitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/solve.png", UriKind.Relative);
                solveEnablebitmap.EndInit();
                _SolveButton = new RibbonButton();
                _SolveButton.Label = "Solve";
                _SolveButton.LargeImageSource = solveEnablebitmap;
                // A click adds a COMMENT node to the graph.
                _SolveButton.Click += AddCommentNode_Click;
                m_SolverGroup.Items.Add(_SolveButton);

                _SolutionAnalysisGroup = new System.Windows.Controls.Ribbon.RibbonGroup();
                _SolutionAnalysisGroup.Header = "Solution Analysis";
                // Insertion at index 2 places this group ahead of Solver, which was inserted at
                // the same index just above.
                aTab.Items.Insert(2, _SolutionAnalysisGroup);

                BitmapImage specificationbitmap = new BitmapImage();
                specificationbitmap.BeginInit();
                specificationbitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/specification.png", UriKind.Relative);
                specificationbitmap.EndInit();
                specificationButton = new RibbonButton();
                specificationButton.Label = "Specification";
                specificationButton.LargeImageSource = specificationbitmap;
                // A click adds a PY node to the graph.
                specificationButton.Click += AddPyNode_Click;

                _SolutionAnalysisGroup.Items.Add(specificationButton);
                foreach (IObdanixProjectRibbonPlugable p in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(_SolutionAnalysisGroup);
                }

                reportWriterGroup = new RibbonGroup();
                reportWriterGroup.Header = "Report Writer";
                reportWriterGroup.Tag = "Report Writer Group";
                // Appended rather than inserted, so it follows any groups that were already on the
                // tab.
                aTab.Items.Add(reportWriterGroup);

                m_CompleteButton = new RibbonButton();
                m_CompleteButton.Label = "Complete";
                m_CompleteButton.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/Data.png");
                // A click asks for a .met file path and exports to it.
                m_CompleteButton.Click += ExportMetal_Click;

                reportWriterGroup.Items.Add(m_CompleteButton);

                foreach (IObdanixProjectRibbonPlugable p in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(reportWriterGroup);
                }

                _AnalysesGroup = new RibbonGroup();
                _AnalysesGroup.Header = "Analyses";

                BitmapImage Weightbitmap = new BitmapImage();
                Weightbitmap.BeginInit();
                Weightbitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/Weight.png", UriKind.Relative);
                Weightbitmap.EndInit();
                _WeightBalanceButton = new RibbonButton();
                _WeightBalanceButton.Label = "Weight & Balance";
                _WeightBalanceButton.LargeImageSource = Weightbitmap;
                // WeightAndBalance_Click has an empty body, so clicking this button does nothing.
                _WeightBalanceButton.Click += WeightAndBalance_Click;

                _AnalysesGroup.Items.Add(_WeightBalanceButton);

                foreach (IObdanixProjectRibbonPlugable p in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(_AnalysesGroup);
                }

                // Each plugin may return extra groups, and null means it has none. Every plugin,
                // including the one that created a group, is then asked to add controls to that
                // group. For example, two plugins that each return one group append two groups and
                // cause four AddRibbonControlToGroup calls.
                foreach (IObdanixProjectRibbonPlugable plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    List<RibbonGroup> fRibbonGroup = plugin.CreateRibbonGroups();

                    if (fRibbonGroup != null)
                    {
                        foreach (RibbonGroup f in fRibbonGroup)
                        {
                            aTab.Items.Add(f);

                            foreach (IObdanixProjectRibbonPlugable p in  (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                            {
                                p.AddRibbonControlToGroup(f);
                            }
                        }
                    }
                }
            }
        }
        public void PreviewRibbonTabChange(string aRibbonTabName)
        {

        }
        public void RibbonTabChange(string aRibbonTabName)
        {
            // Asks the host which page was last shown on the newly selected tab. Only a tab whose
            // last page is "Repository" triggers the steps below; for any other tab, only
            // m_LastTabName is updated.
            if ((m_Application as IObdanixPageObservable).GetLasPageNameByTabName(aRibbonTabName) == "Repository")
            {
                (m_Application as IObdanixPageObservable).ShowPage(m_WorkflowPage, "Repository");

                (m_Application as IObdanixRibbonObservable).ChangeVisibilityOfAllRibbonAfterName(aRibbonTabName, Visibility.Hidden);

                // Refreshes the conception graph node on the page before the study is
                // re-initialised.
                ShowStudyPreview();

                // m_LastTabName still holds the previously selected tab at this point, because
                // it is updated only after this check. The current study is re-initialised unless
                // the user came from the tab whose name is exactly "Active Tools".
                if (m_LastTabName != "Active Tools")
                {
                    ModelHelper.InitializeCurrentStudy();

                    // Runs after InitializeCurrentStudy, so whatever CallProjectChanged triggers
                    // sees the re-initialised study.
                    _ViewModel.CallProjectChanged();
                }
            }

            // Updated on every tab change, not only for the repository tab, so the "Active Tools"
            // check above always sees the tab selected just before.
            m_LastTabName = aRibbonTabName;
        }
        public void HidingPage(string aPagename)
        { }
        private void ShowRepositoryPage_Click(object sender, RoutedEventArgs e)
        {
            (m_Application as IObdanixPageObservable).ShowPage(this.m_WorkflowPage, "Repository");
        }
        private void WeightAndBalance_Click(object sender, RoutedEventArgs e)
        {
        }
        private void AddRepositoryStudy_Click(object sender, RoutedEventArgs e)
        {
            // AskNewStudyName returns an empty string for cancel, an existing name or empty input,
            // so an empty result means nothing is added.
            string proposedStudyName = AskNewStudyName();

            if (proposedStudyName != "")
            {
                // The name must pass IsValidFilename. If it fails, a message is shown and no study
                // is added.
                if (!FileUtils.IsValidFilename(proposedStudyName, false, true))
                {
                    MessageBox.Show("The Study Name contains invalid characters");
                    return;
                }

                // The viewport is reset before GraphCenter is read, so the new study is placed at
                // the centre of the reset view.
                m_WorkflowPage.ResetGraphZoomAndViewport();

                _ViewModel.AddEmptyStudy(m_WorkflowPage.GraphCenter, ObdanixModule.ProjectRepository, proposedStudyName);

                UpdateWorkflowPage();
            }
        }
        private void AddPythonStudy_Click(object sender, RoutedEventArgs e)
        {
            string proposedProjectName = AskNewStudyName();

            if (proposedProjectName != "")
            {
                if (!FileUtils.IsValidFilename(proposedProjectName, false, true))
                {
                    MessageBox.Show("The Study Name contains invalid characters");
                    return;
                }

                m_WorkflowPage.ResetGraphZoomAndViewport();

                // Same steps as AddRepositoryStudy_Click except for the Python module type.
                _ViewModel.AddEmptyStudy(m_WorkflowPage.GraphCenter, ObdanixModule.Python, proposedProjectName);

                UpdateWorkflowPage();
            }
        }
        private string AskNewStudyName()
        {
            int studyCount = this._ViewModel.GetStudies().Count;
            // Suggests the next number after the current study count; for example, 3 studies give
            // "Study 4". GetValidStudyName may still change that text before it is shown.
            string uniqueName = _ViewModel.GetValidStudyName("Study " + (studyCount + 1), false);

            EditWindow studydialog = new EditWindow();
            string proposedStudyName = studydialog.ShowModal("Add Study", "Enter Study Name", uniqueName, ObdanixGraphRsc.IconPath64, ObdanixGraphRsc.IconName64);

            if (proposedStudyName != "")
            {
                // The dialog result is compared with "CANCEL" after ToUpper, so any casing of that
                // word counts as a cancel.
                if (proposedStudyName.ToUpper() == "CANCEL")
                {
                    MessageBox.Show("The Study was not added");
                    return "";
                }

                // For an existing name the message is shown, and control then falls through to the
                // empty return below.
                if (_ViewModel.StudyNameExists(proposedStudyName))
                {
                    MessageBox.Show("The Study Name already exists");
                }
                else
                {
                    // An accepted name goes through GetValidStudyName again before it is returned,
                    // so the caller may get a changed version of the typed text.
                    return _ViewModel.GetValidStudyName(proposedStudyName, false);
                }
            }

            return "";
        }
        private void DuplicateStudy_Click(object sender, RoutedEventArgs e)
        {
            _ViewModel.DuplicateCurrentStudy();
            UpdateWorkflowPage();
        }
        private void DeleteStudy_Click(object sender, RoutedEventArgs e)
        {
            // With one study or none, the click does nothing and shows no message, so this path
            // always leaves at least one study.
            if ((_ViewModel.GetStudies()).Count > 1)
            {
                // Any answer other than Yes, including closing the box, leaves the study in place.
                if (MessageBox.Show("Do you really want to delete the current Study?", "Delete Study?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                _ViewModel.DeleteCurrentStudy();

                UpdateWorkflowPage();
            }
        }
        private void RenameStudy_Click(object sender, RoutedEventArgs e)
        {
            EditWindow studydialog = new EditWindow();
            // The dialog opens with the current study name filled in.
            string proposedStudyName = studydialog.ShowModal("Add Study", "Enter new Study Name", _ViewModel.GetCurrentStudyName(), ObdanixGraphRsc.IconPath64, ObdanixGraphRsc.IconName64);

            // A cancel is checked before the empty check, and it is the only path that returns
            // without refreshing the page.
            if (proposedStudyName.ToUpper() == "CANCEL")
            {
                MessageBox.Show("The Study was not renamed");
                return;
            }

            if (proposedStudyName != "")
            {
                if (!FileUtils.IsValidFilename(proposedStudyName, false, true))
                {
                    MessageBox.Show("The new Study Name contains invalid characters");
                }
                else if (_ViewModel.GetCurrentStudyName() != proposedStudyName)
                {
                    // Reached only when the new name differs from the current one; an unchanged
                    // name causes no rename and no message.
                    if (_ViewModel.StudyNameExists(proposedStudyName))
                    {
                        MessageBox.Show("The Study Name already exists");
                    }
                    else
                    {
                        _ViewModel.RenameCurrentStudy(proposedStudyName);
                    }
                }
            }

            // Runs after invalid, duplicate, unchanged and empty names as well as after a
            // successful rename.
            UpdateWorkflowPage();
        }
        private void AddPyNode_Click(object sender, RoutedEventArgs e)
        {
            // All node buttons add at the fixed position (100, 100), so repeated clicks place new
            // nodes at the same coordinates.
            m_WorkflowPage.AddGraphNode(NodeCode.PY, 100, 100);
        }
        private void AddFileNode_Click(object sender, RoutedEventArgs e)
        {
            m_WorkflowPage.AddGraphNode(NodeCode.FILE, 100, 100);
        }
        private void AddLinkNode_Click(object sender, RoutedEventArgs e)
        {
            m_WorkflowPage.AddGraphNode(NodeCode.LINK, 100, 100);
        }
        private void AddStructuresLinkNode_Click(object sender, RoutedEventArgs e)
        {
            m_WorkflowPage.AddGraphNode(NodeCode.STRUCTURESLINK, 100, 100);
        }
        private void AddCommentNode_Click(object sender, RoutedEventArgs e)
        {
            m_WorkflowPage.AddGraphNode(NodeCode.COMMENT, 100, 100);
        }
        private void ExportMetal_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The default file name is built as "<project> Output <study>"; for example, project
            // "Plant" and study "Study 1" give "Plant Output Study 1".
            saveFileDialog.FileName = _ViewModel.GetCurrentProjectName() + " " + "Output " + _ViewModel.GetCurrentStudyName();
            saveFileDialog.Filter = "MET files (.met)|*.met" + "|All Files (*.*)|*.*";
            // Set initial directory 
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // Show save file dialog box
            Nullable<bool> result = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; false and null both skip the export.
            if (result == true) // write the file
            {
                List<string> activeSolutionShells = new List<string>();
                _ViewModel.ExportMetal(saveFileDialog.FileName, activeSolutionShells);
            }
        }
        
        /// <summary>
        /// Sets host-translated text on some of the ribbon controls. The define-template,
        /// create-project and complete buttons and the report-writer group keep their build-time
        /// text.
        /// </summary>
        public void TranslateAll()
        {
            m_RepositoryGroup.Header = m_Application.GetTranslated("Repository");
            _ImportProjectButton.Label = m_Application.GetTranslated("Open");
            autoSolveButton.Label = m_Application.GetTranslated("Delete Study?");
            writeButton.Label = m_Application.GetTranslated("Write");
            excludeButton.Label = m_Application.GetTranslated("Exclude");
            _InstantiateButton.Label = m_Application.GetTranslated("Instantiate");
            m_SolverGroup.Header = m_Application.GetTranslated("Solver");
            scriptGroup.Header = m_Application.GetTranslated("Model Development");
            _IncludeButton.Label = m_Application.GetTranslated("Include");
            _SolveButton.Label = m_Application.GetTranslated("Solve");

            _SolutionAnalysisGroup.Header = m_Application.GetTranslated("Solution Analysis");
            specificationButton.Label = m_Application.GetTranslated("Specification");

            _AnalysesGroup.Header = "" + m_Application.GetTranslated("Analyses") + "";
            _WeightBalanceButton.Label = m_Application.GetTranslated("Weight & Balance");
        }
        public void CurrentProjectDataSourceChanged(string NewDataSourceDirectory) { }
        public void CurrentProjectChange(string NewProjectDirectory)
        {
            // Opens the project in the view model first, so the refresh below shows the new
            // project.
            _ViewModel.OpenProject(NewProjectDirectory);
            UpdateWorkflowPage();
        }
        public void CurrentStudyChange(string NewStudyName)
        {
            // Changes the current study in the view model, then refreshes the page.
            _ViewModel.SetCurrentStudy(NewStudyName);
            UpdateWorkflowPage();
        }

        public string GetStudyDirectory(string aStudyName)
        {
            return _ViewModel.GetCurrentStudyDirectory();
        }

        public void CreateNewProject(string NewProjectDirectory, string aDefaultStudyDirectory, string aDefaultStudyName, ObdanixModule aModule)
        {
            // Resets the viewport before GraphCenter is read, as when adding a study, so the
            // default study is placed at the centre of the reset view.
            m_WorkflowPage.ResetGraphZoomAndViewport();

            _ViewModel.CreateNewProject(NewProjectDirectory, m_WorkflowPage.GraphCenter, aDefaultStudyDirectory, aDefaultStudyName, aModule);

            UpdateWorkflowPage();
        }
        public void DeleteProject(string ProjectDirectory) { }

        public void ExportProject(string aProjectDirectory)
        {
            // Passes the directory straight to the workflow page; the page is not refreshed here.
            m_WorkflowPage.ExportProject(aProjectDirectory);
        }

        public void ImportProject(string aFolderDirectory)
        {
            // After the import the page is refreshed and the window title is set to an empty
            // string.
            m_WorkflowPage.ImportProject(aFolderDirectory); 
            UpdateWorkflowPage();
            m_Application.SetWindowTitle("");
        }

        /// <summary>
        /// Also called from RibbonTabChange each time the repository page is shown again.
        /// </summary>
        public void ShowStudyPreview()
        {
            m_WorkflowPage.UpdateconceptionGraphNode();
        }
        public void ProjectChanged(ProjectModel aNewProject)
        {
            // The aNewProject parameter is not read; the study type comes from the view model's
            // current study.
            var studyType = _ViewModel.GetCurrentStudy().Type;
            // Collapsed takes no layout space, so for non-repository studies the ribbon closes the
            // gap the Create Project button leaves.
            _CreateProjectButton.Visibility = (studyType == ObdanixModule.ProjectRepository) ? Visibility.Visible : Visibility.Collapsed;
            m_WorkflowPage.UpdateconceptionGraphNode();
            m_WorkflowPage.ResizeStudiesTabControl();
        }


        public void MechanicalSolutionChanged(IMechanicalSolution solution, SolutionState aState)
        {
            // Only the solution state goes to the page.
            m_WorkflowPage.SolverResultsChanged(aState);
        }

        /// <summary>
        /// this is called when the application is launched with a project file as argument
        /// </summary>
        /// <param name="aArgs"></param>
        public void ApplicationStartedWithArgument(string[] aArgs)
        {
            string projectArg = null;

            // 0 entry must be the directory of the software
            if (aArgs.Length > 1)
            {
                // Only index 1 is used; arguments after it are ignored. For example, { "app.exe",
                // "plant.project" } gives the extension ".project".
                projectArg = aArgs[1];
                string extension = System.IO.Path.GetExtension(projectArg);

                // The extension is compared with ==, which is case-sensitive, so ".PROJECT" is not
                // accepted.
                if (extension == Constants.MPC_OBDANIX_PROJECT_FORMAT_V_100_EXTENSION || extension == ".project")
                {
                    try
                    {
                        // CASE-1: keep project and study with the right names, but empty the elements 
                        foreach (StudyModel s in this._ViewModel.GetProjectModel().ProjectStudies)
                        {
                            // Every study in the current project model is cleared before the
                            // import. If the import then fails, the studies stay cleared.
                            s.ClearElements();
                        }
                        ImportProject(projectArg);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from clearing or importing is caught here, shown with its
                        // message and stack trace, and not rethrown.
                        MessageBox.Show("Error- " + ex.Message + ".\n" + ex.StackTrace);
                    }
                }
            }
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            // Passes the controller to the page, so SetApplication must have created the page
            // before this call.
            m_WorkflowPage.SetSpecificationController(aSpecController);
        }
        public void SpecificationChanged()
        {
        }

        public void SetCommandController(CommandController aCommandController)
        {
            // Passes the controller to the page, which must already exist, as with the
            // specification controller.
            m_WorkflowPage.SetCommandController(aCommandController);
        }
        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
        }

        /// <summary>
        /// this handler receives confirmation that the distant study model has been 
        /// built and is now available for inspection and synchronization 
        /// </summary>
        /// <param name="aProjectName"></param>
        /// <param name="aDistantStudyDirectory"></param>
        public void DistantStudyCreated(string aProjectName, string aDistantStudyDirectory)
        {
            // Passes the notice to the workflow page without refreshing it here.
            m_WorkflowPage.DistantStudyCreated(aProjectName, aDistantStudyDirectory);
        }


    }
}
