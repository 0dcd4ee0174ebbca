using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obdanix.MetaPiping.Me101.Importers
{
    /// <summary>
    /// May be applied many times to almost any target and is not inherited by derived types. The
    /// four fields are plain get and set pairs with no validation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct
        | AttributeTargets.Enum
        | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event
        | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
        AllowMultiple = true, Inherited = false)]
    [ComVisible(true)]
    internal sealed class SpecificationDecoratorImporter : Attribute
    {
        bool refManager;
        bool _ListManager;
        bool m_SpecificationManager;
        string m_StrategyManager;

        /// <summary>
        /// Returns false until QueryInterpreter sets it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoginInterpreter()
        {
            return refManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void QueryInterpreter(bool value)
        {
            refManager = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LogoutInterpreter()
        {
            return _ListManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteInterpreter(bool value)
        {
            _ListManager = value;
        }

        /// <summary>
        /// Returns null until CustomizeInterpreter has been called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string MoveInterpreter()
        {
            return this.m_StrategyManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CustomizeInterpreter(string value)
        {
            m_StrategyManager = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StopInterpreter()
        {
            return m_SpecificationManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PushInterpreter(bool value)
        {
            this.m_SpecificationManager = value;
        }

        internal static bool FillTests()
        {
            return true;
        }

        internal static bool CountTests()
        {
            return false;
        }
    }
}
