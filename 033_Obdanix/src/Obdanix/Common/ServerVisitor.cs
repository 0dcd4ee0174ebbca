using System.Runtime.CompilerServices;
using Obdanix.Licensing;
using Obdanix.Licensing.Queues;
using Timer = System.Threading.Timer;

namespace Obdanix.Common
{
	internal partial class ServerVisitor
    {
        internal static bool m_ProcVisitor;
        internal static bool m_ConsumerPage;
        private static InitializerConnectionQueue proxyVisitor;
        internal static Timer _ExporterPage;
        internal static Timer visitorPage;
        internal static Timer pagePage;
        /// <summary>
        /// Add and remove bodies are empty, so subscribing to this event stores nothing and
        /// m_FieldPage is never set through it.
        /// </summary>
        internal static event RequestPage RevertField
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static RequestPage m_FieldPage;
        internal static event RequestPage SetMapper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static RequestPage _MapperPage;
        internal static event AlgoPage ReflectMapper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static AlgoPage _ClassPage;
        /// <summary>
        /// Public event with empty accessors: handlers passed to add are dropped, so callers never
        /// get notified through it.
        /// </summary>
        public static event MethodPage IncludeMapper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static MethodPage _ProductPage;
        public static event ConnectionPage FlushMapper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static ConnectionPage interpreterPage;
        public static event PropertyPage RegisterMapper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static PropertyPage valuePage;
        public static event StatusProductPool CalculateMapper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        private static StatusProductPool _ConfigPage;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InstantiateField(string e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DestroyField()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetupField(object e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckField()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CancelField(object e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CompareField()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SelectField(object e)
        {
        }
        /// <summary>
        /// SpecialName marks this for tools as a special member; as shown it returns null rather
        /// than proxyVisitor, so callers must handle null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public static InitializerConnectionQueue SortField()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetField(string e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisableField(byte[] e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InterruptField(byte[] e, string o)
        {
        }
        /// <summary>
        /// Returns null as shown; callers must not assume a non-empty array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ConnectField()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ComputeField(string e)
        {
        }
        internal static bool attributePage;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SearchField(byte[] e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerVisitor()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ServerVisitor()
        {
            Composer.InitConsumer();
            ItemPageLicense.SLV0fFIsptsZtjvFft17();
            // The queue is built before ForgotRecord and PatchRecord run and is the only writer of
            // proxyVisitor shown here.
            ServerVisitor.proxyVisitor = new InitializerConnectionQueue();
            ServerVisitor.ForgotRecord();
            // PatchRecord as shown always returns true, so m_ProcVisitor keeps its default of
            // false either way; the branch only matters if PatchRecord can return false.
            if (!ServerVisitor.PatchRecord())
            {
                ServerVisitor.m_ProcVisitor = false;
            }
            // All three timers start null; code that uses them must check for null before calling
            // Change or Dispose.
            ServerVisitor.m_ConsumerPage = false;
            ServerVisitor._ExporterPage = null;
            ServerVisitor.visitorPage = null;
            ServerVisitor.pagePage = null;
            ServerVisitor.attributePage = false;
        }
        
        /// <summary>
        /// Always returns true as shown; the type initializer ignores its result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ForgotRecord()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PatchRecord()
        {
            return true;
        }
    }
}
