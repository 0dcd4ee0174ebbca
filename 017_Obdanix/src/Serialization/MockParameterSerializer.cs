using System;

namespace Obdanix.Serialization
{
    using System;

    internal class MockParameterSerializer
    {
        internal static bool ResetProccesor()
        {
            return true;
        }
        internal static bool DefineProccesor()
        {
            return false;
        }
        /// <summary>
        /// Handle of this assembly's first module, fixed when the class is initialized; both token
        /// lookups below resolve only against that module's metadata.
        /// </summary>
        internal static ModuleHandle m_ValWrapper = typeof(MockParameterSerializer).Assembly.GetModules()[0].ModuleHandle;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MockParameterSerializer()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return m_ValWrapper.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return m_ValWrapper.GetRuntimeFieldHandleFromMetadataToken(token);
        }
    }
}
