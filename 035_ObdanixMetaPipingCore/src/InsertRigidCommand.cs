using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Both overrides only call the base, so this command adds nothing beyond BaseCommand.
    /// </summary>
    public class InsertRigidCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says (new node, moved or reduced neighbours) and adds the
        /// element there with AddRigidCommand; all are children run in order.
        /// </summary>
        public InsertRigidCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aXX, double aXY, double aXZ, double aDiameter, double aMass, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddRigidCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aDiameter, aMass, aCurrentPipingValues, index));
            }
        }

        public override void Redo()
        {
            base.Redo();
        }

        public override void Undo()
        {
            base.Undo();
        }
    }

}
