namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Display mode of the 3D view. Shaded, Hiddenlines and Iso come first, in the order of
    /// ReportingDisplayMode, because report screenshots cast their stored mode number to it; the
    /// conception view adds the model, coordinates and bill-of-materials views.
    /// </summary>
    public enum DisplayMode
    {
        Shaded,
        Hiddenlines,
        Iso,
        Model,
        Coordinates,
        BillOfMaterials
    }
}
