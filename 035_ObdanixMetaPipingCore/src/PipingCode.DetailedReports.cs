/*
 * Writes two reports from precomputed result arrays through the shared Output table writer: a
 * detailed table of load-set pair ranges followed by the same ranges in a caller-given order, and
 * a per-element fatigue summary. Each table follows one pattern: reset with RemoveTiles, queue
 * headings with AddTitle, emit them with WriteTitles, then for each row queue cells with AddCell
 * and flush with WriteCells, so the cell order in a row must match the heading layout. Each method
 * first calls AnnotationInterpreter.PrepareIssuer with its own code and may return before writing
 * anything. Column positions come from class members such as ith10 or iKeTherm and from literal
 * indices.
 */
using System;
using System.Runtime.CompilerServices;
using Obdanix.SDK;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class PipingCode
    {
        #region Detailed Ranges

        /// <summary>
        /// Expects R to hold one row per unordered load-set pair, with columns 0 and 1 holding
        /// zero-based load-set indices, and SOrder to list row indices of R. The first table walks
        /// R in stored order and the second in SOrder's order, showing different columns of the
        /// same rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteDetailedRanges(double[,] R, int[] SOrder)
        {
            int nbLoads, nbSorted, ji, ik, ir;

            // Writes nothing unless PrepareIssuer(2168) returns true.
            if (!AnnotationInterpreter.PrepareIssuer(2168)) return;

            Output.RemoveTiles(4);
            Output.AddTitle(AnnotationInterpreter.HiddenString(5828));
            Output.AddTitle(AnnotationInterpreter.HiddenString(5832));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7844));
            Output.AddTitle(AnnotationInterpreter.HiddenString(7848));
            Output.AddTitle(AnnotationInterpreter.HiddenString(7852));
            Output.WriteTitles();

            nbLoads = model.LoadSets.Count;
            // Row count is the number of unordered load-set pairs: 4 load sets give 4*3/2 = 6
            // rows, indices 0 to 5, and R must have at least that many rows. Zero or one load set
            // gives no rows.
            for (ik = 0; ik < nbLoads * (nbLoads - 1) / 2; ik++)
            {
                // Builds the pair label from the load-set indices in columns 0 and 1, shown
                // one-based by adding 1, so a row holding 0 and 2 prints 1 and 3 between the
                // surrounding text pieces.
                Output.AddCell(string.Format(AnnotationInterpreter.HiddenString(4872), R[ik, 0] + 1) + AnnotationInterpreter.HiddenString(4876) + string.Format(AnnotationInterpreter.HiddenString(4880), R[ik, 1] + 1) + AnnotationInterpreter.HiddenString(4884));
                Output.AddCell(R[ik, ith10], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(R[ik, itm10_1], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                Output.AddCell(R[ik, itm10_2], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                Output.AddCell(R[ik, ith11], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(R[ik, itm11_1], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                Output.AddCell(R[ik, itm11_2], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                // When the ith13 column is zero, a single AddCell(30) call stands in place of the
                // three cells for that value and its two times; otherwise all three are written.
                if (R[ik, ith13] == 0)
                {
                    Output.AddCell(30);
                }
                else
                {
                    Output.AddCell(R[ik, ith13], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                    Output.AddCell(R[ik, itm13_1], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                    Output.AddCell(R[ik, itm13_2], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                }
                // Column 10 is read by literal index here and shown as a temperature.
                Output.AddCell(R[ik, 10], UNIT.Temperature, AnnotationInterpreter.HiddenString(5844));
                Output.AddCell(R[ik, itmDT1_1], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                Output.AddCell(R[ik, itmDT1_2], UNIT.Time, AnnotationInterpreter.HiddenString(5844));
                Output.WriteCells();
            }

            // The second table's row count comes from SOrder's length, not from the pair count, so
            // it can list fewer rows than the first table or repeat rows.
            nbSorted = SOrder.Length;
            Output.RemoveTiles(4);
            Output.AddTitle(AnnotationInterpreter.HiddenString(5852));
            Output.AddTitle(AnnotationInterpreter.HiddenString(4856));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7856));
            Output.AddTitle(AnnotationInterpreter.HiddenString(7860));
            Output.AddTitle(AnnotationInterpreter.HiddenString(5932));
            Output.WriteTitles();

            for (ji = 0; ji < nbSorted; ji++)
            {
                // ir indexes a row of R, so each SOrder entry must be below R's row count or the
                // array access throws.
                ir = SOrder[ji];
                Output.AddCell(string.Format(AnnotationInterpreter.HiddenString(4872), R[ir, 0] + 1) + AnnotationInterpreter.HiddenString(4876) + string.Format(AnnotationInterpreter.HiddenString(4880), R[ir, 1] + 1) + AnnotationInterpreter.HiddenString(4884));
                Output.AddCell(R[ir, 2], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(R[ir, 3], UNIT.RStress, AnnotationInterpreter.HiddenString(7864));
                Output.AddCell(R[ir, 4], UNIT.RStress, AnnotationInterpreter.HiddenString(7864));
                Output.AddCell(R[ir, 5], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(R[ir, 6], AnnotationInterpreter.HiddenString(5792));
                Output.AddCell(R[ir, iKeTherm], AnnotationInterpreter.HiddenString(7868));
                Output.AddCell(R[ir, 7], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                // Column 8 goes through FormatCycle instead of a unit conversion.
                Output.AddCell(FormatCycle(R[ir, 8]));
                Output.AddCell(R[ir, 9], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                Output.AddCell(R[ir, 10], UNIT.Temperature, AnnotationInterpreter.HiddenString(7872));
                Output.AddCell(R[ir, 11], UNIT.Temperature, AnnotationInterpreter.HiddenString(7872));
                // A zero in the iCyclesUsed column leaves the last cell off. A positive value
                // picks one label, and a negative value picks one of two others depending on
                // whether column 0 equals -1.
                if (R[ir, iCyclesUsed] != 0)
                {
                    if (R[ir, iCyclesUsed] > 0)
                        Output.AddCell(AnnotationInterpreter.HiddenString(5560));
                    else if (R[ir, 0] == -1)
                        Output.AddCell(AnnotationInterpreter.HiddenString(5548));
                    else
                        Output.AddCell(AnnotationInterpreter.HiddenString(5552));
                }
                Output.WriteCells();
            }
        }

        #endregion

        #region Fatigue Summary

        /// <summary>
        /// Expects stresses laid out as two consecutive blocks of nbStresses values per element,
        /// indexed by absolute element number, so the array must reach through block 2*lastElem+1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteFatigueSummary(double[] stresses, int nbStresses)
        {
            int i, ir;
            Element elem;
            bool isChecked;
            int iCyc;

            // Unlike the guard in WriteDetailedRanges, this one returns when PrepareIssuer(2172)
            // is true.
            if (AnnotationInterpreter.PrepareIssuer(2172)) return;

            Output.RemoveTiles(0);
            Output.AddTitle(AnnotationInterpreter.HiddenString(5960));
            Output.AddTitle();
            // The third heading embeds the output unit labels for stress and temperature taken
            // from model.OutUnits.
            Output.AddTitle(AnnotationInterpreter.HiddenString(5964) + model.OutUnits.GetUnitLabel(UNIT.RStress) + AnnotationInterpreter.HiddenString(7672) + model.OutUnits.GetUnitLabel(UNIT.Temperature));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7876));
            Output.AddTitle(AnnotationInterpreter.HiddenString(7880));
            Output.AddTitle(AnnotationInterpreter.HiddenString(6060));
            Output.WriteTitles();

            // Both bounds are inclusive, and each element yields two rows, one per iCyc value.
            for (i = firstElem; i <= lastElem; i++)
            {
                elem = model.Elements[i];
                // An element gets result cells only if IsElementChecked accepts it and its
                // material type's numeric value is 9 or lower. The test runs once per element and
                // serves both of its rows.
                isChecked = IsElementChecked(elem) && !((int)elem.Material.Type > 9);
                for (iCyc = 0; iCyc < 2; iCyc++)
                {
                    // Start of this row's block: element 3 with iCyc 1 and nbStresses 12 gives
                    // (3*2+1)*12 = 84.
                    ir = (i * 2 + iCyc) * nbStresses;
                    WriteElementDescription(elem, iCyc);
                    if (isChecked)
                    {
                        Output.AddCell(stresses[ir + 6], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                        // Offsets 1, 2, 3, 5 and 4 are shown through a test: a value above 1
                        // selects one label, and any other value, including exactly 1, selects the
                        // other.
                        Output.AddCell(stresses[ir + 1] > 1 ? AnnotationInterpreter.HiddenString(2444) : AnnotationInterpreter.HiddenString(4884));
                        Output.AddCell(stresses[ir + 8], UNIT.RStress, AnnotationInterpreter.HiddenString(7864));
                        Output.AddCell(stresses[ir + 2] > 1 ? AnnotationInterpreter.HiddenString(2444) : AnnotationInterpreter.HiddenString(4884));
                        Output.AddCell(stresses[ir + 10], UNIT.RStress, AnnotationInterpreter.HiddenString(7864));
                        Output.AddCell(stresses[ir + 3] > 1 ? AnnotationInterpreter.HiddenString(2444) : AnnotationInterpreter.HiddenString(4884));
                        Output.AddCell(stresses[ir + iKeTherm], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                        Output.AddCell(stresses[ir + ith10], AnnotationInterpreter.HiddenString(5792));
                        Output.AddCell(stresses[ir + ith11], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                        Output.AddCell(stresses[ir + ith13], UNIT.Temperature, AnnotationInterpreter.HiddenString(5844));
                        Output.AddCell(stresses[ir + 5] > 1 ? AnnotationInterpreter.HiddenString(2444) : AnnotationInterpreter.HiddenString(4884));
                        // Offset 4 is written twice, once as a number and once through the same
                        // above-1 test.
                        Output.AddCell(stresses[ir + 4], AnnotationInterpreter.HiddenString(5792));
                        Output.AddCell(stresses[ir + 4] > 1 ? AnnotationInterpreter.HiddenString(2444) : AnnotationInterpreter.HiddenString(4884));
                    }
                    // Unchecked elements still produce a row, holding only what
                    // WriteElementDescription wrote.
                    Output.WriteCells();
                }
            }
        }

        #endregion
    }
}
