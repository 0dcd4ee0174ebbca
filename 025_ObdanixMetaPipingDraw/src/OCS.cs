namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Labels of the object coordinate system axes drawn on the 2D sketches.
    /// </summary>
    public static class OCS
    {
        public const string BY_AXIS = "BY_AXIS";
        public const string BY_HPLANE = "BY_HPLANE";
    }
}
