namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Edits a bend by swapping its contents with a prepared copy.
    /// </summary>
    public class ModifyBendCommand : BaseCommand
    {
        private Bend bend;

        private Bend modifiedBend;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            // The swap is its own inverse, so redo and undo make the same call, only ordered
            // differently against the children.
            if (modifiedBend != null)
                ModelHelper.SwapContents<Bend>(bend, modifiedBend);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (modifiedBend != null)
                ModelHelper.SwapContents<Bend>(bend, modifiedBend);
            base.Undo();
        }
    }
}
