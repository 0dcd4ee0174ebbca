using System;
using System.Runtime.CompilerServices;

namespace Obdanix.Managers
{
	class GetterProductManager
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.RuntimeTypeHandle GetTypeHandle(int token)
		{
			// Resolves a metadata token against the first module of this assembly. The token must
			// belong to that module.
			return _AttributeProduct.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.RuntimeFieldHandle GetFieldHandle(int token)
		{
			return _AttributeProduct.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GetterProductManager()
		{
		}

		/// <summary>
		/// The module handle is captured once, at type initialisation, and reused by both lookups.
		/// </summary>
		internal static System.ModuleHandle _AttributeProduct = typeof(GetterProductManager).Assembly.GetModules()[0].ModuleHandle;

		internal static bool CompareCreator()
		{
			return true;
		}

		internal static bool AwakeCreator()
		{
			return false;
		}
	}
}
