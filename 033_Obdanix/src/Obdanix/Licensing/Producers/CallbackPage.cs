using System.Runtime.CompilerServices;
using Obdanix.Common;
using Obdanix.Licensing;

namespace Obdanix.Licensing.Producers
{
	internal class CallbackPage
    {
        internal static string _TokenPage;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExcludeMapper()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CalcMapper()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AddMapper()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RunMapper(bool e, bool o, bool p, bool q, bool r, bool s)
        {
            return null;
        }
        /// <summary>
        /// Always returns true as shown, whatever string is passed, including null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ManageMapper(string e)
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CallbackPage()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static CallbackPage()
        {
            Common.Composer.InitConsumer();
            ItemPageLicense.SLV0fFIsptsZtjvFft17();
            _TokenPage = "";
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool OrderRecord()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LoginRecord()
        {
            return true;
        }
    }
}
