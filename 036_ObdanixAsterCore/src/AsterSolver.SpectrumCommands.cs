/*
 * Writes the solver commands for one spectrum load case to `writer`, or records a warning and
 * writes nothing. It first finds the spectrum that matches the case in `_solvedModel.RSpectra`. It
 * then takes one level from that spectrum for each entry of `m_Role`. Two fixed commands and one
 * command per level come next, followed by the main result command named `resultName`. That
 * command has two layouts, chosen by `_commandVersion`: below 17.4 it numbers every direction and
 * level explicitly, otherwise it refers to each level by name. Both layouts end by calling
 * `DefineFactory`, writing a closing command and calling `WriteFileTrailer`, in that order. The
 * method reads the shared `m_Role`, `_commandVersion` and `_solverStudyPath` fields and appends
 * any problems to `Warnings`.
 */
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteSpectrumCase(RSecCase rcase, StreamWriter writer)
        {
            // When `WritePrototype(120)` returns true, the method stops here, before any lookup,
            // warning or output.
            if (AccountCandidateMessage.WritePrototype(120))
                return;

            // The case is stored on a `Printer` instance so that its `MoveToken` method can act as
            // the `Find` predicate below; the case is always read back through `printer.rcase`.
            Printer printer = new Printer();
            printer.rcase = rcase;

            // The result name is a fixed prefix plus the case number. It is reused as the name of
            // the main result command, the first argument to `DefineFactory` and an entry in the
            // closing command.
            string resultName = AccountCandidateMessage.HiddenString(612) + ((LoadCase)printer.rcase).Number.ToString();

            RSpectrum spectrum = _solvedModel.RSpectra.Find(new Predicate<RSpectrum>(printer.MoveToken));
            // `Find` returns null when no spectrum matches. The warning carries the case's event
            // and number, and nothing has been written to `writer` at this point.
            if (spectrum == null)
            {
                Warnings.Add(string.Format(AccountCandidateMessage.HiddenString(2216), printer.rcase.Event, ((LoadCase)printer.rcase).Number));
                return;
            }

            // Levels are collected in `m_Role` order, one per role. Every later loop walks them in
            // this order, so the order fixes the numbering and grouping written below.
            List<RLevel> levels = new List<RLevel>();
            bool failed = false;

            foreach (string role in m_Role)
            {
                // A fresh `Context` is made for each role, so the `RemoveToken` predicate compares
                // against that role alone.
                Context context = new Context();
                context.lv = role;

                RLevel level = spectrum.RLevels.Find(new Predicate<RLevel>(context.RemoveToken));

                // This second lookup runs only for one particular role name, and only when the
                // first search found nothing. It uses a different predicate from the
                // `AdapterAttributeException` type.
                if (level == null && context.lv == AccountCandidateMessage.HiddenString(1808))
                    level = spectrum.RLevels.Find(AdapterAttributeException.k.GetToken);

                if (level == null)
                {
                    // The first role without a level ends the loop. The `failed` flag then makes
                    // the method return before any command is written, so the output holds either
                    // every level or none.
                    failed = true;
                    Warnings.Add(string.Format(AccountCandidateMessage.HiddenString(1832), context.lv, printer.rcase.Event, ((LoadCase)printer.rcase).Number));
                    break;
                }

                levels.Add(level);
            }

            if (failed)
                return;

            // A spectrum with exactly one level is refused with a warning, again before anything
            // is written.
            if (levels.Count == 1)
            {
                Warnings.Add(string.Format(AccountCandidateMessage.HiddenString(2220), ((LoadCase)printer.rcase).Number));
                return;
            }

            // The first command depends on neither the case nor its levels. Every field and value
            // in it comes from fixed strings.
            AsterCommand cmd = new AsterCommand(AccountCandidateMessage.HiddenString(1856), AccountCandidateMessage.HiddenString(2224), "");
            cmd.AddField(AccountCandidateMessage.HiddenString(880), AccountCandidateMessage.HiddenString(1864));
            cmd.AddField(AccountCandidateMessage.HiddenString(1512), AccountCandidateMessage.HiddenString(1868));
            cmd.AddField(AccountCandidateMessage.HiddenString(1872), AccountCandidateMessage.HiddenString(1532));
            cmd.AddField(AccountCandidateMessage.HiddenString(1876), AccountCandidateMessage.HiddenString(1880));
            cmd.Add_Ffield(AccountCandidateMessage.HiddenString(872));
            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(908), AccountCandidateMessage.HiddenString(912));
            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(916), AccountCandidateMessage.HiddenString(912));
            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(888), "");
            cmd.Add_FfieldFieldValue(AccountCandidateMessage.HiddenString(2228));
            cmd.Add_FfieldFieldValue(AccountCandidateMessage.HiddenString(2232));
            cmd.Output(writer);

            // The second command gets one field set per level, built from the level's name through
            // `GetLevelName`.
            cmd = new AsterCommand(AccountCandidateMessage.HiddenString(1888), AccountCandidateMessage.HiddenString(1892), "");
            cmd.AddField(AccountCandidateMessage.HiddenString(1392), AccountCandidateMessage.HiddenString(1396));
            cmd.AddField(AccountCandidateMessage.HiddenString(1036), AccountCandidateMessage.HiddenString(868));
            cmd.AddField(AccountCandidateMessage.HiddenString(1040), AccountCandidateMessage.HiddenString(860));
            cmd.Add_Ffield(AccountCandidateMessage.HiddenString(1948));

            foreach (RLevel cur in levels)
            {
                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1916) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1908), AccountCandidateMessage.HiddenString(1912));
            }

            cmd.Output(writer);

            // The third command is fixed as well and does not depend on the levels.
            cmd = new AsterCommand(AccountCandidateMessage.HiddenString(1204), AccountCandidateMessage.HiddenString(1892), "");
            cmd.AddField(AccountCandidateMessage.HiddenString(1208), AccountCandidateMessage.HiddenString(1892));
            cmd.AddField(AccountCandidateMessage.HiddenString(1212), AccountCandidateMessage.HiddenString(1892));
            cmd.AddField(AccountCandidateMessage.HiddenString(1216), AccountCandidateMessage.HiddenString(1220));
            cmd.AddField(AccountCandidateMessage.HiddenString(1224), AccountCandidateMessage.HiddenString(1228));
            cmd.Output(writer);

            // This is the main result command. Its name is `resultName`, and its remaining content
            // depends on the version branch below.
            cmd = new AsterCommand(AccountCandidateMessage.HiddenString(1952), resultName, "");
            cmd.AddField(AccountCandidateMessage.HiddenString(1768), AccountCandidateMessage.HiddenString(1532));
            cmd.AddField(AccountCandidateMessage.HiddenString(1672), AccountCandidateMessage.HiddenString(684));

            // Below 17.4 each level and direction becomes a numbered entry, and entries are
            // grouped by index. Otherwise levels are grouped by name, and the combination settings
            // come from the case's `SpatialCombination` and `SecondaryCombination`.
            if (_commandVersion < 17.4)
            {
                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(1044));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    // Inside this loop `levels` holds at least two entries, because a single level
                    // returned earlier and an empty list never enters the loop. So this field is
                    // always written here.
                    if (levels.Count > 1)
                        cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1916) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1984), AccountCandidateMessage.HiddenString(1144));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1988), AccountCandidateMessage.HiddenString(2236));
                }

                cmd.AddField(AccountCandidateMessage.HiddenString(2020), AccountCandidateMessage.HiddenString(2044));
                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2048));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1916) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                }

                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2120));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2132), AccountCandidateMessage.HiddenString(2140));
                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2112));

                // `index` numbers the entries direction by direction. With two levels, X gives 1
                // and 2, Y gives 3 and 4, and Z gives 5 and 6. The grouping pass below depends on
                // this exact order.
                int index = 0;

                for (int direction = 0; direction < 3; direction++)
                {
                    string component;
                    // The direction picks both the component key written at the end of the entry
                    // and which of `DX`, `DY` or `DZ` supplies its value.
                    switch (direction)
                    {
                        case 0:
                            component = AccountCandidateMessage.HiddenString(12);
                            break;
                        case 1:
                            component = AccountCandidateMessage.HiddenString(MedNameSize);
                            break;
                        default:
                            component = AccountCandidateMessage.HiddenString(20);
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
                        // The entry label is formatted from the same running `index` that is
                        // written as the entry's number on the next line.
                        cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1320), string.Format(AccountCandidateMessage.HiddenString(2240), index));
                        cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2244), index.ToString());
                        cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1948), AccountCandidateMessage.HiddenString(1892));
                        cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1916) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                        cmd.Add_FfieldField(component, value.ToString());
                    }
                }

                // `residual` is one past the last directional entry, so it equals three times the
                // level count plus one. Two levels give 7. That one extra entry uses the first
                // level's name and a fixed component value.
                int residual = index + 1;

                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1320), AccountCandidateMessage.HiddenString(2248));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2244), residual.ToString());
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1948), AccountCandidateMessage.HiddenString(1892));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1916) + GetLevelName(levels.First()) + AccountCandidateMessage.HiddenString(1324));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(12), AccountCandidateMessage.HiddenString(1532));

                // A `SecondaryCombination` of zero adds a warning, but the command is still
                // written in full.
                if (printer.rcase.SecondaryCombination == 0)
                    Warnings.Add(string.Format(AccountCandidateMessage.HiddenString(2252), ((LoadCase)printer.rcase).Number));

                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2256));

                // These are the distinct phases in order of first appearance. `hard` counts every
                // group set written below, and the count feeds `DefineFactory`.
                List<int> m_IndexSet = levels.Select(lev => lev.Phase).Distinct().ToList();
                int hard = 0;

                foreach (int phase in m_IndexSet)
                {
                    // `index` restarts at zero here, and the direction and level loops repeat the
                    // first pass exactly. Each level therefore gets back the same number it was
                    // given above.
                    index = 0;

                    for (int direction = 0; direction < 3; direction++)
                    {
                        int members = 0;

                        // A nonzero phase opens one set per direction, and that set collects the
                        // indices of all levels with that phase. Phase zero instead writes a
                        // separate set for each matching level, pairing its index with `residual`.
                        if (phase != 0)
                        {
                            hard++;
                            cmd.Add_FfieldFieldSet();
                            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2260), "");
                        }

                        foreach (RLevel cur in levels)
                        {
                            index++;

                            // Non-matching levels still advance `index` before being skipped,
                            // which keeps the numbering aligned with the first pass.
                            if (cur.Phase != phase)
                                continue;

                            if (phase != 0)
                            {
                                cmd.Add_FfieldFieldValue(index.ToString());
                                members++;
                            }
                            else
                            {
                                hard++;
                                cmd.Add_FfieldFieldSet();
                                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2260), string.Format(AccountCandidateMessage.HiddenString(2264), index, residual));
                                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2268), AccountCandidateMessage.HiddenString(2040));
                            }
                        }

                        if (phase != 0)
                        {
                            // When a nonzero phase has only one level, `residual` is added so that
                            // the set holds two values.
                            if (members == 1)
                                cmd.Add_FfieldFieldValue(residual.ToString());
                            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2268), AccountCandidateMessage.HiddenString(2040));
                        }
                    }
                }

                cmd.AddField(AccountCandidateMessage.HiddenString(1352), AccountCandidateMessage.HiddenString(2272));
                cmd.Output(writer);

                // The count passed is 200 plus `hard`. Two phase-zero levels give 3 × 2 = 6 sets,
                // so 206. Two levels sharing one nonzero phase give one set per direction, so 203.
                DefineFactory(resultName, 200 + hard, writer);
            }
            else
            {
                // This layout names each level instead of numbering entries, and it writes no
                // residual entry.
                cmd.AddField(AccountCandidateMessage.HiddenString(2052), AccountCandidateMessage.HiddenString(2084));
                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2088));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1916) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                    // Each level's set pairs its own name with a second name built from another
                    // fixed prefix. The following loops refer back to those second names.
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1928) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                }

                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2060));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    string sect = GetLevelName(cur);
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2064), AccountCandidateMessage.HiddenString(2276));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1988), AccountCandidateMessage.HiddenString(2224));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1924), AccountCandidateMessage.HiddenString(1928) + sect + AccountCandidateMessage.HiddenString(1324));
                }

                List<int> m_IndexSet = levels.Select(lev => lev.Phase).Distinct().ToList();

                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2092));

                // Each phase-zero level gets its own entry.
                foreach (RLevel cur in levels.Where(lev => lev.Phase == 0))
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(2104) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2100), AccountCandidateMessage.HiddenString(1928) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                }

                // Each nonzero phase gets a single entry, labelled with the phase number, that
                // lists the names of all levels with that phase in `levels` order.
                foreach (int phase in m_IndexSet.Where(item => item != 0))
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(852), string.Format(AccountCandidateMessage.HiddenString(2108), phase));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2100), "");

                    foreach (RLevel cur in levels)
                    {
                        if (cur.Phase != phase)
                            continue;

                        cmd.Add_FfieldFieldValue(AccountCandidateMessage.HiddenString(1928) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                    }
                }

                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2112));

                foreach (RLevel cur in levels)
                {
                    cmd.Add_FfieldFieldSet();
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1924), AccountCandidateMessage.HiddenString(1928) + GetLevelName(cur) + AccountCandidateMessage.HiddenString(1324));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1948), AccountCandidateMessage.HiddenString(1892));
                    // The `DX`, `DY` and `DZ` values are written through a format string here. The
                    // old-version branch uses plain `ToString` instead.
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(12), string.Format(AccountCandidateMessage.HiddenString(1484), cur.DX));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(MedNameSize), string.Format(AccountCandidateMessage.HiddenString(1484), cur.DY));
                    cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(20), string.Format(AccountCandidateMessage.HiddenString(1484), cur.DZ));
                }

                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(2120));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2132), AccountCandidateMessage.HiddenString(2140));
                // A `SpatialCombination` of 2 selects one option and 0 selects another. Every
                // other value falls through to the third.
                cmd.AddField(AccountCandidateMessage.HiddenString(2176),
                    printer.rcase.SpatialCombination == (SpatialCombination)2 ? AccountCandidateMessage.HiddenString(1780) :
                    printer.rcase.SpatialCombination == 0 ? AccountCandidateMessage.HiddenString(2200) :
                    AccountCandidateMessage.HiddenString(2180));
                cmd.AddField(AccountCandidateMessage.HiddenString(2280), AccountCandidateMessage.HiddenString(2040));
                cmd.AddField(AccountCandidateMessage.HiddenString(2208), AccountCandidateMessage.HiddenString(2040));
                // Only a `SecondaryCombination` of 1 selects the first option. Every other value,
                // zero included, selects the second.
                cmd.AddField(AccountCandidateMessage.HiddenString(2204),
                    printer.rcase.SecondaryCombination == (SecondaryCombination)1 ? AccountCandidateMessage.HiddenString(2180) :
                    AccountCandidateMessage.HiddenString(2200));
                cmd.Add_Ffield(AccountCandidateMessage.HiddenString(1628));
                cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2132), AccountCandidateMessage.HiddenString(2212));
                cmd.AddField(AccountCandidateMessage.HiddenString(1352), AccountCandidateMessage.HiddenString(2272));
                cmd.Output(writer);

                // This branch always passes 0 to `DefineFactory`, whereas the other branch passes
                // a count based on its groups.
                DefineFactory(resultName, 0, writer);
            }

            // Both branches reach this closing command. It lists the result name and two fixed
            // names as separate sets.
            cmd = new AsterCommand(AccountCandidateMessage.HiddenString(844), "", "");
            cmd.Add_Ffield(AccountCandidateMessage.HiddenString(848));
            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(852), resultName);
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(2224));
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1892));
            cmd.Output(writer);

            // The trailer path joins `_solverStudyPath`, a fixed piece and the case number. This
            // is the last thing written for the case.
            WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(1264) + ((LoadCase)printer.rcase).Number.ToString(), writer);
        }
        #endregion
    }
}
