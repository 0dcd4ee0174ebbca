/*
 * Plugs a post-processing step into the project workflow graph: PostProcessor answers the host's
 * plugin, ribbon, project and connection callbacks, and PostProcessingGraphNode is the brick it
 * builds for each graph node tagged HiddenString(1624). The ribbon group made in
 * CreateRibbonGroups is filled in AddRibbonControlToGroup, which also records the group's parent
 * tab, and ProjectChanged later shows or hides that group on the tab. The ribbon button adds a
 * node model with three empty data slots plus a connection, then saves and refreshes the graph;
 * BuildBrick turns such a model into a PostProcessingGraphNode whose page reads those slots.
 * Connection callbacks reach that node through the target's parent SpecialTag and switch its page
 * button on or off, while export and import copy the files named in slots 0 and 2 between folders.
 */
using Obdanix.Common;
using Obdanix.Graph.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using static Obdanix.PostProcessing.Connections.ProcessMapping;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Its fields are filled by separate host callbacks, so later callbacks rely on earlier ones
    /// having run: the ribbon group and tab come from the ribbon methods, and the workflow page
    /// comes from SetProjectWorkflowPage.
    /// </summary>
    public class PostProcessor : IObdanixPlugin, IObdanixTranslatable, IObdanixProjectModelObserver, IObdanixProjectRibbonPlugable
    {
        private IObdanixApplication m_ObdanixApplication;
        private ProjectModel m_CurrentProject;
        /// <summary>
        /// Set by SetProjectWorkflowPage. BuildBrick, the export and import methods and the button
        /// handler test it for null, but the connection callbacks expect it to be set already.
        /// </summary>
        private ProjectWorkflowPage m_ProjectWorkflowPage;
        /// <summary>
        /// The parent tab of m_RibbonGroup, taken in AddRibbonControlToGroup; ProjectChanged adds
        /// the group to it or removes it.
        /// </summary>
        private RibbonTab m_TabItem;
        private RibbonGroup m_RibbonGroup;
        private RibbonButton m_RibbonButton;

        #region - IObdanixPlugin -

        public string Title => HiddenString(1612);

        public string Description => HiddenString(1616);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostProcessor()
        {
            ManagerItem.SLV0fFIsptsZtjvFft17();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication aApplication)
        {
            // Kept so it can be handed to each PostProcessingGraphNode that BuildBrick creates.
            m_ObdanixApplication = aApplication;
        }

        #endregion

        #region - IObdanixTranslatable -

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            
        }

        #endregion

        #region - IObdanixProjectModelObserver -

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProjectChanged(ProjectModel aNewProject)
        {
            m_CurrentProject = aNewProject;

            // EnableFilter always returns true, so the group is removed when the current study has
            // a known type and put back when the type is Unknown. The Contains checks stop a
            // double add or the removal of a group that is absent. This needs m_TabItem and
            // m_RibbonGroup set by the ribbon methods.
            if (EnableFilter() && aNewProject.GetCurrentStudy().Type != ObdanixModule.Unknown)
            {
                if (m_TabItem.Items.Contains(m_RibbonGroup))
                {
                    m_TabItem.Items.Remove(m_RibbonGroup);
                }
            }
            else
            {
                if (!m_TabItem.Items.Contains(m_RibbonGroup))
                {
                    m_TabItem.Items.Add(m_RibbonGroup);
                }
            }
        }

        #endregion

        #region - IObdanixProjectRibbonPlugable -

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProjectWorkflowPage(ProjectWorkflowPage aPage)
        {
            m_ProjectWorkflowPage = aPage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<RibbonGroup> CreateRibbonGroups()
        {
            List<RibbonGroup> result = new List<RibbonGroup>();

            // Kept in a field so AddRibbonControlToGroup can read its Parent and ProjectChanged
            // can add or remove it; its Tag is what AddRibbonControlToGroup matches on.
            m_RibbonGroup = new RibbonGroup();
            m_RibbonGroup.Header = HiddenString(1620);
            m_RibbonGroup.Tag = HiddenString(1624);
            result.Add(m_RibbonGroup);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRibbonControlToGroup(RibbonGroup aRibbonGroup)
        {
            // Groups of other plugins may come through here, and only the one carrying this
            // plugin's tag gets the button. Reading m_RibbonGroup.Parent assumes
            // CreateRibbonGroups ran first and the host has already placed the group in a tab.
            if ((string)aRibbonGroup.Tag == HiddenString(1624))
            {
                m_TabItem = (RibbonTab)m_RibbonGroup.Parent;

                // EnableFilter returns true, so the button is created whenever the tag matches.
                if (EnableFilter())
                {
                    m_RibbonButton = new RibbonButton();
                    m_RibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(HiddenString(1632));
                    m_RibbonButton.Label = HiddenString(1628);
                    m_RibbonButton.Click += OnAddPostProcessingNodeClick;
                    aRibbonGroup.Items.Add(m_RibbonButton);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildBrick(GraphNodeModel aNode)
        {
            PostProcessingGraphNode node;

            // Nothing is built before SetProjectWorkflowPage has supplied the page, or for nodes
            // with another tag.
            if (m_ProjectWorkflowPage != null)
            {
                if (aNode.NodeTag == HiddenString(1624))
                {
                    node = new PostProcessingGraphNode(m_ObdanixApplication, m_ProjectWorkflowPage.projectViewModel,
                        m_ProjectWorkflowPage.GenerateControlName, m_ProjectWorkflowPage.UpdateGraph, m_ProjectWorkflowPage.SaveGraph, aNode);
                    // BuildNode must run before the brick enters the graph, because it creates the
                    // frame and adds it to the brick.
                    node.BuildNode();

                    m_ProjectWorkflowPage.AddNodeToMainGraph(node.brick);
                    node.brick.ContextMenu = m_ProjectWorkflowPage.AddContextMenu(node.brick);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckConnectionCompatibility(object aSource, object aTarget)
        {
            // DisableFilter returns false, so this first branch is the one taken. A connection is
            // accepted only when the source has tag HiddenString(1636), the target has
            // HiddenString(1640) (the tag BuildNode gives the frame), and the target's parent
            // carries a PostProcessingGraphNode as SpecialTag, which the node's constructor sets
            // on its brick.
            if (!DisableFilter())
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aSource, HiddenString(1636)))
                {
                    if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                    {
                        if (m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag is PostProcessingGraphNode)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag is PostProcessingGraphNode)
                {
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OnNewConnection(object aSource, object aTarget, bool loading)
        {
            // The same source and target tag checks as CheckConnectionCompatibility apply, and a
            // match enables the node's page button. The method returns false on every path,
            // whether or not the graph is loading.
            if (!DisableFilter())
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aSource, HiddenString(1636)))
                {
                    if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                    {
                        ((PostProcessingGraphNode)m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(true);
                    }
                }
            }
            else
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                {
                    ((PostProcessingGraphNode)m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(true);
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TargetDeconnected(object aSource, object aTarget)
        {
            // EnableFilter is true, so this runs the same checks as OnRemoveConnection and
            // disables the page button on a match.
            if (EnableFilter())
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aSource, HiddenString(1636)))
                {
                    if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                    {
                        ((PostProcessingGraphNode)m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
                    }
                }
            }
            else
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                {
                    ((PostProcessingGraphNode)m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnRemoveConnection(object aSource, object aTarget)
        {
            // Turns the node's page button off again when a matching connection is removed,
            // mirroring OnNewConnection.
            if (!DisableFilter())
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aSource, HiddenString(1636)))
                {
                    if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                    {
                        ((PostProcessingGraphNode)m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
                    }
                }
            }
            else
            {
                if (m_ProjectWorkflowPage.CheckControlTag(aTarget, HiddenString(1640)))
                {
                    ((PostProcessingGraphNode)m_ProjectWorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportBrickData(GraphNodeModel aNode, string aTargetDirectory)
        {
            // NodeDatas[0] and [2] hold the file names of the definition and of the result file,
            // both in the study folder; each is copied once and an existing copy is kept.
            if (m_ProjectWorkflowPage != null && aNode.NodeTag == HiddenString(1624))
            {
                string studyDirectory = m_ProjectWorkflowPage.projectViewModel.GetCurrentStudyDirectory();
                foreach (int index in new[] { 0, 2 })
                {
                    // A node with fewer entries gives an empty name, which the test below rejects,
                    // so nothing is copied for that slot.
                    string name = aNode.NodeDatas.Count > index ? aNode.NodeDatas[index] : "";
                    string sourcePath = System.IO.Path.Combine(studyDirectory, name);
                    string targetPath = System.IO.Path.Combine(aTargetDirectory, name);
                    if (name != "" && System.IO.File.Exists(sourcePath) && !System.IO.File.Exists(targetPath))
                    {
                        System.IO.File.Copy(sourcePath, targetPath);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportBrickData(GraphNodeModel aNode, string aSourceDirectory)
        {
            // The definition and result files come back into the study folder under the same
            // names, so the node's data stays as it is; a file already there is kept.
            if (m_ProjectWorkflowPage != null && aNode.NodeTag == HiddenString(1624))
            {
                string studyDirectory = m_ProjectWorkflowPage.projectViewModel.GetCurrentStudyDirectory();
                foreach (int index in new[] { 0, 2 })
                {
                    // Uses the same slot handling as ExportBrickData with the source and target
                    // folders swapped; slot 1, the title, is not a file and is skipped.
                    string name = aNode.NodeDatas.Count > index ? aNode.NodeDatas[index] : "";
                    string sourcePath = System.IO.Path.Combine(aSourceDirectory, name);
                    string targetPath = System.IO.Path.Combine(studyDirectory, name);
                    if (name != "" && System.IO.File.Exists(sourcePath) && !System.IO.File.Exists(targetPath))
                    {
                        System.IO.File.Copy(sourcePath, targetPath);
                    }
                }
            }
        }

        #endregion

        #region - Private Methods -

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAddPostProcessingNodeClick(object sender, RoutedEventArgs e)
        {
            GraphNodeModel nodeModel;
            double x = 0D, y = 0D;

            // A click adds nothing unless FindUtils(96) returns true and the workflow page is set.
            if (FindUtils(96))
            {
                if (m_ProjectWorkflowPage != null)
                {
                    // A name with no node gives the layout's default position (100, 100), so the
                    // new node is placed at (500, 150).
                    m_ProjectWorkflowPage.graphViewModel.GetGraphNodePosition(HiddenString(1644), out x, out y);

                    // The node is named by GenerateNodeName from the tag that BuildBrick later
                    // matches. It is placed 400 to the right of the reference node and 50 below
                    // it.
                    nodeModel = m_ProjectWorkflowPage.graphViewModel.AddGraphNode(m_ProjectWorkflowPage.GenerateNodeName(HiddenString(1624)), HiddenString(1624), x + 400D, y + 50);
                    // Three empty slots hold the definition file name, the title and the result
                    // file name, which OnInitializeObject reads at indexes 0, 1 and 2.
                    nodeModel.NodeDatas.Add("");
                    nodeModel.NodeDatas.Add("");
                    nodeModel.NodeDatas.Add("");

                    m_ProjectWorkflowPage.graphViewModel.AddGraphConnection(HiddenString(1644), HiddenString(1648), HiddenString(1652), HiddenString(1656));
                    // The graph is saved with the new node and connection before it is refreshed.
                    m_ProjectWorkflowPage.SaveGraph();
                    m_ProjectWorkflowPage.UpdateGraph(false);
                }
            }
        }

        #endregion

        #region - Filter -

        /// <summary>
        /// Returns true on every call, so each EnableFilter test above takes its first branch.
        /// </summary>
        internal static bool EnableFilter() => true;

        /// <summary>
        /// Returns false on every call, so each !DisableFilter() test is true.
        /// </summary>
        internal static bool DisableFilter() => false;

        #endregion
    }

    public partial class PostProcessingGraphNode : BaseGraphNode
    {
        private IObdanixApplication m_ObdanixApplication;
        private ProjectViewModel m_ProjectViewModel;

        /// <summary>
        /// Supplied by the workflow page's GenerateControlName; it is called with the brick name
        /// and the frame tag to produce the frame's name.
        /// </summary>
        private Func<string, string, string> m_GenerateName;
        private Action<bool> m_UpdateGraph;
        private Action m_SaveGraph;
        private GraphNodeModel m_NodeModel;

        /// <summary>
        /// Public so PostProcessor can add it to the main graph and attach its context menu; its
        /// SpecialTag points back to this object.
        /// </summary>
        public GraphNode brick;
        private GraphNodeFrame frame;
        private Graph_POSTPROCESSING_Page page;

        /// <summary>
        /// The brick of a post-processing node of the workflow graph: a graph node named after the
        /// node model, at its stored position (Y stored 36 lower, see SetNewPosition), hosting the
        /// page that edits and runs the definition.
        /// </summary>
        public PostProcessingGraphNode(IObdanixApplication aApplication, ProjectViewModel aProjectViewModel, Func<string, string, string> aGenerateName,
            Action<bool> aUpdateGraph, Action aSaveGraph, GraphNodeModel aNodeModel)
        {
            m_ObdanixApplication = aApplication;
            m_ProjectViewModel = aProjectViewModel;
            m_GenerateName = aGenerateName;
            m_UpdateGraph = aUpdateGraph;
            m_SaveGraph = aSaveGraph;
            m_NodeModel = aNodeModel;

            brick = new GraphNode();
            brick.Name = aNodeModel.NodeName;
            // SetNewPosition undoes the 36 offset. For example, NodeY 150 gives a brick at Y 114,
            // and moving that brick to Y 200 stores NodeY 236.
            brick.Position = new Point(aNodeModel.NodeX, aNodeModel.NodeY - 36);
            brick.SpecialTag = this;

            // The page is created here but is only placed in the frame by BuildNode.
            page = new Graph_POSTPROCESSING_Page(aApplication);
            page.SetProjectViewModel(aProjectViewModel);
            page.SetGraphNodeModel(aNodeModel, aSaveGraph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildNode()
        {
            // The frame carries tag HiddenString(1640), the tag the connection callbacks look for
            // on a target.
            frame = new GraphNodeFrame(HiddenString(1640), brick);

            frame.Name = m_GenerateName(brick.Name, HiddenString(1640));
            frame.Tag = HiddenString(1640);

            if (SortFilter())
            {
                // SortFilter returns true, so the page is always set into the frame at 240 by 210.
                frame.SetPage(page, 240D, 210D);
            }

            brick.AddShape(frame);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnInitializeObject(object source)
        {
            // Runs only when FindUtils(104) returns false. The source says which part is being
            // initialized: the brick gets its header, and the frame gets its look and the page's
            // starting values.
            if (!FindUtils(104))
            {
                if (source == this.brick)
                {
                    brick.SetHeader(HiddenString(1620));
                }
                else if (source == this.frame)
                {
                    // Sets two grays, (100, 100, 100) and (150, 150, 150); the right connector is
                    // hidden, so the frame accepts incoming connections only from its left side.
                    frame.SetBackgroundColors(Color.FromRgb(0x64, 0x64, 0x64), Color.FromRgb(0x96, 0x96, 0x96));
                    frame.SetRightConnectorVisibility(false);
                    // The button starts disabled until a matching connection calls
                    // Connected(true).
                    page.SetButtonEnabled(false);

                    // Indexes 0 to 2 need the three entries that the ribbon button adds to each
                    // new node model.
                    page.SetFilename(m_NodeModel.NodeDatas[0]);
                    page.SetTitle(m_NodeModel.NodeDatas[1]);
                    page.SetResultFilename(m_NodeModel.NodeDatas[2]);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Connected(bool value)
        {
            this.page.SetButtonEnabled(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetNewPosition()
        {
            // SortFilter is true, so Y always gets back the 36 that the constructor subtracted.
            if (SortFilter())
            {
                m_NodeModel.NodeY = brick.Position.Y + 36;
            }

            m_NodeModel.NodeX = brick.Position.X;
            // Each move is saved at once through the SaveGraph callback passed in by the workflow
            // page.
            m_SaveGraph();
        }

        #region -  Filter -

        /// <summary>
        /// Returns true; it decides both the page placement in BuildNode and the Y offset in
        /// SetNewPosition.
        /// </summary>
        internal static bool SortFilter() => true;

        internal static bool CountFilter() => false;

        #endregion
    }
}
