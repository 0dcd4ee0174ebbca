/*
 * Wraps a GraphNodeModel as a graph node that holds one framed Graph_File_Page, and keeps
 * NodeDatas[0] (the file name) and NodeDatas[1] (the filter) in step between the model and the
 * page. The constructor places the node and subscribes to the page's file change event. BuildNode
 * must then create the frame before OnInitializeObject can fill the page, because that method acts
 * only when its source is the node or that frame. Each value edit (file change, clear, new filter)
 * writes the model first, then calls the model-changed callback and passes false to the status
 * callback.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.Graph.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using Obdanix.States;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Project
{
    public class FileGraphNode : BaseGraphNode
    {
        //Wrapped dependencies
        private IObdanixApplication _application;
        private ProjectViewModel _viewModel;
        private Func<string, string, string> _getShapeName;
        private Action<bool> _statusChanged;
        private Action _modelChanged;
        private GraphNodeModel _model;
        public GraphNode fileNode;
        private GraphNodeFrame _frame;
        private Graph_File_Page _page;

        public FileGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetShapeName, Action<bool> aStatusChanged, Action aModelChanged, GraphNodeModel aModel)
        {
            _application = aApplication;
            _viewModel = aViewModel;
            _getShapeName = aGetShapeName;
            _statusChanged = aStatusChanged;
            _modelChanged = aModelChanged;
            _model = aModel;
            fileNode = new GraphNode();
            fileNode.Name = _model.NodeName;
            fileNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            fileNode.Position = new Point(_model.NodeX, _model.NodeY - 36);
            _page = new Graph_File_Page();
            _page.OnFileChange += OnFileChanged;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildNode()
        {
            // One string value is used three times here: as the frame constructor argument, as the
            // Tag, and as the second input to the shape name callback, which receives the node
            // name first.
            _frame = new GraphNodeFrame(RepositoryInitializer.HiddenString(164), fileNode);
            _frame.Tag = RepositoryInitializer.HiddenString(164);
            _frame.Name = _getShapeName(fileNode.Name, RepositoryInitializer.HiddenString(164));
            _frame.SetPage(_page, 290, 75);
            fileNode.AddShape(_frame);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnInitializeObject(object source)
        {
            // Initialization goes ahead only when PushWrapper(140) returns true; otherwise neither
            // the header nor the page is set.
            if (!DescriptorSerializer.PushWrapper(140))
            {
                return;
            }

            // This method is called for both the node and its frame: the node gets only its
            // header, the frame gets the page contents, and any other source is ignored.
            if (source == fileNode)
            {
                fileNode.SetHeader(RepositoryInitializer.HiddenString(732));
                return;
            }

            if (source != _frame)
            {
                return;
            }

            // This reads indexes 0 and 1, so NodeDatas must already hold at least two entries; the
            // file box gets the stored name and the filter box gets the stored filter.
            _page.File.Text = _model.NodeDatas[0];
            _page.Title.Text = RepositoryInitializer.HiddenString(736);
            _page.Filter.Text = _model.NodeDatas[1];
            _frame.SetBackgroundColors(Color.FromRgb(100, 100, 100), Color.FromRgb(150, 150, 150));
            _frame.SetLeftConnectorVisibility(false);
            // The button starts enabled here whatever the connection state; a later
            // Connected(true) disables it.
            _page.Button.IsEnabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Connected(bool value)
        {
            // True disables the page button and false enables it, so the button is usable only
            // while the node is not connected.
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
        public override void SetNewPosition()
        {
            _model.NodeX = fileNode.Position.X;
            // This adds back the 36 taken off in the constructor, so a node loaded with NodeY 136
            // shows at Y 100 and, if it is not moved, saves 136 again.
            _model.NodeY = fileNode.Position.Y + 36;
            _modelChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFileChanged(string filename)
        {
            _model.NodeDatas[0] = filename;
            _model.NodeDatas[1] = _page.Filter.Text;
            _modelChanged();
            _statusChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFilename()
        {
            // Reads the page's file box rather than NodeDatas[0]; the two match after
            // OnInitializeObject, OnFileChanged, ClearValues and SetProperties.
            return _page.File.Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ClearValues()
        {
            // Only the file name is emptied; the filter in NodeDatas[1] is kept.
            _model.NodeDatas[0] = "";
            _page.File.Text = _model.NodeDatas[0];
            _modelChanged();
            _statusChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties()
        {
            // Continues only when PushWrapper(144) returns false, the opposite of the check in
            // OnInitializeObject.
            if (DescriptorSerializer.PushWrapper(144))
            {
                return;
            }

            // Opens a modal edit box prefilled with the current filter; its result becomes the
            // candidate for the new filter.
            string filter = new EditWindow().ShowModal(RepositoryInitializer.HiddenString(536), _application.GetTranslated(RepositoryInitializer.HiddenString(740)), _model.NodeDatas[1], _application.GetTranslated(RepositoryInitializer.HiddenString(544)), _application.GetTranslated(RepositoryInitializer.HiddenString(548)));

            // A filter that fails the pattern shows a translated message and returns before the
            // model or the page is touched.
            if (!Regex.IsMatch(filter, RepositoryInitializer.HiddenString(744)))
            {
                System.Windows.MessageBox.Show(_application.GetTranslated(RepositoryInitializer.HiddenString(748)));
                return;
            }

            // A new filter clears the chosen file name, and both values are then copied to the
            // page.
            _model.NodeDatas[0] = "";
            _model.NodeDatas[1] = filter;
            _page.File.Text = _model.NodeDatas[0];
            _page.Filter.Text = _model.NodeDatas[1];
            _modelChanged();
            _statusChanged(false);
        }
    }
}
