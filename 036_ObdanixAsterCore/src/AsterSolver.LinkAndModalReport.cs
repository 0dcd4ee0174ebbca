/*
 * Writes report sections for a solved model's links and for its modal results, using TextReport
 * objects. The link methods take arrays built by the caller, indexed by a link's position in
 * _solvedModel.Links. They write per-link axes, flexibilities and case solutions, or
 * per-combination forces and displacements, and skip links that are not NodeLink.
 * WriteModalSolution reads a total-mass file and a modal-summary file from _workingDirectory for
 * each modal set, parses their columns and deletes the files, then writes one table per set to a
 * new report beside _studyFile. Three methods are gated by AccountCandidateMessage.WritePrototype
 * with their own numbers; the two loadset writers are not.
 */
namespace Obdanix.Aster.Core
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Collections.Generic;
    using Obdanix.MetaPiping.Core;
    using Obdanix.Aster.Core.Messages;

    #endregion

    /// <summary>
    /// Defines AsterSolver Class.
    /// </summary>
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region Methods

        /// <summary>
        /// Writes one page per NodeLink into the caller's report. Each page has the link's local
        /// axes, an equivalent-flexibility row for each of its nodes, and a row for each external
        /// case. Only cases from the link's own study get their nine solution values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteLinkData(TextReport linkOutput, double[][,] flexibilities, Dictionary<ExternalCase, double[][]> linkSolutions)
        {
            // The body runs only when WritePrototype(40) returns false, which is the opposite test
            // to WriteLinkCaseForcesAndDispls.
            if (!AccountCandidateMessage.WritePrototype(40))
            {
                // Links are taken by position i. flexibilities[i] and each solution row displ[i]
                // use the same index, so those arrays must line up with _solvedModel.Links,
                // including entries that are not NodeLink.
                int linkCount = this._solvedModel.Links.Count;
                // These two titles are set once before the loop. Each link then calls
                // RemoveTiles(2) before adding its own three titles, and the argument matches the
                // count of these shared titles.
                linkOutput.AddTitle(
                    String.Concat(AccountCandidateMessage.HiddenString(444),
                            this._solvedModel.OutUnits.GetUnitLabel(UNIT.Force),
                            AccountCandidateMessage.HiddenString(448),
                            this._solvedModel.OutUnits.GetUnitLabel(UNIT.Moment),
                            AccountCandidateMessage.HiddenString(452),
                            this._solvedModel.OutUnits.GetUnitLabel(UNIT.Displacement),
                            AccountCandidateMessage.HiddenString(456),
                            this._solvedModel.OutUnits.GetUnitLabel(UNIT.TranslationFlexibility)
                            ));
                linkOutput.AddTitle();
                for(int i = 0; i < linkCount; i++)
                {
                    NodeLink link = this._solvedModel.Links[i] as NodeLink;
                    if(link != null)
                    {
                        // The study name is looked up by StudyID, so links from the same study
                        // show the same name in their page title.
                        string s = ModelHelper.getLinkedStudyNameByStudyID(link.StudyID);
                        linkOutput.RemoveTiles(2);
                        linkOutput.AddTitle(String.Concat(AccountCandidateMessage.HiddenString(460),
                            link.ExternalNode.Name,
                            AccountCandidateMessage.HiddenString(464),
                            s));
                        linkOutput.AddTitle(AccountCandidateMessage.HiddenString(468));
                        linkOutput.AddTitle();
                        linkOutput.WriteTitles();

                        // Local Axes
                        linkOutput.WriteLine(AccountCandidateMessage.HiddenString(472));
                        linkOutput.WriteLine();
                        linkOutput.WriteLine(AccountCandidateMessage.HiddenString(476));
                        // Each axis takes one row: a label picked by indexing a character of the
                        // string at 484 with the axis number, then the X, Y and Z components. That
                        // string must therefore be at least three characters long.
                        for(int axis = 0; axis < 3; axis++)
                        {
                            linkOutput.AddCell(String.Format(AccountCandidateMessage.HiddenString(480),AccountCandidateMessage.HiddenString(484)[axis]));
                            linkOutput.AddCell(link.LocalAxes[axis].X, AccountCandidateMessage.HiddenString(328));
                            linkOutput.AddCell(link.LocalAxes[axis].Y, AccountCandidateMessage.HiddenString(328));
                            linkOutput.AddCell(link.LocalAxes[axis].Z, AccountCandidateMessage.HiddenString(328));
                            linkOutput.WriteCells();
                        }
                        linkOutput.WriteLine();

                        // Equivalent Flexibilities
                        linkOutput.WriteLine(AccountCandidateMessage.HiddenString(488));
                        linkOutput.WriteLine();
                        linkOutput.WriteLine(AccountCandidateMessage.HiddenString(492));
                        // flexibilities[i] is a matrix with one row per node in link.NodeList and
                        // three translational columns. Its row count must reach NodeList.Count.
                        for(int n = 0; n < link.NodeList.Count; n++)
                        {
                            linkOutput.AddCell(link.NodeList[n].Name,AccountCandidateMessage.HiddenString(496));
                            for(int k = 0; k < 3; k++)
                            {
                                // A zero flexibility is not printed as a value; AddCell(10) is
                                // written in its place.
                                if(flexibilities[i][n, k] != 0)
                                    linkOutput.AddCell(flexibilities[i][n, k], UNIT.TranslationFlexibility, AccountCandidateMessage.HiddenString(500));
                                else
                                    linkOutput.AddCell(10);
                            }
                            linkOutput.WriteCells();
                        }
                        linkOutput.WriteLine();

                        // Solutions
                        linkOutput.WriteLine(AccountCandidateMessage.HiddenString(504));
                        linkOutput.WriteLine();
                        linkOutput.WriteLine(AccountCandidateMessage.HiddenString(508));
                        // Every external case in the model gets a row with its number. Cases whose
                        // StudyID differs from the link's keep only that number cell before
                        // WriteCells.
                        foreach(ExternalCase externalCase in this._solvedModel.ExternalCases)
                        {
                            linkOutput.AddCell(externalCase.Number,AccountCandidateMessage.HiddenString(512));
                            if(link.StudyID == externalCase.StudyID)
                            {
                                // The dictionary must hold an entry for each case that matches a
                                // link's study. displ[i] has nine entries: 0 to 2 are written as
                                // forces, 3 to 5 as moments and 6 to 8 as displacements.
                                double[][] displ = linkSolutions[externalCase];
                                for(int k = 0; k < 3; k++)
                                    linkOutput.AddCell(displ[i][k], UNIT.Force, AccountCandidateMessage.HiddenString(356));
                                for(int k = 3; k < 6; k++)
                                    linkOutput.AddCell(displ[i][k], UNIT.Moment, AccountCandidateMessage.HiddenString(356));
                                for(int k = 6; k < 9; k++)
                                    linkOutput.AddCell(displ[i][k], UNIT.Displacement, AccountCandidateMessage.HiddenString(500));
                            }
                            linkOutput.WriteCells();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a modal report from text files left in _workingDirectory. Each modal set produces
        /// a table with one row per mode, showing frequency and three directional masses, then a
        /// row of sums and a line with the total mass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteModalSolution()
        {
            // The report is only produced when WritePrototype(36) returns true; otherwise no file
            // is read or created.
            if(!AccountCandidateMessage.WritePrototype(36))
                return;

            // The report is written next to _studyFile with a changed extension. Its 50 and 0
            // arguments stay as given.
            TextReport mySolutionReport = new TextReport(Path.ChangeExtension(_studyFile, AccountCandidateMessage.HiddenString(396)), this._solvedModel, 50, 0);
            // Both unit headers are right-aligned to 12 characters. For example, a 5-character
            // label gets 7 leading spaces.
            string massUnits = String.Concat(AccountCandidateMessage.HiddenString(252), this._solvedModel.OutUnits.GetUnitLabel(UNIT.Mass), AccountCandidateMessage.HiddenString(276)).PadLeft(12);
            string frequencyUnits = AccountCandidateMessage.HiddenString(400).PadLeft(12);

            // Set 0 is the base analysis and sets 1 and up map to ModalSets[modalSet - 1]. With
            // two modal sets the loop tries 0, 1 and 2.
            for(int modalSet = 0; modalSet < 1 + this._solvedModel.ModalSets.Count; modalSet++)
            {
                List<double> freq = new List<double>();
                List<double> massX = new List<double>();
                List<double> massY = new List<double>();
                List<double> massZ = new List<double>();
                string bufferLine;
                double value;
                int line2skip;

                // Total mass
                string totalMassFile = String.Concat(_workingDirectory, AccountCandidateMessage.HiddenString(404));
                // Set 0 reads the base file name and set n reads that name with n appended. For
                // example, set 2 reads the base name followed by "2".
                if(modalSet > 0)
                    totalMassFile += modalSet.ToString();
                // A missing file ends the whole loop, so later sets are not reported even if their
                // files exist.
                if(!File.Exists(totalMassFile))
                    break;
                StreamReader sr = new StreamReader(totalMassFile);
                // The total-mass file has a header whose length depends on the command version: 7
                // lines below 17.4, 6 from 17.4 up. The next line holds the value; an empty file
                // makes ReadLine return null and Trim throw.
                line2skip = _commandVersion < 17.4 ? 7 : 6;
                for(int i = 0; i < line2skip; i++)
                    sr.ReadLine();
                bufferLine = sr.ReadLine().Trim();
                // Numbers written with a D exponent, such as 1.5D+03, become 1.5E+03, which
                // double.TryParse can read. If the text does not parse, TryParse leaves value at
                // 0.
                bufferLine = bufferLine.Replace('D', 'E');
                double.TryParse(bufferLine, out value);
                double totalMass = value;
                sr.Close();

                // Modal summary
                string summaryFile = String.Concat(_workingDirectory, AccountCandidateMessage.HiddenString(408));
                if(modalSet > 0)
                    summaryFile += modalSet.ToString();
                if(!File.Exists(summaryFile))
                    break;
                sr = new StreamReader(summaryFile);
                // The summary header is 7 lines below command version 17.4 and 8 from 17.4 up, one more
                // than the total-mass file in newer templates. Getting this wrong makes header
                // text parse as mode rows.
                line2skip = _commandVersion < 17.4 ? 7 : 8;
                for(int i = 0; i < line2skip; i++)
                    sr.ReadLine();
                // Every remaining line after the header is taken as a mode row, and the row count
                // becomes the mode count for this set.
                while((bufferLine = sr.ReadLine()) != null)
                {
                    bufferLine = bufferLine.Replace('D', 'E');
                    // The fields are fixed-width, 11 characters each, starting at offsets 14, 31,
                    // 48 and 65, which are 17 characters apart. They hold frequency, then the X, Y
                    // and Z masses.
                    double.TryParse(bufferLine.Substring(14, 11), out value);
                    freq.Add(value);
                    double.TryParse(bufferLine.Substring(31, 11), out value);
                    massX.Add(value);
                    double.TryParse(bufferLine.Substring(48, 11), out value);
                    massY.Add(value);
                    double.TryParse(bufferLine.Substring(65, 11), out value);
                    massZ.Add(value);
                }
                sr.Close();

                // The input files are deleted once parsed. Any deletion error is swallowed, so the
                // report goes on either way.
                try
                {
                    File.Delete(totalMassFile);
                    File.Delete(summaryFile);
                }
                catch
                {
                }

                // RemoveTiles(0) clears the titles before each set, so one set's header does not
                // carry into the next.
                mySolutionReport.RemoveTiles(0);
                if(modalSet == 0)
                {
                    mySolutionReport.AddTitle(AccountCandidateMessage.HiddenString(412));
                    mySolutionReport.AddTitle(AccountCandidateMessage.HiddenString(416));
                }
                else
                {
                    // Named sets take their title from the ModalSets entry, shifted by one because
                    // set 0 is the base analysis.
                    mySolutionReport.AddTitle(String.Concat(AccountCandidateMessage.HiddenString(420), this._solvedModel.ModalSets[modalSet - 1].Name));
                    mySolutionReport.AddTitle(AccountCandidateMessage.HiddenString(424));
                }
                mySolutionReport.AddTitle();
                mySolutionReport.AddTitle(AccountCandidateMessage.HiddenString(428));
                mySolutionReport.AddTitle(String.Concat(AccountCandidateMessage.HiddenString(304), frequencyUnits, massUnits));
                mySolutionReport.AddTitle();
                mySolutionReport.WriteTitles();

                double totalMassX = 0;
                double totalMassY = 0;
                double totalMassZ = 0;
                for(int k = 0; k < freq.Count; k++)
                {
                    // Modes are numbered from 1 in the report, so list index 0 is printed as mode
                    // 1, padded to DefaultCount.
                    mySolutionReport.AddCell((k + 1).ToString().PadRight(DefaultCount));
                    mySolutionReport.AddCell(freq[k], AccountCandidateMessage.HiddenString(432));
                    mySolutionReport.AddCell(massX[k], UNIT.Mass, AccountCandidateMessage.HiddenString(432));
                    mySolutionReport.AddCell(massY[k], UNIT.Mass, AccountCandidateMessage.HiddenString(432));
                    mySolutionReport.AddCell(massZ[k], UNIT.Mass, AccountCandidateMessage.HiddenString(432));
                    mySolutionReport.WriteCells();
                    // The running sums become the totals row written after the table. For example,
                    // masses of 2, 3 and 5 in X give 10.
                    totalMassX += massX[k];
                    totalMassY += massY[k];
                    totalMassZ += massZ[k];
                }
                mySolutionReport.WriteLine();
                mySolutionReport.AddCell(AccountCandidateMessage.HiddenString(436));
                mySolutionReport.AddCell(totalMassX, UNIT.Mass, AccountCandidateMessage.HiddenString(432));
                mySolutionReport.AddCell(totalMassY, UNIT.Mass, AccountCandidateMessage.HiddenString(432));
                mySolutionReport.AddCell(totalMassZ, UNIT.Mass, AccountCandidateMessage.HiddenString(432));
                mySolutionReport.WriteCells();
                mySolutionReport.WriteLine();
                // Only totalMass is passed through ConvertFromMKS before formatting, together with
                // its unit label.
                mySolutionReport.WriteLine(String.Format(AccountCandidateMessage.HiddenString(440), this._solvedModel.OutUnits.ConvertFromMKS(UNIT.Mass, totalMass), this._solvedModel.OutUnits.GetUnitLabel(UNIT.Mass)));
            }
            // The report is disposed once after the loop, whether the loop ended normally or
            // through a break on a missing file.
            mySolutionReport.Dispose();
        }

        /// <summary>
        /// Writes one table for a combination case. Each NodeLink gets two rows from linkForces[i,
        /// k, j], with j equal to 0 or 1. Both rows carry three forces and three moments, and only
        /// the first row adds the three displacements from linkDispls[i, k].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteLinkCaseForcesAndDispls(TextReport linkOutput, CombiCase ccase, double[,,] linkForces, double[,] linkDispls)
        {
            // Unlike WriteLinkData, the body runs when WritePrototype(44) returns true.
            if(AccountCandidateMessage.WritePrototype(44))
            {
                int linkCount = this._solvedModel.Links.Count;
                // RemoveTiles(2) comes before the case titles are added, so the titles from the
                // previous combination case do not pile up.
                linkOutput.RemoveTiles(2);
                linkOutput.AddTitle(String.Format(AccountCandidateMessage.HiddenString(516), ccase.Number));
                linkOutput.AddTitle(AccountCandidateMessage.HiddenString(520));
                linkOutput.AddTitle();
                linkOutput.WriteTitles();
                linkOutput.WriteLine(AccountCandidateMessage.HiddenString(524));
                linkOutput.WriteLine();
                linkOutput.WriteLine(AccountCandidateMessage.HiddenString(528));
                for(int i = 0; i < linkCount; i++)
                {
                    NodeLink link = this._solvedModel.Links[i] as NodeLink;
                    if(link != null)
                    {
                        string s = ModelHelper.getLinkedStudyNameByStudyID(link.StudyID);
                        for(int j = 0; j < 2; j++)
                        {
                            // The first row of a link carries the external node name, the study
                            // name and one label. The second row carries only a different label
                            // before its values.
                            if(j == 0)
                            {
                                linkOutput.AddCell(link.ExternalNode.Name, AccountCandidateMessage.HiddenString(496));
                                // The study name is cut to DefaultCount characters so it fits its
                                // column.
                                linkOutput.AddCell(s.Length <= DefaultCount ? s : s.Substring(0, DefaultCount), AccountCandidateMessage.HiddenString(324));
                                linkOutput.AddCell(AccountCandidateMessage.HiddenString(532));
                            }
                            else
                                linkOutput.AddCell(AccountCandidateMessage.HiddenString(536));
                            for(int k = 0; k < 3; k++)
                                linkOutput.AddCell(linkForces[i, k, j], UNIT.Force, AccountCandidateMessage.HiddenString(356));
                            for(int k = 3; k < 6; k++)
                                linkOutput.AddCell(linkForces[i, k, j], UNIT.Moment, AccountCandidateMessage.HiddenString(356));
                            if(j == 0)
                            {
                                for(int k = 0; k < 3; k++)
                                    linkOutput.AddCell(linkDispls[i, k], UNIT.Displacement, AccountCandidateMessage.HiddenString(500));
                            }
                            linkOutput.WriteCells();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a blank line and then the loadset count into the caller's report. It has no gate
        /// and does not touch titles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteLinkCaseNumberOfLoadsets(TextReport linkOutput, int nbLoadSets)
        {
            linkOutput.WriteLine();
            linkOutput.WriteLine(String.Format(AccountCandidateMessage.HiddenString(540), nbLoadSets));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteLinkCaseLoadsetIndex(TextReport linkOutput, int index)
        {
            linkOutput.WriteLine();
            // CheckLeftLines(11) is called after the blank line and before the three-line banner
            // for this loadset.
            linkOutput.CheckLeftLines(11);
            linkOutput.WriteLine(AccountCandidateMessage.HiddenString(544));
            // The zero-based index is printed as a one-based number, so index 0 shows as 1.
            linkOutput.WriteLine(String.Format(AccountCandidateMessage.HiddenString(548), index + 1));
            linkOutput.WriteLine(AccountCandidateMessage.HiddenString(544));
        }

        #endregion
    }

}
