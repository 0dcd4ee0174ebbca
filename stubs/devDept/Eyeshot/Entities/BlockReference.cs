// Stands in for the devDept Eyeshot block reference and dimension entities: real data, drawn by nobody here.
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>Places a block of the workspace by its name, moved by a transformation.</summary>
    public class BlockReference : Entity
    {
        public string BlockName { get; set; }
        public Transformation Transformation { get; set; } = new Identity();

        public BlockReference(string blockName)
        {
            BlockName = blockName;
        }

        public override void TransformBy(Transformation transform)
        {
            Transformation = transform * Transformation;
            Invalidate = true;
        }

        /// <summary>Draws the block's entities through the callback under this reference's transformation.</summary>
        protected virtual void Draw(Workspace.DrawEntitiesParams data, Workspace.drawCallback drawCallback)
        {
            RenderContextBaseHelper.Draw(data, Transformation, drawCallback);
        }

        public override object Clone() => CopyAttributesTo(new BlockReference(BlockName) { Transformation = (Transformation)Transformation.Clone() });
    }

    internal static class RenderContextBaseHelper
    {
        internal static void Draw(Workspace.DrawEntitiesParams data, Transformation transformation, Workspace.drawCallback drawCallback)
        {
            var context = data.Workspace.RenderContext;
            context.PushModelView();
            context.MultMatrixModelView(transformation);
            drawCallback?.Invoke(data);
            context.PopModelView();
        }
    }

    /// <summary>A dimension: a measure drawn in a plane with its text at a point.</summary>
    public abstract class Dimension : Entity
    {
        public Plane Plane { get; protected set; }
        public Point3D TextLocation { get; protected set; }
        public double TextHeight { get; set; }
        public bool ShowExtLine1 { get; set; } = true;
        public bool ShowExtLine2 { get; set; } = true;
        public elementPositionType ArrowsLocation { get; set; } = elementPositionType.Inside;
        public bool TrimLeader { get; set; }
    }

    /// <summary>The distance between two points along the plane's X axis.</summary>
    public class LinearDim : Dimension
    {
        public Point3D Point1 { get; }
        public Point3D Point2 { get; }

        public LinearDim(Plane plane, Point3D point1, Point3D point2, Point3D textLocation, double textHeight)
        {
            Plane = plane;
            Point1 = Copy(point1);
            Point2 = Copy(point2);
            TextLocation = Copy(textLocation);
            TextHeight = textHeight;
        }

        protected override Point3D[] GeometryPoints => new[] { Point1, Point2, TextLocation };

        public override object Clone() => CopyAttributesTo(new LinearDim((Plane)Plane.Clone(), Point1, Point2, TextLocation, TextHeight));
    }

    /// <summary>The angle at the plane's origin between two points, in radians.</summary>
    public class AngularDim : Dimension
    {
        public Point3D Point1 { get; }
        public Point3D Point2 { get; }

        public AngularDim(Plane plane, Point3D point1, Point3D point2, Point3D textLocation, double textHeight)
        {
            Plane = plane;
            Point1 = Copy(point1);
            Point2 = Copy(point2);
            TextLocation = Copy(textLocation);
            TextHeight = textHeight;
        }

        protected override Point3D[] GeometryPoints => new[] { Point1, Point2, TextLocation };

        public override object Clone() => CopyAttributesTo(new AngularDim((Plane)Plane.Clone(), Point1, Point2, TextLocation, TextHeight));
    }

    /// <summary>The radius of an arc or circle.</summary>
    public class RadialDim : Dimension
    {
        public devDept.Geometry.Entities.GArc Arc { get; }

        public RadialDim(devDept.Geometry.Entities.GArc arc, Point3D textLocation, double textHeight)
        {
            Arc = arc;
            Plane = arc.Plane;
            TextLocation = Copy(textLocation);
            TextHeight = textHeight;
        }

        protected override Point3D[] GeometryPoints => new[] { TextLocation };

        public override object Clone() => CopyAttributesTo(new RadialDim(Arc, TextLocation, TextHeight));
    }
}
