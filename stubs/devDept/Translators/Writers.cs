// Stands in for the devDept Eyeshot file writers the program calls: STL (meshes as triangles) and IGES (curves and edges as line entities) written for real from the entities.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
    /// <summary>What to write: the workspace's entities (block references opened up) or a list of entities.</summary>
    public class WriteParams
    {
        public Workspace Workspace { get; }
        public IList<Entity> Entities { get; }
        public bool SelectedOnly { get; }
        public bool ExplodeBlocks { get; }

        public WriteParams(Workspace workspace, bool selectedOnly = false, bool explodeBlocks = false)
        {
            Workspace = workspace;
            Entities = workspace.Entities;
            SelectedOnly = selectedOnly;
            ExplodeBlocks = explodeBlocks;
        }

        /// <summary>The entities to write, each with the transformation that places it.</summary>
        internal IEnumerable<(Entity, Transformation)> Flatten()
        {
            foreach (Entity e in Entities.Where(e => e.Visible && (!SelectedOnly || e.Selected)))
                foreach (var item in Flatten(e, new Identity(), 0))
                    yield return item;
        }

        private IEnumerable<(Entity, Transformation)> Flatten(Entity e, Transformation t, int depth)
        {
            if (e is BlockReference reference)
            {
                Block block = Workspace?.Blocks[reference.BlockName];
                if (block == null || depth > 32)
                    yield break;
                Transformation inner = t * reference.Transformation * new Translation(-block.BasePoint.X, -block.BasePoint.Y, -block.BasePoint.Z);
                foreach (Entity child in block.Entities.Where(c => c.Visible))
                    foreach (var item in Flatten(child, inner, depth + 1))
                        yield return item;
            }
            else
                yield return (e, t);
        }
    }

    public class WriteFileParams : WriteParams
    {
        public contentType Content { get; }
        public serializationType Serialization { get; }

        public WriteFileParams(Workspace workspace, contentType content = contentType.GeometryAndTessellation, serializationType serialization = serializationType.Compressed,
            bool selectedOnly = false, bool explodeBlocks = true, bool purge = false) : base(workspace, selectedOnly, explodeBlocks)
        {
            Content = content;
            Serialization = serialization;
        }
    }

    /// <summary>A file writer; DoWork writes the file.</summary>
    public abstract class WriteFileAsync
    {
        protected WriteParams Params { get; }
        public string FileName { get; }

        protected WriteFileAsync(WriteParams data, string fileName)
        {
            Params = data;
            FileName = fileName;
        }
    }

    /// <summary>Writes the meshes as STL, text or binary.</summary>
    public class WriteSTL : WriteFileAsync
    {
        private readonly bool ascii;

        public WriteSTL(WriteParams data, string fileName, bool ascii = false) : base(data, fileName)
        {
            this.ascii = ascii;
        }

        public void DoWork()
        {
            List<Point3D[]> facets = new List<Point3D[]>();
            foreach ((Entity entity, Transformation t) in Params.Flatten())
            {
                GMesh mesh = entity as GMesh ?? (entity as Quad)?.ConvertToMesh(0, 0, GMesh.natureType.Plain);
                if (mesh == null)
                    continue;
                foreach (IndexTriangle tri in mesh.Triangles)
                    facets.Add(new[] { t * mesh.Vertices[tri.V1], t * mesh.Vertices[tri.V2], t * mesh.Vertices[tri.V3] });
            }
            if (ascii)
                WriteText(facets);
            else
                WriteBinary(facets);
        }

        private static Vector3D Normal(Point3D[] f)
        {
            Vector3D n = Vector3D.Cross(new Vector3D(f[0], f[1]), new Vector3D(f[0], f[2]));
            n.Normalize();
            return n;
        }

        private void WriteText(List<Point3D[]> facets)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            using (StreamWriter w = new StreamWriter(FileName, false, Encoding.ASCII))
            {
                w.WriteLine("solid eyeshot");
                foreach (Point3D[] f in facets)
                {
                    Vector3D n = Normal(f);
                    w.WriteLine(string.Format(c, "  facet normal {0:E6} {1:E6} {2:E6}", n.X, n.Y, n.Z));
                    w.WriteLine("    outer loop");
                    foreach (Point3D p in f)
                        w.WriteLine(string.Format(c, "      vertex {0:E6} {1:E6} {2:E6}", p.X, p.Y, p.Z));
                    w.WriteLine("    endloop");
                    w.WriteLine("  endfacet");
                }
                w.WriteLine("endsolid eyeshot");
            }
        }

        private void WriteBinary(List<Point3D[]> facets)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(FileName)))
            {
                w.Write(new byte[80]);
                w.Write((uint)facets.Count);
                foreach (Point3D[] f in facets)
                {
                    Vector3D n = Normal(f);
                    foreach (Point3D p in new Point3D[] { n }.Concat(f))
                    {
                        w.Write((float)p.X);
                        w.Write((float)p.Y);
                        w.Write((float)p.Z);
                    }
                    w.Write((ushort)0);
                }
            }
        }
    }

    /// <summary>Writes the geometry as IGES: every curve, contour, mesh edge and surface grid line as line entities (type 110).</summary>
    public class WriteIGES : WriteFileAsync
    {
        public WriteIGES(WriteFileParams data, string fileName) : base(data, fileName) { }

        private static IEnumerable<Point3D[]> Segments(Entity e)
        {
            IEnumerable<Point3D[]> Polyline(Point3D[] p) => Enumerable.Range(1, Math.Max(0, p.Length - 1)).Select(i => new[] { p[i - 1], p[i] });
            IEnumerable<Point3D[]> Curve(IGCurve c) => c is GCompositeCurve cc ? cc.CurveList.SelectMany(Curve)
                : c is GLine l ? new[] { new[] { l.StartPoint, l.EndPoint } }
                : c is GLinearPath lp ? Polyline(lp.Vertices)
                : Polyline(c.GetPointsByLength(Math.Max(c.Length() / 32, 1e-9)));

            switch (e)
            {
                case IGCurve curve:
                    return Curve(curve);
                case Region region:
                    return region.ContourList.SelectMany(Curve);
                case GBrep brep:
                    return brep.Faces.SelectMany(f => f.Loops).SelectMany(l => l.Segments).SelectMany(Curve);
                case GMesh mesh:
                    return mesh.Triangles.SelectMany(t => new[]
                    {
                        new[] { mesh.Vertices[t.V1], mesh.Vertices[t.V2] }, new[] { mesh.Vertices[t.V2], mesh.Vertices[t.V3] },
                        new[] { mesh.Vertices[t.V3], mesh.Vertices[t.V1] }
                    });
                case Surface surface:
                    return surface.Grid.SelectMany(Polyline).Concat(Enumerable.Range(0, surface.Grid.Min(r => r.Length))
                        .SelectMany(i => Polyline(surface.Grid.Select(r => r[i]).ToArray())));
                default:
                    return Enumerable.Empty<Point3D[]>();
            }
        }

        public void DoWork()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            List<string> start = new List<string> { "Written by the Eyeshot stand-in." };
            string name = Path.GetFileName(FileName);
            string stamp = DateTime.UtcNow.ToString("yyyyMMdd.HHmmss", c);
            string global = string.Join(",", "1H,", "1H;", Hollerith("MetaPiping"), Hollerith(name), Hollerith("MetaPiping"), Hollerith("Eyeshot stand-in"),
                "32", "38", "6", "308", "15", Hollerith("MetaPiping"), "1.0", "2", Hollerith("MM"), "1", "1.0", Hollerith(stamp), "1.0E-6", "0.0",
                Hollerith(""), Hollerith(""), "11", "0") + ";";
            List<string> directory = new List<string>(), parameters = new List<string>();
            foreach ((Entity entity, Transformation t) in Params.Flatten())
            {
                foreach (Point3D[] s in Segments(entity))
                {
                    Point3D a = t * s[0], b = t * s[1];
                    int dirLine = directory.Count + 1, parLine = parameters.Count + 1;
                    string record = "110," + string.Join(",", new[] { a.X, a.Y, a.Z, b.X, b.Y, b.Z }.Select(Real)) + ";";
                    List<string> chunks = Chunk(record, 64);
                    foreach (string chunk in chunks)
                        parameters.Add(chunk.PadRight(64) + dirLine.ToString().PadLeft(8));
                    directory.Add(string.Format(c, "{0,8}{1,8}{2,8}{3,8}{4,8}{5,8}{6,8}{7,8}{8,8}", 110, parLine, 0, 0, 0, 0, 0, 0, "00000000"));
                    directory.Add(string.Format(c, "{0,8}{1,8}{2,8}{3,8}{4,8}{5,8}{6,8}{7,8}{8,8}", 110, 0, 0, chunks.Count, 0, "", "", "LINE", 0));
                }
            }
            List<string> globalLines = Chunk(global, 72);
            using (StreamWriter w = new StreamWriter(FileName, false, Encoding.ASCII))
            {
                for (int i = 0; i < start.Count; i++)
                    w.WriteLine(start[i].PadRight(72) + "S" + (i + 1).ToString().PadLeft(7));
                for (int i = 0; i < globalLines.Count; i++)
                    w.WriteLine(globalLines[i].PadRight(72) + "G" + (i + 1).ToString().PadLeft(7));
                for (int i = 0; i < directory.Count; i++)
                    w.WriteLine(directory[i].PadRight(72) + "D" + (i + 1).ToString().PadLeft(7));
                for (int i = 0; i < parameters.Count; i++)
                    w.WriteLine(parameters[i].PadRight(72) + "P" + (i + 1).ToString().PadLeft(7));
                w.WriteLine(string.Format(c, "S{0,7}G{1,7}D{2,7}P{3,7}", start.Count, globalLines.Count, directory.Count, parameters.Count).PadRight(72)
                    + "T" + "1".PadLeft(7));
            }
        }

        private static string Hollerith(string s) => s.Length + "H" + s;

        /// <summary>A real number as IGES writes it: always with a point or an exponent.</summary>
        private static string Real(double d)
        {
            string s = d.ToString("R", CultureInfo.InvariantCulture);
            return s.Contains(".") || s.Contains("E") ? s : s + ".0";
        }

        /// <summary>Splits a record into lines of at most the given width, breaking only after a delimiter.</summary>
        private static List<string> Chunk(string s, int width)
        {
            List<string> chunks = new List<string>();
            int start = 0;
            while (start < s.Length)
            {
                int end = Math.Min(s.Length, start + width);
                if (end < s.Length)
                {
                    int cut = s.LastIndexOfAny(new[] { ',', ';' }, end - 1, end - start);
                    if (cut >= start)
                        end = cut + 1;
                }
                chunks.Add(s.Substring(start, end - start));
                start = end;
            }
            return chunks;
        }
    }
}
