namespace Obdanix.MetaPiping.Core
{
    public class InsertValveCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says (new node, moved or reduced neighbours) and adds the
        /// element there with AddValveCommand; all are children run in order.
        /// </summary>
        public InsertValveCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aXX, double aXY, double aXZ, int aType, double aBX, double aBY, double aBZ, bool aFluid, double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddValveCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aType, aBX, aBY, aBZ, aFluid, aMass, aThicknessFactor, aCurrentPipingValues, index));
            }
        }

        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool TestValue()
        {
            return true;
        }

        internal static bool EnableValue()
        {
            return false;
        }
    }
}
