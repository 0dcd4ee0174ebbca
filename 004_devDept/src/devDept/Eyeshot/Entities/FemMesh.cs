/*
 * Represents a finite-element model as an array of nodes (vertices) and an array of elements, and
 * turns it into renderable geometry. Regen walks the elements several times. It collects candidate
 * faces and keeps the skin faces. It splits each kept face into triangles and copies smooth
 * per-vertex normals onto its corners. It collects element edges into isoEdges and finally
 * rebuilds the contour skin mesh together with its feature edges. The ClippingPlane and
 * ClippingMethod setters share the cached slice list and RegenMode with Regen. By-element clipping
 * drops whole elements during Regen, while planar clipping is applied after base.Regen. Beam
 * studies additionally rebuild their section geometry from each beam's orientation and the regen
 * deviation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Fem;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Polyhedral mesh for visualization and postprocessing purposes.
    /// </summary>
    [Serializable]
    public partial class FemMesh : Entity, IFace, ICloneable
    {
        #region Fields

        #region Public

        double ampFactor = 1;

        /// <summary>
        /// Runs once, before the first use of the type, and registers readable display names for
        /// the plotType values through EnumExtender. plotType.Mesh gets an empty name.
        /// </summary>
        static FemMesh()
        {            
            EnumExtender.SetDisplayName(plotType.Mesh, string.Empty);

            EnumExtender.SetDisplayName(plotType.Ux, "X Translation");
            EnumExtender.SetDisplayName(plotType.Uy, "Y Translation");
            EnumExtender.SetDisplayName(plotType.Uz, "Z Translation");
            EnumExtender.SetDisplayName(plotType.U,  "Total Translation");

            EnumExtender.SetDisplayName(plotType.Sx, "X Stress");
            EnumExtender.SetDisplayName(plotType.Sy, "Y Stress");
            EnumExtender.SetDisplayName(plotType.Sz, "Z Stress");
            EnumExtender.SetDisplayName(plotType.Txy,"Shear xy");
            EnumExtender.SetDisplayName(plotType.Tyz,"Shear yz");
            EnumExtender.SetDisplayName(plotType.Txz,"Shear xz");

            EnumExtender.SetDisplayName(plotType.P1, "Principal Stress 1");
            EnumExtender.SetDisplayName(plotType.P2, "Principal Stress 2");
            EnumExtender.SetDisplayName(plotType.P3, "Principal Stress 3");

            EnumExtender.SetDisplayName(plotType.VonMises, "VonMises Stress");
            EnumExtender.SetDisplayName(plotType.Tresca, "Tresca Stress");

            EnumExtender.SetDisplayName(plotType.Rx, "X Rotation");
            EnumExtender.SetDisplayName(plotType.Ry, "Y Rotation");
            EnumExtender.SetDisplayName(plotType.Rz, "Z Rotation");             

            EnumExtender.SetDisplayName(plotType.AxialForce, "Axial Force");

            EnumExtender.SetDisplayName(plotType.ShearForceV, "Shear Force V");
            EnumExtender.SetDisplayName(plotType.ShearForceW, "Shear Force W");

            EnumExtender.SetDisplayName(plotType.TorsionMoment, "Torsion Moment");

            EnumExtender.SetDisplayName(plotType.BeamBendingMomentV, "Bending Moment V");
            EnumExtender.SetDisplayName(plotType.BeamBendingMomentW, "Bending Moment W");
            
            EnumExtender.SetDisplayName(plotType.TwistAngle, "Twist Angle"); 
        }

        #endregion Public

        #region Internal

        /// <summary>
        /// Contour mesh rebuilt at the end of every Regen from the output of UpdateValuesArray. The
        /// copy constructor shares this same instance with the source instead of cloning it.
        /// </summary>
        internal Mesh skin;
        /// <summary>
        /// A null value means no clipping; Regen tests it before any clipping step.
        /// </summary>
        Plane _clippingPlane;
        internal double minEdgeLen;
        private int[] _boundaryNodes;

        #region Colors

        double minValue;
        double maxValue;

        #endregion Colors
        #endregion Internal

        #region Private

        #region Plane
        /// <summary>
        /// Holds the plane that the most recent ClippingPlane assignment replaced.
        /// </summary>
        Plane _prevPlane;
        /// <summary>
        /// Slice meshes owned by this entity; ClearClipping disposes every one of them and empties
        /// the list.
        /// </summary>
        List<Mesh> _elementsSlices = new List<Mesh>();
        #endregion Plane

        /// <summary>
        /// Unique edges of the non-joint elements left after by-element clipping, recomputed in
        /// each Regen, including mid-side nodes of quadratic elements.
        /// </summary>
        internal int[,] isoEdges;
        TextureBase texture1D;
        internal bool solved;
        /// <summary>
        /// Both the current and the previous method start as Planar.
        /// </summary>
        clippingMethodType _clippingMethod = DefaultClippingMethod();
        clippingMethodType _prevMethod = DefaultClippingMethod();

        EntityGraphicsData drawSelected = new EntityGraphicsData();
        EntityGraphicsData drawMesh = new EntityGraphicsData();
        EntityGraphicsData drawSolved = new EntityGraphicsData();
        EntityGraphicsData drawBeamEdges = new EntityGraphicsData();
        EntityGraphicsData drawSolvedBeamEdges = new EntityGraphicsData();
        EntityGraphicsData drawIsocurves = new EntityGraphicsData();

        internal double _optimalSymbolSize;
        internal double _optimalAmpFactor;
        plotType plotMode;
        double maxArrowLen;
        double symbolSize = 1;

        #endregion Private

        #endregion Fields

        #region Properties

        /// <summary>
        /// Clipping plane.
        /// </summary>
        public Plane ClippingPlane
        {
            get { return _clippingPlane; }
            set
            {
                // In beam studies, or when the node count of degrees of freedom is not 3, the
                // assignment is silently ignored. The plane, the previous plane and RegenMode all
                // stay unchanged.
                if (IsBeamStudy || IsBeam2DStudy || NumberOfDegreesOfFreedom != 3)
                    return;
                
                // Slices cut by the old plane are discarded so that stale geometry is not kept
                // after the plane changes.
                _prevPlane = _clippingPlane;
                _clippingPlane = value;
                ClearClipping();

                // By-element clipping removes whole elements while Regen builds geometry, so it
                // needs a full regen. Otherwise only a compile is requested, and a pending mode
                // other than None is left as it is.
                if(ClippingMethod == clippingMethodType.ByElement)
                    RegenMode = regenType.RegenAndCompile;
                else if(RegenMode == regenType.None)
                    RegenMode = regenType.CompileOnly;
            }
        }

        private static clippingMethodType DefaultClippingMethod()
        {
            return clippingMethodType.Planar;
        }

        /// <summary>
        /// Clipping method.
        /// </summary>
        public clippingMethodType ClippingMethod
        {
            get { return _clippingMethod; }
            set
            {               

                // Planar only needs a recompile. ByElement first drops the planar slices because
                // Regen will skip the clipped elements instead. Any other value only updates the
                // stored fields.
                switch (value)
                {
                    case clippingMethodType.Planar:
                        RegenMode = regenType.CompileOnly;
                        break;
                    
                    case clippingMethodType.ByElement:
                        ClearClipping();
                        RegenMode = regenType.RegenAndCompile;
                        break;                    
                }                

                // The previous method is recorded even when the new value equals the current one.
                _prevMethod = _clippingMethod;
                _clippingMethod = value;
            }
        }
                              
        private int minNode = -1;
        private int maxNode = -1;
        private bool nodalAverages = true;
        private bool contourPlot = true;
        
        TextureBase colorScaleTex;
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Used to create Eyeshot.Entities.FemMesh instances from deserializing .ese or .dxf files.
        /// </summary>
        public FemMesh(int numVertices, int numElements) : base(entityNatureType.Fem) 
        {
            // Arrays are allocated at the given sizes with empty slots. Every element slot must be
            // filled before Regen, which reads each element without a null check.
            this.numVertices = numVertices;
            this.numElements = numElements;
            this.vertices = new Point3D[this.numVertices];
            elements = new Element[this.numElements];
        }

        /// <summary>
        /// Used to create Eyeshot.Entities.FemMesh instances in code.
        /// </summary>
        /// <param name="theNodes">List of nodes to be used to build the mesh.</param>
        /// <param name="theElements">List of elements to be used to build the mesh.</param>
        public FemMesh(IList<Point3D> theNodes, IList<Element> theElements) : base(entityNatureType.Fem)
        {
            // ToArray creates new arrays, but the Point3D and Element objects in them are the same
            // instances as in the caller's lists.
            numVertices = theNodes.Count;
            numElements = theElements.Count;

            vertices = theNodes.ToArray();
            elements = theElements.ToArray();
        }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public FemMesh() : base(entityNatureType.Fem){ }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        protected FemMesh(FemMesh another)
            : base(another)
        {

            // Deep copy: each vertex is cloned and cast to Node. The cast throws if any source
            // vertex is not a Node.
            vertices = new Point3D[another.vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = (Node)((ICloneable)another.vertices[i]).Clone();
            }

            elements = new Element[another.elements.Length];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = (Element)another.elements[i].Clone();
            }

            // Of this class's own fields only these and skin are taken from the source. The copy's
            // clipping plane, values range and cached graphics keep their defaults.
            plotMode = another.plotMode;
            nodalAverages = another.nodalAverages;
            contourPlot = another.contourPlot;

            skin = another.skin;
        }

        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        public FemMesh(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The arrays are read as object[] and cast. The cast succeeds only when the stored
            // array's runtime type is Point3D[] (or Element[]) or a derived array type.
            numVertices = info.GetInt32("NumVertices");
            vertices = (Point3D[])(info.GetValue("Vertices", typeof(object[])));
            numElements = info.GetInt32("NumElements");
            elements = (Element[])(info.GetValue("Elements", typeof(object[])));
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Standard gravity, 9.80665 m/s², pointing along negative Z.
        /// </summary>
        static Vector3D gravityAcceleration = 9.80665 * Vector3D.AxisMinusZ;

        /// <summary>
        /// Regen method.
        /// </summary>
        public override void Regen(RegenParams data)
        {
            // Read once so that every pass below applies the same by-element decision.
            bool byElement = ClippingMethod == clippingMethodType.ByElement;

            // Create skin for rendering (solid and wireframe)
            List<int[]> connTemp = new List<int[]>();

            // First pass: each element contributes rows of the form [corner nodes..., element
            // index, local face index]. Quadratic elements use only the even entries, which are
            // the corners. For example, Tria6 face 0 becomes {n0, n2, n4, elemCount, 0}.
            for (int elemCount = 0; elemCount < elements.Length; elemCount++)
            {
                Element elem = elements[elemCount];
                // Faces are refreshed for every element, clipped or not, before any Faces entry is
                // indexed in the later passes.
                elem.UpdateFaces();

                if (byElement && ClippingPlane != null && ElementShouldBeClipped(elem))
                    continue;

                // Shell elements contribute their single face 0. The solids are handled by the
                // second if chain. Beam, truss and joint elements match no branch and add no rows.
                if (elem is Tria3)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elemCount, 0 });
                }
                else if (elem is Quad4)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elem[0, 3], elemCount, 0 });
                }
                else if (elem is Tria6)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 2], elem[0, 4], elemCount, 0 });
                }
                else if (elem is Quad8)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 2], elem[0, 4], elem[0, 6], elemCount, 0 });
                }

                if (elem is Tetra4)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elemCount, i });
                    }
                }
                else if (elem is Tetra10)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 2], elem[i, 4], elemCount, i });
                    }
                }
                else if (elem is Penta6)
                {
                    // Wedge faces 0 and 4 are triangles and faces 1 to 3 are quadrilaterals. The
                    // triangulation and normal passes rely on this same numbering.
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elemCount, 0 });

                    for (int i = 1; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3], elemCount, i });
                    }

                    connTemp.Add(new int[] { elem[4, 0], elem[4, 1], elem[4, 2], elemCount, 4 });

                }
                else if (elem is Penta15)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 2], elem[0, 4], elemCount, 0 });


                    for (int i = 1; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 2], elem[i, 4], elem[i, 6], elemCount, i });
                    }

                    connTemp.Add(new int[] { elem[4, 0], elem[4, 2], elem[4, 4], elemCount, 4 });
                }
                else if (elem is Hexa8)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3], elemCount, i });
                    }
                }
                else if (elem is Hexa20)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 2], elem[i, 4], elem[i, 6], elemCount, i });
                    }
                }
            }

            LinkedList<SharedFace>[] _adjacencyTable = null;
            // The returned face rows keep the layout built above, so the last two entries of each
            // row are read back as the element index and the face index.
            int[][] faces = devDept.Geometry.Utility.GetSkinFaces(connTemp.ToArray(), Vertices.Length, ref _adjacencyTable);

            // mesh
            Mesh shell = new Mesh(Vertices.Length, faces.Length, devDept.Geometry.Entities.GMesh.natureType.RichSmooth);
            shell.Vertices = Vertices;

            // build connection table
            List<IndexTriangle> tTemplist = new List<IndexTriangle>();

            // Second pass: each kept face is marked visible, gets its centroid, and is split into
            // triangles that are stored on the face and collected for the shell. Quadrilaterals
            // are split along the 0-2 diagonal, or the 0-4 diagonal for quadratic faces whose
            // corners are entries 0, 2, 4 and 6.
            for (int i = 0; i < faces.Length; i++)
            {
                int[] face = faces[i];
                int faceNum = face[face.Length - 2];
                byte faceIndex = (byte)face[face.Length - 1];

                Element elem = elements[faceNum];

                // Line elements have no surface to triangulate.
                if (elem is Truss2D || elem is Truss || elem is Beam2D || elem is Beam)
                    continue;

                if (ClippingPlane != null && ElementShouldBeClipped(elem) && byElement)
                    continue;

                elem.Faces[faceIndex].Visible = true;
                elem.Faces[faceIndex].ComputeCentroid(Vertices, elem.Connection);

                if (elem is Tria3)
                {
                    SmoothTriangle t = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 1], elem[faceIndex, 2]);
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[] {t};
                    tTemplist.Add(t);
                }
                else if (elem is Tria6)
                {
                    SmoothTriangle t = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 4]);
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[] { t };
                    tTemplist.Add(t);
                }
                else if (elem is Quad4)
                {
                    // For a quad face with corners a, b, c, d, the result is t1 = (a, b, c) and t2
                    // = (a, c, d). The normal pass reads the fourth corner as t2.N3.
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[2];

                    SmoothTriangle t1 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 1], elem[faceIndex, 2]);
                    elem.Faces[faceIndex].Triangles[0] = t1;
                    tTemplist.Add(t1);

                    SmoothTriangle t2 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 3]);
                    elem.Faces[faceIndex].Triangles[1] = t2;
                    tTemplist.Add(t2);
                }
                else if (elem is Quad8)
                {
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[2];

                    SmoothTriangle t1 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 4]);
                    elem.Faces[faceIndex].Triangles[0] = t1;
                    tTemplist.Add(t1);

                    SmoothTriangle t2 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 4], elem[faceIndex, 6]);
                    elem.Faces[faceIndex].Triangles[1] = t2;
                    tTemplist.Add(t2);
                }
                else if (elem is Tetra4)
                {
                    SmoothTriangle t = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 1], elem[faceIndex, 2]);
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[]{t};
                    tTemplist.Add(t);
                }
                else if (elem is Tetra10)
                {
                    SmoothTriangle t = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 4]);
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[]{t};
                    tTemplist.Add(t);
                }
                else if (elem is Penta6)
                {
                    // Only the triangular end faces 0 and 4 give a single triangle; the side faces
                    // give two.
                    if (faceIndex == 0 || faceIndex == 4)
                    {
                        SmoothTriangle t = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 1], elem[faceIndex, 2]);
                        elem.Faces[faceIndex].Triangles = new SmoothTriangle[] { t };
                        tTemplist.Add(t);
                    }
                    else
                    {
                        elem.Faces[faceIndex].Triangles = new SmoothTriangle[2];

                        SmoothTriangle t1 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 1], elem[faceIndex, 2]);
                        elem.Faces[faceIndex].Triangles[0] = t1;
                        tTemplist.Add(t1);

                        SmoothTriangle t2 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 3]);
                        elem.Faces[faceIndex].Triangles[1] = t2;
                        tTemplist.Add(t2);
                    }
                }
                else if (elem is Penta15)
                {
                    if (faceIndex == 0 || faceIndex == 4)
                    {
                        SmoothTriangle t = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 4]);
                        elem.Faces[faceIndex].Triangles = new SmoothTriangle[] { t };
                        tTemplist.Add(t);
                    }
                    else
                    {
                        elem.Faces[faceIndex].Triangles = new SmoothTriangle[2];

                        SmoothTriangle t1 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 4]);
                        elem.Faces[faceIndex].Triangles[0] = t1;
                        tTemplist.Add(t1);

                        SmoothTriangle t2 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 4], elem[faceIndex, 6]);
                        elem.Faces[faceIndex].Triangles[1] = t2;
                        tTemplist.Add(t2);
                    }
                }
                else if(elem is Hexa8)
                {   
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[2];

                    SmoothTriangle t1 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 1], elem[faceIndex, 2]);
                    elem.Faces[faceIndex].Triangles[0] = t1;
                    tTemplist.Add(t1);

                    SmoothTriangle t2 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 3]);
                    elem.Faces[faceIndex].Triangles[1] = t2;
                    tTemplist.Add(t2);
                }
                else if (elem is Hexa20)
                {
                    elem.Faces[faceIndex].Triangles = new SmoothTriangle[2];

                    SmoothTriangle t1 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 2], elem[faceIndex, 4]);
                    elem.Faces[faceIndex].Triangles[0] = t1;
                    tTemplist.Add(t1);

                    SmoothTriangle t2 = new SmoothTriangle(elem[faceIndex, 0], elem[faceIndex, 4], elem[faceIndex, 6]);
                    elem.Faces[faceIndex].Triangles[1] = t2;
                    tTemplist.Add(t2);
                }
            }

            // The triangle list must be assigned before UpdateNormals so that shell.Normals,
            // indexed by vertex, is available to the next pass.
            shell.Triangles = tTemplist.ToArray();            
            shell.UpdateNormals();

            // Third pass: per-vertex shell normals are copied into each face's CornerNormals in
            // corner order. A quad face gets t1.N1, t1.N2, t1.N3, t2.N3, which are corners 0, 1,
            // 2, 3 (or 0, 2, 4, 6 for quadratic faces). Each step uses the triangles stored in the
            // second pass, so the skip conditions must match it exactly.
            for (int i = 0; i < faces.Length; i++)
            {
                int[] face = faces[i];
                int faceNum = face[face.Length - 2];
                byte faceIndex = (byte)face[face.Length - 1];

                Element elem = elements[faceNum];

                if (elem is Truss2D || elem is Truss || elem is Beam2D || elem is Beam)
                    continue;

                if (ClippingPlane != null && ElementShouldBeClipped(elem) && byElement)
                    continue;

                if (elem is Tria3 || elem is Tria6)
                {
                    SmoothTriangle triFace = elem.Faces[faceIndex].Triangles[0];
                    elem.Faces[faceIndex].CornerNormals = new Vector3D[3] { shell.Normals[triFace.N1], shell.Normals[triFace.N2], shell.Normals[triFace.N3] };
                
                }
                else if (elem is Tetra4 || elem is Tetra10)
                {
                    SmoothTriangle triFace = elem.Faces[faceIndex].Triangles[0];
                    elem.Faces[faceIndex].CornerNormals = new Vector3D[3] { shell.Normals[triFace.N1], shell.Normals[triFace.N2], shell.Normals[triFace.N3] };
                }
                else if (elem is Penta6 || elem is Penta15)
                {
                    if (faceIndex == 0 || faceIndex == 4)
                    {
                        SmoothTriangle triFace = elem.Faces[faceIndex].Triangles[0];
                        elem.Faces[faceIndex].CornerNormals = new Vector3D[3] { shell.Normals[triFace.N1], shell.Normals[triFace.N2], shell.Normals[triFace.N3] };            
                    }
                    else
                    {
                        SmoothTriangle triFace1 = elem.Faces[faceIndex].Triangles[0];
                        SmoothTriangle triFace2 = elem.Faces[faceIndex].Triangles[1];
                        elem.Faces[faceIndex].CornerNormals = new Vector3D[4] { shell.Normals[triFace1.N1], shell.Normals[triFace1.N2], shell.Normals[triFace1.N3], shell.Normals[triFace2.N3] };            
                    }
                }
                else if(elem is Quad4 || elem is Quad8 || elem is Hexa8 || elem is Hexa20)
                {
                    SmoothTriangle triFace1 = elem.Faces[faceIndex].Triangles[0];
                    SmoothTriangle triFace2 = elem.Faces[faceIndex].Triangles[1];
                    elem.Faces[faceIndex].CornerNormals = new Vector3D[4] { shell.Normals[triFace1.N1], shell.Normals[triFace1.N2], shell.Normals[triFace1.N3], shell.Normals[triFace2.N3] };
                }
            }

            // Collect element edges
            connTemp.Clear();

            foreach (Element elem in elements)
            {
                if (elem is Joint2D)
                    continue;

                if (ClippingPlane != null && ElementShouldBeClipped(elem) && byElement)
                    continue;

                if (elem is Tria3)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2] });
                }
                else if (elem is Tria6)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elem[0, 3], elem[0, 4], elem[0, 5] });
                }
                else if (elem is Quad4)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elem[0, 3] });
                }
                else if (elem is Quad8)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elem[0, 3], elem[0, 4], elem[0, 5], elem[0, 6], elem[0, 7] });
                }
                else if (elem is Tetra4)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2] });
                    }
                }
                else if (elem is Tetra10)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3], elem[i, 4], elem[i, 5] });
                    }
                }
                else if (elem is Penta6)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2] });

                    for (int i = 1; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3] });
                    }

                    connTemp.Add(new int[] { elem[4, 0], elem[4, 1], elem[4, 2] });

                }
                else if (elem is Penta15)
                {
                    connTemp.Add(new int[] { elem[0, 0], elem[0, 1], elem[0, 2], elem[0, 3], elem[0, 4], elem[0, 5] });
                    
                    for (int i = 1; i < 4; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3], elem[i, 4], elem[i, 5], elem[i, 6], elem[i, 7] });
                    }

                    connTemp.Add(new int[] { elem[4, 0], elem[4, 1], elem[4, 2], elem[4, 3], elem[4, 4], elem[4, 5] });
                }
                else if (elem is Hexa8)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3] });
                    }
                }
                else if (elem is Hexa20)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        connTemp.Add(new int[] { elem[i, 0], elem[i, 1], elem[i, 2], elem[i, 3], elem[i, 4], elem[i, 5], elem[i, 6], elem[i, 7] });
                    }
                }
            }

            LinkedList<SharedEdge>[] _adjacencyTable2;
            // Shared edges appear once in the result, which becomes isoEdges.
            isoEdges = devDept.Geometry.Utility.GetEdgesWithoutDuplicates(connTemp.ToArray(), Vertices.Length, out _adjacencyTable2);

            Point3D[] contourVertices;
            List<IndexTriangle> contourIndexTriangles;

            // Produces the vertices and triangles of the contour skin for the current plot state.
            UpdateValuesArray(out contourVertices, out contourIndexTriangles);

            // Overrides and materials tied to the previous skin are erased before that skin is
            // replaced.
            if (skin != null)
            {
                List<Entity> l = new List<Entity>(1);
                l.Add(skin);
                EraseOverridesAndMaterials(l);
            }

            // skin must be assigned before skinDrawEdgesTemp, which reads its triangles, vertices
            // and connection table.
            skin = new Mesh(contourVertices, contourIndexTriangles);
            skin.Edges = this.skinDrawEdgesTemp();

            base.Regen(data);

            // Planar clipping is applied only after base.Regen: it cuts when a plane is set and
            // otherwise drops old slices. By-element clipping was already done by skipping
            // elements above.
            if (!byElement)
            {
                if (this.ClippingPlane != null)
                    Clip(null);
                else
                    ClearClipping();
            }            
            
            // Only beam studies, 3D or 2D, rebuild section geometry, with the regen deviation as
            // tessellation tolerance.
            if (IsBeamStudy || IsBeam2DStudy)
            {
                foreach (Element elem in elements)
                    UpdateTubePrimitive(elem, data.Deviation);
            }
        }

        /// <summary>
        /// Called by both property setters and by Regen. Every cached slice is disposed before the
        /// list is cleared.
        /// </summary>
        private void ClearClipping()
        {
            foreach (Mesh msh in _elementsSlices)
                msh.Dispose();
            _elementsSlices.Clear();
        }

        /// <summary>
        /// Does nothing for elements other than Beam and Beam2D. It takes the axis and the v1
        /// vector from the element's orientation routine and anchors the section at the first
        /// connection node. It then lets the beam material build the section vertices with the
        /// given tessellation deviation. The node must be a Node and the material a MaterialBeam,
        /// or the casts throw.
        /// </summary>
        private void UpdateTubePrimitive(Element element, double deviation)
        {
            if (!(element is Beam) && !(element is Beam2D))
                return;

            Beam beam3d = null;
            Beam2D beam2d = null;

            Node node;
            Vector3D zAxis;
            Vector3D v1;
            double length;

            double[,] T;
            Vector3D axisRelease;

            if (element is Beam)
            {
                beam3d = (Beam)element;                
                beam3d.ComputeBeamOrientationVectors(Vertices, out length, out T, out axisRelease, out v1);
                node = (Node)Vertices[beam3d.Connection[0]];
                // For 3D beams the axis comes from BeamAxis; for 2D beams it is an output of the
                // orientation routine.
                zAxis = beam3d.BeamAxis;
            }
            else
            {
                beam2d = (Beam2D)element;
                beam2d.ComputeBeamOrientationVectors(Vertices, out axisRelease, out zAxis, out v1, out length);
                node = (Node)Vertices[beam2d.Connection[0]];
            }
            
            MaterialBeam mat = (MaterialBeam)element.Material;          
            
            mat.ComputeBeamVertices(element, zAxis, v1, node, deviation);
        }
        
        /// <summary>
        /// Computes the border and sharp edges of the skin.
        /// </summary>
        internal IndexLine[] skinDrawEdgesTemp()
        {
            // The connection table is built only when it does not exist yet; its rows are read
            // below as [vertex 1, vertex 2, face 1, face 2].
            if (skin.Primitive.sharedEdges == null)
                skin.BuildConnectionTable(true);

            ComputeBoundaryNodes();

            int[,] sharedEdges = skin.Primitive.sharedEdges;

            List<IndexLine> edges = new List<IndexLine>(sharedEdges.GetLength(0));

            int faceindex2;
            Vector3D[] N = null;

            int index1, index2;

            // SmoothingAngle goes straight into Math.Cos and is therefore in radians.
            double cosin = Math.Cos(skin.SmoothingAngle);

            N = Mesh.ComputeNormalPerTriangle(skin.Vertices, skin.Triangles);

            for (index1 = 0; index1 < sharedEdges.GetLength(0); index1++)
            {
                // A second-face index of -1 marks an edge used by only one triangle, which is
                // always kept as a border edge.
                faceindex2 = sharedEdges[index1, 3];

                // adding as border if it belongs to one face only
                if (faceindex2 == -1)
                {
                    edges.Add(new IndexLine(sharedEdges[index1, 0], sharedEdges[index1, 1]));
                    continue;
                }

                index2 = sharedEdges[index1, 2];
                // The skin triangles are cast to IndexTriangleEx so that ElementIndex can map each
                // triangle back to its source element; a triangle of any other type throws.
                devDept.Geometry.Fem.IndexTriangleEx f1 = (devDept.Geometry.Fem.IndexTriangleEx)skin.Triangles[index2];
                devDept.Geometry.Fem.IndexTriangleEx f2 = (devDept.Geometry.Fem.IndexTriangleEx)skin.Triangles[faceindex2];
                bool sameMaterial = elements[f1.ElementIndex].Material.Equals(elements[f2.ElementIndex].Material);

                // The edge is kept when the normals' dot product is at most the cosine. For unit
                // normals with a 30° smoothing angle (cosine 0.866), two faces at 45° give 0.707,
                // so the edge is kept; at 10° they give 0.985, so it is not.
                if (N[index2] * N[faceindex2] <= cosin || (!sameMaterial))
                    edges.Add(new IndexLine(sharedEdges[index1, 0], sharedEdges[index1, 1]));
            }

            return edges.ToArray();
        }

        #endregion Methods     

        #region Geometry

        /// <summary>
        /// Set by the sized, list and serialization constructors. The empty constructor leaves the
        /// counts at 0 and elements null.
        /// </summary>
        int numVertices;
        int numElements;
        internal Element[] elements;

        #endregion Geometry

    }
        
}
