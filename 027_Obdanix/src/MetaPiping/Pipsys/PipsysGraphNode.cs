/*
 * Puts a file picker on a diagram node and turns the chosen file into study settings. The
 * constructor stores the project, callbacks and node model, and makes sure the model has a data
 * slot for the path. It then creates the GraphNode `brick` and the file page. BuildNode must run
 * next: it wraps the page in a frame and adds the frame to `brick`. OnInitializeObject fills in
 * the header and the page once each object exists. Moving the node or choosing a file writes to
 * the model and saves the project. ConvertPISYS_To_MetaL converts the chosen file and copies the
 * result's settings into the current study.
 */
using Obdanix.Exporters;
using Obdanix.Factories;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pipsys
{
    public class PipsysGraphNode : BaseGraphNode
    {
        private IObdanixApplication _application;
        private ProjectViewModel _project;
        /// <summary>
        /// Called in BuildNode with the node name and a second string; its result becomes the
        /// frame's name.
        /// </summary>
        private Func<string, string, string> _createName;
        private Action<bool> _notifyState;
        /// <summary>
        /// Invoked after each model change, in FileChanged and SetNewPosition, so edits are
        /// persisted at once.
        /// </summary>
        private Action _saveProject;
        private GraphNodeModel _nodeModel;
        public GraphNode brick;
        private GraphNodeFrame _frame;
        private Graph_File_Page _filePage;
        public PipsysGraphNode(IObdanixApplication aApplication, ProjectViewModel aProject, Func<string, string, string> aCreateName,
            Action<bool> aNotifyState, Action aSaveProject, GraphNodeModel aNodeModel)
        {
            _application = aApplication;
            _project = aProject;
            _createName = aCreateName;
            _notifyState = aNotifyState;
            _saveProject = aSaveProject;
            _nodeModel = aNodeModel;
            // Guarantees that index 0 exists, so FileChanged and OnInitializeObject can use
            // NodeDatas[0] without going out of range; existing data is left untouched.
            if (_nodeModel.NodeDatas.Count == 0)
                _nodeModel.NodeDatas.Add("");
            brick = new GraphNode();
            brick.Name = _nodeModel.NodeName;
            // Links the GraphNode back to this wrapper, so code that only holds `brick` can reach
            // it.
            brick.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            brick.Position = new Point(_nodeModel.NodeX, _nodeModel.NodeY - 36d);
            _filePage = new Graph_File_Page();
            // Routes file choices made in the page into FileChanged, which updates the model and
            // saves.
            _filePage.OnFileChange += FileChanged;
        }

        public void BuildNode()
        {
            // `_frame` stays null until this runs, so the `source == _frame` branch in
            // OnInitializeObject can only match after BuildNode.
            _frame = new GraphNodeFrame(SerializerMapping.HiddenString(24), brick);
            _frame.Tag = SerializerMapping.HiddenString(24);
            _frame.Name = _createName(brick.Name, SerializerMapping.HiddenString(24));
            _frame.SetPage((Page)_filePage, 290, 75);
            brick.AddShape((Telerik.Windows.Controls.RadDiagramShape)_frame);
        }
        public override void OnInitializeObject(object source)
        {
            // Nothing is set up unless ChangeDispatcher(8) returns true.
            if (CollectionFieldExporter.ChangeDispatcher(8))
            {
                if (source == brick)
                {
                    brick.SetHeader(SerializerMapping.HiddenString(36));
                }
                else if (source == _frame)
                {
                    // Restores the saved path; a new node shows the empty string added in the
                    // constructor.
                    _filePage.SetFilename(_nodeModel.NodeDatas[0]);
                    _filePage.SetTitle(SerializerMapping.HiddenString(40));
                    _filePage.SetFilter(SerializerMapping.HiddenString(44));
                    _filePage.SetFilterEnabled(false);
                    _frame.SetBackgroundColors(System.Windows.Media.Color.FromRgb(100, 100, 100), System.Windows.Media.Color.FromRgb(150, 150, 150));
                    _frame.SetLeftConnectorVisibility(false);
                    _filePage.SetButtonEnabled(true);
                }
            }
        }
        public void FileChanged(string filename)
        {
            // The model is updated before saving, so the chosen path is what gets persisted.
            _nodeModel.NodeDatas[0] = filename;
            _filePage.SetFilename(filename);
            _saveProject();
        }
        public void Connected(bool value)
        {
            // true disables the page's button and false enables it again.
            if (value)
            {
                _filePage.SetButtonEnabled(false);
            }
            else
            {
                _filePage.SetButtonEnabled(true);
            }
        }
        public string GetFilename(bool withPath = true)
        {
            // Reads the path from the page, not the model; with withPath false, "C:\a\b.pip" gives
            // "b.pip".
            if (withPath)
                return _filePage.GetFilename();
            else
                return Path.GetFileName(_filePage.GetFilename());
        }
        public override void SetNewPosition()
        {
            _nodeModel.NodeX = brick.Position.X;
            // Undoes the constructor's shift: a shown Y of 100 is stored as 136 and read back as
            // 100.
            _nodeModel.NodeY = brick.Position.Y + 36d;
            _saveProject();
        }
        public bool ConvertPISYS_To_MetaL()
        {
            try
            {
                string path = _project.GetCurrentStudyDirectory();
                string name = _project.GetCurrentStudyName();
                // Output files from earlier runs are deleted first, so the File.Exists check after
                // conversion only sees files made by this run.
                string metaFilename = Path.Combine(path, SerializerMapping.HiddenString(48));
                if (File.Exists(metaFilename))
                    File.Delete(metaFilename);
                string filename2 = Path.Combine(path, SerializerMapping.HiddenString(52));
                if (File.Exists(filename2))
                    File.Delete(filename2);
                // metaFilename is reused here, and this study-named path is the one checked after
                // conversion.
                metaFilename = Path.Combine(path, name + SerializerMapping.HiddenString(56));
                if (File.Exists(metaFilename))
                    File.Delete(metaFilename);
                string filename = Path.Combine(path, name + SerializerMapping.HiddenString(60));
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                PipsysConverter.ConvertToFre(GetFilename(), filename, true, false);
                if (File.Exists(metaFilename))
                {
                    Model model = new Model(ObdanixModule.None);
                    model.LoadFromFile(metaFilename);
                    // A vertical Z maps to 1, otherwise 0; the unit system enum is stored as its
                    // int value.
                    _project.SetCurrentStudyGravity(model.ZVertical ? 1 : 0);
                    _project.SetCurrentStudyUnities((int)model.Units.UnitSystem);
                    _project.SetCurrentStudyCode(model.CalculationCode.Code);
                    _project.SetCurrentStudyEdition(model.CalculationCode.Edition);
                }
                // Returns true even when no result file was produced; only an IOException yields
                // false, and other exceptions pass to the caller.
                return true;
            }
            catch (IOException)
            {
                System.Windows.MessageBox.Show(SerializerMapping.HiddenString(64));
                return false;
            }
        }
    }
}
