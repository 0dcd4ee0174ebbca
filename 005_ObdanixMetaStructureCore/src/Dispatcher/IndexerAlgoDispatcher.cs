using System;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaStructure.Core.Dispatcher
{
  internal class IndexerAlgoDispatcher
  {
        /// <summary>
        /// The handle is captured once, at type initialization, from the first module of this
        /// assembly.
        /// </summary>
        internal static ModuleHandle _ReaderMethod = typeof(IndexerAlgoDispatcher).Assembly.GetModules()[0].ModuleHandle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            // The token must be a type token of that module, or the runtime throws.
            return _ReaderMethod.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle ResolveFieldHandle(int token)
        {
            return _ReaderMethod.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        internal static bool ConnectStruct()
        {
            return true;
        }

        internal static bool PostStruct()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IndexerAlgoDispatcher()
        {
        }
    }
}
