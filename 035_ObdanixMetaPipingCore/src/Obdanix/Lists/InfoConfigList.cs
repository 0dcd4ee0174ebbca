using System;
using System.Runtime.CompilerServices;

namespace Obdanix.Lists
{
    /// <summary>
    /// Can be applied to almost any target, several times, and is not inherited. It only stores
    /// three flags and a string through paired getters and setters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
        AllowMultiple = true, Inherited = false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    internal sealed class InfoConfigList : System.Attribute
    {
        private bool m_MerchantInterpreter;
        private bool iteratorInterpreter;
        private bool _PrinterInterpreter;
        private string m_PrototypeInterpreter;

        
        internal static bool FindRepository()
        {
            return true;
        }

        internal static bool NewRepository()
        {
            return false;
        }
     
        /// <summary>
        /// Each Calc/Visit, Disable/Run, Concat/Start and Interrupt/Define pair reads and writes
        /// one field. The fields start as false or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CalcIssuer()
        {
            return m_MerchantInterpreter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitIssuer(bool value)
        {
            m_MerchantInterpreter = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DisableIssuer()
        {
            return iteratorInterpreter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RunIssuer(bool value)
        {
            iteratorInterpreter = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConcatIssuer()
        {
            return m_PrototypeInterpreter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartIssuer(string value)
        {
            m_PrototypeInterpreter = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InterruptIssuer()
        {
            return _PrinterInterpreter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineIssuer(bool value)
        {
            _PrinterInterpreter = value;
        }
    }
} // Namespace
