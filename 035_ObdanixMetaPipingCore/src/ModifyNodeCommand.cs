/*
 * Sets a node's name, mismatch, fillet length, TMax and joint type by swapping contents between
 * the model's node and a shallow clone that holds the new values. Undo just repeats Redo, so the
 * second swap restores the old values.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyNodeCommand : BaseCommand
    {
        private Node m_OldNode;
        private Node m_NewNode;

        public ModifyNodeCommand(Model aConceptionModel, Node aNode, string aName, double aMismatch, double aFilletLength, double aTMax, JointType aJointType)
            : base(aConceptionModel)
        {
            m_OldNode = aNode;
            m_NewNode = (Node)aNode.ShallowClone();
            m_NewNode.Name = aName;
            m_NewNode.Mismatch = aMismatch;
            m_NewNode.FilletLength = aFilletLength;
            m_NewNode.TMax = aTMax;
            m_NewNode.JointType = aJointType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            ModelHelper.SwapContents<Node>(m_OldNode, m_NewNode);

            // After a swap m_NewNode holds the previous values, so the name change is reported as
            // previous name then new name; after the next swap the order reverses.
            if (m_NewNode.Name != m_OldNode.Name)
            {
                ModelHelper.NodeNameChanged(conceptionModel, m_NewNode.Name, m_OldNode.Name);
                ModelHelper.ForceBendNode3Name(m_NewNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            Redo();
        }
    }
}
