namespace Obdanix.FEA
{
    /// <summary>Keys of the report template's placeholders that the FEA report fills.</summary>
    internal static class Tags
    {
        /// <summary>One block per line of the analysis's result list.</summary>
        internal const string rPath = "rPath";
        /// <summary>The analysis configuration: its values and properties.</summary>
        internal const string aConfig = "aConfig";
        /// <summary>The result pictures and maxima.</summary>
        internal const string rConfig = "rConfig";
        /// <summary>The table of the mesh nodes and their results.</summary>
        internal const string eConfig = "eConfig";
    }
}
