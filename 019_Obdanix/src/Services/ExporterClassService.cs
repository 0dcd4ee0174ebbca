namespace Obdanix.Services
{
    /// <summary>
    /// Initialize and CountEvent have empty bodies, so calling them changes nothing.
    /// </summary>
    internal class ExporterClassService
    {
        private static bool m_StubTag;

        internal static void Initialize()
        {
        }

        internal static void CountEvent(string name)
        {
        }
    }
}
