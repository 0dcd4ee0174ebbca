/*
 * A diagram shape that shows a title and a body text and keeps the GraphNode it was built for. The
 * constructor builds the visual tree first and then writes the title. Callers reach both text
 * blocks through the Title and Text properties. They can also recolor the background with a
 * vertical gradient and show or hide the left and right connectors. Listeners on InitObject are
 * called only when something invokes OnInitObject.
 */
#pragma warning disable 1591

namespace Obdanix.Graph.Controls {
    
    
    /// <summary>
    /// GraphNodeTextText
    /// </summary>
    public partial class GraphNodeTextText : Telerik.Windows.Controls.RadDiagramShape {
        
        /// <summary>
        /// Set once in the constructor and readonly, so a shape stays tied to the same node for its
        /// lifetime.
        /// </summary>
        private readonly GraphNode _node;
        
        public GraphNodeTextText(string aTitle, GraphNode aNode) {
            // This must run before _Title is used, because that field is only assigned while the
            // component's content is built.
            this.InitializeComponent();
            this._node = aNode;
            this._Title.Text = aTitle;
        }
        
        public event InitObjectHandler InitObject;
        public System.Windows.Controls.TextBlock Title {
            get {
                return this._Title;
            }
        }
        public System.Windows.Controls.TextBlock Text {
            get {
                return this._Text;
            }
        }
        
        public void OnInitObject(object source) {
            // The event is copied to a local before the null check, so a handler removed in
            // between cannot cause a null call; with no subscribers nothing happens.
            InitObjectHandler handler = this.InitObject;
            if ((handler != null)) {
                handler(source);
            }
        }
        
        /// <summary>
        /// Update background colors
        /// </summary>
        public void SetBackgroundColors(System.Windows.Media.Color topColor, System.Windows.Media.Color bottomColor) {
            // An angle of 90 runs the gradient from topColor at the top to bottomColor at the
            // bottom, and each call replaces the previous brush.
            this.Background = new System.Windows.Media.LinearGradientBrush(topColor, bottomColor, 90);
        }
        
        /// <summary>
        /// Update look of state
        /// </summary>
        protected override void UpdateVisualStates() {
            base.UpdateVisualStates();
            // Running after the base call puts this state on top of whatever the base chose, with
            // an animated transition.
            System.Windows.VisualStateManager.GoToState(this, global::Obdanix.Graph.Connections.FacadeManager.HiddenString(36), true);
        }
        
        /// <summary>
        /// Enable or disble the left connector
        /// </summary>
        public void SetLeftConnectorVisibility(bool value) {
            
            #line 79 "..\..\..\..\Controls\GraphNodeTextText.xaml"
            // Hidden rather than Collapsed keeps the connector's layout space when it is not
            // shown.
            if (value == true)
            {
                
                #line default
                #line hidden
                this.LeftConnector.Visibility = System.Windows.Visibility.Visible;
                return ;

            
            #line 79 "..\..\..\..\Controls\GraphNodeTextText.xaml"

            }

            #line default
            #line hidden
            this.LeftConnector.Visibility = System.Windows.Visibility.Hidden;
            return ;
            
        }
        
        /// <summary>
        /// Enable or disble the right connector
        /// </summary>
        public void SetRightConnectorVisibility(bool value) {
            
            #line 88 "..\..\..\..\Controls\GraphNodeTextText.xaml"
            if (value == true)
            {
                
                #line default
                #line hidden
                this.RightConnector.Visibility = System.Windows.Visibility.Visible;
                return ;

            
            #line 88 "..\..\..\..\Controls\GraphNodeTextText.xaml"

            }

            #line default
            #line hidden
            this.RightConnector.Visibility = System.Windows.Visibility.Hidden;
            return ;
            
        }
        
        /// <summary>
        /// Listeners receive whatever object is passed to OnInitObject.
        /// </summary>
        public delegate void InitObjectHandler(object source);
    }
}

#pragma warning restore 1591
