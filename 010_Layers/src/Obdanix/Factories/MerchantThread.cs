namespace Obdanix.Factories
{
    /// <summary>
    /// The layer part's hidden-string getter. Its table is not in the project: it decodes
    /// nothing and every string is empty.
    /// </summary>
    internal static class MerchantThread
    {
        internal static string HiddenString(int id)
        {
            return string.Empty;
        }
    }
}
