namespace Obdanix.FEA
{
    /// <summary>Keys of the values an analysis gives its report and its saved data.</summary>
    internal static class CommonConstants
    {
        internal const string KEY_ANALYSIS_NAME = "AnalysisName";
        internal const string KEY_CONFIGURATION_NAME = "ConfigurationName";
        internal const string KEY_ELEMENT = "Element";
        internal const string KEY_LOAD = "Load";
        internal const string KEY_MAX_DISPLACEMENT = "MaxDisplacement";
        internal const string KEY_MAX_STRAIN = "MaxStrain";
        internal const string KEY_MAX_STRESS = "MaxStress";
        internal const string KEY_MESH_SIZE = "MeshSize";
        internal const string KEY_MODEL_NAME = "ModelName";
        internal const string KEY_REPORT_FILENAME = "ReportFilename";
        internal const string KEY_STATIC_EQUILIBRIUM = "StaticEquilibrium";
        internal const string KEY_TABLE_FILENAME = "TableFilename";
        internal const string KEY_TEMPLATE_FILENAME = "TemplateFilename";
        internal const string KEY_THICKNESS = "Thickness";
    }
}
