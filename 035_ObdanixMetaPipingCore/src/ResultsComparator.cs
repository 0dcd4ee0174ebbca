/*
 * Compares two mechanical solutions, result by result, and keeps the largest difference found in
 * each result group (displacements, reactions, end forces, element stresses, anchor stresses,
 * joint stresses, frequencies) in public fields for the caller to read. SetSolutions must run
 * first; it captures both solutions, their models, the discard sets and the result buffers.
 * SetTolerances supplies the limits, which stay zero until it is called. CompareLoadCase and
 * CompareStresses then walk the node and element lists of both models side by side, skipping
 * generated nodes and realigning on small insertions. Every single value pair goes through
 * CompareParameter, which updates the shared maximum fields by reference.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class ResultsComparator
    {
        /// <summary>
        /// One relative tolerance shared by all groups, plus one absolute tolerance per group. A
        /// value pair fails only when it exceeds both its absolute and its relative limit.
        /// </summary>
        double tolRel, tolAbsD, tolAbsR, tolAbsF, tolAbsFr, tolAbsS;
        /// <summary>
        /// Flat result buffers, six components per node. The unsuffixed array belongs to solution1
        /// and the "A" array to solution2; the same pairing holds for the arrays below.
        /// </summary>
        double[] disps, dispsA;
        double[] forces, forcesA;
        double[] stresses, stressesA;
        double[] reactions, reactionsA;
        /// <summary>
        /// Component-wise sums of reactions over restrained nodes that are not discarded.
        /// CompareLoadCase rebuilds them for each load case.
        /// </summary>
        public double[] reacTot1, reacTot2;
        IMechanicalSolution solution1, solution2;
        Model model1, model2;
        /// <summary>
        /// Nodes excluded from displacement, reaction and force comparison. Membership is tested
        /// with solution2's node for displacements and element ends, but with model1's node for
        /// reactions.
        /// </summary>
        HashSet<Node> discNodes;
        HashSet<Element> discElems;
        HashSet<Node> discStressNodes;
        /// <summary>
        /// When set, element-end stresses at ends whose node is a key of model1.Tees are not
        /// compared.
        /// </summary>
        bool ignoreTees;
        /// <summary>
        /// When set, an element pair is compared only if both have the same type or neither is a
        /// Bend. When clear, any two elements are compared.
        /// </summary>
        bool differentTypesOk;
        bool anchorsInvolved;
        bool jointsInvolved;

        //Максимальные различия:
        public int iMaxD; public int iMaxR; public int iMaxF; public int iMaxS;
        /// <summary>
        /// Per-group maxima, filled by CompareParameter. While a group has no failure, they hold
        /// the largest difference seen so far. After the first failure, they hold the largest
        /// failing difference.
        /// </summary>
        public double epsAbsMaxD;
        public double epsRelMaxD, maxD1, maxD2;
        public double epsAbsMaxR;
        public double epsRelMaxR, maxR1, maxR2;
        public double epsAbsMaxF;
        public double epsRelMaxF, maxF1, maxF2;
        public double epsAbsMaxS;
        public double epsRelMaxS, maxS1, maxS2;
        /// <summary>
        /// Names of the node or element end with the recorded maximum. CompareStresses also writes
        /// elemMaxF to report where the element lists could not be aligned.
        /// </summary>
        public string nodeMaxD, nodeMaxR, elemMaxF, elemMaxS;

        /// <summary>
        /// Index of the frequency pair with the recorded maximum, set by CompareFrequencies.
        /// </summary>
        public int ifreq;
        public double epsAbsMaxFr;
        public double epsRelMaxFr, freq1, freq2;

        /// <summary>
        /// Anchor stress maxima. CompareLoadCase resets them even when the solutions do not support
        /// anchor stresses.
        /// </summary>
        public int iMaxSa;
        public double epsAbsMaxSa;
        public double epsRelMaxSa, maxSa1, maxSa2;
        public string nodeMaxSa;

        /// <summary>
        /// Joint stress maxima, reset and filled the same way as the anchor group.
        /// </summary>
        public int iMaxSj;
        public double epsAbsMaxSj;
        public double epsRelMaxSj, maxSj1, maxSj2;
        public string elemMaxSj;

        //задает решения для сравнения
        public void SetSolutions(IMechanicalSolution solution1, IMechanicalSolution solution2, 
            HashSet<Node> discardedNodes, HashSet<Element> discardedElements, HashSet<Node> discardedStressNodes,
            bool skipTees = false, bool skipDifferentTypes = false)
        {
            this.solution1 = solution1;
            this.solution2 = solution2;
            this.discNodes = discardedNodes;
            this.discElems = discardedElements;
            this.discStressNodes = discardedStressNodes;
            this.ignoreTees = skipTees;
            this.differentTypesOk = skipDifferentTypes;
            // The models give the node, restrained node and element lists that size the buffers
            // and drive every comparison loop.
            model1 = solution1.GetAnalysisModel();
            model2 = solution2.GetAnalysisModel();
            // Anchor and joint comparisons run only when both solutions implement the interface;
            // if only one does, the section is skipped.
            this.anchorsInvolved = solution1 as IAnchorSolution != null && solution2 as IAnchorSolution != null;
            this.jointsInvolved = solution1 as IJointSolution != null && solution2 as IJointSolution != null;
            // Buffers are sized from each model separately, because the two models may differ in
            // node and element counts.
            disps = new double[model1.Nodes.Count * 6];
            dispsA = new double[model2.Nodes.Count * 6];
            reactions = new double[model1.RestrainedNodes.Count * 6];
            reactionsA = new double[model2.RestrainedNodes.Count * 6];
            // Twelve values per element: six for the first end, then six for the second end.
            forces = new double[model1.Elements.Count * 12];
            forcesA = new double[model2.Elements.Count * 12];
            // Stress buffers are allocated lazily in each comparison, because their size depends
            // on which stress kind is read.
            stresses = null;
            stressesA = null;
            reacTot1 = new double[6]; reacTot2 = new double[6];
        }

        //задает параметры сравнения
        public void SetTolerances(double tolRel, double tolAbsD, double tolAbsR, double tolAbsF, double tolAbsFr, double tolAbsS)
        {
            this.tolRel = tolRel;
            this.tolAbsD = tolAbsD;
            this.tolAbsR = tolAbsR;
            this.tolAbsF = tolAbsF;
            this.tolAbsFr = tolAbsFr;
            this.tolAbsS = tolAbsS;
        }

        //проводит сравнение решений для случая нагружения lc
        //возвращает: 0 - решения совпадают (в пределах точности), -1 - есть расхождения,
        //1 - узлы моделей не сопоставимы, 2 - элементы моделей не сопоставимы
        public int CompareLoadCase(LoadCase lc)
        {
            // Resets every maximum so that the results describe only this load case.
            epsAbsMaxD = 0; epsRelMaxD = 0;
            maxD1 = 0; maxD2 = 0; nodeMaxD = "";
            epsAbsMaxR = 0; epsRelMaxR = 0;
            maxR1 = 0; maxR2 = 0; nodeMaxR = "";
            epsAbsMaxF = 0; epsRelMaxF = 0;
            maxF1 = 0; maxF2 = 0; elemMaxF = "";
            epsAbsMaxS = 0; epsRelMaxS = 0;
            maxS1 = 0; maxS2 = 0; elemMaxS = "";
            for (int idof = 0; idof < 6; idof++)
            {
                reacTot1[idof] = 0;
                reacTot2[idof] = 0;
            }

            bool dispsOk, reacsOk, forcesOk, stressesOk, anchorsOk, jointsOk;

            //1. Сравнение перемещений
            //----------------------------------------------------------------------------
            dispsOk = true;
            // The second argument passed as 0 is the same for every result request in this method.
            solution1.GetDisplacements(lc.Number, 0, ref disps);
            solution2.GetDisplacements(lc.Number, 0, ref dispsA);
            int inode = 0, inode2 = 0;
            // Nodes are matched by identity and not by position. Generated nodes on either side
            // are skipped without being compared.
            while (inode < model1.Nodes.Count && inode2 < model2.Nodes.Count)
            {
                if (model1.Nodes[inode].IsGenerated)
                {
                    inode++;
                    continue;
                }
                if (model2.Nodes[inode2].IsGenerated)
                {
                    inode2++;
                    continue;
                }
                // On a mismatch, finds the next non-generated node on each side and tries three
                // realignments. For example, with lists A,B,C and A,X,B,C, at B against X the
                // lookahead on side 2 finds B, so X is skipped without being compared.
                if (model1.Nodes[inode] != model2.Nodes[inode2])
                {
                    int next = inode + 1;
                    int next2 = inode2 + 1;
                    while (next < model1.Nodes.Count && model1.Nodes[next].IsGenerated)
                        next++;
                    while (next2 < model2.Nodes.Count && model2.Nodes[next2].IsGenerated)
                        next2++;
                    // If either lookahead runs off the end of its list, the models are reported as
                    // not comparable (1), and nodeMaxD names the node where alignment failed.
                    if (next == model1.Nodes.Count || next2 == model2.Nodes.Count)
                    {
                        nodeMaxD = model1.Nodes[inode].Name;
                        return 1;
                    }
                    // Realignment happens by moving past one node on side 2, one node on side 1,
                    // or one node on each. Larger gaps return 1.
                    if (model1.Nodes[inode] == model2.Nodes[next2])
                        inode2 = next2;
                    else if (model1.Nodes[next] == model2.Nodes[inode2])
                        inode = next;
                    else if (model1.Nodes[next] == model2.Nodes[next2])
                    {
                        inode = next;
                        inode2 = next2;
                    }
                    else
                    {
                        nodeMaxD = model1.Nodes[inode].Name;
                        return 1;
                    }
                }
                // The displacement index uses inode for buffer 1 and inode2 for buffer 2, so
                // aligned nodes can sit at different positions in their lists.
                if (!discNodes.Contains(model2.Nodes[inode2]))
                {
                    string nodeName = model1.Nodes[inode].Name;
                    // Each of the six components is checked separately. The component index 0–5 is
                    // recorded as iMaxD when that component holds the maximum.
                    for (int idof = 0; idof < 6; idof++)
                        CompareParameter(idof, disps[inode * 6 + idof], dispsA[inode2 * 6 + idof], nodeName, tolRel, tolAbsD, ref dispsOk,
                            ref epsRelMaxD, ref epsAbsMaxD, ref nodeMaxD, ref maxD1, ref maxD2, ref iMaxD);
                }
                inode++;
                inode2++;
            }

            //Сравнение реакций
            //----------------------------------------------------------------------------
            reacsOk = true;
            // Reactions are read from both buffers by position in model1's restrained node list,
            // so this step assumes both models list restrained nodes in the same order.
            solution1.GetReactions(lc.Number, 0, ref reactions);
            solution2.GetReactions(lc.Number, 0, ref reactionsA);
            for (int irestr = 0; irestr < model1.RestrainedNodes.Count; irestr++)
            {
                if (discNodes.Contains(model1.RestrainedNodes[irestr]))
                    continue;
                string nodeName = model1.RestrainedNodes[irestr].Name;
                for (int idof = 0; idof < 6; idof++)
                {
                    double reac = reactions[irestr * 6 + idof];
                    double reacA = reactionsA[irestr * 6 + idof];
                    // The totals are built before the tolerance check, so every non-discarded node
                    // counts, whether it passes or fails.
                    reacTot1[idof] += reac;
                    reacTot2[idof] += reacA;
                    CompareParameter(idof, reac, reacA, nodeName, tolRel, tolAbsR, ref reacsOk,
                        ref epsRelMaxR, ref epsAbsMaxR, ref nodeMaxR, ref maxR1, ref maxR2, ref iMaxR);
                }
            }

            //2. Сравнение внутренних силовых факторов и напряжений
            //----------------------------------------------------------------------------
            forcesOk = true;
            stressesOk = true;
            // Records whether the first and second ends of the current element sit at a tee in
            // model1.
            bool[] tee = new bool[2];
            solution1.GetForces(lc.Number, 0, ref forces);
            solution2.GetForces(lc.Number, 0, ref forcesA);
            // Whether element stresses exist at all is decided from solution1 only. If it reports
            // none, stress comparison is skipped for this load case.
            int stressCount = solution1.GetStressIDList(lc.Number).Count;
            if (stressCount != 0)
            {
                // Two stress values per element, one for each end.
                stresses = new double[model1.Elements.Count * 2];
                stressesA = new double[model2.Elements.Count * 2];
                solution1.GetStresses(lc.Number, 0, 0, ref stresses);
                solution2.GetStresses(lc.Number, 0, 0, ref stressesA);
            }
            // Elements are aligned on their second node, in the same way nodes are aligned above.
            // Each pair is compared first, and only then is the alignment checked for the next
            // step.
            int ielem = 0, ielemA = 0;
            while (ielem < model1.Elements.Count && ielemA < model2.Elements.Count)
            {
                Element elem = model1.Elements[ielem];
                Element elemA = model2.Elements[ielemA];
                // The display name joins the two node names with the string from
                // AnnotationInterpreter.HiddenString(16). End names add HiddenString(2444) before
                // or after it to mark which end is meant.
                string elemName = elem.Node1.Name + AnnotationInterpreter.HiddenString(16) + elem.Node2.Name;
                // When differentTypesOk is false, this is always true. Otherwise, two different
                // types still match unless one of them is a Bend.
                bool sameKind = !differentTypesOk || elem.GetType() == elemA.GetType() || !(elem is Bend) && !(elemA is Bend);
                if (sameKind && !discElems.Contains(elemA))
                {
                    tee[0] = model1.Tees.ContainsKey(elem.Node1);
                    tee[1] = model1.Tees.ContainsKey(elem.Node2);
                    for (int iend = 0; iend < 2; iend++)
                    {
                        Node node = iend == 0 ? elem.Node1 : elem.Node2;
                        Node nodeA = iend == 0 ? elemA.Node1 : elemA.Node2;
                        string endName = iend == 0 ? AnnotationInterpreter.HiddenString(2444) + elemName : elemName + AnnotationInterpreter.HiddenString(2444);
                        // An end is compared only if both elements share that node object and the
                        // node is not generated. This stops a misaligned pair from comparing ends
                        // that do not correspond.
                        if (discNodes.Contains(nodeA) || node != nodeA || node.IsGenerated)
                            continue;
                        // If either end of the element is a tee, both ends are compared by vector
                        // length instead of by component. Components 0–2 are reported under index
                        // 6 and components 3–5 under index 7; for example, (3, 4, 0) gives 5.
                        if (tee[0] || tee[1])
                        {
                            double mod = Math.Sqrt(Math.Pow(forces[ielem * 12 + 6 * iend], 2) + Math.Pow(forces[ielem * 12 + 6 * iend + 1], 2) + Math.Pow(forces[ielem * 12 + 6 * iend + 2], 2));
                            double modA = Math.Sqrt(Math.Pow(forcesA[ielemA * 12 + 6 * iend], 2) + Math.Pow(forcesA[ielemA * 12 + 6 * iend + 1], 2) + Math.Pow(forcesA[ielemA * 12 + 6 * iend + 2], 2));
                            CompareParameter(6, mod, modA, endName, tolRel, tolAbsF, ref forcesOk,
                                ref epsRelMaxF, ref epsAbsMaxF, ref elemMaxF, ref maxF1, ref maxF2, ref iMaxF);
                            mod = Math.Sqrt(Math.Pow(forces[ielem * 12 + 6 * iend + 3], 2) + Math.Pow(forces[ielem * 12 + 6 * iend + 4], 2) + Math.Pow(forces[ielem * 12 + 6 * iend + 5], 2));
                            modA = Math.Sqrt(Math.Pow(forcesA[ielemA * 12 + 6 * iend + 3], 2) + Math.Pow(forcesA[ielemA * 12 + 6 * iend + 4], 2) + Math.Pow(forcesA[ielemA * 12 + 6 * iend + 5], 2));
                            CompareParameter(7, mod, modA, endName, tolRel, tolAbsF, ref forcesOk,
                                ref epsRelMaxF, ref epsAbsMaxF, ref elemMaxF, ref maxF1, ref maxF2, ref iMaxF);
                        }
                        else
                        {
                            // With no tee on the element, all six components of this end are
                            // compared one by one, with index 0–5.
                            for (int idof = 0; idof < 6; idof++)
                                CompareParameter(idof, forces[ielem * 12 + 6 * iend + idof], forcesA[ielemA * 12 + 6 * iend + idof], endName, tolRel, tolAbsF, ref forcesOk,
                                    ref epsRelMaxF, ref epsAbsMaxF, ref elemMaxF, ref maxF1, ref maxF2, ref iMaxF);
                        }
                        // The stress checks below run for the same end that just passed the force
                        // filters, and also honour ignoreTees and discStressNodes.
                        if (stressCount == 0)
                            continue;
                        if (ignoreTees && tee[iend])
                            continue;
                        if (discStressNodes.Contains(nodeA))
                            continue;
                        // The stress index is ielem*2+iend on side 1 and ielemA*2+iend on side 2,
                        // each within its own buffer.
                        CompareParameter(iend, stresses[ielem * 2 + iend], stressesA[ielemA * 2 + iend], endName, tolRel, tolAbsS, ref stressesOk,
                            ref epsRelMaxS, ref epsAbsMaxS, ref elemMaxS, ref maxS1, ref maxS2, ref iMaxS);
                    }
                }

                // Equal second nodes mean the pair was aligned, so both sides move forward
                // together.
                if (elem.Node2 == elemA.Node2)
                {
                    ielem++;
                    ielemA++;
                    continue;
                }
                // A generated second node belongs to a subdivision on that side only, so only that
                // side moves forward until the real nodes line up again.
                if (elem.Node2.IsGenerated || elemA.Node2.IsGenerated)
                {
                    if (elem.Node2.IsGenerated)
                        ielem++;
                    if (elemA.Node2.IsGenerated)
                        ielemA++;
                    continue;
                }
                // The lookahead skips elements whose second node is generated and then tries the
                // same three realignments as the node loop.
                int next = ielem + 1;
                int nextA = ielemA + 1;
                while (next < model1.Elements.Count && model1.Elements[next].Node2.IsGenerated)
                    next++;
                while (nextA < model2.Elements.Count && model2.Elements[nextA].Node2.IsGenerated)
                    nextA++;
                // Running out of elements during lookahead, or failing to realign, reports 2.
                // elemMaxF then holds the name of the element where alignment stopped, not a force
                // maximum.
                if (next == model1.Elements.Count || nextA == model2.Elements.Count)
                {
                    elemMaxF = elemName;
                    return 2;
                }
                if (elem.Node2 == model2.Elements[nextA].Node2)
                    ielemA = nextA;
                else if (model1.Elements[next].Node2 == elemA.Node2)
                    ielem = next;
                else if (model1.Elements[next].Node2 == model2.Elements[nextA].Node2)
                {
                    ielem = next;
                    ielemA = nextA;
                }
                else
                {
                    elemMaxF = elemName;
                    return 2;
                }
            }
            //----------------------------------------------------------------------------

            //3. Сравнение напряжений в опорах
            anchorsOk = true;
            epsAbsMaxSa = 0; epsRelMaxSa = 0;
            maxSa1 = 0; maxSa2 = 0; nodeMaxSa = "";
            // This reuses the stresses and stressesA fields, so element stresses read earlier in
            // this call are overwritten from here on.
            if (anchorsInvolved)
            {
                IAnchorSolution s1 = solution1 as IAnchorSolution;
                IAnchorSolution s2 = solution2 as IAnchorSolution;
                // The number of anchor stress values per restrained node is taken from solution1
                // and used for both buffers.
                int count = s1.GetAnchorStressIDList(lc.Number).Count;
                if (count > 0)
                {
                    // Both buffers are sized from model1's restrained node count, and values are
                    // read at the same position in both, with no name matching and no discard
                    // filtering.
                    stresses = new double[model1.RestrainedNodes.Count * count];
                    stressesA = new double[model1.RestrainedNodes.Count * count];
                    s1.GetAnchorStresses(lc.Number, 0, ref stresses);
                    s2.GetAnchorStresses(lc.Number, 0, ref stressesA);
                    // The stress index within the node (0..count-1) is recorded as iMaxSa.
                    for (int irestr = 0; irestr < model1.RestrainedNodes.Count; irestr++)
                    {
                        string nodeName = model1.RestrainedNodes[irestr].Name;
                        for (int istre = 0; istre < count; istre++)
                        {
                            double stre = stresses[irestr * count + istre];
                            double streA = stressesA[irestr * count + istre];
                            CompareParameter(istre, stre, streA, nodeName, tolRel, tolAbsS, ref anchorsOk,
                                ref epsRelMaxSa, ref epsAbsMaxSa, ref nodeMaxSa, ref maxSa1, ref maxSa2, ref iMaxSa);
                        }
                    }
                }
            }

            //4. Сравнение напряжений в соединениях
            jointsOk = true;
            epsAbsMaxSj = 0; epsRelMaxSj = 0;
            maxSj1 = 0; maxSj2 = 0; elemMaxSj = "";
            if (jointsInvolved)
            {
                IJointSolution s1 = solution1 as IJointSolution;
                IJointSolution s2 = solution2 as IJointSolution;
                // The number of joint stress values per element end comes from solution1. Each
                // element has 2*count values, first end then second end.
                int count = s1.GetJointStressIDList(lc.Number).Count;
                if (count > 0)
                {
                    // The layout is element, then end, then stress. For example, with count 3,
                    // element 1, end 1, stress 2 gives (1*2+1)*3+2 = 11.
                    stresses = new double[model1.Elements.Count * count * 2];
                    stressesA = new double[model1.Elements.Count * count * 2];
                    s1.GetJointStresses(lc.Number, 0, ref stresses);
                    s2.GetJointStresses(lc.Number, 0, ref stressesA);
                    for (int ijoint = 0; ijoint < model1.Elements.Count; ijoint++)
                    {
                        string elemName = model1.Elements[ijoint].Node1.Name + AnnotationInterpreter.HiddenString(16) +
                            model1.Elements[ijoint].Node2.Name;
                        for (int iend = 0; iend < 2; iend++)
                        {
                            string endName = iend == 0 ? AnnotationInterpreter.HiddenString(2444) + elemName : elemName + AnnotationInterpreter.HiddenString(2444);
                            for (int istre = 0; istre < count; istre++)
                            {
                                // Elements are taken by the same position in both models, without
                                // the alignment or discard checks used for end forces.
                                int index = (ijoint * 2 + iend) * count + istre;
                                CompareParameter(istre, stresses[index], stressesA[index], endName, tolRel, tolAbsS, ref jointsOk,
                                    ref epsRelMaxSj, ref epsAbsMaxSj, ref elemMaxSj, ref maxSj1, ref maxSj2, ref iMaxSj);
                            }
                        }
                    }
                }
            }

            // The result is 0 only if every group passed. Any failure gives -1, and the maxima
            // fields show where it happened.
            if (dispsOk && reacsOk && forcesOk && stressesOk && anchorsOk && jointsOk)
                return 0;
            return -1;
        }

        //сравнение частот; freqs1 и freqs2 - списки частот из разных решений; 
        public bool CompareFrequencies(List<double> freqs1, List<double> freqs2)
        {
            epsAbsMaxFr = 0; epsRelMaxFr = 0;
            // Frequencies are paired by position. Extra entries in the longer list are ignored,
            // and an empty list passes.
            int count = Math.Min(freqs1.Count, freqs2.Count);
            bool frOk = true;
            for (int ifreq = 0; ifreq < count; ifreq++)
            {
                double freq = freqs1[ifreq];
                double freqA = freqs2[ifreq];
                double epsAbs = Math.Abs(freq - freqA);
                // The relative difference divides by the larger of the two raw values. For
                // example, 10.0 and 10.2 give 0.2/10.2 ≈ 0.0196.
                double epsRel = epsAbs / Math.Max(freq, freqA);
                // Here, as in CompareParameter, a pair fails only when both the absolute and the
                // relative limit are exceeded. With tolAbsFr 0.1 and tolRel 0.01, the pair above
                // fails.
                if (epsAbs > tolAbsFr && epsRel > tolRel)
                {
                    // The first failure always replaces the recorded maximum. Later failures
                    // replace it only if their absolute difference is larger.
                    if (frOk || epsAbs > epsAbsMaxFr)
                    {
                        epsRelMaxFr = epsRel;
                        epsAbsMaxFr = epsAbs;
                        this.ifreq = ifreq;
                        freq1 = freq;
                        freq2 = freqA;
                    }
                    frOk = false;
                }
                else if (frOk && epsAbs > epsAbsMaxFr)
                {
                    epsRelMaxFr = epsRel;
                    epsAbsMaxFr = epsAbs;
                    this.ifreq = ifreq;
                    freq1 = freq;
                    freq2 = freqA;
                }
            }
            // The frequency maxima are reset at the start, but freq1, freq2 and ifreq keep old
            // values if no pair ever becomes the recorded maximum.
            return frOk;
        }

        //сравнение напряжений в элементах для случая нагружения caseNumber
        public int CompareStresses(int caseNumber)
        {
            // Returns 0 at once when solution1 reports no element stresses for this case.
            if (solution1.GetStressIDList(caseNumber).Count == 0)
                return 0;
            // The buffers are reallocated here because CompareLoadCase may have left them sized
            // for anchor or joint stresses.
            stresses = new double[model1.Elements.Count * 2];
            stressesA = new double[model2.Elements.Count * 2];
            solution1.GetStresses(caseNumber, 0, 0, ref stresses);
            solution2.GetStresses(caseNumber, 0, 0, ref stressesA);
            bool stressesOk = true;
            bool[] tee = new bool[2];
            int ielem = 0, ielemA = 0;
            // This repeats the element alignment and stress filters of CompareLoadCase without the
            // force comparison. The stress maxima are not reset here, so they include whatever is
            // already stored in them.
            while (ielem < model1.Elements.Count && ielemA < model2.Elements.Count)
            {
                Element elem = model1.Elements[ielem];
                Element elemA = model2.Elements[ielemA];
                string elemName = elem.Node1.Name + AnnotationInterpreter.HiddenString(16) + elem.Node2.Name;
                bool sameKind = !differentTypesOk || elem.GetType() == elemA.GetType() || !(elem is Bend) && !(elemA is Bend);
                if (sameKind && !discElems.Contains(elemA))
                {
                    tee[0] = model1.Tees.ContainsKey(elem.Node1);
                    tee[1] = model1.Tees.ContainsKey(elem.Node2);
                    for (int iend = 0; iend < 2; iend++)
                    {
                        Node node = iend == 0 ? elem.Node1 : elem.Node2;
                        Node nodeA = iend == 0 ? elemA.Node1 : elemA.Node2;
                        string endName = iend == 0 ? AnnotationInterpreter.HiddenString(2444) + elemName : elemName + AnnotationInterpreter.HiddenString(2444);
                        if (discNodes.Contains(nodeA) || node != nodeA || node.IsGenerated)
                            continue;
                        if (ignoreTees && tee[iend])
                            continue;
                        if (discStressNodes.Contains(nodeA))
                            continue;
                        CompareParameter(iend, stresses[ielem * 2 + iend], stressesA[ielemA * 2 + iend], endName, tolRel, tolAbsS, ref stressesOk,
                            ref epsRelMaxS, ref epsAbsMaxS, ref elemMaxS, ref maxS1, ref maxS2, ref iMaxS);
                    }
                }

                if (elem.Node2 == elemA.Node2)
                {
                    ielem++;
                    ielemA++;
                    continue;
                }
                if (elem.Node2.IsGenerated || elemA.Node2.IsGenerated)
                {
                    if (elem.Node2.IsGenerated)
                        ielem++;
                    if (elemA.Node2.IsGenerated)
                        ielemA++;
                    continue;
                }
                int next = ielem + 1;
                int nextA = ielemA + 1;
                while (next < model1.Elements.Count && model1.Elements[next].Node2.IsGenerated)
                    next++;
                while (nextA < model2.Elements.Count && model2.Elements[nextA].Node2.IsGenerated)
                    nextA++;
                if (next == model1.Elements.Count || nextA == model2.Elements.Count)
                {
                    // This method reports non-comparable elements as 1, while CompareLoadCase uses
                    // 2 for the same condition.
                    elemMaxF = elemName;
                    return 1;
                }
                if (elem.Node2 == model2.Elements[nextA].Node2)
                    ielemA = nextA;
                else if (model1.Elements[next].Node2 == elemA.Node2)
                    ielem = next;
                else if (model1.Elements[next].Node2 == model2.Elements[nextA].Node2)
                {
                    ielem = next;
                    ielemA = nextA;
                }
                else
                {
                    elemMaxF = elemName;
                    return 1;
                }
            }
            // Returns 0 if every compared stress was within tolerance, otherwise -1.
            if (stressesOk)
                return 0;
            return -1;
        }

        //сравнение величин (из различных решений), соответствующих одному идентификатору (узел, элемент и т.п)
            //index - вспомогательный идентификатор (номер компонента и т.п); 
            //value1, value2 - сравниваемые параметры для решений 1 и 2;
            //name - имя компонента; 
            //tolRel, tolAbs - максимально допустимые относительные и абсолютные отличия;
            //ok - сбрасывается в false, если отличия превышают допустимые;
            //epsRelMax и epsAbsMax - относительное и абсолютное значения максимальных отличий для данного параметра 
                //(для перемещений, сил и т.п) для всех компонентов 
            //maxName, max1, max2, iMax - имя, значения и идентификатор компонента с максимальными отличиями;
        private static void CompareParameter(int index, double value1, double value2, string name, double tolRel, double tolAbs, 
            ref bool ok, ref double epsRelMax, ref double epsAbsMax, ref string maxName,
            ref double max1, ref double max2, ref int iMax)
        {
            // The check below needs both limits to be exceeded. With tolAbs 1 and tolRel 0.01, the
            // values 100 and 102 give 2 and 2/102 ≈ 0.0196, so they fail, while 0.5 and 0.6 pass
            // on the absolute limit alone.
            double epsAbs = Math.Abs(value1 - value2);
            // The relative difference is taken against the larger magnitude. When both values are
            // zero, it stays 0, so the division never runs.
            double epsRel = Math.Max(Math.Abs(value1), Math.Abs(value2));
            if (epsRel != 0)
                epsRel = Math.Abs((value1 - value2) / epsRel);
            // A failing pair clears ok for the whole group, and the return skips the passing
            // branch below.
            if (epsAbs > tolAbs && epsRel > tolRel)
            {
                // While ok is still true, this is the group's first failure, so it replaces any
                // maximum left over from passing pairs.
                if (ok || epsAbs > epsAbsMax)
                {
                    iMax = index;
                    epsRelMax = epsRel;
                    epsAbsMax = epsAbs;
                    maxName = name;
                    max1 = value1;
                    max2 = value2;
                }
                ok = false;
                return;
            }
            // While the group has no failure, the largest passing difference is kept. Once ok is
            // false, passing pairs no longer change the maxima.
            if (ok && epsAbs > epsAbsMax)
            {
                iMax = index;
                epsRelMax = epsRel;
                epsAbsMax = epsAbs;
                maxName = name;
                max1 = value1;
                max2 = value2;
            }
        }

        /// <summary>
        /// Takes no input and always returns true.
        /// </summary>
        internal static bool InvokeProxy()
        {
            return true;
        }

        /// <summary>
        /// Takes no input and always returns false.
        /// </summary>
        internal static bool ListProxy()
        {
            return false;
        }
    }
}
