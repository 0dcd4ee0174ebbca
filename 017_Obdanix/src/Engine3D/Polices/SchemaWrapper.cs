namespace Obdanix.Engine3D.Polices
{
    /// <summary>
    /// Holds no state of its own; its members have empty bodies, and ParamsValueStub calls
    /// EnsureInitialized from both its constructors.
    /// </summary>
    internal class SchemaWrapper
    {
        private static bool m_ExpressionWrapper;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SchemaWrapper()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SchemaWrapper()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SortField(string e)
        {
        }
    }
}
