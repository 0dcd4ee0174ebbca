namespace Obdanix.Composer
{
    /// <summary>
    /// Holds no state that is ever used; its methods are empty, so calling them has no effect.
    /// </summary>
    class StateVisitor
    {
        private static bool dispatcherVisitor;
        internal static void Initialize()
        {
        }
        internal static void PatchModel(string value)
        {
        }
        /// <summary>Start-up hook of the obfuscator that the resources and settings call.</summary>
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
