/*
 * Connects the Aster core solver to the MetaPiping host as a plugin. The host calls SetApplication
 * first, which stores the application reference and registers the solver settings. Run and
 * ShowValidation read those settings, so they need that call to have happened. Run checks the
 * model's calculation code and edition against static range tables, finds the solver executable,
 * study file and THF file, then builds and runs an AsterSolver and keeps it as Solution.
 * LoadSolution rebuilds an AsterSolver from existing input and result files without running it,
 * and warns when linked studies changed after the results were written.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Obdanix.Aster.Core;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Obdanix.Helper;
using Model = Obdanix.MetaPiping.Core.Model;
using System.Windows.Media.Imaging;

namespace Obdanix.Aster.MetaPiping
{
    /// <summary>
    /// Aster module controller to connect Aster core library with MetaPiping UI.
    /// </summary>
    public class AsterController : IObdanixPlugin, IObdanixSolver, IObdanixPipingCodeObserver, IObdanixStructureCodeObserver, IObdanixSolverValidation
    {
        #region Variables

        /// <summary>UI application reference</summary>
        IObdanixApplication m_Application = null;

        /// <summary>Closing state of UI</summary>
        bool m_AutoCloseUI = false;

        /// <summary>Solution object reference to store</summary>
        IMechanicalSolution mSolution = null;

        /// <summary>
        /// Supported piping codes with their edition range.
        /// </summary>
        static Dictionary<char, Tuple<int, int>> m_PipingCodes;

        /// <summary>
        /// Supported structure codes with their edition range.
        /// </summary>
        static Dictionary<char, Tuple<int, int>> m_StructureCodes;

        #endregion Variables

        #region Properties

        /// <summary>Module Name</summary>
        public string Title
        {
            get
            {
                return "Aster";
            }
        }
        /// <summary>Module Description</summary>
        public string Description
        {
            get
            {
                return "Legacy Aster Module";
            }
        }

        /// <summary>Solver solution to return</summary>
        public IMechanicalSolution Solution
        {
            get
            {
                return mSolution;
            }
            protected set
            {
                mSolution = value;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>Static constructor</summary>
        static AsterController()
        {
            // Each character key maps to an inclusive (first, last) edition range; for example key
            // '7' accepts editions 5 through 12.
            m_PipingCodes = new Dictionary<char, Tuple<int, int>>()
            {
                { '0', new Tuple<int, int>(11, 21) },
                { '1', new Tuple<int, int>(23, 28) },
                { '2', new Tuple<int, int>(20, 29) },
                { '3', new Tuple<int, int>(20, 29) },
                { '7', new Tuple<int, int>(5, 12) },
                { '8', new Tuple<int, int>(5, 12) },
                { 'F', new Tuple<int, int>(3, 5) },
                { 'E', new Tuple<int, int>(1, 2) },
                { 'P', new Tuple<int, int>(3, 4) },
                { 'R', new Tuple<int, int>(1, 1) }
            };

            // Same shape as the piping table. A range of (1, 1) accepts only edition 1. 'R', 'F'
            // and 'E' also appear in the piping table with different ranges, so piping and
            // structure lookups must stay in separate dictionaries.
            m_StructureCodes = new Dictionary<char, Tuple<int, int>>()
            {
                { 'A', new Tuple<int, int>(1, 1) },
                { 'R', new Tuple<int, int>(1, 1) },
                { 'F', new Tuple<int, int>(1, 4) },
                { 'E', new Tuple<int, int>(1, 1) }
            };
        }

        /// <summary>Constructor</summary>
        public AsterController()
        {
        }

        /// <summary>Sets the application reference and registers the solver settings.</summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            // Each newly attached application starts with auto-close off until SetAutoCloseWindow
            // is called. Run copies this flag into the solver's IgnoreWarnings.
            m_AutoCloseUI = false;

            // register the solver settings
            AddSettings();
        }

        /// <summary>Define setting parameters for the Aster calculation</summary>
        void AddSettings()
        {
            // The default solver location is a fixed file name under the application's settings
            // directory. It becomes the initial value of the first filename setting below.
            string path = Path.Combine(m_Application.GetSettingsDirectory(), Annotations.EXE_NAP_5C685035);

            IObdanixSettingsController settingsController = m_Application.GetSettingsController();
            if (settingsController == null)
            {
                return;
            }

            // These are the two choices of the solver-selection setting. Run and ShowValidation
            // compare the stored value against the second option to decide whether the custom
            // solver path is used.
            List<string> options = new List<string>();
            options.Add(Annotations.EXE_NAP_005C5F48);
            options.Add(Annotations.EXE_NAP_3F404B75);

            // The first filename setting holds the default solver path and the second, initially
            // empty, holds a custom path. The list setting starts at index 0, the first option, so
            // the default solver is selected until the user changes it.
            settingsController.AddSettingFilename(Annotations.EXE_NAP_4F495F69, Annotations.PRICE_NAP_68786542, Annotations.PRICE_NAP_05595C5B, path);
            settingsController.AddSettingFilename(Annotations.EXE_NAP_4F495F69, Annotations.PRICE_NAP_68786542, Annotations.PRICE_NAP_5E6B7040, "");
            settingsController.AddSettingStringList(Annotations.EXE_NAP_4F495F69, Annotations.PRICE_NAP_604E6458, Annotations.PRICE_NAP_4839695A, options, 0);
        }

        /// <summary>
        /// Determine whether the Aster module can be used in the application
        /// </summary>
        /// <param name="aModule">The module</param>
        /// <returns>True if compatible or false otherwise</returns>
        public bool IsCompatible(ObdanixModule aModule)
        {
            // Every module is accepted here. ShowValidation does its own module checks through
            // CanUseModule.
            return true;
        }

        /// <summary>
        /// Provides the name of the solver.
        /// </summary>
        /// <returns>Name of the solver</returns>
        public string GetSolverName()
        {
            return Annotations.EXE_NAP_48534372;
        }

        /// <summary>
        /// Provides the logo of the solver.
        /// </summary>
        /// <returns>Logo of the solver</returns>
        public BitmapImage GetLogo()
        {
            return WPFUtils.CreateBitmapImage(@"aster.ico");
        }

        /// <summary>Gets the current Aster Solution</summary>
        /// <param name="aModel">The MetaPiping model</param>
        /// <param name="aStudyDirectory">Study directory path</param>
        /// <returns>The Aster Solution</returns>
        public IMechanicalSolution GetSolution(Model aModel, string aStudyDirectory)
        {
            string aInputFilename, aResultFilename;
            AsterSolver aSolver;

            // Files are first named after the study directory's last folder: a directory ending in
            // "Pump1" gives "Pump1" plus the input or result suffix. If that input file is
            // missing, both names switch to fixed names together, so the input and result files
            // stay paired.
            aInputFilename = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + Annotations.EXE_NAP_432A2853);
            aResultFilename = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + Annotations.EXE_NAP_4942453F);
            if (!File.Exists(aInputFilename))
            {
                aInputFilename = Path.Combine(aStudyDirectory, Annotations.EXE_NAP_432A6659);
                aResultFilename = Path.Combine(aStudyDirectory, Annotations.EXE_NAP_37524F49);
            }

            // A missing result or input file gives null rather than an exception, so callers only
            // need a null check.
            if (!File.Exists(aResultFilename))
            {
                return null;
            }
            if (!File.Exists(aInputFilename))
            {
                return null;
            }
            // Results count only if written strictly after the input. Equal timestamps are
            // rejected too, so an input saved after the last run makes the old results unusable.
            if (!(File.GetLastWriteTime(aResultFilename) > File.GetLastWriteTime(aInputFilename)))
            {
                return null;
            }

            // The solver is built with an empty executable path, an empty THF path and the custom
            // flag false, because here it only reads existing results. BuildAnalysisModel returns
            // a negative value on failure. OpenResults must then succeed as well.
            aSolver = new AsterSolver("", aModel, aInputFilename, "", false);
            if (aSolver.BuildAnalysisModel(false) < 0)
            {
                return null;
            }
            if (!aSolver.OpenResults())
            {
                return null;
            }
            // The AsterSolver itself serves as the IMechanicalSolution handed back to the caller.
            return aSolver;
        }

        /// <summary>
        /// Loads the current Aster solution
        /// </summary>
        /// <param name="aModel">The MetaPiping model</param>
        /// <param name="aStudyDirectory">Study directory path</param>
        /// <returns>True if the solution is loaded successfully or false otherwise</returns>
        public bool LoadSolution(Model aModel, string aStudyDirectory)
        {
            string resultFile;
            int i;
            int j;
            StudyModel linkedStudy;

            // The previous solution is disposed before being replaced, so its resources are
            // released even if the new load fails.
            if (Solution != null)
            {
                Solution.Dispose();
            }

            // When loading fails, Solution is set to null, so a failed load also clears the
            // previous solution.
            Solution = GetSolution(aModel, aStudyDirectory);
            if (Solution == null)
            {
                return false;
            }

            // The staleness warnings apply only when aModel is the model ModelHelper currently
            // tracks and it has linked models or distant structures. Otherwise the load succeeds
            // here.
            if (ModelHelper.currentModel != aModel)
            {
                return true;
            }
            if (ModelHelper.linkedModels.datas.Count == 0 && ModelHelper.distantStructures.datas.Count == 0)
            {
                return true;
            }

            // Uses the same naming fallback as GetSolution, but the choice depends on whether the
            // named result file exists.
            resultFile = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + Annotations.EXE_NAP_4942453F);
            if (!File.Exists(resultFile))
            {
                resultFile = Path.Combine(aStudyDirectory, Annotations.EXE_NAP_37524F49);
            }

            // For each linked model, the input path is built from its study directory, a separator
            // constant, its study name and the input suffix. If that file is newer than this
            // study's results, a message naming the study is shown. This only warns; the load
            // still returns true.
            for (i = 0; i < ModelHelper.linkedModels.datas.Count; i++)
            {
                linkedStudy = ModelHelper.linkedModels.datas[i].study;

                if (File.GetLastWriteTime(linkedStudy.StudyDirectory + Annotations.EXE_NAP_606B6B49 + linkedStudy.StudyName + Annotations.EXE_NAP_432A2853) > File.GetLastWriteTime(resultFile))
                {
                    MessageBox.Show(Annotations.EXE_NAP_5F574144 + linkedStudy.StudyName + Annotations.EXE_NAP_3E755144);
                }
            }

            // Same check for distant structures, with a different message prefix.
            for (j = 0; j < ModelHelper.distantStructures.datas.Count; j++)
            {
                linkedStudy = ModelHelper.distantStructures.datas[j].study;

                if (File.GetLastWriteTime(linkedStudy.StudyDirectory + Annotations.EXE_NAP_606B6B49 + linkedStudy.StudyName + Annotations.EXE_NAP_432A2853) > File.GetLastWriteTime(resultFile))
                {
                    MessageBox.Show(Annotations.EXE_NAP_0E5F4F4E + linkedStudy.StudyName + Annotations.EXE_NAP_3E755144);
                }
            }
            return true;
        }

        /// <summary>Runs the Aster Solver</summary> 
        /// <param name="aModel">The MetaPiping model</param>
        /// <param name="aStudyDirectory">Study directory path</param>
        /// <param name="aTHFFilename">Filename path of the THF</param>
        /// <returns>True if successfully run otherwise false.</returns>
        public bool Run(Model aModel, string aStudyDirectory, string aTHFFilename = "")
        {
            IObdanixSettingsController settingsController;
            bool useCustomSolver;
            string solverPath, studyFile, thfFilename;
            AsterSolver solver;

            // The old solution is cleared first, so any failure below leaves Solution null.
            if (Solution != null)
            {
                Solution.Dispose();
                Solution = null;
            }

            // Piping-code models are checked against the piping table and every other calculation
            // code against the structure table, with the same message either way. For example,
            // code '2' with edition 30 is rejected because its range is 20 to 29.
            if (aModel.CalculationCode is Obdanix.MetaPiping.Core.PipingCode)
            {
                if (!SupportPipingCode(aModel.CalculationCode.Code, aModel.CalculationCode.Edition))
                {
                    MessageBox.Show(Annotations.EXE_NAP_365D6B26);
                    return false;
                }
            }
            else if (!SupportStructureCode(aModel.CalculationCode.Code, aModel.CalculationCode.Edition))
            {
                MessageBox.Show(Annotations.EXE_NAP_365D6B26);
                return false;
            }

            // This needs the application reference set by SetApplication.
            settingsController = m_Application.GetSettingsController();
            if (settingsController == null)
            {
                return false;
            }

            // Custom mode is on when the selected option equals the second option registered in
            // AddSettings. The solver path is then read from the custom or the default filename
            // setting.
            useCustomSolver = (string)settingsController.GetSettingValue(Annotations.EXE_NAP_4F495F69, Annotations.PRICE_NAP_4839695A) == Annotations.EXE_NAP_3F404B75;
            solverPath = (string)settingsController.GetSettingValue(Annotations.EXE_NAP_4F495F69, useCustomSolver ? Annotations.PRICE_NAP_5E6B7040 : Annotations.PRICE_NAP_05595C5B);

            // An empty path is always rejected. File existence is checked only for the default
            // solver; a custom path goes on to AsterSolver together with the useCustomSolver flag.
            if (String.IsNullOrEmpty(solverPath) || !(useCustomSolver || File.Exists(solverPath)))
            {
                MessageBox.Show(Annotations.EXE_NAP_335F4F4A);
                return false;
            }

            // Same study-file naming fallback as GetSolution.
            studyFile = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + Annotations.EXE_NAP_432A2853);
            if (!File.Exists(studyFile))
            {
                studyFile = Path.Combine(aStudyDirectory, Annotations.EXE_NAP_432A6659);
            }

            // The caller's THF file is used only if it exists. The default empty argument fails
            // File.Exists and falls back to the study file with the THF extension.
            thfFilename = aTHFFilename;
            if (!File.Exists(thfFilename))
            {
                thfFilename = Path.ChangeExtension(studyFile, Annotations.EXE_NAP_3A686F4C);
            }

            // When the model has THF cases and no THF file was found, every case needs an Event.
            // The first case without one stops the run, and its Number appears in the message. If
            // a THF file exists, this check is skipped.
            if (aModel.THFCases.Count != 0 && !File.Exists(thfFilename))
            {
                foreach (THFCase thfCase in aModel.THFCases)
                {
                    if (string.IsNullOrEmpty(thfCase.Event))
                    {
                        MessageBox.Show(string.Format(Annotations.EXE_NAP_0666C3CF, thfCase.Number));
                        return false;
                    }
                }
            }

            // IgnoreWarnings takes the flag last set by SetAutoCloseWindow at the moment the
            // solver is created.
            solver = new AsterSolver(solverPath, aModel, studyFile, thfFilename, useCustomSolver)
            {
                IgnoreWarnings = m_AutoCloseUI
            };

            // Passes true here, unlike the result-reading path in GetSolution. A negative return
            // stops the run.
            if (solver.BuildAnalysisModel(true) < 0)
            {
                return false;
            }

            // Any nonzero result from the solver run counts as failure. The solver is disposed and
            // Solution stays null.
            if (solver.Run() != 0)
            {
                solver.Dispose();
                return false;
            }

            Solution = solver;
            return true;
        }

        /// <summary>
        /// Disposes the current Aster Solution
        /// </summary>
        public void DisposeSolution()
        {
            // Solution keeps its reference after disposal; Run or LoadSolution replaces it later.
            Solution?.Dispose();
        }

        /// <summary>
        /// Provides the result file extensions.
        /// </summary>
        public List<string> GetResultFileExtensions()
        {
            // Returns a new list of seventeen extension constants on each call, so callers may
            // change it without affecting later calls.
            return new List<string>() { Annotations.EXE_NAP_3B306227, Annotations.EXE_NAP_5B663A35, Annotations.EXE_NAP_4565384B, Annotations.EXE_NAP_7D5A3B07, Annotations.EXE_NAP_5258445F, Annotations.EXE_NAP_565E5E43, Annotations.EXE_NAP_65264156, Annotations.EXE_NAP_49354E50, Annotations.EXE_NAP_5B414541, Annotations.EXE_NAP_445E3C5C, Annotations.EXE_NAP_71163177, Annotations.EXE_NAP_39575D4B, Annotations.EXE_NAP_38634361, Annotations.EXE_NAP_33664F7A, Annotations.EXE_NAP_356A6439, Annotations.EXE_NAP_442E6137, Annotations.EXE_NAP_29287F74 };
        }

        /// <summary>
        /// Setting Automatic Closing the Solver Window.
        /// </summary>
        public void SetAutoCloseWindow(bool aValue)
        {
            // Read only when Run creates a solver, so a change affects the next run, not one
            // already created.
            m_AutoCloseUI = aValue;
        }

        /// <summary>
        /// Checks whether the piping code edition is supported.
        /// </summary>
        public bool SupportPipingCode(char aCodeId, int aEditionId)
        {
            Tuple<int, int> range;
            // An unknown code or edition 0 gives false; otherwise both bounds are inclusive. For
            // 'F' (3 to 5), edition 4 gives true and edition 6 gives false.
            if (!m_PipingCodes.TryGetValue(aCodeId, out range) || aEditionId == 0)
            {
                return false;
            }
            return aEditionId >= range.Item1 && aEditionId <= range.Item2;
        }

        /// <summary>
        /// Provides the supported piping codes
        /// </summary>
        public List<char> GetSupportedPipingCodes()
        {
            // A copy of the keys, so callers cannot change the static table.
            return new List<char>(m_PipingCodes.Keys);
        }

        /// <summary>
        /// Provides the supported editions of a piping code
        /// </summary>
        public List<int> GetSupportedPipingCodeEditions(char aCodeId)
        {
            Tuple<int, int> range;
            // An unknown code returns null rather than an empty list, unlike
            // GetSupportedAnchorCodeEditions.
            if (!m_PipingCodes.TryGetValue(aCodeId, out range))
            {
                return null;
            }
            List<int> editions = new List<int>();
            // Expands the inclusive range: 'P' (3, 4) gives [3, 4]. Zero is skipped, which matches
            // SupportPipingCode rejecting edition 0.
            for (int edition = range.Item1; edition <= range.Item2; ++edition)
            {
                if (edition != 0)
                {
                    editions.Add(edition);
                }
            }
            return editions;
        }

        /// <summary>
        /// Checks whether the structure code edition is supported.
        /// </summary>
        public bool SupportStructureCode(char aCodeId, int aEditionId)
        {
            Tuple<int, int> range;
            // Same rule as SupportPipingCode, but against the structure table: 'F' accepts 1 to 4,
            // the other keys only 1.
            if (!m_StructureCodes.TryGetValue(aCodeId, out range) || aEditionId == 0)
            {
                return false;
            }
            return aEditionId >= range.Item1 && aEditionId <= range.Item2;
        }

        /// <summary>
        /// Provides the supported structure codes
        /// </summary>
        public List<char> GetSupportedStructureCodes()
        {
            return new List<char>(m_StructureCodes.Keys);
        }

        /// <summary>
        /// Provides the supported editions of a structure code
        /// </summary>
        public List<int> GetSupportedStructureCodeEditions(char aCodeId)
        {
            Tuple<int, int> range;
            // An unknown code returns null.
            if (!m_StructureCodes.TryGetValue(aCodeId, out range))
            {
                return null;
            }

            List<int> editions = new List<int>();
            // Expands the inclusive range: 'F' (1, 4) gives [1, 2, 3, 4], and 'A' gives [1].
            for (int edition = range.Item1; edition <= range.Item2; ++edition)
            {
                if (edition != 0)
                {
                    editions.Add(edition);
                }
            }

            return editions;
        }

        /// <summary>
        /// Provides the supported anchor codes
        /// </summary>
        public List<char> GetSupportedAnchorCodes()
        {
            // Anchor codes are fixed here rather than kept in a range table.
            return new List<char>() { 'E' };
        }

        /// <summary>
        /// Provides the supported editions of an anchor code
        /// </summary>
        public List<int> GetSupportedAnchorCodeEditions(char aCodeId)
        {
            // Unknown codes get an empty list rather than null; 'E' gives [1].
            List<int> editions = new List<int>();
            if (aCodeId == 'E')
            {
                editions.Add(1);
            }
            return editions;
        }

        /// <summary>
        /// Create and show an interactive validation window.
        /// </summary>
        public void ShowValidation()
        {
            string directoryPath;
            IObdanixSettingsController settingsController;
            bool useCustomSolver;

            directoryPath = m_Application.GetValidationDirectory();
            // With no validation directory configured, a translated message is shown and no dialog
            // opens.
            if (directoryPath == "")
            {
                MessageBox.Show(m_Application.GetTranslated(Annotations.PRICE_NAP_565A3639));
                return;
            }

            settingsController = m_Application.GetSettingsController();
            if (settingsController == null)
            {
                return;
            }

            // Same solver selection as in Run, but the path is passed to the dialog without any
            // empty or existence check.
            useCustomSolver = (string)settingsController.GetSettingValue(Annotations.EXE_NAP_4F495F69, Annotations.PRICE_NAP_4839695A) == Annotations.EXE_NAP_3F404B75;
            string solvePath = (string)settingsController.GetSettingValue(Annotations.EXE_NAP_4F495F69, (useCustomSolver ? Annotations.PRICE_NAP_5E6B7040 : Annotations.PRICE_NAP_05595C5B));
            var version = m_Application.GetApplicationVersion();
            // Validation files sit in a subfolder named after the application version, and the
            // version is also passed to the dialog.
            directoryPath = Path.Combine(directoryPath, version);
            string resCaseFilePath = "";
            // Each case file path stays empty when the matching module is unavailable, and
            // AsterValidation receives the empty string.
            if (m_Application.CanUseModule(ObdanixModule.PressureVessel))
            {
                resCaseFilePath = Path.Combine(directoryPath, Annotations.EXE_NAP_66627868);
            }
            string commdTransferPath = "";
            if (m_Application.CanUseModule(ObdanixModule.Piping))
            {
                commdTransferPath = Path.Combine(directoryPath, Annotations.EXE_NAP_476A7944);
            }
            AsterValidation validationDialog = new AsterValidation(solvePath, useCustomSolver, version, resCaseFilePath, commdTransferPath);
            // Modal: this call blocks until the dialog closes.
            validationDialog.ShowDialog();
        }

        #endregion Public Methods
    }
}
