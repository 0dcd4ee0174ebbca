/*
 * Snaps the pipe-drawing cursor in an Eyeshot view to nearby reference geometry, and picks the
 * wireframe colour that shows which snap won. SetStartPoint clears the stored directions, takes
 * PipeDirection from ModelHelper.CalculateDirection and builds an X/Y frame from the first element
 * at a node found at the start coordinates, then sets the work plane and collects perpendicular
 * points. SnapMousePoint tests candidates in a fixed priority order and rewrites the ref current
 * point on the first hit. Most tests compare the mouse with a candidate's screen projection
 * against a radius of 40 scaled by ScreenScale. It records snapType, m_SnapLineColor and
 * node-alignment flags in shared fields that SetSnapLineColor and other drawing code read
 * afterwards.
 */
using devDept.Geometry;
using devDept.Graphics;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using System;
using System.Drawing;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using DrawLineColor = Obdanix.MetaPiping.Conception.DrawLineColor;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Returns the first point in m_PerpendicularPoints, in list order, whose screen projection
        /// lies within the hit radius of the mouse, or null if none does; a later point closer to
        /// the mouse is never preferred over an earlier one inside the radius.
        /// </summary>
        private DataPoint FindPerpendicularPointNear(devDept.Eyeshot.Design aDesign, Point aMouseLocation)
        {
            // Mouse Y counts down from the top, while WorldToScreen output counts up from the
            // bottom, so Y is flipped. For example, a height of 600 and aMouseLocation.Y = 100 give 500.
            Point3D screenPoint = new Point3D(aMouseLocation.X, aDesign.Size.Height - aMouseLocation.Y, 0);
            foreach (DataPoint dataPoint in m_PerpendicularPoints)
            {
                Point3D point3d = aDesign.WorldToScreen(dataPoint.X, dataPoint.Y, dataPoint.Z);
                // Depth is dropped so that only the 2D screen distance counts, matching
                // screenPoint, which has Z = 0.
                point3d.Z = 0;
                // threshold distance for hit detection.
                if (point3d.DistanceTo(screenPoint) < 40 * ScreenScale)
                {
                    return dataPoint;
                }
            }
            return null;
        }

        /// <summary>
        /// A zero vector means "no direction" here. SnapMousePoint skips the direction snaps
        /// through the Length &gt; 0 and != NullVector checks. A value of -1 in m_SnappedWorkplaneAngle
        /// means no work-plane point is snapped.
        /// </summary>
        private void ResetDirections()
        {
            // All three are reset so that directions from the previous start point cannot survive
            // when the new point has no node or no elements.
            PipeDirection = new Vector3D(0, 0, 0);
            PipeXDir = new Vector3D(0, 0, 0);
            PipeYDir = new Vector3D(0, 0, 0);
            m_SnappedWorkplaneAngle = -1;
            OverlayPoint = null; extraPoint = null;
        }

        /// <summary>
        /// Reset start point of pipe, preparing for creating pipe
        /// </summary>
        public void SetStartPoint(double aX, double aY, double aZ)
        {
            // Reset first: if no node is found, PipeDirection stays zero and is passed to
            // SetCurrentWorkplane as such.
            ResetDirections();
            // Node lookup uses a coordinate tolerance of 0.001, so the start point must lie almost
            // exactly on an existing node.
            Node node = model.FindNodeByCoordinates(aX, aY, aZ,0.001);
            if (node is not null)
            {
                if (node.Elements.Count > 0)
                {
                    Element element;
                    // Only the first connected element sets the local frame; any other elements at
                    // the node are ignored here.
                    element = node.Elements[0];
                    ModelHelper.CalculateDirection(node, ref PipeDirection);
                    PipeDirection.Normalize();
                    PipeXDir = new Vector3D(element.XDir.X, element.XDir.Y, element.XDir.Z);
                    PipeXDir.Normalize();
                    // The two cross products make PipeXDir perpendicular to the element's DL while
                    // keeping it in the plane of DL and XDir. For example, DL = (1,0,0) and XDir =
                    // (1,1,0) give Y = (0,0,1) and then X = (0,1,0).
                    PipeYDir = Vector3D.CrossProduct(element.DL, PipeXDir);
                    PipeYDir.Normalize();
                    PipeXDir = Vector3D.CrossProduct(PipeYDir, element.DL);
                    PipeXDir.Normalize();
                }
            }
            // Runs whether or not a node was found, so the work plane is always re-centred on the
            // new start point.
            SetCurrentWorkplane(aX, aY, aZ,  currentWorkplaneDirection, PipeDirection, false);
            CollectPerpendicularPoints(aX, aY, aZ);
        }

        /// <summary>
        /// Snap mouse point to nearest temp points
        /// </summary>
        /// <param name="aStartPoint">start point</param>
        /// <param name="aCurrentPoint">current point</param>
        /// <param name="aCursorPoint">point as cursor position in 3d environment</param>
        /// <param name="aOnSnap">callback function(function need 2 arguments)</param>
        private void SnapMousePoint(devDept.Eyeshot.Design aDesign, Point aMouseLocation, Point3D aStartPoint, ref Point3D aCurrentPoint, Point3D aCursorPoint, Action<SnapType, Object> aOnSnap)
        {
            // Before the first click there is no start point and therefore nothing to align to, so
            // aCurrentPoint is left as the raw cursor.
            if (aStartPoint == null)//first click
                return;
            // Decides which axis projections use the raw cursor point and which use the incoming
            // current point, as shown by the two branches below.
            bool isUpAxisZ = m_MainScene.OrientationMode == orientationType.UpAxisZ;
            int hitRadius = 40;
            // Every flag and result field is cleared at the start, so after the call they describe
            // only this call's snap.
            m_SnappedWorkplaneAngle = -1;
            m_SnappedNodeXY = false;
            m_SnappedNodeYZ = false;
            m_SnappedNodeXZ = false;
            m_IntersectsNodeXPlane = false;
            m_IntersectsNodeYPlane = false;
            m_IntersectsNodeZPlane = false;
            snapType = SnapType.None;
            Point3D screenPoint = new Point3D(aMouseLocation.X, aDesign.Size.Height - aMouseLocation.Y, 0);
            m_SnapLineColor = DrawLineColor.Black;
            // These copies are taken from the startPoint field, not from the aStartPoint parameter
            // used for the pipe-direction test.
            Point3D xAxisStart = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
            Point3D yAxisStart = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
            Point3D zAxisStart = new Point3D(startPoint.X, startPoint.Y, startPoint.Z);
            Point3D overlayScreenPoint = new Point3D(0, 0, 0);
            Point3D onYAxis;
            Point3D onZAxis;
            Point3D workplanePoint;
            // Each segment runs 10 units from the start point along one world axis and is the line
            // the point is projected onto for that axis test.
            Segment3D xAxisSegment = new Segment3D(xAxisStart.X, xAxisStart.Y, xAxisStart.Z, xAxisStart.X + 10, xAxisStart.Y, xAxisStart.Z);
            Segment3D yAxisSegment = new Segment3D(yAxisStart.X, yAxisStart.Y, yAxisStart.Z, yAxisStart.X, yAxisStart.Y + 10, yAxisStart.Z);
            Segment3D zAxisSegment = new Segment3D(zAxisStart.X, zAxisStart.Y, zAxisStart.Z, zAxisStart.X, zAxisStart.Y, zAxisStart.Z + 10);
            // Cleared each call; it is set again only when the pipe-direction snap meets one of
            // the overlay node's coordinate planes.
            axialIntersection = null;
            Point3D onXAxis = aCurrentPoint.ProjectTo(xAxisSegment);
            if (isUpAxisZ)
            {
                onYAxis = aCursorPoint.ProjectTo(yAxisSegment);
                onZAxis = aCurrentPoint.ProjectTo(zAxisSegment);
            }
            else
            {
                onYAxis = aCurrentPoint.ProjectTo(yAxisSegment);
                onZAxis = aCursorPoint.ProjectTo(zAxisSegment);
            }
            // Highest priority: a node near the mouse wins over every axis snap, and the callback
            // receives the node itself.
            if (OverlayPoint != null)
            {
                overlayScreenPoint = aDesign.WorldToScreen(OverlayPoint.Coor.X, OverlayPoint.Coor.Y, OverlayPoint.Coor.Z);
                overlayScreenPoint.Z = 0;
                if (overlayScreenPoint.DistanceTo(screenPoint) < hitRadius * ScreenScale)
                {
                    snapType = SnapType.OnNode;
                    aCurrentPoint.X = OverlayPoint.Coor.X;
                    aCurrentPoint.Y = OverlayPoint.Coor.Y;
                    aCurrentPoint.Z = OverlayPoint.Coor.Z;
                    m_SnapLineColor = DrawLineColor.Yellow;
                    aOnSnap?.Invoke(snapType, OverlayPoint);
                    return;
                }
            }

            // A zero PipeDirection, as left by ResetDirections, skips this test.
            if (PipeDirection.Length > 0)// PipeDirection
            {
                // Vector3D.Equals compares components exactly, so only a direction equal to one of
                // the six named axis vectors skips this test.
                if (!PipeDirection.Equals(AxisX) && !PipeDirection.Equals(AxisY) && !PipeDirection.Equals(AxisZ)
                    && !PipeDirection.Equals(AxisMinusX) && !PipeDirection.Equals(AxisMinusY) && !PipeDirection.Equals(AxisMinusZ))
                {
                    Segment3D pipeDirectionSegment = new Segment3D(aStartPoint.X, aStartPoint.Y, aStartPoint.Z, aStartPoint.X + PipeDirection.X, aStartPoint.Y + PipeDirection.Y, aStartPoint.Z + PipeDirection.Z);
                    // The cursor is projected onto the line through aStartPoint along
                    // PipeDirection, and the hit test compares that projection's screen position
                    // with the mouse.
                    Point3D onPipeDirection = aCursorPoint.ProjectTo(pipeDirectionSegment);
                    Point3D pipeDirectionScreenPoint = aDesign.WorldToScreen(onPipeDirection);
                    pipeDirectionScreenPoint.Z = 0;
                    if (pipeDirectionScreenPoint.DistanceTo(screenPoint) < hitRadius * ScreenScale)
                    {
                        aCurrentPoint.X = onPipeDirection.X;
                        aCurrentPoint.Y = onPipeDirection.Y;
                        aCurrentPoint.Z = onPipeDirection.Z;
                        snapType = SnapType.AxisAligned;
                        m_SnapLineColor = DrawLineColor.Fuchsia;
                        if (OverlayPoint != null)
                        {
                            // Tolerance 0.05 is in world units and the branches are tried in order
                            // YZ, XZ, XY, so only the first matching pair is copied from the node.
                            // For example, with the node at Y=2, Z=3 and projections at 2.01 and
                            // 2.98, YZ matches and the point takes Y=2 and Z=3.
                            if (Math.Abs(onYAxis.Y - OverlayPoint.Coor.Y) < 0.05 && Math.Abs(onZAxis.Z - OverlayPoint.Coor.Z) < 0.05)
                            {
                                m_SnappedNodeYZ = true; // m_SnappedNodeXY is false
                                aCurrentPoint.Y = OverlayPoint.Coor.Y;
                                aCurrentPoint.Z = OverlayPoint.Coor.Z;
                            }
                            else if (Math.Abs(onXAxis.X - OverlayPoint.Coor.X) < 0.05 && Math.Abs(onZAxis.Z - OverlayPoint.Coor.Z) < 0.05)
                            {
                                m_SnappedNodeXZ = true;
                                aCurrentPoint.X = OverlayPoint.Coor.X;
                                aCurrentPoint.Z = OverlayPoint.Coor.Z;
                            }
                            else if (Math.Abs(onXAxis.X - OverlayPoint.Coor.X) < 0.05 && Math.Abs(onYAxis.Y - OverlayPoint.Coor.Y) < 0.05)
                            {
                                m_SnappedNodeXY = true; // m_SnappedNodeYZ is false
                                aCurrentPoint.X = OverlayPoint.Coor.X;
                                aCurrentPoint.Y = OverlayPoint.Coor.Y;
                            }
                            // The pipe line is intersected with the plane x = node X, given as
                            // plane coefficients (1, 0, 0, -X). The same is done for Y and Z
                            // below. Each hit overwrites aCurrentPoint and axialIntersection, so when several
                            // hit, the Z plane wins.
                            if (Math.Abs(aCurrentPoint.X - OverlayPoint.Coor.X) < 0.05)
                            {
                                System.Windows.Media.Media3D.Point3D intersectionPoint = default(System.Windows.Media.Media3D.Point3D);
                                if (Geometry.LineInterPlan(new System.Windows.Media.Media3D.Point3D(aStartPoint.X, aStartPoint.Y, aStartPoint.Z), new System.Windows.Media.Media3D.Point3D(aStartPoint.X + PipeDirection.X, aStartPoint.Y + PipeDirection.Y, aStartPoint.Z + PipeDirection.Z), 1, 0, 0, -OverlayPoint.Coor.X, 0.001, out intersectionPoint))
                                {
                                    m_IntersectsNodeXPlane = true;
                                    aCurrentPoint.X = intersectionPoint.X;
                                    aCurrentPoint.Y = intersectionPoint.Y;
                                    aCurrentPoint.Z = intersectionPoint.Z;
                                    axialIntersection = new Point3D(intersectionPoint.X, intersectionPoint.Y, intersectionPoint.Z);
                                }
                            }
                            // Uses aCurrentPoint as already moved by an X-plane hit, so the three
                            // plane tests run in sequence rather than independently.
                            if (Math.Abs(aCurrentPoint.Y - OverlayPoint.Coor.Y) < 0.05)
                            {
                                System.Windows.Media.Media3D.Point3D intersectionPoint = default(System.Windows.Media.Media3D.Point3D);
                                if (Geometry.LineInterPlan(new System.Windows.Media.Media3D.Point3D(aStartPoint.X, aStartPoint.Y, aStartPoint.Z), new System.Windows.Media.Media3D.Point3D(aStartPoint.X + PipeDirection.X, aStartPoint.Y + PipeDirection.Y, aStartPoint.Z + PipeDirection.Z), 0, 1, 0, -OverlayPoint.Coor.Y, 0.001, out intersectionPoint))
                                {
                                    m_IntersectsNodeYPlane = true;
                                    aCurrentPoint.X = intersectionPoint.X;
                                    aCurrentPoint.Y = intersectionPoint.Y;
                                    aCurrentPoint.Z = intersectionPoint.Z;
                                    axialIntersection = new Point3D(intersectionPoint.X, intersectionPoint.Y, intersectionPoint.Z);
                                }
                            }
                            if (Math.Abs(aCurrentPoint.Z - OverlayPoint.Coor.Z) < 0.05)
                            {
                                System.Windows.Media.Media3D.Point3D intersectionPoint = default(System.Windows.Media.Media3D.Point3D);
                                if (Geometry.LineInterPlan(new System.Windows.Media.Media3D.Point3D(aStartPoint.X, aStartPoint.Y, aStartPoint.Z), new System.Windows.Media.Media3D.Point3D(aStartPoint.X + PipeDirection.X, aStartPoint.Y + PipeDirection.Y, aStartPoint.Z + PipeDirection.Z), 0, 0, 1, -OverlayPoint.Coor.Z, 0.001, out intersectionPoint))
                                {
                                    m_IntersectsNodeZPlane = true;
                                    aCurrentPoint.X = intersectionPoint.X;
                                    aCurrentPoint.Y = intersectionPoint.Y;
                                    aCurrentPoint.Z = intersectionPoint.Z;
                                    axialIntersection = new Point3D(intersectionPoint.X, intersectionPoint.Y, intersectionPoint.Z);
                                }
                            }
                        }
                        // The callback receives the direction vector, not a point, whether or not
                        // any node alignment or plane intersection applied.
                        aOnSnap?.Invoke(snapType, PipeDirection);
                        return;
                    }
                }
            }
            // X-axis test; the projection was taken from aCurrentPoint in both orientation modes.
            Point3D xAxisScreenPoint = aDesign.WorldToScreen(onXAxis);
            xAxisScreenPoint.Z = 0;
            if (xAxisScreenPoint.DistanceTo(screenPoint) < hitRadius * ScreenScale)
            {
                if (OverlayPoint != null)
                {
                    // When the node shares this X within 0.05, the point is moved to the node's X
                    // while keeping the axis projection's Y and Z, and the callback receives the
                    // node.
                    if (Math.Abs(onXAxis.X - OverlayPoint.Coor.X) < 0.05)
                    {
                        snapType = SnapType.OverlayPointXAligned;
                        aCurrentPoint.X = OverlayPoint.Coor.X;
                        aCurrentPoint.Y = onXAxis.Y;
                        aCurrentPoint.Z = onXAxis.Z;
                        m_SnapLineColor = DrawLineColor.Red;
                        aOnSnap?.Invoke(snapType, OverlayPoint);
                        return;
                    }
                }
                aCurrentPoint.X = onXAxis.X;
                aCurrentPoint.Y = onXAxis.Y;
                aCurrentPoint.Z = onXAxis.Z;
                snapType = SnapType.XAligned;
                m_SnapLineColor = DrawLineColor.Red;
                aOnSnap?.Invoke(snapType, null);
                return;
            }
            Point3D yAxisScreenPoint = aDesign.WorldToScreen(onYAxis);
            yAxisScreenPoint.Z = 0;
            // Reached only when the X-axis test missed, so X wins when both axes are within the
            // radius.
            if (yAxisScreenPoint.DistanceTo(screenPoint) < hitRadius * ScreenScale)
            {
                if (OverlayPoint != null)
                {
                    // Same node check as for X, but on Y, with the colour Green.
                    if (Math.Abs(onYAxis.Y - OverlayPoint.Coor.Y) < 0.05)
                    {
                        snapType = SnapType.OverlayPointYAligned;
                        aCurrentPoint.X = onYAxis.X;
                        aCurrentPoint.Y = OverlayPoint.Coor.Y;
                        aCurrentPoint.Z = onYAxis.Z;
                        m_SnapLineColor = DrawLineColor.Green;
                        aOnSnap?.Invoke(snapType, OverlayPoint);
                        return;
                    }
                }
                aCurrentPoint.X = onYAxis.X;
                aCurrentPoint.Y = onYAxis.Y;
                aCurrentPoint.Z = onYAxis.Z;
                snapType = SnapType.YAligned;
                m_SnapLineColor = DrawLineColor.Green;
                aOnSnap?.Invoke(snapType, null);
                return;
            }
            Point3D zAxisScreenPoint = aDesign.WorldToScreen(onZAxis);
            zAxisScreenPoint.Z = 0;
            if (zAxisScreenPoint.DistanceTo(screenPoint) < hitRadius * ScreenScale)
            {
                if (OverlayPoint != null)
                {
                    // Same node check on Z; when it fails, the plain Z-axis snap below applies.
                    if (Math.Abs(onZAxis.Z - OverlayPoint.Coor.Z) < 0.05)
                    {
                        snapType = SnapType.OverlayPointZAligned;
                        aCurrentPoint.X = onZAxis.X;
                        aCurrentPoint.Y = onZAxis.Y;
                        aCurrentPoint.Z = OverlayPoint.Coor.Z;
                        m_SnapLineColor = DrawLineColor.Blue;
                        aOnSnap?.Invoke(snapType, OverlayPoint);
                        return;
                    }
                }
                aCurrentPoint.X = onZAxis.X;
                aCurrentPoint.Y = onZAxis.Y;
                aCurrentPoint.Z = onZAxis.Z;
                snapType = SnapType.ZAligned;
                m_SnapLineColor = DrawLineColor.Blue;
                aOnSnap?.Invoke(snapType, null);
                return;
            }

            // The work-plane points are 2D and are moved into world space by the m_WorkplaneTransformation
            // transform. A work plane of None disables this snap.
            if (m_WorkplaneTransformation != null && currentWorkplaneDirection != PlaneDirection.None)
            {
                // Starts at -1 so that the first increment gives index 0 for the first circle
                // point.
                int pointIndex = -1;
                int pointCount = m_WorkplaneCirclePoints.Count;
                foreach (Point2D point2d in m_WorkplaneCirclePoints)
                {
                    pointIndex++;
                    workplanePoint = new Point3D(point2d.X, point2d.Y, 0);
                    // Each 2D circle point is placed on the plane Z = 0 before the transform moves
                    // it into world space.
                    workplanePoint.TransformBy(m_WorkplaneTransformation);
                    Point3D workplaneScreenPoint = aDesign.WorldToScreen(workplanePoint.X, workplanePoint.Y, workplanePoint.Z);
                    workplaneScreenPoint.Z = 0;
                    if (workplaneScreenPoint.DistanceTo(screenPoint) < hitRadius * ScreenScale)
                    {
                        aCurrentPoint.X = workplanePoint.X;
                        aCurrentPoint.Y = workplanePoint.Y;
                        aCurrentPoint.Z = workplanePoint.Z;
                        snapType = SnapType.WorkPlanePointAligned;

                        m_SnapLineColor = DrawLineColor.Green;
                        // Integer division gives the angle step; for example 12 points give steps
                        // of 30, so index 3 reports 90. With no points the loop never runs.
                        m_SnappedWorkplaneAngle = pointIndex * (360 / pointCount);
                        // Stores the screen position of the hit point together with the angle.
                        m_WorkplaneAngleTextX = workplaneScreenPoint.X;
                        m_WorkplaneAngleTextY = workplaneScreenPoint.Y;
                        aOnSnap?.Invoke(snapType, workplanePoint);
                        return;
                    }
                }
            }

            // Element axes use the same radius of 40 as the other tests.
            double elementHitRadius = hitRadius;
            Segment3D elementAxisSegment = default(Segment3D);
            Point3D onElementAxis = default(Point3D);
            Point3D elementXScreenPoint = default(Point3D);

            // Unlike the earlier tests, this applies whenever extraPoint is set, without any
            // distance test, and it invokes no callback.
            if (extraPoint != null)
            {
                snapType = SnapType.OnExtraPoint;
                aCurrentPoint.X = extraPoint.X;
                aCurrentPoint.Y = extraPoint.Y;
                aCurrentPoint.Z = extraPoint.Z;
                m_SnapLineColor = DrawLineColor.Yellow;
                return;
            }

            if (PipeXDir != NullVector)
            {
                // The element X axis runs from the startPoint field along PipeXDir, and the raw
                // cursor point is projected onto it.
                elementAxisSegment = new Segment3D(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X + PipeXDir.X, startPoint.Y + PipeXDir.Y, startPoint.Z + PipeXDir.Z);
                onElementAxis = aCursorPoint.ProjectTo(elementAxisSegment);
                elementXScreenPoint = aDesign.WorldToScreen(onElementAxis);
                elementXScreenPoint.Z = 0;
                if (elementXScreenPoint.DistanceTo(screenPoint) < elementHitRadius * ScreenScale)
                {
                    aCurrentPoint.X = onElementAxis.X;
                    aCurrentPoint.Y = onElementAxis.Y;
                    aCurrentPoint.Z = onElementAxis.Z;
                    snapType = SnapType.ElementXAligned;
                    m_SnapLineColor = DrawLineColor.Red;
                    // Element axis snaps return without invoking aOnSnap.
                    return;
                }
            }

            // This is the last test, so there is no return. On a miss, aCurrentPoint keeps its incoming value,
            // snapType stays None and the colour stays Black.
            if (PipeYDir != NullVector)
            {
                elementAxisSegment = new Segment3D(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X + PipeYDir.X, startPoint.Y + PipeYDir.Y, startPoint.Z + PipeYDir.Z);
                // This projection uses aCurrentPoint, while the element X test above projects
                // aCursorPoint.
                onElementAxis = aCurrentPoint.ProjectTo(elementAxisSegment);
                Point3D elementYScreenPoint = aDesign.WorldToScreen(onElementAxis);
                elementYScreenPoint.Z = 0;
                if (elementYScreenPoint.DistanceTo(screenPoint) < elementHitRadius * ScreenScale)
                {
                    aCurrentPoint.X = onElementAxis.X;
                    aCurrentPoint.Y = onElementAxis.Y;
                    aCurrentPoint.Z = onElementAxis.Z;
                    snapType = SnapType.ElementYAligned;
                    m_SnapLineColor = DrawLineColor.Green;
                }
            }
        }
        /// <summary>
        /// Sets the render context's wireframe colour from m_SnapLineColor, which the latest
        /// SnapMousePoint call wrote. Green draws as LimeGreen, and a value matched by no case
        /// returns and leaves the current colour as it was.
        /// </summary>
        private void SetSnapLineColor(RenderContextBase aRenderContext)
        {
            // Black is the default after every SnapMousePoint call, when nothing snapped.
            DrawLineColor lineColor = m_SnapLineColor;
            if (lineColor != DrawLineColor.Black)
            {
                switch (lineColor)
                {
                    case DrawLineColor.Blue:
                        aRenderContext.SetColorWireframe(System.Drawing.Color.Blue, drawVertices: false);
                        break;
                    case DrawLineColor.Yellow:
                        aRenderContext.SetColorWireframe(System.Drawing.Color.Yellow, drawVertices: false);
                        break;
                    case DrawLineColor.Fuchsia:
                        aRenderContext.SetColorWireframe(System.Drawing.Color.Fuchsia, drawVertices: false);
                        break;
                    case DrawLineColor.Red:
                        aRenderContext.SetColorWireframe(System.Drawing.Color.Red, drawVertices: false);
                        break;
                    case DrawLineColor.Green:
                        aRenderContext.SetColorWireframe(System.Drawing.Color.LimeGreen, drawVertices: false);
                        break;
                    default:
                        return;
                }
            }
            else
            {
                aRenderContext.SetColorWireframe(System.Drawing.Color.Black, drawVertices: false);
            }
        }
    }
}
