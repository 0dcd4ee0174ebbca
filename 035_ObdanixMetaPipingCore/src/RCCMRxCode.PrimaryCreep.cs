/*
 * Runs a creep check on the elements from firstElem to lastElem whose material is RCC-MRx, in
 * stages that share per-node arrays. An operating weight case, if present, gives reference primary
 * stresses and a load factor. Each qualifying level A case then gives creep times, a case-wide
 * ratio and per-node ratios, and each node keeps the values of the case with its largest primary
 * stress. Those values produce strain increments in DeltaUA, which are combined with the UACPm,
 * UACPmphipb, WACDPm and WACDPmphipb terms into six values per node, and every stage writes its
 * own report table.
 */
using System;
using System.IO;
using System.Linq;
using Obdanix.SDK;
using Obdanix.Controls;
using Obdanix.Wrappers;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
	/// <summary>
	/// Invokes RCC-MRx code checks.
	/// </summary>
	public partial class RCCMRxCode : PipingCode
	{
		/// <summary>
		/// Computes creep usage for sustained level A cases, writes three report tables and fills
		/// six usage values per element node into stresses, starting at firstElem*12. maxElem stays
		/// null and maxRatio zero when no checked RCC-MRx node has a positive total.
		/// </summary>
		public void ProcessPrimaryCreep(ref double[] stresses, out double maxRatio, out Element maxElem)
		{
			Output = new TextReport(Path.ChangeExtension(inputFile, AnnotationInterpreter.HiddenString(5996)), model, 50, 0);
			Output.AddTitle(AnnotationInterpreter.HiddenString(6000));
			Output.AddTitle();
			Output.AddTitle();
			Output.AddTitle(AnnotationInterpreter.HiddenString(6004));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6008));
			Output.WriteTitles();

			// Each two-column array holds one value per element node; durations and elemTemps hold
			// one per element, and forces holds twelve per element (six per node, with the three
			// moment components at offsets 3 to 5).
			double[,] creepRatios = new double[model.Elements.Count, 2];
			double[,] primaryStresses = new double[model.Elements.Count, 2];
			double[,] temperatures = new double[model.Elements.Count, 2];
			double[] durations = new double[model.Elements.Count];
			double[,] creepTimes = new double[model.Elements.Count, 2];
			double[] elemTemps = new double[model.Elements.Count];
			double[] forces = new double[model.Elements.Count * 12];
			double loadFactor = 0;
			double[,] refStresses = null;

			// Primary stresses of the reference load case
			StaticCase refCase = model.StaticCases.Find(IsReferenceCase);
			if (refCase != null)
			{
				// Starting at MaxValue lets the first checked node set the factor; if no node is
				// checked it stays at MaxValue, and the later Math.Min(1, loadFactor) then treats
				// it as 1.
				loadFactor = double.MaxValue;
				refStresses = new double[model.Elements.Count, 2];
				solution.GetForces(refCase.Number, 0, ref forces);

				Element supElem = null;
				RCCMRxMaterial mat = null;
				double temp = 0;
				double allowable = 0;
				double[] moments = new double[3];
				double[] run1 = new double[3];
				double[] run2 = new double[3];
				double[] branch = new double[3];

				for (int x = firstElem; x <= lastElem; x++)
				{
					Element elem = model.Elements[x];
					if (!IsElementChecked(elem))
						continue;
					if (elem.Material.Type != MaterialType.RCCMRx)
						continue;

					bool isBranch = elem is Branch;
					Element sup = model.FindSupElement(elem);
					// Allowable values are looked up again only when the sup element changes, and
					// then only when its material or operating temperature differs from the cached
					// ones.
					if (sup != supElem)
					{
						supElem = sup;
						OperatingCondition cond = refCase.GetOperatingCondition(supElem);
						// The temperature comes from the case's operating condition if there is
						// one, else from the sup element's room temperature, else from the model
						// default.
						double opTemp = cond != null ? cond.Temperature : supElem.RoomTemperature ?? model.DefaultRoomTemperature;
						if (mat != supElem.Material || temp != opTemp)
						{
							mat = (RCCMRxMaterial) supElem.Material;
							temp = opTemp;
							allowable = mat.GetProperty(AnnotationInterpreter.HiddenString(2768), temp, 0);
						}
					}

					for (int node = 0; node < 2; node++)
					{
						Array.Copy(forces, x*12 + 6*node + 3, moments, 0, 3);
						double stress;
						if (isBranch)
						{
							double sifBranch = SIFs[x, node, 4];
							// Branch nodes with a zero SIF in slot 4 are skipped and keep a
							// reference stress of zero.
							if (sifBranch == 0)
								continue;

							GetTeeData(elem, out Tee tee, out Element teeElem, out int runIndex1, out int runIndex2, out int runNode1,
							           out int runNode2, out int branchNode);
							double sifRun = SIFs[runIndex1, runNode1, 4];
							double modBranch = Z[x, node];
							double modRun = Z[runIndex1, runNode1];
							Array.Copy(forces, runIndex1*12 + runNode1*6 + 3, run1, 0, 3);
							Array.Copy(forces, runIndex2*12 + runNode2*6 + 3, run2, 0, 3);
							Array.Copy(forces, x*12 + branchNode*6 + 3, branch, 0, 3);
							EffectiveTeeMoments(true, tee.Angle, runNode1, runNode2, sifRun, modRun, sifBranch, modBranch,
							                    run1, run2, moments, branch, out double runMoment, out double branchMoment);
							// The branch stress adds the run and branch parts, each being SIF
							// times effective moment over section modulus, with moments taken from
							// the tee's two run ends and the branch end.
							stress = sifRun*runMoment/modRun + sifBranch*branchMoment/modBranch;
							loadFactor = Math.Min(loadFactor, allowable/stress);
						}
						else
						{
							double sif = SIFs[x, 2, 4];
							double modulus = model.ReducerModulus != default(ReducerModulus) ? Math.Min(Z[x, 0], Z[x, 1]) : Z[x, node];
							stress = sif*Math.Sqrt(moments[0]*moments[0] + moments[1]*moments[1] + moments[2]*moments[2])/modulus;
							// Rescales the stress from the element SIF in slot 2 to this node's
							// SIF and modulus, so the load factor uses the larger of the two; e.g.
							// stress 90, node SIF 2, element SIF 1.5 and equal moduli give 120.
							double nodeStress = stress*SIFs[x, node, 4]*modulus/(sif*Z[x, node]);
							loadFactor = Math.Min(loadFactor, allowable/Math.Max(stress, nodeStress));
						}
						refStresses[x, node] = stress;
					}
				}
			}

			// Creep times of the sustained load cases
			DurationA = 0;
			foreach (StaticCase stCase in model.StaticCases)
			{
				// Only thermal expansion cases of level 'A' or blank, with a nonzero duration and
				// operating conditions, take part.
				if (!stCase.ThermalExpansion)
					continue;
				if (stCase.Level != 'A' && stCase.Level != ' ')
					continue;

				double duration = stCase.Duration;
				if (duration == 0)
					continue;
				if (stCase.OperatingConditions == null)
					continue;

				// DurationA adds every qualifying case, while durations only adds it for elements
				// that reach creep temperature.
				DurationA += duration;
				solution.GetForces(stCase.Number, 0, ref forces);
				// Clearing per case means nodes skipped in this case keep a zero creep time and
				// elements below creep temperature keep a zero temperature.
				Array.Clear(creepTimes, 0, creepTimes.Length);
				Array.Clear(elemTemps, 0, elemTemps.Length);

				double temp = 0;
				double rm = 0, coefA = 0, coefB = 0;
				double creepTemp = 0;
				double minTime = double.MaxValue;
				double energy = 0;
				double energyRate = 0;
				Element supElem = null;
				RCCMRxMaterial mat = null;

				for (int i = firstElem; i <= lastElem; i++)
				{
					Element elem = model.Elements[i];
					if (!IsElementChecked(elem))
						continue;
					if (elem.Material.Type != MaterialType.RCCMRx)
						continue;

					Element sup = model.FindSupElement(elem);
					if (sup != supElem)
					{
						supElem = sup;
						OperatingCondition cond = stCase.GetOperatingCondition(supElem);
						double opTemp = cond != null ? cond.Temperature : supElem.RoomTemperature ?? model.DefaultRoomTemperature;
						if (mat != supElem.Material || temp != opTemp)
						{
							mat = (RCCMRxMaterial) supElem.Material;
							temp = opTemp;
							creepTemp = mat.CreepTemperature;
							// Rupture strength and the secondary creep coefficients are loaded
							// only at or above the creep temperature.
							if (temp >= creepTemp)
							{
								rm = mat.GetProperty(AnnotationInterpreter.HiddenString(1284), temp, 0);
								mat.GetSecondaryCreepCoefficients(temp, out coefA, out coefB);
							}
						}
					}

					// Below the creep temperature the element is skipped, so coefficients left
					// over from an earlier material or temperature are never used.
					if (temp < creepTemp)
						continue;

					durations[i] += duration;
					elemTemps[i] = temp;

					double length, sif;
					Bend bend = elem as Bend;
					if (bend != null)
					{
						// A bend's length is its angle times its radius and it uses the bend SIF
						// in slot 3; a straight element uses the length of DL and a SIF of 1.
						length = bend.Angle*bend.Radius;
						sif = SIFs[i, 2, 3];
					}
					else
					{
						Vector3D dl = elem.DL;
						length = dl.Length;
						sif = 1;
					}
					double halfLength = length/2;

					for (int node = 0; node < 2; node++)
					{
						int offset = i*12 + 6*node;
						// Bending combines the two moment components at offsets 3 and 4, and
						// torsion is the component at offset 5.
						double bending = Math.Sqrt(Math.Pow(forces[offset + 3], 2) + Math.Pow(forces[offset + 4], 2));
						double torsion = forces[offset + 5];
						double modulus = model.ReducerModulus == ReducerModulus.MinimumAlways ? Math.Min(Z[i, 0], Z[i, 1]) : Z[i, node];
						double area = model.ReducerModulus == ReducerModulus.MinimumAlways ? Math.Min(A[i, 0], A[i, 1]) : A[i, node];
						double stressSquare = Math.Pow(0.79*sif*bending/modulus, 2) + Math.Pow(0.87*torsion/modulus, 2);
						double stress = Math.Sqrt(stressSquare);
						// A zero stress would make the creep time zero divided by zero and break
						// the later division by creep time.
						if (stress == 0)
							continue;

						// Creep time is stress/rm divided by 0.02*coefA*(stress*1e-06)^coefB; e.g.
						// stress/rm 0.5, coefA 1e-5, coefB 2 and stress*1e-06 of 100 give
						// 0.5/(0.02*1e-5*10000) = 250.
						creepTimes[i, node] = stress/rm/(0.02*coefA*Math.Pow(stress*1e-06, coefB));
						if (creepTimes[i, node] < minTime)
							minTime = creepTimes[i, node];
						// Each node weights its squared stress by the section area and half the
						// element length.
						energy += stressSquare*area*halfLength;
						energyRate += stressSquare*area*halfLength/creepTimes[i, node];
					}
				}

				// meanTime is the energy-weighted harmonic mean of the creep times, energy divided
				// by the sum of energy over creep time; e.g. energy 10 and energyRate 0.05 give
				// 200.
				double meanTime = energyRate != 0 ? energy/energyRate : 0;
				// The case ratio is meanTime/minTime − 1, floored at zero; e.g. 200/100 − 1 = 1.
				// Zero energy rate means no node crept, and the ratio is zero.
				RrMaxA[stCase] = energyRate != 0 ? Math.Max(meanTime/minTime - 1, 0) : 0;
				Output.AddCell(stCase.Number, AnnotationInterpreter.HiddenString(6012));
				Output.AddCell(stCase.Title, AnnotationInterpreter.HiddenString(6016));
				Output.AddCell(RrMaxA[stCase], AnnotationInterpreter.HiddenString(5792));
				Output.AddCell(minTime, AnnotationInterpreter.HiddenString(5824));
				Output.AddCell(meanTime, AnnotationInterpreter.HiddenString(5824));
				Output.WriteCells();

				double[] moments = new double[3];
				double[] run1 = new double[3];
				double[] run2 = new double[3];
				double[] branch = new double[3];

				for (int i = firstElem; i <= lastElem; i++)
				{
					Element elem = model.Elements[i];
					if (!IsElementChecked(elem))
						continue;
					// Elements left at zero by the clear above drop out here unless their creep
					// temperature is zero or below.
					if (elem.Material.Type != MaterialType.RCCMRx || elemTemps[i] < ((RCCMRxMaterial) elem.Material).CreepTemperature)
						continue;

					bool isBranch = elem is Branch;
					for (int node = 0; node < 2; node++)
					{
						Array.Copy(forces, i*12 + 6*node + 3, moments, 0, 3);
						int runIndex1 = -1, runNode1 = -1, runIndex2 = -1, runNode2 = -1;
						double stress;
						if (isBranch)
						{
							double sifBranch = SIFs[i, node, 4];
							if (sifBranch == 0)
								continue;

							double modBranch = Z[i, node];
							GetTeeData(elem, out Tee tee, out Element teeElem, out runIndex1, out runIndex2, out runNode1, out runNode2,
							           out int branchNode);
							double sifRun = SIFs[runIndex1, runNode1, 4];
							double modRun = Z[runIndex1, runNode1];
							Array.Copy(forces, runIndex1*12 + runNode1*6 + 3, run1, 0, 3);
							Array.Copy(forces, runIndex2*12 + runNode2*6 + 3, run2, 0, 3);
							Array.Copy(forces, i*12 + branchNode*6 + 3, branch, 0, 3);
							EffectiveTeeMoments(true, tee.Angle, runNode1, runNode2, sifRun, modRun, sifBranch, modBranch,
							                    run1, run2, moments, branch, out double runMoment, out double branchMoment);
							stress = sifRun*runMoment/modRun + sifBranch*branchMoment/modBranch;
						}
						else
						{
							double sif = SIFs[i, 2, 4];
							double modulus = model.ReducerModulus != default(ReducerModulus) ? Math.Min(Z[i, 0], Z[i, 1]) : Z[i, node];
							stress = sif*Math.Sqrt(moments[0]*moments[0] + moments[1]*moments[1] + moments[2]*moments[2])/modulus;
						}

						// Keeps the data of the case giving the largest primary stress at each
						// node; a NaN stress never replaces it because the comparison is negated.
						if (!(stress > primaryStresses[i, node]))
							continue;

						primaryStresses[i, node] = stress;
						// The node ratio is meanTime over this node's creep time minus 1, floored
						// at zero, and zero when the node had no creep time in this case.
						creepRatios[i, node] = creepTimes[i, node] != 0 ? Math.Max(meanTime/creepTimes[i, node] - 1, 0) : 0;
						temperatures[i, node] = elemTemps[i];
						if (!isBranch)
							continue;

						// A branch node also takes the larger ratio of the two run ends of its
						// tee.
						double ratio1 = creepTimes[runIndex1, runNode1] != 0 ? Math.Max(meanTime/creepTimes[runIndex1, runNode1] - 1, 0) : 0;
						double ratio2 = creepTimes[runIndex2, runNode2] != 0 ? Math.Max(meanTime/creepTimes[runIndex2, runNode2] - 1, 0) : 0;
						creepRatios[i, node] = Math.Max(creepRatios[i, node], Math.Max(ratio1, ratio2));
					}
				}
			}

			string tempLabel = model.OutUnits.GetUnitLabel(UNIT.Temperature, 9);
			string stressLabel = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);

			Output.RemoveTiles(0);
			Output.AddTitle(AnnotationInterpreter.HiddenString(6020));
			Output.AddTitle();
			// With a reference case, the headers show the load factor and two extra stress
			// columns.
			if (refStresses != null)
			{
				Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(6024), loadFactor));
				Output.AddTitle();
				Output.AddTitle(AnnotationInterpreter.HiddenString(6028));
				Output.AddTitle(AnnotationInterpreter.HiddenString(496) + tempLabel + AnnotationInterpreter.HiddenString(6032) + stressLabel);
				Output.AddTitle(AnnotationInterpreter.HiddenString(6036));
			}
			else
			{
				Output.AddTitle();
				Output.AddTitle(AnnotationInterpreter.HiddenString(6040));
				Output.AddTitle(AnnotationInterpreter.HiddenString(496) + tempLabel + AnnotationInterpreter.HiddenString(6032) + stressLabel);
				Output.AddTitle(AnnotationInterpreter.HiddenString(6044));
			}
			Output.WriteTitles();

			// Creep strain increments
			for (int i = firstElem; i <= lastElem; i++)
			{
				Element elem = model.Elements[i];
				double duration = durations[i];
				bool isCreep = IsElementChecked(elem) && elem.Material.Type == MaterialType.RCCMRx;
				bool isBranch = elem is Branch;

				for (int node = 0; node < 2; node++)
				{
					WriteElementDescription(elem, node);
					if (isCreep)
					{
						double primary = primaryStresses[i, node];
						double refStress = 0;
						double netStress = primary;
						if (refStresses != null)
						{
							refStress = refStresses[i, node];
							// Net stress removes half the reference stress, scaled by the load
							// factor capped at 1; e.g. primary 120, reference 100 and factor 0.8
							// give 120 − 40 = 80, and a factor of 1.5 gives 70.
							netStress -= refStress*0.5*Math.Min(1, loadFactor);
						}

						double temp = temperatures[i, node];
						double ratio = creepRatios[i, node];
						double param = 0, primaryRun = 0, refRun = 0, netRun = 0, paramRun = 0;

						if (!isBranch)
						{
							// For non-branch elements the run values rescale stresses from the
							// element SIF to the node SIF, with the minimum-modulus correction
							// when a reducer modulus is set; branch run values stay zero.
							double factor = SIFs[i, node, 4]/SIFs[i, 2, 4];
							if (model.ReducerModulus != default(ReducerModulus))
								factor *= Math.Min(Z[i, 0], Z[i, 1])/Z[i, node];
							primaryRun = primary*factor;
							refRun = refStress*factor;
							netRun = netStress*factor;
						}

						// With no duration, net stress or ratio, param stays zero and DeltaUA
						// keeps its earlier contents.
						if (duration != 0 && netStress != 0 && ratio != 0)
						{
							RCCMRxMaterial mat = (RCCMRxMaterial) elem.Material;
							param = RelaxationStrainFactor(mat, temp, duration, netStress, ratio);
							double rm = elem.Material.GetProperty(AnnotationInterpreter.HiddenString(1284), temp, 0);
							// The increment is param*netStress/(rm*0.01); e.g. param 0.5, net
							// stress 80 and rm 200 give 0.5*80/2 = 20.
							double delta = param*netStress/(rm*0.01);
							if (isBranch)
							{
								// Branch nodes store their increment in slot 1 and zero slot 0;
								// other elements put the net-stress value in slot 0 and the run
								// value in slot 1.
								DeltaUA[i, node, 0] = 0;
								DeltaUA[i, node, 1] = delta;
							}
							else
							{
								DeltaUA[i, node, 0] = delta;
								if (netRun != 0)
								{
									paramRun = RelaxationStrainFactor(mat, temp, duration, netRun, ratio);
									DeltaUA[i, node, 1] = paramRun*netRun/(rm*0.01);
								}
							}
						}

						Output.AddCell(model.Units.ConvertTemperatureFromMKS(temp), AnnotationInterpreter.HiddenString(5844));
						Output.AddCell(duration, AnnotationInterpreter.HiddenString(6048));
						if (refStresses != null)
						{
							// Each column reports the larger of the element value and the run
							// value.
							Output.AddCell(Math.Max(primary, primaryRun), UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
							Output.AddCell(Math.Max(refStress, refRun), UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
						}
						Output.AddCell(Math.Max(netStress, netRun), UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
						Output.AddCell(ratio, AnnotationInterpreter.HiddenString(5792));
						Output.AddCell(Math.Max(param, paramRun), AnnotationInterpreter.HiddenString(5792));
						Output.AddCell(Math.Max(DeltaUA[i, node, 0], DeltaUA[i, node, 1]), AnnotationInterpreter.HiddenString(5792));
					}
					Output.WriteCells();
				}
			}

			// Usage factors
			Output.RemoveTiles(0);
			Output.AddTitle(AnnotationInterpreter.HiddenString(6052));
			Output.AddTitle();
			Output.AddTitle();
			Output.AddTitle(AnnotationInterpreter.HiddenString(6056));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6060));
			Output.WriteTitles();

			maxRatio = 0;
			maxElem = null;
			// Six values per node and two nodes per element give twelve per element, so element i
			// starts at i*12.
			int n = firstElem*12;
			for (int i = firstElem; i <= lastElem; i++)
			{
				Element elem = model.Elements[i];
				bool isCreep = IsElementChecked(elem) && elem.Material.Type == MaterialType.RCCMRx;

				for (int node = 0; node < 2; node++)
				{
					WriteElementDescription(elem, node);
					if (isCreep)
					{
						// Per node, n+1 holds UACPm, n+2 the larger UACPmphipb, n+3 the larger
						// DeltaUA, n+4 WACDPm and n+5 the larger WACDPmphipb, while n holds the
						// largest total.
						stresses[n + 1] = UACPm[i, node];
						stresses[n] = stresses[n + 1];
						stresses[n + 2] = Math.Max(UACPmphipb[i, node, 0], UACPmphipb[i, node, 1]);
						stresses[n + 3] = Math.Max(DeltaUA[i, node, 0], DeltaUA[i, node, 1]);
						// UACPmphipb and DeltaUA are added slot by slot, pairing 0 with 0 and 1
						// with 1, before the larger sum is taken.
						stresses[n] = Math.Max(stresses[n], Math.Max(UACPmphipb[i, node, 0] + DeltaUA[i, node, 0],
						                                             UACPmphipb[i, node, 1] + DeltaUA[i, node, 1]));
						stresses[n + 4] = WACDPm[i, node];
						stresses[n] = Math.Max(stresses[n], stresses[n + 4]);
						stresses[n + 5] = Math.Max(WACDPmphipb[i, node, 0], WACDPmphipb[i, node, 1]);
						stresses[n] = Math.Max(stresses[n], stresses[n + 5]);

						if (stresses[n] > maxRatio)
						{
							maxRatio = stresses[n];
							maxElem = elem;
						}

						Output.AddCell(stresses[n + 1], AnnotationInterpreter.HiddenString(6064));
						Output.AddCell(stresses[n + 2], AnnotationInterpreter.HiddenString(6064));
						Output.AddCell(stresses[n + 3], AnnotationInterpreter.HiddenString(6064));
						Output.AddCell(stresses[n + 4], AnnotationInterpreter.HiddenString(6064));
						Output.AddCell(stresses[n + 5], AnnotationInterpreter.HiddenString(6064));
						Output.AddCell(stresses[n], AnnotationInterpreter.HiddenString(6064));
					}
					Output.WriteCells();
					// n advances for every node, including unchecked ones, so offsets stay aligned
					// with element indices.
					n += 6;
				}
			}

			Output.Dispose();
			// The report is closed first, then the stride of six is passed on with the filled
			// array.
			ExtendBranchStresses(6, ref stresses, true);
		}

		// The reference case of the creep check is the operating weight case, whose primary
		// stresses are read.
		private bool IsReferenceCase(StaticCase staticCase)
		{
			return staticCase.Category == LoadCategory.OperatingWeight;
		}
	}
}
