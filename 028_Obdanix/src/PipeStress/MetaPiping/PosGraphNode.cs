/*
 * Presents a saved graph node record as a canvas node whose page holds a POS file and its result
 * file. Slot 0 of NodeDatas holds the POS path and slot 1 the result path. The constructor places
 * the node and creates the page as the FRE and THF nodes do. It also gives the page the study
 * directory and text editor from the project view model when there is one, plus a program path
 * built from a settings value. A file change writes both slots, updates the page and fires the
 * connection callback, and OnInitializeObject fills the page from the record only after BuildNode
 * has created the frame.
 */
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.PipeStress.MetaPiping.Messages;
using Obdanix.SDK;
using Obdanix.SDK.Types.Attribution;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.PipeStress.MetaPiping
{
    /// <summary>
    /// Graph Node Watch SAM POS File
    /// </summary>
    public class PosGraphNode : BaseGraphNode
    {
        #region Property
        /// <summary>
        /// Read only in the constructor, to reach the settings controller.
        /// </summary>
        IObdanixApplication _application = null;
        ProjectViewModel _projectViewModel = null;
        Func<string, string, string> _getNextDefaultNodeNameFunc = null;
        Action<bool> _progressUpdateAction = null;
        Action _triggerConnectionCreated = null;


        GraphNodeModel nodeModel;
        /// <summary>
        /// Node 內容物物件
        /// </summary>
        public GraphNode brick;

        GraphNodeFrame _nodeFrame;
        Graph_POS_Page page; 
        #endregion
        public PosGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetNextDefaultNodeName, Action<bool> aProgressUpdate, Action aTriggerConnectionCreated, GraphNodeModel aModel)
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
            page = new Graph_POS_Page();
            // With no project view model, the page gets neither a study directory nor an editor.
            if (_projectViewModel != null)
            {
                page.SetCurrentStudyDirectory(_projectViewModel.GetCurrentStudyDirectory());
                page.SetTextEditor(_projectViewModel.GetTextEditorFilename());
            }
            // POSTR is the companion program beside the solver program (see OnAddPosNodeClick).
            IObdanixSettingsController sc = _application.GetSettingsController();
            // A missing settings controller leaves the path null, which the next check treats like
            // an empty setting.
            string executablePath = sc != null ? (string)sc.GetSettingValue(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(84)) : null;
            if (!string.IsNullOrEmpty(executablePath))
                page.SetPOSTR(Path.Combine(Path.GetDirectoryName(executablePath), ClassIssuerMessage.HiddenString(296)));
            page.OnFileChange += FileChanged;
        }


        #region Method

        string TestFilePath()
        {
            string ret = "";
            IObdanixSettingsController sc = _application.GetSettingsController();

            string planningfile = string.Empty;
            string workFolder = string.Empty;
            if (sc != null)
            {
                planningfile = (string)sc.GetSettingValue("Planning", "LastReference");
                if (!string.IsNullOrEmpty(planningfile) && File.Exists(planningfile))
                {
                    workFolder = Path.GetDirectoryName(planningfile);
                    ret = Path.Combine(workFolder, "PipeSpec.pos");
                }
            }

            return ret;

        }

        /// <summary>
        /// 檔案改變後,更改內部參數
        /// </summary>
        /// <param name="filename"></param>
        public void FileChanged(string filename,string resultfilename)
        {
            // NodeDatas must hold at least two entries here.
            nodeModel.NodeDatas[0] = filename;
            nodeModel.NodeDatas[1] = resultfilename;
            page.SetFilename(filename);

            page.SetResultFilename(resultfilename);

            // No progress update follows here, unlike in the FRE and THF nodes.
            _triggerConnectionCreated.Invoke();
        }

        /// <summary>
        /// Build 物件內容物
        /// </summary>
        public void BuildNode()
        {

            _nodeFrame = new GraphNodeFrame(NodeResourceKeys.POS_FILE_NODE, brick);
            _nodeFrame.Tag = NodeResourceKeys.POS_FILE_NODE;
            _nodeFrame.Name = _getNextDefaultNodeNameFunc.Invoke(brick.Name, NodeResourceKeys.POS_FILE_NODE);
            // The sizes 280 and 170 differ from the 290 and 75 used by the file nodes.
            _nodeFrame.SetPage(
                page,
                280,
                170);
            brick.AddShape(_nodeFrame);
        }

        /// <summary>
        /// 節點被加到 graph 所執行動作
        /// </summary>
        /// <param name="source"></param>
        public override void OnInitializeObject(object source)
        {

            // This is the opposite guard to the FRE node: the setup below runs only once the base
            // reports IsInitialized.
            if (!base.IsInitialized) return;

            if (source == brick)
            {
                brick.SetHeader(NodeViewModelPropertyInfoString.PosSamFilePropName);
                return;
            }



            // Before BuildNode, _nodeFrame is null, so a non-null source ends here.
            if (source != _nodeFrame)
            {
                return;
            }
            page.SetFilename(nodeModel.NodeDatas[0]);
            page.SetTitle(NodeViewModelPropertyInfoString.PosSamFilePropName);
            page.SetFilter("*.POS");
            page.SetFilterEnabled(false);
            // Both saved paths are restored, with slot 1 going into the result field.
            page.SetResultFilename(nodeModel.NodeDatas[1]);
            _nodeFrame.SetBackgroundColors(Color.FromRgb(100,100,100), Color.FromRgb(150,150,150));
            // Only the right connector is hidden; the left one keeps its default.
            _nodeFrame.SetRightConnectorVisibility(false);

            page.SetButtonEnabled(true);
        }

        /// <summary>
        /// 接線後是否有效
        /// </summary>
        /// <param name="value"></param>
        public void Connected(bool value)
        {
            bool result = value;

            // true disables the page's button and false enables it again.
            if (result)
            {
                page.SetButtonEnabled(false);
            }
            else
            {
                page.SetButtonEnabled(true);
                
            }
        }

        #endregion

        #region Public Method
        /// <summary>
        /// 取 POS 檔路徑
        /// </summary>
        /// <param name="withPath"></param>
        /// <returns></returns>
        public string GetFilename(bool withPath = true)
        {
            string ret = "";

            ret = page.GetFilename();

            // With withPath false, only the name is kept: dir\a.pos becomes a.pos.
            if (withPath == false)
            {
                ret = System.IO.Path.GetFileName(ret);
            }

            return ret;
        }

        /// <summary>
        /// 若Node位置移到不同位置時,也須修正節位置參數
        /// </summary>
        public override void SetNewPosition()
        {
            // The brick's coordinates are stored as they are, without the 36 that the FRE and THF
            // nodes add back, and then the connection callback runs.
            nodeModel.NodeX = brick.Position.X;
            nodeModel.NodeY = brick.Position.Y;
            _triggerConnectionCreated.Invoke();
            return;
        }
        #endregion
    }
}
