/*
 * Removes one node link from the model's Links list as an undoable step, and Undo adds it back.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveNodeLinkCommand : BaseCommand
    {
        private NodeLink m_NodeLink;

        public RemoveNodeLinkCommand(Model aConceptionModel, NodeLink aNodeLink)
            : base(aConceptionModel)
        {
            m_NodeLink = aNodeLink;
        }

        public override void Redo()
        {
            conceptionModel.Links.Remove(m_NodeLink);
        }

        public override void Undo()
        {
            // Add appends at the end, so the link's earlier position in Links is not kept after an
            // Undo.
            conceptionModel.Links.Add(m_NodeLink);
        }

        internal static bool PushValue()
        {
            return true;
        }

        internal static bool LoginValue()
        {
            return false;
        }
    }
}
