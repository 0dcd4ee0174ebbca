/*
 * Builds and runs a settings tree for two lists of registered directories, one for projects and
 * one for data, both held by a DataSourceViewModel. SetApplication stores the application and view
 * model, records where each list's current directory sits, and builds the tree. InitializeTreeview
 * rebuilds the tree from scratch after every add or remove, so each row's tag always equals its
 * position in the list. The tree calls back into the Init handlers to fill each cell by its tag
 * name, and into the change and click handlers when the user picks, adds or removes a directory.
 * Picking a directory first probes write access, then updates the view model and informs the
 * application or its observer plugins.
 */
using Obdanix.SDK;
using Obdanix.DataSource;
using Obdanix.Python;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using Obdanix.Treeview;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for DataSourcePage.xaml
    /// </summary>
    public partial class DataSourcePage : Page
    {
        #region "Attributes"
        /// <summary>
        /// Host application; it receives the new data directory and, cast to a plugin registry,
        /// yields the project observers.
        /// </summary>
        private Obdanix.SDK.IObdanixApplication m_Application;
        /// <summary>
        /// Source of both directory lists and of the current directory in each; every row and combo
        /// box reads its values from it.
        /// </summary>
        private DataSourceViewModel m_DataSourceViewModel;
        /// <summary>
        /// Position of the current projects directory in the view model's list, or -1 from IndexOf
        /// when it is not there. The row at this position cannot be removed, so the value is
        /// recomputed after every change that can shift positions.
        /// </summary>
        private int m_CurrentProjectsDirectoryIndex;
        /// <summary>
        /// Same role as the projects index, for the data directory list.
        /// </summary>
        private int m_CurrentDatasDirectoryIndex;
        /// <summary>
        /// False while InitializeTreeview rebuilds the rows, so change events raised while cells
        /// are filled, such as a combo box getting its selection, are not treated as user choices.
        /// </summary>
        private bool m_TreeviewReady;
        #endregion

        #region "Methods"
        public DataSourcePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before the tree is used, since InitializeTreeview and every handler read
        /// m_DataSourceViewModel. Both indices come from IndexOf on the lists, so a current
        /// directory missing from its list gives -1, and then no row matches the removal guard.
        /// </summary>
        public void SetApplication(IObdanixApplication application, DataSourceViewModel aDataSourceViewModel)
        {
            m_Application = application;
            m_DataSourceViewModel = aDataSourceViewModel;
            List<string> projectDirs = m_DataSourceViewModel.GetProjectsDirectories();
            m_CurrentProjectsDirectoryIndex = projectDirs.IndexOf(m_DataSourceViewModel.GetCurrentProjectsDirectory());
            List<string> dataDirs = m_DataSourceViewModel.GetDatasDirectories();
            m_CurrentDatasDirectoryIndex = dataDirs.IndexOf(m_DataSourceViewModel.GetCurrentDatasDirectory());
            InitializeTreeview();
        }

        /// <summary>
        /// Rebuilds the whole tree: Categories at level 0, Projects and Datas at level 1, then
        /// under each an add row, one remove row per registered directory, and a directory picker.
        /// Expanded nodes are saved before the items are cleared and restored at the end, so a
        /// rebuild does not collapse what the user had opened.
        /// </summary>
        public void InitializeTreeview()
        {
            // Set first so the change handlers ignore events while cells are rebuilt; it is set
            // back to true only after the last item is added.
            this.m_TreeviewReady = false;
            this.TreeView.MemorizeExpands();
            this.TreeView.Items.Clear();

            // Each column set fixes its first column at 300. Extra columns are added only while a
            // set still has a single column, so repeated rebuilds do not keep adding columns. The
            // first set ends as label plus a 500 value column, the second as label plus a 20
            // button column, and the third as label, a 500 value column and a 20 button column.
            this.TreeView.Columns1[0].Width = 300;
            if (this.TreeView.Columns1.Count == 1)
            {
                this.TreeView.Columns1.Add(new TreeviewColumn("TreeviewColumn", 500));
            }
            this.TreeView.Columns2[0].Width = 300;
            if (this.TreeView.Columns2.Count == 1)
            {
                this.TreeView.Columns2.Add(new TreeviewColumn("TreeviewColumn", 20));
            }
            this.TreeView.Columns3[0].Width = 300;
            if (this.TreeView.Columns3.Count == 1)
            {
                this.TreeView.Columns3.Add(new TreeviewColumn("TreeviewColumn", 500));
                this.TreeView.Columns3.Add(new TreeviewColumn("TreeviewColumn", 20));
            }

            // Each handler is detached before it is attached again, so calling this method many
            // times leaves each handler subscribed once. A delegate built from the same method and
            // target compares equal, so the removal matches the earlier subscription.
            TreeView.OnInitTextBlock -= new ExtendedTreeview.InitTextBlockHandler(TreeView_InitTextBlock);
            TreeView.OnInitTextBox -= new ExtendedTreeview.InitTextBoxHandler(TreeView_InitTextBox);
            TreeView.OnInitComboBox -= new ExtendedTreeview.InitComboBoxHandler(TreeView_InitComboBox);
            TreeView.OnTextBoxChanged -= new ExtendedTreeview.TextBoxChangedHandler(TreeView_TextBoxChanged);
            TreeView.OnComboBoxChanged -= new ExtendedTreeview.ComboBoxChangedHandler(TreeView_ComboBoxChanged);
            TreeView.OnInitButton -= new ExtendedTreeview.InitButtonHandler(TreeView_InitButton);
            TreeView.OnButtonClick -= new ExtendedTreeview.ButtonClickHandler(TreeView_ButtonClick);

            TreeView.OnInitTextBlock += new ExtendedTreeview.InitTextBlockHandler(TreeView_InitTextBlock);
            TreeView.OnInitTextBox += new ExtendedTreeview.InitTextBoxHandler(TreeView_InitTextBox);
            TreeView.OnInitComboBox += new ExtendedTreeview.InitComboBoxHandler(TreeView_InitComboBox);
            TreeView.OnTextBoxChanged += new ExtendedTreeview.TextBoxChangedHandler(TreeView_TextBoxChanged);
            TreeView.OnComboBoxChanged += new ExtendedTreeview.ComboBoxChangedHandler(TreeView_ComboBoxChanged);
            TreeView.OnInitButton += new ExtendedTreeview.InitButtonHandler(TreeView_InitButton);
            TreeView.OnButtonClick += new ExtendedTreeview.ButtonClickHandler(TreeView_ButtonClick);

            ExtendedTreeviewItem categoryProject, itemProjectDirectory, itemProjectAdd, itemProjectRemove;
            ExtendedTreeviewItem categoryData, itemDataDirectory, itemDataAdd, itemDataRemove;
            ExtendedTreeviewItem categoryTotal;

            // currentColumns is switched before each group of items, so each item is built against
            // the column set whose column count matches its SetControlType calls.
            TreeView.currentColumns = ColumnsIndex.FIRST;
            // The number after the tag name follows the nesting: 0 for the root, 1 for the two
            // categories, and 2 and 3 for the rows below them.
            categoryTotal = new ExtendedTreeviewItem(TreeView, "Categories", 0);
            categoryTotal.SetControlType(0, ControlType.TEXTBLOCK);
            categoryTotal.SetControlType(1, ControlType.TEXTBLOCK);
            TreeView.Items.Add(categoryTotal);

            categoryProject = new ExtendedTreeviewItem(TreeView, "Projects", 1);
            categoryProject.SetControlType(0, ControlType.TEXTBLOCK);
            categoryProject.SetControlType(1, ControlType.TEXTBLOCK);
            categoryTotal.Items.Add(categoryProject);

            TreeView.currentColumns = ColumnsIndex.SECOND;
            // Second column set: a label and a narrow button column, which gets the plus icon in
            // TreeView_InitButton.
            itemProjectAdd = new ExtendedTreeviewItem(TreeView, "AddProject", 2);
            itemProjectAdd.SetControlType(0, ControlType.TEXTBLOCK);
            itemProjectAdd.SetControlType(1, ControlType.BUTTON);
            itemProjectAdd.ContextMenu = CreateContextMenu(itemProjectAdd, "AddProject");
            categoryProject.Items.Add(itemProjectAdd);

            // One remove row is built per registered projects directory. The tag is the
            // directory's position j; TreeView_InitTextBlock uses it to fetch the path, and the
            // remove handlers use it to find what to delete. For three directories the tags are 0,
            // 1 and 2.
            TreeView.currentColumns = ColumnsIndex.THIRD;
            int j = 0;
            foreach (string directory in m_DataSourceViewModel.GetProjectsDirectories())
            {
                itemProjectRemove = new ExtendedTreeviewItem(TreeView, "RemoveProject", 3);
                itemProjectRemove.Tag = j;
                itemProjectRemove.SetControlType(0, ControlType.TEXTBLOCK);
                itemProjectRemove.SetControlType(1, ControlType.TEXTBLOCK);
                itemProjectRemove.SetControlType(2, ControlType.BUTTON);
                // The context menu copies the tag when it is created, so the copy stays correct
                // only because every change rebuilds the tree.
                itemProjectRemove.ContextMenu = CreateContextMenu(itemProjectRemove, "RemoveProject");
                itemProjectAdd.Items.Add(itemProjectRemove);
                j++;
            }

            TreeView.currentColumns = ColumnsIndex.FIRST;
            // Back to the first set: a label plus a combo box filled in TreeView_InitComboBox.
            itemProjectDirectory = new ExtendedTreeviewItem(TreeView, "ProjectDirectory", 2);
            itemProjectDirectory.SetControlType(0, ControlType.TEXTBLOCK);
            itemProjectDirectory.SetControlType(1, ControlType.COMBOBOX);
            categoryProject.Items.Add(itemProjectDirectory);

            // The Datas branch mirrors Projects: a category, an add row with one remove row per
            // data directory, then the data directory picker.
            categoryData = new ExtendedTreeviewItem(TreeView, "Datas", 1);
            categoryData.SetControlType(0, ControlType.TEXTBLOCK);
            categoryData.SetControlType(1, ControlType.TEXTBLOCK);
            categoryTotal.Items.Add(categoryData);

            TreeView.currentColumns = ColumnsIndex.SECOND;
            itemDataAdd = new ExtendedTreeviewItem(TreeView, "AddData", 2);
            itemDataAdd.SetControlType(0, ControlType.TEXTBLOCK);
            itemDataAdd.SetControlType(1, ControlType.BUTTON);
            itemDataAdd.ContextMenu = CreateContextMenu(itemDataAdd, "AddData");
            categoryData.Items.Add(itemDataAdd);

            // Same three-column layout as the project rows; here the tag is the position in the
            // data directory list.
            TreeView.currentColumns = ColumnsIndex.THIRD;
            j = 0;
            foreach (string directory in m_DataSourceViewModel.GetDatasDirectories())
            {
                itemDataRemove = new ExtendedTreeviewItem(TreeView, "RemoveData", 3);
                itemDataRemove.Tag = j;
                itemDataRemove.SetControlType(0, ControlType.TEXTBLOCK);
                itemDataRemove.SetControlType(1, ControlType.TEXTBLOCK);
                itemDataRemove.SetControlType(2, ControlType.BUTTON);
                itemDataRemove.ContextMenu = CreateContextMenu(itemDataRemove, "RemoveData");
                itemDataAdd.Items.Add(itemDataRemove);
                j++;
            }

            TreeView.currentColumns = ColumnsIndex.FIRST;
            itemDataDirectory = new ExtendedTreeviewItem(TreeView, "DataDirectory", 2);
            itemDataDirectory.SetControlType(0, ControlType.TEXTBLOCK);
            itemDataDirectory.SetControlType(1, ControlType.COMBOBOX);
            categoryData.Items.Add(itemDataDirectory);

            this.TreeView.RestoreExpands();
            this.m_TreeviewReady = true;
        }

        /// <summary>
        /// Fills the text cells. Column 0 holds the row label and higher
        /// columns hold values. The tagType strings must match the names given when the items were
        /// created.
        /// </summary>
        private void TreeView_InitTextBlock(ExtendedTreeviewItem item, TextBlock textBlock, string tagType, int columnIndex)
        {
            int tag;
            LinearGradientBrush LinearBrush;

            // Each case sets the text and look for one tag name; a tag name with no case leaves
            // the text block as the tree created it.
            switch (tagType)
            {
                case "Categories":
                    // Vertical gradient from silver at the top to gray at the bottom: the start
                    // and end points share x 0.5 and run from y 0 to y 1.
                    LinearBrush = new LinearGradientBrush();
                    LinearBrush.GradientStops.Add(new GradientStop
                    {
                        Color = System.Windows.Media.Colors.Silver,
                        Offset = 0.0
                    });
                    LinearBrush.GradientStops.Add(new GradientStop
                    {
                        Color = System.Windows.Media.Colors.Gray,
                        Offset = 1.0
                    });

                    LinearBrush.StartPoint = new System.Windows.Point(0.5, 0);
                    LinearBrush.EndPoint = new System.Windows.Point(0.5, 1);

                    textBlock.Background = LinearBrush;
                    textBlock.Foreground = System.Windows.Media.Brushes.White;
                    textBlock.FontWeight = FontWeights.Normal;
                    textBlock.Height = 20;

                    // The root row serves as the header for the tree's two columns.
                    if (columnIndex == 0)
                    {
                        textBlock.Text = "Project Properties";
                    }
                    else
                    {
                        textBlock.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                        textBlock.Text = "Settings";
                    }
                    break;

                case "Projects":
                    if (columnIndex == 0)
                    {
                        textBlock.Foreground = System.Windows.Media.Brushes.Blue;
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.Text = "Projects";
                    }
                    else
                        textBlock.Text = "";
                    break;

                case "AddProject":
                    if (columnIndex == 0)
                    {
                        textBlock.Foreground = System.Windows.Media.Brushes.Black;
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.Text = "Directories";
                    }
                    else
                        textBlock.Text = "";
                    break;

                case "RemoveProject":
                    // The tag was stored as an int in InitializeTreeview, so the unboxing cast
                    // holds for these rows.
                    tag = (int)item.Tag;

                    if (columnIndex == 0)
                    {
                        // One-based label for the user: tag 0 shows "Directory 1".
                        textBlock.Text = string.Format("Directory {0}", tag + 1);
                    }
                    else
                    {
                        // A path that no longer exists on disk stays listed but is greyed out; the
                        // same existence check keeps it out of the combo box.
                        textBlock.Text = m_DataSourceViewModel.GetProjectsDirectoryByIndex(tag);
                        if (!System.IO.Directory.Exists(textBlock.Text))
                        {
                            textBlock.Foreground = System.Windows.Media.Brushes.Silver;
                        }
                    }
                    break;

                // Only the label is set here; column 1 of this row is a combo box, filled in
                // TreeView_InitComboBox.
                case "ProjectDirectory":
                    if (columnIndex == 0)
                    {
                        textBlock.Foreground = System.Windows.Media.Brushes.Black;
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.Text = "Project";
                    }
                    break;

                case "Datas":
                    if (columnIndex == 0)
                    {
                        textBlock.Foreground = System.Windows.Media.Brushes.Blue;
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.Text = "Datas";
                    }
                    else
                        textBlock.Text = "";
                    break;

                case "AddData":
                    if (columnIndex == 0)
                    {
                        textBlock.Foreground = System.Windows.Media.Brushes.Black;
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.Text = "Directories";
                    }
                    else
                        textBlock.Text = "";
                    break;

                case "RemoveData":
                    tag = (int)item.Tag;

                    if (columnIndex == 0)
                    {
                        // Same one-based numbering as the project rows, counted within the data
                        // list.
                        textBlock.Text = string.Format("Directory {0}", tag + 1);
                    }
                    else
                    {
                        // Missing data directories are greyed out in the same way as project
                        // directories.
                        textBlock.Text = m_DataSourceViewModel.GetDatasDirectoryByIndex(tag);
                        if (!System.IO.Directory.Exists(textBlock.Text))
                        {
                            textBlock.Foreground = System.Windows.Media.Brushes.Silver;
                        }
                    }
                    break;

                case "DataDirectory":
                    if (columnIndex == 0)
                    {
                        textBlock.Foreground = System.Windows.Media.Brushes.Black;
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.Text = "Data";
                    }
                    break;
            }
        }

        /// <summary>
        /// No row on this page is given a text box control, so there is nothing to fill.
        /// </summary>
        private void TreeView_InitTextBox(ExtendedTreeviewItem item, TextBox textBox, string tagType, int columnIndex)
        {

        }

        /// <summary>
        /// Lists only the registered directories that exist on disk at the time of filling. The
        /// current directory is then selected by value; if it was filtered out, it is not among the
        /// items and the box is left with no selection.
        /// </summary>
        private void TreeView_InitComboBox(ExtendedTreeviewItem item, ComboBox comboBox, string tagType, int columnIndex)
        {
            if (tagType == "ProjectDirectory")
            {
                System.Collections.Generic.List<string> projectDirs = m_DataSourceViewModel.GetProjectsDirectories();
                // Cleared first so that refilling a box does not duplicate its entries.
                comboBox.Items.Clear();
                foreach (string directory in projectDirs)
                {
                    if (System.IO.Directory.Exists(directory))
                    {
                        comboBox.Items.Add(directory);
                    }
                }

                comboBox.SelectedItem = m_DataSourceViewModel.GetCurrentProjectsDirectory();
            }
            else if (tagType == "DataDirectory")
            {
                // Same filtering and selection as the projects box, against the data list and the
                // current data directory.
                System.Collections.Generic.List<string> dataDirs = m_DataSourceViewModel.GetDatasDirectories();
                comboBox.Items.Clear();
                foreach (string directory in dataDirs)
                {
                    if (System.IO.Directory.Exists(directory))
                    {
                        comboBox.Items.Add(directory);
                    }
                }

                comboBox.SelectedItem = m_DataSourceViewModel.GetCurrentDatasDirectory();
            }
        }

        /// <summary>
        /// Sets a 16 by 16 icon as the button content: a plus for the two add rows and a minus for
        /// each directory's remove row. Any other tag name leaves the button untouched.
        /// </summary>
        private void TreeView_InitButton(ExtendedTreeviewItem item, Button button, string tagType, int columnIndex)
        {
            BitmapImage logo;
            Image ico;

            if (tagType == "AddProject")
            {
                logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri("../Images/plus.png", UriKind.Relative);
                logo.EndInit();

                ico = new Image();
                ico.Width = 16;
                ico.Height = 16;
                ico.Source = logo;
                button.Content = ico;
            }
            else if (tagType == "AddData")
            {
                logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri("../Images/plus.png", UriKind.Relative);
                logo.EndInit();

                ico = new Image();
                ico.Width = 16;
                ico.Height = 16;
                ico.Source = logo;
                button.Content = ico;
            }
            else if (tagType == "RemoveProject")
            {
                logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri("../Images/minus.png", UriKind.Relative);
                logo.EndInit();

                ico = new Image();
                ico.Width = 16;
                ico.Height = 16;
                ico.Source = logo;
                button.Content = ico;
            }
            else if (tagType == "RemoveData")
            {
                logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri("../Images/minus.png", UriKind.Relative);
                logo.EndInit();

                ico = new Image();
                ico.Width = 16;
                ico.Height = 16;
                ico.Source = logo;
                button.Content = ico;
            }
        }

        /// <summary>
        /// Only the readiness guard is present; no row on this page creates a text box.
        /// </summary>
        private void TreeView_TextBoxChanged(ExtendedTreeviewItem item, TextBox textBox, string tagType, int columnIndex)
        {
            if (!this.m_TreeviewReady)
                return;
        }

        /// <summary>
        /// Handles a pick in either directory combo box. The chosen folder is probed by creating
        /// and then deleting a .Test subfolder inside it. Only if the probe succeeds is the view
        /// model updated, so a failure leaves the current directory unchanged, and the box is set
        /// back to it.
        /// </summary>
        private void TreeView_ComboBoxChanged(ExtendedTreeviewItem item, ComboBox comboBox, string tagType, int columnIndex)
        {
            if (!this.m_TreeviewReady)
                return;

            if (tagType == "ProjectDirectory")
            {
                string newProjectsDirectory = (string)comboBox.SelectedItem;
                string directory;

                try
                {
                    // Write probe: CreateDirectory or Delete raises UnauthorizedAccessException
                    // when rights are missing and an IOException for other IO failures; both are
                    // caught below.
                    directory = Path.Combine(newProjectsDirectory, ".Test");
                    Directory.CreateDirectory(directory);
                    Directory.Delete(directory);

                    // The view model changes only after the probe succeeds. The index is then
                    // recomputed so the remove guard protects the newly current row.
                    m_DataSourceViewModel.SetCurrentProjectsDirectory(newProjectsDirectory);

                    System.Collections.Generic.List<string> projectDirectories = m_DataSourceViewModel.GetProjectsDirectories();
                    m_CurrentProjectsDirectoryIndex = projectDirectories.IndexOf(m_DataSourceViewModel.GetCurrentProjectsDirectory());

                    // Every plugin that supports IObdanixProjectObserver is told the new projects
                    // directory, read from the combo box selection.
                    var observers = (m_Application as Obdanix.SDK.IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectObserver>();
                    foreach (IObdanixProjectObserver observer in observers)
                        observer.CurrentProjectDataSourceChanged(comboBox.SelectedItem as string);
                }
                catch (System.UnauthorizedAccessException)
                {
                    MessageBox.Show("You do not have permission to modify this directory\nROLLING BACK change.");
                    // Reselecting the directory still stored as current undoes the user's pick in
                    // the box.
                    comboBox.SelectedItem = m_DataSourceViewModel.GetCurrentProjectsDirectory();
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(newProjectsDirectory + " is a read-only directory\nROLLING BACK change.");
                    comboBox.SelectedItem = m_DataSourceViewModel.GetCurrentProjectsDirectory();
                }
            }
            else if (tagType == "DataDirectory")
            {
                // Same probe and rollback as the projects branch; on success the application,
                // rather than the plugins, receives the new directory.
                string newDataFileDirectory = (string)comboBox.SelectedItem;

                string directory;

                try
                {
                    directory = Path.Combine(newDataFileDirectory, ".Test");
                    Directory.CreateDirectory(directory);
                    Directory.Delete(directory);

                    m_DataSourceViewModel.SetCurrentDatasDirectory(newDataFileDirectory);

                    List<string> dataDirectories = m_DataSourceViewModel.GetDatasDirectories();
                    m_CurrentDatasDirectoryIndex = dataDirectories.IndexOf(m_DataSourceViewModel.GetCurrentDatasDirectory());
                    // The path passed to the application is read back from the list at the
                    // recomputed index, so it is the list's own entry for the current directory.
                    m_Application.SetDatasDirectory(dataDirectories[m_CurrentDatasDirectoryIndex]);
                }
                catch (System.UnauthorizedAccessException)
                {
                    MessageBox.Show("You do not have permission to modify this directory\nROLLING BACK change.");
                    comboBox.SelectedItem = m_DataSourceViewModel.GetCurrentDatasDirectory();
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(newDataFileDirectory + " is a read-only directory\nROLLING BACK change.");
                    comboBox.SelectedItem = m_DataSourceViewModel.GetCurrentDatasDirectory();
                }
            }
        }

        /// <summary>
        /// Handles the plus and minus buttons. Add opens a folder picker; on OK with a non-blank
        /// path it registers the folder and rebuilds the tree so the new remove row appears, while
        /// cancel or a blank path does nothing. Remove uses the row's tag as the list position.
        /// </summary>
        private void TreeView_ButtonClick(ExtendedTreeviewItem item, Button button, string tagType, int columnIndex)
        {
            int index;
            string projectDir;
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog openFileDialog;

            if (tagType == "AddProject")
            {
                openFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
                openFileDialog.IsFolderPicker = true;
                if (openFileDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    // A blank folder name is ignored rather than registered.
                    if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
                        return;
                    m_DataSourceViewModel.AddProjectsDirectory(openFileDialog.FileName);

                    this.InitializeTreeview();
                    return;

                }
                else
                    return;
            }

            if (tagType == "AddData")
            {
                openFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
                openFileDialog.IsFolderPicker = true;
                if (openFileDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
                        return;

                    m_DataSourceViewModel.AddDatasDirectory(openFileDialog.FileName);

                    this.InitializeTreeview();
                    return;
                }
                else
                    return;
            }

            if (tagType == "RemoveProject")
            {
                index = (int)item.Tag;
                // The current directory cannot be removed; a click on the row at the stored
                // current index shows a message and stops.
                if (index == m_CurrentProjectsDirectoryIndex)
                {
                    MessageBox.Show("You cannot remove a system directory.");
                    return;
                }

                // The path is fetched by position, and the removal is then done by path.
                projectDir = m_DataSourceViewModel.GetProjectsDirectoryByIndex(index);
                m_DataSourceViewModel.DeleteProjectsDirectory(projectDir);

                // Positions shift after a removal, so the current index is recomputed. With [A, B,
                // C] and C current at 2, removing A leaves [B, C] and the index becomes 1; without
                // the recompute, the guard would point at the wrong row.
                List<string> projectDirs = m_DataSourceViewModel.GetProjectsDirectories();
                m_CurrentProjectsDirectoryIndex = projectDirs.IndexOf(m_DataSourceViewModel.GetCurrentProjectsDirectory());

                // Rebuilding renumbers the remaining rows' tags to match the shortened list.
                InitializeTreeview();
                return;
            }
            else if (tagType == "RemoveData")
            {
                index = (int)item.Tag;
                // Same guard, removal, recompute and rebuild as the project branch, applied to the
                // data list and its current index.
                if (index == m_CurrentDatasDirectoryIndex)
                {
                    MessageBox.Show("You cannot remove a system directory.");
                    return;
                }

                projectDir = m_DataSourceViewModel.GetDatasDirectoryByIndex(index);
                m_DataSourceViewModel.DeleteDatasDirectory(projectDir);

                List<string> dataDirs = m_DataSourceViewModel.GetDatasDirectories();
                m_CurrentDatasDirectoryIndex = dataDirs.IndexOf(m_DataSourceViewModel.GetCurrentDatasDirectory());

                InitializeTreeview();
                return;

            }
        }

        /// <summary>
        /// Builds the right-click menu for an add or remove row, offering the same action as that
        /// row's button; any other tag name gets null, so the row has no context menu. Remove menus
        /// copy the row's tag onto the menu item, because the click handler only receives the menu
        /// item as sender.
        /// </summary>
        private ContextMenu CreateContextMenu(ExtendedTreeviewItem item, string tagType)
        {
            ContextMenu contextMenu = null;
            MenuItem menuItem;

            if (tagType == "AddProject")
            {
                contextMenu = new ContextMenu();

                menuItem = new MenuItem();
                menuItem.Header = "Compute System Directory";
                menuItem.Click += new RoutedEventHandler(AddProjectMenuItem_Click);
                contextMenu.Items.Add(menuItem);
            }
            else if (tagType == "AddData")
            {
                contextMenu = new ContextMenu();

                menuItem = new MenuItem();
                menuItem.Header = "Compute System Directory";
                menuItem.Click += new RoutedEventHandler(AddDataMenuItem_Click);
                contextMenu.Items.Add(menuItem);
            }
            else if (tagType == "RemoveProject")
            {
                contextMenu = new ContextMenu();

                menuItem = new MenuItem();
                menuItem.Tag = item.Tag;
                menuItem.Header = "Unregister Directory";
                menuItem.Click += new RoutedEventHandler(RemoveProjectMenuItem_Click);
                contextMenu.Items.Add(menuItem);
            }
            else if (tagType == "RemoveData")
            {
                contextMenu = new ContextMenu();

                menuItem = new MenuItem();
                menuItem.Tag = item.Tag;
                menuItem.Header = "Unregister Directory";
                menuItem.Click += new RoutedEventHandler(RemoveDataMenuItem_Click);
                contextMenu.Items.Add(menuItem);
            }

            return contextMenu;
        }

        /// <summary>
        /// Menu counterpart of the AddProject button branch: pick a folder, register it unless the
        /// name is blank, then rebuild.
        /// </summary>
        private void AddProjectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog openFileDialog;
            openFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            openFileDialog.IsFolderPicker = true;
            if (openFileDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
                    return;
                m_DataSourceViewModel.AddProjectsDirectory(openFileDialog.FileName);

                this.InitializeTreeview();
                return;

            }
            else
                return;
        }

        /// <summary>
        /// Menu counterpart of the RemoveProject button branch; the list position comes from the
        /// menu item's tag, which CreateContextMenu copied from the row.
        /// </summary>
        private void RemoveProjectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int index;
            string dataDir;

            index = (int)((Control)sender).Tag;
            if (index == m_CurrentProjectsDirectoryIndex)
            {
                MessageBox.Show("You cannot remove a system directory.");
                return;
            }

            dataDir = m_DataSourceViewModel.GetProjectsDirectoryByIndex(index);
            m_DataSourceViewModel.DeleteProjectsDirectory(dataDir);

            List<string> projectDirs = m_DataSourceViewModel.GetProjectsDirectories();
            m_CurrentProjectsDirectoryIndex = projectDirs.IndexOf(m_DataSourceViewModel.GetCurrentProjectsDirectory());

            InitializeTreeview();
            return;
        }

        /// <summary>
        /// Menu counterpart of the AddData button branch, with the same blank-name check and
        /// rebuild.
        /// </summary>
        private void AddDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog openFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            openFileDialog.IsFolderPicker = true;
            if (openFileDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
                    return;

                m_DataSourceViewModel.AddDatasDirectory(openFileDialog.FileName);
                InitializeTreeview();
                return;
            }
            else
                return;
        }

        /// <summary>
        /// Menu counterpart of the RemoveData button branch; the current data directory is refused,
        /// and the index is recomputed before the rebuild because positions shift.
        /// </summary>
        private void RemoveDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int index;
            string dataDir;

            index = (int)((Control)sender).Tag;
            if (index == m_CurrentDatasDirectoryIndex)
            {
                MessageBox.Show("You cannot remove a system directory.");
                return;
            }

            dataDir = m_DataSourceViewModel.GetDatasDirectoryByIndex(index);
            m_DataSourceViewModel.DeleteDatasDirectory(dataDir);

            List<string> dataDirs = m_DataSourceViewModel.GetDatasDirectories();
            m_CurrentDatasDirectoryIndex = dataDirs.IndexOf(m_DataSourceViewModel.GetCurrentDatasDirectory());

            InitializeTreeview();
            return;
        }
        #endregion
    }
}
