/*
 * A user control that holds one Graph, exposes it as MainGraph, and forwards Clear to it. It
 * declares events for checking connection compatibility, new connections, object initialization,
 * disconnected targets and moved objects.
 */
#pragma warning disable 1591

namespace Obdanix.Graph.Controls {
    
    
    /// <summary>
    /// GraphView
    /// </summary>
    public partial class GraphView : System.Windows.Controls.UserControl {
        
        
        public GraphView() {
            this.InitializeComponent();
        }
        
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
        
        public delegate void InitObjectHander(object source);
        /// <summary>
        /// This handler is the only one that returns a value, a bool that answers whether source
        /// and target may be connected.
        /// </summary>
        public delegate bool CompatibilityHander(Obdanix.Graph.Controls.ConnectionEventArgs source, Obdanix.Graph.Controls.ConnectionEventArgs target);
        public delegate void NewConnectionHander(object source, object target);
        public delegate void TargetDeconnectedHander(object source, object target);
        public delegate void MovedObjectHander(object source);
    }
}

#pragma warning restore 1591
