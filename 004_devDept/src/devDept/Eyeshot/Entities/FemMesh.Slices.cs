using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Serialization;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using devDept.Graphics;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
 
namespace devDept.Eyeshot.Entities
{
	/// <summary>Container class for Finite Element Mesh data.</summary>
	public partial class FemMesh : Entity, IFace, ICloneable
	{
		/// <summary>Defines how the clipping plane is applied if present.</summary>
		public enum clippingMethodType
		{
			/// <summary>Clipping plane affects the positions of the nodes.</summary>
			Planar,
			/// <summary>Elements entirely on one side are completely hidden.</summary>
			ByElement
		}


		/// <summary>All the possible ways a FemMesh can be plotted from a solved problem.</summary>
		public enum plotType
		{
			/// <summary>Mesh is plotted.</summary>
			Mesh,
			/// <summary>Displacement on the Ux direction is plotted.</summary>
			Ux,
			/// <summary>Displacement on the Uy direction is plotted.</summary>
			Uy,
			/// <summary>Displacement on the Uz direction is plotted.</summary>
			Uz,
			/// <summary>Sum of displacements in the x, y, z directions is plotted.</summary>
			U,
			/// <summary>Stress in the x direction is plotted.</summary>
			Sx,
			/// <summary>Stress in the y direction is plotted.</summary>
			Sy,
			/// <summary>Stress in the z direction is plotted.</summary>
			Sz,
			/// <summary>Shear stress in the x, y plane is plotted.</summary>
			Txy,
			/// <summary>Shear stress in the yz plane is plotted.</summary>
			Tyz,
			/// <summary>Shear stress in the xz plane is plotted. </summary>
			Txz,
			/// <summary>Stress in the first principal direction is plotted.</summary>
			P1,
			/// <summary>Stress in the second principal direction is plotted.</summary>
			P2,
			/// <summary>Stress in the third principal direction is plotted.</summary>
			P3,
			/// <summary>Von Mises stress is plotted.</summary>
			VonMises,
			/// <summary>Tresca stress is plotted.</summary>
			Tresca,

			/// <summary>Rotation along x axis.</summary>
			Rx,
			/// <summary>Rotation along y axis.</summary>
			Ry,
			/// <summary>Rotation along z axis.</summary>
			Rz,
			/// <summary>Axial force.</summary>
			AxialForce,
			/// <summary>Shear force along v.</summary>
			ShearForceV,
			/// <summary>Shear force along w.</summary>
			ShearForceW,
			/// <summary>Torsion moment.</summary>
			TorsionMoment,
			/// <summary>Bending moment along v.</summary>
			BeamBendingMomentV,
			/// <summary>Bending moment along w.</summary>
			BeamBendingMomentW,
			/// <summary>Beam twist angle.</summary>
			TwistAngle
		}


		/// <summary>
		/// Computes the bounding box.
		/// </summary>
		/// <param name="data">TraversalParams instance. This can be null.</param>
		/// <param name="boxMin">Out: Bounding box minimum point.</param>
		/// <param name="boxMax">Out: Bounding box maximum point.</param>
		protected internal override bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
		{
			// In Mesh mode displacements are ignored, so amp is 0 and the box holds only
			// undeformed positions.
			double amp = plotMode == plotType.Mesh ? 0 : ampFactor;

			// The box starts inverted so the first point replaces both corners. With no vertices
			// it stays inverted, yet the method still returns true.
			boxMin = Point3D.MaxValue;
			boxMax = Point3D.MinValue;

			Point3D tlMin = Point3D.MaxValue;
			Point3D tlMax = Point3D.MinValue;

			Node lNode = new Node(0, 0, 0);
			if (vertices != null && vertices.Length > 0 && vertices[0] != null)
			{
				if (data is null || data.Transformation is null || data.Transformation.IsIdentity())
				{
					foreach (Fem.Element el in elements)
					{
						foreach (int i in el.Connection)
						{
							Node nCurr = (Node)vertices[i];

							Utility.UpdateMinMaxSlow(nCurr, boxMin, boxMax);
							// The tight limits skip displaced positions and the offset. They only
							// drive _optimalSymbolSize.
							Utility.UpdateMinMaxSlow(nCurr, tlMin, tlMax); // tight limits

							if (plotMode != plotType.Mesh)
							{
								// The deformed position is the node plus its displacement times
								// amp. Example: X = 10, Ux = 0.5, amp = 20 gives 20. Both
								// positions feed the box, so it covers the undeformed and the
								// deformed shape.
								lNode.X = nCurr.X + nCurr.Ux * amp;
								lNode.Y = nCurr.Y + nCurr.Uy * amp;
								lNode.Z = nCurr.Z + nCurr.Uz * amp;
								Utility.UpdateMinMaxSlow(lNode, boxMin, boxMax);
							}
						}
					}
				}
				else
				{
					foreach (Fem.Element el in elements)
					{
						foreach (int i in el.Connection)
						{
							Node nCurr = (Node)vertices[i];

							Utility.UpdateMinMaxSlow(data.Transformation * nCurr, boxMin, boxMax);
							Utility.UpdateMinMaxSlow(data.Transformation * nCurr, tlMin, tlMax);  // tight limits

							if (plotMode != plotType.Mesh)
							{
								lNode.X = nCurr.X + nCurr.Ux * amp;
								lNode.Y = nCurr.Y + nCurr.Uy * amp;
								lNode.Z = nCurr.Z + nCurr.Uz * amp;
								Utility.UpdateMinMaxSlow(data.Transformation * lNode, boxMin, boxMax);
							}
						}
					}
				}

				// The symbol size is updated only in the mesh's own coordinates. Under a real
				// transformation, tlMin/tlMax are transformed points, so the previous value is
				// kept.
				if (data is null || data.Transformation is null || data.Transformation.IsIdentity())
				{
					// updates the "_optimalSymbolSize"
					Size3D size = new Size3D(tlMin, tlMax);
					double maxSize = size.Diagonal;

					// The symbol size is 1% of the undeformed diagonal. Example: a diagonal of 200
					// gives 2.
					this._optimalSymbolSize = maxSize * 0.01;
				}

				// updating "maxArrowLen"
				maxArrowLen = 0.0;
				foreach (Node node in vertices)
					if (node.Loaded)
					{
						double lnodeLength = new Vector3D(node.load).Length;

						if (lnodeLength > maxArrowLen)
							maxArrowLen = lnodeLength;
					}

				// The box is padded by 16 symbol sizes on every side. Example: symbol size 2 gives
				// 32 units per side.
				double offset = _optimalSymbolSize * 16;

				if (IsBeamStudy)
				{
					double aoit = 0;
					foreach (Fem.Element el in elements)
					{
						// In a beam study every element's Material must be a MaterialBeam, or this
						// cast throws InvalidCastException.
						double elAoit = ((MaterialBeam)el.Material).aoit;

						if (elAoit > aoit)
							aoit = elAoit;
					}

					// The padding is the larger of the symbol-based offset and the largest aoit
					// over all elements.
					offset = Math.Max(offset, aoit);
				}

				boxMin.X -= offset;
				boxMin.Y -= offset;
				boxMin.Z -= offset;

				boxMax.X += offset;
				boxMax.Y += offset;
				boxMax.Z += offset;
			}

			return true;
		}
		/// <summary>Populates a System.Runtime.Serialization.SerializationInfo with the data needed to serialize the target object.</summary>
		/// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
		/// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
		{
			// The counts are written under their own keys next to the arrays. The key strings form
			// the stored format.
			base.GetObjectData(info, context);
			info.AddValue("lNodes", this.numVertices);
			info.AddValue("nodes", vertices);
			info.AddValue("lElements", this.numElements);
			info.AddValue("elements", this.elements);
		}

		/// <summary>Returns an estimation of the bounding box to be used in regen method.</summary>
		/// <param name="blocks">Block table. This is needed from entities block reference (empty block tables can be used if not available).</param>
		/// <param name="layers">Layer table, This is needed from entities inside blocks (empty layer tables can be used if not available).</param>
		/// <returns>Sampled list of points.</returns>
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			// Only the undeformed vertices are sampled, so displacement and padding are not
			// reflected.
			return Utility.GetSampling(vertices);
		}


		/// <summary>Returns a string with the entity data.</summary>
		/// <param name="linearUnits">Specifies the document linear units, this is used to format length and area related properties.</param>
		/// <param name="massUnits">Specifies the document mass units, this is used to format length and area related properties.</param>
		/// <param name="layers">Layer table, used to retrieve entity attributes. This can be null.</param>
		/// <param name="materials">The materials table, used to retrieve entity attributes. This can be null.</param>
		/// <param name="blocks">The block table if the entity is part of a block (so that attributes byBlock can be resolved).</param>
		/// <returns>A string with the entity data.</returns>
		public override string Dump(linearUnitsType linearUnits = default(linearUnitsType), massUnitsType massUnits = default(massUnitsType), LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
		{
			StringBuilder sb = new StringBuilder(base.Dump(linearUnits, massUnits, layers, materials, blocks));

			// No line break follows, so the per-material list continues on the same line.
			sb.Append("Elements: " + elements.Length);


			// Counts are keyed by material instance. An element with a null Material makes
			// ContainsKey throw ArgumentNullException.
			var dictMatNum = new Dictionary<Graphics.Material, int>();
			foreach (Fem.Element el in elements)
				if (dictMatNum.ContainsKey(el.Material))
					dictMatNum[el.Material]++;
				else
					dictMatNum.Add(el.Material, 1);
        

			sb.Append("Elements per material: ");
			foreach ( var kvp in dictMatNum )
				sb.Append( kvp.Value + " of '" + kvp.Key.Name + "', ");
			sb.AppendLine(".");


			sb.AppendLine("[Properties]");
			sb.AppendLine("LinearUnits: " + linearUnits.ToString().ToLower());
			sb.AppendLine("MassUnits: " + massUnits.ToString().ToLower());

			// Area
			Point3D cogArea;
			double area = GetArea(out cogArea);
			
			sb.AppendLine("Centroid(surface): " + cogArea);

			sb.AppendLine("Area: " + area.ToString("f4") + " square " + linearUnits.ToString().ToLower());


			// Volume
			Point3D cogVolume;
			double volume = GetVolume(out cogVolume);

			sb.AppendLine("Volume: " + volume.ToString("f4") + " cubic " + linearUnits.ToString().ToLower());
			sb.AppendLine("Centroid: " + cogVolume);

			return sb.ToString();
		}

		/// <summary>
		/// Converts this instance of FemMesh to a Mesh instance.
		/// </summary>
		/// <param name="includeDisplacements">Flag that defines if the displacements computed from the analysis should be added to the mesh's nodes.</param>
		/// <returns>The Mesh containing the geometrical data of the FemMesh instance.</returns>
		public Mesh ConvertToMesh(bool includeDisplacements = false)
		{
			return ConvertToMesh(includeDisplacements, null);
		}


		/// <summary>
		/// This method appends to _elementsSlices and never clears it. Only Element3D elements are
		/// sliced; other elements are skipped.
		/// </summary>
		private void CreateElementsSlices(Legend legend)
		{
			Build_ElementsFaces();

			// Contour slices are produced only for a solved mesh not in Mesh mode; otherwise
			// slices are plain.
			bool plottingResults = solved && plotMode != plotType.Mesh;

			foreach (Fem.Element el in Elements)
			{
				if (el is Element3D el3D)
				{
					if (el3D.PointIsOnPositiveSideOfPlane(ClippingPlane, el3D.Connection, Vertices))
					{
						Mesh sliceCurr = el3D.SliceElementWithPlane(plottingResults, ClippingPlane, Vertices, BoxSize, legend);

						if (sliceCurr != null)
						{
							// Normals are recomputed for each slice before it is stored.
							sliceCurr.UpdateNormals();
							_elementsSlices.Add( sliceCurr );
						}
					}
				}
			}
		}

		internal override void RegenerateAsMesh(FileManager fileManager)
		{
			// The mesh is converted without displacements and regenerated before it is delegated.
			Mesh mesh = ConvertToMesh();
			mesh.Regen(0);

			mesh.RegenerateAsMesh(fileManager);
		}

		/// <summary>
		/// Slices the entity with a plane.
		/// </summary>
		/// <param name="pln">Slicing plane</param>
		/// <param name="legend">ContourLegend. Pass null if the object is not plotting results.</param>
		/// <param name="radius">Parameter used to weld the triangles</param>
		/// <returns>A FemMeshSlice, or a FemMeshSliceContour if results are plotted.</returns>
		public Eyeshot.Entities.Mesh Slice( Plane pln, Legend legend, double radius = 0.001)
		{
			bool plottingResults = solved && plotMode != plotType.Mesh;

			Mesh fullSlice = null;

			foreach ( Fem.Element el in Elements )
			{
				if (el is Element3D el3D)
				{
					if (el3D.PointIsOnPositiveSideOfPlane(pln, el3D.Connection, Vertices))
					{
						Mesh meshCurr = el3D.SliceElementWithPlane(plottingResults, pln, Vertices, BoxSize, legend);

						if (meshCurr != null)
						{
							// The first non-null element slice becomes the container, and its type
							// depends on plottingResults. Later slices are merged into it.
							if (fullSlice == null)
							{
								if (plottingResults)
									fullSlice = new FemMeshSliceContour(legend,contourPlot)
									{
										Vertices = meshCurr.Vertices as Point3D[],
										Triangles = meshCurr.Triangles,
										TextureCoords = meshCurr.TextureCoords as TextureCoord[],
										Normals = meshCurr.Normals as Vector3D[]
									};
								else
									fullSlice = new FemMeshSlice(meshCurr.Vertices, meshCurr.Triangles);
									      
								// Attributes are copied from this FemMesh once, when the container
								// is created.
								fullSlice.CopyAttributes(this);
							}
							else
								fullSlice.MergeWith(meshCurr, false, false);
						}
					}
				}
			}


			// This stays null when no Element3D passes the plane test or none yields a slice.
			// Callers get null, not an empty mesh.
			if (fullSlice != null)
			{	
				// Welding before ComputeEdges matters. Neighbouring element slices carry their own
				// copies of shared points. Unwelded, every element edge would count as a free
				// boundary, not just the outline.
				fullSlice.Weld(radius);
				fullSlice.EdgeStyle = GMesh.edgeStyleType.FreeBoundary;
				fullSlice.ComputeEdges();
			}

			return fullSlice;
		}

	
		/// <summary>
		/// Finds elements that contain nodesOfElement
		/// </summary>
		/// <param name="nodesOfElement">An array of indices to be processed.</param>
		/// <param name="idxElNode">Index of the element found.</param>
		/// <param name="idxNode">Index of face/edge inside element found.</param>
		/// <returns>true if an element with all the indices contained in "nodesOfElement" was found. In this case idxElNode contains the found element index and idxNode the face/edge index.</returns>
		bool FindElementWithNodes(int[] nodesOfElement, out int idxElNode, out int idxNode)
		{
			return FindElementWithNodes(nodesOfElement, this.elements, out idxElNode, out idxNode);
		}

		internal static bool FindElementWithNodes(int[] nodesOfElement, Fem.Element[] elementsToUse, out int idxElNode, out int idxNode)
		{
			idxElNode = -1;
			idxNode = -1;

			// each node of "nodesOfElement" needs to be contained in the element otherwise it's
			// not the right one
			for (int idxElIter = 0; idxElIter < elementsToUse.Length; idxElIter++)
			{
				Fem.Element elIter = elementsToUse[idxElIter];

				int matches = 0;
				// An empty nodesOfElement makes matches == 0 equal the length. The first element
				// then matches, and so does its first edge or face. Duplicate entries count again
				// on each occurrence, so they do not block a match.
				foreach (int iIter in nodesOfElement)
					if (PointIsContainedInSelectionIndices(elIter.Connection, iIter))
						matches++;

				// On a false return, idxElNode can still hold the last element whose connection
				// contained every node but none of whose edges or faces did. Only idxNode is
				// reliably -1 then.
				if (matches == nodesOfElement.Length) // "found" an element with all the nodes in "nodesOfElement"
				{
					idxElNode = idxElIter;

					if (elIter is Element2D el2DIter)
					{
						for (int idxFace = 0; idxFace < el2DIter.Edges.Length; idxFace++)
						{
							Element2D.Edge faceIter = el2DIter.Edges[idxFace];

							matches = 0;
							foreach (int iIter in nodesOfElement)
								if (PointIsContainedInSelectionIndices(faceIter.Indices, iIter, el2DIter.Connection))
									matches++;

							if (matches == nodesOfElement.Length)
							{
								idxNode = idxFace;
								return true;
							}
						}
					} // if elIter is Element2D
					else
					{
						Element3D el3DIter = (Element3D)elIter;
						
						for (int idxFace = 0; idxFace < el3DIter.Faces.Length; idxFace++)
						{
							Element.Face faceIter = el3DIter.Faces[idxFace];

							matches = 0;
							foreach (int iIter in nodesOfElement)
								if (PointIsContainedInSelectionIndices(faceIter.Indices, iIter, el3DIter.Connection))
									matches++;

							if (matches == nodesOfElement.Length)
							{
								idxNode = idxFace;
								return true;
							}
						}
					} // if elIter is Element3D
				} // if element found ... (all the faces of elIter are on the face of selectedElement)
			} // methods iterates all elements

			return false;
		}
		// "idxPointToFind" -> index of the point (global, index of Vertices array)
		// it's found if it's contained in "selectionIndices".
		//
		// To transform "selectionIndices" values into global indices, the user needs to also
		// pass the mapping "mapIndexToIndex".
		static bool PointIsContainedInSelectionIndices(byte[] selectionIndices, int idxPointToFind, int[] mapIndexToIndex)
		{
			// selectionIndices are positions inside the element's connection, not vertex indices.
			// Example: face indices {0,1,2} with connection {7,9,12,15} test global nodes 7, 9 and
			// 12.
			for (int i = 0; i < selectionIndices.Length; i++)
				if (mapIndexToIndex[selectionIndices[i]] == idxPointToFind)
					return true;

			return false;
		}
		static bool PointIsContainedInSelectionIndices(int[] selectionIndices, int idxPointToFind)
		{
			for ( int i = 0; i < selectionIndices.Length; i++)
				if (selectionIndices[i] == idxPointToFind)
					return true;

			return false;
		}
	} // class: FemMesh


	/// <summary>
	/// Class that allows to render a dedicated sliced mesh for femmesh.
	/// </summary>
	public class FemMeshSlice : Mesh
	{
		public FemMeshSlice( GMesh.natureType meshNature ) : base(meshNature)
		{
		}

		public FemMeshSlice(IList<Point3D> vertices, IList<IndexTriangle> triangles) : base(vertices, triangles)
		{
		}

		public FemMeshSlice(FemMeshSliceContour another) : base(another) { }

		/// <summary>
		/// The Draw method is called when the entity is regenerated and must be recalibrated.
		/// The method must contains drawing commands. Not intended for gneric API users.
		/// </summary>
		/// <remarks>This method is usually empty and has been used to extend some
		/// entities (Mesh and Point for example do not overwrite this method).
		/// This has been done for the needs of some third parties extending
		/// entities like Mesh or Line to add some new features.</remarks>
		protected internal override void Draw(DrawParams data)
		{
			// The slice is drawn as wireframe on both faces with culling off. The push/pop
			// restores the rasterizer state for later entities.
			data.RenderContext.PushRasterizerState();
			data.RenderContext.SetRasterizerState(rasterizerPolygonDrawingType.WireframeFrontAndBack, rasterizerCullFaceType.Disabled);

			base.Draw(data);

			data.RenderContext.PopRasterizerState();
		}

		protected internal override void DrawFlat(DrawParams data)
		{
			data.RenderContext.PushRasterizerState();
			data.RenderContext.SetRasterizerState(rasterizerPolygonDrawingType.WireframeFrontAndBack, rasterizerCullFaceType.Disabled);

			base.DrawFlat(data);

			data.RenderContext.PopRasterizerState();
		}
	}

	/// <summary>
	/// Class meant to be used to slice elements of FEMesh.
	/// </summary>
	public class FemMeshSliceContour : FemMeshSlice
	{
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly System.Drawing.Color[] colorTable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextureBase texture;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool contourPlot;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color _sideMatC;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color _polyDisabledC;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color _polyEnabledC;

        public FemMeshSliceContour(Legend legend, bool contourPlot) : base(GMesh.natureType.Shaded)
		{
            // The legend colours are converted once here. The copy constructor shares this
            // readonly array and does not copy it.
            colorTable = RenderContextUtility.ConvertColorTable(legend.ColorTable.ToArray());
            this.contourPlot = contourPlot;
        }

		public FemMeshSliceContour(FemMeshSliceContour another) : base(another)
		{
            colorTable = another.colorTable;
            contourPlot = another.contourPlot;
        }

        public override object Clone()
        {
            return new FemMeshSliceContour(this);
        }

        public override void Dispose()
		{
			this.texture?.Dispose();

			base.Dispose();
		}
		public override void Compile(CompileParams data)
		{
			textureFilteringFunctionType filter = contourPlot ? textureFilteringFunctionType.Linear : textureFilteringFunctionType.Nearest;
			// The texture exists only after Compile. Linear filtering blends the legend colours
			// smoothly for contour plots; Nearest keeps discrete bands.
			this.texture = data.RenderContext.CreateTexture1D(colorTable, filter, filter, false, false);

			base.Compile(data);
		}
		protected internal override void SetShader(DrawParams data)
		{
			// Selected or gray-forced drawing uses the plain shader, so selection and gray colours
			// are not replaced by the texture. Without shader support nothing is set.
			if (data.Selected || data.ForceGray)
				base.SetShader(data);
			else
				if (data.RenderContext.ShadersSupported)
			{
				// Texture1D is enabled only around base.SetShader and then reset, so later shader
				// setups do not inherit it.
				data.ShaderParams.Texture1D = true;
				base.SetShader(data);
				data.ShaderParams.Texture1D = false;
			}
		}
		protected internal override void Draw(DrawParams data)
		{
            FemMesh.SetOGLMeshColors(contourPlot, texture, data, false,out _sideMatC,out _polyDisabledC,out _polyEnabledC);

			base.Draw(data);

			FemMesh.RestoreOGLMeshColors(texture, data, _sideMatC, _polyDisabledC, _polyEnabledC);
		}
		protected internal override void Render(RenderParams data)
		{
			// The texture is bound before the colours are set and closed only after they are
			// restored.
			data.RenderContext.SetTexture(texture);
            FemMesh.SetOGLMeshColors(contourPlot, texture, data, false, out _sideMatC, out _polyDisabledC, out _polyEnabledC);

			base.Render(data);

			FemMesh.RestoreOGLMeshColors(texture, data, _sideMatC, _polyDisabledC, _polyEnabledC);

			data.RenderContext.CloseTexture(false);
        }
        protected internal override void DrawFlat(DrawParams data)
        {
            // In the fixed-function OpenGL path, GL_REPLACE makes the texel colour replace the
            // fragment colour. PushAttrib saves the texture state so it can be restored
            // afterwards.
            if (data.ShaderParams == null && data.RenderContext.IsDirect3D == false)
            {
                const uint GL_TEXTURE_BIT = 262144;
                OpenGL.gl.PushAttrib(GL_TEXTURE_BIT);
                const uint GL_TEXTURE_ENV = 8960;
                const uint GL_REPLACE = 7681;
                const uint GL_TEXTURE_ENV_MODE = 8704;
                OpenGL.gl.TexEnvi(GL_TEXTURE_ENV, GL_TEXTURE_ENV_MODE, GL_REPLACE);
            }
            else
            {
                data.ShaderParams.RenderContext.PushShader();
                SetShader(data);
            }

            FemMesh.SetOGLMeshColors(contourPlot, texture, data,true, out _sideMatC, out _polyDisabledC, out _polyEnabledC);
			
			this.Draw(data);
			
			FemMesh.RestoreOGLMeshColors(texture, data, _sideMatC, _polyDisabledC, _polyEnabledC);

			// This condition must stay identical to the one above, so each PushAttrib or
			// PushShader is matched by its own pop.
			if (data.ShaderParams == null && data.RenderContext.IsDirect3D == false)
					OpenGL.gl.PopAttrib();
			else
				data.ShaderParams.RenderContext.PopShader();
		}

	}

}
