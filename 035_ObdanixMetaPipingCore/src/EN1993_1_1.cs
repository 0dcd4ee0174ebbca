/*
 * Checks the beam elements of a solved model against Eurocode 3 rules, producing dimensionless
 * utilisation ratios and the resistances behind them for each element end. The ID and unit list
 * methods describe the columns that CalculateStresses (member checks) and CalculateJointStresses
 * (weld and bolt checks) fill for each end, in the same order. Both calculations read all element
 * end forces for the load case, walk elements firstElem to lastElem, and keep per-parent-beam,
 * per-section and per-material values in locals so they are recomputed only when those change.
 * Each end writes one report row through Output and one slot in the stresses array, and the worst
 * ratio is returned with its element. The private helpers are pure functions of section, material
 * and force values.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
	/// <summary>
	/// Eurocode 3 - Design of structures - Part 1.1: General -Common rules and rules for buildings
	/// </summary>
	public class EN1993_1_1 : StructureCode
	{
		/// <summary>
		/// Partial factors: GammaM0 divides cross-section resistances, GammaM1 divides member
		/// buckling and lateral torsional buckling resistances, and GammaM2 divides weld and bolt
		/// resistances.
		/// </summary>
		private const double GammaM0 = 1.0;
		private const double GammaM1 = 1.0;
		private const double GammaM2 = 1.25;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override List<string> GetEquationIDList()
		{
			return new List<string> { AnnotationInterpreter.HiddenString(4524), AnnotationInterpreter.HiddenString(6100) };
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override List<string> GetStressIDList(char equation)
		{
			// '1' gives no per-end values, '2' gives 24 IDs whose order must match results[0] to
			// results[23] in CalculateStresses, and any other character gives null.
			switch (equation)
			{
				case '1': return new List<string>();
				case '2': return new List<string> {
         AnnotationInterpreter.HiddenString(4720),
         AnnotationInterpreter.HiddenString(6104),
         AnnotationInterpreter.HiddenString(6344),
         AnnotationInterpreter.HiddenString(6348),
         AnnotationInterpreter.HiddenString(6352),
         AnnotationInterpreter.HiddenString(6112),
         AnnotationInterpreter.HiddenString(6116),
         AnnotationInterpreter.HiddenString(6356),
         AnnotationInterpreter.HiddenString(6360),
         AnnotationInterpreter.HiddenString(6364),
         AnnotationInterpreter.HiddenString(6368),
         AnnotationInterpreter.HiddenString(6372),
         AnnotationInterpreter.HiddenString(6376),
         AnnotationInterpreter.HiddenString(6380),
         AnnotationInterpreter.HiddenString(6384),
         AnnotationInterpreter.HiddenString(6388),
         AnnotationInterpreter.HiddenString(6392),
         AnnotationInterpreter.HiddenString(6396),
         AnnotationInterpreter.HiddenString(6400),
         AnnotationInterpreter.HiddenString(6404),
         AnnotationInterpreter.HiddenString(6408),
         AnnotationInterpreter.HiddenString(6412),
         AnnotationInterpreter.HiddenString(6416),
         AnnotationInterpreter.HiddenString(6420)
      };
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override List<UNIT> GetStressUnitList(char equation)
		{
			switch (equation)
			{
				case '1': return new List<UNIT>();
				// The first 14 units belong to the ratios and the last 10 to resistances; count
				// and order must stay equal to the ID list for the same equation.
				case '2': return new List<UNIT> {
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.Dimensionless,
         UNIT.RForce,
         UNIT.RForce,
         UNIT.RForce,
         UNIT.RForce,
         UNIT.RMoment,
         UNIT.RMoment,
         UNIT.RMoment,
         UNIT.RForce,
         UNIT.RForce,
         UNIT.RForce
      };
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
		{
			// The outputs are set first so that an early false return still leaves them defined;
			// maxElem stays null when no beam end is processed.
			maxRatio = 0.0;
			maxElem = null;

			// A load case with no RefCase is used itself only when it is a StaticCase; otherwise
			// refCase is null and every beam falls back to its room temperature.
			StaticCase refCase = lc.RefCase ?? (lc as StaticCase);
			double[] results = new double[nbStresses];
			// Holds 12 values per element, six per end; within an end, offset 0 is shearX, 1
			// shearY, 2 axial, 3 momentX, 4 momentY and 5 torque, as read in the end loop below.
			double[] forces = new double[model.Elements.Count * 12];
			solution.GetForces(lc.Number, loadset, ref forces);

			//---[Get units]-----------------------------------------------------------------------------------------------
			string forceUnit = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
			string momentUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
			string modulusUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 7);

			// Headers and titles are written once before any row; every row below must add its
			// cells in the same order as these titles.
			WriteHeaders(lc, loadset, AnnotationInterpreter.HiddenString(6164));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6424));
			Output.AddTitle(AnnotationInterpreter.HiddenString(6428));
			Output.AddTitle(string.Concat(new string[] {
				AnnotationInterpreter.HiddenString(4620), forceUnit,
				AnnotationInterpreter.HiddenString(4620), momentUnit,
				AnnotationInterpreter.HiddenString(6432), modulusUnit,
				AnnotationInterpreter.HiddenString(496), momentUnit, forceUnit,
				AnnotationInterpreter.HiddenString(444), momentUnit }));
			Output.AddTitle();
			Output.WriteTitles();

			// These locals live across loop iterations as a cache: member values are rebuilt only
			// when the parent beam changes, section values only when the section changes, and
			// material values only when the material or temperature changes.
			double length = 0.0, lengthX = 0.0, lengthY = 0.0, lengthZ = 0.0;
			double temperature = 0.0, yieldStrength = 0.0, youngModulus = 0.0, shearModulus = 0.0;
			double psiY = 0.0, psiZ = 0.0;
			int sectionClass = 0;
			string curveY = "", curveZ = "", curveLT = "";
			double area = 0.0, shearAreaY = 0.0, shearAreaX = 0.0, inertiaY = 0.0, inertiaX = 0.0, torsion = 0.0, warping = 0.0;
			double elasticModulusY = 0.0, elasticModulusX = 0.0, plasticModulusY = 0.0, plasticModulusX = 0.0, torsionModulus = 0.0;
			double modulusY = 0.0, modulusX = 0.0;
			double ncrY = 0.0, ncrZ = 0.0, ncrT = 0.0, ncrTF = 0.0;
			double lambdaY = 0.0, lambdaZ = 0.0, chiY = 0.0, chiZ = 0.0, ntRd = 0.0;
			double c1 = 0.0, c2 = 0.0, mcr = 0.0, chiLT = 0.0, mbRd = 0.0;
			double cmy0 = 0.0, cmz0 = 0.0;
			double nbYRd = 0.0, nbZRd = 0.0;
			Material material = null;
			BeamSection section = null;
			Beam beam = null;

			//---[Iterate on beams]---------------------------------------------------------------------------------------
			int stressIndex = firstElem * nbStresses * 2;
			int forceIndex = firstElem * 12;
			for (int index = firstElem; index <= lastElem; index++)
			{
				Element element = model.Elements[index];
				// Elements that are not beams get one flush call per end with both cursors passed
				// by reference, matching the two-slot layout.
				if (!(element is Beam))
				{
					FlushElementStresses(element, 0, stresses, nbStresses, ref stressIndex, ref forceIndex);
					FlushElementStresses(element, 1, stresses, nbStresses, ref stressIndex, ref forceIndex);
					continue;
				}

				// Member-level quantities belong to the parent beam and are computed only when it
				// differs from the previous element's parent, so consecutive sub-elements of one
				// beam reuse them.
				Beam supElement = (Beam)model.FindSupElement(element);
				if (supElement != beam)
				{
					beam = supElement;
					length = beam.DL.Length;
					// A zero buckling factor is treated as 1; for example, a length of 6 with
					// BucklingY 0.7 gives lengthY 4.2, and with BucklingY 0 gives 6.
					lengthX = length * (beam.BucklingX != 0.0 ? beam.BucklingX : 1.0);
					lengthY = length * (beam.BucklingY != 0.0 ? beam.BucklingY : 1.0);
					lengthZ = length * (beam.BucklingZ != 0.0 ? beam.BucklingZ : 1.0);
					List<Element> subElements = model.FindSubElements(beam);

					//---[End moments ratios]---------------------------------------------------------------------------
					int first = subElements[0].Index;
					double startMomentY = forces[first * 12 + 4];
					double startMomentX = forces[first * 12 + 3];
					int last = subElements[subElements.Count - 1].Index;
					double endMomentY = -forces[last * 12 + 10];
					double endMomentX = -forces[last * 12 + 9];
					// psi is the smaller-magnitude end moment divided by the larger: start 100 and
					// end -50 gives -0.5, and two zero moments give 0 without dividing.
					if (Math.Abs(startMomentY) > Math.Abs(endMomentY))
						psiY = endMomentY / startMomentY;
					else
						psiY = endMomentY != 0.0 ? startMomentY / endMomentY : 0.0;
					if (Math.Abs(startMomentX) > Math.Abs(endMomentX))
						psiZ = endMomentX / startMomentX;
					else
						psiZ = endMomentX != 0.0 ? startMomentX / endMomentX : 0.0;

					//---[Loads and material properties]--------------------------------------------------------------
					double roomTemperature = beam.RoomTemperature ?? model.DefaultRoomTemperature;
					OperatingCondition condition = refCase != null ? refCase.GetOperatingCondition(beam) : null;
					double beamTemperature = condition != null ? condition.Temperature : roomTemperature;

					// Only the groups that changed are reloaded, but the section class is
					// recomputed on any change because it depends on both the section and the
					// yield strength.
					if (material != beam.Material || temperature != beamTemperature || section != beam.Section)
					{
						if (section != beam.Section)
						{
							section = beam.Section;
							area = section.A;
							shearAreaY = section.Wy;
							shearAreaX = section.Wx;
							inertiaY = section.Iy;
							inertiaX = section.Ix;
							torsion = section.It;
							warping = section.Iw;
							elasticModulusY = section.WEly;
							elasticModulusX = section.WElx;
							plasticModulusY = section.WPly;
							plasticModulusX = section.WPlx;
							torsionModulus = section.WT;
						}
						if (material != beam.Material || temperature != beamTemperature)
						{
							material = beam.Material;
							temperature = beamTemperature;
							// Both properties are read at the beam temperature; a NaN yield
							// strength is caught just below, while Young's modulus is used as
							// returned.
							yieldStrength = material.GetProperty(AnnotationInterpreter.HiddenString(2768), temperature, 0.0);
							youngModulus = material.GetProperty(AnnotationInterpreter.HiddenString(1284), temperature, 0.0);
							// A missing yield strength adds a warning and aborts the whole load
							// case with false; rows already written stay in the output.
							if (double.IsNaN(yieldStrength))
							{
								Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6436), material.Name, material.Description, lc.Number));
								return false;
							}
							// G = E / (2(1 + nu)); for example, E 210e9 and nu 0.3 give about
							// 80.8e9.
							shearModulus = youngModulus / 2.0 / (1.0 + material.Poisson);
						}

						sectionClass = GetSectionClass(section, yieldStrength);
						if (sectionClass == 4)
						{
							Warnings.Add(string.Concat(new string[] {
								AnnotationInterpreter.HiddenString(6440), section.Name,
								AnnotationInterpreter.HiddenString(4876), section.Description,
								AnnotationInterpreter.HiddenString(6444) }));
							// After the warning, a class 4 section is checked as class 3, so it
							// uses elastic moduli and no effective-section reduction.
							sectionClass = 3;
						}
						// Classes 1 and 2 use plastic moduli and class 3 uses elastic moduli, both
						// for resistances and for the interaction terms below.
						modulusY = sectionClass < 3 ? plasticModulusY : elasticModulusY;
						modulusX = sectionClass < 3 ? plasticModulusX : elasticModulusX;
					}

					//---[Beam Global Buckling]-----------------------------------------------------------------------
					GetBucklingCurves(section, yieldStrength, out curveY, out curveZ, out curveLT);
					double alphaY = GetImperfectionFactor(curveY);
					// Euler force pi^2 E I / L^2, then slenderness sqrt(A fy / Ncr); for example,
					// A fy 1000 with Ncr 4000 gives lambda 0.5. The Z direction pairs inertiaX
					// with lengthX.
					ncrY = Math.Pow(Math.PI, 2.0) * youngModulus * inertiaY / Math.Pow(lengthY, 2.0);
					lambdaY = Math.Sqrt(area * yieldStrength / ncrY);
					chiY = GetReductionFactor(alphaY, lambdaY);
					double alphaZ = GetImperfectionFactor(curveZ);
					ncrZ = Math.Pow(Math.PI, 2.0) * youngModulus * inertiaX / Math.Pow(lengthX, 2.0);
					lambdaZ = Math.Sqrt(area * yieldStrength / ncrZ);
					chiZ = GetReductionFactor(alphaZ, lambdaZ);
					// ncrTF differs from ncrT only for angles, channels and tees; the smaller of
					// the two governs torsional buckling.
					GetTorsionalCriticalForces(section, lengthZ, youngModulus, shearModulus, ncrY, ncrZ, out ncrT, out ncrTF);
					double ncrTorsional = Math.Min(ncrT, ncrTF);
					double lambdaT = Math.Sqrt(area * yieldStrength / ncrTorsional);
					// The torsional resistance reuses the Z-curve imperfection factor with the
					// torsional slenderness.
					ntRd = GetReductionFactor(alphaZ, lambdaT) * area * yieldStrength / GammaM1;

					//---[Lateral torsional buckling]-----------------------------------------------------------------
					GetLTBFactors(section, beam.LTBmodel, lengthZ, youngModulus, shearModulus, psiY, out c1, out c2);
					mcr = 0.0;
					chiLT = 1.0;
					if (beam.LTBmodel != default(LTBModel) && (section.Type == BeamSectionType.I || section.Type == BeamSectionType.Channel))
					{
						// Cantilever models double the effective length; the warping length factor
						// is kept at 1.
						double effectiveFactor = beam.LTBmodel == LTBModel.CantileverNodal || beam.LTBmodel == LTBModel.CantileverUniform ? 2.0 : 1.0;
						double warpingFactor = 1.0;
						double loadHeight = section.H / 2.0;
						// Critical moment with load applied at half the section height: c1 pi^2 E
						// Iz / (kL)^2 times (sqrt((k/kw)^2 Iw/Iz + (kL)^2 G It / (pi^2 E Iz) + (c2
						// zg)^2) - c2 zg).
						mcr = c1 * Math.Pow(Math.PI, 2.0) * youngModulus * inertiaX / Math.Pow(effectiveFactor * lengthZ, 2.0)
							* (Math.Sqrt(Math.Pow(effectiveFactor / warpingFactor, 2.0) * warping / inertiaX
								+ Math.Pow(effectiveFactor * lengthZ, 2.0) * shearModulus * torsion / Math.Pow(Math.PI, 2.0) / youngModulus / inertiaX
								+ Math.Pow(c2, 2.0) * Math.Pow(loadHeight, 2.0))
							- c2 * loadHeight);
						double lambdaLT = Math.Sqrt(modulusY * yieldStrength / mcr);
						double alphaLT = GetImperfectionFactor(curveLT);
						chiLT = GetReductionFactor(alphaLT, lambdaLT);
					}
					mbRd = chiLT * modulusY * yieldStrength / GammaM1;

					// Scans every sub-element for the peak absolute moments and the most
					// compressive axial force; minAxial starts at 0, so without compression it
					// stays 0 and the equivalent moment factors come back as 0.
					double maxMomentY = 0.0;
					double maxMomentX = 0.0;
					double minAxial = 0.0;
					foreach (Element subElement in subElements)
					{
						double moment = Math.Max(Math.Abs(forces[subElement.Index * 12 + 4]), Math.Abs(forces[subElement.Index * 12 + 10]));
						if (moment > maxMomentY) maxMomentY = moment;
						moment = Math.Max(Math.Abs(forces[subElement.Index * 12 + 3]), Math.Abs(forces[subElement.Index * 12 + 9]));
						if (moment > maxMomentX) maxMomentX = moment;
						double axialForce = Math.Min(forces[subElement.Index * 12 + 2], -forces[subElement.Index * 12 + 8]);
						if (axialForce < minAxial) minAxial = axialForce;
					}
					cmy0 = GetEquivalentMomentFactor(beam.LTBmodel, minAxial, ncrY, psiY, youngModulus, inertiaY, length, maxMomentY);
					cmz0 = GetEquivalentMomentFactor(beam.LTBmodel, minAxial, ncrZ, psiZ, youngModulus, inertiaX, length, maxMomentX);
				}

				// One pass per element end; on each pass forceIndex points at that end's six
				// values and then moves on by six.
				for (int end = 0; end < 2; end++)
				{
					// The end-2 axial value is negated so that a negative value means compression
					// at either end.
					double axial = end == 0 ? forces[forceIndex + 2] : -forces[forceIndex + 2];
					bool compression = axial < 0.0;
					axial = Math.Abs(axial);
					double shearX = Math.Abs(forces[forceIndex]);
					double shearY = Math.Abs(forces[forceIndex + 1]);
					double torque = Math.Abs(forces[forceIndex + 5]);
					double momentX = Math.Abs(forces[forceIndex + 3]);
					double momentY = Math.Abs(forces[forceIndex + 4]);

					//---[Cross-section resistances]------------------------------------------------------------------
					double nplRd = area * yieldStrength / GammaM0;
					double axialRatio = axial / nplRd;
					double ratio = axialRatio;
					double myRd = modulusY * yieldStrength / GammaM0;
					double mxRd = modulusX * yieldStrength / GammaM0;
					// Shear resistance is Av fy / sqrt(3) / GammaM0, with Av taken from shearAreaY
					// and shearAreaX as loaded from the section.
					double vyRd = shearAreaY * yieldStrength / Math.Sqrt(3.0) / GammaM0;
					double vxRd = shearAreaX * yieldStrength / Math.Sqrt(3.0) / GammaM0;
					double tRd = torsionModulus * yieldStrength / GammaM0;
					double torsionRatio = torque / tRd;
					if (torsionRatio > ratio) ratio = torsionRatio;

					double torsionFactor = 1.0;
					if (torque != 0.0)
					{
						double torsionStress = torque / torsionModulus;
						if (section.Type == BeamSectionType.I || section.Type == BeamSectionType.Channel)
						{
							torsionFactor = 1.0 - torsionStress / (1.25 * yieldStrength / Math.Sqrt(3.0) / GammaM0);
							if (torsionFactor > 0.0)
								torsionFactor = Math.Sqrt(torsionFactor);
						}
						else
						{
							torsionFactor = 1.0 - torsionStress / (yieldStrength / Math.Sqrt(3.0) / GammaM0);
						}
						if (torsionFactor < 0.1)
							torsionFactor = 0.1;
						vyRd *= torsionFactor;
						vxRd *= torsionFactor;
					}

					double shearRatioY = shearY / vyRd;
					double shearRatioX = shearX / vxRd;
					if (shearRatioY > ratio) ratio = shearRatioY;
					if (shearRatioX > ratio) ratio = shearRatioX;

					// rho stays 0 up to half the shear resistance and then grows as (2V/VRd -
					// 1)^2, capped at 1; for example, V/VRd 0.75 gives 0.25.
					double rhoX = shearX > 0.5 * vxRd ? Math.Min(Math.Pow(2.0 * shearX / vxRd - 1.0, 2.0), 1.0) : 0.0;
					double rhoY = shearY > 0.5 * vyRd ? Math.Min(Math.Pow(2.0 * shearY / vyRd - 1.0, 2.0), 1.0) : 0.0;
					double reducedModulusY, reducedModulusX;
					// The bending resistances are rebuilt from the shear-reduced moduli, replacing
					// the unreduced values computed just above; these reduced values are the ones
					// reported and stored.
					GetReducedModuli(section, sectionClass, modulusY, modulusX, rhoX, rhoY, out reducedModulusY, out reducedModulusX);
					myRd = reducedModulusY * yieldStrength / GammaM0;
					mxRd = reducedModulusX * yieldStrength / GammaM0;

					double factorY, factorX, alpha, beta;
					bool addAxial;
					// Interaction factors below 1 further reduce the bending resistances for axial
					// force; the exponents alpha and beta and the addAxial flag shape the combined
					// check.
					GetInteractionFactors(section, sectionClass, yieldStrength, axial, axialRatio, out factorY, out factorX, out alpha, out beta, out addAxial);
					if (factorY < 1.0) myRd *= factorY;
					if (factorX < 1.0) mxRd *= factorX;

					// For class 3 sections the defaults (factors 1, exponents 1, addAxial true)
					// make this the linear sum N/NRd + My/MyRd + Mx/MxRd.
					double bendingRatio = Math.Pow(momentY / myRd, alpha) + Math.Pow(momentX / mxRd, beta);
					if (addAxial)
						bendingRatio += axialRatio;
					if (bendingRatio > ratio) ratio = bendingRatio;

					double momentRatioY = momentY / myRd;
					double momentRatioX = momentX / mxRd;
					if (momentRatioY > ratio) ratio = momentRatioY;
					if (momentRatioX > ratio) ratio = momentRatioX;

					// The lateral torsional ratio uses mbRd from the member stage, without shear
					// or axial reduction.
					double ltbRatio = momentY / mbRd;
					if (ltbRatio > ratio) ratio = ltbRatio;

					//---[Member buckling]----------------------------------------------------------------------------
					double bucklingRatioY = 0.0;
					double bucklingRatioZ = 0.0;
					double torsionalRatio = 0.0;
					double interactionY = 0.0;
					double interactionZ = 0.0;
					// Member buckling is checked only at a compressed end; at a tension end these
					// ratios stay 0.
					if (compression)
					{
						// The buckling reduction applies only when slenderness exceeds 0.2 and
						// N/Ncr exceeds 0.04; otherwise the squash load nplRd is used. For
						// example, lambda 0.5 with N/Ncr 0.03 still gives nplRd.
						nbYRd = lambdaY > 0.2 && axial / ncrY > 0.04 ? chiY * area * yieldStrength / GammaM1 : nplRd;
						nbZRd = lambdaZ > 0.2 && axial / ncrZ > 0.04 ? chiZ * area * yieldStrength / GammaM1 : nplRd;
						bucklingRatioY = axial / nbYRd;
						bucklingRatioZ = axial / nbZRd;
						torsionalRatio = axial / ntRd;
						if (bucklingRatioY > ratio) ratio = bucklingRatioY;
						if (bucklingRatioZ > ratio) ratio = bucklingRatioZ;
						if (torsionalRatio > ratio) ratio = torsionalRatio;

						// The plastic-to-elastic modulus ratios are capped at 1.5, and aLT = 1 -
						// It/Iy is floored at 0.
						double wy = Math.Min(plasticModulusY / elasticModulusY, 1.5);
						double wx = Math.Min(plasticModulusX / elasticModulusX, 1.5);
						double nRk = area * yieldStrength;
						double myRk = modulusY * yieldStrength;
						double mxRk = modulusX * yieldStrength;
						double npl = axial / nRk;
						double aLT = Math.Max(1.0 - torsion / inertiaY, 0.0);
						double mplY = plasticModulusY * yieldStrength;
						double mplX = plasticModulusX * yieldStrength;
						// Critical moment for uniform moment with no c1 or load-height terms; it
						// gives lambda0 for the interaction method.
						double mcr0 = Math.Pow(Math.PI, 2.0) * youngModulus * inertiaX / Math.Pow(lengthZ, 2.0)
							* Math.Sqrt(warping / inertiaX + Math.Pow(lengthZ, 2.0) * shearModulus * torsion / Math.Pow(Math.PI, 2.0) / youngModulus / inertiaX);
						double lambda0 = Math.Sqrt(modulusY * yieldStrength / mcr0);
						// The limit is 0 unless the axial force is below both ncrZ and ncrTF;
						// otherwise it is 0.2 sqrt(c1) ((1 - N/Ncrz)(1 - N/NcrTF))^0.25.
						double lambda0Limit = axial < ncrZ && axial < ncrTF
							? 0.2 * Math.Sqrt(c1) * Math.Pow((1.0 - axial / ncrZ) * (1.0 - axial / ncrTF), 0.25)
							: 0.0;

						double cmy, cmz, cmLT;
						// Below the limit, or with no warping constant, lateral torsional buckling
						// is ignored: the basic Cm factors are kept and cmLT is 1.
						if (lambda0 <= lambda0Limit || warping == 0.0)
						{
							cmy = cmy0;
							cmz = cmz0;
							cmLT = 1.0;
						}
						else
						{
							// epsilon = My A / (N Wel,y) raises cmy toward 1 according to aLT, and
							// cmLT is floored at 1.
							double epsilon = momentY * area / axial / elasticModulusY;
							cmy = cmy0 + (1.0 - cmy0) * Math.Sqrt(epsilon) * aLT / (1.0 + Math.Sqrt(epsilon) * aLT);
							cmz = cmz0;
							cmLT = Math.Max(Math.Pow(cmy, 2.0) * aLT / Math.Sqrt((1.0 - axial / ncrZ) * (1.0 - axial / ncrT)), 1.0);
						}

						// The mu factors combine the reduction factor with N/Ncr in each
						// direction.
						double muY = (1.0 - axial / ncrY) / (1.0 - chiY * axial / ncrY);
						double muZ = (1.0 - axial / ncrZ) / (1.0 - chiZ * axial / ncrZ);
						double lambdaMax = Math.Max(lambdaY, lambdaZ);
						double bLT = 0.5 * aLT * Math.Pow(lambda0, 2.0) * momentY * momentX / chiLT / mplY / mplX;
						double cyy = Math.Max(elasticModulusY / plasticModulusY, 1.0 + (wy - 1.0) * ((2.0 - 1.6 / wy * Math.Pow(cmy, 2.0) * lambdaMax - 1.6 / wy * Math.Pow(cmy, 2.0) * Math.Pow(lambdaMax, 2.0)) * npl - bLT));
						double cLT = 10.0 * aLT * Math.Pow(lambda0, 2.0) * momentY / (5.0 + Math.Pow(lambdaZ, 4.0)) / cmy / chiLT / mplY;
						double czy = Math.Max(0.6 * elasticModulusX / plasticModulusX * Math.Sqrt(wx / wy), 1.0 + (wx - 1.0) * ((2.0 - 14.0 * Math.Pow(cmz, 2.0) * Math.Pow(lambdaMax, 2.0) / Math.Pow(wx, 5.0)) * npl - cLT));
						double dLT = 2.0 * aLT * lambda0 * momentY * momentX / (0.1 + Math.Pow(lambdaZ, 4.0)) / cmy / chiLT / mplY / cmz / mplX;
						double cyz = Math.Max(0.6 * Math.Sqrt(wy / wx) * elasticModulusY / plasticModulusY, 1.0 + (wy - 1.0) * ((2.0 - 14.0 * Math.Pow(cmy, 2.0) * Math.Pow(lambdaMax, 2.0) / Math.Pow(wy, 5.0)) * npl - dLT));
						double eLT = 1.7 * aLT * lambda0 * momentY / (0.1 + Math.Pow(lambdaZ, 4.0)) / cmy / chiLT / mplY;
						double czz = Math.Max(elasticModulusX / plasticModulusX, 1.0 + (wx - 1.0) * ((2.0 - 1.6 / wx * Math.Pow(cmz, 2.0) * lambdaMax - 1.6 / wx * Math.Pow(cmz, 2.0) * Math.Pow(lambdaMax, 2.0) - eLT) * npl));

						double kyy, kyz, kzy, kzz;
						// Class 3 uses the elastic k factors without the C terms; classes 1 and 2
						// divide by the C factors and apply the sqrt(w) ratios to the cross terms.
						if (sectionClass >= 3)
						{
							kyy = cmy * cmLT * muY / (1.0 - axial / ncrY);
							kyz = cmz * muY / (1.0 - axial / ncrZ);
							kzy = cmy * cmLT * muZ / (1.0 - axial / ncrY);
							kzz = cmz * muZ / (1.0 - axial / ncrZ);
						}
						else
						{
							kyy = cmy * cmLT * muY / (1.0 - axial / ncrY) / cyy;
							kyz = cmz * muY / (1.0 - axial / ncrZ) / czy * 0.6 * Math.Sqrt(wx / wy);
							kzy = cmy * cmLT * muZ / (1.0 - axial / ncrY) / cyz * 0.6 * Math.Sqrt(wy / wx);
							kzz = cmz * muZ / (1.0 - axial / ncrZ) / czz;
						}

						// Each interaction sums the axial buckling term and the two bending terms,
						// with chiLT applied only to the Y moment.
						interactionY = axial / (chiY * nRk / GammaM1) + kyy * momentY / (chiLT * myRk / GammaM1) + kyz * momentX / (mxRk / GammaM1);
						interactionZ = axial / (chiZ * nRk / GammaM1) + kzy * momentY / (chiLT * myRk / GammaM1) + kzz * momentX / (mxRk / GammaM1);
						if (interactionY > ratio) ratio = interactionY;
						if (interactionZ > ratio) ratio = interactionZ;
					}

					// The order is 14 ratios followed by 10 resistances, matching the ID and unit
					// lists; the array has nbStresses entries and is filled up to index 23, so
					// nbStresses must be at least 24.
					results[0] = ratio;
					results[1] = axialRatio;
					results[2] = torsionRatio;
					results[3] = shearRatioX;
					results[4] = shearRatioY;
					results[5] = momentRatioX;
					results[6] = momentRatioY;
					results[7] = bendingRatio;
					results[8] = ltbRatio;
					results[9] = bucklingRatioZ;
					results[10] = bucklingRatioY;
					results[11] = torsionalRatio;
					results[12] = interactionY;
					results[13] = interactionZ;
					results[14] = nplRd;
					results[15] = tRd;
					results[16] = vxRd;
					results[17] = vyRd;
					results[18] = mxRd;
					results[19] = myRd;
					results[20] = mbRd;
					results[21] = nbZRd;
					results[22] = nbYRd;
					results[23] = ntRd;
					// Each end fills its own slot, and forceIndex moves to the next end, or to the
					// next element after end 2.
					Array.Copy(results, 0, stresses, stressIndex, nbStresses);
					stressIndex += nbStresses;
					forceIndex += 6;

					// Each row lists forces, section data, resistances and ratios in title order,
					// with compression shown as a negative axial value.
					WriteElementDescription(element, end);
					Output.AddCell(compression ? -axial : axial, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(shearX, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(shearY, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(torque, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(momentX, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(momentY, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell((object)sectionClass, AnnotationInterpreter.HiddenString(6448));
					Output.AddCell(string.Concat(new string[] { curveZ, AnnotationInterpreter.HiddenString(3456), curveY, AnnotationInterpreter.HiddenString(3456), curveLT }).PadLeft(7));
					Output.AddCell((object)torsionFactor, AnnotationInterpreter.HiddenString(6452));
					Output.AddCell((object)factorX, AnnotationInterpreter.HiddenString(6452));
					Output.AddCell((object)factorY, AnnotationInterpreter.HiddenString(6452));
					Output.AddCell(reducedModulusX, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(6456));
					Output.AddCell(reducedModulusY, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(6456));
					Output.AddCell((object)alpha, AnnotationInterpreter.HiddenString(6452));
					Output.AddCell((object)beta, AnnotationInterpreter.HiddenString(6452));
					Output.AddCell(mcr, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(nplRd, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(nbZRd, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(nbYRd, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(ntRd, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(vxRd, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(vyRd, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(mxRd, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(myRd, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(mbRd, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell(tRd, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
					Output.AddCell((object)axialRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)shearRatioX, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)shearRatioY, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)momentRatioX, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)momentRatioY, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)torsionRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)bucklingRatioZ, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)bucklingRatioY, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)torsionalRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)ltbRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)bendingRatio, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)interactionY, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)interactionZ, AnnotationInterpreter.HiddenString(408));
					Output.AddCell((object)ratio, AnnotationInterpreter.HiddenString(408));
					Output.WriteCells();

					// Because the test is >=, the later of two equal ratios becomes maxElem.
					if (results[0] >= maxRatio)
					{
						maxRatio = results[0];
						maxElem = element;
					}
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetSectionClass(BeamSection section, double yieldStrength)
		{
			// The yield strength is scaled by 1e-6 to match the 235 reference and floored at 235,
			// so epsilon is never above 1; for example, 355e6 gives epsilon sqrt(235/355), about
			// 0.814.
			yieldStrength = Math.Max(yieldStrength * 1e-06, 235.0);
			double epsilon = Math.Sqrt(235.0 / yieldStrength);
			double h = section.H;
			double b = section.B;
			double tf = section.Tf;
			double tw = section.Tw;
			double web;
			double flange;

			// I, channel and tee sections set web and flange widths and continue to the part
			// checks; the other types return directly, and unlisted types are class 4.
			switch (section.Type)
			{
				case BeamSectionType.I:
					web = h - 2.0 * tf;
					flange = (b - tw) / 2.0;
					break;

				case BeamSectionType.Channel:
					web = h - 2.0 * tf;
					flange = b - tw;
					break;

				case BeamSectionType.Tee:
					web = h - tf;
					flange = (b - tw) / 2.0;
					break;

				// A rectangular hollow section takes the more slender wall against the 72, 83 and
				// 124 epsilon limits.
				case BeamSectionType.Rect:
					{
						web = h - 2.0 * tf;
						flange = b - 2.0 * tw;
						double slenderness = Math.Max(web / tw, flange / tf);
						if (slenderness <= 72.0 * epsilon) return 1;
						if (slenderness <= 83.0 * epsilon) return 2;
						if (slenderness <= 124.0 * epsilon) return 3;
						return 4;
					}

				// Angles and plates are only ever class 3 or 4.
				case BeamSectionType.EqualAngle:
					return h / tf <= 11.5 * epsilon ? 3 : 4;

				case BeamSectionType.UnequalAngle:
					return h / tf <= 15.0 * epsilon && (h + b) / tf / 2.0 <= 11.5 * epsilon ? 3 : 4;

				// Round sections compare h/tf with epsilon squared: 50, 70 and 90 epsilon^2 for
				// classes 1, 2 and 3.
				case BeamSectionType.Round:
					if (h / tf <= 50.0 * Math.Pow(epsilon, 2.0)) return 1;
					if (h / tf <= 70.0 * Math.Pow(epsilon, 2.0)) return 2;
					if (h / tf <= 90.0 * Math.Pow(epsilon, 2.0)) return 3;
					return 4;

				case BeamSectionType.Plate:
					return h / b <= 11.5 * epsilon ? 3 : 4;

				default:
					return 4;
			}

			//---[Webs]-------------------------------------------------------------------------------------------------
			int webClass = 4;
			// Web limits are 72, 83 and 124 epsilon, and flange outstand limits 9, 10 and 14
			// epsilon; the worse part sets the class. For example, with epsilon 1, a web of 60 and
			// a flange of 9.5 give class 2.
			if (web / tw <= 72.0 * epsilon) webClass = 1;
			else if (web / tw <= 83.0 * epsilon) webClass = 2;
			else if (web / tw <= 124.0 * epsilon) webClass = 3;

			//---[Flanges outstand]-------------------------------------------------------------------------------------
			int flangeClass = 4;
			if (flange / tf <= 9.0 * epsilon) flangeClass = 1;
			else if (flange / tf <= 10.0 * epsilon) flangeClass = 2;
			else if (flange / tf <= 14.0 * epsilon) flangeClass = 3;

			return Math.Max(webClass, flangeClass);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetBucklingCurves(BeamSection section, double yieldStrength, out string curveY, out string curveZ, out string curveLT)
		{
			curveY = AnnotationInterpreter.HiddenString(6460);
			curveZ = AnnotationInterpreter.HiddenString(6460);
			curveLT = AnnotationInterpreter.HiddenString(6464);
			switch (section.Type)
			{
				case BeamSectionType.I:
					{
						// The yield strength is scaled by 1e-6 for the 420 threshold, and flange
						// thickness by 1000 for the 40 and 100 thresholds.
						yieldStrength *= 1e-06;
						double h = section.H;
						double b = section.B;
						double tf = section.Tf * 1000.0;
						if (section.Fabrication == BeamSectionFabrication.Welded)
						{
							curveY = tf <= 40.0 ? AnnotationInterpreter.HiddenString(6472) : AnnotationInterpreter.HiddenString(6476);
							curveZ = tf <= 40.0 ? AnnotationInterpreter.HiddenString(6476) : AnnotationInterpreter.HiddenString(6464);
							curveLT = h / b <= 2.0 ? AnnotationInterpreter.HiddenString(6476) : AnnotationInterpreter.HiddenString(6464);
							return;
						}

						if (h / b > 1.2)
						{
							if (tf <= 40.0)
							{
								curveY = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6460) : AnnotationInterpreter.HiddenString(6468);
								curveZ = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6472) : AnnotationInterpreter.HiddenString(6468);
							}
							else
							{
								curveY = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6472) : AnnotationInterpreter.HiddenString(6460);
								curveZ = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6476) : AnnotationInterpreter.HiddenString(6460);
							}
						}
						else if (tf <= 100.0)
						{
							curveY = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6472) : AnnotationInterpreter.HiddenString(6460);
							curveZ = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6476) : AnnotationInterpreter.HiddenString(6460);
						}
						else
						{
							curveY = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6464) : AnnotationInterpreter.HiddenString(6476);
							curveZ = yieldStrength <= 420.0 ? AnnotationInterpreter.HiddenString(6464) : AnnotationInterpreter.HiddenString(6476);
						}
						curveLT = h / b <= 2.0 ? AnnotationInterpreter.HiddenString(6460) : AnnotationInterpreter.HiddenString(6472);
						return;
					}

				case BeamSectionType.Rect:
				case BeamSectionType.Round:
					// Rectangular and round sections take one curve for the default fabrication
					// and another for any other fabrication.
					curveY = section.Fabrication == default(BeamSectionFabrication) ? AnnotationInterpreter.HiddenString(6460) : AnnotationInterpreter.HiddenString(6476);
					curveZ = section.Fabrication == default(BeamSectionFabrication) ? AnnotationInterpreter.HiddenString(6460) : AnnotationInterpreter.HiddenString(6476);
					return;

				case BeamSectionType.EqualAngle:
				case BeamSectionType.UnequalAngle:
					curveY = AnnotationInterpreter.HiddenString(6472);
					curveZ = AnnotationInterpreter.HiddenString(6472);
					return;

				default:
					curveY = AnnotationInterpreter.HiddenString(6476);
					curveZ = AnnotationInterpreter.HiddenString(6476);
					return;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private double GetImperfectionFactor(string curve)
		{
			// Each recognised curve string maps to an imperfection factor; any other string gets
			// 0.76.
			if (curve == AnnotationInterpreter.HiddenString(6468))
				return 0.13;
			if (curve == AnnotationInterpreter.HiddenString(6460))
				return 0.21;
			if (curve == AnnotationInterpreter.HiddenString(6472))
				return 0.34;
			if (curve == AnnotationInterpreter.HiddenString(6476))
				return 0.49;
			return 0.76;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private double GetReductionFactor(double alpha, double lambda)
		{
			// With alpha 0.34 and lambda 1.0: phi = 1.136 and chi = 1 / (1.136 + sqrt(1.2905 -
			// 1)), about 0.597. At lambda 0.2, phi is 0.52 and chi is exactly 1; the cap keeps chi
			// at or below 1 for smaller lambda.
			double phi = 0.5 * (1.0 + alpha * (lambda - 0.2) + Math.Pow(lambda, 2.0));
			return Math.Min(1.0 / (phi + Math.Sqrt(Math.Pow(phi, 2.0) - Math.Pow(lambda, 2.0))), 1.0);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetTorsionalCriticalForces(BeamSection section, double length, double youngModulus, double shearModulus, double ncrY, double ncrZ, out double ncrT, out double ncrTF)
		{
			double area = section.A;
			double inertiaY = section.Iy;
			double inertiaX = section.Ix;
			double torsion = section.It;
			double warping = section.Iw;
			double y0 = section.Y0;
			double x0 = section.X0;
			// polar is (i0^2) A, using the shear-centre offsets y0 and x0.
			double polar = inertiaY + inertiaX + (Math.Pow(y0, 2.0) + Math.Pow(x0, 2.0)) * area;
			// Torsional critical force (A / Ip)(G It + pi^2 E Iw / L^2); every section type gets
			// this value.
			ncrT = area / polar * (shearModulus * torsion + Math.Pow(Math.PI, 2.0) * youngModulus * warping / Math.Pow(length, 2.0));

			switch (section.Type)
			{
				case BeamSectionType.EqualAngle:
				case BeamSectionType.UnequalAngle:
					{
						// Angles solve the flexural-torsional cubic, and SolveCubic returns its
						// smallest real root when there are three.
						double a3 = (inertiaY + inertiaX) / polar;
						double a2 = area / polar * (ncrY * Math.Pow(x0, 2.0) + ncrZ * Math.Pow(y0, 2.0)) - (ncrY + ncrZ + ncrT);
						double a1 = ncrY * ncrZ + ncrZ * ncrT + ncrT * ncrY;
						double a0 = -ncrY * ncrZ * ncrT;
						ncrTF = SolveCubic(a3, a2, a1, a0);
						break;
					}
				case BeamSectionType.Channel:
					// Channels take the smaller root of the quadratic that couples ncrY with ncrT;
					// tees do the same with ncrZ.
					ncrTF = polar / 2.0 / (inertiaY + inertiaX) * (ncrY + ncrT - Math.Sqrt(Math.Pow(ncrY + ncrT, 2.0) - 4.0 * ncrY * ncrT * (inertiaY + inertiaX) / polar));
					break;
				case BeamSectionType.Tee:
					ncrTF = polar / 2.0 / (inertiaY + inertiaX) * (ncrZ + ncrT - Math.Sqrt(Math.Pow(ncrZ + ncrT, 2.0) - 4.0 * ncrZ * ncrT * (inertiaY + inertiaX) / polar));
					break;
				default:
					// Other sections have no flexural-torsional coupling, so min(ncrT, ncrTF) is
					// simply ncrT.
					ncrTF = ncrT;
					break;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private double SolveCubic(double a, double b, double c, double d)
		{
			double root = 0.0;
			double result = 0.0;
			// Converts to the depressed cubic t^3 + p t + q; the sign of delta selects one real
			// root, a repeated root, or three real roots.
			double p = -Math.Pow(b, 2.0) / 3.0 / Math.Pow(a, 2.0) + c / a;
			double q = b / 27.0 / a * (2.0 * Math.Pow(b, 2.0) / Math.Pow(a, 2.0) - 9.0 * c / a) + d / a;
			double delta = Math.Pow(q, 2.0) + 4.0 / 27.0 * Math.Pow(p, 3.0);

			if (delta > 0.0)
			{
				// The branches follow the signs of -q plus and minus sqrt(delta) so that Math.Pow
				// only ever receives a non-negative base, since a negative base with a fractional
				// exponent gives NaN.
				if (-q - Math.Sqrt(delta) > 0.0)
					root = Math.Pow((-q + Math.Sqrt(delta)) / 2.0, 1f / 3f) + Math.Pow((-q - Math.Sqrt(delta)) / 2.0, 1f / 3f) - b / 3.0 / a;
				if (-q + Math.Sqrt(delta) < 0.0)
					root = -Math.Pow((q - Math.Sqrt(delta)) / 2.0, 1f / 3f) - Math.Pow((q + Math.Sqrt(delta)) / 2.0, 1f / 3f) - b / 3.0 / a;
				if (-q + Math.Sqrt(delta) > 0.0 && -q - Math.Sqrt(delta) < 0.0)
					root = Math.Pow((-q + Math.Sqrt(delta)) / 2.0, 1f / 3f) - Math.Pow((q + Math.Sqrt(delta)) / 2.0, 1f / 3f) - b / 3.0 / a;
				result = root;
			}
			else if (delta == 0.0)
			{
				// With delta zero, the simple root 3q/p and the double root -3q/(2p) are both
				// shifted back by b/(3a), and the smaller is returned.
				root = 3.0 * q / p - b / 3.0 / a;
				double root2 = -3.0 * q / 2.0 / p - b / 3.0 / a;
				result = Math.Min(root, root2);
			}
			else if (delta < 0.0)
			{
				// Three real roots come from the trigonometric form, and the smallest is returned.
				double angle = Math.Acos(-q / 2.0 * Math.Sqrt(-27.0 / Math.Pow(p, 3.0)));
				double angle1 = angle + 2.0 * Math.PI;
				double angle2 = angle + 4.0 * Math.PI;
				double angle3 = angle + 6.0 * Math.PI;
				root = 2.0 * Math.Sqrt(-p / 3.0) * Math.Cos(1.0 / 3.0 * angle1) - b / 3.0 / a;
				double root2 = 2.0 * Math.Sqrt(-p / 3.0) * Math.Cos(1.0 / 3.0 * angle2) - b / 3.0 / a;
				double root3 = 2.0 * Math.Sqrt(-p / 3.0) * Math.Cos(1.0 / 3.0 * angle3) - b / 3.0 / a;
				result = Math.Min(Math.Min(root, root2), root3);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetLTBFactors(BeamSection section, LTBModel ltbModel, double length, double youngModulus, double shearModulus, double momentRatio, out double c1, out double c2)
		{
			// Fixed c1 and c2 pairs apply for the hinged and fixed models; the Moments and
			// cantilever models compute theirs.
			switch (ltbModel)
			{
				case LTBModel.BothHingedUniform:
					c1 = 1.13;
					c2 = 0.45;
					return;
				case LTBModel.BothFixedUniform:
					c1 = 2.57;
					c2 = 1.55;
					return;
				case LTBModel.Moments:
					// For example, psi 1 gives c1 = 1 and psi -1 gives c1 = 1 / sqrt(0.154), about
					// 2.55.
					c1 = 1.0 / Math.Sqrt(0.325 + 0.423 * momentRatio + 0.252 * Math.Pow(momentRatio, 2.0));
					c2 = 0.0;
					return;
				case LTBModel.BothHingedNodal:
					c1 = 1.35;
					c2 = 0.59;
					return;
				case LTBModel.BothFixedNodal:
					c1 = 1.69;
					c2 = 1.5;
					return;
				case LTBModel.CantileverUniform:
				case LTBModel.CantileverNodal:
					{
						double h = section.H;
						double tf = section.Tf;
						double inertia = section.Ix;
						double torsion = section.It;
						// kappa grows with the warping stiffness of the flanges relative to
						// torsion and falls with length; both cantilever fits use it.
						double kappa = Math.PI / length * Math.Sqrt(youngModulus * inertia * Math.Pow(h - tf, 2.0) / 4.0 / shearModulus / torsion);
						if (ltbModel == LTBModel.CantileverUniform)
						{
							c1 = (3.962 + 5.531 * kappa) / Math.Sqrt(1.0 + Math.Pow(kappa, 2.0));
							c2 = 1.13 + 1.539 * kappa - 0.176 * Math.Pow(kappa, 2.0);
						}
						else
						{
							c1 = (2.462 + 2.383 * kappa) / Math.Sqrt(1.0 + Math.Pow(kappa, 2.0));
							c2 = 0.38 + 2.092 * kappa - 0.318 * Math.Pow(kappa, 2.0);
						}
						return;
					}
				// Any other model gives zero factors, which also makes sqrt(c1) in the interaction
				// limit 0.
				default:
					c1 = 0.0;
					c2 = 0.0;
					return;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private double GetEquivalentMomentFactor(LTBModel ltbModel, double axialForce, double criticalForce, double momentRatio, double youngModulus, double inertia, double length, double maxMoment)
		{
			// A non-compressive axial force gives 0; otherwise the compression magnitude is used.
			if (axialForce >= 0.0)
				return 0.0;
			axialForce = Math.Abs(axialForce);

			switch (ltbModel)
			{
				case LTBModel.BothHingedNodal:
					return 1.0 - 0.18 * axialForce / criticalForce;
				case LTBModel.BothFixedUniform:
				case LTBModel.BothFixedNodal:
					if (maxMoment == 0.0)
						return 0.0;
					return 1.0 + (Math.Pow(Math.PI, 2.0) * youngModulus * inertia / (length * maxMoment * 200.0) - 1.0) * axialForce / criticalForce;
				case LTBModel.BothHingedUniform:
					// For example, N/Ncr 0.5 gives 1.015.
					return 1.0 + 0.03 * axialForce / criticalForce;
				case LTBModel.Moments:
					// psi 1 with no axial force gives 1.0, and psi 0 gives 0.79.
					return 0.79 + 0.21 * momentRatio + 0.36 * (momentRatio - 0.33) * axialForce / criticalForce;
				case LTBModel.None:
					return 1.0 + 0.24119999999999997 * axialForce / criticalForce;
				case LTBModel.CantileverUniform:
				case LTBModel.CantileverNodal:
					return 0.79 - 0.1188 * axialForce / criticalForce;
				default:
					return 0.0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetReducedModuli(BeamSection section, int sectionClass, double modulusY, double modulusX, double rhoX, double rhoY, out double reducedModulusY, out double reducedModulusX)
		{
			// Removes the shear-reduced part of the web or flange from the bending modulus
			// according to rho.
			double h = section.H;
			double b = section.B;
			double tf = section.Tf;
			double tw = section.Tw;
			double inertiaY = section.Iy;
			double inertiaX = section.Ix;

			switch (section.Type)
			{
				// Class 3 rebuilds the modulus from inertia over half the depth, so even rho 0
				// gives Iy/(h/2) rather than modulusY; classes 1 and 2 subtract rho times the
				// plastic contribution.
				case BeamSectionType.I:
					if (sectionClass >= 3)
					{
						reducedModulusY = (inertiaY - rhoX * tw * Math.Pow(h - 2.0 * tf, 3.0) / 12.0) / (h / 2.0);
						reducedModulusX = (inertiaX - rhoY * tf * Math.Pow(b, 3.0) / 6.0) / (b / 2.0);
					}
					else
					{
						reducedModulusY = modulusY - rhoX * tw * Math.Pow(h - 2.0 * tf, 2.0) / 4.0;
						reducedModulusX = modulusX - rhoY * tf * Math.Pow(b, 2.0) / 2.0;
					}
					return;

				case BeamSectionType.Channel:
					if (sectionClass >= 3)
					{
						reducedModulusY = (inertiaY - rhoX * tw * Math.Pow(h, 3.0) / 12.0) / (h / 2.0);
						reducedModulusX = (inertiaX - rhoY * tf * Math.Pow(b - tw, 3.0) / 6.0) / (b / 2.0);
					}
					else
					{
						reducedModulusY = modulusY - rhoX * tw * Math.Pow(h, 2.0) / 4.0;
						reducedModulusX = modulusX - rhoY * tf * Math.Pow(b - tw, 2.0) / 2.0;
					}
					return;

				case BeamSectionType.Rect:
					if (sectionClass >= 3)
					{
						reducedModulusY = (inertiaY - rhoX * tw * Math.Pow(h - 2.0 * tf, 3.0) / 6.0) / (h / 2.0);
						reducedModulusX = (inertiaX - rhoY * tf * Math.Pow(b - 2.0 * tw, 3.0) / 6.0) / (b / 2.0);
					}
					else
					{
						reducedModulusY = modulusY - rhoX * tw * Math.Pow(h - 2.0 * tf, 2.0) / 2.0;
						reducedModulusX = modulusX - rhoY * tf * Math.Pow(b - 2.0 * tw, 2.0) / 2.0;
					}
					return;

				// Round sections lose up to half the modulus at rho 1.
				case BeamSectionType.Round:
					reducedModulusY = modulusY * (1.0 - rhoX / 2.0);
					reducedModulusX = modulusX * (1.0 - rhoY / 2.0);
					return;

				// Other section types reduce the modulus in proportion to rho, capped at 0.9 so at
				// least a tenth remains.
				default:
					reducedModulusY = modulusY * (1.0 - Math.Min(rhoX, 0.9));
					reducedModulusX = modulusX * (1.0 - Math.Min(rhoY, 0.9));
					return;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetInteractionFactors(BeamSection section, int sectionClass, double yieldStrength, double axialForce, double axialRatio, out double factorY, out double factorX, out double alpha, out double beta, out bool addAxial)
		{
			// These defaults stand for class 3 and for types without a case below, such as
			// channels, tees and angles.
			factorY = 1.0;
			factorX = 1.0;
			alpha = 1.0;
			beta = 1.0;
			addAxial = true;
			if (sectionClass >= 3)
				return;

			double h = section.H;
			double b = section.B;
			double tw = section.Tw;
			double tf = section.Tf;
			double webHeight = h - 2.0 * tf;
			double area = section.A;

			switch (section.Type)
			{
				case BeamSectionType.I:
					{
						double webRatio = Math.Min((area - 2.0 * b * tf) / area, 0.5);
						factorY = axialRatio <= 0.25 && axialForce <= 0.5 * webHeight * tw * yieldStrength / GammaM0 ? 1.0 : (1.0 - axialRatio) / (1.0 - 0.5 * webRatio);
						factorX = axialForce <= webHeight * tw * yieldStrength / GammaM0 || axialRatio <= webRatio ? 1.0 : 1.0 - Math.Pow((axialRatio - webRatio) / (1.0 - webRatio), 2.0);
						alpha = 2.0;
						beta = Math.Max(5.0 * axialRatio, 1.0);
						addAxial = false;
						break;
					}
				case BeamSectionType.Rect:
					{
						// The Rect exponent is 1.66/(1 - 1.13n^2), capped at 6; n 0.5 gives about
						// 2.31.
						double webRatio = Math.Min((area - 2.0 * b * tf) / area, 0.5);
						double flangeRatio = Math.Min((area - 2.0 * h * tw) / area, 0.5);
						factorY = (1.0 - axialRatio) / (1.0 - 0.5 * webRatio);
						factorX = (1.0 - axialRatio) / (1.0 - 0.5 * flangeRatio);
						alpha = Math.Min(1.66 / (1.0 - 1.13 * axialRatio * axialRatio), 6.0);
						beta = alpha;
						addAxial = false;
						break;
					}
				case BeamSectionType.Round:
					factorY = 1.0 - Math.Pow(axialRatio, 1.7);
					factorX = 1.0 - Math.Pow(axialRatio, 1.7);
					alpha = 2.0;
					beta = 2.0;
					addAxial = false;
					break;
				case BeamSectionType.Plate:
					factorY = 1.0 - Math.Pow(axialRatio, 2.0);
					factorX = 1.0 - Math.Pow(axialRatio, 2.0);
					alpha = 1.0;
					beta = 1.0;
					addAxial = false;
					break;
			}

			// Factors are floored at 1e-6 rather than 0, so a large axial ratio (for example, a
			// round section with n 1.2) makes the bending ratio very large instead of dividing by
			// zero.
			if (factorY <= 0.0)
				factorY = 1e-06;
			if (factorX <= 0.0)
				factorX = 1e-06;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override List<string> GetJointStressIDList(char equation)
		{
			// Only equation '2' has joint checks, with six ratios in the order stored at the end
			// of each joint row.
			if (equation != '2')
			{
				return null;
			}
			return new List<string>
		{
			AnnotationInterpreter.HiddenString(4720),
			AnnotationInterpreter.HiddenString(6224),
			AnnotationInterpreter.HiddenString(6232),
			AnnotationInterpreter.HiddenString(6236),
			AnnotationInterpreter.HiddenString(6240),
			AnnotationInterpreter.HiddenString(6244)
		};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override List<UNIT> GetJointStressUnitList(char equation)
		{
			if (equation != '2')
			{
				return null;
			}
			return new List<UNIT>
		{
			UNIT.Dimensionless,
			UNIT.Dimensionless,
			UNIT.Dimensionless,
			UNIT.Dimensionless,
			UNIT.Dimensionless,
			UNIT.Dimensionless
		};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool CalculateJointStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
		{
			maxRatio = 0.0;
			maxElem = null;
			// Results for a specific load set are always treated as signed; otherwise the load
			// case decides.
			bool signed = loadset <= 0 ? lc.IsSigned : true;
			StaticCase refCase = lc.RefCase ?? (lc as StaticCase);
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
			Output.AddTitle(string.Concat(new string[] {
				AnnotationInterpreter.HiddenString(4620), stressUnit,
				AnnotationInterpreter.HiddenString(6332), forceUnit,
				AnnotationInterpreter.HiddenString(424), areaUnit, diameterUnit, forceUnit }));
			Output.AddTitle();
			Output.WriteTitles();

			// Material strengths and weld resistance are cached and recomputed only when the
			// parent beam's material or temperature changes.
			Beam beam = null;
			Material material = null;
			double temperature = 0.0;
			double yieldStrength = 0.0;
			double ultimateStrength = 0.0;
			double weldResistance = 0.0;

			int stressIndex = firstElem * nbStresses * 2;
			int forceIndex = firstElem * 12;
			for (int index = firstElem; index <= lastElem; index++)
			{
				Element element = model.Elements[index];
				Beam elementBeam = element as Beam;
				if (elementBeam == null)
				{
					FlushElementStresses(element, 0, stresses, nbStresses, ref stressIndex, ref forceIndex);
					FlushElementStresses(element, 1, stresses, nbStresses, ref stressIndex, ref forceIndex);
					continue;
				}

				Beam supElement = (Beam)model.FindSupElement(element);
				if (supElement != beam)
				{
					beam = supElement;
					double roomTemperature = beam.RoomTemperature ?? model.DefaultRoomTemperature;
					OperatingCondition condition = refCase != null ? refCase.GetOperatingCondition(beam) : null;
					double beamTemperature = condition != null ? condition.Temperature : roomTemperature;
					if (beam.Material != material || beamTemperature != temperature)
					{
						material = beam.Material;
						temperature = beamTemperature;
						yieldStrength = material.GetProperty(AnnotationInterpreter.HiddenString(2768), temperature, 0.0);
						ultimateStrength = material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0.0);
						double correlation;
						// The correlation factor rises with yield strength; for example, fu 360e6
						// with fy up to 2.35e8 gives 360e6 / 0.8 / 1.25 = 360e6.
						if (yieldStrength <= 2.35e+08)
							correlation = 0.8;
						else if (yieldStrength <= 2.75e+08)
							correlation = 0.85;
						else if (yieldStrength <= 3.55e+08)
							correlation = 0.9;
						else
							correlation = 1.0;
						weldResistance = ultimateStrength / correlation / GammaM2;
					}
				}

				for (int end = 0; end < 2; end++)
				{
					// Each end is checked only when a joint is attached there; an end without one
					// is flushed and gets no report row.
					Joint joint = end == 0 ? elementBeam.Joint1 : elementBeam.Joint2;
					if (joint == null)
					{
						FlushElementStresses(element, end, stresses, nbStresses, ref stressIndex, ref forceIndex);
						continue;
					}

					WriteElementDescription(element, end);
					// The joint label is the two node names with a marker string on the side of
					// the end being checked.
					string jointName = end == 0
						? string.Concat(AnnotationInterpreter.HiddenString(2444), elementBeam.Node1.Name, AnnotationInterpreter.HiddenString(16), elementBeam.Node2.Name)
						: string.Concat(elementBeam.Node1.Name, AnnotationInterpreter.HiddenString(16), elementBeam.Node2.Name, AnnotationInterpreter.HiddenString(2444));
					// The six end forces are copied so the weld and bolt routines see only this
					// end, and forceIndex then moves to the next end.
					for (int i = 0; i < 6; i++)
					{
						endForces[i] = forces[forceIndex + i];
					}
					forceIndex += 6;

					double ratio = 0.0;
					double weldRatio = 0.0;
					double tensionRatio = 0.0;
					double shearRatio = 0.0;
					double combinedRatio = 0.0;
					double bearingRatio = 0.0;

					WeldedJoint weld = joint as WeldedJoint;
					if (weld != null)
					{
						// Strength values are checked only when a welded joint appears; a NaN adds
						// a warning and aborts the load case.
						if (double.IsNaN(yieldStrength) || double.IsNaN(ultimateStrength))
						{
							Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6268), jointName, lc.Number));
							return false;
						}
						double stress1 = 0.0;
						double stress2 = 0.0;
						double sigma1, tau1, other1, other2, sigma2, tau2, other3, other4;
						// When the weld stresses cannot be computed, both stresses stay 0, so the
						// ratio is 0 while the row is still written.
						if (CalculateWeldStresses(weld, elementBeam, end, signed, endForces, out sigma1, out tau1, out other1, out other2, out sigma2, out tau2, out other3, out other4))
						{
							// Each weld side uses sqrt(4 sigma^2 + 3 tau^2), and the larger side
							// is compared with the weld resistance.
							stress1 = Math.Sqrt(Math.Pow(sigma1, 2.0) * 4.0 + Math.Pow(tau1, 2.0) * 3.0);
							stress2 = Math.Sqrt(Math.Pow(sigma2, 2.0) * 4.0 + Math.Pow(tau2, 2.0) * 3.0);
							weldRatio = Math.Max(stress1, stress2) / weldResistance;
							ratio = weldRatio;
						}
						Output.AddCell(Math.Max(stress1, stress2), UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(weldResistance, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
						Output.AddCell(67);
					}
					else
					{
						BoltedJoint bolted = joint as BoltedJoint;
						if (bolted != null)
						{
							double boltArea = 0.0;
							double tensionResistance = 0.0;
							double shearResistance = 0.0;
							double bearingResistance = 0.0;
							double tension, shear, edgeDistance;
							if (CalculateBoltForces(bolted, elementBeam, end, signed, endForces, out tension, out shear, out edgeDistance))
							{
								double diameter = bolted.Bolt.Diameter;
								boltArea = bolted.Bolt.ResistantArea;
								// Without a stated resistant area, the stress diameter d - 0.9374
								// p is used; for example, d 16 and p 2 give about 14.13 and an
								// area of about 156.7.
								if (boltArea == 0.0)
								{
									double stressDiameter = bolted.Bolt.Diameter - 0.9374 * bolted.Bolt.Pitch;
									boltArea = Math.PI * Math.Pow(stressDiameter, 2.0) / 4.0;
								}
								double boltUltimate = bolted.Bolt.Material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0.0);
								// A bolted joint without its own plate material uses the beam
								// material's ultimate strength.
								double plateUltimate = bolted.PlateMaterial != null ? bolted.PlateMaterial.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0.0) : ultimateStrength;
								if (double.IsNaN(boltUltimate) || double.IsNaN(plateUltimate))
								{
									Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6336), jointName, lc.Number));
									return false;
								}

								string grade = bolted.Bolt.Material.Name;
								// Three listed bolt grades get a shear factor of 0.6 and all
								// others 0.5.
								double alphaV = grade == AnnotationInterpreter.HiddenString(6480)
									|| grade == AnnotationInterpreter.HiddenString(6484)
									|| grade == AnnotationInterpreter.HiddenString(6488) ? 0.6 : 0.5;
								double k2 = 0.9;
								shearResistance = alphaV * boltUltimate * boltArea / GammaM2;
								// For example, fub 800e6 and area 157e-6 give a tension resistance
								// of 0.9 * 800e6 * 157e-6 / 1.25, about 90432.
								tensionResistance = k2 * boltUltimate * boltArea / GammaM2;

								tensionRatio = tension / tensionResistance;
								ratio = tensionRatio;
								shearRatio = shear / shearResistance;
								if (shearRatio > ratio) ratio = shearRatio;
								// The combined check adds the shear ratio to the tension ratio
								// divided by 1.4.
								combinedRatio = shearRatio + tensionRatio / 1.4;
								if (combinedRatio > ratio) ratio = combinedRatio;

								// The governing spacing is the smallest of the web spacing and the
								// spacing of each row that holds more than one bolt.
								double spacing = bolted.sWeb;
								if (bolted.nInt > 1)
									spacing = Math.Min(spacing, bolted.sInt);
								if (bolted.nSup > 1)
									spacing = Math.Min(spacing, bolted.sSup);
								if (bolted.nInf > 1)
									spacing = Math.Min(spacing, bolted.sInf);
								double holeDiameter = diameter;
								double alphaB = Math.Min(Math.Min(edgeDistance / 3.0 / holeDiameter, spacing / 3.0 / holeDiameter - 0.25), Math.Min(boltUltimate / plateUltimate, 1.0));
								// k1 is capped at 2.5; bearing resistance is k1 alpha b fu d t /
								// gamma M2.
								bearingResistance = Math.Min(2.8 * edgeDistance / holeDiameter - 1.7, Math.Min(1.4 * spacing / holeDiameter - 1.7, 2.5)) * alphaB * plateUltimate * diameter * bolted.tp / GammaM2;
								// Bearing is checked against the same shear force.
								bearingRatio = shear / bearingResistance;
								if (bearingRatio > ratio) ratio = bearingRatio;
							}
							Output.AddCell(20);
							Output.AddCell(tension, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(shear, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(boltArea, UNIT.Area, AnnotationInterpreter.HiddenString(456));
							Output.AddCell(edgeDistance, UNIT.Diameter, AnnotationInterpreter.HiddenString(456));
							Output.AddCell(tensionResistance, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(shearResistance, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(bearingResistance, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
							Output.AddCell(2);
						}
					}

					// Joints that are neither welded nor bolted write only this cell, with ratio
					// 0.
					Output.AddCell((object)ratio, AnnotationInterpreter.HiddenString(408));
					Output.WriteCells();
					if (ratio >= maxRatio)
					{
						maxRatio = ratio;
						maxElem = element;
					}
					// Six values are written at the start of this end's slot, so nbStresses must
					// be at least 6.
					stresses[stressIndex] = ratio;
					stresses[stressIndex + 1] = weldRatio;
					stresses[stressIndex + 2] = tensionRatio;
					stresses[stressIndex + 3] = shearRatio;
					stresses[stressIndex + 4] = combinedRatio;
					stresses[stressIndex + 5] = bearingRatio;
					stressIndex += nbStresses;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override double GetPlateAllowable(Material material, double temperature, char level)
		{
			// The plate allowable is the yield strength at the given temperature divided by
			// GammaM0, whatever the level; a NaN yield strength is returned as NaN.
			double allowable = material.GetProperty(AnnotationInterpreter.HiddenString(2768), temperature, 0.0);
			if (double.IsNaN(allowable))
			{
				return double.NaN;
			}
			return allowable / GammaM0;
		}
	}
}
