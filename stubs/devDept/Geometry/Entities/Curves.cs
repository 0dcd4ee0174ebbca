// Stands in for the devDept Eyeshot geometric curves (lines, arcs, circles, polylines, composite curves): real data and maths, from the program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry.Entities
{
    /// <summary>A curve of the geometry layer.</summary>
    public interface IGCurve
    {
        Point3D StartPoint { get; }
        Point3D EndPoint { get; }
        double Length();
        /// <summary>Points along the curve from start to end, at most the given step apart.</summary>
        Point3D[] GetPointsByLength(double step);
    }

    public class GLine : Entity, IGCurve
    {
        public Point3D StartPoint { get; set; }
        public Point3D EndPoint { get; set; }

        public GLine(Point3D start, Point3D end)
        {
            StartPoint = Copy(start);
            EndPoint = Copy(end);
        }

        public GLine(double x1, double y1, double z1, double x2, double y2, double z2)
            : this(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2)) { }

        protected override Point3D[] GeometryPoints => new[] { StartPoint, EndPoint };

        public double Length() => StartPoint.DistanceTo(EndPoint);

        public Point3D[] GetPointsByLength(double step)
        {
            int n = Math.Max(1, (int)Math.Ceiling(Length() / step));
            Vector3D d = new Vector3D(StartPoint, EndPoint);
            return Enumerable.Range(0, n + 1).Select(i => StartPoint + d * ((double)i / n)).ToArray();
        }

        public void Reverse() => (StartPoint, EndPoint) = (EndPoint, StartPoint);

        public override object Clone() => CopyAttributesTo(new GLine(StartPoint, EndPoint));
    }

    /// <summary>An arc in a plane: centre at the plane's origin, angles from the plane's X axis, counter-clockwise.</summary>
    public class GArc : Entity, IGCurve
    {
        public Plane Plane { get; private set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        public GArc(Plane plane, Point2D center, double radius, double startAngle, double endAngle)
        {
            Plane = (Plane)plane.Clone();
            Plane.Origin = plane.PointAt(center);
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        /// <summary>The arc about a centre from a start point to an end point, the short way round.</summary>
        public GArc(Point3D center, Point3D start, Point3D end)
        {
            Vector3D x = new Vector3D(center, start);
            Vector3D toEnd = new Vector3D(center, end);
            Vector3D normal = Vector3D.Cross(x, toEnd);
            if (normal.Length == 0)
                normal = new Plane(Copy(center), x).AxisY;
            Plane = new Plane(Copy(center), x, Vector3D.Cross(normal, x));
            Radius = x.Length;
            StartAngle = 0;
            EndAngle = Vector3D.AngleBetween(x, toEnd);
        }

        /// <summary>The arc in a plane about a centre from a start point to an end point; flip goes the other way round.</summary>
        public GArc(Plane plane, Point3D center, double radius, Point3D start, Point3D end, bool flip)
        {
            Plane = (Plane)plane.Clone();
            if (flip)
                Plane.Flip();
            Plane.Origin = Copy(center);
            Radius = radius;
            StartAngle = AngleOf(start);
            EndAngle = AngleOf(end);
            if (EndAngle <= StartAngle)
                EndAngle += 2 * Math.PI;
        }

        protected GArc(Point3D center, double radius, double startAngle, double endAngle)
        {
            Plane = new Plane(Copy(center), Vector3D.AxisX, Vector3D.AxisY);
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        private double AngleOf(Point3D p)
        {
            Plane.Project(p, out double u, out double v);
            double a = Math.Atan2(v, u);
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public Point3D Center
        {
            get => Plane.Origin;
            set => Plane.Origin = Copy(value);
        }

        public Point3D PointAtAngle(double angle) => Plane.PointAt(Radius * Math.Cos(angle), Radius * Math.Sin(angle));

        public Point3D StartPoint => PointAtAngle(StartAngle);

        public Point3D EndPoint => PointAtAngle(EndAngle);

        public double Length() => Math.Abs(EndAngle - StartAngle) * Radius;

        public Point3D[] GetPointsByLength(double step)
        {
            int n = Math.Max(1, (int)Math.Ceiling(Length() / step));
            return Enumerable.Range(0, n + 1).Select(i => PointAtAngle(StartAngle + (EndAngle - StartAngle) * i / n)).ToArray();
        }

        public override void TransformBy(Transformation transform)
        {
            Plane.TransformBy(transform);
            // A uniform scaling changes the radius by the same factor.
            Vector3D s = transform * Vector3D.AxisX;
            Radius = Radius * s.Length;
            Invalidate = true;
        }

        protected override Point3D[] GeometryPoints => new[] { StartPoint, EndPoint, Center };

        public void Reverse()
        {
            // Going the other way round is the same arc in the flipped plane.
            Plane.Flip();
            double start = -EndAngle, end = -StartAngle;
            StartAngle = start;
            EndAngle = end;
        }

        public override object Clone()
        {
            GArc copy = (GArc)MemberwiseClone();
            copy.Plane = (Plane)Plane.Clone();
            return copy;
        }
    }

    /// <summary>A full circle in a plane.</summary>
    public class GCircle : GArc
    {
        public GCircle(Plane plane, Point3D center, double radius)
            : base(plane, new Point2D(0, 0), radius, 0, 2 * Math.PI)
        {
            Plane.Origin = Copy(center);
        }
    }

    /// <summary>A polyline through its vertices.</summary>
    public class GLinearPath : Entity, IGCurve
    {
        public Point3D[] Vertices { get; set; } = new Point3D[0];

        public GLinearPath(params Point3D[] vertices)
        {
            Vertices = Copy(vertices);
        }

        public GLinearPath(IList<Point3D> vertices) : this(vertices.ToArray()) { }

        public bool IsClosed => Vertices.Length > 2 && Vertices[0] == Vertices[Vertices.Length - 1];

        public Point3D StartPoint => Vertices.Length > 0 ? Vertices[0] : null;

        public Point3D EndPoint => Vertices.Length > 0 ? Vertices[Vertices.Length - 1] : null;

        public double Length()
        {
            double l = 0;
            for (int i = 1; i < Vertices.Length; i++)
                l += Vertices[i - 1].DistanceTo(Vertices[i]);
            return l;
        }

        public Point3D[] GetPointsByLength(double step)
        {
            List<Point3D> points = new List<Point3D>();
            for (int i = 1; i < Vertices.Length; i++)
            {
                Point3D[] part = new GLine(Vertices[i - 1], Vertices[i]).GetPointsByLength(step);
                points.AddRange(i == 1 ? part : part.Skip(1));
            }
            return points.ToArray();
        }

        protected override Point3D[] GeometryPoints => Vertices;

        public override object Clone() => CopyAttributesTo(new GLinearPath(Vertices));
    }

    /// <summary>Curves joined end to end.</summary>
    public class GCompositeCurve : Entity, IGCurve
    {
        public List<IGCurve> CurveList { get; set; } = new List<IGCurve>();

        public GCompositeCurve(params IGCurve[] curves)
        {
            CurveList.AddRange(curves);
        }

        public GCompositeCurve(IEnumerable<IGCurve> curves) : this(curves.ToArray()) { }

        public Point3D StartPoint => CurveList.Count > 0 ? CurveList[0].StartPoint : null;

        public Point3D EndPoint => CurveList.Count > 0 ? CurveList[CurveList.Count - 1].EndPoint : null;

        public double Length() => CurveList.Sum(c => c.Length());

        public Point3D[] GetPointsByLength(double step)
        {
            List<Point3D> points = new List<Point3D>();
            foreach (IGCurve c in CurveList)
            {
                Point3D[] part = c.GetPointsByLength(step);
                points.AddRange(points.Count == 0 ? part : part.Skip(1));
            }
            return points.ToArray();
        }

        public override void TransformBy(Transformation transform)
        {
            foreach (IGCurve c in CurveList)
                (c as Entity)?.TransformBy(transform);
            Invalidate = true;
        }

        public override object Clone() =>
            CopyAttributesTo(new GCompositeCurve(CurveList.Select(c => (IGCurve)((Entity)c).Clone())));
    }
}
