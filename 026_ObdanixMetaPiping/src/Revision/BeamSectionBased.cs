/*
 * Holds a beam cross-section as settable doubles with nonzero defaults on top of BaseSectionBased;
 * no value here is derived from another or checked against the rest.
 */
namespace Obdanix.MetaPiping.Revision
{
    public class BeamSectionBased : BaseSectionBased
    {
        public double H { get; set; } = 10;
        public double B { get; set; } = 4;
        public double Tw { get; set; } = 0.5;
        public double Tf { get; set; } = 0.8;
        public double Ix { get; set; } = 0.6;
        public double Iy { get; set; } = 0.7;
        public double It { get; set; } = 0.08;
        public double A { get; set; } = 7;
        public double Ax { get; set; } = 3;
        public double Ay { get; set; } = 0.07;
    }
}
