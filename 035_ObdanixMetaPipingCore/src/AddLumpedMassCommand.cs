/*
 * Wraps a new lumped mass on a node, so that Redo adds it to the model's list and Undo removes
 * that same object.
 */
namespace Obdanix.MetaPiping.Core
{
    public class AddLumpedMassCommand : BaseCommand
    {
        private LumpedMass lumpedMass;

        public AddLumpedMassCommand(Model aConceptionModel, Node aNode, double aMass)
            : base(aConceptionModel)
        {
            lumpedMass = new LumpedMass { Node = aNode, Mass = aMass };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // base.Redo is not called; this command has no children.
            conceptionModel.LumpedMasses.Add(lumpedMass);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            conceptionModel.LumpedMasses.Remove(lumpedMass);
        }
    }
}
