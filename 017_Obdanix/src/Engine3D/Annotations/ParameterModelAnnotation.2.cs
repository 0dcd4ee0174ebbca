namespace Obdanix.Engine3D.Annotations
{
    internal partial class ParameterModelAnnotation
    {
    }
}
