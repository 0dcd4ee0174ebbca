using System;
using System.Reflection;
using System.Security.Cryptography;


using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;



namespace Obdanix.PostProcessing.Instances
{
	internal class ReaderPolicyInstance
	{
		internal static bool FlushPredicate()
		{
			return true;
		}

		internal static bool CountPredicate()
		{
			return false;
		}

		/// <summary>
		/// Turns a metadata token into a handle using the first module of this assembly, so a token
		/// only makes sense within that module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.RuntimeTypeHandle GetTypeHandle(int token)
		{
			return _TestsInterpreter.GetRuntimeTypeHandleFromMetadataToken(token);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.RuntimeFieldHandle GetFieldHandle(int token)
		{
			return _TestsInterpreter.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		/// <summary>
		/// Cached once per AppDomain; GetModules()[0] is the manifest module.
		/// </summary>
		internal static System.ModuleHandle _TestsInterpreter = typeof(ReaderPolicyInstance).Assembly.GetModules()[0].ModuleHandle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReaderPolicyInstance()
		{}
	}
}
