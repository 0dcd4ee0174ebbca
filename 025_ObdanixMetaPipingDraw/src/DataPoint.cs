using System.Collections.Generic;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>What a snap point of the drawing tools lies on.</summary>
    public enum DataPointType
    {
        Point,
        Element,
        Perpendicular,
        OnBeam
    }

    /// <summary>
    /// A point the drawing tools can snap to, with what it lies on and the model objects it
    /// belongs to (Data).
    /// </summary>
    public class DataPoint
    {
        public double X;
        public double Y;
        public double Z;
        public DataPointType Type;
        public List<object> Data = new List<object>();

        public DataPoint(double aX, double aY, double aZ, DataPointType aType)
        {
            X = aX;
            Y = aY;
            Z = aZ;
            Type = aType;
        }
    }
}
