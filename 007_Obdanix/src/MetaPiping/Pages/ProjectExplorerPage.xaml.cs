/*
 * Shows the projects directory as a tree of folders and projects, previews the studies of the
 * selected project as thumbnails, and runs create, rename, delete, import and export actions on
 * them. InitializeComponents rebuilds the whole tree from disk through FillTree, and most actions
 * end by calling it again. A directory counts as a project when IsProjectDirectory finds a file
 * named after it. Context-menu handlers act on SelectedNode, whose Tag holds a full directory
 * path, while m_CurrentProjectDirectory holds the project whose studies are previewed and opened.
 * Project-level work goes to each plugin implementing IObdanixProjectObserver, and a study passed
 * as a startup argument gets a project that ApplicationIsClosing copies back and removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Obdanix.DataSource;
using Obdanix.Helper;
using Obdanix.Home.Explorer;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Logique d'interaction pour ProjectExplorer.xaml
	/// </summary>
	public partial class ProjectExplorerPage : Page
	{
		/// <summary>
		/// Host application, cast to the registry, ribbon and page interfaces wherever plugins are
		/// enumerated or the UI is switched.
		/// </summary>
		private IObdanixApplication m_Application;
        private DataSourceViewModel m_DataSourceViewModel;
        /// <summary>
        /// Full path of the project whose studies are previewed and opened; the empty string means
        /// no project, and ShowProjectPreview then shows nothing. InitializeComponents resets it on
        /// every rebuild.
        /// </summary>
        private String m_CurrentProjectDirectory = "";
        /// <summary>
        /// Created once in the constructor and reused: each study shown is pushed into it and the
        /// info frame navigates to it.
        /// </summary>
        private StudyInfoPage m_StudyInfoPage;

        /// <summary>
        /// Node the context-menu actions work on; its Tag is read as the target directory. It is
        /// null until the tree is filled, and every action does nothing while it is null.
        /// </summary>
        public TreeViewItem SelectedNode;
        /// <summary>
        /// Startup-argument paths for which ApplicationStartedWithArgument created a project, kept
        /// without duplicates so ApplicationIsClosing can copy results back and remove the working
        /// folders.
        /// </summary>
        public List<String> DistantStudies;

        /// <summary>
        /// Set when the right button is released over the tree and consumed by the next
        /// right-button press on a node, which then becomes SelectedNode.
        /// </summary>
        private Boolean m_EditProjectInfo = false;

        public ProjectExplorerPage(IObdanixApplication aApplication)
        {
            InitializeComponent();
            m_Application = aApplication;
            m_StudyInfoPage = new StudyInfoPage(aApplication);
            // Created here so ApplicationIsClosing can iterate it even when no startup argument
            // was ever handled.
            DistantStudies = new List<String>();
        }

        private void EditProject_Click(object sender, RoutedEventArgs e)
        {
            // Opens the previewed project without choosing a study; with no project selected, the
            // empty string is passed on to every observer.
            EditCurrentProject(m_CurrentProjectDirectory, "");
        }

        public void EditCurrentProject(string aCurrentProjectDirectory, string aCurrentStudy = "")
		{
            // Each project observer is told the project first, then the study only when one was
            // given, so an empty study name sends no study change.
            foreach (IObdanixProjectObserver lProjectObserver in (m_Application as IObdanixPluginRegistry)
             .EnumPluginSupportingInterface<IObdanixProjectObserver>())
            {
                lProjectObserver.CurrentProjectChange(aCurrentProjectDirectory);
                if (aCurrentStudy != "")
                    lProjectObserver.CurrentStudyChange(aCurrentStudy);
            }
            (m_Application as IObdanixRibbonObservable).SetCurrentRibbonTab(m_Application.GetTranslated("MP_2203"));
        }

        public void InitializeComponents(DataSourceViewModel aDataSourceViewModel)
        {
            m_DataSourceViewModel = aDataSourceViewModel;
            SelectedNode = null;
            // The rebuild clears the current project, so after any rebuild the preview is empty
            // and callers that need a current project must set this field again afterwards, as
            // CreateProject does.
            m_CurrentProjectDirectory = "";
            // Runs while m_CurrentProjectDirectory is empty, so it only clears the thumbnails and
            // the info frame.
            ShowProjectPreview();

            // Creation du TreeView
            TreeRoot.Items.Clear();

            String lRootProject = m_DataSourceViewModel.GetCurrentProjectsDirectory();
            // A missing projects directory leaves the tree empty and SelectedNode null, which
            // disables every context-menu action.
            if (!Directory.Exists(lRootProject))
            {
                return;
            }

            if (lRootProject != "")
            {
                FillTree(TreeRoot, lRootProject);

                // Ajout du menu contextuel aux projects
                TreeRoot.ContextMenu = (ContextMenu)ProjectTree.FindResource("LibraryContextMenu");
                // The root's Tag is the projects directory itself, so a project or folder created
                // on the root lands directly under that directory; startup arguments also use it
                // as the parent of new projects.
                TreeRoot.Tag = lRootProject;
                TreeRoot.ContextMenu.Tag = lRootProject;

                TreeRoot.IsExpanded = true;
                TreeRoot.IsSelected = true;
                // Selecting the root makes it the default target of the context-menu actions after
                // every rebuild.
                SelectedNode = TreeRoot;
            }
        }

        /// <summary>
        /// Adds one node per subdirectory of aDirectory, each with its full path in Tag. Recursion
        /// goes only into plain folders: once a directory is a project, its own subdirectories,
        /// such as default study folders, never appear in the tree. Example: root\Lines\Pump
        /// holding Pump.mpz becomes a project node under the Lines folder node, and nothing below
        /// Pump is listed.
        /// </summary>
        private void FillTree(TreeViewItem aNode, String aDirectory)
        {
            TreeViewItem lNode;
            String lLabel;

            String[] lLibDirectories = Directory.GetDirectories(aDirectory);

            // Repetition sur les sous dossiers
            for (int i = 0; i < lLibDirectories.Length; i++)
            {
                String lLibDirectory = lLibDirectories[i];
                lLabel = Path.GetFileName(lLibDirectory);

                lNode = new TreeViewItem();
                lNode.Header = lLabel;
                lNode.Tag = lLibDirectory;
                lNode.IsExpanded = true;
                // Every node gets the handler that, together with m_EditProjectInfo, makes a
                // right-clicked node the SelectedNode.
                lNode.MouseRightButtonDown += ProjectNode_MouseRightButtonDown;

                if (lLibDirectory == m_CurrentProjectDirectory)
                {
                    lNode.IsSelected = true;
                }

                aNode.Items.Add(lNode);

                //Recherche si le dossier courant correspond à un projet
                if (IsProjectDirectory(lLibDirectory))
                {
                    // Project nodes get their own style and the project context menu; folder nodes
                    // below get the folder menu, which offers creation inside them.
                    lNode.Style = (Style)ProjectTree.FindResource("MetaPipingProjectItemStyle");
                    //Chargement du menu contextuel du dossier(projet)
                    lNode.ContextMenu = (ContextMenu)ProjectTree.FindResource("ProjContextMenu");

                    // Pas de sous dossier
                }
                else
                {
                    lNode.Style = (Style)ProjectTree.FindResource("MetaPipingFolderItemStyle");
                    //Chargement du menu contextuel du dossier contenant des projets
                    lNode.ContextMenu = (ContextMenu)ProjectTree.FindResource("ProjFolderContextMenu");

                    // On continue le remplissage du sous dossier recursivement
                    FillTree(lNode, lLibDirectory);
                }
            }
        }

        /// <summary>
        /// A directory is a project when it directly holds a file whose name without extension
        /// equals the directory name; the extension is not checked. Example: Pump containing
        /// Pump.mpz or Pump.txt qualifies, Pump containing only Study1.mpz does not. Subdirectories
        /// are not searched.
        /// </summary>
        private bool IsProjectDirectory(String aDirectory)
        {
            String lDirectoryName = Path.GetFileName(aDirectory);
            String[] lFiles = Directory.GetFiles(aDirectory, "*.*");

            for (int i = 0; i < lFiles.Length; i++)
            {
                if (lDirectoryName == Path.GetFileNameWithoutExtension(lFiles[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a project of the Core module inside the selected directory; CreateProject_Click
        /// below follows the same steps with the Project module.
        /// </summary>
        private void CreateCoreProject_Click(object sender, RoutedEventArgs e)
        {
            String lCurrentDirectory;
            String lNewProjectName = null;
            try 
            { 
                if (SelectedNode != null)
                {
                    lCurrentDirectory = (String)SelectedNode.Tag;
                    lNewProjectName = new EditWindow().ShowModal("Alert", "MP_2216", "", "MP_2217", "MP_2218");
                    // An empty name from the dialog ends the action without creating anything.
                    if (lNewProjectName == "")
                        return;

                    if (FileUtils.IsValidFilename(lNewProjectName, false))
                    {
                        // An existing directory of that name blocks creation, so an existing
                        // project or folder is not reused or overwritten.
                        if (Directory.Exists(Path.Combine(lCurrentDirectory, lNewProjectName)))
                        {
                            MessageBox.Show(m_Application.GetTranslated("MP_2219"));
                        }
                        else
                        {
                            CreateProject(lCurrentDirectory, lNewProjectName, "", "", ObdanixModule.MetaPiping_Core);
                        }
                    }
                    else
                    {
                        MessageBox.Show(m_Application.GetTranslated("MP_2221"));
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access errors from creating the directory, or from observer work during
                // CreateProject, end here with a message asking to change the folder's read and
                // write permissions.
                System.Windows.MessageBox.Show("Merci de changer les droits de lecture et d'écriture du dossier");
            }
            return;
        }

        private void CreateProject_Click(object sender, RoutedEventArgs e)
        {
            String lCurrentDirectory;
            String lNewProjectName = null;

            try
            {
                if (SelectedNode != null)
                {
                    lCurrentDirectory = (String)SelectedNode.Tag;

                    lNewProjectName = new EditWindow().ShowModal("Alert", "MP_2216", "", "MP_2217", "MP_2218");
                    if (lNewProjectName == "")
                        return;

                    if (FileUtils.IsValidFilename(lNewProjectName, false))
                    {
                        if (Directory.Exists(Path.Combine(lCurrentDirectory,lNewProjectName)))
                        {
                            MessageBox.Show(m_Application.GetTranslated("MP_2219"));
                        }
                        else
                        {
                            CreateProject(lCurrentDirectory, lNewProjectName, "", "", ObdanixModule.MetaPiping_Project);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("MP_2221");
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                System.Windows.MessageBox.Show("Merci de changer les droits de lecture et d'écriture du dossier");
            }
            return;
        }

        /// <summary>
        /// Creates the directory, then lets each project observer set it up with the given root
        /// study, mockup directory and source module. Example: parent root\Lines and name Pump give
        /// root\Lines\Pump.
        /// </summary>
        private void CreateProject(String aParentDirectory, 
            String aNewProjectName, String aRootStudy, String aMockupDir,ObdanixModule aSourceModule)
        {
            
            String lDirName = Path.Combine(aParentDirectory, aNewProjectName);
            Directory.CreateDirectory(lDirName);

            foreach (IObdanixProjectObserver lProjectObserver in (m_Application as IObdanixPluginRegistry)
                .EnumPluginSupportingInterface<IObdanixProjectObserver>())
                lProjectObserver.CreateNewProject(lDirName, aRootStudy, aMockupDir,aSourceModule);

            m_CurrentProjectDirectory = lDirName;
            // The rebuild clears m_CurrentProjectDirectory, which is why it is assigned again just
            // below before the project is opened for editing.
            InitializeComponents(m_DataSourceViewModel);

            m_CurrentProjectDirectory = lDirName;
            // Opens the new project with no study and switches the ribbon tab.
            EditCurrentProject(m_CurrentProjectDirectory);
        }

        /// <summary>
        /// Unlike projects, folders get no existence check here; Directory.CreateDirectory does
        /// nothing for an existing folder, and the tree is rebuilt either way.
        /// </summary>
        private void CreateFolder_Click(object sender, RoutedEventArgs e)
        {
            String lDir;
            String lNewDirName = null;
            try 
            { 
                if (SelectedNode != null)
                {
                    lDir = (String)SelectedNode.Tag;
                    lNewDirName = new EditWindow().ShowModal("Alert", "MP_2220", "", "MP_2217", "MP_2218");
                    if (lNewDirName == "")
                        return;

                    if (FileUtils.IsValidFilename(lNewDirName, false))
                    {
                        Directory.CreateDirectory(Path.Combine(lDir, lNewDirName));

                        InitializeComponents(m_DataSourceViewModel);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Invalid filename!");
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                System.Windows.MessageBox.Show("Merci de changer les droits de lecture et d'écriture du dossier");
            }
            return;
        }

        /// <summary>
        /// After confirmation, removes the selected directory with everything below it, including
        /// any projects it contains.
        /// </summary>
        private void DeleteFolder_Click(object sender, RoutedEventArgs e)
        {
            String lCurrentNodeTag;
            if ((SelectedNode != null) && MessageBox.Show("MP_2222", "Alert",
                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                Directory.SetCurrentDirectory(m_DataSourceViewModel.GetCurrentProjectsDirectory());
                lCurrentNodeTag = (String)SelectedNode.Tag;
                try
                {
                    // Recursive delete; any failure, such as a file in use, is caught below and
                    // its message shown, and the tree is then not rebuilt.
                    Directory.Delete(lCurrentNodeTag, true);
                  
                    if (lCurrentNodeTag == m_CurrentProjectDirectory)
                    {
                        m_CurrentProjectDirectory = "";
                    }

                    InitializeComponents(m_DataSourceViewModel);

                    ClearProjectPreview();

                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                }
            }

        }

        /// <summary>
        /// Renames a folder node by moving its directory within the same parent. MoveProjects first
        /// rewrites each project inside so its saved file refers to the new location, and only then
        /// is the directory moved. Example: Tag root\Lines\Old with header Old and new name New
        /// moves root\Lines\Old to root\Lines\New.
        /// </summary>
        private void RenameFolder_Click(object sender, RoutedEventArgs e)
        {
            if ((SelectedNode != null))
            {
                string lCurrentParentPath = (String)SelectedNode.Tag;
                string lNewPath;
                string lNewName;
                string lNewPathName;

                // Parent of the selected directory; both the old and new paths are built from it,
                // with the node's header as the old name.
                lCurrentParentPath = Path.GetDirectoryName(lCurrentParentPath);

                lNewName = new EditWindow().ShowModal("Alert", "MP_2223", (String)SelectedNode.Header, "MP_2217", "MP_2218");
                if (lNewName == "")
                    return;

                if (FileUtils.IsValidFilename(lNewName, false))
                {
                    lNewPath = Path.Combine(lCurrentParentPath, (String)SelectedNode.Header);

                    lNewPathName = Path.Combine(lCurrentParentPath, lNewName);
                    // An existing target blocks the rename and shows a message.
                    if (!Directory.Exists(lNewPathName))
                    {
                        MoveProjects(lNewPath, lNewPathName);

                        try
                        {
                            Directory.Move(lNewPath, lNewPathName);
                        }
                        catch (Exception)
                        {
                            // A failed move returns without a message, but the finally block still
                            // rebuilds the tree.
                            return;
                        }
                        finally
                        {

                            InitializeComponents(m_DataSourceViewModel);

                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(m_Application.GetTranslated("MP_2224"));
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Invalid filename!");
                }
            }
            
            return;
        }

        /// <summary>
        /// Walks aCurrentLocation depth first, mirroring each subpath under aDestinationLocation,
        /// and relocates every project it reaches; like FillTree, it does not descend into
        /// projects. Example: moving Lines to Pipes relocates Lines\A\Pump with target
        /// Pipes\A\Pump. No directory is moved here.
        /// </summary>
        private void MoveProjects(string aCurrentLocation, string aDestinationLocation)
        {
            if (IsProjectDirectory(aCurrentLocation))
            {
                RelocateProject(aCurrentLocation, aDestinationLocation);
                return;
            }

            string[] lDirectoriesLocation = Directory.GetDirectories(aCurrentLocation);
            for (int i = 0; i < lDirectoriesLocation.Length; i++)
            {
                string lCurrentProjectName;
                string lCurrentProjectPath;
                string lNewProjectPath;

                lCurrentProjectName = Path.GetFileName(lDirectoriesLocation[i]);
                lCurrentProjectPath = Path.Combine(aCurrentLocation, lCurrentProjectName);
                lNewProjectPath = Path.Combine(aDestinationLocation, lCurrentProjectName);
                MoveProjects(lCurrentProjectPath, lNewProjectPath);
            }
        }

        /// <summary>
        /// Same steps as DeleteFolder, aimed at a project node: confirm, delete recursively,
        /// rebuild, and show any failure's message.
        /// </summary>
        private void DeleteProject_Click(object sender, RoutedEventArgs e)
        {
            String lCurrentNodeTag;
            if (SelectedNode != null)
            {
                lCurrentNodeTag = (String)SelectedNode.Tag;
                if (MessageBox.Show("MP_2225", "Alert",
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    Directory.SetCurrentDirectory(m_DataSourceViewModel.GetCurrentProjectsDirectory());

                    try
                    {
                        Directory.Delete(lCurrentNodeTag, true);

                        if (lCurrentNodeTag == m_CurrentProjectDirectory)
                        {
                            m_CurrentProjectDirectory = "";
                        }

                        InitializeComponents(m_DataSourceViewModel);

                        ClearProjectPreview();
                    }
                    catch (Exception lError)
                    {
                        MessageBox.Show(lError.Message);
                    }

                }
            }
            
        }

        /// <summary>
        /// Builds the old and new paths from the parent of the node's Tag plus its header and the
        /// new name, refuses names of existing directories, then renames and rebuilds the tree.
        /// </summary>
        private void RenameProject_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedNode != null)
            {
                string lPath = (String)SelectedNode.Tag;
                string lParentPath = Path.GetDirectoryName(lPath);
                string lNewName = new EditWindow().ShowModal("Alert", "MP_2226", (String)SelectedNode.Header, "MP_2217", "MP_2218");

                if (lNewName != "")
                {
                    if (FileUtils.IsValidFilename(lNewName, false))
                    {
                        string lCurrentNodeTag = (String)SelectedNode.Header;
                        string lOldProjectName = Path.Combine(lParentPath, lCurrentNodeTag);
                        string lNewProjectName = Path.Combine(lParentPath, lNewName);
                        if (Directory.Exists(lNewProjectName))
                        {
                            MessageBox.Show(m_Application.GetTranslated("MP_2219"));
                        }
                        else
                        {
                            RenameProject(lOldProjectName, lNewProjectName);

                            InitializeComponents(m_DataSourceViewModel);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("MP_2221");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the project at its old path, moves the directory, then lets the view model rename
        /// the project to the new path; m_CurrentProjectDirectory follows the move. Any exception
        /// stops the remaining steps and shows the message for MP_2227.
        /// </summary>
        private void RenameProject(String aOldProjectName, String aNewProjectName)
        {
            String lNewProjectDir;
            String lStudyFile;

            try
            {
                Directory.SetCurrentDirectory(m_DataSourceViewModel.GetCurrentProjectsDirectory());

                ProjectViewModel lProjectView = new ProjectViewModel(m_Application);

                // Opened before the move so the view model reads the project from its old
                // location.
                lProjectView.OpenProject(aOldProjectName);
                Directory.Move(aOldProjectName, aNewProjectName);
                m_CurrentProjectDirectory = aNewProjectName;
                lProjectView.RenameProject(aNewProjectName);

                // Name of the old project, the last segment of its path. The .mpz file with that
                // name inside the moved directory is deleted. Example: Lines\Pump renamed to
                // Lines\Valve deletes Lines\Valve\Pump.mpz.
                lNewProjectDir = Path.GetFileNameWithoutExtension(aOldProjectName);
                lStudyFile = Path.Combine(aNewProjectName, (lNewProjectDir + ".mpz"));
                File.Delete(lStudyFile);
            }
            catch (Exception)
            {
                MessageBox.Show(m_Application.GetTranslated("MP_2227"));
                return;
            }
        }

        /// <summary>
        /// Opens the project at its current path, points it at the new directory and saves it back
        /// to the .mpz file named after the project in the current directory, so that file moves
        /// with the directory afterwards. Any exception ends the method without a message. Example:
        /// Lines\Pump with target Pipes\Pump rewrites Lines\Pump\Pump.mpz.
        /// </summary>
        private void RelocateProject(String aOldProjectName, String aNewProjectName)
        {
            String lOldProjectDir;
            String lStudyFile;

            try
            {
                lOldProjectDir = Path.GetFileNameWithoutExtension(aOldProjectName);

                lStudyFile = Path.Combine(aOldProjectName, (lOldProjectDir + ".mpz"));
                ProjectViewModel lProjectView = new ProjectViewModel(m_Application);

                lProjectView.OpenProject(aOldProjectName);
                lProjectView.SetCurrentProjectDirectory(aNewProjectName);
                lProjectView.SaveToFile(lStudyFile);

            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Every project observer receives the selected directory, whether it is a project or a
        /// folder.
        /// </summary>
        private void ExportProject_Click(object sender, RoutedEventArgs e)
        {
            String lSelectedDirectory;

            if (SelectedNode != null)
            {
                lSelectedDirectory = (String)SelectedNode.Tag;

                foreach (IObdanixProjectObserver lProjectObserver in (m_Application as IObdanixPluginRegistry)
                 .EnumPluginSupportingInterface<IObdanixProjectObserver>())
                    lProjectObserver.ExportProject(lSelectedDirectory);
            }
        }

        /// <summary>
        /// Like export, the selected directory goes to every project observer with no project
        /// check.
        /// </summary>
        private void ImportProject_Click(object sender, RoutedEventArgs e)
        {
            String lSelectedDirectory;
            if (SelectedNode != null)
            { 
                lSelectedDirectory = (String)SelectedNode.Tag;

                foreach (IObdanixProjectObserver lProjectObserver in (m_Application as IObdanixPluginRegistry)
                    .EnumPluginSupportingInterface<IObdanixProjectObserver>())
                    lProjectObserver.ImportProject(lSelectedDirectory);
            }

        }

        /// <summary>
        /// Makes the newly selected node the action target and previews it when it is a project.
        /// </summary>
        private void ProjectTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            String lCurrentDirectory;
            SelectedNode = (TreeViewItem)e.NewValue;
            lCurrentDirectory = (String)SelectedNode.Tag;
            SelectProjectOrFolder(lCurrentDirectory);
        }

        /// <summary>
        /// Used by selection changes and startup arguments; a folder clears the current project, so
        /// the preview ends up empty.
        /// </summary>
        public void SelectProjectOrFolder(string aDirectory)
        {
            if (aDirectory == null)
            {
                MessageBox.Show("No directory selected");
                return;
            }

            if (IsProjectDirectory(aDirectory))
                m_CurrentProjectDirectory = aDirectory;
            else
                m_CurrentProjectDirectory = "";

            ShowProjectPreview();
        }

        /// <summary>
        /// Only the root header is translated; the other nodes show directory names.
        /// </summary>
        public void TranslateAll()
		{
            TreeRoot.Header = m_Application.GetTranslated("MP_2200");
		}
        
        /// <summary>
        /// Acts only on the first press after a right-button release over the tree; clearing the
        /// flag means later handlers for the same press leave SelectedNode alone.
        /// </summary>
        private void ProjectNode_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_EditProjectInfo)
            {
                m_EditProjectInfo = false;
                SelectedNode = (TreeViewItem)sender;
            }
        }
        
        /// <summary>
        /// Arms the flag for the next right-button press on a node.
        /// </summary>
        private void ProjectTree_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_EditProjectInfo = true;
        }

        /// <summary>
        /// Rebuilds the thumbnail list for m_CurrentProjectDirectory from the studies the project
        /// model reports. A study whose directory is missing gets no thumbnail and is deleted from
        /// the project, which is then auto-saved, so previewing a project can change it on disk.
        /// </summary>
        public void ShowProjectPreview()
        {
            //remplissage de la preview avec le contenu du projet
            List<Thumbnail> lThumbnails;
            String lStudyName;
            ProjectViewModel lProjectModel;
            List<StudyModel> lListStudy;
            List<StudyModel> lMissingStudies;

            ClearProjectPreview();

            if (m_CurrentProjectDirectory == "")
                return;

            lThumbnails = new List<Thumbnail>();
            lProjectModel = new ProjectViewModel(m_Application);
            lProjectModel.OpenProject(m_CurrentProjectDirectory);
            lMissingStudies = new List<StudyModel>();
            lListStudy = lProjectModel.GetStudies();

            // on affiche tous les studies du projet
            foreach (StudyModel viewStudy in lListStudy)
            {
                String lStudyDirectory;
                String lImageFile;

                lStudyName = viewStudy.StudyName;

                // An empty StudyDirectory means the study lives in a folder named after it inside
                // the project. Example: project root\Pump and study S1 give root\Pump\S1.
                if (viewStudy.StudyDirectory != "")
                    lStudyDirectory = viewStudy.StudyDirectory;
                else
                    lStudyDirectory = Path.Combine(m_CurrentProjectDirectory, lStudyName);

                if (Directory.Exists(lStudyDirectory))
                {
                    // Creation de la thumbnail
                    Thumbnail lThumbnail = new Thumbnail();
                    lThumbnails.Add(lThumbnail);
                    lThumbnail.Title = lStudyName;

                    lImageFile = Path.Combine(lStudyDirectory, "thumbnail.png");
                    // Without thumbnail.png, the thumbnail is still listed, with no image.
                    if (File.Exists(lImageFile) == false)
                    {
                        lThumbnail.ImageData = null;
                    }
                    else
                    {
                        MemoryStream lMemoryStream;
                        BitmapImage lBitmap;
                        byte[] lImageData;

                        lMemoryStream = new MemoryStream();
                        lBitmap = new BitmapImage();

                        // The bytes are read in full and decoded from memory, so the bitmap keeps
                        // no handle on thumbnail.png.
                        lImageData = File.ReadAllBytes(lImageFile);

                        lMemoryStream.Write(lImageData, 0, lImageData.Length);
                        lMemoryStream.Position = 0;

                        lBitmap.BeginInit();
                        lBitmap.StreamSource = lMemoryStream;
                        lBitmap.EndInit();
                    
                        lThumbnail.ImageData = lBitmap;
                    }
                }
                else
                {
                    // Missing studies are collected here and deleted after the loop, so the study
                    // list is not changed while it is being enumerated.
                    lMissingStudies.Add(viewStudy);
                }
            }

            // suppression des etudes dont le dossier est introuvable
            if (lMissingStudies.Count > 0)
            {
                foreach (StudyModel lMyStudy in lMissingStudies)
                {
                    lProjectModel.SetCurrentStudy(lMyStudy.StudyName);
                    lProjectModel.DeleteCurrentStudy();
                }
                lProjectModel.AutoSave();
            }

            ProjectPreview.ItemsSource = lThumbnails;

            // A project with no studies shows a message after the empty preview is bound.
            if (lListStudy.Count == 0)
                MessageBox.Show(m_Application.GetTranslated("No study found in this project."));
        }

        /// <summary>
        /// Clicking the image opens the study named in the image's Tag. A single click on the title
        /// shows its details in the info frame, and a double click opens it for editing. The first
        /// press of a double click arrives with ClickCount 1, so the info is shown before the
        /// editor opens.
        /// </summary>
        private void Thumbnail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is Image)
            {
                EditCurrentProject(m_CurrentProjectDirectory, (string)((Image)e.Source).Tag);
                return;
            }

            if (e.Source is TextBlock)
            {
                if (e.ClickCount == 1)
                {
                    ShowStudyInfo(((TextBlock)e.Source).Text);
                    return;
                }
                else
                    EditCurrentProject(m_CurrentProjectDirectory, ((TextBlock)e.Source).Text);
            }
            
        }
        
        #region StudyInfoPage
        //--------------------------StudyInfoPage ----------------------

        public void ShowStudyInfo(string aStudyName)
        {
            StudyModel lStudy = null;
            // The project is reopened to look the study up by name; an unknown name resets the
            // info page and leaves the frame empty.
            ProjectViewModel lProjectModel = new ProjectViewModel(m_Application);
            lProjectModel.OpenProject(m_CurrentProjectDirectory);
            lStudy =  lProjectModel.GetStudy(aStudyName);

            if (lStudy != null)
            {
                m_StudyInfoPage.ShowStudyInformations(m_CurrentProjectDirectory, lStudy);
                InfoFrame.NavigationService.Navigate(m_StudyInfoPage);
            }
            else
            {
                m_StudyInfoPage.ShowStudyInformations(m_CurrentProjectDirectory, null);
                InfoFrame.NavigationService.Navigate((Uri)null);
            }
            return;
        }
        #endregion

        /// <summary>
        /// Empties the thumbnails, the info frame and the info page's study; ShowProjectPreview
        /// calls it before every refill.
        /// </summary>
        public void ClearProjectPreview()
        {
            //vidage de la preview
            ProjectPreview.ItemsSource = null;
            InfoFrame.NavigationService.Navigate(null);
            m_StudyInfoPage.ShowStudyInformations(m_CurrentProjectDirectory, null);
        }

        /// <summary>
        /// Depth-first search below aParentItem for a project node whose Tag equals the given full
        /// path, compared as exact strings. Folder nodes are searched into, and project nodes are
        /// only compared. Returns the first match or null.
        /// </summary>
        public TreeViewItem ProjectNameExistsInDirectory(string aProjectCompleteName, TreeViewItem aParentItem)
        {
            TreeViewItem lItem;
            foreach (TreeViewItem child in aParentItem.Items)
            {
                string lProjectFullPath = (string)child.Tag;
                if (IsProjectDirectory(lProjectFullPath))
                {
                    if (lProjectFullPath == aProjectCompleteName)
                    {
                        return child;
                    }
                }
                else
                {
                    lItem = ProjectNameExistsInDirectory(aProjectCompleteName, child);
                    if (lItem != null)
                    {
                        return lItem;
                    }
                }
            }
            return null;
        }

        public void ApplicationStarted()
        {
            if (m_StudyInfoPage != null)
                m_StudyInfoPage.InitializePython();

            //Chargement du menu contextuel des Projets
            ContextMenu lRootContextMenu = (ContextMenu)ProjectTree.FindResource("LibraryContextMenu");
            ContextMenu lContextFolderContextMenu = (ContextMenu)ProjectTree.FindResource("ProjFolderContextMenu");
            // Menu items are removed by position: item 1 when the Project module is unavailable,
            // item 0 when Core is. Index 1 goes first so that, with both missing, the second
            // removal still hits the original first item; removing index 0 first would shift the
            // other entry down to index 0.
            if (!m_Application.CanUseModule(ObdanixModule.MetaPiping_Project))
            {
                lRootContextMenu.Items.RemoveAt(1);
                lContextFolderContextMenu.Items.RemoveAt(1);
            }
            if (!m_Application.CanUseModule(ObdanixModule.MetaPiping_Core))
            {
                lRootContextMenu.Items.RemoveAt(0);
                lContextFolderContextMenu.Items.RemoveAt(0);
            }
        }

        /// <summary>
        /// Handles a file or directory passed at startup. Its name without extension serves as
        /// study and project name, and its parent as study directory. Example: Work\Line1.dat gives
        /// study Line1 in Work. If the tree already holds a project at that path, it is opened;
        /// otherwise a project named after the study is created under the projects root and the
        /// path is remembered in DistantStudies.
        /// </summary>
        public void ApplicationStartedWithArgument(string[] aArgs)
        {
            String lStudyFile = null;
            String lStudyDirectory = null;
            TreeViewItem lProjectItem;

            // With no arguments, or a path that exists neither as a file nor as a directory,
            // nothing happens.
            if (aArgs.Length == 0)
                return;

            if (!File.Exists(aArgs[0]) && !Directory.Exists(aArgs[0]))
                return;

            lStudyFile = Path.GetFileNameWithoutExtension(aArgs[0]);
            lStudyDirectory = Path.GetDirectoryName(aArgs[0]);

            lProjectItem = ProjectNameExistsInDirectory(aArgs[0], TreeRoot);
            // When the path is not itself a project node and its directory holds a file named
            // .mpz, the parent of that directory is looked up as a project instead.
            if (lProjectItem == null && File.Exists(Path.Combine(lStudyDirectory, ".mpz")))
            {
                lProjectItem = ProjectNameExistsInDirectory(Path.GetDirectoryName(lStudyDirectory), TreeRoot);
            }

            if (lProjectItem != null)
            {
                // A found project is selected, previewed, its page shown and the study opened.
                // Argument observers are told of the study, and the method ends without recording
                // the path, so closing leaves this project in place.
                lProjectItem.IsSelected = true;
                SelectedNode = lProjectItem;

                m_CurrentProjectDirectory = (string)lProjectItem.Tag;
                SelectProjectOrFolder(m_CurrentProjectDirectory);

                (m_Application as IObdanixPageObservable).ShowPage(this, "Obdanix.MetaPiping.Explorer.Page 1.0.1");
                EditCurrentProject(m_CurrentProjectDirectory, lStudyFile);

                foreach (IObdanixApplicationArgumentObserver lArgObserver in (m_Application as IObdanixPluginRegistry)
                .EnumPluginSupportingInterface<IObdanixApplicationArgumentObserver>())
                    lArgObserver.DistantStudyCreated(lStudyFile, lStudyDirectory);

                (m_Application as IObdanixPageObservable).SetPageNameByTabName(m_Application.GetTranslated("MP_2200"), "Obdanix.MP Projects Browser (Domain) 1.0.0.14");
                return;
            }

            // Load directly from missing .mpz file
            foreach (IObdanixRibbonObserver lRibbonObserver in (m_Application as IObdanixPluginRegistry)
                .EnumPluginSupportingInterface<IObdanixRibbonObserver>())
                lRibbonObserver.PreviewRibbonTabChange(m_Application.GetTranslated("MP_2202")); // Core 

            foreach (IObdanixRibbonObserver lRibbonObserver in (m_Application as IObdanixPluginRegistry)
                   .EnumPluginSupportingInterface<IObdanixRibbonObserver>())
                lRibbonObserver.RibbonTabChange(m_Application.GetTranslated("MP_2202"));

            if (m_Application.CanUseModule(ObdanixModule.MetaPiping_Core))
            {
                // Core is preferred when both modules are usable; the study directory becomes the
                // root study and the study name the mockup directory. With neither module, no
                // project is created, yet observers are still notified and the path recorded.
                CreateProject((string)TreeRoot.Tag, lStudyFile, lStudyDirectory, lStudyFile, ObdanixModule.MetaPiping_Core);
            }
            else if (m_Application.CanUseModule(ObdanixModule.MetaPiping_Project))
            {
                CreateProject((string)TreeRoot.Tag, lStudyFile, lStudyDirectory, lStudyFile, ObdanixModule.MetaPiping_Project);
            }

            foreach (IObdanixApplicationArgumentObserver lArgObserver in (m_Application as IObdanixPluginRegistry)
            .EnumPluginSupportingInterface<IObdanixApplicationArgumentObserver>())
                lArgObserver.DistantStudyCreated(lStudyFile, lStudyDirectory);

            (m_Application as IObdanixPageObservable).SetPageNameByTabName(m_Application.GetTranslated("MP_2200"), "Obdanix.MP Projects Browser (Domain) 1.0.0.14");

            // Duplicates are skipped so closing processes each path once.
            if (DistantStudies.Contains(aArgs[0]))
                return;
            DistantStudies.Add(aArgs[0]);
        }

        /// <summary>
        /// For each remembered argument path, copies the study's result files back beside it and
        /// removes the project created for it. Example: Work\Line1.dat gives working folder
        /// Work\_Line1_ and project folder Work\_Line1_\Line1; the step runs only when both the
        /// file and that project folder exist.
        /// </summary>
        public void ApplicationIsClosing()
        {
            List<string> lStudies = DistantStudies;
            foreach (string lStudyPath in lStudies)
            {
                string lStudyName = Path.GetFileNameWithoutExtension(lStudyPath);
                string lStudyParentDirectory = Path.GetDirectoryName(lStudyPath);
                string lStudyChildDirectory = Path.Combine(lStudyParentDirectory, "_" + lStudyName + "_");
                string lProjectDirectory = Path.Combine(lStudyChildDirectory,lStudyName);
                if (File.Exists(lStudyPath) && Directory.Exists(lProjectDirectory))
                {
                    // Each solver disposes its solution before any files are copied or folders
                    // deleted.
                    foreach (IObdanixSolver lSolver in (m_Application as IObdanixPluginRegistry)
                        .EnumPluginSupportingInterface<IObdanixSolver>())
                        lSolver.DisposeSolution();

                    string lStudyFileName = lStudyName + ".*";
                    // Every file named Line1.* anywhere under the project folder, except .mpz
                    // files, is copied into Work, overwriting files of the same name there.
                    foreach (string fichierSource in Directory.GetFiles(lProjectDirectory, lStudyFileName, SearchOption.AllDirectories).ToList())
                    {
                        if (Path.GetExtension(fichierSource) != ".mpz")
                        {
                            string lDestination = Path.Combine(lStudyParentDirectory, Path.GetFileName(fichierSource));
                            File.Copy(fichierSource, lDestination, true);
                        }
                    }

                    // The project created at startup sits directly under the projects root, so it
                    // is looked up as root\Line1; when found, it is deleted and the tree rebuilt,
                    // with errors shown in a message.
                    string lProjectName = Path.Combine((string)TreeRoot.Tag, lStudyName);
                    TreeViewItem lItem = ProjectNameExistsInDirectory(lProjectName, TreeRoot);

                    if (lItem != null)
                    {
                        string lProjectFullPath = (string)lItem.Tag;

                        Directory.SetCurrentDirectory(m_DataSourceViewModel.GetCurrentProjectsDirectory());
                        try
                        {
                            Directory.Delete(lProjectFullPath, true);
                            if (lProjectFullPath == m_CurrentProjectDirectory)
                            {
                                m_CurrentProjectDirectory = "";
                            }

                            InitializeComponents(m_DataSourceViewModel);

                            ClearProjectPreview();
                        }
                        catch (Exception error)
                        {
                            System.Windows.MessageBox.Show(error.Message);
                        }

                    }

                    try
                    {
                        // The working folder is removed whether or not the project node was found.
                        Directory.Delete(lStudyChildDirectory, true);
                    }
                    catch (Exception error)
                    {
                        System.Windows.MessageBox.Show(error.Message);
                    }

                }
            }
        }
    }
}
