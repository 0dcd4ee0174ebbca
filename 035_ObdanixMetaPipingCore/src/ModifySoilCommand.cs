
/*
 * Edits a soil in place as an undoable step: a clone of the soil is kept when the command is
 * built, Redo copies the edited values onto the same object, and Undo copies the clone back, so
 * references to that soil stay in use.
 */
namespace Obdanix.MetaPiping.Core
{
    public class ModifySoilCommand : BaseCommand
    {
        Soil m_OriginalSoil;
        Soil m_ModifiedSoil;
        Soil m_Soil;

        public ModifySoilCommand(Model aConceptionModel, Soil aSoil, Soil aModifiedSoil)
            : base(aConceptionModel)
        {
            m_Soil = aSoil;
            m_ModifiedSoil = aModifiedSoil;
            // The snapshot is taken here, so build the command before aSoil itself changes, or
            // Undo restores the changed values.
            m_OriginalSoil = (Soil)aSoil.ShallowClone();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            m_Soil.ShallowCopy(m_ModifiedSoil);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            m_Soil.ShallowCopy(m_OriginalSoil);
        }
    }
}
