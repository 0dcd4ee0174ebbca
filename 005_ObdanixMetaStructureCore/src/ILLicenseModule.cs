/// <summary>
/// Constructing an instance ensures dispatcher initialization; the two static methods return fixed
/// true and false.
/// </summary>
internal class ILLicenseModule
{
    public ILLicenseModule() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }
    internal static bool GetStruct() { return true; }
    internal static bool AddStruct() { return false; }
}
