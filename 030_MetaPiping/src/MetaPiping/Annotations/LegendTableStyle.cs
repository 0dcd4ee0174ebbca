namespace MetaPiping.Annotations
{
    /// <summary>
    /// The licence state that the licence provider hands between its checks; its callers read no
    /// member of it.
    /// </summary>
    internal class LegendTableStyle
    {
    }
}
