// Stands in for the devDept Eyeshot drawing entities: each holds its real data and geometry; drawing is the viewport's, which draws nothing here.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>A curve that can be drawn.</summary>
    public interface ICurve : IGCurve
    {
        /// <summary>The solid swept by moving the closed curve along a vector.</summary>
        Brep ExtrudeAsBrep(Vector3D direction, double draftAngle, double tolerance);
    }

    public class Line : GLine, ICurve
    {
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle = 0, double tolerance = 0) => new Region(this).ExtrudeAsBrep(direction);

        public Line(Point3D start, Point3D end) : base(start, end) { }

        public Line(double x1, double y1, double z1, double x2, double y2, double z2) : base(x1, y1, z1, x2, y2, z2) { }

        public override object Clone() => CopyAttributesTo(new Line(StartPoint, EndPoint));
    }

    public class Arc : GArc, ICurve
    {
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle = 0, double tolerance = 0) => new Region(this).ExtrudeAsBrep(direction);

        public Arc(Point3D center, Point3D start, Point3D end) : base(center, start, end) { }

        /// <summary>An arc in the XY plane about a centre, angles in radians.</summary>
        public Arc(Point3D center, double radius, double startAngle, double endAngle) : base(center, radius, startAngle, endAngle) { }

        public Arc(Plane plane, Point3D center, double radius, Point3D start, Point3D end, bool flip) : base(plane, center, radius, start, end, flip) { }
    }

    public class Circle : GCircle, ICurve
    {
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle = 0, double tolerance = 0) => new Region(this).ExtrudeAsBrep(direction);

        public Circle(Plane plane, Point3D center, double radius) : base(plane, center, radius) { }
    }

    /// <summary>A polyline the viewport can draw.</summary>
    public class LinearPath : GLinearPath, ICurve
    {
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle = 0, double tolerance = 0) => new Region(this).ExtrudeAsBrep(direction);

        public LinearPath(params Point3D[] vertices) : base(vertices) { }

        public LinearPath(IList<Point3D> vertices) : base(vertices) { }

        public override object Clone() => CopyAttributesTo(new LinearPath(Vertices));
    }

    public class CompositeCurve : GCompositeCurve, ICurve
    {
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle = 0, double tolerance = 0) => new Region(this).ExtrudeAsBrep(direction);

        public CompositeCurve(params IGCurve[] curves) : base(curves) { }

        public CompositeCurve(IEnumerable<IGCurve> curves) : base(curves) { }

        /// <summary>The geometry-layer curve underneath.</summary>
        public GCompositeCurve Primitive => new GCompositeCurve(CurveList);

        /// <summary>The ruled surface swept by moving the curve along a vector.</summary>
        public Surface[] ExtrudeAsSurface(double dx, double dy, double dz) =>
            new[] { Surface.Extrude(this, new Vector3D(dx, dy, dz)) };

        /// <summary>The surface swept by moving the curve along a rail (no kernel: the rail's end points are joined straight).</summary>
        public Surface[] SweepAsSurface(ICurve rail, double tolerance, sweepMethodType sweepMethod) =>
            new[] { Surface.Extrude(this, new Vector3D(rail.StartPoint, rail.EndPoint)) };

        public override object Clone() => CopyAttributesTo(new CompositeCurve(CurveList.Select(c => (IGCurve)((Entity)c).Clone())));
    }

    public enum sweepMethodType
    {
        RotationMinimizing,
        RotationMinimizingDirectionFrame
    }

    /// <summary>A curve through points, kept as its control polygon.</summary>
    public class Curve : LinearPath
    {
        public Curve(params Point3D[] points) : base(points) { }

        /// <summary>The curve through the points with the given end tangents; held by its points.</summary>
        public static Curve CubicSplineInterpolation(IList<Point3D> points, Vector3D startTangent, Vector3D endTangent) =>
            new Curve(points.ToArray());
    }

    /// <summary>A four-cornered face.</summary>
    public class Quad : Entity
    {
        public Point3D[] Vertices { get; private set; }

        public Quad(double x1, double y1, double z1, double x2, double y2, double z2,
            double x3, double y3, double z3, double x4, double y4, double z4)
        {
            Vertices = new[] { new Point3D(x1, y1, z1), new Point3D(x2, y2, z2), new Point3D(x3, y3, z3), new Point3D(x4, y4, z4) };
        }

        protected override Point3D[] GeometryPoints => Vertices;

        /// <summary>The quad as a mesh of two triangles.</summary>
        public Mesh ConvertToMesh(double tolerance, double angle, GMesh.natureType nature, bool weld = true)
        {
            Mesh mesh = new Mesh(Vertices, new IndexTriangle[] { new SmoothTriangle(0, 1, 2), new SmoothTriangle(0, 2, 3) }, nature);
            return CopyAttributesTo(mesh);
        }

        public override object Clone()
        {
            Point3D[] v = Vertices;
            return CopyAttributesTo(new Quad(v[0].X, v[0].Y, v[0].Z, v[1].X, v[1].Y, v[1].Z, v[2].X, v[2].Y, v[2].Z, v[3].X, v[3].Y, v[3].Z));
        }
    }

    /// <summary>A surface held as a grid of points (rows along the first curve, columns across).</summary>
    public class Surface : Entity
    {
        public Point3D[][] Grid { get; private set; }

        public Surface(Point3D[][] grid)
        {
            Grid = grid;
        }

        protected override Point3D[] GeometryPoints => Grid.SelectMany(r => r).ToArray();

        internal static Surface Extrude(IGCurve curve, Vector3D direction)
        {
            Point3D[] row = curve.GetPointsByLength(Math.Max(curve.Length() / 32, 1e-9));
            return new Surface(new[] { row, row.Select(p => p + direction).ToArray() });
        }

        /// <summary>The ruled surface between two curves.</summary>
        public static Surface Ruled(ICurve first, ICurve second)
        {
            Point3D[] a = first.GetPointsByLength(Math.Max(first.Length() / 32, 1e-9));
            Point3D[] b = second.GetPointsByLength(Math.Max(second.Length() / 32, 1e-9));
            int n = Math.Min(a.Length, b.Length);
            return new Surface(new[] { a.Take(n).ToArray(), b.Take(n).ToArray() });
        }

        public override object Clone() => CopyAttributesTo(new Surface(Grid.Select(r => Copy(r)).ToArray()));
    }

    /// <summary>A solid held as its boundary representation. This stand-in has no solid-modelling kernel.</summary>
    public class Brep : GBrep
    {
        public Brep() { }

        /// <summary>The solid cut by a plane: without a kernel the solid is kept whole.</summary>
        public bool CutBy(Plane plane, bool keepBothSides = false) => false;

        public override object Clone()
        {
            Brep copy = new Brep();
            copy.Faces = ((GBrep)base.Clone()).Faces;
            return CopyAttributesTo(copy);
        }
    }

    /// <summary>A planar region bounded by closed contours (the first is the outer one).</summary>
    public class Region : Entity
    {
        public List<IGCurve> ContourList { get; private set; } = new List<IGCurve>();

        public Region(params IGCurve[] contours)
        {
            ContourList.AddRange(contours);
        }

        public Region(IEnumerable<IGCurve> contours) : this(contours.ToArray()) { }

        private Plane plane;

        /// <summary>The region's plane: the one given, else the plane of the outer contour.</summary>
        public Plane Plane
        {
            get => plane ?? ContourPlane();
            set => plane = value;
        }

        private Plane ContourPlane()
        {
            {
                Point3D[] p = OuterPoints();
                for (int i = 2; i < p.Length; i++)
                {
                    Vector3D n = Vector3D.Cross(new Vector3D(p[0], p[1]), new Vector3D(p[0], p[i]));
                    if (n.Length > 1e-12)
                        return new Plane(p[0], p[1], p[i]);
                }
                return Plane.XY;
            }
        }

        /// <summary>A contour as a closed polygon: line ends and polyline vertices as they are, arcs sampled; no point repeated.</summary>
        private static Point3D[] ContourPoints(IGCurve contour)
        {
            List<Point3D> points = new List<Point3D>();
            void Add(IGCurve c)
            {
                IEnumerable<Point3D> p = c is GCompositeCurve cc ? null
                    : c is GLine l ? new[] { l.StartPoint, l.EndPoint }
                    : c is GLinearPath lp ? lp.Vertices
                    : c.GetPointsByLength(Math.Max(c.Length() / 32, 1e-9));
                if (p == null)
                    ((GCompositeCurve)c).CurveList.ForEach(Add);
                else
                    foreach (Point3D q in p)
                        if (points.Count == 0 || points[points.Count - 1].DistanceTo(q) > 1e-9)
                            points.Add(q);
            }
            if (contour != null)
                Add(contour);
            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) <= 1e-9)
                points.RemoveAt(points.Count - 1);
            return points.ToArray();
        }

        private Point3D[] OuterPoints() => ContourPoints(ContourList.FirstOrDefault());

        protected override Point3D[] GeometryPoints => new Point3D[0];

        public override void TransformBy(Transformation transform)
        {
            foreach (Entity c in ContourList.OfType<Entity>())
                c.TransformBy(transform);
            Invalidate = true;
        }

        public double GetPerimeter() => ContourList.Sum(c => c.Length());

        public static Region CreatePolygon(params Point3D[] points)
        {
            Point3D[] closed = points.Concat(new[] { points[0] }).ToArray();
            return new Region(new LinearPath(closed));
        }

        /// <summary>The region cut into triangles from its outer contour (ear clipping in the region's plane).</summary>
        public Mesh ConvertToMesh(double tolerance, GMesh.natureType nature)
        {
            Point3D[] p = OuterPoints();
            Plane plane = Plane;
            Point2D[] q = p.Select(x => { plane.Project(x, out double u, out double v); return new Point2D(u, v); }).ToArray();
            double area = 0;
            for (int i = 0; i < q.Length; i++)
                area += q[i].X * q[(i + 1) % q.Length].Y - q[(i + 1) % q.Length].X * q[i].Y;
            List<int> left = Enumerable.Range(0, q.Length).ToList();
            if (area < 0)
                left.Reverse();
            double Cross(int a, int b, int c) => (q[b].X - q[a].X) * (q[c].Y - q[a].Y) - (q[b].Y - q[a].Y) * (q[c].X - q[a].X);
            List<IndexTriangle> triangles = new List<IndexTriangle>();
            while (left.Count > 3)
            {
                int n = left.Count, ear = -1;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    int a = left[(i + n - 1) % n], b = left[i], c = left[(i + 1) % n];
                    if (Cross(a, b, c) <= 0)
                        continue;
                    // An ear holds no other vertex of the polygon.
                    if (!left.Any(k => k != a && k != b && k != c && Cross(a, b, k) >= 0 && Cross(b, c, k) >= 0 && Cross(c, a, k) >= 0))
                        ear = i;
                }
                if (ear < 0)
                    ear = 0;
                triangles.Add(new SmoothTriangle(left[(ear + n - 1) % n], left[ear], left[(ear + 1) % n]));
                left.RemoveAt(ear);
            }
            if (left.Count == 3)
                triangles.Add(new SmoothTriangle(left[0], left[1], left[2]));
            return CopyAttributesTo(new Mesh(p, triangles, nature));
        }

        /// <summary>The solid swept by moving the region along a vector: a bottom and a top face bounded by the contours, and one side face for each contour edge.</summary>
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle = 0, double tolerance = 0)
        {
            GBrep.Loop Loop(params Point3D[] p) => new GBrep.Loop
            {
                Segments = Enumerable.Range(0, p.Length).Select(i => (IGCurve)new GLine(p[i], p[(i + 1) % p.Length])).ToArray()
            };
            Point3D[][] bottom = ContourList.Select(ContourPoints).Where(p => p.Length > 1).ToArray();
            Point3D[][] top = bottom.Select(p => p.Select(x => x + direction).ToArray()).ToArray();
            List<GBrep.Face> faces = new List<GBrep.Face>
            {
                new GBrep.Face { Loops = bottom.Select(p => Loop(p)).ToArray() },
                new GBrep.Face { Loops = top.Select(p => Loop(p)).ToArray() }
            };
            for (int c = 0; c < bottom.Length; c++)
                for (int i = 0; i < bottom[c].Length; i++)
                {
                    int j = (i + 1) % bottom[c].Length;
                    faces.Add(new GBrep.Face { Loops = new[] { Loop(bottom[c][i], bottom[c][j], top[c][j], top[c][i]) } });
                }
            Brep brep = new Brep { Faces = faces.ToArray() };
            return CopyAttributesTo(brep);
        }

        /// <summary>Extrudes along the region's normal by a distance.</summary>
        public Brep ExtrudeAsBrep(double distance, double draftAngle = 0, double tolerance = 0) =>
            ExtrudeAsBrep(Plane.AxisZ * distance, draftAngle, tolerance);

        /// <summary>The solid swept along a rail (no kernel: moved straight from the rail's start to its end).</summary>
        public Brep SweepAsBrep(ICurve rail, double tolerance, sweepMethodType sweepMethod = sweepMethodType.RotationMinimizing) =>
            ExtrudeAsBrep(new Vector3D(rail.StartPoint, rail.EndPoint));

        /// <summary>Trims a region by curves; without a kernel nothing is trimmed.</summary>
        public static bool Trim(Region region, IList<ICurve> limits, ref Region[] result)
        {
            result = null;
            return false;
        }

        /// <summary>A region less another; without a kernel the first region comes back whole.</summary>
        public static Region[] Difference(Region a, Region b) => new[] { (Region)a.Clone() };

        public override object Clone() =>
            CopyAttributesTo(new Region(ContourList.Select(c => (IGCurve)((Entity)c).Clone())));
    }
}
