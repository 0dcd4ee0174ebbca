using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Graph node of a Python script brick. It is wired to the study model ("input_meta_c"), to
    /// the solver results ("solverFile") and to files ("output" rows, which pass their file on to
    /// the next brick). NodeDatas holds the script in slot 0, the model file in slot 1, the solver
    /// in slot 2 and the files of the "output" rows from slot 3 on.
    /// </summary>
    public class PyGraphNode : BaseGraphNode
    {
        private const int ScriptSlot = 0, MetaLSlot = 1, SolutionSlot = 2, FirstFileSlot = 3;
        private const string MetaLTag = "input_meta_c", SolutionTag = "solverFile", FileTag = "output";

        //Wrapped dependencies
        private IObdanixApplication _application;
        private CommandController _commandController;
        private ProjectViewModel _viewModel;
        private Func<string, string, string> _getShapeName;
        private Action<bool> _statusChanged;
        private Action _modelChanged;
        private GraphNodeModel _model;
        /// <summary>True where the graph is only shown (the supervisor), so nothing is written back.</summary>
        private bool _readOnly;

        public GraphNode pyNode;
        private GraphNodeText _metaL;
        private GraphNodeText _solution;
        private readonly List<GraphNodeText> _files = new List<GraphNodeText>();

        public PyGraphNode(IObdanixApplication aApplication, CommandController aCommandController, ProjectViewModel aViewModel,
            Func<string, string, string> aGetShapeName, Action<bool> aStatusChanged, Action aModelChanged, GraphNodeModel aModel, bool aReadOnly)
        {
            _application = aApplication;
            _commandController = aCommandController;
            _viewModel = aViewModel;
            _getShapeName = aGetShapeName;
            _statusChanged = aStatusChanged;
            _modelChanged = aModelChanged;
            _model = aModel;
            _readOnly = aReadOnly;
            while (_model.NodeDatas.Count <= FirstFileSlot)
                _model.NodeDatas.Add("");

            pyNode = new GraphNode();
            pyNode.Name = _model.NodeName;
            pyNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            pyNode.Position = new Point(_model.NodeX, _model.NodeY - 36);
        }

        public void BuildNode()
        {
            _metaL = AddRow(MetaLTag);
            _solution = AddRow(SolutionTag);
            for (int slot = FirstFileSlot; slot < _model.NodeDatas.Count; slot++)
                _files.Add(AddRow(FileTag + (slot - FirstFileSlot)));
        }

        private GraphNodeText AddRow(string aName)
        {
            GraphNodeText row = new GraphNodeText(aName, pyNode);
            row.Tag = aName.StartsWith(FileTag) ? FileTag : aName;
            row.Name = _getShapeName(pyNode.Name, aName);
            pyNode.AddShape(row);
            return row;
        }

        public override void OnInitializeObject(object source)
        {
            if (source == pyNode)
            {
                pyNode.SetHeader(System.IO.Path.GetFileName(_model.NodeDatas[ScriptSlot]));
                pyNode.SetBackgroundColors(Color.FromRgb(55, 118, 171), Color.FromRgb(255, 212, 59));
                return;
            }
            GraphNodeText row = source as GraphNodeText;
            if (row == null)
                return;
            if (row == _metaL)
            {
                row.Title.Text = System.IO.Path.GetFileName(_model.NodeDatas[MetaLSlot]);
                row.SetLeftConnectorVisibility(true);
                row.SetRightConnectorVisibility(false);
            }
            else if (row == _solution)
            {
                row.Title.Text = _model.NodeDatas[SolutionSlot];
                row.SetLeftConnectorVisibility(true);
                row.SetRightConnectorVisibility(false);
            }
            else if (_files.Contains(row))
            {
                row.Title.Text = System.IO.Path.GetFileName(_model.NodeDatas[FirstFileSlot + _files.IndexOf(row)]);
                row.SetLeftConnectorVisibility(true);
                row.SetRightConnectorVisibility(true);
            }
        }

        /// <summary>The model file of the study the brick works on; "" when disconnected.</summary>
        public void SetMetaL(string aFilename)
        {
            SetSlot(MetaLSlot, aFilename, _metaL);
        }

        /// <summary>The solver whose results the brick reads; "" when disconnected.</summary>
        public void SetSolution(string aSolverName)
        {
            SetSlot(SolutionSlot, aSolverName, _solution);
        }

        /// <summary>The file given to the "output" row named aShapeName.</summary>
        public void SetInputText(string aFilename, string aShapeName)
        {
            int index = _files.FindIndex(row => row.Name == aShapeName);
            if (index >= 0)
                SetSlot(FirstFileSlot + index, aFilename, _files[index]);
        }

        /// <summary>The file held by the "output" row named aShapeName, passed on to the next brick; "" when none.</summary>
        public string GetOuputText(string aShapeName)
        {
            int index = _files.FindIndex(row => row.Name == aShapeName);
            return index >= 0 ? _model.NodeDatas[FirstFileSlot + index] : "";
        }

        private void SetSlot(int aSlot, string aValue, GraphNodeText aRow)
        {
            _model.NodeDatas[aSlot] = aValue ?? "";
            if (aRow != null)
                aRow.Title.Text = aSlot == SolutionSlot ? _model.NodeDatas[aSlot] : System.IO.Path.GetFileName(_model.NodeDatas[aSlot]);
            if (_readOnly)
                return;
            _modelChanged();
            _statusChanged(false);
        }

        public override void SetNewPosition()
        {
            _model.NodeX = pyNode.Position.X;
            _model.NodeY = pyNode.Position.Y + 36;
            if (!_readOnly)
                _modelChanged();
        }

        public override void ClearValues()
        {
            for (int slot = MetaLSlot; slot < _model.NodeDatas.Count; slot++)
                _model.NodeDatas[slot] = "";
            foreach (GraphNodeText row in new[] { _metaL, _solution }.Concat(_files).Where(r => r != null))
                row.Title.Text = "";
            if (_readOnly)
                return;
            _modelChanged();
            _statusChanged(false);
        }
    }
}
