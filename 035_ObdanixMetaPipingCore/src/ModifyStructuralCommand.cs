namespace Obdanix.MetaPiping.Core
{
    public class ModifyStructuralCommand : BaseCommand
    {
        private Structural m_Structural;
        private Structural m_ModifiedStructural;

        public override void Redo()
        {
            base.Redo();
            // A symmetric swap, so the same call applies and reverts the change.
            ModelHelper.SwapContents(m_Structural, m_ModifiedStructural);
        }

        public override void Undo()
        {
            // Swaps back before the base undo, the reverse of Redo.
            ModelHelper.SwapContents(m_Structural, m_ModifiedStructural);
            base.Undo();
        }

        internal static bool StartValue()
        {
            return true;
        }

        internal static bool ResolveValue()
        {
            return false;
        }
    }
}
