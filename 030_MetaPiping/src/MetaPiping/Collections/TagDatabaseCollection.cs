using MetaPiping.Annotations;
using System;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Reflection;
using System.ServiceModel;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Web.Services;
using System.Collections;
using System.Management;
using System.Text;
using System.Web.Services.Protocols;
using System.CodeDom.Compiler;

namespace MetaPiping.Collections
{
    [DesignTimeVisible(false)]
    internal partial class TagDatabaseCollection : LicenseProvider
    {
        private const int _Mock = 1718264361;
        private const double _Stub = 4.656612873077393e-10;
        private const double m_Exception = 2.3283064365386963e-10;
        private const uint m_Record = 842502087u;
        private const uint queue = 3579807591u;
        private const uint m_Customer = 273326509u;
        private const uint status = 1073741824u;
        private const uint _Setter = 2147483648u;
        private const uint serializer = 1u;
        private const uint annotation = 2u;
        private const uint @struct = 1u;
        private const uint code = 2u;
        private const uint attribute = 3u;
        private const uint context = 4u;
        internal static object m_Authentication;
        internal static object m_Role;
        private static SortedList m_Merchant;
        private static SortedList m_Tag;
        private static bool issuer;
        private static bool _Account;
        internal static byte[] m_Dic;
        private uint m_Method;
        private uint m_Config;
        private uint _Listener;
        private uint _Utils;
        private uint _Creator;
        private uint identifier;
        internal static byte[] _Connection;
        internal static byte[] _Strategy;
        internal static string factory;
        internal static string m_Repository;
        private static System.Timers.Timer m_Manager;
        private static DateTime m_Base;
        private static byte[] m_Bridge;
        private static bool collection;
        private static string _Tests;
        private static string m_Attr;
        private static string m_Dispatcher;
        private static string m_Worker;
        private static bool m_Advisor;
        private static bool _Wrapper;
        private static object m_Filter;
        private static bool _Task;
        private static bool algo;
        private static List<DriveInfo> m_Watcher;
        internal static bool m_Ref;
        internal static int m_Specification;
        internal static ParamProccesor _Global;
        private static string _Error;
        internal static string m_Interpreter;
        internal static string _Expression;
        private static string m_Prototype;
        private static bool _List;
        private static string @field;
        private static bool server;
        private static string pool;
        private static bool @class;
        private static string reponse;
        private static bool item;
        private static Hashtable message;
        private static string m_Value;
        private static bool _Callback;
        private static string _Page;
        private static bool proc;
        private static string mapperProccesor;
        private static bool proccesorProccesor;
        private static Hashtable m_VisitorProccesor;
        private static string _TokenProccesor;
        private static bool _FacadeProccesor;
        private static string _ComposerProccesor;
        private static bool resolverProccesor;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool ChangeProccesor(IntPtr handle, bool enable);
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint PushProccesor([In()] IntPtr module, [Out()] StringBuilder fileName, [In()][MarshalAs(UnmanagedType.U4)] int size);
        [DllImport("kernel32.dll", ExactSpelling = false, CharSet = CharSet.Auto, EntryPoint = "TerminateProcess", PreserveSig = true, SetLastError = true)]
        internal static extern bool DestroyProccesor(IntPtr process, int exitCode);
        [DllImport("kernel32.dll", ExactSpelling = false, CharSet = CharSet.Ansi, EntryPoint = "GetCurrentProcess", PreserveSig = true, SetLastError = true)]
        internal static extern IntPtr LogoutProccesor();
        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint RevertProccesor(uint file, IntPtr sizeHigh);
        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint FillVisitor(uint file, byte[] buffer, uint count, ref uint read, IntPtr overlapped);
        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint ReflectVisitor(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);
        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr SetVisitor(string fileName, uint access, int share, IntPtr security, int creation, int flags, IntPtr template);
        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool AddVisitor(uint file, byte[] buffer, uint count, ref uint written, IntPtr overlapped);
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool PrepareVisitor(uint handle);
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int ComputeVisitor(IntPtr adapterInfo, ref long size);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TagDatabaseCollection()
        {
            MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            m_Authentication = new object();
            m_Role = new object();
            m_Merchant = new SortedList();
            m_Tag = new SortedList();
            issuer = false;
            _Account = false;
            m_Dic = new byte[0];
            _Connection = new byte[32];
            _Strategy = new byte[16];
            factory = "";
            m_Repository = "";
            m_Bridge = new byte[0];
            collection = false;
            _Tests = string.Empty;
            m_Attr = string.Empty;
            m_Dispatcher = string.Empty;
            m_Worker = string.Empty;
            m_Advisor = false;
            _Wrapper = false;
            m_Filter = new object();
            _Task = false;
            algo = false;
            m_Watcher = new List<DriveInfo>();
            m_Ref = false;
            m_Specification = -1;
            _Global = null;
            _Error = null;
            m_Interpreter = "";
            _Expression = "";
            m_Prototype = "";
            _List = false;
            @field = "";
            server = false;
            pool = "";
            @class = false;
            reponse = "";
            item = false;
            message = new Hashtable();
            m_Value = "";
            _Callback = false;
            _Page = "";
            proc = false;
            mapperProccesor = "";
            proccesorProccesor = false;
            m_VisitorProccesor = new Hashtable();
            _TokenProccesor = "";
            _FacadeProccesor = false;
            _ComposerProccesor = "";
            resolverProccesor = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int PostProccesor()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectProccesor(object sender, DoWorkEventArgs args)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CallProccesor(object sender, RunWorkerCompletedEventArgs args)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string SearchProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string AwakeProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string SortProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string WriteProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string TestProccesor(LicenseContext context)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CollectProccesor(int value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int CustomizeProccesor()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int CloneProccesor(int value)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int DefineProccesor(int first, int second)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ComputeProccesor(int first, int second)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double ExcludeProccesor()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RateProccesor(byte[] data)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint MoveProccesor()
        {
            return 0u;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int CalcProccesor()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ForgotProccesor()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Cleanup()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeProccesor(object sender, System.Timers.ElapsedEventArgs args)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool StartProccesor(byte[] left, byte[] right, int leftOffset, int rightOffset, int count)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RegisterProccesor(ParamProccesor settings)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckProccesor(ParamProccesor settings)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InterruptProccesor(byte[] first, byte[] second, byte[] third, ParamProccesor current, ParamProccesor previous, ref LegendTableStyle style, bool option)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CalculateProccesor(object sender, EventArgs args)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RemoveProccesor(byte[] first, byte[] second, ParamProccesor current, ParamProccesor previous, ref LegendTableStyle style, bool firstOption, bool secondOption, out string text, SecurityMode securityMode, NetworkCredential credential)
        {
            text = null;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void VerifyProccesor(object sender, DoWorkEventArgs args)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void IncludeProccesor(bool value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValidateProccesor()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CancelProccesor(int value, ParamProccesor settings, ref bool first, ref bool second, ref bool third, ref bool fourth, ref bool fifth, ref bool sixth)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CompareProccesor(ref MappingRegistryStrategy strategy, string name, bool value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitProccesor(ref MappingRegistryStrategy strategy, string name, string value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CountProccesor(ref MappingRegistryStrategy strategy, Type type, string name)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<DriveInfo> MapProccesor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EnableProccesor(object value)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DisableProccesor(DriveInfo drive)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AssetProccesor(string first, string second, int value, ref MappingRegistryStrategy strategy)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushProccesor(ref MappingRegistryStrategy strategy, string name, bool value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PublishProccesor(ref MappingRegistryStrategy strategy, string name, string value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void QueryProccesor(ref MappingRegistryStrategy strategy, Type type, bool value, string name)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void VisitProccesor(string first, string second, string third, int value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal License ListProccesor(LicenseContext context, Type type, object instance, bool allowExceptions, bool firstOption, bool secondOption, bool thirdOption, string firstText, string secondText, byte[] data, bool fourthOption, bool fifthOption, bool sixthOption)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ViewProccesor(Assembly assembly, Type type)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowMessage(string message)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopProccesor(string value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CreateProccesor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConcatProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string InstantiateProccesor(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth, bool seventh)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DeleteProccesor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConnectProccesor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string RunProccesor(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PrintProccesor(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth, bool seventh)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string UpdateProccesor(string value, bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PopProccesor(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth, bool seventh)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ManageProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string SetupProccesor(bool value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string OrderProccesor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint PatchProccesor(string first, string second, string third)
        {
            return 0u;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NewProccesor(string first, string second)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static UtilsReaderStruct ResetProccesor(string value, int size)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReadProccesor(UtilsReaderStruct rsa, byte[] data, byte[] signature)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] InsertProccesor(string value)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoginProccesor(string value, byte[] data)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ResolveVisitor(string first, string second)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint GetVisitor(string first, string second, string third)
        {
            return 0u;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string RestartVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FindVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string PostVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SelectVisitor(string value)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CallVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string SearchVisitor(string first, string second)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string AwakeVisitor(ManagementObjectCollection objects, string property)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ManagementObjectCollection SortVisitor(string query)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string WriteVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string TestVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CollectVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CustomizeVisitor(string value)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CloneVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string DefineVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ExcludeVisitor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TagDatabaseCollection()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RateVisitor()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveVisitor()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CalcVisitor()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ForgotVisitor()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InvokeVisitor()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartVisitor()
        {
            return true;
        }

        internal class TemplateProccesor
        {
#pragma warning disable
            internal static string m_CandidateProccesor;
            internal static string broadcasterProccesor;
            internal static string _ParameterProccesor;
            internal static string databaseProccesor;
            internal static string m_RegistryProccesor;
            internal static string producerProccesor;
            internal static string m_ReaderProccesor;
            internal static string _ParamsProccesor;
            internal static string m_InfoProccesor;
            internal static string _ConsumerProccesor;
            internal static string _InvocationProccesor;
            internal static string _AdapterProccesor;
            internal static string m_SystemProccesor;
            internal static string decoratorProccesor;
            internal static string _RequestProccesor;
            internal static string proxyProccesor;
            internal static string _SchemaProccesor;
            internal static string helperProccesor;
            internal static string m_ContainerProccesor;
            internal static string policyProccesor;
            internal static string m_DefinitionProccesor;
            internal static string m_ProcessProccesor;
            internal static string stateProccesor;
            internal static string m_ProductProccesor;
            internal static string importerProccesor;
            internal static string _InitializerProccesor;
            internal static string _IndexerProccesor;
            internal static string _ClientProccesor;
            internal static string tokenizerProccesor;
            internal static string parserProccesor;
            internal static string _ComparatorProccesor;
            internal static string m_IteratorProccesor;
            internal static string _EventProccesor;
            internal static string serviceProccesor;
            internal static string _PublisherProccesor;
            internal static string instanceProccesor;
            internal static string m_WriterProccesor;
            internal static string rulesProccesor;
            internal static string _ThreadProccesor;
            internal static string _RuleProccesor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TemplateProccesor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static TemplateProccesor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
                m_CandidateProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(604);
                broadcasterProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(608);
                _ParameterProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(612);
                databaseProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(616);
                m_RegistryProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(620);
                producerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(624);
                m_ReaderProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(628);
                _ParamsProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(632);
                m_InfoProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(636);
                _ConsumerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(640);
                _InvocationProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(644);
                _AdapterProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(648);
                m_SystemProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(652);
                decoratorProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(656);
                _RequestProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(660);
                proxyProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(664);
                _SchemaProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(668);
                helperProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(672);
                m_ContainerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(676);
                policyProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(680);
                m_DefinitionProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(684);
                m_ProcessProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(688);
                stateProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(692);
                m_ProductProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(696);
                importerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(700);
                _InitializerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(704);
                _IndexerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(708);
                _ClientProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(712);
                tokenizerProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(716);
                parserProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(720);
                _ComparatorProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(724);
                m_IteratorProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(728);
                _EventProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(732);
                serviceProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(736);
                _PublisherProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(740);
                instanceProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(744);
                m_WriterProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(748);
                rulesProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(752);
                _ThreadProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(756);
                _RuleProccesor = MetaPiping.Mappers.ConfigurationParamsMapper.HiddenString(12);
            }
#pragma warning restore
        }

        internal class MappingRegistryStrategy
        {
#pragma warning disable
            internal DateTime _SingletonProccesor;
            internal DateTime _ObjectProccesor;
            internal DateTime regProccesor;
            internal int mappingProccesor;
            internal int m_InterceptorProccesor;
            internal int _PredicateProccesor;
            internal ulong _ExporterProccesor;
            internal int m_GetterProccesor;
            internal string _ModelProccesor;
            internal bool _PropertyProccesor;
            internal string _ConfigurationProccesor;
            internal string _ObserverProccesor;
            private string m_ValProccesor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MappingRegistryStrategy()
            {

            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool RegisterVisitor(string name, byte[] first, byte[] second)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool CheckVisitor(string value)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal int InterruptVisitor(string value)
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal ulong CalculateVisitor(string value)
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal DateTime RemoveVisitor(string value)
            {
                return default(DateTime);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string VerifyVisitor(byte[] first, byte[] second)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IncludeVisitor(string value)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ValidateVisitor(object value)
            {

            }

            static MappingRegistryStrategy()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }

        internal class ParamProccesor
        {
#pragma warning disable
            internal string m_DescriptorProccesor;
            internal ArrayList printerProccesor;
            internal bool m_MockProccesor;
            internal bool m_StubProccesor;
            internal bool _ExceptionProccesor;
            internal bool recordProccesor;
            internal bool _QueueProccesor;
            internal string customerProccesor;
            internal string m_StatusProccesor;
            internal bool _SetterProccesor;
            internal bool m_SerializerProccesor;
            internal bool annotationProccesor;
            internal bool structProccesor;
            internal bool _CodeProccesor;
            internal bool _AttributeProccesor;
            internal bool contextProccesor;
            internal bool m_AuthenticationProccesor;
            internal bool m_RoleProccesor;
            internal string m_MerchantProccesor;
            internal bool _TagProccesor;
            internal bool _IssuerProccesor;
            internal bool m_AccountProccesor;
            internal string _DicProccesor;
            internal bool m_MethodProccesor;
            internal int m_ConfigProccesor;
            internal string _ListenerProccesor;
            internal int _UtilsProccesor;
            internal int m_CreatorProccesor;
            internal bool _IdentifierProccesor;
            internal bool _ConnectionProccesor;
            internal int m_StrategyProccesor;
            internal bool m_FactoryProccesor;
            internal DateTime m_RepositoryProccesor;
            internal bool _ManagerProccesor;
            internal int baseProccesor;
            internal bool _BridgeProccesor;
            internal int _CollectionProccesor;
            internal bool testsProccesor;
            internal int attrProccesor;
            internal bool m_DispatcherProccesor;
            internal int m_WorkerProccesor;
            internal bool m_AdvisorProccesor;
            internal bool wrapperProccesor;
            internal bool filterProccesor;
            internal bool _TaskProccesor;
            internal bool m_AlgoProccesor;
            internal bool watcherProccesor;
            internal bool m_RefProccesor;
            internal bool _SpecificationProccesor;
            internal bool globalProccesor;
            internal bool errorProccesor;
            internal bool interpreterProccesor;
            internal bool _ExpressionProccesor;
            internal bool prototypeProccesor;
            internal bool _FieldProccesor;
            internal bool serverProccesor;
            internal bool _PoolProccesor;
            internal bool _ClassProccesor;
            internal string reponseProccesor;
            internal string _ItemProccesor;
            internal string _MessageProccesor;
            internal string valueProccesor;
            internal string callbackProccesor;
            internal string _PageProccesor;
            internal string procProccesor;
            internal string m_MapperVisitor;
            internal string _ProccesorVisitor;
            internal string _VisitorVisitor;
            internal string tokenVisitor;
            internal bool facadeVisitor;
            internal int m_ComposerVisitor;
            internal string _ResolverVisitor;
            internal string m_TemplateVisitor;
            internal Hashtable m_CandidateVisitor;
            internal static UtilsReaderStruct broadcasterVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public ParamProccesor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool CancelVisitor(byte[] data)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static byte[] CompareVisitor(ref int offset, byte[] data)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool InitVisitor(byte[] data)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool CountVisitor(byte[] data)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool MapVisitor(string value)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal int EnableVisitor(string value)
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string DisableVisitor(string value)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal DateTime AssetVisitor(string value)
            {
                return default(DateTime);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static ParamProccesor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool FlushVisitor()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool PublishVisitor()
            {
                return true;
            }
#pragma warning restore
        }


        internal class PoolProducerTemplate
        {
#pragma warning disable
            private object m_ParameterVisitor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PoolProducerTemplate(string url)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] QueryVisitor(byte[] data)
            {
                return null;
            }

            static PoolProducerTemplate()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }


        [DebuggerStepThrough]
        [GeneratedCode("wsdl", "2.0.50727.42")]
        [DesignerCategory("code")]
        [WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
        internal class DatabaseVisitor : SoapHttpClientProtocol
        {
#pragma warning disable
            private SendOrPostCallback registryVisitor;
            private WriterBroadcasterComp m_ProducerVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public DatabaseVisitor(string url)
            {

            }

            public event WriterBroadcasterComp ConcatVisitor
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
            [SoapDocumentMethod("http://tempuri.org/Activate",
            RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] license)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public System.IAsyncResult VisitVisitor(byte[] license, AsyncCallback callback, object state)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] ListVisitor(IAsyncResult result)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ViewVisitor(byte[] license)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void StopVisitor(byte[] license, object userState)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ChangeVisitor(object arg)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CreateVisitor(object userState)
            {

            }

            static DatabaseVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }


        [DebuggerStepThrough]
        [GeneratedCode("wsdl", "2.0.50727.42")]
        [DesignerCategory("code")]
        internal class ParamsParameterMapping : AsyncCompletedEventArgs
        {
#pragma warning disable
            private object[] readerVisitor;

            internal ParamsParameterMapping(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            [SpecialName]
            public byte[] GetResult()
            {
                return null;
            }

            static ParamsParameterMapping()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }


        private class OrderParameterMapping
        {
#pragma warning disable
            internal static System.Threading.Timer m_ParamsVisitor;
            private static bool orderVisitor;
            private static object infoVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InstantiateVisitor(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void DeleteVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public OrderParameterMapping()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static OrderParameterMapping()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
                orderVisitor = false;
                infoVisitor = new object();
            }
#pragma warning restore
        }


        internal class ConsumerVisitor
        {
#pragma warning disable
            internal static ConsumerVisitor _InvocationVisitor;
            internal System.Threading.Timer m_AdapterVisitor;
            private ulong m_SystemVisitor;
            private byte[] m_DecoratorVisitor;
            private int _RequestVisitor;
            private string _ProxyVisitor;
            private DateTime schemaVisitor;
            private Guid helperVisitor;
            private int m_ContainerVisitor;
            private ParamProccesor _PolicyVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ConnectVisitor(ParamProccesor settings)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ConsumerVisitor(ulong number, byte[] data, Guid identifier, int first, string text, int second, ParamProccesor settings)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RunVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void PrintVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UpdateVisitor(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static ConsumerVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
            }
#pragma warning restore
        }

        internal class IssuerDatabaseCollection
        {
#pragma warning disable
            private static Dictionary<string, IssuerDatabaseCollection> _DefinitionVisitor;
            internal System.Threading.Timer processVisitor;
            private ulong _StateVisitor;
            private byte[] productVisitor;
            private int _ImporterVisitor;
            private string m_InitializerVisitor;
            private DateTime m_IndexerVisitor;
            private Guid clientVisitor;
            private int tokenizerVisitor;
            private IPayloadTransform m_ParserVisitor;
            private ParamProccesor m_ComparatorVisitor;
            private ChannelFactory<IPayloadTransform> iteratorVisitor;
            internal NetTcpBinding _EventVisitor;
            internal NetworkCredential serviceVisitor;
            internal string publisherVisitor;
            internal string instanceVisitor;
            private bool writerVisitor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static void PopVisitor(ParamProccesor settings)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ManageVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetupVisitor(string value)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int PatchVisitor()
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void NewVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ResetVisitor(string value)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ReadVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InsertVisitor(string key, IssuerDatabaseCollection item)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public IssuerDatabaseCollection(ulong number, byte[] data, Guid identifier, int first, string text, int second, ParamProccesor settings, IPayloadTransform channel, ChannelFactory<IPayloadTransform> factory)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LoginVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void RevertVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void FillToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ReflectToken(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetToken(object state, string text)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void AddToken(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static IssuerDatabaseCollection()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
                _DefinitionVisitor = new Dictionary<string, IssuerDatabaseCollection>();
            }
#pragma warning restore
        }


        private class RulesVisitor
        {
#pragma warning disable
            internal int _ThreadVisitor;
            internal int m_RuleVisitor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RulesVisitor()
            {

            }

            static RulesVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }


        private class ClassProducerTemplate
        {
#pragma warning disable
            internal static ClassProducerTemplate _SingletonVisitor;
            internal System.Threading.Timer _ObjectVisitor;
            internal RulesVisitor _RegVisitor;
            private bool _MappingVisitor;
            private ParamProccesor interceptorVisitor;
            private Assembly _PredicateVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public ClassProducerTemplate(ParamProccesor settings, Assembly assembly)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void PrepareToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ResolveToken(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static ClassProducerTemplate()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
            }
#pragma warning restore
        }


        private class ExporterVisitor
        {
#pragma warning disable
            internal static System.Threading.Timer getterVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public ExporterVisitor()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void GetToken(object state)
            {

            }

            static ExporterVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }


        private class InfoParameterMapping
        {
#pragma warning disable
            internal static InfoParameterMapping m_ModelVisitor;
            internal System.Threading.Timer propertyVisitor;
            internal RulesVisitor _ConfigurationVisitor;
            private bool _ObserverVisitor;
            private ParamProccesor m_ValVisitor;
            private MappingRegistryStrategy m_ParamVisitor;
            private Type descriptorVisitor;
            private byte[] _PrinterVisitor;
            private byte[] mockVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public InfoParameterMapping(ParamProccesor settings, MappingRegistryStrategy strategy, Type type, byte[] first, byte[] second)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RestartToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void FindToken(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static InfoParameterMapping()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
            }
#pragma warning restore
        }


        private class InterpreterParameterAnnotation
        {
#pragma warning disable
            internal static InterpreterParameterAnnotation _StubVisitor;
            internal System.Threading.Timer exceptionVisitor;
            private ParamProccesor recordVisitor;
            private MappingRegistryStrategy queueVisitor;
            internal RulesVisitor m_CustomerVisitor;
            private bool _StatusVisitor;
            private Type setterVisitor;
            private byte[] m_SerializerVisitor;
            private byte[] _AnnotationVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public InterpreterParameterAnnotation(ParamProccesor settings, MappingRegistryStrategy strategy, Type type, byte[] first, byte[] second)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void PostToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void SelectToken(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static InterpreterParameterAnnotation()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
            }
#pragma warning restore
        }


        private class StructVisitor
        {
#pragma warning disable
            internal static StructVisitor codeVisitor;
            internal System.Threading.Timer _AttributeVisitor;
            private ParamProccesor _ContextVisitor;
            private MappingRegistryStrategy m_AuthenticationVisitor;
            internal RulesVisitor m_RoleVisitor;
            private bool _MerchantVisitor;
            private Type m_TagVisitor;
            private byte[] m_IssuerVisitor;
            private byte[] accountVisitor;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CallToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public StructVisitor(ParamProccesor settings, MappingRegistryStrategy strategy, Type type, byte[] first, byte[] second)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void SearchToken(object state)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static StructVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
            }
#pragma warning restore
        }


        [LicenseProvider(typeof(TagDatabaseCollection))]
        private class DicVisitor
        {
#pragma warning disable
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AwakeToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public DicVisitor()
            {

            }

            static DicVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }


        internal class MethodVisitor : License
        {
#pragma warning disable
            private object configVisitor;
            private string _ListenerVisitor;
            internal object utilsVisitor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MethodVisitor(object owner, string key)
            {

            }

            public override string LicenseKey
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return null;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Dispose()
            {

            }

            static MethodVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
#pragma warning restore
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct ProductTokenMessage
        {
            public IntPtr _CreatorVisitor;
            public int _IdentifierVisitor;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string m_ConnectionVisitor;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string m_StrategyVisitor;
            public uint factoryVisitor;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] repositoryVisitor;
            public int _ManagerVisitor;
            public uint baseVisitor;
            public uint bridgeVisitor;
            public IntPtr m_CollectionVisitor;
            public MessagePool testsVisitor;
            public MessagePool _AttrVisitor;
            public MessagePool dispatcherVisitor;
            public bool workerVisitor;
            public MessagePool advisorVisitor;
            public MessagePool wrapperVisitor;
            public int _FilterVisitor;
            public int _TaskVisitor;

            static ProductTokenMessage()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MessagePool
        {
            public IntPtr m_AlgoVisitor;
            public GlobalVisitor _WatcherVisitor;
            public GlobalVisitor _RefVisitor;
            public int specificationVisitor;

            static MessagePool()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct GlobalVisitor
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string errorVisitor;

            static GlobalVisitor()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }
        }

        internal class UtilsReaderStruct : System.Security.Cryptography.RSA
        {
            private const int interpreterVisitor = 1;
            private const int expressionVisitor = 2;
            internal static byte[] prototypeVisitor;
            internal int fieldVisitor;
            internal TestProducerPolicy m_ServerVisitor;
            internal TestProducerPolicy poolVisitor;
            internal TestProducerPolicy m_ClassVisitor;
            internal TestProducerPolicy m_ReponseVisitor;
            internal TestProducerPolicy _ItemVisitor;
            internal TestProducerPolicy m_MessageVisitor;
            internal TestProducerPolicy m_ValueVisitor;
            internal TestProducerPolicy callbackVisitor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            static UtilsReaderStruct()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                Obdanix.Services.TestsFacadeService.SLV0fFIsptsZtjvFft17();
                prototypeVisitor = new byte[] { 0x30, 0x20, 0x30, 0x0c, 0x06, 0x08, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x02, 0x00, 0x05, 0x00, 0x04, 0x10 };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public UtilsReaderStruct()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public UtilsReaderStruct(int keySize)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void FromXmlString(string xml)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void ImportParameters(System.Security.Cryptography.RSAParameters parameters)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override System.Security.Cryptography.RSAParameters ExportParameters(bool includePrivateParameters)
            {
                return default(System.Security.Cryptography.RSAParameters);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] SortToken(byte[] data)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] WriteToken(byte[] data)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool TestToken(byte[] data, byte[] signature)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool CollectToken(byte[] data, byte[] signature)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override byte[] EncryptValue(byte[] data)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override byte[] DecryptValue(byte[] data)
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
            private bool CustomizeToken(byte[] left, int leftOffset, byte[] right, int rightOffset, int count)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal byte[] CloneToken(byte[] data, int length)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool DefineToken(XmlReader reader, string name, string ns, ref TestProducerPolicy value)
            {
                return true;
            }
        }

        internal partial class TestProducerPolicy
        {
            private uint _PageVisitor;
            private uint[] procVisitor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy(ContentTransferEncoding sign, uint value)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy(TestProducerPolicy other)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy(TestProducerPolicy other, uint length)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy(byte[] data)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy(uint value)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy(ulong value)
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static implicit operator TestProducerPolicy(uint value)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static implicit operator TestProducerPolicy(int value)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static implicit operator TestProducerPolicy(ulong value)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator +(TestProducerPolicy left, TestProducerPolicy right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator -(TestProducerPolicy left, TestProducerPolicy right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static int operator %(TestProducerPolicy left, int right)
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static uint operator %(TestProducerPolicy left, uint right)
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator %(TestProducerPolicy left, TestProducerPolicy right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator /(TestProducerPolicy left, int right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator /(TestProducerPolicy left, TestProducerPolicy right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator *(TestProducerPolicy left, TestProducerPolicy right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator *(TestProducerPolicy left, int right)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator <<(TestProducerPolicy value, int shift)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static TestProducerPolicy operator >>(TestProducerPolicy value, int shift)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int ComputeToken()
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool ExcludeToken(int bit)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] RateToken()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] MoveToken()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator ==(TestProducerPolicy left, uint right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator !=(TestProducerPolicy left, uint right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator ==(TestProducerPolicy left, TestProducerPolicy right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator !=(TestProducerPolicy left, TestProducerPolicy right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator >(TestProducerPolicy left, TestProducerPolicy right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator <(TestProducerPolicy left, TestProducerPolicy right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator >=(TestProducerPolicy left, TestProducerPolicy right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool operator <=(TestProducerPolicy left, TestProducerPolicy right)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ContentTransferEncoding CalcToken(TestProducerPolicy other)
            {
                return default(ContentTransferEncoding);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ForgotToken()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode()
            {
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Equals(object obj)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy InvokeToken(TestProducerPolicy other)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestProducerPolicy StartToken(TestProducerPolicy first, TestProducerPolicy second)
            {
                return null;
            }

            static TestProducerPolicy()
            {
                MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
            }

            private sealed class VisitorFacadeDef
            {
#pragma warning disable
                private TestProducerPolicy m_MapperToken;
                private TestProducerPolicy _ProccesorToken;


                [MethodImpl(MethodImplOptions.NoInlining)]
                public VisitorFacadeDef(TestProducerPolicy value)
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void RegisterToken(TestProducerPolicy value)
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public TestProducerPolicy CheckToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public TestProducerPolicy InterruptToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public TestProducerPolicy CalculateToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public TestProducerPolicy RemoveToken(uint value, TestProducerPolicy other)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool ComputeMapping()
                {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool InstantiateMapping()
                {
                    return true;
                }

                static VisitorFacadeDef()
                {
                    MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                }
#pragma warning restore
            }

            private sealed class AccountDatabaseCollection
            {
#pragma warning disable
                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy VerifyToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy IncludeToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static void ValidateToken(TestProducerPolicy left, TestProducerPolicy right)
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static void CancelToken(TestProducerPolicy left, TestProducerPolicy right)
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static ContentTransferEncoding CompareToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return default(ContentTransferEncoding);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static uint InitToken(TestProducerPolicy value, uint divisor)
                {
                    return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static uint CountToken(TestProducerPolicy value, uint divisor)
                {
                    return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy MapToken(TestProducerPolicy value, uint divisor)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy[] EnableToken(TestProducerPolicy value, uint divisor)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy[] DisableToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy AssetToken(TestProducerPolicy value, int shift)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy FlushToken(TestProducerPolicy value, int shift)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy PublishToken(TestProducerPolicy value, uint factor)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static void QueryToken(uint[] target, uint targetStart, uint targetLength, uint[] left, uint leftStart, uint leftLength, uint[] right, uint rightStart)
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static void VisitToken(uint[] target, int targetStart, int targetLength, uint[] left, int leftStart, int leftLength, uint[] right, int rightStart, int rightLength)
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy ListToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static uint ViewToken(TestProducerPolicy value, uint divisor)
                {
                    return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public static TestProducerPolicy StopToken(TestProducerPolicy left, TestProducerPolicy right)
                {
                    return null;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public AccountDatabaseCollection()
                {

                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool CollectMapping()
                {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal static bool ConnectMapping()
                {
                    return true;
                }

                static AccountDatabaseCollection()
                {
                    MetaPiping.Mappers.ConfigurationParamsMapper.PrintMapper();
                }
#pragma warning restore
            }
        }
    }
}
