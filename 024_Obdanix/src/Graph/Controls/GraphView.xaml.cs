#pragma warning disable 1591

namespace Obdanix.Graph.Controls {
    
    
    /// <summary>
    /// GraphView
    /// </summary>
    public class GraphView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 2 "..\..\..\..\Controls\GraphView.xaml"
        internal Obdanix.Graph.Controls.Graph _MainGraph;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        public event CompatibilityHander OnCheckConnectionCompatibility;
        public event NewConnectionHander OnNewConnection;
        public event InitObjectHander OnInitObject;
        public event TargetDeconnectedHander OnTargetDeconnected;
        public event MovedObjectHander OnMovedObject;
        public Graph MainGraph {
            get {
                return this._MainGraph;
            }
        }
        
        /// <summary>
        /// Removes all a graph's nodes and connections
        /// </summary>
        public void Clear() {
            this._MainGraph.Clear();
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
            System.Uri resourceLocater = new System.Uri(global::Obdanix.Graph.Connections.FacadeManager.SelectInterpreter(64), System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Controls\GraphView.xaml"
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
            this._MainGraph = ((Obdanix.Graph.Controls.Graph)(target));
            return;
            }
            this._contentLoaded = true;
        }
        public delegate void InitObjectHander(object source);
        public delegate bool CompatibilityHander(Obdanix.Graph.Controls.ConnectionEventArgs source, Obdanix.Graph.Controls.ConnectionEventArgs target);
        public delegate void NewConnectionHander(object source, object target);
        public delegate void TargetDeconnectedHander(object source, object target);
        public delegate void MovedObjectHander(object source);
    }
}

#pragma warning restore 1591
