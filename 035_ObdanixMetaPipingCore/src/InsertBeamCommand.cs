using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Its child commands do the work, as in BaseCommand.
    /// </summary>
    public class InsertBeamCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says and adds a beam of the current values there with
        /// AddBeamCommand.
        /// </summary>
        public InsertBeamCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, MassModel aMassModel, double aMass,
                                 double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddBeamCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aMassModel, aMass, aXX, aXY, aXZ, aCurrentPipingValues, index));
            }
        }
    }
}
