using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Swaps the whole pipe contents, so Redo and Undo perform the same swap, in reverse order
    /// relative to the base children.
    /// </summary>
    public class ModifyPipeCommand : BaseCommand
    {
        private Pipe m_OldPipe;
        private Pipe m_NewPipe;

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
