/*
 * Declares an attribute that can be applied many times to almost any code element and whose
 * accessor methods return fixed values. DataBlocks, a global-namespace holder of a lookup table
 * and four fixed-size struct types, sits alongside it. Every static constructor here calls
 * ImporterResolverManager.ForgotRecord, so touching a static member of any of these types runs it
 * once for that type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Obdanix.SDK.Managers;

namespace Obdanix.SDK.Configurations
{
    /// <summary>
    /// AllowMultiple lets several instances sit on one element, and Inherited = false hides it from
    /// derived classes when reflection asks for inherited attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    internal sealed class StatusOrderConfig : Attribute
    {
        private bool m_MapperInfo;

        private bool _TokenInfo;

        private bool _ProxyInfo;

        private string structInfo;

        /// <summary>
        /// Each getter returns a constant (true, or null from StartRecord), and no setter stores
        /// its argument, so values passed in are never read back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnableRecord()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CustomizeRecord(bool aValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RateRecord()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PublishRecord(bool aValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string StartRecord()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveRecord(string aValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DefineRecord()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RevertRecord(bool aValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusOrderConfig()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SetupTest()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PushTest()
        {
            return true;
        }

        static StatusOrderConfig()
        {
            ImporterResolverManager.ForgotRecord();
        }
    }
}

/// <summary>
/// Declared outside any namespace, so code refers to it as DataBlocks or global::DataBlocks.
/// </summary>
internal class DataBlocks
{
    internal static Dictionary<string, int> Lookup;

    static DataBlocks()
    {
        Obdanix.SDK.Managers.ImporterResolverManager.ForgotRecord();
    }

    /// <summary>
    /// Explicit layout with no fields and a set Size makes a value type exactly that many bytes
    /// wide (256 here), and Pack = 1 adds no padding.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 256)]
    private struct Block256
    {
        /// <summary>
        /// A struct's static constructor is not triggered by default(Block256) or a parameterless
        /// new Block256(); it runs on first access to a static member.
        /// </summary>
        static Block256()
        {
            Obdanix.SDK.Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 32)]
    private struct Block32
    {
        static Block32()
        {
            Obdanix.SDK.Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
    private struct Block16
    {
        static Block16()
        {
            Obdanix.SDK.Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 18)]
    private struct Block18
    {
        static Block18()
        {
            Obdanix.SDK.Managers.ImporterResolverManager.ForgotRecord();
        }
    }
}
