/*
 * An attribute holding three bool values and one string, each read and written through its own
 * pair of methods: Read/Write, Enable/Restart, Calculate/Manage and Asset/Flush. The methods are
 * marked SpecialName, the flag that property accessors carry, though no property declares them.
 * Until a setter runs, the bools read false and the string reads null.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Obdanix.Wrappers
{
	/// <summary>
	/// AllowMultiple = true lets the attribute appear more than once on one target. Inherited =
	/// false keeps lookups on derived types from seeing it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
	                AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
	                AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
		AllowMultiple = true, Inherited = false)]
	[ComVisible(true)]
	internal sealed class TemplatePoolWrapper : Attribute
	{
		private bool m_ValueStub = false;

		private bool _IdentifierStub;
		private bool _ErrorStub;
		/// <summary>
		/// Stays null until FlushDecorator assigns it, so AssetDecorator can return null.
		/// </summary>
		private string m_TestsStub;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool ReadDecorator()
		{
			return m_ValueStub;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void WriteDecorator(bool value)
		{
			m_ValueStub = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool EnableDecorator()
		{
			return _IdentifierStub;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void RestartDecorator(bool value)
		{
			_IdentifierStub = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public string AssetDecorator()
		{
			return m_TestsStub;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void FlushDecorator(string value)
		{
			m_TestsStub = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool CalculateDecorator()
		{
			return _ErrorStub;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void ManageDecorator(bool value)
		{
			_ErrorStub = value;
		}

		internal static bool CalcMock()
		{
			return true;
		}

		internal static bool PatchMock()
		{
			return false;
		}
	}
}
