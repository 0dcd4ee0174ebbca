namespace Obdanix.Home.Explorer
{
    /// <summary>
    /// Texts of the study information page. The setting, file and folder names are those the rest
    /// of the program uses: the data source's start-up script setting, the study file and its
    /// fallback (as ModelHelper opens a study), the scripts folder of the data folder and the name
    /// under which a script receives its script model. The file of a script inside its folder is a
    /// hidden string of the scripts part and is not decoded here.
    /// </summary>
    internal static class StringDefinitions
    {
        public const string STR02104 = "Y vertical";
        public const string STR02105 = "Z vertical";
        public const string STR02108 = "IPS";
        public const string STR02109 = "Metric";
        public const string STR02177_003 = "No Python runtime is available: the study script can't run.";
        public const string STR02177_096 = "Script";
        public const string STR02187 = "";
        public const string STR02188 = ".metapiping";
        public const string STR02189 = "Analysis.metapiping";
        public const string STR02190 = "metalDatas.json";
        public const string STR02191 = "scripts";
        public const string STR02192 = "";
    }

    /// <summary>The data source's start-up script setting, as ProjectExplorer registers it.</summary>
    internal static class SettingDefinitions
    {
        public const string STR02186_001 = "Data Source";
        public const string STR02186_002 = "Startup script";
    }
}
