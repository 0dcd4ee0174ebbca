using Obdanix.SDK;
using System.Collections.Generic;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Callbacks for changes in the result selection: mode or load case, stress id, result type and
    /// loadset.
    /// </summary>
    public interface IObdanixAnalysisObserver
    {
        void ModeOrLoadCaseValueChanged(int aModeOrLoadCaseValue);
        void StressIdChanged(int aStressId);
        void ResultTypeChanged(ResultType aResultType);
        void LoadsetChanged(int aLoadset);
    }

    public interface IObdanixCommandObserver
    {
        void SetCommandController(CommandController aCommandController);
        void ModelChangedByCommand(Model aModel, BaseCommand aCommand);
    }
    
    public interface IObdanixFEAAnalyzer
    {
        object GetTemplateByFileExtension(string aFileExtension);
        bool IsObjectValidForTemplate(object aFEATemplate, object aObject);
        /// <summary>
        /// Returns key/value results produced by the analysis window. aKeepOnlyReport asks the
        /// analyzer to keep only the report output.
        /// </summary>
        Dictionary<string, string> ShowWindow(ObdanixModule aModule, Model aModel, IMechanicalSolution aSolution, int aModeOrLoadCaseValue, object aFEATemplate, int aConfigurationIndex, string aStudyName, string aStudyDirectory, string aAnalyzeName, string aWorkingDirectory, Dictionary<string, string> aOptions, bool aKeepOnlyReport);
    }

    public interface IObdanixMechanicalSolutionObserver
    {
        void MechanicalSolutionChanged(IMechanicalSolution solution, SolutionState aState);
    }
    
    public interface IObdanixMetalExporter
    {
        void ExportMetal(Model aModel, string aExportFilename, List<string> aExportOptions);
    }

    public interface IObdanixMetalLoader
    {
        void LoadMetal(string Filename, ObdanixModule aStudyType, string aSolverName);
    }

    public interface IObdanixModelObserver
    {
        void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false);
    }

    /// <summary>
    /// Codes are identified by one character plus an integer edition. SupportPipingCode should
    /// agree with the two list methods.
    /// </summary>
    public interface IObdanixPipingCodeObserver
    {
        bool SupportPipingCode(char aCodeId, int aEditionId);
        List<char> GetSupportedPipingCodes();
        List<int> GetSupportedPipingCodeEditions(char aCodeId);
    }
    
    public interface IObdanixSolver
    {
        bool IsCompatible(ObdanixModule aModule);
        string GetSolverName();
        BitmapImage GetLogo();
        IMechanicalSolution GetSolution(Model aModel, string aStudyDirectory);
        bool LoadSolution(Model aModel, string aStudyDirectory);
        /// <summary>
        /// An empty aTHFFilename means no file of that kind is supplied for this run.
        /// </summary>
        bool Run(Model aModel, string aStudyDirectory, string aTHFFilename = "");

        /// <summary>
        /// Holds the solution that is current after GetSolution, LoadSolution or Run.
        /// DisposeSolution releases it.
        /// </summary>
        IMechanicalSolution Solution { get; }
        void DisposeSolution();
        List<string> GetResultFileExtensions();
        void SetAutoCloseWindow(bool aValue);
    }
    
    public interface IObdanixSolverValidation
    {
        void ShowValidation();
    }

    public interface IObdanixStructureCodeObserver
    {
        bool SupportStructureCode(char aCodeId, int aEditionId);
        List<char> GetSupportedStructureCodes();
        List<int> GetSupportedStructureCodeEditions(char aCodeId);
        List<char> GetSupportedAnchorCodes();
        List<int> GetSupportedAnchorCodeEditions(char aCodeId);
    }

    
} // Namespace
