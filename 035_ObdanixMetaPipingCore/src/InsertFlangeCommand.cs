
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Defines no Redo or Undo of its own: its child commands do the work, as in BaseCommand.
    /// </summary>
    public class InsertFlangeCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says (new node, moved or reduced neighbours) and adds the
        /// element there with AddFlangeCommand; all are children run in order.
        /// </summary>
        public InsertFlangeCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aXX, double aXY, double aXZ, bool aMassOnEnd, double aMass, double aThicknessFactor, double aFDiameter, double aFThickness, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddFlangeCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aMassOnEnd, aMass, aThicknessFactor, aFDiameter, aFThickness, aCurrentPipingValues, index));
            }
        }
    }
}
