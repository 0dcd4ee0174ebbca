/*
 * A class whose constructor makes one static call, plus two static methods that return fixed true
 * and false values.
 */
using Obdanix.Home.Script.Dictionaries;
using System.Runtime.CompilerServices;

internal class ILLicenseModule
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ILLicenseModule() => RepositoryAuthenticationDic.SLV0fFIsptsZtjvFft17();

    internal static bool StartProccesor() => true;

    internal static bool ConcatProccesor() => false;
}
