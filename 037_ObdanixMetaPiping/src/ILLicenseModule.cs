/// <summary>
/// Two fixed flags: StartError always returns true, CalcError always returns false.
/// </summary>
internal class ILLicenseModule
{
    internal static bool StartError() {
        return true;
    }

    internal static bool CalcError() {
        return false;
    }
}
