/*
 * Runs an external analysis program on a piping input file and serves its results through
 * IMechanicalSolution. Run writes a control file into the input file's folder, deletes earlier
 * outputs named after the input, starts the command with redirected standard input and waits in a
 * monitor dialog. When the exit code is zero it calls OpenResults, which creates the RestartReader
 * and SPPReader that nearly all getters delegate to. The getters therefore depend on a successful
 * OpenResults first, and Dispose or CloseResults release both readers.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Obdanix.Pools;
using Obdanix.MetaPiping.Core;


namespace Obdanix.PipeStress.Core
{
    public class PipeStressSolver : IMechanicalSolution, IDisposable
    {
        /// <summary>
        /// A solver for the input file; its outputs are written in the input file's folder.
        /// </summary>
        public PipeStressSolver(string command, Model model, string inputFile, string thfFile)
        {
            m_Command = command;
            m_Model = model;
            m_InputFile = inputFile;
            m_ThfFile = thfFile;
            // The trailing separator lets later code append file names by plain concatenation; for
            // example, input "C:\p\a.inp" gives "C:\p\". GetFullPath resolves a relative input
            // against the current directory.
            m_OutputDirectory = Path.GetDirectoryName(Path.GetFullPath(inputFile)) + Path.DirectorySeparatorChar;
        }

        public int Run()
        {
            StreamWriter writer;
            string name;
            string fileName;
            string[] files;

            fileName = Path.GetFileName(m_InputFile);
            name = Path.GetFileNameWithoutExtension(fileName);
            // The control file sits in the output directory and is overwritten on every run,
            // because append is false.
            string writerFile = m_OutputDirectory + SerializerTag.HiddenString(4);
            writer = new StreamWriter(writerFile, false, System.Text.Encoding.GetEncoding(SerializerTag.HiddenString(8)));
            writer.WriteLine(SerializerTag.HiddenString(12));
            writer.WriteLine(SerializerTag.HiddenString(16) + m_OutputDirectory + SerializerTag.HiddenString(20));
            writer.WriteLine(SerializerTag.HiddenString(24) + fileName);
            writer.WriteLine(SerializerTag.HiddenString(28) + m_OutputDirectory + SerializerTag.HiddenString(20));
            writer.WriteLine(SerializerTag.HiddenString(32) + name + SerializerTag.HiddenString(36));
            // The line naming the THF file is written only when the model has THF cases, so the
            // THF path is unused otherwise.
            if (m_Model.THFCases.Count > 0)
            {
                writer.WriteLine(SerializerTag.HiddenString(40) + Path.GetFileName(m_ThfFile));
            }
            writer.WriteLine(SerializerTag.HiddenString(44));

            // Closing flushes the control file to disk before the external program is started and
            // reads it.
            writer.Close();
            // Deleting outputs left by earlier runs, matched by the input name plus each pattern,
            // keeps OpenResults from reading stale files if the new run writes none.
            files = System.IO.Directory.GetFiles(m_OutputDirectory, name + SerializerTag.HiddenString(48));
            foreach (string file in files)
            {
                File.Delete(file);
            }

            files = System.IO.Directory.GetFiles(m_OutputDirectory, name + SerializerTag.HiddenString(52));
            foreach (string file in files)
            {
                File.Delete(file);
            }

            Process process = new Process();
            process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            // Redirecting standard input and output requires UseShellExecute to be false.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = m_Command;
            process.StartInfo.WorkingDirectory = m_OutputDirectory;
            process.Start();

            // Three lines go to the program's standard input, with the control file path in the
            // middle, and closing the stream marks the end of that input.
            process.StandardInput.WriteLine(SerializerTag.HiddenString(56));
            process.StandardInput.WriteLine(writerFile);
            process.StandardInput.WriteLine(SerializerTag.HiddenString(60));
            process.StandardInput.Flush();
            process.StandardInput.Close();

            // ShowDialog blocks until the monitor closes, and ExitCode can only be read once the
            // process has exited.
            ExecutionMonitor monitor = new ExecutionMonitor(process, name);
            monitor.ShowDialog();
            int ret = process.ExitCode;
            // A nonzero exit code is returned unchanged, while zero becomes -1 when the results
            // cannot be opened.
            if (ret == 0)
            {
                // Open the created texts results
                if (!OpenResults())
                {
                    ret = -1;
                }
            }

            // Find temp files
            foreach (var file in System.IO.Directory.GetFiles(m_OutputDirectory, SerializerTag.HiddenString(64)))
            {
                File.Delete(file);
            }

            return ret;
        }

        public bool OpenResults()
        {
            // The result file is found by changing the input file's extension, so it must sit
            // beside the input. A null AModel makes the method dispose the reader and return false
            // without creating an SPPReader.
            m_resultReader = new RestartReader(m_Model, Path.ChangeExtension(m_InputFile, SerializerTag.HiddenString(68)));
            if (m_resultReader.AModel == null)
            {
                m_resultReader.Dispose();
                return false;
            }
            m_Configuration = m_resultReader.AModel;
            // The stress reader is built on the analysis model read from the results, not on the
            // design model.
            m_sppReader = new SPPReader(m_Configuration, Path.ChangeExtension(m_InputFile, SerializerTag.HiddenString(72)));
            return true;
        }

        /// <summary>
        /// Both readers are dereferenced without null checks, so this needs a prior successful
        /// OpenResults.
        /// </summary>
        public void CloseResults()
        {
            m_resultReader.Dispose();
            m_sppReader.Dispose();
        }

        public Model GetDesignModel()
        {
            return m_Model;
        }
        /// <summary>
        /// Stays null until OpenResults succeeds.
        /// </summary>
        public Model GetAnalysisModel()
        {
            return m_Configuration;
        }

        #region Loadcases
        public List<LoadCase> GetLoadCases()
        {
            return m_resultReader.LoadCases;
        }

        #endregion

        #region Frequencies
        public List<double> GetFrequencies()
        {
            return m_resultReader.Frequencies;
        }
        #endregion

        #region Loadsets
        /// <summary>
        /// Each case is reported with exactly one loadset and no time steps, which is why the
        /// loadset arguments below are not passed on.
        /// </summary>
        public int GetNumberOfLoadsets(int caseNumber, ResultType type)
        {
            return 1;
        }

        public List<double> GetTimeSteps(int caseNumber, ResultType type)
        {
            return new List<double>();
        }

        #endregion

        #region Summary results
        public void GetDisplacements(int caseIndex, int loadset, ref double[] displacements)
        {
            m_resultReader.GetDisplacements(caseIndex, ref displacements);
        }

        public void GetAccelerations(int caseIndex, int loadset, ref double[] accelerations)
        {
            m_resultReader.GetAccelerations(caseIndex, ref accelerations);
        }

        public void GetReactions(int caseIndex, int loadset, ref double[] reactions)
        {
            m_resultReader.GetReactions(caseIndex, ref reactions);
        }

        public void GetForces(int caseIndex, int loadset, ref double[] forces)
        {
            m_resultReader.GetForces(caseIndex, ref forces);
        }
        public void GetRestraintForces(int caseIndex, int loadset, ref double[] forces)
        {
            m_resultReader.GetRestraintForces(caseIndex, ref forces);
        }
        public void GetModeShape(int mode, ref double[] modeShape)
        {
            m_resultReader.GetModeShape(mode, ref modeShape);
        }
        #endregion

        #region Stress results
        public List<string> GetStressIDList(int caseNumber)
        {
            return m_sppReader.GetStressIDList(caseNumber);
        }

        public List<UNIT> GetStressUnitList(int caseNumber)
        {
            return m_sppReader.GetStressUnitList(caseNumber);
        }

        public void GetStresses(int caseNumber, int loadset, int stressIndex, ref double[] stresses)
        {
            m_sppReader.GetStresses(caseNumber, stressIndex, ref stresses);
        }

        public double GetMaxStressRatio(bool includeThermal = false)
        {
            double[] stresses = null;
            double ratio = 0.0;
            // The buffer holds two entries per element of the analysis model and is reused for
            // every load case. The ratio starts at zero, so with no load cases the method returns
            // 0.
            stresses = new double[m_Configuration.Elements.Count*2];
            ratio = 0.0;
            foreach (LoadCase loadCase in GetLoadCases())
            {
                // Cases whose Equation is '7' are skipped unless includeThermal is true. Only
                // stress index 0 is read; for example, case maxima of 0.8 and 1.2 give 1.2.
                if (includeThermal || loadCase.Equation != '7')
                {
                    GetStresses(loadCase.Number, -1, 0, ref stresses);
                    ratio = Math.Max(ratio, stresses.Max());
                }
            }

            return ratio;
        }

        public void GetAllStresses(int caseNumber, int loadset, ref double[] stresses)
        {
            m_sppReader.GetAllStresses(caseNumber, ref stresses);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// The null checks let this run even when OpenResults was never called or failed before
        /// creating the SPPReader.
        /// </summary>
        public void Dispose()
        {
            if (m_resultReader != null)
            {
                m_resultReader.Dispose();
            }

            if (m_sppReader != null)
            {
                m_sppReader.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Executable started by Run, with the output directory as its working directory.
        /// </summary>
        private string m_Command;
        private Model m_Model;
        /// <summary>
        /// Analysis model taken from the result file by OpenResults; null before that.
        /// </summary>
        private Model m_Configuration;
        private string m_OutputDirectory;
        private string m_InputFile;
        private string m_ThfFile;
        /// <summary>
        /// Both readers are created only in OpenResults and stay null until then.
        /// </summary>
        private RestartReader m_resultReader;
        private SPPReader m_sppReader;
    }
}
