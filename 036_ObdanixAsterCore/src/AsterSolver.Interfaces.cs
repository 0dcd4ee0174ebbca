using System;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : Obdanix.MetaPiping.Core.IMechanicalSolution, IDisposable, Obdanix.MetaPiping.Core.IAnchorSolution, Obdanix.MetaPiping.Core.IJointSolution
    {
    }
}
