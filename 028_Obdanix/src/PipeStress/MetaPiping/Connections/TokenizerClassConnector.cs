using System.Runtime.CompilerServices;

namespace Obdanix.PipeStress.MetaPiping.Connections
{
	class TokenizerClassConnector
	{
		private static bool itemProduct;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Warmup() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DefineAlgo(string path)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TokenizerClassConnector()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TokenizerClassConnector()
		{
		}
	}
}
