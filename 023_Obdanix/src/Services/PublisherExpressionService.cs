using System.Runtime.CompilerServices;




namespace Obdanix.Services
{
	/// <summary>
	/// Every member here is empty. Calls to Initialize have no effect beyond running the static
	/// constructor.
	/// </summary>
	internal class PublisherExpressionService
	{
		private static bool _CallbackManager;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PostInterpreter(string value)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PublisherExpressionService()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PublisherExpressionService()
		{
		}
	}
}
