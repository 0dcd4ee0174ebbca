
/*
 * Places a stiffness matrix element at an existing node as a composite command.
 * ElementCommandHelper.PrepareElementInsertion does the preparation for the chosen insert mode and
 * yields the start and end nodes, the offsets and the list index. An AddMatrixCommand built from
 * those values becomes a child. Redo and Undo only defer to the base class.
 */
namespace Obdanix.MetaPiping.Core
{
    public class InsertMatrixCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says and adds the matrix element there with
        /// AddMatrixCommand; all are children run in order.
        /// </summary>
        public InsertMatrixCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode,
                                   double aXX, double aXY, double aXZ, double aZX, double aZY, double aZZ,
                                   double aK11, double aK21, double aK22, double aK31, double aK32, double aK33, double aK41, double aK42, double aK43, double aK44, double aK51, double aK52, double aK53, double aK54, double aK55, double aK61, double aK62, double aK63, double aK64, double aK65, double aK66,
                                   double aDiameter, MassModel aMassModel, double aMass, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            // When the helper returns false, no AddMatrixCommand is added, and the command holds
            // only what the helper itself attached to it.
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                // The helper's index is passed on, so the element goes to the position that was
                // prepared for it.
                AddChild(new AddMatrixCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aZX, aZY, aZZ,
                                              aK11, aK21, aK22, aK31, aK32, aK33, aK41, aK42, aK43, aK44, aK51, aK52, aK53, aK54, aK55, aK61, aK62, aK63, aK64, aK65, aK66,
                                              aDiameter, aMassModel, aMass, aCurrentPipingValues, index));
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
