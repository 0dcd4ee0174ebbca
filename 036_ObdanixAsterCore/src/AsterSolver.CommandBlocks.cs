/*
 * Writes command blocks as text through a StreamWriter: each block is built as an AsterCommand
 * from fields and written with Output, and WriteFileTrailer and FlushFactory also write raw lines
 * around the input file name. DefineFactory and WriteFileHeader each walk a private step enum
 * inside a loop. In that loop, every case adds fields and picks the next step from counters on the
 * solver and from the boolean results of RateConnection, RegisterConnection and
 * AccountCandidateMessage.WritePrototype. All literal text, including field names, values and line
 * fragments, comes from AccountCandidateMessage.HiddenString by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using Obdanix.Aster.Core.Messages;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Writes two raw lines without an AsterCommand. The first wraps the input file name
        /// between two fixed strings, and the second is a fixed line on its own. A null name is
        /// concatenated as empty, so the two strings then meet directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void WriteFileTrailer(string if_InputFileName, StreamWriter of_Writer)
        {
            of_Writer.WriteLine(AccountCandidateMessage.HiddenString(2284) + if_InputFileName + AccountCandidateMessage.HiddenString(2288));
            of_Writer.WriteLine(AccountCandidateMessage.HiddenString(2292));
        }

        /// <summary>
        /// Writes a single raw line that wraps the input file name between two fixed strings.
        /// Unlike WriteFileTrailer, it adds no second line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void FlushFactory(string if_InputFileName, StreamWriter of_Writer)
        {
            of_Writer.WriteLine(AccountCandidateMessage.HiddenString(2296) + if_InputFileName + AccountCandidateMessage.HiddenString(2300));
        }

        /// <summary>
        /// Emits the command blocks for one input file and load case by walking DefineStep states.
        /// The starting state is chosen up front: a zero case number starts at Rebuild and a
        /// nonzero one at CheckInput. The exception is that a name other than the string at 684,
        /// with WritePrototype(124) false, starts at Rebuild whatever the case number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void DefineFactory(string if_InputFileName, int ii_CaseNumber, StreamWriter of_Writer)
        {
            // asterCmd is shared across states. Header, Rebuild, Tail and Closing create a new
            // command, while Totals, Body and Section keep adding to whichever command the
            // previous state left.
            AsterCommand asterCmd = null;
            // Assigned only inside Body's do-while, which runs at least once, so it is set before
            // Body reads it after the loop.
            string resultFilePart = null;
            DefineStep step;

            // When WritePrototype(124) is true, RateConnection is called first and its result is
            // ignored. A true RegisterConnection then ends the method before any block is written.
            if (AccountCandidateMessage.WritePrototype(124))
            {
                RateConnection();
                if (RegisterConnection())
                {
                    return;
                }

                step = ii_CaseNumber != 0 ? DefineStep.CheckInput : DefineStep.Rebuild;
            }
            else if (if_InputFileName != AccountCandidateMessage.HiddenString(684))
            {
                // With WritePrototype false and a name other than 684, the case number is not
                // consulted.
                step = DefineStep.Rebuild;
            }
            else
            {
                step = ii_CaseNumber != 0 ? DefineStep.CheckInput : DefineStep.Rebuild;
            }

            // No case leaves the while loop through break, which only exits the switch. The method
            // ends only through the returns in CheckInput and Closing.
            while (true)
            {
                switch (step)
                {
                    case DefineStep.CheckInput:
                        // Only the name at 684 continues to Header, and any other name ends the
                        // method here. When Body or Section comes back to this state, this test
                        // decides whether another Header block follows.
                        if (if_InputFileName != AccountCandidateMessage.HiddenString(684))
                        {
                            return;
                        }

                        step = DefineStep.Header;
                        break;

                    case DefineStep.Header:
                        // A fresh command, so fields added by earlier states do not carry into
                        // this block.
                        asterCmd = new AsterCommand(AccountCandidateMessage.HiddenString(2304), "", "");
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(2308), AccountCandidateMessage.HiddenString(2364));
                        // The number is DefaultCount plus the load case, passed through the format
                        // string at 1484. For example, if DefaultCount is 10 and the load case is 3,
                        // the value formatted is 13.
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(1480), string.Format(AccountCandidateMessage.HiddenString(1484), DefaultCount + ii_CaseNumber));
                        asterCmd.Add_Ffield(AccountCandidateMessage.HiddenString(612));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1212), if_InputFileName);
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1820), AccountCandidateMessage.HiddenString(1172));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(880), AccountCandidateMessage.HiddenString(2368));
                        step = DefineStep.Totals;
                        break;

                    case DefineStep.Totals:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2372), AccountCandidateMessage.HiddenString(2376));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2380), AccountCandidateMessage.HiddenString(2384));
                        // The command is written here, yet Body keeps adding to this same object
                        // and calls Output on it again at its end.
                        asterCmd.Output(of_Writer);
                        // A true RegisterConnection goes to Tail and then Closing, skipping Body
                        // entirely.
                        step = RegisterConnection() ? DefineStep.Tail : DefineStep.Body;
                        break;

                    case DefineStep.Body:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1212), if_InputFileName);
                        // A case number of zero or below leaves out the case field. The same test
                        // guards each of the three case fields in Body.
                        if (ii_CaseNumber > 0)
                        {
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2320), ii_CaseNumber.ToString());
                        }

                        // Runs once, then again for each true RateConnection. Each pass appends
                        // two field sets.
                        do
                        {
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1652), AccountCandidateMessage.HiddenString(2332));
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(2336));
                            asterCmd.Add_FfieldFieldSet();
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1212), if_InputFileName);
                            if (ii_CaseNumber > 0)
                            {
                                asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2320), ii_CaseNumber.ToString());
                            }

                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1652), AccountCandidateMessage.HiddenString(2340));
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(1280));
                            // Pads the input name with underscores to eight characters before the
                            // suffix; for example, a five-character name gets three underscores. A
                            // name longer than eight characters gives new string a negative count,
                            // which throws ArgumentOutOfRangeException.
                            resultFilePart = if_InputFileName + new string('_', 8 - if_InputFileName.Length) + AccountCandidateMessage.HiddenString(632);
                            asterCmd.Add_FfieldFieldSet();
                        }
                        while (RateConnection());

                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1212), if_InputFileName);
                        if (ii_CaseNumber > 0)
                        {
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2320), ii_CaseNumber.ToString());
                        }

                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1652), AccountCandidateMessage.HiddenString(2332));
                        // resultFilePart from the last loop pass is wrapped between two fixed
                        // strings to form this field's value.
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2344), AccountCandidateMessage.HiddenString(2348) + resultFilePart + AccountCandidateMessage.HiddenString(2352));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(2356));
                        asterCmd.Output(of_Writer);
                        step = DefineStep.CheckInput;
                        break;

                    case DefineStep.Rebuild:
                        // Replaces asterCmd without writing it. Fields a Section pass added before
                        // sending the walk back here are not written by this method.
                        asterCmd = new AsterCommand(AccountCandidateMessage.HiddenString(2304), "", "");
                        // A false RegisterConnection goes straight to Closing, so the command made
                        // here is replaced there without any output.
                        step = RegisterConnection() ? DefineStep.Section : DefineStep.Closing;
                        break;

                    case DefineStep.Section:
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(2308), AccountCandidateMessage.HiddenString(2312));
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(1480), AccountCandidateMessage.HiddenString(2316));
                        asterCmd.Add_Ffield(AccountCandidateMessage.HiddenString(612));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1212), if_InputFileName);

                        // For the name at 684, the section is written at once. CheckInput then
                        // sends the walk on to Header.
                        if (if_InputFileName == AccountCandidateMessage.HiddenString(684))
                        {
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1652), AccountCandidateMessage.HiddenString(2360));
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(2328));
                            asterCmd.Output(of_Writer);
                            step = DefineStep.CheckInput;
                            break;
                        }

                        // RegisterConnection is called afresh at each decision and may run twice
                        // in one pass. A false result here sends the walk to Totals, which writes
                        // this command.
                        if (!RegisterConnection())
                        {
                            step = DefineStep.Totals;
                            break;
                        }

                        if (ii_CaseNumber > 0)
                        {
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2320), ii_CaseNumber.ToString());
                            if (!RegisterConnection())
                            {
                                step = DefineStep.Rebuild;
                                break;
                            }
                        }

                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1652), AccountCandidateMessage.HiddenString(2324));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1276), AccountCandidateMessage.HiddenString(2328));
                        // A true RateConnection restarts Section on the same command, repeating
                        // its first four additions on it. A false one closes the field set and
                        // moves to Body.
                        if (RateConnection())
                        {
                            step = DefineStep.Section;
                            break;
                        }

                        asterCmd.Add_FfieldFieldSet();
                        step = DefineStep.Body;
                        break;

                    case DefineStep.Tail:
                        // Adds the 2396 entry once, then again for each true RateConnection. Field
                        // 1212 here gets the string at 684, not the caller's input name.
                        asterCmd = new AsterCommand(AccountCandidateMessage.HiddenString(2388), AccountCandidateMessage.HiddenString(2392), "");
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(1212), AccountCandidateMessage.HiddenString(684));
                        do
                        {
                            asterCmd.Add_Ffield(AccountCandidateMessage.HiddenString(2396));
                        }
                        while (RateConnection());

                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2032), AccountCandidateMessage.HiddenString(1144));
                        asterCmd.Output(of_Writer);
                        step = DefineStep.Closing;
                        break;

                    case DefineStep.Closing:
                        asterCmd = new AsterCommand(AccountCandidateMessage.HiddenString(2400), "", "");
                        // Uses the same format string as Header, but with a fixed base of 20 in
                        // place of DefaultCount; for load case 3, the value formatted is 23.
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(1480), string.Format(AccountCandidateMessage.HiddenString(1484), 20 + ii_CaseNumber));
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(2404), AccountCandidateMessage.HiddenString(2392));
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(2308), AccountCandidateMessage.HiddenString(2408));
                        asterCmd.AddField(AccountCandidateMessage.HiddenString(880), AccountCandidateMessage.HiddenString(2412));
                        asterCmd.Output(of_Writer);
                        // The only state that returns after writing output.
                        return;
                }
            }
        }

        /// <summary>
        /// Writes a raw line and command blocks by walking CompareStep states. Before the loop, a
        /// false RateConnection leads to the raw line and a first command being written. Processing
        /// then either continues on that command at Reset, or starts a second command at Queue. A
        /// true WritePrototype(128) ends the method before anything is written. Inside the loop,
        /// the only exit is the return in Write.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void WriteFileHeader(StreamWriter of_Writer)
        {
            // No state inside the loop creates a command; every state adds to or writes the one
            // set before the loop.
            AsterCommand asterCmd = null;
            CompareStep step;

            if (RateConnection())
            {
                step = CompareStep.Restart;
            }
            else
            {
                if (AccountCandidateMessage.WritePrototype(128))
                {
                    return;
                }

                of_Writer.WriteLine(AccountCandidateMessage.HiddenString(2416));
                asterCmd = new AsterCommand(AccountCandidateMessage.HiddenString(2420), AccountCandidateMessage.HiddenString(2424), "");
                asterCmd.AddField(AccountCandidateMessage.HiddenString(1480), AccountCandidateMessage.HiddenString(1016));
                asterCmd.AddField(AccountCandidateMessage.HiddenString(2308), AccountCandidateMessage.HiddenString(2428));
                // Written before the next decision. On the Reset path, further fields go onto this
                // already-written object.
                asterCmd.Output(of_Writer);

                if (RateConnection())
                {
                    step = CompareStep.Reset;
                }
                else
                {
                    // When RateConnection is false again, a second command replaces the first and
                    // the walk starts at Queue.
                    asterCmd = new AsterCommand(AccountCandidateMessage.HiddenString(2432), AccountCandidateMessage.HiddenString(1032), "");
                    asterCmd.AddField(AccountCandidateMessage.HiddenString(2436), AccountCandidateMessage.HiddenString(2424));
                    step = CompareStep.Queue;
                }
            }

            while (true)
            {
                switch (step)
                {
                    case CompareStep.Reset:
                        asterCmd.Add_FfieldFieldSet();
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(1128));
                        step = CompareStep.Restart;
                        break;

                    case CompareStep.Restart:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2444), AccountCandidateMessage.HiddenString(2448));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2452), AccountCandidateMessage.HiddenString(2468));
                        step = CompareStep.Refresh;
                        break;

                    case CompareStep.Refresh:
                        asterCmd.Add_FfieldFieldSet();
                        step = CompareStep.Usage;
                        break;

                    case CompareStep.Usage:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(2472));
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2444), AccountCandidateMessage.HiddenString(2448));
                        step = CompareStep.Utilization;
                        break;

                    case CompareStep.Utilization:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2452), AccountCandidateMessage.HiddenString(2472));

                        // The branches are checked in order. Any entry in _nodeMasses or a positive
                        // _nonLinearRestraintCount goes to Summary before RateConnection is called, so
                        // RateConnection is not called on that path.
                        if (this._nodeMasses.Count > 0 || this._nonLinearRestraintCount > 0)
                        {
                            step = CompareStep.Summary;
                        }
                        else if (RateConnection())
                        {
                            // With no masses or restraints, each true RateConnection adds another
                            // pair of Usage fields before Utilization runs again.
                            step = CompareStep.Usage;
                        }
                        else if (this._contactCount <= 0)
                        {
                            // No masses, no restraints, a false RateConnection and no contacts
                            // skip Summary, Close and Final and go straight to Write.
                            step = CompareStep.Write;
                        }
                        else
                        {
                            step = CompareStep.Summary;
                        }

                        break;

                    // Example: one node mass, no nonlinear restraints, and a positive contact
                    // count with RateConnection returning true, true, false. This adds the 2476
                    // value and then three 1120 values after the empty 1092 field.
                    case CompareStep.Summary:
                        asterCmd.Add_FfieldFieldSet();
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");

                        if (this._nodeMasses.Count > 0)
                        {
                            asterCmd.Add_FfieldFieldValue(AccountCandidateMessage.HiddenString(2476));
                        }

                        if (this._nonLinearRestraintCount > 0)
                        {
                            asterCmd.Add_FfieldFieldValue(AccountCandidateMessage.HiddenString(1116));
                        }

                        // While _contactCount is positive, one value is added on each pass, and the loop
                        // stops as soon as RateConnection returns false. Nothing inside the loop
                        // changes _contactCount, so RateConnection alone ends it.
                        while (this._contactCount > 0)
                        {
                            asterCmd.Add_FfieldFieldValue(AccountCandidateMessage.HiddenString(1120));
                            if (!RateConnection())
                            {
                                break;
                            }
                        }

                        step = CompareStep.Close;
                        break;

                    case CompareStep.Close:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2444), AccountCandidateMessage.HiddenString(2448));
                        step = CompareStep.Final;
                        break;

                    case CompareStep.Final:
                        asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2452), AccountCandidateMessage.HiddenString(2480));
                        step = CompareStep.Write;
                        break;

                    case CompareStep.Write:
                        // Output may run more than once on the same command, since Queue can come
                        // back here and Annotate can lead back through Final.
                        asterCmd.Output(of_Writer);
                        // A true RegisterConnection is the loop's only way out; a false one
                        // continues with Queue.
                        if (RegisterConnection())
                        {
                            return;
                        }

                        step = CompareStep.Queue;
                        break;

                    case CompareStep.Queue:
                        asterCmd.Add_Ffield(AccountCandidateMessage.HiddenString(1636));

                        // A zero or negative _Queue skips to Dispatch after the single Add_Ffield.
                        if (_Queue > 0)
                        {
                            asterCmd.Add_FfieldFieldSet();
                            // A true RateConnection writes again at once, without the 1092 and
                            // 2444 fields.
                            if (RateConnection())
                            {
                                step = CompareStep.Write;
                                break;
                            }

                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(2440));
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2444), AccountCandidateMessage.HiddenString(2448));
                            // A false RegisterConnection leaves out the 2452 field here. Close and
                            // Final then add their own fields before Write.
                            if (!RegisterConnection())
                            {
                                step = CompareStep.Close;
                                break;
                            }

                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2452), AccountCandidateMessage.HiddenString(2456));
                        }

                        step = CompareStep.Dispatch;
                        break;

                    case CompareStep.Dispatch:
                        // A zero or negative _Dispatcher skips this block. Inside it, a true
                        // RateConnection jumps back to Utilization instead of reaching Annotate.
                        if (_Dispatcher > 0)
                        {
                            asterCmd.Add_FfieldFieldSet();
                            if (RateConnection())
                            {
                                step = CompareStep.Utilization;
                                break;
                            }

                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(2460));
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2444), AccountCandidateMessage.HiddenString(2448));
                            asterCmd.Add_FfieldField(AccountCandidateMessage.HiddenString(2452), AccountCandidateMessage.HiddenString(2464));
                        }

                        step = CompareStep.Annotate;
                        break;

                    case CompareStep.Annotate:
                        // A zero or negative _cableCount sends the loop back to Refresh, which
                        // starts a new field set on the same command.
                        if (_cableCount <= 0)
                        {
                            step = CompareStep.Refresh;
                            break;
                        }

                        // RegisterConnection's result is ignored here. RateConnection then picks
                        // either Final, which leads to Write, or Reset, which starts the field
                        // sets again.
                        RegisterConnection();
                        step = RateConnection() ? CompareStep.Final : CompareStep.Reset;
                        break;
                }
            }
        }

        /// <summary>
        /// States of DefineFactory's loop. Member order does not fix the run order, since each case
        /// sets its own successor.
        /// </summary>
        private enum DefineStep
        {
            CheckInput,
            Header,
            Totals,
            Body,
            Rebuild,
            Section,
            Tail,
            Closing
        }

        /// <summary>
        /// States of WriteFileHeader's loop. Each case names the next state, and Write is the only
        /// state that returns.
        /// </summary>
        private enum CompareStep
        {
            Reset,
            Restart,
            Refresh,
            Usage,
            Utilization,
            Summary,
            Close,
            Final,
            Write,
            Queue,
            Dispatch,
            Annotate
        }
    }
}
