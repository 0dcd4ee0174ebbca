using System.Runtime.CompilerServices;

#pragma warning disable

namespace Obdanix.MetaPiping.Project.Properties
{
    /// <summary>
    /// Every member has an empty body. EnsureInitialized is called from several constructors and
    /// only forces this type to load.
    /// </summary>
    internal class AdvisorStatusProperty
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnableWrapper(string value)
        {
        }
        private static bool stubSerializer;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdvisorStatusProperty()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static AdvisorStatusProperty()
        {
        }
    }
}
