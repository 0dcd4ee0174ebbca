using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Helper;
using Obdanix.SDK;

namespace Obdanix.Controls
{
    /// <summary>
    /// Folder and file tree of a directory, handed out by the host. The owner's callback hears what
    /// the user does (selection, double click, creation, removal) and tells which entries are
    /// files and which may be listed or removed.
    /// </summary>
    public partial class FileHierarchyPage : Page
    {
        private IObdanixApplication m_Application;
        private string m_RootDirectory;
        /// <summary>
        /// A search pattern such as "*.js" lists the matching files; any other text names the
        /// kind of item and every file is listed.
        /// </summary>
        private string m_Filter;
        private Func<string, HierarchyEventType, bool> m_OnEvent;

        public FileHierarchyPage()
        {
            InitializeComponent();
        }

        public void SetApplication(IObdanixApplication aApplication, string aRootDirectory, string aFilter, Func<string, HierarchyEventType, bool> aOnEvent)
        {
            m_Application = aApplication;
            m_RootDirectory = aRootDirectory;
            m_Filter = aFilter;
            m_OnEvent = aOnEvent;
        }

        public void TranslateAll()
        {
            if (m_Application == null) return;
            NewFolderButton.Content = m_Application.GetTranslated("New folder");
            NewFileButton.Content = m_Application.GetTranslated("New");
            RemoveButton.Content = m_Application.GetTranslated("Remove");
        }

        public void SetWidth(double aWidth)
        {
            Width = aWidth;
        }

        /// <summary>
        /// Adds a button of the owner to the page's buttons.
        /// </summary>
        public void AddButton(string aContent, string aToolTip, RoutedEventHandler aOnClick)
        {
            Button button = new Button { Content = aContent, ToolTip = aToolTip, Margin = new Thickness(2) };
            button.Click += aOnClick;
            ButtonPanel.Children.Add(button);
        }

        /// <summary>
        /// Rebuilds the tree from the disk, keeping the expanded folders and the selection.
        /// </summary>
        public void Refresh()
        {
            HashSet<string> expanded = new HashSet<string>(AllNodes(HierarchyTree.Items).Where(node => node.IsExpanded).Select(node => (string)node.Tag));
            string selected = SelectedPath;
            HierarchyTree.Items.Clear();
            if (string.IsNullOrEmpty(m_RootDirectory) || !Directory.Exists(m_RootDirectory)) return;

            TreeViewItem root = new TreeViewItem { Header = Path.GetFileName(m_RootDirectory.TrimEnd(Path.DirectorySeparatorChar)), Tag = m_RootDirectory, IsExpanded = true };
            Fill(root, expanded);
            HierarchyTree.Items.Add(root);
            TreeViewItem previous = AllNodes(HierarchyTree.Items).FirstOrDefault(node => (string)node.Tag == selected);
            if (previous != null) previous.IsSelected = true;
        }

        /// <summary>
        /// The folders of aDirectory, then its files that match the filter and that the owner
        /// authorizes, each sorted by name.
        /// </summary>
        public static List<string> GetEntries(string aDirectory, string aFilter, Func<string, HierarchyEventType, bool> aOnEvent)
        {
            string pattern = !string.IsNullOrEmpty(aFilter) && aFilter.Contains("*") ? aFilter : "*";
            List<string> entries = Directory.GetDirectories(aDirectory).OrderBy(path => path, StringComparer.OrdinalIgnoreCase).ToList();
            entries.AddRange(Directory.GetFiles(aDirectory, pattern).OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
                .Where(path => aOnEvent == null || aOnEvent(path, HierarchyEventType.isFileAuthorized)));
            return entries;
        }

        /// <summary>
        /// True when the owner takes the entry as a file (a leaf of the tree); without an owner,
        /// the files of the disk.
        /// </summary>
        public static bool IsFile(string aPath, Func<string, HierarchyEventType, bool> aOnEvent)
        {
            return aOnEvent == null ? File.Exists(aPath) : aOnEvent(aPath, HierarchyEventType.isFile);
        }

        private void Fill(TreeViewItem aNode, HashSet<string> aExpanded)
        {
            foreach (string path in GetEntries((string)aNode.Tag, m_Filter, m_OnEvent))
            {
                TreeViewItem node = new TreeViewItem { Header = Path.GetFileName(path), Tag = path };
                if (!IsFile(path, m_OnEvent) && Directory.Exists(path))
                {
                    node.IsExpanded = aExpanded.Contains(path);
                    Fill(node, aExpanded);
                }
                aNode.Items.Add(node);
            }
        }

        private static IEnumerable<TreeViewItem> AllNodes(ItemCollection aItems)
        {
            foreach (TreeViewItem node in aItems.OfType<TreeViewItem>())
            {
                yield return node;
                foreach (TreeViewItem child in AllNodes(node.Items))
                    yield return child;
            }
        }

        private string SelectedPath
        {
            get { return HierarchyTree.SelectedItem is TreeViewItem node ? (string)node.Tag : null; }
        }

        /// <summary>
        /// The folder that new entries go to: the selected folder, the folder of the selected file,
        /// or the root.
        /// </summary>
        private string TargetDirectory
        {
            get
            {
                string path = SelectedPath;
                if (path == null) return m_RootDirectory;
                return Directory.Exists(path) && !IsFile(path, m_OnEvent) ? path : Path.GetDirectoryName(path);
            }
        }

        private bool Raise(string aPath, HierarchyEventType aEventType)
        {
            return m_OnEvent == null || m_OnEvent(aPath, aEventType);
        }

        private void HierarchyTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (SelectedPath != null)
                Raise(SelectedPath, HierarchyEventType.OnSelected);
        }

        private void HierarchyTree_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SelectedPath != null)
                Raise(SelectedPath, HierarchyEventType.OnDoubleClick);
        }

        private void NewFolderButton_Click(object sender, RoutedEventArgs e)
        {
            string directory = TargetDirectory;
            if (directory == null) return;
            string name = new EditWindow().ShowModal(NewFolderButton.Content.ToString(), NewFolderButton.Content.ToString(), "", "OK", "Cancel");
            if (string.IsNullOrWhiteSpace(name)) return;
            string path = Path.Combine(directory, name);
            Directory.CreateDirectory(path);
            Raise(path, HierarchyEventType.OnFolderCreated);
            Refresh();
        }

        private void NewFileButton_Click(object sender, RoutedEventArgs e)
        {
            // An owner that creates its files in its own way answers false; otherwise the page
            // asks for the name and the owner writes the file at that path.
            string directory = TargetDirectory;
            if (directory == null) return;
            if (Raise(directory, HierarchyEventType.userFileCreation))
            {
                string name = new EditWindow().ShowModal(NewFileButton.Content.ToString(), NewFileButton.Content.ToString(), "", "OK", "Cancel");
                if (string.IsNullOrWhiteSpace(name)) return;
                Raise(Path.Combine(directory, name), HierarchyEventType.OnFileCreated);
            }
            Refresh();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            string path = SelectedPath;
            if (path == null || path == m_RootDirectory || !Raise(path, HierarchyEventType.canRemoveSelected)) return;
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else if (File.Exists(path))
                File.Delete(path);
            Raise(path, HierarchyEventType.OnSelectedRemoved);
            Refresh();
        }
    }
}
