namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// How an element or restraint is drawn: a shaded mesh, a line symbol or plain sticks.
    /// </summary>
    public enum DrawStyle
    {
        ColoredMesh,
        ColoredLine,
        Sticks
    }
}
