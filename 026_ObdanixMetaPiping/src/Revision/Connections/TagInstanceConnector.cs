/*
 * Turns metadata tokens into runtime type and field handles, resolved against the first module of
 * the assembly that declares this class.
 */
using System;

namespace Obdanix.MetaPiping.Revision.Connections
{
    class TagInstanceConnector
    {
        /// <summary>
        /// Captured once by the static initializer; both lookups below resolve tokens only within
        /// this module.
        /// </summary>
        internal static System.ModuleHandle _Module = typeof(TagInstanceConnector).Assembly.GetModules()[0].ModuleHandle;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // A token that does not name a type in this module makes the call throw instead of
            // returning an empty handle.
            return _Module.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return _Module.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        internal static bool ResolveThread()
        {
            return true;
        }

        internal static bool CalcThread()
        {
            return false;
        }
    }
}
