namespace Obdanix.MetaPiping.Draw.Descriptors
{
    /// <summary>
    /// The part's hidden-string and hidden-flag getters. Their table is not in the project: they
    /// decode nothing, a string is empty and a flag is false.
    /// </summary>
    internal static class TokenizerProcessDescriptor
    {
        internal static string HiddenString(int id)
        {
            return string.Empty;
        }

        internal static bool ValidateExporter(int id)
        {
            return false;
        }
    }
}
