/*
 * Builds a solid model of a straight pipe wall, labels its parts with numbered groups, and writes
 * a meshing script for it. Build clears the design and creates four quarter-ring regions around
 * the pipe axis. It extrudes each region along the pipe and can add sleeves past both ends. It
 * then registers groups, group containers and two short line elements at the ends. WriteGeoFile
 * calls Build again, exports the design as IGES and writes a script that names that geometry, the
 * groups and segment counts derived from the mesh size. FillDimensions, WriteAsterExportFiles and
 * LoadResults use the extend value stored by the most recent Build, so Build must run before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Geometry.Entities;
using Obdanix.Helper;
using System.Windows;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
	// FEA brick configuration for pipelines
	// Creates 3D brick mesh along pipeline with proper cross-sections
	public class FEABrickPipeConfiguration : FEACommonConfiguration
	{
		/// <summary>
		/// Source pipe. Only the three-argument constructor sets it. The other members read Node1,
		/// Node2, DL, Diameter, Thickness or Material from it.
		/// </summary>
		private MetaPiping.Core.Pipe pipe;
		/// <summary>
		/// Length added past each pipe end. Each Build reads it again from the properties page.
		/// Zero means no sleeves, and the group entity numbers then change.
		/// </summary>
		private double extend;
		/// <summary>
		/// Length of the two line elements drawn outward from the pipe ends.
		/// </summary>
		private double lineLength;

		/// <summary>
		/// Runs only the base setup: pipe stays null, lineLength stays zero and no pages are
		/// created.
		/// </summary>
		public FEABrickPipeConfiguration(FEABaseTemplate aTemplate, string aName) : base(aTemplate, aName)
		{
		}

		/// <summary>A solid model of a pipe.</summary>
		public FEABrickPipeConfiguration(FEABaseTemplate aTemplate, string aName, MetaPiping.Core.Pipe aPipe) : base(aTemplate, aName)
		{
			// The other members cast propertiesPage and meshDefinitionPage to
			// FEAPipePropertiesPage and FEABrickMeshDefinitionPage, so these two pages must be the
			// ones created here.
			pipe = aPipe;
			lineLength = 0.02;
			CreatePages(new FEAPipePropertiesPage(aTemplate.onPropertyChanged), new FEABrickMeshDefinitionPage(aTemplate.onMeshing));
		}

		/// <summary>
		/// Rebuilds the whole model from the pipe and the current page values, and always returns
		/// true. The integers given to AddGroup are entity numbers. The volume group lists 1 to 4
		/// without sleeves and 1 to 12 with them, which matches the count of solids added, so
		/// changing the number or order of added solids changes what each group refers to.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Build(bool aFirstPass)
		{
			// Clearing the design and groups first lets Build run more than once without piling up
			// duplicates; WriteGeoFile relies on this.
			owner.design.Focus();
			owner.design.Clear();
			groups.Clear();

			// One dictionary is reused for every group and cleared between uses.
			var properties = new Dictionary<string, string>();
			double colorIndex = 0.2;

			// Reads the extend value from the page and writes it straight back to the page.
			extend = ((FEAPipePropertiesPage)propertiesPage).GetExtend();
			((FEAPipePropertiesPage)propertiesPage).SetValues(extend);

			// Origin is the first node. The unit direction sets the cross-section plane, while the
			// raw DL vector gives the extrusion length.
			var node1 = pipe.Node1.Coor;
			var origin = new Point3D(node1.X, node1.Y, node1.Z);
			var dl = pipe.DL;
			var direction = new Vector3D(dl.X, dl.Y, dl.Z);
			direction.Normalize();

			// Quarter of the pipe wall cross-section
			var plane = new Plane(origin, direction);
			var outerArc = new GArc(plane, new Point2D(0, 0), pipe.Diameter / 2, 0, Math.PI / 2);
			var innerArc = new GArc(plane, new Point2D(0, 0), pipe.Diameter / 2 - pipe.Thickness, 0, Math.PI / 2);
			innerArc.Reverse();
			var firstLine = new GLine(outerArc.EndPoint, innerArc.StartPoint);
			var secondLine = new GLine(innerArc.EndPoint, outerArc.StartPoint);
			var quarter1 = new Region(new CompositeCurve(new IGCurve[] { outerArc, firstLine, innerArc, secondLine }));

			// Each clone is rotated a further 90 degrees about the pipe axis through the origin,
			// giving quarters at 0, 90, 180 and 270 degrees that together make the full ring.
			var quarter2 = (Region)quarter1.Clone();
			quarter2.Rotate(Math.PI / 2, direction, origin);
			var quarter3 = (Region)quarter2.Clone();
			quarter3.Rotate(Math.PI / 2, direction, origin);
			var quarter4 = (Region)quarter3.Clone();
			quarter4.Rotate(Math.PI / 2, direction, origin);

			var quarters = new[] { quarter1, quarter2, quarter3, quarter4 };
			foreach (Region quarter in quarters)
			{
				// Each quarter is extruded by the full DL vector, so every solid spans from Node1
				// to Node2. Each solid is tagged with EntityData 1.
				Brep solid = quarter.ExtrudeAsBrep(dl.X, dl.Y, dl.Z);
				solid.EntityData = 1;
				owner.design.Entities.Add(solid, WPFUtils.GetMapColor(colorIndex));
			}

			if (extend > 0)
			{
				// Start sleeves are extruded backward from the Node1 plane by extend, so they end
				// exactly at the pipe start.
				var startExtensions = new List<Brep>();
				foreach (Region quarter in quarters)
				{
					Brep extension = quarter.ExtrudeAsBrep(-extend * direction.X, -extend * direction.Y, -extend * direction.Z);
					extension.EntityData = 1;
					owner.design.Entities.Add(extension, WPFUtils.GetMapColor(colorIndex));
					startExtensions.Add(extension);
				}

				foreach (Brep extension in startExtensions)
				{
					var endExtension = (Brep)extension.Clone();
					// Moving a start sleeve by DL plus extend along the axis places it past Node2.
					// For example, with L = 1 and extend = 0.3, the range -0.3..0 becomes
					// 1.0..1.3.
					endExtension.Translate(dl.X + direction.X * extend, dl.Y + direction.Y * extend, dl.Z + direction.Z * extend);
					endExtension.EntityData = 1;
					owner.design.Entities.Add(endExtension, WPFUtils.GetMapColor(colorIndex));
				}
			}
			colorIndex += 0.1;

			// The material name goes only onto the volume group, which is then hidden and
			// disabled.
			properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), pipe.Material.Name);
			FEAGroup volumeGroup = AddGroup(StrategyVisitorWrapper.HiddenString(2204), StrategyVisitorWrapper.HiddenString(2568), properties,
				extend > 0 ? new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 } : new int[] { 1, 2, 3, 4 });
			volumeGroup.visible = false;
			volumeGroup.enable = false;

			// Both branches register the same group names with different entity numbers, so later
			// code can refer to a group by name whatever extend is. Only the sleeve branch adds
			// the four names 2636 to 2648.
			properties.Clear();
			if (extend > 0)
			{
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2572), properties, false, new int[] { 25 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2576), properties, false, new int[] { 29 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2580), properties, false, new int[] { 33 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2584), properties, false, new int[] { 36 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2588), properties, false, new int[] { 41 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2592), properties, false, new int[] { 45 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2596), properties, false, new int[] { 49 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2600), properties, false, new int[] { 52 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2604), properties, false, new int[] { 3, 23, 39 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2608), properties, false, new int[] { 9, 28, 44 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2612), properties, false, new int[] { 14, 32, 48 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2616), properties, false, new int[] { 18, 35, 51 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2620), properties, false, new int[] { 1 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2624), properties, false, new int[] { 7 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2628), properties, false, new int[] { 12 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2632), properties, false, new int[] { 17 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2636), properties, false, new int[] { 21, 37 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2640), properties, false, new int[] { 26, 42 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2644), properties, false, new int[] { 30, 46 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2648), properties, false, new int[] { 34, 50 });
				// Each of these four groups also lists two neighbouring names from the first four
				// groups. The pairs run in a ring: 2572/2576, 2576/2580, 2580/2584 and 2584/2572.
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2664), properties, false, new int[] { 2, 22, 38 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2576) });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2656), properties, false, new int[] { 8, 27, 43 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2580) });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2660), properties, false, new int[] { 13, 31, 47 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2584) });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2652), properties, false, new int[] { 4, 24, 40 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2584), StrategyVisitorWrapper.HiddenString(2572) });
			}
			else
			{
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2572), properties, false, new int[] { 5 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2576), properties, false, new int[] { 10 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2580), properties, false, new int[] { 15 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2584), properties, false, new int[] { 19 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2588), properties, false, new int[] { 6 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2592), properties, false, new int[] { 11 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2596), properties, false, new int[] { 16 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2600), properties, false, new int[] { 20 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2604), properties, false, new int[] { 3 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2608), properties, false, new int[] { 9 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2612), properties, false, new int[] { 14 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2616), properties, false, new int[] { 18 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2620), properties, false, new int[] { 1 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2624), properties, false, new int[] { 7 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2628), properties, false, new int[] { 12 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2632), properties, false, new int[] { 17 });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2664), properties, false, new int[] { 2 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2576) });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2656), properties, false, new int[] { 8 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2580) });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2660), properties, false, new int[] { 13 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2584) });
				AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2652), properties, false, new int[] { 4 })
					.subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2584), StrategyVisitorWrapper.HiddenString(2572) });
			}

			// Line elements start at the outer ends of the model. These are the nodes when extend
			// is zero, otherwise points moved outward by extend.
			var startNode = pipe.Node1.Coor;
			var startPoint = new Point3D(startNode.X, startNode.Y, startNode.Z);
			var endNode = pipe.Node2.Coor;
			var endPoint = new Point3D(endNode.X, endNode.Y, endNode.Z);
			if (extend != 0)
			{
				startPoint += new Vector3D(-extend * direction.X, -extend * direction.Y, -extend * direction.Z);
				endPoint += new Vector3D(extend * direction.X, extend * direction.Y, extend * direction.Z);
			}

			// Unit pipe direction scaled to lineLength (0.02 from the constructor).
			var lineVector = new Vector3D(dl.X, dl.Y, dl.Z);
			lineVector.Normalize();
			lineVector *= lineLength;

			// The start line gets number 49 without sleeves and 145 with them. The end line takes
			// the next number. Each number is the only member of its line group.
			int elementNumber = extend == 0 ? 49 : 145;
			// The start line points backward, away from the pipe. The end line further down points
			// forward.
			var startLine = FEAGraphic.CreateLine(elementNumber, startPoint.X, startPoint.Y, startPoint.Z,
				startPoint.X - lineVector.X, startPoint.Y - lineVector.Y, startPoint.Z - lineVector.Z);
			owner.design.Entities.Add(startLine, WPFUtils.GetMapColor(0.6));
			properties.Clear();
			AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2668), properties, new int[] { elementNumber });

			elementNumber++;
			var endLine = FEAGraphic.CreateLine(elementNumber, endPoint.X, endPoint.Y, endPoint.Z,
				endPoint.X + lineVector.X, endPoint.Y + lineVector.Y, endPoint.Z + lineVector.Z);
			owner.design.Entities.Add(endLine, WPFUtils.GetMapColor(0.7));
			properties.Clear();
			AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2672), properties, new int[] { elementNumber });

			// Each container takes the name at the same position from each block of four names
			// (2572, 2588, 2604, 2620, 2636 and so on). The fifth name in each container is
			// registered only when extend > 0.
			AddGroupContainer(StrategyVisitorWrapper.HiddenString(2676), new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2588), StrategyVisitorWrapper.HiddenString(2604), StrategyVisitorWrapper.HiddenString(2620), StrategyVisitorWrapper.HiddenString(2636) });
			AddGroupContainer(StrategyVisitorWrapper.HiddenString(2680), new string[] { StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2592), StrategyVisitorWrapper.HiddenString(2608), StrategyVisitorWrapper.HiddenString(2624), StrategyVisitorWrapper.HiddenString(2640) });
			AddGroupContainer(StrategyVisitorWrapper.HiddenString(2684), new string[] { StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2596), StrategyVisitorWrapper.HiddenString(2612), StrategyVisitorWrapper.HiddenString(2628), StrategyVisitorWrapper.HiddenString(2644) });
			AddGroupContainer(StrategyVisitorWrapper.HiddenString(2688), new string[] { StrategyVisitorWrapper.HiddenString(2584), StrategyVisitorWrapper.HiddenString(2600), StrategyVisitorWrapper.HiddenString(2616), StrategyVisitorWrapper.HiddenString(2632), StrategyVisitorWrapper.HiddenString(2648) });

			// Colour containers collect each block of four names and are all disabled. The block
			// made of sleeve names is added only when sleeves exist.
			AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2692), new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2584) }).enable = false;
			AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2696), new string[] { StrategyVisitorWrapper.HiddenString(2588), StrategyVisitorWrapper.HiddenString(2592), StrategyVisitorWrapper.HiddenString(2596), StrategyVisitorWrapper.HiddenString(2600) }).enable = false;
			AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2700), new string[] { StrategyVisitorWrapper.HiddenString(2604), StrategyVisitorWrapper.HiddenString(2608), StrategyVisitorWrapper.HiddenString(2612), StrategyVisitorWrapper.HiddenString(2616) }).enable = false;
			AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2704), new string[] { StrategyVisitorWrapper.HiddenString(2620), StrategyVisitorWrapper.HiddenString(2624), StrategyVisitorWrapper.HiddenString(2628), StrategyVisitorWrapper.HiddenString(2632) }).enable = false;
			if (extend > 0)
			{
				AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2564), new string[] { StrategyVisitorWrapper.HiddenString(2636), StrategyVisitorWrapper.HiddenString(2640), StrategyVisitorWrapper.HiddenString(2644), StrategyVisitorWrapper.HiddenString(2648) }).enable = false;
			}

			return true;
		}

		/// <summary>
		/// Adds one dimension for the pipe length and, when sleeves exist, one for each sleeve. The
		/// reference axis is up, or X when the pipe points exactly up or down, because a cross
		/// product with a parallel vector would be zero; Equals compares exactly. For a pipe along
		/// X with Z up, X × Z = -Y, and scaling by -D gives an offset of D along +Y. Dimension text
		/// sits at each span's midpoint plus the offset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void FillDimensions(EntityList aEntityList)
		{
			Vector3D upAxis = ZVertical ? Vector3D.AxisZ : Vector3D.AxisY;
			Vector3D downAxis = ZVertical ? Vector3D.AxisMinusZ : Vector3D.AxisMinusY;

			var dl = pipe.DL;
			var direction = new Vector3D(dl.X, dl.Y, dl.Z);
			direction.Normalize();

			Vector3D reference = direction.Equals(upAxis) || direction.Equals(downAxis) ? Vector3D.AxisX : upAxis;
			Vector3D offset = Vector3D.Cross(direction, reference);
			offset *= -pipe.Diameter;
			double textHeight = 0.02;
			// The dimension plane passes through the world origin and is spanned by the pipe axis
			// and the offset.
			var plane = new Plane(Point3D.Origin, direction, offset);

			var node1 = pipe.Node1.Coor;
			var node2 = pipe.Node2.Coor;
			var start = new Point3D(node1.X, node1.Y, node1.Z);
			var end = new Point3D(node2.X, node2.Y, node2.Z);

			var lengthDim = new LinearDim(plane, start, end,
				new Point3D((node1.X + node2.X) / 2 + offset.X, (node1.Y + node2.Y) / 2 + offset.Y, (node1.Z + node2.Z) / 2 + offset.Z), textHeight);
			aEntityList.Add(lengthDim);

			if (extend > 0)
			{
				// Scaling the offset by 1.3 places the sleeve dimensions further out than the
				// length dimension, for example 0.26 instead of 0.2 when D = 0.2.
				offset *= 1.3;
				var startExtension = new Point3D(node1.X, node1.Y, node1.Z);
				var endExtension = new Point3D(node2.X, node2.Y, node2.Z);
				startExtension += new Vector3D(-extend * direction.X, -extend * direction.Y, -extend * direction.Z);
				endExtension += new Vector3D(extend * direction.X, extend * direction.Y, extend * direction.Z);

				var startDim = new LinearDim(plane, start, startExtension,
					new Point3D((node1.X + startExtension.X) / 2 + offset.X, (node1.Y + startExtension.Y) / 2 + offset.Y, (node1.Z + startExtension.Z) / 2 + offset.Z), textHeight);
				aEntityList.Add(startDim);

				var endDim = new LinearDim(plane, end, endExtension,
					new Point3D((node2.X + endExtension.X) / 2 + offset.X, (node2.Y + endExtension.Y) / 2 + offset.Y, (node2.Z + endExtension.Z) / 2 + offset.Z), textHeight);
				aEntityList.Add(endDim);
			}
		}

		/// <summary>
		/// Returns false only when the cross-section would be too coarse. Build runs first, so the
		/// exported geometry and the listed groups match the current page values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool WriteGeoFile(string aFilename, bool aFirstPass)
		{
			Build(aFirstPass);

			double meshSize = ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetMeshSize();
			int thicknessNumber = ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetThicknessNumber();

			// Geometry, mesh and export files sit next to aFilename and differ only in extension.
			// Any existing copies are deleted, so none from an earlier run survives a later
			// failure.
			string geometryFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1136));
			string meshFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1168));
			string exportFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(888));

			if (File.Exists(geometryFilename))
				File.Delete(geometryFilename);
			if (File.Exists(meshFilename))
				File.Delete(meshFilename);
			if (File.Exists(exportFilename))
				File.Delete(exportFilename);
			if (File.Exists(aFilename))
				File.Delete(aFilename);

			// Exports every entity in the design, including the two line elements, to the geometry
			// file the script refers to.
			new WriteIGES(new WriteFileParams(owner.design, (devDept.Serialization.contentType)3, (devDept.Serialization.serializationType)0, false, true, false), geometryFilename).DoWork();

			using (var writer = new StreamWriter(aFilename, false))
			{
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1172));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1176));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1180));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1184));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1188));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1192));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1196));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1200));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1204));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1208));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1212));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2708));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2712));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1220));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1224));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2716));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1232));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1236));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2720));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2724));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1240));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1144));
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1148), geometryFilename));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1244));

				// Groups with no elements are skipped. Each remaining group is written as one line
				// with its type, its name and its joined entity numbers.
				foreach (FEAGroup group in groups)
				{
					if (group.elements.Count == 0)
						continue;
					string elements = string.Join(StrategyVisitorWrapper.HiddenString(1248), group.elements);
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(1252) + group.type + StrategyVisitorWrapper.HiddenString(1256) + group.name
						+ StrategyVisitorWrapper.HiddenString(1260) + elements + StrategyVisitorWrapper.HiddenString(1264));
				}

				// Four lines each receive the machine's processor count.
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2728), System.Environment.ProcessorCount));
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2732), System.Environment.ProcessorCount));
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2736), System.Environment.ProcessorCount));
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2740), System.Environment.ProcessorCount));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2744));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2748));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1152));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1268));

				// Counts are lengths times 1000 divided by the mesh size, rounded up. pi*D*250 is
				// a quarter of the circumference times 1000, so the circumference count is per
				// quarter. For D = 0.2, L = 1 and meshSize 10, this gives ceil(15.7) = 16 and
				// ceil(100) = 100.
				double factor = 1.0;
				double circumferenceSegments = Math.Ceiling(Math.PI * pipe.Diameter * 250 * factor / meshSize);
				double lengthSegments = Math.Ceiling(pipe.DL.Length * 1000 * factor / meshSize);
				double ratio = 1.2;
				// Segment count for a geometric progression with ratio 1.2 whose first step is the
				// mesh size and whose total covers the sleeve. For extend = 0.3 and meshSize 10:
				// ln(300*0.2/10 + 1)/ln 1.2 = ln 7/ln 1.2, about 10.67, which rounds up to 11.
				double extendSegments = Math.Ceiling(Math.Log(extend * 1000 * (ratio - 1) / meshSize + 1) / Math.Log(ratio));

				// Fewer than three segments per quarter stops the method. For example, D = 0.02
				// with meshSize 10 gives ceil(1.57) = 2. The using block still closes the writer,
				// so lines already written stay in aFilename.
				if (circumferenceSegments < 3)
				{
					MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(2752)));
					return false;
				}

				if (extend > 0)
				{
					// With sleeves, the script gets four count lines, including the progression
					// ratio. The ratio uses invariant culture so its decimal separator is a dot in
					// any locale. The other counts are whole numbers. The through-thickness value
					// is written as thicknessNumber + 1.
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2912) + circumferenceSegments.ToString() + StrategyVisitorWrapper.HiddenString(1276));
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2916) + lengthSegments.ToString() + StrategyVisitorWrapper.HiddenString(1276));
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2920) + extendSegments.ToString() + StrategyVisitorWrapper.HiddenString(2768) + ratio.ToString(System.Globalization.CultureInfo.InvariantCulture) + StrategyVisitorWrapper.HiddenString(1276));
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2924) + (thicknessNumber + 1).ToString() + StrategyVisitorWrapper.HiddenString(1276));
				}
				else
				{
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2928) + circumferenceSegments.ToString() + StrategyVisitorWrapper.HiddenString(1276));
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2932) + lengthSegments.ToString() + StrategyVisitorWrapper.HiddenString(1276));
					writer.WriteLine(StrategyVisitorWrapper.HiddenString(2936) + (thicknessNumber + 1).ToString() + StrategyVisitorWrapper.HiddenString(1276));
				}

				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2776));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2780));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1280));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1284));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(2784));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1292));
				// The mesh and export file names are inserted into their script lines.
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), meshFilename));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
				writer.WriteLine(StrategyVisitorWrapper.HiddenString(1296));
				writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), exportFilename));
			}
			return true;
		}

		/// <summary>
		/// Passes on the pipe and the extend stored by the last Build.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool WriteAsterExportFiles(string aFilename,
			MetaPiping.Core.IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
		{
			return Write3DAsterExportFiles(aFilename, aSolution, aModeOrLoadCaseValue,
				pipe, extend);
		}

		/// <summary>
		/// After loading the 3D results, records the current extend in results as a string in the
		/// current culture.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void LoadResults(string aMEDFile, out double[] displacements,
			out double[] stresses, out double[] strains, out double[] others)
		{
			Load3DResults(aMEDFile, pipe, out displacements, out stresses, out strains, out others);
			results.Add(StrategyVisitorWrapper.HiddenString(2564), extend.ToString());
		}

		/// <summary>
		/// The report properties come straight from the properties page.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> GetReportProperties()
		{
			return ((FEAPipePropertiesPage)propertiesPage).GetReportProperties();
		}

		/// <summary>
		/// The mesh-size report properties come straight from the mesh definition page.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> GetReportMeshSizeProperties()
		{
			return ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetReportMeshSizeProperties();
		}
	}
}
