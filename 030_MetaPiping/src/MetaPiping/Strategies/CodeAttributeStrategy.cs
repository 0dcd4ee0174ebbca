using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Obdanix;
using Obdanix.Definitions;
using Obdanix.Pages;
using Obdanix.SDK;
using Obdanix.Workers;

namespace MetaPiping.Strategies;

[DesignTimeVisible(false)]
internal partial class CodeAttributeStrategy : LicenseProvider
{
    internal class RecordRule
    {
        internal static string bridgeRule;

        internal static string m_UtilsRule;

        internal static string _AttributeRule;

        internal static string _AuthenticationRule;

        internal static string policyRule;

        internal static string m_ProducerRule;

        internal static string iteratorRule;

        internal static string _ConnectionRule;

        internal static string filterRule;

        internal static string m_RequestRule;

        internal static string exceptionRule;

        internal static string errorRule;

        internal static string m_DicRule;

        internal static string valRule;

        internal static string m_WriterRule;

        internal static string _ProxyRule;

        internal static string configurationRule;

        internal static string m_InterceptorRule;

        internal static string configRule;

        internal static string eventRule;

        internal static string m_FactoryRule;

        internal static string m_ValueRule;

        internal static string serviceRule;

        internal static string _ClientRule;

        internal static string m_RepositoryRule;

        internal static string m_QueueRule;

        internal static string _HelperRule;

        internal static string _InitializerRule;

        internal static string exporterRule;

        internal static string productRule;

        internal static string composerRule;

        internal static string specificationRule;

        internal static string m_TestsRule;

        internal static string reponseRule;

        internal static string _ComparatorRule;

        internal static string _CandidateRule;

        internal static string baseRule;

        internal static string templateRule;

        internal static string m_CallbackRule;

        internal static string _PrinterRule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RecordRule()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RecordRule()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
            bridgeRule = "";
            m_UtilsRule = "";
            _AttributeRule = "";
            _AuthenticationRule = "";
            policyRule = "";
            m_ProducerRule = "";
            iteratorRule = "";
            _ConnectionRule = "";
            filterRule = "";
            m_RequestRule = "";
            exceptionRule = "";
            errorRule = "";
            m_DicRule = "";
            valRule = "";
            m_WriterRule = "";
            _ProxyRule = "";
            configurationRule = "";
            m_InterceptorRule = "";
            configRule = "";
            eventRule = "";
            m_FactoryRule = "";
            m_ValueRule = "";
            serviceRule = "";
            _ClientRule = "";
            m_RepositoryRule = "";
            m_QueueRule = "";
            _HelperRule = "";
            _InitializerRule = "";
            exporterRule = "";
            productRule = "";
            composerRule = "";
            specificationRule = "";
            m_TestsRule = "";
            reponseRule = "";
            _ComparatorRule = "";
            _CandidateRule = "";
            baseRule = "";
            templateRule = "";
            m_CallbackRule = "";
            _PrinterRule = "";
        }
    }

    internal class RoleRule
    {
        internal DateTime m_GlobalRule;

        internal DateTime collectionRule;

        internal DateTime _CodeRule;

        internal int m_MessageRule;

        internal int _DefinitionRule;

        internal int _RefRule;

        internal ulong _InvocationRule;

        internal int m_FacadeRule;

        internal string m_ListenerRule;

        internal bool strategyRule;

        internal string _ConsumerRule;

        internal string decoratorRule;

        private string m_StatusRule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RoleRule()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool PrintTokenizer(string _Token, byte[] _BroadcasterTokenizer, byte[] _ParserTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool PublishTokenizer(string merchantTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int ChangeTokenizer(string m_ParamsTokenizer)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ulong ResolveTokenizer(string _IndexerTokenizer)
        {
            return 0uL;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DateTime ValidateTokenizer(string _TaskTokenizer)
        {
            return default(DateTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ResetTokenizer(byte[] m_ContainerTokenizer, byte[] m_AttrTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeTokenizer(string _PoolTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadTokenizer(object _AlgoTokenizer)
        {
        }

        static RoleRule()
        {
            Template.MoveClass();
        }
    }

    internal class RulesBridgeAnnotation
    {
        internal string m_RegRule;

        internal ArrayList _FieldRule;

        internal bool _BroadcasterRule;

        internal bool m_PrototypeRule;

        internal bool creatorRule;

        internal bool paramRule;

        internal bool _ParserRule;

        internal string _ParamsRule;

        internal string m_IndexerRule;

        internal bool taskRule;

        internal bool containerRule;

        internal bool attrRule;

        internal bool m_PoolRule;

        internal bool m_AlgoRule;

        internal bool m_TagRule;

        internal bool m_SerializerRule;

        internal bool _CustomerRule;

        internal bool _ExpressionRule;

        internal string _WorkerRule;

        internal bool registryRule;

        internal bool pageRule;

        internal bool m_MappingRule;

        internal string advisorRule;

        internal bool m_InfoRule;

        internal int _WatcherRule;

        internal string dispatcherRule;

        internal int _SchemaRule;

        internal int m_ObjectRule;

        internal bool stateRule;

        internal bool methodRule;

        internal int modelRule;

        internal bool predicateRule;

        internal DateTime _MerchantRule;

        internal bool wrapperRule;

        internal int m_ReaderRule;

        internal bool _TokenRule;

        internal int identifierRule;

        internal bool m_MockRule;

        internal int _SetterRule;

        internal bool _AccountRule;

        internal int _AnnotationRule;

        internal bool serverRule;

        internal bool _ObserverRule;

        internal bool adapterRule;

        internal bool _GetterRule;

        internal bool m_SystemRule;

        internal bool m_StructRule;

        internal bool m_ManagerRule;

        internal bool _ItemRule;

        internal bool _RulesRule;

        internal bool _MapperRule;

        internal bool _PublisherRule;

        internal bool m_ProccesorRule;

        internal bool issuerRule;

        internal bool m_InstanceRule;

        internal bool parameterRule;

        internal bool _ContextRule;

        internal bool threadRule;

        internal string _DescriptorRule;

        internal string m_ProcessRule;

        internal string _DatabaseRule;

        internal string resolverRule;

        internal string m_VisitorRule;

        internal string _ImporterRule;

        internal string procRule;

        internal string _ClassTokenizer;

        internal string m_RuleTokenizer;

        internal string tokenizerTokenizer;

        internal string m_SingletonTokenizer;

        internal bool _PropertyTokenizer;

        internal int _InterpreterTokenizer;

        internal string stubTokenizer;

        internal string _RecordTokenizer;

        internal Hashtable _BridgeTokenizer;

        internal static CodeAttributeStrategy.ContextAuthenticationTemplate _UtilsTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RulesBridgeAnnotation()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CallTokenizer(byte[] _ExpressionTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] CompareTokenizer(ref int _WorkerTokenizer, byte[] registryTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CloneTokenizer(byte[] pageTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool DefineTokenizer(byte[] _MappingTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool RunTokenizer(string advisorTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int FlushTokenizer(string _InfoTokenizer)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string RegisterTokenizer(string _WatcherTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DateTime SearchTokenizer(string dispatcherTokenizer)
        {
            return default(DateTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RulesBridgeAnnotation()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InstantiateTokenizer()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetTokenizer()
        {
            return true;
        }
    }

    internal class ProducerBridgeMapping
    {
        private object m_AttributeTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProducerBridgeMapping(string _SchemaTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] CalculateTokenizer(byte[] objectTokenizer)
        {
            return null;
        }

        static ProducerBridgeMapping()
        {
            Template.MoveClass();
        }
    }

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("wsdl", "2.0.50727.42")]
    [WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
    internal class StrategyProducerMapper : SoapHttpClientProtocol
    {
        private SendOrPostCallback _AuthenticationTokenizer;

        private BaseRecordComp policyTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyProducerMapper(string _StateTokenizer)
        {
        }

        public event BaseRecordComp AssetTokenizer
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        [return: XmlElement(DataType = "base64Binary")]
        [SoapDocumentMethod("http://tempuri.org/Activate", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped, RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IAsyncResult NewTokenizer(byte[] _ModelTokenizer, AsyncCallback m_PredicateTokenizer, object _MerchantTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] SelectTokenizer(IAsyncResult _WrapperTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CustomizeTokenizer(byte[] m_ReaderTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InvokeTokenizer(byte[] _TokenTokenizer, object userStateTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushTokenizer(object arg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyTokenizer(object userStateTokenizer)
        {
        }

        static StrategyProducerMapper()
        {
            Template.MoveClass();
        }
    }

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("wsdl", "2.0.50727.42")]
    internal class ProducerTokenizer : AsyncCompletedEventArgs
    {
        private object[] _IteratorTokenizer;

        public byte[] Result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        static ProducerTokenizer()
        {
            Template.MoveClass();
        }
    }

    private class ConnectionTokenizer
    {
        internal static System.Threading.Timer m_FilterTokenizer;

        private static bool requestTokenizer;

        private static object exceptionTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RateTokenizer(object _ConnectionTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectionTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ConnectionTokenizer()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
            requestTokenizer = false;
            exceptionTokenizer = new object();
        }
    }

    internal class IteratorBridgeMapping
    {
        internal static CodeAttributeStrategy.IteratorBridgeMapping _ErrorTokenizer;

        internal System.Threading.Timer dicTokenizer;

        private ulong m_ValTokenizer;

        private byte[] m_WriterTokenizer;

        private int proxyTokenizer;

        private string _ConfigurationTokenizer;

        private DateTime _InterceptorTokenizer;

        private Guid configTokenizer;

        private int _EventTokenizer;

        private CodeAttributeStrategy.RulesBridgeAnnotation _FactoryTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FindTokenizer(CodeAttributeStrategy.RulesBridgeAnnotation _ClientTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IteratorBridgeMapping(ulong m_RepositoryTokenizer, byte[] m_QueueTokenizer, Guid _HelperTokenizer, int _InitializerTokenizer, string exporterTokenizer, int productTokenizer, CodeAttributeStrategy.RulesBridgeAnnotation composerTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConnectTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MoveTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoginTokenizer(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IteratorBridgeMapping()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
        }
    }

    internal class PoolStubQueue
    {
        private static Dictionary<string, CodeAttributeStrategy.PoolStubQueue> m_ValueTokenizer;

        internal System.Threading.Timer serviceTokenizer;

        private ulong _ClientTokenizer;

        private byte[] m_RepositoryTokenizer;

        private int _QueueTokenizer;

        private string m_HelperTokenizer;

        private DateTime _InitializerTokenizer;

        private Guid exporterTokenizer;

        private int productTokenizer;

        private IPayloadTransform composerTokenizer;

        private CodeAttributeStrategy.RulesBridgeAnnotation _SpecificationTokenizer;

        private ChannelFactory<IPayloadTransform> testsTokenizer;

        internal NetTcpBinding _ReponseTokenizer;

        internal NetworkCredential m_ComparatorTokenizer;

        internal string _CandidateTokenizer;

        internal string baseTokenizer;

        private bool _TemplateTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FillTokenizer(CodeAttributeStrategy.RulesBridgeAnnotation m_CallbackTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void QueryTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ViewTokenizer(string _PrinterTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReflectTokenizer()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ManageTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ForgotTokenizer(string _IndexerTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DeleteTokenizer(string _PoolTokenizer, CodeAttributeStrategy.PoolStubQueue _AlgoTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PoolStubQueue(ulong m_TagTokenizer, byte[] _SerializerTokenizer, Guid _CustomerTokenizer, int _ExpressionTokenizer, string _WorkerTokenizer, int registryTokenizer, CodeAttributeStrategy.RulesBridgeAnnotation pageTokenizer, IPayloadTransform _MappingTokenizer, ChannelFactory<IPayloadTransform> advisorTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CountTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void StopTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RevertTokenizer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSingleton(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void VisitSingleton(object state, string _RegRule)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EnableSingleton(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PoolStubQueue()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
            m_ValueTokenizer = new Dictionary<string, CodeAttributeStrategy.PoolStubQueue>();
        }
    }

    private class RegistryUtilsCollection
    {
        internal int m_CallbackTokenizer;

        internal int m_PrinterTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegistryUtilsCollection()
        {
        }

        static RegistryUtilsCollection()
        {
            Template.MoveClass();
        }
    }

    private class RoleTokenizer
    {
        internal static CodeAttributeStrategy.RoleTokenizer globalTokenizer;

        internal System.Threading.Timer m_CollectionTokenizer;

        internal CodeAttributeStrategy.RegistryUtilsCollection m_CodeTokenizer;

        private bool _MessageTokenizer;

        private CodeAttributeStrategy.RulesBridgeAnnotation definitionTokenizer;

        private Assembly m_RefTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RoleTokenizer(CodeAttributeStrategy.RulesBridgeAnnotation _InvocationTokenizer, Assembly m_FacadeTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AwakeSingleton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectSingleton(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RoleTokenizer()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
        }
    }

    private class AnnotationTestService
    {
        internal static System.Threading.Timer invocationTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AnnotationTestService()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CalcSingleton(object state)
        {
        }

        static AnnotationTestService()
        {
            Template.MoveClass();
        }
    }

    private class ServerTestService
    {
        internal static CodeAttributeStrategy.ServerTestService facadeTokenizer;

        internal System.Threading.Timer listenerTokenizer;

        internal CodeAttributeStrategy.RegistryUtilsCollection _StrategyTokenizer;

        private bool m_ConsumerTokenizer;

        private CodeAttributeStrategy.RulesBridgeAnnotation decoratorTokenizer;

        private CodeAttributeStrategy.RoleRule m_StatusTokenizer;

        private Type _RegTokenizer;

        private byte[] fieldTokenizer;

        private byte[] broadcasterTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerTestService(CodeAttributeStrategy.RulesBridgeAnnotation parserTokenizer, CodeAttributeStrategy.RoleRule _ParamsTokenizer, Type indexerTokenizer, byte[] _TaskTokenizer, byte[] m_ContainerTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogoutSingleton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InitSingleton(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ServerTestService()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
        }
    }

    private class PrototypeTokenizer
    {
        internal static CodeAttributeStrategy.PrototypeTokenizer _CreatorTokenizer;

        internal System.Threading.Timer _ParamTokenizer;

        private CodeAttributeStrategy.RulesBridgeAnnotation m_ParserTokenizer;

        private CodeAttributeStrategy.RoleRule m_ParamsTokenizer;

        internal CodeAttributeStrategy.RegistryUtilsCollection indexerTokenizer;

        private bool m_TaskTokenizer;

        private Type m_ContainerTokenizer;

        private byte[] _AttrTokenizer;

        private byte[] poolTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrototypeTokenizer(CodeAttributeStrategy.RulesBridgeAnnotation m_AlgoTokenizer, CodeAttributeStrategy.RoleRule m_TagTokenizer, Type _SerializerTokenizer, byte[] _CustomerTokenizer, byte[] _ExpressionTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SortSingleton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InterruptSingleton(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PrototypeTokenizer()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
        }
    }

    private class EventIteratorImporter
    {
        internal static CodeAttributeStrategy.EventIteratorImporter algoTokenizer;

        internal System.Threading.Timer _TagTokenizer;

        private CodeAttributeStrategy.RulesBridgeAnnotation _SerializerTokenizer;

        private CodeAttributeStrategy.RoleRule _CustomerTokenizer;

        internal CodeAttributeStrategy.RegistryUtilsCollection _ExpressionTokenizer;

        private bool workerTokenizer;

        private Type _RegistryTokenizer;

        private byte[] m_PageTokenizer;

        private byte[] _MappingTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostSingleton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventIteratorImporter(CodeAttributeStrategy.RulesBridgeAnnotation advisorTokenizer, CodeAttributeStrategy.RoleRule m_InfoTokenizer, Type _WatcherTokenizer, byte[] dispatcherTokenizer, byte[] _SchemaTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteSingleton(object state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EventIteratorImporter()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
        }
    }

    [LicenseProvider(typeof(CodeAttributeStrategy))]
    private class ModelRuleWorker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertSingleton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModelRuleWorker()
        {
        }

        static ModelRuleWorker()
        {
            Template.MoveClass();
        }
    }

    internal class AdvisorTokenizer : License
    {
        private object m_InfoTokenizer;

        private string _WatcherTokenizer;

        internal object m_DispatcherTokenizer;

        public override string LicenseKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdvisorTokenizer(object m_PageTokenizer, string _MappingTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }

        static AdvisorTokenizer()
        {
            Template.MoveClass();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct PageUtilsCollection
    {
        public IntPtr _SchemaTokenizer;

        public int objectTokenizer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string _StateTokenizer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
        public string _MethodTokenizer;

        public uint m_ModelTokenizer;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] predicateTokenizer;

        public int merchantTokenizer;

        public uint _WrapperTokenizer;

        public uint readerTokenizer;

        public IntPtr tokenTokenizer;

        public CodeAttributeStrategy.GetterTokenizer m_IdentifierTokenizer;

        public CodeAttributeStrategy.GetterTokenizer mockTokenizer;

        public CodeAttributeStrategy.GetterTokenizer m_SetterTokenizer;

        public bool m_AccountTokenizer;

        public CodeAttributeStrategy.GetterTokenizer m_AnnotationTokenizer;

        public CodeAttributeStrategy.GetterTokenizer m_ServerTokenizer;

        public int observerTokenizer;

        public int m_AdapterTokenizer;

        static PageUtilsCollection()
        {
            Template.MoveClass();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GetterTokenizer
    {
        public IntPtr systemTokenizer;

        public CodeAttributeStrategy.TemplateRecordComp structTokenizer;

        public CodeAttributeStrategy.TemplateRecordComp _ManagerTokenizer;

        public int m_ItemTokenizer;

        static GetterTokenizer()
        {
            Template.MoveClass();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct TemplateRecordComp
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string m_RulesTokenizer;

        static TemplateRecordComp()
        {
            Template.MoveClass();
        }
    }

    internal class ContextAuthenticationTemplate : RSA
    {
        private const int _MapperTokenizer = 1;

        private const int publisherTokenizer = 2;

        internal static byte[] m_ProccesorTokenizer;

        internal int m_IssuerTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer m_InstanceTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer parameterTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer contextTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer _ThreadTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer _DescriptorTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer m_ProcessTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer m_DatabaseTokenizer;

        internal CodeAttributeStrategy.VisitorTokenizer m_ResolverTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextAuthenticationTemplate()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextAuthenticationTemplate(int _VisitorTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void FromXmlString(string xmlString)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ImportParameters(RSAParameters parameters)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override RSAParameters ExportParameters(bool includePrivate)
        {
            return default(RSAParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] PrepareSingleton(byte[] _IteratorTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] RemoveSingleton(byte[] m_DicTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OrderSingleton(byte[] _RegistryRule, byte[] procRule)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartSingleton(byte[] serviceRule, byte[] productRule)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override byte[] EncryptValue(byte[] rgb)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override byte[] DecryptValue(byte[] rgb)
        {
            return null;
        }

        public override string KeyExchangeAlgorithm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public override string SignatureAlgorithm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public override int KeySize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 0;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CancelSingleton(byte[] mapRule, int concatRule, byte[] popRule, int patchRule, int updateRule)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] MapSingleton(byte[] _HelperRule, int _InitializerRule)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConcatSingleton(XmlReader advisorRule, string paramsRule, string _IndexerRule, ref CodeAttributeStrategy.VisitorTokenizer m_TaskRule)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ContextAuthenticationTemplate()
        {
            Template.MoveClass();
            MethodRuleWorker.SLV0fFIsptsZtjvFft17();
            m_ProccesorTokenizer = new byte[18]
            {
                48, 32, 48, 12, 6, 8, 42, 134, 72, 134,
                247, 13, 2, 0, 5, 0, 4, 16
            };
        }
    }

    internal partial class VisitorTokenizer
    {
        private sealed class ClassSingleton
        {
            private VisitorTokenizer _RuleSingleton;

            private VisitorTokenizer _TokenizerSingleton;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ClassSingleton(VisitorTokenizer _Finder)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void VerifySingleton(VisitorTokenizer converter)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public VisitorTokenizer PrintSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public VisitorTokenizer PublishSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public VisitorTokenizer ChangeSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public VisitorTokenizer ResolveSingleton(uint converter, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool VerifyVisitor()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ManageVisitor()
            {
                return true;
            }

            static ClassSingleton()
            {
                Template.MoveClass();
            }
        }

        private sealed class SingletonSingleton
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer ValidateSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer ResetSingleton(VisitorTokenizer _Finder, VisitorTokenizer converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void ComputeSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void ReadSingleton(VisitorTokenizer _Converter, VisitorTokenizer _Finder)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static PivotEditValueTypeValues CallSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return default(PivotEditValueTypeValues);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static uint CompareSingleton(VisitorTokenizer _Finder, uint _Matcher)
            {
                return 0u;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static uint CloneSingleton(VisitorTokenizer _Finder, uint _Matcher)
            {
                return 0u;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer DefineSingleton(VisitorTokenizer _Finder, uint _Matcher)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer[] RunSingleton(VisitorTokenizer _Finder, uint _Matcher)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer[] FlushSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Matcher)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer RegisterSingleton(VisitorTokenizer _Finder, int _Matcher)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer SearchSingleton(VisitorTokenizer _Finder, int _Matcher)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer InstantiateSingleton(VisitorTokenizer _Finder, uint _Matcher)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void GetSingleton(uint[] result, uint table0, uint table1, uint[] table0th, uint maxTable0, uint maxTable1, uint[] table1th, uint maxTable2)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void CalculateSingleton(uint[] result, int table0, int table1, uint[] table0th, int maxTable0, int maxTable1, uint[] table1th, int maxTable2, int maxTable3)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer NewSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static uint SelectSingleton(VisitorTokenizer _Finder, uint _Matcher)
            {
                return 0u;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static VisitorTokenizer CustomizeSingleton(VisitorTokenizer _Finder, VisitorTokenizer _Converter)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SingletonSingleton()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool InsertVisitor()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool GetVisitor()
            {
                return true;
            }

            static SingletonSingleton()
            {
                Template.MoveClass();
            }
        }

        private uint _ImporterTokenizer;

        private uint[] procTokenizer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer(PivotEditValueTypeValues _RefTokenizer, uint _InvocationTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer(VisitorTokenizer _FacadeTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer(VisitorTokenizer m_ListenerTokenizer, uint strategyTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer(byte[] _ConsumerTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer(uint decoratorTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer(ulong m_StatusTokenizer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator VisitorTokenizer(uint _CodeTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator VisitorTokenizer(int m_MessageTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator VisitorTokenizer(ulong _DefinitionTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator +(VisitorTokenizer _PrintTokenizer, VisitorTokenizer _PublishTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator -(VisitorTokenizer _ChangeTokenizer, VisitorTokenizer m_RefTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int operator %(VisitorTokenizer _InvocationTokenizer, int _FieldTokenizer)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint operator %(VisitorTokenizer queryTokenizer, uint viewTokenizer)
        {
            return 0u;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator %(VisitorTokenizer reflectTokenizer, VisitorTokenizer manageTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator /(VisitorTokenizer forgotTokenizer, int m_FacadeTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator /(VisitorTokenizer m_ListenerTokenizer, VisitorTokenizer strategyTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator *(VisitorTokenizer _ConsumerTokenizer, VisitorTokenizer decoratorTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator *(VisitorTokenizer m_StatusTokenizer, int _ScalerTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator <<(VisitorTokenizer _CodeTokenizer, int m_MessageTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VisitorTokenizer operator >>(VisitorTokenizer _DefinitionTokenizer, int _RefTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PopSingleton()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PatchSingleton(int cancelTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] UpdateSingleton()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] SetupSingleton()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(VisitorTokenizer _FacadeTokenizer, uint m_ListenerTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(VisitorTokenizer strategyTokenizer, uint _ConsumerTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(VisitorTokenizer decoratorTokenizer, VisitorTokenizer _StatusTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(VisitorTokenizer m_FieldTokenizer, VisitorTokenizer _BroadcasterTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator >(VisitorTokenizer _ParserTokenizer, VisitorTokenizer _ParamsTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator <(VisitorTokenizer m_IndexerTokenizer, VisitorTokenizer _TaskTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator >=(VisitorTokenizer m_ContainerTokenizer, VisitorTokenizer _AttrTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator <=(VisitorTokenizer poolTokenizer, VisitorTokenizer m_AlgoTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PivotEditValueTypeValues TestSingleton(VisitorTokenizer m_TagTokenizer)
        {
            return default(PivotEditValueTypeValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisableSingleton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object _SerializerTokenizer)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer ListSingleton(VisitorTokenizer _CustomerTokenizer)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitorTokenizer ExcludeSingleton(VisitorTokenizer _ExpressionTokenizer, VisitorTokenizer workerTokenizer)
        {
            return null;
        }

        static VisitorTokenizer()
        {
            Template.MoveClass();
        }
    }

    private const int m_Broadcaster = 1718264361;

    private const double m_Prototype = 4.656612873077393e-10;

    private const double creator = 2.3283064365386963e-10;

    private const uint m_Param = 842502087u;

    private const uint parser = 3579807591u;

    private const uint @params = 273326509u;

    private const uint indexer = 1073741824u;

    private const uint _Task = 2147483648u;

    private const uint _Container = 1u;

    private const uint m_Attr = 2u;

    private const uint pool = 1u;

    private const uint m_Algo = 2u;

    private const uint m_Tag = 3u;

    private const uint m_Serializer = 4u;

    internal static object m_Customer;

    internal static object expression;

    private static SortedList _Worker;

    private static SortedList registry;

    private static bool page;

    private static bool _Mapping;

    internal static byte[] m_Advisor;

    private uint _Info;

    private uint watcher;

    private uint _Dispatcher;

    private uint m_Schema;

    private uint m_Object;

    private uint _State;

    internal static byte[] method;

    internal static byte[] _Model;

    internal static string m_Predicate;

    internal static string m_Merchant;

    private static System.Timers.Timer m_Wrapper;

    private static DateTime _Reader;

    private static byte[] _Token;

    private static bool m_Identifier;

    private static string m_Mock;

    private static string m_Setter;

    private static string _Account;

    private static string annotation;

    private static bool _Server;

    private static bool _Observer;

    private static object m_Adapter;

    private static bool getter;

    private static bool _List;

    private static List<DriveInfo> _System;

    internal static bool m_Struct;

    internal static int manager;

    internal static RulesBridgeAnnotation m_Item;

    private static string rules;

    internal static string _Mapper;

    internal static string publisher;

    private static string proccesor;

    private static bool _Issuer;

    private static string m_Instance;

    private static bool m_Parameter;

    private static string context;

    private static bool _Thread;

    private static string descriptor;

    private static bool m_Process;

    private static Hashtable database;

    private static string _Resolver;

    private static bool m_Visitor;

    private static string importer;

    private static bool m_Proc;

    private static string classRule;

    private static bool m_RuleRule;

    private static Hashtable tokenizerRule;

    private static string m_SingletonRule;

    private static bool m_PropertyRule;

    private static string interpreterRule;

    private static bool stubRule;

    [DllImport("user32.dll", EntryPoint = "EnableWindow")]
    internal static extern bool PushRule(nint hwnd, bool enabled);

    [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
    public static extern uint IncludeRule([In] IntPtr hModule, [Out] StringBuilder lpFilename, [In][MarshalAs(UnmanagedType.U4)] int nSize);

    [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", SetLastError = true, CharSet = CharSet.Auto)]
    internal static extern bool RestartRule(nint hProcess, int uExitCode);

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern nint CheckRule();

    [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
    private static extern uint RevertRule(uint hFile, nint lpFileSizeHigh);

    [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
    private static extern uint SetTokenizer(uint hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, ref uint lpNumberOfBytesRead, nint lpOverlapped);

    [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
    private static extern uint VisitTokenizer(string lpFileName, uint dwDesiredAccess, uint dwShareMode, nint lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, nint hTemplateFile);

    [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
    private static extern nint EnableTokenizer(string lpFileName, uint dwDesiredAccess, int dwShareMode, nint lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, nint hTemplateFile);

    [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
    private static extern bool AwakeTokenizer(uint hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, ref uint lpNumberOfBytesWritten, nint lpOverlapped);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
    private static extern bool CollectTokenizer(uint hObject);

    [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
    internal static extern int PatchTokenizer(nint pAdapterInfo, ref long pOutBufLen);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int InterruptRule()
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PostRule(object state, DoWorkEventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void WriteRule(object state, RunWorkerCompletedEventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeRule()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string InsertRule(string value)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string PrepareRule(string value)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string RemoveRule(string value)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string OrderRule(string value)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string StartRule(LicenseContext context)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void CancelRule(int exitCode)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal int MapRule()
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal int ConcatRule(int hMonitor)
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal int PopRule(int hwnd, int hookProc)
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private int PatchRule(int size, int tickCount)
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double UpdateRule()
    {
        return 0.0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void SetupRule(byte[] inData)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal uint TestRule()
    {
        return 0u;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal int DisableRule()
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool ListRule()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReleaseRule()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ExcludeRule(object sender, ElapsedEventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool VerifyRule(byte[] left, byte[] right, int index, int first, int end)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void PrintRule(RulesBridgeAnnotation source)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void PublishRule(RulesBridgeAnnotation source)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ChangeRule(byte[] _RuleRule, byte[] _TokenizerRule, byte[] m_RuleRule, RulesBridgeAnnotation tokenizerRule, RulesBridgeAnnotation m_SingletonRule, ref StatusTokenizerPage _PropertyRule, bool stubRule)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ResolveRule(object sender, EventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ValidateRule(byte[] _RecordRule, byte[] _BridgeRule, RulesBridgeAnnotation m_UtilsRule, RulesBridgeAnnotation _AttributeRule, ref StatusTokenizerPage _AuthenticationRule, bool policyRule, bool containerRule, out string m_ProducerRule, SecurityMode iteratorRule, NetworkCredential _ConnectionRule)
    {
        m_ProducerRule = null;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ResetRule(object sender, DoWorkEventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void ComputeRule(bool setDialogResult)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ReadRule()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CallRule(int crc32, RulesBridgeAnnotation parameters, ref bool searchUsingMerchant, ref bool popupAutoSearch, ref bool subTableCutFieldInMaster, ref bool subTableCutFieldVariousInMaster, ref bool subTableCopyFieldInMaster, ref bool popupSummarize)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CompareRule(ref RoleRule strategy, string value, bool angleBrackets)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CloneRule(ref RoleRule strategy, string value, string defaultValue)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void DefineRule(ref RoleRule strategy, Type enumType, string javaScript)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static List<DriveInfo> RunRule()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool FlushRule(object strategy)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool RegisterRule(DriveInfo item)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SearchRule(string value, string mask, int hashvalue, ref RoleRule strategy)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InstantiateRule(ref RoleRule strategy, string value, bool overwrite)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void GetRule(ref RoleRule strategy, string value, string encryption)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CalculateRule(ref RoleRule strategy, Type complex, bool overwrite, string input)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void NewRule(string sourceFile, string targetFile, string path, int progressID)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal License SelectRule(LicenseContext context, Type type, object instance, bool designMode, bool valid, bool showMessage, bool showMessageBox, string extraData, string productKey, byte[] helpContent, bool protectKeys, bool createNewRegistry, bool saveDefaultAnswerSettings)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string CustomizeRule(Assembly assembly, Type type)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void ShowMessage(string message)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InvokeRule(string message)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string DestroyRule()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string AssetRule(string rule)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string RateRule(bool removeConstraint, bool removeFromIndex, bool removeAll, bool shiftKey, bool callPgoUpdateDbUpdateErrorTopPage, bool full, bool affectSubtables)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string CreateRule()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string FindRule()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ConnectRule(bool copyWithDetail, bool withoutSelectedItems, bool allItems, bool includeNotLatests, bool refreshOnly, bool displayingConvertedFormattedValue)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string MoveRule(bool showData, bool addRecords, bool nothingAdded, bool deleteBeforeImport, bool existingRecordsUpdated, bool pleaseContactEmailAddress, bool pleaseDelete)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string LoginRule(string value, bool addRecords, bool nothingAdded, bool deleteBeforeImport, bool existingRecordsUpdated, bool pleaseContactEmailAddress, bool pleaseDelete)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string FillRule(bool addRecords, bool nothingAdded, bool deleteBeforeImport, bool existingRecordsUpdated, bool pleaseContactEmailAddress, bool pleaseDelete, bool importedSuccessfully)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string QueryRule(string value)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ViewRule(bool mapping)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ReflectRule()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static uint ManageRule(string value, string description, string protogenic)
    {
        return 0u;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ForgotRule(string value, string code)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static ContextAuthenticationTemplate AddRule(string value, int key)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool DeleteRule(ContextAuthenticationTemplate source, byte[] data, byte[] signedData)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static byte[] CountRule(string keyString)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void StopRule(string path, byte[] moduleString)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string CalcTokenizer(string page, string filter)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static uint LogoutTokenizer(string page, string filter, string dateSortDesc)
    {
        return 0u;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string InitTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string SortTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string InterruptTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool PostTokenizer(string msg)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string WriteTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string InsertTokenizer(string value, string encryption)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string PrepareTokenizer(ManagementObjectCollection items, string encryption)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static ManagementObjectCollection RemoveTokenizer(string value)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string OrderTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string StartTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string CancelTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool MapTokenizer(string msg)
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string ConcatTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string PopTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string UpdateTokenizer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CodeAttributeStrategy()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool SetupTokenizer()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool TestTokenizer()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool DisableTokenizer()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ListTokenizer()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ExcludeTokenizer()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool VerifyTokenizer()
    {
        return true;
    }
}
