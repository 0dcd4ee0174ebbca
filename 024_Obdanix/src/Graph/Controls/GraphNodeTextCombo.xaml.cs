using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Ink;
namespace Obdanix.Graph.Controls
{
    /// <summary>
    /// GraphNodeTextCombo
    /// </summary>
    public partial class GraphNodeTextCombo : global::Telerik.Windows.Controls.RadDiagramShape
    {
        #region Properties
        #endregion

        #region Methods
public delegate void InitObjectHandler(object source);

public event InitObjectHandler InitObject;

public TextBlock Title { get { return _Title; } }

public ComboBox ComboBox { get { return _ComboBox; } }

public void OnInitObject(object source)
{
if (null != InitObject)
InitObject(source);
}

public void SetBackgroundColors(Color topColor, Color bottomColor)
{
this.Background = new LinearGradientBrush(topColor, bottomColor, 90);
}
// This method can be potentially overriden by other shapes.
// It changes the diagram item visuals based on the current state.
protected override void UpdateVisualStates()
{
base.UpdateVisualStates();
VisualStateManager.GoToState(this, Obdanix.Graph.Connections.FacadeManager.HiddenString(36), true);
}
public void SetLeftConnectorVisibility(bool value)
{
if (value)
LeftConnector.Visibility = Visibility.Visible;
else
LeftConnector.Visibility = Visibility.Hidden;
}

public void SetRightConnectorVisibility(bool value)
{
if (value)
{
RightConnector.Visibility = Visibility.Visible;
}
else
RightConnector.Visibility = Visibility.Hidden;
}
private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
{
   if (_graphNode != null)
   {
      _graphNode.GetOwner().RecursivelyPropagateModification(this, false);
   }
}


        #endregion

        #region Constructors and Destructors

    readonly GraphNode _graphNode;

    public GraphNodeTextCombo(string aTitle, GraphNode aNode)
    {
        InitializeComponent();
        _graphNode = aNode;
        Title.Text = aTitle;
    }
    #endregion
    }
}
