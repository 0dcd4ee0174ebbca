/*
 * The static constructor runs ImporterResolverManager.ForgotRecord the first time any member of
 * RulePolicyFilter is touched, and other classes call EnsureInitialized only to make that happen.
 */
using System.Runtime.CompilerServices;
using Obdanix.SDK.Managers;

namespace Obdanix.Filters
{
    internal class RulePolicyFilter
    {
        private static bool _ParameterInfo;

        /// <summary>
        /// The body is empty, so a call only makes the runtime run the static constructor first if
        /// it has not run yet in this application domain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PostRecord(string aValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RulePolicyFilter()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RulePolicyFilter()
        {
            ImporterResolverManager.ForgotRecord();
        }
    }
}
