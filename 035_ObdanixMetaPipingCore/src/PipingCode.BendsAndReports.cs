/*
 * Supplies piping-code helpers for bends, cycle counts, text reports and code selection.
 * GetBendConnectivities walks the model from each non-miter bend through chains of same-section
 * pipes and bends. It uses ContinuousBends to decide whether adjacent bends add up to one total
 * angle, and it records junction nodes where bends meet directly or across a pipe run shorter than
 * the diameter. DotCorrection derives a factor from the diameter-to-thickness ratio and the
 * temperature, and GetThermalCycles derives the cycle count of a thermal load case. WriteSIFs
 * writes SIF rows for elements firstElem through lastElem into a new Output report and disposes
 * it, while GetPipingCode picks the code subclass from a code character and edition.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.IO;
using System.Linq;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    public partial class PipingCode : CalculationCode
    {
        #region Methods

        /// <summary>
        /// Returns true if 2 bends with same radius are tangent at their junction and lie in the same plane
        /// </summary>
        protected bool ContinuousBends(Bend bend1, Bend bend2)
        {
            // Radii are compared exactly, so bends whose radii differ only by rounding are not
            // treated as continuous.
            if (bend1.Radius != bend2.Radius)
                return false;
            // The dot product divided by both lengths is the cosine between the first bend's DL2
            // and the second bend's DL1; the absolute value accepts either sense, and any value
            // below the near-one threshold means the bends are not tangent.
            if (Math.Abs(Vector3D.DotProduct(bend1.DL2, bend2.DL1)) / bend1.DL2.Length / bend2.DL1.Length < 0.999847695156391)
                return false;
            // Each cross product is normal to the plane of its bend's two direction vectors, so
            // comparing the normals the same way tests that both bends lie in one plane, whatever
            // the sign of the normals.
            Vector3D v = Vector3D.CrossProduct(bend1.DL1, bend1.DL2);
            Vector3D v2 = Vector3D.CrossProduct(bend2.DL1, bend2.DL2);
            return !(Math.Abs(Vector3D.DotProduct(v, v2)) / v.Length / v2.Length < 0.999847695156391);
        }

        /// <summary>
        /// Returns total bend angles and connected bend nodes
        /// </summary>
        protected void GetBendConnectivities(out Dictionary<Bend, double> totalBendAngles,
                                    out HashSet<Node> connectedBendNodes)
        {
            totalBendAngles = new Dictionary<Bend, double>();
            connectedBendNodes = new HashSet<Node>();
            List<Bend> nextBends = new List<Bend>();
            for (int b = 0; b < model.Elements.Count; b++)
            {
                Bend bend = model.Elements[b] as Bend;
                // Bends already in totalBendAngles got their total while walking from an earlier
                // bend, so they are skipped; miter bends are never included.
                if (bend == null || bend.Miter || totalBendAngles.ContainsKey(bend))
                    continue;

                nextBends.Clear();
                // When a bend has a generated node, the walk starts from its super element and
                // collects its sub-element bends, so all pieces of a split bend receive the same
                // total.
                if (bend.Node1.IsGenerated || bend.Node2.IsGenerated)
                {
                    bend = (Bend)model.FindSupElement(bend);
                    nextBends.AddRange(model.FindSubElements(bend).Cast<Bend>());
                }
                else
                {
                    nextBends.Add(bend);
                }

                // The total starts at this bend's angle and grows with each continuous neighbour
                // found on either end; e.g. a 45 degree bend directly followed by a continuous 45
                // degree bend gives 90.
                double totalAngle = bend.Angle;
                // j = 0 walks outward from Node1 and j = 1 from Node2; piping, previous and the
                // straight length restart for each direction.
                for (int j = 0; j < 2; j++)
                {
                    Piping piping = bend;
                    Node node = j == 0 ? bend.Node1 : bend.Node2;
                    Bend previous = bend;
                    double length = 0.0;
                    while (true)
                    {
                        // The walk only continues through a node shared with exactly one other
                        // element; a tee or a free end stops it.
                        IEnumerable<Element> others = node.Elements.Where(elem => elem != piping);
                        if (others.Count() != 1)
                            break;
                        piping = (Piping)others.First();
                        // Any change from the starting bend's section ends the chain.
                        if (piping.Section != bend.Section)
                            break;
                        // Straight pipes are crossed by moving to their far node and adding their
                        // DL length, so the next bend can be judged by its distance.
                        if (piping is Pipe)
                        {
                            length += piping.DL.Length;
                            node = node == piping.Node1 ? piping.Node2 : piping.Node1;
                            continue;
                        }
                        Bend next = piping as Bend;
                        if (next == null)
                            break;
                        // A bend reached across straight pipe never adds its angle; its node is
                        // marked only when the run is shorter than the diameter, e.g. 0.15 of pipe
                        // with a 0.2 diameter marks it and 0.25 does not.
                        if (length > 0.0)
                        {
                            if (length < bend.Section.Diameter)
                                connectedBendNodes.Add(node);
                            break;
                        }
                        // A bend that directly touches the previous one always marks the shared
                        // node, even when the two are not continuous.
                        connectedBendNodes.Add(node);
                        if (!ContinuousBends(previous, next))
                            break;
                        // For a continuous neighbour the walk moves to its far node, and later
                        // tests compare against this bend.
                        node = node == next.Node1 ? next.Node2 : next.Node1;
                        previous = next;
                        totalAngle += next.Angle;
                        nextBends.AddRange(model.FindSubElements(next).Cast<Bend>());
                    }
                }

                // Every collected bend gets the final total, which also makes the outer loop skip
                // it later.
                foreach (Bend bend2 in nextBends)
                    totalBendAngles[bend2] = totalAngle;
            }
        }

        /// <summary>
        /// Returns a correction factor from the diameter to thickness ratio and the design temperature
        /// </summary>
        protected double DotCorrection(double Do, double tn, Material material,
                                              OperatingCondition desn)
        {
            double f = 1;
            // f stays 1 unless Do/tn exceeds 50; at exactly 50 no reduction applies.
            if (Do / tn > 50)
            {
                // Both terms are capped at 1, so they can only lower f; e.g. Do/tn = 100 gives
                // 0.7, and a carbon steel at temperature 100 multiplies that by 0.963, giving
                // about 0.674.
                f = Math.Min(1.3 - 0.006 * Do / tn, 1);
                if (material.Type == MaterialType.CarbonSteel || material.Type == MaterialType.LowAlloySteel)
                    f *= Math.Min(1.0224 - 0.000594 * desn.Temperature, 1);
            }
            return f;
        }

        /// <summary>
        /// Writes SIFs and flexibility factors in a text report
        /// </summary>
        public void WriteSIFs()
        {
            // sif holds one value per SIFList entry and is refilled by each GetSIFs call, so its
            // order matches the column titles.
            int n = SIFList.Count;
            double[] sif = new double[n];
            String line = "";
            Piping pipe = null;
            Element elem;

            Output = new TextReport(Path.ChangeExtension(inputFile, ""), model, 50, 0);
            Output.AddTitle();
            Output.AddTitle("");
            // Each SIF name becomes a right-aligned column title 10 characters wide.
            foreach (String name in SIFList)
                line += name.PadLeft(10);
            Output.AddTitle(line);
            Output.AddTitle();
            Output.WriteTitles();

            // Elements firstElem to lastElem, both included, are reported.
            for (int i = firstElem; i <= lastElem; i++)
            {
                elem = model.Elements[i];
                pipe = elem as Piping;

                // Pipes, bends, reducers and branches get up to three rows; any other element gets
                // two rows naming its nodes.
                if (pipe is Pipe || pipe is Bend || pipe is Reducer || pipe is Branch)
                {
                    // Position 0 feeds the row labelled with Node1; its values appear only if one
                    // is non-zero.
                    GetSIFs(pipe, 0, null, ref sif);
                    Output.AddCell(elem.Description, "{0}");
                    Output.AddCell(elem.Node1.Name, "{0}");
                    if (sif.Any(s => s != 0.0))
                    {
                        for (int k = 0; k < n; k++)
                        {
                            Output.AddCell(sif[k], UNIT.Dimensionless, "{0:#.###}");
                        }
                    }
                    Output.WriteCells();

                    // Position 2 gives an unlabelled middle row, written only when it holds a
                    // non-zero value.
                    GetSIFs(pipe, 2, null, ref sif);
                    if (sif.Any(s => s != 0.0))
                    {
                        Output.AddCell(18);
                        for (int k = 0; k < n; k++)
                        {
                            Output.AddCell(sif[k], UNIT.Dimensionless, "{0:#.###}");
                        }
                        Output.WriteCells();
                    }

                    // Position 1 feeds the row labelled with Node2.
                    GetSIFs(pipe, 1, null, ref sif);
                    Output.AddCell(8);
                    Output.AddCell(elem.Node2.Name, "{0}");
                    if (sif.Any(s => s != 0.0))
                    {
                        for (int k = 0; k < n; k++)
                        {
                            Output.AddCell(sif[k], UNIT.Dimensionless, "{0:#.###}");
                        }
                    }
                    Output.WriteCells();
                }
                else
                {
                    Output.AddCell(elem.Description, "{0}");
                    Output.AddCell(elem.Node1.Name, "{0}");
                    Output.WriteCells();
                    Output.AddCell(8);
                    Output.AddCell(elem.Node2.Name, "{0}");
                    Output.WriteCells();
                }
            }
            Output.Dispose();
        }

        /// <summary>
        /// Writes headers of tables of results
        /// </summary>
        protected void WriteHeaders(LoadCase lc, bool dot = true)
        {
            // The overload writes the common headers with TextReport.iReportSlashD2Title; a stress
            // title follows only when dot is true.
            WriteHeaders(lc, 0, TextReport.iReportSlashD2Title);
            if (dot)
            {
                // model.SimplePressureStress chooses between the plain stress title and the dot
                // stress title.
                if (model.SimplePressureStress)
                    Output.AddTitle(TextReport.iReportStressesTitle);
                else
                    Output.AddTitle(TextReport.iReportDotStressesTitle);
                Output.AddTitle();
            }
        }

        /// <summary>
        /// Returns thermal cycles from a load condition
        /// </summary>
        protected void GetThermalCycles(LoadCase lc, out Boolean thermal,
                                    out Boolean thermalCyclesPerElement, out int N, out int[] eCycles)
        {
            N = 0;
            eCycles = null;
            // Only load cases with equation '7' or '8' are thermal; for others both flags are
            // false, N is 0 and eCycles is null.
            if (lc.Equation != '7' && lc.Equation != '8')
            {
                thermal = false;
                thermalCyclesPerElement = false;
                return;
            }

            thermal = true;
            thermalCyclesPerElement = model.ThermalCyclesPerElement;
            LoadCase subCase = null;
            // Static and combination cases supply their own cycles, while a StressCase takes them
            // from its sub case at index 2.
            if (lc is StaticCase || lc is CombiCase)
            {
                subCase = lc;
            }
            else
            {
                StressCase sub = lc as StressCase;
                if (sub != null)
                {
                    subCase = sub.Cases[2];
                }
            }

            // Without a usable sub case a warning is added and N stays 0.
            if (subCase == null)
            {
                Warnings.Add(String.Format("", lc.Number));
                thermalCyclesPerElement = false;
                return;
            }

            StaticCase st = subCase as StaticCase;
            if (st != null)
            {
                // A static case has a single cycle count, so per-element cycles are switched off.
                N = st.NbCycles;
                thermalCyclesPerElement = false;
                return;
            }

            CombiCase comb = subCase as CombiCase;
            if (comb == null)
                return;

            // A combination without element cycles is reported in Warnings and leaves N at 0.
            if (comb.ElementCycles == null)
            {
                Warnings.Add(String.Format(TextReport.iCombinationConditionSummary, lc.Number));
                thermalCyclesPerElement = false;
                return;
            }

            // A single entry is used as the global count; several entries go to eCycles when
            // per-element cycles are on, and otherwise the largest is taken, e.g. {1000, 7000,
            // 500} gives N = 7000.
            if (comb.ElementCycles.Length == 1)
            {
                N = comb.ElementCycles[0];
                thermalCyclesPerElement = false;
            }
            else if (thermalCyclesPerElement)
            {
                eCycles = comb.ElementCycles;
            }
            else
            {
                N = comb.ElementCycles.Max();
            }
        }

        /// <summary>
        /// Returns the applicable PipingCode from metafile information
        /// </summary>
        public static PipingCode GetPipingCode(char code, int edition,
                            Boolean pressureStiffening, TeeModeling branchModeling)
        {
            // Each code character maps to one subclass; '2' and '3' share ASME2Code.
            switch (code)
            {
                case '0':
                    // For code '0', editions below 19 use B31_1Code and later ones B31_1_B31JCode.
                    if (edition < 19)
                        return new B31_1Code(code, edition,
                                        pressureStiffening, branchModeling);
                    return new B31_1_B31JCode(code, edition,
                                        pressureStiffening, branchModeling);
                case '1':
                    return new ASME1Code(code, edition,
                                        pressureStiffening, branchModeling);
                case '2':
                case '3':
                    return new ASME2Code(code, edition,
                                        pressureStiffening, branchModeling);
                case '4':
                    return new B31_3Code(code, edition,
                                        pressureStiffening, branchModeling);
                case '7':
                    return new RCCM1Code(code, edition,
                                        pressureStiffening, branchModeling);
                case '8':
                    return new RCCM2Code(code, edition,
                                        pressureStiffening, branchModeling);
                case 'E':
                    return new EDFCompositeCode(code, edition,
                                        pressureStiffening, branchModeling);
                case 'F':
                    return new EN13480Code(code, edition,
                                        pressureStiffening, branchModeling);
                case 'P':
                    return new AppXXVICode(code, edition,
                                        pressureStiffening, branchModeling);
                case 'R':
                    return new RCCMRxCode(code, edition,
                                        pressureStiffening, branchModeling);
                // An unknown character falls back to the base PipingCode, which receives neither
                // pressureStiffening nor branchModeling.
                default:
                    return new PipingCode(code, edition);
            }
        }

        #endregion
    }
}
