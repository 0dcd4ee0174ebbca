using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Class responsible for the deserialization of a STL file.
    /// </summary>
    public class ReadSTL : ReadFileAsync
    {
        private GMesh.natureType meshNature;
        private bool lightWeight;
        private bool splitDisjoint;

        /// <summary>
        /// Initializes the read operation specifying to split disjoint meshes after the deserialization phase.
        /// </summary>
        /// <param name="fileName">File name containing the STL data.</param>
        /// <param name="lightWeight">True to build 3d meshes, false to build flat meshes.</param>
        /// <param name="splitDisjoint">True to split disjoint meshes after the deserialization phase.</param>
        /// <param name="meshNature">Nature of the Mesh being imported from the file.  When left unspecified it will default to LightWeight or QualityColorByEntity depending on the lightWeight parameter.</param>
        public ReadSTL(string fileName, bool lightWeight, bool splitDisjoint, GMesh.natureType meshNature) : base(fileName)
        {
            this.lightWeight = lightWeight;
            this.splitDisjoint = splitDisjoint;
            this.meshNature = meshNature;
        }

        /// <summary>
        /// Initializes the read operation, setting the file name to read.
        /// </summary>
        /// <param name="fileName">File name containing the STL data.</param>
        /// <param name="lightWeight">True to build 3d meshes, false to build flat meshes.</param>
        /// <param name="meshNature">Nature of the Mesh being imported from the file.  When left unspecified it will default to LightWeight or QualityColorByEntity depending on the lightWeight parameter.</param>
        public ReadSTL(string fileName, bool lightWeight, GMesh.natureType meshNature) : this(fileName, lightWeight, false, meshNature)
        {
        }

        /// <summary>
        /// Initializes the read operation with the specified mesh nature and mesh alignment options.
        /// </summary>
        /// <param name="fileName">File name containing the STL data.</param>
        /// <param name="meshNature">Nature of the Mesh being imported from the file.  Defaults to LightWeight.</param>
        public ReadSTL(string fileName, GMesh.natureType meshNature) : this(fileName, false, false, meshNature) { }

        /// <summary>
        /// Initializes the read operation specifying the mesh alignment options.
        /// </summary>
        /// <param name="fileName">File name containing the STL data.</param>
        /// <param name="lightWeight">True to build 3d meshes, false to build flat meshes. [Optional, Default = false].</param>
        public ReadSTL(string fileName, bool lightWeight) : this(fileName, lightWeight, lightWeight ? GMesh.natureType.LightWeight : GMesh.natureType.QualityColorByEntity)
        {
        }

        /// <summary>
        /// Initializes the read operation with default alignment and nature types.
        /// </summary>
        /// <param name="fileName">File name containing the STL data.</param>
        public ReadSTL(string fileName) : this(fileName, false, GMesh.natureType.QualityColorByEntity)
        {
        }

        /// <summary>
        /// Initializes the read operation specifying the stream to read immediately.
        /// </summary>
        /// <param name="stream">Stream to parse. The Stream will not be closed at the end of the read operation.</param>
        public ReadSTL(Stream stream): this(stream, false)
        {
        }

        /// <summary>
        /// Initializes the read operation specifying the stream to read immediately and the mesh lightwieghting.
        /// </summary>
        /// <param name="stream">Stream to parse. The Stream will not be closed at the end of the read operation.</param>
        /// <param name="lightWeight">True to build 3d meshes, false to build flat meshes. [Optional, Default = false].</param>
        public ReadSTL(Stream stream, bool lightWeight) : this(stream, lightWeight, false, lightWeight ? GMesh.natureType.LightWeight : GMesh.natureType.QualityColorByEntity)
        {
        }

        /// <summary>
        /// Initializes the read operation specifying the mesh nature without mesh splitting.
        /// </summary>
        /// <param name="stream">Stream to parse. The Stream will not be closed at the end of the read operation.</param>
        /// <param name="meshNature">Nature of the Mesh being imported from the stream.  Defaults to LightWeight.</param>
        public ReadSTL(Stream stream, GMesh.natureType meshNature) : this(stream, false, false, meshNature) { }

        /// <summary>
        /// Initializes the read operation specifying the mesh nature with mesh splitting.
        /// </summary>
        /// <param name="stream">Stream to read.  The Stream will not be closed at the end of the read operation.</param>
        /// <param name="lightWeight">True to build 3d meshes, false to build flat meshes. [Optional, Default = false].</param>
        /// <param name="meshNature">Nature of the Mesh being imported from the stream.  When left unspecified it will default to LightWeight or QualityColorByEntity depending on the lightWeight parameter.</param>
        public ReadSTL(Stream stream, bool lightWeight, GMesh.natureType meshNature) : this(stream, lightWeight, true, meshNature) { }

        /// <summary>
        /// Initializes the read operation specifying the nature of the mesh as well as split disjoint meshes.
        /// </summary>
        /// <param name="stream">Stream to read.  The Stream will not be closed at the end of the read operation.</param>
        /// <param name="lightWeight">True to build 3d meshes, false to build flat meshes.</param>
        /// <param name="splitDisjoint">True to split disjoint meshes after the deserialization phase.</param>
        /// <param name="meshNature">Nature of the Mesh being imported from the stream.  When left unspecified it will default to LightWeight or QualityColorByEntity depending on the lightWeight parameter.</param>
        public ReadSTL(Stream stream, bool lightWeight, bool splitDisjoint, GMesh.natureType meshNature) : base(stream)
        {
            this.lightWeight = lightWeight;
            this.splitDisjoint = splitDisjoint;
            this.meshNature = meshNature;
        }

        /// <summary>
        /// Supported linear units display mode type.
        /// </summary>
        public override supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Millimeters;

        /// <summary>
        /// Deserializes a STL file by loading data into the Entities collection.
        /// </summary>
        /// <param name="worker">BackgroundWorker instance used for running the deserialization operation on a separate thread.</param>
        /// <param name="doWorkEventArgs">DoWorkEventArgs instance used for running the deserialization operation on a separate thread.</param>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            ReadSTLInternal(worker, doWorkEventArgs);
            
            if (Entities != null && lightWeight)
            {
                foreach (Mesh mesh in Entities)
                {
                    mesh.LightWeight = true;
                    mesh.UpdateBoundingBox();
                    mesh.RegenMode = regenType.CompileOnly;
                }
            }

            UpdateProgressTo100(ParsingText, worker);
        }

        private void ReadSTLInternal(BackgroundWorker bw, DoWorkEventArgs e)
        {
            try
            {
                // The reader is created before the format is known because the ASCII path reuses
                // it; the binary path reads the raw stream directly.
                TextReader reader = new StreamReader(Stream, Encoding.ASCII);

                string header = reader.ReadLine();
                string line = reader.ReadLine();

                // Rewind after sniffing the first two lines so both parsers start at byte zero. A
                // binary header may begin with "solid" too, so the second line must also contain
                // "facet" before the file is treated as ASCII.
                Stream.Position = 0;

                if (header != null) 
                    header = header.ToLower(CultureInfo.InvariantCulture);
                if (line != null)
                    line = line.ToLower(CultureInfo.InvariantCulture);

                // A null header means the stream is empty: the result is an empty entity array and
                // still counts as success.
                if (header != null)
                {
                    // loaded file seems to be a valid ASCII stl file
                    if (header.StartsWith(STLsolid) && line != null && line.Contains(STLfacet))
                        ReadSTLAscii(reader, Stream, meshNature, bw, e);
                    else // it is a binary stl.
                        ReadSTLBinary(Stream, meshNature, bw, e);
                }
                else
                {
                    Entities = new Entity[0];
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                log.AppendLine(ex.Message);
                log.AppendLine();
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the stream is released
                // whichever parser ran.
                CloseStream();
            }
        }

        private void ReadSTLAscii(TextReader reader, Stream fileStream, GMesh.natureType meshNature, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // StreamReader buffered ahead while the header was sniffed, so its buffer must be
            // dropped after rewinding or the first lines would be skipped or duplicated.
            fileStream.Position = 0;
            ((StreamReader)reader).DiscardBufferedData();

            // Progress is estimated from characters read against the stream length; the cast
            // limits meaningful progress to files under 2 GB.
            int loadingSize = (int)fileStream.Length;
            int charCount = 0;
            bool success = true;

            List<Entity> entList = new List<Entity>();

            int tindex = 0;
            Mesh mesh = new Mesh(meshNature);

            List<Vector3D> normals = new List<Vector3D>();
            Point3D[] triangle = new Point3D[3];

            List<Point3D> pnts = new List<Point3D>();
            bool parseNormals = HasNormals(meshNature);

            string line;
            while (success && (line = reader.ReadLine()) != null)
            {
                if (line.Length == 0)
                    continue;

                // Adds 2 for the line terminator that ReadLine strips, assuming CRLF; with LF-only
                // files progress lags slightly and is corrected by the final jump to 100.
                charCount += line.Length + 2;
                line = line.Trim('\t');
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                words[0] = words[0].ToLower(CultureInfo.InvariantCulture);

                switch (words[0])
                {
                    // Each "endsolid" closes one solid and starts a new Mesh, so a file with
                    // several solids yields one entity per solid. Facets after the last "endsolid"
                    // are never added.
                    case STLendsolid: // end of solid
                        AddMesh(pnts.ToArray(), meshNature, false, mesh);
                        if (normals.Count > 0)
                            mesh.Normals = normals.ToArray();
                        entList.Add(mesh);
                        pnts.Clear(); // Clear the list for the next solid
                        normals.Clear();
                        mesh = new Mesh(meshNature);
                        break;

                    case STLendfacet:
                        // Resets the slot index so the next facet fills the triangle from position
                        // 0; a facet with more than three vertices would overflow the array.
                        tindex = 0;
                        break;

                    case STLvertex:
                        triangle[tindex++] = new Point3D(
                            Utility.FloatParse(words[1]),
                            Utility.FloatParse(words[2]),
                            Utility.FloatParse(words[3]));
                        break;
                    
                    case STLendloop :
                        // The triangle array is reused for every facet; AddRange copies the three
                        // points, which only stays correct because Point3D is rebuilt on each
                        // "vertex" line.
                        pnts.AddRange(triangle);

                        // Cancellation is checked once per facet; when it is set, the loop stops
                        // and no entities are assigned.
                        if (!UpdateProgressAndCheckCancelled(charCount, loadingSize, ParsingText, bw, e))
                            success = false;
                        break;
                        
                    case STLfacet: // facet normal or facet loop
                        // Normals are kept only for natures that use per-face normals, one per
                        // facet, in facet order, so their index matches the triangle index.
                        if (words[1].ToLower() == STLnormal && parseNormals)
                                normals.Add(new Vector3D(Utility.FloatParse(words[2]), Utility.FloatParse(words[3]), Utility.FloatParse(words[4])));
                        break;
                }
            }

            UpdateProgressTo100(ParsingText, bw);

            if (success)
            {
                if (splitDisjoint)
                {
                    var meshList = new List<Entity>();
                    foreach (Mesh m in entList)
                    {
                        foreach (Mesh res in m.SplitDisjoint())
                            meshList.Add(res);
                    }
                    Entities = meshList.ToArray();
                }
                else
                {
                    Entities = entList.ToArray();
                }
            }

            Result = success;
        }

        /// <summary>
        /// Natures that take the file's facet normals; the others get no normals from the file.
        /// </summary>
        private bool HasNormals(GMesh.natureType meshNature)
        {
            return meshNature == GMesh.natureType.Plastic ||
                   meshNature == GMesh.natureType.LightWeight ||
                   meshNature == GMesh.natureType.Flat ||
                   meshNature == GMesh.natureType.QualitySimple;

        }

        /// <summary>
        /// When computeNormals is true each triangle keeps its own three vertices, so 100 triangles
        /// give 300 vertices. Otherwise coincident vertices are merged and triangles are reindexed.
        /// Both callers pass false.
        /// </summary>
        private void AddMesh(Point3D[] pnt, GMesh.natureType meshNature, bool computeNormals, Mesh mesh)
        {
            // in non flat mode each single triangle is a vertex
            if (computeNormals)
            {
                mesh.Vertices = pnt;

                int triaCount = mesh.Vertices.Length / 3;
                var indexTria = new IndexTriangle[triaCount];

                mesh.EdgeStyle = GMesh.edgeStyleType.NoEdges;

                for (int i = 0; i < triaCount; i++)
                    indexTria[i] = new IndexTriangle(i * 3, i * 3 + 1, i * 3 + 2);

                mesh.Triangles = indexTria;
            }
            // in flat mode vertices are remapped and those that correspond are considered the same and will share the same normals and color.
            else
            {
                Point3D[] fixVertices;
                IndexTriangle[] fixTriangles;

                UtilityEx.RemapMeshByVertex(pnt, out fixVertices, out fixTriangles, meshNature);

                mesh.Vertices = fixVertices;
                mesh.Triangles = fixTriangles;
            }
        }

        private void ReadSTLBinary(Stream fileStream, GMesh.natureType meshNature, BackgroundWorker bw, DoWorkEventArgs e)
        {
            bool success = true;

            BinaryReader reader = new BinaryReader(fileStream, Encoding.ASCII);
            Mesh mesh = null;

            // skip the header
            new string(reader.ReadChars(80));
            
            // Triangle count from the file, little-endian as BinaryReader reads it.
            int totAmount = reader.ReadInt32();

            // each triangle record takes 50 bytes: normal, three vertices and the attribute word
            if (totAmount > (fileStream.Length - fileStream.Position) / 50)
                throw new EndOfStreamException();

            // A zero or negative count produces no meshes and Result stays true.
            if (totAmount > 0)
            {
                // loading binary file
                mesh = new Mesh(meshNature);

                int ni = 0;
                bool parseNormals = HasNormals(meshNature);
                if (parseNormals)
                    mesh.Normals = new Vector3D[totAmount];

                // Three points per triangle; checked makes a count above about 715 million
                // overflow throw instead of wrapping to a small array.
                var pntArray = new Point3D[checked(totAmount * 3)];
                int pi = 0;

                for (int i = 0; i < totAmount; i++)
                {
                    var N = new Vector3D();
                    var P1 = new Point3D();
                    var P2 = new Point3D();
                    var P3 = new Point3D();

                    // triangle normal
                    N.X = reader.ReadSingle();
                    N.Y = reader.ReadSingle();
                    N.Z = reader.ReadSingle();

                    // triangle points
                    P1.X = reader.ReadSingle();
                    P1.Y = reader.ReadSingle();
                    P1.Z = reader.ReadSingle();
                    P2.X = reader.ReadSingle();
                    P2.Y = reader.ReadSingle();
                    P2.Z = reader.ReadSingle();
                    P3.X = reader.ReadSingle();
                    P3.Y = reader.ReadSingle();
                    P3.Z = reader.ReadSingle();

                    // The 16-bit attribute word is read only to advance to the next 50-byte
                    // record.
                    reader.ReadUInt16(); // STL_TRIANGLE_ATTRIBUTE

                    // Triangle creation
                    if (parseNormals)
                        mesh.Normals[ni++] = N;

                    pntArray[pi++] = P1;
                    pntArray[pi++] = P2;
                    pntArray[pi++] = P3;

                    // Progress is reported per triangle; on cancellation the partly filled arrays
                    // are dropped and Entities is left unassigned.
                    if (!UpdateProgressAndCheckCancelled(i, totAmount, ParsingText, bw, e))
                    {
                        success = false;
                        break;
                    }
                }

                UpdateProgressTo100(ParsingText, bw);
                if (success)
                {
                    // Vertices are merged only after the whole file is read, so splitting sees the
                    // connectivity of the entire mesh.
                    AddMesh(pntArray, meshNature, false, mesh);
                    if (splitDisjoint)
                    {
                        Mesh[] msh = mesh.SplitDisjoint();

                        Entities = new Entity[msh.Length];
                        for (int i = 0; i < msh.Length; i++)
                        {
                            Entities[i] = msh[i];
                        }
                    }
                    else
                    {
                        Entities = new Entity[] { mesh };
                    }
                }
            }
            else
                Entities = new Entity[0];

            Result = success;

        }
        
        #region STL complementary functions and properties

        const string STLsolid = "solid";
        const string STLfacet = "facet";
        const string STLendsolid = "endsolid";
        const string STLnormal = "normal";
        const string STLendfacet = "endfacet";
        const string STLvertex = "vertex";
        const string STLendloop = "endloop";
        
        #endregion

    }
}
