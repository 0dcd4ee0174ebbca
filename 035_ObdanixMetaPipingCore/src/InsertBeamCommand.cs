using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Declares no members of its own; any behaviour comes from the base command.
    /// </summary>
    public class InsertBeamCommand : BaseCommand
    {
    }
}
