/*
 * Renames one node in place and keeps both names so Undo can restore the old one.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyNodeNameCommand : BaseCommand
    {
        private Node m_Node;
        private string m_OldName;
        private string m_NewName;

        public ModifyNodeNameCommand(Model aConceptionModel, Node aNode, string aNewName)
            : base(aConceptionModel)
        {
            m_Node = aNode;
            m_OldName = aNode.Name;
            m_NewName = aNewName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            m_Node.Name = m_NewName;

            // An unchanged name skips the notification; otherwise ModelHelper gets the name the
            // node had and the name it takes, and Undo passes them in the opposite order.
            if (m_NewName != m_OldName)
            {
                ModelHelper.NodeNameChanged(conceptionModel, m_OldName, m_NewName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            m_Node.Name = m_OldName;

            if (m_NewName != m_OldName)
            {
                ModelHelper.NodeNameChanged(conceptionModel, m_NewName, m_OldName);
            }
        }
    }
}
