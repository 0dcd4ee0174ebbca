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
    /// GraphNodeTextList
    /// </summary>
    public partial class GraphNodeTextList : global::Telerik.Windows.Controls.RadDiagramShape
    {

    #region Properties
    #endregion

    #region Methods
public delegate void InitObjectHandler(object source);

public event InitObjectHandler InitObject;

public ListView Listview { get { return _Listview; } }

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
{
LeftConnector.Visibility = Visibility.Visible;
}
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
private void CopyButton_Click(object sender, System.Windows.RoutedEventArgs e)
{
var chars = new System.Text.StringBuilder();
foreach(var item in _Listview.Items)
{
var itemContainer = item as ListViewItem;
if (itemContainer != null)
{
var textBlock = itemContainer.Content as TextBlock;
if (textBlock != null)
{
// Logic for Copying all text in clipboard
chars.AppendLine(textBlock.Text);
}
}
}
System.Windows.Clipboard.SetText(chars.ToString());
}
    #endregion

    #region Constructors and Destructors

    readonly GraphNode _graphNode;

    public GraphNodeTextList(string aTitle, GraphNode aNode)
    {
        InitializeComponent();
        _graphNode = aNode;
    }
    #endregion
    }
}
