/*
 * Draws a two-dimensional view of an anchor plate and its attached beam onto a WPF canvas. The
 * method builds two plane alignments, one from the restraint's local axes and one from the beam's
 * axes, and passes the plate outline and hole positions through both. It then fits the plate
 * extents, plus a 2.5% margin, into the canvas with one uniform scale. Every drawing call shares
 * that scale, the offsets and the lower-left corner, so the outline, holes, axis arrows, stiffener
 * lines and section curves line up. Stiffener and section points get small discs labelled with
 * their coordinates in the model's length unit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using System.Windows.Media.Media3D;
using Obdanix.Engine3D;
using Obdanix.Treeview;
using System.Runtime.CompilerServices;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Viewport = devDept.Graphics.Rectangle;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Model = Obdanix.MetaPiping.Core.Model;
using System.Linq;

namespace Obdanix.MetaPiping.Draw {
    public partial class DrawController {
        /// <summary>
        /// aColor and aLineThickness style the plate, holes and section curves; stiffener lines are
        /// always blue, and the axis arrows are red and green at thickness 1.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void DrawSingleLineBeamWithAnchorPlate ( Model aModel, AnchorPlate aAnchorPlate, Beam aBeam, Canvas aCanvas, SolidColorBrush aColor, double aLineThickness ) {
            // Formats a disc label: both values are converted from MKS into the model's length
            // unit and, when round is set, rounded to 4 decimals; only the diagonal points on arcs
            // ask for rounding.
            string CoordinateLabel ( double x, double y, bool round ) {
                double cx = aModel.Units.ConvertFromMKS ( UNIT.Length, x );
                double cy = aModel.Units.ConvertFromMKS ( UNIT.Length, y );
                if ( round ) {
                    cx = Math.Round ( cx, 4 );
                    cy = Math.Round ( cy, 4 );
                }
                return String.Format ( "X: {0}, Y: {1} ({2})", cx, cy, aModel.Units.GetUnitLabel ( UNIT.Length ) );
            }

            // The vertical direction follows the model's convention, Z when ZVertical is set and Y
            // otherwise, and both directions are handed to GetGlobalAxis to obtain the beam axes L
            // and M.
            devDept.Geometry.Vector3D up = aModel.ZVertical ? devDept.Geometry.Vector3D.AxisZ : devDept.Geometry.Vector3D.AxisY;
            devDept.Geometry.Vector3D down = aModel.ZVertical ? devDept.Geometry.Vector3D.AxisMinusZ : devDept.Geometry.Vector3D.AxisMinusY;
            Vector3D A = new Vector3D (), B = new Vector3D (), C = new Vector3D ();
            aModel.GetLocalAxesAtRestraint ( aAnchorPlate, out A, out B, out C );
            // Only A and B are normalized because only they span the restraint plane R; C is not
            // used afterwards.
            A.Normalize ();
            B.Normalize ();
            Vector3D L = new Vector3D ();
            Vector3D M = new Vector3D ();
            this.GetGlobalAxis ( aBeam, up, down, out L, out M, false );
            // G is the global XY plane, P spans L and M at the plate node, and R spans A and B at
            // the same node.
            Plane G = new Plane ( new Point3D ( 0.0, 0.0, 0.0 ), new Point3D ( 1.0, 0.0, 0.0 ), new Point3D ( 0.0, 1.0, 0.0 ) );
            Plane P = new Plane ( new Point3D ( aAnchorPlate.Node.Coor.X, aAnchorPlate.Node.Coor.Y, aAnchorPlate.Node.Coor.Z ), new Point3D ( aAnchorPlate.Node.Coor.X + L.X, aAnchorPlate.Node.Coor.Y + L.Y, aAnchorPlate.Node.Coor.Z + L.Z ), new Point3D ( aAnchorPlate.Node.Coor.X + M.X, aAnchorPlate.Node.Coor.Y + M.Y, aAnchorPlate.Node.Coor.Z + M.Z ) );
            Plane R = new Plane ( new Point3D ( aAnchorPlate.Node.Coor.X, aAnchorPlate.Node.Coor.Y, aAnchorPlate.Node.Coor.Z ), new Point3D ( aAnchorPlate.Node.Coor.X + A.X, aAnchorPlate.Node.Coor.Y + A.Y, aAnchorPlate.Node.Coor.Z + A.Z ), new Point3D ( aAnchorPlate.Node.Coor.X + B.X, aAnchorPlate.Node.Coor.Y + B.Y, aAnchorPlate.Node.Coor.Z + B.Z ) );
            // A plate point given in XY is first carried onto the restraint plane R, and then P is
            // aligned back onto XY, which yields the point's coordinates in the beam's L-M plane;
            // the two transforms must be applied in this order.
            Transformation toLocal = new Align3D ( G, R );
            Transformation toDrawing = new Align3D ( P, G );

            // An infinite p1l, p1r, p2t or p2b counts as zero, so the extents below stay finite
            // and the scale cannot collapse to zero.
            double c = aAnchorPlate.p1l == Double.PositiveInfinity ? 0 : aAnchorPlate.p1l;
            double d = aAnchorPlate.p1r == Double.PositiveInfinity ? 0 : aAnchorPlate.p1r;
            double e = aAnchorPlate.p2t == Double.PositiveInfinity ? 0 : aAnchorPlate.p2t;
            double f = aAnchorPlate.p2b == Double.PositiveInfinity ? 0 : aAnchorPlate.p2b;

            // k, l, m and n are the left, bottom, right and top extents in plate coordinates
            // relative to AttachCG. Each takes the further of the bare offset and half the plate
            // size plus that offset; with bp = 200, c = 10 and AttachCG.X = 0, k = min(-10, -110)
            // = -110.
            double k = Math.Min ( -c - aAnchorPlate.AttachCG.X, -aAnchorPlate.bp / 2 - c - aAnchorPlate.AttachCG.X );
            double l = Math.Min ( -f - aAnchorPlate.AttachCG.Y, -aAnchorPlate.hp / 2 - f - aAnchorPlate.AttachCG.Y );
            double m = Math.Max ( d - aAnchorPlate.AttachCG.X, aAnchorPlate.bp / 2 + d - aAnchorPlate.AttachCG.X );
            double n = Math.Max ( e - aAnchorPlate.AttachCG.Y, aAnchorPlate.hp / 2 + e - aAnchorPlate.AttachCG.Y );
            // p and q are the width and height, and each side gets 2.5% padding; with p = 200 the
            // padding is 5, so k moves 5 further left and p becomes 210.
            double p = m - k;
            double q = n - l;
            double paddingX = 0.025 * p;
            double paddingY = 0.025 * q;
            k -= paddingX;
            l -= paddingY;
            p += 2 * paddingX;
            q += 2 * paddingY;

            // Using the smaller of the two scales keeps the plate undistorted and fully inside the
            // canvas.
            double scaleX = aCanvas.ActualWidth / p;
            double scaleY = aCanvas.ActualHeight / q;

            double scale;
            double x3;
            double y3;
            // When height is the limit, the drawing fills the full height and x3 centres it
            // horizontally; otherwise it fills the width and y3 centres it vertically. For
            // example, an 800 by 400 canvas with p = 210 and q = 100 gives scaleX ≈ 3.81 and
            // scaleY = 4, so scale ≈ 3.81, x3 = 0 and y3 = 400 - (400 - 381) / 2 ≈ 390.5.
            if ( scaleY < scaleX ) {
                scale = scaleY;
                x3 = ( aCanvas.ActualWidth - scale * p ) / 2;
                y3 = aCanvas.ActualHeight;
            }
            else {
                scale = scaleX;
                x3 = 0.0;
                y3 = aCanvas.ActualHeight - ( aCanvas.ActualHeight - scale * q ) / 2;
            }

            // The corners are relative to AttachCG and lie on z = 0, the XY plane from which
            // toLocal starts.
            Point3D bottomLeft = new Point3D ( -aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, 0.0 );
            Point3D bottomRight = new Point3D ( aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, 0.0 );
            Point3D upperRight = new Point3D ( aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, 0.0 );
            Point3D upperLeft = new Point3D ( -aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, 0.0 );

            // Each corner goes through toLocal and then toDrawing; swapping the order would place
            // the corners in the wrong plane.
            bottomLeft.TransformBy ( toLocal );
            bottomLeft.TransformBy ( toDrawing );
            bottomRight.TransformBy ( toLocal );
            bottomRight.TransformBy ( toDrawing );
            upperRight.TransformBy ( toLocal );
            upperRight.TransformBy ( toDrawing );
            upperLeft.TransformBy ( toLocal );
            upperLeft.TransformBy ( toDrawing );

            // The outline is four separate lines that close the rectangle in order: bottom, right,
            // top and left.
            DrawCanvasLine ( aCanvas, scale, x3, y3, k, l, bottomLeft.X, bottomLeft.Y, bottomRight.X, bottomRight.Y, aColor, aLineThickness, "" ); // bottom line
            DrawCanvasLine ( aCanvas, scale, x3, y3, k, l, bottomRight.X, bottomRight.Y, upperRight.X, upperRight.Y, aColor, aLineThickness, "" ); // right line
            DrawCanvasLine ( aCanvas, scale, x3, y3, k, l, upperRight.X, upperRight.Y, upperLeft.X, upperLeft.Y, aColor, aLineThickness, "" ); // upper line
            DrawCanvasLine ( aCanvas, scale, x3, y3, k, l, upperLeft.X, upperLeft.Y, bottomLeft.X, bottomLeft.Y, aColor, aLineThickness, "" ); // left line

            // Each entry in Positions becomes a circle of radius Dh / 2, shifted by AttachCG and
            // mapped exactly like the corners.
            foreach ( Point point in aAnchorPlate.Positions ) {
                Point3D localPoint = new Point3D ( point.X - aAnchorPlate.AttachCG.X, point.Y - aAnchorPlate.AttachCG.Y, 0.0 );
                localPoint.TransformBy ( toLocal );
                localPoint.TransformBy ( toDrawing );
                DrawCanvasCircle ( aCanvas, scale, x3, y3, k, l, localPoint.X, localPoint.Y, aAnchorPlate.Dh / 2, aColor, aLineThickness, "" );
            }

            // The arrows start at the coordinate origin, which is the attachment point, and have
            // length equal to the section height H. They are not transformed, so they show the
            // drawing's own X and Y directions.
            Point3D po00 = new Point3D ( 0.0, 0.0, 0.0 );
            Point3D pox0 = new Point3D ( aBeam.Section.H, 0.0, 0.0 );
            Point3D po0z = new Point3D ( 0.0, aBeam.Section.H, 0.0 );
            DrawCanvasArrow ( aCanvas, scale, x3, y3, k, l, po00.X, po00.Y, pox0.X, pox0.Y, Brushes.Red, 1.0, OCS.BY_AXIS );
            DrawCanvasArrow ( aCanvas, scale, x3, y3, k, l, po00.X, po00.Y, po0z.X, po0z.Y, Brushes.Green, 1.0, OCS.BY_HPLANE );

            // Stiffener shapes are built local to the beam and made extrudable using the web,
            // flange and common-plate bottom heights; each shape then yields one blue edge line
            // with labelled end points.
            if ( aAnchorPlate.Stiffener != null ) {
                double nnn;
                foreach ( Shape shape in StiffenerHelper.TransformStiffenerShapesToExtrudableOnes ( StiffenerHelper.CreateStiffenerShapesLocalToBeam ( aAnchorPlate, aBeam, true, true ), aAnchorPlate.Stiffener.WebBottomHeight, aAnchorPlate.Stiffener.FlangeBottomHeight, aAnchorPlate.Stiffener.GetCommonPlatesBottomHeight (), 0.0, 0.0 ) ) {
                    // Half of a thickness is chosen by shape name: the web thickness for web
                    // stiffeners, the shape's own thickness for full stiffeners, and the flange
                    // thickness for every other shape.
                    if ( shape.Name.Contains ( "WEBSTIFF" ) ) {
                        nnn = aAnchorPlate.Stiffener.WebThickness / 2.0;
                    }
                    else if ( shape.Name.Contains ( "FULLSTIFF" ) ) {
                        nnn = shape.Thickness / 2.0;
                    }
                    else {
                        nnn = aAnchorPlate.Stiffener.FlangeThickness / 2.0;
                    }
                    // The negated comparison skips NaN as well as zero or negative thickness.
                    if ( !( nnn > 0.0 ) ) {
                        continue;
                    }
                    Vector3D normalOfLocalShape = shape.CalculateNormal ();
                    normalOfLocalShape *= nnn;
                    // A shape whose scaled normal has no length gives no offset direction, so it
                    // is skipped.
                    if ( !( normalOfLocalShape.LengthSquared > 0.0 ) ) {
                        continue;
                    }
                    Point3D startPointInSurface;
                    Point3D endPointInSurface;
                    // Full stiffeners use their first two points unchanged, while other shapes
                    // shift both points by half their thickness along the normal. Both cases read
                    // shape[0] and shape[1], so each shape needs at least two points.
                    if ( shape.Name.Contains ( "FULLSTIFF" ) ) {
                        startPointInSurface = new Point3D ( shape[0].X, shape[0].Y, 0.0 );
                        endPointInSurface = new Point3D ( shape[1].X, shape[1].Y, 0.0 );
                    }
                    else {
                        startPointInSurface = new Point3D ( shape[0].X + normalOfLocalShape.X, shape[0].Y + normalOfLocalShape.Y, 0.0 );
                        endPointInSurface = new Point3D ( shape[1].X + normalOfLocalShape.X, shape[1].Y + normalOfLocalShape.Y, 0.0 );
                    }
                    DrawCanvasLine ( aCanvas, scale, x3, y3, k, l, startPointInSurface.X, startPointInSurface.Y, endPointInSurface.X, endPointInSurface.Y, Brushes.Blue, aLineThickness, "" );
                    // Stiffener end point labels are left unrounded.
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, startPointInSurface.X, startPointInSurface.Y, 4.0f * ScreenScale, Brushes.Blue, CoordinateLabel ( startPointInSurface.X, startPointInSurface.Y, false ) );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, endPointInSurface.X, endPointInSurface.Y, 4.0f * ScreenScale, Brushes.Blue, CoordinateLabel ( endPointInSurface.X, endPointInSurface.Y, false ) );
                }
            }

            // The code subtracts AttachCG from each curve's points to match the plate's frame.
            // Only arcs and lines are drawn, and any other curve type is passed over.
            foreach ( ICurve e1 in GetLocalBeamCurves ( aBeam.Section, aAnchorPlate.AttachCG.X, aAnchorPlate.AttachCG.Y, null, null ) ) {
                // An arc is drawn as a full circle at double line thickness, with discs at its
                // top, bottom, right and left points.
                if ( e1 is devDept.Eyeshot.Entities.Arc arc ) {
                    double x = arc.Center.X - aAnchorPlate.AttachCG.X;
                    double y = arc.Center.Y - aAnchorPlate.AttachCG.Y;
                    DrawCanvasCircle ( aCanvas, scale, x3, y3, k, l, x, y, arc.Radius, aColor, aLineThickness * 2, "" );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, x, y + arc.Radius, 4.0f * ScreenScale, aColor, CoordinateLabel ( x, y + arc.Radius, false ) );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, x, y - arc.Radius, 4.0f * ScreenScale, aColor, CoordinateLabel ( x, y - arc.Radius, false ) );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, x + arc.Radius, y, 4.0f * ScreenScale, aColor, CoordinateLabel ( x + arc.Radius, y, false ) );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, x - arc.Radius, y, 4.0f * ScreenScale, aColor, CoordinateLabel ( x - arc.Radius, y, false ) );
                    double rx = 0.0, ry = 0.0, rz = 0.0;
                    // The four diagonal points at 45-degree steps get rounded labels.
                    foreach ( double angle in new[] { 45.0, 135.0, 225.0, 315.0 } ) {
                        // Rotates the top point of the circle about the arc centre, so the points
                        // lie on the circle wherever its centre is.
                        Obdanix.Helper.Geometry.RotateZ ( 0.0, arc.Radius, 0.0, angle, out rx, out ry, out rz );
                        DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, x + rx, y + ry, 4.0f * ScreenScale, aColor, CoordinateLabel ( x + rx, y + ry, true ) );
                    }
                }
                else if ( e1 is devDept.Eyeshot.Entities.Line e1Converted ) {
                    // Lines use double thickness and get discs at the start, the end and the
                    // midpoint.
                    double xStart = e1Converted.StartPoint.X - aAnchorPlate.AttachCG.X;
                    double yStart = e1Converted.StartPoint.Y - aAnchorPlate.AttachCG.Y;
                    double xEnd = e1Converted.EndPoint.X - aAnchorPlate.AttachCG.X;
                    double yEnd = e1Converted.EndPoint.Y - aAnchorPlate.AttachCG.Y;
                    DrawCanvasLine ( aCanvas, scale, x3, y3, k, l, xStart, yStart, xEnd, yEnd, aColor, aLineThickness * 2, "" );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, xStart, yStart, 4.0f * ScreenScale, aColor, CoordinateLabel ( xStart, yStart, false ) );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, xEnd, yEnd, 4.0f * ScreenScale, aColor, CoordinateLabel ( xEnd, yEnd, false ) );
                    DrawCanvasDisc ( aCanvas, scale, x3, y3, k, l, ( xStart + xEnd ) / 2, ( yStart + yEnd ) / 2, 4.0f * ScreenScale, aColor, CoordinateLabel ( ( xStart + xEnd ) / 2, ( yStart + yEnd ) / 2, false ) );
                }
            }
        }
    }
}
