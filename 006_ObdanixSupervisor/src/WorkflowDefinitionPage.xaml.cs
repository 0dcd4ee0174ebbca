/*
 * Edits a workflow graph held in a GraphViewModel and shows it in a diagram control, keeping the
 * two in step and writing the model to fileName after changes. OnEvent picks, loads or creates the
 * model as hierarchy events arrive. Refresh clears the diagram and rebuilds it from the model:
 * nodes by their tag, then connections between named controls, then the saved zoom and pan.
 * Diagram events, the add buttons and the context menu change the model, call SaveGraph, and most
 * then call Refresh. The started flag is set during Refresh so zoom and pan changes made while
 * rebuilding are not written back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.Controls;
using Obdanix.Graph.Controls;
using Obdanix.Wrappers;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Obdanix.Supervisor
{
    public partial class WorkflowDefinitionPage : Page
    {
        #region Variables
        /// <summary>
        /// Centre of GraphView in its own coordinates; starts at the origin and becomes half the
        /// view size on each resize.
        /// </summary>
        public Point GraphCenter;

        /// <summary>
        /// Host used for translations and plugin lookup; set through SetApplication, and needed
        /// before Refresh builds nodes or any translated message is shown.
        /// </summary>
        private IObdanixApplication Application;
        /// <summary>
        /// Null means no workflow is loaded: the add buttons then do nothing, SaveGraph writes
        /// nothing and Refresh leaves the diagram empty.
        /// </summary>
        private GraphViewModel graphModel;
        /// <summary>
        /// Target of every SaveGraph; set by the Load and RenameRequested events.
        /// </summary>
        private string fileName;
        /// <summary>
        /// True while Refresh is rebuilding, so the zoom and pan handlers ignore changes made by
        /// the rebuild itself.
        /// </summary>
        private bool started = false;
        #endregion

        #region Public Methods
        /// <summary>
        /// Graph events are hooked once, after InitializeComponent has created GraphView.
        /// </summary>
        public WorkflowDefinitionPage()
        {
            InitializeComponent();
            InitializeGraphEvents();
        }

        public void SetApplication(IObdanixApplication application)
        {
            this.Application = application;
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// Returns true for every event except AttributeChanged, whose result is false when path is
        /// a directory.
        /// </summary>
        public bool OnEvent(string path, HierarchyEventType eventType)
        {
            bool returnValue = true;
            switch (eventType)
            {
                // Dropping the model makes Refresh show an empty diagram until the next Load.
                case HierarchyEventType.ActiveProjectChanged:
                    {
                        // Force reloading
                        graphModel = null;
                        Refresh();
                        break;
                    }
                case HierarchyEventType.ActiveAssetChanged:
                    {
                        // Force reloading
                        graphModel = null;
                        Refresh();
                        break;
                    }
                case HierarchyEventType.Load:
                    {
                        // If the file is missing, the model stays null and Refresh only clears the
                        // view.
                        fileName = path;
                        graphModel = null;
                        if (File.Exists(fileName))
                        {
                            graphModel = new GraphViewModel();
                            graphModel.LoadFromFile(fileName);
                        }
                        Refresh();
                        break;
                    }
                case HierarchyEventType.AttributeChanged:
                    {
                        // File.GetAttributes throws if path does not exist.
                        returnValue = (File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory;
                        break;
                    }
                case HierarchyEventType.ReadOnlyChanged:
                    {
                        returnValue = true;
                        break;
                    }
                case HierarchyEventType.RenameRequested:
                    {
                        // The model file is path plus the suffix from HiddenString(40). If it
                        // exists, a translated notice is shown and its content loaded; otherwise
                        // an empty model is saved there. Refresh is not called, so the diagram
                        // keeps its current nodes until the next rebuild.
                        fileName = path + PropertyVisitorWrapper.HiddenString(40);
                        if (File.Exists(fileName))
                        {
                            MessageBox.Show(Application.GetTranslated(PropertyVisitorWrapper.HiddenString(44)));
                            graphModel = new GraphViewModel();
                            graphModel.LoadFromFile(fileName);
                        }
                        else
                        {
                            graphModel = new GraphViewModel();
                            graphModel.SaveToFile(fileName);
                        }
                        break;
                    }
                default:
                    break;
            }
            return returnValue;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// SelectionChanged comes from MainGraph cast to RadDiagram; the other handlers use
        /// MainGraph's own events.
        /// </summary>
        private void InitializeGraphEvents()
        {
            ((RadDiagram)GraphView.MainGraph).SelectionChanged += MainGraph_SelectionChanged;
            GraphView.MainGraph.OnInitObject += MainGraph_OnInitObject;
            GraphView.MainGraph.OnMovedObject += MainGraph_OnMovedObject;
            GraphView.MainGraph.OnNewConnection += MainGraph_OnNewConnection;
            GraphView.MainGraph.OnTargetDeconnected += MainGraph_OnTargetDeconnected;
            GraphView.MainGraph.OnCheckConnectionCompatibility += MainGraph_OnCheckConnectionCompatibility;
            GraphView.MainGraph.OnRemoveConnection += MainGraph_OnRemoveConnection;
            GraphView.MainGraph.OnMultipleConnectionHander += MainGraph_OnMultipleConnection;
            GraphView.MainGraph.OnZoomChanged += MainGraph_OnZoomChanged;
            GraphView.MainGraph.OnPanChanged += MainGraph_OnPanChanged;
            GraphCenter = new Point(0, 0);
        }

        /// <summary>
        /// Each built-in node wrapper gets GenerateControlName, Refresh and SaveGraph as callbacks,
        /// so it can name its controls and ask the page to save and rebuild. AddNode comes before
        /// BuildNode, so the node is already in the diagram's Shapes, where GenerateControlName and
        /// FindControlByName search.
        /// </summary>
        public void Refresh(bool RelocateFromCenter = false)
        {
            // Set before the zoom reset so that reset is not saved. It is cleared only inside the
            // model branch, so it stays true when no model is loaded.
            started = true;
            GraphView.Clear();
            ResetGraphZoomAndViewport();
            if (graphModel != null)
            {
                // Tags are matched against the fixed strings HiddenString(48) to (68); the add
                // buttons create nodes with the same strings as their type.
                foreach (GraphNodeModel graphNode in graphModel.graphModel.GraphNodes)
                {
                    string nodeTag = graphNode.NodeTag;
                    if (nodeTag == PropertyVisitorWrapper.HiddenString(48))
                    {
                        FileGraphNode fileNode = new FileGraphNode(Application, null, GenerateControlName, Refresh, SaveGraph, graphNode);
                        GraphView.MainGraph.AddNode(fileNode.fileNode);
                        fileNode.fileNode.ContextMenu = AddContextMenu(fileNode.fileNode);   
                        fileNode.BuildNode();
                    }
                    else if (nodeTag == PropertyVisitorWrapper.HiddenString(52))
                    {
                        PyGraphNode pyNode = new PyGraphNode(Application, null, null, GenerateControlName, Refresh, SaveGraph, graphNode, true);
                        GraphView.MainGraph.AddNode(pyNode.pyNode);
                        pyNode.pyNode.ContextMenu = AddContextMenu(pyNode.pyNode);
                        pyNode.BuildNode();
                    }
                    else if (nodeTag == PropertyVisitorWrapper.HiddenString(56))
                    {
                        CommentGraphNode commentNode = new CommentGraphNode(Application, null, GenerateControlName, Refresh, SaveGraph, graphNode);
                        GraphView.MainGraph.AddNode(commentNode.commentNode);
                        commentNode.commentNode.ContextMenu = AddContextMenu(commentNode.commentNode);
                        commentNode.BuildNode();
                    }
                    else if (nodeTag == PropertyVisitorWrapper.HiddenString(60))
                    {
                        SelectStudiesGraphNode selectStudiesNode = new SelectStudiesGraphNode(Application, null, GenerateControlName, Refresh, SaveGraph, graphNode);
                        GraphView.MainGraph.AddNode(selectStudiesNode.selectStudiesNode);
                        selectStudiesNode.selectStudiesNode.ContextMenu = AddContextMenu(selectStudiesNode.selectStudiesNode);
                        selectStudiesNode.BuildNode();
                    }
                    else if (nodeTag == PropertyVisitorWrapper.HiddenString(64))
                    {
                        StudyGraphNode studyNode = new StudyGraphNode(Application, GenerateControlName, Refresh, SaveGraph, graphNode);
                        GraphView.MainGraph.AddNode(studyNode.studyNode);
                        studyNode.studyNode.ContextMenu = AddContextMenu(studyNode.studyNode);
                        studyNode.BuildNode();
                    }
                    else if (nodeTag == PropertyVisitorWrapper.HiddenString(68))
                    {
                        SolverGraphNode solverNode = new SolverGraphNode(Application, null, GenerateControlName, Refresh, SaveGraph, graphNode);
                        GraphView.MainGraph.AddNode(solverNode.solverNode);
                        solverNode.solverNode.ContextMenu = AddContextMenu(solverNode.solverNode);
                        solverNode.BuildNode();
                    }
                    else
                    {
                        //  Handle plugable controls
                        IEnumerable<object> ObdanixProjectRibbonPlugables = (Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>();
                        // A node with an unmatched tag goes to every plugin implementing
                        // IObdanixProjectRibbonPlugable, or to none if there are none. The page
                        // adds no node or context menu for it itself.
                        foreach (object plugable in ObdanixProjectRibbonPlugables)
                        {
                            (plugable as IObdanixProjectRibbonPlugable).BuildBrick(graphNode);
                        }
                    }
                }
                // The loop runs over a copy. If creating a connection feeds back through
                // OnNewConnection, which adds to this collection, the enumeration stays valid.
                List<GraphConnectionModel> graphConnections = new List<GraphConnectionModel>(graphModel.graphModel.GraphConnections);
                foreach (GraphConnectionModel connection in graphConnections)
                {
                    object source = FindControlByName(connection.SourceNodeName, connection.SourceControlName);
                    object target = FindControlByName(connection.TargetNodeName, connection.TargetControlName);
                    // A connection is skipped when either end control is not found, but it stays
                    // in the model.
                    if (source != null && target != null)
                    {
                        GraphView.MainGraph.CreateConnection(new ConnectionEventArgs(source, ConnectorType.Output), new ConnectionEventArgs(target, ConnectorType.Input), true);
                    }
                }
                ((RadDiagram)GraphView.MainGraph).Zoom = graphModel.graphModel.zoom;
                ((RadDiagram)GraphView.MainGraph).Position = new Point(graphModel.graphModel.positionX, graphModel.graphModel.positionY);
                // Cleared only after zoom and position are restored, so those assignments are not
                // saved back as user changes.
                started = false;
            }
        }

        /// <summary>
        /// Returns the first control whose Name matches, on a GraphNode whose Name matches; later
        /// nodes with the same name are searched too. Returns null when none matches.
        /// </summary>
        public object FindControlByName(string nodeName, string controlName)
        {
            object result = null;
            foreach (IShape item in (GraphView.MainGraph as RadDiagram).Shapes)
            {
                if (item is GraphNode && (item as GraphNode).Name == nodeName)
                {
                    foreach (Control control in (item as GraphNode).Items)
                    {
                        if (control.Name == controlName)
                        {
                            result = control;
                            break;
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
        /// Zoom 1 and position at the origin, then the viewport is reset, giving the rebuild a
        /// fixed starting view.
        /// </summary>
        public void ResetGraphZoomAndViewport()
        {
            ((RadDiagram)GraphView.MainGraph).Zoom = 1;
            ((RadDiagram)GraphView.MainGraph).Position = new Point(0, 0);
            ((RadDiagram)GraphView.MainGraph).ResetViewport(false);
        }

        /// <summary>
        /// Scans nodes whose Tag equals BaseName, strips BaseName from each Name and parses the
        /// rest; the result is one more than the largest index. With nodes at indices 0 and 3 it
        /// uses 4. A remainder that does not parse counts as 0. HiddenString(72) formats base and
        /// number together.
        /// </summary>
        public string GenerateNodeName(String BaseName)
        {
            Int32 NodeCount = 0;
            Int32 NodeIndex = default;
            foreach (IShape item in (GraphView.MainGraph as RadDiagram).Shapes)
            {
                if ((item is GraphNode) && (item as GraphNode).Tag as string == BaseName)
                {                        
                    Int32.TryParse((item as GraphNode).Name.Replace(BaseName, ""), out NodeIndex);
                    if (NodeIndex >= NodeCount)
                    {
                        NodeCount = NodeIndex + 1;
                    }
                }
            }
            // With no matching node, NodeCount stays 0.
            return String.Format(PropertyVisitorWrapper.HiddenString(72), BaseName, NodeCount);
        }

        /// <summary>
        /// Counts the controls on the first node named NodeName whose Tag equals BaseControlName
        /// and uses that count as the next number. With two such controls the new one gets 2.
        /// </summary>
        public string GenerateControlName(string NodeName, string BaseControlName)
        {
            Int32 NodeCount = 0;
            foreach (IShape item in (GraphView.MainGraph as RadDiagram).Shapes)
            {
                if (item is GraphNode && ((item as GraphNode).Name == NodeName))
                {
                    foreach (Control control in (item as GraphNode).Items)
                    {
                        if ((control.Tag as string) == BaseControlName)
                        {
                            NodeCount++;
                        }
                    }
                    break;
                }
            }
            return String.Format(PropertyVisitorWrapper.HiddenString(72), BaseControlName, NodeCount);
        }

        /// <summary>
        /// Writes the whole model; runs after almost every edit, selection change, zoom and pan.
        /// </summary>
        public void SaveGraph()
        {
            if (graphModel != null)
            {
                graphModel.SaveToFile(fileName);
            }
        }

        /// <summary>
        /// Each item's Tag holds the node, so the click handlers recover it from the sender rather
        /// than from captured state.
        /// </summary>
        public ContextMenu AddContextMenu(GraphNode node)
        {
            ContextMenu contextMenu = new ContextMenu();

            MenuItem clearMenuItem = new MenuItem();
            clearMenuItem.Header = PropertyVisitorWrapper.HiddenString(76);
            clearMenuItem.Tag = node;
            clearMenuItem.Click += ClearMenuItem_Click;
            contextMenu.Items.Add(clearMenuItem);

            MenuItem propertiesMenuItem = new MenuItem();
            propertiesMenuItem.Header = PropertyVisitorWrapper.HiddenString(80);
            propertiesMenuItem.Tag = node;
            propertiesMenuItem.Click += PropertiesMenuItem_Click;
            contextMenu.Items.Add(propertiesMenuItem);

            MenuItem deleteMenuItem = new MenuItem();
            deleteMenuItem.Header = PropertyVisitorWrapper.HiddenString(84);
            deleteMenuItem.Tag = node;
            deleteMenuItem.Click += DeleteMenuItem_Click;
            contextMenu.Items.Add(deleteMenuItem);

            return contextMenu;
        }

        /// <summary>
        /// Deletion is refused while the node has any connection, so those must be removed first.
        /// The model is then changed by node name, saved and rebuilt.
        /// </summary>
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            GraphNode node = menu?.Tag as GraphNode;
            if (menu != null && node != null)
            {
                if (GraphView.MainGraph.FindNodeConnections(node).Count > 0)
                {
                    MessageBox.Show(PropertyVisitorWrapper.HiddenString(88));
                }
                else
                {
                    graphModel.DeleteGraphNode(node.Name);
                    SaveGraph();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Only nodes whose SpecialTag is a BaseGraphNode are cleared; others are ignored, with no
        /// save or rebuild.
        /// </summary>
        private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            GraphNode node = menu?.Tag as GraphNode;
            if (menu != null && node != null)
            {
                BaseGraphNode graphNode = node.SpecialTag as BaseGraphNode;
                if (graphNode != null)
                {
                    graphNode.ClearValues();
                    SaveGraph();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Same lookup as the clear handler. The wrapper edits its own properties, then the page
        /// saves and rebuilds so the view matches the model.
        /// </summary>
        private void PropertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            GraphNode node = menu?.Tag as GraphNode;
            if (menu != null && node != null)
            {
                BaseGraphNode graphNode = node.SpecialTag as BaseGraphNode;
                if (graphNode != null)
                {
                    graphNode.SetProperties();
                    SaveGraph();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Every resize rebuilds the whole diagram. Refresh resets zoom first, then restores the
        /// saved zoom and position.
        /// </summary>
        private void GraphView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GraphCenter = new Point(GraphView.ActualWidth / 2, GraphView.ActualHeight / 2);
            Refresh();
        }

        /// <summary>
        /// control must be a Control; tags are compared as strings, so a non-string tag counts as
        /// null.
        /// </summary>
        public bool CheckControlTag(object control, string tag)
        {
            return (control as Control).Tag as string == tag;
        }

        /// <summary>
        /// Both arguments must be Controls; two non-string tags compare as equal, since both become
        /// null.
        /// </summary>
        public bool CheckControlsTag(object control1, object control2)
        {
            return (control1 as Control).Tag as string == (control2 as Control).Tag as string;
        }

        /// <summary>
        /// The argument must be an IShape; returns null when its container is not a GraphNode.
        /// </summary>
        public GraphNode GetControlParent(object control)
        {
            return (control as IShape).ParentContainer as GraphNode;
        }

        /// <summary>
        /// Called for nodes and their controls alike. A node is passed to its own wrapper, a
        /// control to its parent node's wrapper; an object meeting both tests gets both calls.
        /// </summary>
        private void MainGraph_OnInitObject(object sender)
        {
            if (sender is GraphNode && (sender as GraphNode).SpecialTag != null)
            {
                (((sender as GraphNode).SpecialTag) as BaseGraphNode).OnInitializeObject(sender);
            }
            if (GetControlParent(sender) != null && GetControlParent(sender).SpecialTag != null)
            {
                (GetControlParent(sender).SpecialTag as BaseGraphNode).OnInitializeObject(sender);
            }
        }

        private void MainGraph_OnNewConnection(object source, object target, bool isDrag)
        {
            var src = source as IShape;
            var trg = target as IShape;
            // Stored as parent node name plus control name for each end, the same four names
            // Refresh passes to FindControlByName. No rebuild follows, since the diagram already
            // shows the new link.
            graphModel.AddGraphConnection(src.ParentContainer.Name, src.Name, trg.ParentContainer.Name, trg.Name);
            SaveGraph();
        }

        private void MainGraph_OnTargetDeconnected(object Source, object target)
        {
            // Not used leave void
        }

        /// <summary>
        /// Every source and target pair is accepted.
        /// </summary>
        private bool MainGraph_OnCheckConnectionCompatibility(ConnectionEventArgs source, ConnectionEventArgs target)
        {
            return true;
        }

        /// <summary>
        /// Multiple connections on a target are always allowed.
        /// </summary>
        private bool MainGraph_OnMultipleConnection(ConnectionEventArgs target)
        {
            return true;
        }

        /// <summary>
        /// The wrapper records the new position in its node model; it reaches the file at the next
        /// SaveGraph, for example on a selection change.
        /// </summary>
        private void MainGraph_OnMovedObject(object sender)
        {
            if (sender is GraphNode && (sender as GraphNode).SpecialTag != null)
            {
                (((sender as GraphNode).SpecialTag) as BaseGraphNode).SetNewPosition();
            }              
        }

        /// <summary>
        /// Selecting is used as a save point, which also stores positions recorded after moves.
        /// </summary>
        private void MainGraph_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SaveGraph();
        }

        /// <summary>
        /// Arguments go in the same order as AddGraphConnection: parent node name, then control
        /// name, for each end.
        /// </summary>
        public void MainGraph_OnRemoveConnection(RadDiagramConnection connection)
        {
            String ConnectionStart = connection.Source.Name, ControlStart = GetControlParent(connection.Source).Name;
            String ConnectionEnd = connection.Target.Name, ControlEnd = GetControlParent(connection.Target).Name;
            graphModel.DeleteGraphConnection(ControlStart, ConnectionStart, ControlEnd, ConnectionEnd);
            SaveGraph();
        }

        /// <summary>
        /// Ignored during Refresh so restoring the saved zoom does not trigger a save.
        /// </summary>
        private void MainGraph_OnZoomChanged(Double zoom)
        {
            if (started)
            {
                return;
            }
            if (graphModel != null)
            {
                graphModel.graphModel.zoom = zoom;
                SaveGraph();
            }
        }

        /// <summary>
        /// Reads Position from the diagram rather than from Location, and ignores pans made during
        /// Refresh.
        /// </summary>
        private void MainGraph_OnPanChanged(Point Location)
        {
            if (started)
            {
                return;
            }
            if (graphModel != null)
            {
                graphModel.graphModel.positionX = ((RadDiagram)GraphView.MainGraph).Position.X;
                graphModel.graphModel.positionY = ((RadDiagram)GraphView.MainGraph).Position.Y;
                SaveGraph();
            }
        }

        /// <summary>
        /// New script node at (100, 100), with HiddenString(52) as both the name base and the type
        /// tag, and one empty data entry.
        /// </summary>
        private void AddScriptButton_Click(object sender, RoutedEventArgs e)
        {
            if (graphModel != null)
            {
                graphModel.AddGraphNode(GenerateNodeName(PropertyVisitorWrapper.HiddenString(52)), PropertyVisitorWrapper.HiddenString(52), 100, 100).NodeDatas.Add(String.Empty);
                SaveGraph();
                Refresh();
            }
        }

        private void AddFileButton_Click(object sender, RoutedEventArgs e)
        {
            String TextValue;
            if (graphModel != null)
            {
                // The text from the modal edit window must match the pattern in HiddenString(112);
                // otherwise a translated message is shown and nothing is added.
                TextValue = new Helper.EditWindow().ShowModal(PropertyVisitorWrapper.HiddenString(92), Application.GetTranslated(PropertyVisitorWrapper.HiddenString(96)), PropertyVisitorWrapper.HiddenString(100), Application.GetTranslated(PropertyVisitorWrapper.HiddenString(104)), Application.GetTranslated(PropertyVisitorWrapper.HiddenString(108)));
                if (!Regex.IsMatch(TextValue, PropertyVisitorWrapper.HiddenString(112)))
                {
                    MessageBox.Show(Application.GetTranslated(PropertyVisitorWrapper.HiddenString(116)));
                }
                else
                {
                    GraphNodeModel graphNodeModel = graphModel.AddGraphNode(GenerateNodeName(PropertyVisitorWrapper.HiddenString(48)), PropertyVisitorWrapper.HiddenString(48), 100, 100);
                    // File node data is an empty entry followed by the entered text.
                    graphNodeModel.NodeDatas.Add(String.Empty);
                    graphNodeModel.NodeDatas.Add(TextValue);
                    SaveGraph();
                    Refresh();
                }
            }
        }

        private void AddCommentButton_Click(object sender, RoutedEventArgs e)
        {
            if (graphModel != null)
            {
                // Comment node data is HiddenString(120) followed by an empty entry.
                GraphNodeModel graphNodeModel = graphModel.AddGraphNode(GenerateNodeName(PropertyVisitorWrapper.HiddenString(56)), PropertyVisitorWrapper.HiddenString(56), 100, 100);
                graphNodeModel.NodeDatas.Add(PropertyVisitorWrapper.HiddenString(120));
                graphNodeModel.NodeDatas.Add(String.Empty);
                SaveGraph();
                Refresh();
            }
        }

        private void AddSolverButton_Click(object sender, RoutedEventArgs e)
        {
            if (graphModel != null)
            {
                // Solver node data is a single HiddenString(120) entry.
                GraphNodeModel graphNodeModel = graphModel.AddGraphNode(GenerateNodeName(PropertyVisitorWrapper.HiddenString(68)), PropertyVisitorWrapper.HiddenString(68), 100, 100);
                graphNodeModel.NodeDatas.Add(PropertyVisitorWrapper.HiddenString(120));
                SaveGraph();
                Refresh();
            }
        }

        private void AddStudyButton_Click(object sender, RoutedEventArgs e)
        {
            if (graphModel != null)
            {
                // Study nodes start with no data entries.
                graphModel.AddGraphNode(GenerateNodeName(PropertyVisitorWrapper.HiddenString(64)), PropertyVisitorWrapper.HiddenString(64), 100, 100);
                SaveGraph();
                Refresh();
            }
        }

        private void AddSelectStudiesButton_Click(object sender, RoutedEventArgs e)
        {
            if (graphModel != null)
            {
                // Select-studies node data is four entries: empty, HiddenString(120) twice, then
                // empty.
                GraphNodeModel graphNodeModel = graphModel.AddGraphNode(GenerateNodeName(PropertyVisitorWrapper.HiddenString(60)), PropertyVisitorWrapper.HiddenString(60), 100, 100);
                graphNodeModel.NodeDatas.Add(String.Empty);
                graphNodeModel.NodeDatas.Add(PropertyVisitorWrapper.HiddenString(120));
                graphNodeModel.NodeDatas.Add(PropertyVisitorWrapper.HiddenString(120));
                graphNodeModel.NodeDatas.Add(String.Empty);
                SaveGraph();
                Refresh();
            }
        }
        #endregion
    }
}
