/*
 * Holds a script definition stored as JSON and gives scripts helper methods to load, save and
 * solve piping models. LoadFromFile and SaveToFile round-trip the public properties with
 * Newtonsoft.Json. SetApplication and SetCommandController must be called before any method that
 * uses the application or the command controller: the material library, settings, solver, analyzer
 * and command methods. getSolution and the single-argument solvePipingModel share _Solution and
 * createdDirectory, and both first call disposeSolution, so the model holds at most one solution
 * at a time. saveMetal and executeCommand pass the model to writeFreFile, which may rewrite a
 * report file in the model's directory.
 */
using Obdanix.Controls;
using Obdanix.Exporters;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.Script
{
    public class ScriptModel
    {
        public int Version { get; set; }
        public ScriptType Type { get; set; }
        public List<string> Inputs { get; set; }
        public List<string> Outputs { get; set; }
        public string ButtonImage { get; set; }
        public string ButtonName { get; set; }
        public string ButtonDescription { get; set; }
        public ButtonLocation ButtonLocation { get; set; }
        public ObdanixModule Module { get; set; }
        public string MetalFilename { get; set; }
        public string SolverName { get; set; }
        public string StudyDirectory { get; set; }
        /// <summary>
        /// Not read from the JSON: LoadFromFile sets it to the folder of the loaded file, so it
        /// stays correct if the script file is moved.
        /// </summary>
        public string scriptDirectory { get; set; }
        /// <summary>
        /// An empty backing field (the constructor's value) makes the getter return a default from
        /// HiddenString(68), and SaveToFile serializes through this getter, so that default is what
        /// gets written to the JSON.
        /// </summary>
        public string PythonVersion
        {
            get
            {
                if (this.pythonVersion == "")
                    return RecordReponseExporter.HiddenString(68);
                else
                    return this.pythonVersion;
            }
            set
            {
                this.pythonVersion = value;
            }
        }

        /// <summary>
        /// Lists and button strings start empty rather than null, so LoadFromFile can call Clear
        /// and Add without null checks.
        /// </summary>
        public ScriptModel(ScriptType aType, ObdanixModule aModule)
        {
            Type = aType;
            Module = aModule;
            Inputs = new List<string>();
            Outputs = new List<string>();
            ButtonImage = "";
            ButtonName = "";
            ButtonDescription = "";
            pythonVersion = "";
            informations = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Used by the settings, solver, analyzer, material library and variable window methods; it
        /// is null until SetApplication is called.
        /// </summary>
        private IObdanixApplication application;
        /// <summary>
        /// createCommand sets this controller's model, and executeCommand reads that model back, so
        /// one controller links the two calls.
        /// </summary>
        private CommandController commandController;
        private string pythonVersion;
        /// <summary>
        /// The solution last returned by getSolution or the single-argument solvePipingModel;
        /// disposeSolution disposes it and clears it.
        /// </summary>
        private Solution _Solution;
        /// <summary>
        /// Filled by showInformation and returned as the same live list by getData; private fields
        /// are not serialized, so it is never saved.
        /// </summary>
        private List<KeyValuePair<string, string>> informations;
        /// <summary>
        /// Set only when solvePipingModel had to create its working directory; disposeSolution
        /// deletes that directory recursively if it still exists.
        /// </summary>
        private string createdDirectory;

        public void SetApplication(IObdanixApplication application)
        {
            this.application = application;
        }

        public void SetCommandController(CommandController aCommandController)
        {
            commandController = aCommandController;
        }

        /// <summary>
        /// A missing file is created from the current state and false is returned. Otherwise each
        /// value is copied onto this instance, so existing list references stay valid. Only
        /// InvalidCastException is turned into false; JSON or IO exceptions reach the caller.
        /// </summary>
        public bool LoadFromFile(string aFilename)
        {
            if (!File.Exists(aFilename))
            {
                SaveToFile(aFilename);
                return false;
            }

            try
            {
                ScriptModel obj = JsonConvert.DeserializeObject<ScriptModel>(File.ReadAllText(aFilename));
                Version = obj.Version;
                Type = obj.Type;

                Inputs.Clear();
                Outputs.Clear();
                foreach (string s in obj.Inputs)
                {
                    Inputs.Add(s);
                }
                foreach (string s in obj.Outputs)
                {
                    Outputs.Add(s);
                }

                MetalFilename = obj.MetalFilename;
                SolverName = obj.SolverName;
                StudyDirectory = obj.StudyDirectory;

                ButtonImage = obj.ButtonImage;
                ButtonName = obj.ButtonName;
                ButtonDescription = obj.ButtonDescription;
                ButtonLocation = obj.ButtonLocation;

                Module = obj.Module;


                scriptDirectory = Path.GetDirectoryName(aFilename);
                // Reads through obj's getter, so an empty stored version turns into the default
                // rather than staying empty.
                PythonVersion = obj.PythonVersion;
                // JSON can hold null for these strings; they are reset to empty to match the
                // constructor's rule.
                if (ButtonImage == null) ButtonImage = "";
                if (ButtonName == null) ButtonName = "";
                if (ButtonDescription == null) ButtonDescription = "";
            }
            catch (System.InvalidCastException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception is swallowed, so the caller cannot tell that the save failed; only public
        /// properties are written.
        /// </summary>
        public void SaveToFile(string aFilename)
        {
            try
            {
                string jsonString = JsonConvert.SerializeObject(this);
                File.WriteAllText(aFilename, jsonString);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null both when MetalFilename does not exist and when loading throws; the model
        /// is always created with the Piping module.
        /// </summary>
        public Model getMetal()
        {
            if (!File.Exists(MetalFilename))
            {
                return null;
            }
            Model metal = new Model(ObdanixModule.Piping);
            try
            {
                metal.LoadFromFile(MetalFilename);
                return metal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the first file returned by the extension search; with no match, or a failed load,
        /// the result is null.
        /// </summary>
        public Model getMetal(string aDirectory)
        {
            List<string> metalFiles = FileUtils.FindAllFilesWithExtensionInDirectory(aDirectory, new List<string> { RecordReponseExporter.HiddenString(732) }, false);
            if (metalFiles.Count <= 0) return null;
            Model metal = new Model(ObdanixModule.Piping);
            try
            {
                metal.LoadFromFile(metalFiles[0]);
                return metal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// No existence check; a missing or unreadable file is reported only through the catch, as
        /// null.
        /// </summary>
        public Model loadMetal(string aFilename)
        {
            Model metal = new Model(ObdanixModule.Piping);
            try
            {
                metal.LoadFromFile(aFilename);
                return metal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrites the first file found with the extension, or creates one under a fixed name
        /// when none exists, then calls writeFreFile for the same directory.
        /// </summary>
        public void saveMetal(Model aModel, string aDirectory)
        {
            List<string> metalFiles = FileUtils.FindAllFilesWithExtensionInDirectory(aDirectory, new List<string> { RecordReponseExporter.HiddenString(732) }, false);
            if (metalFiles.Count <= 0)
            {
                string filename = Path.Combine(aDirectory, RecordReponseExporter.HiddenString(736));
                aModel.SaveToFile(filename);
            }
            else
            {
                aModel.SaveToFile(metalFiles[0]);
            }
            writeFreFile(aModel, aDirectory);
        }

        /// <summary>
        /// Tries a file named after the study folder first, then a fixed name. For a StudyDirectory
        /// ending in "Case1", the first candidate is "Case1" plus the HiddenString(740) suffix. An
        /// empty StudyDirectory gives null.
        /// </summary>
        private Model getStudyMetal()
        {
            if (StudyDirectory == "")
            {
                return null;
            }

            string studyName = Path.GetFileName(StudyDirectory);
            string filename = Path.Combine(StudyDirectory, studyName + RecordReponseExporter.HiddenString(740));
            if (!File.Exists(filename))
            {
                filename = Path.Combine(StudyDirectory, RecordReponseExporter.HiddenString(736));
                if (!File.Exists(filename))
                    return null;
            }

            Model metal = new Model(ObdanixModule.Piping);
            try
            {
                metal.LoadFromFile(filename);
                return metal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Any earlier solution is disposed first. SolverName and StudyDirectory must both be
        /// non-empty. The returned object is also kept in _Solution, so the next getSolution,
        /// solvePipingModel or disposeSolution call disposes it under the caller.
        /// </summary>
        public Solution getSolution()
        {
            disposeSolution();
            if (SolverName == "" || StudyDirectory == "")
            {
                return null;
            }

            _Solution = new Solution(application, null);
            try
            {
                Model metal = getStudyMetal();

                if (metal == null)
                {
                    disposeSolution();
                    return null;
                }

                if (_Solution.Load(SolverName, StudyDirectory, metal))
                {
                    return _Solution;
                }
                disposeSolution();
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Safe to call repeatedly: a null _Solution is skipped, and Directory.Exists returns false
        /// for a null or already deleted createdDirectory.
        /// </summary>
        public void disposeSolution()
        {
            if (_Solution != null)
                _Solution.Dispose();
            _Solution = null;
            if (Directory.Exists(createdDirectory))
                Directory.Delete(createdDirectory, true);
        }

        //For user interface
        public string getStudyDirectory()
        {
            return StudyDirectory;
        }

        /// <summary>
        /// Returns the same value as getStudyDirectory.
        /// </summary>
        public string getDirectory()
        {
            return StudyDirectory;
        }

        public Model createMetal()
        {
            return new Model(ObdanixModule.Piping);
        }

        /// <summary>
        /// The path is the application's data directory, two fixed subfolders, then the library
        /// name plus an extension; a missing file gives null.
        /// </summary>
        public MaterialLibraryModel getMaterialLibraryModel(string aLibraryName)
        {
            string filename = Path.Combine(Path.Combine(Path.Combine(application.GetDatasDirectory(), RecordReponseExporter.HiddenString(744)), RecordReponseExporter.HiddenString(748)), aLibraryName + RecordReponseExporter.HiddenString(752));
            if (File.Exists(filename))
            {
                MaterialLibraryModel materialLibrary = new MaterialLibraryModel("");
                materialLibrary.LoadFromFile(filename);
                return materialLibrary;
            }
            return null;
        }

        /// <summary>
        /// Creates and saves a library only when the file is absent; an existing library gives
        /// null, the opposite of getMaterialLibraryModel.
        /// </summary>
        public MaterialLibraryModel createMaterialLibraryModel(string aLibraryName)
        {
            string filename = Path.Combine(Path.Combine(Path.Combine(application.GetDatasDirectory(), RecordReponseExporter.HiddenString(744)), RecordReponseExporter.HiddenString(748)), aLibraryName + RecordReponseExporter.HiddenString(752));
            if (!File.Exists(filename))
            {
                MaterialLibraryModel materialLibrary = new MaterialLibraryModel(aLibraryName);
                materialLibrary.SaveToFile(filename);
                return materialLibrary;
            }
            return null;
        }

        /// <summary>
        /// Only records the title and text; nothing is shown here, and callers read the pairs back
        /// with getData.
        /// </summary>
        public void showInformation(string aTitle, string aInformation)
        {
            informations.Add(new KeyValuePair<string, string>(aTitle, aInformation));
        }

        public List<KeyValuePair<string, string>> getData()
        {
            return informations;
        }

        /// <summary>
        /// TranslateAll runs before the window is returned, so the caller receives it already
        /// translated.
        /// </summary>
        public VariableWindow createVariableWindow()
        {
            VariableWindow variableWindow = new VariableWindow(application);
            variableWindow.TranslateAll();
            return variableWindow;
        }

        public string getScriptDirectory()
        {
            return scriptDirectory;
        }

        public string copyDirectoryToTemp(string aDirectory) //when called from user interface. If another directory is created instead of temp, it disappears after reloading.
        {
            // A fresh GUID name means the Exists branch is practically never taken; it only guards
            // against a leftover folder with the same name.
            string tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory, true);
            }
            Directory.CreateDirectory(tempDirectory);
            FileUtils.CopyDirectory(aDirectory, tempDirectory, true);
            return tempDirectory;
        }

        /// <summary>
        /// Side effect: the controller's model is replaced with aModel. executeCommand later uses
        /// that model, so it must follow createCommand for the same model. Both flags are off, so
        /// the command neither reloads nor saves the model.
        /// </summary>
        public CustomCommand createCommand(string aCommandName, Model aModel)
        {
            commandController.model = aModel;
            CustomCommand customCommand = new CustomCommand(aModel, aCommandName);
            customCommand.NeedToReloadModelAfterCommand = false;
            customCommand.NeedToSaveModelAfterCommand = false;
            return customCommand;
        }

        /// <summary>
        /// The command is queued on the controller first, then the report is regenerated from the
        /// controller's current model in the given directory.
        /// </summary>
        public void executeCommand(BaseCommand aCustomCommand, string aCurrentMetaLDirectory)
        {
            commandController.AddCommand(aCustomCommand);
            writeFreFile(commandController.model, aCurrentMetaLDirectory);
        }

        /// <summary>
        /// Returns early when MoveUtils(100) is true or the module is not Piping. Any existing
        /// report file is deleted before the new one is written.
        /// </summary>
        private void writeFreFile(Model model, string aCurrentMetaLDirectory)
        {
            if (RecordReponseExporter.MoveUtils(100))
                return;
            if (Module != ObdanixModule.Piping)
                return;

            string pipeReportFile = Path.Combine(aCurrentMetaLDirectory, RecordReponseExporter.HiddenString(756));
            if (File.Exists(pipeReportFile))
                File.Delete(pipeReportFile);

            // Defaults used when no settings controller is available: setting number 15, format 0,
            // all flags false.
            int settingNumber = 15;
            int formatIndex = 0;
            bool nostrain = false;
            bool segmentential = false;
            bool piping = false;
            bool pipingLoad = false;
            IObdanixSettingsController obdanixSettingsController = application.GetSettingsController();
            if (obdanixSettingsController != null)
            {
                settingNumber = Convert.ToInt32(obdanixSettingsController.GetSettingValue(RecordReponseExporter.HiddenString(760), RecordReponseExporter.HiddenString(764)));
                string xmlFormat = (string)obdanixSettingsController.GetSettingValue(RecordReponseExporter.HiddenString(760), RecordReponseExporter.HiddenString(768));
                // One setting string gives format 1, another gives 2, and any other value,
                // including null, gives 0.
                if (xmlFormat == RecordReponseExporter.HiddenString(772))
                    formatIndex = 1;
                else if (xmlFormat == RecordReponseExporter.HiddenString(776))
                    formatIndex = 2;
                else
                    formatIndex = 0;
                // A flag is on only when its setting converts to exactly 1. Convert.ToInt32 throws
                // on a non-numeric string, and that exception is not caught here.
                nostrain = Convert.ToInt32(obdanixSettingsController.GetSettingValue(RecordReponseExporter.HiddenString(760), RecordReponseExporter.HiddenString(780))) == 1;
                segmentential = Convert.ToInt32(obdanixSettingsController.GetSettingValue(RecordReponseExporter.HiddenString(760), RecordReponseExporter.HiddenString(784))) == 1;
                piping = Convert.ToInt32(obdanixSettingsController.GetSettingValue(RecordReponseExporter.HiddenString(760), RecordReponseExporter.HiddenString(788))) == 1;
                pipingLoad = Convert.ToInt32(obdanixSettingsController.GetSettingValue(RecordReponseExporter.HiddenString(792), RecordReponseExporter.HiddenString(796))) == 1;
            }
            model.WriteFreFile(pipeReportFile, null, settingNumber, formatIndex, false, pipingLoad, nostrain, segmentential, piping, false, null, null);
        }

        /// <summary>
        /// Returns null when MetalFilename does not exist. In sandbox mode the work runs in a new
        /// GUID folder under the temp path. Otherwise it runs in StudyDirectory, which is created
        /// and recorded for deletion if missing. Any exception is swallowed, and since
        /// disposeSolution cleared _Solution beforehand, null is returned.
        /// </summary>
        public Solution solvePipingModel(string aSolverName, bool aSandBox = false)
        {
            if (!File.Exists(MetalFilename))
                return null;

            // Captured before anything else; in sandbox mode it is replaced with the copied file,
            // so the model is loaded from the sandbox copy.
            string oriStudyStructureFile = MetalFilename;
            disposeSolution();

            string sandBoxGuid;
            if (aSandBox)
                sandBoxGuid = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            else
                sandBoxGuid = StudyDirectory;
            if (!Directory.Exists(sandBoxGuid))
            {
                Directory.CreateDirectory(sandBoxGuid);
                createdDirectory = sandBoxGuid;
            }

            try
            {
                // The report model file is looked for under the study-named file first, then under
                // the fixed name that writeFreFile uses.
                string runFolder = Path.GetFileName(StudyDirectory);
                string modelFilename = Path.Combine(StudyDirectory, runFolder + RecordReponseExporter.HiddenString(800));
                if (!File.Exists(modelFilename))
                    modelFilename = Path.Combine(StudyDirectory, RecordReponseExporter.HiddenString(756));

                if (File.Exists(oriStudyStructureFile))
                {
                    if (aSandBox)
                    {
                        string sandBoxMetalFile = Path.Combine(sandBoxGuid, runFolder + RecordReponseExporter.HiddenString(740));
                        // File.Copy is called without overwrite; this works because the sandbox
                        // folder was just created and is empty.
                        File.Copy(oriStudyStructureFile, sandBoxMetalFile);
                        oriStudyStructureFile = sandBoxMetalFile;
                        if (File.Exists(modelFilename))
                            File.Copy(modelFilename, Path.Combine(sandBoxGuid, RecordReponseExporter.HiddenString(756)));
                    }

                    Model metal = new Model(ObdanixModule.Piping);
                    metal.LoadFromFile(oriStudyStructureFile);

                    // Searches the original study folder, not the sandbox, so the first matching
                    // file can be copied into the sandbox for the solver to find.
                    List<string> listMetalFile = FileUtils.FindAllFilesWithExtensionInDirectory(StudyDirectory, new List<string> { RecordReponseExporter.HiddenString(804) }, true);
                    if (aSandBox && listMetalFile.Count > 0)
                        File.Copy(listMetalFile[0], Path.Combine(sandBoxGuid, Path.GetFileName(listMetalFile[0])));

                    // Stored in _Solution, so a later disposeSolution call also disposes this
                    // result.
                    _Solution = solvePipingModel(metal, aSolverName, sandBoxGuid);
                }
            }
            catch
            {
            }
            return _Solution;
        }

        /// <summary>
        /// Does not touch _Solution or createdDirectory. The model's calculation code must be
        /// PipingCode. The first registered solver whose name matches ignoring case is used, so
        /// "abc" selects "ABC". The first file found with the HiddenString(804) extension in
        /// aDirectory, or an empty string, is passed to Run. A false result from Run gives null.
        /// </summary>
        public Solution solvePipingModel(Model aModel, string aSolverName, string aDirectory)
        {
            if (aModel == null)
                return null;
            if (!(aModel.CalculationCode is PipingCode))
                return null;

            IObdanixSolver obdanixSolver = null;
            foreach (object item in (application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
            {
                IObdanixSolver solver = (IObdanixSolver)item;
                if (solver.GetSolverName().Equals(aSolverName, StringComparison.OrdinalIgnoreCase))
                {
                    obdanixSolver = solver;
                    break;
                }
            }
            if (obdanixSolver == null)
                return null;

            List<string> guidFiles = FileUtils.FindAllFilesWithExtensionInDirectory(aDirectory, new List<string> { RecordReponseExporter.HiddenString(804) }, true);
            string guidString;
            if (guidFiles.Count > 0)
                guidString = guidFiles[0];
            else
                guidString = "";

            obdanixSolver.SetAutoCloseWindow(true);
            if (!obdanixSolver.Run(aModel, aDirectory, guidString))
                return null;
            return new Solution(application, obdanixSolver.Solution);
        }

        /// <summary>
        /// Returns nothing and does nothing unless MoveUtils(104) is true. The first registered
        /// analyzer is used. With aKeepOnlyReport the work folder is a new temp folder; otherwise
        /// it is a subfolder of StudyDirectory named after the analysis.
        /// </summary>
        public void analysePipingElement(string aAnalyseName, Solution aSolution, string aNode1Name, string aNode2Name, int aLoadCase, string aTemplateFileExtension, Dictionary<string, string> aOptions, bool aKeepOnlyReport = false)
        {
            if (!RecordReponseExporter.MoveUtils(104))
                return;
            if (aSolution == null || aAnalyseName == "")
                return;

            Model model = aSolution.getMetal();
            if (model == null)
                return;

            IObdanixFEAAnalyzer analyzer = null;
            foreach (object item in (application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixFEAAnalyzer>())
            {
                analyzer = (IObdanixFEAAnalyzer)item;
                break;
            }
            if (analyzer == null)
                return;

            string studyName;
            if (aKeepOnlyReport)
            {
                studyName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            }
            else
            {
                studyName = Path.Combine(StudyDirectory, aAnalyseName);
            }
            if (!Directory.Exists(studyName))
            {
                Directory.CreateDirectory(studyName);
            }
            object template = analyzer.GetTemplateByFileExtension(aTemplateFileExtension);
            if (template != null)
            {
                // Matches the element in either node order, so nodes "N1" and "N2" also find an
                // element stored as N2 to N1; the window opens only for a valid element and an
                // existing template.
                Element element = model.Elements.Find(e => (e.Node1.Name == aNode1Name && e.Node2.Name == aNode2Name) || (e.Node1.Name == aNode2Name && e.Node2.Name == aNode1Name));
                if (element != null && analyzer.IsObjectValidForTemplate(template, element))
                {
                    analyzer.ShowWindow(ObdanixModule.Piping, model, aSolution.GetMechanicalSolution(), aLoadCase, template,
                        0, Path.GetFileName(StudyDirectory), StudyDirectory, aAnalyseName, studyName, aOptions, aKeepOnlyReport);
                }
            }
        }
    }
}
