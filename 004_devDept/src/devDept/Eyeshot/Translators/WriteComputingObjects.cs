using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Class responsible for the parsing of the Entities collection and the serialization into Computing Objects data. 
    /// </summary>
    public class WriteComputingObjects : WriteFileAsync
    {
        /// <summary>
        /// Initializes WriteComputingObjects passing writeParams.
        /// </summary>
        /// <param name="writeParams">Parameters that are passed to the serialization phase. Use UseOnlyVisibleEntities and UseOnlySelectedEntities to choose what to serialize.</param>
        /// <param name="fileName">File name that will be created during the write operation.</param>
        public WriteComputingObjects(WriteParamsWithMaterials writeParams, string fileName) : base(writeParams, fileName) {}

        /// <summary>
        /// Initializes WriteComputingObjects passing writeParams.
        /// </summary>
        /// <param name="writeParams">Parameters that are passed to the serialization phase. Use UseOnlyVisibleEntities and UseOnlySelectedEntities to choose what to serialize.</param>
        /// <param name="stream">Stream that will be used during the write operation. The Stream will not be closed at the end of the write operation.</param>
        public WriteComputingObjects(WriteParamsWithMaterials writeParams, Stream stream) : base(writeParams, stream){}

        /// <summary>
        /// Optional array of surface colors.
        /// </summary>
        public int[] Colors { get; set; }

        /// <summary>
        /// Supported linear units display mode type.
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Millimeters;

        /// <summary>
        /// Serializes the Entities collection into a COMP file.
        /// </summary>
        /// <param name="worker">BackgroundWorker instance used for running the serialization operation on a separate thread.</param>
        /// <param name="doWorkEventArgs">DoWorkEventArgs instance used for running the serialization operation on a separate thread.</param>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            WriteCompInternal(worker, doWorkEventArgs);
        }

        void WriteCompInternal(BackgroundWorker bw, DoWorkEventArgs e)
        {
            try
            {
                TextWriter writer = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write, FileShare.None), Encoding.ASCII);
                SetWriter(writer);
            
                int count = entities.Count;
                for (int i = 0; i < count; i++)
                { 
                    Entity ent = entities[i];
                    if (ent is Mesh)
                    {
                        #region // mesh
                        Mesh mesh = (Mesh)ent;
                        writer.WriteLine("###--nodes--###");
                        writer.WriteLine(mesh.Vertices.Length + " nodes");
                        // All vertices but the last are written here because the last one carries
                        // the "###" terminator on its own line; an empty Vertices array makes
                        // Last() throw.
                        for (int j = 0; j < mesh.Vertices.Length-1; j++)
                        {
                            Point3D pt = mesh.Vertices[j];
                            // "R" round-trip format keeps full double precision, with the invariant
                            // culture's decimal point.
                            writer.WriteLine(pt.X.ToString("R", CultureInfo.InvariantCulture) + " " + pt.Y.ToString("R", CultureInfo.InvariantCulture) + " " + pt.Z.ToString("R", CultureInfo.InvariantCulture));
                        }
                        Point3D p = mesh.Vertices.Last();                            
                        writer.WriteLine(p.X.ToString("R", CultureInfo.InvariantCulture) + " " + p.Y.ToString("R", CultureInfo.InvariantCulture) + " " + p.Z.ToString("R", CultureInfo.InvariantCulture) + "###");
                        writer.WriteLine(string.Empty);

                        writer.WriteLine("###--elements--###");
                        // The count line says "nodes" although it counts triangles.
                        writer.WriteLine(mesh.Triangles.Length + " nodes");
                        for (int j = 0; j < mesh.Triangles.Length - 1; j++)
                        {
                            IndexTriangle tria = mesh.Triangles[j];
                            writer.WriteLine(tria.V1 + " " + tria.V2 + " " + tria.V3);
                        }
                        IndexTriangle t = mesh.Triangles.Last();
                        writer.WriteLine(t.V1 + " " + t.V2 + " " + t.V3 + "###");
                        #endregion
                    }
                    else if(ent is FemMesh)
                    {
                        #region // FemMesh

                        FemMesh mesh = (FemMesh)ent;
                        writer.WriteLine("###--nodes--###");
                        writer.WriteLine(mesh.Vertices.Length + " nodes");
                        for (int j = 0; j < mesh.Vertices.Length - 1; j++)
                        {
                            Point3D pt = mesh.Vertices[j];
                            writer.WriteLine(pt.X.ToString("R", CultureInfo.InvariantCulture) + " " + pt.Y.ToString("R", CultureInfo.InvariantCulture) + " " + pt.Z.ToString("R", CultureInfo.InvariantCulture));
                        }
                        Point3D lastPoint = mesh.Vertices.Last();
                        writer.WriteLine(lastPoint.X.ToString("R", CultureInfo.InvariantCulture) + " " + lastPoint.Y.ToString("R", CultureInfo.InvariantCulture) + " " + lastPoint.Z.ToString("R", CultureInfo.InvariantCulture) + "###");
                        
                        writer.WriteLine(string.Empty);

                        writer.WriteLine("###--elements--###");
                        // The element count and nodes-per-element are taken from the first
                        // element, so all elements are assumed to have the same connection length;
                        // an empty Elements array throws here.
                        writer.WriteLine(mesh.Elements.Length + " elements & " + mesh.Elements.First().Connection.Length + " nodes for each");
                        foreach (Element elem in mesh.Elements)
                        {
                            // Six-node elements are written as corners 0, 2, 4, followed by 3, 5
                            // and 1, reordering the interleaved connection into corner-first
                            // order.
                            if (elem.Connection.Length == 6) // Quadratic triangle: corner nodes first, then mid-side nodes
                            {
                                for (int c = 0; c < elem.Connection.Length; c += 2)
                                {
                                    int d = elem.Connection[c];
                                    writer.Write(d + " ");
                                }
                                int q6 = elem.Connection[3];
                                writer.Write(q6 + " ");
                                q6 = elem.Connection[5];
                                writer.Write(q6 + " ");
                                q6 = elem.Connection[1];
                                writer.Write(q6 + " ");
                            }
                            else
                            {
                                for (int c = 0; c < elem.Connection.Length; c++)
                                {
                                    int d = elem.Connection[c];
                                    writer.Write(d + " ");
                                }
                            }
                            writer.Write(Environment.NewLine);                            
                        }
                        writer.WriteLine("###");
                        #endregion
                    }

                    // The same Colors block is written after every entity, not once per file.
                    if (Colors != null && Colors.Length > 0)
                    {
                        writer.WriteLine(string.Empty);
                        writer.WriteLine("###--surfacecolor--###");
                        writer.WriteLine(Colors.Length + " nodes for each");
                        for (int j = 0; j < Colors.Length; j++)
                        {
                            // Starts a new line every 21 values to keep lines short; for example,
                            // 50 colors produce lines of 21, 21 and 8.
                            if (j % 21 == 0 && j > 0)
                                writer.WriteLine(string.Empty);
                            writer.Write(Colors[j] + " ");
                        }
                        writer.WriteLine("###");
                    }

                    // Progress uses the zero-based index, so the last entity reports
                    // (count-1)/count before the final jump to 100.
                    if (!UpdateProgressAndCheckCancelled(i, count, ComposingText, bw, e))
                        return;
                }
                UpdateProgressTo100(ComposingText, bw);
            }
            catch (Exception ex)
            {
                log.AppendLine(ex.Message);
                throw new EyeshotException(ex.Message);
            }
            finally
            {
                CloseStream();
            }
        }
    }
}
