/*
 * Defines an internal enum of three initialization results: Inbuilt is fixed at zero, so
 * ExternalAssembly is 1 and HDD is 2.
 */
namespace MetaPiping.Collections
{
    internal enum InitializationResult
    {
        [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
        Inbuilt = 0,
        [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
        ExternalAssembly,
        [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
        HDD,
    }
}
