/*
 * Constructing an instance initializes the role schema policy, and the two static methods return
 * the fixed values true and false.
 */
using System.Runtime.CompilerServices;
using Obdanix.Home.Explorer.Polices;

internal class ILLicenseModule
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ILLicenseModule()
    {
        RoleSchemaPolicy.Initialize();
    }

    internal static bool PushProccesor()
    {
        return true;
    }

    internal static bool CloneProccesor()
    {
        return false;
    }
}
