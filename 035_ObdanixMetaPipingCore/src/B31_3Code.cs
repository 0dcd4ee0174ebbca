/*
 * Stress checks for piping elements under the ASME B31.3 rules, built on PipingCode. CalculateSIFs
 * must run first. It fills per-element, per-end section properties and the SIFs table, which has
 * two end rows plus a middle row with eight factor slots each. Those values come from the B31J
 * helpers, tee data and user overrides. CalculateStresses then reads these arrays for each element
 * from firstElem to lastElem, with end forces taken from the solution for a single load case or a
 * weighted combination. For each checked end it picks the equation's allowable from material
 * properties, writes one output row, and stores ratio, stress, allowable and components in the
 * flat stresses array. CalculateThermalStress reads the same arrays, and DisposeSIFs releases
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
	// Modeler class declaration for ASME B31.3
	public class B31_3Code : PipingCode
	{
		/// <summary>
		/// Passes all four settings to the base class, then appends eight slot names, so
		/// SIFList.Count (nb in CalculateSIFs) is eight more than whatever the base constructor put
		/// in the list.
		/// </summary>
		public B31_3Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
		    : base(code, edition, pressureStiffening, branchModeling)
		{
		    // The SIF slots, in the order CalculateSIFs fills them: out-plane, in-plane, torsion
		    // and axial, then the same four for sustained stresses (the class constants).
		    SIFList.AddRange(new[] { "io", "ii", "it", "ia", "ioS", "iiS", "itS", "iaS" });
		}

		/// <summary>
		/// Positions in the third index of SIFs and in the second index of the scratch table k;
		/// they must match the order of the names added to SIFList in the constructor.
		/// </summary>
		private const int OutPlane = 0;
		private const int InPlane = 1;
		private const int Torsion = 2;
		private const int Axial = 3;
		private const int SustainedOutPlane = 4;
		private const int SustainedInPlane = 5;
		private const int SustainedTorsion = 6;
		private const int SustainedAxial = 7;

		#region Equation Implementation

		/// <summary>
		/// Per element and end (second index 0 or 1): A is the metal area and Ai the bore area from
		/// the nominal diameters; Ac, Aic and Zc are the same area quantities and the section
		/// modulus after corrosion shrinks the outside and erosion grows the inside. All are
		/// indexed by element Index and filled by CalculateSIFs.
		/// </summary>
		protected double[,] A, Ac, Ai, Aic, Zc;

		/// <summary>
		/// Drops every array CalculateSIFs allocates, including the inherited Z and SIFs; until
		/// CalculateSIFs runs again, CalculateStresses and CalculateThermalStress would index a
		/// null array.
		/// </summary>
		protected override void DisposeSIFs()
		{
			Zc = null;
			Ai = null;
			Z = null;
			SIFs = null;
			A = null;
			Ac = null;
			Aic = null;
		}

        /// <summary>
        /// This is where SIFs for B31.3 is calculated.
        /// </summary>
        protected override void CalculateSIFs()
		{
			// Hands this code's warnings list to the B31J helpers before any of them is called
			// below.
			B31J.Warnings = Warnings;

			int end, i, nb = SIFList.Count;
			int count = model.Elements.Count;

			// SIFs is indexed [element, row, slot]: rows 0 and 1 are the element ends and row 2
			// the middle. Elements skipped below keep all zeros, which CalculateStresses and
			// CalculateThermalStress treat as nothing to check.
			SIFs = new double[count, 3, nb];
			Z = new double[count, 2];
			Zc = new double[count, 2];
			A = new double[count, 2];
			Ac = new double[count, 2];
			Ai = new double[count, 2];
			Aic = new double[count, 2];

			// Scratch rows for one element, reused across iterations: rows 0 and 1 are the ends,
			// row 2 the middle.
			double[,] k = new double[3, nb];
			// Two-entry scratch section properties, one per end; both entries are overwritten for
			// every element, so a reducer's second-end values never carry over to the next
			// element.
			double[] tZ = new double[2], tZc = new double[2], tA = new double[2], tAc = new double[2], tAi = new double[2], tAic = new double[2];
			bool nonMetallicWarned = false;

			// Only straight pipes, branches, bends and reducers get SIFs and section properties
			// here; tee factors are laid over them in the passes further down.
			foreach (Piping pipe in model.Elements.Where(e => e is Pipe || e is Branch || e is Bend || e is Reducer))
			{
				// Elements assigned to a different piping code are left at zero; a null code means
				// this one applies.
				if (pipe.PipingCode != null && pipe.PipingCode != this)
					continue;

				// Non-metallic elements are skipped and keep zero SIFs; the warning is added once
				// per call however many such elements exist.
				if (pipe.Material.Type > MaterialType.Metallic)
				{
					if (!nonMetallicWarned)
					{
						nonMetallicWarned = true;
						Warnings.Add(AnnotationInterpreter.HiddenString(5260));
					}
					continue;
				}

				// Section properties for both ends come from the first section. Example: od 100
				// and thickness 10 give id 80, Z = π(100^4 − 80^4)/(32·100) ≈ 57962, A = π(100^2 −
				// 80^2)/4 ≈ 2827 and Ai = π·80^2/4 ≈ 5027; corrosion 1 and erosion 1 give odc 98
				// and idc 82 for the corroded set.
				double thickness = pipe.Thickness;
				double od = pipe.OutsideDiameter;
				double id = od - 2 * thickness;
				double odc = od - 2 * pipe.Section.Corrosion;
				double idc = id + 2 * pipe.Section.Erosion;

				tZ[0] = tZ[1] = Math.PI * (Math.Pow(od, 4) - Math.Pow(id, 4)) / (32.0 * od);
				tZc[0] = tZc[1] = Math.PI * (Math.Pow(odc, 4) - Math.Pow(idc, 4)) / (32.0 * odc);
				tA[0] = tA[1] = Math.PI * (Math.Pow(od, 2) - Math.Pow(id, 2)) / 4;
				tAc[0] = tAc[1] = Math.PI * (Math.Pow(odc, 2) - Math.Pow(idc, 2)) / 4;
				tAi[0] = tAi[1] = Math.PI * Math.Pow(id, 2) / 4;
				tAic[0] = tAic[1] = Math.PI * Math.Pow(idc, 2) / 4;

				double io, ii, it, ioS, iiS, itS;

				// End factors come from B31J.JointSIF for each end. The axial slot copies the
				// in-plane value, and the sustained axial slot is 1 when an out-plane factor
				// exists and 0 otherwise.
				for (end = 0; end < 2; end++)
				{
					B31J.JointSIF(pipe, end, out io, out ii, out it, out ioS, out iiS, out itS);

					k[end, OutPlane] = io;
					k[end, InPlane] = ii;
					k[end, Torsion] = it;
					k[end, Axial] = ii;
					k[end, SustainedOutPlane] = ioS;
					k[end, SustainedInPlane] = iiS;
					k[end, SustainedTorsion] = itS;
					k[end, SustainedAxial] = io != 0 ? 1 : 0;
				}

				Bend bend;
				Reducer reducer;
				// The middle row depends on element type: bends and reducers get their own B31J
				// factors, and anything else gets 1 in every slot.
				if ((bend = pipe as Bend) != null)
				{
					// Bend middle: axial and sustained axial are fixed at 1, while the other six
					// slots come from B31J.BendSIF.
					B31J.BendSIF(bend, out io, out ii, out it, out ioS, out iiS, out itS);

					k[2, OutPlane] = io;
					k[2, InPlane] = ii;
					k[2, Torsion] = it;
					k[2, Axial] = 1;
					k[2, SustainedOutPlane] = ioS;
					k[2, SustainedInPlane] = iiS;
					k[2, SustainedTorsion] = itS;
					k[2, SustainedAxial] = 1;
				}
				else if ((reducer = pipe as Reducer) != null)
				{
					// Reducer middle: axial copies in-plane as at the ends, and sustained axial is
					// fixed at 1.
					B31J.ReducerSIF(reducer, out io, out ii, out it, out ioS, out iiS, out itS);

					k[2, OutPlane] = io;
					k[2, InPlane] = ii;
					k[2, Torsion] = it;
					k[2, Axial] = ii;
					k[2, SustainedOutPlane] = ioS;
					k[2, SustainedInPlane] = iiS;
					k[2, SustainedTorsion] = itS;
					k[2, SustainedAxial] = 1;

					// The second end of a reducer takes the properties of its second section.
					thickness = reducer.Section2.Thickness;
					od = reducer.Section2.Diameter;
					id = od - 2 * thickness;
					tZ[1] = Math.PI * (Math.Pow(od, 4) - Math.Pow(id, 4)) / (32.0 * od);
					tA[1] = Math.PI * (Math.Pow(od, 2) - Math.Pow(id, 2)) / 4;
					tAi[1] = Math.PI * Math.Pow(id, 2) / 4;

					// The corroded set for the second end applies the second section's own
					// corrosion and erosion to its diameters.
					odc = od - 2 * reducer.Section2.Corrosion;
					idc = id + 2 * reducer.Section2.Erosion;
					tZc[1] = Math.PI * (Math.Pow(odc, 4) - Math.Pow(idc, 4)) / (32.0 * odc);
					tAc[1] = Math.PI * (Math.Pow(odc, 2) - Math.Pow(idc, 2)) / 4;
					tAic[1] = Math.PI * Math.Pow(idc, 2) / 4;
				}
				else
				{
					// Plain pipes and branches have a middle factor of 1 in every slot, so their
					// middle check uses unintensified stress.
					for (i = 0; i < nb; i++)
						k[2, i] = 1;
				}

				// Commit the three rows and both ends' properties under the element's Index, which
				// is the first index of every array here.
				for (end = 0; end < 3; end++)
					for (i = 0; i < nb; i++)
						SIFs[pipe.Index, end, i] = k[end, i];

				for (end = 0; end < 2; end++)
				{
					Z[pipe.Index, end] = tZ[end];
					A[pipe.Index, end] = tA[end];
					Ai[pipe.Index, end] = tAi[end];
					Zc[pipe.Index, end] = tZc[end];
					Ac[pipe.Index, end] = tAc[end];
					Aic[pipe.Index, end] = tAic[end];
				}
			}

			// First tee pass: B31J.TeeSIF values overwrite the end of each run element and of the
			// branch element that meets the tee node, replacing what the pipe loop wrote there.
			foreach (var node in model.Tees)
			{
				Tee tee = node.Value;
				// Non-standard tees, non-metallic branches and branches assigned to another code
				// keep the values from the pipe loop.
				if (tee.Type == TeeType.NonStandard)
					continue;

				if (tee.Branch.Material.Type > MaterialType.Metallic)
					continue;

				if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
					continue;

				Node main = node.Key;
				double runIo, runIi, runIt, branchIo, branchIi, branchIt;
				double runIoS, runIiS, runItS, branchIoS, branchIiS, branchItS;
				B31J.TeeSIF(tee, out runIo, out runIi, out runIt, out branchIo, out branchIi, out branchIt,
					out runIoS, out runIiS, out runItS, out branchIoS, out branchIiS, out branchItS);

				Element ele;
				int n;

				// FindSubRun locates the run element touching the tee node and which end (n)
				// touches it; both runs get the same run factors.
				model.FindSubRun(tee.Run1, main, out ele, out n);
				SIFs[ele.Index, n, OutPlane] = runIo;
				SIFs[ele.Index, n, InPlane] = runIi;
				SIFs[ele.Index, n, Torsion] = runIt;
				SIFs[ele.Index, n, Axial] = runIi;
				SIFs[ele.Index, n, SustainedOutPlane] = runIoS;
				SIFs[ele.Index, n, SustainedInPlane] = runIiS;
				SIFs[ele.Index, n, SustainedTorsion] = runItS;
				SIFs[ele.Index, n, SustainedAxial] = 1;

				model.FindSubRun(tee.Run2, main, out ele, out n);
				SIFs[ele.Index, n, OutPlane] = runIo;
				SIFs[ele.Index, n, InPlane] = runIi;
				SIFs[ele.Index, n, Torsion] = runIt;
				SIFs[ele.Index, n, Axial] = runIi;
				SIFs[ele.Index, n, SustainedOutPlane] = runIoS;
				SIFs[ele.Index, n, SustainedInPlane] = runIiS;
				SIFs[ele.Index, n, SustainedTorsion] = runItS;
				SIFs[ele.Index, n, SustainedAxial] = 1;

				// The branch end at the tee gets branch factors, and then that element's middle
				// row is zeroed, which makes the middle stress 0 in every check that tests the
				// middle in-plane factor.
				model.FindSubElement(tee.Branch, main, out ele, out n);
				SIFs[ele.Index, n, OutPlane] = branchIo;
				SIFs[ele.Index, n, InPlane] = branchIi;
				SIFs[ele.Index, n, Torsion] = branchIt;
				SIFs[ele.Index, n, Axial] = branchIi;
				SIFs[ele.Index, n, SustainedOutPlane] = branchIoS;
				SIFs[ele.Index, n, SustainedInPlane] = branchIiS;
				SIFs[ele.Index, n, SustainedTorsion] = branchItS;
				SIFs[ele.Index, n, SustainedAxial] = 1;

				for (i = 0; i < nb; i++)
					SIFs[ele.Index, 2, i] = 0;
			}

			// User-defined SIFs are applied after the tee factors and before the relocation pass,
			// so a user value at a branch's tee end moves with the rest in the next loop.
			ApplyUserDefinedSIFs();

			// Second tee pass: for small branches, the branch factors move from the tee end to the
			// far end of the branch element, and the tee end is zeroed.
			foreach (var node in model.Tees)
			{
				Tee tee = node.Value;
				if (tee.Type == TeeType.NonStandard)
					continue;

				if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
					continue;

				Node main = node.Key;
				// Both sizes are diameter minus one thickness, taken from Run1 and the branch.
				// Example: run 200 and 10 give 190, branch 60 and 5 give 55, and 55/190 ≈ 0.29 is
				// below 0.5, so the move happens; a ratio of 0.5 or more, or NaN, leaves the
				// factors in place.
				double run = tee.Run1.Diameter - tee.Run1.Thickness;
				if (!((tee.Branch.Diameter - tee.Branch.Thickness) / run < 0.5))
					continue;

				Element ele;
				int ele_end;

				model.FindSubElement(tee.Branch, main, out ele, out ele_end);
				// end is the opposite end of the branch element; each slot is copied before it is
				// zeroed, so no value is lost.
				end = ele_end == 0 ? 1 : 0;
				for (i = 0; i < nb; i++)
				{
					SIFs[ele.Index, end, i] = SIFs[ele.Index, ele_end, i];
					SIFs[ele.Index, ele_end, i] = 0;
				}
			}
		}

		/// <summary>
		/// Overwrites ki and ko with B31J.BendFIF's out results, so their incoming values are not
		/// read; PressureBendStiffening from SetGeneralOptions is passed along.
		/// </summary>
		public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
		{
			B31J.BendFIF(bend, oper, PressureBendStiffening, out ki, out ko);
		}

		/// <summary>
		/// Seven equation identifiers, fetched from the annotation string table on every call.
		/// </summary>
		public override List<string> GetEquationIDList()
		{
			return new List<string>(new string[]
			{
				AnnotationInterpreter.HiddenString(4524), AnnotationInterpreter.HiddenString(5264),
				AnnotationInterpreter.HiddenString(5268), AnnotationInterpreter.HiddenString(5272),
				AnnotationInterpreter.HiddenString(5276), AnnotationInterpreter.HiddenString(5280),
				AnnotationInterpreter.HiddenString(5284)
			});
		}

		/// <summary>
		/// Maps an equation code to a display name; '4', '5' and any code not listed return an
		/// empty string, which WriteEquationHeaders appends to its prefix.
		/// </summary>
		string GetEquationName(char equation)
		{
			string str;

			switch (equation)
			{
			default:
				return "";

			case '2':
				str = AnnotationInterpreter.HiddenString(5288);
				break;

			case '3':
				str = AnnotationInterpreter.HiddenString(5292);
				break;

			case '4':
			case '5':
				return "";

			case '6':
				str = AnnotationInterpreter.HiddenString(5296);
				break;

			case '7':
				str = AnnotationInterpreter.HiddenString(5300);
				break;

			case '8':
				str = AnnotationInterpreter.HiddenString(5304);
				break;

			case 'S':
			case 's':
				str = AnnotationInterpreter.HiddenString(5308);
				break;
			}

			return str;
		}

		/// <summary>
		/// Column identifiers per equation: six entries, or seven for '3' to '5' and '8', matching
		/// the extra sustained value CalculateStresses stores in result[6] for '3' and '8'. '0' and
		/// '1' get an empty list and any other code gets null.
		/// </summary>
		public override List<string> GetStressIDList(char equation)
		{
			switch (equation)
			{
			case '0':
			case '1':
				return new List<string>();

			case '2':
				return new List<string>(new string[] {
					AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(1292),
					AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5312),
					AnnotationInterpreter.HiddenString(5316), AnnotationInterpreter.HiddenString(5320) });

			case '3':
			case '4':
			case '5':
				return new List<string>(new string[] {
					AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5324),
					AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5312),
					AnnotationInterpreter.HiddenString(5316), AnnotationInterpreter.HiddenString(5320),
					AnnotationInterpreter.HiddenString(1292) });

			case '6':
				return new List<string>(new string[] {
					AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5328),
					AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5312),
					AnnotationInterpreter.HiddenString(5316), AnnotationInterpreter.HiddenString(5320) });

			case '7':
				return new List<string>(new string[] {
					AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5332),
					AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5312),
					AnnotationInterpreter.HiddenString(5316), AnnotationInterpreter.HiddenString(5320) });

			case '8':
				return new List<string>(new string[] {
					AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5332),
					AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5312),
					AnnotationInterpreter.HiddenString(5316), AnnotationInterpreter.HiddenString(5320),
					AnnotationInterpreter.HiddenString(1292) });

			case 'S':
			case 's':
				return new List<string>(new string[] {
					AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5200),
					AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5312),
					AnnotationInterpreter.HiddenString(5316), AnnotationInterpreter.HiddenString(5320)});
			}
			return null;
		}

		/// <summary>
		/// Units line up with the identifier lists: the first entry, the ratio, is dimensionless
		/// and every other entry is a stress.
		/// </summary>
		public override List<UNIT> GetStressUnitList(char equation)
		{
			switch (equation)
			{
			case '0':
			case '1':
				return new List<UNIT>();

			case '2':
				return new List<UNIT>(new UNIT[] { UNIT.Dimensionless, UNIT.RStress,
					UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress });

			case '3':
			case '4':
			case '5':
				return new List<UNIT>(new UNIT[] { UNIT.Dimensionless, UNIT.RStress,
					UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress });

			case '6':
			case '7':
				return new List<UNIT>(new UNIT[] { UNIT.Dimensionless, UNIT.RStress,
					UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress });

			case '8':
				return new List<UNIT>(new UNIT[] { UNIT.Dimensionless, UNIT.RStress,
					UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress });

			case 'S':
			case 's':
				return new List<UNIT>(new UNIT[] { UNIT.Dimensionless, UNIT.RStress,
					UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress });
			}
			return null;
		}

        /// <summary>
        /// Combined stress from the axial, bending and torsional stress components.
        /// </summary>
        double CombinedStress(double z, double area, double ia, double ii, double io, double it, double fa, double mi, double mo, double mt,
			out double sa, out double sb, out double st)
		{
			sa = Math.Abs(ia * fa / area);
			sb = Math.Sqrt(Math.Pow(io * mo, 2) + Math.Pow(ii * mi, 2)) / z;
			st = Math.Abs(it * mt / (2 * z));

			return Math.Sqrt(Math.Pow(sa + sb, 2) + Math.Pow(2 * st, 2));
		}

		/// <summary>
		/// Returns the larger of the end and middle combined stress, using uncorroded Z and A with
		/// forces[2] as axial force and forces[3], forces[4] and forces[5] as in-plane, out-plane
		/// and torsion moments. A zero in-plane factor drops that location to 0, and non-metallic
		/// elements return 0.
		/// </summary>
		public override double CalculateThermalStress(Piping piping, int end, OperatingCondition oper, double[] forces)
		{
			if (piping.Material.Type > MaterialType.Metallic)
				return 0.0;

			double z = Z[piping.Index, end];
			double area = A[piping.Index, end];

			double io = SIFs[piping.Index, end, OutPlane];
			double ii = SIFs[piping.Index, end, InPlane];
			double it = SIFs[piping.Index, end, Torsion];
			double ia = SIFs[piping.Index, end, Axial];
			double ioMid = SIFs[piping.Index, 2, OutPlane];
			double iiMid = SIFs[piping.Index, 2, InPlane];
			double iaMid = SIFs[piping.Index, 2, Axial];
			double itMid = SIFs[piping.Index, 2, Torsion];

			double s1 = ii == 0 ? 0 : CombinedStress(z, area, ia, ii, io, it, forces[2], forces[3], forces[4], forces[5], out _, out _, out _);

			double s3 = iiMid == 0 ? 0 : CombinedStress(z, area, iaMid, iiMid, ioMid, itMid, forces[2], forces[3], forces[4], forces[5], out _, out _, out _);

			return Math.Max(s1, s3);
		}

		/// <summary>
		/// Writes the header line as a fixed prefix plus GetEquationName; for '4' and '5' only the
		/// prefix appears.
		/// </summary>
		void WriteEquationHeaders(LoadCase lc)
		{
			WriteHeaders(lc, 0, AnnotationInterpreter.HiddenString(5336) + GetEquationName(lc.Equation));
		}

		/// <summary>
		/// Stress range factor from the cycle count N: editions below 17 use 6·N^-0.2, later ones
		/// 20·N^-0.333, floored at 0.15 and capped at 1.2. Example: N = 7000 gives about 1.02 in
		/// the older form and 1.05 in the newer; N = 100 gives about 2.39 in the older form, capped
		/// to 1.2; N = 0 makes Math.Pow return infinity, which also caps to 1.2.
		/// </summary>
		double GetStressRangeFactor(int cycles)
		{
			double factor;
			if (Edition < 17)
				factor = Math.Max(6.0 * Math.Pow(cycles, -0.2), 0.15);
			else
				factor = Math.Max(20 * Math.Pow(cycles, -0.333), 0.15);

			if (factor > 1.2)
				factor = 1.2;

			return factor;
		}

		/// <summary>
		/// For each checked end of elements firstElem to lastElem, writes nbStresses values into
		/// stresses starting at firstElem·nbStresses·2. These are ratio, stress, allowable and the
		/// axial, bending and torsion parts, plus the sustained stress in a seventh slot for '3'
		/// and '8', so those need nbStresses of at least seven. Returns false with a warning when
		/// case type and equation do not fit.
		/// </summary>
		public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
		{
			int i, n;
			double[] result;
			double[][] forces;
			double factor = 0.0;
			StressCase combination;
			StaticCase refCase;
			bool thermal, perElementCycles;
			int cycles;
			int[] elementCycles;
			double rangeFactor;

			maxRatio = 0.0;
			maxElem = null;
			result = new double[nbStresses];
			forces = new double[3][];

			// A plain case supplies one force set in forces[0]; equation '8' needs a combination
			// and is refused here.
			if ((combination = lc as StressCase) == null)
			{
				if (lc.Equation == '8')
				{
					Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5100), lc.Equation, lc.Number));
					return false;
				}

				forces[0] = new double[model.Elements.Count * 12];
				solution.GetForces(lc.Number, loadset, ref forces[0]);
			}
			else
			{
				// Combinations are refused for '2', '6', '7' and 'S'. Each present sub-case's
				// forces are loaded into the matching slot and scaled by its multiplier unless
				// that is exactly 1.0.
				switch (lc.Equation)
				{
				case '2':
				case '6':
				case '7':
				case 'S':
				case 's':
					Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5092), lc.Equation, lc.Number));
					return false;
				}

				for (i = 0; i < 3; i++)
				{
					if (combination.Cases[i] == null)
						continue;

					forces[i] = new double[model.Elements.Count * 12];
					solution.GetForces(combination.Cases[i].Number, loadset, ref forces[i]);

					double multiplier = combination.Multipliers[i];
					if (multiplier == 1.0)
						continue;

					for (n = 0; n < model.Elements.Count * 12; n++)
						forces[i][n] *= multiplier;
				}

				// A nonzero combination FS replaces the code allowable with FS·hotAllow in every
				// equation; for plain cases factor stays 0.0, so the code allowables below apply.
				factor = combination.FS;

				// Slot pattern each combination must match: '3' needs cases 0 and 1 and no case 2,
				// and '8' needs cases 0 and 2 and no case 1, since '8' reads slot 0 for sustained
				// stress and slot 2 for the range check.
				if ((lc.Equation == '3' && (forces[0] == null || forces[1] == null || forces[2] != null)) ||
					(lc.Equation == '8' && (forces[0] == null || forces[1] != null || forces[2] == null)))
				{
					Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5096), lc.Equation, lc.Number));
					return false;
				}
			}

			// Pressure and operating temperature come from the case's reference case, or from the
			// case itself when it is a static case; when neither exists, pressure is 0 and
			// operating temperature falls back to room temperature.
			refCase = lc.RefCase ?? (lc as StaticCase);
			GetThermalCycles(lc, out thermal, out perElementCycles, out cycles, out elementCycles);
			// With one cycle count for the whole case, the range factor is computed once here;
			// per-element counts are resolved per end inside the loop, and the factor stays 0.0
			// otherwise.
			rangeFactor = thermal && !perElementCycles ? GetStressRangeFactor(cycles) : 0.0;

			string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
			string momentUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
			string forceUnit = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
			string modulusUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
			string areaUnit = model.OutUnits.GetUnitLabel(UNIT.SectionArea, 9);
			string unitTitle = string.Concat(new string[] { AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit,
				AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit });

			WriteEquationHeaders(lc);

			// Title lines differ by equation; for '7' and '8' with a single cycle count, the title
			// is formatted with rangeFactor and cycles, and an extra line is added when
			// rangeFactor exceeds 1.
			switch (lc.Equation)
			{
			case '2':
				Output.AddTitle(AnnotationInterpreter.HiddenString(5340));
				Output.AddTitle(unitTitle);
				break;

			case '3':
				Output.AddTitle(AnnotationInterpreter.HiddenString(5344));
				Output.AddTitle();
				Output.AddTitle(AnnotationInterpreter.HiddenString(5348));
				Output.AddTitle(unitTitle);
				break;

			case '6':
				Output.AddTitle(AnnotationInterpreter.HiddenString(5352));
				Output.AddTitle(unitTitle);
				break;

			case '7':
				if (perElementCycles)
				{
					Output.AddTitle(AnnotationInterpreter.HiddenString(5140));
					Output.AddTitle(AnnotationInterpreter.HiddenString(5356));
					Output.AddTitle();
					Output.AddTitle(AnnotationInterpreter.HiddenString(5364));
					Output.AddTitle(unitTitle);
				}
				else
				{
					Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(5128), rangeFactor, cycles));
					if (rangeFactor > 1)
						Output.AddTitle(AnnotationInterpreter.HiddenString(5356));
					Output.AddTitle();
					Output.AddTitle(AnnotationInterpreter.HiddenString(5360));
					Output.AddTitle(unitTitle);
				}
				break;

			case '8':
				if (perElementCycles)
				{
					Output.AddTitle(AnnotationInterpreter.HiddenString(5380));
					Output.AddTitle(AnnotationInterpreter.HiddenString(5372));
					Output.AddTitle(AnnotationInterpreter.HiddenString(5356));
					Output.AddTitle();
					Output.AddTitle(AnnotationInterpreter.HiddenString(5384));
					Output.AddTitle(unitTitle);
				}
				else
				{
					Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(5368), rangeFactor, cycles));
					Output.AddTitle(AnnotationInterpreter.HiddenString(5372));
					if (rangeFactor > 1)
						Output.AddTitle(AnnotationInterpreter.HiddenString(5356));
					Output.AddTitle();
					Output.AddTitle(AnnotationInterpreter.HiddenString(5376));
					Output.AddTitle(unitTitle);
				}
				break;

			case 'S':
			case 's':
				Output.AddTitle(AnnotationInterpreter.HiddenString(5388));
				Output.AddTitle(unitTitle);
				break;
			}
			Output.AddTitle();
			Output.WriteTitles();

			// Cache keyed on the support element: sup, material and the three temperatures decide
			// when properties are fetched again, and f and fAboveOne carry over between elements
			// that share them.
			Element sup = null;
			Material material = null;
			double pressure = 0.0, operTemp = 0.0, designTemp = 0.0, roomTemp = 0.0;
			double coldAllow = 0.0, hotAllow = 0.0, yield = 0.0, coldCap = 0.0, hotCap = 0.0;
			double f = rangeFactor;
			bool fAboveOne = true;
			double[] force = new double[6];
			// stresses holds nbStresses values per end and two ends per element; forces hold 12
			// values per element, 6 per end, of which the checks read indices 2 to 5 as axial
			// force and three moments.
			int stressPos = firstElem * nbStresses * 2;
			int forcePos = firstElem * 12;

			for (int iElem = firstElem; iElem <= lastElem; iElem++)
			{
				Element elem = model.Elements[iElem];

				// Unchecked and non-metallic elements still pass both ends through
				// FlushElementStresses, with stressPos and forcePos by reference, whereas the
				// computed path advances them by nbStresses and 6 per end.
				if (!IsElementChecked(elem) || elem.Material.Type > MaterialType.Metallic)
				{
					FlushElementStresses(elem, 0, stresses, nbStresses, ref stressPos, ref forcePos);
					FlushElementStresses(elem, 1, stresses, nbStresses, ref stressPos, ref forcePos);
					continue;
				}

				Element supElem = model.FindSupElement(elem);
				if (supElem != sup)
				{
					sup = supElem;

					// Room temperature and the design condition fall back to model defaults when
					// the support element has none; pressure is refreshed on every change of
					// support element.
					double newRoomTemp = sup.RoomTemperature ?? model.DefaultRoomTemperature;
					OperatingCondition design = ((Piping)sup).DesignCondition ?? model.DefaultDesignCondition;
					double newDesignTemp = design.Temperature;
					OperatingCondition oper = refCase?.GetOperatingCondition(sup);
					pressure = oper != null ? Math.Abs(oper.Pressure) : 0.0;
					double newOperTemp = oper != null ? oper.Temperature : newRoomTemp;

					// Only a change of material or of a temperature refetches allowables and
					// yield, so consecutive elements in the same conditions reuse them;
					// HotAllowable chooses operating over design temperature for the hot values.
					if (material != sup.Material || operTemp != newOperTemp || designTemp != newDesignTemp || roomTemp != newRoomTemp)
					{
						material = sup.Material;
						operTemp = newOperTemp;
						designTemp = newDesignTemp;
						roomTemp = newRoomTemp;

						coldAllow = material.GetProperty(AnnotationInterpreter.HiddenString(2220), roomTemp, 0.0);
						hotAllow = material.GetProperty(AnnotationInterpreter.HiddenString(2220), model.HotAllowable ? operTemp : designTemp, 0.0);
						yield = material.GetProperty(AnnotationInterpreter.HiddenString(2768), model.HotAllowable ? operTemp : designTemp, 0.0);
						// A missing yield value is warned about on each refetch and replaced by
						// 1.5·hotAllow, which then feeds the 0.9·yield allowable of equation '6'.
						if (double.IsNaN(yield))
						{
							Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(5164), material.Name, AnnotationInterpreter.HiddenString(5168)));
							yield = 1.5 * hotAllow;
						}

						// Thermal cases cap both allowables at 1.38e8 for the range allowables. A
						// factor above 1 is ruled out for materials beyond Ferrous, for operating
						// temperature above 371.0, and for a room-temperature tensile value that
						// is missing or above 5.17e8.
						if (thermal)
						{
							coldCap = Math.Min(coldAllow, 1.38e8);
							hotCap = Math.Min(hotAllow, 1.38e8);

							// The stress range factor may exceed 1.0 only for ferrous materials at moderate temperature and strength.
							fAboveOne = true;
							if (material.Type > MaterialType.Ferrous || operTemp > 371.0)
								fAboveOne = false;
							else
							{
								double tensile = material.GetProperty(AnnotationInterpreter.HiddenString(2344), roomTemp, 0.0);
								if (double.IsNaN(tensile) || tensile > 5.17e8)
									fAboveOne = false;
							}

							// With one cycle count, f is rangeFactor clamped to 1.0 when a factor
							// above 1 is ruled out. Example: rangeFactor 1.2 for a material beyond
							// Ferrous gives f = 1.0.
							if (!perElementCycles)
							{
								f = rangeFactor;
								if (!fAboveOne && rangeFactor > 1)
									f = 1.0;
							}
						}
					}
				}

				// Middle-row factors are read once per element and shared by both ends.
				double ioM = SIFs[iElem, 2, OutPlane];
				double iiM = SIFs[iElem, 2, InPlane];
				double itM = SIFs[iElem, 2, Torsion];
				double iaM = SIFs[iElem, 2, Axial];
				double ioMS = SIFs[iElem, 2, SustainedOutPlane];
				double iiMS = SIFs[iElem, 2, SustainedInPlane];
				double itMS = SIFs[iElem, 2, SustainedTorsion];
				double iaMS = SIFs[iElem, 2, SustainedAxial];

				Bend bend;
				// With PressureBendSIF on and nonzero pressure, a bend's middle factors are
				// divided by the pressure correction and floored at 1.0, while end factors are
				// untouched. Example: correction 1.2 turns 2.4 into 2.0 and 1.1 into 1.0, and a
				// zero factor also becomes 1.0.
				if (PressureBendSIF && (bend = elem as Bend) != null && pressure != 0.0)
				{
					double correction = PipingCode.StdBendSIFPressureCorrection(bend, pressure,
						material.GetProperty(AnnotationInterpreter.HiddenString(1284), roomTemp, 0.0));

					ioM = Math.Max(ioM / correction, 1.0);
					iiM = Math.Max(iiM / correction, 1.0);
					itM = Math.Max(itM / correction, 1.0);
					iaM = Math.Max(iaM / correction, 1.0);
					ioMS = Math.Max(ioMS / correction, 1.0);
					iiMS = Math.Max(iiMS / correction, 1.0);
					itMS = Math.Max(itMS / correction, 1.0);
					iaMS = Math.Max(iaMS / correction, 1.0);
				}

				for (int end = 0; end < 2; end++)
				{
					double z = Z[iElem, end];
					double zc = Zc[iElem, end];
					double area = A[iElem, end];
					double areaI = Ai[iElem, end];
					double areaC = Ac[iElem, end];
					double areaIc = Aic[iElem, end];

					double io = SIFs[iElem, end, OutPlane];
					double ii = SIFs[iElem, end, InPlane];
					double it = SIFs[iElem, end, Torsion];
					double ia = SIFs[iElem, end, Axial];
					double ioS = SIFs[iElem, end, SustainedOutPlane];
					double iiS = SIFs[iElem, end, SustainedInPlane];
					double itS = SIFs[iElem, end, SustainedTorsion];
					double iaS = SIFs[iElem, end, SustainedAxial];

					// An end with no out-plane factor at the end or the middle is flushed instead
					// of checked, which covers elements the SIF pass skipped.
					if (io == 0.0 && ioM == 0.0)
					{
						FlushElementStresses(elem, end, stresses, nbStresses, ref stressPos, ref forcePos);
						continue;
					}

					// Per-element cycles are stored two per element, end by end; f uses the same
					// clamp as the single-count path, with the fAboveOne decision of the current
					// material.
					if (perElementCycles)
					{
						cycles = elementCycles[2 * iElem + end];
						rangeFactor = GetStressRangeFactor(cycles);
						f = fAboveOne ? rangeFactor : (rangeFactor > 1 ? 1.0 : rangeFactor);
					}

					WriteElementDescription(elem, end);

					double axialE = 0.0, bendingE = 0.0, torsionE = 0.0;
					double axialM = 0.0, bendingM = 0.0, torsionM = 0.0;
					double sEnd, sMid, axial, sustAxial;
					bool endGoverns;

					switch (lc.Equation)
					{
					// Sustained check on the corroded section with sustained factors. The end-1
					// axial force is negated, and sustAxial is the larger magnitude of that force
					// with and without pressure thrust on the corroded bore. Example: axial −5000
					// with thrust 8000 gives max(5000, 3000) = 5000. The allowable is hotAllow.
					case '2':
						Array.Copy(forces[0], forcePos, force, 0, 6);
						axial = end == 0 ? force[2] : -force[2];
						sustAxial = Math.Max(Math.Abs(axial), Math.Abs(pressure * areaIc + axial));

						sEnd = iiS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaS, iiS, ioS, itS, sustAxial, force[3], force[4], force[5], out axialE, out bendingE, out torsionE);
						sMid = iiMS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaMS, iiMS, ioMS, itMS, sustAxial, force[3], force[4], force[5], out axialM, out bendingM, out torsionM);
						// Ties go to the middle, and the governing location's components fill
						// result[3] to result[5]; the later equations choose the same way.
						endGoverns = sEnd > sMid;

						result[1] = Math.Max(sEnd, sMid);
						result[2] = factor == 0.0 ? hotAllow : factor * hotAllow;
						result[3] = endGoverns ? axialE : axialM;
						result[4] = endGoverns ? bendingE : bendingM;
						result[5] = endGoverns ? torsionE : torsionM;
						result[0] = result[1] / result[2];

						Output.AddCell(sustAxial, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(areaC, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(force[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell((object)(endGoverns ? iiS : iiMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? ioS : ioMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? itS : itMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell(zc, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell((object)result[0], AnnotationInterpreter.HiddenString(408));
						break;

					// For a plain case forces[0] is taken as occasional only and the sustained
					// stress is 0; for a combination, slot 0 is sustained and slot 1 occasional.
					// The location is chosen on their sum, with result[1] holding only the
					// occasional part, result[6] the sustained part, and the ratio using both
					// against 1.33·hotAllow.
					case '3':
						double[] sustained = forces[1] == null ? null : forces[0];
						double[] occasional = forces[1] == null ? forces[0] : forces[1];
						double sustEnd = 0.0, sustMid = 0.0;

						if (sustained != null)
						{
							Array.Copy(sustained, forcePos, force, 0, 6);
							axial = end == 0 ? force[2] : -force[2];
							sustAxial = Math.Max(Math.Abs(axial), Math.Abs(pressure * areaIc + axial));
							sustEnd = iiS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaS, iiS, ioS, itS, sustAxial, force[3], force[4], force[5], out _, out _, out _);
							sustMid = iiMS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaMS, iiMS, ioMS, itMS, sustAxial, force[3], force[4], force[5], out _, out _, out _);
						}

						Array.Copy(occasional, forcePos, force, 0, 6);
						// The occasional axial force uses its magnitude, with no pressure thrust
						// and no end sign flip.
						double occAxial = Math.Abs(force[2]);
						double occEnd = iiS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaS, iiS, ioS, itS, occAxial, force[3], force[4], force[5], out axialE, out bendingE, out torsionE);
						double occMid = iiMS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaMS, iiMS, ioMS, itMS, occAxial, force[3], force[4], force[5], out axialM, out bendingM, out torsionM);

						sEnd = sustEnd + occEnd;
						sMid = sustMid + occMid;
						endGoverns = sEnd > sMid;

						result[1] = endGoverns ? occEnd : occMid;
						result[2] = factor == 0.0 ? 1.33 * hotAllow : factor * hotAllow;
						result[3] = endGoverns ? axialE : axialM;
						result[4] = endGoverns ? bendingE : bendingM;
						result[5] = endGoverns ? torsionE : torsionM;
						result[6] = endGoverns ? sustEnd : sustMid;
						result[0] = (result[1] + result[6]) / result[2];

						Output.AddCell(occAxial, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(areaC, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(force[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell((object)(endGoverns ? iiS : iiMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? ioS : ioMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? itS : itMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell(zc, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[6], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell((object)result[0], AnnotationInterpreter.HiddenString(408));
						break;

					// Same as equation '2' but on the uncorroded section with bore area areaI,
					// checked against 0.9·yield.
					case '6':
						Array.Copy(forces[0], forcePos, force, 0, 6);
						axial = end == 0 ? force[2] : -force[2];
						sustAxial = Math.Max(Math.Abs(axial), Math.Abs(pressure * areaI + axial));

						sEnd = iiS == 0.0 ? 0.0 : CombinedStress(z, area, iaS, iiS, ioS, itS, sustAxial, force[3], force[4], force[5], out axialE, out bendingE, out torsionE);
						sMid = iiMS == 0.0 ? 0.0 : CombinedStress(z, area, iaMS, iiMS, ioMS, itMS, sustAxial, force[3], force[4], force[5], out axialM, out bendingM, out torsionM);
						endGoverns = sEnd > sMid;

						result[1] = Math.Max(sEnd, sMid);
						result[2] = factor == 0.0 ? 0.9 * yield : factor * hotAllow;
						result[3] = endGoverns ? axialE : axialM;
						result[4] = endGoverns ? bendingE : bendingM;
						result[5] = endGoverns ? torsionE : torsionM;
						result[0] = result[1] / result[2];

						Output.AddCell(sustAxial, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(force[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell((object)(endGoverns ? iiS : iiMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? ioS : ioMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? itS : itMS), AnnotationInterpreter.HiddenString(408));
						Output.AddCell(z, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell((object)result[0], AnnotationInterpreter.HiddenString(408));
						break;

					// Range check with operating factors on the uncorroded section and the raw
					// axial force, against f·(1.25·coldCap + 0.25·hotCap). Example: f 1, coldCap
					// 1.2e8 and hotCap 1.0e8 give 1.75e8.
					case '7':
						Array.Copy(forces[0], forcePos, force, 0, 6);

						sEnd = ii == 0.0 ? 0.0 : CombinedStress(z, area, ia, ii, io, it, force[2], force[3], force[4], force[5], out axialE, out bendingE, out torsionE);
						sMid = iiM == 0.0 ? 0.0 : CombinedStress(z, area, iaM, iiM, ioM, itM, force[2], force[3], force[4], force[5], out axialM, out bendingM, out torsionM);
						endGoverns = sEnd > sMid;

						result[1] = Math.Max(sEnd, sMid);
						result[2] = factor == 0.0 ? f * (1.25 * coldCap + 0.25 * hotCap) : factor * hotAllow;
						result[3] = endGoverns ? axialE : axialM;
						result[4] = endGoverns ? bendingE : bendingM;
						result[5] = endGoverns ? torsionE : torsionM;
						result[0] = result[1] / result[2];

						Output.AddCell(force[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(force[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell((object)(endGoverns ? ii : iiM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? io : ioM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? it : itM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell(z, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						// Per-element mode adds the cycle count and f columns for this end.
						if (perElementCycles)
						{
							Output.AddCell((object)cycles, AnnotationInterpreter.HiddenString(340));
							Output.AddCell((object)f, AnnotationInterpreter.HiddenString(408));
						}
						Output.AddCell(result[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell((object)result[0], AnnotationInterpreter.HiddenString(408));
						// A clamped f below the computed range factor adds a trailing marker cell.
						if (f < rangeFactor)
							Output.AddCell(AnnotationInterpreter.HiddenString(5392));
						break;

					// Sustained stress comes from slot 0 on the corroded section, then range
					// stress from slot 2 on the uncorroded section. The range allowable adds
					// f·(hotCap − sustained) when sustained is below hotCap, separately at end and
					// middle. Example: f 1, coldCap 1.2e8, hotCap 1.0e8 and sustained 0.4e8 give
					// 1.75e8 + 0.6e8 = 2.35e8.
					case '8':
						Array.Copy(forces[0], forcePos, force, 0, 6);
						axial = end == 0 ? force[2] : -force[2];
						sustAxial = Math.Max(Math.Abs(axial), Math.Abs(pressure * areaIc + axial));
						double sustainedEnd = iiS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaS, iiS, ioS, itS, sustAxial, force[3], force[4], force[5], out _, out _, out _);
						double sustainedMid = iiMS == 0.0 ? 0.0 : CombinedStress(zc, areaC, iaMS, iiMS, ioMS, itMS, sustAxial, force[3], force[4], force[5], out _, out _, out _);

						Array.Copy(forces[2], forcePos, force, 0, 6);
						sEnd = ii == 0.0 ? 0.0 : CombinedStress(z, area, ia, ii, io, it, force[2], force[3], force[4], force[5], out axialE, out bendingE, out torsionE);
						sMid = iiM == 0.0 ? 0.0 : CombinedStress(z, area, iaM, iiM, ioM, itM, force[2], force[3], force[4], force[5], out axialM, out bendingM, out torsionM);

						double allowEnd = factor == 0.0 ? f * (1.25 * coldCap + 0.25 * hotCap) + (sustainedEnd < hotCap ? f * (hotCap - sustainedEnd) : 0.0) : factor * hotAllow;
						double allowMid = factor == 0.0 ? f * (1.25 * coldCap + 0.25 * hotCap) + (sustainedMid < hotCap ? f * (hotCap - sustainedMid) : 0.0) : factor * hotAllow;
						// Here the location with the larger ratio governs rather than the larger
						// stress, since end and middle each have their own allowable.
						endGoverns = sEnd / allowEnd > sMid / allowMid;

						result[1] = endGoverns ? sEnd : sMid;
						result[2] = endGoverns ? allowEnd : allowMid;
						result[3] = endGoverns ? axialE : axialM;
						result[4] = endGoverns ? bendingE : bendingM;
						result[5] = endGoverns ? torsionE : torsionM;
						result[6] = endGoverns ? sustainedEnd : sustainedMid;
						result[0] = result[1] / result[2];

						Output.AddCell(force[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(force[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell((object)(endGoverns ? ii : iiM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? io : ioM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? it : itM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell(z, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[6], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						if (perElementCycles)
						{
							Output.AddCell((object)cycles, AnnotationInterpreter.HiddenString(340));
							Output.AddCell((object)f, AnnotationInterpreter.HiddenString(408));
						}
						Output.AddCell(result[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell((object)result[0], AnnotationInterpreter.HiddenString(408));
						if (f < rangeFactor)
							Output.AddCell(AnnotationInterpreter.HiddenString(5392));
						break;

					// Same stresses as equation '7' but with no range factor, checked against
					// 3·coldAllow.
					case 'S':
					case 's':
						Array.Copy(forces[0], forcePos, force, 0, 6);

						sEnd = ii == 0.0 ? 0.0 : CombinedStress(z, area, ia, ii, io, it, force[2], force[3], force[4], force[5], out axialE, out bendingE, out torsionE);
						sMid = iiM == 0.0 ? 0.0 : CombinedStress(z, area, iaM, iiM, ioM, itM, force[2], force[3], force[4], force[5], out axialM, out bendingM, out torsionM);
						endGoverns = sEnd > sMid;

						result[1] = Math.Max(sEnd, sMid);
						result[2] = factor == 0.0 ? 3 * coldAllow : factor * hotAllow;
						result[3] = endGoverns ? axialE : axialM;
						result[4] = endGoverns ? bendingE : bendingM;
						result[5] = endGoverns ? torsionE : torsionM;
						result[0] = result[1] / result[2];

						Output.AddCell(force[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(force[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell(force[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
						Output.AddCell((object)(endGoverns ? ii : iiM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? io : ioM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell((object)(endGoverns ? it : itM), AnnotationInterpreter.HiddenString(408));
						Output.AddCell(z, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(result[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell((object)result[0], AnnotationInterpreter.HiddenString(408));
						break;
					}

					// Copies this end's nbStresses values into stresses, then advances stressPos
					// by nbStresses and forcePos by 6.
					Array.Copy(result, 0, stresses, stressPos, nbStresses);
					stressPos += nbStresses;
					forcePos += 6;
					Output.WriteCells();

					// Using >= lets a later end with an equal ratio take over maxElem, and a ratio
					// of 0 still records an element.
					if (result[0] >= maxRatio)
					{
						maxRatio = result[0];
						maxElem = elem;
					}
				}
			}

			// Branch stresses are extended only after every element in the range has been written.
			ExtendBranchStresses(nbStresses, ref stresses, false);
			return true;
		}

		#endregion Equation Implementation


		#region Model Parameters Setting (GUI)

		/// <summary>
		/// The branchModeling argument is not read: tee modeling is always B31J and the pressure
		/// correction of bend SIFs is always on, so only pressureStiffening comes from the caller.
		/// </summary>
		public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
		{
			PressureBendStiffening = pressureStiffening;
			PressureBendSIF = true;
			TeeModeling = TeeModeling.B31J;
		}

		#endregion
	}
}
