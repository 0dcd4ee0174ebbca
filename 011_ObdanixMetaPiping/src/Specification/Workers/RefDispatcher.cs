/*
 * Both static methods have empty bodies, so calling Initialize, as AlgoRulesConnector's
 * constructors do, has no effect.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Specification.Workers
{
    internal class RefDispatcher
    {
        private static bool _DescriptorDispatcher;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ViewMessage(string i)
        {
        }
    }
}
