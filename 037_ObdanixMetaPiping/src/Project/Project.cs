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
    /// Plugin that owns the Repository ribbon tab and the project workflow page. It turns ribbon
    /// clicks into study and graph-node operations, and passes project, solver, specification and
    /// command notifications on to the page.
    /// </summary>
    public class Project : IObdanixPlugin, IObdanixRibbonObserver, IObdanixTranslatable, IObdanixProjectObserver, IObdanixProjectModelObserver, IObdanixMechanicalSolutionObserver, IObdanixApplicationArgumentObserver, IObdanixSpecificationObserver, IObdanixCommandObserver
    {
        public string Title { get { return "ProjectController"; } }
        public string Description { get { return "ProjectController"; } }

        private IObdanixApplication m_CodeWrapper;
        private ProjectWorkflowPage m_CollectionWrapper;
        private ProjectViewModel _PredicateWrapper;
        private RibbonGroup m_RegWrapper;
        private RibbonGroup observerWrapper;
        private RibbonGroup m_ConsumerWrapper;
        private RibbonGroup _ErrorWrapper;
        private RibbonGroup proccesorWrapper;
        private RibbonGroup _ProxyWrapper;
        private RibbonButton _AttrWrapper;
        private RibbonButton _ParamWrapper;
        private RibbonButton testWrapper;
        private RibbonButton requestWrapper;
        private RibbonButton composerWrapper;
        private RibbonButton _MappingWrapper;
        private RibbonButton specificationWrapper;
        private RibbonButton _SingletonWrapper;
        private RibbonButton templateWrapper;
        private RibbonButton _RecordWrapper;
        private RibbonButton m_WorkerWrapper;
        private RibbonButton _TagWrapper;
        private string _RepositoryWrapper;
        private string m_MerchantWrapper;

        /// <summary>
        /// Refreshes the workflow page after every change to the project or study model so the
        /// graph matches the view model. The false argument is passed on to the page unchanged.
        /// </summary>
        private void OrderCandidate()
        {
            m_CollectionWrapper.Update(false);
        }

        /// <summary>
        /// The page is created only once and then reused, but the view model is rebuilt on every
        /// call. The page is re-initialised with the new view model before the project-ribbon
        /// plugins are handed the page, so they never see a page bound to an old view model.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_CodeWrapper = application;

            var q = (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>();

            if (m_CollectionWrapper == null)
                m_CollectionWrapper = new ProjectWorkflowPage();

            _PredicateWrapper = new ProjectViewModel(m_CodeWrapper);

            m_CollectionWrapper.InitializeComponents(m_CodeWrapper, _PredicateWrapper);
            foreach (IObdanixProjectRibbonPlugable fScriptFile in q)
            {
                fScriptFile.SetProjectWorkflowPage(m_CollectionWrapper);
            }
        }
        /// <summary>
        /// The "Active Tools" tab is requested before the Repository tab so that it comes first.
        /// The Repository tab is hidden but still selected, and the workflow page is shown as soon
        /// as the ribbon is built.
        /// </summary>
        public void AddRibbonTabToRibbon(System.Windows.Controls.Ribbon.Ribbon aRibbon)
        {
            (m_CodeWrapper as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_CodeWrapper.GetTranslated("Active Tools"), "");

            // The translated name is stored here. AddControlsToRibbonTab compares incoming tab
            // names against it, so it must be set before the host asks for controls.
            _RepositoryWrapper = m_CodeWrapper.GetTranslated("Repository");
            RibbonTab fRibbonTab = (m_CodeWrapper as IObdanixRibbonObservable).GetOrCreateRibbonTab(_RepositoryWrapper, "");

            fRibbonTab.Visibility = System.Windows.Visibility.Hidden;

            aRibbon.SelectedItem = fRibbonTab;

            (m_CodeWrapper as IObdanixPageObservable).ShowPage(m_CollectionWrapper, "Repository");
        }
        /// <summary>
        /// Controls are built only for the Repository tab. TranslateAll dereferences the fields
        /// assigned here, so it relies on this having run first.
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            if (aRibbonTabName == _RepositoryWrapper)
            {
                m_RegWrapper = new RibbonGroup();
                m_RegWrapper.Header = "Repository";
                // Groups are inserted by index. Solver goes in at 2, and Solution Analysis is
                // later also inserted at 2, which pushes Solver to 3. Report Writer is appended
                // after them.
                aTab.Items.Insert(0, m_RegWrapper);

                _AttrWrapper = new RibbonButton();
                _AttrWrapper.Label = "Import Project";
                _AttrWrapper.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/project.png");
                _AttrWrapper.Click += ExcludeCandidate;
                _AttrWrapper.IsEnabled = m_CodeWrapper.CanUseModule(ObdanixModule.ProjectRepository);

                m_RegWrapper.Items.Add(_AttrWrapper);

                _ParamWrapper = new RibbonButton();
                _ParamWrapper.Label = "Instantiate";
                _ParamWrapper.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/instantiate.png");
                _ParamWrapper.Click += InstantiateCandidate;
                _ParamWrapper.IsEnabled = m_CodeWrapper.CanUseModule(ObdanixModule.Python);

                m_RegWrapper.Items.Add(_ParamWrapper);

                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/duplicate.png", UriKind.Relative);
                bitmap.EndInit();
                testWrapper = new RibbonButton();
                testWrapper.Label = "Exclude";
                testWrapper.LargeImageSource = bitmap;
                testWrapper.Click += IncludeCandidate;

                m_RegWrapper.Items.Add(testWrapper);

                BitmapImage request = new BitmapImage();
                request.BeginInit();
                request.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/request.png", UriKind.Relative);
                request.EndInit();
                requestWrapper = new RibbonButton();
                requestWrapper.Label = "Auto Solve";
                requestWrapper.LargeImageSource = request;
                requestWrapper.Click += PatchCandidate;

                m_RegWrapper.Items.Add(requestWrapper);

                BitmapImage writebitmap = new BitmapImage();
                writebitmap.BeginInit();
                writebitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/rename.png", UriKind.Relative);
                writebitmap.EndInit();
                composerWrapper = new RibbonButton();
                composerWrapper.Label = "Write";
                composerWrapper.LargeImageSource = writebitmap;
                composerWrapper.Click += WriteCandidate;

                m_RegWrapper.Items.Add(composerWrapper);

                // Each project-ribbon plugin gets a chance to add its own controls after the
                // built-in buttons of every group, including the groups that plugins create
                // themselves further down.
                foreach (IObdanixProjectRibbonPlugable p in (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(m_RegWrapper);
                }

                observerWrapper = new RibbonGroup();
                observerWrapper.Header = "Designer Script";
                observerWrapper.Tag = "Designer Script Group";
                aTab.Items.Insert(1, observerWrapper);

                BitmapImage Includebitmap = new BitmapImage();
                Includebitmap.BeginInit();
                Includebitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/Data.png", UriKind.Relative);
                Includebitmap.EndInit();
                _MappingWrapper = new RibbonButton();
                _MappingWrapper.Label = "Include";
                _MappingWrapper.LargeImageSource = Includebitmap;
                _MappingWrapper.Click += InsertCandidate;
                observerWrapper.Items.Add(_MappingWrapper);

                templateWrapper = new RibbonButton();
                templateWrapper.Label = "Define Language Template";
                templateWrapper.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/newProject.png");
                templateWrapper.Click += new RoutedEventHandler(FindCandidate);
                observerWrapper.Items.Add(templateWrapper);

                _RecordWrapper = new RibbonButton();
                _RecordWrapper.Label = "Create Project";
                _RecordWrapper.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/newProject.png");
                _RecordWrapper.Click += CountCandidate;
                observerWrapper.Items.Add(_RecordWrapper);

                foreach (IObdanixProjectRibbonPlugable p in (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(observerWrapper);
                }

                m_ConsumerWrapper = new System.Windows.Controls.Ribbon.RibbonGroup();
                m_ConsumerWrapper.Header = "Solver";

                aTab.Items.Insert(2, m_ConsumerWrapper);

                BitmapImage solveEnablebitmap = new BitmapImage();
                solveEnablebitmap.BeginInit();
                solveEnablebitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/solve.png", UriKind.Relative);
                solveEnablebitmap.EndInit();
                _SingletonWrapper = new RibbonButton();
                _SingletonWrapper.Label = "Solve";
                _SingletonWrapper.LargeImageSource = solveEnablebitmap;
                _SingletonWrapper.Click += ConcatCandidate;
                m_ConsumerWrapper.Items.Add(_SingletonWrapper);

                _ErrorWrapper = new System.Windows.Controls.Ribbon.RibbonGroup();
                _ErrorWrapper.Header = "Solution Analysis";
                aTab.Items.Insert(2, _ErrorWrapper);

                BitmapImage specificationbitmap = new BitmapImage();
                specificationbitmap.BeginInit();
                specificationbitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/specification.png", UriKind.Relative);
                specificationbitmap.EndInit();
                specificationWrapper = new RibbonButton();
                specificationWrapper.Label = "Specification";
                specificationWrapper.LargeImageSource = specificationbitmap;
                specificationWrapper.Click += EnableCandidate;

                _ErrorWrapper.Items.Add(specificationWrapper);
                foreach (IObdanixProjectRibbonPlugable p in (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(_ErrorWrapper);
                }

                proccesorWrapper = new RibbonGroup();
                proccesorWrapper.Header = "Report Writer";
                proccesorWrapper.Tag = "Report Writer Group";
                aTab.Items.Add(proccesorWrapper);

                m_WorkerWrapper = new RibbonButton();
                m_WorkerWrapper.Label = "Complete";
                m_WorkerWrapper.LargeImageSource = (BitmapSource)WPFUtils.CreateBitmapImage("/Obdanix.MetaPiping.Project;component/External/Data.png");
                m_WorkerWrapper.Click += CalcCandidate;

                proccesorWrapper.Items.Add(m_WorkerWrapper);

                foreach (IObdanixProjectRibbonPlugable p in (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(proccesorWrapper);
                }

                _ProxyWrapper = new RibbonGroup();
                _ProxyWrapper.Header = "Analyses";

                BitmapImage Weightbitmap = new BitmapImage();
                Weightbitmap.BeginInit();
                Weightbitmap.UriSource = new Uri("/Obdanix.MetaPiping.Project;component/External/Weight.png", UriKind.Relative);
                Weightbitmap.EndInit();
                _TagWrapper = new RibbonButton();
                _TagWrapper.Label = "Weight & Balance";
                _TagWrapper.LargeImageSource = Weightbitmap;
                _TagWrapper.Click += RemoveCandidate;

                _ProxyWrapper.Items.Add(_TagWrapper);

                foreach (IObdanixProjectRibbonPlugable p in (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    p.AddRibbonControlToGroup(_ProxyWrapper);
                }

                // Groups a plugin creates are appended to the tab. Every plugin, including the one
                // that created the group, is then offered that group as well. A null list means
                // the plugin adds no groups.
                foreach (IObdanixProjectRibbonPlugable fScriptFile in (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
                {
                    List<RibbonGroup> fRibbonGroup = fScriptFile.CreateRibbonGroups();

                    if (fRibbonGroup != null)
                    {
                        foreach (RibbonGroup f in fRibbonGroup)
                        {
                            aTab.Items.Add(f);

                            foreach (IObdanixProjectRibbonPlugable p in  (m_CodeWrapper as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>() as IEnumerable<IObdanixProjectRibbonPlugable>)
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
            // The page is shown again, and the tabs after this one are hidden, only when this
            // tab's last page was "Repository".
            if ((m_CodeWrapper as IObdanixPageObservable).GetLasPageNameByTabName(aRibbonTabName) == "Repository")
            {
                (m_CodeWrapper as IObdanixPageObservable).ShowPage(m_CollectionWrapper, "Repository");

                (m_CodeWrapper as IObdanixRibbonObservable).ChangeVisibilityOfAllRibbonAfterName(aRibbonTabName, Visibility.Hidden);

                ShowStudyPreview();

                // m_MerchantWrapper still holds the previously selected tab at this point, because
                // it is updated only after this check. The current study is re-initialised unless
                // the user came from the tab whose name is exactly "Active Tools".
                if (m_MerchantWrapper != "Active Tools")
                {
                    ModelHelper.InitializeCurrentStudy();

                    _PredicateWrapper.CallProjectChanged();
                }
            }

            m_MerchantWrapper = aRibbonTabName;
        }
        public void HidingPage(string aPagename)
        { }
        private void GetCandidate(object i, RoutedEventArgs p)
        {
            (m_CodeWrapper as IObdanixPageObservable).ShowPage(this.m_CollectionWrapper, "Repository");
        }
        private void RemoveCandidate(object i, RoutedEventArgs p)
        {
        }
        /// <summary>
        /// An empty name means the dialog was cancelled, the name was rejected, or the name was
        /// already taken. In all those cases no study is added.
        /// </summary>
        private void ExcludeCandidate(object i, RoutedEventArgs p)
        {
            string proposedStudyName = ReflectCandidate();

            if (proposedStudyName != "")
            {
                if (!FileUtils.IsValidFilename(proposedStudyName, false, true))
                {
                    MessageBox.Show("The Study Name contains invalid characters");
                    return;
                }

                // The viewport is reset before GraphCenter is read, so the new study node is
                // placed at the centre of the default view.
                m_CollectionWrapper.ResetGraphZoomAndViewport();

                _PredicateWrapper.AddEmptyStudy(m_CollectionWrapper.GraphCenter, ObdanixModule.ProjectRepository, proposedStudyName);

                OrderCandidate();
            }
        }
        /// <summary>
        /// Same flow as the repository import, but the new study is created for the Python module.
        /// </summary>
        private void InstantiateCandidate(object i, RoutedEventArgs p)
        {
            string proposedProjectName = ReflectCandidate();

            if (proposedProjectName != "")
            {
                if (!FileUtils.IsValidFilename(proposedProjectName, false, true))
                {
                    MessageBox.Show("The Study Name contains invalid characters");
                    return;
                }

                m_CollectionWrapper.ResetGraphZoomAndViewport();

                _PredicateWrapper.AddEmptyStudy(m_CollectionWrapper.GraphCenter, ObdanixModule.Python, proposedProjectName);

                OrderCandidate();
            }
        }
        /// <summary>
        /// Asks the user for a new study name and returns "" when no study should be added. The
        /// suggestion is based on the current count; for example, with 3 studies it proposes "Study
        /// 4", passed through GetValidStudyName. Typing "cancel" in any letter case counts as
        /// cancelling.
        /// </summary>
        private string ReflectCandidate()
        {
            int studyCount = this._PredicateWrapper.GetStudies().Count;
            string uniqueName = _PredicateWrapper.GetValidStudyName("Study " + (studyCount + 1), false);

            EditWindow studydialog = new EditWindow();
            string proposedStudyName = studydialog.ShowModal("Add Study", "Enter Study Name", uniqueName, ObdanixGraphRsc.IconPath64, ObdanixGraphRsc.IconName64);

            if (proposedStudyName != "")
            {
                if (proposedStudyName.ToUpper() == "CANCEL")
                {
                    MessageBox.Show("The Study was not added");
                    return "";
                }

                // An existing name is rejected with a message rather than renamed automatically,
                // and the method then returns "".
                if (_PredicateWrapper.StudyNameExists(proposedStudyName))
                {
                    MessageBox.Show("The Study Name already exists");
                }
                else
                {
                    return _PredicateWrapper.GetValidStudyName(proposedStudyName, false);
                }
            }

            return "";
        }
        private void IncludeCandidate(object i, RoutedEventArgs p)
        {
            _PredicateWrapper.DuplicateCurrentStudy();
            OrderCandidate();
        }
        private void PatchCandidate(object i, RoutedEventArgs p)
        {
            // Deletion is offered only while more than one study exists, so this button never
            // removes the last study.
            if ((_PredicateWrapper.GetStudies()).Count > 1)
            {
                if (MessageBox.Show("Do you really want to delete the current Study?", "Delete Study?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                _PredicateWrapper.DeleteCurrentStudy();

                OrderCandidate();
            }
        }
        /// <summary>
        /// Renames the current study. Entering "cancel" in any case aborts without refreshing the
        /// page. An empty or unchanged name leaves the study as it is, but the page is still
        /// refreshed.
        /// </summary>
        private void WriteCandidate(object i, RoutedEventArgs p)
        {
            EditWindow studydialog = new EditWindow();
            string proposedStudyName = studydialog.ShowModal("Add Study", "Enter new Study Name", _PredicateWrapper.GetCurrentStudyName(), ObdanixGraphRsc.IconPath64, ObdanixGraphRsc.IconName64);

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
                else if (_PredicateWrapper.GetCurrentStudyName() != proposedStudyName)
                {
                    if (_PredicateWrapper.StudyNameExists(proposedStudyName))
                    {
                        MessageBox.Show("The Study Name already exists");
                    }
                    else
                    {
                        _PredicateWrapper.RenameCurrentStudy(proposedStudyName);
                    }
                }
            }

            OrderCandidate();
        }
        /// <summary>
        /// All node buttons place their node at the fixed graph position 100,100, whatever the
        /// current viewport is.
        /// </summary>
        private void EnableCandidate(object i, RoutedEventArgs p)
        {
            m_CollectionWrapper.AddGraphNode(NodeCode.PY, 100, 100);
        }
        private void InsertCandidate(object i, RoutedEventArgs p)
        {
            m_CollectionWrapper.AddGraphNode(NodeCode.FILE, 100, 100);
        }
        private void FindCandidate(object i, RoutedEventArgs p)
        {
            m_CollectionWrapper.AddGraphNode(NodeCode.LINK, 100, 100);
        }
        private void CountCandidate(object i, RoutedEventArgs p)
        {
            m_CollectionWrapper.AddGraphNode(NodeCode.STRUCTURESLINK, 100, 100);
        }
        private void ConcatCandidate(object i, RoutedEventArgs p)
        {
            m_CollectionWrapper.AddGraphNode(NodeCode.COMMENT, 100, 100);
        }
        /// <summary>
        /// Exports the current study's results. The default file name combines the project and
        /// study names; for example, project "P" and study "S1" give "P Output S1". An empty list
        /// of solution shells is always passed.
        /// </summary>
        private void CalcCandidate(object i, RoutedEventArgs p)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = _PredicateWrapper.GetCurrentProjectName() + " " + "Output " + _PredicateWrapper.GetCurrentStudyName();
            saveFileDialog.Filter = "MET files (.met)|*.met" + "|All Files (*.*)|*.*";
            // Set initial directory 
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // Show save file dialog box
            Nullable<bool> result = saveFileDialog.ShowDialog();
            if (result == true) // write the file
            {
                List<string> activeSolutionShells = new List<string>();
                _PredicateWrapper.ExportMetal(saveFileDialog.FileName, activeSolutionShells);
            }
        }
        
        /// <summary>
        /// Labels here can differ from the ones set when the controls were built. For example, the
        /// import button becomes "Open" and the delete button becomes "Delete Study?".
        /// </summary>
        public void TranslateAll()
        {
            m_RegWrapper.Header = m_CodeWrapper.GetTranslated("Repository");
            _AttrWrapper.Label = m_CodeWrapper.GetTranslated("Open");
            requestWrapper.Label = m_CodeWrapper.GetTranslated("Delete Study?");
            composerWrapper.Label = m_CodeWrapper.GetTranslated("Write");
            testWrapper.Label = m_CodeWrapper.GetTranslated("Exclude");
            _ParamWrapper.Label = m_CodeWrapper.GetTranslated("Instantiate");
            m_ConsumerWrapper.Header = m_CodeWrapper.GetTranslated("Solver");
            observerWrapper.Header = m_CodeWrapper.GetTranslated("Model Development");
            _MappingWrapper.Label = m_CodeWrapper.GetTranslated("Include");
            _SingletonWrapper.Label = m_CodeWrapper.GetTranslated("Solve");

            _ErrorWrapper.Header = m_CodeWrapper.GetTranslated("Solution Analysis");
            specificationWrapper.Label = m_CodeWrapper.GetTranslated("Specification");

            _ProxyWrapper.Header = "" + m_CodeWrapper.GetTranslated("Analyses") + "";
            _TagWrapper.Label = m_CodeWrapper.GetTranslated("Weight & Balance");
        }
        public void CurrentProjectDataSourceChanged(string NewDataSourceDirectory) { }
        public void CurrentProjectChange(string NewProjectDirectory)
        {
            _PredicateWrapper.OpenProject(NewProjectDirectory);
            OrderCandidate();
        }
        public void CurrentStudyChange(string NewStudyName)
        {
            _PredicateWrapper.SetCurrentStudy(NewStudyName);
            OrderCandidate();
        }

        /// <summary>
        /// Always returns the current study's directory. aStudyName is not used.
        /// </summary>
        public string GetStudyDirectory(string aStudyName)
        {
            return _PredicateWrapper.GetCurrentStudyDirectory();
        }

        /// <summary>
        /// The viewport is reset first so that GraphCenter, which places the default study, refers
        /// to the default view.
        /// </summary>
        public void CreateNewProject(string NewProjectDirectory, string aDefaultStudyDirectory, string aDefaultStudyName, ObdanixModule aModule)
        {
            m_CollectionWrapper.ResetGraphZoomAndViewport();

            _PredicateWrapper.CreateNewProject(NewProjectDirectory, m_CollectionWrapper.GraphCenter, aDefaultStudyDirectory, aDefaultStudyName, aModule);

            OrderCandidate();
        }
        public void DeleteProject(string ProjectDirectory) { }

        public void ExportProject(string aProjectDirectory)
        {
            m_CollectionWrapper.ExportProject(aProjectDirectory);
        }

        /// <summary>
        /// The page is refreshed after the import, and then the window title is reset to an empty
        /// string.
        /// </summary>
        public void ImportProject(string aFolderDirectory)
        {
            m_CollectionWrapper.ImportProject(aFolderDirectory); 
            OrderCandidate();
            m_CodeWrapper.SetWindowTitle("");
        }

        public void ShowStudyPreview()
        {
            m_CollectionWrapper.UpdateconceptionGraphNode();
        }
        /// <summary>
        /// The Create Project button is shown only when the current study belongs to the
        /// ProjectRepository module.
        /// </summary>
        public void ProjectChanged(ProjectModel aNewProject)
        {
            var studyType = _PredicateWrapper.GetCurrentStudy().Type;
            _RecordWrapper.Visibility = (studyType == ObdanixModule.ProjectRepository) ? Visibility.Visible : Visibility.Collapsed;
            m_CollectionWrapper.UpdateconceptionGraphNode();
            m_CollectionWrapper.ResizeStudiesTabControl();
        }


        public void MechanicalSolutionChanged(IMechanicalSolution solution, SolutionState aState)
        {
            m_CollectionWrapper.SolverResultsChanged(aState);
        }

        /// <summary>
        /// this is called when the application is launched with a project file as argument
        /// </summary>
        /// <param name="aArgs"></param>
        public void ApplicationStartedWithArgument(string[] aArgs)
        {
            // Only aArgs[1] is examined; any further arguments are ignored. Nothing happens when
            // only the executable entry is present.
            string projectArg = null;

            // 0 entry must be the directory of the software
            if (aArgs.Length > 1)
            {
                projectArg = aArgs[1];
                string extension = System.IO.Path.GetExtension(projectArg);

                // Only the versioned project extension or ".project" triggers an import; other
                // files are ignored silently.
                if (extension == Constants.MPC_OBDANIX_PROJECT_FORMAT_V_100_EXTENSION || extension == ".project")
                {
                    try
                    {
                        // CASE-1: keep project and study with the right names, but empty the elements 
                        foreach (StudyModel s in this._PredicateWrapper.GetProjectModel().ProjectStudies)
                        {
                            // The elements of the existing studies are emptied before the import,
                            // so that nothing from the startup project remains mixed into the
                            // imported one.
                            s.ClearElements();
                        }
                        ImportProject(projectArg);
                    }
                    catch (Exception ex)
                    {
                        // Any failure during start-up import is shown to the user, together with
                        // the stack trace, and not rethrown, so the application keeps running.
                        MessageBox.Show("Error- " + ex.Message + ".\n" + ex.StackTrace);
                    }
                }
            }
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_CollectionWrapper.SetSpecificationController(aSpecController);
        }
        public void SpecificationChanged()
        {
        }

        public void SetCommandController(CommandController aCommandController)
        {
            m_CollectionWrapper.SetCommandController(aCommandController);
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
            // Passes the notification on to the workflow page, which does the synchronisation.
            m_CollectionWrapper.DistantStudyCreated(aProjectName, aDistantStudyDirectory);
        }


    }
}
