/*
 * An attribute class that can be placed on almost any code element, more than once per element,
 * and carries three boolean flags and one string. Each value is read and written only through its
 * own getter/setter method pair. The pairs share no logic, so setting one never changes another.
 * Two static methods return fixed constants and use no instance state.
 */
using System;
using System.Runtime.InteropServices;

namespace Obdanix.Home.Script.Dictionaries
{
  [ComVisible(true)]
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum 
    | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event 
    | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
  internal sealed class PropertyAuthenticationDic : Attribute
  {
    /// <summary>
    /// Read by FillItem and set by PatchItem; it stays false until PatchItem is called.
    /// </summary>
    private bool m_DescriptorItem;

    /// <summary>
    /// Read by RevertItem and set by PushMock; it stays false until PushMock is called.
    /// </summary>
    private bool threadItem;

    /// <summary>
    /// Read by ExcludeMock and set by ChangeMock; it stays false until ChangeMock is called.
    /// </summary>
    private bool _TaskItem;

    /// <summary>
    /// Read by LoginMock and set by SortMock; it stays null until SortMock is called.
    /// </summary>
    private string m_ServiceItem;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool FillItem()
    {
      return m_DescriptorItem;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void PatchItem(bool value)
    {
      m_DescriptorItem = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool RevertItem()
    {
      return threadItem;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void PushMock(bool value)
    {
      threadItem = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public string LoginMock()
    {
      return m_ServiceItem;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void SortMock(string value)
    {
      m_ServiceItem = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool ExcludeMock()
    {
      return _TaskItem;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void ChangeMock(bool value)
    {
      _TaskItem = value;
    }

    /// <summary>
    /// Always returns true and reads no state.
    /// </summary>
    internal static bool CheckPolicy()
    {
      return true;
    }

    /// <summary>
    /// Always returns false and reads no state.
    /// </summary>
    internal static bool MapPolicy()
    {
      return false;
    }
  }
}
