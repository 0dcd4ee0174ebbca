/*
 * Shows a GraphNodeModel as a comment node on a graph: a GraphNode holding a frame, and the frame
 * hosting a page with a color choice and text. The constructor places the node from the model.
 * BuildNode must run next to create the frame. OnInitializeObject then fills the page from
 * NodeDatas. Page edits and moves write back into the model and call the change callback, and a
 * flag stops page loading from echoing back into the model.
 */
namespace Obdanix.MetaPiping.Project {
	using Obdanix.Graph.Controls        ;
	using global::System  ;
	using Obdanix.MetaPiping.Pages ;
	public  class  CommentGraphNode : BaseGraphNode {
        private Obdanix.SDK.IObdanixApplication _application;
        private ProjectViewModel _projectViewModel;
        private System.Func<System.String, System.String, System.String> _buildName;
        private System.Action<System.Boolean> _onModified;
        private System.Action _onChanged;
        private GraphNodeModel _model;
        public Obdanix.Graph.Controls.GraphNode commentNode;
        private Obdanix.Graph.Controls.GraphNodeFrame _frame;
        private Obdanix.MetaPiping.Pages.Graph_Comment_Page _commentPage;
        private System.Boolean _isUpdatingPage;
        public CommentGraphNode(Obdanix.SDK.IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetShapeName, Action<bool> aStatusChanged, Action aModelChanged, GraphNodeModel aModel)
        {
            _application = aApplication;
            _projectViewModel = aViewModel;
            _buildName = aGetShapeName;
            _onModified = aStatusChanged;
            _onChanged = aModelChanged;
            _model = aModel;
            commentNode = new GraphNode();
            commentNode.Name = _model.NodeName;
            // SpecialTag links the graph control back to this wrapper.
            commentNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            commentNode.Position = new System.Windows.Point(_model.NodeX, _model.NodeY - 36);
            _commentPage = new Obdanix.MetaPiping.Pages.Graph_Comment_Page();
            _commentPage.OnChanged += OnCommentChanged;
        }

 public void BuildNode() {
             // The frame's title, Tag and name suffix all use the same HiddenString(644) value,
             // and the page is sized 300 by 200.
             _frame = new Obdanix.Graph.Controls.GraphNodeFrame(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(644), commentNode);
             _frame.Tag = Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(644);
             _frame.Name = _buildName(commentNode.Name, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(644));
             _frame.SetPage(_commentPage, 300d, 200d);
             commentNode.AddShape(_frame);
        }
        public override void OnInitializeObject(System.Object source) {
             // Each source gets its own branch, and other sources are ignored.
             if (source == commentNode) {
                 commentNode.SetHeader(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(640));
             }
             else if (source == _frame) {
                 // The flag keeps OnCommentChanged from writing the loaded values back. NodeDatas
                 // needs two entries, the first numeric, or indexing and Parse throw.
                 _isUpdatingPage = true;
                 _commentPage.Colors.SelectedIndex = System.Int32.Parse(_model.NodeDatas[0]);
                 _commentPage.Edit.Text = _model.NodeDatas[1];
                 _frame.SetLeftConnectorVisibility(false);
                 _frame.SetRightConnectorVisibility(false);
                 _isUpdatingPage = false;
             }
        }
        public override void SetNewPosition() {
             _model.NodeX = commentNode.Position.X;
             // Example: a node shown at Y 100 is stored as 136.
             _model.NodeY = commentNode.Position.Y + 36d;
             _onChanged();
        }
        private void OnCommentChanged(System.Int32 colorIndex, System.String text) {
             // This skips writes while OnInitializeObject is loading the page.
             if (_isUpdatingPage) {
                 return;
             }
             _model.NodeDatas[0] = colorIndex.ToString();
             _model.NodeDatas[1] = text;
             _onChanged();
        }
        public override void ClearValues() {
             // Only the text is cleared, and the color index in NodeDatas[0] stays.
             _model.NodeDatas[1] = "";
             _onChanged();
        }
    }
}
