/*
 * Wraps a GraphNodeModel as a graph node with a combo box that lists the other studies from the
 * view model, and stores the chosen study's Id as text in NodeDatas[0]. The constructor places the
 * node, BuildNode creates the combo, and OnInitializeObject fills the list and restores the stored
 * choice, clearing it when no listed study matches. After that, the selection handler writes each
 * new choice to the model, and GetStudyID reads the choice from the combo box.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.States;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Project
{
    public class LinkGraphNode : BaseGraphNode
    {
        //Wrapped dependencies
        private IObdanixApplication _application;
        private ProjectViewModel _viewModel;
        private Func<string, string, string> _getShapeName;
        private Action<bool> _statusChanged;
        private Action _modelChanged;
        private GraphNodeModel _model;

        public GraphNode linkNode;
        private GraphNodeTextCombo _combo;

        public LinkGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetShapeName, Action<bool> aStatusChanged, Action aModelChanged, GraphNodeModel aModel)
        {
            _application = aApplication;
            _viewModel = aViewModel;
            _getShapeName = aGetShapeName;
            _statusChanged = aStatusChanged;
            _modelChanged = aModelChanged;
            _model = aModel;
            linkNode = new GraphNode();
            linkNode.Name = _model.NodeName;
            linkNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            linkNode.Position = new System.Windows.Point(_model.NodeX, _model.NodeY - 36);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildNode()
        {
            // The same string serves as the combo constructor argument, as the Tag and as the
            // second input to the shape name callback.
            _combo = new GraphNodeTextCombo(RepositoryInitializer.HiddenString(220), linkNode);
            _combo.Tag = RepositoryInitializer.HiddenString(220);
            _combo.Name = _getShapeName(linkNode.Name, RepositoryInitializer.HiddenString(220));
            linkNode.AddShape(_combo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnInitializeObject(object source)
        {
            // Continues only when PushWrapper(160) returns true.
            if (!DescriptorSerializer.PushWrapper(160))
            {
                return;
            }

            if (source == linkNode)
            {
                linkNode.SetHeader(RepositoryInitializer.HiddenString(468));
                return;
            }

            if (source != _combo)
            {
                return;
            }

            ComboBoxItem selected = null;
            int studyId;
            // An empty or non-numeric value leaves studyId at 0, which then selects a study only
            // if one has Id 0.
            int.TryParse(_model.NodeDatas[0], out studyId);

            _combo.Title.Text = RepositoryInitializer.HiddenString(764);
            _combo.SetLeftConnectorVisibility(false);
            _combo.SetRightConnectorVisibility(true);
            // The handler is attached before the list is rebuilt, so setting SelectedItem at the
            // end passes the restored Id through it and back into the model.
            _combo.ComboBox.SelectionChanged += OnStudySelectionChanged;
            _combo.ComboBox.Items.Clear();

            foreach (StudyModel study in _viewModel.GetStudies())
            {
                // The current study is left out by name, so the list never offers it; for example,
                // studies 3 'A' and 7 'B' with current 'B' and stored '7' list only 'A', find no
                // match and clear the stored value.
                if (study.StudyName == _viewModel.GetCurrentStudyName())
                {
                    continue;
                }

                ComboBoxItem item = new ComboBoxItem();
                item.Content = study.StudyName;
                // Tag keeps the boxed Id, which OnStudySelectionChanged and GetStudyID unbox with
                // an int cast.
                item.Tag = study.Id;
                _combo.ComboBox.Items.Add(item);

                if (study.Id == studyId)
                {
                    selected = item;
                }
            }

            // If nothing is listed, or no item matches the stored Id, the stored value is emptied
            // and the change is reported, leaving the combo with no selection.
            if (_combo.ComboBox.Items.Count <= 0)
            {
                _model.NodeDatas[0] = "";
                _modelChanged();
                return;
            }

            if (selected == null)
            {
                _model.NodeDatas[0] = "";
                _modelChanged();
                return;
            }

            _combo.ComboBox.SelectedItem = selected;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStudySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items raises this with no selection; the stored value is handled by the caller.
            if (_combo.ComboBox.SelectedItem == null)
            {
                return;
            }

            // Stores the Id as text, the same form that OnInitializeObject parses back; for
            // example, selecting the item tagged 7 stores '7'.
            _model.NodeDatas[0] = ((int)((ComboBoxItem)_combo.ComboBox.SelectedItem).Tag).ToString();
            _modelChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Connected(bool value)
        {
            // True disables the combo and false enables it, so the choice can change only while
            // the node is not connected.
            if (value)
            {
                _combo.ComboBox.IsEnabled = false;
            }
            else
            {
                _combo.ComboBox.IsEnabled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetNewPosition()
        {
            // Adds back 36 so that the stored Y stays 36 above the shown one, matching the
            // subtraction in the constructor.
            _model.NodeX = linkNode.Position.X;
            _model.NodeY = linkNode.Position.Y + 36;
            _modelChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetStudyID()
        {
            // Returns 0 when nothing is selected, the same value that an unparseable stored Id
            // yields in OnInitializeObject.
            if (_combo.ComboBox.SelectedItem != null)
            {
                return (int)((ComboBoxItem)_combo.ComboBox.SelectedItem).Tag;
            }

            return 0;
        }
    }
}
