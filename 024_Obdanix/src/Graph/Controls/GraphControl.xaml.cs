using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Obdanix.Graph.Connections;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using Control = System.Windows.Controls.Control;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Obdanix.Graph.Controls;

/// <summary>
/// Interaction logic for GraphControl.xaml
/// </summary>
public partial class Graph : RadDiagram
{
    #region Attributes

    /// <summary>
    /// Connection currently selected
    /// </summary>
    private RadDiagramConnection m_SelectedConnection;

    /// <summary>
    /// Connection being completed, kept while older links of its connectors are removed
    /// </summary>
    private IConnection m_CompletedConnection;

    #endregion

    #region Delegate & Events

    /// <summary>
    /// Event declaration
    /// </summary>
    public event CompatibilityHander OnCheckConnectionCompatibility;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event NewConnectionHander OnNewConnection;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event InitObjectHander OnInitObject;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event TargetDeconnectedHander OnTargetDeconnected;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event MovedObjectHander OnMovedObject;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event RemoveConnectionHander OnRemoveConnection;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event ZoomHander OnZoomChanged;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event PanHander OnPanChanged;

    /// <summary>
    /// Event declaration
    /// </summary>
    public event MultipleConnectionHander OnMultipleConnectionHander;

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public delegate bool CompatibilityHander(ConnectionEventArgs source, ConnectionEventArgs target);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <param name="loading"></param>
    public delegate void NewConnectionHander(object source, object target, bool loading);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="source"></param>
    public delegate void InitObjectHander(object source);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    public delegate void TargetDeconnectedHander(object source, object target);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="source"></param>
    public delegate void MovedObjectHander(object source);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="connection"></param>
    public delegate void RemoveConnectionHander(RadDiagramConnection connection);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="zoomValue"></param>
    public delegate void ZoomHander(double zoomValue);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="position"></param>
    public delegate void PanHander(Point position);

    /// <summary>
    /// Handle the event
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public delegate bool MultipleConnectionHander(ConnectionEventArgs source);

    #endregion

    #region Method

    public Graph()
    {
        InitializeComponent();
        ConnectionManipulationCompleted += OnConnectionManipulationCompleted;
        SelectionChanged += OnGraphSelectionChanged;
        KeyDown += OnGraphKeyDown;
    }

    /// <summary>
    /// Set the background color
    /// </summary>
    /// <param name="aColor"></param>
    public void SetBackgroundColor(Color aColor)
    {
        Background = new SolidColorBrush(aColor);
    }

    /// <summary>
    /// Add a node to the graph
    /// </summary>
    public void AddNode(object node)
    {
        // The node is cast with as, so anything that is not an IShape reaches AddShape as null.
        AddShape(node as IShape);
        InitObject(node);
    }

    /// <summary>
    /// Run the specified method
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="source"></param>
    /// <param name="args"></param>
    /// <returns>True if the method was found and run</returns>
    public bool CallMethod(string methodName, object source, object[] args)
    {
        // Only a public instance method with that name is found; if the name is overloaded, the
        // lookup throws instead of returning null.
        var mi = source.GetType().GetMethod(methodName);
        if (mi != null)
        {
            mi.Invoke(source, args);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Initialize the proprerty managers
    /// </summary>
    /// <param name="source"></param>
    public void InitObject(object source)
    {
        if (OnInitObject != null)
        {
            OnInitObject(source);
        }
        else
        {
            MessageBox.Show(FacadeManager.HiddenString(4));
        }

        var test = new object[1];

        test[0] = source;
        CallMethod(FacadeManager.HiddenString(8), source, test);
    }

    public void OnConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
    {
        if (FacadeManager.CompareInterpreter(0))
        {
            return;
        }

        e.Connection.ConnectionType = ConnectionType.Bezier;
        e.Connection.BezierTension = 2;

        var result = false;
        var sourceConnector = ConnectorType.OutputConnector;
        var targetConnector = ConnectorType.OutputConnector;

        // A link dropped back onto the shape it started from is refused here, before the host's
        // compatibility check is ever asked.
        if (e.Connection.Source == e.Shape)
        {
            // Discard the connection
            e.Handled = true;
            return;
        }

        if (OnCheckConnectionCompatibility is null)
        {
            MessageBox.Show(FacadeManager.HiddenString(20));
            e.Handled = true;
            return;
        }

        // Without both ends the host cannot be told which shapes are joined, so the link is
        // dropped rather than passed on with a null end.
        if (e.Connection.Source == null || e.Shape == null)
        {
            e.Handled = true;
            return;
        }

        // Determine type of connector
        sourceConnector = e.Connection.SourceConnectorPosition == FacadeManager.HiddenString(12)
            ? ConnectorType.InputConnector
            : ConnectorType.OutputConnector;

        // Determine type of connector
        targetConnector = e.Connector.Name == FacadeManager.HiddenString(12)
            ? ConnectorType.InputConnector
            : ConnectorType.OutputConnector;

        // Each end is sent as its owner plus connector kind; returning false discards the link and
        // no existing link is removed.
        result = OnCheckConnectionCompatibility(
            new ConnectionEventArgs(e.Connection.Source, sourceConnector),
            new ConnectionEventArgs(e.Shape, targetConnector));

        // Check the connector compatibility
        if (result == false)
        {
            // Discard the connection
            e.Handled = true;
            return;
        }

        m_CompletedConnection = e.Connection;

        // Remove the previous connections of an input connector unless the listener refuses it
        if (sourceConnector == ConnectorType.InputConnector)
        {
            var replace = true;
            if (OnMultipleConnectionHander != null)
            {
                // The listener returns true to replace the old links; without a listener,
                // replacing is the default, so an input connector keeps one link.
                replace = OnMultipleConnectionHander(new ConnectionEventArgs(e.Connection.Source, sourceConnector));
            }
            if (replace)
            {
                DeleteAllConnectionsFromConnector(new ConnectionEventArgs(e.Connection.Source, sourceConnector));
            }
        }

        // The same rule applies when the input connector is at the target end; both ends may be
        // inputs, and each is then cleared on its own.
        if (targetConnector == ConnectorType.InputConnector)
        {
            var replace = true;
            if (OnMultipleConnectionHander != null)
            {
                replace = OnMultipleConnectionHander(new ConnectionEventArgs(e.Shape, targetConnector));
            }
            if (replace)
            {
                DeleteAllConnectionsFromConnector(new ConnectionEventArgs(e.Shape, targetConnector));
            }
        }

        m_CompletedConnection = null;

        if (OnNewConnection != null)
        {
            // The host is told about the new link first, and then every node reached through
            // output links, so downstream nodes see the change.
            PropagateNewConnection(e.Connection.Source, e.Shape, false);
        }
        else
        {
            MessageBox.Show(FacadeManager.HiddenString(16));
        }

        // Leaving the event unhandled lets the diagram keep the new link.
        e.Handled = false;
    }

    public void DeleteAllConnectionsFromConnector(ConnectionEventArgs connector)
    {
        if (!FacadeManager.CompareInterpreter(4))
        {
            return;
        }
        if (connector == null)
        {
            return;
        }
        var edges = FindConnectorConnections(connector);

        // Delete all connection except the current one
        foreach (var edge in edges)
        {
            if (ReferenceEquals(edge, m_CompletedConnection))
            {
                continue;
            }

            // Fire the notification
            OnRemoveConnection?.Invoke(
                edge as RadDiagramConnection
                );

            // The removed link's target has lost an input, so it is reset through InitObject and
            // its downstream nodes are told about their links again.
            RemoveConnection(edge, false);
            InitObject(edge.Target);
            // Only output links of the old target are walked; its other inputs are left untouched.
            var connections = FindConnectorConnections(new ConnectionEventArgs(edge.Target, ConnectorType.OutputConnector));
            foreach (var con in connections)
            {
                PropagateNewConnection(edge.Target, con.Target, false);
            }
        }
    }

    /// <summary>
    /// Find the connections attached to the connector
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    private List<IConnection> FindConnectorConnections(ConnectionEventArgs e)
    {
        var result = new List<IConnection>();
        if (e != null)
        {
            foreach (IConnection connection in Connections)
            {
                // A connector counts as an input only when its position name equals that one
                // string; every other name is taken as an output.
                var sourceType = connection.SourceConnectorPosition == FacadeManager.HiddenString(12)
                    ? ConnectorType.InputConnector
                    : ConnectorType.OutputConnector;

                var targetType = connection.TargetConnectorPosition == FacadeManager.HiddenString(12)
                    ? ConnectorType.InputConnector
                    : ConnectorType.OutputConnector;

                // The owner is matched by reference, so an equal but distinct object never
                // matches. A link is added at most once even when both of its ends match.
                if (e.Connectortype == sourceType && ReferenceEquals(e.Owner, connection.Source))
                {
                    result.Add(connection);
                }
                else if (e.Connectortype == targetType && ReferenceEquals(e.Owner, connection.Target))
                {
                    result.Add(connection);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Find the connections of the nodes held by the container
    /// </summary>
    /// <param name="containerShape"></param>
    /// <returns></returns>
    public List<IConnection> FindNodeConnections(RadDiagramContainerShape containerShape)
    {
        var result = new List<IConnection>();
        foreach (IConnection connection in Connections)
        {
            // A link is kept when either end lies in the container, so links that leave the
            // container are included.
            if (containerShape.Items.IndexOf(connection.Source) > -1 || containerShape.Items.IndexOf(connection.Target) > -1)
            {
                result.Add(connection);
            }
        }
        return result;
    }

    /// <summary>
    /// Notify the new connection and propagate it to the following nodes
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <param name="loading"></param>
    private void PropagateNewConnection(object source, object target, bool loading)
    {
        PropagateNewConnection(source, target, loading, new HashSet<IConnection>());
    }

    /// <summary>
    /// Notify the new connection and propagate it, skipping links already on the current path
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <param name="loading"></param>
    /// <param name="path"></param>
    private void PropagateNewConnection(object source, object target, bool loading, HashSet<IConnection> path)
    {
        // A direct self-link is stopped here; a longer cycle of output links is stopped by the
        // path of links already walked.
        if (source == target)
        {
            return;
        }

        // Demande de notification
        OnNewConnection?.Invoke(source, target, loading);

        // Find the output connections
        var connections = FindConnectorConnections(new ConnectionEventArgs(target, ConnectorType.OutputConnector));
        foreach (var t in connections)
        {
            if (!path.Add(t))
            {
                continue;
            }
            // Recursive enabling start
            PropagateNewConnection(target, t.Target, loading, path);
            path.Remove(t);
        }
    }

    /// <summary>
    /// Highlight the selected connection
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGraphSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (FacadeManager.CompareInterpreter(8))
        {
            return;
        }

        // The field is cleared before the new selection is checked, so a selection of several
        // items, or one that is not a link, leaves nothing for the Delete key.
        m_SelectedConnection = null;

        // Only a single selected link is highlighted and kept for deletion.
        if (e.AddedItems.Count == 1)
        {
            var selectedConnection = e.AddedItems[0] as RadDiagramConnection;

            if (selectedConnection is { })
            {
                // Change the color of the visiting edge
                selectedConnection.Stroke = new SolidColorBrush(Colors.Fuchsia);
                m_SelectedConnection = selectedConnection;
            }
        }

        // Deselected links get back the default Silver stroke that CreateConnection gives.
        foreach (var removedItem in e.RemovedItems)
        {
            var edge = removedItem as RadDiagramConnection;
            if (edge is null)
            {
                continue;
            }

            // Change the color of the visiting edge
            edge.Stroke = new SolidColorBrush(Colors.Silver);
        }
    }

    /// <summary>
    /// Delete the selected connection with the Delete key
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGraphKeyDown(object sender, KeyEventArgs e)
    {
        if (m_SelectedConnection == null)
        {
            return;
        }
        if (e.Key == Key.Delete)
        {
            // DeleteConnection only notifies the listeners and updates the nodes; the link itself
            // is not removed from Connections by this method.
            DeleteConnection(m_SelectedConnection);
        }
    }

    /// <summary>
    /// Delete a connection
    /// Notify the listeners and update the following nodes
    /// </summary>
    /// <param name="connection"></param>
    public void DeleteConnection(RadDiagramConnection connection)
    {
        if (FacadeManager.CompareInterpreter(12))
        {
            return;
        }

        OnRemoveConnection?.Invoke(connection);
        if (OnTargetDeconnected != null)
        {
            // The host is told the two ends come apart before the target is reset and its
            // downstream nodes are notified again.
            OnTargetDeconnected(connection.Source, connection.Target);
        }
        InitObject(connection.Target);

        var connections = FindConnectorConnections(new ConnectionEventArgs(connection.Target, ConnectorType.OutputConnector));
        foreach (var edge in connections)
        {
            // A link with no target end has no node to pass changes to, so it is skipped.
            if (edge.Target == null)
            {
                continue;
            }
            PropagateNewConnection(connection.Target, edge.Target, false);
        }
    }

    /// <summary>
    /// Trigger the event on the target
    /// </summary>
    /// <param name="source"></param>
    /// <param name="loading"></param>
    public void RecursivelyPropagateModification(object source, bool loading)
    {
        var connections = FindConnectorConnections(new ConnectionEventArgs(source, ConnectorType.OutputConnector));
        foreach (var t in connections)
        {
            // Output links without a target are skipped, as in DeleteConnection.
            if (t.Target == null)
            {
                continue;
            }
            PropagateNewConnection(source, t.Target, loading);
        }
    }

    /// <summary>
    /// Create a connection
    /// </summary>
    /// <param name="sourceConnector"></param>
    /// <param name="targetConnector"></param>
    /// <param name="loading"></param>
    public void CreateConnection(ConnectionEventArgs sourceConnector, ConnectionEventArgs targetConnector, bool loading)
    {
        string sourceProperty;
        string targetProperty;

        // The connector kind is turned back into the same position names that
        // FindConnectorConnections reads, so a link made here is found again by kind.
        if (sourceConnector.Connectortype == ConnectorType.InputConnector)
        {
            sourceProperty = FacadeManager.HiddenString(12);
        }
        else
        {
            sourceProperty = FacadeManager.HiddenString(24);
        }

        if (targetConnector.Connectortype == ConnectorType.InputConnector)
        {
            targetProperty = FacadeManager.HiddenString(12);
        }
        else
        {
            targetProperty = FacadeManager.HiddenString(24);
        }

        var connection = AddConnection(sourceConnector.Owner as IShape, targetConnector.Owner as IShape, sourceProperty, targetProperty);
        connection.ConnectionType = ConnectionType.Bezier;
        connection.BezierTension = 2;

        // Propagation starts at the source owner, so the new target and every node after it are
        // notified; the loading flag is passed on to the host.
        RecursivelyPropagateModification(sourceConnector.Owner, loading);

        (connection as RadDiagramConnection).Stroke = new SolidColorBrush(Colors.Silver);
    }

    /// <summary>
    /// Notify the move of the selected object
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGraphDrag(object sender, DragRoutedEventArgs e)
    {
        if (OnMovedObject is not null)
        {
            // SelectedItem is sent as it is and may be null when nothing is selected.
            OnMovedObject(SelectedItem);
        }
    }

    /// <summary>
    /// Notify the zoom change
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGraphZoomChanged(object sender, RadRoutedPropertyChangedEventArgs<double> e)
    {
        // Both listeners must be attached or neither is called. A zoom can move the view, so the
        // current position is sent with the new zoom.
        if (OnZoomChanged != null && OnPanChanged != null)
        {
            OnPanChanged(Position);
            OnZoomChanged(e.NewValue);
        }
    }

    /// <summary>
    /// Notify the pan change
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGraphPan(object sender, PositionChangedRoutedEventArgs e)
    {
        if (OnZoomChanged is not null && OnPanChanged is not null)
        {
            // The host always gets pan and zoom together, as in the zoom handler.
            OnPanChanged(new Point(e.NewPosition.X, e.NewPosition.Y));
            OnZoomChanged(Zoom);
        }
    }

    #endregion
}
