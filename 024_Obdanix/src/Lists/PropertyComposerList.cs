namespace Obdanix.Lists
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The attribute is allowed on almost every target and may be repeated. Subclasses do not
	/// inherit it.
	/// </summary>
	[ComVisible(true), AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	internal sealed class PropertyComposerList : Attribute
	{
		private bool proccesorManager;
		private bool _PredicateManager;
		private bool m_FieldManager;
		private string _ParamManager;
		   
		/// <summary>
		/// Each getter and setter pair below wraps one private field. The pairs are
		/// NewInterpreter/CountInterpreter, FillInterpreter/DeleteInterpreter,
		/// PopInterpreter/CalcInterpreter and GetInterpreter/MapInterpreter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool NewInterpreter()
		{
			return this.proccesorManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CountInterpreter(bool count)
		{
			this.proccesorManager = count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool FillInterpreter()
		{
			return this._PredicateManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteInterpreter(bool isBool)
		{
			this._PredicateManager = isBool;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string PopInterpreter()
		{
			return this._ParamManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CalcInterpreter(string param)
		{
			this._ParamManager = param;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetInterpreter()
		{
			return this.m_FieldManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MapInterpreter(bool isValidation)
		{
			this.m_FieldManager = isValidation;
		}

		internal static bool UpdateMethod()
		{
			return true;
		}

		internal static bool GetMethod()
		{
			return false;
		}
	}
}
