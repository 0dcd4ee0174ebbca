using System.Runtime.CompilerServices;
using Obdanix.Common;
using Obdanix.Licensing;

namespace Obdanix.Consumers
{
	internal class TestFieldConsumer
    {
        internal static byte[] m_IdentifierPage;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PopMapper(byte[] e)
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ReadMapper(byte[] e)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] StopMapper(byte[] e)
        {
            return null;
        }
        /// <summary>
        /// Returns null as shown; callers must check before reading Length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] TestMapper(byte[] e)
        {
            return null;
        }
        /// <summary>
        /// Takes no input and returns null as shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ValidateMapper()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TestFieldConsumer()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static TestFieldConsumer()
        {
            Common.Composer.InitConsumer();
            ItemPageLicense.SLV0fFIsptsZtjvFft17();
            m_IdentifierPage = new byte[0];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] CountMapper()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InvokeRecord()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MapRecord()
        {
            return true;
        }
    }
}
