/*
 * Holds static state for rules: a mapper, delegate-typed fields, flags, three timers and seven
 * events. The events' add and remove accessors are empty, so subscriptions are discarded and no
 * handler is ever stored. The observer and producer methods either have empty bodies or return
 * null, whatever their arguments. Only the static constructor does work: it calls two external
 * routines, builds an ObserverParamsMapper and resets the flags and timers.
 */
using Obdanix.Definitions;
using System.Threading;
using Obdanix.Services;
using MetaPiping.Mappers;
using System.Windows;
using System.Reflection;

namespace Obdanix.Common
{
    internal partial class RulesToken
    {
        #region Declarations   
        /// <summary>
        /// Built once by the static constructor, yet IncludeComposer returns null rather than this
        /// instance.
        /// </summary>
        private static ObserverParamsMapper _ThreadToken;
        private static ValToken _InterceptorToken;
        internal static bool m_RuleToken;
        internal static bool _SingletonToken;
        /// <summary>
        /// All three timers stay null after type initialization; m_RegToken is never assigned
        /// because LogoutMapping returns true.
        /// </summary>
        internal static Timer _ObjectToken;
        internal static Timer m_RegToken;
        internal static Timer mappingToken;
        [Obfuscation(ApplyToMembers = false)]
        internal static event ValToken CountComposer
        {
            // The handler is dropped, so remove has nothing to undo; the other six events behave
            // the same way.
            add { }
            remove { }
        }
        [Obfuscation(ApplyToMembers = false)]
        internal static event ValToken AssetComposer
        {
            add { }
            remove { }
        }
        [Obfuscation(ApplyToMembers = false)]
        internal static event ParamToken VisitComposer
        {
            add { }
            remove { }
        }
        [Obfuscation(ApplyToMembers = false)]
        public static event DescriptorToken ChangeComposer
        {
            add { }
            remove { }
        }
        [Obfuscation(ApplyToMembers = false)]
        public static event AttrFacadeService LogoutComposer
        {
            add { }
            remove { }
        }
        [Obfuscation(ApplyToMembers = false)]
        public static event PrinterToken ConnectComposer
        {
            add { }
            remove { }
        }
        [Obfuscation(ApplyToMembers = false)]
        public static event MockToken PopComposer
        {
            add { }
            remove { }
        }
        /// <summary>
        /// These fields match the event delegate types, but the empty accessors never write to
        /// them, so they keep their default null.
        /// </summary>
        private static ValToken predicateToken;
        private static ParamToken m_ExporterToken;
        private static DescriptorToken m_GetterToken;
        private static AttrFacadeService _ModelToken;
        private static PrinterToken m_PropertyToken;
        private static MockToken m_ConfigurationToken;
        #endregion

        #region Observer Methods  
        /// <summary>
        /// Set to false, its default, as the last step of the static constructor.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        internal static bool observerToken;



        /// <summary>
        /// The body is empty, so ruleIds is ignored; the other observer methods below are empty
        /// too.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        internal static void ExcludeComposer(string ruleIds)
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static void RateComposer()
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static void MoveComposer(object e)
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static void CalcComposer()
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static void ForgotComposer(object e)
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static void InvokeComposer()
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static void StartComposer(object e)
        {
        }

        #endregion

        #region Producer Methods
        /// <summary>
        /// Returns null rather than the _ThreadToken instance created at type initialization.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        public static ObserverParamsMapper IncludeComposer()
        {
            return null;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static void RegisterComposer(string ruleIds)
        {
        }

        /// <summary>
        /// The data and ruleIds arguments of the producer methods are never read, so null or empty
        /// input makes no difference.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        public static void CheckComposer(byte[] data)
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        public static void InterruptComposer(byte[] data, string token)
        {
        }

        /// <summary>
        /// Always returns null, never an empty array.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        public static byte[] CalculateComposer()
        {
            return null;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static void RemoveComposer(string ruleIds)
        {
        }

        [Obfuscation(ApplyToMembers = false)]
        public static void VerifyComposer(byte[] data)
        {
        }
        #endregion

        #region Singleton Methods
        /// <summary>
        /// Returns true unconditionally; the static constructor relies on this value.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        internal static bool ResolveMapping()
        {
            bool requestFound = true;
            return requestFound;
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static bool LogoutMapping()
        {
            bool decodedResponseFound = true;
            return decodedResponseFound;
        }
        #endregion
        /// <summary>
        /// Runs once before first use. The two external calls come first, so they run while
        /// _ThreadToken is still null.
        /// </summary>
        static RulesToken()
        {
            ConfigurationParamsMapper.PrintMapper();
            TestsFacadeService.SLV0fFIsptsZtjvFft17();
            _ThreadToken = new ObserverParamsMapper();
            m_RuleToken = false;
            _SingletonToken = false;
            _ObjectToken = null;
            // LogoutMapping returns true, so this assignment is skipped and m_RegToken keeps its
            // default null.
            if (!LogoutMapping())
                m_RegToken = null;
            mappingToken = null;
            observerToken = false;
        }
    }

}
