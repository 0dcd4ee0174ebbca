/*
 * Removes a lumped mass from the model on Redo. Undo restores it, after pointing it at the node
 * that lies where its node stood when the command was built.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveLumpedMassCommand : BaseCommand
    {
        private LumpedMass lumpedMass;

        private Point3D nodePosition;

        public RemoveLumpedMassCommand(Model aConceptionModel, LumpedMass aLumpedMass)
            : base(aConceptionModel)
        {
            this.lumpedMass = aLumpedMass;
            this.nodePosition = aLumpedMass.Node.Coor;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            this.conceptionModel.LumpedMasses.Remove(this.lumpedMass);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // The search is passed 0.001. A different node found at that point replaces the old
            // reference; with no match, the old node is kept.
            Node node = ModelHelper.FindNode(this.conceptionModel, this.nodePosition.X, this.nodePosition.Y, this.nodePosition.Z, 0.001);
            if (node != null && node != this.lumpedMass.Node)
                this.lumpedMass.Node = node;
            this.conceptionModel.LumpedMasses.Add(this.lumpedMass);
        }
    }
}
