using System;

namespace Obdanix.MetaPiping.Core.Queues
{
    /// <summary>
    /// Can be placed many times on almost any target and is not inherited. Every flag defaults to
    /// false and the string defaults to null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly
                  | AttributeTargets.Class
                  | AttributeTargets.Struct
                  | AttributeTargets.Enum
                  | AttributeTargets.Method
                  | AttributeTargets.Property
                  | AttributeTargets.Field
                  | AttributeTargets.Event
                  | AttributeTargets.Interface
                  | AttributeTargets.Parameter
                  | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    internal sealed class ConfigurationBridgeQueue : Attribute
    {
        internal static bool RestartResolver()
        {
            return true;
        }

        internal static bool SelectResolver()
        {
            return false;
        }

        /// <summary>
        /// These are plain get/set pairs written as methods. Attribute named arguments can only set
        /// properties and fields, so these values cannot be given in attribute syntax.
        /// </summary>
        public bool DisableCollection()
        {
            return _CodeAttr;
        }

        public void IncludeCollection(bool value)
        {
            _CodeAttr = value;
        }

        public bool ReadCollection()
        {
            return valueAttr;
        }

        public void RevertCollection(bool value)
        {
            valueAttr = value;
        }

        public String SetAttr()
        {
            return configurationAttr;
        }

        public void RegisterAttr(String value)
        {
            configurationAttr = value;
        }

        public bool LoginAttr()
        {
            return _ObjectAttr;
        }

        public void SelectAttr(bool value)
        {
            _ObjectAttr = value;
        }


        private bool _CodeAttr = false;
        private bool valueAttr = false;
        private bool _ObjectAttr = false;
        private String configurationAttr = null;
    }
}
