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
    public class GraphNodeTextCombo : global::Telerik.Windows.Controls.RadDiagramShape, global::System.Windows.Markup.IComponentConnector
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
VisualStateManager.GoToState(this, Obdanix.Graph.Connections.FacadeManager.SelectInterpreter(36), true);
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

    internal Telerik.Windows.Controls.Diagrams.RadDiagramConnector LeftConnector;

    internal Telerik.Windows.Controls.Diagrams.RadDiagramConnector RightConnector;

    internal System.Windows.Controls.TextBlock _Title;

    internal System.Windows.Controls.ComboBox _ComboBox;

    private bool _contentLoaded;

    /// <summary>
    /// InitializeComponent
    /// </summary>
    #pragma warning disable 1591
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
        return;
        }
        _contentLoaded = true;
        System.Uri resourceLocater = new System.Uri("Obdanix.Graph;component/Generated%20Controls/GraphNodeTextCombo.xaml", System.UriKind.Relative);

        #line 1 "..\..\..\Generated Controls\GraphNodeTextCombo.xaml"
        System.Windows.Application.LoadComponent(this, resourceLocater);

        #line default
    }

    /// <summary>
    /// Connect
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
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
        this._ComboBox = ((System.Windows.Controls.ComboBox)(target));

        #line 44 "..\..\..\Generated Controls\GraphNodeTextCombo.xaml"
        this._ComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ComboBox_SelectionChanged);

        #line default
        #line hidden
        return;
        }
        this._contentLoaded = true;
    }
    #pragma warning restore 1591
    #endregion
    }
}
