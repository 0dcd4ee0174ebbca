using Microsoft.Win32;


using Obdanix.Helper;
using Obdanix.Aster.MetaPiping.Records;
using Obdanix.Aster.MetaPiping.Database;
using System.Runtime.CompilerServices;


namespace Obdanix.Schemes
{
    /// <summary>
    /// Holds the initialization hooks that the other classes call. Both methods are empty, so
    /// calling them has no effect.
    /// </summary>
    internal class ObjectExporterSchema
    {
        private static bool m_DefinitionIdentifier;

        #region Methods
        /// <summary>
        /// Safe to call any number of times and from any thread, because it does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void EnsureInitialized()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static void ResetAnnotation(string m)
        {
        }
        #endregion
    }
}
