using MetaPiping.Annotations;
using MetaPiping.Collections;
using System;
using System.Collections;

namespace MetaPiping.Mappers
{
    /// <summary>
    /// Licence details: floating flag, licence server, expiry date and days, hardware identifier,
    /// run counts and timers. None of the properties or accessors shown read or write the private
    /// fields.
    /// </summary>
    class ObserverParamsMapper
    {
        private DateTime templateToken;
        private bool m_CandidateToken;
        private bool _BroadcasterToken;
        private int m_ParameterToken;
        private int _DatabaseToken;
        private int m_RegistryToken;
        private int m_ProducerToken;
        private int _ReaderToken;
        private bool paramsToken;
        private bool _InfoToken;
        private int consumerToken;
        private bool invocationToken;
        private int _AdapterToken;
        private int m_SystemToken;
        private int decoratorToken;
        private bool _RequestToken;
        private bool m_ProxyToken;
        private bool m_SchemaToken;
        private string m_HelperToken;
        private SortedList _ContainerToken;
        private LegendTableStyle _PolicyToken;
        private LegendTableStyle m_DefinitionToken;
        private LegendTableStyle processToken;
        private InitializationResult stateToken;
        private bool productToken;
        private string _ImporterToken;
        private bool _InitializerToken;
        private string m_IndexerToken;
        private bool clientToken;
        private bool _TokenizerToken;
        private bool parserToken;
        private bool comparatorToken;
        private bool iteratorToken;
        private bool eventToken;
        private bool _ServiceToken;
        internal bool m_PublisherToken;
        internal LegendTableStyle _InstanceToken;

        /// <summary>
        /// The three constructors ignore their arguments and leave every field at its default:
        /// false, 0, null or DateTime.MinValue.
        /// </summary>
        internal ObserverParamsMapper()
        {
        }

        /// <summary>
        /// The byte array is neither read nor stored.
        /// </summary>
        internal ObserverParamsMapper(byte[] e)
        {
        }

        /// <summary>
        /// The string is neither read nor stored.
        /// </summary>
        internal ObserverParamsMapper(string e)
        {
        }

        public bool SetupToken()
        {
            return true;
        }

        public void OrderToken(bool e)
        {
        }

        public string NewToken()
        {
            return null;
        }

        public void ResetToken(string e)
        {
        }

        /// <summary>
        /// This getter and the other LegendTableStyle getters always return null.
        /// </summary>
        public LegendTableStyle InsertToken()
        {
            return null;
        }

        public void LoginToken(LegendTableStyle e)
        {
        }

        public LegendTableStyle FillFacade()
        {
            return null;
        }

        public void ReflectFacade(LegendTableStyle e)
        {
        }

        public LegendTableStyle AddFacade()
        {
            return null;
        }

        public void PrepareFacade(LegendTableStyle e)
        {
        }

        /// <summary>
        /// Always returns the first source, Inbuilt.
        /// </summary>
        public InitializationResult GetFacade()
        {
            return default;
        }

        public void RestartFacade(InitializationResult e)
        {
        }

        public bool PostFacade()
        {
            return true;
        }

        public void SelectFacade(bool e)
        {
        }

        /// <summary>
        /// Always reads as true, and assignments are discarded.
        /// </summary>
        public bool FloatingLicense
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reads as null, so callers need a null check before using the server name.
        /// </summary>
        public string LicenseServer
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reads as default(DateTime), that is DateTime.MinValue, and the setter keeps
        /// nothing.
        /// </summary>
        public DateTime ExpirationDate
        {
            get
            {
                return default(DateTime);
            }
            set
            {
            }
        }

        public bool CustomizeFacade()
        {
            return true;
        }

        public void CloneFacade(bool e)
        {
        }

        public bool ComputeFacade()
        {
            return true;
        }

        public void ExcludeFacade(bool e)
        {
        }

        /// <summary>
        /// Always reads as 0, whatever value was set.
        /// </summary>
        public int ExpirationDays
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int ForgotFacade()
        {
            return 0;
        }

        public void InvokeFacade(int e)
        {
        }

        /// <summary>
        /// The run count always reads as 0, and set values are discarded.
        /// </summary>
        public int Executions
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int InterruptFacade()
        {
            return 0;
        }

        public void CalculateFacade(int e)
        {
        }

        public bool VerifyFacade()
        {
            return true;
        }

        public void IncludeFacade(bool e)
        {
        }

        public bool CancelFacade()
        {
            return true;
        }

        public void CompareFacade(bool e)
        {
        }

        /// <summary>
        /// Always 0, and the setter ignores its value.
        /// </summary>
        public int Runtime
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public bool EnableFacade()
        {
            return true;
        }

        public void DisableFacade(bool e)
        {
        }

        /// <summary>
        /// Always 0, and the setter ignores its value.
        /// </summary>
        public int GlobalTime
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int QueryFacade()
        {
            return 0;
        }

        public void VisitFacade(int e)
        {
        }

        /// <summary>
        /// Always 0, and the setter ignores its value.
        /// </summary>
        public int Instances
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public bool ChangeFacade()
        {
            return true;
        }

        public void CreateFacade(bool e)
        {
        }

        public bool DestroyFacade()
        {
            return true;
        }

        public void LogoutFacade(bool e)
        {
        }

        public string InstantiateFacade()
        {
            return null;
        }

        public void DeleteFacade(string e)
        {
        }

        public bool RunFacade()
        {
            return true;
        }

        public void PrintFacade(bool e)
        {
        }

        /// <summary>
        /// Always reads as null, so comparing it with a computed identifier needs a null check.
        /// </summary>
        public string HardwareID
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always returns null, not an empty SortedList.
        /// </summary>
        public SortedList SetupFacade()
        {
            return null;
        }

        public void OrderFacade(SortedList e)
        {
        }

        public bool NewFacade()
        {
            return true;
        }

        public void ResetFacade(bool e)
        {
        }

        public bool InsertFacade()
        {
            return true;
        }

        public void LoginFacade(bool e)
        {
        }

        public bool FillComposer()
        {
            return true;
        }

        public void ReflectComposer(bool e)
        {
        }

        public bool AddComposer()
        {
            return true;
        }

        public void PrepareComposer(bool e)
        {
        }

        public bool GetComposer()
        {
            return true;
        }

        public void RestartComposer(bool e)
        {
        }

        public bool PostComposer()
        {
            return true;
        }

        public void SelectComposer(bool e)
        {
        }

        public bool SearchComposer()
        {
            return true;
        }

        public void AwakeComposer(bool e)
        {
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int WriteComposer()
        {
            return 0;
        }

        public void TestComposer(int e)
        {
        }

        /// <summary>
        /// This and ListMapping always return true.
        /// </summary>
        internal static bool MapMapping()
            {
              return true;
            }

            internal static bool ListMapping()
            {
              return true;
            }


        /// <summary>
        /// Runs ConfigurationParamsMapper.PrintMapper once, before the first constructor or static
        /// member runs.
        /// </summary>
        static ObserverParamsMapper()
        {
            ConfigurationParamsMapper.PrintMapper();
        }
    }
}
