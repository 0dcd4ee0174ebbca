namespace Obdanix.MetaPiping.Core
{
    public class AddValveCommand : BaseCommand
    {
        private Valve m_Valve;
        private int m_Index;

        public override void Redo()
        {
            base.Redo();
            // The base runs first here and last in Undo, so the steps unwind in reverse order.
            ModelHelper.AddElementToModel(conceptionModel, m_Valve, m_Index);
        }

        public override void Undo()
        {
            // Uses the same m_Index as Redo.
            ModelHelper.RemoveElementFromModel(conceptionModel, m_Valve, m_Index);
            base.Undo();
        }

        internal static bool SetupValue()
        {
            return true;
        }

        internal static bool InsertValue()
        {
            return false;
        }
    }
}
