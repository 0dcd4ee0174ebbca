using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Pcf.Resolver;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.SDK;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pcf
{
    /// <summary>
    /// The PCF brick of the study workflow: a file frame whose file (NodeDatas[0]) is converted
    /// into the study model when the brick is wired to the design brick.
    /// </summary>
    public class PcfGraphNode : BaseGraphNode
    {
        private IObdanixApplication _application;
        private ProjectViewModel _project;
        private Func<string, string, string> _createName;
        private Action<bool> _notifyState;
        private Action _saveProject;
        private GraphNodeModel _nodeModel;
        public GraphNode brick;
        private GraphNodeFrame _frame;
        private Graph_File_Page _filePage;

        public PcfGraphNode(IObdanixApplication aApplication, ProjectViewModel aProject, Func<string, string, string> aCreateName,
            Action<bool> aNotifyState, Action aSaveProject, GraphNodeModel aNodeModel)
        {
            _application = aApplication;
            _project = aProject;
            _createName = aCreateName;
            _notifyState = aNotifyState;
            _saveProject = aSaveProject;
            _nodeModel = aNodeModel;
            if (_nodeModel.NodeDatas.Count == 0)
                _nodeModel.NodeDatas.Add("");
            brick = new GraphNode();
            brick.Name = _nodeModel.NodeName;
            brick.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            brick.Position = new Point(_nodeModel.NodeX, _nodeModel.NodeY - 36);
            _filePage = new Graph_File_Page();
            _filePage.OnFileChange += FileChanged;
        }

        /// <summary>The file frame carries the tag Pcf checks on the source of a connection.</summary>
        public void BuildNode()
        {
            _frame = new GraphNodeFrame(DatabaseValue.HiddenString(340), brick);
            _frame.Tag = DatabaseValue.HiddenString(340);
            _frame.Name = _createName(brick.Name, DatabaseValue.HiddenString(340));
            _frame.SetPage((Page)_filePage, 290, 75);
            brick.AddShape(_frame);
        }

        public override void OnInitializeObject(object source)
        {
            if (source == brick)
            {
                brick.SetHeader(DatabaseValue.HiddenString(328));
            }
            else if (source == _frame)
            {
                _filePage.SetFilename(_nodeModel.NodeDatas[0]);
                _filePage.SetFilterEnabled(false);
                _frame.SetBackgroundColors(System.Windows.Media.Color.FromRgb(100, 100, 100), System.Windows.Media.Color.FromRgb(150, 150, 150));
                _frame.SetLeftConnectorVisibility(false);
                _filePage.SetButtonEnabled(true);
            }
        }

        public void FileChanged(string filename)
        {
            _nodeModel.NodeDatas[0] = filename;
            _filePage.SetFilename(filename);
            _saveProject();
        }

        /// <summary>The file can't be changed while the brick is wired.</summary>
        public void Connected(bool value)
        {
            _filePage.SetButtonEnabled(!value);
        }

        public string GetFilename(bool withPath = true)
        {
            if (withPath)
                return _filePage.GetFilename();
            else
                return Path.GetFileName(_filePage.GetFilename());
        }

        public override void SetNewPosition()
        {
            _nodeModel.NodeX = brick.Position.X;
            _nodeModel.NodeY = brick.Position.Y + 36d;
            _saveProject();
        }

        /// <summary>
        /// Converts the PCF file into the study's model file (and its .fre), then copies the
        /// model's gravity, units, code and edition into the current study. Returns false on an
        /// IOException.
        /// </summary>
        public bool ConvertPCF_To_MetaL()
        {
            try
            {
                string metaFilename = Path.Combine(_project.GetCurrentStudyDirectory(), _project.GetCurrentStudyName() + RepositoryInitializer.HiddenString(148));
                if (File.Exists(metaFilename))
                    File.Delete(metaFilename);
                PcfConverter.ConvertToMetal(GetFilename(), metaFilename, true);
                if (File.Exists(metaFilename))
                {
                    Model model = new Model(ObdanixModule.Piping);
                    model.LoadFromFile(metaFilename);
                    _project.SetCurrentStudyGravity(model.ZVertical ? 1 : 0);
                    _project.SetCurrentStudyUnities((int)model.Units.UnitSystem);
                    _project.SetCurrentStudyCode(model.CalculationCode.Code);
                    _project.SetCurrentStudyEdition(model.CalculationCode.Edition);
                }
                return true;
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }
    }
}
