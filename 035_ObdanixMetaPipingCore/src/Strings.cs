namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Text constants: the keys of the section lists in saved models (a section is written with
    /// its class name, which the reader compares with IdPipeSection and IdBeamSection), the marker
    /// of nodes named after the nodes they join, and the settings of the result file viewer.
    /// The cell formats and flags of the RCC-MRx fatigue report are hidden texts of the product:
    /// they are empty here, so those report cells stay blank.
    /// </summary>
    public static class Strings
    {
        public const string IdTypeName = "TypeName";
        public const string IdSectionTag = "SectionTag";
        public const string IdCatalogSection = "CatalogSection";
        public const string IdPipeSection = "PipeSection";
        public const string IdBeamSection = "BeamSection";

        /// <summary>Joins the names of the nodes a generated node stands for ("10-20").</summary>
        public const string IdRigidModelWithNoPiping = "-";

        public const string Separator = "";
        public const string Error = "";
        public const string TinyNumber = "";
        public const string ConversionToC1 = "";
        public const string ConversionToS3 = "";

        /// <summary>Result files are read as Latin-1, which accepts any byte.</summary>
        public const string DefaultEncoding = "iso-8859-1";
        public const string IniExtension = ".ini";
        public const string LoggerGlobals = "";
        /// <summary>Page number and page count.</summary>
        public const string InitPage = "{0} / {1}";
        /// <summary>Result files are laid out in columns, so they are shown in a fixed-width font.</summary>
        public const string DocFontFamily = "Courier New";
        /// <summary>File name and print date.</summary>
        public const string ReportTitle = "{0} - {1}";
    }
}
