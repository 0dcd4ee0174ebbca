/*
 * Builds one node link from the study ID, external node, node list, friction values and clamp when
 * the command is constructed. Redo adds that instance to the model's Links, and Undo removes it.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class AddNodeLinkCommand : BaseCommand
    {
        private NodeLink m_NodeLink;

        public AddNodeLinkCommand(Model aConceptionModel, int aStudyID, Node aExternalNode, List<Node> aNodeList, double aStaticFriction, double aDynamicFriction, Clamp aClamp)
            : base(aConceptionModel)
        {
            // Built once here, so repeated Redo and Undo cycles add and remove one object rather
            // than a fresh one each time.
            m_NodeLink = new NodeLink(aStudyID, aExternalNode, aNodeList, aStaticFriction,
                                           aDynamicFriction, aClamp);
        }

        public override void Redo()
        {
            conceptionModel.Links.Add(m_NodeLink);
        }

        public override void Undo()
        {
            conceptionModel.Links.Remove(m_NodeLink);
        }

        internal static bool CalculateValue()
        {
            return true;
        }

        internal static bool StopValue()
        {
            return false;
        }
    }
}
