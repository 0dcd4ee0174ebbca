namespace Obdanix.Graph.Messages
{
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using System.Windows.Threading;


    /// <summary>
    /// All members here are empty. Calling Initialize only forces the type to load and its static
    /// constructor to run.
    /// </summary>
    internal class AlgoObjectMessage
    {
        private static bool _ValManager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PostInterpreter(string title)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AlgoObjectMessage()
		{
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AlgoObjectMessage()
        {
        }
	}
}
