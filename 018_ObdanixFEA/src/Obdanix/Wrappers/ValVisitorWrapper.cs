/*
 * Turns metadata tokens into runtime type and field handles, looked up in the first module of the
 * assembly that holds this class.
 */
using System;

namespace Obdanix.Wrappers
{
    class ValVisitorWrapper
    {
        /// <summary>
        /// Taken once during type initialization and shared by both lookups.
        /// </summary>
        internal static ModuleHandle m_MerchantVisitor = typeof(ValVisitorWrapper).Assembly.GetModules()[0].ModuleHandle;
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // The token must be valid for that module; otherwise the runtime call throws.
            return m_MerchantVisitor.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return m_MerchantVisitor.GetRuntimeFieldHandleFromMetadataToken(token);
        }
        internal static bool CalcValue()
        {
            return true;
        }
        internal static bool InterruptValue()
        {
            return false;
        }
    }
}
