/*
 * Checks one load case against stress limits for the RCCMRx-material piping elements from
 * firstElem to lastElem, writes a report table and fills a flat result array. It first builds
 * primary and/or secondary force arrays, either from the case itself or by scaling and combining
 * up to three referenced subcases, and rejects unsupported combinations with a warning. It then
 * picks the SIF column set and elastic follow-up for the equation, writes the table headers, and
 * walks every element end. For each end it reads SIFs, section moduli and DOT factors, adjusts
 * them for branches, reducers and bends, and computes stresses and ratios. It updates the
 * per-element running maxima and creep usage and damage totals kept in shared fields. It also
 * tracks the largest ratio and its element.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;
using static Obdanix.Wrappers.AnnotationInterpreter;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCMRxCode : PipingCode
    {
        /// <summary>
        /// Returns false, after adding a warning and before any output, when the combination method
        /// or subcase layout is not supported; otherwise returns true. The stresses array takes
        /// nbStresses values per element end, two ends per element. maxRatio and maxElem report the
        /// highest governing ratio seen and the element where it occurs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            double[] elemStresses;
            // A null array means that family of loads is absent. The stress formulas and moment
            // copies below test for null before they read it.
            double[] primaryForces = null;
            double[] secondaryForces = null;
            double[] addedForces;
            bool primaryEquation;
            // These flags start true so that a subcase's own IsAlgebraic value can narrow them.
            // The SRSS, absolute and seismic combinations force primaryAlgebraic to false.
            bool primaryAlgebraic = true;
            bool secondaryAlgebraic = true;
            StressCase stressLoadCase;
            StaticCase operCase;
            double multiplier;
            int pressureSifIndex;
            int firstSifIndex;
            int secondSifIndex;
            int thirdSifIndex;
            double elasticFollowUp;
            string stressUnit;
            string pressureUnit;
            string momentUnit;
            string modulusUnit;

            // Outputs start at zero and null, so if no element is evaluated the caller gets a zero
            // ratio and no element.
            maxRatio = 0;
            maxElem = null;
            elemStresses = new double[nbStresses];
            // Equation codes '2', '4' and '5' take the primary path. Every other code, including
            // '3' and 'A' to 'D', takes the secondary path with its own SIF columns, formula and
            // table layout.
            primaryEquation = lc.Equation == '2' || lc.Equation == '4' || lc.Equation == '5';

            // A StressCase assembles its forces from Cases[0..2] and Multipliers[0..2]. Slots 0
            // and 1 feed the primary forces and slot 2 feeds the secondary forces.
            stressLoadCase = lc as StressCase;
            if (stressLoadCase != null)
            {
                // Only combination method values up to 3 proceed, and those are the four handled
                // by the switch below. A larger value stops the whole call.
                if ((int)stressLoadCase.Method > 3)
                {
                    Warnings.Add(string.Format(HiddenString(5736), stressLoadCase.Number));
                    return false;
                }

                if (primaryEquation)
                {
                    // A primary equation needs at least one primary subcase and must not carry a
                    // secondary one.
                    if (stressLoadCase.Cases[0] == null && stressLoadCase.Cases[1] == null)
                    {
                        Warnings.Add(string.Format(HiddenString(5740), stressLoadCase.Number));
                        return false;
                    }

                    if (stressLoadCase.Cases[2] != null)
                    {
                        Warnings.Add(string.Format(HiddenString(5744), stressLoadCase.Number));
                        return false;
                    }
                }

                // The force arrays hold 12 values per element, 6 per end. In each end's block,
                // offsets 3 to 5 are the three moment components copied further down.
                if (stressLoadCase.Cases[0] != null || stressLoadCase.Cases[1] != null)
                {
                    primaryForces = new double[model.Elements.Count * 12];
                    if (stressLoadCase.Cases[0] != null)
                    {
                        solution.GetForces(stressLoadCase.Cases[0].Number, loadset, ref primaryForces);
                        multiplier = stressLoadCase.Multipliers[0];
                        // The loop is skipped when the multiplier is exactly 1, because scaling by
                        // 1 leaves the forces unchanged.
                        if (multiplier != 1)
                        {
                            for (int index = 0; index < model.Elements.Count * 12; index++)
                            {
                                primaryForces[index] *= multiplier;
                            }
                        }

                        primaryAlgebraic = stressLoadCase.Cases[0].IsAlgebraic;
                    }

                    if (stressLoadCase.Cases[1] != null)
                    {
                        multiplier = stressLoadCase.Multipliers[1];
                        // When both primary subcases exist, the second is read into a scratch
                        // array and merged into primaryForces by the case's method, value by
                        // value.
                        if (stressLoadCase.Cases[0] != null)
                        {
                            addedForces = new double[model.Elements.Count * 12];
                            solution.GetForces(stressLoadCase.Cases[1].Number, loadset, ref addedForces);
                            switch (stressLoadCase.Method)
                            {
                                // SRSS example: a first value of 3 and a second of 2 with
                                // multiplier 2 give sqrt(9 + 16) = 5. The result loses its sign.
                                case CombinationMethod.SRSS:
                                    for (int index = 0; index < model.Elements.Count * 12; index++)
                                    {
                                        primaryForces[index] = Math.Sqrt(Math.Pow(primaryForces[index], 2) + Math.Pow(multiplier * addedForces[index], 2));
                                    }

                                    primaryAlgebraic = false;
                                    break;
                                case CombinationMethod.Algebraic:
                                    for (int index = 0; index < model.Elements.Count * 12; index++)
                                    {
                                        primaryForces[index] += multiplier * addedForces[index];
                                    }

                                    // An algebraic sum stays signed only if both contributing
                                    // subcases are algebraic.
                                    primaryAlgebraic = primaryAlgebraic && stressLoadCase.Cases[1].IsAlgebraic;
                                    break;
                                // Absolute example: values -3 and 4 give 3 + 4 = 7.
                                case CombinationMethod.Absolute:
                                    for (int index = 0; index < model.Elements.Count * 12; index++)
                                    {
                                        primaryForces[index] = Math.Abs(primaryForces[index]) + Math.Abs(multiplier * addedForces[index]);
                                    }

                                    primaryAlgebraic = false;
                                    break;
                                // Seismic keeps the sign of the first value and grows its
                                // magnitude. For example, -3 with an added 4 gives -7, and 3 with
                                // an added -4 gives 7. A value of exactly 0 counts as positive.
                                case CombinationMethod.Seismic:
                                    for (int index = 0; index < model.Elements.Count * 12; index++)
                                    {
                                        if (primaryForces[index] >= 0)
                                        {
                                            primaryForces[index] += Math.Abs(multiplier * addedForces[index]);
                                        }
                                        else
                                        {
                                            primaryForces[index] -= Math.Abs(multiplier * addedForces[index]);
                                        }
                                    }

                                    primaryAlgebraic = false;
                                    break;
                            }
                        }
                        else
                        {
                            // With no first subcase, the second subcase's forces become the
                            // primary set directly. They are scaled by the multiplier read just
                            // above.
                            solution.GetForces(stressLoadCase.Cases[1].Number, loadset, ref primaryForces);
                            if (multiplier != 1)
                            {
                                for (int index = 0; index < model.Elements.Count * 12; index++)
                                {
                                    primaryForces[index] *= multiplier;
                                }
                            }

                            primaryAlgebraic = stressLoadCase.Cases[1].IsAlgebraic;
                        }
                    }
                }

                // The secondary subcase is read for primary and secondary equations alike. The
                // primary-equation checks above already refused a slot 2 subcase, so in practice
                // this runs only for secondary equations.
                if (stressLoadCase.Cases[2] != null)
                {
                    secondaryForces = new double[model.Elements.Count * 12];
                    solution.GetForces(stressLoadCase.Cases[2].Number, loadset, ref secondaryForces);
                    multiplier = stressLoadCase.Multipliers[2];
                    if (multiplier != 1)
                    {
                        for (int index = 0; index < model.Elements.Count * 12; index++)
                        {
                            secondaryForces[index] *= multiplier;
                        }
                    }

                    secondaryAlgebraic = stressLoadCase.Cases[2].IsAlgebraic;
                }
            }
            else if (primaryEquation)
            {
                // A plain load case is read unscaled into the array that matches its equation
                // family, and its own IsAlgebraic flag is kept.
                primaryForces = new double[model.Elements.Count * 12];
                solution.GetForces(lc.Number, loadset, ref primaryForces);
                primaryAlgebraic = lc.IsAlgebraic;
            }
            else
            {
                secondaryForces = new double[model.Elements.Count * 12];
                solution.GetForces(lc.Number, loadset, ref secondaryForces);
                secondaryAlgebraic = lc.IsAlgebraic;
            }

            // The operating case is the reference case if set, otherwise the load case itself when
            // it is a StaticCase. It can stay null, in which case pressure is zero and temperature
            // falls back to room values.
            operCase = lc.RefCase ?? (lc as StaticCase);

            // Primary equations read SIF column 0 for pressure and column 3 for all three moment
            // SIFs. Secondary equations read separate columns 8 to 11.
            pressureSifIndex = 0;
            firstSifIndex = 3;
            secondSifIndex = 3;
            thirdSifIndex = 3;
            elasticFollowUp = 0;
            if (!primaryEquation)
            {
                pressureSifIndex = 8;
                firstSifIndex = 9;
                secondSifIndex = 10;
                thirdSifIndex = 11;
                if (secondaryForces != null)
                {
                    // The elastic follow-up depends on the whole secondary force set, so it is
                    // worked out once per case and shared by every element's secondary moment factor.
                    elasticFollowUp = ElasticFollowUpFactor(operCase, secondaryForces);
                }
            }

            // These unit labels go only into the header rows. Cell values carry their own UNIT
            // tags further down.
            stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            pressureUnit = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
            momentUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
            modulusUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
            // Headers are written once per call, before the element loop. The primary and
            // secondary layouts have different column sets, and the cells added per element must
            // follow the same order.
            WriteHeaders(lc, false);
            if (primaryEquation)
            {
                Output.AddTitle(lc.Equation == '2' ? HiddenString(5756) : lc.Equation == '4' ? HiddenString(5752) : HiddenString(5748));
                Output.AddTitle();
                Output.AddTitle(HiddenString(5760));
                Output.AddTitle(HiddenString(5764));
                Output.AddTitle(string.Concat(HiddenString(4620), pressureUnit, HiddenString(4620), momentUnit, HiddenString(424), modulusUnit, momentUnit, HiddenString(424), modulusUnit, stressUnit));
            }
            else
            {
                Output.AddTitle(lc.Equation == 'A' ? HiddenString(5776) : lc.Equation == 'C' ? HiddenString(5772) : HiddenString(5768));
                Output.AddTitle();
                // Secondary tables print the case-wide elastic follow-up in their title. It stays
                // 0 when there are no secondary forces.
                Output.AddTitle(string.Format(HiddenString(5780), elasticFollowUp));
                Output.AddTitle();
                Output.AddTitle(HiddenString(5784));
                Output.AddTitle(string.Concat(HiddenString(4620), pressureUnit, HiddenString(4620), momentUnit, HiddenString(5788), modulusUnit, HiddenString(4620), stressUnit));
            }

            Output.AddTitle();
            Output.WriteTitles();

            // The variables below persist across elements. Values tied to the parent piping
            // (pressure, temperature, material properties, allowables) are reloaded only when the
            // parent changes, and are otherwise reused.
            Element supElem = null;
            Element nextSupElem;
            Element elem;
            RCCMRxMaterial mat = null;
            OperatingCondition designCondition = null;
            OperatingCondition oper;
            double temperature = 0;
            double elemTemperature;
            double pressure = 0;
            double matProp1 = 0, matProp2 = 0, matProp3 = 0, matProp4 = 0;
            // bendLimit and searchLimit depend only on material properties at the current
            // temperature. They feed the secondary allowables and every SecondaryMomentFactor
            // call.
            double bendLimit = 0, searchLimit = 0;
            double mCoeff = 0, pCoeff = 0;
            double membraneAllowable = 0, bendingAllowable = 0;
            double bendCorrection = 0;
            double membraneStress;
            // The two-slot arrays hold side 0, which uses the element-wide SIF slot, and side 1,
            // which uses the current end's values. Both sides are evaluated and the larger stress
            // governs.
            double[] primaryStresses = new double[2];
            double[] creepStresses = new double[2];
            double[] pressureSif = new double[2];
            double[] firstSif = new double[2];
            double[] secondSif = new double[2];
            double[] thirdSif = new double[2];
            double[] sectionModulus = new double[2];
            double[] dotFactor = new double[2];
            // Recomputed when the parent piping changes and overridden per end for reducers. Each
            // slot multiplies the secondary moments of its side in the secondary formula.
            double[] secondaryMomentFactors = new double[2];
            double dotmFactor;
            double[] primaryMoments = new double[3];
            double[] secondaryMoments = new double[3];
            double primaryMoment = 0, secondaryMoment = 0;
            double[] firstRunMoments = new double[3];
            double[] secondRunMoments = new double[3];
            double[] branchMoments = new double[3];
            double branchPrimaryMoment = 0, branchSecondaryMoment = 0, branchModulus = 0, branchFactor = 0;
            bool isBranch;
            int governingIndex;
            double stress;
            double momentTerm;
            double duration;
            double allowedDuration;
            // Cursors into the flat output and force arrays. For example, firstElem 3 with
            // nbStresses 7 starts stressPos at 3 × 7 × 2 = 42 and forcePos at 3 × 12 = 36.
            int stressPos = firstElem * nbStresses * 2;
            int forcePos = firstElem * 12;

            // Each element is either skipped with both ends flushed or evaluated for both ends.
            // Both branches advance the cursors by one element's worth of slots.
            for (int elemIndex = firstElem; elemIndex <= lastElem; elemIndex++)
            {
                elem = model.Elements[elemIndex];
                // Unchecked elements and elements of another material type produce no table rows.
                // FlushElementStresses receives both cursors by reference, so it can move them
                // past each end.
                if (!IsElementChecked(elem) || elem.Material.Type != MaterialType.RCCMRx)
                {
                    FlushElementStresses(elem, 0, stresses, nbStresses, ref stressPos, ref forcePos);
                    FlushElementStresses(elem, 1, stresses, nbStresses, ref stressPos, ref forcePos);
                    continue;
                }

                isBranch = elem is Branch;

                // Elements that share a parent piping element reuse everything loaded in this
                // block, so the work runs once per run of consecutive elements.
                nextSupElem = model.FindSupElement(elem);
                if (nextSupElem != supElem)
                {
                    supElem = nextSupElem;
                    // The design condition falls back to the model default and is used only for
                    // the reducer DOT corrections in the primary path.
                    designCondition = ((Piping)(object)supElem).DesignCondition ?? model.DefaultDesignCondition;
                    oper = operCase != null ? operCase.GetOperatingCondition(supElem) : null;
                    // Pressure is taken as a magnitude, so a negative operating pressure loads the
                    // stress formulas the same as a positive one.
                    pressure = oper != null ? Math.Abs(oper.Pressure) : 0;
                    // Without an operating condition the temperature falls back to the parent's
                    // room temperature, then to the model's default room temperature.
                    elemTemperature = oper != null ? oper.Temperature : (supElem.RoomTemperature ?? model.DefaultRoomTemperature);

                    // Material properties are reread only when the material object (compared by
                    // identity) or the temperature changes. Otherwise the values from an earlier
                    // parent are kept.
                    if (!ReferenceEquals(mat, supElem.Material) || temperature != elemTemperature)
                    {
                        mat = (RCCMRxMaterial)supElem.Material;
                        temperature = elemTemperature;
                        matProp1 = mat.GetProperty(HiddenString(3464), temperature, 0.0);
                        matProp2 = mat.GetProperty(HiddenString(2768), temperature, 0.0);
                        matProp3 = mat.GetProperty(HiddenString(2344), temperature, 0.0);
                        matProp4 = mat.GetProperty(HiddenString(1284), temperature, 0.0);
                        // These two coefficients, like matProp4, are used only as inputs to
                        // SecondaryMomentFactor.
                        mat.GetMonotonicCoefficients(temperature, out mCoeff, out pCoeff);
                        // Example: matProp2 = 200 and matProp3 = 400 give bendLimit = 85.2 + 12.8
                        // = 98, and searchLimit = min(2.5 × 98, 400) = 245.
                        bendLimit = 0.426 * matProp2 + 0.032 * matProp3;
                        searchLimit = Math.Min(2.5 * bendLimit, matProp3);

                        // Primary equations set both allowables from matProp1 to matProp3. For
                        // example, equation '4' with matProp1 = 100 and matProp2 = 120 gives
                        // membrane min(135, 120) = 120 and bending 190. Secondary codes set only
                        // bendingAllowable, as a multiple of bendLimit.
                        switch (lc.Equation)
                        {
                            case '4':
                                membraneAllowable = Math.Min(1.35 * matProp1, matProp2);
                                bendingAllowable = 1.9 * matProp1;
                                break;
                            case '5':
                                membraneAllowable = Math.Min(2.0 * matProp1, matProp3);
                                bendingAllowable = Math.Min(3.0 * matProp1, 0.9 * matProp3);
                                break;
                            case '2':
                                membraneAllowable = matProp1;
                                bendingAllowable = 1.3 * matProp1;
                                break;
                            // Codes '3' and 'B' assign neither allowable, so both keep whatever
                            // values they already hold.
                            case '3':
                                break;
                            case 'A':
                                bendingAllowable = bendLimit;
                                break;
                            case 'B':
                                break;
                            case 'C':
                                bendingAllowable = 1.25 * bendLimit;
                                break;
                            case 'D':
                                bendingAllowable = 1.9 * bendLimit;
                                break;
                        }
                    }

                    if (!primaryEquation)
                    {
                        Bend bend = elem as Bend;
                        if (bend != null)
                        {
                            // Worked example: OutsideDiameter 110 and Thickness 10 give mean
                            // radius 50. Bend Radius 250 gives bendParameter 10 × 250 / 2500 = 1,
                            // so its 1.45 power is 1.
                            double meanRadius = (bend.OutsideDiameter - bend.Thickness) / 2;
                            double bendParameter = bend.Thickness * bend.Radius / Math.Pow(meanRadius, 2);
                            // With pressure 10, InsideDiameter 90, Thickness 10 and matProp2 100,
                            // the correction is 1 + 0.142 × 10 × 90 / 2000 ≈ 1.064. It divides the
                            // bend SIFs further down. This value is refreshed only in this
                            // parent-change block.
                            bendCorrection = 1 + 0.142 * pressure * bend.InsideDiameter / (2 * bend.Thickness * matProp2 * Math.Pow(bendParameter, 1.45));
                        }

                        if (secondaryForces != null)
                        {
                            // The plain-pipe secondary moment factor uses the element's end 0 DOT factor and
                            // is shared by both sides; reducers and branches override it below.
                            secondaryMomentFactors[0] = SecondaryMomentFactor(searchLimit, 0.87 * (Dot[elemIndex, 0] - 1) * pressure, matProp4, mCoeff, pCoeff, elasticFollowUp);
                            secondaryMomentFactors[1] = secondaryMomentFactors[0];
                        }
                    }
                }

                // TmA keeps, per element, the highest temperature seen under equations '2' and 'A'
                // over successive calls.
                if (TmA[elemIndex] < temperature && (lc.Equation == '2' || lc.Equation == 'A'))
                {
                    TmA[elemIndex] = temperature;
                }

                // Side 0 reads the element-wide SIF slot (index 2 of the middle dimension). It is
                // set once per element and reused for both ends unless a reducer or bend overrides
                // it.
                pressureSif[0] = SIFs[elemIndex, 2, pressureSifIndex];
                firstSif[0] = SIFs[elemIndex, 2, firstSifIndex];
                secondSif[0] = SIFs[elemIndex, 2, secondSifIndex];
                thirdSif[0] = SIFs[elemIndex, 2, thirdSifIndex];

                for (int end = 0; end < 2; end++)
                {
                    // Side 1 reads the SIFs stored for the current end.
                    pressureSif[1] = SIFs[elemIndex, end, pressureSifIndex];
                    firstSif[1] = SIFs[elemIndex, end, firstSifIndex];
                    secondSif[1] = SIFs[elemIndex, end, secondSifIndex];
                    thirdSif[1] = SIFs[elemIndex, end, thirdSifIndex];
                    // Both sides start with the current end's modulus and DOT factor. Branches and
                    // reducers replace one side or both below.
                    sectionModulus[0] = Z[elemIndex, end];
                    sectionModulus[1] = sectionModulus[0];
                    dotFactor[0] = Dot[elemIndex, end];
                    dotFactor[1] = dotFactor[0];
                    dotmFactor = Dotm[elemIndex, end];

                    // Copies the three moment components of the current end, at offsets 3 to 5 of
                    // its 6-value block.
                    if (primaryForces != null)
                    {
                        Array.Copy(primaryForces, forcePos + 3, primaryMoments, 0, 3);
                    }

                    if (secondaryForces != null)
                    {
                        Array.Copy(secondaryForces, forcePos + 3, secondaryMoments, 0, 3);
                    }

                    if (isBranch)
                    {
                        // A branch end whose end SIF is zero is flushed without evaluation. The
                        // flush takes the cursors by reference in place of the advance at the
                        // loop's end.
                        if (firstSif[1] == 0)
                        {
                            FlushElementStresses(elem, end, stresses, nbStresses, ref stressPos, ref forcePos);
                            continue;
                        }

                        // For a branch, side 1's second SIF, DOT factor and the branch modulus
                        // come from the first run at its tee end. Dotm takes the larger of the
                        // branch and run values.
                        GetTeeData(elem, out Tee tee, out Element teeElem, out int firstRunIndex, out int secondRunIndex, out int firstRunEnd, out int secondRunEnd, out int branchEnd);
                        secondSif[1] = SIFs[firstRunIndex, firstRunEnd, firstSifIndex];
                        branchModulus = Z[firstRunIndex, firstRunEnd];
                        dotFactor[1] = Dot[firstRunIndex, firstRunEnd];
                        dotmFactor = Math.Max(dotmFactor, Dotm[firstRunIndex, firstRunEnd]);
                        // Moment offsets into the 12-value element blocks. For example, run
                        // element 4 at end 1 starts at 4 × 12 + 6 + 3 = 57.
                        int firstRunPos = firstRunIndex * 12 + firstRunEnd * 6 + 3;
                        int secondRunPos = secondRunIndex * 12 + secondRunEnd * 6 + 3;
                        int branchPos = elemIndex * 12 + branchEnd * 6 + 3;

                        if (primaryForces != null)
                        {
                            Array.Copy(primaryForces, firstRunPos, firstRunMoments, 0, 3);
                            Array.Copy(primaryForces, secondRunPos, secondRunMoments, 0, 3);
                            Array.Copy(primaryForces, branchPos, branchMoments, 0, 3);
                            // Returns the branch moment and the run moment that replace the
                            // resultant moment used for plain pipes. The run SIF pairs with
                            // branchModulus and the branch SIF with this end's modulus.
                            EffectiveTeeMoments(primaryAlgebraic, tee.Angle, firstRunEnd, secondRunEnd, secondSif[1], branchModulus, firstSif[1], sectionModulus[1], firstRunMoments, secondRunMoments, primaryMoments, branchMoments, out branchPrimaryMoment, out primaryMoment);
                        }

                        if (secondaryForces != null)
                        {
                            Array.Copy(secondaryForces, firstRunPos, firstRunMoments, 0, 3);
                            Array.Copy(secondaryForces, secondRunPos, secondRunMoments, 0, 3);
                            Array.Copy(secondaryForces, branchPos, branchMoments, 0, 3);
                            EffectiveTeeMoments(secondaryAlgebraic, tee.Angle, firstRunEnd, secondRunEnd, secondSif[1], branchModulus, firstSif[1], sectionModulus[1], firstRunMoments, secondRunMoments, secondaryMoments, branchMoments, out branchSecondaryMoment, out secondaryMoment);
                            // Computed from the first run's DOT factor with the same limits and
                            // coefficients as the plain-pipe factor.
                            branchFactor = SecondaryMomentFactor(searchLimit, 0.87 * (Dot[firstRunIndex, firstRunEnd] - 1) * pressure, matProp4, mCoeff, pCoeff, elasticFollowUp);
                            // The branch secondary moment factor is never lower than the element's own side
                            // 1 factor.
                            if (secondaryMomentFactors[1] > branchFactor)
                            {
                                branchFactor = secondaryMomentFactors[1];
                            }
                        }
                    }
                    else
                    {
                        Reducer reducer = elem as Reducer;
                        if (reducer != null)
                        {
                            // In mode 0 each end keeps its own modulus and DOT factor. Any other
                            // mode combines both ends conservatively, taking the smaller modulus
                            // and the larger DOT and Dotm.
                            if ((int)model.ReducerModulus == 0)
                            {
                                if (primaryEquation)
                                {
                                    PipeSection reducerSection = end == 0 ? reducer.Section : reducer.Section2;
                                    double dotValue = DotCorrection(reducerSection.Diameter, reducerSection.Thickness, reducer.Material, designCondition);
                                    // Replaces side 0's moment SIF by the element-wide column-3
                                    // SIF divided by the correction for this end's section. For
                                    // example, 1.5 / 1.2 = 1.25.
                                    firstSif[0] = SIFs[elemIndex, 2, 3] / dotValue;
                                }
                                else if (end == 1)
                                {
                                    // Only end 1 recomputes the secondary moment factor in this mode; end 0
                                    // keeps the value set for the parent piping.
                                    secondaryMomentFactors[0] = SecondaryMomentFactor(searchLimit, 0.87 * (dotFactor[0] - 1) * pressure, matProp4, mCoeff, pCoeff, elasticFollowUp);
                                    secondaryMomentFactors[1] = secondaryMomentFactors[0];
                                }
                            }
                            else
                            {
                                // Example: end moduli 20 and 30 give 20, and DOT factors 4 and 5
                                // give 5, for both ends.
                                sectionModulus[0] = Math.Min(Z[elemIndex, 0], Z[elemIndex, 1]);
                                dotFactor[0] = Math.Max(Dot[elemIndex, 0], Dot[elemIndex, 1]);
                                dotmFactor = Math.Max(Dotm[elemIndex, 0], Dotm[elemIndex, 1]);
                                if (primaryEquation)
                                {
                                    double firstDot = DotCorrection(reducer.Section.Diameter, reducer.Section.Thickness, reducer.Material, designCondition);
                                    double secondDot = DotCorrection(reducer.Section2.Diameter, reducer.Section2.Thickness, reducer.Material, designCondition);
                                    // The smaller of the two section corrections is used, which
                                    // gives the larger SIF.
                                    firstSif[0] = SIFs[elemIndex, 2, 3] / Math.Min(firstDot, secondDot);
                                }
                                else
                                {
                                    // Side 0 uses the combined maximum DOT factor at every end.
                                    // Side 1 is recomputed from end 1's own DOT only at end 1, and
                                    // otherwise keeps its earlier value.
                                    secondaryMomentFactors[0] = SecondaryMomentFactor(searchLimit, 0.87 * (dotFactor[0] - 1) * pressure, matProp4, mCoeff, pCoeff, elasticFollowUp);
                                    if (end == 1)
                                    {
                                        secondaryMomentFactors[1] = SecondaryMomentFactor(searchLimit, 0.87 * (Dot[elemIndex, 1] - 1) * pressure, matProp4, mCoeff, pCoeff, elasticFollowUp);
                                    }
                                }
                            }
                        }
                        else if (elem is Bend && !primaryEquation)
                        {
                            // Only a body SIF above 1.02 is reduced by the bend correction, and
                            // the result never drops below 1.02. For example, 2.0 / 1.25 = 1.6.
                            if (SIFs[elemIndex, 2, secondSifIndex] > 1.02)
                            {
                                secondSif[0] = Math.Max(SIFs[elemIndex, 2, secondSifIndex] / bendCorrection, 1.02);
                                // A negative end SIF is replaced by the larger of the reduced body
                                // SIF and its own magnitude. For example, -1.8 with a reduced
                                // value of 1.6 gives 1.8.
                                if (secondSif[1] < 0)
                                {
                                    secondSif[1] = Math.Max(secondSif[0], -secondSif[1]);
                                }
                            }

                            if (SIFs[elemIndex, 2, thirdSifIndex] > 1.02)
                            {
                                thirdSif[0] = Math.Max(SIFs[elemIndex, 2, thirdSifIndex] / bendCorrection, 1.02);
                                if (thirdSif[1] < 0)
                                {
                                    thirdSif[1] = Math.Max(thirdSif[0], -thirdSif[1]);
                                }
                            }
                        }
                    }

                    // The row description and the cleared stress vector start each end afresh, so
                    // values from the previous end never leak into unused slots.
                    WriteElementDescription(elem, end);
                    for (int index = 0; index < nbStresses; index++)
                    {
                        elemStresses[index] = 0;
                    }

                    // Side 0 governs by default. A side replaces it only with a strictly larger
                    // stress, so ties stay on side 0.
                    governingIndex = 0;
                    if (primaryEquation)
                    {
                        // Example: Dotm 5 and pressure 2 give a membrane stress of 10. Against an
                        // allowable of 120, the membrane ratio in slot 1 is about 0.083.
                        membraneStress = dotmFactor * pressure;
                        elemStresses[2] = membraneStress;
                        elemStresses[3] = membraneAllowable;
                        elemStresses[1] = elemStresses[2] / elemStresses[3];
                        if (isBranch)
                        {
                            governingIndex = 1;
                            // The branch stress adds the pressure term and both tee moment terms
                            // for side 1 only. Side 0 is zeroed in the stored primary and creep
                            // values.
                            elemStresses[5] = pressureSif[1] * dotFactor[1] * pressure + firstSif[1] * primaryMoment / sectionModulus[1] + secondSif[1] * branchPrimaryMoment / branchModulus;
                            primaryStresses[0] = 0;
                            primaryStresses[1] = elemStresses[5];
                            creepStresses[0] = 0;
                            creepStresses[1] = elemStresses[5];
                        }
                        else
                        {
                            // Resultant of the three moment components. For example, 3, 4 and 0
                            // give 5.
                            primaryMoment = Math.Sqrt(primaryMoments[0] * primaryMoments[0] + primaryMoments[1] * primaryMoments[1] + primaryMoments[2] * primaryMoments[2]);
                            for (int side = 0; side < 2; side++)
                            {
                                // A side with a zero moment SIF is skipped, so it cannot govern
                                // and its stored primary and creep entries are not refreshed.
                                if (firstSif[side] == 0)
                                {
                                    continue;
                                }

                                // Example: pressure SIF 1, DOT 5 and pressure 2 give 10. Moment
                                // SIF 2, moment 500 and modulus 20 give 50, so the stress is 60.
                                stress = pressureSif[side] * dotFactor[side] * pressure + firstSif[side] * primaryMoment / sectionModulus[side];
                                if (stress > elemStresses[5])
                                {
                                    governingIndex = side;
                                    elemStresses[5] = stress;
                                }

                                primaryStresses[side] = stress;
                                // Same as the primary stress but with 0.88 on the moment term.
                                // With the numbers above, 10 + 0.88 × 50 = 54.
                                creepStresses[side] = pressureSif[side] * dotFactor[side] * pressure + 0.88 * firstSif[side] * primaryMoment / sectionModulus[side];
                            }
                        }

                        // Primary slots: 0 is the governing ratio, 1 the membrane ratio, 2 the
                        // membrane stress, 3 the membrane allowable, 4 the bending ratio, 5 the
                        // bending stress and 6 the bending allowable.
                        elemStresses[6] = bendingAllowable;
                        elemStresses[4] = elemStresses[5] / elemStresses[6];
                        elemStresses[0] = Math.Max(elemStresses[1], elemStresses[4]);

                        // Cells are appended in the column order set by the primary header. Adding
                        // or removing a cell here needs a matching change to that title row.
                        Output.AddCell(pressure, UNIT.Pressure, HiddenString(404));
                        Output.AddCell(pressureSif[governingIndex], HiddenString(408));
                        Output.AddCell(dotFactor[governingIndex], HiddenString(408));
                        Output.AddCell(primaryMoment, UNIT.RMoment, HiddenString(340));
                        Output.AddCell(firstSif[governingIndex], HiddenString(408));
                        Output.AddCell(sectionModulus[governingIndex], UNIT.SectionModulus, HiddenString(404));
                        // Plain pipes write a single constant-argument cell where branches write
                        // three.
                        if (isBranch)
                        {
                            Output.AddCell(branchPrimaryMoment, UNIT.RMoment, HiddenString(340));
                            Output.AddCell(secondSif[governingIndex], HiddenString(408));
                            Output.AddCell(branchModulus, UNIT.SectionModulus, HiddenString(404));
                        }
                        else
                        {
                            Output.AddCell(27);
                        }

                        Output.AddCell(elemStresses[2], UNIT.RStress, HiddenString(404));
                        Output.AddCell(elemStresses[3], UNIT.RStress, HiddenString(404));
                        Output.AddCell(elemStresses[5], UNIT.RStress, HiddenString(404));
                        Output.AddCell(elemStresses[6], UNIT.RStress, HiddenString(404));
                        Output.AddCell(elemStresses[0], HiddenString(408));

                        // Equation '2' keeps per-end running maxima of the membrane stress and of
                        // both sides' primary stresses across calls.
                        if (lc.Equation == '2')
                        {
                            if (elemStresses[2] > PmA[elemIndex, end])
                            {
                                PmA[elemIndex, end] = elemStresses[2];
                            }

                            if (primaryStresses[0] > PmpbA[elemIndex, end, 0])
                            {
                                PmpbA[elemIndex, end, 0] = primaryStresses[0];
                            }

                            if (primaryStresses[1] > PmpbA[elemIndex, end, 1])
                            {
                                PmpbA[elemIndex, end, 1] = primaryStresses[1];
                            }
                        }

                        // Creep columns and tallies appear only when creep is not marked
                        // negligible. The creep stress written is the larger of the two sides.
                        if (!NegligibleCreep)
                        {
                            Output.AddCell(creepStresses.Max(), UNIT.RStress, HiddenString(4660));
                            if (lc.Equation == '2')
                            {
                                if (creepStresses[0] > PmphipbA[elemIndex, end, 0])
                                {
                                    PmphipbA[elemIndex, end, 0] = creepStresses[0];
                                }

                                if (creepStresses[1] > PmphipbA[elemIndex, end, 1])
                                {
                                    PmphipbA[elemIndex, end, 1] = creepStresses[1];
                                }
                            }

                            // A case's own positive duration takes precedence. Otherwise the
                            // operating case's duration is used, or 0 when there is none, which
                            // skips the tallies.
                            duration = lc.Duration > 0 ? lc.Duration : (operCase == null ? 0 : operCase.Duration);
                            // Usage and damage accrue only for non-dynamic cases with a positive
                            // duration at or above the material's creep temperature.
                            if (!lc.IsDynamic && duration > 0 && temperature >= mat.CreepTemperature)
                            {
                                // Equations '2' and '4' add usage fractions to UACPm and both
                                // UACPmphipb sides. For example, 1000 hours against an allowed
                                // 40000 adds 0.025.
                                if (lc.Equation == '2' || lc.Equation == '4')
                                {
                                    allowedDuration = mat.GeStDuration(temperature, membraneStress, model.ExtrapolateCreepCurves);
                                    double membraneUsage = duration / allowedDuration;
                                    UACPm[elemIndex, end] += membraneUsage;
                                    allowedDuration = mat.GeStDuration(temperature, creepStresses[0], model.ExtrapolateCreepCurves);
                                    double firstBendingUsage = duration / allowedDuration;
                                    UACPmphipb[elemIndex, end, 0] += firstBendingUsage;
                                    allowedDuration = mat.GeStDuration(temperature, creepStresses[1], model.ExtrapolateCreepCurves);
                                    double secondBendingUsage = duration / allowedDuration;
                                    UACPmphipb[elemIndex, end, 1] += secondBendingUsage;
                                    // Membrane usage and the larger bending usage are shown, while
                                    // each side is accumulated separately.
                                    Output.AddCell(membraneUsage, HiddenString(5792));
                                    Output.AddCell(Math.Max(firstBendingUsage, secondBendingUsage), HiddenString(5792));
                                }
                                else
                                {
                                    // Other primary equations record no usage and make one
                                    // constant-argument cell call at this point.
                                    Output.AddCell(20);
                                }

                                // Damage uses stresses scaled by 1.35 against GeSrDuration and
                                // applies to every primary equation that reaches this block. It
                                // accumulates in the WACD arrays the same way as usage.
                                allowedDuration = mat.GeSrDuration(temperature, 1.35 * membraneStress, model.ExtrapolateCreepCurves);
                                double membraneDamage = duration / allowedDuration;
                                WACDPm[elemIndex, end] += membraneDamage;
                                allowedDuration = mat.GeSrDuration(temperature, 1.35 * creepStresses[0], model.ExtrapolateCreepCurves);
                                double firstBendingDamage = duration / allowedDuration;
                                WACDPmphipb[elemIndex, end, 0] += firstBendingDamage;
                                allowedDuration = mat.GeSrDuration(temperature, 1.35 * creepStresses[1], model.ExtrapolateCreepCurves);
                                double secondBendingDamage = duration / allowedDuration;
                                WACDPmphipb[elemIndex, end, 1] += secondBendingDamage;
                                Output.AddCell(membraneDamage, HiddenString(5792));
                                Output.AddCell(Math.Max(firstBendingDamage, secondBendingDamage), HiddenString(5792));
                            }
                        }

                        Output.WriteCells();
                    }
                    else
                    {
                        if (isBranch)
                        {
                            governingIndex = 1;
                            // The branch secondary stress has no pressure term. Each moment family
                            // adds its primary moment to branchFactor times its secondary moment,
                            // divided by its modulus.
                            elemStresses[1] = firstSif[1] * (primaryMoment + branchFactor * secondaryMoment) / sectionModulus[1] + secondSif[1] * (branchPrimaryMoment + branchFactor * branchSecondaryMoment) / branchModulus;
                        }
                        else
                        {
                            for (int side = 0; side < 2; side++)
                            {
                                if (firstSif[side] == 0)
                                {
                                    continue;
                                }

                                // The secondary pressure term uses DOT minus 1, so a DOT factor of
                                // 1 contributes nothing.
                                double pressureTerm = pressureSif[side] * (dotFactor[side] - 1) * pressure;
                                // Component 2 pairs with the first SIF, component 1 with the
                                // second and component 0 with the third. Each adds the absolute
                                // primary moment to the side's factor times the absolute secondary
                                // moment.
                                momentTerm = Math.Pow(firstSif[side] * (Math.Abs(primaryMoments[2]) + secondaryMomentFactors[side] * Math.Abs(secondaryMoments[2])), 2) + Math.Pow(secondSif[side] * (Math.Abs(primaryMoments[1]) + secondaryMomentFactors[side] * Math.Abs(secondaryMoments[1])), 2) + Math.Pow(thirdSif[side] * (Math.Abs(primaryMoments[0]) + secondaryMomentFactors[side] * Math.Abs(secondaryMoments[0])), 2);
                                momentTerm = Math.Sqrt(momentTerm) / sectionModulus[side];
                                // Pressure and moment terms combine in quadrature. For example, 30
                                // and 40 give 50.
                                stress = Math.Sqrt(Math.Pow(pressureTerm, 2) + Math.Pow(momentTerm, 2));
                                if (stress > elemStresses[1])
                                {
                                    governingIndex = side;
                                    elemStresses[1] = stress;
                                }
                            }
                        }

                        // Secondary slots: 0 is the ratio, 1 the stress, 2 the allowable and 3 the
                        // secondary moment factor used.
                        elemStresses[2] = bendingAllowable;
                        elemStresses[0] = elemStresses[1] / elemStresses[2];
                        elemStresses[3] = isBranch ? branchFactor : secondaryMomentFactors[governingIndex];

                        // Cells follow the secondary header order. Branches write their two
                        // resultant moments in place of per-axis components and a
                        // constant-argument cell where a per-axis column would go.
                        Output.AddCell(pressure, UNIT.Pressure, HiddenString(404));
                        Output.AddCell(pressureSif[governingIndex], HiddenString(408));
                        Output.AddCell(dotFactor[governingIndex] - 1, HiddenString(408));
                        if (isBranch)
                        {
                            Output.AddCell(primaryMoment, UNIT.RMoment, HiddenString(340));
                            Output.AddCell(branchPrimaryMoment, UNIT.RMoment, HiddenString(340));
                            Output.AddCell(9);
                            Output.AddCell(secondaryMoment, UNIT.RMoment, HiddenString(340));
                            Output.AddCell(branchSecondaryMoment, UNIT.RMoment, HiddenString(340));
                            Output.AddCell(9);
                        }
                        else
                        {
                            Output.AddCell(primaryMoments[2], UNIT.RMoment, HiddenString(340));
                            Output.AddCell(primaryMoments[1], UNIT.RMoment, HiddenString(340));
                            Output.AddCell(primaryMoments[0], UNIT.RMoment, HiddenString(340));
                            Output.AddCell(secondaryMoments[2], UNIT.RMoment, HiddenString(340));
                            Output.AddCell(secondaryMoments[1], UNIT.RMoment, HiddenString(340));
                            Output.AddCell(secondaryMoments[0], UNIT.RMoment, HiddenString(340));
                        }

                        Output.AddCell(firstSif[governingIndex], HiddenString(408));
                        Output.AddCell(secondSif[governingIndex], HiddenString(408));
                        if (isBranch)
                        {
                            Output.AddCell(9);
                        }
                        else
                        {
                            Output.AddCell(thirdSif[governingIndex], HiddenString(408));
                        }

                        Output.AddCell(sectionModulus[governingIndex], UNIT.SectionModulus, HiddenString(404));
                        if (isBranch)
                        {
                            Output.AddCell(branchModulus, UNIT.SectionModulus, HiddenString(404));
                            Output.AddCell(branchFactor, HiddenString(408));
                        }
                        else
                        {
                            Output.AddCell(9);
                            Output.AddCell(secondaryMomentFactors[governingIndex], HiddenString(408));
                        }

                        Output.AddCell(elemStresses[1], UNIT.RStress, HiddenString(404));
                        Output.AddCell(elemStresses[2], UNIT.RStress, HiddenString(404));
                        Output.AddCell(elemStresses[0], HiddenString(408));
                        Output.WriteCells();
                    }

                    // Writes this end's vector into its nbStresses-wide slot, then moves both
                    // cursors one end forward, 6 force values per end.
                    Array.Copy(elemStresses, 0, stresses, stressPos, nbStresses);
                    stressPos += nbStresses;
                    forcePos += 6;
                    // The comparison uses >=, so a later end with an equal ratio replaces the
                    // reported element.
                    if (elemStresses[0] >= maxRatio)
                    {
                        maxRatio = elemStresses[0];
                        maxElem = elem;
                    }
                }
            }

            // Runs once over the filled result array after every element in range has been
            // written.
            ExtendBranchStresses(nbStresses, ref stresses, true);
            return true;
        }
    }
}
