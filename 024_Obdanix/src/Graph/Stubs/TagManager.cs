namespace Obdanix.Graph.Stubs
{
	using System.Runtime.CompilerServices;
	using System;

	internal class TagManager
	{
        /// <summary>
        /// The handle of the first module of this assembly is resolved once, in the static
        /// constructor.
        /// </summary>
        internal static ModuleHandle m_AdvisorManager;
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return m_AdvisorManager.GetRuntimeTypeHandleFromMetadataToken(token);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return m_AdvisorManager.GetRuntimeFieldHandleFromMetadataToken(token);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TagManager()
		{
		}

        static TagManager()
        {
			m_AdvisorManager = typeof(TagManager).Assembly.GetModules()[0].ModuleHandle;
        }

        internal static bool CompareMethod()
        {
            return true;
        }

        internal static bool AwakeMethod()
        {
            return false;
        }
	}
}
