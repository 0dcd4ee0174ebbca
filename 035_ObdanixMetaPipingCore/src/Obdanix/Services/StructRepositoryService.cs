using System;
using System.Reflection;

namespace Obdanix.Services
{
    class StructRepositoryService
    {
        internal static bool SearchResolver()
        {
            return true;
        }

        internal static bool DestroyResolver()
        {
            return false;
        }

        /// <summary>
        /// Resolves a metadata token against the first module of this assembly. A token that is not
        /// in that module makes the runtime throw.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle(int token)
        {
            return m_AnnotationAttr.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        internal static System.RuntimeFieldHandle GetFieldHandle(int token)
        {
            return m_AnnotationAttr.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        /// <summary>
        /// Captured once in the static initializer. It assumes the assembly's primary module comes
        /// first in GetModules.
        /// </summary>
        internal static System.ModuleHandle m_AnnotationAttr = typeof(Obdanix.Services.StructRepositoryService).Assembly.GetModules()[0].ModuleHandle;
    }
}
