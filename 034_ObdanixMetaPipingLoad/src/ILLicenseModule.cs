/// <summary>
/// Declares an empty internal class that has no members and no behavior.
/// </summary>
internal class ILLicenseModule
{
}
