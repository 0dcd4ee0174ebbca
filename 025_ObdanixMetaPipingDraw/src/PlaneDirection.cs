namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// The working plane of the smart drawing. NoPlane is the zero value; the orientation page
    /// names the same planes Normal, Horizontal, Vertical and Perpendicular.
    /// </summary>
    public enum PlaneDirection
    {
        NoPlane,
        Horizontal,
        Vertical,
        VerticalPerpendicular,
        None = NoPlane,
        Normal = NoPlane,
        Perpendicular = VerticalPerpendicular
    }
}
