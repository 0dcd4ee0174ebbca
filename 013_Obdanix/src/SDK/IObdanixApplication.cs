/*
 * Defines the contract between the host application and its plug-ins. IObdanixApplication is what
 * the host exposes, and several smaller interfaces deal with startup arguments, closing, data
 * sources, databases, keys, messages and pages. The enums supply the shared numbers for control
 * kinds, study modules and help topics. Enum values are compiled into consuming code as numbers,
 * so changing a member's value, or inserting a member before implicitly numbered ones, changes
 * what other assemblies read.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.SDK
{
    /// <summary>
    /// Implementations hand out WPF objects such as the Window from GetMainWindow and take
    /// HelpTopic and ObdanixModule values, so a plug-in built against this interface needs the same
    /// enum numbering as the host.
    /// </summary>
    public interface IObdanixApplication
    {
        string GetTranslated(string RefText);
        string GetExtensionsDirectory();
        string GetSettingsDirectory();
        string GetDatasDirectory();
        void SetDatasDirectory(string aDataDirectory);
        string GetCurrentProjectDirectory();
        string GetValidationDirectory();
        string GetApplicationVersion();
        IObdanixSettingsController GetSettingsController();
        void SetWindowTitle(string aTitle);
        bool InvokeControl(string aKey);
        bool StartedFromVisualStudio();
        void ShowHelp();
        /// <summary>
        /// HelpTopic is an int-based enum, so the signature also accepts a cast number that matches
        /// no named topic.
        /// </summary>
        void SetHelpTopic(HelpTopic aHelpTopic);
        HelpTopic GetHelpTopic();
        bool IsConnectedToInternet();
        void AddImportableExtension(string aExtension, string aRegistryKeyName, string aFileDescription);
        object CreateNewFileHierarchyPage();
        /// <summary>
        /// Takes an ObdanixModule, so an alias such as Piping or PipeStress makes the same call as
        /// MetaPiping.
        /// </summary>
        bool CanUseModule(ObdanixModule aModule);

        Window GetMainWindow();
        /// <summary>
        /// The default "" is compiled into each caller, so changing it here affects only callers
        /// rebuilt afterwards, and implementations see "" whenever a caller leaves the argument
        /// out.
        /// </summary>
        string GetPythonDLL(string aPythonVersion = "");
    }

    public interface IObdanixApplicationArgumentObserver
    {
        void ApplicationStartedWithArgument(string[] aArgs);
        void DistantStudyCreated(string aProjectName, string aDistantStudyDirectory);
    }

    public interface IObdanixCloseApplicationObserver
    {
        /// <summary>
        /// aMessage is an out parameter, so every implementation must assign it on every return
        /// path, even when it returns true.
        /// </summary>
        bool CanCloseApplication(out string aMessage);
        void ApplicationClosed();
    }

    

    public interface IObdanixDataSourceObservable
    {
        string GetCurrentProjectsDirectory();
    }

    public interface IObdanixDatabaseObserver
    {
        List<string> GetDatabaseTabNames();
        bool SelectDatabaseTab(string aDatabaseTabName, Frame aContentFrame);
        void InitialiseDatabaseHierarchyPage(string aDatabaseTabName, Page aFileHierarchyPage);
    }

    public interface IObdanixDatasObserver
    {
        void CurrentDataSourceChanged(string NewDataSourceDirectory);
    }

    public interface IObdanixKeyEventObserver
    {
        void DetectedKeyDown(System.Windows.Input.KeyEventArgs aKeyEventArgs);
        void DetectedKeyUp(System.Windows.Input.KeyEventArgs aKeyEventArgs);
    }

    public interface IObdanixMessageObserver
    {
        string DecodeExternalMessage(string aMessage);
    }

    public interface IObdanixPageObservable
    {
        void ShowPage(System.Windows.Controls.Page aPage, string aPageName);  
        /// <summary>
        /// Both members take the ribbon tab name as their key.
        /// </summary>
        string GetLasPageNameByTabName(string aRibbonTabName);
        void SetPageNameByTabName(string aRibbonTabName, string aPageName);
    }

    /// <summary>
    /// No member has an explicit number, so each takes its position from 0: Text is 0, Memo 7,
    /// BUTTON 8 and _4 42. Inserting or reordering a member renumbers every member after it.
    /// </summary>
    public enum ControlType
    {
        Text,
        Edit,
        Combo,
        File,
        Button,
        /// <summary>
        /// Checkbox (5) and CheckBox (12) differ only by case but are separate values, as are
        /// ComboBox (14) and Combobox (15), so comparing or parsing names must be case-sensitive to
        /// keep them apart.
        /// </summary>
        Checkbox,
        Image,
        Memo,

        // Names the parts use.
        BUTTON,
        Base,
        ButtonAndTextbox,
        COMBOBOX,
        CheckBox,
        ColorList,
        ComboBox,
        Combobox,
        Combobox_Grade,
        Combobox_Sync,
        Decimal,
        Editable,
        IMAGE,
        Info,
        InputTextBox,
        LABEL,
        LABEL_TEXT,
        Label,
        /// <summary>
        /// None is 26 here, an ordinary member rather than zero; default(ControlType) is Text.
        /// </summary>
        None,
        Nonselected,
        Numeric,
        Pictogram,
        RoleImage,
        RoleItem,
        RoleParagraph,
        TEXTBLOCK,
        TEXTBOX,
        TextBlock,
        TextBox,
        TextBoxEditX,
        Textbox,
        /// <summary>
        /// These are names, not their digits: _0 is 39, _1 40, _2 41 and _4 42.
        /// </summary>
        _0,
        _1,
        _2,
        _4,
    }

    /// <summary>
    /// All = -1 sits outside the module values. The other members keep the same numbers as
    /// ObdanixModule (0 and 1), so casts between the two agree.
    /// </summary>
    public enum ObdanixModuleFilter
    {
        All = -1,
        MetaPiping,
        MetaStructure,

        // Names the parts use.
        MekometerModule,
        /// <summary>
        /// Numbering runs on after MetaStructure: MekometerModule 2, None 3, SpecialCasesModule 4,
        /// kPipingSystem 5. ObdanixModule gives MekometerModule 13, SpecialCasesModule 20,
        /// kPipingSystem 25 and None 0, so only MetaPiping and MetaStructure line up by number.
        /// </summary>
        None,
        SpecialCasesModule,
        kPipingSystem,

        // The same filters under the names the parts use.
        ALL = All, AllModules = All,
        FILTER_PIPING = MetaPiping, kPiping = MetaPiping,
        MetaInformation = MetaStructure,
    }
    /// <summary>
    /// A study is a piping study (MetaPiping) or a structure study (MetaStructure); these two
    /// numbers are saved in the project files. The other spellings that the parts use for the
    /// same study types are aliases of them.
    /// </summary>
    public enum ObdanixModule
    {
        MetaPiping,
        MetaStructure,

        // Names the parts use, each a meaning of its own.
        Application,
        /// <summary>
        /// Numbering runs on from MetaStructure: Application is 2, Basic 3, NONE 16, Unknown 21 and
        /// kPipingSystem 25.
        /// </summary>
        Basic,
        CE,
        Composite,
        Dynamic,
        Editor,
        FLEXIBILITY,
        GeometricModelManager,
        HSE,
        InterPT_LTM,
        MD,
        MekometerModule,
        MetaPipingProjectGeneration,
        MetaPipingTypical,
        NONE,
        PIPERELIEFVALVE18TH,
        PressureVessel,
        Spec3D,
        SpecialCasesModule,
        Unknown,
        eHull,
        eLoads,
        kAster,
        kPipingSystem,

        // The piping study: the conception, project and solver plug-ins (PCF, PipeStress,
        // Pipsys) test for it, and Core hands it for a model that is linked to no study.
        Piping = MetaPiping, PIPING = MetaPiping, METAPIPING = MetaPiping, META_PIPING = MetaPiping,
        Metapiping = MetaPiping, OBDANIX_PIPING = MetaPiping, Pipng = MetaPiping, eMetaPiping = MetaPiping,
        PipingAnalysis = MetaPiping, CONCEPTION = MetaPiping, ProjectRepository = MetaPiping,
        /// <summary>
        /// None is an alias of MetaPiping with the value 0, while NONE is the separate member 16,
        /// although the two names differ only by case; default(ObdanixModule) is MetaPiping.
        /// </summary>
        MetaPiping_Core = MetaPiping, None = MetaPiping, MP_PIPINGMODEL = MetaPiping,
        metaPipingCore = MetaPiping, CwMetaPiping = MetaPiping, MetaPiping_AdjustPipingInstance = MetaPiping,
        BaseTechnology = MetaPiping, Plant3D = MetaPiping, Pipe = MetaPiping, Stress = MetaPiping,
        STRESS = MetaPiping, PipeStress = MetaPiping, Pipsys = MetaPiping, kPiping = MetaPiping,

        // The structure study.
        Structure = MetaStructure, STRUCTURE = MetaStructure, META_STRUCTURE = MetaStructure,
        /// <summary>
        /// Enum.GetName(typeof(ObdanixModule), 1) may return any of these spellings, so code that
        /// saves names rather than numbers can't rely on which one comes back.
        /// </summary>
        Structure3D = MetaStructure, metaPipingCad = MetaStructure, Pipeline = MetaStructure,
        MetaPiping_Project = MetaStructure, Python = MetaStructure, Streamline3D = MetaStructure,
        ILineSubmodel = MetaStructure, Concrete = MetaStructure, SPECIFICATION_BROWSER = MetaStructure,
        Beam = MetaStructure, Specification = MetaStructure, Metainformation = MetaStructure,
    }

    /// <summary>
    /// Values are grouped in hundreds by area: databases 330 to 339, piping modelling 400 to 441,
    /// structure 450 to 474, piping loads 500 to 511, structure loads 550 to 559, and reviews 600
    /// to 617 and 650 to 659.
    /// </summary>
    public enum HelpTopic
    {
        /// <summary>
        /// The value is 0, so default(HelpTopic) and an unset field read as this topic.
        /// </summary>
        MetaPiping = 000,
        Explorer = 100,
        Monitoring = 110,
        Python = 200, 
        Settings = 300,
        Sources = 310,
        General = 320,

        DBMaterials     = 330,     
        DBPiping        = 331,     
        DBComponents    = 332,     
        DBSupports      = 333,     
        DBSpectra       = 334,     
        DBBeamSections  = 335,     
        DBFasteners     = 336,     
        DBBolts         = 337,     
        DBRatings       = 338,     
        DBClamps        = 339,    

        Specifications = 350,
        Templates = 360,

        Piping = 400,
        PipingData = 401,
        PipingOptions = 402,
        PipingNode = 403,
        PipingDraw = 404,
        PipingBend = 405,
        PipingReducer = 406,
        PipingTee = 407,
        PipingFlange = 408,
        PipingValve = 409,
        PipingRigid = 410,
        PipingBellow = 411,
        PipingSpring = 412,
        PipingSocket = 413,
        PipingStructural = 414,
        PipingBeam = 415,
        PipingMatrix = 416,
        PipingOrientation = 417,
        PipingRestraint = 418,
        PipingSelection = 419,
        PipingMeasure = 420,
        PipingCut = 421, 
        PipingMerge = 422, 
        PipingNodeSif = 423,
        PipingBodySif = 424,
        PipingMoveNodes = 425,
        PipingMoveElements = 426,
        PipingChangeLength = 427,
        PipingChangeDirection = 428,
        PipingCopyElementsT = 429,
        PipingCopyElementsR = 430,
        PipingCopyElementsM = 431,
        PipingPropertyTemp = 432,
        PipingPropertyDesign = 433,
        PipingPropertyCode = 434,
        PipingPropertySoil = 435,
        PipingPropertyStress = 436,
        PipingPropertySection = 437,
        PipingPropertyEnd = 438,
        PipingTabPython = 439,
        PipingTabFreeEditor = 440,
        PipingTabLayer = 441,

        Structure = 450,
        StructureData = 451,
        StructureOptions = 452,
        StructureDraw = 453,
        StructureNode = 454,
        StructureRigid = 455,
        StructureSpring = 456,
        StructureMatrix = 457,
        StructureRestraint = 458,
        StructureAdjacent = 459,
        StructureLink = 460,
        StructureMeasure = 461,
        StructureCut = 462,
        StructureMerge = 463,
        StructureMoveNodes = 464,
        StructureMoveElements = 465,
        StructureChangeLength = 466,
        StructureChangeDirection = 467,
        StructureCopyT = 468,
        StructureCopyR = 469,
        StructureCopyM = 470,
        StructurePropertySection = 471,
        StructureTabPython = 472,
        StructureTabLayer = 473,
        StructureTabEditor = 474,

        LoadsPiping = 500,
        LoadsPipingTree = 501,
        LoadsPipingStatic = 502,
        LoadsPipingThermal = 503,
        LoadsPipingSpectra = 504,
        LoadsPipingPrimary = 505,
        LoadsPipingSecondary = 506,
        LoadsPipingHistoryEvent = 507,
        LoadsPipingHistoryCase = 508,
        LoadsPipingCombi = 509,
        LoadsPipingCombiStress = 510,
        LoadsPipingLoadset = 511,
        LoadsStructure = 550,
        LoadsStructureTree = 551,
        LoadsStructureStatic = 552,
        LoadsStructureExternal = 553,
        LoadsStructureSpectra = 554,
        LoadsStructurePrimary = 555,
        LoadsStructureSecondary = 556,
        LoadsStructureHistoryEvent = 557,
        LoadsStructureHistoryCase = 558,
        LoadsStructureCombi = 559,

        ReviewPiping = 600,
        ReviewPipingMeasure = 601,
        ReviewPipingNode = 602,
        ReviewPipingElement = 603,
        ReviewPipingSection = 604,
        ReviewPipingMaterial = 605,
        ReviewPipingRestraint = 606,
        ReviewPipingTee = 607,
        ReviewPipingEnd = 608,
        ReviewPipingMass = 609,
        ReviewPipingLocal = 610,
        ReviewPipingSpec = 611,
        ReviewPipingSif = 612,
        ReviewPipingStress = 613,
        ReviewPipingSoil = 614,
        ReviewPipingCode = 615,
        ReviewPipingTemp = 616,
        ReviewPipingCondition = 617,
        ReviewStructure = 650,
        ReviewStructureMeasure = 651,
        ReviewStructureNode = 652,
        ReviewStructureElement = 653,
        ReviewStructureSection = 654,
        ReviewStructureMaterial = 655,
        ReviewStructureRestraint = 656,
        ReviewStructureMass = 657,
        ReviewStructureLocal = 658,
        ReviewStructureLink = 659,

        AnalysisPiping = 700,
        AnalysisStructure = 725,

        FEAPlate = 750,
        FEAPipe = 760,
        FEABend = 770,
        FEAReducer = 780,


        Reporting = 800,

        Supervisor = 900,

        Project = 1000,
        StudyPiping = 1050,
        /// <summary>
        /// The members after StudyStructure have no explicit value and count on from it:
        /// BeamSpecification_dialog is 1101, CONCRETE_STUDY_CODE_LOAD 1102 and TopicPythonPage
        /// 1202. A new explicit topic in 1101 to 1202 would collide with one of them, and inserting
        /// a name in that list shifts every later one.
        /// </summary>
        StudyStructure = 1100,

        // Names the parts use.
        BeamSpecification_dialog,
        CONCRETE_STUDY_CODE_LOAD,
        CONCRETE_STUDY_CODE_LOAD_LOADCASE,
        CP_CopyPage_1,
        CP_CopyPage_2,
        CP_CopyPage_3,
        ChangeLengthButton,
        CopyButton,
        CutButton,
        DataSourceExplorer,
        DataSourceExplorerSettings,
        DatabaseHierarchyBeam,
        DatabaseHierarchyBolt,
        DatabaseHierarchyClamp,
        DatabaseHierarchyComponent,
        DatabaseHierarchyFastener,
        DatabaseHierarchyMaterial,
        DatabaseHierarchyPiping,
        DatabaseHierarchyRating,
        DatabaseHierarchySpectra,
        DatabaseHierarchySupport,
        DesignCalculationFunctionsChangeMetaPipingElementLength,
        DesignCalculationFunctionsChangeMetaPipingElementLengthUsingDirection,
        DesignCalculationFunctionsChangePlantElementLength,
        DesignCalculationFunctionsChangePlantElementLengthUsingDirection,
        DesignConditionsButton,
        E3DCreatorPluginsReporting,
        ELEMENT_BEAM,
        ELEMENT_BELLOW,
        ELEMENT_BRANCH,
        ELEMENT_ELBOW,
        ELEMENT_FLANGE,
        ELEMENT_MATRIX,
        ELEMENT_NODE,
        ELEMENT_PIPE,
        ELEMENT_REDUCER,
        ELEMENT_RESTRAINT,
        ELEMENT_RIGID,
        ELEMENT_SOCKET,
        ELEMENT_SPRING,
        ELEMENT_STRUCTURAL,
        ELEMENT_VALVE,
        EndConditionsButton,
        GridEditorPlugin,
        H_MP_COMMON_REPOSITION,
        H_MP_OBJ_NODES,
        ISO_CopyPage_1,
        ISO_CopyPage_2,
        ISO_CopyPage_3,
        METAPIPING_ANALYSIS_TOP,
        METAPIPING_RESULTS,
        MeasureButton,
        MergeButton,
        MoveNodesButton,
        PIPE_STUDY_CODE_LOAD,
        PIPE_STUDY_CODE_LOAD_LOADCASE,
        Page_Metal_Editor,
        PipelinePropiedadesDataset,
        PipelinePropiedadesDatasetElements,
        PipelinePropiedadesDatasetLocalCoordinates,
        PipelinePropiedadesDatasetLumpedMasses,
        PipelinePropiedadesDatasetMaterial,
        PipelinePropiedadesDatasetNodeLinks,
        PipelinePropiedadesDatasetNodesCoordinates,
        PipelinePropiedadesDatasetRestraints,
        PipelinePropiedadesDatasetSections,
        PipelinePropiedadesMeasureDistance,
        PipingCodeButton,
        PipingModelOptions,
        PropiedadesDataset,
        PropiedadesDatasetDesignConditions,
        PropiedadesDatasetElements,
        PropiedadesDatasetEndConditions,
        PropiedadesDatasetLocalCoordinates,
        PropiedadesDatasetLumpedMasses,
        PropiedadesDatasetMaterial,
        PropiedadesDatasetNodesCoordinates,
        PropiedadesDatasetPipingCodes,
        PropiedadesDatasetRestraints,
        PropiedadesDatasetRoomTemperatures,
        PropiedadesDatasetSections,
        PropiedadesDatasetSif,
        PropiedadesDatasetSoils,
        PropiedadesDatasetSpecifications,
        PropiedadesDatasetStressOnOff,
        PropiedadesDatasetTees,
        PropiedadesMeasureDistance,
        RoomTemperatureButton,
        ScriptHelp,
        Scripting,
        SecondSifButton,
        SectionButton,
        SettingsParametersPage,
        SettingsSettingsPage,
        SifButton,
        SoilButton,
        Specification_Library_Settings,
        Specification_dialog,
        StressButton,
        StructureModelOptions,
        TopicPage,
        TopicPythonPage,
    }

    
}
