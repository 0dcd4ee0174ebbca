/*
 * Turns a solved model's results into written output, running as a background work handler that
 * reports progress through monDispatcher.BeginInvoke and updateProgress. When the model has both
 * links and external cases, it first builds the per-link data from the external studies and writes
 * a link report. Combination results are then written as fields, and combinations that include
 * external cases are expanded into loadsets of link loads with sign and friction variants. Next,
 * each load case gets code-check, joint and anchor stresses in a text report, followed by creep
 * and fatigue for piping codes. The enclosing instance's displacements, reactions, forces and
 * restraintForces buffers serve as scratch for every read, and its max ratio fields collect the
 * worst results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.Core
{
    using Obdanix.MetaPiping.Core;
    using Messages;

    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region WriterMapperConnector
        private sealed partial class WriterMapperConnector
        {
            /// <summary>
            /// Runs the whole output pass in one call. Its steps go in a fixed order: store result
            /// fields, set up links, write combination fields, InitCalculation, run the per-case
            /// checks, do creep and fatigue, then EndCalculation. Later steps read what earlier
            /// ones leave in the shared buffers and fields.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UpdatePrototype(System.Object o, DoWorkEventArgs ea)
            {
                // When WritePrototype(260) returns true, the method returns here before any field,
                // buffer or report is touched.
                if (AccountCandidateMessage.WritePrototype(260))
                    return;

                monDispatcher.BeginInvoke(updateProgress, new object[] { AccountCandidateMessage.HiddenString(3464) });
                // StoreResultFields runs between two progress messages. It comes before any
                // ReadGlobalField or Get call below reads results.
                bc.StoreResultFields();
                monDispatcher.BeginInvoke(updateProgress, new object[] { AccountCandidateMessage.HiddenString(3468) });

                // linkCount is forced to 0 when there are no external cases. That turns off every
                // link step below, and combinations take the plain path. Example: 3 links and 0
                // external cases give linkCount 0.
                int linkCount = bc._solvedModel.Links.Count;
                if (bc._solvedModel.ExternalCases.Count == 0)
                    linkCount = 0;
                // linkReport stays null unless linkCount is nonzero, and the final Dispose at the
                // end is guarded by the same test.
                TextReport linkReport = null;
                string caseNumber;
                string title;
                string idHeader;
                string idBlanks;

                if (linkCount != 0)
                {
                    // Buffers are sized at 6 values per node, restrained node and restraint, and
                    // 12 per element (6 components at each of two ends). The int arrays accumulate
                    // the weighted non-external subcases of a combination. The lset arrays hold
                    // one loadset. The env arrays keep the largest magnitude across loadsets.
                    intDisplacements = new double[bc._solvedModel.Nodes.Count * 6];
                    intReactions = new double[bc._solvedModel.RestrainedNodes.Count * 6];
                    intForces = new double[bc._solvedModel.Elements.Count * 12];
                    intRestraintForces = new double[bc._solvedModel.Restraints.Count * 6];
                    lsetDisplacements = new double[bc._solvedModel.Nodes.Count * 6];
                    lsetReactions = new double[bc._solvedModel.RestrainedNodes.Count * 6];
                    lsetForces = new double[bc._solvedModel.Elements.Count * 12];
                    lsetRestraintForces = new double[bc._solvedModel.Restraints.Count * 6];
                    envDisplacements = new double[bc._solvedModel.Nodes.Count * 6];
                    envReactions = new double[bc._solvedModel.RestrainedNodes.Count * 6];
                    envForces = new double[bc._solvedModel.Elements.Count * 12];
                    envRestraintForces = new double[bc._solvedModel.Restraints.Count * 6];
                    // linkForces[i, j, 0] and [i, j, 1] hold two accumulated variants of force
                    // component j of link i. linkDispls holds summed displacement magnitudes for
                    // the three translations.
                    linkForces = new double[linkCount, 6, 2];
                    linkDispls = new double[linkCount, 3];
                    linkSolutions = new Dictionary<ExternalCase, double[][]>();
                    eSigned = new Dictionary<ExternalCase, bool>();
                    eDynamic = new Dictionary<ExternalCase, bool>();
                    // These per-link counts and component lists are refilled for each combination,
                    // before its loadsets are enumerated.
                    nbLinkForceComponents = new int[linkCount];
                    nbLinkFrictionComponents = new int[linkCount];
                    linkForceComponents = new int[linkCount, 6];
                    linkFrictionComponents = new int[linkCount, 3];
                    sameLinkForceComponents = new bool[linkCount];
                    // Each link gets a row per node and a column per translation. The rows stay
                    // null for links that are not NodeLink.
                    flexibilities = new double[linkCount][,];

                    // flexDof numbers every active DOF of every NodeLink in order, starting at 1.
                    // The loadset loop counts dof the same way, so the same number reads the same
                    // unit field. Example: link 0 with two nodes of 3 active DOFs each uses 1..6,
                    // and link 1 starts at 7.
                    int flexDof = 0;
                    for (int i = 0; i < linkCount; i++)
                    {
                        // A link that is not a NodeLink adds no DOFs here. It is also skipped
                        // without counting in the loadset loop.
                        NodeLink link = bc._solvedModel.Links[i] as NodeLink;
                        if (link == null)
                            continue;
                        flexibilities[i] = new double[link.NodeList.Count, 3];
                        for (int j = 0; j < link.NodeList.Count; j++)
                        {
                            int nodeDof = link.NodeList[j].Index * 6;
                            for (int k = 0; k < 6; k++)
                            {
                                // Inactive DOFs are skipped before the counter moves, which keeps
                                // the numbering to active DOFs only.
                                if (!link.IsActiveDof(j, k))
                                    continue;
                                flexDof++;
                                // The counter still advances for rotations and friction-free
                                // translations, but only translations with friction enabled need a
                                // flexibility value.
                                if (k >= 3 || !link.EnabledFrictions[k])
                                    continue;
                                // The field for this DOF is read into the shared displacements
                                // buffer. The flexibility is the link node's own translation
                                // projected on local axis k. Example: axis (1, 0, 0) gives just
                                // the X displacement at nodeDof.
                                bc.ReadGlobalField(0, flexDof, ref displacements);
                                flexibilities[i][j, k] = displacements[nodeDof] * link.LocalAxes[k].X + displacements[nodeDof + 1] * link.LocalAxes[k].Y + displacements[nodeDof + 2] * link.LocalAxes[k].Z;
                            }
                        }
                    }

                    // This replaces the dictionary created above, so it starts empty either way.
                    linkSolutions = new Dictionary<ExternalCase, double[][]>();
                    Model model = null;
                    IMechanicalSolution study = null;
                    double[] studyDisplacements = null;
                    double[] studyRestraintForces = null;
                    int studyID = -1;
                    double[] linkSolution = null;
                    // The study is loaded again only when StudyID differs from the previous
                    // case's. Consecutive cases of one study therefore share the model and both
                    // buffers.
                    foreach (ExternalCase extCase in bc._solvedModel.ExternalCases)
                    {
                        double[][] solutions = new double[linkCount][];
                        linkSolutions[extCase] = solutions;
                        if (extCase.StudyID != studyID)
                        {
                            studyID = extCase.StudyID;
                            study = bc._solutions[extCase.StudyID];
                            model = study.GetAnalysisModel();
                            studyDisplacements = new double[model.Nodes.Count * 6];
                            studyRestraintForces = new double[model.Restraints.Count * 6];
                        }
                        // The case found in the study model supplies the signed and dynamic flags.
                        // These are stored per external case for the combination loop.
                        LoadCase extLoadCase = model.FindLoadCase(extCase.CaseID);
                        bool extSigned = extLoadCase.IsSigned;
                        eSigned[extCase] = extSigned;
                        eDynamic[extCase] = extLoadCase.IsDynamic;
                        // Loadset 0 restraint forces and displacements of the external case are
                        // read into the study-sized buffers.
                        study.GetRestraintForces(extCase.CaseID, 0, ref studyRestraintForces);
                        study.GetDisplacements(extCase.CaseID, 0, ref studyDisplacements);
                        for (int i = 0; i < linkCount; i++)
                        {
                            NodeLink link = bc._solvedModel.Links[i] as NodeLink;
                            // Links of another study, and links that are not NodeLink, leave
                            // solutions[i] null. The combination loop skips null entries.
                            if (link == null || link.StudyID != extCase.StudyID)
                                continue;
                            // The converted solution is read later as 6 force components followed
                            // by 3 displacements, so it must hold at least 9 values.
                            link.ConvertToLinkLocalAxes(model, extSigned, studyRestraintForces, studyDisplacements, ref linkSolution);
                            solutions[i] = linkSolution;
                        }
                    }

                    // The link report file sits next to the study file with only its extension
                    // changed.
                    linkReport = new TextReport(Path.ChangeExtension(bc._studyFile, AccountCandidateMessage.HiddenString(3416)), bc._solvedModel, 50, 0);
                    // Flexibilities and per-case link solutions are written once, before any
                    // combination is processed.
                    bc.WriteLinkData(linkReport, flexibilities, linkSolutions);
                }

                monDispatcher.BeginInvoke(updateProgress, new object[] { AccountCandidateMessage.HiddenString(3472) });
                ((BaseCode)bc._solvedModel.CalculationCode).Warnings = bc.Warnings;
                // InitCalculation must precede the CalculateStresses, joint, anchor, creep and
                // fatigue calls below. It is paired with EndCalculation at the end.
                bc._solvedModel.CalculationCode.InitCalculation(bc._solvedModel, bc, bc._studyFile, firstElem, lastElem);
                // 96 blanks equal 6 columns of 16 characters, the same width as each header row.
                string blanks = new string(' ', 96);
                // Header rows are indexed by kind: 0 node displacements, 1 reactions, 2 element
                // forces, 3 restraint forces.
                string[] headers = new string[]
                {
                    string.Concat(AccountCandidateMessage.HiddenString(12).PadRight(16), AccountCandidateMessage.HiddenString(16).PadRight(16), AccountCandidateMessage.HiddenString(20).PadRight(16), AccountCandidateMessage.HiddenString(688).PadRight(16), AccountCandidateMessage.HiddenString(692).PadRight(16), AccountCandidateMessage.HiddenString(696).PadRight(16)),
                    string.Concat(AccountCandidateMessage.HiddenString(36).PadRight(16), AccountCandidateMessage.HiddenString(40).PadRight(16), AccountCandidateMessage.HiddenString(44).PadRight(16), AccountCandidateMessage.HiddenString(48).PadRight(16), AccountCandidateMessage.HiddenString(52).PadRight(16), AccountCandidateMessage.HiddenString(56).PadRight(16)),
                    string.Concat(AccountCandidateMessage.HiddenString(700).PadRight(16), AccountCandidateMessage.HiddenString(704).PadRight(16), AccountCandidateMessage.HiddenString(708).PadRight(16), AccountCandidateMessage.HiddenString(48).PadRight(16), AccountCandidateMessage.HiddenString(52).PadRight(16), AccountCandidateMessage.HiddenString(712).PadRight(16)),
                    string.Concat(AccountCandidateMessage.HiddenString(700).PadRight(16), AccountCandidateMessage.HiddenString(704).PadRight(16), AccountCandidateMessage.HiddenString(708).PadRight(16), AccountCandidateMessage.HiddenString(48).PadRight(16), AccountCandidateMessage.HiddenString(52).PadRight(16), AccountCandidateMessage.HiddenString(712).PadRight(16))
                };

                foreach (CombiCase combi in bc._solvedModel.CombiCases)
                {
                    caseNumber = combi.Number.ToString();
                    // The number is padded with underscores to four characters. Example: 12 gives
                    // "12__". A number of five or more digits makes the count negative, and the
                    // string constructor then throws ArgumentOutOfRangeException.
                    title = string.Concat(AccountCandidateMessage.HiddenString(612), caseNumber, new string('_', 4 - caseNumber.Length));

                    // A combination takes the plain path when links are disabled or none of its
                    // subcases is an external case. Its four result families are combined
                    // directly.
                    if (linkCount == 0 || !combi.Cases.Any(AsterSolver.AdapterAttributeException.k.IsExternalCase))
                    {
                        // Each kind selects its row count, factor, field type, extra text and
                        // shared buffer. Results are written with 6 components per row.
                        for (int kind = 0; kind < 4; kind++)
                        {
                            int components = 6;
                            string suffix;
                            int type;
                            int count;
                            int factor;
                            string extra;
                            double[] results;
                            if (kind == 0)
                            {
                                suffix = AccountCandidateMessage.HiddenString(616);
                                type = 0;
                                count = bc._solvedModel.Nodes.Count;
                                factor = 1;
                                extra = "";
                                results = displacements;
                            }
                            else if (kind == 1)
                            {
                                // Reactions are written with field type 0 like node displacements,
                                // but carry an extra string.
                                suffix = AccountCandidateMessage.HiddenString(624);
                                type = 0;
                                count = bc._solvedModel.RestrainedNodes.Count;
                                factor = 1;
                                extra = AccountCandidateMessage.HiddenString(648);
                                results = reactions;
                            }
                            else if (kind == 2)
                            {
                                // Element forces use factor 2 for the two element ends. The buffer
                                // then spans count × 2 × 6 values, which matches the 12 per
                                // element allocated above.
                                suffix = AccountCandidateMessage.HiddenString(628);
                                type = 2;
                                count = bc._solvedModel.Elements.Count;
                                factor = 2;
                                extra = "";
                                results = forces;
                            }
                            else
                            {
                                // Restraint forces use field type 1 with one row per restraint.
                                suffix = AccountCandidateMessage.HiddenString(632);
                                type = 1;
                                count = bc._solvedModel.Restraints.Count;
                                factor = 1;
                                extra = "";
                                results = restraintForces;
                            }

                            if (combi.Method == CombinationMethod.Envelope)
                            {
                                // Envelope, Srss and SignedSrss each have their own combination
                                // routine. Any other method falls through to CombineCaseResults.
                                bc.AsterMethod(kind, combi, count, factor, components, ref results);
                            }
                            else if (combi.Method == CombinationMethod.Range)
                            {
                                // Range is computed as maximum minus minimum. combi.Method is
                                // switched to Maximum and then to Minimum so that CombineCaseResults
                                // picks the matching rule. It is restored to Range afterwards, so
                                // other code still sees the combination's real method.
                                combi.Method = CombinationMethod.MaxAlgebraic;
                                // This first call leaves the maxima in results. Minimums go to a
                                // fresh array of the same length, count × factor × components.
                                bc.CombineCaseResults(kind, combi, count, factor, components, ref results);
                                double[] minimums = new double[count * factor * components];
                                combi.Method = CombinationMethod.MinAlgebraic;
                                bc.CombineCaseResults(kind, combi, count, factor, components, ref minimums);
                                combi.Method = CombinationMethod.Range;
                                // Example: a maximum of 5 and a minimum of -3 give a range of 8.
                                for (int i = 0; i < results.Length; i++)
                                    results[i] -= minimums[i];
                            }
                            else if (combi.Method == CombinationMethod.SRSS)
                            {
                                // SRSS uses ListAsterDataMethod for all four kinds.
                                bc.ListAsterDataMethod(kind, combi, count, factor, components, ref results);
                            }
                            else if (combi.Method == CombinationMethod.SignedSrss)
                            {
                                // For SignedSrss, element forces (kind 2) go to
                                // CombineStressRanges, and the other three kinds go to
                                // ListAsterDataMethod.
                                if (kind == 2)
                                    bc.CombineStressRanges(kind, combi, count, factor, components, ref results);
                                else
                                    bc.ListAsterDataMethod(kind, combi, count, factor, components, ref results);
                            }
                            else
                            {
                                bc.CombineCaseResults(kind, combi, count, factor, components, ref results);
                            }

                            // The plain path writes each family once, with loadset index 1 and 0d
                            // as its time value.
                            AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, suffix), type, count, components, headers[kind], blanks, extra, 1, 0d, results);
                        }
                        // Skips the link expansion below, which needs external subcases.
                        continue;
                    }

                    // Accumulators are reused across combinations and filled with +=. Every one
                    // must be zeroed first, or the previous combination's sums would carry over.
                    for (int i = 0; i < bc._solvedModel.Nodes.Count * 6; i++)
                        intDisplacements[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.RestrainedNodes.Count * 6; i++)
                        intReactions[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.Elements.Count * 12; i++)
                        intForces[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.Restraints.Count * 6; i++)
                        intRestraintForces[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.Nodes.Count * 6; i++)
                        envDisplacements[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.RestrainedNodes.Count * 6; i++)
                        envReactions[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.Elements.Count * 12; i++)
                        envForces[i] = 0d;
                    for (int i = 0; i < bc._solvedModel.Restraints.Count * 6; i++)
                        envRestraintForces[i] = 0d;
                    // Link sums are reused across combinations too, so they are cleared here.
                    for (int i = 0; i < linkCount; i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            linkForces[i, j, 0] = 0d;
                            linkForces[i, j, 1] = 0d;
                        }
                        for (int j = 0; j < 3; j++)
                            linkDispls[i, j] = 0d;
                    }

                    // The combination counts as dynamic if any of its external subcases is
                    // dynamic. That choice picks the dynamic friction coefficient later.
                    bool dynamic = false;
                    for (int c = 0; c < combi.Cases.Count; c++)
                    {
                        LoadCase subCase = combi.Cases[c];
                        // Multipliers and Cases are parallel by index.
                        double multiplier = combi.Multipliers[c];
                        ExternalCase extSubCase = subCase as ExternalCase;
                        if (extSubCase != null)
                        {
                            // Every external subcase must be one of the model's ExternalCases. The
                            // dictionaries hold only those, and a missing key throws
                            // KeyNotFoundException.
                            double[][] solutions = linkSolutions[extSubCase];
                            bool signed = eSigned[extSubCase];
                            dynamic |= eDynamic[extSubCase];
                            for (int i = 0; i < linkCount; i++)
                            {
                                double[] solution = solutions[i];
                                if (solution == null)
                                    continue;
                                for (int j = 0; j < 6; j++)
                                {
                                    // Slot 1 always adds the solution. Slot 0 adds it for signed
                                    // cases and subtracts it otherwise. Example: unsigned value 10
                                    // with multiplier 1 gives slot 0 = -10 and slot 1 = +10, while
                                    // signed gives 10 in both slots.
                                    if (signed)
                                        linkForces[i, j, 0] += solution[j] * multiplier;
                                    else
                                        linkForces[i, j, 0] -= solution[j] * multiplier;
                                    linkForces[i, j, 1] += solution[j] * multiplier;
                                }
                                for (int j = 0; j < 3; j++)
                                    linkDispls[i, j] += Math.Abs(solution[j + 6] * multiplier);
                            }
                        }
                        else
                        {
                            // Internal subcases read loadset 0 into the shared buffers. The
                            // weighted values are then added to the int sums.
                            bc.GetDisplacements(subCase.Number, 0, ref displacements);
                            bc.GetReactions(subCase.Number, 0, ref reactions);
                            bc.GetForces(subCase.Number, 0, ref forces);
                            bc.GetRestraintForces(subCase.Number, 0, ref restraintForces);
                            for (int i = 0; i < bc._solvedModel.Nodes.Count * 6; i++)
                                intDisplacements[i] += displacements[i] * multiplier;
                            for (int i = 0; i < bc._solvedModel.RestrainedNodes.Count * 6; i++)
                                intReactions[i] += reactions[i] * multiplier;
                            for (int i = 0; i < bc._solvedModel.Elements.Count * 12; i++)
                                intForces[i] += forces[i] * multiplier;
                            for (int i = 0; i < bc._solvedModel.Restraints.Count * 6; i++)
                                intRestraintForces[i] += restraintForces[i] * multiplier;
                        }
                    }
                    // The combined link forces and displacements are written before the loadsets
                    // they produce.
                    bc.WriteLinkCaseForcesAndDispls(linkReport, combi, linkForces, linkDispls);

                    // nbLoadsets is a product of powers of two, one factor per varying group. Each
                    // added varying component doubles the loadset loop.
                    int nbLoadsets = 1;
                    int nbComponents = 0;
                    for (int i = 0; i < linkCount; i++)
                    {
                        nbLinkForceComponents[i] = 0;
                        nbLinkFrictionComponents[i] = 0;
                        sameLinkForceComponents[i] = true;
                        NodeLink link = bc._solvedModel.Links[i] as NodeLink;
                        if (link == null)
                            continue;
                        for (int j = 0; j < 6; j++)
                        {
                            // A component counts only when one of its variants exceeds 1 in
                            // magnitude. Smaller values are treated as zero.
                            if (Math.Abs(linkForces[i, j, 0]) > 1d || Math.Abs(linkForces[i, j, 1]) > 1d)
                            {
                                linkForceComponents[i, nbLinkForceComponents[i]] = j;
                                nbLinkForceComponents[i]++;
                                // If the two variants differ by more than 1, the link needs sign
                                // branching for its force components.
                                if (Math.Abs(linkForces[i, j, 0] - linkForces[i, j, 1]) > 1d)
                                    sameLinkForceComponents[i] = false;
                            }
                            else if (j < 3 && link.EnabledFrictions[j])
                            {
                                // A translation with negligible force but enabled friction becomes
                                // a friction candidate.
                                linkFrictionComponents[i, nbLinkFrictionComponents[i]] = j;
                                nbLinkFrictionComponents[i]++;
                            }
                        }
                        // A link with no significant force component is skipped entirely,
                        // including friction.
                        if (nbLinkForceComponents[i] == 0)
                            continue;
                        // When both variants agree, the link uses slot 0 and adds no sign bits for
                        // its forces.
                        if (!sameLinkForceComponents[i])
                        {
                            nbComponents += nbLinkForceComponents[i];
                            // Example: one link with 2 differing force components and 1 friction
                            // component gives nbComponents 3 and nbLoadsets 2² × 2¹ = 8.
                            nbLoadsets *= (int)Math.Pow(2d, nbLinkForceComponents[i]);
                        }
                        if (nbLinkFrictionComponents[i] == 0)
                            continue;
                        nbComponents += nbLinkFrictionComponents[i];
                        nbLoadsets *= (int)Math.Pow(2d, nbLinkFrictionComponents[i]);
                    }
                    // The loadset count goes into the link report before the per-loadset entries.
                    bc.WriteLinkCaseNumberOfLoadsets(linkReport, nbLoadsets);

                    // The array has length at least 1. When nbComponents is 0, SplitBits is not
                    // called and no sign is read.
                    int[] signs = new int[Math.Max(nbComponents, 1)];
                    // These buffers are reused for every link and every loadset.
                    double[] linkLoad = new double[6];
                    double[] linkDispl = new double[3];
                    // Loadsets are numbered from 0 here. They are written with 1-based indexes.
                    for (int loadset = 0; loadset < nbLoadsets; loadset++)
                    {
                        bc.WriteLinkCaseLoadsetIndex(linkReport, loadset);
                        // Each loadset starts from the internal sums of the combination.
                        for (int i = 0; i < bc._solvedModel.Nodes.Count * 6; i++)
                            lsetDisplacements[i] = intDisplacements[i];
                        for (int i = 0; i < bc._solvedModel.RestrainedNodes.Count * 6; i++)
                            lsetReactions[i] = intReactions[i];
                        for (int i = 0; i < bc._solvedModel.Elements.Count * 12; i++)
                            lsetForces[i] = intForces[i];
                        for (int i = 0; i < bc._solvedModel.Restraints.Count * 6; i++)
                            lsetRestraintForces[i] = intRestraintForces[i];
                        // SplitBits fills one 0/1 sign per varying component for this loadset
                        // index. The components are consumed below in the same order they were
                        // counted: force components of a link, then its friction DOFs, link by
                        // link.
                        if (nbComponents != 0)
                            bc.SplitBits(nbComponents, loadset, ref signs);

                        // component indexes signs in the order the components were counted. dof
                        // repeats the numbering of the flexibility pass.
                        int component = 0;
                        int dof = 0;
                        for (int i = 0; i < linkCount; i++)
                        {
                            NodeLink link = bc._solvedModel.Links[i] as NodeLink;
                            if (link == null)
                                continue;
                            // The running count skips this link's active DOFs, so the next link's
                            // DOFs keep the numbers they had in the flexibility pass.
                            if (nbLinkForceComponents[i] == 0)
                            {
                                dof += link.GetNumberOfActiveDofs();
                                continue;
                            }
                            // By default every component takes slot 0. Only varying components are
                            // switched below.
                            for (int j = 0; j < 6; j++)
                                linkLoad[j] = linkForces[i, j, 0];
                            if (!sameLinkForceComponents[i])
                            {
                                for (int j = 0; j < nbLinkForceComponents[i]; j++)
                                {
                                    int forceDof = linkForceComponents[i, j];
                                    // The sign bit selects the slot. Example: for the unsigned
                                    // value 10, bit 0 gives -10 and bit 1 gives +10.
                                    linkLoad[forceDof] = linkForces[i, forceDof, signs[component]];
                                    component++;
                                }
                            }
                            for (int j = 0; j < 3; j++)
                                linkDispl[j] = linkDispls[i, j];
                            // The returned loads are laid out as link node × 6 DOFs and used as
                            // weights for the unit fields.
                            double[,] nodeLoads = link.TransferLoadToLinkNodes(linkLoad);

                            if (nbLinkFrictionComponents[i] != 0)
                            {
                                // The coefficient depends on whether any external subcase in the
                                // combination is dynamic.
                                double friction = dynamic ? link.DynamicFriction : link.StaticFriction;
                                for (int j = 0; j < nbLinkFrictionComponents[i]; j++)
                                {
                                    int frictionDof = linkFrictionComponents[i, j];
                                    // The sign is consumed before the sliding tests. That keeps
                                    // later components aligned with their bits even when this
                                    // friction DOF is skipped.
                                    int sign = signs[component];
                                    component++;
                                    double displ = Math.Abs(linkDispl[frictionDof]);
                                    // Sliding requires an accumulated displacement above 0.0001
                                    // and no link node already carrying more than 1 in this DOF.
                                    bool sliding = displ > 0.0001;
                                    if (sliding)
                                    {
                                        for (int m = 0; m < link.NodeList.Count; m++)
                                        {
                                            if (Math.Abs(nodeLoads[m, frictionDof]) > 1d)
                                            {
                                                sliding = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (!sliding)
                                        continue;
                                    double work = 0d;
                                    for (int m = 0; m < link.NodeList.Count; m++)
                                    {
                                        // Each node's friction load is the coefficient times the
                                        // magnitude of its translational load. Example:
                                        // coefficient 0.3 with translations (0, 3, 4) gives 1.5.
                                        nodeLoads[m, frictionDof] = friction * Math.Sqrt(Math.Pow(nodeLoads[m, 0], 2d) + Math.Pow(nodeLoads[m, 1], 2d) + Math.Pow(nodeLoads[m, 2], 2d));
                                        // work is the displacement these friction loads would
                                        // produce through the flexibilities from the first pass.
                                        work += nodeLoads[m, frictionDof] * flexibilities[i][m, frictionDof];
                                    }
                                    // Friction loads are scaled down so that the displacement they
                                    // produce does not exceed the observed one. Example: work 0.02
                                    // and displ 0.01 halve every node's load.
                                    if (work > displ)
                                    {
                                        for (int m = 0; m < link.NodeList.Count; m++)
                                            nodeLoads[m, frictionDof] *= displ / work;
                                    }
                                    // Bit 0 reverses the friction direction. Bit 1 keeps it
                                    // positive.
                                    if (sign == 0)
                                    {
                                        for (int m = 0; m < link.NodeList.Count; m++)
                                            nodeLoads[m, frictionDof] = -nodeLoads[m, frictionDof];
                                    }
                                }
                            }

                            double clampRatio;
                            Node clampNode;
                            // The per-link loadset results are written, and the call returns a
                            // clamp ratio and node.
                            bc.WriteLinkCaseLoadsetResults(linkReport, combi, link, linkLoad, nodeLoads, out clampRatio, out clampNode);
                            // The largest clamp ratio is kept across all links, loadsets and
                            // combinations, together with its node and combination.
                            if (clampNode != null && clampRatio > maxClampRatio)
                            {
                                maxClampRatio = clampRatio;
                                maxClampNode = clampNode;
                                maxClampCase = combi;
                            }

                            // The loadset is built by superposition. Each active link DOF adds its
                            // unit-load fields weighted by that node load.
                            for (int m = 0; m < link.NodeList.Count; m++)
                            {
                                for (int k = 0; k < 6; k++)
                                {
                                    if (!link.IsActiveDof(m, k))
                                        continue;
                                    // dof advances before the zero-weight test. That keeps the
                                    // numbering aligned with the flexibility pass.
                                    dof++;
                                    double weight = nodeLoads[m, k];
                                    if (weight == 0d)
                                        continue;
                                    // These reads overwrite the shared buffers. The internal
                                    // subcases were already summed, so nothing still needs them.
                                    bc.ReadGlobalField(0, dof, ref displacements);
                                    bc.ReadGlobalField(1, dof, ref reactions);
                                    bc.ReadGlobalField(2, dof, ref forces);
                                    bc.ReadGlobalField(3, dof, ref restraintForces);
                                    for (int n = 0; n < bc._solvedModel.Nodes.Count * 6; n++)
                                        lsetDisplacements[n] += displacements[n] * weight;
                                    for (int n = 0; n < bc._solvedModel.RestrainedNodes.Count * 6; n++)
                                        lsetReactions[n] += reactions[n] * weight;
                                    for (int n = 0; n < bc._solvedModel.Elements.Count * 12; n++)
                                        lsetForces[n] += forces[n] * weight;
                                    for (int n = 0; n < bc._solvedModel.Restraints.Count * 6; n++)
                                        lsetRestraintForces[n] += restraintForces[n] * weight;
                                }
                            }
                        }

                        // Each loadset is written with index loadset + 1, so indexes run from 1 to
                        // nbLoadsets.
                        AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(616)), 0, bc._solvedModel.Nodes.Count, 6, headers[0], blanks, "", loadset + 1, 0d, lsetDisplacements);
                        AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(624)), 0, bc._solvedModel.RestrainedNodes.Count, 6, headers[1], blanks, AccountCandidateMessage.HiddenString(648), loadset + 1, 0d, lsetReactions);
                        AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(628)), 2, bc._solvedModel.Elements.Count, 6, headers[2], blanks, "", loadset + 1, 0d, lsetForces);
                        AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(632)), 1, bc._solvedModel.Restraints.Count, 6, headers[3], blanks, "", loadset + 1, 0d, lsetRestraintForces);

                        // With a single loadset, no envelope is built or written.
                        if (nbLoadsets <= 1)
                            continue;
                        // The envelope keeps the signed value with the larger magnitude, starting
                        // from zero. Example: stored -3 against 2 stays -3, and against -5 becomes
                        // -5.
                        for (int i = 0; i < bc._solvedModel.Nodes.Count * 6; i++)
                        {
                            if (Math.Abs(lsetDisplacements[i]) > Math.Abs(envDisplacements[i]))
                                envDisplacements[i] = lsetDisplacements[i];
                        }
                        for (int i = 0; i < bc._solvedModel.RestrainedNodes.Count * 6; i++)
                        {
                            if (Math.Abs(lsetReactions[i]) > Math.Abs(envReactions[i]))
                                envReactions[i] = lsetReactions[i];
                        }
                        for (int i = 0; i < bc._solvedModel.Elements.Count * 12; i++)
                        {
                            if (Math.Abs(lsetForces[i]) > Math.Abs(envForces[i]))
                                envForces[i] = lsetForces[i];
                        }
                        for (int i = 0; i < bc._solvedModel.Restraints.Count * 6; i++)
                        {
                            if (Math.Abs(lsetRestraintForces[i]) > Math.Abs(envRestraintForces[i]))
                                envRestraintForces[i] = lsetRestraintForces[i];
                        }
                    }

                    if (nbLoadsets <= 1)
                        continue;
                    // The envelope is written at index nbLoadsets + 1, after the last loadset.
                    AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(616)), 0, bc._solvedModel.Nodes.Count, 6, headers[0], blanks, "", nbLoadsets + 1, 0d, envDisplacements);
                    AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(624)), 0, bc._solvedModel.RestrainedNodes.Count, 6, headers[1], blanks, AccountCandidateMessage.HiddenString(648), nbLoadsets + 1, 0d, envReactions);
                    AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(628)), 2, bc._solvedModel.Elements.Count, 6, headers[2], blanks, "", nbLoadsets + 1, 0d, envForces);
                    AsterSolver.WriteFieldValues(bc._medFile, string.Concat(title, AccountCandidateMessage.HiddenString(632)), 1, bc._solvedModel.Restraints.Count, 6, headers[3], blanks, "", nbLoadsets + 1, 0d, envRestraintForces);
                }

                // The main report is given to the calculation code as Output. Per-loadset
                // temporary reports replace it briefly below.
                TextReport report = new TextReport(Path.ChangeExtension(bc._studyFile, AccountCandidateMessage.HiddenString(3400)), bc._solvedModel, 50, 0);
                ((BaseCode)bc._solvedModel.CalculationCode).Output = report;
                TextReport tempReport = null;
                TextReport bestReport = null;
                StructureCode structureCode = null;
                bool checkAnchors = false;
                bool checkJoints = false;
                // Any calculation code that is not a StructureCode is cast to PipingCode. A code
                // of neither kind throws InvalidCastException here.
                if (bc._solvedModel.CalculationCode is StructureCode)
                {
                    structureCode = (StructureCode)bc._solvedModel.CalculationCode;
                    checkAnchors = bc._solvedModel.Restraints.Any(AsterSolver.AdapterAttributeException.k.IsAnchorPlate);
                    // Anchor checks are turned off with a warning when the model has anchor plates
                    // but the structure code has no AnchorCode.
                    if (checkAnchors && structureCode.AnchorCode == null)
                    {
                        bc.Warnings.Add(AccountCandidateMessage.HiddenString(3476));
                        checkAnchors = false;
                    }
                    checkJoints = bc._solvedModel.Elements.Any(AsterSolver.AdapterAttributeException.k.HasWeldedOrBoltedJoint);
                }
                else if (((PipingCode)bc._solvedModel.CalculationCode).Class != PipingClass.C1)
                {
                    // For each matching combination, cycles are built from its subcases. A static
                    // case with a nonzero NbCycles, or a second source, reduces the result to one
                    // entry holding the maximum. Only the first sub-combination's ElementCycles
                    // array is adopted as-is. Example: a static case with 100, then a
                    // sub-combination with [50, 200], gives {200}.
                    foreach (CombiCase cyclesCombi in bc._solvedModel.CombiCases.Where(AsterSolver.AdapterAttributeException.k.DefineToken))
                    {
                        int[] cycles = null;
                        foreach (LoadCase cyclesCase in cyclesCombi.Cases)
                        {
                            StaticCase cyclesStatic = cyclesCase as StaticCase;
                            if (cyclesStatic != null)
                            {
                                if (cyclesStatic.NbCycles == 0)
                                    continue;
                                int nbCycles = cycles != null ? Math.Max(cycles.Max(), cyclesStatic.NbCycles) : cyclesStatic.NbCycles;
                                cycles = new int[] { nbCycles };
                                continue;
                            }
                            CombiCase subCombi = cyclesCase as CombiCase;
                            if (subCombi == null || subCombi.ElementCycles == null)
                                continue;
                            if (cycles == null)
                                cycles = subCombi.ElementCycles;
                            else
                                cycles = new int[] { Math.Max(cycles.Max(), subCombi.ElementCycles.Max()) };
                        }
                        // With no cycle source, ElementCycles is set to null. These values are
                        // used only during the stress pass and cleared afterwards.
                        cyclesCombi.ElementCycles = cycles;
                    }
                }

                // Any exception in the per-case loop adds one warning and ends the loop. The
                // finally block disposes the main report in every case.
                try
                {
                    // These variables live outside the loop as out and ref targets for the
                    // per-loadset calls.
                    double ratio = 0d;
                    Element element = null;
                    double jointRatio = 0d;
                    Element jointElement = null;
                    double anchorRatio = 0d;
                    AnchorPlate anchorPlate = null;
                    foreach (LoadCase loadCase in bc._solvedModel.GetAllLoadCases())
                    {
                        monDispatcher.BeginInvoke(updateProgress, new object[] { string.Format(AccountCandidateMessage.HiddenString(3480), loadCase.Number, loadCase.Title) });
                        // External cases get a progress message but no output. Modal static cases
                        // are skipped as well.
                        if (loadCase is ExternalCase)
                            continue;
                        StaticCase staticCase = loadCase as StaticCase;
                        if (staticCase != null && staticCase.Category == LoadCategory.Modal)
                            continue;

                        int caseLoadsets;
                        // Stress cases count as one loadset and get no mechanical solution. Other
                        // cases with zero force loadsets are skipped.
                        if (loadCase is StressCase)
                        {
                            caseLoadsets = 1;
                        }
                        else
                        {
                            caseLoadsets = bc.GetNumberOfLoadsets(loadCase.Number, ResultType.Forces);
                            if (caseLoadsets == 0)
                                continue;
                            bc.WriteMechanicalSolution(loadCase, report);
                        }
                        caseNumber = loadCase.Number.ToString();

                        // The column ids depend on the case's equation. A null or empty list means
                        // no code-check stresses for this case.
                        List<string> ids = bc._solvedModel.CalculationCode.GetStressIDList(loadCase.Equation);
                        int nbIds = ids != null ? ids.Count : 0;
                        if (nbIds != 0)
                        {
                            // Each element has two ends with one row of nbIds values per end.
                            double[] stresses = new double[bc._solvedModel.Elements.Count * 2 * nbIds];
                            title = string.Concat(AccountCandidateMessage.HiddenString(612), caseNumber, new string('_', 4 - caseNumber.Length), AccountCandidateMessage.HiddenString(636));
                            // Each id gets a 16-character column in both the header and the blank
                            // line.
                            idBlanks = new string(' ', nbIds * 16);
                            idHeader = "";
                            foreach (string id in ids)
                                idHeader += id.PadRight(16);
                            double maxRatio = 0d;
                            Element maxElement = null;
                            bool done;
                            // Single-loadset and non-combination cases are computed at loadset 0.
                            // Otherwise loadsets 1 to caseLoadsets − 1 are computed, and the
                            // envelope goes at index caseLoadsets.
                            if (caseLoadsets == 1 || !(loadCase is CombiCase))
                            {
                                done = bc._solvedModel.CalculationCode.CalculateStresses(loadCase, 0, nbIds, ref stresses, out maxRatio, out maxElement);
                                if (done)
                                    AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbIds, idHeader, idBlanks, "", 1, 0d, stresses);
                            }
                            else
                            {
                                done = true;
                                double[] envelope = new double[bc._solvedModel.Elements.Count * 2 * nbIds];
                                for (int loadset = 1; loadset < caseLoadsets; loadset++)
                                {
                                    // Each loadset writes to its own in-memory report linked to
                                    // the main report. Only the report with the highest ratio is
                                    // kept, and a tie goes to the later loadset.
                                    tempReport = new TextReport(new MemoryStream(), report);
                                    ((BaseCode)bc._solvedModel.CalculationCode).Output = tempReport;
                                    if (bc._solvedModel.CalculationCode.CalculateStresses(loadCase, loadset, nbIds, ref stresses, out ratio, out element))
                                    {
                                        AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbIds, idHeader, idBlanks, "", loadset, 0d, stresses);
                                        int index = 0;
                                        for (int i = 0; i < bc._solvedModel.Elements.Count * 2; i++)
                                        {
                                            // Only the first id of each row is compared. When it
                                            // is larger, the whole row is copied. Example: with 3
                                            // ids, row [5, 1, 2] against stored [4, 9, 9] becomes
                                            // [5, 1, 2].
                                            if (stresses[index] > envelope[index])
                                            {
                                                for (int j = 0; j < nbIds; j++)
                                                    envelope[index + j] = stresses[index + j];
                                            }
                                            index += nbIds;
                                        }
                                        if (ratio >= maxRatio)
                                        {
                                            if (bestReport != null)
                                                bestReport.Dispose();
                                            bestReport = tempReport;
                                            maxRatio = ratio;
                                            maxElement = element;
                                        }
                                        else
                                        {
                                            tempReport.Dispose();
                                        }
                                    }
                                    else
                                    {
                                        // On a failed loadset, the temporary and best reports are
                                        // disposed and the case is dropped without an envelope.
                                        done = false;
                                        tempReport.Dispose();
                                        if (bestReport != null)
                                            bestReport.Dispose();
                                        break;
                                    }
                                }
                                if (done)
                                {
                                    AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbIds, idHeader, idBlanks, "", caseLoadsets, 0d, envelope);
                                    // The kept report's content is copied into the main report.
                                    // The kept report is then disposed.
                                    bestReport.CopyTo(report);
                                    bestReport.Dispose();
                                }
                                ((BaseCode)bc._solvedModel.CalculationCode).Output = report;
                            }
                            // The overall worst stress ratio is updated only by completed cases
                            // that name an element. A tie goes to the later case.
                            if (done && maxElement != null && maxRatio >= maxStressRatio)
                            {
                                maxStressRatio = maxRatio;
                                maxStressElem = maxElement;
                                maxStressCase = loadCase;
                            }
                        }

                        if (checkJoints)
                        {
                            // Joint stresses follow the same single and multi-loadset scheme as
                            // the code-check stresses, with their own id list and title suffix.
                            ids = structureCode.GetJointStressIDList(loadCase.Equation);
                            nbIds = ids != null ? ids.Count : 0;
                            if (nbIds != 0)
                            {
                                double[] stresses = new double[bc._solvedModel.Elements.Count * 2 * nbIds];
                                title = string.Concat(AccountCandidateMessage.HiddenString(612), caseNumber, new string('_', 4 - caseNumber.Length), AccountCandidateMessage.HiddenString(644));
                                idBlanks = new string(' ', nbIds * 16);
                                idHeader = "";
                                foreach (string id in ids)
                                    idHeader += id.PadRight(16);
                                double maxRatio = 0d;
                                Element maxElement = null;
                                bool done;
                                if (caseLoadsets == 1 || !(loadCase is CombiCase))
                                {
                                    done = structureCode.CalculateJointStresses(loadCase, 0, nbIds, ref stresses, out maxRatio, out maxElement);
                                    if (done)
                                        AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbIds, idHeader, idBlanks, "", 1, 0d, stresses);
                                }
                                else
                                {
                                    // done stays true unless a loadset's joint calculation fails.
                                    done = true;
                                    double[] envelope = new double[bc._solvedModel.Elements.Count * 2 * nbIds];
                                    for (int loadset = 1; loadset < caseLoadsets; loadset++)
                                    {
                                        tempReport = new TextReport(new MemoryStream(), report);
                                        ((BaseCode)bc._solvedModel.CalculationCode).Output = tempReport;
                                        if (structureCode.CalculateJointStresses(loadCase, loadset, nbIds, ref stresses, out jointRatio, out jointElement))
                                        {
                                            AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbIds, idHeader, idBlanks, "", loadset, 0d, stresses);
                                            int index = 0;
                                            for (int i = 0; i < bc._solvedModel.Elements.Count * 2; i++)
                                            {
                                                if (stresses[index] > envelope[index])
                                                {
                                                    for (int j = 0; j < nbIds; j++)
                                                        envelope[index + j] = stresses[index + j];
                                                }
                                                index += nbIds;
                                            }
                                            if (jointRatio >= maxRatio)
                                            {
                                                if (bestReport != null)
                                                    bestReport.Dispose();
                                                bestReport = tempReport;
                                                maxRatio = jointRatio;
                                                maxElement = jointElement;
                                            }
                                            else
                                            {
                                                tempReport.Dispose();
                                            }
                                        }
                                        else
                                        {
                                            done = false;
                                            tempReport.Dispose();
                                            if (bestReport != null)
                                                bestReport.Dispose();
                                            break;
                                        }
                                    }
                                    if (done)
                                    {
                                        AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbIds, idHeader, idBlanks, "", caseLoadsets, 0d, envelope);
                                        bestReport.CopyTo(report);
                                        bestReport.Dispose();
                                    }
                                    ((BaseCode)bc._solvedModel.CalculationCode).Output = report;
                                }
                                // Unlike the code-check stresses, a joint result updates the
                                // maximum even when its element is null.
                                if (done && maxRatio >= maxJointRatio)
                                {
                                    maxJointRatio = maxRatio;
                                    maxJointElem = maxElement;
                                    maxJointCase = loadCase;
                                }
                            }
                        }

                        if (checkAnchors)
                        {
                            // The anchor id list also depends on whether the case checks
                            // fasteners.
                            ids = structureCode.GetAnchorStressIDList(loadCase.Equation, loadCase.CheckFasteners);
                            nbIds = ids != null ? ids.Count : 0;
                            if (nbIds != 0)
                            {
                                // Anchor rows are per restraint, one row each.
                                double[] stresses = new double[bc._solvedModel.Restraints.Count * nbIds];
                                title = string.Concat(AccountCandidateMessage.HiddenString(612), caseNumber, new string('_', 4 - caseNumber.Length), AccountCandidateMessage.HiddenString(640));
                                idBlanks = new string(' ', nbIds * 16);
                                idHeader = "";
                                foreach (string id in ids)
                                    idHeader += id.PadRight(16);
                                // The loadset count is recounted from restraint forces, since
                                // anchors are checked on those results.
                                caseLoadsets = bc.GetNumberOfLoadsets(loadCase.Number, ResultType.RestraintForces);
                                double maxRatio = 0d;
                                AnchorPlate maxPlate = null;
                                if (caseLoadsets == 1 || !(loadCase is CombiCase))
                                {
                                    // CalculateAnchorStresses returns no success flag, so its rows
                                    // are always written.
                                    structureCode.CalculateAnchorStresses(loadCase, 0, nbIds, ref stresses, ref maxRatio, ref maxPlate);
                                    AsterSolver.WriteFieldValues(bc._medFile, title, 1, bc._solvedModel.Restraints.Count, nbIds, idHeader, idBlanks, "", 1, 0d, stresses);
                                }
                                else
                                {
                                    double[] envelope = new double[bc._solvedModel.Restraints.Count * nbIds];
                                    for (int loadset = 1; loadset < caseLoadsets; loadset++)
                                    {
                                        tempReport = new TextReport(new MemoryStream(), report);
                                        ((BaseCode)bc._solvedModel.CalculationCode).Output = tempReport;
                                        structureCode.CalculateAnchorStresses(loadCase, loadset, nbIds, ref stresses, ref anchorRatio, ref anchorPlate);
                                        AsterSolver.WriteFieldValues(bc._medFile, title, 1, bc._solvedModel.Restraints.Count, nbIds, idHeader, idBlanks, "", loadset, 0d, stresses);
                                        int index = 0;
                                        for (int i = 0; i < bc._solvedModel.Restraints.Count; i++)
                                        {
                                            if (stresses[index] > envelope[index])
                                            {
                                                for (int j = 0; j < nbIds; j++)
                                                    envelope[index + j] = stresses[index + j];
                                            }
                                            index += nbIds;
                                        }
                                        if (anchorRatio >= maxRatio)
                                        {
                                            if (bestReport != null)
                                                bestReport.Dispose();
                                            bestReport = tempReport;
                                            maxRatio = anchorRatio;
                                            maxPlate = anchorPlate;
                                        }
                                        else
                                        {
                                            tempReport.Dispose();
                                        }
                                    }
                                    // The envelope is written at index caseLoadsets, as for
                                    // stresses and joints.
                                    AsterSolver.WriteFieldValues(bc._medFile, title, 1, bc._solvedModel.Restraints.Count, nbIds, idHeader, idBlanks, "", caseLoadsets, 0d, envelope);
                                    bestReport.CopyTo(report);
                                    bestReport.Dispose();
                                    ((BaseCode)bc._solvedModel.CalculationCode).Output = report;
                                }
                                // Only a found plate updates the overall anchor maximum. Its node
                                // is taken through the Restraint cast.
                                if (maxPlate != null && maxRatio >= maxAnchorRatio)
                                {
                                    maxAnchorRatio = maxRatio;
                                    maxAnchorNode = ((Restraint)maxPlate).Node;
                                    maxAnchorCase = loadCase;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception from the stress, joint or anchor pass is reduced to this one
                    // warning.
                    bc.Warnings.Add(AccountCandidateMessage.HiddenString(3484));
                }
                finally
                {
                    // The main report is disposed even after an exception.
                    report.Dispose();
                }

                PipingCode pipingCode = bc._solvedModel.CalculationCode as PipingCode;
                if (pipingCode != null)
                {
                    if (pipingCode.Class != PipingClass.C1)
                    {
                        // Cycles set before the stress pass are cleared on every combination when
                        // the class is not C1.
                        foreach (CombiCase c in bc._solvedModel.CombiCases)
                            c.ElementCycles = null;
                    }
                    else
                    {
                        RCCMRxCode rccmrxCode = pipingCode as RCCMRxCode;
                        if (rccmrxCode != null && !rccmrxCode.NegligibleCreep)
                        {
                            monDispatcher.BeginInvoke(updateProgress, new object[] { AccountCandidateMessage.HiddenString(3488) });
                            // The '#' argument gives the id list for the creep field.
                            List<string> creepIds = ((CalculationCode)pipingCode).GetStressIDList('#');
                            int nbCreepIds = creepIds.Count;
                            double[] creep = new double[bc._solvedModel.Elements.Count * 2 * nbCreepIds];
                            // ProcessPrimaryCreep fills one row per element end and reports the
                            // worst ratio and element.
                            rccmrxCode.ProcessPrimaryCreep(ref creep, out maxCreepRatio, out maxCreepElem);
                            title = AccountCandidateMessage.HiddenString(3492);
                            idBlanks = new string(' ', nbCreepIds * 16);
                            idHeader = "";
                            foreach (string id in creepIds)
                                idHeader += id.PadRight(16);
                            AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbCreepIds, idHeader, idBlanks, "", 1, 0d, creep);
                        }

                        // Fatigue runs only when the model defines load sets.
                        if (bc._solvedModel.LoadSets.Count != 0)
                        {
                            monDispatcher.BeginInvoke(updateProgress, new object[] { AccountCandidateMessage.HiddenString(3496) });
                            List<string> fatigueIds = ((CalculationCode)pipingCode).GetStressIDList('*');
                            int nbFatigueIds = fatigueIds.Count;
                            double[] fatigue = new double[bc._solvedModel.Elements.Count * 2 * nbFatigueIds];
                            // The fatigue field is written only when CalculateFatigue returns
                            // true.
                            if (pipingCode.CalculateFatigue(ref fatigue, out maxFatigueRatio, out maxFatigueElem))
                            {
                                title = AccountCandidateMessage.HiddenString(3500);
                                idBlanks = new string(' ', nbFatigueIds * 16);
                                idHeader = "";
                                foreach (string id in fatigueIds)
                                    idHeader += id.PadRight(16);
                                AsterSolver.WriteFieldValues(bc._medFile, title, 2, bc._solvedModel.Elements.Count, nbFatigueIds, idHeader, idBlanks, "", 1, 0d, fatigue);
                            }
                        }
                    }
                }

                // This call pairs with InitCalculation. It runs even after a stress-pass
                // exception, since that exception was caught.
                bc._solvedModel.CalculationCode.EndCalculation();
                // The modal solution is written last, after all result fields.
                if (bc._solvedModel.ModalAnalysis)
                    bc.WriteModalSolution();
                // The link report was created only when linkCount is nonzero, so the same test
                // guards its disposal.
                if (linkCount != 0)
                    linkReport.Dispose();
            }
        }
        #endregion
    }
}
