/*
 * Changes a pipe's section, material and long weld settings, and optionally its local X axis. The
 * new state is built on a shallow clone in the constructor and swapped with the model's pipe on
 * Redo and Undo. Base Redo runs before the swap and base Undo after it, so the steps unwind in
 * reverse.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyPipeCommand : BaseCommand
    {
        private Pipe m_OldPipe;
        private Pipe m_NewPipe;

        /// <summary>
        /// Gives aPipe the section and material of the current values.
        /// </summary>
        public ModifyPipeCommand(Model aConceptionModel, Pipe aPipe, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            m_OldPipe = aPipe;
            m_NewPipe = (Pipe)aPipe.ShallowClone();
            // Section and material are only replaced when the current values name one; the helpers
            // get this command and hand back the value to use through out.
            if (aCurrentPipingValues.SpecSection != null)
            {
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aPipe.Section, aPipe, aCurrentPipingValues, out PipeSection section);
                m_NewPipe.Section = section;
            }
            if (aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aPipe, aCurrentPipingValues, out Material material);
                m_NewPipe.Material = material;
            }
            // The long weld type and mismatch are copied whether or not a section or material was
            // given.
            m_NewPipe.LongWeldType = aCurrentPipingValues.LongWeldType;
            m_NewPipe.LongWeldMismatch = aCurrentPipingValues.MKS_LongWeldMismatch;
        }

        /// <summary>
        /// As above, with the local X axis the pipe page gives (021).
        /// </summary>
        public ModifyPipeCommand(Model aConceptionModel, Pipe aPipe, double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues)
            : this(aConceptionModel, aPipe, aCurrentPipingValues)
        {
            // Set after the chained constructor runs, so it replaces the XDir copied from the
            // original pipe.
            m_NewPipe.XDir = new System.Windows.Media.Media3D.Vector3D(aXX, aXY, aXZ);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            ModelHelper.SwapContents<Pipe>(m_OldPipe, m_NewPipe);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            ModelHelper.SwapContents<Pipe>(m_OldPipe, m_NewPipe);
            base.Undo();
        }
    }
}
