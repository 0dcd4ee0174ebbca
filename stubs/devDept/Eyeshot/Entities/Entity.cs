// Stands in for the devDept Eyeshot entity base: holds an entity's data and moves it with real maths; draws nothing.
using System;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    public enum colorMethodType
    {
        byLayer,
        byEntity
    }

    public enum entityNatureType
    {
    }

    public enum elementPositionType
    {
        Inside,
        Outside
    }

    /// <summary>Something the viewport holds: its attributes and its geometry in points.</summary>
    public abstract class Entity : ICloneable, IDisposable, ISelectableItem
    {
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        public colorMethodType ColorMethod { get; set; } = colorMethodType.byLayer;
        public string LayerName { get; set; }
        public string MaterialName { get; set; }
        public string LineTypeName { get; set; }
        public colorMethodType LineTypeMethod { get; set; } = colorMethodType.byLayer;
        public float LineWeight { get; set; } = 1;
        public colorMethodType LineWeightMethod { get; set; } = colorMethodType.byLayer;
        public object EntityData { get; set; }
        public bool Visible { get; set; } = true;
        public bool Selected { get; set; }
        public bool Selectable { get; set; } = true;
        public regenType RegenMode { get; set; } = regenType.RegenAndCompile;

        /// <summary>Set when the entity must be drawn again.</summary>
        public bool Invalidate { get; set; }

        public Point3D BoxMin { get; protected set; }
        public Point3D BoxMax { get; protected set; }

        /// <summary>The points that hold the entity's geometry; a transformation moves them all.</summary>
        protected virtual Point3D[] GeometryPoints => new Point3D[0];

        public virtual void TransformBy(Transformation transform)
        {
            foreach (Point3D p in GeometryPoints)
                p.TransformBy(transform);
            Invalidate = true;
        }

        public void Translate(double dx, double dy, double dz = 0) => TransformBy(new Translation(dx, dy, dz));

        /// <summary>Turns the entity by an angle in radians about an axis through the origin.</summary>
        public void Rotate(double angle, Vector3D axis) => TransformBy(new Rotation(angle, axis));

        public void Rotate(double angle, Vector3D axis, Point3D center) => TransformBy(new Rotation(angle, axis, center));

        public void Scale(double sx, double sy, double sz) => TransformBy(new Scaling(sx, sy, sz));

        /// <summary>Works out the bounding box from the geometry points.</summary>
        public virtual void Regen(double chordalErr = 0)
        {
            Point3D[] pts = GeometryPoints;
            if (pts.Length == 0)
                return;
            Point3D min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
            Point3D max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
            foreach (Point3D p in pts)
            {
                min.X = Math.Min(min.X, p.X); min.Y = Math.Min(min.Y, p.Y); min.Z = Math.Min(min.Z, p.Z);
                max.X = Math.Max(max.X, p.X); max.Y = Math.Max(max.Y, p.Y); max.Z = Math.Max(max.Z, p.Z);
            }
            BoxMin = min;
            BoxMax = max;
        }

        public virtual void Compile(CompileParams data) { }

        protected internal virtual void Draw(DrawParams data) { }

        protected internal virtual void DrawSelected(DrawParams data) { }

        protected internal virtual void SetShader(DrawParams data) { }

        protected internal virtual void Render(RenderParams data) { }

        public virtual void Dispose() { }

        /// <summary>Copies the attributes onto another entity.</summary>
        protected T CopyAttributesTo<T>(T other) where T : Entity
        {
            other.Color = Color;
            other.ColorMethod = ColorMethod;
            other.LayerName = LayerName;
            other.MaterialName = MaterialName;
            other.LineTypeName = LineTypeName;
            other.LineTypeMethod = LineTypeMethod;
            other.LineWeight = LineWeight;
            other.LineWeightMethod = LineWeightMethod;
            other.EntityData = EntityData;
            other.Visible = Visible;
            return other;
        }

        public abstract object Clone();

        protected static Point3D Copy(Point3D p) => p == null ? null : new Point3D(p.X, p.Y, p.Z);

        protected static Point3D[] Copy(Point3D[] points)
        {
            if (points == null)
                return null;
            Point3D[] copy = new Point3D[points.Length];
            for (int i = 0; i < points.Length; i++)
                copy[i] = Copy(points[i]);
            return copy;
        }
    }
}
