namespace Obdanix.Wrappers
{
    internal partial class AnnotationInterpreter
    {
    }
}
