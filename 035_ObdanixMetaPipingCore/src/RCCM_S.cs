/*
 * Checks beam members and their end joints for one load case: forces from the solution are turned
 * into stresses, compared with allowables derived from material yield and ultimate strength at the
 * beam's temperature, and the resulting utilisation ratios are written as report rows and into a
 * flat results array. For equation '2', the ID and unit list methods describe column by column
 * what CalculateStresses and CalculateJointStresses store, so both sides must keep the same order
 * and count. Both calculate methods walk elements firstElem to lastElem and treat each element as
 * two ends. They advance two cursors in step: irs into the results array and irf into a force
 * array of 12 values per element. Per-beam values are rebuilt only when the parent beam changes,
 * and material values only when the material or its temperature changes. ComputeAllowables and
 * GetLateralBucklingAllowable supply bending allowables, and GetPlateAllowable gives a
 * level-dependent plate allowable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;         //Vector3d
using System.Runtime.CompilerServices;
                           
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Supplies column definitions and the checking arithmetic for one structure code; it declares
    /// no fields and works through inherited members such as model, solution, Output, Warnings,
    /// firstElem, lastElem, WriteHeaders, WriteElementDescription and FlushElementStresses.
    /// </summary>
    public class RCCM_S:StructureCode
    {
        /// <summary>
        /// Get the list of equation IDs
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetEquationIDList()
        {
            // Two equation IDs are returned; the list methods below select by the characters '1'
            // and '2'.
            return new List<string> { Wrappers.AnnotationInterpreter.HiddenString(4524)
                             , Wrappers.AnnotationInterpreter.HiddenString(6100)
                             }; 
        }

        /// <summary>
        /// Get the list of stress IDs
        /// </summary>
        /// <param name="equation"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetStressIDList(char equation)
        {
            // Equation '1' produces no member columns. Equation '2' has 16, in the order
            // CalculateStresses fills its forces array: eight ratios (overall, axial, shear, two
            // bending, three interactions) followed by eight stress and allowable pairs.
            switch (equation)
            {
                case '1': return new List<string> { };
                case '2':
                    return new List<string>{Wrappers.AnnotationInterpreter.HiddenString(4720)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6104)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6108)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6112)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6116)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6120)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6124)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6128)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6132)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6136)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6140)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6144)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6148)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6152)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6156)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6160)
                                            };


                // An unrecognised equation character gives null rather than an empty list, so
                // callers must tell the two apart.
                default: return null;
            }
        }

        /// <summary>
        /// Get the list of stress units
        /// </summary>
        /// <param name="equation"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<UNIT> GetStressUnitList(char equation)
        {
            // Runs parallel to GetStressIDList: entry i is the unit of column i, so the eight
            // dimensionless ratios come first and the eight stresses last, and both lists must
            // stay the same length.
            switch (equation)
            {
                case '1': return new List<UNIT> { };
                case '2':
                    return new List<UNIT>{UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                          ,UNIT.RStress
                                         };
                                         

                default: return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            // These start at zero and null, so a range with no beam ends reports ratio 0 and no
            // element.
            maxRatio = 0;
            maxElem = null;
            // Operating conditions come from the reference case when there is one, otherwise from
            // the case itself if it is a static case; when neither applies, staticCase is null and
            // every beam is checked at room temperature.
            StaticCase staticCase = (lc.RefCase ?? lc as StaticCase);
            double[] forces = new double[nbStresses];
            // Forces for the whole model hold 12 values per element: six at the first end (offsets
            // 0-5) and six at the second (6-11). In this method offsets 0 and 1 are used as shear
            // forces, 2 as axial force, 3 and 4 as bending moments and 5 as torsion.
            double[] forceArray = new double[model.Elements.Count * 12];
            solution.GetForces(lc.Number, loadset, ref forceArray);
            string sUnitF = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string sUnitD = model.OutUnits.GetUnitLabel(UNIT.Length, 9);
            // The header and every column title are written before any row, and WriteTitles closes
            // the title block; after that, each element end adds one row through WriteCells.
            WriteHeaders(lc, loadset, Wrappers.AnnotationInterpreter.HiddenString(6164));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6492));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6496));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6176));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6180));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6184));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6188));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6192));
            Output.AddTitle();
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6196));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6200));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(4620) + sUnitF
                + Wrappers.AnnotationInterpreter.HiddenString(6204) + sUnitD);
            Output.AddTitle();
            Output.WriteTitles();

            // These describe the current parent beam and survive across iterations: they are
            // rebuilt only when the parent changes, so sub-elements of one beam share buckling
            // lengths, moment ratios, cb and the compression allowable.
            double Lx = 0, Ly = 0, Lz = 0;
            // material and materialTemp remember the last property lookup; yield, ultimate,
            // modulus, the level factor and the shear and tension allowables are refreshed only
            // when the material object or its temperature differs from the previous one.
            double materialTemp = 0;
            double yieldStress = 0, ultimateStress = 0, elasticModulus = 0;
            double levelFactor = 1;
            double allowShear = 0, allowTension = 0, allowCompression = 0;
            double eulerStressY = 0, eulerStressX = 0;
            double cb = 0, momentRatio1 = 0, momentRatio2 = 0;
            Material material = null;
            BeamSection section = null;
            Beam beam = null;
            // irs indexes the results array, which holds two ends of nbStresses values per
            // element, and irf indexes the force array at 12 per element; both start at firstElem,
            // so this call fills only its own slice.
            int irs = firstElem * nbStresses * 2;
            int irf = firstElem * 12;

            // Elements are visited in index order with lastElem inclusive, and every element
            // accounts for two ends.
            for (int ei = firstElem; ei <= lastElem; ei++)
            {
                Element elem = model.Elements[ei];
                // A non-beam element still owns two result slots. FlushElementStresses gets both
                // cursors by reference for end 0 and then end 1 before the loop moves on.
                if (!(elem is Beam))
                {
                    FlushElementStresses(elem, 0, stresses, nbStresses, ref irs, ref irf);
                    FlushElementStresses(elem, 1, stresses, nbStresses, ref irs, ref irf);
                    continue;
                }

                // The parent beam from FindSupElement provides geometry, material and joints. Its
                // values are rebuilt only when it differs from the previous element's parent.
                Beam parent = (Beam)model.FindSupElement(elem);
                if (parent != beam)
                {
                    beam = parent;
                    Vector3D vect = beam.DL;
                    double length = vect.Length;
                    // A zero buckling factor counts as 1, so the effective length defaults to the
                    // full beam length; for example, length 4 with BucklingY 0.7 gives Ly 2.8.
                    Lx = length * (beam.BucklingX != 0 ? beam.BucklingX : 1);
                    Ly = length * (beam.BucklingY != 0 ? beam.BucklingY : 1);
                    Lz = length * (beam.BucklingZ != 0 ? beam.BucklingZ : 1);

                    // The model default applies when the beam has no room temperature, and room
                    // temperature is used only when no operating condition is found.
                    double roomTemp = beam.RoomTemperature ?? model.DefaultRoomTemperature;
                    OperatingCondition operatingCondition;
                    if (staticCase == null)
                    {
                        operatingCondition = null;
                    }
                    else
                    {
                        operatingCondition = staticCase.GetOperatingCondition(beam);
                    }
                    double beamTemp = operatingCondition != null ? operatingCondition.Temperature : roomTemp;

                    // The moments come from the start of the first sub-element and the end of the
                    // last one, which are the parent beam's two ends. Offset 4 at the start and
                    // offset 10 (4 + 6) at the end are the same component, and likewise 3 and 9.
                    // At least one sub-element is assumed.
                    List<Element> subElements = model.FindSubElements(beam);
                    int firstIndex = subElements[0].Index;
                    double startMoment1 = forceArray[firstIndex * 12 + 4];
                    double startMoment2 = forceArray[firstIndex * 12 + 3];
                    int lastIndex = subElements[subElements.Count - 1].Index;
                    double endMoment1 = forceArray[lastIndex * 12 + 10];
                    double endMoment2 = forceArray[lastIndex * 12 + 9];

                    // Each ratio divides the smaller-magnitude end moment by the larger one and
                    // keeps the sign, so it lies in [-1, 1]. For example, start 100 and end -50
                    // give -0.5, while two zero moments give 0 and no division is made.
                    if (Math.Abs(startMoment1) > Math.Abs(endMoment1))
                        momentRatio1 = endMoment1 / startMoment1;
                    else if (endMoment1 != 0)
                        momentRatio1 = startMoment1 / endMoment1;
                    else
                        momentRatio1 = 0;

                    if (Math.Abs(startMoment2) > Math.Abs(endMoment2))
                        momentRatio2 = endMoment2 / startMoment2;
                    else if (endMoment2 != 0)
                        momentRatio2 = startMoment2 / endMoment2;
                    else
                        momentRatio2 = 0;

                    // cb stays 1 for the None and both cantilever models. Otherwise cb = min(1.75
                    // + 1.05r + 0.3r², 2.3) with r = momentRatio1: r = -0.5 gives 1.75 - 0.525 +
                    // 0.075 = 1.3, and r = 1 gives 3.1, which is capped at 2.3.
                    cb = 1;
                    if (beam.LTBmodel != LTBModel.None && beam.LTBmodel != LTBModel.CantileverNodal
                        && beam.LTBmodel != LTBModel.CantileverUniform)
                    {
                        cb = Math.Min(1.75 + 1.05 * momentRatio1 + 0.3 * Math.Pow(momentRatio1, 2), 2.3);
                        // If the start moment of any sub-element after the first reaches the
                        // larger end moment, the moment inside the span is at least as large as at
                        // the ends, and cb falls back to 1.
                        if (subElements.Count > 1)
                        {
                            double maxEndMoment = Math.Max(Math.Abs(startMoment1), Math.Abs(endMoment1));
                            for (int k = 1; k < subElements.Count; k++)
                            {
                                if (Math.Abs(forceArray[subElements[k].Index * 12 + 4]) >= maxEndMoment)
                                {
                                    cb = 1;
                                    break;
                                }
                            }
                        }
                    }

                    section = beam.Section;
                    // The cache is compared by material reference and by exact temperature, so two
                    // beams with the same material at different temperatures each trigger a
                    // lookup.
                    if (material != beam.Material || materialTemp != beamTemp)
                    {
                        material = beam.Material;
                        materialTemp = beamTemp;
                        yieldStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2768), materialTemp, 0);
                        ultimateStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2344), materialTemp, 0);
                        elasticModulus = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(1284), materialTemp, 0);
                        // Missing yield or ultimate data (NaN) ends the whole calculation: a
                        // warning naming the material and load case is added and false is
                        // returned, leaving any later elements without results.
                        if (Double.IsNaN(yieldStress) || Double.IsNaN(ultimateStress))
                        {
                            Warnings.Add(String.Format(Wrappers.AnnotationInterpreter.HiddenString(6208),
                                material.Name, material.Description, lc.Number));
                            return false;
                        }

                        // Level 'C' uses a fixed factor just above 1.33, level 'D' uses the
                        // ultimate-to-yield ratio, and any other level uses 1. For 'D' with yield
                        // 250 and ultimate 400, 400 ≥ 300 gives min(1.66, 1.167 × 1.6 ≈ 1.867) =
                        // 1.66, while ultimate 280 falls below 300 and gives 1.4.
                        if (lc.Level == 'C')
                        {
                            levelFactor = 1.3333333730697632;
                        }
                        else if (lc.Level == 'D')
                        {
                            levelFactor = ultimateStress >= 1.2 * yieldStress
                                ? Math.Min(1.66, 1.167 * ultimateStress / yieldStress)
                                : 1.4;
                        }
                        else
                        {
                            levelFactor = 1;
                        }
                        // Example with yield 250, ultimate 400 and factor 1: shear = min(100, 132)
                        // = 100 and tension = min(150, 200) = 150.
                        allowShear = Math.Min(0.4 * yieldStress, 0.33 * ultimateStress) * levelFactor;
                        allowTension = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress) * levelFactor;
                    }

                    // This is the slenderness at which the compression allowable switches from the
                    // formula below to the Euler values. With E = 2e11 and yield 2.5e8, 2E/Fy =
                    // 1600, whose square root is 40, and π × 40 ≈ 125.7.
                    double columnSlenderness = Math.PI * Math.Sqrt(2 * elasticModulus / yieldStress);
                    // Slenderness about each axis is effective length divided by the radius of
                    // gyration sqrt(I/A), pairing Ly with Iy and Lx with Ix; the larger of the two
                    // governs the compression allowable.
                    double slendernessY = Ly / Math.Sqrt(section.Iy / section.A);
                    double slendernessX = Lx / Math.Sqrt(section.Ix / section.A);
                    double maxSlenderness = Math.Max(slendernessY, slendernessX);
                    // The Euler stresses 12π²E/(23λ²) already include levelFactor, so the else
                    // branch uses them unchanged, while the first branch applies levelFactor only
                    // after the 0.5 × ultimate cap.
                    eulerStressY = 12 * Math.Pow(Math.PI / slendernessY, 2) * elasticModulus / 23 * levelFactor;
                    eulerStressX = 12 * Math.Pow(Math.PI / slendernessX, 2) * elasticModulus / 23 * levelFactor;
                    // Example rel = 0.5: the numerator is 0.875·Fy and the denominator is about
                    // 1.667 + 0.1875 - 0.0156 ≈ 1.839, giving about 0.476·Fy before the cap and
                    // the level factor.
                    if (maxSlenderness < columnSlenderness)
                    {
                        double rel = maxSlenderness / columnSlenderness;
                        allowCompression = (1 - Math.Pow(rel, 2) / 2) * yieldStress
                            / (1.6666666269302368 + 3 * rel / 8 - Math.Pow(rel, 3) / 8);
                        allowCompression = Math.Min(allowCompression, 0.5 * ultimateStress) * levelFactor;
                    }
                    else
                    {
                        allowCompression = Math.Min(eulerStressY, eulerStressX);
                    }

                    // Above slenderness 120, and only when both joints exist with zero Krx and Kry
                    // at each, the allowable is divided by 1.6 - λ/200; λ = 150 gives a divisor of
                    // 0.85.
                    if (maxSlenderness > 120 && beam.Joint1 != null && beam.Joint2 != null
                        && beam.Joint1.Krx == 0 && beam.Joint1.Kry == 0
                        && beam.Joint2.Krx == 0 && beam.Joint2.Kry == 0)
                    {
                        allowCompression /= 1.6 - maxSlenderness / 200;
                    }
                }

                // Each end gets one report row and one block of nbStresses results; irf points at
                // this end's six force components and moves on by 6 once the end is done.
                for (int end = 0; end < 2; end++)
                {
                    // The axial force is negated at the second end so both ends share one sign
                    // convention; from here on, a negative axialStress is treated as compression.
                    double axialForce = end == 0 ? forceArray[irf + 2] : -forceArray[irf + 2];
                    double axialStress = axialForce / section.A;
                    // Magnitudes are taken for shear, torsion and bending, so only the axial
                    // stress keeps its sign. The combined shear is sqrt((torsion + larger shear)²
                    // + smaller shear²): torsion 10 with shears 30 and 40 gives sqrt(50² + 30²) ≈
                    // 58.3.
                    double shearStress1 = Math.Abs(forceArray[irf]) / section.Wx;
                    double shearStress2 = Math.Abs(forceArray[irf + 1]) / section.Wy;
                    double torsionStress = Math.Abs(forceArray[irf + 5]) / section.WT;
                    double bendingStressX = Math.Abs(forceArray[irf + 3]) / section.WElx;
                    double bendingStressY = Math.Abs(forceArray[irf + 4]) / section.WEly;
                    double shearStress = Math.Sqrt(Math.Pow(torsionStress + Math.Max(shearStress1, shearStress2), 2)
                        + Math.Pow(Math.Min(shearStress1, shearStress2), 2));

                    double allowBendingY, allowBendingX, lengthLimit;
                    bool compact, slenderOk;
                    char status;
                    // The bending allowables depend on this end's axial stress, so they are
                    // computed per end rather than per beam, and they come back already multiplied
                    // by levelFactor.
                    ComputeAllowables(section, Lz, axialStress, momentRatio1, yieldStress, ultimateStress, levelFactor, cb,
                        out allowBendingY, out allowBendingX, out compact, out slenderOk, out lengthLimit, out status);

                    // Compression is measured against allowCompression; tension and zero axial
                    // stress are measured against allowTension.
                    double axialRatio = axialStress < 0
                        ? Math.Abs(axialStress) / allowCompression
                        : axialStress / allowTension;
                    // ratio ends up as the largest of the individual ratios and whichever
                    // interaction terms apply below.
                    double ratio = axialRatio;
                    double shearRatio = shearStress / allowShear;
                    if (shearRatio > ratio)
                        ratio = shearRatio;
                    double bendingRatioX = bendingStressX / allowBendingX;
                    if (bendingRatioX > ratio)
                        ratio = bendingRatioX;
                    double bendingRatioY = bendingStressY / allowBendingY;
                    if (bendingRatioY > ratio)
                        ratio = bendingRatioY;

                    double interaction1 = 0, interaction2 = 0, interaction3 = 0;
                    // Compression with an axial ratio above 0.15 uses interaction1 and
                    // interaction2, lighter compression uses interaction3, and tension or zero
                    // uses interaction2 as a plain sum; terms not computed stay 0 in the output.
                    if (axialStress < 0)
                    {
                        if (axialRatio > 0.15)
                        {
                            // cm is 0.85 by default. The Moments model uses max(0.6 - 0.4r, 0.4)
                            // per axis, so r = -0.5 gives 0.8 and r = 1 gives 0.4. Both hinged
                            // models use 1.
                            double cmY = 0.85, cmX = 0.85;
                            if (beam.LTBmodel == LTBModel.Moments)
                            {
                                cmY = Math.Max(0.6 - 0.4 * momentRatio1, 0.4);
                                cmX = Math.Max(0.6 - 0.4 * momentRatio2, 0.4);
                            }
                            else if (beam.LTBmodel == LTBModel.BothHingedNodal || beam.LTBmodel == LTBModel.BothHingedUniform)
                            {
                                cmY = 1;
                                cmX = 1;
                            }
                            // Each bending term is amplified by 1/(1 - |fa|/Fe), using the Euler
                            // stress of the same axis; for example, fa/Fe = 0.2 gives an amplifier
                            // of 1.25.
                            interaction1 = axialRatio
                                + cmY * bendingStressY / (1 - Math.Abs(axialStress) / eulerStressY) / allowBendingY
                                + cmX * bendingStressX / (1 - Math.Abs(axialStress) / eulerStressX) / allowBendingX;
                            // In compression, this interaction measures the axial stress against
                            // the tension allowable rather than the compression one.
                            interaction2 = Math.Abs(axialStress) / allowTension + bendingRatioX + bendingRatioY;
                            if (interaction1 > ratio)
                                ratio = interaction1;
                            if (interaction2 > ratio)
                                ratio = interaction2;
                        }
                        else
                        {
                            interaction3 = axialRatio + bendingRatioX + bendingRatioY;
                            if (interaction3 > ratio)
                                ratio = interaction3;
                        }
                    }
                    else
                    {
                        interaction2 = axialRatio + bendingRatioX + bendingRatioY;
                        if (interaction2 > ratio)
                            ratio = interaction2;
                    }

                    // This order defines the equation '2' columns from GetStressIDList and
                    // GetStressUnitList. forces has nbStresses entries, so nbStresses must be at
                    // least 16 for these writes to fit.
                    forces[0] = ratio;
                    forces[1] = axialRatio;
                    forces[2] = shearRatio;
                    forces[3] = bendingRatioX;
                    forces[4] = bendingRatioY;
                    forces[5] = interaction1;
                    forces[6] = interaction2;
                    forces[7] = interaction3;
                    forces[8] = axialStress;
                    // The allowable stored next to the axial stress follows its sign.
                    forces[9] = axialStress < 0 ? allowCompression : allowTension;
                    forces[10] = shearStress;
                    forces[11] = allowShear;
                    forces[12] = bendingStressX;
                    forces[13] = allowBendingX;
                    forces[14] = bendingStressY;
                    forces[15] = allowBendingY;
                    // Only nbStresses values go into this end's slot, and then irs moves to the
                    // next end.
                    Array.Copy(forces, 0, stresses, irs, nbStresses);
                    irs += nbStresses;
                    irf += 6;

                    // Cells must follow the titles written above: stresses, allowables, the
                    // compact and slender flags, the status code, the length limit and then the
                    // ratios.
                    WriteElementDescription(elem, end);
                    Output.AddCell(axialStress, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(shearStress, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(bendingStressX, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(bendingStressY, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(allowTension, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(allowCompression, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(allowShear, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(allowBendingX, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(allowBendingY, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(compact ? Wrappers.AnnotationInterpreter.HiddenString(6216) : Wrappers.AnnotationInterpreter.HiddenString(6212));
                    Output.AddCell(slenderOk ? Wrappers.AnnotationInterpreter.HiddenString(6216) : Wrappers.AnnotationInterpreter.HiddenString(6212));
                    Output.AddCell(Wrappers.AnnotationInterpreter.HiddenString(6220) + status.ToString());
                    // A zero lengthLimit means ComputeAllowables gave no applicable limit, so no
                    // length value is written in that column.
                    if (lengthLimit > 0)
                    {
                        Output.AddCell(lengthLimit, UNIT.Length, Wrappers.AnnotationInterpreter.HiddenString(408));
                    }
                    else
                    {
                        Output.AddCell(9);
                    }
                    Output.AddCell((object)axialRatio, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)shearRatio, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)bendingRatioX, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)bendingRatioY, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)interaction1, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)interaction2, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)interaction3, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.AddCell((object)ratio, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();

                    // Using >= lets a later end with an equal ratio replace an earlier one, so
                    // ties report the last such element.
                    if (forces[0] >= maxRatio)
                    {
                        maxRatio = forces[0];
                        maxElem = elem;
                    }
                }
            }
            // True means every element in the range was processed without a missing-property stop.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeAllowables(BeamSection section, double length, double axialStress, double momentRatio, double yieldStress, double ultimateStress, double factor, double cb,
            out double allowBendingY, out double allowBendingX, out bool compact, out bool slenderOk, out double lengthLimit, out char status)
        {
            // Dimensions are multiplied by 1000 and stresses by 1e-6, so the empirical constants
            // below work in those scaled units. The results are scaled back at the end, so callers
            // see the model's own units.
            double H = section.H * 1000;
            double B = section.B * 1000;
            double tw = section.Tw * 1000;
            double tf = section.Tf * 1000;
            length = length * 1000;
            axialStress = axialStress * 1e-06;
            yieldStress = yieldStress * 1e-06;
            ultimateStress = ultimateStress * 1e-06;

            bool webCompact;
            // For small axial stress the web limit shrinks with the axial ratio; otherwise it is
            // fixed. With Fy 250 (scaled), √Fy ≈ 15.81, so zero axial stress allows H/tw up to
            // about 106.3, and the fixed branch allows about 42.7.
            if (Math.Abs(axialStress) / yieldStress <= 0.16)
                webCompact = H / tw <= 1680 * (1 - 3.74 * Math.Abs(axialStress) / yieldStress) / Math.Sqrt(yieldStress);
            else
                webCompact = H / tw <= 675 / Math.Sqrt(yieldStress);

            // Both flags start false, and only the branches that assign them can report true.
            compact = false;
            slenderOk = false;

            switch (section.Type)
            {
                case BeamSectionType.I:
                    // Example B 200, tf 10, H 400, Fy 250: 200 × 200 / 15.81 ≈ 2530 and 140000 ×
                    // 200 × 10 / 400 / 250 = 2800, so the limit is about 2530, reported as 2.53
                    // after the final division.
                    lengthLimit = Math.Min(200 * B / Math.Sqrt(yieldStress), 140000 * B * tf / H / yieldStress);
                    // The compact tier needs a compact web, a length within the limit and a flange
                    // ratio B/2/tf within 170/√Fy; in the example, 10 ≤ 10.75 passes.
                    if (webCompact && length <= lengthLimit && B / 2 / tf <= 170 / Math.Sqrt(yieldStress))
                    {
                        allowBendingY = Math.Min(0.66 * yieldStress, 0.55 * ultimateStress);
                        allowBendingX = Math.Min(0.75 * yieldStress, 0.63 * ultimateStress);
                        compact = true;
                        status = 'Y';
                    }
                    else if (webCompact && length <= lengthLimit && B / 2 / tf <= 250 / Math.Sqrt(yieldStress))
                    {
                        // Between the two flange limits the allowables fall linearly with the
                        // flange ratio. At B/2/tf·√Fy = 170 the factors are 0.79 - 0.1292 ≈ 0.661
                        // and 1.075 - 0.323 = 0.752, matching the compact 0.66 and 0.75.
                        allowBendingY = Math.Min(yieldStress * (0.79 - 0.00076 * B / 2 / tf * Math.Sqrt(yieldStress)), 0.55 * ultimateStress);
                        allowBendingX = Math.Min(yieldStress * (1.075 - 0.0019 * B / 2 / tf * Math.Sqrt(yieldStress)), 0.63 * ultimateStress);
                        status = 'Y';
                    }
                    else
                    {
                        // Outside both tiers the Y allowable is governed by lateral buckling and
                        // capped by 0.6 yield and 0.5 ultimate, and lengthLimit is cleared so no
                        // limit is reported.
                        allowBendingY = Math.Min(Math.Min(0.6 * yieldStress,
                            GetLateralBucklingAllowable(false, H, B, tf, tw, length, yieldStress, cb)), 0.5 * ultimateStress);
                        allowBendingX = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress);
                        lengthLimit = 0;
                        status = '-';
                    }
                    // The slender check is independent of the tier: the flange half-width and the
                    // clear web depth (H less both flanges) are measured against their own limits.
                    slenderOk = B / 2 / tf <= 250 / Math.Sqrt(yieldStress) && (H - 2 * tf) / tw <= 665 / Math.Sqrt(yieldStress);
                    break;
                case BeamSectionType.Channel:
                    // Channels always use the flange-based formula 83000·cb·tf·B/(L·H); cb 1, tf
                    // 10, B 100, L 3000 and H 200 give 83,000,000 / 600,000 ≈ 138.3 before the
                    // caps.
                    allowBendingY = Math.Min(Math.Min(0.6 * yieldStress, 83000 * cb * tf * B / length / H), 0.5 * ultimateStress);
                    allowBendingX = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress);
                    lengthLimit = 0;
                    status = '-';
                    slenderOk = B / tf <= 250 / Math.Sqrt(yieldStress) && (H - 2 * tf) / tw <= 665 / Math.Sqrt(yieldStress);
                    break;
                case BeamSectionType.Round:
                    // Round sections use the higher allowable about both axes, and compact simply
                    // copies the diameter-to-thickness check H/tf ≤ 22750/Fy.
                    allowBendingY = Math.Min(0.66 * yieldStress, 0.55 * ultimateStress);
                    allowBendingX = allowBendingY;
                    lengthLimit = 0;
                    status = '-';
                    slenderOk = H / tf <= 22750 / yieldStress;
                    compact = slenderOk;
                    break;
                case BeamSectionType.Rect:
                    // The limit is the larger of 8300·B/Fy and (13500 + 8300r)·B/Fy. For r ≥ 0 the
                    // second term wins; for r = -1 it drops to 5200·B/Fy, and the first term
                    // applies.
                    lengthLimit = 8300 * B / yieldStress;
                    lengthLimit = Math.Max(lengthLimit, (13500 + 8300 * momentRatio) * B / yieldStress);
                    if (webCompact && length <= lengthLimit && (B - 2 * tf) / tf <= 500 / Math.Sqrt(yieldStress))
                    {
                        allowBendingY = Math.Min(0.66 * yieldStress, 0.55 * ultimateStress);
                        allowBendingX = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress);
                        compact = true;
                        // A compact rectangular section gets status 'Y' only when H ≤ 6B and tf ≤
                        // 2tw; otherwise it gets '?'.
                        status = H <= 6 * B && tf <= 2 * tw ? 'Y' : '?';
                    }
                    else
                    {
                        allowBendingY = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress);
                        allowBendingX = allowBendingY;
                        lengthLimit = 0;
                        // A non-compact rectangular section gets '-' when H ≤ 6B and '?' when it
                        // is deeper than that.
                        status = H <= 6 * B ? '-' : '?';
                    }
                    slenderOk = (Math.Max(H, B) - 2 * tf) / tf <= 625 / Math.Sqrt(yieldStress);
                    break;
                case BeamSectionType.Tee:
                    // Tees use the lateral buckling allowable without the flange-based term, which
                    // GetLateralBucklingAllowable drops when isTee is true.
                    allowBendingY = Math.Min(Math.Min(0.6 * yieldStress,
                        GetLateralBucklingAllowable(true, H, B, tf, tw, length, yieldStress, cb)), 0.5 * ultimateStress);
                    allowBendingX = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress);
                    lengthLimit = 0;
                    status = '-';
                    slenderOk = B / 2 / tf <= 250 / Math.Sqrt(yieldStress) && H / tw <= 335 / Math.Sqrt(yieldStress);
                    break;
                default:
                    allowBendingY = Math.Min(0.6 * yieldStress, 0.5 * ultimateStress);
                    allowBendingX = allowBendingY;
                    // Other section types keep a length limit of 200·B/√Fy, and the status reports
                    // 'Y' or 'N' according to whether the length is within it.
                    lengthLimit = 200 * B / Math.Sqrt(yieldStress);
                    status = length <= lengthLimit ? 'Y' : 'N';
                    // Plates compare H/B; other types compare the largest outer dimension with the
                    // thinner of flange and web.
                    slenderOk = (section.Type == BeamSectionType.Plate ? H / B : Math.Max(H, B) / Math.Min(tf, tw))
                        <= 200 / Math.Sqrt(yieldStress);
                    break;
            }

            // The allowables return to the model's stress units and include the passed factor
            // (levelFactor from CalculateStresses); lengthLimit returns to length units, and a
            // zero stays zero.
            allowBendingY = allowBendingY * (factor * 1e+06);
            allowBendingX = allowBendingX * (factor * 1e+06);
            lengthLimit = lengthLimit / 1000;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetLateralBucklingAllowable(bool isTee, double H, double B, double tf, double tw, double length, double yieldStress, double cb)
        {
            // rT is the radius of gyration of one flange plus one sixth of the clear web, about
            // the web axis. With B 200, tf 10, tw 8 and H 400, the web part is 63.3, the area
            // 2506.7, and rT = sqrt((6,666,667 + 2,702) / 2506.7) ≈ 51.6.
            double webPart = (H - 2 * tf) / 6;
            double area = B * tf + webPart * tw;
            double rT = Math.Sqrt((tf * Math.Pow(B, 3) / 12 + webPart * Math.Pow(tw, 3) / 12) / area);
            double slenderness = length / rT;

            double bucklingAllowable;
            // With Fy 250 and cb 1 the band runs from sqrt(2800) ≈ 52.9 to sqrt(14000) ≈ 118.3. At
            // λ = 80 the allowable is (0.6667 - 250 × 6400 / 1.05e7) × 250 ≈ 128.6; at λ = 150 the
            // next branch gives 1,170,000 / 22,500 = 52. Below the band the value is 0, so the
            // buckling term has no effect.
            if (slenderness >= Math.Sqrt(700000 * cb / yieldStress) && slenderness <= Math.Sqrt(3.5e+06 * cb / yieldStress))
            {
                bucklingAllowable = (0.6666666865348816 - yieldStress * Math.Pow(slenderness, 2) / (1.05e+07 * cb)) * yieldStress;
            }
            else if (slenderness > Math.Sqrt(3.5e+06 * cb / yieldStress))
            {
                bucklingAllowable = 1.17e+06 * cb / Math.Pow(slenderness, 2);
            }
            else
            {
                bucklingAllowable = 0;
            }

            // The flange-based term is the same expression used for channels, and it is skipped
            // for tees.
            double flangeAllowable = isTee ? 0 : 83000 * cb * B * tf / length / H;
            // When neither term applies, 0.6·Fy is returned, which the caller's cap turns into the
            // plain 0.6·Fy allowable.
            if (Math.Max(bucklingAllowable, flangeAllowable) == 0)
            {
                return 0.6 * yieldStress;
            }

            return Math.Max(bucklingAllowable, flangeAllowable);
        }

        /// <summary>
        /// Get the list of stress IDs
        /// </summary>
        /// <param name="equation"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetJointStressIDList(char equation)
        {
            // Only equation '2' defines joint columns: seven entries, in the order
            // CalculateJointStresses writes them. Any other character, including '1', gives null.
            switch (equation)
            {
                case '2':
                    return new List<string>{Wrappers.AnnotationInterpreter.HiddenString(4720)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6224)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6500)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6232)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6236)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6240)
                                            , Wrappers.AnnotationInterpreter.HiddenString(6244)
                                            };
                                            
                default: return null;
            }
        }

        /// <summary>
        /// Get the list of stress units
        /// </summary>
        /// <param name="equation"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<UNIT> GetJointStressUnitList(char equation)
        {
            // Parallel to GetJointStressIDList: all seven joint results are dimensionless ratios.
            switch (equation)
            {
                case '2':
                    return new List<UNIT>{UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                          ,UNIT.Dimensionless
                                         };

                default: return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CalculateJointStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            maxRatio = 0;
            maxElem = null;
            // The signed flag is passed to the weld and bolt helpers; it is true for any positive
            // loadset or when the load case itself is signed.
            bool signed = loadset > 0 || lc.IsSigned;
            StaticCase staticCase = (lc.RefCase ?? lc as StaticCase);
            double[] forceArray = new double[model.Elements.Count * 12];
            // Holds the six force components of the current end, copied from forceArray before
            // each joint check.
            double[] forces = new double[6];
            solution.GetForces(lc.Number, loadset, ref forceArray);
            string sUnitF = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string sUnitD = model.OutUnits.GetUnitLabel(UNIT.Diameter, 9);
            string sUnitR = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
            string sUnitA = model.OutUnits.GetUnitLabel(UNIT.Area, 9);
            WriteHeaders(lc, loadset, Wrappers.AnnotationInterpreter.HiddenString(6248));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6252));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6256));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(6504));
            Output.AddTitle(Wrappers.AnnotationInterpreter.HiddenString(4620) + sUnitF
                + Wrappers.AnnotationInterpreter.HiddenString(6264) + sUnitR
                + Wrappers.AnnotationInterpreter.HiddenString(424) + sUnitA + sUnitD + sUnitF);
            Output.AddTitle();
            Output.WriteTitles();

            Beam beam = null;
            Material material = null;
            double materialTemp = 0;
            double yieldStress = 0, ultimateStress = 0;
            double weldAllowable = 0, baseAllowable = 0;
            // The joint level factor depends only on the load-case level, not on the material, so
            // it is fixed before the loop; it scales only the weld allowable.
            double levelFactor;
            if (lc.Level == 'C')
            {
                levelFactor = 1.3333333333333333;
            }
            else if (lc.Level == 'D')
            {
                levelFactor = 1.66;
            }
            else
            {
                levelFactor = 1;
            }
            // The cursors follow the same layout as in CalculateStresses: nbStresses results per
            // end and 12 forces per element, starting at firstElem.
            int irs = firstElem * nbStresses * 2;
            int irf = firstElem * 12;

            for (int ei = firstElem; ei <= lastElem; ei++)
            {
                Element elem = model.Elements[ei];
                Beam subBeam = elem as Beam;
                if (subBeam == null)
                {
                    FlushElementStresses(elem, 0, stresses, nbStresses, ref irs, ref irf);
                    FlushElementStresses(elem, 1, stresses, nbStresses, ref irs, ref irf);
                    continue;
                }

                // Only the parent's temperature and material matter here, so the per-beam block
                // does nothing but refresh the cached material values when needed.
                Beam parent = (Beam)model.FindSupElement(elem);
                if (parent != beam)
                {
                    beam = parent;
                    double roomTemp = beam.RoomTemperature ?? model.DefaultRoomTemperature;
                    OperatingCondition operatingCondition;
                    if (staticCase == null)
                    {
                        operatingCondition = null;
                    }
                    else
                    {
                        operatingCondition = staticCase.GetOperatingCondition(beam);
                    }
                    double temp = operatingCondition != null ? operatingCondition.Temperature : roomTemp;
                    if (beam.Material != material || temp != materialTemp)
                    {
                        material = beam.Material;
                        materialTemp = temp;
                        yieldStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2768), materialTemp, 0);
                        ultimateStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2344), materialTemp, 0);

                        double weldBase;
                        // The weld base stress steps with the ultimate stress; for example,
                        // ultimate 4.5e8 is above 4.15e8 but within 4.85e8, so the base is 1.45e8,
                        // and level 'D' makes the allowable 1.66 × 1.45e8 ≈ 2.41e8.
                        if (ultimateStress <= 4.15e+08)
                            weldBase = 1.25e+08;
                        else if (ultimateStress <= 4.85e+08)
                            weldBase = 1.45e+08;
                        else if (ultimateStress <= 5.5e+08)
                            weldBase = 1.65e+08;
                        else if (ultimateStress <= 6.2e+08)
                            weldBase = 1.85e+08;
                        else if (ultimateStress <= 6.9e+08)
                            weldBase = 2.1e+08;
                        else if (ultimateStress <= 8.25e+08)
                            weldBase = 2.3e+08;
                        else
                            weldBase = 2.5e+08;
                        weldAllowable = weldBase * levelFactor;
                        // The base-metal allowable does not receive the level factor; for example,
                        // yield 2.5e8 and ultimate 4e8 give min(7.5e7, 1e8) = 7.5e7.
                        baseAllowable = Math.Min(0.3 * yieldStress, 0.25 * ultimateStress);
                    }
                }

                for (int end = 0; end < 2; end++)
                {
                    Joint joint = end == 0 ? subBeam.Joint1 : subBeam.Joint2;
                    // An end without a joint gets no report row; its slot goes through
                    // FlushElementStresses, which takes both cursors by reference, before the next
                    // end.
                    if (joint == null)
                    {
                        FlushElementStresses(elem, end, stresses, nbStresses, ref irs, ref irf);
                        continue;
                    }

                    WriteElementDescription(elem, end);
                    string jname;
                    // The joint name lists both node names, with an extra text piece placed before
                    // node 1 for end 0 and after node 2 for end 1, so the name marks which end is
                    // meant.
                    if (end == 0)
                    {
                        jname = Wrappers.AnnotationInterpreter.HiddenString(2444) + subBeam.Node1.Name
                            + Wrappers.AnnotationInterpreter.HiddenString(16) + subBeam.Node2.Name;
                    }
                    else
                    {
                        jname = subBeam.Node1.Name + Wrappers.AnnotationInterpreter.HiddenString(16)
                            + subBeam.Node2.Name + Wrappers.AnnotationInterpreter.HiddenString(2444);
                    }

                    // irf moves past this end's six components whatever kind of joint follows,
                    // keeping it aligned for the next end.
                    for (int k = 0; k < 6; k++)
                    {
                        forces[k] = forceArray[irf + k];
                    }
                    irf += 6;

                    double ratio = 0, weldRatio = 0, baseRatio = 0;
                    double tensionRatio = 0, shearRatio = 0, interaction = 0, bearingRatio = 0;

                    WeldedJoint weldedJoint = joint as WeldedJoint;
                    if (weldedJoint != null)
                    {
                        // The missing-property check sits here because only welded joints use the
                        // beam's yield and ultimate directly; a NaN stops the whole run and
                        // returns false.
                        if (Double.IsNaN(yieldStress) || Double.IsNaN(ultimateStress))
                        {
                            Warnings.Add(String.Format(Wrappers.AnnotationInterpreter.HiddenString(6268), jname, lc.Number));
                            return false;
                        }

                        double weldStress1 = 0, weldStress2 = 0;
                        double weldShear1, weldNormal1, baseStress1, extra1, weldShear2, weldNormal2, baseStress2, extra2;
                        // When CalculateWeldStresses returns false, the weld stresses and all
                        // ratios stay zero, although the base stresses it reports are still
                        // output.
                        if (CalculateWeldStresses(weldedJoint, subBeam, end, signed, forces,
                            out weldShear1, out weldNormal1, out baseStress1, out extra1,
                            out weldShear2, out weldNormal2, out baseStress2, out extra2))
                        {
                            // Each weld side combines stresses as sqrt(2τ² + σ²); τ = 30 and σ =
                            // 40 give sqrt(1800 + 1600) ≈ 58.3. The worse side is compared with
                            // the weld allowable.
                            weldStress1 = Math.Sqrt(Math.Pow(weldShear1, 2) * 2 + Math.Pow(weldNormal1, 2));
                            weldStress2 = Math.Sqrt(Math.Pow(weldShear2, 2) * 2 + Math.Pow(weldNormal2, 2));
                            weldRatio = Math.Max(weldStress1, weldStress2) / weldAllowable;
                            ratio = weldRatio;
                            baseRatio = Math.Max(baseStress1, baseStress2) / baseAllowable;
                            if (baseRatio > ratio)
                                ratio = baseRatio;
                        }

                        Output.AddCell(Math.Max(weldStress1, weldStress2), UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(Math.Max(baseStress1, baseStress2), UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(weldAllowable, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(baseAllowable, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(67);
                    }
                    else
                    {
                        BoltedJoint boltedJoint = joint as BoltedJoint;
                        if (boltedJoint != null)
                        {
                            double diameter = 0, area = 0;
                            double allowTension = 0, allowShear = 0, allowBearing = 0;
                            double tension, shear, edgeDistance;
                            if (CalculateBoltForces(boltedJoint, subBeam, end, signed, forces, out tension, out shear, out edgeDistance))
                            {
                                diameter = boltedJoint.Bolt.Diameter;
                                area = boltedJoint.Bolt.ResistantArea;
                                // A zero resistant area is replaced by the area of a core diameter
                                // D - 0.9374·pitch; diameter 20 with pitch 2.5 gives about 17.66
                                // and an area of about 245.
                                if (area == 0)
                                {
                                    double coreDiameter = boltedJoint.Bolt.Diameter - 0.9374 * boltedJoint.Bolt.Pitch;
                                    area = Math.PI * Math.Pow(coreDiameter, 2) / 4;
                                }

                                // Bolt properties are read at the parent beam's temperature held
                                // in materialTemp, and a NaN stops the run just as for welds.
                                double boltUltimate = boltedJoint.Bolt.Material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2344), materialTemp, 0);
                                double boltYield = boltedJoint.Bolt.Material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2768), materialTemp, 0);
                                if (Double.IsNaN(boltUltimate) || Double.IsNaN(boltYield))
                                {
                                    Warnings.Add(String.Format(Wrappers.AnnotationInterpreter.HiddenString(6272), jname, lc.Number));
                                    return false;
                                }

                                // Level 'D' uses yield- and ultimate-based limits. Other levels
                                // use a lower ultimate-based fraction, which is smaller for
                                // austenitic bolts, and level 'C' raises those fractions by 25
                                // percent.
                                if (lc.Level == 'D')
                                {
                                    allowTension = Math.Min(0.7 * boltUltimate, boltYield);
                                    allowShear = Math.Min(0.42 * boltUltimate, 0.6 * boltYield);
                                }
                                else
                                {
                                    if (boltedJoint.Bolt.Material.Type == MaterialType.AusteniticSteel)
                                    {
                                        allowTension = 0.3 * boltUltimate;
                                        allowShear = boltUltimate / 8;
                                    }
                                    else
                                    {
                                        allowTension = 0.5 * boltUltimate;
                                        allowShear = 5 * boltUltimate / 24;
                                    }
                                    if (lc.Level == 'C')
                                    {
                                        allowTension *= 1.25;
                                        allowShear *= 1.25;
                                    }
                                }

                                // The forces are turned into stresses through the bolt area. The
                                // interaction is the sum of squared ratios, so tension 0.6 and
                                // shear 0.7 give 0.36 + 0.49 = 0.85.
                                tensionRatio = tension / area / allowTension;
                                ratio = tensionRatio;
                                shearRatio = shear / area / allowShear;
                                if (shearRatio > ratio)
                                    ratio = shearRatio;
                                interaction = Math.Pow(tensionRatio, 2) + Math.Pow(shearRatio, 2);
                                if (interaction > ratio)
                                    ratio = interaction;

                                // The plate ultimate falls back to the beam's ultimate stress when
                                // the joint has no plate material.
                                double plateUltimate = boltedJoint.PlateMaterial != null
                                    ? boltedJoint.PlateMaterial.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2344), materialTemp, 0)
                                    : ultimateStress;
                                if (Double.IsNaN(plateUltimate))
                                {
                                    Warnings.Add(String.Format(Wrappers.AnnotationInterpreter.HiddenString(6276), jname, lc.Number));
                                    return false;
                                }

                                // The bearing allowable grows with edge distance and is capped at
                                // 1.5 times the plate ultimate; an edge distance of 2d gives
                                // exactly the plate ultimate. The ratio compares shear with the
                                // bearing area d × tp times that allowable.
                                allowBearing = Math.Min(edgeDistance * plateUltimate / diameter / 2, 1.5 * plateUltimate);
                                bearingRatio = shear / (diameter * boltedJoint.tp * allowBearing);
                                if (bearingRatio > ratio)
                                    ratio = bearingRatio;
                            }

                            Output.AddCell(38);
                            Output.AddCell(tension, UNIT.RForce, Wrappers.AnnotationInterpreter.HiddenString(340));
                            Output.AddCell(shear, UNIT.RForce, Wrappers.AnnotationInterpreter.HiddenString(340));
                            Output.AddCell(area, UNIT.Area, Wrappers.AnnotationInterpreter.HiddenString(456));
                            Output.AddCell(edgeDistance, UNIT.Diameter, Wrappers.AnnotationInterpreter.HiddenString(456));
                            Output.AddCell(allowTension, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(allowShear, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(allowBearing, UNIT.RStress, Wrappers.AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(2);
                        }
                    }

                    // The overall ratio cell is written for every joint, so a joint that is
                    // neither welded nor bolted reports only ratio 0.
                    Output.AddCell((object)ratio, Wrappers.AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();

                    // With >=, ties go to the later joint end, as in the member check.
                    if (ratio >= maxRatio)
                    {
                        maxRatio = ratio;
                        maxElem = elem;
                    }
                    // The seven values follow the order of GetJointStressIDList, so nbStresses
                    // must be at least 7. Ratios not used by this joint's type stay 0.
                    stresses[irs] = ratio;
                    stresses[irs + 1] = weldRatio;
                    stresses[irs + 2] = baseRatio;
                    stresses[irs + 3] = tensionRatio;
                    stresses[irs + 4] = shearRatio;
                    stresses[irs + 5] = interaction;
                    stresses[irs + 6] = bearingRatio;
                    irs += nbStresses;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override double GetPlateAllowable(Material material, double temperature, char level)
        {
            // Any missing property gives NaN as the allowable, leaving callers to detect it.
            double designStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2220), temperature, 0);
            double yieldStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2768), temperature, 0);
            double ultimateStress = material.GetProperty(Wrappers.AnnotationInterpreter.HiddenString(2344), temperature, 0);
            if (double.IsNaN(designStress) || double.IsNaN(yieldStress) || double.IsNaN(ultimateStress))
                return double.NaN;

            // Levels 'C' and default scale the design stress (1.8 and 1.5), so a design stress of
            // 140 gives 252 and 210. Level 'D' instead uses min(1.5·yield, 0.8·ultimate), which
            // gives min(375, 320) = 320 for yield 250 and ultimate 400.
            if (level == 'C')
                return 1.8 * designStress;
            if (level == 'D')
                return Math.Min(1.5 * yieldStress, 0.8 * ultimateStress);
            return 1.5 * designStress;
        }
    }
}
