/*
 * Creating an instance only runs one ProcessFactory call from its constructor; the class keeps no
 * state.
 */
#region Using Directives
using System.Runtime.CompilerServices;
using Obdanix.Common;
#endregion Using Directives

#region ILLicenseModule
internal class ILLicenseModule
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ILLicenseModule()
    {
        ProcessFactory.SLV0fFIsptsZtjvFft17();
    }
}
#endregion ILLicenseModule
