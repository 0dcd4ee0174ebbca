namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Force calculator of the Lescouarch kind, whose neutral-axis angle and depth the EN 1992-4
    /// check reports. The calculation itself is not in the project: nothing creates one yet.
    /// </summary>
    public class Lescouarch : AnchorForceCalculator
    {
        public double Alpha { get; protected set; }

        public double D { get; protected set; }
    }
}
