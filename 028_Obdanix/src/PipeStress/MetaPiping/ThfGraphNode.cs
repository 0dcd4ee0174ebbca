/*
 * Presents a saved graph node record as a canvas node whose page lets the user pick a THF file,
 * following the same steps as the FRE node. The constructor places the node 36 above its stored Y
 * and subscribes ThfFileChanged to the page. BuildNode wraps the page in a frame, after which
 * OnInitializeObject fills the page from slot 0 of NodeDatas. A chosen file is saved in the record
 * and also registered with the project view model as the study's original THF file, and then the
 * connection and progress callbacks run.
 */
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using Obdanix.SDK.Types.Attribution;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.PipeStress.MetaPiping
{
    /// <summary>
    /// THF 檔 Node
    /// </summary>
    public class ThfGraphNode : BaseGraphNode
    {
        #region Property
        IObdanixApplication _application = null;
        /// <summary>
        /// Receives each chosen path through SetCurrentStudyOriginalThf.
        /// </summary>
        ProjectViewModel _projectViewModel = null;
        Func<string, string, string> _getNextDefaultNodeNameFunc = null;
        Action<bool> _progressUpdateAction = null;
        Action _triggerConnectionCreated = null;
        
        /// <summary>
        /// NodeDatas[0] holds the THF path.
        /// </summary>
        GraphNodeModel nodeModel;
        /// <summary>
        /// Node 內容物物件
        /// </summary>
        public GraphNode brick;

        GraphNodeFrame _nodeFrame;
        Graph_File_Page page;
        #endregion
        public ThfGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetNextDefaultNodeName, Action<bool> aProgressUpdate, Action aTriggerConnectionCreated, GraphNodeModel aModel)
        {
            _application = aApplication;
            _projectViewModel = aViewModel;
            _getNextDefaultNodeNameFunc = aGetNextDefaultNodeName;
            _progressUpdateAction = aProgressUpdate;
            _triggerConnectionCreated = aTriggerConnectionCreated;
            nodeModel = aModel;
            brick = new GraphNode();
            brick.Name = nodeModel.NodeName;
            brick.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            brick.Position = new System.Windows.Point(nodeModel.NodeX, nodeModel.NodeY - 36);
            page = new Graph_File_Page();
            page.OnFileChange += ThfFileChanged;
        }


        #region Method
        /// <summary>
        /// Build 物件內容物
        /// </summary>
        public void BuildNode()
        {

            _nodeFrame = new GraphNodeFrame(NodeResourceKeys.THF_FILE_NODE, brick);
            _nodeFrame.Tag = NodeResourceKeys.THF_FILE_NODE;
            _nodeFrame.Name = _getNextDefaultNodeNameFunc.Invoke(brick.Name, NodeResourceKeys.THF_FILE_NODE);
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
            // The setup below runs only once the base reports IsInitialized.
            if (!IsInitialized) return;

            if (source == brick)
            {
                brick.SetHeader(NodeViewModelPropertyInfoString.OriginalThfFilePropName);
                return;
            }

            // _nodeFrame stays null until BuildNode, so a non-null source ends here.
            if (source != _nodeFrame)
            {
                return;
            }

            page.SetFilename(nodeModel.NodeDatas[0]);
            page.SetTitle(NodeViewModelPropertyInfoString.OriginalThfFilePropName);
            // The filter is lower-case here, unlike in the FRE and POS nodes, and is left switched
            // off.
            page.SetFilter("*.thf");
            page.SetFilterEnabled(false);

            _nodeFrame.SetBackgroundColors(Color.FromRgb(100,100,100), Color.FromRgb(150,150,150));
            // Only the left connector is hidden.
            _nodeFrame.SetLeftConnectorVisibility(false);
            page.SetButtonEnabled(true);
             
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
                // true disables the page's button and false enables it again.
                page.SetButtonEnabled(false);
            }
            else
            {
                page.SetButtonEnabled(true);

            }
        }

        /// <summary>
        /// 若Node位置移到不同位置時,也須修正節位置參數
        /// </summary>
        public override void SetNewPosition()
        {
            nodeModel.NodeX = brick.Position.X;
            // Adds back the 36 the constructor subtracted: shown Y 100 is stored as 136.
            nodeModel.NodeY = brick.Position.Y + 36;
            _triggerConnectionCreated.Invoke();
            return;
        }


        /// <summary>
        /// 檔案改變後,更改內部參數
        /// </summary>
        /// <param name="filename"></param>
        public void ThfFileChanged(string filename)
        {
            // Unlike the FRE node, this handler does not set the page's filename again; only the
            // record and the project view model receive the path.
            nodeModel.NodeDatas[0] = filename;
            // The project view model is told of the new path before the callbacks run.
            _projectViewModel.SetCurrentStudyOriginalThf(filename);
            _triggerConnectionCreated.Invoke(); 
            _progressUpdateAction.Invoke(false);
        }

        /// <summary>
        /// Reads the path from the page, not from the record.
        /// </summary>
        public string GetThfFilename()
        {
            return page.GetFilename();
        }
        #endregion
    }
}
