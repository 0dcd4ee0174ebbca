using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core.Exceptions
{
    class AdapterQueueException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // Resolves metadata tokens against the first module of this assembly only. A token
            // from another module gives a wrong handle or throws.
            return _MockInterpreter.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return _MockInterpreter.GetRuntimeFieldHandleFromMetadataToken(token);
        }
        /// <summary>
        /// Captured once when the type initializes. GetModules()[0] is the manifest module for a
        /// single-module assembly.
        /// </summary>
        internal static System.ModuleHandle _MockInterpreter = typeof(AdapterQueueException).Assembly.GetModules()[0].ModuleHandle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdapterQueueException()
        {

        }
        
        internal static bool DefineRepository()
        {
            return true;
        }

        internal static bool CreateRepository()
        {
            return false;
        }
    }
}    // namespace
