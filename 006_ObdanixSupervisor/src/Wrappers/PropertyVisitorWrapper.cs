namespace Obdanix.Wrappers
{
    /// <summary>
    /// The Supervisor's hidden-string table (node tags, dialog texts, name pattern, file extension),
    /// which no file holds: the called signature only. Nothing is decoded.
    /// </summary>
    internal static class PropertyVisitorWrapper
    {
        /// <summary>A hidden string of the workflow page; none is decoded.</summary>
        internal static string HiddenString(int aIndex)
        {
            return "";
        }
    }
}
