using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Its child commands do the work, as in BaseCommand.
    /// </summary>
    public class InsertBellowCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says and adds the bellow there with AddBellowCommand.
        /// </summary>
        public InsertBellowCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aXX, double aXY, double aXZ,
                                   BellowType aType, double aSA, double aSL, double aSB, double aST, double aA, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddBellowCommand(aConceptionModel, startNode, endNode, dx, dy, dz, aXX, aXY, aXZ, aType, aSA, aSL, aSB, aST, aA, aCurrentPipingValues, index));
            }
        }
    }
}
