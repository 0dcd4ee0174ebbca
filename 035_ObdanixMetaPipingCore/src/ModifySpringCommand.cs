namespace Obdanix.MetaPiping.Core
{
    public class ModifySpringCommand : BaseCommand
    {
        private Spring m_Spring;
        private Spring m_ModifiedSpring;

        public override void Redo()
        {
            base.Redo();
            // The swap is symmetric, so applying it twice restores the spring.
            ModelHelper.SwapContents(m_Spring, m_ModifiedSpring);
        }

        public override void Undo()
        {
            // Reverts the swap before the base undo, the reverse of Redo.
            ModelHelper.SwapContents(m_Spring, m_ModifiedSpring);
            base.Undo();
        }

        internal static bool CheckValue()
        {
            return true;
        }

        internal static bool ReadValue()
        {
            return false;
        }
    }
}
