/*
 * Wraps a GraphNodeModel as a graph node whose framed Graph_File_Page shows a file name, with the
 * filter box set to a fixed string and disabled. Only NodeDatas[0] is read and written. The name
 * arrives from outside through FreFileChanged, and BuildNode has to create the frame before
 * OnInitializeObject can fill the page.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using Obdanix.States;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using static Obdanix.MetaPiping.Project.BaseGraphNode;

namespace Obdanix.MetaPiping.Project
{
    public class FreGraphNode : BaseGraphNode
    {
        //Wrapped dependencies
        private IObdanixApplication _application;
        private ProjectViewModel _viewModel;
        private Func<string, string, string> _getShapeName;
        private Action<bool> _statusChanged;
        private Action _modelChanged;
        private GraphNodeModel _model;

        public GraphNode freNode;
        private GraphNodeFrame _frame;
        private Graph_File_Page _page;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildNode()
        {
            _frame = new GraphNodeFrame(RepositoryInitializer.HiddenString(752), freNode);
            _frame.Tag = RepositoryInitializer.HiddenString(752);
            _frame.Name = _getShapeName(freNode.Name, RepositoryInitializer.HiddenString(752));
            _frame.SetPage(_page, 290, 75);
            freNode.AddShape(_frame);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnInitializeObject(object source)
        {
            // Setup goes ahead only when PushWrapper(152) returns true; the node source gets its
            // header, the frame source gets the page contents, and any other source is ignored.
            if (!DescriptorSerializer.PushWrapper(152))
            {
                return;
            }

            if (source == freNode)
            {
                freNode.SetHeader(RepositoryInitializer.HiddenString(756));
                return;
            }

            if (source != _frame)
            {
                return;
            }

            _page.File.Text = _model.NodeDatas[0];
            _page.Title.Text = RepositoryInitializer.HiddenString(736);
            // Unlike in FileGraphNode, the filter is not read from the model: it is a fixed string
            // in a disabled box, so it cannot be edited.
            _page.Filter.Text = RepositoryInitializer.HiddenString(760);
            _page.Filter.IsEnabled = false;
            _frame.SetBackgroundColors(Color.FromRgb(100, 100, 100), Color.FromRgb(150, 150, 150));
            _frame.SetLeftConnectorVisibility(false);
            _page.Button.IsEnabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FreFileChanged(string filename)
        {
            _model.NodeDatas[0] = filename;
            _page.File.Text = filename;
            _modelChanged();
            _statusChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Connected(bool value)
        {
            if (value)
            {
                _page.Button.IsEnabled = false;
            }
            else
            {
                _page.Button.IsEnabled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFreFilename()
        {
            return _page.File.Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetNewPosition()
        {
            // Stores a Y that is 36 higher than the shown position; for example, a node at Y 100
            // is saved with NodeY 136.
            _model.NodeX = freNode.Position.X;
            _model.NodeY = freNode.Position.Y + 36;
            _modelChanged();
        }
    }
}
