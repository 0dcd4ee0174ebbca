/*
 * Wraps a graph-editor node whose one frame holds a file page for picking a .bst file, and
 * converts that file into the current study's model. The constructor copies name and position from
 * a GraphNodeModel and subscribes to the page's change event. BuildNode then creates the frame,
 * and OnInitializeObject fills the brick header or the page, depending on which object it
 * receives. File changes and moves write back into the shared model and call the save action.
 * ConvertBST_To_MetaL clears the study, converts the chosen file to a .meta_l file and copies its
 * gravity, units and code settings into the project.
 */
using System;
using System.Windows;
using System.IO;
using Obdanix.SDK;
using Obdanix.BSTModel.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Pages;

namespace Obdanix.MetaStructure.Core
{
    public class BstGraphNode : BaseGraphNode
    {
        private IObdanixApplication _application;
        private ProjectViewModel _project;
        /// <summary>
        /// Takes the brick name and the frame tag and returns the name given to the frame in
        /// BuildNode.
        /// </summary>
        private Func<string, string, string> _getUniqueName;
        private Action<bool> _modifiedAction;
        private Action _saveAction;
        private GraphNodeModel _nodeModel;
        public global::Obdanix.Graph.Controls.GraphNode brick;
        private GraphNodeFrame _frame;
        private Graph_File_Page _filePage;

        public BstGraphNode(IObdanixApplication aApplication, ProjectViewModel aProject, Func<string, string, string> aGetUniqueName, Action<bool> aModifiedAction, Action aSaveAction, GraphNodeModel aNodeModel)
        {
            _application = aApplication;
            _project = aProject;
            _getUniqueName = aGetUniqueName;
            _modifiedAction = aModifiedAction;
            _saveAction = aSaveAction;
            _nodeModel = aNodeModel;
            brick = new global::Obdanix.Graph.Controls.GraphNode();
            // SpecialTag links the control back to this wrapper object.
            brick.SpecialTag = this;
            brick.Tag = aNodeModel.NodeTag;
            brick.Name = aNodeModel.NodeName;
            // SetNewPosition stores Y 36 units below the brick, so it is taken back here.
            brick.Position = new Point(aNodeModel.NodeX, aNodeModel.NodeY - 36.0);
            _filePage = new Graph_File_Page();
            _filePage.OnFileChange += BstFileChanged;
        }

        public void BuildNode()
        {
            _frame = new GraphNodeFrame(@"BST_FILE_NODE", brick);
            _frame.Tag = @"BST_FILE_NODE";
            _frame.Name = _getUniqueName.Invoke(brick.Name, @"BST_FILE_NODE");
            // The file page is shown at 290 by 75 inside the frame.
            _frame.SetPage(_filePage, 290.0, 75.0);
            brick.AddShape(_frame);
        }

        public override void OnInitializeObject(object source)
        {
            if (source == brick)
            {
                brick.SetHeader(@"BST");
            }
            else
            {
                if (source == _frame)
                {
                    // NodeDatas[0] holds the file path, so the model needs at least one entry or
                    // this indexing throws.
                    _filePage.SetFilename(_nodeModel.NodeDatas[0]);
                    _filePage.SetTitle(@"BST file");
                    _filePage.SetFilter(@"*.bst");
                    // The *.bst filter is set but switched off.
                    _filePage.SetFilterEnabled(false);
                    _frame.SetBackgroundColors(System.Windows.Media.Color.FromRgb(0x64, 0x64, 0x64), System.Windows.Media.Color.FromRgb(0x96, 0x96, 0x96));
                    _frame.SetLeftConnectorVisibility(false);
                    _filePage.SetButtonEnabled(true);
                }
            }
        }

        public void BstFileChanged(string filename)
        {
            // The model is updated before saving so the save writes the new path; the modified
            // flag is then cleared with false.
            _nodeModel.NodeDatas[0] = filename;
            _filePage.SetFilename(filename);
            _saveAction.Invoke();
            _modifiedAction.Invoke(false);
        }

        /// <summary>
        /// While the node is connected, the file button is disabled so the chosen file cannot be
        /// changed.
        /// </summary>
        public void Connected(bool value)
        {
            if (value)
            {
                _filePage.SetButtonEnabled(false);
            }
            else
            {
                _filePage.SetButtonEnabled(true);
            }
        }

        public string GetBstFilename()
        {
            // After BstFileChanged this matches NodeDatas[0], since both are set from the same
            // filename.
            return _filePage.GetFilename();
        }

        public override void SetNewPosition()
        {
            _nodeModel.NodeX = brick.Position.X;
            // Adds back the 36 units removed in the constructor, e.g. a brick at Y 100 is stored
            // as 136 and reloads at 100.
            _nodeModel.NodeY = brick.Position.Y + 36.0;
            _saveAction.Invoke();
        }

        public bool ConvertBST_To_MetaL()
        {
            bool flag = false;
            try
            {
                _project.ClearAllStudyFiles();
                string sourceName = _project.GetCurrentStudyDirectory();
                string text = _project.GetCurrentStudyName();
                // Old outputs are deleted first, so the File.Exists check after conversion only
                // sees a freshly written file.
                string text2 = Path.Combine(sourceName, @"measurement_unit.xml");
                if (File.Exists(text2))
                {
                    File.Delete(text2);
                }
                string path = Path.Combine(sourceName, text + @".meta_l");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // If the converter reports success but writes no file, the method still returns
                // true and the project settings stay unchanged.
                if (BstConverter.ConvertToMetal(GetBstFilename(), path))
                {
                    if (File.Exists(path))
                    {
                        global::Obdanix.MetaPiping.Core.Model baseModel = new global::Obdanix.MetaPiping.Core.Model(ObdanixModule.Structure);
                        baseModel.LoadFromFile(path);
                        // Gravity is stored as 1 when the model's Z axis is vertical, otherwise 0.
                        _project.SetCurrentStudyGravity(baseModel.ZVertical ? 1 : 0);
                        _project.SetCurrentStudyUnities((int)baseModel.Units.UnitSystem);
                        _project.SetCurrentStudyCode(baseModel.CalculationCode.Code);
                        _project.SetCurrentStudyEdition(baseModel.CalculationCode.Edition);
                        _project.CallProjectChanged();
                    }
                    flag = true;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(@"Certaines classes métier empêche la sauvegarde du projet structure. 
Vérifiez les droits d'accès.");
                flag = false;
            }
            return flag;
        }
    }
}
