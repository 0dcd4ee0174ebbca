/*
 * Shows a checkbox tree of the folders, project folders and studies found under a starting
 * directory, and lets the user pick projects or studies. The picks are kept in two index-aligned
 * lists of paths and IDs. The constructor builds the tree at once: InitializeTree adds a root,
 * then either lists one project or walks the subfolders recursively. A folder appears only if some
 * project below it has a study that IsStudyAccepted lets through. The tree's init callbacks set
 * each row's text, style and checked state from the item tags and the current selection, and the
 * check callback edits the lists as boxes change.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Interaction logic for SelectStudiesWindow.xaml
    /// </summary>
    public partial class SelectStudiesWindow : Window
    {
        private IObdanixApplication m_ObdanixApplication;
        private ObdanixModuleFilter m_moduleFilter;
        /// <summary>
        /// Decides whether project rows or study rows get checkboxes, and whether checking a box
        /// replaces the selection (the One modes) or adds to it.
        /// </summary>
        private ProjectSelectionType m_projectSelectionType;
        /// <summary>
        /// Directory shown at the root; it may itself be a project folder or a folder to search.
        /// </summary>
        private string m_projectFilePath;
        /// <summary>
        /// Index-aligned with m_SelectedStudyIDs: entry n of one list belongs to entry n of the
        /// other, and a checked project row contributes the ID -1.
        /// </summary>
        private List<string> m_SelectedStudyDirPaths;
        private List<int> m_SelectedStudyIDs;
        private Obdanix.Treeview.ExtendedTreeviewItem m_rootItem;
        /// <summary>
        /// True only while InitializeTree runs, so TreeView_CheckBoxCheck ignores any check event
        /// raised during the build.
        /// </summary>
        private bool m_initLoginOnly;
        /// <summary>
        /// Last checked box in the single-selection modes; it is unchecked when another box gets
        /// checked.
        /// </summary>
        private CheckBox m_StudyCheckBox;

        /// <summary>
        /// Lists under aDirectory the studies that aFilter and aSelectionType accept; the given
        /// names and IDs (null for none) are the starting selection.
        /// </summary>
        public SelectStudiesWindow(IObdanixApplication aApplication, ObdanixModuleFilter aFilter, ProjectSelectionType aSelectionType,
            string aDirectory, List<string> aStudyDirectories, List<int> aStudyIDs)
        {
            InitializeComponent();
            m_ObdanixApplication = aApplication;
            m_moduleFilter = aFilter;
            m_projectSelectionType = aSelectionType;
            m_projectFilePath = aDirectory;
            // The caller's lists are kept and edited in place, not copied, so a caller passing its
            // own lists sees every change whether the dialog ends with OK or Cancel; null starts
            // an empty selection.
            m_SelectedStudyDirPaths = aStudyDirectories ?? new List<string>();
            m_SelectedStudyIDs = aStudyIDs ?? new List<int>();
            InitializeTree();
        }

        /// <summary>
        /// Sets DialogResult so ShowDialog returns true to the caller, who then reads the two
        /// getters.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Returns the live list edited by the check handler, which is the caller's own instance
        /// when one was passed in.
        /// </summary>
        public List<string> GetSelectedStudyDirectories()
        {
            return m_SelectedStudyDirPaths;
        }

        public List<int> GetSelectedStudyIDs()
        {
            return m_SelectedStudyIDs;
        }

        private void InitializeTree()
        {
            m_initLoginOnly = true;

            TreeView.Clear();

            // setup the working area               
            TreeView.Columns1[0].Width = 540;

            // Removing each handler before adding it keeps it attached once if the tree is built
            // again.
            TreeView.OnInitTextBlock -= TreeView_InitTextBlock;
            TreeView.OnInitCheckBox -= TreeView_InitCheckBox;
            TreeView.OnCheckBoxCheck -= TreeView_CheckBoxCheck;
            TreeView.OnInitTextBlock += TreeView_InitTextBlock;
            TreeView.OnInitCheckBox += TreeView_InitCheckBox;
            TreeView.OnCheckBoxCheck += TreeView_CheckBoxCheck;

            // Every item carries its shown name in Tag, its path in Tag2 and its NodeType in Tag3;
            // project and study rows also carry an ID in Tag4, while the root is a text row with
            // no Tag4.
            m_rootItem = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1028), 0);
            m_rootItem.Tag = Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1032);
            m_rootItem.Tag2 = m_projectFilePath;
            m_rootItem.Tag3 = NodeType.Folder;
            m_rootItem.SetControlType(0, ControlType.TEXTBLOCK);
            TreeView.Items.Add(m_rootItem);

            // If the starting directory is itself a project, only that project is listed;
            // otherwise its subfolders are searched.
            if (IsProjectFolder(m_projectFilePath))
            {
                AddProjectItems(m_rootItem, m_projectFilePath);
            }
            else
            {
                AddFolderItems(m_rootItem);
            }

            m_initLoginOnly = false;
        }

        private void AddProjectItems(Obdanix.Treeview.ExtendedTreeviewItem parent, string filePath)
        {
            // Projects with no accepted study are left out entirely, even in the project selection
            // modes.
            if (!ProjectHasMatchingStudies(filePath))
            {
                return;
            }

            var project = new ProjectViewModel(m_ObdanixApplication);
            project.OpenProject(filePath);

            Obdanix.Treeview.ExtendedTreeviewItem i;

            i = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(988), parent.Level + 1);
            i.Tag = Path.GetFileName(filePath);
            i.Tag2 = filePath;
            i.Tag3 = NodeType.Project;
            // Projects have no study ID, so -1 is what the check handler stores in the ID list
            // when a project row is checked.
            i.Tag4 = -1;

            if ((m_projectSelectionType == ProjectSelectionType.OneProject) ||
                (m_projectSelectionType == ProjectSelectionType.AllProjects))
            {
                i.SetControlType(0, ControlType.CheckBox);
            }
            else
            {
                i.SetControlType(0, ControlType.TEXTBLOCK);
            }

            parent.Items.Add(i);

            // In the two project modes no studies are listed, so only project rows can be checked.
            if ((m_projectSelectionType == ProjectSelectionType.OneStudy) ||
                (m_projectSelectionType == ProjectSelectionType.AllStudies) ||
                (m_projectSelectionType == ProjectSelectionType.OneStudyOfProject) ||
                (m_projectSelectionType == ProjectSelectionType.AllStudiesOfProject))
            {
                // add all the studies from the selected file
                foreach (StudyModel study in project.GetStudies())
                {
                    // filter the study type
                    if (!IsStudyAccepted(study))
                    {
                        continue;
                    }

                    Obdanix.Treeview.ExtendedTreeviewItem subitem;

                    subitem = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(552), i.Level + 1);
                    subitem.Tag = study.StudyName;
                    // The study path is the project folder plus the study name, for example folder
                    // Plant1 and study A give Plant1 joined with A; this path is the key the
                    // selection lists are matched on.
                    subitem.Tag2 = Path.Combine(filePath, study.StudyName);
                    subitem.Tag3 = NodeType.Study;
                    subitem.Tag4 = study.Id;
                    subitem.SetControlType(0, ControlType.CheckBox);
                    i.Items.Add(subitem);
                }
            }
        }

        private void AddFolderItems(Obdanix.Treeview.ExtendedTreeviewItem parent)
        {
            // Walks depth first: project folders become project rows and are not searched further,
            // folders with an accepted project somewhere below become folder rows and are walked,
            // and every other folder is dropped.
            var dirs = Directory.GetDirectories((string)parent.Tag2);

            foreach (var d in dirs)
            {
                if (IsProjectFolder(d))
                {
                    AddProjectItems(parent, d);
                }
                else if (ContainsProjects(d))
                {
                    Obdanix.Treeview.ExtendedTreeviewItem item;

                    item = new Obdanix.Treeview.ExtendedTreeviewItem(TreeView, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1036), parent.Level + 1);
                    item.Tag = Path.GetFileName(d);
                    item.Tag2 = d;
                    item.Tag3 = NodeType.Folder;

                    item.SetControlType(0, ControlType.TEXTBLOCK);

                    parent.Items.Add(item);
                    AddFolderItems(item);
                }
            }
        }

        private void TreeView_InitTextBlock(Obdanix.Treeview.ExtendedTreeviewItem item, TextBlock textblock, string text, int level)
        {
            // Rows show Tag rather than the text argument.
            textblock.Text = (string)item.Tag;

            if (((NodeType)item.Tag3 == NodeType.Folder) || ((NodeType)item.Tag3 == NodeType.Project))
            {
                textblock.FontWeight = FontWeights.Bold;
            }

            if ((NodeType)item.Tag3 == NodeType.Project)
            {
                textblock.Foreground = Brushes.Navy;
            }
        }

        private void TreeView_InitCheckBox(Obdanix.Treeview.ExtendedTreeviewItem item, CheckBox checkbox, string text, int level)
        {
            string studyPath = (string)item.Tag2;
            _ = (int)item.Tag4; // studyid

            // A box starts checked when its path is already in the selection, which is how the
            // starting paths restore their checks.
            checkbox.IsChecked = m_SelectedStudyDirPaths.Contains(studyPath);
            checkbox.Content = (string)item.Tag;

            if (((NodeType)item.Tag3 == NodeType.Folder) || ((NodeType)item.Tag3 == NodeType.Project))
            {
                checkbox.FontWeight = FontWeights.Bold;
            }

            if ((NodeType)item.Tag3 == NodeType.Project)
            {
                checkbox.Foreground = Brushes.Navy;
            }

            if (!checkbox.IsChecked.Value)
            {
                return;
            }

            // Only these two modes remember a prechecked box, so a later check in them can clear
            // it.
            if ((m_projectSelectionType == ProjectSelectionType.OneProject) || (m_projectSelectionType == ProjectSelectionType.OneStudy))
            {
                m_StudyCheckBox = checkbox;
            }
        }

        private void TreeView_CheckBoxCheck(Obdanix.Treeview.ExtendedTreeviewItem item, CheckBox checkbox, string text, int level)
        {
            if (m_initLoginOnly)
            {
                return;
            }

            string dirPath = (string)item.Tag2;
            int studyID = (int)item.Tag4;

            // These three modes keep at most one entry; the other modes collect many.
            bool singleSelection = (m_projectSelectionType == ProjectSelectionType.OneProject) ||
                                   (m_projectSelectionType == ProjectSelectionType.OneStudy) ||
                                   (m_projectSelectionType == ProjectSelectionType.OneStudyOfProject);

            // update the content of SelectedStudyDirPath
            if (checkbox.IsChecked.Value)
            {
                if (singleSelection)
                {
                    // Example: in OneStudy with [A] selected, checking B leaves the lists holding
                    // only B and its ID.
                    m_SelectedStudyDirPaths.Clear();
                    m_SelectedStudyIDs.Clear();
                    m_SelectedStudyDirPaths.Add(dirPath);
                    m_SelectedStudyIDs.Add(studyID);
                }
                else if (!m_SelectedStudyDirPaths.Contains(dirPath))
                {
                    m_SelectedStudyDirPaths.Add(dirPath);
                    m_SelectedStudyIDs.Add(studyID);
                }
            }
            else
            {
                if (m_SelectedStudyDirPaths.Contains(dirPath))
                {
                    // The ID is removed at the same position as the path, so both lists stay
                    // aligned even when several entries share an ID.
                    int index = m_SelectedStudyDirPaths.IndexOf(dirPath);
                    m_SelectedStudyDirPaths.RemoveAt(index);
                    m_SelectedStudyIDs.RemoveAt(index);
                }
            }

            if (!checkbox.IsChecked.Value)
            {
                return;
            }

            if (singleSelection)
            {
                // Unchecking the earlier box keeps only one checked on screen; if that raises this
                // handler for the old box, its path is no longer in the list, so the lists stay as
                // they are.
                if (m_StudyCheckBox != null && m_StudyCheckBox != checkbox)
                {
                    m_StudyCheckBox.IsChecked = false;
                }

                m_StudyCheckBox = checkbox;
            }
        }

        // Precheck a project folder to determine if it has project files
        private bool IsProjectFolder(string dirPath)
        {
            string dirName = Path.GetFileName(dirPath);
            // A folder counts as a project when it holds a file matching this pattern whose name
            // without extension equals the folder name exactly, case included; folder Plant1
            // holding a matching file named Plant1 qualifies.
            var filelist = Directory.GetFiles(dirPath, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1040));

            foreach (var f in filelist)
            {
                string s = Path.GetFileNameWithoutExtension(f);

                if (dirName == s)
                {
                    return true;
                }
            }

            return false;
        }

        private bool ContainsProjects(string dirPath)
        {
            // Same walk as AddFolderItems, but it stops at the first project below with an
            // accepted study; project folders are tested, not searched inside.
            var dirs = Directory.GetDirectories(dirPath);

            for (int n = 0; n < dirs.Length; ++n)
            {
                string subdir = dirs[n];

                if (IsProjectFolder(subdir))
                {
                    if (ProjectHasMatchingStudies(subdir))
                    {
                        return true;
                    }
                }
                else if (ContainsProjects(subdir))
                {
                    return true;
                }
            }

            return false;
        }

        private bool ProjectHasMatchingStudies(string filePath)
        {
            bool ret = false;
            // Opens the project only to scan its studies and stops at the first accepted one; a
            // project with no studies gives false.
            var project = new ProjectViewModel(m_ObdanixApplication);
            project.OpenProject(filePath);

            foreach (StudyModel study in project.GetStudies())
            {
                // filter the study type
                if (IsStudyAccepted(study))
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        private bool IsStudyAccepted(StudyModel study)
        {
            // Each of the two named filters accepts only studies of the matching module type.
            switch (m_moduleFilter)
            {
                case ObdanixModuleFilter.kPipingSystem:

                    return study.Type == ObdanixModule.kPipingSystem;

                case ObdanixModuleFilter.kPiping:

                    return study.Type == ObdanixModule.kPiping;

                default:
                    break;
            }

            // A filter cast from -1 reaches here through default and accepts every study; any
            // other unlisted filter value rejects them all.
            if ((int)m_moduleFilter == -1) /* no type filtering */
            {
                return true;
            }

            return false;
        }
    }
}
