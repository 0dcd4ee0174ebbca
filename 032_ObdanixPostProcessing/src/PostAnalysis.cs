/*
 * Combines solver results for chosen load cases into user-defined groups and writes them as a text
 * report of node displacements, element-end and flange forces, and restraint reactions, followed
 * by an optional flange check. Calculate first decides, for each requested restraint, whether it
 * reports global reactions or local restraint forces mapped to output columns. It then walks the
 * groups in list order, taking case results from the mechanical solution or reusing the finished
 * tables of an earlier group, and folds them in through CombineResults and FinalizeResults. Every
 * result table holds six components, with an upper bound in column 0 and a lower bound in column
 * 1. The header and row writers read the fields Calculate sets, so they only work inside that
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.PostProcessing.Connections;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Identify stress analysis information on a pipe structure
    /// viz displacements at nodes, forces along the elements
    /// and reactions at the restraints of the pipe structure
    /// </summary>
    public class PostAnalysis
    {
        /// <summary>
        /// Set at the start of Calculate and read by the header writers and row writers, which rely
        /// on the model and post model of the current run.
        /// </summary>
        private PostModel m_PostModel;
        private IMechanicalSolution m_MechanicalSolution;
        private Model m_Model;
        /// <summary>
        /// Created after all groups are combined and disposed at the end of Calculate; every Write
        /// helper writes through it.
        /// </summary>
        private TextReport m_Report;

        /// <summary>
        /// Returns true whenever it reaches the end; errors from the model or solution calls
        /// surface as exceptions rather than a false result. resultFile is passed straight to the
        /// TextReport constructor.
        /// </summary>
        public bool Calculate(PostModel aPostModel, Solution aSolution, string resultFile)
        {
            m_PostModel = aPostModel;
            m_MechanicalSolution = aSolution.GetMechanicalSolution();
            m_Model = m_MechanicalSolution.GetAnalysisModel();

            List<PostRestraint> aPostRestraints;
            // With ProcessAllRestraints, one entry is built per restrained node of the analysis
            // model, all sharing the OutputReactionsInLCS flag. Otherwise the post model's own
            // list is used as is, so its order sets the report order.
            if (m_PostModel.ProcessAllRestraints)
            {
                aPostRestraints = new List<PostRestraint>();
                foreach (Node aNode in m_Model.RestrainedNodes)
                {
                    aPostRestraints.Add(new PostRestraint { Node = aNode, Local = m_PostModel.OutputReactionsInLCS });
                }
            }
            else
            {
                aPostRestraints = m_PostModel.Restraints;
            }

            // Result grids are indexed [item][group] and pre-filled with one result object per
            // group. Group iGroup of any item can then be written by index, and a later group can
            // read an earlier group's tables.
            List<List<GroupResult>> restraintResults = new List<List<GroupResult>>();
            for (int i = 0; i < aPostRestraints.Count; i++)
            {
                List<GroupResult> groupResults = new List<GroupResult>();
                restraintResults.Add(groupResults);
                for (int j = 0; j < m_PostModel.Groups.Count; j++)
                {
                    groupResults.Add(new GroupResult());
                }
            }

            List<List<GroupResult>> nodeResults = new List<List<GroupResult>>();
            for (int i = 0; i < m_PostModel.Nodes.Count; i++)
            {
                List<GroupResult> groupResults = new List<GroupResult>();
                nodeResults.Add(groupResults);
                for (int j = 0; j < m_PostModel.Groups.Count; j++)
                {
                    groupResults.Add(new GroupResult());
                }
            }

            List<List<GroupResult>> elementResults = new List<List<GroupResult>>();
            for (int i = 0; i < m_PostModel.Elements.Count; i++)
            {
                List<GroupResult> groupResults = new List<GroupResult>();
                elementResults.Add(groupResults);
                for (int j = 0; j < m_PostModel.Groups.Count; j++)
                {
                    groupResults.Add(new GroupResult());
                }
            }

            // Flanges use FlangeGroupResult, which also carries the flange loads derived after
            // each group is finished.
            List<List<FlangeGroupResult>> flangeResults = new List<List<FlangeGroupResult>>();
            for (int i = 0; i < m_PostModel.Flanges.Count; i++)
            {
                List<FlangeGroupResult> groupResults = new List<FlangeGroupResult>();
                flangeResults.Add(groupResults);
                for (int j = 0; j < m_PostModel.Groups.Count; j++)
                {
                    groupResults.Add(new FlangeGroupResult());
                }
            }

            //Restraint mapping is done prior to commencing the group mapping
            int nLocalRestraints = 0;
            // reactionIndices[i] is the restrained-node position in the global reaction buffer, or
            // -1 once the restraint switches to local output. componentIndices[i, k, 6] is the
            // model index of the k-th restraint at the node, with -1 ending the list. Slots 0..5
            // map that restraint's six force components to output columns 0..5, and -1 marks a
            // component that is not used.
            int[] reactionIndices = null;
            int[,,] componentIndices = null;
            if (aPostRestraints.Count != 0)
            {
                reactionIndices = new int[aPostRestraints.Count];
                componentIndices = new int[aPostRestraints.Count, 6, 7];
                for (int iRestraint = 0; iRestraint < aPostRestraints.Count; iRestraint++)
                {
                    PostRestraint pRestraint = aPostRestraints[iRestraint];
                    // Every restraint starts on the global path; only a successful local mapping
                    // below replaces this index with -1.
                    reactionIndices[iRestraint] = m_Model.RestrainedNodes.IndexOf(pRestraint.Node);
                    if (!pRestraint.Local)
                    {
                        continue;
                    }

                    // Every list slot starts as the end marker, and the restraints found below
                    // overwrite the slots from k = 0 upward.
                    for (int k = 0; k < 6; k++)
                    {
                        componentIndices[iRestraint, k, 6] = -1;
                    }

                    List<Restraint> nodeRestraints = m_Model.Restraints.Where(rs => rs.Node == pRestraint.Node).ToList();
                    // More than six restraints cannot fit the six slots. A nonlinear restraint
                    // with a nonzero Mu also keeps the node on global reactions. The continue
                    // leaves reactionIndices unchanged.
                    if (nodeRestraints.Count > 6 || nodeRestraints.Any(rs => rs is NonLinearRestraint nl && nl.Mu != 0d))
                    {
                        continue;
                    }

                    // Forces are numbered from column 0 and moments from column 3, counting across
                    // all restraints at the node in model order.
                    int nForces = 0;
                    int nMoments = 0;
                    for (int k = 0; k < nodeRestraints.Count; k++)
                    {
                        Restraint aRestraint = nodeRestraints[k];
                        componentIndices[iRestraint, k, 6] = aRestraint.Index;
                        // An anchor claims three force columns and three moment columns at once.
                        // Any further force or moment at the same node pushes a count past 3 and
                        // sends the node back to global reactions.
                        if (aRestraint is Anchor)
                        {
                            componentIndices[iRestraint, k, 0] = nForces;
                            componentIndices[iRestraint, k, 1] = nForces + 1;
                            componentIndices[iRestraint, k, 2] = nForces + 2;
                            componentIndices[iRestraint, k, 3] = nMoments + 3;
                            componentIndices[iRestraint, k, 4] = nMoments + 4;
                            componentIndices[iRestraint, k, 5] = nMoments + 5;
                            nForces += 3;
                            nMoments += 3;
                        }
                        else if (aRestraint is MultiRestraint aMultiRestraint)
                        {
                            // A MultiRestraint takes one column for each nonzero stiffness: forces
                            // for Kx..Kz and moments for Krx..Krz. Example: Kx and Kz nonzero, all
                            // rotations zero, first at its node: slot 0 maps to column 0, slot 1
                            // is unused, slot 2 maps to column 1, and nForces ends at 2.
                            componentIndices[iRestraint, k, 0] = aMultiRestraint.Kx == 0d ? -1 : nForces++;
                            componentIndices[iRestraint, k, 1] = aMultiRestraint.Ky == 0d ? -1 : nForces++;
                            componentIndices[iRestraint, k, 2] = aMultiRestraint.Kz == 0d ? -1 : nForces++;
                            componentIndices[iRestraint, k, 3] = aMultiRestraint.Krx != 0d ? 3 + nMoments++ : -1;
                            componentIndices[iRestraint, k, 4] = aMultiRestraint.Kry != 0d ? 3 + nMoments++ : -1;
                            componentIndices[iRestraint, k, 5] = aMultiRestraint.Krz != 0d ? 3 + nMoments++ : -1;
                        }
                        else
                        {
                            // Any other restraint adds a single component. A LinearRestraint of
                            // type (LinearRestraintType)1 maps its slot 5 to the next moment
                            // column, and everything else maps its slot 2 to the next force
                            // column.
                            for (int c = 0; c < 6; c++)
                            {
                                componentIndices[iRestraint, k, c] = -1;
                            }
                            LinearRestraint aLinearRestraint = aRestraint as LinearRestraint;
                            if (aLinearRestraint != null && aLinearRestraint.Type == (LinearRestraintType)1)
                            {
                                componentIndices[iRestraint, k, 5] = 3 + nMoments++;
                            }
                            else
                            {
                                componentIndices[iRestraint, k, 2] = nForces++;
                            }
                        }
                    }

                    // Output rows have only three force columns and three moment columns, so an
                    // overflow keeps the node on global reactions. Example: two MultiRestraints,
                    // each with three nonzero translational stiffnesses, give nForces = 6 and fall
                    // back.
                    if (nForces > 3 || nMoments > 3)
                    {
                        continue;
                    }
                    // -1 is the flag that the case loop and WriteRestraintHeader test to choose
                    // local restraint forces.
                    reactionIndices[iRestraint] = -1;
                    nLocalRestraints++;
                }
            }

            // Solver buffers are sized for the whole model: 6 values per node, 12 per element for
            // its two ends, 6 per restrained node and 6 per restraint. They stay null when nothing
            // needs them and are passed by ref to the solution getters for each case.
            double[] aDisplacements = m_PostModel.Nodes.Count != 0 ? new double[m_Model.Nodes.Count * 6] : null;
            double[] aForces = m_PostModel.Elements.Count != 0 || m_PostModel.Flanges.Count != 0 ? new double[m_Model.Elements.Count * 12] : null;
            // Global reactions are needed only if at least one restraint stayed on the global
            // path. Restraint forces are needed only if at least one went local.
            double[] aReactions = nLocalRestraints < aPostRestraints.Count ? new double[m_Model.RestrainedNodes.Count * 6] : null;
            double[] aRestraintForces = nLocalRestraints != 0 ? new double[m_Model.Restraints.Count * 6] : null;
            // Scratch table reused for every item and every case. [component, 0] holds the upper
            // value and [component, 1] the lower value of one case, already scaled by its
            // multiplier.
            double[,] caseResults = new double[6, 2];
            // Group numbers in processing order. Exactly one number is added per group iteration,
            // so a position in this list is also an index into Groups.
            List<int> processedGroups = new List<int>();
            StaticCase aStaticCase = null;
            Element aSubElement = null;

            // Main processing loop for all contributing groups (loads grouped together as a single output)
            for (int iGroup = 0; iGroup < m_PostModel.Groups.Count; iGroup++)
            {
                PostGroup pGroup = m_PostModel.Groups[iGroup];
                // The combination method fixes the starting type. Envelopes are ranges, SRSS and
                // absolute sums are unsigned, and algebraic groups start undefined and take their
                // type from their cases below.
                switch (pGroup.Method)
                {
                    case GroupCombinationMethod.Algebraic:
                        pGroup.Type = GroupType.Undefined;
                        break;

                    case GroupCombinationMethod.Envelope:
                        pGroup.Type = GroupType.Range;
                        break;

                    case GroupCombinationMethod.SRSS:
                    case GroupCombinationMethod.Absolute:
                        pGroup.Type = GroupType.Unsigned;
                        break;
                }
                pGroup.IsDynamic = false;
                // Stays false until the first non-empty slot has been combined. The first
                // contribution therefore overwrites the preallocated tables, and later ones
                // combine with them.
                bool bAccumulate = false;

                //Loop over combinations in each group
                for (int j = 0; j < 6; j++)
                {
                    //Reference case number
                    int iCase = pGroup.Groups[j];
                    // Each group has six slots; a number of 0 marks an empty slot, which neither
                    // contributes nor changes the group type.
                    if (iCase == 0)
                    {
                        continue;
                    }

                    // Get the factor to multiply this case by
                    double fFac = pGroup.Multipliers[j];
                    // A zero multiplier is read as 1, so an unset multiplier does not wipe out the
                    // case.
                    if (fFac == 0d)
                    {
                        fFac = 1d;
                    }

                    GroupType caseType;
                    // A slot number that matches an already processed group reuses that group's
                    // finished tables. Only groups earlier in the list can match, and any other
                    // number is looked up as a load case.
                    int iRefGroup = processedGroups.IndexOf(iCase);
                    if (iRefGroup != -1)
                    {
                        caseType = m_PostModel.Groups[iRefGroup].Type;
                        for (int k = 0; k < aPostRestraints.Count; k++)
                        {
                            // Stored group results carry no multiplier yet, so fFac is applied
                            // inside CombineResults here. Fresh case results are scaled before the
                            // call instead.
                            CombineResults(restraintResults[k][iGroup].Results, restraintResults[k][iRefGroup].Results, fFac, bAccumulate, pGroup.Method);
                        }
                        for (int k = 0; k < m_PostModel.Nodes.Count; k++)
                        {
                            CombineResults(nodeResults[k][iGroup].Results, nodeResults[k][iRefGroup].Results, fFac, bAccumulate, pGroup.Method);
                        }
                        for (int k = 0; k < m_PostModel.Elements.Count; k++)
                        {
                            CombineResults(elementResults[k][iGroup].Results, elementResults[k][iRefGroup].Results, fFac, bAccumulate, pGroup.Method);
                        }
                        for (int k = 0; k < m_PostModel.Flanges.Count; k++)
                        {
                            CombineResults(flangeResults[k][iGroup].Results, flangeResults[k][iRefGroup].Results, fFac, bAccumulate, pGroup.Method);
                        }
                        // A group built on a dynamic group, or on a dynamic load case, is itself
                        // marked dynamic.
                        if (m_PostModel.Groups[iRefGroup].IsDynamic)
                        {
                            pGroup.IsDynamic = true;
                        }
                    }
                    else
                    {
                        LoadCase aLoadCase = m_Model.FindLoadCase(iCase);
                        // The case is unsigned when it is not signed or is dynamic, and then it
                        // contributes a symmetric band of ±|value|. Example: value -4 with factor
                        // 2 gives upper 8 and lower -8, while a signed case puts -8 in both
                        // columns.
                        caseType = !aLoadCase.IsSigned || aLoadCase.IsDynamic ? GroupType.Unsigned : GroupType.Signed;
                        if (aLoadCase.IsDynamic)
                        {
                            pGroup.IsDynamic = true;
                        }

                        //Get the displacements, forces, reactions for a case.
                        if (aPostRestraints.Count != 0)
                        {
                            // Reactions and restraint forces are fetched only for the paths that
                            // some restraint uses, matching the buffer allocation above.
                            if (nLocalRestraints < aPostRestraints.Count)
                            {
                                m_MechanicalSolution.GetReactions(iCase, 0, ref aReactions);
                            }
                            if (nLocalRestraints != 0)
                            {
                                m_MechanicalSolution.GetRestraintForces(iCase, 0, ref aRestraintForces);
                            }

                            for (int k = 0; k < aPostRestraints.Count; k++)
                            {
                                // Global path: six consecutive reaction values at offset 6 × the
                                // node's position among the restrained nodes.
                                if (reactionIndices[k] != -1)
                                {
                                    int offset = 6 * reactionIndices[k];
                                    for (int c = 0; c < 6; c++)
                                    {
                                        double value = aReactions[offset + c] * fFac;
                                        caseResults[c, 0] = caseType == GroupType.Unsigned ? Math.Abs(value) : value;
                                        caseResults[c, 1] = caseType == GroupType.Unsigned ? -Math.Abs(value) : value;
                                    }
                                }
                                else
                                {
                                    // Local path: walks the node's restraints until the -1
                                    // terminator. It reads each restraint's six values at 6 × its
                                    // model index and writes each mapped component into its output
                                    // column. Example: a mapping of slot 2 to column 1 copies
                                    // value offset + 2 into caseResults row 1.
                                    for (int s = 0; s < 6; s++)
                                    {
                                        if (componentIndices[k, s, 6] == -1)
                                        {
                                            break;
                                        }
                                        int offset = componentIndices[k, s, 6] * 6;
                                        for (int c = 0; c < 6; c++)
                                        {
                                            int component = componentIndices[k, s, c];
                                            if (component == -1)
                                            {
                                                continue;
                                            }
                                            double value = aRestraintForces[offset + c] * fFac;
                                            caseResults[component, 0] = caseType == GroupType.Unsigned ? Math.Abs(value) : value;
                                            caseResults[component, 1] = caseType == GroupType.Unsigned ? -Math.Abs(value) : value;
                                        }
                                    }
                                }
                                // fFac is already in caseResults, so the combination uses a factor
                                // of 1.
                                CombineResults(restraintResults[k][iGroup].Results, caseResults, 1d, bAccumulate, pGroup.Method);
                            }
                        }

                        if (m_PostModel.Nodes.Count != 0)
                        {
                            m_MechanicalSolution.GetDisplacements(iCase, 0, ref aDisplacements);
                            for (int k = 0; k < m_PostModel.Nodes.Count; k++)
                            {
                                // Displacements come in blocks of six per model node, located by
                                // Node.Index rather than by position in the post model.
                                int offset = 6 * m_PostModel.Nodes[k].Node.Index;
                                for (int c = 0; c < 6; c++)
                                {
                                    double value = aDisplacements[offset + c] * fFac;
                                    caseResults[c, 0] = caseType == GroupType.Unsigned ? Math.Abs(value) : value;
                                    caseResults[c, 1] = caseType == GroupType.Unsigned ? -Math.Abs(value) : value;
                                }
                                CombineResults(nodeResults[k][iGroup].Results, caseResults, 1d, bAccumulate, pGroup.Method);
                            }
                        }

                        if (m_PostModel.Elements.Count != 0 || m_PostModel.Flanges.Count != 0)
                        {
                            // When EcEhCorrection returns true, each element's forces are scaled
                            // by a material property at its operating temperature in the returned
                            // static case, divided by the same property at the element's room
                            // temperature. With no operating condition for the element, the factor
                            // stays 1.
                            bool bCorrection = m_Model.EcEhCorrection(aLoadCase, out aStaticCase);
                            // One force fetch per case serves both the element loop and the flange
                            // loop below.
                            m_MechanicalSolution.GetForces(iCase, 0, ref aForces);

                            for (int k = 0; k < m_PostModel.Elements.Count; k++)
                            {
                                Element aElement = m_PostModel.Elements[k].Element;
                                double fCorrection = 1d;
                                if (bCorrection)
                                {
                                    OperatingCondition aOperatingCondition = aStaticCase.GetOperatingCondition(aElement);
                                    if (aOperatingCondition != null)
                                    {
                                        fCorrection = aElement.Material.GetProperty(ProcessMapping.HiddenString(0), aOperatingCondition.Temperature, 0d) / aElement.Material.GetProperty(ProcessMapping.HiddenString(0), m_Model.GetElementRoomTemperature(aElement), 0d);
                                    }
                                }
                                // The forces buffer is indexed by sub-element. Each sub-element
                                // holds 12 values, six for each end, and Extremity picks the
                                // block. Example: sub-element 4 with extremity 1 reads values 54
                                // to 59.
                                m_Model.FindSubElement(m_PostModel.Elements[k].Element, m_PostModel.Elements[k].Extremity, out aSubElement);
                                int offset = 12 * aSubElement.Index + 6 * m_PostModel.Elements[k].Extremity;
                                for (int c = 0; c < 6; c++)
                                {
                                    double value = aForces[offset + c] * fFac * fCorrection;
                                    caseResults[c, 0] = caseType == GroupType.Unsigned ? Math.Abs(value) : value;
                                    caseResults[c, 1] = caseType == GroupType.Unsigned ? -Math.Abs(value) : value;
                                }
                                CombineResults(elementResults[k][iGroup].Results, caseResults, 1d, bAccumulate, pGroup.Method);
                            }

                            for (int k = 0; k < m_PostModel.Flanges.Count; k++)
                            {
                                Flange aFlange = m_PostModel.Flanges[k].Flange;
                                double fCorrection = 1d;
                                if (bCorrection)
                                {
                                    OperatingCondition aOperatingCondition = aStaticCase.GetOperatingCondition((Element)aFlange);
                                    if (aOperatingCondition != null)
                                    {
                                        fCorrection = ((Element)aFlange).Material.GetProperty(ProcessMapping.HiddenString(0), aOperatingCondition.Temperature, 0d) / ((Element)aFlange).Material.GetProperty(ProcessMapping.HiddenString(0), m_Model.GetElementRoomTemperature((Element)aFlange), 0d);
                                    }
                                }
                                // Flange forces use the flange's own element index, with no
                                // sub-element lookup. A MassModel of (MassModel)1 selects the
                                // second six-value block.
                                int offset = 12 * ((Element)aFlange).Index;
                                if (((Element)aFlange).MassModel == (MassModel)1)
                                {
                                    offset += 6;
                                }
                                for (int c = 0; c < 6; c++)
                                {
                                    double value = aForces[offset + c] * fFac * fCorrection;
                                    caseResults[c, 0] = caseType == GroupType.Unsigned ? Math.Abs(value) : value;
                                    caseResults[c, 1] = caseType == GroupType.Unsigned ? -Math.Abs(value) : value;
                                }
                                CombineResults(flangeResults[k][iGroup].Results, caseResults, 1d, bAccumulate, pGroup.Method);
                            }
                        }
                    }

                    // Reached only by slots that contributed, because empty slots continue
                    // earlier, so bAccumulate flips on the first real contribution.
                    bAccumulate = true;
                    // Algebraic type resolution: the first case sets the type, and a later case of
                    // a different type turns the group into a range. Range then sticks because
                    // this condition excludes it. Example: a signed case followed by an unsigned
                    // one gives Signed, then Range.
                    if (pGroup.Method == GroupCombinationMethod.Algebraic && pGroup.Type != GroupType.Range)
                    {
                        if (pGroup.Type == GroupType.Undefined)
                        {
                            pGroup.Type = caseType;
                        }
                        else if (pGroup.Type != caseType)
                        {
                            pGroup.Type = GroupType.Range;
                        }
                    }
                }

                // SRSS and absolute groups have filled only column 0 so far. FinalizeResults takes
                // the root for SRSS and mirrors the value into the lower bound.
                if (pGroup.Method == GroupCombinationMethod.SRSS || pGroup.Method == GroupCombinationMethod.Absolute)
                {
                    for (int k = 0; k < aPostRestraints.Count; k++)
                    {
                        FinalizeResults(restraintResults[k][iGroup].Results, pGroup.Method);
                    }
                    for (int k = 0; k < m_PostModel.Nodes.Count; k++)
                    {
                        FinalizeResults(nodeResults[k][iGroup].Results, pGroup.Method);
                    }
                    for (int k = 0; k < m_PostModel.Elements.Count; k++)
                    {
                        FinalizeResults(elementResults[k][iGroup].Results, pGroup.Method);
                    }
                    for (int k = 0; k < m_PostModel.Flanges.Count; k++)
                    {
                        FinalizeResults(flangeResults[k][iGroup].Results, pGroup.Method);
                    }
                }

                // Recorded only after the group is complete, so later groups that reference this
                // number read finished results. A group cannot match its own number, because the
                // number is not yet in the list while its slots are processed.
                processedGroups.Add(pGroup.Number);

                // Flange summary values are derived only for groups that will be printed, and they
                // travel with the results handed to the flange check.
                if (!pGroup.DisableOutput && m_PostModel.Flanges.Count != 0)
                {
                    //Operating condition of the reference case is used for the flange temperature and pressure
                    StaticCase aRefCase = null;
                    // The reference case stays null when RefCase is 0, not found, or not a
                    // StaticCase; in each of these cases the defaults below are kept.
                    if (pGroup.RefCase != 0)
                    {
                        LoadCase aLoadCase = m_Model.FindLoadCase(pGroup.RefCase);
                        if (aLoadCase != null)
                        {
                            aRefCase = aLoadCase as StaticCase;
                        }
                    }

                    for (int k = 0; k < m_PostModel.Flanges.Count; k++)
                    {
                        Flange aFlange = m_PostModel.Flanges[k].Flange;
                        FlangeGroupResult aResult = flangeResults[k][iGroup];
                        aResult.PostGroup = pGroup;
                        // Mf combines the larger magnitudes of columns 3 and 4 as a vector sum,
                        // and To takes the larger magnitude of column 5. Fv does the same as Mf
                        // for columns 0 and 1. Example: column 0 bounds (3, -5) and column 1
                        // bounds (12, -4) give 5 and 12, so Fv = 13.
                        double fMx = Math.Max(Math.Abs(aResult.Results[3, 0]), Math.Abs(aResult.Results[3, 1]));
                        double fMy = Math.Max(Math.Abs(aResult.Results[4, 0]), Math.Abs(aResult.Results[4, 1]));
                        aResult.Mf = Math.Sqrt(Math.Pow(fMx, 2d) + Math.Pow(fMy, 2d));
                        aResult.To = Math.Max(Math.Abs(aResult.Results[5, 0]), Math.Abs(aResult.Results[5, 1]));
                        double fFx = Math.Max(Math.Abs(aResult.Results[0, 0]), Math.Abs(aResult.Results[0, 1]));
                        double fFy = Math.Max(Math.Abs(aResult.Results[1, 0]), Math.Abs(aResult.Results[1, 1]));
                        aResult.Fv = Math.Sqrt(Math.Pow(fFx, 2d) + Math.Pow(fFy, 2d));
                        // Fax keeps its sign. The axial column is negated unless MassModel is
                        // (MassModel)2, and the larger signed bound is taken. Example: bounds (5,
                        // -7) with negation give max(-5, 7) = 7.
                        double fSign = ((Element)aFlange).MassModel == (MassModel)2 ? 1d : -1d;
                        aResult.Fax = Math.Max(aResult.Results[2, 0] * fSign, aResult.Results[2, 1] * fSign);
                        // Defaults used when there is no usable reference case or it has no
                        // operating condition for this flange.
                        aResult.T = 21.11;
                        aResult.P = 0d;
                        if (aRefCase != null)
                        {
                            OperatingCondition aOperatingCondition = aRefCase.GetOperatingCondition((Element)aFlange);
                            if (aOperatingCondition != null)
                            {
                                aResult.T = aOperatingCondition.Temperature;
                                aResult.P = aOperatingCondition.Pressure;
                            }
                        }
                    }
                }
            }

            // The report is opened only after all groups are combined, since each section prints
            // every group's finished results.
            m_Report = new TextReport(resultFile, m_Model, -1, 0);

            for (int iNode = 0; iNode < m_PostModel.Nodes.Count; iNode++)
            {
                PostNode pNode = m_PostModel.Nodes[iNode];
                // Original node position, used only when displaced coordinates are requested.
                double[] coordinates = new double[] { pNode.Node.Coor.X, pNode.Node.Coor.Y, pNode.Node.Coor.Z };
                double[,] displacedCoordinates = new double[3, 2];
                WriteNodeHeader(pNode);
                for (int iGroup = 0; iGroup < m_PostModel.Groups.Count; iGroup++)
                {
                    PostGroup pGroup = m_PostModel.Groups[iGroup];
                    // Displaced coordinates add the translation bounds to the original position
                    // and print only the three coordinate columns. Otherwise translations and
                    // rotations are both printed.
                    if (m_PostModel.OutputDisplacedCoordinates)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            displacedCoordinates[c, 0] = coordinates[c] + nodeResults[iNode][iGroup].Results[c, 0];
                            displacedCoordinates[c, 1] = coordinates[c] + nodeResults[iNode][iGroup].Results[c, 1];
                        }
                        WriteResultRow(pGroup, displacedCoordinates, 3, (UNIT)0, ProcessMapping.HiddenString(4), 0, (UNIT)46, null);
                    }
                    else
                    {
                        WriteResultRow(pGroup, nodeResults[iNode][iGroup].Results, 3, (UNIT)38, ProcessMapping.HiddenString(4), 3, (UNIT)39, ProcessMapping.HiddenString(4));
                    }
                }
            }

            for (int iElement = 0; iElement < m_PostModel.Elements.Count; iElement++)
            {
                // One section per element end, with a row for every group whose output is enabled.
                WriteElementHeader(m_PostModel.Elements[iElement]);
                for (int iGroup = 0; iGroup < m_PostModel.Groups.Count; iGroup++)
                {
                    WriteResultRow(m_PostModel.Groups[iGroup], elementResults[iElement][iGroup].Results, 3, (UNIT)41, ProcessMapping.HiddenString(8), 3, (UNIT)42, ProcessMapping.HiddenString(8));
                }
            }

            for (int iRestraint = 0; iRestraint < aPostRestraints.Count; iRestraint++)
            {
                // The header also returns how many force and moment columns this restraint's rows
                // use. Rows for a locally mapped restraint then print only the columns that exist.
                WriteRestraintHeader(aPostRestraints[iRestraint], iRestraint, reactionIndices, componentIndices, out int nForces, out int nMoments);
                for (int iGroup = 0; iGroup < m_PostModel.Groups.Count; iGroup++)
                {
                    WriteResultRow(m_PostModel.Groups[iGroup], restraintResults[iRestraint][iGroup].Results, nForces, (UNIT)41, ProcessMapping.HiddenString(8), nMoments, (UNIT)42, ProcessMapping.HiddenString(8));
                }
            }

            // The flange check runs when a flange method is set, except for methods 2 and 3 under
            // flange code 'F'.
            if (m_PostModel.FlangeMethod != 0 && (m_PostModel.FlangeCode != 'F' || (m_PostModel.FlangeMethod != 2 && m_PostModel.FlangeMethod != 3)))
            {
                FlangeCheck aFlangeCheck = new FlangeCheck(m_PostModel, m_Report);
                for (int iFlange = 0; iFlange < m_PostModel.Flanges.Count; iFlange++)
                {
                    aFlangeCheck.Calculate(m_PostModel.Flanges[iFlange], flangeResults[iFlange]);
                }
            }

            m_Report.Dispose();
            return true;
        }

        /// <summary>
        /// Folds one six-component table, scaled by fFac, into a target table. With bAccumulate
        /// false the target is overwritten; otherwise the values are combined by method. A negative
        /// factor swaps which source column feeds which target column, so the bounds stay ordered
        /// after scaling. Example: source upper 4 and lower -2 with factor -1.5 give upper 3 and
        /// lower -6.
        /// </summary>
        private static void CombineResults(double[,] aTarget, double[,] aSource, double fFac, bool bAccumulate, GroupCombinationMethod aMethod)
        {
            int iUpper = fFac > 0d ? 0 : 1;
            int iLower = fFac > 0d ? 1 : 0;

            if (bAccumulate)
            {
                for (int i = 0; i < 6; i++)
                {
                    switch (aMethod)
                    {
                        case GroupCombinationMethod.Algebraic:
                            // Algebraic adds each bound to the matching bound.
                            aTarget[i, 0] += aSource[i, iUpper] * fFac;
                            aTarget[i, 1] += aSource[i, iLower] * fFac;
                            break;

                        case GroupCombinationMethod.Envelope:
                            // Envelope widens the band so it covers both the current target and
                            // the scaled source.
                            aTarget[i, 0] = Math.Max(aTarget[i, 0], aSource[i, iUpper] * fFac);
                            aTarget[i, 1] = Math.Min(aTarget[i, 1], aSource[i, iLower] * fFac);
                            break;

                        default:
                            // SRSS and absolute take the larger scaled magnitude of the two source
                            // bounds, squared for SRSS, and add it into column 0 only. Column 1 is
                            // built later by FinalizeResults. Example: bounds (3, -4) under SRSS
                            // add 16.
                            double fValue = Math.Max(Math.Abs(aSource[i, 0] * fFac), Math.Abs(aSource[i, 1] * fFac));
                            if (aMethod == GroupCombinationMethod.SRSS)
                            {
                                fValue *= fValue;
                            }
                            aTarget[i, 0] += fValue;
                            break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    // The first contribution sets both bounds for the signed methods. For SRSS and
                    // absolute it seeds column 0 with the magnitude, or its square for SRSS.
                    if (aMethod == GroupCombinationMethod.Algebraic || aMethod == GroupCombinationMethod.Envelope)
                    {
                        aTarget[i, 0] = aSource[i, iUpper] * fFac;
                        aTarget[i, 1] = aSource[i, iLower] * fFac;
                    }
                    else
                    {
                        double fValue = Math.Max(Math.Abs(aSource[i, 0] * fFac), Math.Abs(aSource[i, 1] * fFac));
                        if (aMethod == GroupCombinationMethod.SRSS)
                        {
                            fValue *= fValue;
                        }
                        aTarget[i, 0] = fValue;
                    }
                }
            }
        }

        /// <summary>
        /// Called only for SRSS and absolute groups. It takes the root of the accumulated squares
        /// for SRSS, keeps the plain sum for absolute, and sets the lower bound to the negated
        /// upper bound. Example: squares 9 and 16 summed to 25 under SRSS give bounds 5 and -5.
        /// </summary>
        private static void FinalizeResults(double[,] aResults, GroupCombinationMethod aMethod)
        {
            for (int i = 0; i < 6; i++)
            {
                if (aMethod == GroupCombinationMethod.SRSS)
                {
                    aResults[i, 0] = Math.Sqrt(aResults[i, 0]);
                }
                aResults[i, 1] = -aResults[i, 0];
            }
        }

        /// <summary>
        /// Opens a node section with the report titles, the node name padded to 10 and the node
        /// title. Column captions follow, with unit labels from the model's output units
        /// right-aligned in 10 positions. The captions differ between displaced coordinates and
        /// displacements, matching the row layout Calculate picks with the same flag.
        /// </summary>
        private void WriteNodeHeader(PostNode pNode)
        {
            m_Report.WriteTitles();
            m_Report.WriteLine();
            if (m_PostModel.OutputDisplacedCoordinates)
            {
                string coordinateLabel = (ProcessMapping.HiddenString(12) + m_Model.OutUnits.GetUnitLabel((UNIT)0) + ProcessMapping.HiddenString(16)).PadLeft(10);
                m_Report.WriteLine(ProcessMapping.HiddenString(20) + pNode.Node.Name.PadRight(10) + ProcessMapping.HiddenString(24) + pNode.Title);
                m_Report.WriteLine();
                m_Report.WriteLine(ProcessMapping.HiddenString(28));
                m_Report.WriteLine(ProcessMapping.HiddenString(32) + coordinateLabel);
            }
            else
            {
                string translationLabel = (ProcessMapping.HiddenString(12) + m_Model.OutUnits.GetUnitLabel((UNIT)38) + ProcessMapping.HiddenString(16)).PadLeft(10);
                string rotationLabel = (ProcessMapping.HiddenString(12) + m_Model.OutUnits.GetUnitLabel((UNIT)39) + ProcessMapping.HiddenString(16)).PadLeft(10);
                m_Report.WriteLine(ProcessMapping.HiddenString(36) + pNode.Node.Name.PadRight(10) + ProcessMapping.HiddenString(24) + pNode.Title);
                m_Report.WriteLine();
                m_Report.WriteLine(ProcessMapping.HiddenString(40));
                m_Report.WriteLine(ProcessMapping.HiddenString(32) + translationLabel + ProcessMapping.HiddenString(44) + rotationLabel);
            }
            m_Report.WriteLine();
        }

        /// <summary>
        /// Opens an element-end section. It identifies the element by its two node names, names the
        /// node at the chosen extremity (0 for Node1, anything else for Node2), and adds the
        /// description, the label (empty when null) and the title. It then prints the local axes at
        /// that extremity as three rows of x, y, z components, followed by the force and moment
        /// captions.
        /// </summary>
        private void WriteElementHeader(PostElement pElement)
        {
            string forceLabel = string.Concat(ProcessMapping.HiddenString(12), m_Model.OutUnits.GetUnitLabel((UNIT)41), ProcessMapping.HiddenString(16)).PadLeft(10);
            string momentLabel = string.Concat(ProcessMapping.HiddenString(12), m_Model.OutUnits.GetUnitLabel((UNIT)42), ProcessMapping.HiddenString(16)).PadLeft(10);
            m_Report.WriteTitles();
            m_Report.WriteLine();

            string elementName = string.Concat(pElement.Element.Node1.Name, ProcessMapping.HiddenString(48), pElement.Element.Node2.Name).PadRight(15);
            string nodeName = pElement.Extremity == 0 ? pElement.Element.Node1.Name.PadRight(10) : pElement.Element.Node2.Name.PadRight(10);
            string label = pElement.Element.Label ?? "";
            m_Report.WriteLine(string.Concat(new string[] { ProcessMapping.HiddenString(52), elementName, ProcessMapping.HiddenString(56), nodeName, ProcessMapping.HiddenString(60), pElement.Element.Description.PadRight(10), ProcessMapping.HiddenString(64), label.PadRight(20), ProcessMapping.HiddenString(24), pElement.Title }));
            m_Report.WriteLine(ProcessMapping.HiddenString(68));
            m_Report.WriteLine();

            Vector3D xAxis = new Vector3D();
            Vector3D yAxis = new Vector3D();
            Vector3D zAxis = new Vector3D();
            pElement.Element.GetLocalAxes(pElement.Extremity, out xAxis, out yAxis, out zAxis);
            m_Report.WriteLine(ProcessMapping.HiddenString(72));
            m_Report.WriteLine();
            m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(76), xAxis.X, xAxis.Y, xAxis.Z));
            m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(80), yAxis.X, yAxis.Y, yAxis.Z));
            m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(84), zAxis.X, zAxis.Y, zAxis.Z));
            m_Report.WriteLine();
            m_Report.WriteLine();
            m_Report.WriteLine(ProcessMapping.HiddenString(88));
            m_Report.WriteLine(string.Concat(ProcessMapping.HiddenString(32), forceLabel, ProcessMapping.HiddenString(44), momentLabel));
            m_Report.WriteLine();
        }

        /// <summary>
        /// Writes a restraint section header and returns, through nForces and nMoments, the number
        /// of force and moment columns the rows must print. Global reactions always give 3 and 3.
        /// For local output the counts are rebuilt from componentIndices while each restraint and
        /// component is printed with its axis.
        /// </summary>
        private void WriteRestraintHeader(PostRestraint aRestraint, int index, int[] reactionIndices, int[,,] componentIndices, out int nForces, out int nMoments)
        {
            string forceLabel = string.Concat(ProcessMapping.HiddenString(12), m_Model.OutUnits.GetUnitLabel((UNIT)41), ProcessMapping.HiddenString(16)).PadLeft(10);
            string momentLabel = string.Concat(ProcessMapping.HiddenString(12), m_Model.OutUnits.GetUnitLabel((UNIT)42), ProcessMapping.HiddenString(16)).PadLeft(10);
            nForces = 0;
            nMoments = 0;
            m_Report.WriteTitles();
            m_Report.WriteLine();
            m_Report.WriteLine(string.Concat(ProcessMapping.HiddenString(92), aRestraint.Node.Name.PadRight(10), ProcessMapping.HiddenString(24), aRestraint.Title));

            if (reactionIndices[index] != -1)
            {
                //Reactions in global axis system
                nForces = 3;
                nMoments = 3;
                m_Report.WriteLine(ProcessMapping.HiddenString(96));
                m_Report.WriteLine();
                m_Report.WriteLine(ProcessMapping.HiddenString(100));
                m_Report.WriteLine(string.Concat(ProcessMapping.HiddenString(32), forceLabel, ProcessMapping.HiddenString(44), momentLabel));
                m_Report.WriteLine();
                return;
            }

            //Restraint forces in local axis system
            m_Report.WriteLine(ProcessMapping.HiddenString(104));
            m_Report.WriteLine();
            m_Report.WriteLine(ProcessMapping.HiddenString(108));
            m_Report.WriteLine();

            // Must use the same filter and order as when componentIndices was built, because
            // iRestraint indexes that mapping. A different order would pair a restraint with
            // another restraint's columns.
            List<Restraint> aRestraints = m_Model.Restraints.Where(rs => rs.Node == aRestraint.Node).ToList();
            Vector3D xAxis = new Vector3D();
            Vector3D yAxis = new Vector3D();
            Vector3D zAxis = new Vector3D();
            for (int iRestraint = 0; iRestraint < aRestraints.Count; iRestraint++)
            {
                Restraint pRestraint = aRestraints[iRestraint];
                string label = pRestraint.Label == null ? "" : pRestraint.Label;
                m_Model.GetLocalAxesAtRestraint(pRestraint, out xAxis, out yAxis, out zAxis);

                // An anchor prints its three local axes for the forces and again for the moments,
                // then sets both counts to 3. Calculate keeps an anchored node local only when no
                // other restraint there adds a force or moment column.
                if (pRestraint is Anchor)
                {
                    nForces = 3;
                    nMoments = 3;
                    m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(112), label.PadRight(20), pRestraint.Description.PadRight(20), xAxis.X, xAxis.Y, xAxis.Z));
                    m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(116), yAxis.X, yAxis.Y, yAxis.Z));
                    m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(120), zAxis.X, zAxis.Y, zAxis.Z));
                    m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(124), xAxis.X, xAxis.Y, xAxis.Z));
                    m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(128), yAxis.X, yAxis.Y, yAxis.Z));
                    m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(132), zAxis.X, zAxis.Y, zAxis.Z));
                }
                else if (pRestraint is MultiRestraint)
                {
                    bool bFirstLine = true;
                    string title = string.Concat(label.PadRight(20), ProcessMapping.HiddenString(136), pRestraint.Description.PadRight(20));
                    for (int c = 0; c < 6; c++)
                    {
                        int component = componentIndices[index, iRestraint, c];
                        if (component == -1)
                        {
                            continue;
                        }
                        if (c < 3)
                        {
                            nForces = nForces + 1;
                        }
                        else
                        {
                            nMoments = nMoments + 1;
                        }
                        // Printed column numbers are 1-based within each block: force column c
                        // shows as c + 1, and moment column c (3 to 5) as c − 2. Example: moment
                        // column 4 shows as 2.
                        string componentName = c < 3 ? string.Format(ProcessMapping.HiddenString(144), component + 1) : string.Format(ProcessMapping.HiddenString(140), component - 2);
                        // Components 0 and 3 use the x axis, 1 and 4 the y axis, and 2 and 5 the z
                        // axis.
                        Vector3D axis = c == 0 || c == 3 ? xAxis : (c == 1 || c == 4 ? yAxis : zAxis);
                        m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(148), title, componentName, axis.X, axis.Y, axis.Z));
                        // Only the first component line carries the label and description; later
                        // lines replace them with 41 spaces.
                        if (bFirstLine)
                        {
                            title = new string(' ', 41);
                            bFirstLine = false;
                        }
                    }
                }
                else
                {
                    AxialRestraint aAxialRestraint = pRestraint as AxialRestraint;
                    if (aAxialRestraint != null)
                    {
                        // The axial direction is given in the restraint's local axes, so it is
                        // rebuilt as a global vector from the local axis vectors and normalized
                        // before printing.
                        Vector3D axis = aAxialRestraint.Direction.X * xAxis + aAxialRestraint.Direction.Y * yAxis + aAxialRestraint.Direction.Z * zAxis;
                        axis.Normalize();
                        string componentName;
                        // An unmapped slot 2 means the restraint was mapped as a moment through
                        // slot 5, following the single-component rule in Calculate.
                        if (componentIndices[index, iRestraint, 2] == -1)
                        {
                            nMoments = nMoments + 1;
                            componentName = string.Format(ProcessMapping.HiddenString(140), componentIndices[index, iRestraint, 5] - 2);
                        }
                        else
                        {
                            nForces = nForces + 1;
                            componentName = string.Format(ProcessMapping.HiddenString(144), componentIndices[index, iRestraint, 2] + 1);
                        }
                        m_Report.WriteLine(string.Format(ProcessMapping.HiddenString(152), label.PadRight(20), pRestraint.Description.PadRight(20), componentName, axis.X, axis.Y, axis.Z));
                    }
                }
            }

            // Caption row: one caption per force column, then, when moments exist, the same filler
            // cells for missing force columns that WriteResultRow adds. This keeps the moment
            // captions over the moment values.
            m_Report.WriteLine();
            m_Report.AddCell(ProcessMapping.HiddenString(156));
            for (int i = 0; i < nForces; i++)
            {
                m_Report.AddCell(string.Format(ProcessMapping.HiddenString(160), i + 1));
            }
            if (nMoments != 0)
            {
                m_Report.AddCell(2);
                for (int i = nForces; i < 3; i++)
                {
                    m_Report.AddCell(10);
                }
                for (int i = 0; i < nMoments; i++)
                {
                    m_Report.AddCell(string.Format(ProcessMapping.HiddenString(164), i + 1));
                }
            }
            m_Report.WriteCells();

            // The unit row follows the same layout, with a filler cell in place of the force label
            // when there are no forces.
            m_Report.AddCell(46);
            if (nForces == 0)
            {
                m_Report.AddCell(10);
            }
            else
            {
                m_Report.AddCell(forceLabel);
            }
            if (nMoments != 0)
            {
                m_Report.AddCell(22);
                m_Report.AddCell(momentLabel);
            }
            m_Report.WriteCells();
            m_Report.WriteLine();
        }

        /// <summary>
        /// Prints one group's results as a row of upper bounds: group number, title and a type
        /// marker, then nFirst values from column 0 onward. When nSecond is nonzero it adds filler
        /// for unused first-block columns and nSecond values from row 3 onward. Disabled groups
        /// print nothing. Undefined groups share the Range marker but get only this one row.
        /// </summary>
        private void WriteResultRow(PostGroup pGroup, double[,] aResults, int nFirst, UNIT aFirstUnit, string firstFormat, int nSecond, UNIT aSecondUnit, string secondFormat)
        {
            if (pGroup.DisableOutput)
            {
                return;
            }

            m_Report.AddCell(pGroup.Number, ProcessMapping.HiddenString(168));
            m_Report.AddCell(pGroup.Title, ProcessMapping.HiddenString(172));
            if (pGroup.Type == GroupType.Signed)
            {
                m_Report.AddCell(ProcessMapping.HiddenString(176));
            }
            else if (pGroup.Type == GroupType.Unsigned)
            {
                m_Report.AddCell(ProcessMapping.HiddenString(180));
            }
            else
            {
                m_Report.AddCell(ProcessMapping.HiddenString(184));
            }

            for (int i = 0; i < nFirst; i++)
            {
                m_Report.AddCell(aResults[i, 0], aFirstUnit, firstFormat);
            }
            if (nSecond != 0)
            {
                for (int i = nFirst; i < 3; i++)
                {
                    m_Report.AddCell(10);
                }
                m_Report.AddCell(2);
                for (int i = 3; i < 3 + nSecond; i++)
                {
                    m_Report.AddCell(aResults[i, 0], aSecondUnit, secondFormat);
                }
            }
            m_Report.WriteCells();

            //Second line with the lower bound for ranges
            if (pGroup.Type == GroupType.Range)
            {
                // The lower-bound row starts with a filler and a caption in place of number, title
                // and type, then repeats the column layout using column 1.
                m_Report.AddCell(38);
                m_Report.AddCell(ProcessMapping.HiddenString(188));
                for (int i = 0; i < nFirst; i++)
                {
                    m_Report.AddCell(aResults[i, 1], aFirstUnit, firstFormat);
                }
                if (nSecond != 0)
                {
                    for (int i = nFirst; i < 3; i++)
                    {
                        m_Report.AddCell(10);
                    }
                    m_Report.AddCell(2);
                    for (int i = 3; i < 3 + nSecond; i++)
                    {
                        m_Report.AddCell(aResults[i, 1], aSecondUnit, secondFormat);
                    }
                }
                m_Report.WriteCells();
            }

            // Extra lines after the group use width 108 when a second block is printed, and 76
            // otherwise.
            AddLines(pGroup.AddLines, nSecond != 0 ? 108 : 76);
        }

        /// <summary>
        /// Reads the group's AddLines text one character at a time. 'b' writes a blank line, and
        /// any other character is passed with the width to the report's WriteLine, one call per
        /// character. Null or empty text adds nothing.
        /// </summary>
        private void AddLines(string addLines, int width)
        {
            if (string.IsNullOrEmpty(addLines))
            {
                return;
            }

            for (int j = 0; j < addLines.Length; j++)
            {
                char addLineText = addLines[j];
                if (addLineText == 'b')
                {
                    m_Report.WriteLine();
                }
                else
                {
                    m_Report.WriteLine(addLineText, width);
                }
            }
        }
    }
}
