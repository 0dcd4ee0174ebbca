namespace Obdanix.Graph.Controls
{
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using Obdanix.Graph;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;

    #region public class GraphNodeText : RadDiagramShape
    /// <summary>
    /// This class is the visual graph node that is in a RadDiagram control
    /// </summary>
    public partial class GraphNodeText : RadDiagramShape
    {
        /// <summary>
        /// Stays null unless set elsewhere in this partial class; PropagateModification checks for
        /// this before using it.
        /// </summary>
        private readonly GraphNode _GraphNode;

        public GraphNodeText(string aTitle, GraphNode aNode)
        {
            InitializeComponent();
            _GraphNode = aNode;
            Title.Text = aTitle;
        }

        #region method OnInitObject
        /// <summary>
        /// Event to a client to be notified when this object is being Initialized
        /// </summary>
        public event InitObjectHandler InitObject;
        /// <summary>
        /// Defines the delegate that method that handle the InitObject event have to follow
        /// </summary>
        public delegate void InitObjectHandler(object source);
        /// <summary>
        /// The get call that notifies the client that the object is being intialized
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInitObject(object source)
        {
            // Null-conditional invoke, so raising InitObject with no subscribers is a no-op.
            InitObject?.Invoke(source);
        }
        #endregion

        #region method SetBackgroundColors
        /// <summary>
        /// Sets the background color to a gradient color with the given color set
        /// </summary>
        /// <param name="topColor">Color for the top of the gradient</param>
        /// <param name="bottomColor">Color for the bottom of the gradient</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBackgroundColors(System.Windows.Media.Color topColor, System.Windows.Media.Color bottomColor)
        {
            // The 90 degree angle makes the gradient vertical, running from topColor at the top to
            // bottomColor at the bottom.
            Background = new System.Windows.Media.LinearGradientBrush(topColor, bottomColor, 90);
        }
        #endregion

        #region method Title
        public System.Windows.Controls.TextBlock Title { [MethodImpl(MethodImplOptions.NoInlining)] get { return _Title; } }
        #endregion

        #region method UpdateVisualStates

        /// <summary>
        /// Called when the Telerik control changes its state
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateVisualStates()
        {
            base.UpdateVisualStates();
            // Runs after the base state update so that this extra state is applied last, without
            // an animated transition.
            System.Windows.VisualStateManager.GoToState(this, Obdanix.Graph.Connections.FacadeManager.HiddenString(36), false);
        }
        #endregion

        #region method SetLeftConnectorVisibility
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftConnectorVisibility(bool value)
        {
            // Passing false hides the connector but does not collapse it, so the layout of the
            // shape stays the same.
            if (value == true) LeftConnector.Visibility = System.Windows.Visibility.Visible;
            else LeftConnector.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion

        #region method SetRightConnectorVisibility
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRightConnectorVisibility(bool value)
        {
            // Passing true shows the right connector again; passing false leaves its space in
            // place.
            if (value == false) RightConnector.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                RightConnector.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion

        #region method PropagateModification
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PropagateModification()
        {
            // Does nothing when no GraphNode is attached; otherwise the owner receives this node
            // as the source, with false as the second argument.
            if (_GraphNode != null) _GraphNode.GetOwner().RecursivelyPropagateModification(this, false);
        }
        #endregion
    }
    #endregion
}
