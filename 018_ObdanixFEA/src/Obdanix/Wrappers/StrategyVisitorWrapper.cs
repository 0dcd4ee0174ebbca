namespace Obdanix.Wrappers
{
    /// <summary>
    /// The FEA part's hidden-string table (file suffixes, solver keywords, messages, resource
    /// names), which no file holds: the called signatures only. Nothing is decoded: a string is
    /// empty, a flag is false.
    /// </summary>
    internal static class StrategyVisitorWrapper
    {
        /// <summary>A hidden string of the FEA part; none is decoded.</summary>
        internal static string HiddenString(int index)
        {
            return "";
        }

        /// <summary>A hidden flag of the FEA part; none is decoded.</summary>
        internal static bool CreateModel(int index)
        {
            return false;
        }
    }
}
