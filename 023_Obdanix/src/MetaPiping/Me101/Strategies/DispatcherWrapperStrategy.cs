using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;

namespace Obdanix.MetaPiping.Me101.Strategies
{
	internal class DispatcherWrapperStrategy
	{

		/// <summary>
		/// Taken from the first module of this assembly when the type initializes. The token
		/// lookups below only resolve tokens that belong to that module.
		/// </summary>
		internal static ModuleHandle _ObserverManager = typeof(DispatcherWrapperStrategy).Assembly.GetModules()[0].ModuleHandle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			return _ObserverManager.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeFieldHandle GetFieldHandle(int token)
		{
			return _ObserverManager.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DispatcherWrapperStrategy()
		{
		}

		internal static bool CallTests()
		{
			return true;
		}

		internal static bool NewTests()
		{
			return false;
		}
	}
}
