using System.Drawing;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// A result line from pt1 to pt2 shaded from color1 to color2, with the result values at its
    /// two ends.
    /// </summary>
    public class ColoredLine
    {
        public Point3D pt1;
        public Point3D pt2;
        public Color color1;
        public Color color2;
        public double value1;
        public double value2;

        public ColoredLine(Point3D aStart, Point3D aEnd, Color aStartColor, Color aEndColor, double aStartValue, double aEndValue)
        {
            pt1 = aStart;
            pt2 = aEnd;
            color1 = aStartColor;
            color2 = aEndColor;
            value1 = aStartValue;
            value2 = aEndValue;
        }
    }

    /// <summary>
    /// A result arrow from pt1 (tip) to pt2 in one colour; doubleArrow marks a moment.
    /// </summary>
    public class ColoredArrow
    {
        public Point3D pt1;
        public Point3D pt2;
        public Color color;
        public bool doubleArrow;

        public ColoredArrow(Point3D aTip, Point3D aBase, Color aColor, bool aDoubleArrow)
        {
            pt1 = aTip;
            pt2 = aBase;
            color = aColor;
            doubleArrow = aDoubleArrow;
        }
    }
}
