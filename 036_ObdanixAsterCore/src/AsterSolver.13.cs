using System;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : MetaPiping.Core.IMechanicalSolution, IDisposable, MetaPiping.Core.IAnchorSolution, MetaPiping.Core.IJointSolution
    {
    }
}
