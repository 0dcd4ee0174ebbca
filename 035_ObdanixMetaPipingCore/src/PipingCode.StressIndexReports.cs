using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Represents the piping code for calculating stress and verifying compliance with various codes and standards.
    /// </summary>
    public partial class PipingCode : CalculationCode
    {
        /// <summary>
        /// Writes stress indices values to output document.
        /// </summary>
        /// <param name="isBranch">true if calculating a branch (two bounds) for a common point (three bounds)</param>
        /// <param name="isBody">true if calculating a full piping body</param>
        /// <param name="C1">stress index at first bound</param>
        /// <param name="K1">intensification index at first bound</param>
        /// <param name="C2">stress index at second bound</param>
        /// <param name="K2">intensification index at second bound</param>
        /// <param name="C3">stress index at third bound</param>
        /// <param name="K3">intensification index at third bound</param>
        /// <param name="C3P">stress index at third reduced if the section modulus at the connected element is greater than at the branch</param>
        /// <param name="C2R">reduced stress index at the second (collector) bound</param>
        /// <param name="K2R">reduced intensification index at the second (collector) bound</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteStressIndices(bool isBranch, bool isBody,
            double C1, double K1, double C2, double K2, double C3, double K3, double C3P, double C2R, double K2R)
        {
            // When this check passes the whole indices table is skipped.
            if (AnnotationInterpreter.PrepareIssuer(2160))
            {
                return;
            }

            Output.WriteLine();
            if (isBranch)
            {
                Output.WriteLine(AnnotationInterpreter.HiddenString(7744));
            }
            else if (isBody)
            {
                Output.WriteLine(AnnotationInterpreter.HiddenString(7748));
            }
            else
            {
                Output.WriteLine(AnnotationInterpreter.HiddenString(7752));
            }

            Output.WriteLine();
            Output.WriteLine(AnnotationInterpreter.HiddenString(7756));

            // The first column labels the row for a branch; for other cases a blank spacer takes
            // its place so the indices stay in the same columns.
            if (isBranch)
            {
                Output.AddCell(AnnotationInterpreter.HiddenString(7760));
            }
            else
            {
                Output.AddCell(10);
            }
            Output.AddCell(C1, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(K1, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(C2, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(K2, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(C3, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(K3, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(C3P, AnnotationInterpreter.HiddenString(7764));
            Output.WriteCells();

            // Only a branch has reduced indices, so the second row is written for branches alone.
            if (!isBranch)
            {
                return;
            }

            Output.AddCell(AnnotationInterpreter.HiddenString(7768));
            Output.AddCell(C1, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(K1, AnnotationInterpreter.HiddenString(7764));
            // The reduced row keeps the first and third bound values and swaps in C2R and K2R for
            // the second bound.
            Output.AddCell(C2R, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(K2R, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(C3, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(K3, AnnotationInterpreter.HiddenString(7764));
            Output.AddCell(C3P, AnnotationInterpreter.HiddenString(7764));
            Output.WriteCells();
        }

        /// <summary>
        /// Writes the loadsets for a bucket to output document.
        /// </summary>
        /// <param name="index">Index of the bucket.</param>
        /// <param name="isBranch">True if calculating a branch (two bounds) for a common point (three bounds).</param>
        /// <param name="lsetP">Internal pressures in each load set.</param>
        /// <param name="Mo">Resultant moment before the bend in each load set.</param>
        /// <param name="Mw">Resultant moment after the bend in each load set.</param>
        /// <param name="MoR1">Resultant moment before the bend in each reduced load set.</param>
        /// <param name="MwR1">Resultant moment after the bend in each reduced load set.</param>
        /// <param name="flagCyc">Flag cycle used for calculating Fatigue for each load set.</param>
        /// <param name="Mf">Resultant moment before the bend at third end in Fatigue for each load set.</param>
        /// <param name="MfR1">Resultant moment before the bend in Fatigue during reduced load sets.</param>
        /// <param name="MfR2">Resultant moment after the bend in Fatigue during reduced load sets.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteLoadsets(int index, bool isBranch, double[,] lsetP, double[,] Mo, double[,] MoR1, double[,] MoR2,
            double[] Mw, double[] MwR1, double[] MwR2, int[] flagCyc, double[,] Mf, double[,] MfR1, double[,] MfR2)
        {
            // The test here is the reverse of the one in WriteStressIndices: this table is written
            // only when the check passes.
            if (!AnnotationInterpreter.PrepareIssuer(2164))
            {
                return;
            }

            // Codes '7' and 'R' add the situation column, the extra moment rows after the load
            // sets and wider spacing before the reduced fatigue rows; every other code uses the
            // shorter layout.
            bool isCyclicCode = Code == '7' || Code == 'R';

            int lsetCount = model.LoadSets.Count;
            // Titles are rebuilt for each call, so any titles left from an earlier table are
            // removed first.
            Output.RemoveTiles(4);
            Output.AddTitle(AnnotationInterpreter.HiddenString(7772));
            Output.AddTitle(AnnotationInterpreter.HiddenString(7776));
            Output.AddTitle();
            if (isCyclicCode)
            {
                Output.AddTitle(AnnotationInterpreter.HiddenString(7780));
                Output.AddTitle(AnnotationInterpreter.HiddenString(7784));
                Output.AddTitle(AnnotationInterpreter.HiddenString(5888));
            }
            else
            {
                Output.AddTitle(AnnotationInterpreter.HiddenString(7788));
                Output.AddTitle(AnnotationInterpreter.HiddenString(7792));
                Output.AddTitle(AnnotationInterpreter.HiddenString(7796));
            }
            Output.WriteTitles();

            for (int i = 0; i < lsetCount; i++)
            {
                LoadSet lset = model.LoadSets[i];
                Output.AddCell(i + 1, AnnotationInterpreter.HiddenString(7800));
                // Titles longer than 20 characters are cut to the first 20 so the column stays
                // aligned; shorter or equal titles are printed as they are.
                Output.AddCell(lset.Title.Length <= 20 ? lset.Title : lset.Title.Substring(0, 20), AnnotationInterpreter.HiddenString(7804));
                if (isCyclicCode)
                {
                    Output.AddCell(lset.Situation, AnnotationInterpreter.HiddenString(4888));
                }
                Output.AddCell(lset.NbCycles, AnnotationInterpreter.HiddenString(4888));

                // A flag of zero means the load set takes no part in a fatigue group, so a blank
                // cell keeps the following columns in place.
                if (lset.Flag == 0)
                {
                    Output.AddCell(10);
                }
                else
                {
                    int flagIndex = lset.Flag - 1;
                    // For code 'R' flagCyc holds three entries per flag, so flag n reads indices
                    // 3(n-1) to 3(n-1)+2 and shows the largest; flag 2 reads entries 3, 4 and 5.
                    // Other codes hold one entry per flag.
                    int cyclesUsed = Code == 'R'
                        ? Math.Max(flagCyc[3 * flagIndex], Math.Max(flagCyc[3 * flagIndex + 1], flagCyc[3 * flagIndex + 2]))
                        : flagCyc[flagIndex];
                    Output.AddCell(string.Format(AnnotationInterpreter.HiddenString(7808), cyclesUsed, lset.Flag), AnnotationInterpreter.HiddenString(4888));
                }

                // Pressure is read by bucket index first and load set second, while Mo is indexed
                // by load set first; the two arrays use different dimension orders.
                Output.AddCell(lsetP[index, i], UNIT.Pressure, AnnotationInterpreter.HiddenString(4660));
                // Each moment row holds three components, so every moment array must have a second
                // dimension of at least three.
                for (int x = 0; x < 3; x++)
                {
                    Output.AddCell(Mo[i, x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                }
                Output.WriteCells();

                // Branches add two extra rows per load set with the reduced moments; the numeric
                // argument is a blank spacer that lines those values up under the moment columns
                // above.
                if (isBranch)
                {
                    Output.AddCell(59);
                    for (int x = 0; x < 3; x++)
                    {
                        Output.AddCell(MoR1[i, x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                    }
                    Output.WriteCells();
                    Output.AddCell(59);
                    for (int x = 0; x < 3; x++)
                    {
                        Output.AddCell(MoR2[i, x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                    }
                    Output.WriteCells();
                }
            }

            // Mw and its reduced versions are written only for the cyclic codes, so for other
            // codes these arrays are not read.
            if (isCyclicCode)
            {
                Output.WriteLine();
                Output.AddCell(AnnotationInterpreter.HiddenString(7812));
                Output.AddCell(40);
                for (int x = 0; x < 3; x++)
                {
                    Output.AddCell(Mw[x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                }
                Output.WriteCells();

                if (isBranch)
                {
                    Output.AddCell(69);
                    for (int x = 0; x < 3; x++)
                    {
                        Output.AddCell(MwR1[x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                    }
                    Output.WriteCells();
                    Output.AddCell(69);
                    for (int x = 0; x < 3; x++)
                    {
                        Output.AddCell(MwR2[x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                    }
                    Output.WriteCells();
                }
            }

            Output.WriteLine();
            // Nine fatigue slots are scanned whatever the code, so flagCyc and Mf must have at
            // least nine rows; for 'R' that is three groups of three positions, and any slot whose
            // cycle count is zero is skipped.
            for (int k = 0; k < 9; k++)
            {
                if (flagCyc[k] == 0)
                {
                    continue;
                }

                if (Code == '7')
                {
                    if (k == 0)
                    {
                        Output.AddCell(AnnotationInterpreter.HiddenString(7816));
                        Output.AddCell(flagCyc[0], AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(20);
                    }
                    else
                    {
                        // For code '7' every nonzero slot other than the first prints the cycle
                        // count of slot 1, so the table expects only slots 0 and 1 to be used
                        // under this code.
                        Output.AddCell(AnnotationInterpreter.HiddenString(7820));
                        Output.AddCell(10);
                        Output.AddCell(flagCyc[1], AnnotationInterpreter.HiddenString(4888));
                        Output.AddCell(10);
                    }
                }
                else if (Code == 'R')
                {
                    // Maps a slot to its group and position for 'R': slot 7 gives group 3,
                    // position 1.
                    int group = k / 3 + 1;
                    int position = k % 3;
                    if (position == 0)
                    {
                        Output.AddCell(AnnotationInterpreter.HiddenString(7824));
                    }
                    else if (position == 1)
                    {
                        Output.AddCell(AnnotationInterpreter.HiddenString(7828));
                    }
                    else
                    {
                        Output.AddCell(AnnotationInterpreter.HiddenString(7832));
                    }
                    Output.AddCell(group, AnnotationInterpreter.HiddenString(7836));
                    Output.AddCell(39);
                }
                else
                {
                    Output.AddCell(AnnotationInterpreter.HiddenString(7840));
                    Output.AddCell(k + 1, AnnotationInterpreter.HiddenString(7836));
                    Output.AddCell(35);
                }

                for (int x = 0; x < 3; x++)
                {
                    Output.AddCell(Mf[k, x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                }
                Output.WriteCells();

                if (isBranch)
                {
                    // The spacer width follows the layout chosen above, since cyclic codes use a
                    // different label width in the fatigue rows.
                    Output.AddCell(isCyclicCode ? 69 : 59);
                    for (int x = 0; x < 3; x++)
                    {
                        Output.AddCell(MfR1[k, x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                    }
                    Output.WriteCells();
                    Output.AddCell(isCyclicCode ? 69 : 59);
                    for (int x = 0; x < 3; x++)
                    {
                        Output.AddCell(MfR2[k, x], UNIT.RMoment, AnnotationInterpreter.HiddenString(6048));
                    }
                    Output.WriteCells();
                }
            }
        }
    }

}
