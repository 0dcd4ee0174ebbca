namespace Obdanix.PipeStress.Core.Properties
{
    internal partial class RecordIssuerProperty
    {
    }
}
