namespace Obdanix.MetaPiping.Core
{
    public class InsertSpringCommand : BaseCommand
    {
        /// <summary>
        /// Only delegates to the base, in both directions.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
        }

        public override void Undo()
        {
            base.Undo();
        }

        internal static bool CustomizeValue()
        {
            return true;
        }

        internal static bool ConcatValue()
        {
            return false;
        }
    }
}
