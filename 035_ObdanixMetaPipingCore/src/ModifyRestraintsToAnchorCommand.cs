/*
 * Replaces a set of restraints with anchors on the same nodes by chaining two child commands:
 * removal of the old restraints, then creation of the anchors. The inherited Undo reverses this,
 * taking the anchors out before the old restraints return.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyRestraintsToAnchorCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyRestraintsToAnchorCommand(Model aConceptionModel, List<Restraint> aRestraintList, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel, double aKx, double aKy, double aKz, double aKrx, double aKry, double aKrz, Layer aLayer, string aLabel)
                  : base(aConceptionModel)
        {
            List<Node> nodeList = new List<Node>();
            // One node is taken per restraint, in list order, so two restraints on one node yield
            // two anchors there.
            foreach (Restraint aRestraint in aRestraintList)
                nodeList.Add(aRestraint.Node);
            this.AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));
            this.AddChild(new CreateAnchorCommand(aConceptionModel, nodeList, aCoordinateSystem, aAttachedElements, aLevel, aKx, aKy, aKz, aKrx, aKry, aKrz, aLayer, aLabel));
        }
    }
}
