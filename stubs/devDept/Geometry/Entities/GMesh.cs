// Stands in for the devDept Eyeshot mesh and boundary-representation data: vertices and triangles held for real; no solid-modelling kernel.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry.Entities
{
    /// <summary>A triangle mesh: vertices and index triangles.</summary>
    public class GMesh : Entity
    {
        public enum natureType
        {
            Plain,
            Smooth,
            RichSmooth,
            ColorSmooth
        }

        public enum normalAveragingType
        {
            AveragedByAngle
        }

        public Point3D[] Vertices { get; set; } = new Point3D[0];
        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];
        public natureType MeshNature { get; set; }
        public normalAveragingType NormalAveragingMode { get; set; }

        public GMesh(natureType nature)
        {
            MeshNature = nature;
        }

        public GMesh(IList<Point3D> vertices, IList<IndexTriangle> triangles, natureType nature = natureType.Smooth) : this(nature)
        {
            Vertices = Copy(vertices.ToArray());
            Triangles = triangles.Select(t => (IndexTriangle)t.Clone()).ToArray();
        }

        protected override Point3D[] GeometryPoints => Vertices;

        public override object Clone()
        {
            GMesh copy = (GMesh)MemberwiseClone();
            copy.Vertices = Copy(Vertices);
            copy.Triangles = Triangles.Select(t => (IndexTriangle)t?.Clone()).ToArray();
            return copy;
        }
    }

    /// <summary>A boundary representation: faces bounded by loops of edges.</summary>
    public class GBrep : Entity
    {
        public class Loop
        {
            public IGCurve[] Segments { get; set; } = new IGCurve[0];
        }

        public class Face
        {
            public Loop[] Loops { get; set; } = new Loop[0];
        }

        public Face[] Faces { get; set; } = new Face[0];

        protected override Point3D[] GeometryPoints =>
            Faces.SelectMany(f => f.Loops).SelectMany(l => l.Segments).OfType<Entity>()
                .SelectMany(e => e is GLine line ? new[] { line.StartPoint, line.EndPoint } : e is GLinearPath path ? path.Vertices : new Point3D[0]).ToArray();

        public override void TransformBy(Transformation transform)
        {
            foreach (Entity segment in Faces.SelectMany(f => f.Loops).SelectMany(l => l.Segments).OfType<Entity>())
                segment.TransformBy(transform);
            Invalidate = true;
        }

        public override object Clone()
        {
            GBrep copy = (GBrep)MemberwiseClone();
            copy.Faces = Faces.Select(f => new Face
            {
                Loops = f.Loops.Select(l => new Loop { Segments = l.Segments.Select(s => (IGCurve)((Entity)s).Clone()).ToArray() }).ToArray()
            }).ToArray();
            return copy;
        }
    }
}
