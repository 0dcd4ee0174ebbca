/*
 * Resolves runtime type and field handles from metadata tokens against the first module of its own
 * assembly. That module handle is captured once in a static field when the type is initialized.
 * Two static helpers return constant true and false.
 */
using System;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Specification.Stubs
{
    internal class ConfigurationMessageStub
    {
        internal static ModuleHandle accountDispatcher = typeof(ConfigurationMessageStub).Assembly.GetModules()[0].ModuleHandle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // A token that does not belong to that module makes the runtime throw instead of
            // returning a handle.
            return accountDispatcher.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return accountDispatcher.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        internal static bool SetInterceptor()
        {
            return true;
        }

        internal static bool ExcludeInterceptor()
        {
            return false;
        }
    }
}
