/*
 * Computes member and end-joint check ratios for one load case and publishes the IDs and units of
 * the result columns. CalculateStresses and CalculateJointStresses read six forces per element end
 * from the solution, walk elements firstElem to lastElem, and write one row per end into the
 * shared stresses array and one row into Output. Allowables come from material properties at the
 * operating temperature, scaled by the load case level. Values that depend only on the parent
 * beam, its material, section and temperature are kept in locals and recomputed only when one of
 * them changes. GetBendingAllowables and GetLateralTorsionalAllowable supply the bending
 * allowables.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Overrides the StructureCode hooks for this code: column lists, member and joint ratio
    /// calculations, and the plate allowable.
    /// </summary>
    public class ASME_S : StructureCode
    {
        /// <summary>
        /// Both IDs are fixed; the equation characters accepted by the other overrides are '1' and
        /// '2'.
        /// </summary>
        public override List<String> GetEquationIDList()
        {
            return new List<String>()
            {
                AnnotationInterpreter.HiddenString(4524),
                AnnotationInterpreter.HiddenString(6100)
            };
        }

        /// <summary>
        /// Equation '1' has no member columns, '2' has sixteen, and any other character gives null.
        /// The order here must match the cellValues indices filled in CalculateStresses: ratios
        /// first, then stresses and their allowables.
        /// </summary>
        public override List<String> GetStressIDList(char equation)
        {
            switch (equation)
            {
                case '1':
                    return new List<String>();
                case '2':
                    return new List<String>()
                    {
                        AnnotationInterpreter.HiddenString(4720),
                        AnnotationInterpreter.HiddenString(6104),
                        AnnotationInterpreter.HiddenString(6108),
                        AnnotationInterpreter.HiddenString(6112),
                        AnnotationInterpreter.HiddenString(6116),
                        AnnotationInterpreter.HiddenString(6120),
                        AnnotationInterpreter.HiddenString(6124),
                        AnnotationInterpreter.HiddenString(6128),
                        AnnotationInterpreter.HiddenString(6132),
                        AnnotationInterpreter.HiddenString(6136),
                        AnnotationInterpreter.HiddenString(6140),
                        AnnotationInterpreter.HiddenString(6144),
                        AnnotationInterpreter.HiddenString(6148),
                        AnnotationInterpreter.HiddenString(6152),
                        AnnotationInterpreter.HiddenString(6156),
                        AnnotationInterpreter.HiddenString(6160)
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Parallel to GetStressIDList entry for entry: eight dimensionless ratios followed by
        /// eight stresses, so both lists must change together.
        /// </summary>
        public override List<UNIT> GetStressUnitList(char equation)
        {
            switch (equation)
            {
                case '1':
                    return new List<UNIT>();
                case '2':
                    return new List<UNIT>()
                    {
                        UNIT.Dimensionless,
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
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns false and stops as soon as a beam material lacks either looked-up strength,
        /// after adding a warning. maxRatio and maxElem report the largest overall ratio over every
        /// written end. stresses must already hold two rows of nbStresses per element, and
        /// nbStresses must be at least 16 because cellValues is written up to index 15.
        /// </summary>
        public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            maxRatio = 0;
            maxElem = null;

            // A set RefCase is cast directly, so a RefCase that is not a StaticCase throws here.
            // Without one, lc itself is used if it is a StaticCase; otherwise refCase is null and
            // room temperature is used for every beam.
            StaticCase refCase;
            if (lc.RefCase != null)
                refCase = (StaticCase)lc.RefCase;
            else
                refCase = lc as StaticCase;

            // One scratch row reused for every end and then copied into stresses.
            double[] cellValues = new double[nbStresses];

            // Twelve forces per element, six for each end; firstForce below indexes this array in
            // steps of six.
            double[] forces = new double[model.Elements.Count * 12];
            solution.GetForces(lc.Number, loadset, ref forces);

            // Labels are only spliced into the column titles; stresses themselves are formatted by
            // Output.AddCell with their UNIT.
            string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string lengthUnit = model.OutUnits.GetUnitLabel(UNIT.Length, 9);
            WriteHeaders(lc, loadset, AnnotationInterpreter.HiddenString(6164));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6168));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6172));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6176));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6180));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6184));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6188));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6192));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(6196));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6200));
            Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + stressUnit + AnnotationInterpreter.HiddenString(6204) + lengthUnit);
            Output.AddTitle();
            Output.WriteTitles();

            // These locals carry state from one element to the next: the beam-level block below
            // refills them only when the parent beam, material, temperature or section changes.
            double lx = 0, ly = 0, lz = 0;
            double T = 0;
            double Fy = 0, Fu = 0, E = 0;
            double factor = 1;
            double Fv = 0, Ft = 0, Fa = 0;
            double FeY = 0, FeX = 0;
            double Cb = 0, kappaY = 0, kappaX = 0;
            double shapeY = 0, shapeX = 0;
            Material material = null;
            BeamSection section = null;
            Beam beam = null;

            // Each element owns two rows of nbStresses in stresses and twelve entries in forces,
            // so the offsets start at firstElem times those sizes.
            int firstStress = firstElem * nbStresses * 2;
            int firstForce = firstElem * 12;

            // The upper bound is inclusive.
            for (int ielem = firstElem; ielem <= lastElem; ielem++)
            {
                Element elem = model.Elements[ielem];
                // Non-beam elements still take two rows; FlushElementStresses is given the running
                // offsets by ref for each end.
                if (!(elem is Beam))
                {
                    FlushElementStresses(elem, 0, stresses, nbStresses, ref firstStress, ref firstForce);
                    FlushElementStresses(elem, 1, stresses, nbStresses, ref firstStress, ref firstForce);
                    continue;
                }

                // Sub-elements of one parent beam share its lengths, moments, Cb and allowables,
                // so this block reruns only when the parent differs from the previous element's
                // parent.
                Beam supBeam = (Beam)model.FindSupElement(elem);
                if (supBeam != beam)
                {
                    beam = supBeam;
                    double length = beam.DL.Length;
                    // A zero buckling factor is treated as 1, so each effective length defaults to
                    // the full parent length.
                    lx = length * (beam.BucklingX != 0 ? beam.BucklingX : 1);
                    ly = length * (beam.BucklingY != 0 ? beam.BucklingY : 1);
                    lz = length * (beam.BucklingZ != 0 ? beam.BucklingZ : 1);

                    // The beam's own room temperature wins over the model default, and an
                    // operating condition from refCase overrides both.
                    double? roomTemperature = beam.RoomTemperature;
                    double refTemp = roomTemperature.HasValue ? roomTemperature.GetValueOrDefault() : model.DefaultRoomTemperature;
                    var opRC = refCase != null ? refCase.GetOperatingCondition(beam) : null;
                    refTemp = opRC != null ? opRC.Temperature : refTemp;

                    // The moment ratio uses moments at the two ends of the parent beam: indices 3
                    // and 4 at the start of the first sub-element, and 9 and 10 at the end of the
                    // last one.
                    List<Element> subElements = model.FindSubElements(beam);
                    int index = subElements[0].Index;
                    double startMomentY = forces[index * 12 + 4];
                    double startMomentX = forces[index * 12 + 3];
                    index = subElements[subElements.Count - 1].Index;
                    double endMomentY = forces[index * 12 + 10];
                    double endMomentX = forces[index * 12 + 9];

                    // kappa is the smaller end moment divided by the larger, so it lies in [-1,
                    // 1]; when both are zero it is 0. Example: start 10, end -5 gives kappaY =
                    // -5/10 = -0.5.
                    if (Math.Abs(startMomentY) > Math.Abs(endMomentY))
                        kappaY = endMomentY / startMomentY;
                    else if (endMomentY != 0)
                        kappaY = startMomentY / endMomentY;
                    else
                        kappaY = 0;

                    if (Math.Abs(startMomentX) > Math.Abs(endMomentX))
                        kappaX = endMomentX / startMomentX;
                    else if (endMomentX != 0)
                        kappaX = startMomentX / endMomentX;
                    else
                        kappaX = 0;

                    // Cb stays 1 when LTBmodel is zero or one of the two cantilever models.
                    // Otherwise kappaY = -0.5 gives 1.75 - 0.525 + 0.075 = 1.3, kappaY = -1 gives
                    // 1.0, and kappaY = 0.5 would give 2.35, capped at 2.3.
                    Cb = 1;
                    if (beam.LTBmodel != 0 && beam.LTBmodel != LTBModel.CantileverNodal && beam.LTBmodel != LTBModel.CantileverUniform)
                    {
                        Cb = Math.Min(1.75 + 1.05 * kappaY + 0.3 * Math.Pow(kappaY, 2), 2.3);
                        // If any interior sub-element start moment about index 4 reaches the
                        // larger end moment, the end moments do not bound the span, and Cb falls
                        // back to 1.
                        if (subElements.Count > 1)
                        {
                            double maxMoment = Math.Max(Math.Abs(startMomentY), Math.Abs(endMomentY));
                            for (int i = 1; i < subElements.Count; i++)
                            {
                                if (Math.Abs(forces[subElements[i].Index * 12 + 4]) >= maxMoment)
                                {
                                    Cb = 1;
                                    break;
                                }
                            }
                        }
                    }

                    // The first beam always enters because material starts null. A section change
                    // alone refreshes only the shape ratios; material and temperature changes also
                    // refresh the strengths and level allowables.
                    if (material != beam.Material || T != refTemp || section != beam.Section)
                    {
                        section = beam.Section;
                        // Ratios of the section's WPl to WEl moduli; they are used only for
                        // compact sections at level 'D' in GetBendingAllowables.
                        shapeY = section.WPly / section.WEly;
                        shapeX = section.WPlx / section.WElx;

                        if (material != beam.Material || T != refTemp)
                        {
                            material = beam.Material;
                            T = refTemp;
                            Fy = material.GetProperty(AnnotationInterpreter.HiddenString(2768), T, 0);
                            Fu = material.GetProperty(AnnotationInterpreter.HiddenString(2344), T, 0);
                            E = material.GetProperty(AnnotationInterpreter.HiddenString(1284), T, 0);
                            // Only these two strengths are checked; a NaN E passes through into Cc
                            // and the buckling terms.
                            if (double.IsNaN(Fy) || double.IsNaN(Fu))
                            {
                                Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6208), material.Name, material.Description, lc.Number));
                                return false;
                            }

                            // Levels 'B' and 'T' share 1.33; any level not listed uses 1.
                            if (lc.Level == 'B' || lc.Level == 'T')
                                factor = 1.33;
                            else if (lc.Level == 'C')
                                factor = 1.5;
                            else if (lc.Level == 'D')
                                factor = 1.665;
                            else
                                factor = 1;

                            // Example at level 'C' with Fy 250e6 and Fu 400e6: Fv = min(150e6,
                            // 168e6) = 150e6, Ft = min(150e6, 200e6) * 1.5 = 225e6. The 0.7 Fu cap
                            // of 280e6 below does not govern.
                            Fv = Math.Min(0.4 * Fy * factor, 0.42 * Fu);
                            Ft = Math.Min(0.6 * Fy, 0.5 * Fu) * factor;
                            // Level 'D' replaces both values outright, without the factor.
                            if (lc.Level == 'C')
                            {
                                Ft = Math.Min(Ft, 0.7 * Fu);
                            }
                            else if (lc.Level == 'D')
                            {
                                Fv = Math.Min(0.72 * Fy, 0.42 * Fu);
                                Ft = Math.Min(1.2 * Fy, 0.7 * Fu);
                            }
                        }
                    }

                    // Example: E 200e9 and Fy 250e6 give 2E/Fy = 1600, sqrt 40, and Cc ≈ 125.7.
                    // The result is compared with the larger of the two slenderness values.
                    double Cc = Math.PI * Math.Sqrt(2 * E / Fy);
                    double ry = Math.Sqrt(section.Iy / section.A);
                    double rx = Math.Sqrt(section.Ix / section.A);
                    double slenderY = ly / ry;
                    double slenderX = lx / rx;
                    double slender = Math.Max(slenderY, slenderX);

                    // The three lambda ranges meet without jumps. At lambda 1 both the first and
                    // second formulas give 0.75/1.5 = 0.5 Fy. At sqrt(2) both the second and third
                    // give Fy/3.
                    if (lc.Level == 'D')
                    {
                        FeY = Math.Pow(Math.PI / slenderY, 2) * E / 1.3;
                        FeX = Math.Pow(Math.PI / slenderX, 2) * E / 1.3;
                        double lambda = Math.Max(slenderY / Math.PI * Math.Sqrt(Fy / E), slenderX / Math.PI * Math.Sqrt(Fy / E));
                        if (lambda >= 0 && lambda <= 1)
                            Fa = (1 - Math.Pow(lambda, 2) / 4) / (1.11 + 0.5 * lambda + 0.17 * Math.Pow(lambda, 2) - 0.28 * Math.Pow(lambda, 3)) * Fy;
                        else if (lambda >= 1 && lambda <= Math.Sqrt(2))
                            Fa = 2f / 3f * (1 - Math.Pow(lambda, 2) / 4) * Fy;
                        else
                            Fa = 2 / (3 * Math.Pow(lambda, 2)) * Fy;
                    }
                    else if (material.Type == MaterialType.AusteniticSteel)
                    {
                        // The two Fa formulas almost meet at slender 120: 0.47 - 120/444 ≈ 0.1997
                        // and 0.4 - 120/600 = 0.2, each times Fy and factor.
                        FeY = Math.Pow(Math.PI / slenderY, 2) * E / 2.15 * factor;
                        FeX = Math.Pow(Math.PI / slenderX, 2) * E / 2.15 * factor;
                        if (slender <= 120)
                            Fa = Fy * (0.47 - slender / 444) * factor;
                        else
                            Fa = Fy * (0.4 - slender / 600) * factor;
                    }
                    else
                    {
                        // At slender 0 the Fa formula reduces to Fy / (5/3) * factor = 0.6 Fy *
                        // factor. At or above Cc the smaller of the two Fe values is used instead.
                        FeY = 12 * Math.Pow(Math.PI / slenderY, 2) * E / 23 * factor;
                        FeX = 12 * Math.Pow(Math.PI / slenderX, 2) * E / 23 * factor;
                        if (slender < Cc)
                            Fa = (1 - Math.Pow(slender / Cc, 2) / 2) * Fy / (5f / 3f + 3 * slender / 8 / Cc - Math.Pow(slender / Cc, 3) / 8) * factor;
                        else
                            Fa = Math.Min(FeY, FeX);

                        // Applies only when both end joints exist and have zero Krx and Kry.
                        // Example: slender 160 divides Fa by 1.6 - 0.8 = 0.8, raising it by 25%.
                        if (slender > 120 && beam.Joint1 != null && beam.Joint2 != null
                            && beam.Joint1.Krx == 0 && beam.Joint1.Kry == 0
                            && beam.Joint2.Krx == 0 && beam.Joint2.Kry == 0)
                            Fa /= 1.6 - slender / 200;
                    }
                }

                // Each end consumes six forces and one stresses row. Both offsets advance only at
                // the bottom of this loop.
                for (int end = 0; end < 2; end++)
                {
                    // The axial force at index 2 is negated at the second end, so one sign
                    // convention applies at both ends. A negative fa is checked against Fa, a
                    // positive one against Ft.
                    double fa = (end == 0 ? forces[firstForce + 2] : -forces[firstForce + 2]) / section.A;
                    double shearX = Math.Abs(forces[firstForce]) / section.Wx;
                    double shearY = Math.Abs(forces[firstForce + 1]) / section.Wy;
                    double torsion = Math.Abs(forces[firstForce + 5]) / section.WT;
                    double fbx = Math.Abs(forces[firstForce + 3]) / section.WElx;
                    double fby = Math.Abs(forces[firstForce + 4]) / section.WEly;
                    // Torsion adds to the larger of the two shear stresses, and the smaller is
                    // combined at right angles. Example: shears 3 and 4 with torsion 1 give
                    // sqrt(5² + 3²) ≈ 5.83.
                    double fv = Math.Sqrt(Math.Pow(torsion + Math.Max(shearX, shearY), 2) + Math.Pow(Math.Min(shearX, shearY), 2));

                    double Fby, Fbx, Lc;
                    bool compact, nonSlender;
                    char compactness;
                    // lz is the effective length for lateral-torsional checks, and kappaY feeds
                    // the Lc of rectangular sections. The returned allowables are in the caller's
                    // stress units.
                    GetBendingAllowables(section, lz, fa, kappaY, Cb, Fy, Fu, factor, lc.Level, shapeY, shapeX, out Fby, out Fbx, out compact, out nonSlender, out Lc, out compactness);

                    // ratio starts from the axial ratio and is raised to each larger single ratio,
                    // then to the interaction sums that apply.
                    double axialRatio = fa < 0 ? Math.Abs(fa) / Fa : fa / Ft;
                    double ratio = axialRatio;
                    double shearRatio = fv / Fv;
                    if (shearRatio > ratio)
                        ratio = shearRatio;
                    double bendingXRatio = fbx / Fbx;
                    if (bendingXRatio > ratio)
                        ratio = bendingXRatio;
                    double bendingYRatio = fby / Fby;
                    if (bendingYRatio > ratio)
                        ratio = bendingYRatio;

                    double interaction1 = 0;
                    double interaction2 = 0;
                    double interaction3 = 0;
                    // Only one branch runs, so at most two of the three interaction values are
                    // nonzero for an end.
                    if (fa < 0)
                    {
                        if (axialRatio > 0.15)
                        {
                            // Cm is 0.85 by default, 0.6 - 0.4 kappa for the Moments model, and 1
                            // for the two both-hinged models. Example: kappaY -0.5 gives CmY =
                            // 0.8.
                            double CmY = 0.85;
                            double CmX = 0.85;
                            if (beam.LTBmodel == LTBModel.Moments)
                            {
                                CmY = 0.6 - 0.4 * kappaY;
                                CmX = 0.6 - 0.4 * kappaX;
                            }
                            else if (beam.LTBmodel == LTBModel.BothHingedNodal || beam.LTBmodel == LTBModel.BothHingedUniform)
                            {
                                CmY = 1;
                                CmX = 1;
                            }
                            // Each bending term is amplified by 1/(1 - |fa|/Fe); as |fa|
                            // approaches FeY or FeX that term grows without bound.
                            interaction1 = axialRatio + CmY * fby / (1 - Math.Abs(fa) / FeY) / Fby + CmX * fbx / (1 - Math.Abs(fa) / FeX) / Fbx;
                            interaction2 = Math.Abs(fa) / Ft + bendingXRatio + bendingYRatio;
                            if (interaction1 > ratio)
                                ratio = interaction1;
                            if (interaction2 > ratio)
                                ratio = interaction2;
                        }
                        else
                        {
                            interaction3 = axialRatio + bendingXRatio + bendingYRatio;
                            if (interaction3 > ratio)
                                ratio = interaction3;
                        }
                    }
                    else
                    {
                        // For a non-negative fa, axialRatio is already fa/Ft, so this is the plain
                        // sum of the three ratios.
                        interaction2 = axialRatio + bendingXRatio + bendingYRatio;
                        if (interaction2 > ratio)
                            ratio = interaction2;
                    }

                    // Index order must match GetStressIDList and GetStressUnitList: 0–7 ratios,
                    // 8–15 each stress followed by its allowable. Index 9 holds Fa or Ft according
                    // to the sign of fa.
                    cellValues[0] = ratio;
                    cellValues[1] = axialRatio;
                    cellValues[2] = shearRatio;
                    cellValues[3] = bendingXRatio;
                    cellValues[4] = bendingYRatio;
                    cellValues[5] = interaction1;
                    cellValues[6] = interaction2;
                    cellValues[7] = interaction3;
                    cellValues[8] = fa;
                    cellValues[9] = fa < 0 ? Fa : Ft;
                    cellValues[10] = fv;
                    cellValues[11] = Fv;
                    cellValues[12] = fbx;
                    cellValues[13] = Fbx;
                    cellValues[14] = fby;
                    cellValues[15] = Fby;
                    // Copies exactly nbStresses values, so any slots past index 15 are copied from
                    // cellValues as zeros.
                    System.Array.Copy(cellValues, 0, stresses, firstStress, nbStresses);
                    firstStress += nbStresses;
                    firstForce += 6;

                    // Cell order here must follow the titles written above; the numeric argument
                    // of some AddCell calls is passed as it stands.
                    WriteElementDescription(elem, end);
                    Output.AddCell(fa, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(fv, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(fbx, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(fby, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(Ft, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(Fa, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(Fv, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(Fbx, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(Fby, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(compact ? AnnotationInterpreter.HiddenString(6216) : AnnotationInterpreter.HiddenString(6212));
                    Output.AddCell(nonSlender ? AnnotationInterpreter.HiddenString(6216) : AnnotationInterpreter.HiddenString(6212));
                    Output.AddCell(AnnotationInterpreter.HiddenString(6220) + compactness.ToString());
                    // Lc is zero for sections without a compact length, and then the cell is
                    // filled by AddCell(9) instead of a length.
                    if (Lc > 0)
                        Output.AddCell(Lc, UNIT.Length, AnnotationInterpreter.HiddenString(408));
                    else
                        Output.AddCell(9);
                    Output.AddCell(axialRatio, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(shearRatio, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(bendingXRatio, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(bendingYRatio, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(interaction1, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(interaction2, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(interaction3, AnnotationInterpreter.HiddenString(408));
                    Output.AddCell(ratio, AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();

                    // Using >= means a later end with an equal ratio takes over maxElem.
                    if (cellValues[0] >= maxRatio)
                    {
                        maxRatio = cellValues[0];
                        maxElem = elem;
                    }
                }
            }

            // Reached only when no material lacked a strength.
            return true;
        }

        /// <summary>
        /// Works internally in inches and ksi, converts back before returning, and does not modify
        /// the caller's variables. kappa affects only rectangular sections. Fu is used only for the
        /// level 'C' cap. The shape ratios are used only for compact sections at level 'D'.
        /// </summary>
        private void GetBendingAllowables(BeamSection section, double length, double fa, double kappa, double Cb, double Fy, double Fu, double factor, char level, double shapeY, double shapeX, out double Fby, out double Fbx, out bool compact, out bool nonSlender, out double Lc, out char compactness)
        {
            const double ksi = 6.8947572931683995e+06;
            const double inch = 0.0254;

            // 0.0254 m per inch and about 6.895e6 Pa per ksi. The coefficients below are
            // meaningful only in these units.
            double d = section.H / inch;
            double bf = section.B / inch;
            double tw = section.Tw / inch;
            double tf = section.Tf / inch;
            length /= inch;
            fa /= ksi;
            Fy /= ksi;
            Fu /= ksi;

            bool webCompact;
            // Example with Fy 36 ksi: at fa 0 the web limit is 640/6 ≈ 106.7. Once |fa|/Fy exceeds
            // 0.16 it is 257/6 ≈ 42.8.
            if (Math.Abs(fa) / Fy <= 0.16)
                webCompact = d / tw <= 640 * (1 - 3.74 * Math.Abs(fa) / Fy) / Math.Sqrt(Fy);
            else
                webCompact = d / tw <= 257 / Math.Sqrt(Fy);

            compact = false;
            nonSlender = false;

            switch (section.Type)
            {
                // Only Fby is reduced by the 12000 Cb term, which grows as length shrinks.
                // Channels are never marked compact.
                case BeamSectionType.Channel:
                    Fby = Math.Min(0.6 * Fy, 12000 * Cb * tf * bf / length / d);
                    Fbx = 0.6 * Fy;
                    Lc = 0;
                    compactness = '-';
                    nonSlender = bf / tf <= 95 / Math.Sqrt(Fy) && (d - 2 * tf) / tw <= 253 / Math.Sqrt(Fy);
                    break;

                // Lc is the larger of two limits. Example: bf 10 in, Fy 36 and kappa -1 give 333
                // and 208, so Lc ≈ 333 in. A non-compact rectangle reports Lc 0.
                case BeamSectionType.Rect:
                    Lc = 1200 * bf / Fy;
                    Lc = Math.Max(Lc, (1950 + 1200 * kappa) * bf / Fy);
                    if (webCompact && length <= Lc && (bf - 2 * tf) / tf <= 190 / Math.Sqrt(Fy))
                    {
                        Fby = 0.66 * Fy;
                        Fbx = Fby;
                        compact = true;
                        compactness = d <= 6 * bf && tf <= 2 * tw ? 'Y' : '?';
                    }
                    else
                    {
                        Fby = 0.6 * Fy;
                        Fbx = Fby;
                        Lc = 0;
                        compactness = d <= 6 * bf ? '-' : '?';
                    }
                    nonSlender = (Math.Max(d, bf) - 2 * tf) / tf <= 238 / Math.Sqrt(Fy);
                    break;

                // The tee uses the same lateral-torsional routine with the web-based term switched
                // off.
                case BeamSectionType.Tee:
                    Fby = Math.Min(0.6 * Fy, GetLateralTorsionalAllowable(true, d, bf, tf, tw, length, Fy, Cb));
                    Fbx = 0.6 * Fy;
                    Lc = 0;
                    compactness = '-';
                    nonSlender = bf / 2 / tf <= 95 / Math.Sqrt(Fy) && d / tw <= 127 / Math.Sqrt(Fy);
                    break;

                // For round sections compact and nonSlender share one test: d/tf ≤ 3300/Fy, which
                // is about 91.7 at Fy 36.
                case BeamSectionType.Round:
                    Fby = d / tf <= 3300 / Fy ? 0.66 * Fy : 0.6 * Fy;
                    Fbx = Fby;
                    Lc = 0;
                    compactness = '-';
                    nonSlender = d / tf <= 3300 / Fy;
                    compact = nonSlender;
                    break;

                // Example: bf 8, tf 0.5, d 12 and Fy 36 give min(101.3, 185.2), so Lc ≈ 101.3 in.
                case BeamSectionType.I:
                    Lc = Math.Min(76 * bf / Math.Sqrt(Fy), 20000 * bf * tf / d / Fy);
                    // At Fy 36 the flange limit bf/2tf is 65/6 ≈ 10.83 for the compact case and
                    // 95/6 ≈ 15.83 for the partial case below.
                    if (webCompact && length <= Lc && bf / 2 / tf <= 65 / Math.Sqrt(Fy))
                    {
                        Fby = 0.66 * Fy;
                        Fbx = 0.75 * Fy;
                        compact = true;
                        compactness = 'Y';
                    }
                    else if (webCompact && length <= Lc && bf / 2 / tf <= 95 / Math.Sqrt(Fy))
                    {
                        // These lines meet the compact values at the compact flange limit. With
                        // bf/2tf·√Fy = 65: 0.79 - 0.13 = 0.66 and 1.075 - 0.325 = 0.75.
                        Fby = Fy * (0.79 - 0.002 * bf / 2 / tf * Math.Sqrt(Fy));
                        Fbx = Fy * (1.075 - 0.005 * bf / 2 / tf * Math.Sqrt(Fy));
                        compactness = 'Y';
                    }
                    else
                    {
                        Fby = Math.Min(0.6 * Fy, GetLateralTorsionalAllowable(false, d, bf, tf, tw, length, Fy, Cb));
                        Fbx = 0.6 * Fy;
                        Lc = 0;
                        compactness = '-';
                    }
                    nonSlender = bf / 2 / tf <= 95 / Math.Sqrt(Fy) && (d - 2 * tf) / tw <= 253 / Math.Sqrt(Fy);
                    break;

                // Any other section type uses 0.6 Fy for both axes. Plates compare d/bf, and
                // others compare the larger outer dimension to the thinner wall.
                default:
                    Fby = 0.6 * Fy;
                    Fbx = Fby;
                    Lc = 76 * bf / Math.Sqrt(Fy);
                    compactness = length <= Lc ? 'Y' : 'N';
                    nonSlender = (section.Type == BeamSectionType.Plate ? d / bf : Math.Max(d, bf) / Math.Min(tf, tw)) <= 200 / Math.Sqrt(Fy);
                    break;
            }

            // Only compact sections at level 'D' switch to the shape ratio times Fy, skipping
            // factor. Every other case scales by factor, and level 'C' also caps at 0.7 Fu.
            if (compact && level == 'D')
            {
                Fby = shapeY * Fy;
                Fbx = shapeX * Fy;
            }
            else
            {
                Fby *= factor;
                Fbx *= factor;
                if (level == 'C')
                {
                    Fby = Math.Min(Fby, 0.7 * Fu);
                    Fbx = Math.Min(Fbx, 0.7 * Fu);
                }
            }

            // Returns to the caller's units; Lc goes back to length units, so 0 stays 0.
            Fby *= ksi;
            Fbx *= ksi;
            Lc *= inch;
        }

        /// <summary>
        /// Works in inches and ksi as passed by GetBendingAllowables. The result is later limited
        /// to 0.6 Fy by the caller.
        /// </summary>
        private double GetLateralTorsionalAllowable(bool tee, double d, double bf, double tf, double tw, double length, double Fy, double Cb)
        {
            // Takes the flange plus one sixth of the clear web depth and derives the radius of
            // gyration rT from their inertias about the web axis.
            double webPart = (d - 2 * tf) / 6;
            double area = bf * tf + webPart * tw;
            double rT = Math.Sqrt((tf * Math.Pow(bf, 3) / 12 + webPart * Math.Pow(tw, 3) / 12) / area);
            double slenderness = length / rT;

            double Fb1;
            // Example with Fy 36 and Cb 1: the range is about 53.2 to 119.0. At 119.0 both
            // formulas give about 12 ksi. Below 53.2 Fb1 is 0.
            if (slenderness >= Math.Sqrt(102000 * Cb / Fy) && slenderness <= Math.Sqrt(510000 * Cb / Fy))
                Fb1 = (2f / 3f - Fy * Math.Pow(slenderness, 2) / (1.53e+06 * Cb)) * Fy;
            else if (slenderness > Math.Sqrt(510000 * Cb / Fy))
                Fb1 = 170000 * Cb / Math.Pow(slenderness, 2);
            else
                Fb1 = 0;

            // Skipped for tees. It grows as length falls, so a short member has a large Fb2.
            double Fb2 = tee ? 0 : 12000 * Cb * bf * tf / length / d;

            // If neither term applies, 0.6 Fy is returned.
            if (Math.Max(Fb1, Fb2) != 0)
                return Math.Max(Fb1, Fb2);
            return 0.6 * Fy;
        }

        /// <summary>
        /// Only equation '2' has joint columns. The seven IDs match the seven values written per
        /// end in CalculateJointStresses.
        /// </summary>
        public override List<String> GetJointStressIDList(char equation)
        {
            if (equation == '2')
                return new List<String>()
                {
                    AnnotationInterpreter.HiddenString(4720),
                    AnnotationInterpreter.HiddenString(6224),
                    AnnotationInterpreter.HiddenString(6228),
                    AnnotationInterpreter.HiddenString(6232),
                    AnnotationInterpreter.HiddenString(6236),
                    AnnotationInterpreter.HiddenString(6240),
                    AnnotationInterpreter.HiddenString(6244)
                };
            return null;
        }

        /// <summary>
        /// All seven joint columns are ratios.
        /// </summary>
        public override List<UNIT> GetJointStressUnitList(char equation)
        {
            if (equation == '2')
                return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless
                };
            return null;
        }

        /// <summary>
        /// Writes one row per end joint. A missing joint, or a non-beam element, goes through
        /// FlushElementStresses instead. Returns false with a warning when a needed strength is
        /// NaN. nbStresses must be at least 7.
        /// </summary>
        public override bool CalculateJointStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            maxRatio = 0;
            maxElem = null;

            // Passed unchanged to CalculateWeldStresses and CalculateBoltForces.
            bool failure = loadset > 0 || lc.IsSigned;

            StaticCase refCase;
            if (lc.RefCase != null)
                refCase = (StaticCase)lc.RefCase;
            else
                refCase = lc as StaticCase;

            // lcForces holds the six forces of the current end so the helpers get a fixed-size
            // array.
            double[] forces = new double[model.Elements.Count * 12];
            double[] lcForces = new double[6];

            solution.GetForces(lc.Number, loadset, ref forces);

            string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string diameterUnit = model.OutUnits.GetUnitLabel(UNIT.Diameter, 9);
            string forceUnit = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
            string areaUnit = model.OutUnits.GetUnitLabel(UNIT.Area, 9);
            WriteHeaders(lc, loadset, AnnotationInterpreter.HiddenString(6248));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6252));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6256));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6260));
            Output.AddTitle(string.Concat(new string[]
            {
                AnnotationInterpreter.HiddenString(4620), stressUnit,
                AnnotationInterpreter.HiddenString(6264), forceUnit,
                AnnotationInterpreter.HiddenString(424), areaUnit,
                diameterUnit, stressUnit
            }));
            Output.AddTitle();
            Output.WriteTitles();

            Beam beam = null;
            Material material = null;
            double T = 0, Fy = 0, Fu = 0;
            double Fw = 0, Ft = 0;

            // These factors differ from the member check: level 'D' uses 1.7 here, and level 'T'
            // falls to 1.
            double factor;
            if (lc.Level == 'B')
                factor = 1.33;
            else if (lc.Level == 'C')
                factor = 1.5;
            else if (lc.Level == 'D')
                factor = 1.7;
            else
                factor = 1;

            // Same layout as CalculateStresses: two rows per element, twelve forces per element.
            int firstStress = firstElem * nbStresses * 2;
            int firstForce = firstElem * 12;

            for (int ielem = firstElem; ielem <= lastElem; ielem++)
            {
                Element elem = model.Elements[ielem];
                Beam otherBeam = elem as Beam;
                // otherBeam is the element itself cast to Beam; its own Joint1 and Joint2 are
                // checked below.
                if (otherBeam == null)
                {
                    FlushElementStresses(elem, 0, stresses, nbStresses, ref firstStress, ref firstForce);
                    FlushElementStresses(elem, 1, stresses, nbStresses, ref firstStress, ref firstForce);
                    continue;
                }

                // Material and temperature are taken from the parent beam and reused while
                // consecutive elements share it.
                Beam otherSideBeam = (Beam)model.FindSupElement(elem);
                if (otherSideBeam != beam)
                {
                    beam = otherSideBeam;
                    var op = beam.RoomTemperature;
                    double roomTemp = op.HasValue ? op.GetValueOrDefault() : model.DefaultRoomTemperature;
                    var opRC = refCase != null ? refCase.GetOperatingCondition(beam) : null;
                    double opTemp = opRC != null ? opRC.Temperature : roomTemp;

                    // Fw and Ft are recomputed only when material or temperature changes. A NaN Fy
                    // or Fu is not caught here but at the first welded joint.
                    if (beam.Material != material || opTemp != T)
                    {
                        material = beam.Material;
                        T = opTemp;
                        Fy = material.GetProperty(AnnotationInterpreter.HiddenString(2768), T, 0);
                        Fu = material.GetProperty(AnnotationInterpreter.HiddenString(2344), T, 0);

                        double weldAllowable;
                        // A step table on Fu in Pa. Example: Fu 450e6 gives 1.44e8, and level 'C'
                        // then makes Fw = 2.16e8.
                        if (Fu <= 4.1e+08)
                            weldAllowable = 1.23e+08;
                        else if (Fu <= 4.8e+08)
                            weldAllowable = 1.44e+08;
                        else if (Fu <= 5.5e+08)
                            weldAllowable = 1.65e+08;
                        else if (Fu <= 6.2e+08)
                            weldAllowable = 1.86e+08;
                        else if (Fu <= 6.9e+08)
                            weldAllowable = 2.07e+08;
                        else
                            weldAllowable = 2.49e+08;
                        Fw = weldAllowable * factor;
                        Ft = 0.4 * Fy * factor;
                    }
                }

                for (int end = 0; end < 2; end++)
                {
                    // Joint1 belongs to end 0 and Joint2 to end 1. A null joint skips the row
                    // without advancing firstForce here.
                    Joint otherEnd = end == 0 ? otherBeam.Joint1 : otherBeam.Joint2;
                    if (otherEnd == null)
                    {
                        FlushElementStresses(elem, end, stresses, nbStresses, ref firstStress, ref firstForce);
                        continue;
                    }

                    WriteElementDescription(elem, end);
                    // The node pair with a marker on the side of the current end; used only in
                    // warning texts.
                    string otherSideName = (end == 0 ?
                        AnnotationInterpreter.HiddenString(2444) + otherBeam.Node1.Name + AnnotationInterpreter.HiddenString(16) + otherBeam.Node2.Name :
                        otherBeam.Node1.Name + AnnotationInterpreter.HiddenString(16) + otherBeam.Node2.Name + AnnotationInterpreter.HiddenString(2444));

                    // The forces for this end are copied before firstForce moves on.
                    for (int i = 0; i < 6; i++)
                        lcForces[i] = forces[firstForce + i];
                    firstForce += 6;

                    double ratio = 0;
                    double weldRatio = 0;
                    double baseRatio = 0;
                    double tensionRatio = 0;
                    double shearRatio = 0;
                    double combinedRatio = 0;
                    double bearingRatio = 0;

                    // Joints that are neither welded nor bolted get the element description and a
                    // ratio of 0.
                    WeldedJoint wjOther = otherEnd as WeldedJoint;
                    if (wjOther != null)
                    {
                        // Fails the whole call, not just this joint.
                        if (double.IsNaN(Fy) || double.IsNaN(Fu))
                        {
                            Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6268), otherSideName, lc.Number));
                            return false;
                        }

                        double weldStress1 = 0;
                        double weldStress2 = 0;
                        double baseStress1 = 0;
                        double baseStress2 = 0;
                        double weld1A, weld1B, weld1C, weld1D, weld2A, weld2B, weld2C, weld2D;
                        // If the helper returns false, every stress and ratio stays 0 and the row
                        // still prints. The weld stress is sqrt(2A² + B²) and the base stress
                        // sqrt(B²/2 + D²) for each weld.
                        if (CalculateWeldStresses(wjOther, otherBeam, end, failure, lcForces, out weld1A, out weld1B, out weld1C, out weld1D, out weld2A, out weld2B, out weld2C, out weld2D))
                        {
                            weldStress1 = Math.Sqrt(Math.Pow(weld1A, 2) * 2 + Math.Pow(weld1B, 2));
                            weldStress2 = Math.Sqrt(Math.Pow(weld2A, 2) * 2 + Math.Pow(weld2B, 2));
                            baseStress1 = Math.Sqrt(weld1B * weld1B / 2 + weld1D * weld1D);
                            baseStress2 = Math.Sqrt(weld2B * weld2B / 2 + weld2D * weld2D);
                            weldRatio = Math.Max(weldStress1, weldStress2) / Fw;
                            ratio = weldRatio;
                            baseRatio = Math.Max(baseStress1, baseStress2) / Ft;
                            if (baseRatio > ratio)
                                ratio = baseRatio;
                        }

                        Output.AddCell(Math.Max(weldStress1, weldStress2), UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(Math.Max(baseStress1, baseStress2), UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(Fw, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(Ft, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(67);
                    }
                    else
                    {
                        // Bolt allowables depend on the bolt material at the same temperature T as
                        // the beam.
                        BoltedJoint bjOther = otherEnd as BoltedJoint;
                        if (bjOther != null)
                        {
                            double boltDiameter = 0;
                            double area = 0;
                            double Fbt = 0;
                            double Fbv = 0;
                            double Fp = 0;
                            double tension, shear, edge;
                            if (CalculateBoltForces(bjOther, otherBeam, end, failure, lcForces, out tension, out shear, out edge))
                            {
                                boltDiameter = bjOther.Bolt.Diameter;
                                area = bjOther.Bolt.ResistantArea;
                                // With no ResistantArea, the area comes from diameter and pitch.
                                // Example: diameter 0.02 and pitch 0.0025 give 0.017656 and an
                                // area of about 2.45e-4 in the same length units.
                                if (area == 0)
                                {
                                    double stressDiameter = bjOther.Bolt.Diameter - 0.9374 * bjOther.Bolt.Pitch;
                                    area = Math.PI * Math.Pow(stressDiameter, 2) / 4;
                                }

                                double boltFu = bjOther.Bolt.Material.GetProperty(AnnotationInterpreter.HiddenString(2344), T, 0);
                                double boltFy = bjOther.Bolt.Material.GetProperty(AnnotationInterpreter.HiddenString(2768), T, 0);
                                // Checked after the area, but before any allowable is used.
                                if (double.IsNaN(boltFu) || double.IsNaN(boltFy))
                                {
                                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6272), otherSideName, lc.Number));
                                    return false;
                                }

                                // Example, non-austenitic at level 'B' with boltFu 800e6: Fbt =
                                // 400e6 * 1.15 = 460e6, Fbv ≈ 165.3e6 * 1.15 ≈ 190.1e6. Level 'D'
                                // ignores material type and level multipliers.
                                if (lc.Level == 'D')
                                {
                                    Fbt = Math.Min(0.7 * boltFu, boltFy);
                                    Fbv = Math.Min(0.42 * boltFu, 0.6 * boltFy);
                                }
                                else
                                {
                                    if (bjOther.Bolt.Material.Type == MaterialType.AusteniticSteel)
                                    {
                                        Fbt = boltFu / 3.33;
                                        Fbv = 0.62 * boltFu / 5;
                                    }
                                    else
                                    {
                                        Fbt = 0.5 * boltFu;
                                        Fbv = 0.62 * boltFu / 3;
                                    }

                                    if (lc.Level == 'C')
                                    {
                                        Fbt *= 1.25;
                                        Fbv *= 1.25;
                                    }
                                    else if (lc.Level == 'B')
                                    {
                                        Fbt *= 1.15;
                                        Fbv *= 1.15;
                                    }
                                }

                                // Both ratios are force divided by area, then by the allowable.
                                tensionRatio = tension / area / Fbt;
                                ratio = tensionRatio;
                                shearRatio = shear / area / Fbv;
                                if (shearRatio > ratio)
                                    ratio = shearRatio;
                                // The combined ratio is a sum of squares. Ratios 0.6 and 0.6 give
                                // 0.72, which then governs over either alone.
                                combinedRatio = Math.Pow(tensionRatio, 2) + Math.Pow(shearRatio, 2);
                                if (combinedRatio > ratio)
                                    ratio = combinedRatio;

                                // Without a plate material, the beam's Fu at the same temperature
                                // is used.
                                double plateFu = bjOther.PlateMaterial != null ? bjOther.PlateMaterial.GetProperty(AnnotationInterpreter.HiddenString(2344), T, 0) : Fu;
                                if (double.IsNaN(plateFu))
                                {
                                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(6276), otherSideName, lc.Number));
                                    return false;
                                }

                                // Bearing allowable grows with edge distance up to 1.5 plateFu.
                                // Example: edge 1.5 diameters gives 0.75 plateFu, and 3 diameters
                                // reaches the cap.
                                Fp = Math.Min(edge * plateFu / boltDiameter / 2, 1.5 * plateFu);
                                bearingRatio = shear / (boltDiameter * bjOther.tp * Fp);
                                if (bearingRatio > ratio)
                                    ratio = bearingRatio;
                            }

                            // These cells follow the joint-table titles; the numeric arguments to
                            // AddCell are passed as they stand.
                            Output.AddCell(38);
                            Output.AddCell(tension, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell(shear, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell(area, UNIT.Area, AnnotationInterpreter.HiddenString(456));
                            Output.AddCell(edge, UNIT.Diameter, AnnotationInterpreter.HiddenString(456));
                            Output.AddCell(Fbt, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(Fbv, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(Fp, UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(2);
                        }
                    }

                    Output.AddCell(ratio, AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();

                    // As in the member check, >= lets a later equal ratio take maxElem.
                    if (ratio >= maxRatio)
                    {
                        maxRatio = ratio;
                        maxElem = elem;
                    }

                    // Index order matches GetJointStressIDList. Only the ratios for the joint type
                    // found are nonzero.
                    stresses[firstStress] = ratio;
                    stresses[firstStress + 1] = weldRatio;
                    stresses[firstStress + 2] = baseRatio;
                    stresses[firstStress + 3] = tensionRatio;
                    stresses[firstStress + 4] = shearRatio;
                    stresses[firstStress + 5] = combinedRatio;
                    stresses[firstStress + 6] = bearingRatio;
                    firstStress += nbStresses;
                }
            }

            return true;
        }

        /// <summary>
        /// Scales one material property by level, limited at 'C' and 'D' by the other. Example: S
        /// 138e6 and Su 485e6 at 'C' give min(310.5e6, 339.5e6) = 310.5e6.
        /// </summary>
        protected override double GetPlateAllowable(Material material, double temperature, char level)
        {
            double S = material.GetProperty(AnnotationInterpreter.HiddenString(2220), temperature, 0);
            double Su = material.GetProperty(AnnotationInterpreter.HiddenString(2344), temperature, 0);
            // Either property missing makes the result NaN, so callers must test for it.
            if (double.IsNaN(S) || double.IsNaN(Su))
                return double.NaN;

            // The 'B' multiplier 1.995 equals 1.33 times the default 1.5.
            switch (level)
            {
                case 'B':
                    return 1.995 * S;
                case 'C':
                    return Math.Min(2.25 * S, 0.7 * Su);
                case 'D':
                    return Math.Min(3.6 * S, 1.05 * Su);
                default:
                    return 1.5 * S;
            }
        }
    }
}
