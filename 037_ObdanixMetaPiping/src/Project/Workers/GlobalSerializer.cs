using System;
using System.Security;
using System.Runtime.InteropServices;
using Window = System.Windows.Window;
using System.Runtime.CompilerServices;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using RowDefinition = System.Windows.Controls.RowDefinition;

#pragma warning disable

namespace Obdanix.MetaPiping.Project.Workers
{
    /// <summary>
    /// An attribute carrying three flags and a string through method pairs instead of properties.
    /// It can be used on almost any target, and more than once on the same target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class |
      AttributeTargets.Struct | AttributeTargets.Enum
      | AttributeTargets.Method | AttributeTargets.Property |
      AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
      AttributeTargets.Parameter | AttributeTargets.Delegate,
      AllowMultiple = true, Inherited = false)]
    [ComVisible(true)]
    internal sealed class GlobalSerializer : Attribute
    {
        private bool tokenizerSerializer;
        private bool _InterceptorSerializer;
        private bool definitionSerializer;

        /// <summary>
        /// Each get/set pair reads and writes a single backing field, with no validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CountWrapper()
        {
            return tokenizerSerializer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConcatWrapper(bool value)
        {
            tokenizerSerializer = value;
        }

        private string m_SetterSerializer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ViewWrapper()
        {
            return m_SetterSerializer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ManageWrapper(string value)
        {
            m_SetterSerializer = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SearchWrapper()
        {
            return _InterceptorSerializer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestartWrapper(bool value)
        {
            _InterceptorSerializer = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PrintWrapper()
        {
            return definitionSerializer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CollectWrapper(bool value)
        {
            definitionSerializer = value;
        }
        internal static bool DestroyError()
        {
            return true;
        }
        internal static bool CompareError()
        {
            return false;
        }
    }
}
