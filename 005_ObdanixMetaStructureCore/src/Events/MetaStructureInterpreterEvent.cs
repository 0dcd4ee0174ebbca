namespace Obdanix.MetaStructure.Core.Events
{
    /// <summary>
    /// The start-up hook the structure file's general settings call when they are created; no file
    /// holds it. Called signature only: there is nothing to start.
    /// </summary>
    internal static class MetaStructureInterpreterEvent
    {
        internal static void MetaStructureEngineCopyEventHandler()
        {
        }
    }
}
