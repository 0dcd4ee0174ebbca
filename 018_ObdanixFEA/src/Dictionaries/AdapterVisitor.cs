/*
 * Marks nearly any code element, more than once per element and not passed on to subclasses, with
 * three flags and one string. Each value is reached only through a getter and setter method pair,
 * so usage syntax cannot set them as named arguments, which need public fields or properties. The
 * pairs are RemoveModel/PrintModel, EnableModel/CalculateModel, AwakeModel/CompareModel and
 * SearchModel/GetModel.
 */
using System;

namespace Obdanix.FEA.Dictionaries
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    sealed class AdapterVisitor : Attribute
    {
        bool _ItemVisitor;
        bool _MappingVisitor;
        bool singletonVisitor;
        /// <summary>
        /// Stays null until CompareModel is called; the flags start false.
        /// </summary>
        string _InstanceVisitor;
        public bool RemoveModel()
        {
            return this._ItemVisitor;
        }
        public void PrintModel(bool value)
        {
            _ItemVisitor = value;
        }
        public bool EnableModel()
        {
            return _MappingVisitor;
        }
        public void CalculateModel(bool value)
        {
            _MappingVisitor = value;
        }
        public string AwakeModel()
        {
            return _InstanceVisitor;
        }
        public void CompareModel(string value)
        {
            _InstanceVisitor = value;
        }
        public bool SearchModel()
        {
            return singletonVisitor;
        }
        public void GetModel(bool value)
        {
            singletonVisitor = value;
        }
        /// <summary>
        /// These two helpers return constants and read no attribute state.
        /// </summary>
        internal static bool PrintValue()
        {
            return true;
        }
        internal static bool CompareValue()
        {
            return false;
        }
    }
}
