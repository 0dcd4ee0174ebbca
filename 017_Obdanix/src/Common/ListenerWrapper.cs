using System;
using System.Runtime.InteropServices;

namespace Obdanix.Common
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An attribute holding three flags and one string, each read and written through a pair of
    /// methods. It may be applied repeatedly to almost any target and is not inherited by derived
    /// types.
    /// </summary>
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    internal sealed class ListenerWrapper : Attribute
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool SelectField()
        {
            // Pairs with EnableField; the value is false until set.
            return comparatorWrapper;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void EnableField(bool e)
        {
            comparatorWrapper = e;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool NewField()
        {
            // Pairs with InsertField; the value is false until set.
            return serverWrapper;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void InsertField(bool e)
        {
            serverWrapper = e;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public string StartField()
        {
            // Pairs with CustomizeField; the value is null until set.
            return databaseWrapper;
        }
        internal static bool SearchProccesor()
        {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void CustomizeField(string e)
        {
            databaseWrapper = e;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool SearchField()
        {
            // Pairs with DestroyField; the value is false until set.
            return roleWrapper;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void DestroyField(bool e)
        {
            roleWrapper = e;
        }
        internal static bool FindProccesor()
        {
            return false;
        }
        private bool comparatorWrapper;
        private bool serverWrapper;
        private bool roleWrapper;
        private string databaseWrapper;
    }
}
