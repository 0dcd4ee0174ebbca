/*
 * Computes thermal transient stresses at piping points step by step, keeps the extreme value of
 * each of eight stress terms, and turns those extremes into ranges between load sets for fatigue
 * checks. It also holds helpers for Ke constants, an ovality correction, ordering of load set
 * pairs, fatigue curve interpolation and report headers. CalculateTransientStresses fills
 * str[term, side, field] with side 0 as maximum and side 1 as minimum. Fields are 0 value, 1 time,
 * 2 discontinuity, 3 dT1, 4 gradient. The two range methods read a five-dimensional array with
 * that same side and field layout, plus steady components at indices 8 to 11, which match what
 * strc[8..11] receives.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class PipingCode : CalculationCode
    {
        /// <summary>
        /// Walks every row of resultsA, read as time, temperature and three further columns. When
        /// resultsB is given, its temperature is linearly interpolated to each A time. str needs at
        /// least 8×2×5 entries and strc at least 12. grossDisc, when present, replaces the computed
        /// discontinuity stress.
        /// </summary>
        protected void CalculateTransientStresses(Piping pipingA, Piping pipingB, List<double[]> resultsA, List<double[]> resultsB, GrossDisc grossDisc, double EA, double EB, double alphaA, double alphaB, double C3, double K3, double C3P, double TRoom, bool trueRange, double[,,] str, double[] strc)
        {
            double poisson = pipingA.Material.Poisson;

            // Seeds maxima with MinValue and minima with MaxValue so the first evaluated step
            // replaces both.
            for (int n = 0; n < 8; n++)
            {
                str[n, 0, 0] = double.MinValue;
                str[n, 1, 0] = double.MaxValue;
            }

            double discStress = 0d;
            double dt1Stress = 0d;
            double dt2Stress = 0d;
            double dt3Stress = 0d;
            double averageE = (EA + EB) / 2d;
            int indexA = 0;
            // indexB starts at 1 so indexB - 1 is always a valid row, which requires resultsB to
            // have at least one row.
            int indexB = 1;
            double tempA = 0d;
            double tempB = 0d;
            double time = 0d;
            double[] row = null;

            while (true)
            {
                if (indexA < resultsA.Count)
                {
                    row = resultsA[indexA];
                    time = row[0];
                    tempA = row[1];
                    if (resultsB != null)
                    {
                        // Moves indexB to the first B row later than time. For example, B rows
                        // (0,20) and (10,120) with A time 4 leave indexB at 1, giving tempB = 20 +
                        // 4·100/10 = 60. An A time before B's first row extrapolates along the
                        // first B segment.
                        while (indexB < resultsB.Count && time >= resultsB[indexB][0])
                            indexB++;

                        // Past the end of B, the last B temperature is held.
                        if (indexB == resultsB.Count)
                        {
                            tempB = resultsB[indexB - 1][1];
                        }
                        else
                        {
                            double time1 = resultsB[indexB - 1][0];
                            double time2 = resultsB[indexB][0];
                            tempB = resultsB[indexB - 1][1] + (time - time1) * (resultsB[indexB][1] - resultsB[indexB - 1][1]) / (time2 - time1);
                        }
                    }
                    indexA++;
                }
                else
                {
                    // After A is exhausted, one extra pass runs with A's last row and time against
                    // B's final temperature. indexB is then at the end, so the next pass breaks.
                    if (resultsB == null || indexB == resultsB.Count)
                        break;
                    indexB = resultsB.Count;
                    tempB = resultsB[indexB - 1][1];
                }

                strc[0] = row[2];

                // Outside 'R', the passed-in EA and alphas are used for every step, with an
                // average modulus. For example, E 200000, both alphas 1.2e-5, tA 120, tB 60 and
                // TRoom 20 give 200000·(0.0012 − 0.00048) = 144.
                if (Code != 'R')
                {
                    if (grossDisc != null)
                        discStress = grossDisc.Stress;
                    else if (resultsB != null)
                        discStress = averageE * (alphaA * (tempA - TRoom) - alphaB * (tempB - TRoom));
                    else
                        discStress = 0d;
                }
                else
                {
                    if (resultsA.Count > 1)
                    {
                        // EA and alphaA are re-read at tempA only when A has more than one row.
                        // The overwritten parameters carry over to later steps.
                        EA = pipingA.Material.GetProperty(AnnotationInterpreter.HiddenString(1284), tempA, 0d);
                        alphaA = pipingA.Material.GetProperty(AnnotationInterpreter.HiddenString(2552), tempA, 0d);
                    }
                    if (grossDisc != null)
                    {
                        discStress = grossDisc.Stress;
                    }
                    else if (resultsB != null)
                    {
                        EB = pipingB.Material.GetProperty(AnnotationInterpreter.HiddenString(1284), tempB, 0d);
                        alphaB = pipingB.Material.GetProperty(AnnotationInterpreter.HiddenString(2552), tempB, 0d);
                        // Under 'R', each side uses its own modulus and expansion product instead
                        // of an averaged modulus.
                        discStress = EA * alphaA * (tempA - TRoom) - EB * alphaB * (tempB - TRoom);
                    }
                    else
                    {
                        discStress = 0d;
                    }
                }

                // For example, EA·alphaA = 2.4, row[2] = 10 and poisson 0.3 give 24/1.4 ≈ 17.14.
                // Terms 1 and 2 are the plus and minus combinations of this with the scaled
                // discontinuity.
                dt1Stress = EA * alphaA * row[2] / (2d * (1d - poisson));
                strc[1] = C3 * discStress + dt1Stress;
                strc[2] = C3 * discStress - dt1Stress;

                // Terms 3 and 4 combine K3·dt1 with the row[3] gradient. Terms 5 and 6 do the same
                // with row[4], using the opposite sign of the gradient.
                dt2Stress = EA * alphaA * row[3] / (1d - poisson);
                double innerPart = K3 * dt1Stress - dt2Stress;
                strc[3] = C3 * K3 * discStress + innerPart;
                strc[4] = C3 * K3 * discStress - innerPart;

                dt3Stress = EA * alphaA * row[4] / (1d - poisson);
                double outerPart = K3 * dt1Stress + dt3Stress;
                strc[5] = C3 * K3 * discStress + outerPart;
                strc[6] = C3 * K3 * discStress - outerPart;

                strc[7] = C3P * discStress;

                // Without trueRange only magnitudes matter. Each plus/minus pair collapses to its
                // larger absolute value, and the stored components also become absolute.
                if (!trueRange)
                {
                    strc[0] = Math.Abs(strc[0]);
                    strc[1] = Math.Max(Math.Abs(strc[1]), Math.Abs(strc[2]));
                    strc[2] = strc[1];
                    strc[3] = Math.Max(Math.Abs(strc[3]), Math.Abs(strc[4]));
                    strc[4] = strc[3];
                    strc[5] = Math.Max(Math.Abs(strc[5]), Math.Abs(strc[6]));
                    strc[6] = strc[5];
                    strc[7] = Math.Abs(strc[7]);
                    discStress = Math.Abs(discStress);
                    dt1Stress = Math.Abs(dt1Stress);
                    dt2Stress = Math.Abs(dt2Stress);
                    dt3Stress = Math.Abs(dt3Stress);
                }

                for (int t = 0; t < 8; t++)
                {
                    // The field 4 gradient is dt3 for terms 5 and 6, dt2 for terms 3 and 4, and
                    // zero for the rest.
                    double gradStress = t == 5 || t == 6 ? dt3Stress : t == 3 || t == 4 ? dt2Stress : 0d;
                    // Strict comparisons keep the earliest time when later steps tie an extreme.
                    if (strc[t] > str[t, 0, 0])
                    {
                        str[t, 0, 0] = strc[t];
                        str[t, 0, 1] = time;
                        str[t, 0, 2] = discStress;
                        str[t, 0, 3] = dt1Stress;
                        str[t, 0, 4] = gradStress;
                    }
                    if (strc[t] < str[t, 1, 0])
                    {
                        str[t, 1, 0] = strc[t];
                        str[t, 1, 1] = time;
                        str[t, 1, 2] = discStress;
                        str[t, 1, 3] = dt1Stress;
                        str[t, 1, 4] = gradStress;
                    }
                }
            }

            // These hold the components of the last evaluated step, not those of any extreme.
            strc[8] = discStress;
            strc[9] = dt1Stress;
            strc[10] = dt2Stress;
            strc[11] = dt3Stress;
        }

        /// <summary>
        /// For each term from fromThIndex to toThIndex, pairs lset1's maximum with lset2's minimum
        /// and lset1's minimum with lset2's maximum. It keeps the largest absolute difference with
        /// its times and component ranges. For example, lset1 150/−30 and lset2 80/−60 give 210
        /// from lset1's maximum and lset2's minimum. If every difference is zero, all outputs stay
        /// zero.
        /// </summary>
        protected void TrueThermalRange(double[,,,,] thermalStresses, int fitIndex, int lset1, int lset2, int fromThIndex, int toThIndex, out double stressRange, out double time1, out double time2, out double discRange, out double gradDT1Range, out double gradDT2Range)
        {
            stressRange = 0d;
            time1 = 0d;
            time2 = 0d;
            discRange = 0d;
            gradDT1Range = 0d;
            gradDT2Range = 0d;

            for (int th = fromThIndex; th <= toThIndex; th++)
            {
                for (int side1 = 0; side1 < 2; side1++)
                {
                    int side2 = side1 == 0 ? 1 : 0;
                    double range = Math.Abs(thermalStresses[lset1, fitIndex, th, side1, 0] - thermalStresses[lset2, fitIndex, th, side2, 0]);
                    if (range > stressRange)
                    {
                        stressRange = range;
                        time1 = thermalStresses[lset1, fitIndex, th, side1, 1];
                        time2 = thermalStresses[lset2, fitIndex, th, side2, 1];
                        discRange = Math.Abs(thermalStresses[lset1, fitIndex, th, side1, 2] - thermalStresses[lset2, fitIndex, th, side2, 2]);
                        gradDT1Range = Math.Abs(thermalStresses[lset1, fitIndex, th, side1, 3] - thermalStresses[lset2, fitIndex, th, side2, 3]);
                        gradDT2Range = Math.Abs(thermalStresses[lset1, fitIndex, th, side1, 4] - thermalStresses[lset2, fitIndex, th, side2, 4]);
                    }
                }
            }
        }

        /// <summary>
        /// Compares lset1's transient extremes with a single steady value per term from lset2.
        /// time2 stays −1 because the steady side carries no time.
        /// </summary>
        protected void TrueSteadyThermalRange(double[,,,,] thermalStresses, double[,,] steadyThermalStresses, int fitIndex, int lset1, int lset2, int fromThIndex, int toThIndex, out double stressRange, out double time1, out double time2, out double discRange, out double gradDT1Range, out double gradDT2Range)
        {
            stressRange = 0d;
            time1 = 0d;
            time2 = -1d;
            discRange = 0d;
            gradDT1Range = 0d;
            gradDT2Range = 0d;

            for (int th = fromThIndex; th <= toThIndex; th++)
            {
                double steadyDisc = steadyThermalStresses[lset2, fitIndex, 8];
                double steadyDT1 = steadyThermalStresses[lset2, fitIndex, 9];

                double steadyDT2;
                // Picks the steady gradient component by the same term rule used when the extremes
                // were stored.
                if (th == 5 || th == 6)
                    steadyDT2 = steadyThermalStresses[lset2, fitIndex, 11];
                else if (th == 3 || th == 4)
                    steadyDT2 = steadyThermalStresses[lset2, fitIndex, 10];
                else
                    steadyDT2 = 0d;

                for (int side = 0; side < 2; side++)
                {
                    double range = Math.Abs(thermalStresses[lset1, fitIndex, th, side, 0] - steadyThermalStresses[lset2, fitIndex, th]);
                    if (range > stressRange)
                    {
                        stressRange = range;
                        time1 = thermalStresses[lset1, fitIndex, th, side, 1];
                        discRange = Math.Abs(thermalStresses[lset1, fitIndex, th, side, 2] - steadyDisc);
                        gradDT1Range = Math.Abs(thermalStresses[lset1, fitIndex, th, side, 3] - steadyDT1);
                        gradDT2Range = Math.Abs(thermalStresses[lset1, fitIndex, th, side, 4] - steadyDT2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fixed constant pair chosen by material type: carbon steel gets 3 and 0.2,
        /// low-alloy or martensitic gets 2 and 0.2, and every other type gets 1.7 and 0.3.
        /// </summary>
        protected void KeFactors(Material material, out double mKe, out double nKe)
        {
            if (material.Type == MaterialType.CarbonSteel)
            {
                mKe = 3d;
                nKe = 0.2;
            }
            else if (material.Type == MaterialType.LowAlloySteel || material.Type == MaterialType.MartensiticSteel)
            {
                mKe = 2d;
                nKe = 0.2;
            }
            else
            {
                mKe = 1.7;
                nKe = 0.3;
            }
        }

        /// <summary>
        /// Returns 1 unless the section's ovalization option is Elliptical or Discontinuity.
        /// </summary>
        protected double OvalityCorrection(PipeSection section, Material material, OperatingCondition desn, double TRoom)
        {
            double correction = 1d;

            if (section.OvalizationOption == OvalizationOption.Elliptical)
            {
                // A zero ratio falls back to 0.08. For example, ratio 0.08, D/t 20, pressure 10
                // and modulus 200000 give 0.455·8000·10/200000 = 0.182, so the correction is 1 +
                // 0.12/1.182 ≈ 1.10.
                double ratio = section.OvalizationRatio == 0d ? 0.08 : section.OvalizationRatio;
                double youngModulus = material.GetProperty(AnnotationInterpreter.HiddenString(1284), TRoom, 0d);
                correction = 1d + 1.5 * ratio / (1d + 0.455 * Math.Pow(section.Diameter / section.Thickness, 3d) * desn.Pressure / youngModulus);
            }
            else if (section.OvalizationOption == OvalizationOption.Discontinuity)
            {
                double factor = material.Type == MaterialType.AusteniticSteel || material.Type == MaterialType.NickelChromeSteel ? 2.7 : 2d;
                double property = material.GetProperty(AnnotationInterpreter.HiddenString(2768), desn.Temperature, 0d);
                // The factor is 2.7 for austenitic or nickel-chrome material and 2 otherwise. It
                // is applied to the property looked up at design temperature, relative to
                // P·D/(2t).
                correction = 1d + factor * property / (desn.Pressure * section.Diameter / section.Thickness / 2d);
            }

            return correction;
        }

        /// <summary>
        /// Fills SOrder with 0..nbLSetPairs−1 sorted by column index of R. Negated keys give
        /// descending order. Array.Sort is not stable, so tied pairs have no guaranteed order.
        /// </summary>
        protected void OrderLoadSetPairs(double[,] R, int nbLSetPairs, int index, bool ascending, int[] SOrder)
        {
            double[] keys = new double[nbLSetPairs];
            int sign = ascending ? 1 : -1;

            for (int i = 0; i < nbLSetPairs; i++)
            {
                keys[i] = R[i, index] * sign;
                SOrder[i] = i;
            }

            Array.Sort<double, int>(keys, SOrder);
        }

        /// <summary>
        /// SA holds ascending amplitudes and CY the matching cycle counts. Amplitudes above the
        /// last point return 1. Below the first point, it returns CY[0] unless extrapolation is
        /// enabled. A zero amplitude then returns infinity, and other values extend the first
        /// segment.
        /// </summary>
        protected double FatigueCurveInterpolation(IList<double> SA, IList<double> CY, double salt)
        {
            if (salt > SA[SA.Count - 1])
                return 1d;

            int i = 1;
            if (salt < SA[0])
            {
                if (!model.ExtrapolateFatigueCurves)
                    return CY[0];
                if (salt == 0d)
                    return double.PositiveInfinity;
            }
            else
            {
                for (; i < SA.Count; i++)
                {
                    if (salt <= SA[i])
                        break;
                }
            }

            // Log-log interpolation. With SA 100 and 200, CY 1e6 and 1e5, and salt 141.42, the
            // exponent is 0.5, the ratio is 10^0.5, and the result truncates to 316227. Exact hits
            // on SA points return their CY value.
            double exponent = Math.Log10(SA[i] / salt) / Math.Log10(SA[i] / SA[i - 1]);
            double ratio = Math.Pow(CY[i - 1] / CY[i], exponent);
            return Math.Truncate(CY[i] * ratio);
        }

        /// <summary>
        /// Infinite counts, counts of at least 1e9, and smaller counts each use a separate format
        /// string.
        /// </summary>
        protected string FormatCycle(double n)
        {
            if (double.IsPositiveInfinity(n))
                return AnnotationInterpreter.HiddenString(7708);
            if (n >= 1e+09)
                return string.Format(AnnotationInterpreter.HiddenString(7712), n);
            return string.Format(AnnotationInterpreter.HiddenString(7716), n);
        }

        /// <summary>
        /// Clears output via RemoveTiles(0). A branch title names only the node, while an element
        /// title names its upper-cased description, both end nodes and the node. A units line
        /// follows, and under 'R' it lists strain and duration units in place of temperature. Blank
        /// titles separate the parts.
        /// </summary>
        protected void WriteFatigueHeader(Element elem, Node node, bool isBranch)
        {
            Output.RemoveTiles(0);

            if (isBranch)
            {
                Output.AddTitle(AnnotationInterpreter.HiddenString(7720) + node.Name);
            }
            else
            {
                Output.AddTitle(AnnotationInterpreter.HiddenString(7724) + elem.Description.ToUpper() + AnnotationInterpreter.HiddenString(4884) + elem.Node1.Name + AnnotationInterpreter.HiddenString(16) + elem.Node2.Name + AnnotationInterpreter.HiddenString(7728) + node.Name);
            }
            Output.AddTitle();

            if (Code != 'R')
            {
                Output.AddTitle(AnnotationInterpreter.HiddenString(5964) + model.OutUnits.GetUnitLabel(UNIT.RStress) + AnnotationInterpreter.HiddenString(7672) + model.OutUnits.GetUnitLabel(UNIT.Temperature) + AnnotationInterpreter.HiddenString(7732) + model.OutUnits.GetUnitLabel(UNIT.Pressure) + AnnotationInterpreter.HiddenString(7736) + model.OutUnits.GetUnitLabel(UNIT.RMoment));
            }
            else
            {
                Output.AddTitle(AnnotationInterpreter.HiddenString(5964) + model.OutUnits.GetUnitLabel(UNIT.RStress) + AnnotationInterpreter.HiddenString(5968) + model.OutUnits.GetUnitLabel(UNIT.RStrain) + AnnotationInterpreter.HiddenString(7740) + model.OutUnits.GetUnitLabel(UNIT.Duration) + AnnotationInterpreter.HiddenString(7732) + model.OutUnits.GetUnitLabel(UNIT.Pressure) + AnnotationInterpreter.HiddenString(7736) + model.OutUnits.GetUnitLabel(UNIT.RMoment));
            }
            Output.AddTitle();
        }
    }
}
