// Stands in for the devDept Eyeshot mesh entity: builds real vertices and triangles (boxes, cones, cylinders), merges and moves them.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    public class Mesh : GMesh
    {
        public textureMappingType TextureMapping { get; private set; }
        public double TextureScaleU { get; private set; } = 1;
        public double TextureScaleV { get; private set; } = 1;

        public Mesh(natureType nature) : base(nature) { }

        public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles, natureType nature = natureType.Smooth) : base(vertices, triangles, nature) { }

        /// <summary>Appends another mesh's vertices and triangles to this one.</summary>
        public void MergeWith(Mesh other, bool weldNormals = false, bool keepOtherNature = false)
        {
            int offset = Vertices.Length;
            Vertices = Vertices.Concat(Copy(other.Vertices)).ToArray();
            Triangles = Triangles.Concat(other.Triangles.Select(t =>
            {
                IndexTriangle copy = (IndexTriangle)t.Clone();
                copy.V1 += offset;
                copy.V2 += offset;
                copy.V3 += offset;
                return copy;
            })).ToArray();
            Invalidate = true;
        }

        /// <summary>Gives the mesh a material by name and the way its texture is laid on.</summary>
        public void ApplyMaterial(string materialName, textureMappingType mapping, double scaleU, double scaleV)
        {
            MaterialName = materialName;
            ColorMethod = colorMethodType.byEntity;
            TextureMapping = mapping;
            TextureScaleU = scaleU;
            TextureScaleV = scaleV;
        }

        /// <summary>A box from the origin to (width, depth, height).</summary>
        public static Mesh CreateBox(double width, double depth, double height, natureType nature = natureType.Smooth)
        {
            Point3D[] v =
            {
                new Point3D(0, 0, 0), new Point3D(width, 0, 0), new Point3D(width, depth, 0), new Point3D(0, depth, 0),
                new Point3D(0, 0, height), new Point3D(width, 0, height), new Point3D(width, depth, height), new Point3D(0, depth, height)
            };
            int[][] quads = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            List<IndexTriangle> t = new List<IndexTriangle>();
            foreach (int[] q in quads)
            {
                t.Add(new SmoothTriangle(q[0], q[1], q[2]));
                t.Add(new SmoothTriangle(q[0], q[2], q[3]));
            }
            return new Mesh(v, t, nature);
        }

        public static Mesh CreateCylinder(double radius, Point3D start, Point3D end, int slices, natureType nature = natureType.Smooth) =>
            CreateCone(radius, radius, start, end, slices, nature);

        /// <summary>A cylinder standing on the XY plane about the Z axis.</summary>
        public static Mesh CreateCylinder(double radius, double height, int slices, natureType nature = natureType.Smooth) =>
            CreateCone(radius, radius, new Point3D(0, 0, 0), new Point3D(0, 0, height), slices, nature);

        /// <summary>A closed cone frustum along start-end, radius1 at the start and radius2 at the end.</summary>
        public static Mesh CreateCone(double radius1, double radius2, Point3D start, Point3D end, int slices, natureType nature = natureType.Smooth)
        {
            Vector3D axis = new Vector3D(start, end);
            Plane plane = new Plane(start, axis);
            List<Point3D> v = new List<Point3D>();
            for (int i = 0; i < slices; i++)
            {
                double a = 2 * Math.PI * i / slices;
                v.Add(plane.PointAt(radius1 * Math.Cos(a), radius1 * Math.Sin(a)));
                v.Add(plane.PointAt(radius2 * Math.Cos(a), radius2 * Math.Sin(a)) + axis);
            }
            int startCenter = v.Count;
            v.Add(new Point3D(start.X, start.Y, start.Z));
            v.Add(new Point3D(end.X, end.Y, end.Z));
            List<IndexTriangle> t = new List<IndexTriangle>();
            for (int i = 0; i < slices; i++)
            {
                int a0 = 2 * i, a1 = 2 * i + 1, b0 = 2 * ((i + 1) % slices), b1 = b0 + 1;
                t.Add(new SmoothTriangle(a0, b0, b1));
                t.Add(new SmoothTriangle(a0, b1, a1));
                t.Add(new SmoothTriangle(startCenter, b0, a0));
                t.Add(new SmoothTriangle(startCenter + 1, a1, b1));
            }
            return new Mesh(v, t, nature);
        }

        public override object Clone()
        {
            Mesh copy = (Mesh)base.Clone();
            return copy;
        }
    }
}
