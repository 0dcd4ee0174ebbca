// Stands in for the devDept Eyeshot transformations: 4x4 matrices with real maths, written from the program's calls.
using System;

namespace devDept.Geometry
{
    /// <summary>An affine transformation held as a 4x4 matrix acting on column vectors.</summary>
    public class Transformation : ICloneable
    {
        public double[,] Matrix = new double[4, 4];

        public Transformation()
        {
            Identity();
        }

        public Transformation(double[,] matrix)
        {
            Matrix = (double[,])matrix.Clone();
        }

        public void Identity()
        {
            Matrix = new double[4, 4];
            for (int i = 0; i < 4; i++)
                Matrix[i, i] = 1;
        }

        /// <summary>Turns this into its inverse (Gauss-Jordan with partial pivoting).</summary>
        public void Invert()
        {
            double[,] a = (double[,])Matrix.Clone();
            double[,] inv = new double[4, 4];
            for (int i = 0; i < 4; i++)
                inv[i, i] = 1;
            for (int c = 0; c < 4; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
                        pivot = r;
                if (a[pivot, c] == 0)
                    throw new InvalidOperationException("The transformation cannot be inverted.");
                for (int k = 0; k < 4; k++)
                {
                    (a[c, k], a[pivot, k]) = (a[pivot, k], a[c, k]);
                    (inv[c, k], inv[pivot, k]) = (inv[pivot, k], inv[c, k]);
                }
                double d = a[c, c];
                for (int k = 0; k < 4; k++)
                {
                    a[c, k] /= d;
                    inv[c, k] /= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c || a[r, c] == 0)
                        continue;
                    double f = a[r, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[r, k] -= f * a[c, k];
                        inv[r, k] -= f * inv[c, k];
                    }
                }
            }
            Matrix = inv;
        }

        public virtual object Clone() => new Transformation(Matrix);

        /// <summary>Moves a point (translation included).</summary>
        public static Point3D operator *(Transformation t, Point3D p)
        {
            double[,] m = t.Matrix;
            double x = m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3];
            double y = m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3];
            double z = m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3];
            double w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
            if (w != 0 && w != 1)
            {
                x /= w;
                y /= w;
                z /= w;
            }
            return new Point3D(x, y, z);
        }

        /// <summary>Turns a direction (no translation).</summary>
        public static Vector3D operator *(Transformation t, Vector3D v)
        {
            double[,] m = t.Matrix;
            return new Vector3D(m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
        }

        /// <summary>a * b applies b first, then a.</summary>
        public static Transformation operator *(Transformation a, Transformation b)
        {
            double[,] r = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a.Matrix[i, k] * b.Matrix[k, j];
                    r[i, j] = s;
                }
            return new Transformation(r);
        }

        /// <summary>Sets the matrix of a rotation by an angle (radians) about an axis through a point.</summary>
        protected void SetRotation(double angle, Vector3D axis, Point3D center)
        {
            Vector3D u = new Vector3D(axis.X, axis.Y, axis.Z);
            u.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Identity();
            Matrix[0, 0] = t * u.X * u.X + c;
            Matrix[0, 1] = t * u.X * u.Y - s * u.Z;
            Matrix[0, 2] = t * u.X * u.Z + s * u.Y;
            Matrix[1, 0] = t * u.X * u.Y + s * u.Z;
            Matrix[1, 1] = t * u.Y * u.Y + c;
            Matrix[1, 2] = t * u.Y * u.Z - s * u.X;
            Matrix[2, 0] = t * u.X * u.Z - s * u.Y;
            Matrix[2, 1] = t * u.Y * u.Z + s * u.X;
            Matrix[2, 2] = t * u.Z * u.Z + c;
            if (center != null)
            {
                // p' = R (p - c) + c
                for (int i = 0; i < 3; i++)
                    Matrix[i, 3] = center[i] - (Matrix[i, 0] * center.X + Matrix[i, 1] * center.Y + Matrix[i, 2] * center.Z);
            }
        }

        /// <summary>Sets the matrix that takes the frame (o1, x1, y1, z1) onto (o2, x2, y2, z2).</summary>
        protected void SetFrameToFrame(Point3D o1, Vector3D x1, Vector3D y1, Vector3D z1, Point3D o2, Vector3D x2, Vector3D y2, Vector3D z2)
        {
            // Rotation R = F2 * F1^T, the frames' axes being columns.
            Vector3D[] a = { x1, y1, z1 }, b = { x2, y2, z2 };
            Identity();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 3; k++)
                        s += b[k][i] * a[k][j];
                    Matrix[i, j] = s;
                }
            for (int i = 0; i < 3; i++)
                Matrix[i, 3] = o2[i] - (Matrix[i, 0] * o1.X + Matrix[i, 1] * o1.Y + Matrix[i, 2] * o1.Z);
        }
    }

    /// <summary>The transformation that changes nothing.</summary>
    public class Identity : Transformation
    {
        public Identity() { }
    }

    public class Translation : Transformation
    {
        public Translation(double dx, double dy, double dz)
        {
            Matrix[0, 3] = dx;
            Matrix[1, 3] = dy;
            Matrix[2, 3] = dz;
        }
    }

    /// <summary>A rotation by an angle in radians about an axis, through the origin or a given point.</summary>
    public class Rotation : Transformation
    {
        public Rotation(double angle, Vector3D axis)
        {
            SetRotation(angle, axis, null);
        }

        public Rotation(double angle, Vector3D axis, Point3D center)
        {
            SetRotation(angle, axis, center);
        }
    }

    public class Scaling : Transformation
    {
        public Scaling(double sx, double sy, double sz)
        {
            Matrix[0, 0] = sx;
            Matrix[1, 1] = sy;
            Matrix[2, 2] = sz;
        }
    }

    /// <summary>The transformation that takes one plane's frame onto another's.</summary>
    public class Align3D : Transformation
    {
        public Align3D(Plane from, Plane to)
        {
            SetFrameToFrame(from.Origin, from.AxisX, from.AxisY, from.AxisZ, to.Origin, to.AxisX, to.AxisY, to.AxisZ);
        }

        /// <summary>From the frame given by an origin, a point on X and a point in the XY plane, to another such frame.</summary>
        public Align3D(Point3D fromOrigin, Point3D toOrigin, Point3D fromXPoint, Point3D toXPoint, Point3D fromYPoint, Point3D toYPoint)
        {
            Plane from = new Plane(fromOrigin, fromXPoint, fromYPoint);
            Plane to = new Plane(toOrigin, toXPoint, toYPoint);
            SetFrameToFrame(from.Origin, from.AxisX, from.AxisY, from.AxisZ, to.Origin, to.AxisX, to.AxisY, to.AxisZ);
        }
    }

    /// <summary>A unit quaternion for rotations; angles given in degrees.</summary>
    public class Quaternion : ICloneable
    {
        public double X, Y, Z, W = 1;

        public Quaternion() { }

        public Quaternion(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Quaternion(Vector3D axis, double angleDegrees)
        {
            Vector3D u = new Vector3D(axis.X, axis.Y, axis.Z);
            u.Normalize();
            double half = angleDegrees * Math.PI / 360.0;
            double s = Math.Sin(half);
            X = u.X * s;
            Y = u.Y * s;
            Z = u.Z * s;
            W = Math.Cos(half);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);

        /// <summary>The rotation's angles about X, Y and Z, in radians (applied Z, then Y, then X).</summary>
        public void ToEulerAngles(ref double x, ref double y, ref double z)
        {
            x = Math.Atan2(2 * (W * X + Y * Z), 1 - 2 * (X * X + Y * Y));
            double sy = 2 * (W * Y - Z * X);
            y = Math.Abs(sy) >= 1 ? Math.Sign(sy) * Math.PI / 2 : Math.Asin(sy);
            z = Math.Atan2(2 * (W * Z + X * Y), 1 - 2 * (Y * Y + Z * Z));
        }

        public object Clone() => new Quaternion(X, Y, Z, W);
    }
}
