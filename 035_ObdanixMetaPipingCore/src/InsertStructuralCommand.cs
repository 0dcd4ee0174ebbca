namespace Obdanix.MetaPiping.Core
{
    public class InsertStructuralCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says (new node, moved or reduced neighbours) and adds the
        /// element there with AddStructuralCommand; all are children run in order.
        /// </summary>
        public InsertStructuralCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aXX, double aXY, double aXZ, double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddStructuralCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aMass, aThicknessFactor, aCurrentPipingValues, index));
            }
        }

        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool RunValue()
        {
            return true;
        }

        internal static bool RestartValue()
        {
            return false;
        }
    }
}
