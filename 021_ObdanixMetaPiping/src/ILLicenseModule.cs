/*
 * Holds a constructor that calls ValDatabaseConfig.SCValEngineReponse, and two static methods
 * returning fixed values: SetMock true, ExcludeMock false.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using System.Runtime.CompilerServices;

internal class ILLicenseModule
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ILLicenseModule()
    {
        ValDatabaseConfig.SCValEngineReponse();
    }

    internal static bool SetMock()
    {
        return true;
    }

    internal static bool ExcludeMock()
    {
        return false;
    }
}
