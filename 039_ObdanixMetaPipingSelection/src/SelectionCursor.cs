namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// Cursor shape used while picking; Default is the normal cursor.
    /// </summary>
    public enum SelectionCursor
    {
        Normal,
        Box,
        FlattenAll,

        Default = Normal
    }
}
