#pragma warning disable 1591

namespace Obdanix.Graph.Controls {
    
    
    /// <summary>
    /// GraphNodeTextText
    /// </summary>
    public class GraphNodeTextText : Telerik.Windows.Controls.RadDiagramShape, System.Windows.Markup.IComponentConnector {
        
        private readonly GraphNode _node;
        
        #line 60 "..\..\..\..\Controls\GraphNodeTextText.xaml"
        internal Telerik.Windows.Controls.Diagrams.RadDiagramConnector LeftConnector;
        
        #line default
        #line hidden
        
        
        #line 69 "..\..\..\..\Controls\GraphNodeTextText.xaml"
        internal Telerik.Windows.Controls.Diagrams.RadDiagramConnector RightConnector;
        
        #line default
        #line hidden
        
        
        #line 107 "..\..\..\..\Controls\GraphNodeTextText.xaml"
        internal System.Windows.Controls.TextBlock _Title;
        
        #line default
        #line hidden
        
        
        #line 109 "..\..\..\..\Controls\GraphNodeTextText.xaml"
        internal System.Windows.Controls.TextBlock _Text;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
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
            InitObjectHandler handler = this.InitObject;
            if ((handler != null)) {
                handler(source);
            }
        }
        
        /// <summary>
        /// Update background colors
        /// </summary>
        public void SetBackgroundColors(System.Windows.Media.Color topColor, System.Windows.Media.Color bottomColor) {
            this.Background = new System.Windows.Media.LinearGradientBrush(topColor, bottomColor, 90);
        }
        
        /// <summary>
        /// Update look of state
        /// </summary>
        protected override void UpdateVisualStates() {
            base.UpdateVisualStates();
            System.Windows.VisualStateManager.GoToState(this, global::Obdanix.Graph.Connections.FacadeManager.SelectInterpreter(36), true);
        }
        
        /// <summary>
        /// Enable or disble the left connector
        /// </summary>
        public void SetLeftConnectorVisibility(bool value) {
            
            #line 79 "..\..\..\..\Controls\GraphNodeTextText.xaml"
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
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(global::Obdanix.Graph.Connections.FacadeManager.SelectInterpreter(60), System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Controls\GraphNodeTextText.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.LeftConnector = ((Telerik.Windows.Controls.Diagrams.RadDiagramConnector)(target));
            return;
            case 2:
            this.RightConnector = ((Telerik.Windows.Controls.Diagrams.RadDiagramConnector)(target));
            return;
            case 3:
            this._Title = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this._Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
        public delegate void InitObjectHandler(object source);
    }
}

#pragma warning restore 1591
