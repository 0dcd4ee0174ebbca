namespace Obdanix.MetaPiping.Core
{
    public class InsertSpringCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says (new node, moved or reduced neighbours) and adds the
        /// element there with AddSpringCommand; all are children run in order.
        /// </summary>
        public InsertSpringCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aXX, double aXY, double aXZ, double aKx, double aKy, double aKz, double aKrx, double aKry, double aKrz, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddSpringCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aKx, aKy, aKz, aKrx, aKry, aKrz, aCurrentPipingValues, index));
            }
        }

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
