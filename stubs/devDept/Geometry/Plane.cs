// Stands in for the devDept Eyeshot plane, segment and triangle types: real maths, written from the program's calls.
using System;
using System.Globalization;

namespace devDept.Geometry
{
    /// <summary>A plane given by an origin and two unit axes; its normal is AxisX × AxisY.</summary>
    public class Plane : ICloneable
    {
        public Point3D Origin { get; set; }
        public Vector3D AxisX { get; private set; }
        public Vector3D AxisY { get; private set; }
        public Vector3D AxisZ { get; private set; }

        /// <summary>The plane's equation a·x + b·y + c·z + d = 0, (a, b, c) being the unit normal.</summary>
        public Point4D Equation => new Point4D(AxisZ.X, AxisZ.Y, AxisZ.Z,
            -(AxisZ.X * Origin.X + AxisZ.Y * Origin.Y + AxisZ.Z * Origin.Z));

        public static Plane XY => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY);

        public Plane() : this(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY) { }

        public Plane(Vector3D normal) : this(Point3D.Origin, normal) { }

        /// <summary>The plane through a point with the given normal; its X axis is chosen square to the normal.</summary>
        public Plane(Point3D origin, Vector3D normal)
        {
            Vector3D z = Unit(normal);
            // Any axis square to the normal will do: the world axis least aligned with it is crossed in.
            Vector3D helper = Math.Abs(z.X) < 0.9 ? Vector3D.AxisX : Vector3D.AxisY;
            Vector3D y = Unit(Vector3D.Cross(z, helper));
            Vector3D x = Unit(Vector3D.Cross(y, z));
            Set(origin, x, y);
        }

        /// <summary>The plane through an origin with the given X axis and a Y direction.</summary>
        public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
        {
            Set(origin, xAxis, yAxis);
        }

        /// <summary>The plane through three points: the origin, a point on X and a point on the Y side.</summary>
        public Plane(Point3D origin, Point3D xPoint, Point3D yPoint)
        {
            CreateFromPoints(origin, xPoint, yPoint);
        }

        private static Vector3D Unit(Point3D v)
        {
            Vector3D u = new Vector3D(v.X, v.Y, v.Z);
            u.Normalize();
            return u;
        }

        private void Set(Point3D origin, Point3D xAxis, Point3D yDirection)
        {
            Origin = new Point3D(origin.X, origin.Y, origin.Z);
            Vector3D x = Unit(xAxis);
            Vector3D z = Unit(Vector3D.Cross(x, Unit(yDirection)));
            AxisX = x;
            AxisY = Vector3D.Cross(z, x);
            AxisZ = z;
        }

        public void CreateFromPoints(Point3D origin, Point3D xPoint, Point3D yPoint)
        {
            Set(origin, new Vector3D(origin, xPoint), new Vector3D(origin, yPoint));
        }

        /// <summary>The point at plane coordinates (u, v).</summary>
        public Point3D PointAt(double u, double v) =>
            new Point3D(Origin.X + u * AxisX.X + v * AxisY.X, Origin.Y + u * AxisX.Y + v * AxisY.Y, Origin.Z + u * AxisX.Z + v * AxisY.Z);

        public Point3D PointAt(Point2D p) => PointAt(p.X, p.Y);

        /// <summary>The plane coordinates (u, v) of a point's projection onto the plane.</summary>
        public void Project(Point3D p, out double u, out double v)
        {
            Vector3D d = new Vector3D(Origin, p);
            u = Vector3D.Dot(d, AxisX);
            v = Vector3D.Dot(d, AxisY);
        }

        public void Flip()
        {
            AxisY = -AxisY;
            AxisZ = -AxisZ;
        }

        public void TransformBy(Transformation t)
        {
            Point3D o = t * Origin;
            Vector3D x = t * AxisX, y = t * AxisY;
            Set(o, x, y);
        }

        public void Translate(double dx, double dy, double dz) => TransformBy(new Translation(dx, dy, dz));

        public void Rotate(double angle, Vector3D axis) => TransformBy(new Rotation(angle, axis));

        public object Clone() => new Plane(Origin, AxisX, AxisY);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Origin {0}, normal {1}", Origin, AxisZ);
    }

    /// <summary>A segment between two points.</summary>
    public class Segment3D
    {
        public Point3D P0 { get; set; }
        public Point3D P1 { get; set; }

        public Segment3D(Point3D p0, Point3D p1)
        {
            P0 = p0;
            P1 = p1;
        }

        public Segment3D(double x0, double y0, double z0, double x1, double y1, double z1)
            : this(new Point3D(x0, y0, z0), new Point3D(x1, y1, z1)) { }
    }

    /// <summary>A triangle given by three vertex indices.</summary>
    public class IndexTriangle : ICloneable
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }

        public IndexTriangle(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        public virtual object Clone() => new IndexTriangle(V1, V2, V3);
    }

    /// <summary>A triangle whose shading is smoothed across its neighbours.</summary>
    public class SmoothTriangle : IndexTriangle
    {
        public SmoothTriangle(int v1, int v2, int v3) : base(v1, v2, v3) { }

        public override object Clone() => new SmoothTriangle(V1, V2, V3);
    }
}
