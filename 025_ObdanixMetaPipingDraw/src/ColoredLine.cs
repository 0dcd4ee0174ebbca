using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// A line drawn over the scene with a gradient from its first colour to its second.
    /// </summary>
    public class ColoredLine
    {
        public Point3D pt1;
        public Point3D pt2;
        public System.Drawing.Color color1;
        public System.Drawing.Color color2;

        public ColoredLine(Point3D aPt1, Point3D aPt2, System.Drawing.Color aColor1, System.Drawing.Color aColor2)
        {
            pt1 = aPt1;
            pt2 = aPt2;
            color1 = aColor1;
            color2 = aColor2;
        }
    }
}
