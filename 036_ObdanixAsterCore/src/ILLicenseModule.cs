/*
 * Empty class whose two static methods return fixed true and false values.
 */
using Obdanix.Helper;
using System.Security;

internal class ILLicenseModule
{
    public ILLicenseModule()
    {
    }

    internal static bool DefineConnection()
    {
        return true;
    }

    internal static bool CreateConnection()
    {
        return false;
    }
}
