/// <summary>
/// Declares an internal class that has no members and no behavior.
/// </summary>
internal class ILLicenseModule
{
}
