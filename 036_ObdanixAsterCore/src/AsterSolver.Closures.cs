/*
 * Nested helpers of AsterSolver that serve as filter predicates and shared state for the solver's
 * queries. Each small sealed class holds one public value (a node, a case number, a case, an
 * event, a level name or a link), and its instance method tests a candidate against that value.
 * The field must be set before the predicate runs, because the method reads it on every call.
 * AdapterAttributeException carries stateless tests on element type, nonzero values, mass model
 * and load category. WriterMapperConnector gathers result arrays, peak ratios, a dispatcher and
 * warning holders into one object.
 */
using System;
using System.Windows.Threading;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.Core
{
	public partial class AsterSolver: IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
	{
		private sealed partial class AdapterAttributeException
		{
			/// <summary>The one instance whose predicates the solver's queries use.</summary>
			internal static readonly AdapterAttributeException k = new AdapterAttributeException();

			/// <summary>
			/// Returns true for a Bellow, a Spring whose IsDynamic is false, or a Matrix; anything
			/// else gives false.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool PopToken(Element x)
			{
				if (x is Bellow)
				{
					return true;
				}
				// A dynamic Spring fails this check and falls through to the Matrix test below.
				Spring spring = x as Spring;
				if (spring != null && !spring.IsDynamic)
				{
					return true;
				}
				return x is Matrix;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool SelectToken(Link l)
			{
				return l is NodeLink;
			}

			/// <summary>
			/// The comparison is exact: -0.0 equals 0.0 and is rejected, while NaN differs from 0.0
			/// and is accepted.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool SetupToken(double x)
			{
				return x != 0.0;
			}

			/// <summary>
			/// Same test as SetupToken: exact nonzero, so NaN passes and -0.0 does not.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool InsertToken(double x)
			{
				return x != 0.0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool SetToken(StaticCase sc)
			{
				// Accepts every static case whose Category is anything other than superElement.
				return sc.Category != LoadCategory.superElement;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool ReadToken(Element x)
			{
				// Rejects only elements whose MassModel is None.
				return x.MassModel != MassModel.None;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool ChangeToken(Element e)
			{
				return e is Pipe;
			}

			/// <summary>
			/// ComputeToken and CollectToken run the same Bend test.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool ComputeToken(Element x)
			{
				return x is Bend;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool PrintToken(Element x)
			{
				return x is Reducer;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool CollectToken(Element x)
			{
				return x is Bend;
			}

			/// <summary>
			/// These static methods and their counterparts in the other nested classes return
			/// constants: the first of each pair true, the second false.
			/// </summary>
			internal static bool SortConnection()
			{
				return true;
			}

			internal static bool CountConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Matches a StructLink against the node stored in the node field.
		/// </summary>
		private sealed class ConnectionTokenMap
		{
			public Node node;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ConnectionTokenMap()
			{
				// Each nested class's constructor makes this same call before any field is set.
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool ResetToken(StructLink s)
			{
				// The cast to Restraint throws InvalidCastException if s is not a Restraint. The
				// comparison is by reference, so a different Node object with the same name does
				// not match. With node left null, a match occurs only for restraints whose Node is
				// null.
				return ((Restraint)(object)s).Node == (object)node;
			}

			internal static bool PublishConnection()
			{
				return true;
			}

			internal static bool PopConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Selects the LoadCase whose Number equals caseNumber. HelperCandidateProperty and
		/// Property follow the same pattern with their own method names.
		/// </summary>
		private sealed class InterpreterTokenMap
		{
			public int caseNumber;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public InterpreterTokenMap()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool RestartToken(LoadCase x)
			{
				// With caseNumber at its default of 0, only load cases numbered 0 match.
				return x.Number == caseNumber;
			}

			internal static bool CollectConnection()
			{
				return true;
			}

			internal static bool ForgotConnection()
			{
				return false;
			}
		}

		private sealed class HelperCandidateProperty
		{
			public int caseNumber;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public HelperCandidateProperty()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool InstantiateToken(LoadCase x)
			{
				return x.Number == caseNumber;
			}

			internal static bool FlushConnection()
			{
				return true;
			}

			internal static bool OrderConnection()
			{
				return false;
			}
		}

		private sealed class Property
		{
			public int caseNumber;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Property()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool ExcludeToken(LoadCase x)
			{
				return x.Number == caseNumber;
			}

			internal static bool InvokeConnection()
			{
				return true;
			}

			internal static bool ListConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Matches THFEvent items whose Name equals the Event of the stored THFCase.
		/// </summary>
		private sealed class Product
		{
			public THFCase thfcase;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Product()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool PublishToken(THFEvent th)
			{
				// String equality here compares values, not references. thfcase must be assigned
				// before the call, or reading Event throws NullReferenceException.
				return th.Name == thfcase.Event;
			}

			internal static bool ConnectConnection()
			{
				return true;
			}

			internal static bool PostConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Matches RSpectrum items whose Event equals that of the stored RPrimCase. Printer does
		/// the same for an RSecCase.
		/// </summary>
		private sealed class DecoratorListStatus
		{
			public RPrimCase rcase;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public DecoratorListStatus()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool EnableToken(RSpectrum r)
			{
				return r.Event == rcase.Event;
			}

			internal static bool ChangeConnection()
			{
				return true;
			}

			internal static bool AssetConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Matches RLevel items by Name against lv. Two null names count as equal, so an unset lv
		/// matches levels whose Name is null. Context works the same way.
		/// </summary>
		private sealed class Event
		{
			public string lv;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Event()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool StopToken(RLevel l)
			{
				return l.Name == lv;
			}

			internal static bool RemoveConnection()
			{
				return true;
			}

			internal static bool CalculateConnection()
			{
				return false;
			}
		}

		private sealed class Printer
		{
			public RSecCase rcase;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Printer()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool MoveToken(RSpectrum r)
			{
				return r.Event == rcase.Event;
			}

			internal static bool StopConnection()
			{
				return true;
			}

			internal static bool PushConnection()
			{
				return false;
			}
		}

		private sealed class Context
		{
			public string lv;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Context()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool RemoveToken(RLevel l)
			{
				return l.Name == lv;
			}

			internal static bool LoginConnection()
			{
				return true;
			}

			internal static bool SelectConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Holds one StaticCase and offers two tests: one compares by its own Number, the other by
		/// its RefCase's Number.
		/// </summary>
		private sealed class MethodCandidateMessage
		{
			public StaticCase lc0;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public MethodCandidateMessage()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool CallToken(StaticCase l)
			{
				return l.Number == lc0.Number;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool ViewToken(StaticCase l)
			{
				// Throws NullReferenceException when lc0 has no RefCase.
				return l.Number == lc0.RefCase.Number;
			}

			internal static bool DestroyConnection()
			{
				return true;
			}

			internal static bool CompareConnection()
			{
				return false;
			}
		}

		/// <summary>
		/// Finds a Node whose Name equals the name of the link's ExternalNode. Both link and its
		/// ExternalNode must be non-null.
		/// </summary>
		private sealed class FieldListStatus
		{
			public NodeLink link;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public FieldListStatus()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool RevertToken(Node n)
			{
				return n.Name == link.ExternalNode.Name;
			}

			internal static bool AwakeConnection()
			{
				return true;
			}

			internal static bool InterruptConnection()
			{
				return false;
			}
		}

		private sealed partial class WriterMapperConnector
		{
			/// <summary>
			/// Shared state for one result-writing pass, kept together so the solver's steps can
			/// read and fill the same arrays.
			/// </summary>
			public Dispatcher monDispatcher;

			public Struct updateProgress;

			/// <summary>
			/// Refers back to the owning solver instance.
			/// </summary>
			public AsterSolver bc;

			/// <summary>
			/// The displacement, reaction, force and restraint-force arrays come in sets under the
			/// int, lset and env prefixes, plus a set without a prefix.
			/// </summary>
			public double[] intDisplacements;

			public double[] intReactions;

			public double[] intForces;

			public double[] intRestraintForces;

			public double[] lsetDisplacements;

			public double[] lsetReactions;

			public double[] lsetForces;

			public double[] lsetRestraintForces;

			public double[] envDisplacements;

			public double[] envReactions;

			public double[] envForces;

			public double[] envRestraintForces;

			/// <summary>
			/// Link forces use three indices and link displacements two.
			/// </summary>
			public double[,,] linkForces;

			public double[,] linkDispls;

			/// <summary>
			/// Stores a jagged array per ExternalCase. eSigned and eDynamic keep one flag for each
			/// such case.
			/// </summary>
			public Dictionary<ExternalCase, double[][]> linkSolutions;

			public Dictionary<ExternalCase, bool> eSigned;

			public Dictionary<ExternalCase, bool> eDynamic;

			/// <summary>
			/// Counts paired with two-dimensional index tables, split between force and friction
			/// components.
			/// </summary>
			public int[] nbLinkForceComponents;

			public int[] nbLinkFrictionComponents;

			public int[,] linkForceComponents;

			public int[,] linkFrictionComponents;

			public bool[] sameLinkForceComponents;

			/// <summary>
			/// One two-dimensional matrix per entry.
			/// </summary>
			public double[][,] flexibilities;

			public double[] displacements;

			/// <summary>
			/// Bounds of an element index range.
			/// </summary>
			public int firstElem;

			public int lastElem;

			public double[] reactions;

			public double[] forces;

			public double[] restraintForces;

			/// <summary>
			/// Each ratio field sits beside the node or element where it was found and the case
			/// that produced it. Creep and fatigue keep only the element, with no case.
			/// </summary>
			public double maxClampRatio;

			public Node maxClampNode;

			public CombiCase maxClampCase;

			public double maxStressRatio;

			public Element maxStressElem;

			public LoadCase maxStressCase;

			public double maxJointRatio;

			public Element maxJointElem;

			public LoadCase maxJointCase;

			public double maxAnchorRatio;

			public Node maxAnchorNode;

			public LoadCase maxAnchorCase;

			public double maxCreepRatio;

			public Element maxCreepElem;

			public double maxFatigueRatio;

			public Element maxFatigueElem;

			/// <summary>
			/// Warning holders used alongside monDispatcher and updateProgress.
			/// </summary>
			public ServerCandidateProperty closeWarnings;

			public ModelCandidateMessage showWarnings;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public WriterMapperConnector()
			{
				Pages.Indexer.SLV0fFIsptsZtjvFft17();
			}
		}
	}
}
