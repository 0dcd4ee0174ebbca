namespace Obdanix.MetaPiping.Core
{
    public class AddSocketCommand : BaseCommand
    {
        private Socket m_Socket;
        private int m_Index;

        public override void Redo()
        {
            // The base runs first on redo and last on undo, so the two steps unwind in reverse
            // order.
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, m_Socket, m_Index);
        }

        public override void Undo()
        {
            // Uses the same index as Redo.
            ModelHelper.RemoveElementFromModel(conceptionModel, m_Socket, m_Index);
            base.Undo();
        }

        internal static bool ValidateValue()
        {
            return true;
        }

        internal static bool IncludeValue()
        {
            return false;
        }
    }
}
