namespace Obdanix.MetaPiping.Core
{
    public class ModifySocketCommand : BaseCommand
    {
        private Socket m_Socket;
        private Socket m_ModifiedSocket;

        public override void Redo()
        {
            base.Redo();
            // The swap is symmetric, so the same call both applies and reverts the change.
            ModelHelper.SwapContents(m_Socket, m_ModifiedSocket);
        }

        public override void Undo()
        {
            // Swaps back before the base undo, mirroring the order in Redo.
            ModelHelper.SwapContents(m_Socket, m_ModifiedSocket);
            base.Undo();
        }

        internal static bool SetValue()
        {
            return true;
        }

        internal static bool ExcludeValue()
        {
            return false;
        }
    }
}
