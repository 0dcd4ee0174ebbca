using System;
using System.Collections.Generic;
using devDept.Geometry;
using System.Linq;
#if (NET45 || NET48 || NET5_0 || NET6_0)
using System.Drawing.Drawing2D;
#endif
using devDept.Geometry.Entities;
using devDept.Eyeshot.Fem;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents a Fem object.
	/// </summary>
	public partial class FemMesh : Entity, IFace, ICloneable
	{
		#region internals

		internal void ComputeMinEdgeLength()
		{	
			#region Min edge len
			double minEdgeSquaredLength = double.MaxValue;

			for (int j = 0, ge_0 = skin.Primitive.sharedEdges.GetLength(0); j < ge_0; ++j)
			{
				double t = Point3D.DistanceSquared(skin.Vertices[skin.Primitive.sharedEdges[j, 0]], skin.Vertices[skin.Primitive.sharedEdges[j, 1]]);
				if (t < minEdgeSquaredLength) { minEdgeSquaredLength = t; }
			}

			minEdgeLen = Math.Sqrt(minEdgeSquaredLength);
			#endregion

		}

		#endregion

		private bool IsOnPositiveSideOfClippingPlane(Element element)
		{
			var verts = element.Connection;
			foreach (var item in verts)
			{
				var dist = this.ClippingPlane.DistanceTo(aeqc[item]);
				if(dist > 0.0)
				{
					return true;
				}
			}
			return false;
		}


		internal void BuildTriangles(out Point3D[] vertices, out List<IndexTriangle> triangles)
		{
			triangles = new List<IndexTriangle>(elements.Length);
			List<Point3D> extraPoints = new List<Point3D>(elements.Length);
			for (int i = 0; i < elements.Length; i++)
			{
				Element e = elements[i];
				if (e is Fem.Joint2D)
				{
					continue; // No support for 2D Joint
				}
				else
				{
					triangles.AddRange( e.GetTriangles(i, aeqc, ampFactor, extraPoints));
				}
			}
			vertices = new Point3D[this.aeqc.Length + extraPoints.Count];

			this.aeqc.CopyTo(vertices, 0);
			extraPoints.CopyTo(0, vertices, this.aeqc.Length, extraPoints.Count);
			if (extraPoints.Count > 0)
			{
				foreach (var s in triangles)
				{
					s.V3 = (((-s.V3) - 1) + aeqc.Length);
				}
			}

			_boundaryNodes = new int[vertices.Length];
			foreach (var t in triangles)
			{
				_boundaryNodes[((IndexLine)t).V1]++;
				_boundaryNodes[((IndexLine)t).V2]++;
				_boundaryNodes[t.V3]++;
			}
		}

		public IList<devDept.Geometry.Entities.HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
		{
			SortedList<double, devDept.Geometry.Entities.HitTriangle> hitTriangles = new SortedList<double, devDept.Geometry.Entities.HitTriangle>();
			for (int i = 0; i < elements.Length; i++)
			{
				Element element = elements[i];

				for (int j = 0; j < element.Faces.Length; j++)
				{
					Fem.Element.Face face = element.Faces[j];
					if (face.Visible)
					{
						for (int k = 0; k < face.Triangles.Length; k++)
						{
							IndexTriangle triangle = face.Triangles[k];
							if (transf == null || transf.IsIdentity())
							{
								Point3D p1 = aeqc[triangle.V1];
								Point3D p2 = aeqc[triangle.V2];
								Point3D p3 = aeqc[triangle.V3];

								Point3D ipt = new Point3D();

								if (seg.IntersectWith(p1, p2, p3, ref ipt))
								{
									try
									{
										hitTriangles.Add(Point3D.Distance(ipt, seg.P0), new devDept.Geometry.Entities.HitTriangle(ipt, k, j, i));
									}
									catch (ArgumentException) //DuplicateKeyException
									{
									}
								}
							}
							else
							{
								Point3D p1 = transf * aeqc[triangle.V1];
								Point3D p2 = transf * aeqc[triangle.V2];
								Point3D p3 = transf * aeqc[triangle.V3];

								Point3D ipt = new Point3D();

								if (seg.IntersectWith(p1, p2, p3, ref ipt))
								{
									try
									{
										hitTriangles.Add(Point3D.Distance(ipt, seg.P0), new devDept.Geometry.Entities.HitTriangle(ipt, k, j, i));
									}
									catch (ArgumentException) //duplicate key
									{
									}
								}
							}
						}
					}
				}
			}

			return hitTriangles.Values;
		}

		public ICurve[] Section(Plane pln, double tol)
		{
			return skin.Section(pln, tol);
		}

		public int[] GetNodesByFace(int index, Brep brep)
		{
			brep.Rebuild(0, true);
			const int fuzzyness = 10;
			HashSet<int> nodes = new HashSet<int>(skin.Vertices.Length);

			var face = brep.Faces[index];

			double tol = minEdgeLen / fuzzyness;

			for (int i = 0; i < aeqc.Length; i++)
			{
				if (_boundaryNodes[i] != 0)
				{
					var pt = skin.Vertices[i];

					foreach(GSurface gSurface in face.Parametric)
					{
						if (gSurface.Project(pt, tol, false, out double t, out double u))
										{
											if (Point3D.DistanceSquared(gSurface.PointAt(t, u), pt) < (tol * tol))
											{
												if (gSurface.PolyRegion.IsPointInside(new Point2D(t, u)))
												{
													nodes.Add(i);
												}
											}
										}
					}
					
					foreach (var loop in face.Loops)
					{
						foreach (GBrep.OrientedEdge orientedEdge in loop.Segments)
						{
							GBrep.Edge edge = brep.Edges[orientedEdge.CurveIndex];
							if (edge.Curve.Project(pt, out double t))
							{
								var cl = edge.Curve.PointAt(t);
								if(edge.Curve.Domain.Includes(t, false)
										&& Point3D.DistanceSquared(cl, pt) < (tol * tol))
								{
									nodes.Add(i);
								}
							}
						}
					}
				}
			}
			return nodes.ToArray();
		}

		public int[] GetNodesByEdge(int index, Brep brep)
		{
			brep.Rebuild(0, true);
			const int fuzzyness = 10;
			List<int> nodes = new List<int>(skin.Vertices.Length);

			double tol = minEdgeLen / fuzzyness;
			for (int i = 0; i < aeqc.Length; i++)
			{
				var pt = skin.Vertices[i];
				GBrep.Edge edge = brep.Edges[index];
				if (edge.Curve.Project(pt, out double t))
				{
					var cl = edge.Curve.PointAt(t);
					if(edge.Curve.Domain.Includes(t, false) && Point3D.DistanceSquared(cl, pt) < (tol * tol))
					{
						nodes.Add(i);
					}
				}
			}
			return nodes.ToArray();
		}

		public int[] GetNodesByVertex(int index, Brep brep)
		{
			brep.Rebuild(0, true);
			const int fuzzyness = 10;
			List<int> nodes = new List<int>(skin.Vertices.Length);

			double tol = minEdgeLen / fuzzyness;
			for (int i = 0; i < aeqc.Length; i++)
			{
				var pt = skin.Vertices[i];
				GBrep.Vertex v = (GBrep.Vertex)(object)brep.Vertices[index];
				if (Point3D.DistanceSquared((Point3D)v, pt) < (tol * tol))
				{
					nodes.Add(i);
				}
			}
			return nodes.ToArray();
		}

		/// <summary>
		/// Computes and displays contour plot legend.
		/// </summary>
		/// <param name="simulation">Simulation Workspace</param>
		/// <param name="theLegend">Legend object</param>
		/// <param name="postProcessingOnly">First run all necessary and optional computations. After that, set this parameter to true, since re-computing will recalculate in the same way (except node/element results and possibly other future parameters depending on selected increment and other data).
		/// If parameter is false all properties/result data is recomputed.</param>
		public void ComputePlot(Workspace simulation, Legend theLegend, bool postProcessingOnly)
		{
			if (postProcessingOnly)
			{
				solved = true;
			}
			this.ComputePlot(simulation, theLegend);
		}
	}
}
