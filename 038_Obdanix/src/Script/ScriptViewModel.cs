/*
 * Manages Python script folders: creating them, listing them, packing them into zip files and
 * unpacking them again. Each script lives in its own directory beneath a scripts root, and a model
 * file named by RecordReponseExporter.HiddenString(572) marks that directory as a script.
 * ScriptModel writes and reads that file, which carries the script's type, module and Python
 * version. Instance methods use the application given to the constructor to resolve Python DLLs
 * and translated text, while the static methods receive what they need as arguments. PythonEnv
 * does the virtual-environment and requirements work, and several entry points run only when
 * RecordReponseExporter.MoveUtils returns the value they test for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Obdanix.SDK;
using Obdanix.Helper;
using System.Windows;
using Obdanix.Python;
using Obdanix.Exporters;

namespace Obdanix.Script
{
    public class ScriptViewModel
    {
        
        /// <summary>
        /// Scripts root given at construction and exposed as a public field.
        /// </summary>
        public string scriptsDirectory;
        /// <summary>
        /// Application used to look up plugins, Python DLL paths and translated text;
        /// AskForPythonVersion casts it to IObdanixPluginRegistry.
        /// </summary>
        private IObdanixApplication _Application;

        public ScriptViewModel(IObdanixApplication anApplication, string aScriptsDirectory)
        {
            _Application = anApplication;
            scriptsDirectory = aScriptsDirectory;
        }

        /// <summary>
        /// Writes the package file into the script directory, taking its name from
        /// HiddenString(552) and its content from HiddenString(980); File.WriteAllText replaces any
        /// existing file of that name.
        /// </summary>
        private void CreatePackageFile(string aDirectory)
        {
            string fileName = Path.Combine(aDirectory, RecordReponseExporter.HiddenString(552));
            string content = RecordReponseExporter.HiddenString(980);
            File.WriteAllText(fileName, content);
        }
        public string AskForPythonVersion()
        {
            // The default version string is returned unchanged when no plugin reports versions or
            // only one version is installed.
            string pythonVersion = RecordReponseExporter.HiddenString(984);
            List<string> pythonVersions = new List<string>();
            // Only the first plugin supporting IObdanixPythonObservable is consulted; the loop
            // breaks after one.
            foreach(IObdanixPythonObservable _PythonObservable in (_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixPythonObservable>())
            {
                pythonVersions = _PythonObservable.GetInstalledPythonVersions();
                break;
            }
            // The picker appears only when there is a real choice; the default is preselected, and
            // IndexOf gives -1 if the default is not in the list.
            if (pythonVersions.Count > 1)
            {
                int index = new ComboWindow().ShowModal(RecordReponseExporter.HiddenString(104), RecordReponseExporter.HiddenString(988), pythonVersions, pythonVersions.IndexOf(RecordReponseExporter.HiddenString(984)), RecordReponseExporter.HiddenString(404), RecordReponseExporter.HiddenString(408));

                // A negative index from the modal leaves the default version in place.
                if (index > -1)
                {
                    pythonVersion = pythonVersions[index];
                }
            }
            return pythonVersion;
        }
        /// <summary>
        /// Builds a new script folder at aScriptDirectory/aScriptName and records the chosen Python
        /// version in the model file. Only for non-Information scripts, and only when the user
        /// answers Yes, it also sets up a virtual environment with an empty requirements file and a
        /// main script.
        /// </summary>
        public void AddNewScript(string aScriptDirectory, string aScriptName, ScriptType aType)
        {
            string directoryScript;
            string pythonVersion;
            // Nothing is created unless RecordReponseExporter.MoveUtils(116) returns true.
            if (!RecordReponseExporter.MoveUtils(116))
            {
                return;
            }
            UIServices.SetBusyState();
            directoryScript = Path.Combine(aScriptDirectory, aScriptName);
            // The folder is created before the version prompt, so cancelling the picker still
            // leaves a folder that uses the default version.
            Directory.CreateDirectory(directoryScript);
            // The substring HiddenString(728) is stripped from the chosen version before the
            // version is stored and used to find the Python DLL.
            pythonVersion = AskForPythonVersion().Replace(RecordReponseExporter.HiddenString(728), "");
            // Information scripts get only the package file and the model file, with no virtual
            // environment.
            if (aType == ScriptType.Information)
            {
                CreatePackageFile(directoryScript);
                ScriptModel script1 = new ScriptModel(aType, ObdanixModule.None);
                script1.PythonVersion = pythonVersion;
                string path1 = Path.Combine(directoryScript, RecordReponseExporter.HiddenString(572));
                script1.SaveToFile(path1);
                return;
            }
            // Any answer other than Yes falls back to the same package-plus-model layout used for
            // Information scripts.
            if (MessageBox.Show(_Application.GetTranslated(RecordReponseExporter.HiddenString(992)), RecordReponseExporter.HiddenString(104), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                CreatePackageFile(directoryScript);
                ScriptModel script1 = new ScriptModel(aType, ObdanixModule.None);
                script1.PythonVersion = pythonVersion;
                string path1 = Path.Combine(directoryScript, RecordReponseExporter.HiddenString(572));
                script1.SaveToFile(path1);
                return;
            }
            PythonEnv pythonEnv = new PythonEnv(_Application.GetPythonDLL(pythonVersion));
            // CreateVirtualEnvironment returns a directory path; if that path does not exist, the
            // whole script folder is removed so no half-built script is left to be listed.
            if (!Directory.Exists(pythonEnv.CreateVirtualEnvironment(directoryScript)))
            {
                //eliminar el directorio
                Directory.Delete(directoryScript, true);
                MessageBox.Show(RecordReponseExporter.HiddenString(996));
                return;
            }
            // The requirements file and main script are added only after the environment exists,
            // and the model file is written last.
            pythonEnv.AddEmptyRequirementsFile(directoryScript);
            pythonEnv.AddMainScript(directoryScript);

            ScriptModel script = new ScriptModel(aType, ObdanixModule.None);
            script.PythonVersion = pythonVersion;
            string path = Path.Combine(directoryScript, RecordReponseExporter.HiddenString(572));
            script.SaveToFile(path);
        }

        /// <summary>
        /// Tests only for the folder, not for a model file inside it.
        /// </summary>
        public bool ScriptNameExists(string aScriptDirectory,string aScriptName)
        {
            return Directory.Exists(Path.Combine(aScriptDirectory,aScriptName));
        }
        public string GetScriptDirectory(string aScriptDirectory, string aScriptName)
        {
            return Path.Combine(aScriptDirectory, aScriptName);
        }
        /// <summary>
        /// Path of the requirements file inside the script folder; InstallRequirementsWithPythonDLL
        /// checks the same name.
        /// </summary>
        public string GetRequirementsFilename(string aScriptDirectory, string aScriptName)
        {
            return Path.Combine(Path.Combine(aScriptDirectory,aScriptName),RecordReponseExporter.HiddenString(568));
        }
        /// <summary>
        /// Unlike InstallRequirementsWithPythonDLL, this neither creates the virtual environment
        /// nor skips an empty requirements file; it returns early only when the file is missing.
        /// </summary>
        public void InstallRequirements(string aScriptDirectory, string aScriptName,string aPythonVersion)
        {
            UIServices.SetBusyState();
            string scriptDirectoryName = Path.Combine(aScriptDirectory, aScriptName);
            if (!File.Exists(GetRequirementsFilename(aScriptDirectory, aScriptName)))
            {
                return ;
            }
            PythonEnv pythonEnv = new PythonEnv(_Application.GetPythonDLL(aPythonVersion));
            pythonEnv.InstallRequirements(scriptDirectoryName);
        }
        /// <summary>
        /// Path of the model file that marks a folder as a script, the same file AddNewScript
        /// writes and import and listing read.
        /// </summary>
        public string GetScriptNodeFilename(string aScriptDirectory,string aScriptName)
        {
            return Path.Combine(Path.Combine(aScriptDirectory, aScriptName),RecordReponseExporter.HiddenString(572));
        }
        public void ExportScript(string aScriptDirectory,string aScriptName,string aFilename)
        {
            UIServices.SetBusyState();
            ExportPythonScript(GetScriptDirectory(aScriptDirectory,aScriptName),aFilename);
       
        }
        /// <summary>
        /// Zips a script folder into aPyckageFilename from a copy staged in the temp directory. The
        /// copy is named after the folder's last segment without any extension, so a folder named
        /// my.tool stages as my.
        /// </summary>
        public static void ExportPythonScript(string aScriptDirectory,string aPyckageFilename)
        {
            string scriptName = Path.GetFileNameWithoutExtension(aScriptDirectory);
            string scriptDirectory = Path.Combine(Path.GetTempPath(), scriptName);
            // A leftover staging folder of the same name is removed first, so stale files cannot
            // end up in the archive.
            if (Directory.Exists(scriptDirectory))
            {
                Directory.Delete(scriptDirectory, true);
            }
            Directory.CreateDirectory(scriptDirectory);
            FileUtils.CopyDirectory(aScriptDirectory, scriptDirectory, true);
            // ZipFile.CreateFromDirectory throws if the destination exists, so an existing package
            // is deleted and overwritten.
            if (File.Exists(aPyckageFilename))
            {
                File.Delete(aPyckageFilename);
            }
            ZipFile.CreateFromDirectory(scriptDirectory, aPyckageFilename);
            // The staging copy is deleted after zipping; if zipping throws, the copy stays until
            // the next export of that name.
            Directory.Delete(scriptDirectory, true);
        }
        public void ImportScript(string aScriptDirectory, string aPyckageFilename)
        {
            // The success flag returned by ImportPythonScript is discarded here.
            ImportPythonScript(_Application, aScriptDirectory, aPyckageFilename);


        }
        /// <summary>
        /// Unpacks a package into a folder named after the package file and installs its
        /// requirements. This runs only when RecordReponseExporter.MoveUtils(120) returns false;
        /// otherwise the method returns false.
        /// </summary>
        public static bool ImportPythonScript(IObdanixApplication aApplication, string aScriptDirectory, string aPyckageFilename)
        {
            if (!RecordReponseExporter.MoveUtils(120))
            {
                string packageName = Path.GetFileNameWithoutExtension(aPyckageFilename);
                string scriptDirectory = Path.Combine(aScriptDirectory, packageName);
                // An existing folder of that name counts as already imported, so the method
                // returns true without extracting.
                if (Directory.Exists(scriptDirectory))
                {
                    return true;
                }
                Directory.CreateDirectory(scriptDirectory);
                ZipFile.ExtractToDirectory(aPyckageFilename, scriptDirectory);
                string scriptFilename = Path.Combine(scriptDirectory, RecordReponseExporter.HiddenString(572));
                // If the model file or the Python DLL is missing, the extracted folder stays in
                // place and false is returned.
                if (!File.Exists(scriptFilename))
                {
                    MessageBox.Show(scriptFilename + RecordReponseExporter.HiddenString(1000));
                    return false;
                }
                ScriptModel scriptModel = new ScriptModel(ScriptType.Project,ObdanixModule.None);
                scriptModel.LoadFromFile(scriptFilename);
                // Only PythonVersion from the loaded model is used here, to resolve a DLL that
                // must exist on disk.
                string pythonDll = aApplication.GetPythonDLL(scriptModel.PythonVersion);
                if (!File.Exists(pythonDll))
                {
                    MessageBox.Show(pythonDll + RecordReponseExporter.HiddenString(1000));
                    return false;
                }
                InstallRequirementsWithPythonDLL(aScriptDirectory, packageName, pythonDll);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns without action when the requirements file is missing or zero bytes long.
        /// Otherwise it creates the virtual environment, without checking the result, and installs
        /// into it.
        /// </summary>
        public static void InstallRequirementsWithPythonDLL(string aScriptDirectory,string aScriptName,string aPythonDll)
        {
            string scriptDirectoryName;
            string requirementsFilename;
            UIServices.SetBusyState();
            scriptDirectoryName = Path.Combine(aScriptDirectory, aScriptName);
            requirementsFilename = Path.Combine(scriptDirectoryName, RecordReponseExporter.HiddenString(568));
            if (!File.Exists(requirementsFilename))
            {
                return;
            }
            if (new FileInfo(requirementsFilename).Length == 0)
            {
                return;
            }
            PythonEnv pythonEnv = new PythonEnv(aPythonDll);
            pythonEnv.CreateVirtualEnvironment(scriptDirectoryName);
            pythonEnv.InstallRequirements(scriptDirectoryName);
        }


        /// <summary>
        /// Static counterpart of ScriptNameExists.
        /// </summary>
        public static bool PythonScriptExists(string aScriptDirectory, string aScriptName)
        {
            string anyDirectory = Path.Combine(aScriptDirectory, aScriptName);
            return Directory.Exists(anyDirectory);
        }
        public static List< string> GetScriptNames(string aScriptDirectory, ScriptType aScriptType,ObdanixModule aModule)
        {
            List<string> listDirectories = new List<string>();
            CollectScriptDirectories(aScriptDirectory, aScriptType, aModule, listDirectories);
            List<string> listScripts = new List<string>();
            foreach (string text in listDirectories)
            {
                // Makes each full path relative to aScriptDirectory by dropping the root's length
                // plus one separator: with root C:\Scripts (10 characters), a match
                // C:\Scripts\group\demo becomes group\demo.
                listScripts.Add(text.Substring(aScriptDirectory.Length + 1));
            }
            
            return listScripts;
        }
        /// <summary>
        /// Depth-first walk: a folder that holds the model file is a script and is not searched
        /// further, while any other folder is descended into. MoveUtils(124) is checked again at
        /// every level, and when it is false that level yields nothing.
        /// </summary>
        private static void CollectScriptDirectories(string aDirectory, ScriptType aScriptType, ObdanixModule aModule, List<string> aDirectories)
        {
            if (RecordReponseExporter.MoveUtils(124))
            {
                foreach (string subDirectory in Directory.GetDirectories(aDirectory))
                {
                    string filename = Path.Combine(subDirectory, RecordReponseExporter.HiddenString(572));
                    if (File.Exists(filename))
                    {

                        ScriptModel scriptModel = new ScriptModel(ScriptType.Project, ObdanixModule.None);
                        scriptModel.LoadFromFile(filename);
                        if (scriptModel.Type == aScriptType)
                        {
                            // For Design scripts the module must also match; other script types
                            // ignore the module.
                            if (aScriptType != ScriptType.Design || scriptModel.Module == aModule)
                            {
                                aDirectories.Add(subDirectory);
                            }
                        }
                    }
                    else
                    {

                        CollectScriptDirectories(subDirectory, aScriptType, aModule, aDirectories);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed-result helpers: CancelProccesor returns true and CustomizeProccesor returns false.
        /// </summary>
        internal static bool CancelProccesor() =>
          true;
        internal static bool CustomizeProccesor() =>
          false;
    
}
    
}
