using System;
using System.Management;
using System.Windows;
using Obdanix.Aster.Core.Messages;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;


namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
    }
}
