/*
 * Shows a project's studies as tabs and, for the selected study, a workflow graph of bricks that
 * is rebuilt from graphViewModel.json in the study directory. UpdateGraph reloads that file,
 * creates a wrapper per node tag (handing unknown tags to plugins), re-creates the saved
 * connections by node and control name, and restores zoom and pan. The graph event handlers push
 * connection state into the brick wrappers, change the same graphViewModel instance and write it
 * back through SaveGraph. The backIn flag is shared by Update, UpdateGraph and the zoom and pan
 * handlers, so that a rebuild neither runs twice at once nor saves its own viewport reset. The
 * lower half packs studies and projects into zip archives and unpacks them, with dependencies
 * carried in an input_meta_l folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.IO.Compression;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Obdanix.SDK;
using System.Windows.Media.Effects;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.Helper;
using Obdanix.MetaPiping.Project;

namespace Obdanix.MetaPiping.Pages
{
    public partial class ProjectWorkflowPage
    {
        /// <summary>
        /// Host application: window title, settings, translations and, through a cast to the plugin
        /// registry, every plugin enumeration on this page.
        /// </summary>
        IObdanixApplication m_Application;
        /// <summary>
        /// Supplies the current project, study and study directory; set by InitializeComponents and
        /// read by almost every method, so it must be set before the first resize or tab change.
        /// </summary>
        public ProjectViewModel projectViewModel;
        /// <summary>
        /// One-shot request flag: ResizeStudiesTabControl sets it, and the next layout pass of the
        /// tab control recomputes the column width and clears it.
        /// </summary>
        bool watchOut = false;
        /// <summary>
        /// Re-entrancy guard, true while Update or UpdateGraph is rebuilding. The zoom and pan
        /// handlers also check it, so the viewport reset and restore done during a rebuild are not
        /// written back as if the user had changed them.
        /// </summary>
        bool backIn = false;
        /// <summary>
        /// Records that UpdateGraph was requested while a rebuild was running; the running call
        /// sees it at its end and rebuilds once more.
        /// </summary>
        bool updateNeeded = false;
        /// <summary>
        /// Null until SetSpecificationController. ExportStudy(StudyModel) and ImportProject return
        /// early while it is null; the archive-level export and import use it whenever
        /// specification or library files are involved.
        /// </summary>
        SpecController m_SpecificationController = null;
        /// <summary>
        /// Passed to every py brick UpdateGraph creates; null until SetCommandController.
        /// </summary>
        CommandController m_CommandController = null;
        /// <summary>
        /// Header page of the selected study tab, assigned by Update and by the tab selection
        /// handler.
        /// </summary>
        public StudyTabPage currentPage;
        /// <summary>
        /// Half the GraphView size, computed in GraphView_SizeChanged. UpdateGraph adds its X to
        /// every node's X when relocating, and ImportProject passes it to CreateNewProject.
        /// Example: a view 1200 wide gives X 600, so a node stored at X 100 is placed at 700.
        /// </summary>
        public Point GraphCenter;
        /// <summary>
        /// Wrapper of the last conception node built by UpdateGraph, used by
        /// UpdateconceptionGraphNode and the distant-study timer. UpdateGraph does not reset it
        /// before a rebuild, so it keeps its previous wrapper when the new graph has no conception
        /// node.
        /// </summary>
        public ConceptionGraphNode conceptionGraphNode;
        /// <summary>
        /// Wrapper of the last solver node built by UpdateGraph, refreshed by
        /// UpdateconceptionGraphNode; like the conception field it is not reset between rebuilds.
        /// </summary>
        public SolverGraphNode solverGraphNode;
        /// <summary>
        /// In-memory graph of the current study. UpdateGraph replaces it with a new instance loaded
        /// from disk, so edits made by handlers survive a rebuild only when SaveGraph has written
        /// them first.
        /// </summary>
        public GraphViewModel graphViewModel;
        /// <summary>
        /// Pending distant-study notification set by DistantStudyCreated and consumed by
        /// Page_LayoutUpdated; the empty string means nothing is pending.
        /// </summary>
        string m_DistantProjectName;
        string m_DistantProjectDirectory;
        /// <summary>
        /// Short one-shot timer that opens the conception editor 500 ms after a distant-study
        /// notification is handled.
        /// </summary>
        DispatcherTimer m_DistantProjectCreatedTimer;

        /// <summary>
        /// GraphView exists only after InitializeComponent, so the graph events are hooked right
        /// after it. The host and view model are still unset at this point; InitializeComponents
        /// must supply them before any handler that uses them runs.
        /// </summary>
        public ProjectWorkflowPage()
        {
            InitializeComponent();
            // Called only here, so each handler is subscribed once; calling it again would
            // subscribe every handler a second time.
            RegisterGraphEvents();
        }

        /// <summary>
        /// Only stores the two references; nothing is built here. The first Update, usually
        /// triggered by GraphView_SizeChanged, fills the tabs and the graph.
        /// </summary>
        public void InitializeComponents(IObdanixApplication aApplication, ProjectViewModel aProjectsViewModel)
        {
            m_Application = aApplication;
            projectViewModel = aProjectsViewModel;
        }

        private void RegisterGraphEvents()
        {
            // Starts at the origin so a rebuild that runs before the first resize shifts nothing.
            GraphCenter = new Point(0d, 0d);
            GraphView.MainGraph.OnInitObject += new Graph.Controls.Graph.InitObjectHander(MainGraph_OnInitObject);
            GraphView.MainGraph.OnNewConnection += new Graph.Controls.Graph.NewConnectionHander(MainGraph_OnNewConnection);
            ((RadDiagram)GraphView.MainGraph).SelectionChanged += MainGraph_SelectionChanged;
            GraphView.MainGraph.OnCheckConnectionCompatibility += new Graph.Controls.Graph.CompatibilityHander(MainGraph_OnCheckConnectionCompatibility);
            GraphView.MainGraph.OnMultipleConnectionHander += new Graph.Controls.Graph.MultipleConnectionHander(MainGraph_OnMultipleConnection);
            GraphView.MainGraph.OnTargetDeconnected += new Graph.Controls.Graph.TargetDeconnectedHander(MainGraph_OnTargetDeconnected);
            GraphView.MainGraph.OnMovedObject += new Graph.Controls.Graph.MovedObjectHander(MainGraph_OnMovedObject);
            GraphView.MainGraph.OnRemoveConnection += new Graph.Controls.Graph.RemoveConnectionHander(MainGraph_OnRemoveConnection);
            GraphView.MainGraph.OnZoomChanged += new Graph.Controls.Graph.ZoomHander(MainGraph_OnZoomChanged);
            GraphView.MainGraph.OnPanChanged += new Graph.Controls.Graph.PanHander(MainGraph_OnPanChanged);
        }

        /// <summary>
        /// Gives other components direct access to the graph control; nodes added through it are
        /// not recorded in graphViewModel.
        /// </summary>
        public Graph.Controls.Graph GetMainGraph()
        {
            return GraphView.MainGraph;
        }

        /// <summary>
        /// Restores every deselected tab to its plain icon and black title, highlights the newly
        /// selected tab, makes its study current and rebuilds the graph for it. The four icons are
        /// loaded again on each selection change.
        /// </summary>
        private void StudiesTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BitmapImage icon0 = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon01.png");
            BitmapImage icon1 = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon02.png");
            BitmapImage icon0B = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon03.png");
            BitmapImage icon1B = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon04.png");
            foreach (TabItem tab in e.RemovedItems)
            {
                Frame headerFrame = (Frame)tab.Header;
                // A header Frame with no content yet has no StudyTabPage to restyle, so it is
                // skipped.
                if (headerFrame.Content != null)
                {
                    StudyModel study = (StudyModel)tab.Tag;
                    StudyTabPage header = (StudyTabPage)headerFrame.Content;
                    // Piping studies use the first icon pair and every other study type uses the
                    // second; the B variants mark the selected tab.
                    header.Image.Source = study.Type == ObdanixModule.Piping ? icon0 : icon1;
                    header.Title.Foreground = new SolidColorBrush(Colors.Black);
                }
            }
            // The newly selected tab is handled only when exactly one item is added; a change with
            // none or several added items only resets the deselected headers.
            if (e.AddedItems.Count == 1)
            {
                TabItem addedTabItem = e.AddedItems[0] as TabItem;
                if (addedTabItem == null)
                {
                    return;
                }
                Frame addedFrame = (Frame)addedTabItem.Header;
                if (addedFrame.Content != null)
                {
                    StudyModel addedStudy = (StudyModel)addedTabItem.Tag;
                    currentPage = (StudyTabPage)addedFrame.Content;
                    currentPage.Image.Source = addedStudy.Type == ObdanixModule.Piping ? icon0B : icon1B;
                    currentPage.Title.Foreground = new SolidColorBrush(Colors.White);
                    // The current study has to change before UpdateGraph, because UpdateGraph
                    // reads graphViewModel.json from the current study directory; the link-changed
                    // notification runs after the rebuild.
                    projectViewModel.SetCurrentStudy(addedStudy.StudyName);
                    UpdateGraph(false);
                    projectViewModel.CallStudyLinkChanged();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole graph from the current study's JSON: load, clear, reset the viewport,
        /// create each brick, re-create the saved connections, refresh the conception and solver
        /// wrappers, restore zoom and position, and set the window title as project name, a dash,
        /// then study name.
        /// </summary>
        public void UpdateGraph(bool RelocateFromCenter = false)
        {
            // Bricks receive UpdateGraph as a callback, so a call can arrive while a rebuild runs;
            // it only sets updateNeeded, and the outer call runs once more at its end.
            if (backIn)
            {
                updateNeeded = true;
                return;
            }
            backIn = true;
            updateNeeded = false;
            // Loaded fresh from disk every time, so any change to the previous graphViewModel that
            // SaveGraph did not write is lost here.
            string graphmodelpath = Path.Combine(projectViewModel.GetCurrentStudyDirectory(), "graphViewModel.json");
            graphViewModel = new GraphViewModel();
            graphViewModel.LoadFromFile(graphmodelpath);
            GraphView.Clear();
            // Done while backIn is true, so the zoom and pan events this reset raises are not
            // saved over the stored viewport.
            ResetGraphZoomAndViewport();
            foreach (GraphNodeModel node in graphViewModel.graphModel.GraphNodes)
            {
                // Only X is shifted, by GraphCenter.X; Y stays as stored. The shifted values are
                // written to disk at the end only in this relocating mode.
                if (RelocateFromCenter) {
                    node.NodeX += GraphCenter.X;
                }
                // Each known tag creates its wrapper, adds the wrapper's shape to the graph and
                // only then calls BuildNode. GenerateControlName, which is handed to every
                // wrapper, only counts controls of nodes already present in the graph.
                switch (node.NodeTag)
                {
                    case "conception":
                        // Conception and solver bricks get no erase menu, and their wrappers are
                        // kept in fields; the conception wrapper is the only one not given
                        // UpdateGraph.
                        conceptionGraphNode = new ConceptionGraphNode(m_Application, projectViewModel, GenerateControlName, SaveGraph, node);
                        GraphView.MainGraph.AddNode(conceptionGraphNode.conceptionNode);
                        conceptionGraphNode.BuildNode();
                        break;
                    case "solver":
                        solverGraphNode = new SolverGraphNode(m_Application, projectViewModel, GenerateControlName, UpdateGraph, SaveGraph, node);
                        GraphView.MainGraph.AddNode(solverGraphNode.solverNode);
                        solverGraphNode.BuildNode();
                        break;
                    case "file":
                        FileGraphNode fileNode = new FileGraphNode(m_Application, projectViewModel, GenerateControlName, UpdateGraph, SaveGraph, node);
                        GraphView.MainGraph.AddNode(fileNode.fileNode);
                        fileNode.fileNode.ContextMenu = AddContextMenu(fileNode.fileNode);
                        fileNode.BuildNode();
                        break;
                    case "py":
                        // Py bricks are the only ones that also receive the command controller.
                        PyGraphNode pyNode = new PyGraphNode(m_Application, m_CommandController, projectViewModel, GenerateControlName, UpdateGraph, SaveGraph, node, false);
                        GraphView.MainGraph.AddNode(pyNode.pyNode);
                        pyNode.pyNode.ContextMenu = AddContextMenu(pyNode.pyNode);
                        pyNode.BuildNode();
                        break;
                    case "comment":
                        CommentGraphNode commentNode = new CommentGraphNode(m_Application, projectViewModel, GenerateControlName, UpdateGraph, SaveGraph, node);
                        GraphView.MainGraph.AddNode(commentNode.commentNode);
                        commentNode.commentNode.ContextMenu = AddContextMenu(commentNode.commentNode);
                        commentNode.BuildNode();
                        break;
                    case "link":
                        LinkGraphNode linkNode = new LinkGraphNode(m_Application, projectViewModel, GenerateControlName, UpdateGraph, SaveGraph, node);
                        GraphView.MainGraph.AddNode(linkNode.linkNode);
                        linkNode.linkNode.ContextMenu = AddContextMenu(linkNode.linkNode);
                        linkNode.BuildNode();
                        break;
                    case "selectstudies":
                        SelectStudiesGraphNode selectStudiesNode = new SelectStudiesGraphNode(m_Application, projectViewModel, GenerateControlName, UpdateGraph, SaveGraph, node);
                        GraphView.MainGraph.AddNode(selectStudiesNode.selectStudiesNode);
                        selectStudiesNode.selectStudiesNode.ContextMenu = AddContextMenu(selectStudiesNode.selectStudiesNode);
                        selectStudiesNode.BuildNode();
                        break;
                    default:
                        // Tags this page does not know go to BuildBrick of every plugin
                        // implementing the ribbon interface, each getting the same node.
                        foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
                        {
                            feeder.BuildBrick(node);
                        }
                        break;
                }
            }
            // Iterates over a copy, so connection handlers that add to the model's
            // GraphConnections during the loop do not break the enumeration.
            foreach (GraphConnectionModel connection in new List<GraphConnectionModel>(graphViewModel.graphModel.GraphConnections))
            {
                // A saved connection whose source or target control cannot be found is skipped
                // silently and stays in the model unchanged.
                object sourceControl = FindControlByName(connection.SourceNodeName, connection.SourceControlName);
                if (sourceControl != null)
                {
                    object targetControl = FindControlByName(connection.TargetNodeName, connection.TargetControlName);
                    if (targetControl != null)
                    {
                        GraphView.MainGraph.CreateConnection(new Graph.Controls.ConnectionEventArgs(sourceControl, Graph.Controls.ConnectorType.Output), new Graph.Controls.ConnectionEventArgs(targetControl, Graph.Controls.ConnectorType.Input), true);
                    }
                }
            }
            // Runs after all nodes and connections exist, so the conception and solver wrappers
            // refresh against the complete graph.
            UpdateconceptionGraphNode();
            ((RadDiagram)GraphView.MainGraph).Zoom = graphViewModel.graphModel.zoom;
            ((RadDiagram)GraphView.MainGraph).Position = new Point(graphViewModel.graphModel.positionX, graphViewModel.graphModel.positionY);
            m_Application.SetWindowTitle(projectViewModel.GetCurrentProjectName() + " - " + projectViewModel.GetCurrentStudyName());
            // Writes the shifted coordinates back so they are stored in the study file.
            if (RelocateFromCenter)
            {
                graphViewModel.SaveToFile(graphmodelpath);
            }
            // The guard is released before the deferred rebuild, which itself may defer another
            // one the same way.
            backIn = false;
            if (updateNeeded)
            {
                UpdateGraph(false);
            }
        }

        /// <summary>
        /// Compares the control's Tag as a string. The control must be a Control and its Tag a
        /// string or null; any other Tag type makes the cast throw.
        /// </summary>
        public bool CheckControlTag(object control, string tag)
        {
            return (string)((Control)control).Tag == tag;
        }

        /// <summary>
        /// True when both controls carry the same string Tag, including both null.
        /// </summary>
        public bool CheckControlsTag(object control1, object control2)
        {
            return (string)((Control)control1).Tag == (string)((Control)control2).Tag;
        }

        /// <summary>
        /// A connector control's ParentContainer is the brick it sits in; null when the shape has
        /// no container.
        /// </summary>
        public GraphNode GetControlParent(object control)
        {
            return (GraphNode)((IShape)control).ParentContainer;
        }

        /// <summary>
        /// Builds a one-item menu whose item carries the brick in its Tag, which is how
        /// EraseBrick_Click finds the brick to delete.
        /// </summary>
        public ContextMenu AddContextMenu(GraphNode node)
        {
            ContextMenu contextMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Header = "Erase this brick";
            item.Tag = node;
            item.Click += EraseBrick_Click;
            contextMenu.Items.Add(item);
            return contextMenu;
        }

        /// <summary>
        /// Deletes a brick from the model and rebuilds the graph from disk, since the drawn graph
        /// is always produced from the saved model.
        /// </summary>
        private void EraseBrick_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }
            // Returns silently unless the click came from a menu item whose Tag holds a brick.
            if (!(item.Tag is GraphNode))
            {
                return;
            }
            GraphNode node = (GraphNode)item.Tag;
            // Erasing is refused while the brick has any connection, so the model never keeps a
            // connection that refers to a deleted node.
            if (GraphView.MainGraph.FindNodeConnections((RadDiagramContainerShape)node).Count > 0)
            {
                MessageBox.Show("First, you must remove all connections associated to this brick");
                return;
            }
            // Removed by node name; the save must come before UpdateGraph, which reloads the JSON
            // from disk.
            graphViewModel.DeleteGraphNode(((IDiagramItem)node).Name);
            SaveGraph();
            UpdateGraph(false);
        }

        /// <summary>
        /// Returns the first brick whose name matches exactly, or null; shapes that are not bricks
        /// are skipped.
        /// </summary>
        public object FindNodeByName(string nodeName)
        {
            object result = null;
            foreach (IShape shape in ((RadDiagram)GraphView.MainGraph).Shapes)
            {
                GraphNode node = (object)shape as GraphNode;
                if (node != null)
                {
                    if (((IDiagramItem)node).Name == nodeName)
                    {
                        result = node;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the brick with the given name, then the control inside it whose Name matches; null
        /// when either is missing.
        /// </summary>
        public object FindControlByName(string nodeName, string controlName)
        {
            object result = null;
            foreach (IShape shape in ((RadDiagram)GraphView.MainGraph).Shapes)
            {
                GraphNode node = (object)shape as GraphNode;
                if (node != null)
                {
                    if (((IDiagramItem)node).Name == nodeName)
                    {
                        foreach (Control control in ((RadDiagramContainerShape)node).Items)
                        {
                            if (control.Name == controlName)
                            {
                                result = control;
                                // This break leaves only the inner loop; the check below stops the
                                // outer scan once a control is found. When a matching brick lacks
                                // the control, later bricks with the same name are still searched.
                                break;
                            }
                        }
                    }
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the base name plus one more than the highest numeric suffix among bricks whose
        /// Tag equals the base. Example: bricks py0 and py3 give 4, so "py4"; with no such brick
        /// the result is "py0". A suffix that does not parse counts as 0.
        /// </summary>
        public string GenerateNodeName(string BaseName)
        {
            int MaxValue = 0;
            foreach (IShape shape in ((RadDiagram)GraphView.MainGraph).Shapes)
            {
                GraphNode node = (object)shape as GraphNode;
                if (node != null)
                {
                    if ((string)((FrameworkElement)node).Tag == BaseName)
                    {
                        // Replace removes every occurrence of the base name, not just a leading
                        // one, before the rest is parsed.
                        string temp = ((IDiagramItem)node).Name.Replace(BaseName, "");
                        int BaseIndex;
                        int.TryParse(temp, out BaseIndex);

                        // Using the maximum rather than a count keeps the result free even when
                        // lower numbers are missing; the scan order does not matter.
                        if (BaseIndex >= MaxValue) {
                            MaxValue = BaseIndex + 1;
                        }
                    }
                }
            }
            return String.Format("{0}{1}", BaseName, MaxValue);
        }

        /// <summary>
        /// Counts the controls in the named brick whose Tag equals the base control name and
        /// appends that count. Example: a brick already holding two "output" controls gives
        /// "output2". Only the first brick with that name is scanned, and a missing brick gives the
        /// suffix 0.
        /// </summary>
        public string GenerateControlName(string NodeName, string BaseControlName)
        {
            int MaxValue = 0;
            foreach (IShape shape in ((RadDiagram)GraphView.MainGraph).Shapes)
            {
                GraphNode node = (object)shape as GraphNode;
                if (node != null)
                {
                    if (((IDiagramItem)node).Name == NodeName)
                    {
                        foreach (Control control in ((RadDiagramContainerShape)node).Items)
                        {
                            if ((string)control.Tag == BaseControlName)
                            {
                                MaxValue++;
                            }
                        }
                        break;
                    }
                }
            }
            return String.Format("{0}{1}", BaseControlName, MaxValue);
        }

        /// <summary>
        /// Writes graphViewModel to the current study's JSON. The directory is read at call time,
        /// so a save has to happen before the current study changes.
        /// </summary>
        public void SaveGraph()
        {
            string graphmodelpath = Path.Combine(projectViewModel.GetCurrentStudyDirectory(), "graphViewModel.json");
            graphViewModel.SaveToFile(graphmodelpath);
        }

        /// <summary>
        /// Rebuilds the study tabs and then the graph. Returns silently when no project is loaded
        /// or while another rebuild holds the guard.
        /// </summary>
        public void Update(bool RelocateFromCenter = false)
        {
            if (projectViewModel.GetProjectModel() == null)
            {
                return;
            }
            if (backIn)
            {
                return;
            }
            backIn = true;
            BitmapImage icon0 = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon01.png");
            BitmapImage icon1 = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon02.png");
            BitmapImage icon0B = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon03.png");
            BitmapImage icon1B = Helper.WPFUtils.CreateBitmapImage(@"Resources\icon04.png");
            int i = 0;
            // Tabs are rebuilt from scratch. Header pages and frames are numbered from 1 in study
            // order, e.g. HeadStudyPage1 and HeadFrame1.
            StudiesTabControl.Items.Clear();
            foreach (StudyModel studyModel in projectViewModel.GetStudies())
            {
                i++;
                StudyTabPage pageTitle = new StudyTabPage();
                pageTitle.Name = String.Format("HeadStudyPage{0}", i);
                pageTitle.Title.Text = studyModel.StudyName;
                pageTitle.Image.Source = studyModel.Type == ObdanixModule.Piping ? icon0 : icon1;
                Frame headFrame = new Frame();
                headFrame.Name = String.Format("HeadFrame{0}", i);
                headFrame.NavigationService.Navigate(pageTitle);
                // The frame's Tag holds the study name that StudiesTabControl_LayoutUpdated
                // measures; the tab's Tag holds the StudyModel that the selection handler reads.
                headFrame.Tag = studyModel.StudyName;
                TabItem tab = new TabItem();
                tab.Tag = studyModel;
                tab.Header = headFrame;
                StudiesTabControl.Items.Add(tab);
                // The current study's tab is highlighted here directly. If the selection handler
                // runs meanwhile, its UpdateGraph only sets updateNeeded, which the UpdateGraph
                // call below clears on entry.
                if (projectViewModel.GetCurrentStudyName() == studyModel.StudyName)
                {
                    pageTitle.Image.Source = studyModel.Type == ObdanixModule.Piping ? icon0B : icon1B;
                    pageTitle.Title.Foreground = new SolidColorBrush(Colors.White);
                    StudiesTabControl.SelectedItem = tab;
                    currentPage = pageTitle;
                }
            }
            // The guard is released first because UpdateGraph takes the same guard and would
            // otherwise only defer itself.
            backIn = false;
            UpdateGraph(RelocateFromCenter);
        }

        /// <summary>
        /// The Graph control reports both bricks and controls inside bricks. A brick is forwarded
        /// to its own wrapper from SpecialTag, and any object whose container has a wrapper is
        /// forwarded to the container's wrapper; both checks run independently.
        /// </summary>
        private void MainGraph_OnInitObject(object node)
        {
            if (node is GraphNode)
            {
                if (((GraphNode)node).SpecialTag != null)
                {
                    ((BaseGraphNode)((GraphNode)node).SpecialTag).OnInitializeObject(node);
                }
            }
            if (GetControlParent(node) != null)
            {
                if (GetControlParent(node).SpecialTag != null)
                {
                    ((BaseGraphNode)(GetControlParent(node).SpecialTag)).OnInitializeObject(node);
                }
            }
        }

        /// <summary>
        /// Applies a newly made connection to the bricks at both ends, choosing the first branch
        /// that matches the two tags and handing unmatched pairs to plugins. Afterwards the
        /// connection is either removed again or recorded in the model, and the model is saved in
        /// both cases.
        /// </summary>
        private void MainGraph_OnNewConnection(object source, object target, bool alreadyConnected)
        {
            bool deleteConnection = false;
            if (CheckControlTag(source, "input_meta_c") && CheckControlTag(target, "input_meta_c"))
            {
                // The study's model file is looked for as <study>.fre first, then export.fre, in
                // the current study directory; the target py brick receives the first path that
                // exists.
                string currentName = projectViewModel.GetCurrentStudyName();
                string metaLFilename = Path.Combine(projectViewModel.GetCurrentStudyDirectory(), currentName + ".fre");
                if (!File.Exists(metaLFilename))
                {
                    metaLFilename = Path.Combine(projectViewModel.GetCurrentStudyDirectory(), "export.fre");
                }
                if (File.Exists(metaLFilename))
                {
                    PyGraphNode node = GetControlParent(target).SpecialTag as PyGraphNode;
                    if (node != null)
                    {
                        node.SetMetaL(metaLFilename);
                    }
                }
            }
            else if (CheckControlTag(source, "solverFile") && CheckControlTag(target, "solverFile"))
            {
                if (GetControlParent(target).SpecialTag is PyGraphNode)
                {
                    // The target py brick receives the current study's solver name.
                    string filesolver = projectViewModel.GetCurrentStudySolverName();
                    ((PyGraphNode)GetControlParent(target).SpecialTag).SetSolution(filesolver);
                }
            }
            else if (CheckControlTag(source, "input_meta_c") && CheckControlTag(target, "solver_input"))
            {
                ((SolverGraphNode)GetControlParent(target).SpecialTag).Connected(true);
            }
            else if (CheckControlTag(source, "input"))
            {
                // An input control belongs to a file brick, whose file decides the handling: an
                // output target receives the path for that input control, and an input_meta_c
                // target accepts it only when the extension is exactly ".fre".
                string filename = ((FileGraphNode)GetControlParent(source).SpecialTag).GetFilename();
                string extension = Path.GetExtension(filename);
                if (CheckControlTag(target, "output"))
                {
                    ((PyGraphNode)GetControlParent(target).SpecialTag).SetInputText(filename, ((Control)target).Name);
                }
                else if (CheckControlTag(target, "input_meta_c") && extension == ".fre")
                {
                    ((ConceptionGraphNode)GetControlParent(target).SpecialTag).SetConceptionTitle(Path.GetFileName(filename));
                    // Study files are replaced only when the connection is not flagged as already
                    // connected, so re-creating an existing link leaves the study's files as they
                    // are.
                    if (!alreadyConnected)
                    {
                        string currentDir = projectViewModel.GetCurrentStudyDirectory();
                        string currentName = projectViewModel.GetCurrentStudyName();
                        // Removes both export.fre/export.thf and <study>.fre/<study>.thf, then
                        // copies the connected file in as <study>.fre, so the study ends with a
                        // single model file.
                        string freFilename = Path.Combine(currentDir, "export.fre");
                        if (File.Exists(freFilename))
                        {
                            File.Delete(freFilename);
                        }
                        string thfFilename = Path.Combine(currentDir, "export.thf");
                        if (File.Exists(thfFilename))
                        {
                            File.Delete(thfFilename);
                        }
                        freFilename = Path.Combine(currentDir, currentName + ".fre");
                        if (File.Exists(freFilename))
                        {
                            File.Delete(freFilename);
                        }
                        thfFilename = Path.Combine(currentDir, currentName + ".thf");
                        if (File.Exists(thfFilename))
                        {
                            File.Delete(thfFilename);
                        }
                        if (File.Exists(filename))
                        {
                            File.Copy(filename, freFilename);
                        }
                        if (File.Exists(freFilename))
                        {
                            // The copied model is loaded and, for Piping studies only, a .thf file
                            // is written beside it from the settings.
                            Obdanix.MetaPiping.Core.Model conceptionModel = new Obdanix.MetaPiping.Core.Model(ObdanixModule.Piping);
                            conceptionModel.LoadFromFile(freFilename);
                            if (projectViewModel.GetCurrentStudyType() == ObdanixModule.Piping)
                            {
                                // Defaults used when the host has no settings controller. With
                                // settings, the code value "FLEX" gives an export link of 1, "AFT"
                                // gives 2 and anything else 0; each flag is true only when its
                                // setting converts to 1.
                                int freVersion = 15;
                                int exportLink = 0;
                                bool codeSupport = false;
                                bool link = false;
                                bool pos = false;
                                bool exportOption = false;
                                IObdanixSettingsController settings = m_Application.GetSettingsController();
                                if (settings != null)
                                {
                                    freVersion = Convert.ToInt32(settings.GetSettingValue("MainSettings", "PipeStressVersion"));
                                    string freCode = (string)(object)settings.GetSettingValue("MainSettings", "PipeStressCode");
                                    exportLink = freCode == "FLEX" ? 1 :
                                                 freCode == "AFT" ? 2 : 0;
                                    codeSupport = Convert.ToInt32(settings.GetSettingValue("MainSettings", "PipeStressAllowCodeSupport")) == 1;
                                    link = Convert.ToInt32(settings.GetSettingValue("MainSettings", "PipeStressAllowLink")) == 1;
                                    pos = Convert.ToInt32(settings.GetSettingValue("MainSettings", "PipeStress2020Extension")) == 1;
                                    exportOption = Convert.ToInt32(settings.GetSettingValue("ExportSettings", "ExportOption")) == 1;
                                }
                                // thfFilename holds <study>.thf at this point, so the generated
                                // file sits next to <study>.fre.
                                conceptionModel.WriteFreFile(thfFilename, projectViewModel.GetCurrentStudy(), freVersion, exportLink, false, exportOption, codeSupport, link, pos, false, null, null);
                            }
                            // Study properties are copied from the loaded model for every study
                            // type: gravity 1 when Z is vertical and 0 otherwise, the unit system
                            // as its integer value, the code and edition, engineer and plant.
                            projectViewModel.SetCurrentStudyGravity(conceptionModel.ZVertical ? 1 : 0);
                            projectViewModel.SetCurrentStudyUnities((int)conceptionModel.Units.UnitSystem);
                            projectViewModel.SetCurrentStudyCode(((BaseCode)conceptionModel.CalculationCode).Code);
                            projectViewModel.SetCurrentStudyEdition(((BaseCode)conceptionModel.CalculationCode).Edition);
                            projectViewModel.SetCurrentStudyEngineer(conceptionModel.Engineer);
                            projectViewModel.SetCurrentStudyPlant(conceptionModel.Plant);
                        }
                        ((ConceptionGraphNode)GetControlParent(target).SpecialTag).UpdateStudyPreview();
                    }
                }
                ((FileGraphNode)GetControlParent(source).SpecialTag).Connected(true);
            }
            else if (CheckControlTag(source, "output") && CheckControlTag(target, "output"))
            {
                // The output text of the source py brick's named control becomes the input of the
                // target py brick's named control.
                string fileMetaL = ((PyGraphNode)GetControlParent(source).SpecialTag).GetOuputText(((Control)source).Name);
                ((PyGraphNode)GetControlParent(target).SpecialTag).SetInputText(fileMetaL, ((Control)target).Name);
            }
            else if (CheckControlTag(source, "file_output") && CheckControlTag(target, "freFile"))
            {
                // A study ID of 0 means the link brick has no study chosen; the connection is then
                // rejected and removed below.
                int studyID = ((LinkGraphNode)GetControlParent(source).SpecialTag).GetStudyID();
                if (studyID == 0)
                {
                    deleteConnection = true;
                }
                else
                {
                    ((LinkGraphNode)GetControlParent(source).SpecialTag).Connected(true);
                    ((ConceptionGraphNode)GetControlParent(target).SpecialTag).AddStudyID(studyID);
                }
            }
            else if (CheckControlTag(source, "selectStudiesFile") && CheckControlTag(target, "selectStudiesControl"))
            {
                // Accepted only when the list is non-empty and contains no 0 ID; otherwise the
                // connection is removed below.
                List<int> objIds = ((SelectStudiesGraphNode)GetControlParent(source).SpecialTag).GetStudyIds();
                bool validIds = objIds.Count > 0;
                foreach (int id in objIds)
                {
                    if (id == 0)
                    {
                        validIds = false;
                        break;
                    }
                }
                if (validIds)
                {
                    ((ConceptionGraphNode)GetControlParent(target).SpecialTag).AddStructureStudyIDs(objIds);
                    ((SelectStudiesGraphNode)GetControlParent(source).SpecialTag).Connected(true);
                }
                else
                {
                    deleteConnection = true;
                }
            }
            else
            {
                foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
                {
                    // Plugins receive every tag pair this page does not handle, together with the
                    // alreadyConnected flag.
                    feeder.OnNewConnection(source, target, alreadyConnected);
                }
            }

            if (deleteConnection)
            {
                // Removes every connection leaving the source connector, not only the new one; the
                // model is not changed in this case.
                GraphView.MainGraph.DeleteAllConnectionsFromConnector(new Graph.Controls.ConnectionEventArgs(source, Graph.Controls.ConnectorType.Output));
            }
            else
            {
                IShape sourceShape = source as IShape;
                IShape targetShape = target as IShape;
                // Stored as source brick name, source control name, target brick name and target
                // control name, the same four names UpdateGraph uses to re-create the connection.
                graphViewModel.AddGraphConnection(((IDiagramItem)sourceShape.ParentContainer).Name, ((IDiagramItem)sourceShape).Name, ((IDiagramItem)targetShape.ParentContainer).Name, ((IDiagramItem)targetShape).Name);
            }
            SaveGraph();
        }

        /// <summary>
        /// Undoes the brick state that MainGraph_OnNewConnection set for the same tag pair, with
        /// unmatched pairs going to plugins. It does not change graphViewModel; removing the stored
        /// connection happens in MainGraph_OnRemoveConnection.
        /// </summary>
        private void MainGraph_OnTargetDeconnected(object source, object target)
        {
            if (CheckControlTag(source, "input_meta_c") && CheckControlTag(target, "input_meta_c"))
            {
                if (GetControlParent(target).SpecialTag is PyGraphNode)
                {
                    ((PyGraphNode)GetControlParent(target).SpecialTag).SetMetaL("");
                }
            }
            else if (CheckControlTag(source, "solverFile") && CheckControlTag(target, "solverFile"))
            {
                if (GetControlParent(target).SpecialTag is PyGraphNode)
                {
                    ((PyGraphNode)GetControlParent(target).SpecialTag).SetSolution("");
                }
            }
            else if (CheckControlTag(source, "input_meta_c") && CheckControlTag(target, "solver_input"))
            {
                ((SolverGraphNode)GetControlParent(target).SpecialTag).Connected(false);
            }
            else if (CheckControlTag(source, "file_output") && CheckControlTag(target, "freFile"))
            {
                int id = ((LinkGraphNode)GetControlParent(source).SpecialTag).GetStudyID();
                // A link brick with ID 0 never added anything to the conception brick, so nothing
                // is removed.
                if (id != 0)
                {
                    ((LinkGraphNode)GetControlParent(source).SpecialTag).Connected(false);
                    ((ConceptionGraphNode)GetControlParent(target).SpecialTag).RemoveStudyID(id);
                }
            }
            else if (CheckControlTag(source, "selectStudiesFile") && CheckControlTag(target, "selectStudiesControl"))
            {
                ((SelectStudiesGraphNode)GetControlParent(source).SpecialTag).Connected(false);
                ((ConceptionGraphNode)GetControlParent(target).SpecialTag).RemoveStructureStudyIDs();
            }
            else
            {
                foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
                {
                    feeder.TargetDeconnected(source, target);
                }
            }
        }

        /// <summary>
        /// Decides whether a dragged connection may be made. The checks run in order and the first
        /// that answers wins; anything unmatched is accepted if any plugin returns true. Some
        /// checks have side effects: they mark file bricks connected and can show message boxes.
        /// </summary>
        private bool MainGraph_OnCheckConnectionCompatibility(Graph.Controls.ConnectionEventArgs source, Graph.Controls.ConnectionEventArgs target)
        {
            // Any two controls with the same tag may always be connected.
            if (CheckControlsTag(source.Owner, target.Owner))
            {
                return true;
            }
            if (CheckControlTag(source.Owner, "input_meta_c") && CheckControlTag(target.Owner, "solver_input"))
            {
                return true;
            }
            if (CheckControlTag(source.Owner, "input"))
            {
                // The source is a file brick; its file decides whether the target fits.
                string tFile = ((FileGraphNode)GetControlParent(source.Owner).SpecialTag).GetFilename();
                string extension = Path.GetExtension(tFile);
                if (CheckControlTag(target.Owner, "output"))
                {
                    ((FileGraphNode)GetControlParent(source.Owner).SpecialTag).Connected(true);
                    return true;
                }
                // Beyond an output target, a file brick may only feed an input_meta_c control, and
                // only with a ".fre" file that exists on disk.
                if (!CheckControlTag(target.Owner, "input_meta_c"))
                {
                    return false;
                }
                if (extension != ".fre")
                {
                    return false;
                }
                if (!File.Exists(tFile))
                {
                    return false;
                }
                // The file is loaded fully just to learn its type: a Piping calculation code means
                // Piping and any other code means Structure, and that type must equal the current
                // study's type.
                Obdanix.MetaPiping.Core.Model model = new Obdanix.MetaPiping.Core.Model(ObdanixModule.Piping);
                model.LoadFromFile(tFile);
                ObdanixModule fileType = model.CalculationCode is PipingCode ? ObdanixModule.Piping : ObdanixModule.Structure;
                if (projectViewModel.GetCurrentStudyType() != fileType)
                {
                    MessageBox.Show(m_Application.GetTranslated("Type mismatch. Please select a solver that fits to selected spec"));
                    return false;
                }
                ((FileGraphNode)GetControlParent(source.Owner).SpecialTag).Connected(true);
                return true;
            }
            if (CheckControlTag(source.Owner, "solverFile") && CheckControlTag(target.Owner, "target"))
            {
                return true;
            }
            if (CheckControlTag(source.Owner, "output") && CheckControlTag(target.Owner, "input_meta_c"))
            {
                return true;
            }
            if (CheckControlTag(source.Owner, "output") && CheckControlTag(target.Owner, "output"))
            {
                return true;
            }
            if (CheckControlTag(source.Owner, "file_output") && CheckControlTag(target.Owner, "freFile"))
            {
                // The target conception brick decides through CanAddStudyID; on refusal the
                // message names the linked study when it can be found, otherwise the drag is
                // refused without a message.
                int studyID = ((LinkGraphNode)GetControlParent(source.Owner).SpecialTag).GetStudyID();
                if (((ConceptionGraphNode)GetControlParent(target.Owner).SpecialTag).CanAddStudyID(studyID))
                {
                    return true;
                }
                StudyModel study = projectViewModel.GetStudy(studyID);
                if (study != null)
                {
                    MessageBox.Show(String.Format("This filter can only be dragged to the source file of a Piping Study, it cannot be dragged to {0}", study.StudyName));
                }
                return false;
            }
            if (CheckControlTag(source.Owner, "selectStudiesFile") && CheckControlTag(target.Owner, "selectStudiesControl"))
            {
                // Every selected ID must pass CanAddStructureStudyID; the first that fails shows a
                // message, when its study is found, and refuses the drag. An empty selection is
                // refused with no message.
                List<int> objIds = ((SelectStudiesGraphNode)GetControlParent(source.Owner).SpecialTag).GetStudyIds();
                bool compatible = objIds.Count > 0;
                foreach (int id in objIds)
                {
                    if (!((ConceptionGraphNode)GetControlParent(target.Owner).SpecialTag).CanAddStructureStudyID(id))
                    {
                        StudyModel study = projectViewModel.GetStudy(id);
                        if (study != null)
                        {
                            MessageBox.Show(String.Format("This filter can only be dragged to the source file of a Piping Study, it cannot be dragged to {0}", study.StudyName));
                        }
                        compatible = false;
                        break;
                    }
                }
                return compatible;
            }
            foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
            {
                if (feeder.CheckConnectionCompatibility(source.Owner, target.Owner) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false only when the source control's tag is freFile and true for every other
        /// tag; the Graph control raises it through its multiple-connection event.
        /// </summary>
        private bool MainGraph_OnMultipleConnection(Graph.Controls.ConnectionEventArgs source
            )
        {
            if (CheckControlTag(source.Owner, "freFile"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every resize recomputes the centre and rebuilds tabs and graph from disk. The relocation
        /// flag is passed first and then cleared, so only the first resize after a new project
        /// shifts its nodes.
        /// </summary>
        private void GraphView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GraphCenter = new Point(GraphView.ActualWidth / 2, GraphView.ActualHeight / 2);
            Update(projectViewModel.NeedToRelocateNewProject);
            if (projectViewModel.NeedToRelocateNewProject) {
                projectViewModel.NeedToRelocateNewProject = false;
            }
        }

        /// <summary>
        /// Only bricks with a wrapper record their new position; moved objects that are not bricks
        /// are ignored.
        /// </summary>
        private void MainGraph_OnMovedObject(object sender)
        {
            if (sender is GraphNode)
            {
                if (((GraphNode)sender).SpecialTag != null)
                {
                    ((BaseGraphNode)((GraphNode)sender).SpecialTag).SetNewPosition();
                }
            }
        }

        private void MainGraph_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Any selection change writes the current model to the study's JSON.
            SaveGraph();
        }

        /// <summary>
        /// Resets the connected state of the source brick according to the source tag, or hands the
        /// pair to plugins, then removes the stored connection by brick and control names and
        /// saves.
        /// </summary>
        public void MainGraph_OnRemoveConnection(RadDiagramConnection connection)
        {
            if (CheckControlTag(connection.Source, "input"))
            {
                ((FileGraphNode)GetControlParent(connection.Source).SpecialTag).Connected(false);
            }
            else
            {
                if (CheckControlTag(connection.Source, "file_output"))
                {
                    ((LinkGraphNode)GetControlParent(connection.Source).SpecialTag).Connected(false);
                }
                else
                {
                    if (CheckControlTag(connection.Source, "selectStudiesFile"))
                    {
                        ((SelectStudiesGraphNode)GetControlParent(connection.Source).SpecialTag).Connected(false);
                    }
                    else
                    {
                        foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
                        {
                            feeder.OnRemoveConnection(connection.Source, connection.Target);
                        }
                    }
                }
            }
            string From = ((IDiagramItem)connection.Source).Name;
            string To = ((IDiagramItem)connection.Target).Name;
            graphViewModel.DeleteGraphConnection(((FrameworkElement)GetControlParent(connection.Source)).Name, From, ((FrameworkElement)GetControlParent(connection.Target)).Name, To);
            SaveGraph();
        }

        /// <summary>
        /// Creates a model node with a unique name, the given position and default data for its
        /// kind, saves, then rebuilds so the new brick appears. FRE, POS, THF and unknown codes
        /// create nothing and return null, yet still save and rebuild.
        /// </summary>
        public GraphNodeModel AddGraphNode(NodeCode nodeCode, double aNodePositionX = 100.0, double aNodePositionY = 100.0)
        {
            GraphNodeModel aNode = null;
            switch (nodeCode)
            {
                case NodeCode.LINK:
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("link"), "link", aNodePositionX, aNodePositionY);
                    // File and py bricks keep a path in their first data entry, which the export
                    // and import read; new bricks start with it empty.
                    aNode.NodeDatas.Add("");
                    break;
                case NodeCode.CONCEPTION:
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("conception"), "conception", aNodePositionX, aNodePositionY);
                    break;
                case NodeCode.SOLVER:
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("solver"), "solver", aNodePositionX, aNodePositionY);
                    aNode.NodeDatas.Add("fre");
                    break;
                case NodeCode.FRE:
                case NodeCode.POS:
                case NodeCode.THF:
                    break;
                case NodeCode.STRUCTURESLINK:
                    // Select-studies bricks start with four data entries, in order: empty, "0",
                    // "1" and empty.
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("selectstudies"), "selectstudies", aNodePositionX, aNodePositionY);
                    aNode.NodeDatas.Add("");
                    aNode.NodeDatas.Add("0");
                    aNode.NodeDatas.Add("1");
                    aNode.NodeDatas.Add("");
                    break;
                case NodeCode.PY:
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("py"), "py", aNodePositionX, aNodePositionY);
                    aNode.NodeDatas.Add("");
                    break;
                case NodeCode.FILE:
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("file"), "file", aNodePositionX, aNodePositionY);
                    aNode.NodeDatas.Add("");
                    aNode.NodeDatas.Add("false");
                    break;
                case NodeCode.COMMENT:
                    aNode = graphViewModel.AddGraphNode(GenerateNodeName("comment"), "comment", aNodePositionX, aNodePositionY);
                    aNode.NodeDatas.Add("fre");
                    aNode.NodeDatas.Add("");
                    break;
                default:
                    break;
            }
            SaveGraph();
            UpdateGraph(false);
            return aNode;
        }

        /// <summary>
        /// Refreshes the results of the brick named exactly "solver", if one exists. When the state
        /// is Computed, every other study whose Links contain the current study's ID gets its model
        /// date set to now.
        /// </summary>
        public void SolverResultsChanged(SolutionState aState)
        {
            object solverNode = FindNodeByName("solver");
            if (solverNode != null)
            {
                ((SolverGraphNode)(((GraphNode)solverNode).SpecialTag)).UpdateResults();
            }
            if (aState != SolutionState.Computed)
            {
                return;
            }
            StudyModel currentStudyModel = projectViewModel.GetProjectModel().GetCurrentStudy();
            foreach (StudyModel study in projectViewModel.GetStudies())
            {
                if (study != currentStudyModel)
                {
                    if (study.Links.Contains(currentStudyModel.Id))
                    {
                        projectViewModel.UpdateMetaLDateToNow(study);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the conception wrapper's code page and preview and the solver wrapper's
        /// results; a null wrapper is skipped.
        /// </summary>
        public void UpdateconceptionGraphNode()
        {
            if (conceptionGraphNode != null)
            {
                conceptionGraphNode.UpdateCodePage();
                conceptionGraphNode.UpdateStudyPreview();
            }
            if (solverGraphNode != null)
            {
                solverGraphNode.UpdateResults();
            }
        }

        /// <summary>
        /// Adds the shape to the graph only; this method does not touch graphViewModel.
        /// </summary>
        public void AddNodeToMainGraph(GraphNode aNode)
        {
            GraphView.MainGraph.AddNode(aNode);
        }

        /// <summary>
        /// Only arms the flag; the width is computed on the next layout pass of the tab control.
        /// </summary>
        public void ResizeStudiesTabControl()
        {
            this.watchOut = true;
        }

        /// <summary>
        /// Sets the first column to the widest study name plus 24 pixels, with 80 as the minimum.
        /// Example: names 50 and 110 pixels wide give 74 and 134, so the column becomes 134. The
        /// flag is cleared first, so the layout pass caused by the new width does not measure
        /// again.
        /// </summary>
        private void StudiesTabControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (!this.watchOut)
            {
                return;
            }
            this.watchOut = false;
            double width = 80;
            foreach (TabItem tab in StudiesTabControl.Items)
            {
                string aString = (string)((Frame)tab.Header).Tag;
                Size aSize = MeasureText(aString);
                int current = (int)aSize.Width + 24;
                if (current > width)
                {
                    width = current;
                }
            }
            GridLength aLength = MainGrid.ColumnDefinitions[0].Width;
            // Assigned only when the value changes, which avoids a further layout pass when
            // nothing moved.
            if (aLength.Value != width)
            {
                MainGrid.ColumnDefinitions[0].Width = new GridLength(width, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Measures with InfoTextBlock's font and DPI, so the widths match text drawn in that
        /// style.
        /// </summary>
        private Size MeasureText(string text)
        {
            FormattedText formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight
                , new Typeface(InfoTextBlock.FontFamily, InfoTextBlock.FontStyle, InfoTextBlock.FontWeight, InfoTextBlock.FontStretch)
                , InfoTextBlock.FontSize, Brushes.Black, new NumberSubstitution(), VisualTreeHelper.GetDpi(InfoTextBlock).PixelsPerDip);
            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// Sets zoom 1 and the origin, then lets RadDiagram reset its viewport.
        /// </summary>
        public void ResetGraphZoomAndViewport()
        {
            ((RadDiagram)GraphView.MainGraph).Zoom = 1;
            ((RadDiagram)GraphView.MainGraph).Position = new Point(0d, 0d);
            ((RadDiagram)GraphView.MainGraph).ResetViewport(true);
        }

        /// <summary>
        /// Only records the study; the observers are notified later from Page_LayoutUpdated.
        /// </summary>
        public void DistantStudyCreated(string aProjectName, string aDistantStudyDirectory)
        {
            m_DistantProjectName = aProjectName;
            m_DistantProjectDirectory = aDistantStudyDirectory;
        }

        private void Page_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires often; clearing both fields below makes the notification run
            // once per DistantStudyCreated call.
            if (m_DistantProjectName != "")
            {
                // Observers are told only when the study directory has no graphViewModel.json yet;
                // the timer starts either way.
                if (!File.Exists(Path.Combine(m_DistantProjectDirectory, "graphViewModel.json")))
                {
                    foreach (IObdanixDistantStudyObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixDistantStudyObserver>())
                    {
                        observer.DistantStudyCreated(m_DistantProjectName, m_DistantProjectDirectory);
                    }
                }
                m_DistantProjectName = "";
                m_DistantProjectDirectory = "";
                m_DistantProjectCreatedTimer = new DispatcherTimer();
                m_DistantProjectCreatedTimer.Interval = TimeSpan.FromMilliseconds(500);
                m_DistantProjectCreatedTimer.Tick += DistantProjectCreatedTimer_Tick;
                m_DistantProjectCreatedTimer.Start();
            }
        }

        /// <summary>
        /// Stopped on its first tick so it acts once; it needs a conception brick to have been
        /// built.
        /// </summary>
        private void DistantProjectCreatedTimer_Tick(object sender, EventArgs e)
        {
            m_DistantProjectCreatedTimer.Stop();
            conceptionGraphNode.EditStudyClick();
        }

        /// <summary>
        /// Skipped during rebuilds; otherwise the new zoom is stored in the model and saved.
        /// </summary>
        private void MainGraph_OnZoomChanged(double aZoom)
        {
            if (backIn)
            {
                return;
            }
            graphViewModel.graphModel.zoom = aZoom;
            SaveGraph();
        }

        private void MainGraph_OnPanChanged(Point aPosition)
        {
            if (backIn)
            {
                return;
            }
            // The stored position is read from the diagram itself rather than from the event
            // argument.
            graphViewModel.graphModel.positionX = ((RadDiagram)GraphView.MainGraph).Position.X;
            graphViewModel.graphModel.positionY = ((RadDiagram)GraphView.MainGraph).Position.Y;
            SaveGraph();
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecificationController = aSpecController;
        }

        public void SetCommandController(CommandController aCommandController)
        {
            m_CommandController = aCommandController;
        }

        /// <summary>
        /// Makes the study current and rebuilds, so graphViewModel belongs to that study, then
        /// gathers its dependencies into input_meta_l and zips the study directory. Any option
        /// other than All first moves result files, .material and .unit files and all
        /// subdirectories to a temporary folder and puts them back after zipping.
        /// </summary>
        public void ExportStudy(string aCompleteFilename, string aStudyName, StudyModel aStudy
            , ExportStudyOptions aOptions = ExportStudyOptions.All)
        {
            projectViewModel.SetCurrentStudy(aStudyName);
            UpdateGraph(false);

            // An empty StudyDirectory means the study lives in a folder named after it inside the
            // project directory.
            string studyDirectory = aStudy.StudyDirectory == "" ? Path.Combine(projectViewModel.GetProjectModel().ProjectDirectory, aStudyName) : aStudy.StudyDirectory;
            string temporaryDirectory = Path.GetTempPath();
            Guid unique = Guid.NewGuid();
            // A new GUID names the temporary folder, so separate exports never share it.
            string exportDirectory = Path.Combine(temporaryDirectory, unique.ToString());

            if (aOptions != ExportStudyOptions.All)
            {
                if (Directory.Exists(exportDirectory))
                {
                    Directory.Delete(exportDirectory, true);
                }
                Directory.CreateDirectory(exportDirectory);

                // Solver result extensions plus ".stream", moved only for files named after the
                // study or "export". Example: for study Pump, Pump.stream is moved out and
                // other.stream stays.
                List<string> filteredExtensions = projectViewModel.GetSolverResultFilters(aStudy.SolverName);
                filteredExtensions.Add(".stream");
                string[] fileEntries = Directory.GetFiles(studyDirectory);
                for (int i = 0; i < fileEntries.Length; i++)
                {
                    string fileName = Path.GetFileNameWithoutExtension(fileEntries[i]);
                    string extension = Path.GetExtension(fileEntries[i]);
                    if (filteredExtensions.Contains(extension) && (fileName == aStudyName || fileName == "export"))
                    {
                        try
                        {
                            string complementName = Path.Combine(exportDirectory, Path.GetFileName(fileEntries[i]));
                            // A file that cannot be moved stays in place and is zipped with the
                            // rest.
                            File.Move(fileEntries[i], complementName);
                        }
                        catch
                        {
                        }
                    }
                }
                fileEntries = Directory.GetFiles(studyDirectory);
                for (int i = 0; i < fileEntries.Length; i++)
                {
                    string extension = Path.GetExtension(fileEntries[i]);
                    if (extension == ".material" || extension == ".unit")
                    {
                        try
                        {
                            string copyName = Path.Combine(exportDirectory, Path.GetFileName(fileEntries[i]));
                            File.Move(fileEntries[i], copyName);
                        }
                        catch
                        {
                        }
                    }
                }
                // Every subdirectory is moved out, so the archive then holds only top-level files
                // plus the input_meta_l folder created below.
                string[] directoryEntries = Directory.GetDirectories(studyDirectory);
                for (int i = 0; i < directoryEntries.Length; i++)
                {
                    try
                    {
                        string directoryCopyName = Path.Combine(exportDirectory, Path.GetFileName(directoryEntries[i]));
                        Directory.Move(directoryEntries[i], directoryCopyName);
                    }
                    catch
                    {
                    }
                }
            }

            // Recreated empty for each export and deleted after zipping, so it exists only inside
            // the archive.
            string inputMetaL = Path.Combine(studyDirectory, "input_meta_l");
            if (Directory.Exists(inputMetaL))
            {
                Directory.Delete(inputMetaL, true);
            }
            Directory.CreateDirectory(inputMetaL);
            try
            {
                // The model file is <study>.fre, or export.fre when that is missing; without
                // either, no specification files are collected.
                string solutionCopyName = Path.Combine(studyDirectory, aStudyName + ".fre");
                if (!File.Exists(solutionCopyName))
                {
                    solutionCopyName = Path.Combine(studyDirectory, "export.fre");
                }
                if (File.Exists(solutionCopyName))
                {
                    Obdanix.MetaPiping.Core.Model aPipingModel = new Obdanix.MetaPiping.Core.Model(ObdanixModule.Piping);
                    aPipingModel.LoadFromFile(solutionCopyName);
                    foreach (string specName in aPipingModel.Specifications)
                    {
                        SpecificationLibraryModel aSpecificationModel = m_SpecificationController.LoadSpecificationLibraryByName(specName);
                        string aSpecification = m_SpecificationController.GetSpecificationLibraryByName(specName);
                        string aSpecificationCopy = Path.Combine(inputMetaL, specName + ".proj");
                        // A specification is skipped when it cannot be loaded, its file is missing
                        // or it was already copied; otherwise its material and pipe libraries are
                        // copied when present and not yet copied, then the specification itself.
                        if (aSpecificationModel == null)
                        {
                            continue;
                        }
                        if (!File.Exists(aSpecification))
                        {
                            continue;
                        }
                        if (File.Exists(aSpecificationCopy))
                        {
                            continue;
                        }
                        string aMaterial = m_SpecificationController.GetMaterialLibraryByName(aSpecificationModel.MaterialLibrary);
                        string aMaterialCopy = Path.Combine(inputMetaL, aSpecificationModel.MaterialLibrary + ".mat");
                        string aPiping = m_SpecificationController.GetPipingLibraryByName(aSpecificationModel.PipeLibrary);
                        string aPipingCopy = Path.Combine(inputMetaL, aSpecificationModel.PipeLibrary + ".pipe");
                        if (File.Exists(aMaterial) && !File.Exists(aMaterialCopy))
                        {
                            File.Copy(aMaterial, aMaterialCopy);
                        }
                        if (File.Exists(aPiping) && !File.Exists(aPipingCopy))
                        {
                            File.Copy(aPiping, aPipingCopy);
                        }
                        File.Copy(aSpecification, aSpecificationCopy);
                    }
                }
                foreach (GraphNodeModel node in graphViewModel.graphModel.GraphNodes)
                {
                    string nodeTag = node.NodeTag;
                    // For file-like bricks the first data entry is a file path, copied by file
                    // name; when two bricks use files with the same name, only the first is kept.
                    if (nodeTag == "file" || nodeTag == "meta_p" || nodeTag == "output_meta_p")
                    {
                        string nodeFile = node.NodeDatas[0];
                        string nodeFileCopy = Path.Combine(inputMetaL, Path.GetFileName(nodeFile));
                        if (File.Exists(nodeFile) && !File.Exists(nodeFileCopy))
                        {
                            File.Copy(nodeFile, nodeFileCopy);
                        }
                    }
                    else if (nodeTag == "py")
                    {
                        // For py bricks the first data entry is a script directory, exported as
                        // one .py file named after that directory.
                        string scriptDirectory = node.NodeDatas[0];
                        string scriptCopy = Path.Combine(inputMetaL, Path.GetFileNameWithoutExtension(scriptDirectory) + ".py");
                        if (Directory.Exists(scriptDirectory) && !File.Exists(scriptCopy))
                        {
                            Obdanix.Script.ScriptViewModel.ExportPythonScript(scriptDirectory, scriptCopy);
                        }
                    }
                    else
                    {
                        // All other bricks are offered to every plugin implementing the ribbon
                        // interface, which can place files in input_meta_l.
                        foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
                        {
                            feeder.ExportBrickData(node, inputMetaL);
                        }
                    }
                }
                // An existing archive is replaced. Entries are relative to the study directory, so
                // InportStudy extracts them straight into a study folder.
                if (File.Exists(aCompleteFilename))
                {
                    File.Delete(aCompleteFilename);
                }
                ZipFile.CreateFromDirectory(studyDirectory, aCompleteFilename);
                // Moved-out files and folders are copied back with overwrite, then the temporary
                // folder is removed.
                if (aOptions != ExportStudyOptions.All)
                {
                    FileUtils.CopyDirectory(exportDirectory, studyDirectory, true);
                    Directory.Delete(exportDirectory, true);
                }
                Directory.Delete(inputMetaL, true);
            }
            catch (Exception ex)
            {
                // Shows the error, puts moved-out content back when the temporary folder exists,
                // and removes input_meta_l.
                MessageBox.Show(m_Application.GetTranslated(String.Format("Directory {0} cannot be exported", aStudyName)) + Environment.NewLine + ex.Message);
                if (aOptions != ExportStudyOptions.All && Directory.Exists(exportDirectory))
                {
                    try
                    {
                        FileUtils.CopyDirectory(exportDirectory, studyDirectory, true);
                        Directory.Delete(exportDirectory, true);
                    }
                    catch (Exception)
                    { }
                }
                Directory.Delete(inputMetaL, true);
            }
        }

        /// <summary>
        /// Recreates a study folder from an archive made by ExportStudy. The folder name is the
        /// file name minus its last extension; for example "Pump.study.zip" gives "Pump.study".
        /// </summary>
        public void InportStudy(string aCompleteFilename, string aProjectDirectory)
        {
            string studyName = Path.GetFileNameWithoutExtension(aCompleteFilename);
            string studyDirectory = Path.Combine(aProjectDirectory, studyName);
            // Any existing folder with that name is deleted, so the import replaces that study.
            if (Directory.Exists(studyDirectory))
            {
                Directory.Delete(studyDirectory, true);
            }
            Directory.CreateDirectory(studyDirectory);
            string inputMetaL = Path.Combine(studyDirectory, "input_meta_l");
            try
            {
                ZipFile.ExtractToDirectory(aCompleteFilename, studyDirectory);
                // The extracted study becomes current so UpdateGraph below loads its graph.
                projectViewModel.SetCurrentStudy(studyName);
                if (Directory.Exists(inputMetaL))
                {
                    foreach (string filename in FileUtils.GetAllFilesInDirectory(inputMetaL))
                    {
                        if (Path.GetExtension(filename) == ".py")
                        {
                            string scriptsDirectory = Path.Combine(m_Application.GetDatasDirectory(), "scripts");
                            string pythonDll = "";
                            // Scripts are imported only when some Python plugin reports a DLL that
                            // exists; the first such DLL is used, and a script is skipped when one
                            // with the same name already exists.
                            foreach (IObdanixPythonObservable observable in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixPythonObservable>())
                            {
                                string currentDll = observable.GetCurrentPythonDll();
                                if (File.Exists(currentDll))
                                {
                                    pythonDll = currentDll;
                                    break;
                                }
                            }
                            if (pythonDll != "")
                            {
                                string scriptName = Path.GetFileNameWithoutExtension(filename);
                                if (!Obdanix.Script.ScriptViewModel.PythonScriptExists(scriptsDirectory, scriptName))
                                {
                                    Obdanix.Script.ScriptViewModel.ImportPythonScript(m_Application, scriptsDirectory, filename);
                                }
                            }
                        }
                    }
                }
                // Loads the extracted graph into graphViewModel, which the loop below reads and
                // updates.
                UpdateGraph(false);
                if (Directory.Exists(inputMetaL))
                {
                    foreach (string filename in FileUtils.GetAllFilesInDirectory(inputMetaL))
                    {
                        string extension = Path.GetExtension(filename);
                        switch (extension)
                        {
                            case ".proj":
                                string specName = Path.GetFileNameWithoutExtension(filename);
                                // Library files are copied into the shared library folders only
                                // when no library of that name can be loaded; existing libraries
                                // are kept.
                                if (m_SpecificationController.LoadSpecificationLibraryByName(specName) == null)
                                {
                                    string specDestination = Path.Combine(m_SpecificationController.GetSpecificationLibrariesDirectory(), specName + ".proj");
                                    File.Copy(filename, specDestination);
                                }
                                break;
                            case ".mat":
                                string materialName = Path.GetFileNameWithoutExtension(filename);
                                if (m_SpecificationController.LoadMaterialLibraryByName(materialName) == null)
                                {
                                    string materialDestination = Path.Combine(m_SpecificationController.GetMaterialLibrariesDirectory(), materialName + ".mat");
                                    File.Copy(filename, materialDestination);
                                }
                                break;
                            case ".pipe":
                                string pipeName = Path.GetFileNameWithoutExtension(filename);
                                if (m_SpecificationController.LoadPipingLibrary(pipeName) == null)
                                {
                                    string pipeDestination = Path.Combine(m_SpecificationController.GetPipingLibrariesDirectory(), pipeName + ".pipe");
                                    File.Copy(filename, pipeDestination);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    foreach (GraphNodeModel node in graphViewModel.graphModel.GraphNodes)
                    {
                        if ((node.NodeTag == "file") || (node.NodeTag == "meta_p") || (node.NodeTag == "output_meta_p"))
                        {
                            string path = node.NodeDatas[0];
                            // A file brick whose stored path no longer exists is repointed to a
                            // copy of its file in the study folder, taken from input_meta_l; paths
                            // that still exist are kept.
                            if (!File.Exists(path))
                            {
                                string filename = Path.GetFileName(path);
                                string source = Path.Combine(inputMetaL, filename);
                                string destination = Path.Combine(studyDirectory, filename);
                                if (File.Exists(source) && !File.Exists(destination))
                                {
                                    File.Copy(source, destination);
                                }
                                if (File.Exists(destination))
                                    node.NodeDatas[0] = destination;
                            }
                        }
                        else
                        {
                            // Every other brick, including py and conception bricks, is offered to
                            // each ribbon plugin to restore from input_meta_l.
                            foreach (IObdanixProjectRibbonPlugable feeder in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>())
                            {
                                feeder.ImportBrickData(node, inputMetaL);
                            }
                        }
                    }
                }
                // Saves the repointed paths before input_meta_l is removed.
                SaveGraph();
                Directory.Delete(inputMetaL, true);
            }
            catch (Exception ex)
            {
                // On any failure the message names the study and the whole study folder is
                // removed.
                MessageBox.Show(m_Application.GetTranslated(String.Format("Directory {0} cannot be imported", studyName)) + Environment.NewLine + ex.Message);
                Directory.Delete(studyDirectory, true);
            }
        }

        /// <summary>
        /// Asks for the archive path and makes a full export of one study; returns silently while
        /// no specification controller is set.
        /// </summary>
        public void ExportStudy(Obdanix.MetaPiping.Core.StudyModel aStudy)
        {
            if (m_SpecificationController == null)
            {
                return;
            }
            string studyName = aStudy.StudyName;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Study archive (*.zip)|*.zip";
            saveFileDialog.FileName = studyName;
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                Obdanix.Helper.UIServices.SetBusyState();
                ExportStudy(saveFileDialog.FileName, aStudy.StudyName, aStudy, ExportStudyOptions.All);
            }
        }

        /// <summary>
        /// Exports chosen studies of a project into one zip that holds the project file and a
        /// &lt;study&gt;.study.zip per study. Answering Yes to the warning exports everything; No
        /// exports with OnlyModel.
        /// </summary>
        public void ExportProject(string aProjectDirectory)
        {
            string projectName = Path.GetFileName(aProjectDirectory);
            string projectFile = Path.Combine(aProjectDirectory, projectName + ".proj");
            projectViewModel.LoadFromFile(projectFile);
            ExportStudyOptions options = ExportStudyOptions.OnlyModel;
            if (MessageBox.Show(m_Application.GetTranslated("The workspace will be re-opened before exporting. All None saved files will be lost. Continue?")
                , "Project Export", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                options = ExportStudyOptions.All;
            }
            SelectStudiesWindow selectorWindow = new SelectStudiesWindow(m_Application, ObdanixModuleFilter.ALL, ProjectSelectionType.AllStudiesOfProject, aProjectDirectory, null, null);
            bool? result = selectorWindow.ShowDialog();
            if (!result.Value)
            {
                return;
            }
            List<string> studiesToExport = selectorWindow.GetSelectedStudyDirectories();
            List<int> graphIDs = selectorWindow.GetSelectedStudyIDs();
            if (studiesToExport.Count <= 0) {
                return;
            }
            // Starts true because at least one study is selected; it turns false when a selected
            // study links to a study, by Links or StructureLinks, whose ID is not selected.
            // Example: a selected study linking to ID 7 with 7 unselected stops the export.
            bool exportEntireProject = studiesToExport.Count > 0;
            foreach (StudyModel study in projectViewModel.GetProjectModel().ProjectStudies)
            {
                string studyDirectory = study.StudyDirectory != "" ? study.StudyDirectory : Path.Combine(aProjectDirectory, study.StudyName);
                if (studiesToExport.Contains(studyDirectory))
                {
                    foreach (int linkID in study.Links)
                    {
                        if (!graphIDs.Contains(linkID))
                        {
                            exportEntireProject = false;
                            break;
                        }
                    }
                    foreach (int structureLinkID in study.StructureLinks)
                    {
                        if (!graphIDs.Contains(structureLinkID))
                        {
                            exportEntireProject = false;
                            break;
                        }
                    }
                }
            }
            if (!exportEntireProject)
            {
                MessageBox.Show(m_Application.GetTranslated("There are no studies to export"));
                return;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Project archive (*.zip)|*.zip";
            saveFileDialog.FileName = projectName;
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            Obdanix.Helper.UIServices.SetBusyState();
            // The project is reopened before exporting, which is what the earlier warning refers
            // to.
            projectViewModel.OpenProject(aProjectDirectory);
            // The temporary folder is named after the project and cleared first, so stale content
            // from a previous export is not packed.
            string exportDirectory = Path.Combine(Path.GetTempPath(), projectName);
            if (Directory.Exists(exportDirectory)) {
                Directory.Delete(exportDirectory, true);
            }
            Directory.CreateDirectory(exportDirectory);
            try
            {
                string projectExportFile = Path.Combine(aProjectDirectory, projectName + ".proj");
                string projectExportCopyFile = Path.Combine(exportDirectory, projectName + ".proj");
                File.Copy(projectExportFile, projectExportCopyFile);
                foreach (StudyModel study in projectViewModel.GetProjectModel().ProjectStudies)
                {
                    string studyDirectory = study.StudyDirectory != "" ? study.StudyDirectory : Path.Combine(aProjectDirectory, study.StudyName);
                    if (!studiesToExport.Contains(studyDirectory))
                    {
                        continue;
                    }
                    string exportStudy = Path.Combine(exportDirectory, study.StudyName + ".study.zip");
                    // ExportStudy catches errors inside its own try block, so a failure there
                    // shows its own message and the loop goes on.
                    ExportStudy(exportStudy, study.StudyName, study, options);
                }
                if (File.Exists(saveFileDialog.FileName))
                {
                    File.Delete(saveFileDialog.FileName);
                }
                ZipFile.CreateFromDirectory(exportDirectory, saveFileDialog.FileName);
                Directory.Delete(exportDirectory, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(m_Application.GetTranslated("Project cannot be exported") + Environment.NewLine + ex.Message);
                try
                {
                    Directory.Delete(exportDirectory, true);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Unpacks a project archive into a new project under the given folder. The archive must
        /// contain exactly one .proj file; otherwise nothing is imported and the temporary folder
        /// is removed without a message.
        /// </summary>
        public void ImportProject(string aFolderDirectory)
        {
            if (m_SpecificationController == null)
            {
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Project archive (*.zip)|*.zip";
            if (openFileDialog.ShowDialog() == true)
            {
                Obdanix.Helper.UIServices.SetBusyState();
                string exportDirectory = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(openFileDialog.FileName));
                if (Directory.Exists(exportDirectory))
                {
                    Directory.Delete(exportDirectory, true);
                }
                Directory.CreateDirectory(exportDirectory);
                try
                {
                    ZipFile.ExtractToDirectory(openFileDialog.FileName, exportDirectory);
                    List<string> files = FileUtils.FindAllFilesWithExtensionInDirectory(exportDirectory, new List<string>() { ".proj" }, true);
                    if (files.Count == 1)
                    {
                        string newProjectName = Path.GetFileNameWithoutExtension(files[0]);
                        string existingProjectDirectory = FileUtils.FindDirectory(aFolderDirectory, newProjectName);
                        // An empty result means no folder with that project name exists; only then
                        // is anything created.
                        if (existingProjectDirectory == "")
                        {
                            string newProjectDirectory = Path.Combine(aFolderDirectory, newProjectName);
                            // The new project is created through the view model and then emptied,
                            // so only the archive's content remains; clearing the relocation flag
                            // keeps the imported node positions.
                            projectViewModel.CreateNewProject(newProjectDirectory, GraphCenter, "", "", ObdanixModule.Piping);
                            projectViewModel.NeedToRelocateNewProject = false;
                            FileUtils.EmptyDirectory(newProjectDirectory);
                            string projectFile = Path.Combine(exportDirectory, newProjectName + ".proj");
                            string projectCopyFile = Path.Combine(newProjectDirectory, newProjectName + ".proj");
                            if ((File.Exists(projectFile)) && (!File.Exists(projectCopyFile)))
                            {
                                File.Copy(projectFile, projectCopyFile);
                                // The copied project file is loaded, pointed at its new directory
                                // and saved before the studies are unpacked into that directory.
                                projectViewModel.LoadFromFile(projectCopyFile);
                                projectViewModel.SetCurrentProjectDirectory(newProjectDirectory);
                                projectViewModel.SaveToFile(projectCopyFile);
                                List<string> filteredFiles = FileUtils.FindAllFilesWithExtensionInDirectory(exportDirectory, new List<string>() { ".study.zip" }, true);
                                foreach (string studyFile in filteredFiles)
                                {
                                    InportStudy(studyFile, newProjectDirectory);
                                }
                            }
                            // Observers are told of the new project even when the project file
                            // could not be copied and no study was imported.
                            foreach (IObdanixProjectObserver aListener in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectObserver>())
                            {
                                aListener.CurrentProjectChange(newProjectDirectory);
                            }
                        }
                        else
                        {
                            MessageBox.Show(m_Application.GetTranslated("A project with the same name already exists."));
                        }
                    }
                    try
                    {
                        Directory.Delete(exportDirectory, true);
                    }
                    catch (Exception)
                    { }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(m_Application.GetTranslated("Project zip file is corrupted or cannot be accessed") + Environment.NewLine + ex.Message);
                    try
                    {
                        Directory.Delete(exportDirectory, true);
                    }
                    catch (Exception)
                    { }
                }
            }
        }
    }
}
