namespace Obdanix.Licensing
{
    /// <summary>
    /// Start-up hook of the obfuscator that the licence runtime's static constructors call; there
    /// is nothing to prepare.
    /// </summary>
    internal static class ItemPageLicense
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
