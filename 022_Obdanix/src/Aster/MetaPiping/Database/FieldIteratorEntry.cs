using System;
using System.Reflection;

using Obdanix.Helper;
using Obdanix.Schemes;

using Obdanix.Aster.MetaPiping.Records;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.MetaPiping.Database
{
    /// <summary>
    /// Turns metadata tokens into runtime handles for this assembly's first module.
    /// </summary>
    internal class FieldIteratorEntry
    {
        /// <summary>
        /// Assumes the assembly's first module is the one that defines the tokens. Multi-module
        /// assemblies with tokens in other modules would resolve the wrong members.
        /// </summary>
        internal static System.ModuleHandle m_StateIdentifier = typeof(FieldIteratorEntry).Assembly.GetModules()[0].ModuleHandle;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // Throws ArgumentOutOfRangeException when the token does not name a type in this
            // module.
            return m_StateIdentifier.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return m_StateIdentifier.GetRuntimeFieldHandleFromMetadataToken(token);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public FieldIteratorEntry()
        {
        }


        internal static bool ListMethod()
        {

            return true;
        }

        internal static bool IncludeMethod()
        {
            return false;
        }

    }


}
