/*
 * Builds one anchor per given node, all with the same six stiffnesses, frame, level, layer and
 * label. Redo adds those anchors to the model's restraints and Undo takes them out.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class CreateAnchorCommand : BaseCommand
    {
        /// <summary>
        /// Created once in the constructor, so repeated Redo and Undo add and remove the same
        /// anchor objects.
        /// </summary>
        private List<Anchor> anchors;

        /// <summary>
        /// Anchors with the given stiffnesses. One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateAnchorCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aKx, double aKy, double aKz, double aKrx, double aKry, double aKrz, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            anchors = CreateRestraints<Anchor>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Kx = aKx;
                r.Ky = aKy;
                r.Kz = aKz;
                r.Krx = aKrx;
                r.Kry = aKry;
                r.Krz = aKrz;
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Anchors are added in node order, with no check for a restraint already on the same
            // node.
            foreach (Anchor anchor in anchors)
            {
                conceptionModel.Restraints.Add(anchor);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            foreach (Anchor anchor in anchors)
            {
                conceptionModel.Restraints.Remove(anchor);
            }
        }
    }
}
