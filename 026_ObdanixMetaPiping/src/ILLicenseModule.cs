/// <summary>
/// License module.
/// </summary>
internal class ILLicenseModule
{
}
