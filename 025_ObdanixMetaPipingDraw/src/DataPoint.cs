using System.Collections.Generic;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// What a snap point stands on.
    /// </summary>
    public enum DataPointType
    {
        Point,
        Element,
        OnBeam,
        Perpendicular
    }

    /// <summary>
    /// A point the smart drawing can snap to, with what it stands on and the objects it belongs to.
    /// </summary>
    public class DataPoint
    {
        public double X;
        public double Y;
        public double Z;
        public DataPointType Type;
        public List<object> Data = new List<object>();

        public DataPoint(double x, double y, double z, DataPointType type)
        {
            X = x;
            Y = y;
            Z = z;
            Type = type;
        }
    }
}
