/*
 * Adds one child AddNodeCommand per point, each an appended model point with an empty name, so
 * every node is named from NextNodeName and advances the coordinate setting in list order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class AddNodesCommand : BaseCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddNodesCommand(Model aConceptionModel, List<Point3D> aPointList, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            foreach (var point in aPointList)
            {
                AddChild(new AddNodeCommand(aConceptionModel, point.X, point.Y, point.Z, "", true, aCurrentPipingValues, -1));
            }
        }
    }
}
