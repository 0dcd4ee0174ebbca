namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// What the cursor of a smart line snapped to while drawing.
    /// </summary>
    public enum SnapType
    {
        None,
        OnNode,
        AxisAligned,
        XAligned,
        YAligned,
        ZAligned,
        OverlayPointXAligned,
        OverlayPointYAligned,
        OverlayPointZAligned,
        WorkPlanePointAligned,
        OnExtraPoint,
        ElementXAligned,
        ElementYAligned,
        ElementZAligned,
        Point
    }
}
