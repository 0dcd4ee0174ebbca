using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// An arrow (or a double arrow, for a moment) drawn over the scene in one colour.
    /// </summary>
    public class ColoredArrow
    {
        public Point3D pt1;
        public Point3D pt2;
        public System.Drawing.Color color;
        public bool doubleArrow;

        public ColoredArrow(Point3D aPt1, Point3D aPt2, System.Drawing.Color aColor, bool aDoubleArrow)
        {
            pt1 = aPt1;
            pt2 = aPt2;
            color = aColor;
            doubleArrow = aDoubleArrow;
        }
    }
}
