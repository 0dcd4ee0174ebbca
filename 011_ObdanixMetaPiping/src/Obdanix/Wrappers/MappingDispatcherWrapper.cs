/*
 * Attribute that can be applied several times to almost any kind of target. It carries three
 * boolean flags and one string. Each value is read and written through its own pair of non-inlined
 * methods: PushMessage/LogoutMessage, OrderMessage/ReflectMessage, DefineMessage/CreateMessage for
 * the flags, and UpdateMessage/CustomizeMessage for the string. The pairs share no state, and two
 * static helpers return constant true and false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obdanix.Wrappers
{
    /// <summary>
    /// AllowMultiple lets several instances sit on one target, and Inherited = false keeps the
    /// attribute from being reported on derived classes or overriding members.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Assembly |
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Enum |
        AttributeTargets.Method |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Interface |
        AttributeTargets.Parameter |
        AttributeTargets.Delegate,
        AllowMultiple = true,
        Inherited = false)]
    [ComVisible(true)]
    internal sealed class MappingDispatcherWrapper : Attribute
    {
        private bool m_ItemDispatcher;
        private bool roleDispatcher;
        private bool _ExceptionDispatcher;
        /// <summary>
        /// Null until UpdateMessage is called, so CustomizeMessage returns null on a fresh
        /// instance.
        /// </summary>
        private string creatorDispatcher;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LogoutMessage()
        {
            return m_ItemDispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PushMessage(bool i)
        {
            m_ItemDispatcher = i;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReflectMessage()
        {
            return roleDispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OrderMessage(bool i)
        {
            roleDispatcher = i;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CustomizeMessage()
        {
            return creatorDispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMessage(string i)
        {
            creatorDispatcher = i;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateMessage()
        {
            return _ExceptionDispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineMessage(bool i)
        {
            _ExceptionDispatcher = i;
        }

        internal static bool CheckInterceptor()
        {
            return true;
        }

        internal static bool ReadInterceptor()
        {
            return false;
        }
    }
}
