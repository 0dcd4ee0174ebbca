/*
 * Provides empty entry points, EnsureInitialized and CustomizeDecorator, that other types call
 * from their constructors. The first call to either static method runs the explicit static
 * constructor first, so callers get one-time type initialization before they continue.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Conception.Configurations
{
    class ValDatabaseConfig
    {
        static bool m_PoolStub;

        #region Public Methods   

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CustomizeDecorator(string text)
        {
        }

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValDatabaseConfig()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ValDatabaseConfig()
        {
        }

        #endregion
    }
}
