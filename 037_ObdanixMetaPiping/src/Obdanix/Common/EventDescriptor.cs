using System;
using System.Runtime.CompilerServices;

#pragma warning disable

namespace Obdanix.Common
{
    /// <summary>
    /// Turns metadata tokens into runtime handles against the first module of this assembly.
    /// </summary>
    internal class EventDescriptor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // The token must belong to that module. A token from any other module resolves to the
            // wrong member or throws.
            return MetadataToken.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return MetadataToken.GetRuntimeFieldHandleFromMetadataToken(token);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventDescriptor()
        {
        }
        /// <summary>
        /// This is a static field initializer, so it runs before any static method of this class is
        /// first used.
        /// </summary>
        internal static ModuleHandle MetadataToken = typeof(EventDescriptor).Assembly.GetModules()[0].ModuleHandle;
        internal static bool PostError()
        {
            return true;
        }
        internal static bool AssetError()
        {
            return false;
        }
    }
}
