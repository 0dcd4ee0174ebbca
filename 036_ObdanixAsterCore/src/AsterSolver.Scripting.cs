/*
 * Writes the command-stream section for one time-history load case. It first finds the case's time
 * histories, either from a named event in the solved model or from a file, and writes their
 * samples to a numbered data file in the working directory. It then emits a fixed sequence of
 * AsterCommand blocks to the stream; later blocks refer to earlier ones by generated names and
 * indices. The shared counter _timeHistoryFileCount ties the data file name to the unit number in
 * the function commands, and goes up once for each case that reaches the data file. Problems skip
 * the case, or a single load, and add a message to Warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Appends one load case to stream. freq is used only to cap a derived time step. Every
        /// early return happens before anything is written, so a skipped case leaves the stream and
        /// the file counter untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteTimeHistoryCase(THFCase item, double freq, StreamWriter stream)
        {
            // If this check fails, the method returns before adding any warning or output.
            if (!AccountCandidateMessage.WritePrototype(112))
            {
                return;
            }

            // The case is wrapped so that product.PublishToken can serve as the lookup passed to
            // THFEvents.Find below.
            var product = new Product { thfcase = item };
            // convert is a fixed prefix followed by the case number. It becomes the name of the
            // last named commands, is listed in the closing command and is passed to
            // DefineFactory, so two cases with the same number would produce the same name.
            var convert = AccountCandidateMessage.HiddenString(612) + ((LoadCase)product.thfcase).Number;

            // The time histories come either from the named event or from the file path in
            // _timeHistoryFile. With neither, the case is skipped with a warning and nothing is written
            // to the stream.
            if (string.IsNullOrEmpty(product.thfcase.Event) && _timeHistoryFile == "")
            {
                Warnings.Add(String.Format(AccountCandidateMessage.HiddenString(1452), ((LoadCase)product.thfcase).Number));
                return;
            }

            THFEvent th_event;
            if (!string.IsNullOrEmpty(product.thfcase.Event))
            {
                // A null from Find means no event matched the case; the warning quotes the event
                // name.
                th_event = _solvedModel.THFEvents.Find(product.PublishToken);
                if (th_event == null)
                {
                    Warnings.Add(AccountCandidateMessage.HiddenString(1460) + product.thfcase.Event + AccountCandidateMessage.HiddenString(1464));
                    return;
                }
            }
            else
            {
                th_event = new THFEvent();
                // With no event name, the histories are read from the file at _timeHistoryFile. A failed
                // read skips the case the same way.
                if (!th_event.ReadThfFile(_timeHistoryFile, _solvedModel))
                {
                    Warnings.Add(String.Format(AccountCandidateMessage.HiddenString(1456), ((LoadCase)product.thfcase).Number));
                    return;
                }
            }

            // The data file name includes _timeHistoryFileCount, so each case that gets this far writes its own
            // file. Passing false opens the file for overwrite, not append.
            var ascenStr = new StreamWriter(String.Format(AccountCandidateMessage.HiddenString(1468), _workingDirectory, _timeHistoryFileCount), false, System.Text.Encoding.GetEncoding(AccountCandidateMessage.HiddenString(728)));
            // Column 0 of TimeHistories holds the time and columns 1..NbFunctions hold the
            // function values. Each row therefore has NbFunctions + 1 values, and each value, the
            // last included, is followed by the same separator.
            for (int i = 0; i < th_event.NbTimeSteps; i++)
            {
                string temp = "";
                for (int j = 0; j < th_event.NbFunctions + 1; j++)
                {
                    temp = temp + th_event.TimeHistories[i, j] + AccountCandidateMessage.HiddenString(1472);
                }
                ascenStr.WriteLine(temp);
            }
            // The file is closed before any command that refers to it is written.
            ascenStr.Close();

            AsterCommand command;
            // Each function gets one command named with format 1260 and its 0-based index j. The
            // load-to-function references further down use the same format with ForceFunction - 1
            // or MomentFunction - 1, so a 1-based function number 3 resolves to the command built
            // here for j = 2.
            for (int j = 0; j < th_event.NbFunctions; j++)
            {
                command = new AsterCommand(AccountCandidateMessage.HiddenString(1476), String.Format(AccountCandidateMessage.HiddenString(1260), j), "");
                // The unit number 90 + _timeHistoryFileCount pairs each function with the data file written just
                // above for this case.
                command.AddField(AccountCandidateMessage.HiddenString(1480), String.Format(AccountCandidateMessage.HiddenString(1484), 90 + _timeHistoryFileCount));
                command.AddField(AccountCandidateMessage.HiddenString(1488), AccountCandidateMessage.HiddenString(1492));
                command.AddField(AccountCandidateMessage.HiddenString(1496), AccountCandidateMessage.HiddenString(1500));
                // j + 2 matches the 1-based position of function j's values in each data row,
                // where position 1 holds the time.
                command.AddField(AccountCandidateMessage.HiddenString(1504), String.Format(AccountCandidateMessage.HiddenString(1508), j + 2));
                command.AddField(AccountCandidateMessage.HiddenString(880), AccountCandidateMessage.HiddenString(884));
                command.Output(stream);
            }
            // The increment comes after both the data file and the unit numbers are written, so
            // they share one value. For example, the first case uses counter 0 and unit 90, and
            // the next case uses 1 and 91.
            _timeHistoryFileCount++;

            // The time in the last row is the end time, used in the explicit-scheme command and
            // the time-stepping field below.
            double lastTime = th_event.TimeHistories[th_event.NbTimeSteps - 1, 0];
            double time = product.thfcase.TimeStep;
            // A TimeStep of 0 means the step is derived from the data. It takes the smallest gap
            // between consecutive times, clamps it to [0.001, 0.1], and then caps it at one eighth
            // of the period 1/freq. For times 0, 0.002, 0.005 and freq 100, the gap 0.002 survives
            // the clamp and the cap gives 0.00125. With a single time step the loop never runs and
            // the result is 0.1.
            if (time == 0)
            {
                time = double.MaxValue;
                double prevTime = th_event.TimeHistories[0, 0];
                for (int k = 1; k < th_event.NbTimeSteps; k++)
                {
                    double newTime = th_event.TimeHistories[k, 0];
                    time = Math.Min(time, newTime - prevTime);
                    prevTime = newTime;
                }
                time = Math.Max(time, 0.001);
                time = Math.Min(time, 0.1);
                // This cap comes after the clamp, so a high freq can push the step below 0.001;
                // freq 200 gives 0.000625. A freq of 0 skips the cap.
                if (freq != 0)
                {
                    time = Math.Min(time, 1 / freq / 8);
                }
            }

            // Only the explicit scheme emits this command, named with string 1528. The name is
            // referenced again in the solve command's archive block and in the closing list.
            if (product.thfcase.ExplicitScheme)
            {
                command = new AsterCommand(AccountCandidateMessage.HiddenString(940), AccountCandidateMessage.HiddenString(1528), "");
                double AccelTime = time;
                // A positive ArchiveRate scales the step before the 1.2 factor. For example, time
                // 0.001 and rate 10 give 0.01, which is written as 0.012.
                if (product.thfcase.ArchiveRate > 0)
                {
                    AccelTime *= product.thfcase.ArchiveRate;
                }
                command.AddField(AccountCandidateMessage.HiddenString(948), AccountCandidateMessage.HiddenString(1532));
                command.Add_Ffield(AccountCandidateMessage.HiddenString(956));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(960), lastTime.ToString());
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1536), (AccelTime * 1.2).ToString());
                command.Output(stream);
            }

            // count gives each emitted load command its own index. A node with both a force and a
            // moment function uses two consecutive indices.
            int count = 0;
            foreach (KeyValuePair<Node, DynamicNodeLoad> pair in th_event.NodeLoads)
            {
                DynamicNodeLoad load = pair.Value;
                // A function number of 0 or less means this node has no force history and is
                // passed over without a warning. A number above NbFunctions is skipped with a
                // warning.
                if (load.ForceFunction > 0)
                {
                    if (load.ForceFunction <= th_event.NbFunctions)
                    {
                        command = new AsterCommand(AccountCandidateMessage.HiddenString(1268), String.Format(AccountCandidateMessage.HiddenString(1544), count), "");
                        command.AddField(AccountCandidateMessage.HiddenString(1028), AccountCandidateMessage.HiddenString(1032));
                        command.Add_Ffield(AccountCandidateMessage.HiddenString(1292));
                        command.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), String.Format(AccountCandidateMessage.HiddenString(1296), pair.Key.Index));
                        // All three force components go into one formatted field, with an empty
                        // field name.
                        command.Add_FfieldField("", String.Format(AccountCandidateMessage.HiddenString(1548), load.Force.X, load.Force.Y, load.Force.Z));
                        command.Output(stream);
                        count++;
                    }
                    else
                    {
                        Warnings.Add(String.Format(AccountCandidateMessage.HiddenString(1540), load.ForceFunction, pair.Key.Name, product.thfcase.Event));
                    }
                }
                if (load.MomentFunction > 0)
                {
                    if (load.MomentFunction <= th_event.NbFunctions)
                    {
                        command = new AsterCommand(AccountCandidateMessage.HiddenString(1268), String.Format(AccountCandidateMessage.HiddenString(1544), count), "");
                        command.AddField(AccountCandidateMessage.HiddenString(1028), AccountCandidateMessage.HiddenString(1032));
                        command.Add_Ffield(AccountCandidateMessage.HiddenString(1292));
                        command.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), String.Format(AccountCandidateMessage.HiddenString(1296), pair.Key.Index));
                        command.Add_FfieldField("", String.Format(AccountCandidateMessage.HiddenString(1556), load.Moment.X, load.Moment.Y, load.Moment.Z));
                        command.Output(stream);
                        count++;
                    }
                    else
                    {
                        Warnings.Add(String.Format(AccountCandidateMessage.HiddenString(1552), load.MomentFunction, pair.Key.Name, product.thfcase.Event));
                    }
                }
            }

            // This command gets one field set for each load command written above, referring to
            // load i by the same format 1544 used to name it. When count is 0 it carries only its
            // fixed fields.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(1332), "", "");
            command.AddField(AccountCandidateMessage.HiddenString(1028), AccountCandidateMessage.HiddenString(1032));
            command.AddField(AccountCandidateMessage.HiddenString(1036), AccountCandidateMessage.HiddenString(868));
            command.AddField(AccountCandidateMessage.HiddenString(1040), AccountCandidateMessage.HiddenString(860));
            command.AddField(AccountCandidateMessage.HiddenString(1048), AccountCandidateMessage.HiddenString(856));
            command.AddField(AccountCandidateMessage.HiddenString(1336), AccountCandidateMessage.HiddenString(1560));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1344));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1160), AccountCandidateMessage.HiddenString(1564));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1352), AccountCandidateMessage.HiddenString(1356));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1568));
            for (int i = 0; i < count; i++)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1572), String.Format(AccountCandidateMessage.HiddenString(1576), i));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1352), AccountCandidateMessage.HiddenString(1580));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1048), String.Format(AccountCandidateMessage.HiddenString(1544), i));
            }
            command.Output(stream);

            // The command named with string 1588 is referred to by each per-load command below and
            // listed in the closing command.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(1584), AccountCandidateMessage.HiddenString(1588), "");
            command.AddField(AccountCandidateMessage.HiddenString(1208), AccountCandidateMessage.HiddenString(1588));
            command.AddField(AccountCandidateMessage.HiddenString(1344), AccountCandidateMessage.HiddenString(1588));
            command.AddField(AccountCandidateMessage.HiddenString(1184), AccountCandidateMessage.HiddenString(1188));
            command.AddField(AccountCandidateMessage.HiddenString(1180), AccountCandidateMessage.HiddenString(1172));
            command.Output(stream);

            // Each load gets its own command named with format 1596. The combined command below
            // refers to these by that name, and they appear in the closing list.
            for (int i = 0; i < count; i++)
            {
                command = new AsterCommand(AccountCandidateMessage.HiddenString(1592), String.Format(AccountCandidateMessage.HiddenString(1596), i), "");
                command.AddField(AccountCandidateMessage.HiddenString(1600), AccountCandidateMessage.HiddenString(1588));
                command.AddField(AccountCandidateMessage.HiddenString(1604), String.Format(AccountCandidateMessage.HiddenString(1608), i));
                command.Output(stream);
            }

            // This command is named with string 1616 and gathers one field set per load, referring
            // to the 1596 commands above. The rigid-correction command refers to it, and it is
            // listed at the end.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(1612), AccountCandidateMessage.HiddenString(1616), "");
            command.AddField(AccountCandidateMessage.HiddenString(1620), AccountCandidateMessage.HiddenString(1624));
            command.AddField(AccountCandidateMessage.HiddenString(1628), AccountCandidateMessage.HiddenString(1632));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1636));
            for (int i = 0; i < count; i++)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1640), String.Format(AccountCandidateMessage.HiddenString(1596), i));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1028), AccountCandidateMessage.HiddenString(1032));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1036), AccountCandidateMessage.HiddenString(868));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1040), AccountCandidateMessage.HiddenString(860));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1320), String.Format(AccountCandidateMessage.HiddenString(1644), i));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1048), String.Format(AccountCandidateMessage.HiddenString(1648), i));
            }
            command.AddField(AccountCandidateMessage.HiddenString(1652), AccountCandidateMessage.HiddenString(1656));
            command.Output(stream);

            // str holds the name that the solve command and the later convert command refer to. It
            // stays string 684 unless RigidCorrection is set, in which case the extra command
            // named with string 1660 is written first and str switches to that name.
            string str = AccountCandidateMessage.HiddenString(684);
            if (product.thfcase.RigidCorrection)
            {
                str = AccountCandidateMessage.HiddenString(1660);
                command = new AsterCommand(AccountCandidateMessage.HiddenString(1664), AccountCandidateMessage.HiddenString(1660), "");
                command.Add_Ffield(AccountCandidateMessage.HiddenString(1668));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1672), AccountCandidateMessage.HiddenString(684));
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1676), AccountCandidateMessage.HiddenString(1616));
                command.AddField(AccountCandidateMessage.HiddenString(1680), AccountCandidateMessage.HiddenString(1560));
                command.AddField(AccountCandidateMessage.HiddenString(1684), AccountCandidateMessage.HiddenString(1144));
                command.AddField(AccountCandidateMessage.HiddenString(1160), AccountCandidateMessage.HiddenString(1396));
                command.Output(stream);
            }

            // This unnamed command takes its basis from str. For each load index i it adds the
            // 1720 and 1608 names, so its load entries line up with the per-load commands above.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(1688), "", "");
            command.AddField(AccountCandidateMessage.HiddenString(1692), str);
            command.AddField(AccountCandidateMessage.HiddenString(1696), AccountCandidateMessage.HiddenString(1700));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1704));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1160), AccountCandidateMessage.HiddenString(1708));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1344), AccountCandidateMessage.HiddenString(1404));
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1160), AccountCandidateMessage.HiddenString(1712));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1344), AccountCandidateMessage.HiddenString(1396));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1716));
            for (int i = 0; i < count; i++)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1572), String.Format(AccountCandidateMessage.HiddenString(1720), i));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1568), String.Format(AccountCandidateMessage.HiddenString(1608), i));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1724), AccountCandidateMessage.HiddenString(1728));
            }
            command.Output(stream);

            // The command named with string 1736 is referred to by the convert command and listed
            // at the end.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(1732), AccountCandidateMessage.HiddenString(1736), "");
            command.AddField(AccountCandidateMessage.HiddenString(1740), AccountCandidateMessage.HiddenString(1744));
            command.AddField(AccountCandidateMessage.HiddenString(1748), AccountCandidateMessage.HiddenString(1752));
            command.AddField(AccountCandidateMessage.HiddenString(1400), AccountCandidateMessage.HiddenString(1756));
            command.AddField(AccountCandidateMessage.HiddenString(1392), AccountCandidateMessage.HiddenString(1760));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1764));
            // Damping is divided by 100, so a case Damping of 5 is written as 0.05.
            double damp = product.thfcase.Damping / 100d;
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1768), damp.ToString());
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1772));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1776), product.thfcase.ExplicitScheme ? AccountCandidateMessage.HiddenString(1784) : AccountCandidateMessage.HiddenString(1780));
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1068));
            // The explicit scheme omits this field; the implicit scheme includes it.
            if (!product.thfcase.ExplicitScheme)
            {
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1788), AccountCandidateMessage.HiddenString(952));
            }
            // The run ends at the last recorded time and uses the step chosen above, whether given
            // or derived.
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1792), lastTime.ToString());
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1536), time.ToString());
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1044));
            // count is rebuilt from NodeLoads with the same range tests as the first pass, but
            // without warnings. Index i here therefore refers to the same load as the load command
            // named with format 1544 and index i. The final count equals the first pass's count,
            // and the closing list relies on that.
            count = 0;
            foreach (KeyValuePair<Node, DynamicNodeLoad> pair in th_event.NodeLoads)
            {
                DynamicNodeLoad load = pair.Value;
                if (load.ForceFunction > 0 && load.ForceFunction <= th_event.NbFunctions)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(1716), String.Format(AccountCandidateMessage.HiddenString(1796), count));
                    // Functions are numbered from 1 on loads but named from 0 in the function
                    // commands, hence the - 1.
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(1056), String.Format(AccountCandidateMessage.HiddenString(1260), load.ForceFunction - 1));
                    count++;
                }
                if (load.MomentFunction > 0 && load.MomentFunction <= th_event.NbFunctions)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(1716), String.Format(AccountCandidateMessage.HiddenString(1796), count));
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(1056), String.Format(AccountCandidateMessage.HiddenString(1260), load.MomentFunction - 1));
                    count++;
                }
            }
            command.Add_Ffield(AccountCandidateMessage.HiddenString(1072));
            // The explicit scheme archives with string 1804 and refers to the 1528 command. The
            // implicit scheme writes ArchiveRate, or string 1808 when the rate is 0 or negative.
            if (product.thfcase.ExplicitScheme)
            {
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1800), AccountCandidateMessage.HiddenString(1804));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(988), AccountCandidateMessage.HiddenString(1528));
            }
            else
            {
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1800), product.thfcase.ArchiveRate <= 0 ? AccountCandidateMessage.HiddenString(1808) : product.thfcase.ArchiveRate.ToString());
            }
            command.Output(stream);

            // Both of the next two commands take the name convert, so this case's final names
            // carry its load-case number.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(1812), convert, "");
            command.AddField(AccountCandidateMessage.HiddenString(1816), AccountCandidateMessage.HiddenString(1736));
            command.AddField(AccountCandidateMessage.HiddenString(1672), str);
            command.AddField(AccountCandidateMessage.HiddenString(1820), AccountCandidateMessage.HiddenString(1144));
            command.Output(stream);

            command = new AsterCommand(AccountCandidateMessage.HiddenString(1204), convert, "");
            command.AddField(AccountCandidateMessage.HiddenString(1208), convert);
            command.AddField(AccountCandidateMessage.HiddenString(1212), convert);
            command.AddField(AccountCandidateMessage.HiddenString(1028), AccountCandidateMessage.HiddenString(1032));
            command.AddField(AccountCandidateMessage.HiddenString(1036), AccountCandidateMessage.HiddenString(868));
            command.AddField(AccountCandidateMessage.HiddenString(1040), AccountCandidateMessage.HiddenString(860));
            command.AddField(AccountCandidateMessage.HiddenString(1216), AccountCandidateMessage.HiddenString(1220));
            command.AddField(AccountCandidateMessage.HiddenString(1224), AccountCandidateMessage.HiddenString(1228));
            command.Output(stream);
            // DefineFactory receives the same convert name as the commands just written, together
            // with 0.
            DefineFactory(convert, 0, stream);

            // This command lists names used earlier in this method: convert, every function, the
            // 1528 name in the explicit scheme, four names per load, and the 1660 name with rigid
            // correction. Any new named command added above must be weighed against this list.
            command = new AsterCommand(AccountCandidateMessage.HiddenString(844), "", "");
            command.Add_Ffield(AccountCandidateMessage.HiddenString(848));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), convert);
            for (int i = 0; i < th_event.NbFunctions; i++)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), String.Format(AccountCandidateMessage.HiddenString(1260), i));
            }
            if (product.thfcase.ExplicitScheme)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1528));
            }
            for (int i = 0; i < count; i++)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), String.Format(AccountCandidateMessage.HiddenString(1544), i));
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), String.Format(AccountCandidateMessage.HiddenString(1608), i));
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), String.Format(AccountCandidateMessage.HiddenString(1596), i));
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), String.Format(AccountCandidateMessage.HiddenString(1796), i));
            }
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1616));
            if (product.thfcase.RigidCorrection)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1660));
            }
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1588));
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1756));
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1760));
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(1736));
            command.Output(stream);

            // The label combines _solverStudyPath with the load case number, so each case gets its own
            // label.
            WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(1264) + ((LoadCase)product.thfcase).Number, stream);
        }

    }
}
