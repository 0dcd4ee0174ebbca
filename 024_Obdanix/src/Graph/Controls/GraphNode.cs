/*
 * Stacks child diagram shapes in one column inside ShapeContainer and keeps them linked to the
 * owning Graph. AddShape and ChangeVisibility change the child set and then rerun
 * ReArangeChildren, which gives visible children the widest width and collapsed ones no slot. The
 * Graph is reached through ShapeContainer.Diagram, and the Graph calls are skipped when the
 * diagram is not a Graph.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace Obdanix.Graph.Controls
{
    public partial class GraphNode : RadDiagramContainerShape
    {
        public delegate void InitObjectHandler(object source);
        public event InitObjectHandler InitObject;
        public object SpecialTag;

        public GraphNode()
        {
            InitializeComponent();
        }

        public void OnInitObject(object source)
        {
            InitObject?.Invoke(source);
        }
        
        public void SetHeader(string value)
        {
            Content = value;
        }

        public void SetBackgroundColors(Color topColor, Color bottomColor)
        {
            // An angle of 90 runs the gradient from topColor at the top to bottomColor at the
            // bottom.
            Background = new LinearGradientBrush(topColor, bottomColor, 90);
        }

        public void AddShape(RadDiagramShape shape)
        {            
            ShapeContainer.Items.Add(shape);
            // Layout runs first, so Graph.InitObject receives the shape with its final width and
            // position.
            ReArangeChildren();
            if (ShapeContainer.Diagram is Graph Owner)
            {
                Owner.InitObject(shape);
            }
        }
        public void ReArangeChildren()
        {
            // Starts below any real width so the first visible child sets it. Every item must be a
            // RadDiagramShape, or the cast throws.
            double width = -999999;
            double atY = Position.Y;
            RadDiagramShape item;

            for (int i = 0; i < ShapeContainer.Items.Count; i++)
            {
                item = (RadDiagramShape)ShapeContainer.Items[i];
                if (item.Visibility == Visibility.Visible)
                {
                    if (item.Width > width)
                    {
                        width = item.Width;
                    }
                }
            }
            this.Height = 30;
            Position = new Point(Position.X, atY);
            this.InvalidateArrange();
            double atX = 0;

            // Example: visible children 80 and 120 wide and 20 high, in a node at (X, Y), both
            // become 120 wide and are placed at (X+10, Y) and (X+10, Y+22).
            for (int i = 0; i < ShapeContainer.Items.Count; i++)
            {
                item = (RadDiagramShape)ShapeContainer.Items[i];
                if (item.Visibility == Visibility.Visible)
                {
                    item.Width = width;
                    item.Position = new Point(10 + Position.X, atY + atX);
                    atX += item.Height + 2;
                }
            }
            this.InvalidateArrange();
        }
        public Graph GetOwner()
        {
            // This is a direct cast: it throws InvalidCastException for a non-Graph diagram and
            // returns null when there is no diagram.
            return (Graph)ShapeContainer.Diagram;
        }

        public void ChangeVisibility(object source, bool Visible)
        {
            if (Visible)
            {
                Graph fromGraph = ShapeContainer.Diagram as Graph;
                if (fromGraph != null)
                {
                    fromGraph.InitObject(source);
                }
                (source as RadDiagramShape).Visibility = Visibility.Visible;
            }
            else
            {
                Graph runOnGraph = ShapeContainer.Diagram as Graph;
                if (runOnGraph != null)
                {
                    // Both output and input sides are cleared, so no connection stays attached to
                    // a collapsed row. Source must be a RadDiagramShape.
                    runOnGraph.DeleteAllConnectionsFromConnector(new ConnectionEventArgs(source, ConnectorType.OutputConnector));
                    runOnGraph.DeleteAllConnectionsFromConnector(new ConnectionEventArgs(source, ConnectorType.InputConnector));
                }
                (source as RadDiagramShape).Visibility = Visibility.Collapsed;
            }
            ReArangeChildren();
        }
    }
}
