#pragma warning disable

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// The numeric values may be stored or compared, so keep them unchanged.
    /// </summary>
    public enum ExportStudyOptions
    {
        All = 0,
        OnlyModel = 1
    }
}
