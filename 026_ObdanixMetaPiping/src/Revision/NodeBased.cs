/*
 * Holds one Node reference through a plain property; it stays null until set.
 */
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Revision
{
    public class NodeBased
    {
        Node m_Node;

        public Node node
        {
            get => m_Node;
            set => m_Node = value;
        }
    }
}
