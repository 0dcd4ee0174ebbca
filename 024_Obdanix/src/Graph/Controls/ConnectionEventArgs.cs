/*
 * Pairs an owner object with a connector type; GraphNode passes it to Graph's connection-deletion
 * call when hiding a shape.
 */
using System;

namespace Obdanix.Graph.Controls
{
    public class ConnectionEventArgs : EventArgs
    {
        readonly object MyOwner;
        readonly ConnectorType Mytype;

        public ConnectionEventArgs(object owner, ConnectorType type)
        {
            MyOwner = owner;
            Mytype = type;
        }

        public object Owner => MyOwner;
        public ConnectorType Connectortype => Mytype;

    }
}
