namespace Obdanix.MetaPiping.Core
{
    public class AddStructuralCommand : BaseCommand
    {
        private Structural m_Structural;
        private int m_Index;

        public override void Redo()
        {
            // The base runs first and is undone last, giving a reverse-order unwind.
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, m_Structural, m_Index);
        }

        public override void Undo()
        {
            // Uses the same index as Redo.
            ModelHelper.RemoveElementFromModel(conceptionModel, m_Structural, m_Index);
            base.Undo();
        }

        internal static bool RateValue()
        {
            return true;
        }

        internal static bool InstantiateValue()
        {
            return false;
        }
    }
}
