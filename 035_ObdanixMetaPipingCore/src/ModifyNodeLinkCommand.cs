/*
 * Edits an existing node link in place. It builds a replacement with the same study ID and
 * external node but new nodes, friction values and clamp, then exchanges contents between the live
 * link and the replacement.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyNodeLinkCommand : BaseCommand
    {
        private NodeLink m_NodeLink;

        private NodeLink m_NewNodeLink;

        public ModifyNodeLinkCommand(Model aConceptionModel, NodeLink aNodeLink, List<Node> aNodeList, double aStaticFriction, double aDynamicFriction, Clamp aClamp)
            : base(aConceptionModel)
        {
            m_NodeLink = aNodeLink;
            m_NewNodeLink = new NodeLink(m_NodeLink.StudyID, m_NodeLink.ExternalNode,
                                                aNodeList, aStaticFriction, aDynamicFriction, aClamp);
        }

        public override void Redo()
        {
            // Redo and Undo make the identical call: exchanging contents twice restores the
            // original, and m_NodeLink keeps its identity for everything that holds it.
            ModelHelper.SwapContents<NodeLink>(m_NodeLink, m_NewNodeLink);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<NodeLink>(m_NodeLink, m_NewNodeLink);
        }

        internal static bool SelectValue()
        {
            return true;
        }

        internal static bool DestroyValue()
        {
            return false;
        }
    }
}
