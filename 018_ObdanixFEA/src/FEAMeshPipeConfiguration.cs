/*
 * Builds a shell surface model of one pipe run and writes the script that drives its meshing.
 * Build clears the shared design and group list, reads the extension length from the properties
 * page, adds the extruded mid-surface, optional extension surfaces and two short end lines, and
 * registers named groups. WriteGeoFile calls Build first, exports the design to an IGES file, and
 * writes a script that refers to that file, to the non-empty groups, and to element counts derived
 * from the mesh size. m_Extend, set in Build, is reused by the dimension, export and result
 * methods.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.Wrappers;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;

namespace Obdanix.FEA
{
    /// <summary>
    /// Every override below reads m_Pipe, which is assigned only by the three-argument constructor.
    /// </summary>
    public class FEAMeshPipeConfiguration : FEACommonConfiguration
    {
        Pipe m_Pipe;
        /// <summary>
        /// Length added beyond each end of the pipe along its axis. It is refreshed from the
        /// properties page on each Build, so the other methods see the value from the last Build;
        /// zero or less means no extension.
        /// </summary>
        double m_Extend;
        /// <summary>
        /// Length of the short marker lines drawn outward at each end of the model.
        /// </summary>
        double m_LineLength;

        /// <summary>
        /// Passes only the template and name to the base, leaving m_Pipe null and m_LineLength
        /// zero.
        /// </summary>
        public FEAMeshPipeConfiguration(FEABaseTemplate aTemplate, string aName) : base(aTemplate, aName)
        {
        }

        /// <summary>A shell model of a pipe; the mesh size starts at the wall thickness.</summary>
        public FEAMeshPipeConfiguration(FEABaseTemplate aTemplate, string aName, Pipe aPipe) : base(aTemplate, aName)
        {
            m_Pipe = aPipe;
            m_LineLength = 0.02;
            // The mesh page is seeded with the wall thickness as its starting mesh size. Build,
            // WriteGeoFile and the report methods cast the pages back to these two types, so they
            // must stay of these types.
            CreatePages(new FEAPipePropertiesPage(aTemplate.onPropertyChanged), new FEASimpleMeshDefinitionPage(aTemplate.onMeshing, aPipe.Thickness));
        }

        // Methods

        public override bool Build(bool aFirstPass)
        {
            // Rebuilds from scratch: the design and the group list are emptied so that groups from
            // a previous pass do not accumulate.
            owner.design.Focus();
            owner.design.Clear();
            groups.Clear();

            Dictionary<string, string> props = new Dictionary<string, string>();
            double mapValue = 0.2;

            // Reads the extension and writes it back, so the page shows the value this build used.
            m_Extend = ((FEAPipePropertiesPage)propertiesPage).GetExtend();
            ((FEAPipePropertiesPage)propertiesPage).SetValues(m_Extend);

            // Radius of the mid-surface, halfway through the wall: an outside diameter of 0.1 and
            // a thickness of 0.01 give 0.045.
            double radius = (m_Pipe.OutsideDiameter - m_Pipe.Thickness) / 2.0;
            int entityIndex = 1;

            var dl = m_Pipe.DL;
            Vector3D direction = new Vector3D(dl.X, dl.Y, dl.Z);
            // The unit axis orients the circle plane and scales the extensions, while the main
            // extrusion below uses the full DL vector.
            direction.Normalize();

            var node1 = m_Pipe.Node1.Coor;
            var node2 = m_Pipe.Node2.Coor;

            Plane plane = new Plane(new Point3D(node1.X, node1.Y, node1.Z), direction);
            // The circle is built as two half arcs in the plane through node1, normal to the axis;
            // WriteGeoFile computes its circumferential count for half the circumference.
            GArc arc = new GArc(plane, new Point2D(0.0, 0.0), radius, 0.0, Math.PI);
            GArc arc2 = new GArc(plane, new Point2D(0.0, 0.0), radius, Math.PI, 2.0 * Math.PI);
            CompositeCurve curve = new CompositeCurve(new IGCurve[] { arc, arc2 });

            // Only the first surface returned by the extrusion is kept, and its EntityData carries
            // the entity index.
            Surface item = curve.ExtrudeAsSurface(dl.X, dl.Y, dl.Z)[0];
            item.EntityData = entityIndex;
            owner.design.Entities.Add(item, Helper.WPFUtils.GetMapColor(mapValue));

            // The thickness is converted from the stored SI value to the model's display length
            // unit, and the unit label is appended.
            string thickness = owner.selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, m_Pipe.Thickness, 20, false) + StrategyVisitorWrapper.HiddenString(1076) + owner.selectionController.model.Units.GetUnitLabel(UNIT.Length);
            props.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1080)), thickness);
            props.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), m_Pipe.Material.Name);
            // The index lists here and below are fixed literals that change with the extension
            // case. They are not computed from the entities added above.
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2568), props, new int[] { 1, 2 });

            if (m_Extend > 0.0)
            {
                // The backward extension is the same circle at node1, extruded by m_Extend against
                // the axis.
                item = curve.ExtrudeAsSurface(-m_Extend * direction.X, -m_Extend * direction.Y, -m_Extend * direction.Z)[0];
                item.EntityData = entityIndex + 1;
                owner.design.Entities.Add(item, Helper.WPFUtils.GetMapColor(mapValue));

                // Reusing the plane with its origin moved to node2 keeps the same normal, so the
                // far ring matches the first one.
                plane.Origin = new Point3D(node2.X, node2.Y, node2.Z);
                arc = new GArc(plane, new Point2D(0.0, 0.0), radius, 0.0, Math.PI);
                arc2 = new GArc(plane, new Point2D(0.0, 0.0), radius, Math.PI, 2.0 * Math.PI);
                curve = new CompositeCurve(new IGCurve[] { arc, arc2 });

                item = curve.ExtrudeAsSurface(m_Extend * direction.X, m_Extend * direction.Y, m_Extend * direction.Z)[0];
                item.EntityData = entityIndex + 2;
                owner.design.Entities.Add(item, Helper.WPFUtils.GetMapColor(mapValue));

                AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2564), props, new int[] { 3, 4, 5, 6 });
            }

            // The groups added after this point get an empty property set.
            props.Clear();

            // The index pairs of these two groups depend on whether extension surfaces exist.
            if (m_Extend > 0.0)
            {
                AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2692), props, new int[] { 28, 30 });
                AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2696), props, new int[] { 32, 34 });
            }
            else
            {
                AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2692), props, new int[] { 4, 6 });
                AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2696), props, new int[] { 2, 5 });
            }

            // The marker lines start at the outer ends of the model, which are the nodes moved out
            // by m_Extend when extensions exist. For example, nodes at x=0 and x=1 with the axis
            // along x and m_Extend 0.2 give ends at -0.2 and 1.2.
            Point3D startPoint = new Point3D(node1.X, node1.Y, node1.Z);
            Point3D endPoint = new Point3D(node2.X, node2.Y, node2.Z);
            if (m_Extend > 0.0)
            {
                startPoint += new Vector3D(-m_Extend * direction.X, -m_Extend * direction.Y, -m_Extend * direction.Z);
                endPoint += new Vector3D(m_Extend * direction.X, m_Extend * direction.Y, m_Extend * direction.Z);
            }

            Vector3D lineVector = direction * m_LineLength;
            // The end lines take indices 7 and 8 without extensions and 19 and 20 with them.
            int lineIndex = (m_Extend != 0.0) ? 19 : 7;

            // Each line points outward by m_LineLength: this one runs backward from the start
            // point, and the next runs forward from the end point.
            Line line = FEAGraphic.CreateLine(lineIndex, startPoint.X, startPoint.Y, startPoint.Z, startPoint.X - lineVector.X, startPoint.Y - lineVector.Y, startPoint.Z - lineVector.Z);
            owner.design.Entities.Add(line, Helper.WPFUtils.GetMapColor(0.6));

            props.Clear();
            AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2668), props, new int[] { lineIndex });

            lineIndex++;
            Line line2 = FEAGraphic.CreateLine(lineIndex, endPoint.X, endPoint.Y, endPoint.Z, endPoint.X + lineVector.X, endPoint.Y + lineVector.Y, endPoint.Z + lineVector.Z);
            owner.design.Entities.Add(line2, Helper.WPFUtils.GetMapColor(0.7));

            props.Clear();
            AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2672), props, new int[] { lineIndex });

            // Always reports success.
            return true;
        }

        public override void FillDimensions(EntityList aEntityList)
        {
            // Picks the vertical axis from ZVertical; both that axis and its negative are tested
            // below.
            Vector3D axisY = ZVertical ? Vector3D.AxisZ : Vector3D.AxisY;
            Vector3D axisMinusY = ZVertical ? Vector3D.AxisMinusZ : Vector3D.AxisMinusY;

            var dl = m_Pipe.DL;
            Vector3D vector2 = new Vector3D(dl.X, dl.Y, dl.Z);
            vector2.Normalize();

            // The cross product needs a reference that is not parallel to the pipe. When the pipe
            // lies along the vertical axis X is used; otherwise the vertical axis is used.
            Vector3D reference = (vector2.Equals(axisY) || vector2.Equals(axisMinusY)) ? Vector3D.AxisX : axisY;
            Vector3D vector3 = Vector3D.Cross(vector2, reference);
            // This is the offset for the dimension text, perpendicular to the pipe. Its length is
            // the diameter times the sine of the angle between the pipe and the reference, so it
            // equals the diameter only when the pipe is at right angles to that reference.
            vector3 *= -m_Pipe.Diameter;

            double textHeight = 0.02;
            // The dimension plane is spanned by the pipe axis and the offset.
            Plane XZ = new Plane(Point3D.Origin, vector2, vector3);

            var node1 = m_Pipe.Node1.Coor;
            var node2 = m_Pipe.Node2.Coor;

            // The overall node-to-node dimension places its text at the midpoint, shifted by the
            // offset.
            LinearDim dim = new LinearDim(XZ, new Point3D(node1.X, node1.Y, node1.Z), new Point3D(node2.X, node2.Y, node2.Z), new Point3D((node1.X + node2.X) / 2.0 + vector3.X, (node1.Y + node2.Y) / 2.0 + vector3.Y, (node1.Z + node2.Z) / 2.0 + vector3.Z), textHeight);
            aEntityList.Add(dim);

            if (m_Extend > 0.0)
            {
                // Places the extension dimensions 30 percent further from the pipe than the main
                // dimension.
                vector3 *= 1.3;

                Point3D offsetI = new Point3D(node1.X, node1.Y, node1.Z);
                Point3D offsetJ = new Point3D(node2.X, node2.Y, node2.Z);
                offsetI += new Vector3D(-m_Extend * vector2.X, -m_Extend * vector2.Y, -m_Extend * vector2.Z);
                offsetJ += new Vector3D(m_Extend * vector2.X, m_Extend * vector2.Y, m_Extend * vector2.Z);

                // Each extension dimension runs from a node to its shifted end. For example, node1
                // at x=0 with m_Extend 0.2 along x measures from 0 to -0.2.
                LinearDim dim2 = new LinearDim(XZ, new Point3D(node1.X, node1.Y, node1.Z), offsetI, new Point3D((node1.X + offsetI.X) / 2.0 + vector3.X, (node1.Y + offsetI.Y) / 2.0 + vector3.Y, (node1.Z + offsetI.Z) / 2.0 + vector3.Z), textHeight);
                aEntityList.Add(dim2);

                LinearDim dim3 = new LinearDim(XZ, new Point3D(node2.X, node2.Y, node2.Z), offsetJ, new Point3D((node2.X + offsetJ.X) / 2.0 + vector3.X, (node2.Y + offsetJ.Y) / 2.0 + vector3.Y, (node2.Z + offsetJ.Z) / 2.0 + vector3.Z), textHeight);
                aEntityList.Add(dim3);
            }
        }

        public override bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            // Rebuilds first so that the exported design, the group list and m_Extend match the
            // current page values; the result of Build is not checked.
            Build(aFirstPass);

            double meshSize = ((FEASimpleMeshDefinitionPage)meshDefinitionPage).GetMeshSize();
            // Mesh sizes of 1.0 or below are rejected with a message, and no file is written.
            if (meshSize <= 1.0)
            {
                MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1164)));
                return false;
            }

            // The companion files share the script's path and differ only in their extension.
            string iGESFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1136));
            string meshFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1168));
            string meshExportFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(888));

            // Existing outputs are deleted first, so files from an earlier run are not left beside
            // the new ones.
            if (File.Exists(iGESFilename))
            {
                File.Delete(iGESFilename);
            }
            if (File.Exists(meshFilename))
            {
                File.Delete(meshFilename);
            }
            if (File.Exists(meshExportFilename))
            {
                File.Delete(meshExportFilename);
            }
            if (File.Exists(aFilename))
            {
                File.Delete(aFilename);
            }

            // Exports the current design, surfaces and end lines, to the IGES file that the script
            // references below.
            new WriteIGES(new WriteFileParams(owner.design, contentType.GeometryAndTessellation, serializationType.Compressed, false, true, false), iGESFilename).DoWork();

            // The script is written in this order: fixed header lines, the geometry file
            // reference, one line per group, the meshing counts, the mesh size and the output file
            // references.
            StreamWriter writer = new StreamWriter(aFilename, false);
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
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1216));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1220));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1224));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(2828));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1232));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1236));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1152));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(2720));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1240));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1144));
            writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1148), iGESFilename));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1244));

            foreach (FEAGroup group in groups)
            {
                // Empty groups are skipped, so no group line has an empty element list.
                if (group.elements.Count == 0)
                {
                    continue;
                }
                string elements = string.Join(StrategyVisitorWrapper.HiddenString(1248), group.elements);
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(1252) + group.type + StrategyVisitorWrapper.HiddenString(1256) + group.name + StrategyVisitorWrapper.HiddenString(1260) + elements + StrategyVisitorWrapper.HiddenString(1264));
            }

            // These extra fixed lines are written only when extensions exist.
            if (m_Extend > 0.0)
            {
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2956));
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(1152));
            }
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1268));

            double meshFactor = 1.0;
            // Lengths are multiplied by 1000 before dividing, so meshSize is in thousandths of the
            // model length unit. The count covers half the circumference: a diameter of 0.1 with
            // mesh size 10 gives ceil(157.08 / 10) = 16.
            double circumferentialCount = Math.Ceiling(Math.PI * m_Pipe.Diameter * 500.0 * meshFactor / meshSize);
            // Axial count: a run of length 1.0 with mesh size 10 gives 100 divisions.
            double axialCount = Math.Ceiling(m_Pipe.DL.Length * 1000.0 * meshFactor / meshSize);
            double ratio = 1.2;
            // This is the number n of elements, growing by ratio 1.2, needed to span the
            // extension, from size*(r^n - 1)/(r - 1) >= length. With m_Extend 0.2 and mesh size 10
            // it is ln(5)/ln(1.2) = 8.83, rounded up to 9; with no extension it is ln(1) = 0.
            double extendCount = Math.Ceiling(Math.Log(m_Extend * 1000.0 * (ratio - 1.0) / meshSize + 1.0) / Math.Log(ratio));

            // Fewer than three divisions per half circle is rejected: the writer is closed and
            // false is returned, leaving the partly written script.
            if (circumferentialCount < 3.0)
            {
                MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(2752)));
                writer.Close();
                return false;
            }

            if (m_Extend > 0.0)
            {
                // The counts are whole numbers after Math.Ceiling, so plain ToString writes no
                // decimal separator; the ratio and the mesh size use the invariant culture to keep
                // a dot as the separator.
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2960) + circumferentialCount.ToString() + StrategyVisitorWrapper.HiddenString(1276));
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2964) + axialCount.ToString() + StrategyVisitorWrapper.HiddenString(1276));
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2968) + extendCount.ToString(CultureInfo.InvariantCulture) + StrategyVisitorWrapper.HiddenString(2768) + ratio.ToString(CultureInfo.InvariantCulture) + StrategyVisitorWrapper.HiddenString(1276));
            }
            else
            {
                // Without extensions, only the circumferential and axial counts are written.
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2972) + circumferentialCount.ToString() + StrategyVisitorWrapper.HiddenString(1276));
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2976) + axialCount.ToString() + StrategyVisitorWrapper.HiddenString(1276));
            }

            writer.WriteLine(StrategyVisitorWrapper.HiddenString(2844));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1272) + meshSize.ToString(CultureInfo.InvariantCulture) + StrategyVisitorWrapper.HiddenString(1276));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1280));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1284));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1292));
            // The mesh path and the exported mesh path are inserted through the same format
            // string.
            writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), meshFilename));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
            writer.WriteLine(StrategyVisitorWrapper.HiddenString(1296));
            writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), meshExportFilename));
            // Returns true only after the whole script has been written and closed.
            writer.Close();
            return true;
        }

        public override bool WriteAsterExportFiles(string aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            // Delegates to the shared shell export, passing the pipe and the extension length from
            // the last Build.
            return Write2DAsterExportFiles(aFilename, aSolution, aModeOrLoadCaseValue, m_Pipe, m_Extend);
        }

        public override void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            Load2DResults(aMEDFile, m_Pipe, out displacements, out stresses, out strains, out others);
            // Records the extension length with the results, formatted in the current culture,
            // unlike the invariant formatting used in the script.
            results.Add(StrategyVisitorWrapper.HiddenString(2564), m_Extend.ToString());
        }

        public override Dictionary<string, string> GetReportProperties()
        {
            // The report values come from the properties page, cast to the pipe page type created
            // in the constructor.
            return ((FEAPipePropertiesPage)propertiesPage).GetReportProperties();
        }

        public override Dictionary<string, string> GetReportMeshSizeProperties()
        {
            // The mesh size report comes from the mesh page, cast to the simple mesh page type
            // created in the constructor.
            return ((FEASimpleMeshDefinitionPage)meshDefinitionPage).GetReportMeshSizeProperties();
        }
    }
}
