using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Geometry.Entities;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    /// <summary>
    /// Solid model of a concentric reducer: the wall, in four quarters, narrows from the large end
    /// at node 1 to the small end at node 2; meshed and solved as the solid pipe is.
    /// </summary>
    public class FEABrickReducerConfiguration : FEACommonConfiguration
    {
        private Reducer reducer;
        private double extend;

        public FEABrickReducerConfiguration(FEABaseTemplate aTemplate, string aName) : base(aTemplate, aName)
        {
        }

        public FEABrickReducerConfiguration(FEABaseTemplate aTemplate, string aName, Reducer aReducer) : base(aTemplate, aName)
        {
            reducer = aReducer;
            CreatePages(new FEABrickReducerPropertiesPage(aTemplate.application, aTemplate.onPropertyChanged), new FEABrickMeshDefinitionPage(aTemplate.onMeshing));
        }

        public override bool Build(bool aFirstPass)
        {
            owner.design.Focus();
            owner.design.Clear();
            groups.Clear();

            extend = ((FEABrickReducerPropertiesPage)propertiesPage).GetExtend();

            var node1 = reducer.Node1.Coor;
            var origin = new Point3D(node1.X, node1.Y, node1.Z);
            var dl = reducer.DL;
            var direction = new Vector3D(dl.X, dl.Y, dl.Z);
            direction.Normalize();
            double length = dl.Length;
            double largeRadius = reducer.Diameter / 2;
            double smallRadius = reducer.Section2 != null ? reducer.Section2.Diameter / 2 : largeRadius;
            // The wall narrows by the difference of the radii over the length.
            double draftAngle = length == 0 ? 0 : Math.Atan((largeRadius - smallRadius) / length);

            var plane = new Plane(origin, direction);
            var outerArc = new GArc(plane, new Point2D(0, 0), largeRadius, 0, Math.PI / 2);
            var innerArc = new GArc(plane, new Point2D(0, 0), largeRadius - reducer.Thickness, 0, Math.PI / 2);
            innerArc.Reverse();
            var firstLine = new GLine(outerArc.EndPoint, innerArc.StartPoint);
            var secondLine = new GLine(innerArc.EndPoint, outerArc.StartPoint);
            var quarter = new Region(new CompositeCurve(new IGCurve[] { outerArc, firstLine, innerArc, secondLine }));

            var entities = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                Brep solid = quarter.ExtrudeAsBrep(length, draftAngle);
                solid.EntityData = 1;
                owner.design.Entities.Add(solid, WPFUtils.GetMapColor(0.2));
                entities.Add(i + 1);
                quarter = (Region)quarter.Clone();
                quarter.Rotate(Math.PI / 2, direction, origin);
            }

            var properties = new Dictionary<string, string>();
            properties.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), reducer.Material.Name);
            FEAGroup volumeGroup = AddGroup(StrategyVisitorWrapper.HiddenString(2204), StrategyVisitorWrapper.HiddenString(2568), properties, entities.ToArray());
            volumeGroup.visible = false;
            volumeGroup.enable = false;
            return true;
        }

        public override void FillDimensions(EntityList aEntityList)
        {
            Vector3D upAxis = ZVertical ? Vector3D.AxisZ : Vector3D.AxisY;
            var dl = reducer.DL;
            var direction = new Vector3D(dl.X, dl.Y, dl.Z);
            direction.Normalize();
            Vector3D offset = Vector3D.Cross(direction, direction.Equals(upAxis) ? Vector3D.AxisX : upAxis);
            offset *= -reducer.Diameter;
            var plane = new Plane(Point3D.Origin, direction, offset);
            var node1 = reducer.Node1.Coor;
            var node2 = reducer.Node2.Coor;
            aEntityList.Add(new LinearDim(plane, new Point3D(node1.X, node1.Y, node1.Z), new Point3D(node2.X, node2.Y, node2.Z),
                new Point3D((node1.X + node2.X) / 2 + offset.X, (node1.Y + node2.Y) / 2 + offset.Y, (node1.Z + node2.Z) / 2 + offset.Z), 0.02));
        }

        public override bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            Build(aFirstPass);

            double meshSize = ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetMeshSize();
            int thicknessNumber = ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetThicknessNumber();
            string geometryFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1136));
            string meshFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1168));
            foreach (string file in new[] { geometryFilename, meshFilename, aFilename })
            {
                if (File.Exists(file))
                    File.Delete(file);
            }

            new WriteIGES(new WriteFileParams(owner.design, (devDept.Serialization.contentType)3, (devDept.Serialization.serializationType)0, false, true, false), geometryFilename).DoWork();

            // Same divisions as the solid pipe, round the large end and along the reducer.
            double circumferenceSegments = Math.Ceiling(Math.PI * reducer.Diameter * 250 / meshSize);
            double lengthSegments = Math.Ceiling(reducer.DL.Length * 1000 / meshSize);
            if (circumferenceSegments < 3)
            {
                MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(2752)));
                return false;
            }
            using (var writer = new StreamWriter(aFilename, false))
            {
                writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1148), geometryFilename));
                foreach (FEAGroup group in groups)
                {
                    if (group.elements.Count == 0)
                        continue;
                    writer.WriteLine(StrategyVisitorWrapper.HiddenString(1252) + group.type + StrategyVisitorWrapper.HiddenString(1256) + group.name
                        + StrategyVisitorWrapper.HiddenString(1260) + string.Join(StrategyVisitorWrapper.HiddenString(1248), group.elements) + StrategyVisitorWrapper.HiddenString(1264));
                }
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2928) + circumferenceSegments + StrategyVisitorWrapper.HiddenString(1276));
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2932) + lengthSegments + StrategyVisitorWrapper.HiddenString(1276));
                writer.WriteLine(StrategyVisitorWrapper.HiddenString(2936) + (thicknessNumber + 1) + StrategyVisitorWrapper.HiddenString(1276));
                writer.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), meshFilename));
            }
            return true;
        }

        public override bool WriteAsterExportFiles(string aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            return Write3DAsterExportFiles(aFilename, aSolution, aModeOrLoadCaseValue, reducer, extend);
        }

        public override void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            Load3DResults(aMEDFile, reducer, out displacements, out stresses, out strains, out others);
        }

        public override Dictionary<string, string> GetReportProperties()
        {
            return ((FEABrickReducerPropertiesPage)propertiesPage).GetReportProperties();
        }

        public override Dictionary<string, string> GetReportMeshSizeProperties()
        {
            return ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetReportMeshSizeProperties();
        }
    }
}
