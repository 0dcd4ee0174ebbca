/*
 * Builds one node when constructed. On Redo it puts the node in the model's node list, appended or
 * at a given index, then reports its name through ModelHelper.NodeNameAdded. Undo removes the same
 * node object and reports the name through NodeNameRemoved. The node's name and coordinate setting
 * come from the current piping values, which the constructor also advances.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class AddNodeCommand : BaseCommand
    {
        private Node m_node;
        private int m_Position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddNodeCommand(Model aConceptionModel, double aX, double aY, double aZ, string aName, bool aIsModelPoint, CurrentPipingValues aCurrentPipingValues, int aPosition)
            : base(aConceptionModel)
        {
            // Without current piping values no node is built, and Node stays null.
            if (aCurrentPipingValues != null)
            {
                var lNode = new Node(aConceptionModel, aX, aY, aZ, aIsModelPoint, aCurrentPipingValues.Coordinate);
                // Cycles the setting 0, 1, 2, 0: a node built when it is 2 takes 2 and leaves 0
                // for the next node.
                aCurrentPipingValues.Coordinate = (aCurrentPipingValues.Coordinate + 1) % 3;
                if (aName == "")
                {
                    lNode.Name = aCurrentPipingValues.NextNodeName;
                }
                else
                {
                    lNode.Name = aName;
                }

                this.Node = lNode;
            }
            m_Position = aPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // A position of -1 appends; any other value is an index into Nodes.
            if (m_Position == -1)
            {
                conceptionModel.Nodes.Add(this.Node);
            }
            else
            {
                conceptionModel.Nodes.Insert(m_Position, this.Node);
            }

            ModelHelper.NodeNameAdded(conceptionModel, this.Node.Name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            conceptionModel.Nodes.Remove(this.Node);

            ModelHelper.NodeNameRemoved(conceptionModel, this.Node.Name);
        }

        public Node Node
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_node; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { m_node = value; }
        }
    }
}
