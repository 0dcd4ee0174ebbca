/*
 * Declares a sealed attribute that most kinds of targets can carry, several times per target, and
 * that is not inherited by derived types. It stores three boolean flags and one string, each
 * exposed through a read-write property whose accessors are marked not to be inlined. The two
 * static methods return the constants true and false and read no state.
 */
using System;

namespace Obdanix.Resolver
{
    /// <summary>
    /// AllowMultiple = true lets one target carry several instances, and Inherited = false means a
    /// derived class or overriding member does not report this attribute when attributes are
    /// queried through inheritance.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Parameter | System.AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    sealed class ExceptionMerchantResolver : System.Attribute
    {
        /// <summary>
        /// The backing fields do not pair with the properties in declaration order: _FieldClass
        /// backs ValidateTest, _ServerClass backs VisitTest, m_ProductClass backs WriteMerchant and
        /// consumerClass backs DeleteMerchant.
        /// </summary>
        bool _FieldClass;
        bool _ServerClass;
        bool m_ProductClass;
        string consumerClass;

        public bool ValidateTest
        {
            // NoInlining keeps each accessor as a separate call in JIT output instead of folding
            // it into the caller.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _FieldClass; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _FieldClass = value; }
        }

        public bool VisitTest
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _ServerClass; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _ServerClass = value; }
        }

        /// <summary>
        /// Holds a string that stays null until the setter runs, since no constructor assigns it.
        /// </summary>
        public string DeleteMerchant
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return consumerClass; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { consumerClass = value; }
        }

        public bool WriteMerchant
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ProductClass; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ProductClass = value; }
        }
        /// <summary>
        /// Returns a constant without touching any instance or static state.
        /// </summary>
        internal static bool WriteThread()
        {
            return true;
        }
        internal static bool LogoutThread()
        {
            return false;
        }
    }
}
