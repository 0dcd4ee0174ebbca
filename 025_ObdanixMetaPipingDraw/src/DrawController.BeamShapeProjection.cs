/*
 * Projects a beam's cross-section, and the stiffeners attached to it, onto an anchor plate and
 * returns them as flat outlines in the plate's own plane. It also draws a section outline as an
 * on-screen overlay. The projection places the local section outline in a plane through the anchor
 * plate node, spanned by the beam's X and Y axes. It then casts a line from each point along the
 * beam direction DL onto the plate plane and maps the hits into the plate's 2D frame. The overlay
 * builds an orthonormal frame from the start-to-current direction, aligns the section outline to
 * the start point, converts it to screen points and draws it through m_MainScene's render context.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using devDept.Geometry;
using Color = System.Drawing.Color;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using MediaPoint3D = System.Windows.Media.Media3D.Point3D;
using GeoVector3D = devDept.Geometry.Vector3D;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Retrieves the beam shape projected on the given anchor plate.
        /// </summary>
        /// <param name="aModel">The model.</param>
        /// <param name="aAnchorPlate">The anchor plate.</param>
        /// <param name="aBeam">The beam.</param>
        /// <param name="aStiffeners">The stiffener shapes projected on the anchor plate.</param>
        /// <returns>The projected beam shape.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Shape GetBeamShapeProjectedOnAnchorPlate(Model aModel, AnchorPlate aAnchorPlate
            , Beam aBeam, out List<Shape> aStiffeners)
        {
            // Assigned before any other work, so the caller always gets a list; it stays empty
            // when StiffenerHelper yields no shapes.
            aStiffeners = new List<Shape>();

            // These two axes follow the model's vertical convention, +Z/−Z when ZVertical and
            // +Y/−Y otherwise, and serve only as inputs to GetGlobalAxis.
            GeoVector3D lAPDirWidth = aModel.ZVertical
                ? GeoVector3D.AxisZ
                : GeoVector3D.AxisY;

            GeoVector3D lAPDirPositionX = aModel.ZVertical
                ? GeoVector3D.AxisMinusZ
                : GeoVector3D.AxisMinusY;

            // These initial values are overwritten by GetLocalAxesAtRestraint's out parameters.
            var lLocalX = new Vector3D();
            var lLocalY = new Vector3D();
            var lLocalZ = new Vector3D();
            aModel.GetLocalAxesAtRestraint(aAnchorPlate, out lLocalX, out lLocalY, out lLocalZ);

            // Only the local X and Y span the plate plane; normalizing them puts lAnchorPlate2 and
            // lAnchorPlate3 one unit from the node.
            lLocalX.Normalize();
            lLocalY.Normalize();
            // The beam X and Y span the beam plane, and the normalized DL is the direction every
            // section point is cast along.
            GetGlobalAxis(aBeam, lAPDirWidth, lAPDirPositionX, out var lBeamX, out var lBeamY, false);
            var lBeamZ = aBeam.DL;
            lBeamZ.Normalize();
            var lOrigin = new Point3D(0, 0, 0);
            var lXDir = new Point3D(1, 0, 0);
            var lYDir = new Point3D(0, 1, 0);
            var lXYPlane = new Plane(lOrigin, lXDir, lYDir);

            // The beam plane passes through the anchor plate node
            var lAnchorPlate0 = aAnchorPlate.Node.Coor;
            // Because this plane contains the node, the placed section is the beam cross-section
            // at the anchor plate. If DL matches the plate normal, this plane coincides with the
            // plate plane, and each projected point equals its section point.
            var lBeamPlane = new Plane(
                new Point3D(lAnchorPlate0.X, lAnchorPlate0.Y, lAnchorPlate0.Z),
                new Point3D(lAnchorPlate0.X + lBeamX.X, lAnchorPlate0.Y + lBeamX.Y, lAnchorPlate0.Z + lBeamX.Z),
                new Point3D(lAnchorPlate0.X + lBeamY.X, lAnchorPlate0.Y + lBeamY.Y, lAnchorPlate0.Z + lBeamY.Z));

            // The anchor plate plane is created
            var lAnchorPlate1 = new Point3D(
                lAnchorPlate0.X,
                lAnchorPlate0.Y,
                lAnchorPlate0.Z);
            var lAnchorPlate2 = new Point3D(
                lAnchorPlate0.X + lLocalX.X,
                lAnchorPlate0.Y + lLocalX.Y,
                lAnchorPlate0.Z + lLocalX.Z);
            var lAnchorPlate3 = new Point3D(
                lAnchorPlate0.X + lLocalY.X,
                lAnchorPlate0.Y + lLocalY.Y,
                lAnchorPlate0.Z + lLocalY.Z);
            var lAnchorPlatePlane = new Plane(lAnchorPlate1, lAnchorPlate2, lAnchorPlate3);

            // from the anchor plate plane to the XY plane
            Transformation lMatrix = new Align3D(lAnchorPlatePlane, lXYPlane);
            // from the XY plane to the beam plane
            Transformation lBeamMatrix = new Align3D(lXYPlane, lBeamPlane);

            // The outline is built in the local XY plane, which is why lBeamMatrix is applied to
            // each point below.
            var lBeamSection = Shape.CreateLocalBeamSection(aBeam.Section, 0, 16);

            // Section points are transformed into the beam plane
            var lShapePointsBeam = new List<Point3D>();
            foreach (var lApoint in lBeamSection)
            {
                // TransformBy changes the point it is called on, so a new Point3D is transformed
                // and collected for each outline point.
                var lPoint3D = new Point3D(lApoint.X, lApoint.Y, lApoint.Z);
                lPoint3D.TransformBy(lBeamMatrix);
                lShapePointsBeam.Add(lPoint3D);
            }

            // The plane is passed to LineInterPlan as its four equation coefficients, computed
            // once for all section points.
            var lAPPlaneEq = lAnchorPlatePlane.Equation.ToArray();

            // line intersections along the beam direction represent
            // the projected points of the beam on the anchor plate
            var lShapeProjectedPoints = new List<MediaPoint3D>();
            var lLineInterPoint = new MediaPoint3D();
            foreach (var lShapePoints in lShapePointsBeam)
            {
                // Each line is given by two points: the section point and the point one unit
                // further along the beam direction.
                var lLinePoint = new MediaPoint3D(lShapePoints.X, lShapePoints.Y, lShapePoints.Z);
                var lLinePointDirection =
                    new MediaPoint3D(lShapePoints.X + lBeamZ.X, lShapePoints.Y + lBeamZ.Y,
                        lShapePoints.Z + lBeamZ.Z);
                if (Obdanix.Helper.Geometry.LineInterPlan(lLinePoint, lLinePointDirection,
                    lAPPlaneEq[0], lAPPlaneEq[1],
                    lAPPlaneEq[2], lAPPlaneEq[3], 0.001, out lLineInterPoint))
                {
                    // Points for which LineInterPlan reports no intersection are dropped, so the
                    // projected shape can have fewer points than the section outline.
                    lShapeProjectedPoints.Add(lLineInterPoint);
                }
            }

            // the projected points are expressed in the anchor plate plane
            var lProjectedBeamShape = new Shape();
            foreach (var lPoint in lShapeProjectedPoints)
            {
                // lMatrix takes the plate plane to XY, so the plate-local X and Y are kept and Z
                // is set to exactly 0 to give a flat shape.
                var lPoint3D = new Point3D(lPoint.X, lPoint.Y, lPoint.Z);
                lPoint3D.TransformBy(lMatrix);
                lProjectedBeamShape.Add(new MediaPoint3D(lPoint3D.X, lPoint3D.Y, 0));
            }

            // the stiffeners are projected the same way
            foreach (var lStiffener in StiffenerHelper.CreateStiffenerShapesLocalToBeam(aAnchorPlate, aBeam, true, false))
            {
                // Each stiffener goes through the same steps as the beam outline: placed with
                // lBeamMatrix, cast along the beam direction, then flattened with lMatrix.
                var lStiffenerPointsBeam = new List<Point3D>();
                foreach (var lPoint in lStiffener)
                {
                    var lPoint3D = new Point3D(lPoint.X, lPoint.Y, lPoint.Z);
                    lPoint3D.TransformBy(lBeamMatrix);
                    lStiffenerPointsBeam.Add(lPoint3D);
                }

                // This is the same plate plane equation as lAPPlaneEq, recomputed for each
                // stiffener.
                var lStiffenerPlaneEq = lAnchorPlatePlane.Equation.ToArray();
                var lStiffenerProjectedPoints = new List<MediaPoint3D>();
                var lStiffenerInterPoint = new MediaPoint3D();
                foreach (var lPoint in lStiffenerPointsBeam)
                {
                    var lLinePoint = new MediaPoint3D(lPoint.X, lPoint.Y, lPoint.Z);
                    var lLinePointDirection =
                        new MediaPoint3D(lPoint.X + lBeamZ.X, lPoint.Y + lBeamZ.Y, lPoint.Z + lBeamZ.Z);
                    if (Obdanix.Helper.Geometry.LineInterPlan(lLinePoint, lLinePointDirection,
                        lStiffenerPlaneEq[0], lStiffenerPlaneEq[1],
                        lStiffenerPlaneEq[2], lStiffenerPlaneEq[3], 0.001, out lStiffenerInterPoint))
                    {
                        lStiffenerProjectedPoints.Add(lStiffenerInterPoint);
                    }
                }

                var lProjectedStiffenerShape = new Shape();
                foreach (var lPoint in lStiffenerProjectedPoints)
                {
                    var lPoint3D = new Point3D(lPoint.X, lPoint.Y, lPoint.Z);
                    lPoint3D.TransformBy(lMatrix);
                    lProjectedStiffenerShape.Add(new MediaPoint3D(lPoint3D.X, lPoint3D.Y, 0));
                }

                // One shape is added per stiffener, in the helper's order; a shape with no
                // intersections is still added, empty.
                aStiffeners.Add(lProjectedStiffenerShape);
            }

            return lProjectedBeamShape;
        }

        /// <summary>
        /// Draws the outline of the section at the start point, perpendicular to the drawing direction.
        /// </summary>
        /// <param name="aSection">The section.</param>
        /// <param name="aStartPoint">The start point.</param>
        /// <param name="aCurrentPoint">The current point.</param>
        /// <param name="aXDir">The X direction of the section.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlaySection(Section aSection, Point3D aStartPoint, Point3D aCurrentPoint, Vector3D aXDir)
        {
            // Without a valid main scene nothing is drawn, and no render state is changed.
            if (!TokenizerProcessDescriptor.ValidateExporter(220))
            {
                return;
            }
            if (aCurrentPoint == null || aStartPoint == null)
            {
                return;
            }

            // The render state is set before the direction and section checks, so the later early
            // returns leave these settings in place.
            m_MainScene.RenderContext.SetColorWireframe(Color.Black, false);
            m_MainScene.RenderContext.SetState(default(devDept.Graphics.depthStencilStateType));
            // The line width is multiplied by ScreenScale, so the outline keeps one scaled unit of
            // thickness.
            m_MainScene.RenderContext.SetLineSize(1f * ScreenScale, true, false);

            // the drawing direction is the Z axis of the section
            Vector3D lZDir = new Vector3D(aCurrentPoint.X - aStartPoint.X, aCurrentPoint.Y - aStartPoint.Y,
                aCurrentPoint.Z - aStartPoint.Z);
            // Identical start and current points give a zero direction, and normalizing it would
            // produce NaN components, so nothing is drawn.
            if (lZDir.LengthSquared == 0)
            {
                return;
            }
            lZDir.Normalize();

            // without an X direction, the vertical axis is used unless it is parallel to the drawing direction
            if (Vector3D.Equals(aXDir, NullVector))
            {
                Vector3D lVertical = model.ZVertical
                    ? AxisZ
                    : AxisY;
                if (Obdanix.Helper.Geometry.Equal(lVertical.X, lVertical.Y, lVertical.Z, lZDir.X, lZDir.Y, lZDir.Z, 0.0001)
                    || Obdanix.Helper.Geometry.Equal(lVertical.X, lVertical.Y, lVertical.Z, -lZDir.X, -lZDir.Y, -lZDir.Z, 0.0001))
                {
                    aXDir = model.ZVertical
                        ? AxisX
                        : AxisZ;
                }
                else
                {
                    aXDir = lVertical;
                }
            }
            // Vector3D is a struct, so normalizing and reassigning aXDir does not change the
            // caller's value.
            aXDir.Normalize();

            // A supplied X direction parallel to the drawing direction, within 0.0001 per
            // component, cannot span a section plane, so the method returns.
            if (Obdanix.Helper.Geometry.Equal(aXDir.X, aXDir.Y, aXDir.Z, lZDir.X, lZDir.Y, lZDir.Z, 0.0001)
                || Obdanix.Helper.Geometry.Equal(aXDir.X, aXDir.Y, aXDir.Z, -lZDir.X, -lZDir.Y, -lZDir.Z, 0.0001))
            {
                return;
            }

            // calculate the Y vector using the product of Z and X
            Vector3D lYDir = Vector3D.CrossProduct(lZDir, aXDir);
            lYDir.Normalize();
            // X is rebuilt from Y and Z so the frame is exactly orthogonal. Example: Z =
            // (1,0,1)/√2 and X = (0,0,1) give Y = (0,−1,0) and then X = (−1,0,1)/√2, whose dot
            // product with Z is 0.
            aXDir = Vector3D.CrossProduct(lYDir, lZDir);

            var lStartPointForXY = new Point3D(aStartPoint.X, aStartPoint.Y, aStartPoint.Z);
            var lXPoint = new Point3D(aStartPoint.X + aXDir.X, aStartPoint.Y + aXDir.Y, aStartPoint.Z + aXDir.Z);
            var lYPoint = new Point3D(aStartPoint.X + lYDir.X, aStartPoint.Y + lYDir.Y, aStartPoint.Z + lYDir.Z);
            // The plane's normal lies along the drawing direction, so the outline is drawn
            // perpendicular to it and centered on the start point.
            var lSectionPlane = new Plane(lStartPointForXY, lXPoint, lYPoint);

            var lXYPlane = new Plane(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0));
            Transformation lMatrix = new Align3D(lXYPlane, lSectionPlane);

            var lScreenPoints = new List<Point3D>();
            Shape lSectionShape;
            // Pipe sections are drawn as a circle of half the diameter; sections that are neither
            // PipeSection nor BeamSection are not drawn.
            PipeSection lPipeSection = aSection as PipeSection;
            if (lPipeSection != null)
            {
                lSectionShape = Shape.CreateLocalCircleShape(lPipeSection.Diameter / 2, 0, 16);
            }
            else
            {
                BeamSection lBeamSection = aSection as BeamSection;
                if (lBeamSection == null)
                {
                    return;
                }
                lSectionShape = Shape.CreateLocalBeamSection(lBeamSection, 0, 16);
            }

            // draw overlay section
            foreach (var lPoint in lSectionShape)
            {
                var lPoint3D = new Point3D(lPoint.X, lPoint.Y, lPoint.Z);
                lPoint3D.TransformBy(lMatrix);
                // Each placed point is converted to screen coordinates, and DrawLineLoop then
                // joins the last point back to the first.
                lScreenPoints.Add(m_MainScene.WorldToScreen(lPoint3D.X, lPoint3D.Y, lPoint3D.Z));
            }

            m_MainScene.RenderContext.DrawLineLoop(lScreenPoints.ToArray());
        }
    }
}
