/*
 * Shows a dialog where the user picks studies from project folders beneath a root directory,
 * limited by a module filter. The constructor builds the whole tree at once. BuildTreeviewNode
 * walks the directories and turns each folder holding a matching project file into a project node,
 * with one checkbox child per study that passes IsStudyMatchingFilter. It descends into other
 * folders only when HasMatchingSubfolder finds such a project below them. Each node keeps its
 * display name in Tag, its full path in Tag2 and its NodeType in Tag3, which the text block and
 * checkbox handlers read back. Checking and unchecking studies adds and removes their paths in one
 * list, which GetSelectedStudyDirectories returns to the caller.
 */
using Obdanix.Definitions;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using Obdanix.Treeview;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.Supervisor
{
    public partial class SelectStudiesWindow : Window
    {
        private IObdanixApplication _application;
        private ObdanixModuleFilter _moduleFilter;
        private string _rootDirectory;
        /// <summary>
        /// Paths of the checked studies. When the caller passes a list, this field refers to that
        /// same instance, so toggling checkboxes changes the caller's list directly.
        /// </summary>
        private List<string> _selectedStudyDirectories;
        private ExtendedTreeviewItem _rootNode;
        /// <summary>
        /// True only while ConnectTreeviewRoot builds the tree. During that time
        /// NodeCheckBoxChecked returns at once and leaves the selection list unchanged.
        /// </summary>
        private bool _isPopulating;

        public SelectStudiesWindow(IObdanixApplication aApplication, ObdanixModuleFilter aModuleFilter, ProjectSelectionType aSelectionType, string aRootDirectory, List<string> aSelectedStudyDirectories, List<int> aSelectedStudyIDs)
        {
            InitializeComponent();
            _application = aApplication;
            _moduleFilter = aModuleFilter;
            _rootDirectory = aRootDirectory;
            // A null argument becomes an empty list, so later Contains, Add and Remove calls
            // always have a list to work on.
            _selectedStudyDirectories = aSelectedStudyDirectories ?? new List<string>();
            ConnectTreeviewRoot();
        }

        #region Event Handling

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Checkbox changes were already written into the list as they happened, so Cancel only
            // reports false and does not roll them back.
            this.DialogResult = false;
            this.Close();
        }

        #endregion

        #region Study Handling

        /// <summary>
        /// Gets a list of selected Studies
        /// </summary>
        /// <returns>List of selected Study directory paths</returns>
        public List<string> GetSelectedStudyDirectories()
        {
            // Returns the live list rather than a copy, so it reflects every toggle made while the
            // dialog was open.
            return _selectedStudyDirectories;
        }

        #endregion

        #region TreeView Handling

        /// <summary>
        /// Builds the entire tree eagerly: every folder under the root is scanned, and every
        /// project that passes the checks is opened before the window shows.
        /// </summary>
        private void ConnectTreeviewRoot()
        {
            _isPopulating = true;

            TreeView.Clear();

            #region Inclusion of the Root Node
            TreeView.Columns1[0].Width = 540;
            // Detaching each handler before attaching it keeps it attached once, even if this
            // method runs again on the same tree.
            TreeView.OnInitTextBlock -= InitNodeTextBlock;
            TreeView.OnInitCheckBox -= InitNodeCheckBox;
            TreeView.OnCheckBoxCheck -= NodeCheckBoxChecked;
            TreeView.OnInitTextBlock += InitNodeTextBlock;
            TreeView.OnInitCheckBox += InitNodeCheckBox;
            TreeView.OnCheckBoxCheck += NodeCheckBoxChecked;

            _rootNode = new ExtendedTreeviewItem(TreeView, _rootDirectory, 0);
            // The root follows the same Tag convention as every other node: name in Tag, full path
            // in Tag2, kind in Tag3. Its path in Tag2 seeds the directory walk.
            _rootNode.Tag = Path.GetFileName(_rootDirectory);
            _rootNode.Tag2 = _rootDirectory;
            _rootNode.Tag3 = NodeType.Folder;

            _rootNode.SetControlType(0, ControlType.TextBlock);

            TreeView.Items.Add(_rootNode);
            #endregion

            BuildTreeviewNode(_rootNode);

            _isPopulating = false;
        }

        private void BuildTreeviewNode(ExtendedTreeviewItem parent)
        {
            #region Generate Folder Node
            // Only the immediate subdirectories are listed here; deeper levels come from the
            // recursive call for folder nodes.
            string[] directories = Directory.GetDirectories((string)parent.Tag2);

            for (int i = 0; i < directories.Length; i++)
            {
                string path = directories[i];

                #region Generate Project Node
                // A project folder ends the descent, because the continue below skips the folder
                // branch, so subfolders inside a project folder are never scanned.
                if (ContainsProjectFile(path))
                {
                    // A project with no study passing the module filter gets no node at all, so
                    // the tree never shows empty project nodes.
                    if (!HasMatchingStudies(path))
                        continue;

                    // Process project file
                    ProjectViewModel factory = new ProjectViewModel(_application);
                    factory.OpenProject(path);

                    // Project node
                    var projectNode = new ExtendedTreeviewItem(TreeView, "Project Node", parent.Level + 1);

                    // Set up project node info
                    projectNode.Tag = Path.GetFileName(path);
                    projectNode.Tag2 = path;
                    projectNode.Tag3 = NodeType.Project;

                    projectNode.SetControlType(0, ControlType.TextBlock);

                    parent.Items.Add(projectNode);

                    // Generate studies into project node
                    foreach (var study in factory.GetStudies())
                    {
                        if (!IsStudyMatchingFilter(study))
                            continue;

                        ExtendedTreeviewItem studyNode = new ExtendedTreeviewItem(TreeView, "Study Node", projectNode.Level + 1);

                        studyNode.Tag = study.StudyName;
                        // This combined path, project folder plus study name, is the key compared
                        // against the selection list. For example, project "Root/Pump" with study
                        // "S1" gives "Root/Pump/S1".
                        studyNode.Tag2 = Path.Combine(path, study.StudyName);
                        studyNode.Tag3 = NodeType.Study;

                        // Only study nodes get a checkbox; project and folder nodes use text
                        // blocks, so only study paths can enter the selection list.
                        studyNode.SetControlType(0, ControlType.CheckBox);

                        projectNode.Items.Add(studyNode);
                    }

                    continue;
                }
                #endregion

                // Project subfolders
                if (HasMatchingSubfolder(path))
                {
                    // Folder node
                    ExtendedTreeviewItem folderNode = new ExtendedTreeviewItem(TreeView, "Folder Node", parent.Level + 1);

                    // Initialize folder node
                    folderNode.Tag = Path.GetFileName(path);
                    folderNode.Tag2 = path;
                    folderNode.Tag3 = NodeType.Folder;

                    folderNode.SetControlType(0, ControlType.TextBlock);

                    parent.Items.Add(folderNode);

                    // The recursion runs only after HasMatchingSubfolder confirmed a matching
                    // project somewhere below. As a result, every folder node added leads to at
                    // least one checkable study.
                    BuildTreeviewNode(folderNode);
                }
            }
            #endregion
        }

        private void InitNodeTextBlock(ExtendedTreeviewItem parent, TextBlock view, string descriptor, int index1)
        {
            // Tag holds the display name for every node kind, including the root.
            view.Text = (string)parent.Tag;

            // Bolding the text of Project and Folder nodes, colouring Project nodes
            if ((NodeType)parent.Tag3 == NodeType.Project || (NodeType)parent.Tag3 == NodeType.Folder)
            {
                #region Project and Folder Node Properties
                view.FontWeight = FontWeights.Bold;
                #endregion
            }

            if ((NodeType)parent.Tag3 == NodeType.Project)
                view.Foreground = Brushes.Navy;
        }

        /// <summary>
        /// Marks a study as checked when its full path is already in the selection list, using an
        /// exact string comparison. This lets paths passed in by the caller show up preselected.
        /// </summary>
        private void InitNodeCheckBox(ExtendedTreeviewItem parent, CheckBox view, string descriptor, int index1)
        {
            #region Fetch Node's Directory and Select if within Collection
            (view.Content, view.IsChecked) = ((string)parent.Tag, _selectedStudyDirectories.Contains((string)parent.Tag2));
            #endregion
        }

        /// <summary>
        /// Handles checkbox table element click event
        /// </summary>
        private void NodeCheckBoxChecked(ExtendedTreeviewItem parent, CheckBox view, string descriptor, int index1)
        {
            // Ignores checkbox events raised while the tree is still being populated.
            if (_isPopulating)
                return;

            #region Collecting and Deleting Node's Directory
            string directory = (string)parent.Tag2;

            // The Contains guards keep the list free of duplicates and make repeated check or
            // uncheck events harmless.
            if (view.IsChecked.Value)
            {
                if (!_selectedStudyDirectories.Contains(directory))
                    _selectedStudyDirectories.Add(directory);
            }
            else
            {
                if (_selectedStudyDirectories.Contains(directory))
                    _selectedStudyDirectories.Remove(directory);
            }
            #endregion
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Validate if Project file is within path
        /// </summary>
        /// <param name="path">Returned folder path</param>
        /// <returns>true or false, whether project file is found</returns>
        private bool ContainsProjectFile(string path)
        {
            #region Project Validation

            // The folder's own name, which the project file's base name must equal.
            string directory = Path.GetFileName(path);

            string[] files = Directory.GetFiles(path, "*.v1.1-project");
            for (int i = 0; i < files.Length; i++)
            {
                #region Process Filename Validation
                // Strips two extensions, because the pattern's suffix contains an extra dot. For
                // example, "Pump.v1.1-project" becomes "Pump.v1" and then "Pump", which matches a
                // folder named "Pump".
                string filename = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(files[i]));

                // Validate the project file folder name
                if (directory == filename)
                    return true;
                #endregion
            }

            #endregion

            #region Post-Conditions
            return false;
            #endregion
        }

        /// <summary>
        /// Validate if a subfolder holds a project with matching studies
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <returns>true or false, whether a project with matching studies is found below the folder</returns>
        private bool HasMatchingSubfolder(string path)
        {
            #region Generate Node File

            // Mirrors BuildTreeviewNode's walk: it stops at project folders and recurses into the
            // rest, returning true at the first project with a matching study.
            var directories = Directory.GetDirectories(path);

            for (int i = 0; i < directories.Length; i++)
            {
                string directory = directories[i];

                // A project folder without matching studies is not searched deeper, matching how
                // the tree builder treats project folders.
                if (ContainsProjectFile(directory))
                {
                    if (HasMatchingStudies(directory))
                        return true;
                }
                else if (HasMatchingSubfolder(directory))
                    return true;
            }

            #endregion
            return false;
        }

        private bool HasMatchingStudies(string path)
        {
            #region Generate Node File

            // Becomes true if any study passes the filter. The loop still visits every remaining
            // study after the first match.
            bool flag = false;

            ProjectViewModel factory = new ProjectViewModel(_application);

            factory.OpenProject(path);

            foreach (var study in factory.GetStudies())
            {
                #region Valdiate Step
                if (!IsStudyMatchingFilter(study))
                    continue;
                #endregion

                flag = true;
            }

            #endregion

            #region Post-Conditions
            return flag;
            #endregion
        }

        private bool IsStudyMatchingFilter(StudyModel model)
        {
            #region Validate Step

            // Each known filter value maps to one study type, except All, which accepts every
            // study.
            if (_moduleFilter == ObdanixModuleFilter.All)
                return true;

            else if (_moduleFilter == ObdanixModuleFilter.MetaPiping)
                return model.Type == ObdanixModule.MetaPiping;

            else if (_moduleFilter == ObdanixModuleFilter.MetaInformation)
                return model.Type == ObdanixModule.Metainformation;

            // Any filter value other than the three handled above excludes every study.
            return false;

            #endregion
        }
        #endregion
    }
}
