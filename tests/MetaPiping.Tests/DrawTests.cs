using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Xunit;
using Color = System.Drawing.Color;
using GPoint3D = devDept.Geometry.Point3D;
using GVector3D = devDept.Geometry.Vector3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace MetaPiping.Tests
{
    // The drawing part's logic under the 3D view: meshes, superposition, beam end cuts, beam
    // colours and section outlines, through the DrawController the Draw plug-in creates.
    public class DrawTests
    {
        private static Node At(string name, double x, double y, double z) => new Node(name) { Coor = new Point3D(x, y, z) };

        private static T Join<T>(T element, Node node1, Node node2) where T : Element
        {
            element.Node1 = node1;
            element.Node2 = node2;
            element.DL = node2.Coor - node1.Coor;
            node1.Elements.Add(element);
            node2.Elements.Add(element);
            return element;
        }

        private static Pipe PipeOf(Node node1, Node node2, double diameter)
        {
            Pipe pipe = Join(new Pipe(), node1, node2);
            pipe.Section = new PipeSection();
            pipe.Section.SetGeometry(diameter, diameter / 10);
            return pipe;
        }

        [Fact]
        public void CylinderMeshWrapsItsAxisAtTheRadius()
        {
            Mesh mesh = MeshGenerator.CreateCylinderMesh(new Point3D(1, 1, 0), new Vector3D(0, 0, 2), 0.5, 16);
            Assert.NotEmpty(mesh.Triangles);
            double[] radii = mesh.Vertices.Select(v => Math.Sqrt((v.X - 1) * (v.X - 1) + (v.Y - 1) * (v.Y - 1))).ToArray();
            Assert.All(radii, r => Assert.True(r <= 0.5 + 1e-9));
            Assert.Equal(0.5, radii.Max(), 6);
            Assert.Equal(0, mesh.Vertices.Min(v => v.Z), 6);
            Assert.Equal(2, mesh.Vertices.Max(v => v.Z), 6);
        }

        [Fact]
        public void BendMeshStaysOnItsTorus()
        {
            // A 90° bend of radius 1 and pipe radius 0.1 from (0,0,0) along X, turning to Y.
            List<GPoint3D> path = new List<GPoint3D> { new GPoint3D(0, 0, 0), new GPoint3D(1, 1, 0) };
            Mesh mesh = MeshGenerator.CreateBendMesh(path, Math.PI / 2, 1, new GVector3D(1, 0, 0), new GVector3D(0, 1, 0), 0.1, 16, 15);
            Assert.NotEmpty(mesh.Triangles);
            GPoint3D center = new GPoint3D(0, 1, 0);
            foreach (GPoint3D v in mesh.Vertices)
            {
                double inPlane = Math.Sqrt((v.X - center.X) * (v.X - center.X) + (v.Y - center.Y) * (v.Y - center.Y));
                double tube = Math.Sqrt((inPlane - 1) * (inPlane - 1) + v.Z * v.Z);
                Assert.True(tube <= 0.1 + 1e-6, "vertex off the tube: " + v);
            }
            Assert.Contains(mesh.Vertices, v => v.Y > 0.99 && v.X > 0.89);
        }

        [Fact]
        public void LargerCoaxialPipeHidesTheSmallerOne()
        {
            Pipe outer = PipeOf(At("10", 0, 0, 0), At("20", 4, 0, 0), 0.4);
            Pipe inner = PipeOf(At("30", 1, 0, 0), At("40", 3, 0, 0), 0.1);
            Pipe apart = PipeOf(At("50", 0, 5, 0), At("60", 4, 5, 0), 0.1);
            List<Element> outers = SuperpositionHelper.DetectMasquingElements(new List<Element> { inner, outer, apart }, out List<Element> inners);
            Assert.Equal(new Element[] { outer }, outers);
            Assert.Equal(new Element[] { inner }, inners);
        }

        [Fact]
        public void PipesThatOnlyMeetEndToEndOrMatchInSizeHideNothing()
        {
            Node shared = At("20", 2, 0, 0);
            Pipe first = PipeOf(At("10", 0, 0, 0), shared, 0.4);
            Pipe next = PipeOf(shared, At("30", 4, 0, 0), 0.1);
            Assert.Empty(SuperpositionHelper.DetectMasquingElements(new List<Element> { first, next }, out List<Element> inners));
            Assert.Empty(inners);

            Pipe same = PipeOf(At("40", 0, 0, 0), At("50", 2, 0, 0), 0.4);
            Assert.Empty(SuperpositionHelper.DetectMasquingElements(new List<Element> { first, same }, out inners));
            Assert.Empty(inners);
        }

        private static Beam BeamOf(Node node1, Node node2)
        {
            Beam beam = Join(new Beam(), node1, node2);
            beam.XDir = new Vector3D(0, 0, 1);
            beam.Section = new BeamSection(-1, "IPE300") { Type = BeamSectionType.I, H = 0.3, B = 0.15, Tf = 0.01, Tw = 0.007, Description = "IPE300" };
            beam.Material = new RegularMaterial { Description = "S235" };
            return beam;
        }

        [Fact]
        public void MiteredBeamEndIsStretchedByTheHalfAngle()
        {
            Node corner = At("20", 1, 0, 0);
            Beam first = BeamOf(At("10", 0, 0, 0), corner);
            Beam second = BeamOf(corner, At("30", 1, 1, 0));
            first.Extremity2 = BeamExtremity.Miter;
            first.Extremity2Beam = second;
            DrawController draw = new DrawController();

            draw.FindBeamExtremityScales(first, 2, true, out double scaleX, out double scaleY);
            Assert.Equal(Math.Sqrt(2), scaleX, 6);
            Assert.Equal(1, scaleY, 6);

            // A mitered end with no neighbour, and a plain end, are cut square.
            first.Extremity2Beam = null;
            draw.FindBeamExtremityScales(first, 2, true, out scaleX, out scaleY);
            Assert.Equal((1.0, 1.0), (scaleX, scaleY));
            first.Extremity2Beam = second;
            first.Extremity2 = BeamExtremity.None;
            draw.FindBeamExtremityScales(first, 2, true, out scaleX, out scaleY);
            Assert.Equal((1.0, 1.0), (scaleX, scaleY));
        }

        [Fact]
        public void BeamColourComesFromItsSectionAndMaterialThenItsLayer()
        {
            DrawController draw = new DrawController();
            draw.AddBeamSectionColors(new Dictionary<string, Color> { { "IPE300S235", Color.Red }, { "SupportsHEA200S235", Color.Blue } });
            // Colours already in the table are kept.
            draw.AddBeamSectionColors(new Dictionary<string, Color> { { "IPE300S235", Color.Green } });

            Beam beam = BeamOf(At("10", 0, 0, 0), At("20", 1, 0, 0));
            Color color = Color.White;
            draw.ModifyElementColor(beam, "Supports", ref color);
            Assert.Equal(Color.Red, color);

            beam.Section.Description = "HEA200";
            color = Color.White;
            draw.ModifyElementColor(beam, "Supports", ref color);
            Assert.Equal(Color.Blue, color);

            // Not a beam: the colour stays; a beam without a section type is black.
            color = Color.White;
            draw.ModifyElementColor(PipeOf(At("30", 0, 0, 0), At("40", 1, 0, 0), 0.1), "Supports", ref color);
            Assert.Equal(Color.White, color);
            beam.Section.Type = BeamSectionType.NonStandard;
            draw.ModifyElementColor(beam, "Supports", ref color);
            Assert.Equal(Color.Black, color);
        }

        [Fact]
        public void TopStiffenersOfAnIBeamStandOnItsWeb()
        {
            Beam beam = BeamOf(At("10", 0, 0, 0), At("20", 0, 0, 1));
            AnchorPlate plate = new AnchorPlate();
            Assert.Empty(StiffenerHelper.CreateStiffenerShapesLocalToBeam(plate, beam, false));

            plate.Stiffener = new Stiffener
            {
                Configuration = StiffenerConfiguration.TOP_ONLY, Height = 0.2, WebThickness = 0.008,
                WebNegativeXBottomLength = 0.1, WebNegativeXTopLength = 0.05, WebPositiveXBottomLength = 0.1, WebPositiveXTopLength = 0.05
            };
            List<Shape> shapes = StiffenerHelper.CreateStiffenerShapesLocalToBeam(plate, beam, false);
            Assert.Equal(new[] { DrawResources.DrawStiffenerWebNegativeXBottomShapeName, DrawResources.DrawStiffenerWebNegativeXTopShapeName,
                DrawResources.DrawStiffenerWebPositiveXBottomShapeName, DrawResources.DrawStiffenerWebPositiveXTopShapeName }, shapes.Select(sh => sh.Name));
            // From the flange at half the height (0.15) out by the bottom length, the web's
            // stiffener thickness wide, at the foot of the stiffener.
            Assert.Equal(0.15, shapes[0].Min(p => p.X), 9);
            Assert.Equal(0.25, shapes[0].Max(p => p.X), 9);
            Assert.Equal(0.008, shapes[0].Max(p => p.Y) - shapes[0].Min(p => p.Y), 9);
            Assert.All(shapes[1], p => Assert.Equal(0.2, p.Z, 9));

            // A layout the section has no stiffeners for gives no shapes.
            beam.Section.Type = BeamSectionType.Round;
            Assert.Empty(StiffenerHelper.CreateStiffenerShapesLocalToBeam(plate, beam, false));
        }

        [Fact]
        public void ExtraFlangeStiffenersOfAnHBeamDrawnIn2DHaveTheirTopLength()
        {
            Beam beam = BeamOf(At("10", 0, 0, 0), At("20", 0, 0, 1));
            beam.Section.Type = BeamSectionType.H;
            AnchorPlate plate = new AnchorPlate();
            plate.Stiffener = new Stiffener
            {
                Configuration = StiffenerConfiguration.MIDDLE_WITH_EXTRA, Height = 0.2, WebThickness = 0.008, FlangeThickness = 0.01,
                FlangePositiveYTopLength = 0.05, FlangeNegativeYTopLength = 0.05
            };
            // Drawn in 2D and extended to the beam axis: every top outline, upper and lower, is as
            // long as the set top length.
            List<Shape> shapes = StiffenerHelper.CreateStiffenerShapesLocalToBeam(plate, beam, true, true);
            foreach (string name in new[] { DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName, DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName,
                DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName })
            {
                Shape top = shapes.Single(sh => sh.Name == name);
                Assert.Equal(0.05, top.Max(p => p.Y) - top.Min(p => p.Y), 9);
            }
        }

        [Fact]
        public void SectionOutlineFollowsTheSectionType()
        {
            BeamSection section = new BeamSection(-1, "I") { Type = BeamSectionType.I, H = 0.3, B = 0.2, Tf = 0.02, Tw = 0.01 };
            List<ICurve> curves = DrawController.GetLocalBeamCurves(section, 1, 2, null, null);
            Assert.Equal(6, curves.Count);
            // Half sizes: the flanges' mid-lines lie at x = ±(0.15 - 0.01), moved by the offset.
            Line first = (Line)curves[0];
            Assert.Equal(1 - 0.14, first.StartPoint.X, 9);
            Assert.Equal(2 - 0.1, first.StartPoint.Y, 9);

            section.Type = BeamSectionType.NonStandard;
            Assert.Empty(DrawController.GetLocalBeamCurves(section, 0, 0, null, null));
        }
    }
}
