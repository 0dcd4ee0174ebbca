/*
 * Creating a SupportBaseModel runs Initialize on the resolver's singleton interpreter and does no
 * other setup.
 */
using static System.Net.Mime.MediaTypeNames;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
	public class SupportBaseModel
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SupportBaseModel()
		{
			Obdanix.Resolver.SingletonInterpreter.Initialize();
		}


		/// <summary>
		/// Takes no input and returns constant true; the next helper always returns false.
		/// </summary>
		internal static bool ManageResolver() { return true; }
		internal static bool CancelResolver() { return false; }
	}
}
