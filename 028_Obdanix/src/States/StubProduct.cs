using System;
using System.Runtime.CompilerServices;

namespace Obdanix.States
{
	/// <summary>
	/// This attribute can be placed on almost any target, several times per target, and is not
	/// inherited. It holds three flags and one string, read and set through the methods below.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	[global::System.Runtime.InteropServices.ComVisible(true)]
	sealed class StubProduct : System.Attribute
	{
		private bool _FactoryProduct;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool RunAlgo()
		{
			return this._FactoryProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void ListAlgo(bool value)
		{
			this._FactoryProduct = value;
		}

		private bool _ErrorProduct;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool InstantiateAlgo()
		{
			return this._ErrorProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetAlgo(bool value)
		{
			this._ErrorProduct = value;
		}

		private string predicateProduct;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public string ConnectAlgo()
		{
			return this.predicateProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void PrintAlgo(string value)
		{
			this.predicateProduct = value;
		}

		private bool _MethodProduct;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool VisitAlgo()
		{
			return this._MethodProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void ManageAlgo(bool value)
		{
			this._MethodProduct = value;
		}

		internal static bool UpdateCreator()
		{
			return true;
		}

		internal static bool GetCreator()
		{
			return false;
		}
	}
}
