/*
 * Supports fatigue checks for this piping code: it verifies that load sets pair up by situation,
 * turns an alternating stress into allowable cycles, computes a thermal ratchet limit and adds up
 * a cumulative usage factor. Allowable cycles come from a material's own curve when one is
 * attached, otherwise from built-in ferritic or austenitic tables that the static constructor
 * fills before any instance method reads them. The schedule matrix pairs two load sets by index in
 * columns 0 and 1. ShareSituationMaxima raises columns 6 and 12 across related rows.
 * CumulativeUsageFactor reads columns 7, 8 and 24 and uses up cycles from a per-call copy of each
 * load set's NbCycles, so the order of the candidate rows changes the result.
 */
using Obdanix.Helper;
using Obdanix.Resolver;
using Obdanix.Wrappers;
using System;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCM1Code : PipingCode
    {
        /// <summary>
        /// Requires every situation number to be positive and shared by exactly two load sets with
        /// equal NbCycles. Partners found by the inner scan are marked in flags, so they are never
        /// checked again as a starting set. It stops at the first problem with one warning and
        /// false. For example, situations 1, 1, 2 pass set 0 but fail at set 2 with no partner. An
        /// empty list returns true.
        /// </summary>
        private bool CheckSituationPairs()
        {
            bool[] flags = new bool[model.LoadSets.Count];

            for (int i = 0; i < model.LoadSets.Count; ++i)
            {
                if (flags[i])
                {
                    continue;
                }

                LoadSet loadSet = model.LoadSets[i];

                if (loadSet.Situation <= 0)
                {
                    // The warning gets the 1-based position of the load set and its title.
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5536), i + 1, loadSet.Title));
                    return false;
                }

                int sum = 0;

                for (int j = i + 1; j < model.LoadSets.Count; ++j)
                {
                    if (flags[j] || model.LoadSets[j].Situation != loadSet.Situation)
                    {
                        continue;
                    }

                    ++sum;

                    flags[j] = true;

                    // A cycle mismatch fails at once, before the rest of the partners are counted.
                    if (model.LoadSets[j].NbCycles != loadSet.NbCycles)
                    {
                        Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5540), loadSet.Situation));

                        return false;
                    }
                }

                // Only one partner is accepted: zero partners and two or more partners both fall
                // through to the warning below.
                if (sum == 1)
                {
                    continue;
                }

                Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5544), loadSet.Situation));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the result of FatigueCurveInterpolation for the stress Sam, using the material's
        /// curve or one of the two built-in tables.
        /// </summary>
        private double AllowableCycles(Material material, double Sam, double Kf)
        {
            RegularMaterial regularMaterial = material as RegularMaterial;

            // A material-specific curve takes priority, and Sam goes in unscaled, with neither the
            // modulus nor Kf applied.
            if (regularMaterial != null && regularMaterial.FatigueCurve != null)
            {
                return FatigueCurveInterpolation(regularMaterial.FatigueCurve.Keys, regularMaterial.FatigueCurve.Values, Sam);
            }

            double[] NS;
            double[] curve;
            double elasticityModulus;

            // Martensitic steel uses the ferritic table only when Edition is 12 or higher. Earlier
            // editions of it, and every other material type, use the austenitic table.
            if (material.Type == MaterialType.CarbonSteel
                || material.Type == MaterialType.LowAlloySteel
                || (material.Type == MaterialType.MartensiticSteel && Edition >= 12))
            {
                curve = _ferriticCurveStresses;
                NS = _ferriticCurveCycles;
                elasticityModulus = 2.07E+11;
            }
            else
            {
                curve = _austeniticCurveStresses;
                NS = _austeniticCurveCycles;
                elasticityModulus = 1.79E+11;
            }

            // Example: with Sam 500 and Kf 2 on the ferritic table, 500 × 1E-06 × 2.07E+11 / 2
            // gives 5.175E+07.
            double fatigueFactor = Sam * 1E-06 * elasticityModulus / Kf;

            return FatigueCurveInterpolation(curve, NS, fatigueFactor);
        }

        private double ThermalRatchetLimit(double internalPressure, double outerDiameter, double sy, double sm, double k, double sha)
        {
            // The larger of sy and 1.5·sm is the reference stress. For example, with sy 180 and sm
            // 140, s is 210.
            double s = Math.Max(sy, 1.5 * sm);

            double m = internalPressure * outerDiameter / s;

            double y;

            // The pieces meet at m = 0.5, where both give 2. At m = 0.75, y is 1, and from m = 1
            // upward y is 0. Zero pressure makes m zero, and 1/m is then positive infinity in
            // double arithmetic.
            if (m <= 0.5)
            {
                y = 1.0 / m;
            }
            else if (m <= 1.0)
            {
                y = 4 * (1 - m);
            }
            else
            {
                y = 0.0;
            }

            // Example: with s 200, m 0.25 (so y is 4), k 1 and sha 100, the limit is 4 × 200 × 1.4
            // / 100 = 11.2.
            return y * s * 1.4 / (k * sha);
        }

        /// <summary>
        /// Rows n through N inclusive are compared with each other, so N must be a valid row index.
        /// Column values are turned into load set indices before the model is read.
        /// </summary>
        private void ShareSituationMaxima(double[,] schedule, int n, int N)
        {
            for (int current = n; current <= N; ++current)
            {
                int BEGIN = (int)schedule[current, 0];

                int END = (int)schedule[current, 1];

                int situationBegin = model.LoadSets[BEGIN].Situation;

                int situationEnd = model.LoadSets[END].Situation;

                double localSecm = schedule[current, 6];

                double maxr = schedule[current, 12];

                for (int other = n; other <= N; ++other)
                {
                    if (other == current)
                    {
                        continue;
                    }

                    int otherBegin = (int)schedule[other, 0];

                    int otherEnd = (int)schedule[other, 1];

                    int tempSituationBegin = model.LoadSets[otherBegin].Situation;

                    int tempSituationEnd = model.LoadSets[otherEnd].Situation;

                    // Another row matches when both of its ends lie in the current row's pair of
                    // situations. For a current pair (1,2), rows (2,1) and (1,1) match, but (1,3)
                    // does not.
                    if ((tempSituationBegin == situationBegin || tempSituationBegin == situationEnd)
                        && (tempSituationEnd == situationBegin || tempSituationEnd == situationEnd))
                    {
                        localSecm = Math.Max(localSecm, schedule[other, 6]);

                        maxr = Math.Max(maxr, schedule[other, 12]);
                    }
                }

                // The maxima are written back in place, so rows handled later compare against
                // values already raised by earlier rows.
                schedule[current, 6] = localSecm;

                schedule[current, 12] = maxr;
            }
        }

        /// <summary>
        /// Adds up cycles divided by column 8 over the candidate rows in order, and can also write
        /// them as a table. Each row normally uses up the smaller remaining cycle count of its two
        /// load sets.
        /// </summary>
        private double CumulativeUsageFactor(bool writeTable, double[,] schedule, int[] candidates)
        {
            var loadSetCount = model.LoadSets.Count;

            var n = candidates.Length;

            // A working copy of the cycle counts: the deductions below change only this array,
            // never the model.
            var NS = new int[loadSetCount];

            for (int i = 0; i < model.LoadSets.Count; ++i)
            {
                NS[i] = model.LoadSets[i].NbCycles;
            }

            if (writeTable)
            {
                model.OutUnits.GetUnitMultiplier(UNIT.RStress);

                Output.RemoveTiles(4);
                Output.AddTitle(AnnotationInterpreter.HiddenString(4852));
                Output.AddTitle(AnnotationInterpreter.HiddenString(4856));
                Output.AddTitle();
                Output.AddTitle(AnnotationInterpreter.HiddenString(4860));
                Output.AddTitle(AnnotationInterpreter.HiddenString(4864));
                Output.AddTitle(AnnotationInterpreter.HiddenString(4868));
                Output.WriteTitles();
            }

            int index;

            double sum = 0;

            for (int i = 0; i < n; ++i)
            {
                index = candidates[i];

                var BEGIN = (int)schedule[index, 0];

                var END = (int)schedule[index, 1];

                // A nonzero value in column 24 replaces the computed count. A negative value there
                // is a fixed count that uses up no cycles.
                var minimum = (int)schedule[index, 24];

                if (minimum == 0)
                {
                    // Example: with 100 cycles left on BEGIN and 40 on END, minimum is 40. The
                    // clamp stops a negative remainder from giving a negative count.
                    minimum = Math.Max(0, Math.Min(NS[BEGIN], NS[END]));
                }

                // Rows with no cycles left add nothing and write no table row.
                if (minimum == 0)
                    continue;

                if (writeTable)
                {
                    Output.AddCell(string.Format(AnnotationInterpreter.HiddenString(4872), BEGIN + 1) +
                        AnnotationInterpreter.HiddenString(4876) +
                        string.Format(AnnotationInterpreter.HiddenString(4880), END + 1) +
                        AnnotationInterpreter.HiddenString(4884));

                    Output.AddCell(schedule[index, 7],
                        UNIT.RStress,
                        AnnotationInterpreter.HiddenString(4660));

                    // With a fixed count, the same value fills all three cycle columns, since
                    // neither load set is reduced.
                    if (minimum < 0)
                    {
                        Output.AddCell(-minimum, AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(-minimum, AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(-minimum, AnnotationInterpreter.HiddenString(4888));

                        Output.AddCell(FormatCycle(schedule[index, 8]));

                        Output.AddCell(-minimum / schedule[index, 8], AnnotationInterpreter.HiddenString(4892));

                        if (BEGIN == -1)
                        {
                            Output.AddCell(AnnotationInterpreter.HiddenString(5548));
                        }
                        else
                        {
                            Output.AddCell(AnnotationInterpreter.HiddenString(5552));
                        }

                        Output.WriteCells();

                        Output.WriteLine(AnnotationInterpreter.HiddenString(5556));
                    }
                    else
                    {
                        Output.AddCell(NS[BEGIN], AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(NS[END], AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(minimum, AnnotationInterpreter.HiddenString(4888));

                        Output.AddCell(FormatCycle(schedule[index, 8]));

                        Output.AddCell(minimum / schedule[index, 8], AnnotationInterpreter.HiddenString(4892));

                        if (schedule[index, 24] != 0)
                        {
                            Output.AddCell(AnnotationInterpreter.HiddenString(5560));
                        }

                        Output.WriteCells();

                        // A second line shows what each load set has left after this row's
                        // deduction.
                        Output.AddCell(20);
                        Output.AddCell(NS[BEGIN] - minimum, AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(NS[END] - minimum, AnnotationInterpreter.HiddenString(4888));

                        Output.WriteCells();
                    }
                }

                // Continuing the example, NS becomes 60 and 0, so a later row that uses END gets a
                // minimum of 0 and is skipped.
                if (minimum > 0)
                {
                    NS[BEGIN] -= minimum;

                    NS[END] -= minimum;
                }
                else
                {
                    minimum = -minimum;
                }

                // The int count divided by the double in column 8 gives a double, so 40 against
                // 1000 adds 0.04.
                sum += minimum / schedule[index, 8];
            }

            if (writeTable)
            {
                Output.WriteLine(AnnotationInterpreter.HiddenString(4900));
                Output.WriteLine(AnnotationInterpreter.HiddenString(4904) + string.Format(AnnotationInterpreter.HiddenString(4892), sum));
            }

            return sum;
        }

        /// <summary>
        /// Neither argument is read. The method always sets the same three options.
        /// </summary>
        public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
        {
            PressureBendStiffening = true;

            PressureBendSIF = false;

            TeeModeling = TeeModeling.Class1;
        }

        /// <summary>
        /// SingletonInterpreter is initialized before the tables are filled, as the nested class
        /// also does.
        /// </summary>
        static RCCM1Code()
        {
            SingletonInterpreter.Initialize();

            // Each table pairs a stress with a cycle count by index, 16 entries per array:
            // stresses rise while cycles fall from 1E6 to 10.
            _ferriticCurveStresses = new double[] {
                 86,
                93,
                114,
                138,
                160,
                215,
                260,
                330,
                440,
                570,
                725,
                1070,
                1410,
                1900,
                2830,
                4000
            };

            _austeniticCurveStresses = new double[] { 180, 200, 230, 260, 295,   350,   405,   485,   615,   750,   940,   1275, 1655,  2190, 3240, 4480 };

            _ferriticCurveCycles = new double[] { 1.0e6, 0.5e6, 0.2e6, 0.1e6, 0.05e6, 0.02e6, 0.01e6, 0.005e6, 0.002e6, 0.001e6, 500, 200, 100, 50, 20, 10 };

            _austeniticCurveCycles = new double[] { 1.0e6, 0.5e6, 0.2e6, 0.1e6, 0.05e6, 0.02e6, 0.01e6, 0.005e6, 0.002e6, 0.001e6, 500, 200, 100, 50, 20, 10 };
        }

        internal static bool ExcludeProxy()
        {
            return true;
        }

        internal static bool CloneProxy()
        {
            return false;
        }

        /// <summary>
        /// Holds element type tests reached through the shared Instance, which the static
        /// constructor creates after initializing the interpreter.
        /// </summary>
        [Serializable]
        private sealed class ElementFilters
        {
            public static readonly ElementFilters Instance;

            public static Func<Element, bool> fd;

            public static Predicate<Element> fe;

            public static Predicate<Element> ff;

            static ElementFilters()
            {
                SingletonInterpreter.Initialize();

                Instance = new ElementFilters();
            }


            public ElementFilters() { SingletonInterpreter.Initialize(); }
            /// <summary>
            /// True for the four piping element kinds: Pipe, Branch, Bend and Reducer.
            /// </summary>
            internal bool IsPipingElement(Element e)
            {
                return e is Pipe || e is Branch || e is Bend || e is Reducer;
            }


            /// <summary>
            /// Unlike IsPipingElement, this and ResetFacade accept only Pipe.
            /// </summary>
            internal bool CountFacade(Element e)
            {
                return e is Pipe;
            }


            internal bool ResetFacade(Element e)
            {
                return e is Pipe;
            }

            internal static bool EnableParser()
            {
                return true;
            }

            internal static bool DisableParser()
            {
                return false;
            }
        }
    }
}
