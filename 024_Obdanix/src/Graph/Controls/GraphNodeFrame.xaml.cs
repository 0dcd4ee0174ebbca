namespace Obdanix.Graph.Controls
{
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using Obdanix.Graph;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;

    #region public class GraphNodeFrame : RadDiagramShape
    /// <summary>
    /// This class is the visual graph node that is in a RadDiagram control
    /// </summary>
    public partial class GraphNodeFrame : RadDiagramShape
    {
        /// <summary>
        /// Never assigned in this class, so it keeps its default of null unless set from the other
        /// part of this partial class.
        /// </summary>
        private readonly GraphNode _GraphNode;

        public GraphNodeFrame(string aTitle, GraphNode aNode)
        {
            InitializeComponent();
            _GraphNode = aNode;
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
            // Raises InitObject only when at least one handler is attached; with no subscribers
            // the call does nothing.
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
            // The angle of 90 degrees runs the gradient downward, so topColor sits at the top edge
            // and bottomColor at the bottom.
            Background = new System.Windows.Media.LinearGradientBrush(topColor, bottomColor, 90);
        }
        #endregion

        #region method Frame
        public System.Windows.Controls.Frame Frame { [MethodImpl(MethodImplOptions.NoInlining)] get { return _Frame; } }
        #endregion

        #region method SetPage
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPage(System.Windows.Controls.Page aPage, double aWidth, double aHeight)
        {
            // Navigation in a Frame completes asynchronously, so the page may not be shown yet
            // when this call returns.
            Frame.NavigationService.Navigate(aPage);
            // Only the height follows the page; aWidth is accepted but the current width of the
            // shape is kept.
            Height = aHeight;
        }
        #endregion

        #region method UpdateVisualStates

        /// <summary>
        /// Called when the Telerik control changes its state
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateVisualStates()
        {
            base.UpdateVisualStates();
            // Applies an extra visual state after the base states so that it wins over them; the
            // state name comes from HiddenString(36) and no transition is used.
            System.Windows.VisualStateManager.GoToState(this, Obdanix.Graph.Connections.FacadeManager.HiddenString(36), false);
        }
        #endregion

        #region method SetLeftConnectorVisibility
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftConnectorVisibility(bool value)
        {
            // Hidden keeps the connector's layout space, unlike Collapsed, so the shape does not
            // change size when the connector is toggled.
            if (value == true) LeftConnector.Visibility = System.Windows.Visibility.Visible;
            else LeftConnector.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion

        #region method SetRightConnectorVisibility
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRightConnectorVisibility(bool value)
        {
            // Same rule as the left connector: false hides the connector while keeping its space,
            // and true shows it.
            if (value == false) RightConnector.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                RightConnector.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion
    }
    #endregion
}
