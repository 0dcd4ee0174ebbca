namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Tree levels of the soil page's rows (the level an ExtendedTreeviewItem is created at); the
    /// soil properties are top-level rows.
    /// </summary>
    internal static class EnumTreeviewItem
    {
        public const int BoolShapeItem = 0;
    }
}
