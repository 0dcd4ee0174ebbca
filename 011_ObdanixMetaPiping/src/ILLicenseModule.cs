/*
 * Declares an empty internal class whose constructor is never inlined.
 */
#pragma warning disable

using System.Runtime.CompilerServices;

internal class ILLicenseModule
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ILLicenseModule()
    {
    }
}
