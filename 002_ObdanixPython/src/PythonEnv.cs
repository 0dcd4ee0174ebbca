/*
 * Locates a Python runtime from the path of its library file and uses the derived folders to
 * prepare and run Python code for a project directory. The setup methods create a folder and files
 * in the project directory and launch external programs, and every name, argument and template
 * they use comes from ValueRecordImporter.WriteTask. RunScriptInVirtualEnv copies project
 * subfolders into the folder named by WriteTask(48), changes process environment variables and
 * PythonEngine.PythonPath, and initializes the embedded engine. It then runs setup code, the
 * requested script and per-module code, and afterwards restores the saved values, deletes the
 * copies and shuts the engine down. The engine is therefore started and stopped once per call, and
 * the method relies on it not being initialized when the call begins.
 */
using Obdanix.Python.Importers;
using Obdanix.SDK.Helpers;
using Python.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace Obdanix.Python
{
    public class PythonEnv
    {
        /// <summary>
        /// Folder of the runtime library file, or "" when the constructor gets null or empty, in
        /// which case every derived path below becomes relative (for example just "python.exe").
        /// </summary>
        private string m_PythonDirectory;
        /// <summary>
        /// Program that CreateVirtualEnvironment runs through RunProcess.
        /// </summary>
        private string m_PythonExecutable;
        /// <summary>
        /// First entry of the PythonEngine.PythonPath set in RunScriptInVirtualEnv.
        /// </summary>
        private string m_LibraryPath;
        /// <summary>
        /// Second entry of that PythonPath, nested inside the library folder.
        /// </summary>
        private string m_PackagesPath;
        /// <summary>
        /// Holds the same value as m_PythonDirectory; it feeds three environment variables, two sys
        /// attributes and the site call in RunScriptInVirtualEnv.
        /// </summary>
        private string m_InterpreterPath;

        /// <summary>
        /// Takes the runtime's library path; the runtime folder beside it holds the interpreter,
        /// its standard library and its site packages.
        /// </summary>
        public PythonEnv(string aPythonDll)
        {
            // Example: "D:\rt\py.dll" gives directory "D:\rt", executable "D:\rt\python.exe",
            // library "D:\rt\Lib" and packages "D:\rt\Lib\site-packages".
            m_PythonDirectory = string.IsNullOrEmpty(aPythonDll) ? "" : Path.GetDirectoryName(aPythonDll);
            m_InterpreterPath = m_PythonDirectory;
            m_PythonExecutable = Path.Combine(m_PythonDirectory, "python.exe");
            m_LibraryPath = Path.Combine(m_PythonDirectory, "Lib");
            m_PackagesPath = Path.Combine(m_LibraryPath, "site-packages");
        }

        /// <summary>
        /// Starts the program hidden with both output streams redirected and returns everything it
        /// wrote to standard output; the exit code is never checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RunProcess(string fileName, string arguments)
        {
            string output;
            string errors;
            using (Process process = Process.Start(new ProcessStartInfo
                   {
                       FileName = fileName,
                       Arguments = arguments,
                       UseShellExecute = false,
                       CreateNoWindow = true,
                       RedirectStandardOutput = true,
                       RedirectStandardError = true
                   }))
            {
                using (StreamReader reader = process.StandardOutput)
                {
                    // Standard error is drained asynchronously while standard output is read
                    // synchronously, so a child that fills the error pipe cannot block while this
                    // thread waits on the output pipe.
                    Task<string> errorTask = process.StandardError.ReadToEndAsync();
                    output = reader.ReadToEnd();
                    // The child has closed its output by now, so waiting on the error task ends
                    // once its error stream also reaches end.
                    errors = errorTask.Result;
                }
            }

            // Any text on standard error shows a message box, but the captured output is still
            // returned to the caller.
            if (errors != "")
            {
                MessageBox.Show(errors);
            }

            return output;
        }

        /// <summary>
        /// Starts the program named by WriteTask(44) with no arguments, feeds the command as a
        /// single line on standard input and returns its standard output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RunCommand(string command)
        {
            using (Process process = Process.Start(new ProcessStartInfo
                   {
                       FileName = ValueRecordImporter.WriteTask(44),
                       Arguments = "",
                       UseShellExecute = false,
                       CreateNoWindow = true,
                       RedirectStandardInput = true,
                       RedirectStandardOutput = true,
                       RedirectStandardError = true
                   }))
            {
                using (StreamWriter input = process.StandardInput)
                {
                    if (input.BaseStream.CanWrite)
                    {
                        input.WriteLine(command);
                        input.Flush();
                        // Closing the input stream signals end of input, so the program can finish
                        // reading and exit instead of waiting for more lines.
                        input.Close();
                    }
                }

                using (StreamReader reader = process.StandardOutput)
                {
                    // Standard error is read to its end and discarded before standard output is
                    // read.
                    process.StandardError.ReadToEnd();
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returns true only if a subfolder named by WriteTask(48) exists in the project directory;
        /// CreateVirtualEnvironment and RunScriptInVirtualEnv build the same folder name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VirtualEnvironmentExists(string aProjectDirectory)
        {
            if (Directory.Exists(Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(48))))
            {
                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CreateVirtualEnvironment(string aProjectDirectory)
        {
            string venvPath = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(48));
            // The format string WriteTask(52) receives the folder path as {0}.
            string command = string.Format(ValueRecordImporter.WriteTask(52), venvPath);
            // The returned path is built before the process runs and is returned even if the
            // process wrote errors or failed.
            RunProcess(m_PythonExecutable, command);
            return venvPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEmptyRequirementsFile(string aProjectDirectory)
        {
            // Overwrites any existing file of that name with empty content; InstallRequirements
            // returns false unless this file exists.
            File.WriteAllText(Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(56)), "");
        }

        /// <summary>
        /// Builds one string from the file: for each line that is not exactly "", it keeps the
        /// trimmed text before the first match of pattern WriteTask(60) and appends WriteTask(64).
        /// A line of spaces is not "", so it contributes "" plus the separator. With lines "a" and
        /// "b" and no pattern match the result is "a"+S+"b"+S, where S is WriteTask(64); an empty
        /// file yields "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadRequirements(string requirementsFile)
        {
            List<string> lines = File.ReadAllLines(requirementsFile).ToList();
            string requirements = "";
            foreach (string line in lines)
            {
                if (line != "")
                {
                    requirements = requirements + Regex.Split(line, ValueRecordImporter.WriteTask(60))[0].Trim() +
                                   ValueRecordImporter.WriteTask(64);
                }
            }

            return requirements;
        }

        /// <summary>
        /// Returns false without starting anything when the file named by WriteTask(56) is missing.
        /// Otherwise it runs seven external steps in a fixed order and returns true whatever those
        /// programs report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InstallRequirements(string aProjectDirectory)
        {
            string requirementsFilename = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(56));
            if (!File.Exists(requirementsFilename))
            {
                return false;
            }

            string pythonExecutable = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(68));
            string pipExecutable = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(72));
            // First step: the program at WriteTask(80) under the project directory, run with no
            // arguments.
            string command = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(80));
            RunProcess(command, "");
            command = ValueRecordImporter.WriteTask(84);
            // Second and third steps run the two project-local programs built above with the fixed
            // arguments WriteTask(84) and WriteTask(88).
            RunProcess(pipExecutable, command);
            command = ValueRecordImporter.WriteTask(88);
            RunProcess(pythonExecutable, command);

            string templateFilename = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(92));
            string targetFilename = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(96));
            // The template is copied only when it exists and the target does not, so an existing
            // target file is never overwritten.
            if (File.Exists(templateFilename) && !File.Exists(targetFilename))
            {
                File.Copy(templateFilename, targetFilename);
            }

            string requirements = ReadRequirements(requirementsFilename);
            // The joined requirement names from ReadRequirements are placed between WriteTask(100)
            // and WriteTask(104) to form a single argument string.
            command = ValueRecordImporter.WriteTask(100) + requirements + ValueRecordImporter.WriteTask(104);
            RunProcess(pipExecutable, command);
            command = ValueRecordImporter.WriteTask(108) + requirementsFilename + ValueRecordImporter.WriteTask(112);
            // The file path sits between WriteTask(108) and WriteTask(112); any standard output
            // from this run is shown to the user, in addition to the error box inside RunProcess.
            string result = RunProcess(pythonExecutable, command);
            if (result != "")
            {
                MessageBox.Show(result);
            }

            // Last step: the program at WriteTask(116), the same path that RunScriptInVirtualEnv
            // only writes to its log.
            command = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(116));
            RunProcess(command, "");
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMainScript(string aProjectDirectory)
        {
            // Overwrites the file at WriteTask(120) with the fixed content WriteTask(124);
            // RunScriptInVirtualEnv leaves this same path out of its module list.
            string mainScriptPath = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(120));
            string content = ValueRecordImporter.WriteTask(124);
            File.WriteAllText(mainScriptPath, content);
        }

        /// <summary>
        /// Copies the top-level files of the source into the target, creating the target if needed
        /// and skipping any file that already exists there, so existing files are never
        /// overwritten. When the flag is true it recurses into each subfolder. Throws
        /// DirectoryNotFoundException if the source is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CopyDirectory(string sourceDirectory, string targetDirectory, bool copySubDirectories)
        {
            DirectoryInfo source = new DirectoryInfo(sourceDirectory);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException(ValueRecordImporter.WriteTask(128) + source.FullName);
            }

            // The subfolder list is taken before the target is created, so a target placed
            // directly inside the source is not itself copied at this level.
            DirectoryInfo[] subDirectories = source.GetDirectories();
            Directory.CreateDirectory(targetDirectory);
            FileInfo[] files = source.GetFiles();
            foreach (FileInfo file in files)
            {
                string targetFile = Path.Combine(targetDirectory, file.Name);
                if (!File.Exists(targetFile))
                {
                    file.CopyTo(targetFile);
                }
            }

            if (!copySubDirectories)
            {
                return;
            }

            foreach (DirectoryInfo subDirectory in subDirectories)
            {
                string targetSubDirectory = Path.Combine(targetDirectory, subDirectory.Name);
                CopyDirectory(subDirectory.FullName, targetSubDirectory, true);
            }
        }

        /// <summary>
        /// Finds, through reflection, the public List&lt;PyObject&gt; method with that name and a
        /// single PyObject parameter and calls it with the item. If no such overload exists,
        /// GetMethod returns null and the call throws.
        /// </summary>
        private static void InvokeListMember(List<PyObject> list, string memberName, PyObject item)
        {
            typeof(List<PyObject>).GetMethod(memberName, new[] { typeof(PyObject) })
                .Invoke(list, new object[] { item });
        }

        /// <summary>
        /// Returns the value of returnedVariableName from the script scope. If that name is "" or
        /// the script raised a Python error, it returns a plain new object(). Any other exception
        /// returns that exception's message string after best-effort cleanup. Each step is recorded
        /// through Logger in a log file inside the project directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object RunScriptInVirtualEnv(string scriptPath, string aProjectDirectory, object parameter,
            string parameterName, string returnedVariableName)
        {
            string logFilename = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(132));
            // The log from any earlier run is deleted so the new Logger starts on an empty file.
            if (File.Exists(logFilename))
            {
                File.Delete(logFilename);
            }

            Logger logger = new Logger(logFilename);
            logger.Add(ValueRecordImporter.WriteTask(136));
            logger.Add(ValueRecordImporter.WriteTask(140));
            logger.AddSpace();

            object returnValue;
            // These start as null so the catch block can tell how far the try got: a null saved
            // engine path means the engine path was never changed, and null dirs means nothing was
            // copied.
            string venvDir = null;
            string[] dirs = null;
            string previousPath = null;
            string previousEnginePath = null;
            try
            {
                string code;
                venvDir = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(48));
                logger.Add(ValueRecordImporter.WriteTask(144) + scriptPath);
                logger.Add(ValueRecordImporter.WriteTask(148) + m_PythonDirectory);
                logger.Add(ValueRecordImporter.WriteTask(152) + m_InterpreterPath);
                logger.Add(ValueRecordImporter.WriteTask(156) + m_PythonExecutable);
                logger.Add(ValueRecordImporter.WriteTask(160) + m_LibraryPath);
                logger.Add(ValueRecordImporter.WriteTask(164) + m_PackagesPath);
                logger.Add(ValueRecordImporter.WriteTask(168) + venvDir);
                logger.AddSpace();

                // Only top-level subfolders of the project that match the pattern WriteTask(172)
                // are considered.
                dirs = Directory.GetDirectories(aProjectDirectory, ValueRecordImporter.WriteTask(172),
                    SearchOption.TopDirectoryOnly);
                foreach (string directory in dirs)
                {
                    string folderName = Path.GetFileName(directory);
                    // Skipped: the WriteTask(48) folder, since copying it into itself would
                    // recurse into its own copy, and the WriteTask(176) folder, which is deleted
                    // after the run.
                    if (folderName != ValueRecordImporter.WriteTask(48) &&
                        folderName != ValueRecordImporter.WriteTask(176))
                    {
                        // Each copy goes to venvDir/WriteTask(180)/folderName; RemoveCopiedFolders
                        // rebuilds these same paths to delete them afterwards.
                        string targetDir = Path.Combine(venvDir, ValueRecordImporter.WriteTask(180));
                        targetDir = Path.Combine(targetDir, folderName);
                        CopyDirectory(directory, targetDir, true);
                    }
                }

                string[] modules = Directory.GetFiles(aProjectDirectory, ValueRecordImporter.WriteTask(184));
                string mainScript = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(120));
                // The exclusion is an exact string comparison, which matches because both paths
                // come from Path.Combine on the same project directory.
                modules = modules.Where(file => file != mainScript).ToArray();
                logger.Add(ValueRecordImporter.WriteTask(188) + mainScript);
                logger.AddSpace();

                string tempDir = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(192));
                logger.Add(ValueRecordImporter.WriteTask(196));
                logger.Add(ValueRecordImporter.WriteTask(200) + tempDir);
                logger.Add(ValueRecordImporter.WriteTask(204));
                logger.AddSpace();

                // Trailing separators are trimmed so the appended entry creates no empty element.
                // With ';' as the separator, "A;B;" becomes "A;B", and the new value is "A;B;"
                // followed by venvDir.
                previousPath = (Environment.GetEnvironmentVariable(ValueRecordImporter.WriteTask(208)) ?? "")
                    .TrimEnd(Path.PathSeparator);
                // Saved so the engine path can be restored both after a normal run and in the
                // catch block.
                previousEnginePath = PythonEngine.PythonPath;
                string path = string.IsNullOrEmpty(previousPath)
                    ? venvDir
                    : previousPath + Path.PathSeparator + venvDir;
                logger.Add(ValueRecordImporter.WriteTask(212) + previousPath);
                logger.Add(ValueRecordImporter.WriteTask(216) + PythonEngine.PythonPath);
                // These three variables are set at process scope to the interpreter folder plus
                // WriteTask(224) and are not restored afterwards.
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(220),
                    m_InterpreterPath + ValueRecordImporter.WriteTask(224), EnvironmentVariableTarget.Process);
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(228),
                    m_InterpreterPath + ValueRecordImporter.WriteTask(224), EnvironmentVariableTarget.Process);
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(232),
                    m_InterpreterPath + ValueRecordImporter.WriteTask(224), EnvironmentVariableTarget.Process);
                // The variable named by WriteTask(208) is the only one of these environment
                // changes restored at the end of the run and in the catch block.
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(208), path,
                    EnvironmentVariableTarget.Process);
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(236), venvDir,
                    EnvironmentVariableTarget.Process);
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(240),
                    string.Format(ValueRecordImporter.WriteTask(244), venvDir, Path.PathSeparator, venvDir,
                        Path.PathSeparator, aProjectDirectory), EnvironmentVariableTarget.Process);
                logger.Add(ValueRecordImporter.WriteTask(248) + path);
                logger.Add(ValueRecordImporter.WriteTask(252) + venvDir);
                logger.Add(ValueRecordImporter.WriteTask(256) + string.Format(ValueRecordImporter.WriteTask(244),
                    venvDir, Path.PathSeparator, venvDir, Path.PathSeparator, aProjectDirectory));

                // Set before Initialize so the engine starts with the library folder followed by
                // the packages folder, for example "D:\rt\Lib;D:\rt\Lib\site-packages".
                PythonEngine.PythonPath = m_LibraryPath + Path.PathSeparator + m_PackagesPath;
                logger.Add(ValueRecordImporter.WriteTask(260) + PythonEngine.PythonPath);
                logger.Add(ValueRecordImporter.WriteTask(264));
                PythonEngine.Initialize();
                logger.Add(ValueRecordImporter.WriteTask(268));
                logger.AddSpace();
                // PythonHome is assigned only after Initialize has already run.
                PythonEngine.PythonHome = venvDir;
                logger.Add(ValueRecordImporter.WriteTask(272) + PythonEngine.PythonHome);
                logger.AddSpace();
                logger.Add(ValueRecordImporter.WriteTask(276));
                using (Py.GIL())
                {
                    if (!string.IsNullOrEmpty(venvDir))
                    {
                        // Two sys attributes are set to venvDir and two to the interpreter folder;
                        // the same four are read back below to build the site list.
                        PyObject sys = Py.Import(ValueRecordImporter.WriteTask(280));
                        sys.SetAttr(ValueRecordImporter.WriteTask(284), venvDir.ToPython());
                        sys.SetAttr(ValueRecordImporter.WriteTask(288), venvDir.ToPython());
                        sys.SetAttr(ValueRecordImporter.WriteTask(292), m_InterpreterPath.ToPython());
                        sys.SetAttr(ValueRecordImporter.WriteTask(296), m_InterpreterPath.ToPython());
                        using (PyModule scope = Py.CreateScope())
                        {
                            try
                            {
                                // Setup code from WriteTask(300), with WriteTask(304) replaced by
                                // the project directory and WriteTask(308) by WriteTask(312). A
                                // Python error here only shows a message and the run continues.
                                code = ValueRecordImporter.WriteTask(300);
                                code = code.Replace(ValueRecordImporter.WriteTask(304), aProjectDirectory);
                                code = code.Replace(ValueRecordImporter.WriteTask(308),
                                    ValueRecordImporter.WriteTask(312));
                                scope.Exec(code);
                            }
                            catch (PythonException e)
                            {
                                MessageBox.Show(e.Message);
                            }
                        }

                        // Calls WriteTask(320) on the imported module with the interpreter folder,
                        // then stores a list of the four sys attributes as its WriteTask(324)
                        // attribute and calls WriteTask(332).
                        PyObject site = Py.Import(ValueRecordImporter.WriteTask(316));
                        site.InvokeMethod(ValueRecordImporter.WriteTask(320), m_InterpreterPath.ToPython());
                        List<PyObject> sitePaths = new List<PyObject>();
                        InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                            sys.GetAttr(ValueRecordImporter.WriteTask(284)));
                        InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                            sys.GetAttr(ValueRecordImporter.WriteTask(288)));
                        InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                            sys.GetAttr(ValueRecordImporter.WriteTask(292)));
                        InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                            sys.GetAttr(ValueRecordImporter.WriteTask(296)));
                        site.SetAttr(ValueRecordImporter.WriteTask(324), sitePaths.ToPython());
                        site.InvokeMethod(ValueRecordImporter.WriteTask(332));
                    }
                }

                // Default result, so the caller gets a non-null object when no variable is
                // requested or the script fails.
                object result = new object();
                logger.Add(ValueRecordImporter.WriteTask(336));
                logger.AddSpace();
                logger.Add(ValueRecordImporter.WriteTask(340));
                using (Py.GIL())
                {
                    using (PyModule scope = Py.CreateScope())
                    {
                        try
                        {
                            code = File.ReadAllText(scriptPath);

                            // The parameter is placed in the scope only when it is non-null and
                            // its name is not "".
                            if (parameter != null && parameterName != "")
                            {
                                scope.Set(parameterName, parameter.ToPython());
                            }

                            scope.Exec(code);

                            // Read after Exec, so the script must have assigned this name at top
                            // level of the scope.
                            if (returnedVariableName != "")
                            {
                                result = scope.Get<object>(returnedVariableName);
                            }
                        }
                        catch (PythonException e)
                        {
                            // A Python error with an empty message is swallowed silently;
                            // otherwise the message and stack trace are shown, separated by
                            // WriteTask(344), and the default result is kept.
                            if (e.Message != "")
                            {
                                MessageBox.Show(e.Message + ValueRecordImporter.WriteTask(344) + e.StackTrace);
                            }
                        }
                    }
                }

                logger.Add(ValueRecordImporter.WriteTask(348));
                logger.AddSpace();
                logger.Add(ValueRecordImporter.WriteTask(352));
                // Repeats the sys attribute setup and runs the code from WriteTask(356), which
                // uses the same placeholder replacements as the setup code.
                using (Py.GIL())
                {
                    if (!string.IsNullOrEmpty(venvDir))
                    {
                        PyObject sys = Py.Import(ValueRecordImporter.WriteTask(280));
                        sys.SetAttr(ValueRecordImporter.WriteTask(284), venvDir.ToPython());
                        sys.SetAttr(ValueRecordImporter.WriteTask(288), venvDir.ToPython());
                        sys.SetAttr(ValueRecordImporter.WriteTask(292), m_InterpreterPath.ToPython());
                        sys.SetAttr(ValueRecordImporter.WriteTask(296), m_InterpreterPath.ToPython());
                        using (PyModule scope = Py.CreateScope())
                        {
                            try
                            {
                                code = ValueRecordImporter.WriteTask(356);
                                code = code.Replace(ValueRecordImporter.WriteTask(304), aProjectDirectory);
                                code = code.Replace(ValueRecordImporter.WriteTask(308),
                                    ValueRecordImporter.WriteTask(312));
                                scope.Exec(code);
                            }
                            catch (PythonException e)
                            {
                                MessageBox.Show(e.Message);
                            }
                        }

                        // For each module, the code from WriteTask(360) runs with WriteTask(364)
                        // replaced by the module's file name without its extension, so
                        // "D:\p\helpers.abc" gives "helpers". The site step is then repeated once
                        // per module; with no modules it does not run again.
                        foreach (string module in modules)
                        {
                            string moduleName = Path.GetFileNameWithoutExtension(module);
                            using (PyModule scope = Py.CreateScope())
                            {
                                try
                                {
                                    code = ValueRecordImporter.WriteTask(360);
                                    code = code.Replace(ValueRecordImporter.WriteTask(364), moduleName);
                                    scope.Exec(code);
                                }
                                catch (PythonException e)
                                {
                                    MessageBox.Show(e.Message);
                                }
                            }

                            PyObject site = Py.Import(ValueRecordImporter.WriteTask(316));
                            site.InvokeMethod(ValueRecordImporter.WriteTask(320), m_InterpreterPath.ToPython());
                            List<PyObject> sitePaths = new List<PyObject>();
                            InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                                sys.GetAttr(ValueRecordImporter.WriteTask(284)));
                            InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                                sys.GetAttr(ValueRecordImporter.WriteTask(288)));
                            InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                                sys.GetAttr(ValueRecordImporter.WriteTask(292)));
                            InvokeListMember(sitePaths, ValueRecordImporter.WriteTask(328),
                                sys.GetAttr(ValueRecordImporter.WriteTask(296)));
                            site.SetAttr(ValueRecordImporter.WriteTask(324), sitePaths.ToPython());
                            site.InvokeMethod(ValueRecordImporter.WriteTask(332));
                        }
                    }
                }

                logger.Add(ValueRecordImporter.WriteTask(368));
                logger.AddSpace();
                // The engine path is restored before the copied folders are removed and the engine
                // is shut down.
                PythonEngine.PythonPath = previousEnginePath;
                logger.Add(ValueRecordImporter.WriteTask(372) + PythonEngine.PythonPath);
                // Removes the copied folders whole, including any files that were already in those
                // targets before the copy.
                RemoveCopiedFolders(dirs, venvDir);

                string cacheDir = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(176));
                if (Directory.Exists(cacheDir))
                {
                    // The WriteTask(176) folder in the project directory is deleted recursively if
                    // present; the copy loop skips it for this reason.
                    Directory.Delete(cacheDir, true);
                }

                logger.Add(ValueRecordImporter.WriteTask(376));
                // Shutdown at the end of every successful run, so the next call initializes the
                // engine again.
                PythonEngine.Shutdown();
                logger.Add(ValueRecordImporter.WriteTask(380));
                logger.AddSpace();
                Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(208), previousPath,
                    EnvironmentVariableTarget.Process);
                logger.Add(ValueRecordImporter.WriteTask(384) + previousPath);
                logger.AddSpace();
                // This path is only written to the log; the run does not execute it.
                string deactivateScript = Path.Combine(aProjectDirectory, ValueRecordImporter.WriteTask(116));
                logger.Add(ValueRecordImporter.WriteTask(388));
                logger.Add(ValueRecordImporter.WriteTask(392) + deactivateScript);
                logger.Add(ValueRecordImporter.WriteTask(396));
                logger.AddSpace();
                logger.Add(ValueRecordImporter.WriteTask(400));
                returnValue = result;
            }
            catch (Exception ex)
            {
                // The log is saved here, and the exception message becomes the return value.
                logger.Add(ValueRecordImporter.WriteTask(400));
                logger.Save();
                returnValue = ex.Message;
                // Cleanup is best effort: any exception it raises is swallowed, so the message is
                // still returned.
                try
                {
                    // The engine is shut down only if the engine path had been captured and the
                    // engine actually reached initialization.
                    if (previousEnginePath != null)
                    {
                        PythonEngine.PythonPath = previousEnginePath;
                        if (PythonEngine.IsInitialized)
                        {
                            PythonEngine.Shutdown();
                        }
                    }

                    if (previousPath != null)
                    {
                        Environment.SetEnvironmentVariable(ValueRecordImporter.WriteTask(208), previousPath,
                            EnvironmentVariableTarget.Process);
                    }

                    // dirs is non-null only once the folder scan finished, so there may be copies
                    // to remove.
                    if (dirs != null)
                        RemoveCopiedFolders(dirs, venvDir);
                }
                catch (Exception)
                {
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Uses the same filter and the same venvDir/WriteTask(180)/folderName path as the copy
        /// loop, and recursively deletes each target that exists; missing targets are skipped.
        /// </summary>
        private static void RemoveCopiedFolders(string[] dirs, string venvDir)
        {
            foreach (string directory in dirs)
            {
                string folderName = Path.GetFileName(directory);
                if (folderName != ValueRecordImporter.WriteTask(48) &&
                    folderName != ValueRecordImporter.WriteTask(176))
                {
                    string targetDir = Path.Combine(venvDir, ValueRecordImporter.WriteTask(180));
                    targetDir = Path.Combine(targetDir, folderName);
                    if (Directory.Exists(targetDir))
                    {
                        Directory.Delete(targetDir, true);
                    }
                }
            }
        }
    }
}
