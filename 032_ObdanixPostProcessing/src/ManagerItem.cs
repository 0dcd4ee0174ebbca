namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Start-up hook of the obfuscator that the PostProcessor and FlangeGroupResult constructors
    /// call; there is nothing to prepare.
    /// </summary>
    internal static class ManagerItem
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
