namespace Obdanix.Services
{
    /// <summary>
    /// Start-up hook of the obfuscator that the licence provider's static constructors call; there
    /// is nothing to prepare.
    /// </summary>
    internal static class TestsFacadeService
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
