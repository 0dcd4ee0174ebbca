/// <summary>
/// Constructs instances by first calling StateVisitor.SLV0fFIsptsZtjvFft17, and offers two static
/// checks that return fixed answers without reading any state.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification="Reviewed. Suppression is OK here.")]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class ILLicenseModule
{
    /// <summary>
    /// NoInlining keeps this constructor from being inlined into its callers.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ILLicenseModule() { Obdanix.Composer.StateVisitor.SLV0fFIsptsZtjvFft17 ();  }

    internal static bool RunValue()
    {
        // Always true.
        return true;
    }

    internal static bool PushValue()
    {
        // Always false.
        return false;
    }
}
