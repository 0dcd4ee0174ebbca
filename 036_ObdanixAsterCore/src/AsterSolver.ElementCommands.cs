/*
 * Turns the solved model into solver command text written to a StreamWriter. It first groups
 * beam-like elements by a key built from modulus, Poisson ratio and expansion coefficient, and
 * writes one definition command per group. For nonlinear cases it also groups nonlinear
 * restraints, soil springs and contacts into parameter tuples. It writes the distinct limit values
 * those laws share, then the laws, which refer to the limits by list index. It ends with one
 * assignment command that pairs each group's generated name with its member names. The group
 * counts are stored in fields for later use.
 */
using CMP = Obdanix.MetaPiping;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver: CMP.Core.IMechanicalSolution, IDisposable, CMP.Core.IAnchorSolution, CMP.Core.IJointSolution
    {
        #region Supplimental methods for PipeStress

        /// <summary>
        /// Writes the element groups and, for nonlinear cases, the restraint, soil and gap laws
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteElementGroups(CMP.Core.StaticCase staticCase, bool useComputedFactors, StreamWriter output)
        {
            // Nothing is written and none of the count fields are reset when this check fails, so
            // they keep the values from an earlier call.
            if (!Messages.AccountCandidateMessage.WritePrototype(136))
                return;

            // The nonlinear path runs only when three things hold: the case asks for it, computed
            // factors are off, and the model has at least one of the five counted features.
            // Otherwise every nonlinear dictionary stays empty.
            bool isNonLinear = staticCase != null ? staticCase.IsNonLinear : false;
            if (useComputedFactors)
                isNonLinear = false;

            if (_nonLinearRestraintCount == 0 && rules == 0 && m_Database == 0 && _cableCount == 0 && _contactCount == 0)
                isNonLinear = false;

            // When the case has no reference case, the case's own operating conditions are used. A
            // null case leaves refCase null, so moduli are then read without an operating
            // condition.
            CMP.Core.StaticCase refCase = (staticCase != null ? staticCase.RefCase : null) ?? staticCase;
            bool coldModulus = staticCase != null ? staticCase.ColdModulus : true;
            // The duration passed to the modulus lookup is zero whenever factors are computed or
            // no case is given.
            double duration = useComputedFactors || staticCase == null ? 0.0 : staticCase.Duration;

            AsterCommand command;

            // Both maps go from a formatted material key to the names of the elements that share
            // it. beamDup collects only cable beams in nonlinear runs, which get their own
            // definitions further down.
            var beams = new Dictionary<string, List<string>>();
            var beamDup = new Dictionary<string, List<string>>();

            // These locals live outside the loop. Modulus and Poisson ratio are reassigned for
            // every element. The two alpha values change only inside ComputeFactory, so without
            // computed factors they stay 0.0 in every key.
            double modulus = 0.0;
            double poisson = 0.0;
            double alphaStart = 0.0;
            double alphaEnd = 0.0;

            #region Element characteristics
            foreach (var item in _solvedModel.Elements)
            {
                // These four element kinds are kept out of the beam groups. Contacts come back
                // later as gap stiffnesses in the nonlinear section.
                if (item is CMP.Core.Spring || item is CMP.Core.Matrix ||
                    item is CMP.Core.Bellow || item is CMP.Core.Contact)
                    continue;

                // Bimetal materials always get a Poisson ratio of zero, whatever value the
                // material holds.
                if (item.Material.Type == CMP.Core.MaterialType.Bimetal)
                    poisson = 0.0;
                else
                    poisson = item.Material.Poisson;

                // Rigid elements always use DefaultYoungModulus. A branch also uses it unless its
                // piping code selects BeamWithPropertyMatchingAtJntie. The branch's own code takes
                // precedence, and the model's calculation code is the fallback.
                bool useRigidModulus = item is CMP.Core.Rigid;
                if (!useRigidModulus && item is CMP.Core.Branch)
                {
                    var branch = (CMP.Core.Branch)item;
                    CMP.Core.PipingCode pipingCode = branch.PipingCode ??
                        (CMP.Core.PipingCode)_solvedModel.CalculationCode;

                    useRigidModulus = pipingCode.TeeModeling != CMP.Core.TeeModeling.BeamWithPropertyMatchingAtJntie;
                }

                if (useRigidModulus)
                {
                    modulus = DefaultYoungModulus;
                }
                else
                {
                    CMP.Core.Beam beam = item as CMP.Core.Beam;
                    // An explicit nonzero E on a beam overrides the material lookup. A zero E
                    // means the material lookup is used instead.
                    if (beam != null && beam.E != 0.0)
                    {
                        modulus = beam.E;
                    }
                    else
                    {
                        CMP.Core.OperatingCondition condition = null;

                        // The operating condition is looked up for the element returned by
                        // FindSupElement, not for the item itself.
                        if (refCase != null)
                            condition = refCase.GetOperatingCondition(_solvedModel.FindSupElement(item));

                        modulus = GetYoungModulus(item, condition, coldModulus, duration);
                    }
                }

                if (useComputedFactors)
                    ComputeFactory(item, staticCase, true, out alphaStart, out alphaEnd);

                // Elements whose formatted modulus, Poisson ratio and start alpha give the same
                // string share one group. Values that differ only beyond the precision of the
                // format therefore merge into one group.
                string key = string.Format(Messages.AccountCandidateMessage.HiddenString(2496),
                    modulus, poisson, alphaStart);

                if (item is CMP.Core.Bend)
                {
                    AddToGroup(beams, key, string.Format(Messages.AccountCandidateMessage.HiddenString(2500),
                        item.Index));
                }
                else if (item is CMP.Core.Reducer)
                {
                    // A reducer adds two entries. The first uses the start-alpha key. The second
                    // is re-keyed with alphaEnd, so its two ends can fall into different groups.
                    // For example, alphaStart 1.1e-5 and alphaEnd 1.2e-5 give two keys.
                    AddToGroup(beams, key, string.Format(Messages.AccountCandidateMessage.HiddenString(2504),
                        item.Index));

                    key = string.Format(Messages.AccountCandidateMessage.HiddenString(2496),
                        modulus, poisson, alphaEnd);

                    AddToGroup(beams, key, string.Format(Messages.AccountCandidateMessage.HiddenString(2508),
                        item.Index));
                }
                else
                {
                    CMP.Core.Beam beam = item as CMP.Core.Beam;

                    // Cable beams go to the duplicate map only in nonlinear runs. In linear runs
                    // they are grouped like any other beam.
                    if (beam != null && beam.IsCable && isNonLinear)
                        AddToGroup(beamDup, key, string.Format(Messages.AccountCandidateMessage.HiddenString(2512),
                            item.Index));
                    else
                        AddToGroup(beams, key, string.Format(Messages.AccountCandidateMessage.HiddenString(2512),
                            item.Index));
                }
            }
            #endregion

            #region Output element data
            // With no beam groups, one placeholder definition with fixed names is written instead.
            // The assignment command below refers to that same fixed name when beams is empty.
            _beamCount = beams.Count;
            if (_beamCount == 0)
            {
                command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                    Messages.AccountCandidateMessage.HiddenString(2524), "");

                command.AddField(Messages.AccountCandidateMessage.HiddenString(2520),
                    Messages.AccountCandidateMessage.HiddenString(2528));

                command.Output(output);
            }
            else
            {
                // The index i in the generated name must match the index used in the assignment
                // loop. Both loops walk the same dictionary, which is not changed in between, so
                // they see the same order.
                for (int i = 0; i < beams.Count; i++)
                {
                    var obj = beams.ElementAt(i);

                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(864), i), "");

                    command.AddField(Messages.AccountCandidateMessage.HiddenString(2520),
                        string.Concat(Messages.AccountCandidateMessage.HiddenString(268), obj.Key,
                        Messages.AccountCandidateMessage.HiddenString(276)));

                    command.Output(output);
                }
            }
            #endregion

            #region Duplicate elements data
            // The duplicate-beam count is stored even for linear runs, where it is zero. Each
            // duplicate definition carries one extra field beyond the ordinary beam definition.
            _duplicateBeamCount = beamDup.Count;
            for (int i = 0; i < beamDup.Count; i++)
            {
                var obj = beamDup.ElementAt(i);

                command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                    string.Format(Messages.AccountCandidateMessage.HiddenString(1248), i), "");

                command.AddField(Messages.AccountCandidateMessage.HiddenString(2520),
                    string.Concat(Messages.AccountCandidateMessage.HiddenString(268), obj.Key,
                    Messages.AccountCandidateMessage.HiddenString(276)));

                command.AddField(Messages.AccountCandidateMessage.HiddenString(2532),
                    Messages.AccountCandidateMessage.HiddenString(2536));

                command.Output(output);
            }
            #endregion

            // The nonlinear groups are keyed by value tuples, so entries with identical numbers
            // share one group. Restraints, the unequal soil verticals and contacts all feed the
            // one four-item stiffness map. A restraint and a contact can merge only when the
            // fourth item matches, which is 0.0 for restraints and the gap for contacts.
            var stiffnesses = new Dictionary<Tuple<double, double, double, double>, List<string>>();
            var bilinears = new Dictionary<Tuple<double, double, double>, List<string>>();
            var soilLaws = new Dictionary<Tuple<double, double, double, double, double, double>, List<string>>();
            var soilHardenings = new Dictionary<Tuple<double, double, double>, List<string>>();
            var limits = new List<double>();

            // These fields are reset before the nonlinear branch so that a linear run reports zero
            // for all of them. m_Facade is reset together with them.
            _stiffnessCount = 0;
            _bilinearCount = 0;
            _soilLawCount = 0;
            _soilHardeningCount = 0;
            _limitCount = 0;
            m_Facade = 0;

            if (isNonLinear)
            {
                #region Element Nonlinearities
                foreach (var restraint in _solvedModel.Restraints)
                {
                    var nonLinear = restraint as CMP.Core.NonLinearRestraint;
                    if (nonLinear == null)
                        continue;

                    // The friction value scales with section area when the restraint is attached
                    // to piping. Otherwise it depends only on Mu.
                    double friction;
                    var piping = nonLinear.AttachedElement as CMP.Core.Piping;
                    if (piping != null)
                        friction = ((CMP.Core.Section)piping.Section).A * nonLinear.Mu * 5e+09;
                    else
                        friction = nonLinear.Mu * 1e+08;

                    // The minus direction is written only when K1m is nonzero.
                    if (nonLinear.K1m != 0.0)
                    {
                        // When the two slopes differ and a limit force exists, the group uses
                        // twice the larger slope. A bilinear law is then added in series. Example:
                        // K1m=1000, K2m=500, FLm=10 give stiffness 2000. The law items are
                        // 1/(1/1000-1/2000)=2000 and 1/(1/500-1/2000)≈666.7. In series with 2000
                        // these give back 1000 and 500.
                        double stiffness = nonLinear.K2m != nonLinear.K1m && nonLinear.FLm != 0.0
                            ? 2.0 * Math.Max(nonLinear.K1m, nonLinear.K2m)
                            : nonLinear.K1m;

                        var stiffnessKey = new Tuple<double, double, double, double>(stiffness, friction, nonLinear.Mu, 0.0);
                        List<string> group;
                        if (!stiffnesses.TryGetValue(stiffnessKey, out group))
                        {
                            group = new List<string>();
                            stiffnesses[stiffnessKey] = group;
                        }
                        // The format string for the name differs between the minus and plus sides
                        // and between the stiffness and law entries. One restraint can therefore
                        // appear in up to four groups.
                        group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2540), restraint.Index));

                        if (nonLinear.K2m != nonLinear.K1m && nonLinear.FLm != 0.0)
                        {
                            // The minus side stores the absolute value of FLm as the third key
                            // item, so the limit is kept as a magnitude.
                            var lawKey = new Tuple<double, double, double>(
                                1.0 / (1.0 / nonLinear.K1m - 1.0 / stiffness),
                                1.0 / (1.0 / nonLinear.K2m - 1.0 / stiffness),
                                nonLinear.FLm == 0.0 ? 1e+09 : Math.Abs(nonLinear.FLm));

                            if (!bilinears.TryGetValue(lawKey, out group))
                            {
                                group = new List<string>();
                                bilinears[lawKey] = group;
                            }
                            group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2544), restraint.Index));
                        }
                    }

                    // The plus direction is skipped when K1p is zero. A restraint with both K1m
                    // and K1p at zero contributes nothing.
                    if (nonLinear.K1p == 0.0)
                        continue;

                    {
                        // This mirrors the minus-side computation, using K1p, K2p and FLp.
                        double stiffness = nonLinear.K2p != nonLinear.K1p && nonLinear.FLp != 0.0
                            ? 2.0 * Math.Max(nonLinear.K1p, nonLinear.K2p)
                            : nonLinear.K1p;

                        var stiffnessKey = new Tuple<double, double, double, double>(stiffness, friction, nonLinear.Mu, 0.0);
                        List<string> group;
                        if (!stiffnesses.TryGetValue(stiffnessKey, out group))
                        {
                            group = new List<string>();
                            stiffnesses[stiffnessKey] = group;
                        }
                        group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2548), restraint.Index));

                        if (nonLinear.K2p != nonLinear.K1p && nonLinear.FLp != 0.0)
                        {
                            var lawKey = new Tuple<double, double, double>(
                                1.0 / (1.0 / nonLinear.K1p - 1.0 / stiffness),
                                1.0 / (1.0 / nonLinear.K2p - 1.0 / stiffness),
                                nonLinear.FLp == 0.0 ? 1e+09 : nonLinear.FLp);

                            if (!bilinears.TryGetValue(lawKey, out group))
                            {
                                group = new List<string>();
                                bilinears[lawKey] = group;
                            }
                            group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2552), restraint.Index));
                        }
                    }
                }
                #endregion

                #region Soil Nodes
                // Soil springs are handled only inside the nonlinear branch, so a linear case
                // writes no soil laws.
                if (_soilSprings.Count != 0)
                {
                    foreach (var soil in _soilSprings)
                    {
                        // A spring with Kh, Kd and Ff all at -1 is skipped entirely. Any other
                        // spring gets a soil-law entry below, even when all six values stay zero.
                        if (soil.Kh == -1.0 && soil.Kd == -1.0 && soil.Ff == -1.0)
                            continue;

                        double frictionStiffness = 0.0;
                        double frictionForce = 0.0;
                        double horizontalStiffness = 0.0;
                        double horizontalLimit = 0.0;
                        double verticalStiffness = 0.0;
                        double verticalLimit = 0.0;

                        if (soil.Ff > 0.0)
                        {
                            // A zero Gf is replaced by 0.0004. Example: Ff=500 with Gf=0 gives
                            // friction stiffness 500/0.0004 = 1.25e6.
                            frictionStiffness = soil.Ff / (soil.Gf == 0.0 ? 0.0004 : soil.Gf);
                            frictionForce = soil.Ff;
                        }

                        if (soil.Kh > 0.0)
                        {
                            horizontalStiffness = soil.Kh;
                            // The horizontal limit is stiffness times Gh, or 1e+09 when Gh is
                            // zero. Example: Kh=1000, Gh=0.01 gives 10.
                            horizontalLimit = soil.Gh == 0.0 ? 1e+09 : soil.Kh * soil.Gh;
                        }

                        if (soil.Kd > 0.0)
                        {
                            // Equal up and down stiffness and gap put the vertical part into the
                            // soil law. Unequal values leave verticalStiffness at zero and instead
                            // create separate stiffness groups, plus optional hardening laws.
                            if (soil.Ku == soil.Kd && soil.Gu == soil.Gd)
                            {
                                verticalStiffness = soil.Kd;
                                verticalLimit = soil.Gd == 0.0 ? 1e+09 : soil.Kd * soil.Gd;
                            }
                            else
                            {
                                List<string> group;

                                // The down and up stiffnesses are stored doubled, with zero
                                // friction, Mu and gap. They merge with any other stiffness tuple
                                // that has the same four values.
                                var downKey = new Tuple<double, double, double, double>(2.0 * soil.Kd, 0.0, 0.0, 0.0);
                                if (!stiffnesses.TryGetValue(downKey, out group))
                                {
                                    group = new List<string>();
                                    stiffnesses[downKey] = group;
                                }
                                group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2556), soil.Node.Index));

                                var upKey = new Tuple<double, double, double, double>(2.0 * soil.Ku, 0.0, 0.0, 0.0);
                                if (!stiffnesses.TryGetValue(upKey, out group))
                                {
                                    group = new List<string>();
                                    stiffnesses[upKey] = group;
                                }
                                group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2560), soil.Node.Index));

                                if (soil.Gd != 0.0)
                                {
                                    // The hardening tuple is (2Kd, Kd*1e-06, Gd). It is created
                                    // only when Gd is nonzero, so a zero gap leaves that direction
                                    // with a stiffness group but no hardening law.
                                    var downLaw = new Tuple<double, double, double>(2.0 * soil.Kd, soil.Kd * 1e-06, soil.Gd);
                                    if (!soilHardenings.TryGetValue(downLaw, out group))
                                    {
                                        group = new List<string>();
                                        soilHardenings[downLaw] = group;
                                    }
                                    group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2564), soil.Node.Index));
                                }

                                if (soil.Gu != 0.0)
                                {
                                    var upLaw = new Tuple<double, double, double>(2.0 * soil.Ku, soil.Ku * 1e-06, soil.Gu);
                                    if (!soilHardenings.TryGetValue(upLaw, out group))
                                    {
                                        group = new List<string>();
                                        soilHardenings[upLaw] = group;
                                    }
                                    group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2568), soil.Node.Index));
                                }
                            }
                        }

                        // Springs with all six values equal share one soil-law group and so one
                        // output command.
                        var soilKey = new Tuple<double, double, double, double, double, double>(frictionStiffness,
                            frictionForce, horizontalStiffness, horizontalLimit, verticalStiffness, verticalLimit);

                        List<string> nodes;
                        if (!soilLaws.TryGetValue(soilKey, out nodes))
                        {
                            nodes = new List<string>();
                            soilLaws[soilKey] = nodes;
                        }
                        nodes.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(1296), soil.Node.Index));
                    }
                }
                #endregion

                #region Gaps
                // Contacts are scanned only when _contactCount is nonzero. The scan reads every
                // element and keeps only the Contact instances.
                if (_contactCount != 0)
                {
                    foreach (var element in _solvedModel.Elements)
                    {
                        var contact = element as CMP.Core.Contact;
                        if (contact == null)
                            continue;

                        double friction = contact.Mu * 1e+08;
                        Vector3D length = contact.DL;
                        // The gap is half of the distance left after subtracting contact.Gap from
                        // the contact's length. Example: a DL length of 0.1 and a Gap of 0.02 give
                        // 0.04.
                        double gap = (length.Length - contact.Gap) / 2.0;

                        var gapKey = new Tuple<double, double, double, double>(contact.Stiffness, friction, contact.Mu, gap);

                        List<string> group;
                        if (!stiffnesses.TryGetValue(gapKey, out group))
                        {
                            group = new List<string>();
                            stiffnesses[gapKey] = group;
                        }
                        // Contacts use the same name format as plain beams, but they land in the
                        // stiffness map, not in the beam groups.
                        group.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2512), element.Index));
                    }
                }
                #endregion

                #region Output nonlinear data
                // One definition is written per distinct stiffness tuple. The index i names the
                // group, and the assignment loop further down uses the same index.
                for (int i = 0; i < stiffnesses.Count; i++)
                {
                    var stiffness = stiffnesses.ElementAt(i).Key;

                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1232), i), "");

                    command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(2572));

                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2576), stiffness.Item1.ToString());
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2580), stiffness.Item2.ToString());
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2584), stiffness.Item3.ToString());
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2588), stiffness.Item4.ToString());
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2592), stiffness.Item4.ToString());

                    command.Output(output);
                }

                // This fixed command is always written in nonlinear runs. Its name is the same
                // string used below for a bilinear law whose second slope is zero and for the
                // unused slots of the soil laws.
                command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2596),
                    Messages.AccountCandidateMessage.HiddenString(1256), "");

                command.AddField(Messages.AccountCandidateMessage.HiddenString(888),
                    Messages.AccountCandidateMessage.HiddenString(2600));

                command.AddField(Messages.AccountCandidateMessage.HiddenString(880),
                    Messages.AccountCandidateMessage.HiddenString(2604));

                command.Output(output);

                // Limits collect the distinct nonzero slope values from bilinear items 1 and 2 and
                // from soil items 1, 3 and 5. Each value is written once. Laws point to a value by
                // its position in this list, so the list must be complete before the laws are
                // written.
                foreach (var law in bilinears.Keys)
                {
                    if (law.Item1 != 0.0 && !limits.Contains(law.Item1))
                        limits.Add(law.Item1);

                    if (law.Item2 != 0.0 && !limits.Contains(law.Item2))
                        limits.Add(law.Item2);
                }

                foreach (var law in soilLaws.Keys)
                {
                    if (law.Item1 != 0.0 && !limits.Contains(law.Item1))
                        limits.Add(law.Item1);

                    if (law.Item3 != 0.0 && !limits.Contains(law.Item3))
                        limits.Add(law.Item3);

                    if (law.Item5 != 0.0 && !limits.Contains(law.Item5))
                        limits.Add(law.Item5);
                }

                // Each distinct value gets its own command, named from its index. The same index
                // reappears through limits.IndexOf in the law commands.
                for (int i = 0; i < limits.Count; i++)
                {
                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2596),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1252), i), "");

                    command.AddField(Messages.AccountCandidateMessage.HiddenString(888),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(2608), limits[i]));

                    command.AddField(Messages.AccountCandidateMessage.HiddenString(880),
                        Messages.AccountCandidateMessage.HiddenString(2604));

                    command.Output(output);
                }

                // A bilinear law refers to its first slope by limit index. A zero second slope
                // refers to the fixed command written earlier. The force limit is formatted
                // straight into the third field.
                for (int i = 0; i < bilinears.Count; i++)
                {
                    var law = bilinears.ElementAt(i).Key;

                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1236), i), "");

                    command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(2612));

                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2616),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1252), limits.IndexOf(law.Item1)));

                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2620),
                        law.Item2 == 0.0
                            ? Messages.AccountCandidateMessage.HiddenString(1256)
                            : string.Format(Messages.AccountCandidateMessage.HiddenString(1252), limits.IndexOf(law.Item2)));

                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2624),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1484), law.Item3));

                    command.Output(output);
                }

                // Each of the three soil parts is written only when its stiffness is nonzero. A
                // soil law whose tuple is all zeros produces a command with none of the three
                // parts.
                for (int i = 0; i < soilLaws.Count; i++)
                {
                    var law = soilLaws.ElementAt(i).Key;

                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1240), i), "");

                    command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(2612));

                    if (law.Item1 != 0.0)
                    {
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2616),
                            string.Format(Messages.AccountCandidateMessage.HiddenString(1252), limits.IndexOf(law.Item1)));
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2620),
                            Messages.AccountCandidateMessage.HiddenString(1256));
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2624),
                            law.Item2.ToString());
                    }

                    if (law.Item3 != 0.0)
                    {
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2628),
                            string.Format(Messages.AccountCandidateMessage.HiddenString(1252), limits.IndexOf(law.Item3)));
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2632),
                            Messages.AccountCandidateMessage.HiddenString(1256));
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2636),
                            law.Item4.ToString());
                    }

                    if (law.Item5 != 0.0)
                    {
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2640),
                            string.Format(Messages.AccountCandidateMessage.HiddenString(1252), limits.IndexOf(law.Item5)));
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2644),
                            Messages.AccountCandidateMessage.HiddenString(1256));
                        command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2648),
                            law.Item6.ToString());
                    }

                    command.Output(output);
                }

                // Each hardening law writes two commands that share index i. The second refers to
                // the first by the name built from format 1260. Example: Kd=1000, Gd=0.01 give the
                // tuple (2000, 0.001, 0.01), which writes 0.01, then 20, then 20 + 0.001*0.99 =
                // 20.00099.
                for (int i = 0; i < soilHardenings.Count; i++)
                {
                    var law = soilHardenings.ElementAt(i).Key;

                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(872),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1260), i), "");

                    command.AddField(Messages.AccountCandidateMessage.HiddenString(880),
                        Messages.AccountCandidateMessage.HiddenString(2652));

                    command.AddField(Messages.AccountCandidateMessage.HiddenString(888),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(2656), law.Item3,
                        law.Item1 * law.Item3, law.Item1 * law.Item3 + law.Item2 * (1.0 - law.Item3)));

                    command.Output(output);

                    command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2516),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1244), i), "");

                    command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(2660));

                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(36),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1260), i));

                    command.Output(output);
                }

                // These counts are stored only at the end of a nonlinear run, and m_Facade gets
                // the same value as the hardening count. In linear runs they keep the zeros set
                // earlier.
                _stiffnessCount = stiffnesses.Count;
                _bilinearCount = bilinears.Count;
                _soilLawCount = soilLaws.Count;
                _soilHardeningCount = soilHardenings.Count;
                m_Facade = _soilHardeningCount;
                _limitCount = limits.Count;
                #endregion
            }

            #region Assignment of characteristics
            // All groups are collected into this single command, which is written once at the very
            // end.
            command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(2664),
                Messages.AccountCandidateMessage.HiddenString(868), "");

            command.AddField(Messages.AccountCandidateMessage.HiddenString(2436),
                Messages.AccountCandidateMessage.HiddenString(2424));

            command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1636));

            // With no beams, the single set points at the placeholder definition written earlier,
            // under the same fixed name.
            if (beams.Count == 0)
            {
                command.Add_FfieldFieldSet();

                command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                    Messages.AccountCandidateMessage.HiddenString(2524));

                command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2032),
                    Messages.AccountCandidateMessage.HiddenString(1144));
            }
            else
            {
                // Each set lists the group's member names and then the group's indexed name. The
                // index matches the definition loop because both walk the same dictionary.
                for (int i = 0; i < beams.Count; i++)
                {
                    var obj = beams.ElementAt(i);

                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");

                    foreach (var value in obj.Value)
                    {
                        command.Add_FfieldFieldValue(value);
                    }

                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(864), i));
                }
            }

            // Extra sets are appended only in nonlinear runs, and each dictionary's index matches
            // the definition written above. In linear runs the dictionaries are empty, apart from
            // beamDup, which is also empty because cables go to beamDup only when isNonLinear is
            // true.
            if (isNonLinear)
            {
                for (int i = 0; i < beamDup.Count; i++)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1248), i));
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");

                    foreach (var value in beamDup.ElementAt(i).Value)
                    {
                        command.Add_FfieldFieldValue(value);
                    }
                }

                for (int i = 0; i < stiffnesses.Count; i++)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1232), i));
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");

                    foreach (var value in stiffnesses.ElementAt(i).Value)
                    {
                        command.Add_FfieldFieldValue(value);
                    }
                }

                for (int i = 0; i < bilinears.Count; i++)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1236), i));
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");

                    foreach (var value in bilinears.ElementAt(i).Value)
                    {
                        command.Add_FfieldFieldValue(value);
                    }
                }

                for (int i = 0; i < soilLaws.Count; i++)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1240), i));
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");

                    foreach (var value in soilLaws.ElementAt(i).Value)
                    {
                        command.Add_FfieldFieldValue(value);
                    }
                }

                for (int i = 0; i < soilHardenings.Count; i++)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(2668),
                        string.Format(Messages.AccountCandidateMessage.HiddenString(1244), i));
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");

                    foreach (var value in soilHardenings.ElementAt(i).Value)
                    {
                        command.Add_FfieldFieldValue(value);
                    }
                }
            }

            // The assignment is written after every definition, so each name it refers to has
            // already been written to the stream.
            command.Output(output);
            #endregion
        }
        #endregion
    }
}
