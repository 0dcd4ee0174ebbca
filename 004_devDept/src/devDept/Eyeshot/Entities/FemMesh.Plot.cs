/*
 * Turns a solved finite-element mesh's results into a color plot for the quantity chosen in
 * plotMode. ComputePlot first returns early on plot types that do not fit the study (continuum, 3D
 * beam or 2D beam) and refreshes clipping. It then resets the shared minValue/maxValue fields and,
 * per plot type, feeds the values through UpdateRange before passing the range to UpdateLegend.
 * Values are stored either per node (SetPlotValue) or per element (SetPlotValues/PlotValues), and
 * most displacement and stress cases then call ApplyDisplacementPlot or ApplyStressPlot. Finally a
 * 1D color texture is rebuilt from the legend, explode clipping is applied if needed, and the mesh
 * is compiled and flagged as not needing regeneration.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
	public partial class FemMesh : Entity, IFace, ICloneable {

			/// <summary>
			/// Rebuilds plot values, legend range, color texture and compiled graphics for the
			/// current plotMode. The workspace supplies the render environment and compile options,
			/// and the legend both receives the range and provides the color table. When plotMode
			/// doesn't fit the study the method returns before touching anything, so previous plot
			/// data, texture and RegenMode stay as they were.
			/// </summary>
			public void ComputePlot(Workspace simulation, Legend legend)
			{
				// In a study that is not a beam study, rotation and beam force/moment plot types
				// return at once.
				if (!IsBeamStudy)
					if (plotMode == plotType.Rx || plotMode == plotType.Ry || plotMode == plotType.Rz ||
						plotMode == plotType.AxialForce || plotMode == plotType.BeamBendingMomentV || plotMode == plotType.BeamBendingMomentW ||
						plotMode == plotType.TwistAngle || plotMode == plotType.TorsionMoment || 
						plotMode == plotType.ShearForceV || plotMode == plotType.ShearForceW)
						return;

				// A beam study, in turn, returns on the continuum stress types: principals, normal
				// and shear components, Von Mises and Tresca.
				if (IsBeamStudy)
					if (plotMode == plotType.P1 || plotMode == plotType.P2 || plotMode == plotType.P3 ||
						plotMode == plotType.Sx || plotMode == plotType.Sy || plotMode == plotType.Sz || 
						plotMode == plotType.Txy || plotMode == plotType.Txz || plotMode == plotType.Tyz || 
						plotMode == plotType.VonMises || plotMode == plotType.Tresca)
						return;

				// A 2D beam study further returns on these six types.
				if (IsBeam2DStudy)
					if (plotMode == plotType.Rx || plotMode == plotType.Ry ||
						plotMode == plotType.BeamBendingMomentV || plotMode == plotType.TwistAngle ||
						plotMode == plotType.TorsionMoment || plotMode == plotType.ShearForceW)
						return;

				// Clipping is refreshed before any value is ranged. The by-element method
				// regenerates only when the method or plane differs from _prevMethod/_prevPlane,
				// while the bounding box is updated on every call that has a plane set.
				if(ClippingPlane != null)
				{
					if(_prevMethod != ClippingMethod || _prevPlane != ClippingPlane)
					{
						if (ClippingMethod == FemMesh.clippingMethodType.ByElement)
							Regen(0);
					}
					UpdateBoundingBox(null);
				}

				// Sentinels: every finite double is below Double.MaxValue and above
				// Double.MinValue (the most negative double in .NET), so the first value compared
				// against them replaces both bounds.
				minValue = Double.MaxValue;
				maxValue = Double.MinValue;

				switch (plotMode)
				{
					#region Ux-Uy-Uz-U
					// Displacement cases share one pattern: range over every node, per-beam values
					// for beam studies, legend, node plot values, then ApplyDisplacementPlot.
					case plotType.Ux:
						for (int i = 0; i < nodes.Length; i++)
						{
							Node n = (Node)nodes[i];
							UpdateRange(n.Ux, i);
						}

						// For beam studies each element also gets values along its span, with
						// separate helpers for 2D and 3D beams. The typed foreach casts each
						// element, so an element of another type would throw InvalidCastException.
						if(IsBeamStudy)
							if (IsBeam2DStudy)
							{
								foreach (Beam2D beam in elements)
								{
									ComputeBeam2DDisplacements(beam);
								}
							}
							else
							{
								foreach (Beam beam in elements)
								{
									ComputeBeamDisplacements(beam);
								}
							}
							

						// The range is passed by ref, so UpdateLegend can adjust it before any
						// value is stored for coloring.
						UpdateLegend(legend, "U1", ref minValue, ref maxValue);

						// Node plot values are narrowed to float, while the legend range stays in
						// double.
						foreach (Node n in nodes)
							n.SetPlotValue((float)n.Ux);

						ApplyDisplacementPlot(plotType.Ux);
						break;
					// Same steps as Ux, using the Uy component and the label U2.
					case plotType.Uy:
						for (int i = 0; i < nodes.Length; i++)
						{
							Node n = (Node)nodes[i];
							UpdateRange(n.Uy, i);
						}

						if (IsBeamStudy)
							if (IsBeam2DStudy)
							{
								foreach (Beam2D beam in elements)
								{
									ComputeBeam2DDisplacements(beam);
								}
							}
							else
							{
								foreach (Beam beam in elements)
								{
									ComputeBeamDisplacements(beam);
								}
							}
						UpdateLegend(legend, "U2", ref minValue, ref maxValue);

						foreach (Node n in nodes)
							n.SetPlotValue((float)n.Uy);

						ApplyDisplacementPlot(plotType.Uy);
						break;
					// Same as Ux using Uz and the label U3, except for 2D beams below.
					case plotType.Uz:
						for (int i = 0; i < nodes.Length; i++)
						{
							Node n = (Node)nodes[i];
							UpdateRange(n.Uz, i);
						}

						if (IsBeamStudy)
							if (IsBeam2DStudy)
							{
								// 2D beams get arrays of SubdivisionNumber entries that new
								// float[] fills with zeros, instead of a call to
								// ComputeBeam2DDisplacements.
								foreach (Beam2D beam in elements)
								{
									beam.SetPlotValues(new float[beam.SubdivisionNumber]);
								}
							}
							else
							{
								foreach (Beam beam in elements)
								{
									ComputeBeamDisplacements(beam);
								}
							}
						UpdateLegend(legend, "U3", ref minValue, ref maxValue);

						foreach (Node n in nodes)
							n.SetPlotValue((float)n.Uz);

						ApplyDisplacementPlot(plotType.Uz);
						break;

					case plotType.U:
						for (int i = 0; i < nodes.Length; i++)
						{
							Node n = (Node)nodes[i];
							// The squared magnitude is ranged instead of the magnitude, which
							// saves a square root per node. Because the square root is increasing,
							// rooting the two bounds afterwards gives the same range. Example:
							// nodes (3,4,0) and (0,0,2) give 25 and 4, so the range becomes 2 to
							// 5.
							double www = n.Ux * n.Ux + n.Uy * n.Uy + n.Uz * n.Uz;
							UpdateRange(www, i);
						}

						minValue = Math.Sqrt(minValue);
						maxValue = Math.Sqrt(maxValue);

						if (IsBeamStudy)
							if (IsBeam2DStudy)
							{
								foreach (Beam2D beam in elements)
								{
									ComputeBeam2DDisplacements(beam);
								}
							}
							else
							{
								foreach (Beam beam in elements)
								{
									ComputeBeamDisplacements(beam);
								}
							}

						UpdateLegend(legend, "U", ref minValue, ref maxValue);

						// n.U supplies the node value, while the range above was built from the
						// three components.
						foreach (Node n in nodes)
							n.SetPlotValue((float)n.U);

						ApplyDisplacementPlot(plotType.U);
						break;
					#endregion U



					#region Angular displacements
					case plotType.Rx:

						if (IsBeamStudy)
						{
							if (IsBeam2DStudy)
							{
								foreach (Beam2D beam in elements)
								{
									beam.SetPlotValues(new float[beam.SubdivisionNumber]);
								}
							}
							else
							{
								foreach (Beam beam in elements)
								{
									// Rotation values run linearly between the beam's two end
									// nodes. Only the end values go to UpdateRange, which is
									// enough because linear samples never leave the interval
									// between them.
									NodeBeam n0 = (NodeBeam)nodes[beam.Connection[0]];
									NodeBeam n1 = (NodeBeam)nodes[beam.Connection[1]];

									UpdateRange(n0.Rx);
									UpdateRange(n1.Rx);

									Int32 n = beam.SubdivisionNumber;

									// Example: SubdivisionNumber 5 with Rx going from 0 to 0.4
									// gives delta 0.1 and samples 0, 0.1, 0.2, 0.3, 0.4. At least
									// two samples are needed: with n = 1 the divisor is zero, and
									// double division yields infinity or NaN instead of throwing.
									double delta = (n1.Rx - n0.Rx) / (n - 1);

									beam.SetPlotValues(new float[n]);

									for (int i = 0; i < n; i++)
									{
										beam.PlotValues[i] = (float)(n0.Rx + delta * i);
									}
								}

								// The legend and the apply call run once after all beams, and only
								// in the 3D branch.
								UpdateLegend(legend, "Rx", ref minValue, ref maxValue);

								ApplyDisplacementPlot(plotType.Rx);
							}
						}

						break;
					// Same as Rx, using the Ry end rotations.
					case plotType.Ry:

						if (IsBeamStudy)
						{
							if (IsBeam2DStudy)
							{
								foreach (Beam2D beam in elements)
								{
									beam.SetPlotValues(new float[beam.SubdivisionNumber]);
								}
							}
							else
							{
								foreach (Beam beam in elements)
								{
									NodeBeam n0 = (NodeBeam)nodes[beam.Connection[0]];
									NodeBeam n1 = (NodeBeam)nodes[beam.Connection[1]];

									UpdateRange(n0.Ry);
									UpdateRange(n1.Ry);

									Int32 n = beam.SubdivisionNumber;

									double delta = (n1.Ry - n0.Ry) / (n - 1);

									beam.SetPlotValues(new float[n]);

									for (int i = 0; i < n; i++)
									{
										beam.PlotValues[i] = (float)(n0.Ry + delta * i);
									}
								}

								UpdateLegend(legend, "Ry", ref minValue, ref maxValue);

								ApplyDisplacementPlot(plotType.Ry);
							}
						}

						break;
					case plotType.Rz:

						if (IsBeamStudy)
						{
							// Rz serves both 2D and 3D beam studies. Elements are taken as Element
							// and the end nodes are cast to NodeBeam, so only SubdivisionNumber
							// needs the concrete beam type.
							foreach (Element element in elements)
							{
								NodeBeam n0 = (NodeBeam)nodes[element.Connection[0]];
								NodeBeam n1 = (NodeBeam)nodes[element.Connection[1]];

								UpdateRange(n0.Rz);
								UpdateRange(n1.Rz);

								Int32 n;
								if (IsBeam2DStudy)
								{
									n = ((Beam2D)element).SubdivisionNumber;
								}
								else
								{
									n = ((Beam)element).SubdivisionNumber;
								}

								double delta = (n1.Rz - n0.Rz) / (n - 1);

								element.SetPlotValues(new float[n]);

								for (int i = 0; i < n; i++)
								{
									element.PlotValues[i] = (float)(n0.Rz + delta * i);
								}
							}

							UpdateLegend(legend, "Rz", ref minValue, ref maxValue);

							ApplyDisplacementPlot(plotType.Rz);
						}
						break;
					#endregion



					#region Sx, Sy, Sz Txy, Txz, Tyz
					// Stress cases choose between two layouts. With nodalAverages each node
					// carries one value that every element sharing it uses. Otherwise each element
					// gets its own array indexed by local node, read from its Stress matrix, so
					// values may differ across element boundaries. The bool passed to
					// ApplyStressPlot matches the layout chosen.
					case plotType.Sx:
						if(nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Sx, i);
							}

							UpdateLegend(legend, "Normal Stress X", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Sx);

							ApplyStressPlot(true, plotType.Sx);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								// Joint2D elements are skipped in both the range loop and the
								// value loop, so they get no plot array here.
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									// Row j of Stress is the element's j-th node. Column 0 is read
									// for Sx, and the other cases use column 1 for Sy, 2 for Sz, 3
									// for Txy, 4 for Tyz and 5 for Txz.
									UpdateRange(e.Stress[j, 0], e, j);
								}
							}

							UpdateLegend(legend, "Normal Stress X", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								// Each element gets a fresh array sized to NumberOfNodes before it
								// is filled, giving one slot per local node.
								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Stress[j, 0];
								}
							}

							ApplyStressPlot(false, plotType.Sx);
						}
						break;

					// Same two layouts as Sx, reading Stress column 1.
					case plotType.Sy:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Sy, i);
							}

							UpdateLegend(legend, "Normal Stress Y", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Sy);

							ApplyStressPlot(true, plotType.Sy);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Stress[j, 1], e, j);
								}
							}

							UpdateLegend(legend, "Normal Stress Y", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Stress[j, 1];
								}
							}

							ApplyStressPlot(false, plotType.Sy);
						}
						break;

					// Same two layouts as Sx, reading Stress column 2.
					case plotType.Sz:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Sz, i);
							}

							UpdateLegend(legend, "Normal Stress Z", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Sz);

							ApplyStressPlot(true, plotType.Sz);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D)
									continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Stress[j, 2], e, j);
								}
							}

							UpdateLegend(legend, "Normal Stress Z", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Stress[j, 2];
								}
							}

							ApplyStressPlot(false, plotType.Sz);
						}
						break;

					case plotType.Txy:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Txy, i);
							}

							UpdateLegend(legend, "Shear Stress XY", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Txy);

							ApplyStressPlot(true, plotType.Txy);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									// Txy comes from Stress column 3.
									Double q = e.Stress[j, 3];
									UpdateRange(q, e, j);
								}
							}

							UpdateLegend(legend, "Shear Stress XY", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Stress[j, 3];
								}
							}

							ApplyStressPlot(false, plotType.Txy);
						}
						break;

					// Tyz reads column 4 and Txz reads column 5, so the column order differs from
					// the order of these cases.
					case plotType.Tyz:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Tyz, i);
							}

							UpdateLegend(legend, "Shear Stress YZ", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Tyz);

							ApplyStressPlot(true, plotType.Tyz);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Stress[j, 4], e, j);
								}
							}

							UpdateLegend(legend, "Shear Stress YZ", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Stress[j, 4];
								}
							}

							ApplyStressPlot(false, plotType.Tyz);
						}
						break;

					// Same layouts, reading Stress column 5.
					case plotType.Txz:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Txz, i);
							}

							UpdateLegend(legend, "Shear Stress XZ", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Txz);

							ApplyStressPlot(true, plotType.Txz);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Stress[j, 5], e, j);
								}
							}

							UpdateLegend(legend, "Shear Stress XZ", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Stress[j, 5];
								}
							}

							ApplyStressPlot(false, plotType.Txz);
						}
						break;
					#endregion Sx, Sy, Sz Txy, Txz, Tyz

					#region P1, P2, P3, Von mises, Tresca
					// Principal stresses come from the element's Principals matrix: column 0 for
					// P1, 1 for P2 and 2 for P3.
					case plotType.P1:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.P1, i);
							}

							UpdateLegend(legend, "Principal Stress 1", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.P1);

							ApplyStressPlot(true, plotType.P1);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Principals[j, 0], e, j);
								}
							}

							UpdateLegend(legend, "Principal Stress 1", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Principals[j, 0];
								}
							}

							ApplyStressPlot(false, plotType.P1);
						}
						break;

					// Same as P1, reading Principals column 1.
					case plotType.P2:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.P2, i);
							}

							UpdateLegend(legend, "Principal Stress 2", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.P2);

							ApplyStressPlot(true, plotType.P2);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Principals[j, 1], e, j);
								}
							}

							UpdateLegend(legend, "Principal Stress 2", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Principals[j, 1];
								}
							}

							ApplyStressPlot(false, plotType.P2);
						}
						break;

					// Same as P1, reading Principals column 2.
					case plotType.P3:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.P3, i);
							}

							UpdateLegend(legend, "Principal Stress 3", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.P3);

							ApplyStressPlot(true, plotType.P3);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D) continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									UpdateRange(e.Principals[j, 2], e, j);
								}
							}

							UpdateLegend(legend, "Principal Stress 3", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.Principals[j, 2];
								}
							}

							ApplyStressPlot(false, plotType.P3);
						}
						break;

					case plotType.VonMises:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.VonMises, i);
							}

							UpdateLegend(legend, "Von Mises Stress", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.VonMises);

							ApplyStressPlot(true, plotType.VonMises);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D)
									continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									// Per element, VonMises is a one-dimensional array indexed by
									// local node, unlike the Stress and Principals matrices.
									UpdateRange(e.VonMises[j], e, j);
								}
							}

							UpdateLegend(legend, "Von Mises Stress", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									e.PlotValues[j] = (float)e.VonMises[j];
								}
							}

							ApplyStressPlot(false, plotType.VonMises);
						}
						break;

					case plotType.Tresca:
						if (nodalAverages)
						{
							for (int i = 0; i < nodes.Length; i++)
							{
								Node n = (Node)nodes[i];
								UpdateRange(n.Tresca, i);
							}

							UpdateLegend(legend, "Tresca Stress", ref minValue, ref maxValue);

							foreach (Node n in nodes)
								n.SetPlotValue((float)n.Tresca);

							ApplyStressPlot(true, plotType.Tresca);
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								Element e = elements[i];
								if (e is Joint2D)
									continue;

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									// Tresca per element is derived from the principals by
									// GetTresca for node j. It is computed twice, once for the
									// range and once for the plot values, and both passes use the
									// same inputs.
									Double w = GetTresca(j, e.Principals);
									UpdateRange(w, e, j);
								}
							}

							UpdateLegend(legend, "Tresca Stress", ref minValue, ref maxValue);

							foreach (Element e in elements)
							{
								if (e is Joint2D)
									continue;

								e.SetPlotValues(new float[e.NumberOfNodes]);

								for (int j = 0; j < e.NumberOfNodes; j++)
								{
									Double w = GetTresca(j, e.Principals);
									e.PlotValues[j] = (float)w;
								}
							}

							ApplyStressPlot(false, plotType.Tresca);
						}
						break;
				#endregion



					#region Beams
					// Beam force and moment cases sample each beam at SubdivisionNumber stations,
					// write the samples straight into PlotValues and range every sample. Unlike
					// the displacement and stress cases, no ApplyDisplacementPlot or
					// ApplyStressPlot call follows.
					case plotType.AxialForce:

						List<Double[]> pk = new List<Double[]>();
						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							if (e is Beam)
							{
								Beam beam = (Beam)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] fk = new double[n];

								Double fff;
								// The out value sets the span the stations cover: delta*j runs
								// from 0 at j = 0 to fff at j = n-1. For example, fff = 2 with n =
								// 5 gives stations 0, 0.5, 1, 1.5, 2. Its square and cube are
								// computed once per beam rather than at each station.
								double[] array = beam.getLocalX(nodes,out fff);
								double dWWW = fff * fff;
								double dWWWW = dWWW * fff;

								MaterialBeam m = (MaterialBeam)beam.Material;

								double delta = fff / (n - 1);

								beam.SetPlotValues(new float[fk.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double eee = beam.getAxialForce(array, delta * j, fff, dWWW, dWWWW, m.SectionArea);
									fk[j] = eee;

									beam.PlotValues[j] = (float)fk[j];
									UpdateRange(fk[j]);
								}
								pk.Add(fk);
							}
							else if (e is Beam2D)
							{
								Beam2D beam = (Beam2D)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] ql = new double[n];

								// For 2D beams the station spacing is the distance between the two
								// connection nodes divided by n-1, and CalcAxialForce is evaluated
								// at each multiple of it from 0 to that distance.
								Double lt = nodes[beam.Connection[0]].DistanceTo(nodes[beam.Connection[1]]) / (n - 1);

								beam.SetPlotValues(new float[ql.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double rt = beam.CalcAxialForce(nodes, lt * j);
									ql[j] = rt;

									beam.PlotValues[j] = (float)rt;
									UpdateRange(ql[j]);
								}
								pk.Add(ql);
							}
						}

						UpdateLegend(legend, "Axial Force", ref minValue, ref maxValue);

						break;
					case plotType.ShearForceV:

						List<Double[]> six = new List<Double[]>();
						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							if (e is Beam)
							{
								Beam beam = (Beam)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] fk = new double[n];

								Double aaa;
								double[] array = beam.getLocalX(nodes,out aaa);
								double dWWW = aaa * aaa;
								double dWWWW = dWWW * aaa;

								MaterialBeam m = (MaterialBeam)beam.Material;

								// z1 and z2 are Young's modulus times the section inertias Iv and
								// Iw, which are the two bending stiffnesses. They are passed along
								// with the precomputed powers of the length.
								double z1 = beam.Material.Young * m.Iv;
								double z2 = beam.Material.Young * m.Iw;
								double delta = aaa / (n - 1);

								beam.SetPlotValues(new float[fk.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double[] displs = beam.getFunctionsValuesAt(array, delta * j, aaa, dWWW, dWWWW, z1, z2);

									// Shear force V is entry 0 of the returned values, while the W
									// case uses entry 1 of the same call.
									fk[j] = displs[0];

									beam.PlotValues[j] = (float)fk[j];
									UpdateRange(fk[j]);
								}
								six.Add(fk);
							}
							else if (e is Beam2D)
							{
								Beam2D beam = (Beam2D)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] ql = new double[n];

								Double lt = nodes[beam.Connection[0]].DistanceTo(nodes[beam.Connection[1]]) / (n - 1);

								beam.SetPlotValues(new float[ql.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double m = beam.CalcShearForce(nodes, lt * j);
									ql[j] = m;

									beam.PlotValues[j] = (float)m;
									UpdateRange(ql[j]);
								}
								six.Add(ql);
							}
						}

						UpdateLegend(legend, "Shear Force V", ref minValue, ref maxValue);
						break;
					case plotType.ShearForceW:

						List<Double[]> cesc = new List<Double[]>();
						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							// Only 3D beams are handled for shear force W, so other elements get
							// no new plot values here.
							if (e is Beam)
							{
								Beam beam = (Beam)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] w0 = new double[n];

								Double scs;
								double[] array = beam.getLocalX(nodes,out scs);
								double dWWW = scs * scs;
								double dWWWW = dWWW * scs;

								MaterialBeam m = (MaterialBeam)beam.Material;

								double z1 = beam.Material.Young * m.Iv;
								double z2 = beam.Material.Young * m.Iw;
								double delta = scs / (n - 1);

								beam.SetPlotValues(new float[w0.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double[] displs = beam.getFunctionsValuesAt(array, delta * j, scs, dWWW, dWWWW, z1, z2);

									w0[j] = displs[1];

									beam.PlotValues[j] = (float)w0[j];
									UpdateRange(w0[j]);
								}
								cesc.Add(w0);
							}
						}

						UpdateLegend(legend, "Shear Force W", ref minValue, ref maxValue);
						break;

					case plotType.TorsionMoment:

						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							if (e is Beam)
							{

								Beam beam = (Beam)e;
								// Torsion moment is one value per beam, copied to every station,
								// so a single UpdateRange covers it.
								beam.SetPlotValues(new float[beam.SubdivisionNumber]);

								for (int j = 0; j < beam.SubdivisionNumber; j++)
								{
									beam.PlotValues[j] = (float)beam.TorsionMoment;
								}

								UpdateRange(beam.TorsionMoment);
							}
						}

						UpdateLegend(legend, "Torsion Moment", ref minValue, ref maxValue);
						break;

					case plotType.TwistAngle:

						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							if (e is Beam)
							{
								Beam beam = (Beam)e;

								Int32 n = beam.SubdivisionNumber;
								beam.SetPlotValues(new float[n]);

								// The twist angle runs linearly between its two end values, and
								// both ends are ranged as in Rx, with the same need for at least
								// two stations.
								double n0 = beam.TwistAngle[0];
								double n1 = beam.TwistAngle[1];

								UpdateRange(n0);
								UpdateRange(n1);

								double delta = (n1 - n0) / (n - 1);

								for (int j = 0; j < n; j++)
								{
									beam.PlotValues[j] = (float)(n0 + delta * j);
								}
							}
						}

						UpdateLegend(legend, "Twist Angle", ref minValue, ref maxValue);
						break;

					case plotType.BeamBendingMomentV:

						List<Double[]> dtg = new List<Double[]>();
						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							if (e is Beam)
							{
								Beam beam = (Beam)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] w = new double[n];

								Double etfd;
								double[] array = beam.getLocalX(nodes, out etfd);
								double dWWW = etfd * etfd;
								double dWWWW = dWWW * etfd;

								MaterialBeam m = (MaterialBeam)beam.Material;

								double z1 = beam.Material.Young * m.Iv;
								double z2 = beam.Material.Young * m.Iw;
								double delta = etfd / (n - 1);

								beam.SetPlotValues(new float[w.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double[] displs = beam.getBendingMoments(array, delta * j, etfd, dWWW, dWWWW, z1, z2);

									// Bending moment V takes entry 1 of getBendingMoments and is
									// labelled M2. The W case takes entry 0 and is labelled M3.
									w[j] = displs[1];

									beam.PlotValues[j] = (float)w[j];
									UpdateRange(w[j]);
								}
								dtg.Add(w);
							}
						}

						UpdateLegend(legend, "Bending moment M2", ref minValue, ref maxValue);
						break;

					// Same sampling as the V case for 3D beams, plus a 2D beam branch.
					case plotType.BeamBendingMomentW:
						List<Double[]> dth = new List<Double[]>();
						for (int i = 0; i < elements.Length; i++)
						{
							Element e = elements[i];
							if (e is Beam)
							{
								Beam beam = (Beam)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] w = new double[n];

								Double dj;
								double[] array = beam.getLocalX(nodes,out dj);
								double dWWW = dj * dj;
								double dWWWW = dWWW * dj;

								MaterialBeam m = (MaterialBeam)beam.Material;

								double z1 = beam.Material.Young * m.Iv;
								double z2 = beam.Material.Young * m.Iw;
								double delta = dj / (n - 1);

								beam.SetPlotValues(new float[w.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double[] displs = beam.getBendingMoments(array, delta * j, dj, dWWW, dWWWW, z1, z2);

									w[j] = displs[0];

									beam.PlotValues[j] = (float)w[j];
									UpdateRange(w[j]);
								}
								dth.Add(w);
							}
							else if(e is Beam2D)
							{
								Beam2D beam = (Beam2D)e;

								Int32 n = beam.SubdivisionNumber;
								Double[] q1 = new double[n];

								// 2D beams call CalcBendingMoment at stations spaced along the
								// node-to-node distance, as in the axial and shear force cases.
								Double da = nodes[beam.Connection[0]].DistanceTo(nodes[beam.Connection[1]]) / (n - 1);

								beam.SetPlotValues(new float[q1.Length]);
								for (Int32 j = 0; j < n; j++)
								{
									double dp = beam.CalcBendingMoment(nodes, da * j);
									q1[j] = dp;

									beam.PlotValues[j] = (float)dp;
									UpdateRange(q1[j]);
								}
								dth.Add(q1);
							}
						}

						UpdateLegend(legend, "Bending moment M3", ref minValue, ref maxValue);
						break;
				#endregion
				}


				// The 1D texture maps plot values to legend colors. It is rebuilt on each call,
				// and the previous one is disposed first so its graphics resource is released.
				if (contourPlot || plotMode != plotType.none)
				{
					System.Drawing.Color[] colors = RenderContextUtility.ConvertColorTable(legend.ColorTable.ToArray());
					if (texture1D != null)
						texture1D.Dispose();
					// Linear filtering blends neighbouring colors for contour plots, while
					// nearest-neighbour keeps each table color as a flat band.
					textureFilteringFunctionType interp = contourPlot ? textureFilteringFunctionType.Linear : textureFilteringFunctionType.NearestNeighbor;
					texture1D = simulation.environment.CreateTexture1D(colors, interp, interp, false, false);
				}

                // Compile options come from the workspace's environment, maximum pattern
                // repetitions and wire setting, plus the legend.
                CompileParams cp = new CompileParams(simulation.environment, simulation.MaxPatternRepetitions, simulation.CompileWires, legend);

                // Explode clipping runs here, after plot values and texture exist, and again only
                // when the method or plane has changed.
                if (ClippingPlane != null)
                {
                    if (_prevMethod != ClippingMethod || _prevPlane != ClippingPlane)
                    {
                        if (ClippingMethod == FemMesh.clippingMethodType.ByExplode)
                        {
                            // The legend is passed only when a plot is active and the mesh is
                            // solved; otherwise null is passed.
                            ClipByExplode(plotMode == plotType.none || !solved ? null : legend);
                        }
                    }
                }


                // Compile works from the plot values, texture and clipping state set above.
                Compile(cp);


                // Marks the entity as up to date, so no regeneration is pending after a full
                // ComputePlot.
                RegenMode = regenType.NotNeeded;
			}

			
		}
}
