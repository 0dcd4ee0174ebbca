/*
 * Checks beam elements of a load case against allowable stresses and writes one results row per
 * element end. The two Calculate methods share a pattern: read end forces from the solution, walk
 * the elements from firstElem to lastElem, and recompute material allowables only when the parent
 * beam, its material or its temperature changes. Each element owns two rows in the caller's
 * stresses array, one per end, so elements that are skipped are still passed to
 * FlushElementStresses to keep the offsets aligned. The ID and unit list methods describe, by
 * position, the values each calculation stores per row. A NaN material property adds a warning and
 * stops the calculation with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;
using Obdanix.Controls;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Core
{
	/// <summary>
	/// Structure code used for member checks and bolted or welded joint checks; Edition and the
	/// load case level choose the allowable factors.
	/// </summary>
	public class EN13480_S : StructureCode
	{
		/// <summary>
		/// Returns two fixed identifiers. The per-equation methods below take the equation as a
		/// character and recognise only '1' and '2'.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<string> GetEquationIDList()
		{
			return new List<string>()
			{
				AnnotationInterpreter.HiddenString(4524),
				AnnotationInterpreter.HiddenString(6100)
			};
		}

		/// <summary>
		/// For equation '2' the 17 identifiers match, by position, elemStresses[0..16] in
		/// CalculateStresses and the entries of GetStressUnitList, so all three must change
		/// together.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<string> GetStressIDList(char equation)
		{
			switch (equation)
			{
				case '1':
					{
						// Equation '1' stores no per-element values; any other character gets null
						// rather than an empty list.
						return new List<string>();
					}
				case '2':
					{
						return new List<string>()
						{
							AnnotationInterpreter.HiddenString(4720),
							AnnotationInterpreter.HiddenString(6104),
							AnnotationInterpreter.HiddenString(6108),
							AnnotationInterpreter.HiddenString(6112),
							AnnotationInterpreter.HiddenString(6116),
							AnnotationInterpreter.HiddenString(6280),
							AnnotationInterpreter.HiddenString(6284),
							AnnotationInterpreter.HiddenString(6132),
							AnnotationInterpreter.HiddenString(6136),
							AnnotationInterpreter.HiddenString(6140),
							AnnotationInterpreter.HiddenString(6144),
							AnnotationInterpreter.HiddenString(6148),
							AnnotationInterpreter.HiddenString(6152),
							AnnotationInterpreter.HiddenString(6156),
							AnnotationInterpreter.HiddenString(6160),
							AnnotationInterpreter.HiddenString(6288),
							AnnotationInterpreter.HiddenString(6292),
						};
					}
				default:
					{
						return null;
					}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<UNIT> GetStressUnitList(char equation)
		{
			switch (equation)
			{
				case '1':
					{
						return new List<UNIT>();
					}
				case '2':
					{
						// Seven dimensionless ratios (indices 0 to 6) come first, then ten
						// stresses and allowables (indices 7 to 16).
						return new List<UNIT>()
						{
							UNIT.Dimensionless,
							UNIT.Dimensionless,
							UNIT.Dimensionless,
							UNIT.Dimensionless,
							UNIT.Dimensionless,
							UNIT.Dimensionless,
							UNIT.Dimensionless,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
							UNIT.RStress,
						};
					}
				default:
					{
						return null;
					}
			}
		}

		/// <summary>
		/// Writes the title block, then for each beam end derives axial, shear, bending and
		/// equivalent stresses, divides each by its allowable, and stores the 17 values in stresses
		/// at that end's row. maxRatio and maxElem return the governing end over the range. Returns
		/// false only when a material lacks yield or ultimate strength at the beam temperature.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
		{
			maxRatio = 0;
			maxElem = null;
			// A load case with a reference case takes its operating conditions from that case;
			// otherwise it uses itself when it is static, and otherwise null, which makes every
			// beam use room temperature.
			StaticCase staticCase = lc.RefCase ?? (lc as StaticCase);
			double[] elemStresses = new double[nbStresses];
			// Holds 12 values per element, six for each end, in the same element order as
			// model.Elements.
			double[] forces = new double[model.Elements.Count * 12];
			solution.GetForces(lc.Number, loadset, ref forces);
			string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
			string lengthUnit = model.OutUnits.GetUnitLabel(UNIT.Length, 9);

			WriteHeaders(lc, loadset, AnnotationInterpreter.HiddenString(6164));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6296));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6176));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6180));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6300));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6192));
			Output.AddTitle();
			Output.AddTitle(AnnotationInterpreter.HiddenString(6304));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6308));
			Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), stressUnit, AnnotationInterpreter.HiddenString(6312), lengthUnit));
			Output.AddTitle();
			Output.WriteTitles();

			// These values stay live between loop iterations, so consecutive elements of the same
			// parent beam reuse the allowables and buckling data without recomputing them.
			double lengthX = 0, lengthY = 0, lengthZ = 0;
			double temperature = 0, Sy = 0, Su = 0, E = 0, S = 0;
			double allowShear = 0, allowTension = 0, allowCompression = 0, allowBendingY = 0, allowBendingX = 0, allowEquivalent = 0;
			double eulerY = 0, eulerX = 0;
			char compactFlange = 'N';
			char unbracedOk = 'N';
			double maxUnbracedLength = 0;
			Material material = null;
			BeamSection section = null;
			Beam beam = null;

			// Each element owns two rows of nbStresses values and two sets of six forces, so
			// element 5 with nbStresses 17 starts at offset 170 and its forces start at 60.
			int stressOffset = firstElem * nbStresses * 2;
			int forceOffset = firstElem * 12;
			for (int index = firstElem; index <= lastElem; index++)
			{
				Element elem = model.Elements[index];
				// FlushElementStresses gets both offsets by reference, so the next element starts
				// where it leaves them.
				if (!(elem is Beam))
				{
					FlushElementStresses(elem, 0, stresses, nbStresses, ref stressOffset, ref forceOffset);
					FlushElementStresses(elem, 1, stresses, nbStresses, ref stressOffset, ref forceOffset);
					continue;
				}

				// Several elements can belong to one parent beam; its length, buckling factors,
				// material and section are what the checks use.
				Beam newBeam = (Beam)model.FindSupElement(elem);
				if (newBeam != beam)
				{
					beam = newBeam;
					double length = beam.DL.Length;
					// A buckling factor of zero means "not set" and counts as 1; a 4 m beam with
					// BucklingY 0.7 gets lengthY 2.8 m.
					lengthX = length * (beam.BucklingX != 0 ? beam.BucklingX : 1);
					lengthY = length * (beam.BucklingY != 0 ? beam.BucklingY : 1);
					lengthZ = length * (beam.BucklingZ != 0 ? beam.BucklingZ : 1);

					double roomTemperature = beam.RoomTemperature ?? model.DefaultRoomTemperature;
					OperatingCondition oc = staticCase != null ? staticCase.GetOperatingCondition(beam) : null;
					double newTemperature = oc != null ? oc.Temperature : roomTemperature;

					// Section changes alone only replace the section; material properties are
					// re-read only when material or temperature changes.
					if (material != beam.Material || temperature != newTemperature || section != beam.Section)
					{
						section = beam.Section;
						if (material != beam.Material || temperature != newTemperature)
						{
							material = beam.Material;
							temperature = newTemperature;
							Sy = material.GetProperty(AnnotationInterpreter.HiddenString(2768), temperature, 0);
							Su = material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0);
							E = material.GetProperty(AnnotationInterpreter.HiddenString(1284), temperature, 0);
							// Stops the whole load case here, so stresses for the remaining
							// elements are left as they were.
							if (double.IsNaN(Sy) || double.IsNaN(Su))
							{
								Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6208), material.Name, material.Description, lc.Number));
								return false;
							}
							// Basic allowable: for Sy 235e6 and Su 360e6, Sy/1.5 is 156.7e6 and
							// Su/2.4 is 150e6, so S is 150e6.
							S = Math.Min(Sy / 1.5, Su / 2.4);

							// Edition 1 raises levels C and D by 1.33 and treats every other
							// level, B included, as the base case; with S 150e6, level C gives
							// 199.5e6 for bending.
							if (Edition == 1)
							{
								if (lc.Level == 'C' || lc.Level == 'D')
								{
									allowBendingY = 1.33 * S;
									allowBendingX = 1.33 * S;
									allowShear = 0.66 * S;
									allowTension = 1.33 * S;
									allowEquivalent = 1.33 * S;
								}
								else
								{
									allowBendingY = S;
									allowBendingX = S;
									allowShear = 0.5 * S;
									allowTension = S;
									allowEquivalent = S;
								}
							}
							else if (lc.Level == 'B')
							{
								allowBendingY = 1.2 * S;
								allowBendingX = 1.2 * S;
								allowShear = 0.7 * S;
								allowTension = 1.2 * S;
								allowEquivalent = 1.2 * S;
							}
							else if (lc.Level == 'C' || lc.Level == 'D')
							{
								allowBendingY = 1.5 * S;
								allowBendingX = 1.5 * S;
								allowShear = 0.9 * S;
								allowTension = 1.5 * S;
								allowEquivalent = 1.5 * S;
							}
							else
							{
								// Base level for later editions: shear allowable is 0.6 S, the
								// others equal S.
								allowBendingY = S;
								allowBendingX = S;
								allowShear = 0.6 * S;
								allowTension = S;
								allowEquivalent = S;
							}
						}
					}

						// Lateral bracing is judged over lengthZ; the three output characters are
						// printed for every row of this beam.
						CheckCompactness(section, lengthZ, Sy, out compactFlange, out maxUnbracedLength, out unbracedOk);

						// Cc is the slenderness that separates inelastic from elastic buckling; it
						// needs E and Sy at the same temperature. The buckling values are
						// recomputed for each beam, since its buckling lengths are its own.
						double Cc = Math.PI * Math.Sqrt(2 * E / Sy);
						// Radii of gyration from second moment and area; the larger slenderness of
						// the two axes decides the compression regime.
						double radiusY = Math.Sqrt(section.Iy / section.A);
						double radiusX = Math.Sqrt(section.Ix / section.A);
						double slendernessY = lengthY / radiusY;
						double slendernessX = lengthX / radiusX;
						double slenderness = Math.Max(slendernessY, slendernessX);
						// Euler stress divided by 23/12; with E 2.1e11 and slenderness 100 this
						// gives about 1.08e8.
						eulerY = 12 * Math.Pow(Math.PI / slendernessY, 2) * E / 23;
						eulerX = 12 * Math.Pow(Math.PI / slendernessX, 2) * E / 23;
						// Cc for E 2.1e11 and Sy 2.35e8 is about 132.8; below it the parabolic
						// inelastic formula applies, so slenderness 100 uses this branch.
						if (slenderness < Cc)
						{
							allowCompression = (1 - Math.Pow(slenderness / Cc, 2) / 2) * Sy / (1.6666666269302368 + 3 * slenderness / 8 / Cc - Math.Pow(slenderness / Cc, 3) / 8);
							if (Edition >= 2)
								allowCompression = Math.Min(allowCompression, S);
						}
						else
						{
							// Elastic buckling takes the lower of the two axis values.
							allowCompression = Math.Min(eulerY, eulerX);
						}
				}

				// Each end reads its own six forces; forceOffset moves by six after each end so
				// the second pass reads the far end.
				for (int end = 0; end < 2; end++)
				{
					// The axial force is negated at the second end so that both ends share one
					// sign convention; a negative fa is compression.
					double fa = (end == 0 ? forces[forceOffset + 2] : -forces[forceOffset + 2]) / section.A;
					double shearX = Math.Abs(forces[forceOffset]) / section.Wx;
					double shearY = Math.Abs(forces[forceOffset + 1]) / section.Wy;
					double torsion = Math.Abs(forces[forceOffset + 5]) / section.WT;
					double bendingX = Math.Abs(forces[forceOffset + 3]) / section.WElx;
					double bendingY = Math.Abs(forces[forceOffset + 4]) / section.WEly;
					// Torsion adds to the larger direct shear and the result combines with the
					// smaller one as a vector: shears 30 and 40 with torsion 10 give sqrt(50² +
					// 30²) = 58.3.
					double shear = Math.Sqrt(Math.Pow(torsion + Math.Max(shearX, shearY), 2) + Math.Pow(Math.Min(shearX, shearY), 2));
					// Axial and both bending stresses are added as if they peak at one fibre, then
					// combined with three times the squared shear.
					double equivalent = Math.Sqrt(Math.Pow(Math.Abs(fa) + bendingY + bendingX, 2) + 3 * Math.Pow(shear, 2));

					// Compression is checked against the buckling allowable and tension against
					// allowTension.
					double axialRatio = fa < 0 ? Math.Abs(fa) / allowCompression : fa / allowTension;
					double ratio = axialRatio;
					double shearRatio = shear / allowShear;
					if (shearRatio > ratio)
						ratio = shearRatio;
					double bendingXRatio = bendingX / allowBendingX;
					if (bendingXRatio > ratio)
						ratio = bendingXRatio;
					double bendingYRatio = bendingY / allowBendingY;
					if (bendingYRatio > ratio)
						ratio = bendingYRatio;
					double equivalentRatio = equivalent / allowEquivalent;
					if (equivalentRatio > ratio)
						ratio = equivalentRatio;

					// Stays zero for tension; only compressed ends get the interaction check.
					double combinedRatio = 0;
					if (fa < 0)
					{
						// Above an axial ratio of 0.15 the bending terms are amplified for
						// second-order effects; at or below it a simple linear sum is used.
						if (axialRatio > 0.15)
						{
							double cmX = 0.85;
							double cmY = 0.85;
							// The amplification 1/(1 - |fa|/euler) grows without bound as the
							// compression approaches the Euler stress of that axis.
							double stability = axialRatio + cmY * bendingY / (1 - Math.Abs(fa) / eulerY) / allowBendingY + cmX * bendingX / (1 - Math.Abs(fa) / eulerX) / allowBendingX;
							// Strength check at the end: Edition 1 uses 0.6 Sy, later editions use
							// S.
							double axialAllowable = Edition == 1 ? 0.6 * Sy : S;
							double strength = Math.Abs(fa) / axialAllowable + bendingXRatio + bendingYRatio;
							combinedRatio = Math.Max(stability, strength);
						}
						else
						{
							combinedRatio = axialRatio + bendingXRatio + bendingYRatio;
						}
						if (combinedRatio > ratio)
							ratio = combinedRatio;
					}

					// Storage order must follow GetStressIDList and GetStressUnitList; ratio at
					// index 0 is the governing value.
					elemStresses[0] = ratio;
					elemStresses[1] = axialRatio;
					elemStresses[2] = shearRatio;
					elemStresses[3] = bendingXRatio;
					elemStresses[4] = bendingYRatio;
					elemStresses[5] = equivalentRatio;
					elemStresses[6] = combinedRatio;
					elemStresses[7] = fa;
					elemStresses[8] = fa < 0 ? allowCompression : allowTension;
					elemStresses[9] = shear;
					elemStresses[10] = allowShear;
					elemStresses[11] = bendingX;
					elemStresses[12] = allowBendingX;
					elemStresses[13] = bendingY;
					elemStresses[15] = equivalent;
					elemStresses[14] = allowBendingY;
					elemStresses[16] = allowEquivalent;
					// Copies exactly nbStresses values, so nbStresses must not exceed the length
					// of elemStresses.
					Array.Copy(elemStresses, 0, stresses, stressOffset, nbStresses);
					stressOffset += nbStresses;
					forceOffset += 6;

					// Output columns are added in the order of the titles written above.
					WriteElementDescription(elem, end);
					Output.AddCell(fa, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(shear, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(bendingX, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(bendingY, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(equivalent, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(allowTension, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(allowCompression, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(allowShear, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(allowBendingX, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(allowEquivalent, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
					Output.AddCell(string.Concat(AnnotationInterpreter.HiddenString(6316), compactFlange.ToString()));
					Output.AddCell(string.Concat(AnnotationInterpreter.HiddenString(6316), unbracedOk.ToString()));
					// A zero length marks a section type that CheckCompactness does not assess, so
					// a fixed cell is written instead of a length.
					if (maxUnbracedLength > 0)
						Output.AddCell(maxUnbracedLength, UNIT.Length, AnnotationInterpreter.HiddenString(408));
					else
						Output.AddCell(9);
					Output.AddCell((object)axialRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)shearRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)bendingXRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)bendingYRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)equivalentRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)combinedRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)ratio, AnnotationInterpreter.HiddenString(408));
					Output.WriteCells();

					// With >=, a later end that ties the maximum replaces the earlier one as
					// maxElem.
					if (elemStresses[0] >= maxRatio)
					{
						maxRatio = elemStresses[0];
						maxElem = elem;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Applies to I, channel, rectangular and tee sections; B is used as flange width and the
		/// limits scale with 1/sqrt of yield stress.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckCompactness(BeamSection section, double unbracedLength, double yieldStress, out char compactFlange, out double maxUnbracedLength, out char unbracedOk)
		{
			if (section.Type == BeamSectionType.I || section.Type == BeamSectionType.Channel || section.Type == BeamSectionType.Rect || section.Type == BeamSectionType.Tee)
			{
				double h = section.B;
				double Tf = section.Tf;
				// Converts yield stress from pascals to megapascals for the width-to-thickness
				// limits.
				yieldStress *= 1e-6;
				// A channel flange projects its full width from the web; the others project half
				// of it.
				double outstand = section.Type == BeamSectionType.Channel ? h : h / 2;
				// With yield 235 MPa the limit is 170/15.33 = 11.09; B 0.2 and Tf 0.01 give an
				// outstand ratio of 10, so the flange is compact.
				compactFlange = outstand / Tf <= 170 / Math.Sqrt(yieldStress) ? 'Y' : 'N';
				// Same example: 200 × 0.2 / 15.33 = 2.61, in the length unit of B.
				maxUnbracedLength = 200 * h / Math.Sqrt(yieldStress);
				unbracedOk = unbracedLength <= maxUnbracedLength ? 'Y' : 'N';
			}
			else
			{
				// Other section types are unassessed: '?' flags and zero length.
				compactFlange = '?';
				unbracedOk = '?';
				maxUnbracedLength = 0;
			}
		}

		/// <summary>
		/// Six identifiers match, by position, the six values written per row in
		/// CalculateJointStresses.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<string> GetJointStressIDList(char equation)
		{
			if (equation == '2')
			{
				return new List<string>()
				{
					AnnotationInterpreter.HiddenString(4720),
					AnnotationInterpreter.HiddenString(6224),
					AnnotationInterpreter.HiddenString(6232),
					AnnotationInterpreter.HiddenString(6236),
					AnnotationInterpreter.HiddenString(6240),
					AnnotationInterpreter.HiddenString(6244),
				};
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<UNIT> GetJointStressUnitList(char equation)
		{
			if (equation == '2')
			{
				return new List<UNIT>()
				{
					UNIT.Dimensionless,
					UNIT.Dimensionless,
					UNIT.Dimensionless,
					UNIT.Dimensionless,
					UNIT.Dimensionless,
					UNIT.Dimensionless,
				};
			}
			return null;
		}

		/// <summary>
		/// Checks the joint at each beam end: welds against a single weld allowable, bolts against
		/// tension, shear, combined and bearing limits. Ends without a joint, and elements that are
		/// not beams, are flushed so the row layout stays aligned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CalculateJointStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
		{
			maxRatio = 0;
			maxElem = null;
			// A load set, or a signed load case, is passed on to the weld and bolt force routines
			// as signed.
			bool isSigned = loadset > 0 || lc.IsSigned;
			StaticCase staticCase = lc.RefCase ?? (lc as StaticCase);
			double[] forces = new double[model.Elements.Count * 12];
			double[] endForces = new double[6];
			solution.GetForces(lc.Number, loadset, ref forces);
			string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
			string diameterUnit = model.OutUnits.GetUnitLabel(UNIT.Diameter, 9);
			string forceUnit = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
			string areaUnit = model.OutUnits.GetUnitLabel(UNIT.Area, 9);

			WriteHeaders(lc, loadset, AnnotationInterpreter.HiddenString(6248));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6320));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6324));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6328));
			Output.AddTitle(string.Concat(new string[] { AnnotationInterpreter.HiddenString(4620), stressUnit, AnnotationInterpreter.HiddenString(6332), forceUnit, AnnotationInterpreter.HiddenString(424), areaUnit, diameterUnit, stressUnit }));
			Output.AddTitle();
			Output.WriteTitles();

			Beam beam = null;
			Material material = null;
			double temperature = 0;
			double Sy = 0;
			double Su = 0;
			double allowWeld = 0;
			// Level B raises allowables by 1.2, C and D by 1.5, any other level keeps 1.
			double levelFactor = lc.Level == 'B' ? 1.2 : (lc.Level == 'C' || lc.Level == 'D') ? 1.5 : 1;
			// Kept at 1 here, so it leaves allowWeld unchanged.
			double jointFactor = 1;

			// Same two-rows-per-element layout as CalculateStresses.
			int stressOffset = firstElem * nbStresses * 2;
			int forceOffset = firstElem * 12;
			for (int index = firstElem; index <= lastElem; index++)
			{
				Element elem = model.Elements[index];
				Beam beamElem = elem as Beam;
				if (beamElem == null)
				{
					FlushElementStresses(elem, 0, stresses, nbStresses, ref stressOffset, ref forceOffset);
					FlushElementStresses(elem, 1, stresses, nbStresses, ref stressOffset, ref forceOffset);
					continue;
				}

				Beam newBeam = (Beam)model.FindSupElement(elem);
				if (newBeam != beam)
				{
					beam = newBeam;
					double roomTemperature = beam.RoomTemperature ?? model.DefaultRoomTemperature;
					OperatingCondition oc = staticCase != null ? staticCase.GetOperatingCondition(beam) : null;
					double newTemperature = oc != null ? oc.Temperature : roomTemperature;
					// Weld allowable is refreshed only when material or temperature changes;
					// levelFactor is fixed for the whole load case.
					if (beam.Material != material || newTemperature != temperature)
					{
						material = beam.Material;
						temperature = newTemperature;
						Sy = material.GetProperty(AnnotationInterpreter.HiddenString(2768), temperature, 0);
						Su = material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0);
						// Editions up to 3: with Sy 235e6 and Su 360e6, 0.6 S is 90e6, below
						// 0.3079 Su of 110.8e6, so allowWeld is 90e6 before the level factor.
						if (Edition <= 3)
						{
							allowWeld = Math.Min(Math.Min(Sy / 1.5, Su / 2.4) * 0.6, 0.3079 * Su);
						}
						else
						{
							double betaW;
							// The correlation factor steps up with yield strength; Sy of exactly
							// 2.35e8 still takes 0.8.
							if (Sy <= 2.35e8)
								betaW = 0.8;
							else if (Sy <= 2.75e8)
								betaW = 0.85;
							else if (Sy <= 3.55e8)
								betaW = 0.9;
							else
								betaW = 1;
							// Same material: 0.7 S is 105e6, below 0.307 × 360e6 / 0.8 = 138.2e6,
							// so 105e6 is used.
							allowWeld = Math.Min(Math.Min(Sy / 1.5, Su / 2.4) * 0.7, 0.307 * Su / betaW);
						}
						allowWeld *= levelFactor * jointFactor;
					}
				}

				for (int end = 0; end < 2; end++)
				{
					Joint joint = end == 0 ? beamElem.Joint1 : beamElem.Joint2;
					// The forces for an end without a joint are skipped through
					// FlushElementStresses, not read here.
					if (joint == null)
					{
						FlushElementStresses(elem, end, stresses, nbStresses, ref stressOffset, ref forceOffset);
						continue;
					}

					WriteElementDescription(elem, end);
					// The marker goes before the node pair for the first end and after it for the
					// second end.
					string jointName = end == 0
						? string.Concat(AnnotationInterpreter.HiddenString(2444), beamElem.Node1.Name, AnnotationInterpreter.HiddenString(16), beamElem.Node2.Name)
						: string.Concat(beamElem.Node1.Name, AnnotationInterpreter.HiddenString(16), beamElem.Node2.Name, AnnotationInterpreter.HiddenString(2444));
					// The six end forces are copied so the joint routines see only this end.
					for (int dof = 0; dof < 6; dof++)
						endForces[dof] = forces[forceOffset + dof];
					forceOffset += 6;

					double ratio = 0;
					double weldRatio = 0;
					double tensionRatio = 0;
					double shearRatio = 0;
					double combinedRatio = 0;
					double bearingRatio = 0;

					WeldedJoint weld = joint as WeldedJoint;
					if (weld != null)
					{
						// Checked only for welded joints, which depend on the beam material.
						if (double.IsNaN(Sy) || double.IsNaN(Su))
						{
							Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6268), jointName, lc.Number));
							return false;
						}
						double stress1 = 0;
						double stress2 = 0;
						double stressA1, stressA2, stressA3, stressA4, stressB1, stressB2, stressB3, stressB4;
						// If the weld routine returns false, both stresses stay zero and the weld
						// ratio stays zero, but the row is still written.
						if (CalculateWeldStresses(weld, beamElem, end, isSigned, endForces, out stressA1, out stressA2, out stressA3, out stressA4, out stressB1, out stressB2, out stressB3, out stressB4))
						{
							stress1 = Math.Sqrt(Math.Pow(stressA1, 2) * 2 + Math.Pow(stressA2, 2));
							stress2 = Math.Sqrt(Math.Pow(stressB1, 2) * 2 + Math.Pow(stressB2, 2));
							weldRatio = Math.Max(stress1, stress2) / allowWeld;
							ratio = weldRatio;
						}
						Output.AddCell(Math.Max(stress1, stress2), UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(allowWeld, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(67);
					}
					else
					{
						BoltedJoint bolted = joint as BoltedJoint;
						if (bolted != null)
						{
							double diameter = 0;
							double area = 0;
							double allowTension = 0;
							double allowShear = 0;
							double allowBearing = 0;
							double tension, shear, edgeDistance;
							if (CalculateBoltForces(bolted, beamElem, end, isSigned, endForces, out tension, out shear, out edgeDistance))
							{
								diameter = bolted.Bolt.Diameter;
								area = bolted.Bolt.ResistantArea;
								if (area == 0)
								{
									// Without a resistant area the core diameter is used: a 20 mm
									// bolt with 2.5 mm pitch gives 17.66 mm and about 244.9 mm².
									double coreDiameter = bolted.Bolt.Diameter - 0.9374 * bolted.Bolt.Pitch;
									area = Math.PI * Math.Pow(coreDiameter, 2) / 4;
								}
								double boltSu = bolted.Bolt.Material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0);
								// Without a plate material the beam's ultimate strength is used
								// for bearing.
								double plateSu = bolted.PlateMaterial != null ? bolted.PlateMaterial.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0) : Su;
								if (double.IsNaN(boltSu) || double.IsNaN(plateSu))
								{
									Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6336), jointName, lc.Number));
									return false;
								}

								bool levelB = lc.Level == 'B';
								bool levelCD = lc.Level == 'C' || lc.Level == 'D';
								// Later editions scale bearing with edge distance over diameter:
								// under 1.5, 1.5 up to 2, and 2 or more, each with its own factor
								// per level.
								if (Edition > 3)
								{
									allowShear = (levelB ? 0.29 : levelCD ? 0.363 : 0.242) * boltSu;
									allowTension = (levelB ? 0.523 : levelCD ? 0.654 : 0.436) * boltSu;
									if (edgeDistance / diameter < 1.5)
									{
										allowBearing = (levelB ? 0.384 : levelCD ? 0.48 : 0.32) * Math.Min(boltSu, plateSu);
										// Below 1.2 diameters a warning is added, but the check
										// still runs with the lowest bearing factor.
										if (edgeDistance / diameter < 1.2)
											Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(6340), beamElem.Node1.Name, AnnotationInterpreter.HiddenString(4876), beamElem.Node2.Name));
									}
									else if (edgeDistance / diameter < 2)
									{
										allowBearing = (levelB ? 0.72 : levelCD ? 0.9 : 0.6) * Math.Min(boltSu, plateSu);
									}
									else
									{
										allowBearing = (levelB ? 0.972 : levelCD ? 1.215 : 0.81) * Math.Min(boltSu, plateSu);
									}
								}
								else
								{
									allowShear = (levelB ? 0.291 : levelCD ? 0.364 : 0.242) * boltSu;
									allowTension = (levelB ? 0.524 : levelCD ? 0.655 : 0.436) * boltSu;
									allowBearing = (levelB ? 0.72 : levelCD ? 0.9 : 0.6) * Math.Min(boltSu, plateSu);
								}

								// Forces are turned into stresses over the bolt area; the largest
								// ratio governs.
								tensionRatio = tension / area / allowTension;
								ratio = tensionRatio;
								shearRatio = shear / area / allowShear;
								if (shearRatio > ratio)
									ratio = shearRatio;
								// Tension is relieved by 1.4 in the interaction sum: shear ratio
								// 0.5 and tension ratio 0.7 give 1.0.
								combinedRatio = shearRatio + tensionRatio / 1.4;
								if (combinedRatio > ratio)
									ratio = combinedRatio;
								// Bearing stress is the shear force over the bolt diameter times
								// plate thickness.
								bearingRatio = shear / (diameter * bolted.tp * allowBearing);
								if (bearingRatio > ratio)
									ratio = bearingRatio;
							}
							Output.AddCell(20);
							Output.AddCell(tension, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(shear, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(area, UNIT.Area, AnnotationInterpreter.HiddenString(456));
							Output.AddCell(edgeDistance, UNIT.Diameter, AnnotationInterpreter.HiddenString(456));
							Output.AddCell(allowTension, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
							Output.AddCell(allowShear, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
							Output.AddCell(allowBearing, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
							Output.AddCell(2);
						}
					}

					// A joint that is neither welded nor bolted writes only this ratio, which
					// stays zero.
					Output.AddCell((object)ratio, AnnotationInterpreter.HiddenString(408));
					Output.WriteCells();
					if (ratio >= maxRatio)
					{
						maxRatio = ratio;
						maxElem = elem;
					}
					// Six values per row, in the order of GetJointStressIDList.
					stresses[stressOffset] = ratio;
					stresses[stressOffset + 1] = weldRatio;
					stresses[stressOffset + 2] = tensionRatio;
					stresses[stressOffset + 3] = shearRatio;
					stresses[stressOffset + 4] = combinedRatio;
					stresses[stressOffset + 5] = bearingRatio;
					stressOffset += nbStresses;
				}
			}
			return true;
		}

		/// <summary>
		/// Plate allowable is 1.5 S for base levels, 1.8 S for level B and 2.25 S for C and D; with
		/// S 150e6, level B gives 270e6. A NaN property is returned as NaN.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override double GetPlateAllowable(Material material, double temperature, char level)
		{
			double Sy = material.GetProperty(AnnotationInterpreter.HiddenString(2768), temperature, 0);
			double Su = material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0);
			if (double.IsNaN(Sy) || double.IsNaN(Su))
				return double.NaN;

			double S = Math.Min(Sy / 1.5, Su / 2.4);
			if (level == 'C' || level == 'D')
				return 2.25 * S;
			if (level == 'B')
				return 1.8 * S;
			return 1.5 * S;
		}
	}
}
