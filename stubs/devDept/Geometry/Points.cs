// Stands in for the devDept Eyeshot geometry types (points, vectors): real maths, written from the program's calls.
using System;
using System.Globalization;

namespace devDept.Geometry
{
    /// <summary>A point in the plane.</summary>
    public class Point2D : ICloneable
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public virtual object Clone() => new Point2D(X, Y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", X, Y);
    }

    /// <summary>A point in space.</summary>
    public class Point3D : ICloneable, IEquatable<Point3D>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D() { }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3D Origin => new Point3D(0, 0, 0);

        public double this[int index]
        {
            get => index == 0 ? X : index == 1 ? Y : Z;
            set { if (index == 0) X = value; else if (index == 1) Y = value; else Z = value; }
        }

        public double DistanceTo(Point3D other) => Distance(this, other);

        public static double Distance(Point3D a, Point3D b) => Math.Sqrt(DistanceSquared(a, b));

        public static double DistanceSquared(Point3D a, Point3D b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, dz = b.Z - a.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        public virtual void TransformBy(Transformation t)
        {
            Point3D p = t * this;
            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }

        /// <summary>The foot of the perpendicular from this point to the segment's line.</summary>
        public Point3D ProjectTo(Segment3D segment)
        {
            Vector3D d = new Vector3D(segment.P0, segment.P1);
            double l2 = d.LengthSquared;
            if (l2 == 0)
                return new Point3D(segment.P0.X, segment.P0.Y, segment.P0.Z);
            double t = Vector3D.Dot(new Vector3D(segment.P0, this), d) / l2;
            return segment.P0 + d * t;
        }

        public virtual object Clone() => new Point3D(X, Y, Z);

        public static Point3D operator +(Point3D p, Vector3D v) => new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3D operator +(Point3D p, Point3D q) => new Point3D(p.X + q.X, p.Y + q.Y, p.Z + q.Z);
        public static Point3D operator *(Point3D p, double s) => new Point3D(p.X * s, p.Y * s, p.Z * s);
        public static Point3D operator /(Point3D p, double s) => new Point3D(p.X / s, p.Y / s, p.Z / s);

        public static bool operator ==(Point3D a, Point3D b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3D a, Point3D b) => !(a == b);

        public bool Equals(Point3D other) => this == other;

        public override bool Equals(object obj) => obj is Point3D p && this == p;

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", X, Y, Z);
    }

    /// <summary>A vector in space; a point that stands for a direction.</summary>
    public class Vector3D : Point3D
    {
        public Vector3D(double x, double y, double z) : base(x, y, z) { }

        /// <summary>The vector from one point to another.</summary>
        public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }

        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisY => new Vector3D(0, 1, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);
        public static Vector3D AxisMinusX => new Vector3D(-1, 0, 0);
        public static Vector3D AxisMinusY => new Vector3D(0, -1, 0);
        public static Vector3D AxisMinusZ => new Vector3D(0, 0, -1);

        public double Length => Math.Sqrt(LengthSquared);

        public double LengthSquared => X * X + Y * Y + Z * Z;

        /// <summary>Makes the vector one long; a zero vector stays zero.</summary>
        public bool Normalize()
        {
            double l = Length;
            if (l == 0)
                return false;
            X /= l;
            Y /= l;
            Z /= l;
            return true;
        }

        public static Vector3D Cross(Vector3D a, Vector3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static double Dot(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        /// <summary>The angle between two vectors, in radians (0 to pi).</summary>
        public static double AngleBetween(Vector3D a, Vector3D b)
        {
            double la = a.Length, lb = b.Length;
            if (la == 0 || lb == 0)
                return 0;
            double c = Dot(a, b) / (la * lb);
            return Math.Acos(Math.Max(-1, Math.Min(1, c)));
        }

        public override object Clone() => new Vector3D(X, Y, Z);

        /// <summary>Turns the direction; a vector is not moved by a translation.</summary>
        public override void TransformBy(Transformation t)
        {
            Vector3D v = t * this;
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }

        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
        public static Vector3D operator *(Vector3D a, double s) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
        public static Vector3D operator *(double s, Vector3D a) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
        public static Vector3D operator /(Vector3D a, double s) => new Vector3D(a.X / s, a.Y / s, a.Z / s);
    }

    /// <summary>Four numbers; a plane's equation a·x + b·y + c·z + d = 0.</summary>
    public class Point4D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double W { get; set; }

        public Point4D(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public double[] ToArray() => new[] { X, Y, Z, W };

        public static explicit operator Vector3D(Point4D p) => new Vector3D(p.X, p.Y, p.Z);
    }

    /// <summary>A point with a colour.</summary>
    public class PointRGB : Point3D
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public PointRGB(double x, double y, double z, byte r, byte g, byte b) : base(x, y, z)
        {
            R = r;
            G = g;
            B = b;
        }

        public override object Clone() => new PointRGB(X, Y, Z, R, G, B);
    }
}
