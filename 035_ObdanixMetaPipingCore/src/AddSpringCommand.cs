namespace Obdanix.MetaPiping.Core
{
    public class AddSpringCommand : BaseCommand
    {
        public Spring spring;
        private int m_Index;

        public override void Redo()
        {
            base.Redo();
            // The base runs first here and last in Undo, so the steps unwind in reverse order.
            ModelHelper.AddElementToModel(conceptionModel, spring, m_Index);
        }

        public override void Undo()
        {
            // Uses the same m_Index as Redo.
            ModelHelper.RemoveElementFromModel(conceptionModel, spring, m_Index);
            base.Undo();
        }

        internal static bool CloneValue()
        {
            return true;
        }

        internal static bool PrintValue()
        {
            return false;
        }
    }
}
