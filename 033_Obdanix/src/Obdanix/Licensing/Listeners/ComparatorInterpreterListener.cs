namespace Obdanix.Licensing.Listeners
{
internal enum ComparatorInterpreterListener{

    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
     Inbuilt ,
    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
     ExternalAssembly,

    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
     HDD
}
}
