using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Runtime.CompilerServices;



namespace Obdanix.PostProcessing.Pools
{
	/// <summary>
	/// Defines the <see cref="DefinitionParameterPool" />
	/// </summary>
	[global::System.AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	[ComVisible(true)]
	sealed class DefinitionParameterPool : global::System.Attribute
	{

		/// <summary>
		/// Constant predicates; they always return the value shown.
		/// </summary>
		internal static bool PopPredicate()
		{
			return true;
		}
		internal static bool SelectPredicate()
		{
			return false;
		}
		bool m_InitializerInterpreter;

		/// <summary>
		/// This property and CancelReg are the get and set halves of one field; an attribute usage
		/// sets it through CancelReg and code reads it back through ComputeReg.
		/// </summary>
		public Boolean ComputeReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_InitializerInterpreter;
			}


		}


		public Boolean CancelReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				m_InitializerInterpreter = value;
			}


		}

		bool _IteratorInterpreter;

		/// <summary>
		/// EnableReg reads what FindReg writes, since the getter and setter sit on separate
		/// properties.
		/// </summary>
		public bool EnableReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _IteratorInterpreter;
			}


		}



		public bool FindReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_IteratorInterpreter = value;
			}


		}

		string _CollectionInterpreter;

		/// <summary>
		/// RegisterReg returns the string stored through StopReg, and null if nothing was set.
		/// </summary>
		public String RegisterReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _CollectionInterpreter;
			}


		}

		public String StopReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{

				_CollectionInterpreter = value;
			}


		}
		bool _WatcherInterpreter;

		/// <summary>
		/// AssetReg reads the flag written through ResolveReg; it is false unless set.
		/// </summary>
		public bool AssetReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _WatcherInterpreter;
			}


		}

		public bool ResolveReg
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_WatcherInterpreter = value;
			}


		}
	}
}
