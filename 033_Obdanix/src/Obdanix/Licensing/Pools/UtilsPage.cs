using System.Runtime.CompilerServices;
using Obdanix.Common;

namespace Obdanix.Licensing.Pools
{
	internal class UtilsPage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ConcatMapper(string e, byte[] o)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UtilsPage()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RunRecord()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RemoveRecord()
        {
            return true;
        }
        /// <summary>
        /// Only InitConsumer runs here, unlike the other types, which also call
        /// SLV0fFIsptsZtjvFft17.
        /// </summary>
        static UtilsPage()
        {
            Common.Composer.InitConsumer();
        }
    }
}
