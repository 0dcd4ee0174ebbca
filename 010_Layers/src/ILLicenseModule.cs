/// <summary>
/// Constructing the module passes a fixed key to Eyeshot's license validator, through a method kept
/// from being inlined or optimized away.
/// </summary>
internal class ILLicenseModule {
    public ILLicenseModule() {
        eyeshotLicense(@"YOUR-EYESHOT-LICENSE-KEY");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void eyeshotLicense(string key) {
        devDept.Eyeshot.Licensing.EyeshotLicense.Validate(key);
    }
}
