/*
 * Sets a lumped mass's value as an undoable step. The mass at construction time is kept; Redo
 * writes the new mass and Undo writes the kept one back.
 */
namespace Obdanix.MetaPiping.Core
{
    public class ModifyLumpedMassCommand : BaseCommand
    {
        private LumpedMass lumpedMass;

        private double oldMass;

        private double newMass;

        public ModifyLumpedMassCommand(Model aConceptionModel, LumpedMass aLumpedMass, double aMass)
            : base(aConceptionModel)
        {
            lumpedMass = aLumpedMass;
            // Read once here, so Undo restores this value even if the mass changed before Redo
            // ran.
            oldMass = aLumpedMass.Mass;
            newMass = aMass;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            this.lumpedMass.Mass = this.newMass;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            this.lumpedMass.Mass = this.oldMass;
        }
    }
}
