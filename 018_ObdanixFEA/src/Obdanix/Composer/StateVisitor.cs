namespace Obdanix.Composer
{
    /// <summary>
    /// Holds no state that is ever used; both methods are empty, so calling them has no effect.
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
    }
}
