/*
 * A diagram row that shows a title and a text box, with left and right connectors that can be
 * shown or collapsed one by one. It remembers the GraphNode it belongs to. StartInterpreter
 * reaches that node's Graph and calls RecursivelyPropagateModification with this row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace Obdanix.Graph.Controls
{
    public partial class GraphNodeTextEdit : RadDiagramShape
    {
        public delegate void InitObjectHandler(object source);
        public event InitObjectHandler InitObject;

        private readonly GraphNode parentNode;

        public GraphNodeTextEdit(string aTitle, GraphNode aNode)
        {
            InitializeComponent();
            parentNode = aNode;
            Title.Text = aTitle;
        }

        /// <summary>
        /// Expose the XAML-named title and edit elements.
        /// </summary>
        public TextBlock Title => _Title;
        public TextBox Edit => _Edit;

        public void OnInitObject(object source)
        {
            InitObject?.Invoke(source);
        }

        public void SetBackgroundColors(Color topColor, Color bottomColor)
        {
            Background = new LinearGradientBrush(topColor, bottomColor, 90);
        }

        protected override void UpdateVisualStates()
        {
            base.UpdateVisualStates();
            // Forces the MouseOver visual state after every base update, so the row keeps that
            // look whether or not the pointer is over it.
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        public void SetLeftConnectorVisibility(bool value)
        {
            if (value)
            {
                LeftConnector.Visibility = Visibility.Visible;
            }
            else
            {
                LeftConnector.Visibility = Visibility.Collapsed;
            }
        }

        public void SetRightConnectorVisibility(bool value)
        {
            if (value)
            {
                RightConnector.Visibility = Visibility.Visible;
            }
            else
            {
                RightConnector.Visibility = Visibility.Collapsed;
            }
        }
        
        private void StartInterpreter(object sender, RoutedEventArgs e)
        {
            // Without a parent node nothing runs. GetOwner fails if the node's diagram is missing
            // or is not a Graph.
            if (parentNode != null)
            {
                parentNode.GetOwner().RecursivelyPropagateModification(this, false);
            }
        }
    }
}
