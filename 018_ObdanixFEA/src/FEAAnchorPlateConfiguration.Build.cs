/*
 * Builds the finite-element model of an anchor plate restraint: a flat plate region with fastener
 * holes, the attached beam stub as extruded solids, stiffener plates as planar regions, and axis
 * lines for the stub and for each fastener. Each item is registered through AddGroup with
 * thickness and material properties. Geometry is written in a local frame where the plate lies at
 * Z=0. Points pass through alignToBeam and then alignFromRestraint, and the sign `direction`
 * chooses the side the stub runs to. Entity and group ids are counted up from 1 on every call. A
 * first pass records hole circles and stub top edges, and a later pass with a mesh in m_Geo turns
 * them into groups keyed by mesh ids.
 */
using Obdanix.Helper;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.Entities;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;
using Media3D = System.Windows.Media.Media3D;

namespace Obdanix.FEA
{
    public partial class FEAAnchorPlateConfiguration : FEABaseConfiguration
    {
		/// <summary>
		/// Returns false without touching the design when the entered height does not exceed the
		/// stiffener height. Otherwise it rebuilds everything and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Build(bool aFirstPass)
		{
			// Converts an MKS length to display units at 20 digits, then appends a separator
			// string and the unit label.
			string FormatLength(double value)
			{
				return string.Concat(owner.selectionController.model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.Length, value, 20, false), StrategyVisitorWrapper.HiddenString(1076), owner.selectionController.model.Units.GetUnitLabel(Obdanix.MetaPiping.Core.UNIT.Length));
			}

			// Stiffener height counts only when a stiffener configuration is set. At 0, the whole
			// entered height goes to the beam segment of the stub.
			double stiffenerHeight = m_AnchorPlate.Stiffener.Configuration != Obdanix.MetaPiping.Core.StiffenerConfiguration.None ? m_AnchorPlate.Stiffener.Height : 0.0;
			double plateHeight;
			// A failed parse leaves plateHeight at 0. Because stiffenerHeight is never negative,
			// the check below then shows the message and returns false.
			double.TryParse(m_PropertiesPage.HeightTextbox.Text, out plateHeight);
			if (plateHeight <= stiffenerHeight)
			{
				System.Windows.Forms.MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1072)));
				return false;
			}

			owner.design.Focus();
			// Design entities and groups are cleared before any id is handed out, so a rebuild
			// starts again at group 1 and entity 1.
			owner.design.Clear();
			groups.Clear();

			double centerLineLength;
			// Only a first pass resets the caches. A later pass keeps m_Holes, m_StubEdges and
			// m_Geo from the pass before so they can be matched against the mesh at the end.
			if (aFirstPass)
			{
				m_Holes.Clear();
				m_StubEdges.Clear();
				m_Geo = null;
				centerLineLength = 0.02;
			}
			else
			{
				centerLineLength = 0.001;
			}

			var properties = new Dictionary<string, string>();
			var restraint = (Obdanix.MetaPiping.Core.Restraint)m_AnchorPlate;
			var beam = (Obdanix.MetaPiping.Core.Beam)(object)restraint.AttachedElement;

			Vector3D beamAxis = ZVertical ? Vector3D.AxisZ : Vector3D.AxisY;
			Vector3D beamUp = ZVertical ? Vector3D.AxisMinusZ : Vector3D.AxisMinusY;

			var localX = new Media3D.Vector3D();
			var localY = new Media3D.Vector3D();
			var localZ = new Media3D.Vector3D();
			// Only localX and localY are normalized, because only they span restraintPlane.
			owner.selectionController.model.GetLocalAxesAtRestraint(restraint, out localX, out localY, out localZ);
			localX.Normalize();
			localY.Normalize();

			var beamAxisX = new Media3D.Vector3D();
			var beamAxisY = new Media3D.Vector3D();
			owner.drawController.GetGlobalAxis((Obdanix.MetaPiping.Core.Element)beam, beamAxis, beamUp, out beamAxisX, out beamAxisY);

			var xyPlane = new Plane(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0));
			Media3D.Point3D node = restraint.Node.Coor;
			var beamPlane = new Plane(
				new Point3D(node.X, node.Y, node.Z),
				new Point3D(node.X + beamAxisX.X, node.Y + beamAxisX.Y, node.Z + beamAxisX.Z),
				new Point3D(node.X + beamAxisY.X, node.Y + beamAxisY.Y, node.Z + beamAxisY.Z));
			var restraintPlane = new Plane(
				new Point3D(node.X, node.Y, node.Z),
				new Point3D(node.X + localX.X, node.Y + localX.Y, node.Z + localX.Z),
				new Point3D(node.X + localY.X, node.Y + localY.Y, node.Z + localY.Z));
			// alignFromRestraint maps the restraint plane onto global XY, and alignToBeam maps XY
			// onto the beam plane. Local points are transformed by alignToBeam first, then by
			// alignFromRestraint.
			Transformation alignFromRestraint = new Align3D(restraintPlane, xyPlane);
			Transformation alignToBeam = new Align3D(xyPlane, beamPlane);
			// Z is scaled by -m_ZSign after aligning from the restraint plane, so
			// m_ZSign 1.0 flips Z and -1.0 keeps it.
			alignFromRestraint = new Scaling(1, 1, -m_ZSign) * alignFromRestraint;

			// The stub runs toward -Z when the restraint sits on the beam's Node1 or when
			// m_ZSign is 1.0, and toward +Z otherwise. Every extrusion and stiffener Z
			// below is multiplied by this sign.
			double direction = restraint.Node == ((Obdanix.MetaPiping.Core.Element)beam).Node1 || m_ZSign == 1.0 ? -1 : 1;

			// Vector for the beam part of the stub. For example, height 0.3 with stiffener 0.1 and
			// direction -1 gives (0, 0, -0.2) before transforming.
			var beamExtrusion = new Point3D(0, 0, direction * (plateHeight - stiffenerHeight));
			beamExtrusion.TransformBy(alignToBeam);
			beamExtrusion.TransformBy(alignFromRestraint);
			// Stays zero without a stiffener, so the later translations by it change nothing.
			var stiffenerExtrusion = new Point3D(0, 0, 0);
			if (stiffenerHeight > 0)
			{
				stiffenerExtrusion = new Point3D(0, 0, direction * stiffenerHeight);
				stiffenerExtrusion.TransformBy(alignToBeam);
				stiffenerExtrusion.TransformBy(alignFromRestraint);
			}

			// Divisor for the color map. Fractions k/colorCount give each kind of entity its own
			// color.
			int colorCount = 8 + m_AnchorPlate.Stiffener.StiffenerPlates.Count;
			int groupId = 1;
			int entityId = 1;

			// Rectangle bp by hp centered on the origin at Z=0. Its four edges take entity ids 1
			// to 4.
			var corner1 = new Point3D(-m_AnchorPlate.bp / 2.0, -m_AnchorPlate.hp / 2.0, 0);
			var corner2 = new Point3D(m_AnchorPlate.bp / 2.0, -m_AnchorPlate.hp / 2.0, 0);
			var corner3 = new Point3D(m_AnchorPlate.bp / 2.0, m_AnchorPlate.hp / 2.0, 0);
			var corner4 = new Point3D(-m_AnchorPlate.bp / 2.0, m_AnchorPlate.hp / 2.0, 0);
			GLine edge1 = FEAGraphic.CreateGLine(entityId, corner1.X, corner1.Y, corner1.Z, corner2.X, corner2.Y, corner2.Z);
			entityId++;
			GLine edge2 = FEAGraphic.CreateGLine(entityId, corner2.X, corner2.Y, corner2.Z, corner3.X, corner3.Y, corner3.Z);
			entityId++;
			GLine edge3 = FEAGraphic.CreateGLine(entityId, corner3.X, corner3.Y, corner3.Z, corner4.X, corner4.Y, corner4.Z);
			entityId++;
			GLine edge4 = FEAGraphic.CreateGLine(entityId, corner4.X, corner4.Y, corner4.Z, corner1.X, corner1.Y, corner1.Z);
			entityId++;

			var outline = new CompositeCurve(new IGCurve[] { edge1, edge2, edge3, edge4 });
			var plateCurves = new List<IGCurve> { outline.Primitive };
			// Each fastener cuts a hole of diameter Dh. On a first pass it is stored as (x, y, 0,
			// radius) for FindCircleId later.
			foreach (System.Windows.Point hole in m_FastenerPositions)
			{
				GCircle circle = FEAGraphic.CreateGCircle(entityId, Plane.XY, hole.X, hole.Y, 0, m_AnchorPlate.Dh / 2.0);
				entityId++;
				plateCurves.Add(circle);
				if (aFirstPass)
				{
					m_Holes.Add(new List<double> { hole.X, hole.Y, 0, m_AnchorPlate.Dh / 2.0 });
				}
			}
			Region plate = FEAGraphic.CreateRegion(groupId, plateCurves.ToArray());
			groupId++;
			owner.design.Entities.Add(plate, WPFUtils.GetMapColor(1.0 / colorCount));

			// Picks the thickness by name: the default curve name takes the section's Tw, any
			// other name takes Tf. Each solid gets its own group id and moves entityId on by four.
			void AddBeamSolid(Brep solid, string groupName)
			{
				properties.Clear();
				string thickness;
				if (groupName == StrategyVisitorWrapper.HiddenString(92))
				{
					owner.design.Entities.Add(solid, WPFUtils.GetMapColor(2.0 / colorCount));
					thickness = FormatLength(beam.Section.Tw);
				}
				else
				{
					owner.design.Entities.Add(solid, WPFUtils.GetMapColor(3.0 / colorCount));
					thickness = FormatLength(beam.Section.Tf);
				}
				properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1080)), thickness);
				properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), ((Obdanix.MetaPiping.Core.Element)beam).Material.Name);
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), groupName, properties, new int[] { groupId });
				groupId++;
				entityId += 4;
			}

			// Section curves are placed at AttachCG and already transformed. Each curve's group
			// name comes from the EntityData of a Line or Arc and falls back to the default name.
			foreach (ICurve curve in FEAGraphic.GetLocalBeamCurves(beam.Section, m_AnchorPlate.AttachCG.X, m_AnchorPlate.AttachCG.Y, alignToBeam, alignFromRestraint))
			{
				string name = StrategyVisitorWrapper.HiddenString(92);
				if (curve is Arc arc)
				{
					name = (string)arc.EntityData;
				}
				else if (curve is Line line)
				{
					name = (string)line.EntityData;
				}

				Brep solid;
				if (stiffenerHeight > 0)
				{
					// When the extrusion has any X or Y part, the curve is extruded over twice the
					// length and moved back one length, so it spans both sides of its base. The
					// solid is then cut by the plane through the origin with normal -Z.
					if (stiffenerExtrusion.X != 0 || stiffenerExtrusion.Y != 0)
					{
						var extrusion = new Point3D(0, 0, direction * 2 * stiffenerHeight);
						extrusion.TransformBy(alignToBeam);
						extrusion.TransformBy(alignFromRestraint);
						solid = curve.ExtrudeAsBrep(new Vector3D(extrusion.X, extrusion.Y, extrusion.Z), 0, 0);
						solid.Translate(-stiffenerExtrusion.X, -stiffenerExtrusion.Y, -stiffenerExtrusion.Z);
						solid.CutBy(new Plane(new Vector3D(0, 0, -1)), false);
					}
					else
					{
						solid = curve.ExtrudeAsBrep(new Vector3D(stiffenerExtrusion.X, stiffenerExtrusion.Y, stiffenerExtrusion.Z), 0, 0);
					}
					solid.EntityData = groupId;
					FillEntityDataToBrep(solid, entityId);
					FEAGraphic.RegularizeBrep(solid);
					AddBeamSolid(solid, name);
				}

				// The recorded edge is the section curve moved by the full stub length, beam plus
				// stiffener. The leading 0.0 marks a line and 1.0 an arc, and that flag chooses
				// FindLineId or FindArcId later.
				if (aFirstPass)
				{
					var start = (Point3D)curve.StartPoint.Clone();
					var end = (Point3D)curve.EndPoint.Clone();
					var offset = new devDept.Geometry.Translation(beamExtrusion.X + stiffenerExtrusion.X, beamExtrusion.Y + stiffenerExtrusion.Y, beamExtrusion.Z + stiffenerExtrusion.Z);
					start.TransformBy(offset);
					end.TransformBy(offset);
					m_StubEdges.Add(new List<double> { curve is Line ? 0.0 : 1.0, start.X, start.Y, start.Z, end.X, end.Y, end.Z });
				}

				if (beamExtrusion.X != 0 || beamExtrusion.Y != 0)
				{
					var extrusion = new Point3D(0, 0, direction * 2 * (plateHeight - stiffenerHeight));
					extrusion.TransformBy(alignToBeam);
					extrusion.TransformBy(alignFromRestraint);
					solid = curve.ExtrudeAsBrep(new Vector3D(extrusion.X, extrusion.Y, extrusion.Z), 0, 0);
					solid.Translate(-beamExtrusion.X, -beamExtrusion.Y, -beamExtrusion.Z);
					solid.CutBy(new Plane(new Vector3D(0, 0, -1)), false);
				}
				else
				{
					solid = curve.ExtrudeAsBrep(new Vector3D(beamExtrusion.X, beamExtrusion.Y, beamExtrusion.Z), 0, 0);
				}
				solid.EntityData = groupId;
				FillEntityDataToBrep(solid, entityId);
				// The beam segment is moved up by the stiffener length so it starts where the
				// stiffener segment ends.
				solid.Translate(stiffenerExtrusion.X, stiffenerExtrusion.Y, stiffenerExtrusion.Z);
				FEAGraphic.RegularizeBrep(solid);
				AddBeamSolid(solid, name);
			}

			// plateIndex counts the common plates, giving each its own color and placing the axis
			// and bolt colors after them.
			int plateIndex = 1;
			var shapes = Obdanix.MetaPiping.Draw.StiffenerHelper.TransformStiffenerShapesToExtrudableOnes(
				Obdanix.MetaPiping.Draw.StiffenerHelper.CreateStiffenerShapesLocalToBeam(m_AnchorPlate, beam, true, true),
				m_AnchorPlate.Stiffener.WebBottomHeight,
				m_AnchorPlate.Stiffener.FlangeBottomHeight,
				m_AnchorPlate.Stiffener.GetCommonPlatesBottomHeight(),
				0, 0);
			foreach (Obdanix.MetaPiping.Core.Shape shape in shapes)
			{
				string name;
				// Shapes fall into three kinds by name. The first kind uses WebThickness, the
				// second keeps an uppercased form of its own name and thickness, and all others
				// use FlangeThickness.
				if (shape.Name.Contains(StrategyVisitorWrapper.HiddenString(1092)))
				{
					name = StrategyVisitorWrapper.HiddenString(1108);
				}
				else if (shape.Name.Contains(StrategyVisitorWrapper.HiddenString(1096)))
				{
					name = shape.Name.Replace(StrategyVisitorWrapper.HiddenString(1104), "").ToUpper();
				}
				else
				{
					name = StrategyVisitorWrapper.HiddenString(1100);
				}
				double halfThickness = shape.Thickness / 2;

				Media3D.Vector3D normal = shape.CalculateNormal();
				// Shapes whose normal is the null vector are skipped and get no region or group.
				if (!(normal != Obdanix.Helper.Geometry.nulvector))
				{
					continue;
				}

				plateCurves.Clear();
				// Non-plate contours are shifted along the normal by half their thickness. For
				// example, WebThickness 0.01 shifts them by 0.005. Plate contours are not shifted.
				normal *= shape.Name.Contains(StrategyVisitorWrapper.HiddenString(1092))
					? m_AnchorPlate.Stiffener.WebThickness / 2
					: shape.Name.Contains(StrategyVisitorWrapper.HiddenString(1096)) ? halfThickness : m_AnchorPlate.Stiffener.FlangeThickness / 2;

				bool isPlate = shape.Name.Contains(StrategyVisitorWrapper.HiddenString(1096));
				var cgOffset = new devDept.Geometry.Translation(m_AnchorPlate.AttachCG.X, m_AnchorPlate.AttachCG.Y, 0);
				for (int i = 0; i < shape.Count; i++)
				{
					// next wraps to 0 so the last segment closes the contour.
					int next = i < shape.Count - 1 ? i + 1 : 0;
					Point3D start;
					Point3D end;
					if (isPlate)
					{
						// Z is multiplied by direction so the stiffeners follow the side the stub
						// runs to.
						start = new Point3D(shape[i].X, shape[i].Y, direction * shape[i].Z);
						end = new Point3D(shape[next].X, shape[next].Y, direction * shape[next].Z);
					}
					else
					{
						start = new Point3D(shape[i].X + normal.X, shape[i].Y + normal.Y, direction * shape[i].Z + normal.Z);
						end = new Point3D(shape[next].X + normal.X, shape[next].Y + normal.Y, direction * shape[next].Z + normal.Z);
					}
					start.TransformBy(alignToBeam);
					start.TransformBy(alignFromRestraint);
					// The AttachCG offset is applied after both alignments, the same as for the
					// beam curves.
					start.TransformBy(cgOffset);
					end.TransformBy(alignToBeam);
					end.TransformBy(alignFromRestraint);
					end.TransformBy(cgOffset);
					plateCurves.Add(FEAGraphic.CreateGLine(entityId, start.X, start.Y, start.Z, end.X, end.Y, end.Z));
					entityId++;
				}

				var contour = new CompositeCurve(plateCurves.ToArray());
				properties.Clear();
				string thickness;
				if (name == StrategyVisitorWrapper.HiddenString(1108))
				{
					owner.design.Entities.Add(FEAGraphic.CreateRegion(groupId, new IGCurve[] { contour.Primitive }), WPFUtils.GetMapColor(4.0 / colorCount));
					thickness = FormatLength(m_AnchorPlate.Stiffener.WebThickness);
				}
				else if (name == StrategyVisitorWrapper.HiddenString(1100))
				{
					owner.design.Entities.Add(FEAGraphic.CreateRegion(groupId, new IGCurve[] { contour.Primitive }), WPFUtils.GetMapColor(5.0 / colorCount));
					thickness = FormatLength(m_AnchorPlate.Stiffener.FlangeThickness);
				}
				else
				{
					owner.design.Entities.Add(FEAGraphic.CreateRegion(groupId, new IGCurve[] { contour.Primitive }), WPFUtils.GetMapColor((double)(5 + plateIndex) / colorCount));
					thickness = FormatLength(shape.Thickness);
					plateIndex++;
				}
				properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1080)), thickness);
				properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), m_AnchorPlate.PlateMaterial.Name);
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), name, properties, new int[] { groupId });
				groupId++;
			}

			// Center of the stub's top face: the origin moved to AttachCG and then by the full
			// beam plus stiffener extrusion.
			m_StubAxisPoint = new Point3D(0, 0, 0);
			m_StubAxisPoint.TransformBy(alignToBeam);
			m_StubAxisPoint.TransformBy(alignFromRestraint);
			m_StubAxisPoint.TransformBy(new devDept.Geometry.Translation(m_AnchorPlate.AttachCG.X, m_AnchorPlate.AttachCG.Y, 0));
			m_StubAxisPoint.TransformBy(new devDept.Geometry.Translation(beamExtrusion.X + stiffenerExtrusion.X, beamExtrusion.Y + stiffenerExtrusion.Y, beamExtrusion.Z + stiffenerExtrusion.Z));

			// Short vector along the stub, 0.02 on a first pass and 0.001 otherwise.
			var centerLine = new Point3D(0, 0, direction * centerLineLength);
			centerLine.TransformBy(alignToBeam);
			centerLine.TransformBy(alignFromRestraint);

			Line axisLine = FEAGraphic.CreateLine(entityId, m_StubAxisPoint.X, m_StubAxisPoint.Y, m_StubAxisPoint.Z, m_StubAxisPoint.X + centerLine.X, m_StubAxisPoint.Y + centerLine.Y, m_StubAxisPoint.Z + centerLine.Z);
			owner.design.Entities.Add(axisLine, WPFUtils.GetMapColor((double)(7 + plateIndex) / colorCount));
			properties.Clear();
			// Axis groups reference the line's entity id, not a group id.
			AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(1116), properties, new int[] { entityId });
			entityId++;

			int index = 0;
			foreach (System.Windows.Point hole in m_FastenerPositions)
			{
				// Bolt lines start at each hole center at Z=0. Since holes lie at Z=0, the end Z
				// is just centerLine.Z.
				Line boltLine = FEAGraphic.CreateLine(entityId, hole.X, hole.Y, 0, hole.X + centerLine.X, hole.Y + centerLine.Y, centerLine.Z);
				owner.design.Entities.Add(boltLine, WPFUtils.GetMapColor((double)(6 + plateIndex) / colorCount));
				properties.Clear();
				AddGroup(StrategyVisitorWrapper.HiddenString(1112), string.Concat(StrategyVisitorWrapper.HiddenString(1120), index.ToString()), properties, new int[] { entityId });
				index++;
				entityId++;
			}

			// Both counters stand one past the last id used, so one is subtracted.
			m_LastEntityId = entityId - 1;
			m_LastGroupId = groupId - 1;

			properties.Clear();
			properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1080)), FormatLength(m_AnchorPlate.tp));
			properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), m_AnchorPlate.PlateMaterial.Name);

			// With no closed surfaces, one plate group points at group 1, the plate region.
			// Otherwise ids go on after m_LastGroupId: one group plus one per surface, so last
			// group 7 and 2 surfaces give groups 8, 9 and 10.
			int surfaceCount = ComputeNumberOfPlateClosedSurfaces(beam);
			if (surfaceCount <= 0)
			{
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(1124), properties, new int[] { 1 });
			}
			else
			{
				groupId = m_LastGroupId + 1;
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(1124), properties, new int[] { groupId });
				groupId++;
				for (int i = 0; i < surfaceCount; i++)
				{
					AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(1124), properties, new int[] { groupId });
					groupId++;
				}
			}

			// Holes and edges can only be mapped to mesh ids once an earlier pass has left a mesh
			// in m_Geo.
			if (aFirstPass || m_Geo == null)
			{
				return true;
			}

			properties.Clear();
			index = 0;
			foreach (List<double> hole in m_Holes)
			{
				// Matching uses a tolerance of 0.0001. A miss returns -1 and adds no group, but
				// index still advances so names keep each hole's position in m_Holes.
				int circleId = m_Geo.FindCircleId(hole[0], hole[1], hole[2], hole[3], 0.0001);
				if (circleId != -1)
				{
					AddGroup(StrategyVisitorWrapper.HiddenString(1112), string.Concat(StrategyVisitorWrapper.HiddenString(1128), index.ToString()), properties, new int[] { circleId });
				}
				index++;
			}

			foreach (List<double> edge in m_StubEdges)
			{
				// The flag at edge[0] chooses an arc or line lookup. The six values after it are
				// the start and end points recorded on the first pass.
				int edgeId = (int)edge[0] != 0
					? m_Geo.FindArcId(edge[1], edge[2], edge[3], edge[4], edge[5], edge[6], 0.0001)
					: m_Geo.FindLineId(edge[1], edge[2], edge[3], edge[4], edge[5], edge[6], 0.0001);
				if (edgeId != -1)
				{
					AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(1132), properties, new int[] { edgeId });
				}
			}

			return true;
		}
	}
}
