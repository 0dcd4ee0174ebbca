/*
 * Writes the Code_Aster command files for the solved model and splits the work across up to
 * _commandFileLimit files. Static cases come first, then the external-case block, then one block
 * per modal set; each modal set carries its time-history, primary and spectrum cases and a closing
 * command. Files are opened and closed in sequence through one shared StreamWriter, and
 * _commandFileCount tracks how many files have been opened. Every file gets WriteFileHeader on
 * opening and WriteFileTrailer plus a closing line before it is closed, and the trailer is given
 * the study path with the file's zero-based index.
 */
using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution
    {
        /// <summary>
        /// Generates Code_Aster command files from input model
        /// </summary>
        /// <returns>Zero if successful, -1 if there are issues. Warnings are generated in the list Warnings</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int WriteCommandFiles()
        {
            // Each static case passing IsNotExtreme takes one slot. The external-case block takes
            // one more slot, but only when there are both external cases and links.
            int fileCaseCount = _solvedModel.StaticCases.Count(AdapterAttributeException.k.IsNotExtreme);
            if (_solvedModel.ExternalCases.Count != 0 && _solvedModel.Links.Count != 0)
            {
                fileCaseCount++;
            }
            // Modal set 0 uses the model's own cutoff frequency, mode limit and reference case,
            // and each entry of ModalSets adds one more set. Without modal analysis the count is
            // zero.
            int modalSetCount = _solvedModel.ModalAnalysis ? 1 + _solvedModel.ModalSets.Count : 0;
            int fileCount = _commandFileLimit;
            int casesPerFile = fileCaseCount;
            int modalSetsPerFile = modalSetCount;
            // Spreads the work over _commandFileLimit files. With one file, everything goes into it.
            if (fileCount > 1)
            {
                if (modalSetCount == 0)
                {
                    // This is a ceiling division. For example, 10 cases over 4 files gives 10 / 4
                    // = 2, and since 2 * 4 = 8 < 10 it rises to 3 per file.
                    casesPerFile = fileCaseCount / fileCount;
                    if (casesPerFile * fileCount < fileCaseCount)
                    {
                        casesPerFile++;
                    }
                }
                else if (modalSetCount < fileCount)
                {
                    modalSetsPerFile = 1;
                    // Each modal set gets a file of its own, and the remaining files share the
                    // static cases. For example, a limit of 4 with 2 modal sets leaves 2 files for
                    // 10 cases, which is 5 per file.
                    fileCount -= modalSetCount;
                    casesPerFile = fileCaseCount / fileCount;
                    if (casesPerFile * fileCount < fileCaseCount)
                    {
                        casesPerFile++;
                    }
                }
                else
                {
                    // There are at least as many modal sets as files, so all static cases go into
                    // one file and the other files share the modal sets. For example, a limit of 3
                    // with 5 sets gives 2 files, and a ceiling of 5 / 2 is 3 sets per file.
                    casesPerFile = fileCaseCount;
                    fileCount--;
                    modalSetsPerFile = modalSetCount / fileCount;
                    if (modalSetsPerFile * fileCount < modalSetCount)
                    {
                        modalSetsPerFile++;
                    }
                }
            }

            // This counts the entries written to the currently open static file. After the static
            // loop, a nonzero value also shows that static content exists, which is checked before
            // closing the file and before opening the first modal file.
            int casesInFile = 0;
            // Files are numbered from 1. Names and trailers use _commandFileCount - 1, so the first file
            // carries index 0.
            _commandFileCount = 1;
            _timeHistoryFileCount = 0;
            // The first file gets a fixed name under the working directory. Later files are named
            // by formatting the working directory with the zero-based file index. All files use
            // the same encoding.
            StreamWriter streamWriter = new StreamWriter(_workingDirectory + AccountCandidateMessage.HiddenString(724), false, System.Text.Encoding.GetEncoding(AccountCandidateMessage.HiddenString(728)));
            WriteFileHeader(streamWriter);

            // The loop filters with CountToken, whereas fileCaseCount was counted with
            // IsNotExtreme.
            foreach (StaticCase staticCase in _solvedModel.StaticCases.Where(AdapterAttributeException.k.CountToken))
            {
                casesInFile++;
                // Once the open file holds casesPerFile entries, the next case closes that file
                // and starts a new one.
                if (casesInFile > casesPerFile)
                {
                    WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(732) + (_commandFileCount - 1), streamWriter);
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(736));
                    streamWriter.Close();
                    // The count restarts at 1 because the current case is written into the new
                    // file.
                    casesInFile = 1;
                    _commandFileCount++;
                    streamWriter = new StreamWriter(String.Format(AccountCandidateMessage.HiddenString(740), _workingDirectory, _commandFileCount - 1), false, System.Text.Encoding.GetEncoding(AccountCandidateMessage.HiddenString(728)));
                    WriteFileHeader(streamWriter);
                }
                WriteStaticCase(staticCase, streamWriter);
            }

            // The external cases form a single entry that takes one case slot, so it can also
            // trigger a rollover into a new file.
            if (_solvedModel.ExternalCases.Count != 0 && _solvedModel.Links.Count != 0)
            {
                casesInFile++;
                if (casesInFile > casesPerFile)
                {
                    WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(732) + (_commandFileCount - 1), streamWriter);
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(736));
                    streamWriter.Close();
                    casesInFile = 1;
                    _commandFileCount++;
                    streamWriter = new StreamWriter(String.Format(AccountCandidateMessage.HiddenString(740), _workingDirectory, _commandFileCount - 1), false, System.Text.Encoding.GetEncoding(AccountCandidateMessage.HiddenString(728)));
                    WriteFileHeader(streamWriter);
                }
                WriteExternalCases(streamWriter);
            }

            // The static file stays open when modal analysis is on and the file limit has been
            // reached, so that modal set 0 continues in it. With no static cases, casesInFile is 0
            // and the first file also stays open for the modal sets.
            if (casesInFile > 0 && (_commandFileCount < _commandFileLimit || !_solvedModel.ModalAnalysis))
            {
                WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(732) + (_commandFileCount - 1), streamWriter);
                streamWriter.WriteLine(AccountCandidateMessage.HiddenString(736));
                streamWriter.Close();
            }

            // Without modal analysis, primary or time-history cases cannot be written. The method
            // returns -1 with a warning, and the static files it has already written stay on disk.
            if (!_solvedModel.ModalAnalysis)
            {
                if (_solvedModel.RPrimCases.Count != 0 || _solvedModel.THFCases.Count != 0)
                {
                    Warnings.Add(AccountCandidateMessage.HiddenString(744));
                    return -1;
                }
                return 0;
            }

            int setsInFile = 0;
            for (int setIndex = 0; setIndex < modalSetCount; setIndex++)
            {
                setsInFile++;
                double cutOffFrequency;
                int maxModes;
                StaticCase refCase;
                string modalSetName;
                if (setIndex == 0)
                {
                    cutOffFrequency = _solvedModel.CutOffFrequency;
                    maxModes = _solvedModel.NbMaxModes;
                    refCase = _solvedModel.ModalRefCase;
                    modalSetName = "";
                    // A new file is opened for modal set 0 only if the static file was closed
                    // above. This condition is the same one that decided whether to close it.
                    if (casesInFile > 0 && _commandFileCount < _commandFileLimit)
                    {
                        _commandFileCount++;
                        streamWriter = new StreamWriter(String.Format(AccountCandidateMessage.HiddenString(740), _workingDirectory, _commandFileCount - 1), false, System.Text.Encoding.GetEncoding(AccountCandidateMessage.HiddenString(728)));
                        // For command versions below 17.4, an extra line is written before the
                        // header of this first modal file only.
                        if (_commandVersion < 17.4)
                        {
                            streamWriter.WriteLine(AccountCandidateMessage.HiddenString(748));
                        }
                        WriteFileHeader(streamWriter);
                    }
                }
                else
                {
                    var modalSet = _solvedModel.ModalSets[setIndex - 1];
                    cutOffFrequency = modalSet.CutOffFrequency;
                    maxModes = modalSet.NbMaxModes;
                    refCase = modalSet.RefCase;
                    modalSetName = modalSet.Name;
                    // setsInFile already counts set 0 in the first modal file, so a rollover
                    // happens after modalSetsPerFile sets in that file.
                    if (setsInFile > modalSetsPerFile)
                    {
                        WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(732) + (_commandFileCount - 1), streamWriter);
                        streamWriter.WriteLine(AccountCandidateMessage.HiddenString(736));
                        streamWriter.Close();
                        setsInFile = 1;
                        _commandFileCount++;
                        streamWriter = new StreamWriter(String.Format(AccountCandidateMessage.HiddenString(740), _workingDirectory, _commandFileCount - 1), false, System.Text.Encoding.GetEncoding(AccountCandidateMessage.HiddenString(728)));
                        WriteFileHeader(streamWriter);
                    }
                }

                WriteModalSet(setIndex, cutOffFrequency, maxModes, refCase, streamWriter);

                foreach (THFCase ti in _solvedModel.THFCases)
                {
                    // A null ModalSet becomes the empty name, which matches only set 0, whose name
                    // is "". Each time-history case is therefore written under exactly one modal
                    // set by name.
                    string MS = ti.ModalSet == null ? "" : ti.ModalSet;
                    if (MS != modalSetName)
                    {
                        continue;
                    }
                    // Once _timeHistoryFileCount equals DefaultCount, no more time-history cases are written for this
                    // set. The warning is added once per modal set that reaches this point.
                    if (_timeHistoryFileCount == DefaultCount)
                    {
                        Warnings.Add(AccountCandidateMessage.HiddenString(752));
                        break;
                    }
                    WriteTimeHistoryCase(ti, cutOffFrequency, streamWriter);
                }

                // This fixed block is written for every modal set whenever the model has any
                // primary case at all, even if none of those cases belongs to the current set.
                if (_solvedModel.RPrimCases.Count != 0)
                {
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(756));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(760));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(764));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(768));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(772));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(776));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(780));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(784));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(788));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(792));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(796));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(800));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(804));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(808));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(812));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(816));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(820));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(824));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(768));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(828));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(776));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(832));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(800));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(836));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(808));
                    streamWriter.WriteLine(AccountCandidateMessage.HiddenString(840));
                    foreach (RPrimCase rs in _solvedModel.RPrimCases)
                    {
                        // Primary cases use the same name matching as time-history cases, so
                        // unassigned ones go under set 0.
                        if ((rs.ModalSet == null ? "" : rs.ModalSet) != modalSetName)
                        {
                            continue;
                        }
                        WritePrimaryCase(rs, cutOffFrequency, streamWriter);
                    }
                }

                foreach (RSecCase PS in _solvedModel.RSecCases)
                {
                    string MS = PS.ModalSet == null ? "" : PS.ModalSet;
                    if (MS != modalSetName)
                    {
                        continue;
                    }
                    WriteSpectrumCase(PS, streamWriter);
                }

                // This closing command is written once per modal set after that set's cases. It
                // has a fixed list of entries, plus one formatted entry for each index from 0 to
                // _beamCount - 1.
                AsterCommand asterCommand2 = new AsterCommand(AccountCandidateMessage.HiddenString(844), "", "");
                asterCommand2.Add_Ffield(AccountCandidateMessage.HiddenString(848));
                asterCommand2.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(684));
                asterCommand2.Add_FfieldFieldSet();
                asterCommand2.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(856));
                asterCommand2.Add_FfieldFieldSet();
                asterCommand2.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(860));
                // At least one indexed entry is always written, even when _beamCount is zero or
                // negative.
                for (int index = 0; index < Math.Max(_beamCount, 1); index++)
                {
                    asterCommand2.Add_FfieldFieldSet();
                    asterCommand2.Add_FfieldField(AccountCandidateMessage.HiddenString(852), String.Format(AccountCandidateMessage.HiddenString(864), index));
                }
                asterCommand2.Add_FfieldFieldSet();
                asterCommand2.Add_FfieldField(AccountCandidateMessage.HiddenString(852), AccountCandidateMessage.HiddenString(868));
                asterCommand2.Output(streamWriter);
            }

            // This closes the last open file, whether it is the modal file or, when modal analysis
            // is on, a static file that was left open.
            WriteFileTrailer(_solverStudyPath + AccountCandidateMessage.HiddenString(732) + (_commandFileCount - 1), streamWriter);
            streamWriter.WriteLine(AccountCandidateMessage.HiddenString(736));
            streamWriter.Close();
            return 0;
        }
    }
}
