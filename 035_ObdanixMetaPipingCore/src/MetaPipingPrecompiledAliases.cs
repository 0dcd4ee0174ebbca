namespace Obdanix.MetaPiping.Core.MetaPiping
{
    /// <summary>Keys of hidden texts that AnnotationInterpreter.Issue gives.</summary>
    public enum MetaPipingPrecompiledAliases
    {
        OpenParen,
        CloseParen
    }
}
