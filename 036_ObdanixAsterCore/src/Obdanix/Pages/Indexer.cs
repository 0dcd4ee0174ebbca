namespace Obdanix.Aster.Core.Pages
{
    /// <summary>
    /// Start-up hook of the obfuscator that the solver's query classes call in their constructors;
    /// there is nothing to prepare.
    /// </summary>
    internal static class Indexer
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
