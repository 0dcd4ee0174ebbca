namespace Obdanix.Reporting
{
    /// <summary>
    /// Placeholder keys that the filler answers itself (study name, analysis name, 3D screenshot).
    /// </summary>
    public static class ReportingKey
    {
        public const string Key_STUDY = "STUDY";
        public const string Key_ANALYSIS = "ANALYSIS";
        public const string Key_SCREENSHOT = "SCREENSHOT";
    }

    /// <summary>
    /// Image format named for the screenshots put into a report.
    /// </summary>
    public static class ReportingExtension
    {
        public const string png = "png";
    }

    /// <summary>
    /// The per-study settings file ends with JSON_FILE; a generated report gets REPORT_EXTENSION.
    /// </summary>
    public static class ReportingConstant
    {
        public const string JSON_FILE = "_Reporting.json";
        public const string REPORT_EXTENSION = ".docx";
    }
}
