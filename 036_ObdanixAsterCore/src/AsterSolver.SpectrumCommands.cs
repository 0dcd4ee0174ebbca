using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;

using Obdanix.Aster.Core;
using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region Proc

        /// <summary>
        /// Kept out of inlining so this method always runs as its own call frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteSpectrumCase(RSecCase rcase, StreamWriter writer)
        {
            // Early exit before any lookup; when it returns, nothing is written for this case and
            // no warning is added.
            if (AccountCandidateMessage.WritePrototype(120))
                return;

            Printer printer = new Printer();
            printer.rcase = rcase;

            // The set name ends with the load case number, so each case gets its own result name
            // and later cases cannot overwrite earlier ones.
            string resultName = AccountCandidateMessage.CancelPrototype(612) + ((LoadCase)printer.rcase).Number.ToString();

            // The spectrum is matched through the predicate on the printer that carries this case.
            // If none matches, a warning is added and no command block is written.
            RSpectrum spectrum = _solvedModel.RSpectra.Find(new Predicate<RSpectrum>(printer.MoveToken));
            if (spectrum == null)
            {
                Warnings.Add(string.Format(AccountCandidateMessage.CancelPrototype(2216), printer.rcase.Event, ((LoadCase)printer.rcase).Number));
                return;
            }

            List<RLevel> levels = new List<RLevel>();
            bool failed = false;

            // Every role has to resolve to a level. The first one that fails stops the loop, and
            // the whole case is dropped, so a partial level list is never written.
            foreach (string role in m_Role)
            {
                Context context = new Context();
                context.lv = role;

                RLevel level = spectrum.RLevels.Find(new Predicate<RLevel>(context.RemoveToken));

                // The fallback lookup applies to one role only. Every other role fails on its
                // first miss.
                if (level == null && context.lv == AccountCandidateMessage.CancelPrototype(1808))
                    level = spectrum.RLevels.Find(AdapterAttributeException.k.GetToken);

                if (level == null)
                {
                    failed = true;
                    Warnings.Add(string.Format(AccountCandidateMessage.CancelPrototype(1832), context.lv, printer.rcase.Event, ((LoadCase)printer.rcase).Number));
                    break;
                }

                levels.Add(level);
            }

            if (failed)
                return;

            // A single resolved level is reported as a warning and nothing is emitted. Past this
            // point the list always holds two or more levels.
            if (levels.Count == 1)
            {
                Warnings.Add(string.Format(AccountCandidateMessage.CancelPrototype(2220), ((LoadCase)printer.rcase).Number));
                return;
            }

            AsterCommand cmd = new AsterCommand(AccountCandidateMessage.CancelPrototype(1856), AccountCandidateMessage.CancelPrototype(2224), "");
            cmd.AddField(AccountCandidateMessage.CancelPrototype(880), AccountCandidateMessage.CancelPrototype(1864));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1512), AccountCandidateMessage.CancelPrototype(1868));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1872), AccountCandidateMessage.CancelPrototype(1532));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1876), AccountCandidateMessage.CancelPrototype(1880));
            cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(872));
            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(908), AccountCandidateMessage.CancelPrototype(912));
            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(916), AccountCandidateMessage.CancelPrototype(912));
            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(888), "");
            cmd.Add_FfieldFieldValue(AccountCandidateMessage.CancelPrototype(2228));
            cmd.Add_FfieldFieldValue(AccountCandidateMessage.CancelPrototype(2232));
            cmd.Output(writer);

            // One entry per level, in list order. The solver-version branches below walk the list
            // in the same order.
            cmd = new AsterCommand(AccountCandidateMessage.CancelPrototype(1888), AccountCandidateMessage.CancelPrototype(1892), "");
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1392), AccountCandidateMessage.CancelPrototype(1396));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1036), AccountCandidateMessage.CancelPrototype(868));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1040), AccountCandidateMessage.CancelPrototype(860));
            cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(1948));

            foreach (RLevel cur in levels)
            {
                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1276), AccountCandidateMessage.CancelPrototype(1916) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1908), AccountCandidateMessage.CancelPrototype(1912));
            }

            cmd.Output(writer);

            cmd = new AsterCommand(AccountCandidateMessage.CancelPrototype(1204), AccountCandidateMessage.CancelPrototype(1892), "");
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1208), AccountCandidateMessage.CancelPrototype(1892));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1212), AccountCandidateMessage.CancelPrototype(1892));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1216), AccountCandidateMessage.CancelPrototype(1220));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1224), AccountCandidateMessage.CancelPrototype(1228));
            cmd.Output(writer);

            cmd = new AsterCommand(AccountCandidateMessage.CancelPrototype(1952), resultName, "");
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1768), AccountCandidateMessage.CancelPrototype(1532));
            cmd.AddField(AccountCandidateMessage.CancelPrototype(1672), AccountCandidateMessage.CancelPrototype(684));

            // Solvers older than 17.4 need the per-direction support motions and combination
            // groups spelled out by hand. Newer versions take the grouped form written in the else
            // branch.
            if (_commandVersion < 17.4)
            {
                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(1044));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    if (levels.Count > 1)
                        cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1276), AccountCandidateMessage.CancelPrototype(1916) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1984), AccountCandidateMessage.CancelPrototype(1144));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1988), AccountCandidateMessage.CancelPrototype(2236));
                }

                cmd.AddField(AccountCandidateMessage.CancelPrototype(2020), AccountCandidateMessage.CancelPrototype(2044));
                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2048));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1276), AccountCandidateMessage.CancelPrototype(1916) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                }

                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2120));
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2132), AccountCandidateMessage.CancelPrototype(2140));
                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2112));

                // The index runs across all three directions without resetting, so each
                // (direction, level) pair gets a unique number. With 2 levels, X uses 1–2, Y uses
                // 3–4 and Z uses 5–6.
                int index = 0;

                for (int direction = 0; direction < 3; direction++)
                {
                    string component;
                    switch (direction)
                    {
                        case 0:
                            component = AccountCandidateMessage.CancelPrototype(12);
                            break;
                        case 1:
                            component = AccountCandidateMessage.CancelPrototype(MedNameSize);
                            break;
                        default:
                            component = AccountCandidateMessage.CancelPrototype(20);
                            break;
                    }

                    foreach (RLevel cur in levels)
                    {
                        index++;

                        double value;
                        if (direction == 0)
                            value = cur.DX;
                        else if (direction == 1)
                            value = cur.DY;
                        else
                            value = cur.DZ;

                        cmd.Add_FfieldFieldSet();
                        cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1320), string.Format(AccountCandidateMessage.CancelPrototype(2240), index));
                        cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2244), index.ToString());
                        cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1948), AccountCandidateMessage.CancelPrototype(1892));
                        cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1276), AccountCandidateMessage.CancelPrototype(1916) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                        cmd.Add_FfieldField(component, value.ToString());
                    }
                }

                // The residual entry takes the next free number after all the direction entries.
                // With 2 levels that is 7.
                int residual = index + 1;

                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1320), AccountCandidateMessage.CancelPrototype(2248));
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2244), residual.ToString());
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1948), AccountCandidateMessage.CancelPrototype(1892));
                // The residual entry is tied to the first level only.
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1276), AccountCandidateMessage.CancelPrototype(1916) + GetLevelName(levels.First()) + AccountCandidateMessage.CancelPrototype(1324));
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(12), AccountCandidateMessage.CancelPrototype(1532));

                if (printer.rcase.SecondaryCombination == 0)
                    Warnings.Add(string.Format(AccountCandidateMessage.CancelPrototype(2252), ((LoadCase)printer.rcase).Number));

                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2256));

                // The distinct phases keep their first-seen order. A phase of 0 means each level
                // is combined on its own; any other phase gathers its levels into one group.
                List<int> m_IndexSet = levels.Select(lev => lev.Phase).Distinct().ToList();
                int hard = 0;

                foreach (int phase in m_IndexSet)
                {
                    // The index restarts for each phase and walks the same direction and level
                    // order as the numbering loop above. That keeps the numbers here equal to the
                    // ones already assigned to each entry.
                    index = 0;

                    for (int direction = 0; direction < 3; direction++)
                    {
                        int members = 0;

                        // A nonzero phase opens one group per direction, and its members are
                        // appended as values below.
                        if (phase != 0)
                        {
                            hard++;
                            cmd.Add_FfieldFieldSet();
                            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2260), "");
                        }

                        foreach (RLevel cur in levels)
                        {
                            index++;

                            // The index still counts skipped levels, so the numbers stay aligned
                            // with the numbering loop.
                            if (cur.Phase != phase)
                                continue;

                            if (phase != 0)
                            {
                                cmd.Add_FfieldFieldValue(index.ToString());
                                members++;
                            }
                            else
                            {
                                // A level with phase 0 gets its own group per direction, paired
                                // with the residual entry.
                                hard++;
                                cmd.Add_FfieldFieldSet();
                                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2260), string.Format(AccountCandidateMessage.CancelPrototype(2264), index, residual));
                                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2268), AccountCandidateMessage.CancelPrototype(2040));
                            }
                        }

                        if (phase != 0)
                        {
                            // A group holding only one level has the residual added, so no group
                            // is left with a single entry.
                            if (members == 1)
                                cmd.Add_FfieldFieldValue(residual.ToString());
                            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2268), AccountCandidateMessage.CancelPrototype(2040));
                        }
                    }
                }

                cmd.AddField(AccountCandidateMessage.CancelPrototype(1352), AccountCandidateMessage.CancelPrototype(2272));
                cmd.Output(writer);

                // The count passed on is 200 plus the number of groups written. For example, with
                // 3 levels and phases 0, 1, 1: phase 0 gives 3 groups (one per direction), phase 1
                // gives 3, so 206 is passed.
                DefineFactory(resultName, 200 + hard, writer);
            }
            else
            {
                // The newer format names each level's excitation and lets the solver build the
                // directions itself.
                cmd.AddField(AccountCandidateMessage.CancelPrototype(2052), AccountCandidateMessage.CancelPrototype(2084));
                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2088));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1276), AccountCandidateMessage.CancelPrototype(1916) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(852), AccountCandidateMessage.CancelPrototype(1928) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                }

                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2060));

                // Each level gets its own named motion, built from the same section name as above,
                // so the later references line up.
                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    string sect = GetLevelName(cur);
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2064), AccountCandidateMessage.CancelPrototype(2276));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1988), AccountCandidateMessage.CancelPrototype(2224));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1924), AccountCandidateMessage.CancelPrototype(1928) + sect + AccountCandidateMessage.CancelPrototype(1324));
                }

                // Phases are taken in first-seen order, as in the older branch.
                List<int> m_IndexSet = levels.Select(lev => lev.Phase).Distinct().ToList();

                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2092));

                // Levels with phase 0 each form a group of their own.
                foreach (RLevel cur in levels.Where(lev => lev.Phase == 0))
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(852), AccountCandidateMessage.CancelPrototype(2104) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2100), AccountCandidateMessage.CancelPrototype(1928) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                }

                // Each nonzero phase forms one group, whose values list the motions of all its
                // levels in list order.
                foreach (int phase in m_IndexSet.Where(item => item != 0))
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(852), string.Format(AccountCandidateMessage.CancelPrototype(2108), phase));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2100), "");

                    foreach (RLevel cur in levels)
                    {
                        if (cur.Phase != phase)
                            continue;

                        cmd.Add_FfieldFieldValue(AccountCandidateMessage.CancelPrototype(1928) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                    }
                }

                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2112));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1924), AccountCandidateMessage.CancelPrototype(1928) + GetLevelName(cur) + AccountCandidateMessage.CancelPrototype(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(1948), AccountCandidateMessage.CancelPrototype(1892));
                    // The DX, DY and DZ values go into the three components through the same
                    // format string, so all three use the same precision.
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(12), string.Format(AccountCandidateMessage.CancelPrototype(1484), cur.DX));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(MedNameSize), string.Format(AccountCandidateMessage.CancelPrototype(1484), cur.DY));
                    cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(20), string.Format(AccountCandidateMessage.CancelPrototype(1484), cur.DZ));
                }

                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(2120));
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2132), AccountCandidateMessage.CancelPrototype(2140));
                // Spatial combination value 2 and value 0 each map to their own keyword. Any other
                // value falls through to the last keyword.
                cmd.AddField(AccountCandidateMessage.CancelPrototype(2176),
                    printer.rcase.SpatialCombination == (SpatialCombination)2 ? AccountCandidateMessage.CancelPrototype(1780) :
                    printer.rcase.SpatialCombination == 0 ? AccountCandidateMessage.CancelPrototype(2200) :
                    AccountCandidateMessage.CancelPrototype(2180));
                cmd.AddField(AccountCandidateMessage.CancelPrototype(2280), AccountCandidateMessage.CancelPrototype(2040));
                cmd.AddField(AccountCandidateMessage.CancelPrototype(2208), AccountCandidateMessage.CancelPrototype(2040));
                // Only secondary combination value 1 selects the first keyword; every other value
                // uses the second.
                cmd.AddField(AccountCandidateMessage.CancelPrototype(2204),
                    printer.rcase.SecondaryCombination == (SecondaryCombination)1 ? AccountCandidateMessage.CancelPrototype(2180) :
                    AccountCandidateMessage.CancelPrototype(2200));
                cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(1628));
                cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(2132), AccountCandidateMessage.CancelPrototype(2212));
                cmd.AddField(AccountCandidateMessage.CancelPrototype(1352), AccountCandidateMessage.CancelPrototype(2272));
                cmd.Output(writer);

                // The newer format passes 0 where the older one passes its 200-plus group count.
                DefineFactory(resultName, 0, writer);
            }

            // Written after either branch. It lists the case result set together with the two
            // shared names built earlier, so those names have to exist by this point.
            cmd = new AsterCommand(AccountCandidateMessage.CancelPrototype(844), "", "");
            cmd.Add_Ffield(AccountCandidateMessage.CancelPrototype(848));
            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(852), resultName);
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(852), AccountCandidateMessage.CancelPrototype(2224));
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(AccountCandidateMessage.CancelPrototype(852), AccountCandidateMessage.CancelPrototype(1892));
            cmd.Output(writer);

            // The run name joins the record prefix and the load case number, matching the per-case
            // set name.
            WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.CancelPrototype(1264) + ((LoadCase)printer.rcase).Number.ToString(), writer);
        }
        #endregion
    }
}
