using System;

namespace Obdanix.Graph.Controls
{
    /// <summary>
    /// Carries the shape whose connector connections are affected, and which side of it, input or
    /// output.
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {
        readonly object MyContainer;
        readonly ConnectorType Mytype;

        public ConnectionEventArgs(object owner, ConnectorType type)
        {
            MyContainer = owner;
            Mytype = type;
        }

        public object Owner => MyContainer;
        public ConnectorType Connectortype => Mytype;

    }
}
