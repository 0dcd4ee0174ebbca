/*
 * Builds per-element, per-load-set input arrays from the model and its solved cases: expansion
 * coefficients, temperatures, a material property and pressures, then end moments of moment cases,
 * of operating weight and of fatigue-flagged combinations. Only Pipe, Branch, Bend and Reducer
 * elements get values; other rows stay zero, and rows follow the order of model.Elements. A load
 * set whose reference, pressure or moment case matches an earlier load set's copies that earlier
 * column instead of computing it again. Problems are added to Warnings and make the bool methods
 * return false.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.Wrappers;
using Newtonsoft.Json.Linq;

namespace Obdanix.MetaPiping.Core
{
	public partial class PipingCode : CalculationCode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void GetLoadSetData(out double[,] lsetAlpha,
									  out double[,] lsetT,
									  out double[,] lsetSm,
									  out double[,] lsetP)
		{
			int nbElements= model.Elements.Count;
			int nbLoadSets= model.LoadSets.Count;
			lsetAlpha= new double[nbElements, nbLoadSets];

			// The coefficient is cached across consecutive elements and read again only when the
			// material object or room temperature changes, so runs of identical pipes cost one
			// lookup.
			Material lastMaterial= null;
			double lastTemperature= 0.0;
			double alpha= 0.0;
			bool thermalDefined= false;

			for (int h= 0; h < model.Elements.Count; h++)
			{
				Element element= model.Elements[h];
				if (!(element is Pipe || element is Branch || element is Bend || element is Reducer))
					continue;

				Element supElement= model.FindSupElement(element);
				double roomTemperature= element.RoomTemperature ?? model.DefaultRoomTemperature;
				if (element.Material != lastMaterial || roomTemperature != lastTemperature)
				{
					lastMaterial= element.Material;
					lastTemperature= roomTemperature;
					alpha= lastMaterial.GetProperty(AnnotationInterpreter.HiddenString(2552), roomTemperature, 0.0);
					thermalDefined= lastMaterial.DefinedThermalProperties();
				}

				for (int m= 0; m < model.LoadSets.Count; m++)
				{
					ThermalCase thermalCase= model.LoadSets[m].ThermalCase;
					Transient transient= thermalCase != null ? thermalCase.GetTransient(supElement) : null;
					if (transient == null)
						continue;

					// The material's own value wins when its thermal properties are defined;
					// otherwise a positive transient coefficient replaces it. Load sets with no
					// thermal case or transient leave 0.
					lsetAlpha[h, m]= thermalDefined || transient.PipeRoomExpansionCoefficient <= 0.0
						? alpha
						: transient.PipeRoomExpansionCoefficient;
				}
			}

			lsetT= new double[nbElements, nbLoadSets];
			lsetSm= new double[nbElements, nbLoadSets];

			for (int p= 0; p < nbLoadSets; p++)
			{
				RefCaseMatch refCaseMatch= new RefCaseMatch();
				refCaseMatch.lc= model.LoadSets[p].RefCase;
				// FindIndex returns the first match, and load set p matches itself, so r is never
				// above p: a smaller r points to a column already filled.
				int r= model.LoadSets.FindIndex(refCaseMatch.HasRefCase);
				if (r != -1 && r != p)
				{
					for (int s= 0; s < nbElements; s++)
					{
						lsetT[s, p]= lsetT[s, r];
						lsetSm[s, p]= lsetSm[s, r];
					}
					continue;
				}

				for (int t= 0; t < nbElements; t++)
				{
					Element element= model.Elements[t];
					if (!(element is Pipe || element is Branch || element is Bend || element is Reducer))
						continue;

					Element supElement= model.FindSupElement(element);
					double temperature= element.RoomTemperature ?? model.DefaultRoomTemperature;
					// Without a reference case having operating conditions, the element's room
					// temperature is used.
					if (refCaseMatch.lc != null && refCaseMatch.lc.OperatingConditions != null)
						temperature= refCaseMatch.lc.GetOperatingCondition(supElement).Temperature;

					lsetT[t, p]= temperature;
					lsetSm[t, p]= supElement.Material.GetProperty(AnnotationInterpreter.HiddenString(3464), temperature, 0.0);
					// A NaN from the first property falls back to a second property at the same
					// temperature.
					if (double.IsNaN(lsetSm[t, p]))
						lsetSm[t, p]= supElement.Material.GetProperty(AnnotationInterpreter.HiddenString(2220), temperature, 0.0);
				}
			}

			lsetP= new double[nbElements, nbLoadSets];

			for (int y= 0; y < nbLoadSets; y++)
			{
				PressureCaseMatch pressureCaseMatch= new PressureCaseMatch();
				pressureCaseMatch.lc= model.LoadSets[y].PressureCase;
				// Load sets with no pressure case or no operating conditions keep pressure 0, and
				// any later load set with the same case copies those zeros.
				if (pressureCaseMatch.lc == null || pressureCaseMatch.lc.OperatingConditions == null)
					continue;

				int sameCase= model.LoadSets.FindIndex(pressureCaseMatch.HasPressureCase);
				if (sameCase != -1 && sameCase != y)
				{
					for (int s= 0; s < nbElements; s++)
						lsetP[s, y]= lsetP[s, sameCase];
					continue;
				}

				for (int av= 0; av < nbElements; av++)
				{
					Element element= model.Elements[av];
					if (!(element is Pipe || element is Branch || element is Bend || element is Reducer))
						continue;

					Element supElement= model.FindSupElement(element);
					lsetP[av, y]= pressureCaseMatch.lc.GetOperatingCondition(supElement).Pressure;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool GetLoadSetMoments(out double[,,,] lsetMom,
										 out double[,,] lsetWeight,
										 out double[,,,] lsetFlag,
										 out int[] flagCyc)
		{
			int nbElements= model.Elements.Count;
			int nbLoadSets= model.LoadSets.Count;
			// Flat index is ((element*2+end)*nbLoadSets+loadSet)*3+component, so dst starts at
			// loadSet*3 and each step of loadSetStride moves to the next end or element.
			lsetMom= new double[nbElements, 2, nbLoadSets, 3];
			// The solver returns 12 values per element; offsets 3 to 5 are read as the first end's
			// moments and 9 to 11 as the second end's.
			double[] forces= new double[nbElements * 12];

			for (int f= 0; f < nbLoadSets; f++)
			{
				MomentCaseMatch momentCaseMatch= new MomentCaseMatch();
				momentCaseMatch.lc= model.LoadSets[f].MomentCase;
				if (momentCaseMatch.lc == null)
					continue;

				int dst= f * 3;
				int loadSetStride= nbLoadSets * 3;
				int sameCase= model.LoadSets.FindIndex(momentCaseMatch.HasMomentCase);
				if (sameCase != -1 && sameCase != f)
				{
					int src= sameCase * 3;
					for (int m= 0; m < nbElements; m++)
					{
						for (int n= 0; n < 2; n++)
						{
							// Copies 24 bytes, three doubles, per element end from the earlier
							// load set's slot to this one.
							Buffer.BlockCopy(lsetMom, src * 8, lsetMom, dst * 8, 24);
							dst += loadSetStride;
							src += loadSetStride;
						}
					}
					continue;
				}

				solution.GetForces(momentCaseMatch.lc.Number, -1, ref forces);
				// Example with 4 load sets and f=1: stride 12, element 0 writes at 3 and 15,
				// element 1 reads forces from 15 and 21 and writes at 27 and 39.
				int p= 3;
				for (int q= 0; q < nbElements; q++)
				{
					Element element= model.Elements[q];
					if (element is Pipe || element is Branch || element is Bend || element is Reducer)
					{
						Buffer.BlockCopy(forces, p * 8, lsetMom, dst * 8, 24);
						Buffer.BlockCopy(forces, (p + 6) * 8, lsetMom, (dst + loadSetStride) * 8, 24);
					}
					dst += loadSetStride * 2;
					p += 12;
				}
			}

			// Layout is [element, end, component]: each element takes 6 doubles, and the second
			// end starts 3 after the first.
			lsetWeight= new double[nbElements, 2, 3];
			StaticCase weightCase= model.StaticCases.Find(LookupFilters.Instance.IsOperatingWeight);
			if (weightCase == null)
			{
				// Without an operating weight case the weight moments stay zero, but the method's
				// result is not changed.
				Warnings.Add(AnnotationInterpreter.HiddenString(7696));
			}
			else
			{
				solution.GetForces(weightCase.Number, -1, ref forces);
				int s= 0;
				int t= 3;
				for (int u= 0; u < nbElements; u++)
				{
					Element element= model.Elements[u];
					if (element is Pipe || element is Branch || element is Bend || element is Reducer)
					{
						Buffer.BlockCopy(forces, t * 8, lsetWeight, s * 8, 24);
						Buffer.BlockCopy(forces, (t + 6) * 8, lsetWeight, (s + 3) * 8, 24);
					}
					s += 6;
					t += 12;
				}
			}

			flagCyc= new int[9];
			lsetFlag= new double[nbElements, 2, 9, 3];
			bool result= true;

			foreach (CombiCase combiCase in model.CombiCases.Where(LookupFilters.Instance.HasFatigueFlag))
			{
				// Flag 0 never gets here because of the filter. Code '7' allows only flag 1 and
				// Code 'R' flags 1 to 3, since these codes spread each flag over three slots.
				if (combiCase.Flag < 0 || combiCase.Flag > 9
					|| (Code == '7' && combiCase.Flag > 1)
					|| (Code == 'R' && combiCase.Flag > 3))
				{
					Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(7700), combiCase.Number, combiCase.Title));
					result= false;
					continue;
				}

				int y= combiCase.Flag - 1;
				if (Code == '7' || Code == 'R')
				{
					// For codes '7' and 'R' the slot is (flag-1)*3 plus 1 for TY 1 or 2 for TY 6;
					// e.g. flag 2 with TY 6 gives y=5. Other codes use flag-1 directly, 0 to 8.
					y *= 3;
					if (combiCase.TY == 1)
						y++;
					else if (combiCase.TY == 6)
						y += 2;
				}

				// At least one cycle is stored; a later combination with the same slot overwrites
				// both cycles and moments.
				flagCyc[y]= Math.Max(combiCase.NbCycles, 1);
				solution.GetForces(combiCase.Number, -1, ref forces);

				// Layout is [element, end, slot, component]: 54 doubles per element, 27 per end, 3
				// per slot.
				int z= y * 3;
				int af= 3;
				for (int av= 0; av < nbElements; av++)
				{
					Element element= model.Elements[av];
					if (element is Pipe || element is Branch || element is Bend || element is Reducer)
					{
						Buffer.BlockCopy(forces, af * 8, lsetFlag, z * 8, 24);
						Buffer.BlockCopy(forces, (af + 6) * 8, lsetFlag, (z + 27) * 8, 24);
					}
					z += 54;
					af += 12;
				}
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool GetPressureCaseIndices(out int[] prIndices)
		{
			prIndices= new int[model.LoadSets.Count];
			bool result= true;

			for (int b= 0; b < model.LoadSets.Count; b++)
			{
				// Load sets with flag 0 are skipped and keep index 0, not -1.
				if (model.LoadSets[b].Flag == 0)
					continue;

				prIndices[b]= -1;
				for (int c= 0; c < model.LoadSets.Count; c++)
				{
					// Matches by object identity: the index is the first load set whose moment
					// case is this load set's pressure case, so that load set's column of lsetMom
					// holds the moments of the pressure case.
					if (ReferenceEquals(model.LoadSets[c].MomentCase, model.LoadSets[b].PressureCase))
					{
						prIndices[b]= c;
						break;
					}
				}

				// The entry stays -1, a warning names the pressure case number, and checking goes
				// on for the remaining load sets.
				if (prIndices[b] == -1)
				{
					Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(7704), model.LoadSets[b].PressureCase.Number));
					result= false;
				}
			}

			return result;
		}

		// Conditions of the lookups above, held as the compiler holds a lambda's captured case.
		private sealed class RefCaseMatch
		{
			public StaticCase lc;

			internal bool HasRefCase(LoadSet loadSet)
			{
				return loadSet.RefCase == lc;
			}
		}

		private sealed class PressureCaseMatch
		{
			public StaticCase lc;

			internal bool HasPressureCase(LoadSet loadSet)
			{
				return loadSet.PressureCase == lc;
			}
		}

		private sealed class MomentCaseMatch
		{
			public LoadCase lc;

			internal bool HasMomentCase(LoadSet loadSet)
			{
				return loadSet.MomentCase == lc;
			}
		}

		private sealed class LookupFilters
		{
			/// <summary>
			/// A single shared instance; it holds no state, so its filters can be passed as
			/// delegates anywhere.
			/// </summary>
			public static readonly LookupFilters Instance = new LookupFilters();

			// The branch's first and last pipes, which take the stresses of the branch end at
			// the tee.
			internal bool IsPipe(Element element)
			{
				return element is Pipe;
			}

			internal bool IsPipeFromEnd(Element element)
			{
				return element is Pipe;
			}

			// The operating weight case gives the weight moments of the load sets.
			internal bool IsOperatingWeight(StaticCase staticCase)
			{
				return staticCase.Category == LoadCategory.OperatingWeight;
			}

			// Combinations without a fatigue flag are not part of the cycles, as load sets with
			// flag 0 are not.
			internal bool HasFatigueFlag(CombiCase combiCase)
			{
				// Flag values are range-checked later, in GetLoadSetMoments.
				return combiCase.Flag != 0;
			}
		}
	}
}
