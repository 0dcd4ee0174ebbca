/*
 * Computes a cyclic follow-up margin for each end of every checked RCC-MRx element from pairwise
 * load-set ranges, and writes fatigue damage tables from values already computed.
 * CalculateCyclicFollowUp makes three passes over elements firstElem to lastElem. The first pass
 * finds a damage value for each side and load-set pair and adds weighted sums per pair. The second
 * pass reduces those sums to one mean per pair and keeps each side's largest margin. The third
 * pass writes the rows. WriteFatigueDamageTable only formats its arguments. Both methods write
 * through the shared Output object, always adding titles before cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Class implementing code RCC-MRx.
    /// </summary>
    public partial class RCCMRxCode : PipingCode
    {
        /// <summary>
        /// Fills f[element, side, k]: k = 0 holds the largest margin, k = 1 that pair's side
        /// damage, and k = 2 the pair index stored as a double. Pairs are numbered
        /// lexicographically, so with 4 load sets the pairs 0..5 are (0,1), (0,2), (0,3), (1,2),
        /// (1,3), (2,3).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateCyclicFollowUp(double[,] a, double[,,,] b, double[,,,] c, int[] d, int[] e, out double[,,] f)
        {
            int loadSetCount = model.LoadSets.Count;
            // n(n-1)/2 unordered pairs, for example 6 for 4 load sets. With 0 or 1 load set this
            // is 0 and no pairs are evaluated.
            int pairCount = loadSetCount * (loadSetCount - 1) / 2;
            double[,] loadSetValues = new double[loadSetCount, 3];
            double[,] extraValues = new double[9, 3];
            double[] range = new double[3];
            double[,] pairDamage = new double[pairCount, 2];
            // Sized for all elements although only firstElem..lastElem are filled. Entries left at
            // 0 mean no damage was found and are treated that way later.
            double[,,] elementDamage = new double[model.Elements.Count, 2, pairCount];
            f = new double[model.Elements.Count, 2, 3];
            double currentParameter = 0.0;
            double property = 0.0;
            double beta = 0.0;
            double gamma = 0.0;
            RCCMRxMaterial material = null;
            for (int elementIndex = firstElem; elementIndex <= lastElem; elementIndex++)
            {
                Element element = model.Elements[elementIndex];
                if (!IsElementChecked(element) || element.Material.Type != MaterialType.RCCMRx)
                {
                    continue;
                }
                // Material properties are cached across elements. The cache resets only when the
                // material instance changes. Setting NaN forces a reload, because NaN never
                // compares equal to any pair parameter.
                if (!ReferenceEquals(element.Material, material))
                {
                    material = (RCCMRxMaterial)element.Material;
                    currentParameter = double.NaN;
                }
                double length;
                double flexibility;
                Bend bend = element as Bend;
                if (bend != null)
                {
                    // Bends use their arc length and a flexibility value taken from SIFs. Other
                    // elements use the length of DL and a flexibility of 1.
                    length = bend.Angle * bend.Radius;
                    flexibility = SIFs[elementIndex, 2, 3];
                }
                else
                {
                    length = element.DL.Length;
                    flexibility = 1.0;
                }
                // Each end of the element is weighted with half of its length.
                double halfLength = length / 2.0;
                for (int side = 0; side < 2; side++)
                {
                    int block = 2 * elementIndex + side;
                    // Copies the loadSetCount x 3 doubles for this element side, at 8 bytes per
                    // double. This assumes the last two dimensions of b are loadSetCount and 3,
                    // laid out in row-major order after the element and side indexes.
                    Buffer.BlockCopy(b, block * loadSetCount * 3 * 8, loadSetValues, 0, loadSetCount * 3 * 8);
                    // Copies 27 doubles (216 bytes) into a 9 x 3 block for this side. This assumes
                    // c has that shape per element side.
                    Buffer.BlockCopy(c, block * 27 * 8, extraValues, 0, 216);
                    // With MinimumAlways, both sides use the smaller of the two end values of Z
                    // and A. Otherwise each side uses its own value.
                    double modulus = model.ReducerModulus == ReducerModulus.MinimumAlways ? Math.Min(Z[elementIndex, 0], Z[elementIndex, 1]) : Z[elementIndex, side];
                    double area = model.ReducerModulus == ReducerModulus.MinimumAlways ? Math.Min(A[elementIndex, 0], A[elementIndex, 1]) : A[elementIndex, side];
                    // Starts at -1 and is incremented before use, so it follows the lexicographic
                    // numbering even for pairs skipped later.
                    int pair = -1;
                    for (int first = 0; first < loadSetCount - 1; first++)
                    {
                        int firstFlag = model.LoadSets[first].Flag;
                        for (int second = first + 1; second < loadSetCount; second++)
                        {
                            pair++;
                            int secondFlag = model.LoadSets[second].Flag;
                            double bendingRange;
                            double axialRange;
                            // When both load sets have flag 0, the ranges are plain differences of
                            // their own rows. The two bending components are combined as a vector
                            // length.
                            if (firstFlag == 0 && secondFlag == 0)
                            {
                                bendingRange = Math.Sqrt(Math.Pow(loadSetValues[first, 0] - loadSetValues[second, 0], 2.0) + Math.Pow(loadSetValues[first, 1] - loadSetValues[second, 1], 2.0));
                                axialRange = loadSetValues[first, 2] - loadSetValues[second, 2];
                            }
                            else
                            {
                                // A set with a nonzero flag reads its values from the row e gives
                                // for it, instead of its own row.
                                int firstRow = firstFlag != 0 ? e[first] : first;
                                int secondRow = secondFlag != 0 ? e[second] : second;
                                for (int axis = 0; axis < 3; axis++)
                                {
                                    range[axis] = loadSetValues[firstRow, axis] - loadSetValues[secondRow, axis];
                                }
                                // For flag k, the extra row is 3(k-1)+2 of the 9-row block, and it
                                // is used only when d at that same index is positive. For example,
                                // flag 2 selects row 5. Flags above 3 would fall outside the
                                // block.
                                int firstExtra = (firstFlag != 0 && d[3 * (firstFlag - 1) + 2] > 0) ? 3 * (firstFlag - 1) + 2 : -1;
                                int secondExtra = (secondFlag != 0 && d[3 * (secondFlag - 1) + 2] > 0) ? 3 * (secondFlag - 1) + 2 : -1;
                                if (firstExtra != -1 || secondExtra != -1)
                                {
                                    // When an extra row applies, each component becomes the
                                    // absolute difference plus the absolute extra values. This
                                    // makes the range a sum of magnitudes and never a partial
                                    // cancellation.
                                    for (int axis = 0; axis < 3; axis++)
                                    {
                                        range[axis] = Math.Abs(range[axis]);
                                        if (firstExtra != -1)
                                        {
                                            range[axis] += Math.Abs(extraValues[firstExtra, axis]);
                                        }
                                        if (secondExtra != -1)
                                        {
                                            range[axis] += Math.Abs(extraValues[secondExtra, axis]);
                                        }
                                    }
                                }
                                bendingRange = Math.Sqrt(Math.Pow(range[0], 2.0) + Math.Pow(range[1], 2.0));
                                axialRange = range[2];
                            }
                            double squaredStress = Math.Pow(0.79 * flexibility * bendingRange / modulus, 2.0) + Math.Pow(0.87 * axialRange / modulus, 2.0);
                            double stress = Math.Sqrt(squaredStress);
                            // A zero range is skipped before any division, leaving its damage at
                            // 0. That pair then adds nothing to the pair sums and later gives a
                            // margin of 0.
                            if (stress == 0.0)
                            {
                                continue;
                            }
                            // Uses the larger of the two load sets' values in a for this element.
                            // Material lookups run again only when this value changes from the
                            // previous pair.
                            double pairParameter = Math.Max(a[elementIndex, first], a[elementIndex, second]);
                            if (pairParameter != currentParameter)
                            {
                                currentParameter = pairParameter;
                                property = material.GetProperty("Eps_m_moy", currentParameter, 0.0);
                                material.GetCyclicCoefficients(currentParameter, out beta, out gamma);
                            }
                            // The ratio depends on the material property and on PlasticStrain
                            // evaluated with the current beta and gamma.
                            double damage = stress / property / PlasticStrain(stress, beta, gamma);
                            elementDamage[elementIndex, side, pair] = damage;
                            // Column 0 accumulates the weight w = squaredStress · area ·
                            // halfLength, and column 1 accumulates w / damage, over all sides of
                            // all checked elements.
                            pairDamage[pair, 0] += squaredStress * area * halfLength;
                            pairDamage[pair, 1] += squaredStress * area * halfLength / damage;
                        }
                    }
                }
            }
            for (int pair = 0; pair < pairCount; pair++)
            {
                // Converts each pair's sums into a weighted harmonic mean of damage, Σw /
                // Σ(w/damage). For example, weights 1 and 1 with damages 2 and 4 give 2 / 0.75 ≈
                // 2.667. Pairs with no contributions get 0.
                pairDamage[pair, 0] = pairDamage[pair, 1] != 0.0 ? pairDamage[pair, 0] / pairDamage[pair, 1] : 0.0;
            }
            for (int elementIndex = firstElem; elementIndex <= lastElem; elementIndex++)
            {
                Element element = model.Elements[elementIndex];
                if (!IsElementChecked(element) || element.Material.Type != MaterialType.RCCMRx)
                {
                    continue;
                }
                for (int side = 0; side < 2; side++)
                {
                    // Starts below any margin, so the first pair always sets the entry. The strict
                    // > comparison means ties keep the earliest pair.
                    f[elementIndex, side, 0] = double.MinValue;
                    for (int pair = 0; pair < pairCount; pair++)
                    {
                        // Margin is max(mean / sideDamage − 1, 0). With mean 2.667, a side damage
                        // of 2 gives 0.333, and a side damage of 4 gives 0. A side with no damage
                        // for the pair also gives 0.
                        double margin = elementDamage[elementIndex, side, pair] != 0.0 ? Math.Max(pairDamage[pair, 0] / elementDamage[elementIndex, side, pair] - 1.0, 0.0) : 0.0;
                        if (margin > f[elementIndex, side, 0])
                        {
                            f[elementIndex, side, 0] = margin;
                            f[elementIndex, side, 1] = elementDamage[elementIndex, side, pair];
                            f[elementIndex, side, 2] = pair;
                        }
                    }
                }
            }
            Output.RemoveTiles(0);
            Output.AddTitle(AnnotationInterpreter.HiddenString(5812));
            Output.AddTitle();
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(5816));
            Output.AddTitle(AnnotationInterpreter.HiddenString(5820));
            Output.WriteTitles();
            // Writes two rows per element, one per side, including unchecked elements. Those rows
            // carry only the element description.
            for (int elementIndex = firstElem; elementIndex <= lastElem; elementIndex++)
            {
                Element element = model.Elements[elementIndex];
                bool isChecked = IsElementChecked(element) && element.Material.Type == MaterialType.RCCMRx;
                for (int side = 0; side < 2; side++)
                {
                    WriteElementDescription(element, side);
                    if (isChecked)
                    {
                        Output.AddCell(f[elementIndex, side, 0], AnnotationInterpreter.HiddenString(5792));
                        Output.AddCell(f[elementIndex, side, 1], AnnotationInterpreter.HiddenString(5824));
                        // The guard covers the case with no pairs, where the stored index 0 is not
                        // a valid row of pairDamage.
                        int pair = (int)f[elementIndex, side, 2];
                        Output.AddCell(pair < pairCount ? pairDamage[pair, 0] : 0.0, AnnotationInterpreter.HiddenString(5824));
                        int firstLoadSet = 0;
                        int secondLoadSet = 0;
                        int pairEnd = 0;
                        // Decodes the lexicographic pair index back into load sets. pairEnd is the
                        // count of pairs whose first set is at most first. For 4 sets and pair 4:
                        // pairEnd goes 3, then 5, so first = 1 and second = 4 − (5 − 4) = 3,
                        // giving (1,3).
                        for (int first = 0; first < loadSetCount - 1; first++)
                        {
                            pairEnd += loadSetCount - first - 1;
                            if (pair < pairEnd)
                            {
                                firstLoadSet = first;
                                secondLoadSet = loadSetCount - (pairEnd - pair);
                                break;
                            }
                        }
                        // Load sets are printed 1-based.
                        Output.AddCell(firstLoadSet + 1, AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(secondLoadSet + 1, AnnotationInterpreter.HiddenString(4888));
                    }
                    Output.WriteCells();
                }
            }
        }

        /// <summary>
        /// Prints two tables with one line per row of a, then one or two summary lines built from
        /// the scalar arguments. The creep-related columns and the second summary appear only when
        /// NegligibleCreep is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteFatigueDamageTable(double[,] a, int[] b, double c, double d, double e, double f, double h, double i, double j, Dictionary<StaticCase, int> k, double l, double m, double n, double p, double q, double r)
        {
            Output.RemoveTiles(4);
            Output.AddTitle("Primary and secondary loading set 1");
            Output.AddTitle("Nominal membrane stresses due to load case");
            Output.AddTitle();
            Output.AddTitle("Number of cycles");
            Output.AddTitle("Temperature");
            Output.AddTitle("Fatigue initiation dommage");
            Output.WriteTitles();
            // Column 0 of a holds the first load-set index, and -1 marks an unused row. That row
            // is skipped in both tables. Column 1 holds the other load-set index.
            int length = a.GetLength(0);
            for (int row = 0; row < length; row++)
            {
                int first = (int)a[row, 0];
                if (first == -1)
                {
                    continue;
                }
                int other = (int)a[row, 1];
                Output.AddCell("Between LS" + (first + 1) + " and LS" + (other + 1) + " range:");
                Output.AddCell(a[row, 10], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                // Columns 12 to 15 use -1 to mean no value, printed as "N/A".
                if (a[row, 12] != -1.0)
                {
                    Output.AddCell(a[row, 12], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                }
                else
                {
                    Output.AddCell("N/A");
                }
                if (a[row, 13] != -1.0)
                {
                    Output.AddCell(a[row, 13], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                }
                else
                {
                    Output.AddCell("N/A");
                }
                Output.AddCell(a[row, 11], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                if (a[row, 14] != -1.0)
                {
                    Output.AddCell(a[row, 14], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                }
                else
                {
                    Output.AddCell("N/A");
                }
                if (a[row, 15] != -1.0)
                {
                    Output.AddCell(a[row, 15], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                }
                else
                {
                    Output.AddCell("N/A");
                }
                Output.WriteCells();
            }
            Output.RemoveTiles(4);
            Output.AddTitle("Primary and secondary loading set 2");
            Output.AddTitle("Fatigue parameters");
            Output.AddTitle();
            if (NegligibleCreep)
            {
                Output.AddTitle("(Se;sp)galb");
                Output.AddTitle("Nominal membrane stress intensity");
                Output.AddTitle("Maximum instantaneous total secondary strain");
            }
            else
            {
                Output.AddTitle("(Se;sp)galb");
                Output.AddTitle("Nominal membrane stress intensity");
                Output.AddTitle("Maximum rate independant strain");
            }
            Output.WriteTitles();
            for (int row = 0; row < length; row++)
            {
                int first = (int)a[row, 0];
                if (first == -1)
                {
                    continue;
                }
                int other = (int)a[row, 1];
                Output.AddCell("Between LS" + (first + 1) + " and LS" + (other + 1) + " range:");
                Output.AddCell(a[row, 2], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(a[row, 3], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(a[row, 4], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(a[row, 5], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(a[row, 6], AnnotationInterpreter.HiddenString(5792));
                Output.AddCell(a[row, 7], AnnotationInterpreter.HiddenString(5792));
                Output.AddCell(a[row, 8], UNIT.RStrain, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(FormatCycle(a[row, 9]));
                if (!NegligibleCreep)
                {
                    // Reads one column group per load set of the pair. Each group's columns come
                    // from the creepCycleColumns, creepStrainColumns and serializerSpecification
                    // arrays, each indexed by side.
                    for (int side = 0; side < 2; side++)
                    {
                        if (a[row, creepCycleColumns[side]] != 0.0)
                        {
                            // Side 0 refers to the first load set and side 1 to the other. The
                            // pressure case of that set is the one reported.
                            int key = ((side == 0) ? first : other);
                            StaticCase staticCase = model.LoadSets[key].PressureCase;
                            Output.AddCell(staticCase.Number, AnnotationInterpreter.HiddenString(4888));
                            // Divides the case duration by its count in k. The Dictionary indexer
                            // throws KeyNotFoundException if the case is missing from k.
                            Output.AddCell(staticCase.Duration / k[staticCase], AnnotationInterpreter.HiddenString(5844));
                            Output.AddCell(a[row, creepStrainColumns[side]], UNIT.RStrain, AnnotationInterpreter.HiddenString(4660));
                            Output.AddCell(FormatCycle(a[row, creepCycleColumns[side]]));
                            Output.AddCell(a[row, serializerSpecification[side]], AnnotationInterpreter.HiddenString(4892));
                        }
                        else
                        {
                            Output.AddCell(50);
                        }
                    }
                }
                Output.WriteCells();
            }
            Output.WriteLine();
            Output.WriteLine();
            Output.WriteLine("Equivalent stress intensity (see 3.8) case 1");
            Output.WriteLine();
            Output.WriteLine("(Pm)galb: PRM");
            Output.WriteLine("Spsn: FLS_Range");
            Output.AddCell(c, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            Output.AddCell(d, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            Output.AddCell(e, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            Output.AddCell(f, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            Output.AddCell(h, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            Output.AddCell(i, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            Output.AddCell(j, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
            // The ratios are plain double divisions, so a zero divisor prints Infinity or NaN
            // rather than throwing.
            Output.AddCell(f / i, AnnotationInterpreter.HiddenString(5896));
            Output.AddCell(h / j, AnnotationInterpreter.HiddenString(5896));
            Output.WriteCells();
            // The second summary reuses c, e and f from the first, and adds the creep-related
            // values l through r.
            if (!NegligibleCreep)
            {
                Output.WriteLine();
                Output.WriteLine();
                Output.WriteLine("Equivalent stress intensity (see 3.8) case 2");
                Output.WriteLine();
                Output.WriteLine("(Se): SEB");
                Output.WriteLine("Spsn: FLS_Range");
                Output.AddCell(c, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(l, UNIT.RStress, AnnotationInterpreter.HiddenString(5912));
                Output.AddCell(e, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(f, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(m, UNIT.RStress, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(n, UNIT.RStrain, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(p, UNIT.RStrain, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(q, UNIT.RStrain, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(r, UNIT.RStrain, AnnotationInterpreter.HiddenString(5892));
                Output.AddCell(n / q, AnnotationInterpreter.HiddenString(5896));
                Output.AddCell(p / r, AnnotationInterpreter.HiddenString(5896));
                Output.WriteCells();
            }
        }
    }
}
