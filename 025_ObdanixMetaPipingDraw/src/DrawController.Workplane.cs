/*
 * Sets up and positions the drawing workplane: a textured square grid mesh that is moved to a
 * chosen point and turned to face a horizontal or vertical direction, plus the two reference
 * planes used while drawing pipes. InitializeWorkingPlane must run first, because it builds the
 * grid, the circle points and an identity inverse transform, and SetCurrentWorkplane returns at
 * once while the grid is null. Each SetCurrentWorkplane call undoes the grid's last placement with
 * the stored inverse, then applies and stores a new placement. The remaining helpers snap input to
 * model geometry: perpendicular feet on beams, and nodes found by screen-space distance from the
 * mouse.
 */
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Obdanix.Helper;
using WpfPoint3D = System.Windows.Media.Media3D.Point3D;
using WpfVector3D = System.Windows.Media.Media3D.Vector3D;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        #region methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializeWorkingPlane(int aStepAngle)
        {
            if (!Obdanix.MetaPiping.Draw.Descriptors.TokenizerProcessDescriptor.ValidateExporter(84))
            {
                return;
            }
            if (m_MainScene == null)
            {
                return;
            }
            // Corners (-r,-r,0), (r,-r,0), (r,r,0), (-r,r,0) give a square of side 2r in the XY
            // plane, centred on the origin; SetCurrentWorkplane later rotates and translates it
            // from this rest position.
            Quad lQuad = new Quad(-1.0d * this.m_WorkplaneRadius, -1.0d * this.m_WorkplaneRadius, 0, 1.0d * this.m_WorkplaneRadius, -1.0d * this.m_WorkplaneRadius, 0, 1.0d * this.m_WorkplaneRadius, 1.0d * this.m_WorkplaneRadius, 0, -1.0d * this.m_WorkplaneRadius, 1.0d * this.m_WorkplaneRadius, 0);
            this.m_WorkplaneGrid = lQuad.ConvertToMesh(1.0d, 1.0d, Mesh.natureType.RichSmooth, true);
            m_WorkplaneGrid.ApplyMaterial(Obdanix.MetaPiping.Draw.Descriptors.TokenizerProcessDescriptor.HiddenString(104), textureMappingType.Cubic, 1.0d, 1.0d);
            // The grid stays hidden until SetCurrentWorkplane picks a direction other than
            // NoPlane.
            this.m_WorkplaneGrid.Visible = false;
            // Starting from identity means the first SetCurrentWorkplane call, which applies this
            // inverse before anything else, leaves the freshly built grid unchanged.
            m_WorkplaneInverseTransformation = new Transformation();
            m_WorkplaneInverseTransformation.Identity();
            this.m_WorkplaneCirclePoints = new List<Point2D>();
            double _radius = this.m_WorkplaneRadius;
            double lDegree = Geometry.DegreeToRadian(aStepAngle);
            // Integer division sets the point count, so the step should divide 360: 30 gives 12
            // points at 0, 30, ... 330 degrees, while 7 gives 51 points and leaves a gap before
            // 360. A step of 0 throws DivideByZeroException.
            int lEnd = 360 / aStepAngle;
            for (int i = 0; i < lEnd; i += 1)
            {
                // Each point lies on a circle of the workplane radius around the origin, at i
                // steps of the angle.
                double x = _radius * System.Math.Cos(i * lDegree);
                double y = _radius * System.Math.Sin(i * lDegree);
                this.m_WorkplaneCirclePoints.Add(new Point2D(x, y));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HideCurrentWorkplane()
        {
            if ((!(this.m_WorkplaneGrid == null)))
            {
                this.m_WorkplaneGrid.Visible = (false);
            }
            this.currentWorkplaneDirection = PlaneDirection.NoPlane;
        }
        /// <summary>
        /// This function is being used to draw and set appropriate plane (horizontal or vertical)
        /// It draw and set the plane at the given points x1, y1, z1 
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        /// <param name="dir"></param>
        /// <param name="PipeDirection"></param>
        /// <param name="invalidateScene"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetCurrentWorkplane(double x1, double y1, double z1, PlaneDirection dir, WpfVector3D PipeDirection, bool invalidateScene = false)
        {
            if (!Obdanix.MetaPiping.Draw.Descriptors.TokenizerProcessDescriptor.ValidateExporter(88))
            {
                return;
            }
            if (this.m_WorkplaneGrid == null || this.m_MainScene == null)
            {
                return;
            }
            // The up axis decides which coordinate is vertical, so every offset below swaps Y and
            // Z between the two orientation modes.
            bool lIsYUp = this.m_MainScene.OrientationMode == orientationType.UpAxisY;
            this.currentWorkplaneDirection = dir;
            // Points 2, 3 and 4 start at the origin point, and each case offsets one coordinate by
            // 1 so that three of them span a plane through (x1, y1, z1).
            double x2 = x1;
            double y2 = y1;
            double z2 = z1;
            double x3 = x1;
            double y3 = y1;
            double z3 = z1;
            double x4 = x1;
            double y4 = y1;
            double z4 = z1;
            switch (dir)
            {
                // NoPlane shares the Horizontal geometry but leaves the grid hidden. With Z up,
                // points 1, 2, 3 span X and Y (the plane z = z1) for the horizontal plane, and
                // points 1, 2, 4 span X and Z (the plane y = y1) for the vertical plane; with Y up
                // the roles of Y and Z swap.
                case PlaneDirection.NoPlane:
                case PlaneDirection.Horizontal:
                    this.m_WorkplaneGrid.Visible = dir == PlaneDirection.Horizontal;
                    x2 = x1 + 1;
                    if (lIsYUp)
                    {
                        z3 = z1 + 1;
                        y4 = y1 + 1;
                    }
                    else
                    {
                        y3 = y1 + 1;
                        z4 = z1 + 1;
                    }
                    this.SetPlaneFromPoints(this.horizontalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
                    this.SetPlaneFromPoints(this.verticalPlane, x1, y1, z1, x2, y2, z2, x4, y4, z4);
                    break;
                // Both planes receive the same three points, spanning X and the up axis, so
                // horizontal and vertical planes coincide in this mode.
                case PlaneDirection.Vertical:
                    this.m_WorkplaneGrid.Visible = true;
                    x2 = x1 + 1;
                    if (lIsYUp)
                    {
                        y3 = y1 + 1;
                    }
                    else
                    {
                        z3 = z1 + 1;
                    }
                    this.SetPlaneFromPoints(this.horizontalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
                    this.SetPlaneFromPoints(this.verticalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
                    break;
                // Only the vertical plane changes here; its points span the two non-X axes, giving
                // the plane x = x1, and the horizontal plane keeps its earlier value.
                case PlaneDirection.VerticalPerpendicular:
                    this.m_WorkplaneGrid.Visible = true;
                    if (lIsYUp)
                    {
                        z2 = z1 + 1;
                        y3 = y1 + 1;
                    }
                    else
                    {
                        y2 = y1 + 1;
                        z3 = z1 + 1;
                    }
                    this.SetPlaneFromPoints(this.verticalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
                    break;
            }
            // A non-zero pipe direction replaces the vertical plane with one that contains the
            // pipe. The plane runs through the point, the point plus the direction, and that
            // second point raised one unit along the up axis. For example, with Z up and direction
            // (1,0,0) the points are p, p+(1,0,0) and p+(1,0,1), giving the plane y = y1.
            if (PipeDirection.Length > 0)
            {
                x2 = x1 + PipeDirection.X;
                y2 = y1 + PipeDirection.Y;
                z2 = z1 + PipeDirection.Z;
                x3 = x2;
                y3 = y2;
                z3 = z2;
                if (lIsYUp)
                {
                    // If the direction is exactly a unit vector along the up axis, raising it
                    // again would make the three points collinear, so the offset goes along X
                    // instead. The test uses exact equality, so only an exact component of 1 or -1
                    // takes this branch.
                    if (Math.Abs(PipeDirection.Y) != 1)
                    {
                        y3 = y2 + 1;
                    }
                    else
                    {
                        x3 = x2 + 1;
                    }
                }
                else
                {
                    if (Math.Abs(PipeDirection.Z) != 1)
                    {
                        z3 = z2 + 1;
                    }
                    else
                    {
                        x3 = x2 + 1;
                    }
                }
                this.SetPlaneFromPoints(this.verticalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
            }
            if (this.m_WorkplaneGrid == null)
            {
                return;
            }
            // Applying the stored inverse returns the grid to its rest position around the origin
            // before the new placement is applied, so placements do not build up across calls.
            this.m_WorkplaneGrid.TransformBy(m_WorkplaneInverseTransformation);
            double angle = 0;
            if (PipeDirection.Length > 0)
            {
                // The angle is the pipe's heading in the horizontal plane; with Y up, -Z serves as
                // the second horizontal axis.
                angle = Geometry.GetTrigonometricAngle(PipeDirection.X, lIsYUp ? -PipeDirection.Z : PipeDirection.Y);
            }
            Transformation rotationX = new Identity();
            Transformation rotationY = new Identity();
            if (lIsYUp)
            {
                switch (dir)
                {
                    case PlaneDirection.Horizontal:
                        // A quarter turn (pi/2) about X tilts the grid out of the XY plane into
                        // the plane that is horizontal for the current up axis or, in the Z-up
                        // vertical cases, into an upright plane. VerticalPerpendicular adds a
                        // quarter turn to the heading so the grid stands across the pipe rather
                        // than along it. NoPlane matches no case, so both rotations stay identity
                        // and the grid is only translated.
                        rotationX = new Rotation(-1.5707963267948966, Vector3D.AxisX);
                        rotationY = new Rotation(angle, Vector3D.AxisZ);
                        break;
                    case PlaneDirection.Vertical:
                        rotationY = new Rotation(angle, Vector3D.AxisY);
                        break;
                    case PlaneDirection.VerticalPerpendicular:
                        rotationY = new Rotation(1.5707963267948966 + angle, Vector3D.AxisY);
                        break;
                }
            }
            else
            {
                switch (dir)
                {
                    case PlaneDirection.Horizontal:
                        rotationY = new Rotation(angle, Vector3D.AxisZ);
                        break;
                    case PlaneDirection.Vertical:
                        rotationX = new Rotation(1.5707963267948966, Vector3D.AxisX);
                        rotationY = new Rotation(angle, Vector3D.AxisY);
                        break;
                    case PlaneDirection.VerticalPerpendicular:
                        rotationX = new Rotation(1.5707963267948966, Vector3D.AxisX);
                        rotationY = new Rotation(1.5707963267948966 + angle, Vector3D.AxisY);
                        break;
                }
            }
            Transformation translation = new devDept.Geometry.Translation(x1, y1, z1);
            // The product of translation and the two rotations is stored together with its
            // inverse. The next call relies on that inverse to undo exactly this placement.
            this.m_WorkplaneTransformation = translation * rotationX * rotationY;
            m_WorkplaneInverseTransformation = (Transformation)m_WorkplaneTransformation.Clone();
            m_WorkplaneInverseTransformation.Invert();
            this.m_WorkplaneGrid.TransformBy(m_WorkplaneTransformation);
            // The grid is added to the scene only once, and only after the scene has at least one
            // material. Later calls just move the entity that is already there.
            if (m_MainScene.Entities.IndexOf(this.m_WorkplaneGrid) == -1 && m_MainScene.Materials.Count > 0)
            {
                m_MainScene.Entities.Add(this.m_WorkplaneGrid);
            }
            m_MainScene.Entities.Regen();
            if (invalidateScene)
            {
                m_MainScene.Invalidate();
            }
        }
        /// <summary>
        /// Collects the feet of the perpendiculars dropped from the given point onto the beams of the model
        /// when they lie on the beam and differ from the given point
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectPerpendicularPoints(double x1, double y1, double z1)
        {
            if (!Obdanix.MetaPiping.Draw.Descriptors.TokenizerProcessDescriptor.ValidateExporter(92))
            {
                return;
            }
            // The list is rebuilt on every call, so points from an earlier position never remain.
            m_PerpendicularPoints.Clear();
            WpfPoint3D pt = new WpfPoint3D(x1, y1, z1);
            double x2 = 0;
            double y2 = 0;
            double z2 = 0;
            foreach (Element item in model.Elements)
            {
                // Elements that are not Beam are skipped, so other element kinds never produce
                // perpendicular points.
                Beam beam = item as Beam;
                if ((beam == null))
                {
                    continue;
                }
                if (Geometry.Perpendicular(item.Node1.Coor, item.Node2.Coor, pt, 1E-3, out x2, out y2, out z2))
                {
                    // A foot that matches the given point within 1E-3 means the point already lies
                    // on the beam's line, so it adds nothing to snap to.
                    if (Geometry.Equal(x1, y1, z1, x2, y2, z2, 1E-3))
                    {
                        continue;
                    }
                    // A foot on the infinite line outside the node-to-node segment is dropped.
                    if (Geometry.PtInSegment(new WpfPoint3D(x2, y2, z2), item.Node1.Coor, item.Node2.Coor, 1E-3))
                    {
                        m_PerpendicularPoints.Add(new DataPoint(x2, y2, z2, DataPointType.Perpendicular));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the node of the model lying near the given screen location
        /// </summary>
        /// <param name="aDesign"></param>
        /// <param name="aMouseLocation"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Node FindNodeNear(Design aDesign, System.Drawing.Point aMouseLocation)
        {
            // Mouse Y is measured from the top, so it is flipped against the control height to
            // match the screen coordinates that WorldToScreen returns.
            Point3D screenPoint = new Point3D(aMouseLocation.X, (aDesign.Size.Height - aMouseLocation.Y), 0);
            foreach (Node item in model.Nodes)
            {
                Point3D lScreenPoint = aDesign.WorldToScreen(item.Coor.X, item.Coor.Y, item.Coor.Z);
                // Depth is zeroed so the distance is purely two-dimensional on screen.
                lScreenPoint.Z = 0;
                // The first node within 40 screen units, scaled by ScreenScale, is returned in
                // collection order, which need not be the closest one. When no node is near,
                // default(Node) is returned.
                if ((lScreenPoint.DistanceTo(screenPoint) < 40 * ScreenScale))
                {
                    return item;
                }
            }
            return default(Node);
        }
        /// <summary>
        /// Returns the node of the model, or of a linked model when study links are shown, lying near the given screen location
        /// </summary>
        /// <param name="aDesign"></param>
        /// <param name="aMouseLocation"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Node FindNodeNearIncludingLinkedModels(Design aDesign, System.Drawing.Point aMouseLocation)
        {
            Point3D screenPoint = new Point3D(aMouseLocation.X, (aDesign.Size.Height - aMouseLocation.Y), 0);
            foreach (Node item in model.Nodes)
            {
                Point3D lScreenPoint = aDesign.WorldToScreen(item.Coor.X, item.Coor.Y, item.Coor.Z);
                lScreenPoint.Z = 0;
                if ((lScreenPoint.DistanceTo(screenPoint) < 40 * ScreenScale))
                {
                    return item;
                }
            }
            // Linked models are searched only after the own model finds nothing, and only while
            // both link flags are true. Linked entries with a null model are skipped, and the same
            // 40-unit scaled radius and first-match rule apply.
            if ((StudyLinksVisible == true))
            {
                if ((showStudyLinks == true))
                {
                    for (int lI = 0; lI < ModelHelper.linkedModels.datas.Count; lI += 1)
                    {
                        if ((ModelHelper.linkedModels.datas[lI].model == null))
                        {
                            continue;
                        }
                        foreach (Node item in ModelHelper.linkedModels.datas[lI].model.Nodes)
                        {
                            Point3D lScreenPoint = aDesign.WorldToScreen(item.Coor.X, item.Coor.Y, item.Coor.Z);
                            lScreenPoint.Z = 0;
                            if ((lScreenPoint.DistanceTo(screenPoint) < 40 * ScreenScale))
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            return default(Node);
        }
        #endregion methods
    }
}
