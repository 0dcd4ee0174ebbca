namespace Obdanix.FEA
{
    /// <summary>
    /// The reducer configuration's hidden labels (group names, units separator), which no file
    /// holds: the called signature only, so each is empty. Nothing is decoded.
    /// </summary>
    internal static class ModelVisitor
    {
        internal static string GetVersion()
        {
            return "";
        }
    }
}
