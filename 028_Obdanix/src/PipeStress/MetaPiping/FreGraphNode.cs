/*
 * Presents one saved graph node record as a canvas node whose page lets the user pick a FRE file,
 * and passes that file to the project view model for conversion. The constructor places the node
 * from the record, creates the page and subscribes to its file-change event. BuildNode then wraps
 * the page in a frame, and only after that can OnInitializeObject recognise the frame and fill the
 * page from the record. A new file is written to slot 0 of NodeDatas and reported through the
 * connection and progress callbacks. Connected toggles the page's button, and the conversion reads
 * the path back from the page.
 */
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using Obdanix.SDK.Types.Attribution;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.PipeStress.MetaPiping
{
    /// <summary>
    /// Graph Node Watch SAM FRE File
    /// </summary>
    public class FreGraphNode : BaseGraphNode
    {
        #region Property
        IObdanixApplication _application = null;
        ProjectViewModel _projectViewModel = null;
        /// <summary>
        /// Called by BuildNode with the node name and resource key; its result becomes the frame's
        /// name.
        /// </summary>
        Func<string, string, string> _getNextDefaultNodeNameFunc = null;
        Action<bool> _progressUpdateAction = null;
        Action _triggerConnectionCreated = null;
        /// <summary>
        /// Saved record: NodeDatas[0] holds the FRE path and NodeX/NodeY the stored location.
        /// </summary>
        GraphNodeModel nodeModel;
        /// <summary>
        /// Node 內容物物件
        /// </summary>
        public GraphNode brick;

        /// <summary>
        /// Null until BuildNode runs.
        /// </summary>
        GraphNodeFrame _nodeFrame;
        Graph_File_Page page;
        #endregion
        public FreGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetNextDefaultNodeName, Action<bool> aProgressUpdate, Action aTriggerConnectionCreated, GraphNodeModel aModel)
        {
            _application = aApplication;
            _projectViewModel = aViewModel;
            _getNextDefaultNodeNameFunc = aGetNextDefaultNodeName;
            _progressUpdateAction = aProgressUpdate;
            _triggerConnectionCreated = aTriggerConnectionCreated;
            nodeModel = aModel;
            brick = new GraphNode();
            brick.Name = nodeModel.NodeName;
            // Lets code holding only the GraphNode reach this wrapper.
            brick.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            brick.Position = new System.Windows.Point(nodeModel.NodeX, nodeModel.NodeY - 36);
            page = new Graph_File_Page();
            page.OnFileChange += FreFileChanged;
        }


        #region Method
        /// <summary>
        /// Build 物件內容物
        /// </summary>
        public void BuildNode()
        {

            _nodeFrame = new GraphNodeFrame(NodeResourceKeys.GRAPH_NODE_1_DESIGN, brick);
            _nodeFrame.Tag = NodeResourceKeys.GRAPH_NODE_1_DESIGN;
            _nodeFrame.Name = _getNextDefaultNodeNameFunc.Invoke(brick.Name, NodeResourceKeys.GRAPH_NODE_1_DESIGN);
            _nodeFrame.SetPage(
                page,
                290,
                75);
            brick.AddShape(_nodeFrame);

        }

        /// <summary>
        /// 節點被加到 graph 所執行動作
        /// </summary>
        /// <param name="source"></param>
        public override void OnInitializeObject(object source)
        {
            // The setup below runs only while IsInitialized is still false.
            if (base.IsInitialized)
            {
                return;
            }

            // The method is called with either the GraphNode or its frame as source; the GraphNode
            // only gets its header.
            if (source == brick)
            {
                brick.SetHeader(NodeViewModelPropertyInfoString.FreSamFilePropName);
                return;
            }

            // Before BuildNode, _nodeFrame is null, so any non-null source ends here.
            if (source != _nodeFrame)
            {
                return;
            }
            // Restores the saved path; NodeDatas must already hold at least one entry.
            page.SetFilename(nodeModel.NodeDatas[0]);
            page.SetTitle(NodeViewModelPropertyInfoString.FreSamFilePropName);
            page.SetFilter("*.FRE");
            // The filter is set but left switched off.
            page.SetFilterEnabled(false);
            _nodeFrame.SetBackgroundColors(Color.FromRgb(100, 100, 100), Color.FromRgb(150, 150, 150));
            _nodeFrame.SetLeftConnectorVisibility(false);
            page.SetButtonEnabled(true);
        }

        /// <summary>
        /// 檔案改變後,更改內部參數
        /// </summary>
        /// <param name="filename"></param>
        public void FreFileChanged(string filename)
        {
            // The record is updated before the callbacks run, so they see the new path.
            nodeModel.NodeDatas[0] = filename;
            page.SetFilename(filename);
            _triggerConnectionCreated.Invoke();
            _progressUpdateAction.Invoke(false); 
        }

        /// <summary>
        /// 接線後是否有效
        /// </summary>
        /// <param name="value"></param>
        public void Connected(bool value)
        {
            bool result = value;

            if (result)
            {
                page.SetButtonEnabled(false);

            }
            else
            {
                page.SetButtonEnabled(true);

            }
        }
        
        public string GetFreFilename()
        {
            return page.GetFilename();
        }

        /// <summary>
        /// 若Node位置移到不同位置時,也須修正節位置參數
        /// </summary>
        public override void SetNewPosition()
        {
            // Reverses the constructor's shift: a node shown at Y 100 is stored as 136.
            nodeModel.NodeX = brick.Position.X;
            nodeModel.NodeY = brick.Position.Y + 36;
            _triggerConnectionCreated.Invoke();
            return;
        }

        /// <summary>
        /// 將所帶的 FRE 檔進行轉檔成 MetaL
        /// </summary>
        /// <returns></returns>
        public bool ConvertFRE_To_MetaL()
        {
            // The study model returns nothing and converts the file only when it exists, so that
            // is the result passed back to the caller.
            var freFilename = GetFreFilename();
            // The conversion is requested for any path, even an empty one; the returned value only
            // reports whether a file exists at that path afterwards.
            _projectViewModel.ConvertFreToMetal(freFilename);
            return File.Exists(freFilename);
        }
        #endregion
    }
}
