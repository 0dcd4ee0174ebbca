using System;
using System.Data.Sql;
using Obdanix.PostProcessing.Pools;
using Obdanix.Managers;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;

using Obdanix.PostProcessing.Instances;

using System.Runtime.CompilerServices;



namespace Obdanix.PostProcessing.Database
{
	/// <summary>
	/// Initialize is an empty static call; calling it forces the static constructor to run first,
	/// and other types call it for that reason.
	/// </summary>
	class PropertyClassEntry
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize(){}
		private static bool attrInterpreter;


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PopReg(String e)
		{}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public PropertyClassEntry()
		{}


		[MethodImpl(MethodImplOptions.NoInlining)]
		static PropertyClassEntry()
		{}


	}
}
