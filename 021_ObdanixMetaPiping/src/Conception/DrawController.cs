/*
 * Drives the rubber-band preview for drawing pipes in an Eyeshot Design scene. A start point comes
 * from a selected node or from SetStartPoint, and on every overlay pass the pointer is projected
 * onto two planes through that point. The result is snapped to the axis lines, to 72 points on a
 * 5-degree ring or to the current pipe direction, then drawn as a colored screen-space line.
 * SetCurrentWorkplane rebuilds workPlane, verticalPlane and the transform that places the square
 * origin marker and the ring, undoing the previous placement through the inverse kept in trans. A
 * node near the pointer becomes measurePoint; lining up with it on an axis locks that coordinate
 * and writes the axis distance into the focused TextBox. DrawOverlay reads model, drawController
 * and selectionController without null checks, and SetCurrentWorkplane does nothing until
 * Initialize has built the marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Obdanix;
using Plane = devDept.Geometry.Plane;
using Point = System.Drawing.Point;
using Obdanix.MetaPiping.Core;
using Model = Obdanix.MetaPiping.Core.Model;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Rotation = devDept.Geometry.Rotation;
using Vector3D = devDept.Geometry.Vector3D;
using Segment3D = devDept.Geometry.Segment3D;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Input;
using Obdanix.Engine3D;
using Obdanix.SDK;
using Obdanix.MetaPiping.Selection;
using Obdanix.Helper;
using Obdanix.MetaPiping.Draw;
using System.Media;
using System.Windows.Controls;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;
using devDept.Graphics;
using Resources = Obdanix.MetaPiping.Conception.Properties.Resources;

namespace Obdanix.MetaPiping.Conception
{ 
    /// <summary>
    /// Holds the drawing state shared by the handlers. Active gates SelectionChanged, MouseMove and
    /// DrawOverlay, and startPoint anchors the preview. SetCurrentWorkplane, UnSelectList and
    /// SnapPointerToDirections rebuild or reset the two planes, the marker mesh and the snap flags.
    /// </summary>
    public class DrawController
    {
        public bool Active = false;
        /// <summary>
        /// Plane the pointer is projected onto to get currentPoint. It is horizontal unless the
        /// workplane direction is Vertical, in which case it matches verticalPlane.
        /// </summary>
        public Plane workPlane = new Plane();
        /// <summary>
        /// Plane containing the vertical axis through the start point, or the pipe heading and the
        /// vertical axis when PipeDirection is set. The pointer's projection onto it is
        /// currentVerticalPoint, used for vertical and pipe-direction snaps.
        /// </summary>
        public Plane verticalPlane = new Plane();
        /// <summary>
        /// Anchor of the preview line; while it is null no preview is drawn. It is set from the
        /// selected node or SetStartPoint and cleared by left and right clicks.
        /// </summary>
        public Point3D startPoint;
        /// <summary>
        /// Pointer projected onto workPlane, then moved by SnapPointerToDirections; DrawOverlay
        /// measures DistanceFromStart to it.
        /// </summary>
        public Point3D currentPoint = null;
        public Point3D currentVerticalPoint = null;
        /// <summary>
        /// Input control that DrawOverlay refocuses while a preview is drawn. When it is a TextBox,
        /// it is filled with the measured axis distance.
        /// </summary>
        public Control focusedControl = null;
      
        

        
        public Model model;

     
        /// <summary>
        /// Carries PipeDirection, the unit heading of the pipe at the start node, and
        /// DistanceFromStart, which is rewritten on every preview frame.
        /// </summary>
        public CurrentPipingDrawValues currentPipingValues = new CurrentPipingDrawValues();

         

        IObdanixApplication app;

        bool isYVertical; 

        /// <summary>
        /// Last pointer position from MouseMove, in the screen frame the overlay and view cube
        /// tests use. MouseDown reads it rather than the click event's own position.
        /// </summary>
        Point pointerPosition;
        /// <summary>
        /// Snap result set by SnapPointerToDirections; SetOperationColor turns it into the line
        /// color.
        /// </summary>
        DrawLineColor operationColor;

        Design MainScene;

        public PlaneDirection currentWorkplaneDirection = PlaneDirection.NoPlane;
        

        /// <summary>
        /// True while the middle button is held, so focus is not pulled to focusedControl during
        /// orbiting.
        /// </summary>
        bool isOrbiting;
        /// <summary>
        /// Half the side of the square origin marker and the radius of the direction ring, in model
        /// units.
        /// </summary>
        int ArrowSize = 500;
        Mesh originArrow = null;
        /// <summary>
        /// Inverse of the last placement of originArrow. SetCurrentWorkplane applies it first to
        /// bring the mesh back to its local frame before applying the new placement, so placements
        /// do not pile up.
        /// </summary>
        Transformation trans = new Transformation();
        /// <summary>
        /// Local-to-world placement of the marker and the direction ring: a translation to the
        /// start point combined with a tilt into the plane and a turn by the pipe heading. It stays
        /// null until the first SetCurrentWorkplane call that gets past its guard.
        /// </summary>
        private Transformation workplaneTransformation;
        /// <summary>
        /// 72 points on a circle of radius ArrowSize in the local XY plane, one every 5 degrees,
        /// starting on +X.
        /// </summary>
        List<Point2D> directionStates = new List<Point2D>();
        /// <summary>
        /// Ring index times 5 of the last ring snap, or -1 when there is none; it drives the angle
        /// label in DrawOverlay.
        /// </summary>
        int snappedAngle;
        double snappedAngleX;
        double snappedAngleY;
        /// <summary>
        /// Node near the pointer that measure snaps line up with. It is kept until another node is
        /// found or until it turns up in the selection.
        /// </summary>
        Node measurePoint = null;

        /// <summary>
        /// Set by SnapPointerToDirections when the snapped coordinate on that axis was locked to
        /// measurePoint. DrawOverlay then draws the dashed guide and the distance text.
        /// </summary>
        bool measureX = false;
        bool measureY = false;
        bool measureZ = false;
        

        List<ColoredLine> coloredLines = null;

        SelectionController selectionController = null;
                
        Obdanix.MetaPiping.Draw.DrawController drawController = null;




        /// <summary>
        /// Establece un comunicador de las aplicaciones
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.app = application;
        }

        /// <summary>
        /// Establece el modelo de tuberías
        /// </summary>
        public void SetModel(Model aModel)
        {
            this.model = aModel;

            coloredLines = null;


            // isYVertical is true when Y, not Z, is the vertical axis; the plane and
            // snap code picks axes by this flag.
            isYVertical = !model.ZVertical;
        }

        /// <summary>
        /// Establece escena principal
        /// </summary>
        public void SetMainScene(Design aScene)
        {
            this.MainScene = aScene;
        }

        /// <summary>
        /// Establece Selection controller
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.selectionController = aSelectionController;
        }


        /// <summary>
        /// Establece Draw controller
        /// </summary>
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            this.drawController = aDrawController;
        }


        public void Initialize(bool Yvertical)
        {
            //Called to initialize origin arrow and direction states
            int i;
            Quad q;

            originArrow = null;

            currentWorkplaneDirection = PlaneDirection.NoPlane;

            // originArrow was just cleared, so this call returns at its guard; the planes keep
            // their earlier state until a later call after the marker is built.
            SetCurrentWorkplane(0, 0, 0, currentWorkplaneDirection);


            // Clears the selection, pipe heading and measure state, so the new marker starts with
            // no heading.
            UnSelectList();


            startPoint = null;

            focusedControl = null;

            // Square from -500 to +500 in X and Y at Z = 0, centred on the local origin so that
            // the placement transform centres it on the start point.
            q = new Quad(-ArrowSize, -ArrowSize, 0, ArrowSize, -ArrowSize, 0, ArrowSize, ArrowSize, 0, -ArrowSize, ArrowSize, 0);

            originArrow = q.ConvertToMesh(1, 1, Mesh.natureType.RichSmooth, true);

            originArrow.ApplyMaterial(Resources.me_black, textureMappingType.Cubic, 1, 1);

            // Hidden until SetCurrentWorkplane shows it for a Horizontal or Vertical plane.
            originArrow.Visible = false;

            // Reset together with the new mesh: the fresh quad is untransformed, so the undo
            // transform must be identity.
            trans = new Transformation();
            trans.Identity();

            //get states with 5 degrees increments for pipe direction
            directionStates = new List<Point2D>();

            double xstate;
            double ystate;
            double angle;
            double modSize;

            modSize = ArrowSize;

            angle = Obdanix.Helper.Geometry.DegreeToRadian(5);

            // 360 / 5 gives 72 steps; for example i = 18 gives 90 degrees and the point (0, 500),
            // up to rounding.
            for (i = 0; i < 360 / 5; i++)
            {
                xstate = modSize * Math.Cos(i * angle);
                ystate = modSize * Math.Sin(i * angle);
                directionStates.Add(new Point2D(xstate, ystate));
            }
        }

        /// <summary>
        /// Establece el plano actual
        /// </summary>
        public void SetCurrentPlane(Plane plane, double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3)
        {
            // Fits the given plane through the three points. Callers pass an origin, a point one
            // unit along one direction and a point one unit along another, so the plane spans
            // those two directions.
            Point3D p1, p2, p3;
            p1 = new Point3D(x1, y1, z1);
            p2 = new Point3D(x2, y2, z2);
            p3 = new Point3D(x3, y3, z3);

            plane.CreateFromPoints(p1, p2, p3);

        }

        /// <summary>
        /// Rebuilds both drawing planes and the marker placement at (x1, y1, z1) for the given
        /// direction. It then adds the marker to MainScene when the pipe tool is active and
        /// regenerates the scene. While originArrow is null it returns without changing anything.
        /// </summary>
        public void SetCurrentWorkplane(double x1, double y1, double z1, PlaneDirection dir, bool invalidateScene = false)
        {
            //Called to define current working plane

            double x2, y2, z2, x3, y3, z3, x4, y4, z4;
            double angle;

            if (originArrow == null)
            {
                return;
            }

            // Stored before the planes are built, so SnapPointerToDirections sees the same
            // direction.
            currentWorkplaneDirection = dir;

            // All helper points start at the origin; each branch below offsets one coordinate by 1
            // to pick the plane's second direction.
            x2 = x1;
            y2 = y1;
            z2 = z1;

            x3 = x1;
            y3 = y1;
            z3 = z1;

            x4 = x1;
            y4 = y1;
            z4 = z1;


            switch (dir)
            {
                case PlaneDirection.NoPlane:
                    if (originArrow != null)
                    {
                        originArrow.Visible = false;
                    }

                    break;
                case PlaneDirection.Horizontal:

                    if (originArrow != null)
                    {
                        originArrow.Visible = true;
                    }
                    break;

                case PlaneDirection.Vertical:

                    if (originArrow != null)
                    {
                        originArrow.Visible = true;
                    }

                    break;
            }

            // Vertical: both planes span X and the vertical axis. For example, with Z vertical the
            // points are (x1,y1,z1), (x1+1,y1,z1) and (x1,y1,z1+1).
            if (dir == PlaneDirection.Vertical)
            {
                x2 = x1 + 1;

                if (isYVertical)
                {
                    y3 = y1 + 1;
                }
                else
                {
                    z3 = z1 + 1;
                }

                SetCurrentPlane(workPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
                SetCurrentPlane(verticalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
            }
            else if (dir == PlaneDirection.NoPlane || dir == PlaneDirection.Horizontal)
            {
                // NoPlane and Horizontal: workPlane spans X and the other horizontal axis, and
                // verticalPlane spans X and the vertical axis. With Y vertical these are the XZ
                // and XY planes.
                x2 = x1 + 1;

                if (isYVertical)
                {
                    z3 = z1 + 1;
                    y4 = y1 + 1;
                }
                else
                {
                    y3 = y1 + 1;
                    z4 = z1 + 1;
                }

                SetCurrentPlane(workPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
                SetCurrentPlane(verticalPlane, x1, y1, z1, x2, y2, z2, x4, y4, z4);
            }

            //vertical plane along the pipe direction
            if (currentPipingValues.PipeDirection != null)
            {
                // Replaces verticalPlane with a plane containing the pipe heading and the vertical
                // axis, so the pointer can move along the pipe. For example, with Z vertical and
                // heading (1,0,0) the points are (x1,y1,z1), (x1+1,y1,z1) and (x1+1,y1,z1+1),
                // which form an XZ plane.
                x2 = x1 + currentPipingValues.PipeDirection.X;
                y2 = y1 + currentPipingValues.PipeDirection.Y;
                z2 = z1 + currentPipingValues.PipeDirection.Z;

                x3 = x2;

                if (isYVertical)
                {
                    // A heading of exactly ±1 on the vertical axis would put the third point on
                    // the same line, so X is used as the second direction instead.
                    if (Math.Abs(currentPipingValues.PipeDirection.Y) == 1)
                    {
                        x3 = x2 + 1;
                        y3 = y2;
                        z3 = z2;
                    }
                    else
                    {
                        y3 = y2 + 1;
                        z3 = z2;
                    }
                }
                else
                {
                    if (Math.Abs(currentPipingValues.PipeDirection.Z) == 1)
                    {
                        x3 = x2 + 1;
                        y3 = y2;
                        z3 = z2;
                    }
                    else
                    {
                        y3 = y2;
                        z3 = z2 + 1;
                    }
                }

                SetCurrentPlane(verticalPlane, x1, y1, z1, x2, y2, z2, x3, y3, z3);
            }


            Transformation rotation;
            Transformation currentRotation;
            Transformation translation;

            // Undoes the previous placement first; trans is identity after Initialize.
            originArrow.TransformBy(trans);

            if (currentPipingValues.PipeDirection != null)
            {
                // Heading of the pipe from its X component and its other horizontal component,
                // with Z negated when Y is vertical. With no heading the angle is 0.
                angle = Obdanix.Helper.Geometry.GetTrigonometricAngle(currentPipingValues.PipeDirection.X,
                    isYVertical ? -currentPipingValues.PipeDirection.Z : currentPipingValues.PipeDirection.Y);
            }
            else
            {
                angle = 0;
            }

            // The quad lies in local XY. With Y vertical that plane is already vertical, so only
            // Horizontal needs the -90 degree tilt about X into XZ, and the heading turns about Y.
            // With Z vertical, XY is already horizontal; Vertical and NoPlane tilt +90 degrees
            // about X and turn about Y.
            if (isYVertical)
            {
                if (dir == PlaneDirection.Horizontal)
                {
                    rotation = new Rotation(-Math.PI / 2, Vector3D.AxisX);
                }
                else
                {
                    rotation = new Identity();
                }

                currentRotation = new Rotation(angle, Vector3D.AxisY);
            }
            else if (dir == PlaneDirection.Horizontal)
            {
                rotation = new Identity();
                currentRotation = new Rotation(angle, Vector3D.AxisZ);
            }
            else
            {
                rotation = new Rotation(Math.PI / 2, Vector3D.AxisX);
                currentRotation = new Rotation(angle, Vector3D.AxisY);
            }

            translation = new devDept.Geometry.Translation(x1, y1, z1);

            // Combined placement; its inverse is kept in trans for the next call.
            workplaneTransformation = translation * rotation * currentRotation;
            trans = (Transformation)workplaneTransformation.Clone();
            trans.Invert();

            originArrow.TransformBy(workplaneTransformation);

            if (MainScene != null)
            {
                // The marker is added only for the pipe tool and only once, checked through
                // IndexOf. Regen runs in every case; Invalidate runs only when requested.
                if (drawController.currentTool == DrawTool.Pipe && MainScene.Entities.IndexOf(originArrow) == -1)
                {
                    MainScene.Entities.Add(originArrow);
                }

                MainScene.Entities.Regen();

                if (invalidateScene)
                {
                    MainScene.Invalidate();
                }
            }
        }

        /// <summary>
        /// Resets everything tied to the current start node: selection, pipe heading, angle label
        /// and measure state. startPoint is left unchanged.
        /// </summary>
        public void UnSelectList()
        {
            if (selectionController != null)
            {
                selectionController.UnselectList();
            }

            currentPipingValues.PipeDirection = null;

            snappedAngle = -1;
            measurePoint = null;
            measureX = false;
            measureY = false;
            measureZ = false;
        }

        #region events callback


        public void SelectionChanged()
        {
            //called to init measure task when new item is selected on top selection updated

            if (selectionController == null)
            {
                return;
            }

            if (!Active)
            {
                return;
            }

            // An empty selection only hides the marker; the switch below still runs.
            if (selectionController.selectedList.Count == 0)
            {
                if (originArrow != null)
                {
                    originArrow.Visible = false;
                }
            }

            switch (selectionController.GetSelectionType())
            {
                case SelectionType.SingleObject:

                    // Only a single selected node becomes a start point. If its first element is a
                    // Pipe, the heading comes from DL, normalised to unit length.
                    if ((selectionController.selectedList.Count == 1))
                    {
                        Node nodeSelected;

                        nodeSelected = (Node)(selectionController.selectedList[0]);

                        if (nodeSelected.Elements.Count > 0)
                        {
                            if (nodeSelected.Elements[0] is Pipe)
                            {
                                //item node found
                                Pipe pipe = (Pipe)nodeSelected.Elements[0];

                                currentPipingValues.PipeDirection = new Vector3D(pipe.DL.X, pipe.DL.Y, pipe.DL.Z);
                                currentPipingValues.PipeDirection.Normalize();
                            }
                        }

                        // A new point built from the node's coordinates, not the node's own
                        // object.
                        startPoint = new Point3D(nodeSelected.Coor.X, nodeSelected.Coor.Y, nodeSelected.Coor.Z);

                        // Rebuilds the planes and the marker at the node, keeping the current
                        // plane direction and using the heading just set.
                        SetCurrentWorkplane(startPoint.X, startPoint.Y, startPoint.Z, currentWorkplaneDirection);

                        // The marker is added only when its material is registered in the scene.
                        if (drawController.currentTool == DrawTool.Pipe && MainScene.Materials.Contains(Resources.me_black) && originArrow != null)
                        {
                            if (MainScene.Entities.IndexOf(originArrow) == -1)
                            {
                                MainScene.Entities.Add(originArrow);
                            }
                        }

                        MainScene.Invalidate();
                    }
                    break;

                default:
                    break;

            }


        }



        public void MouseMove(Design Scene, MouseEventArgs e)
        {
            if (Active)
            {
                // Converted to the render context's point type, so DrawOverlay,
                // FindNodeNearPointer and the view cube test all use one frame.
                pointerPosition = RenderContextUtility.ConvertPoint(Scene.GetMousePosition(e));

                isOrbiting = (e.MiddleButton == MouseButtonState.Pressed);

            }

        }

        public void MouseDown(Design Scene, MouseButtonEventArgs e)
        {
            // Later SetCurrentWorkplane calls regenerate this scene.
            MainScene = Scene;

            // Clicks on the view cube, tested with the last MouseMove position, leave the drawing
            // state untouched.
            if (Scene.ActiveViewport.ViewCubeIcon.Contains(pointerPosition))
            {
                return;
            }

            switch (e.ChangedButton)
            {
                // Left click ends the current preview by removing the marker and clearing the
                // start point.
                case MouseButton.Left:

                    if (Scene.Entities.IndexOf(originArrow) != -1)
                    {
                        Scene.Entities.Remove(originArrow);
                    }

                    startPoint = null;

                    break;
                case MouseButton.Middle:

                    // A single middle click focuses the scene; a double click zooms to fit.
                    if (e.ClickCount == 1)
                    {
                        ((System.Windows.UIElement)Scene).Focus();
                    }
                    else
                    {
                        Scene.ZoomFit();
                    }

                    break;
                // Right click cancels completely: start point, marker, selection, heading and
                // measure state.
                case MouseButton.Right:

                    //cancel selection highlights
                    startPoint = null;

                    if (Scene.Entities.IndexOf(originArrow) != -1)
                    {
                        Scene.Entities.Remove(originArrow);
                    }

                    UnSelectList();

                    Scene.Invalidate();

                    ((System.Windows.UIElement)Scene).Focus();

                    break;
                default:
                    break;
            }
        }

        public void MouseUp(Design Scene, MouseButtonEventArgs e)
        {
        }

        public void DrawOverlay(Design Scene, CWDrawOverlayArgs e)
        {
            Point3D p1, p;

            List<Point3D> pList;
            Point3D aPoint;
            Node nodeCandidate;
            System.Drawing.RectangleF r;

            if (!Active)
            {
                return;
            }

            // Both projections are recomputed every frame from pointerPosition; snapping then
            // moves currentPoint.
            Scene.ScreenToPlane(pointerPosition, workPlane, out currentPoint);
            Scene.ScreenToPlane(pointerPosition, verticalPlane, out currentVerticalPoint);

            if (drawController.currentTool == DrawTool.Pipe && startPoint != null && currentPoint != null && currentVerticalPoint != null)
            {
                if (focusedControl != null && !isOrbiting)
                {
                    if (!focusedControl.IsFocused)
                    {
                        //put focus at the first value
                        focusedControl.Focus();
                    }
                }

                nodeCandidate = FindNodeNearPointer(Scene, pointerPosition);

                // measurePoint is sticky: moving the pointer away from a node keeps the last node
                // found.
                if (nodeCandidate != null && nodeCandidate != measurePoint)
                {
                    // store result
                    measurePoint = nodeCandidate;
                }

                // A node that is in the selection, such as the selected start node, is never a
                // measure target.
                if (selectionController.selectedList.IndexOf(measurePoint) > -1)
                {
                    measurePoint = null;
                }

                e.RenderContext.SetColorWireframe(Color.Black);

                // Must run before the distance and the line are computed, because it moves
                // currentPoint onto the snapped position and sets the measure flags and the color.
                SnapPointerToDirections(Scene, pointerPosition, ref currentPoint, currentVerticalPoint);

                currentPipingValues.DistanceFromStart = startPoint.DistanceTo(currentPoint);

                // The line is drawn in screen space with depth testing off, so it stays visible
                // over the geometry.
                e.RenderContext.SetState(depthStencilStateType.DepthTestOff);
                e.RenderContext.SetLineSize(1, true);

                p1 = Scene.WorldToScreen(startPoint);
                p = Scene.WorldToScreen(currentPoint);

                // Z is zeroed so both points lie in the screen plane.
                p1.Z = 0;
                p.Z = 0;

                pList = new List<Point3D>();
                pList.Add(p1);
                pList.Add(p);

                SetOperationColor(e.RenderContext);

                e.RenderContext.DrawLines(pList.ToArray());

                if (measurePoint != null)
                {
                    aPoint = Scene.WorldToScreen(measurePoint.Coor.X, measurePoint.Coor.Y, measurePoint.Coor.Z);

                    // 11-pixel square centred on the node, with 5 pixels on each side of its
                    // centre pixel.
                    r = new System.Drawing.RectangleF((float)aPoint.X - 5f, (float)aPoint.Y - 5f, 11f, 11f);

                    e.RenderContext.SetColorWireframe(Color.GreenYellow);
                    e.RenderContext.DrawQuad(r);

                    if (focusedControl is TextBox)
                    {
                        TextBox x = (TextBox)focusedControl;
                        // Cleared every frame; only an axis locked to the measure node fills it
                        // again below.
                        x.Text = "";
                    }

                    // Dashed red guide from the node to the snapped pointer when X was locked; the
                    // Y and Z blocks below do the same in green and blue.
                    if (measureX)
                    {
                        e.RenderContext.SetLineStipple(1, (ushort)3855, Scene.Viewports[0].Camera);
                        e.RenderContext.EnableLineStipple(true);
                        e.RenderContext.SetColorWireframe(Color.Red);

                        pList = new List<Point3D>();
                        pList.Add(aPoint);
                        pList.Add(p);
                        e.RenderContext.DrawLines(pList.ToArray());

                        // Distance from the start to the start with only X replaced, which is
                        // |node X − start X|. For example, start X 100 and node X 350 give 250;
                        // the Y and Z blocks below work the same way.
                        if (focusedControl is TextBox)
                        {
                            ((TextBox)(focusedControl)).Text = string.Format(Resources.fo_dimension, Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, measurePoint.Coor.X, startPoint.Y, startPoint.Z));
                        }
                    }

                    if (measureY)
                    {
                        e.RenderContext.SetLineStipple(1, (ushort)3855, Scene.Viewports[0].Camera);
                        e.RenderContext.EnableLineStipple(true);
                        e.RenderContext.SetColorWireframe(Color.Green);

                        pList = new List<Point3D>();
                        pList.Add(aPoint);
                        pList.Add(p);
                        e.RenderContext.DrawLines(pList.ToArray());

                        if (focusedControl is TextBox)
                        {
                            ((TextBox)(focusedControl)).Text = string.Format(Resources.fo_dimension, Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, measurePoint.Coor.Y, startPoint.Z));
                        }
                    }

                    if (measureZ)
                    {
                        e.RenderContext.SetLineStipple(1, (ushort)3855, Scene.Viewports[0].Camera);
                        e.RenderContext.EnableLineStipple(true);
                        e.RenderContext.SetColorWireframe(Color.Blue);

                        pList = new List<Point3D>();
                        pList.Add(aPoint);
                        pList.Add(p);
                        e.RenderContext.DrawLines(pList.ToArray());

                        if (focusedControl is TextBox)
                        {
                            ((TextBox)(focusedControl)).Text = string.Format(Resources.fo_dimension, Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, startPoint.Y, measurePoint.Coor.Z));
                        }
                    }

                    // Turns stippling off so later drawing is solid.
                    e.RenderContext.EnableLineStipple(false);
                }
            }


            // snappedAngle is in degrees, or -1 when no angle step matched; snappedAngleX and
            // snappedAngleY hold where to draw its label.
            if (snappedAngle != -1)
            {
                string tText;


                // snappedAngle is only set to a step by SnapPointerToDirections; the label goes at
                // the screen position of the matched ring point.
                tText = string.Format(Resources.te_StageFormat, snappedAngle);
                ((Design3D)Scene).Draw3DText((int)snappedAngleX, (int)snappedAngleY, tText, new Font(Resources.fo_ez, 8.25f), Color.Green, System.Drawing.ContentAlignment.BottomLeft);
            }

        }

        #region find node near pointer

        /// <summary>
        /// Returns the first node in model.Nodes whose screen position lies within 40 × ScreenScale
        /// pixels of the pointer, not the nearest one, or null when none does. For example,
        /// ScreenScale 1.5 gives 60 pixels. Mouse Y is flipped against the scene height before it
        /// is compared with WorldToScreen results.
        /// </summary>
        Node FindNodeNearPointer(Design scene, Point mousePosition)
        {
            Point3D rayPoint;

            Size pa;

            Point3D testPoint;

            pa = scene.Size;
            rayPoint = new Point3D(mousePosition.X, pa.Height - mousePosition.Y, 0);

            foreach (var item in model.Nodes)
            {
                testPoint = scene.WorldToScreen(item.Coor.X, item.Coor.Y, item.Coor.Z);
                testPoint.Z = 0;

                if (testPoint.DistanceTo(rayPoint) < 40 * drawController.ScreenScale)
                {
                    //item candidate found
                    return item;
                }
            }

            return null;
        }

        #endregion

        #region set operation color

        /// <summary>
        /// Maps the snap result to a wireframe color; Green is drawn as LimeGreen, and any other
        /// value leaves the color set before the call.
        /// </summary>
        void SetOperationColor(RenderContextBase renderContext)
        {
            switch (operationColor)
            {
                case DrawLineColor.Red:
                    renderContext.SetColorWireframe(Color.Red);
                    break;
                case DrawLineColor.Green:
                    renderContext.SetColorWireframe(Color.LimeGreen);
                    break;
                case DrawLineColor.Blue:
                    renderContext.SetColorWireframe(Color.Blue);
                    break;
                case DrawLineColor.Black:
                    renderContext.SetColorWireframe(Color.Black);
                    break;
                case DrawLineColor.Fuchsia:
                    renderContext.SetColorWireframe(Color.Fuchsia);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region snap pointer to directions

        /// <summary>
        /// Moves pmpointer, the workPlane point, onto the first target within 40 × ScreenScale
        /// pixels of the pointer. The X, Y and Z axis lines are tested in that order and each
        /// returns on a hit. The 5-degree ring is tested next, then the pipe heading, which
        /// overrides a ring hit but leaves its angle label. pppointer, the verticalPlane point,
        /// supplies positions off the workplane.
        /// </summary>
        void SnapPointerToDirections(Design scene, Point mousePosition, ref Point3D pmpointer, Point3D pppointer)
        {
            Point3D r;

            Segment3D segX;
            Point3D pX;
            Segment3D segY;
            Point3D pY;
            Segment3D segZ;
            Point3D pZ;
            Segment3D currentSeg;
            Point3D pResult;
            int stateOffset;
            int measureDenom;
            Point3D tPoint;
            Point3D testPoint;
            Size pa;

            // Cleared on every call, so snaps from the previous frame never carry over.
            snappedAngle = -1;
            measureX = false;
            measureY = false;
            measureZ = false;

            pa = scene.Size;
            r = new Point3D(mousePosition.X, pa.Height - mousePosition.Y, 0);

            // Black means that no snap matched.
            operationColor = DrawLineColor.Black;

            //X axis
            segX = new Segment3D(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X + 10.0, startPoint.Y, startPoint.Z);

            // Snaps to the X line through the start point. Within 0.05 of the measure node's X,
            // the node's exact X is used and measureX is set.
            pX = pmpointer.ProjectTo(segX);

            tPoint = scene.WorldToScreen(pX);
            tPoint.Z = 0;

            if (tPoint.DistanceTo(r) < 40 * drawController.ScreenScale)
            {
                if (measurePoint != null && Math.Abs(pX.X - measurePoint.Coor.X) < 0.05)
                {
                    measureX = true;
                    pmpointer.X = measurePoint.Coor.X;
                }
                else
                {
                    pmpointer.X = pX.X;
                }

                pmpointer.Y = pX.Y;
                pmpointer.Z = pX.Z;

                operationColor = DrawLineColor.Red;
                return;
            }

            //Y axis
            segY = new Segment3D(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, startPoint.Y + 10.0, startPoint.Z);

            // The vertical axis does not lie in the horizontal workPlane, so the vertical line is
            // snapped from the verticalPlane point: here Y when Y is vertical, and Z in the block
            // below otherwise.
            if (isYVertical)
            {
                pY = pppointer.ProjectTo(segY);
            }
            else
            {
                pY = pmpointer.ProjectTo(segY);
            }

            tPoint = scene.WorldToScreen(pY);
            tPoint.Z = 0;

            if (tPoint.DistanceTo(r) < 40 * drawController.ScreenScale)
            {
                pmpointer.X = pY.X;

                if (measurePoint != null && Math.Abs(pY.Y - measurePoint.Coor.Y) < 0.05)
                {
                    measureY = true;
                    pmpointer.Y = measurePoint.Coor.Y;
                }
                else
                {
                    pmpointer.Y = pY.Y;
                }

                pmpointer.Z = pY.Z;

                operationColor = DrawLineColor.Green;
                return;
            }

            //Z axis
            segZ = new Segment3D(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, startPoint.Y, startPoint.Z + 10.0);

            if (isYVertical)
            {
                pZ = pmpointer.ProjectTo(segZ);
            }
            else
            {
                pZ = pppointer.ProjectTo(segZ);
            }

            tPoint = scene.WorldToScreen(pZ);
            tPoint.Z = 0;

            if (tPoint.DistanceTo(r) < 40 * drawController.ScreenScale)
            {
                pmpointer.X = pZ.X;
                pmpointer.Y = pZ.Y;

                if (measurePoint != null && Math.Abs(pZ.Z - measurePoint.Coor.Z) < 0.05)
                {
                    measureZ = true;
                    pmpointer.Z = measurePoint.Coor.Z;
                }
                else
                {
                    pmpointer.Z = pZ.Z;
                }

                operationColor = DrawLineColor.Blue;
                return;
            }

            //direction states around the start point
            if (workplaneTransformation != null && currentWorkplaneDirection != PlaneDirection.NoPlane)
            {
                // stateOffset counts ring points from 0; only the first ring point in range is
                // taken.
                stateOffset = -1;
                measureDenom = directionStates.Count;

                foreach (Point2D item in directionStates)
                {
                    //calculate state
                    stateOffset++;

                    testPoint = new Point3D(item.X, item.Y, 0);
                    // Direction states live in the arrow's local frame; workplaneTransformation places them at
                    // the start point, rotated to the working plane and the pipe heading, so they
                    // follow the current workplane.
                    testPoint.TransformBy(workplaneTransformation);

                    tPoint = scene.WorldToScreen(testPoint);
                    tPoint.Z = 0;

                    // A ring snap puts the pointer exactly ArrowSize (500) from the start point,
                    // because the placement only turns and moves.
                    if (tPoint.DistanceTo(r) < 40 * drawController.ScreenScale)
                    {
                        pmpointer.X = testPoint.X;
                        pmpointer.Y = testPoint.Y;
                        pmpointer.Z = testPoint.Z;

                        operationColor = DrawLineColor.Green;

                        // 72 points give 360 / 72 = 5 degrees per step, so index 18 shows 90.
                        snappedAngle = stateOffset * (360 / measureDenom);

                        snappedAngleX = tPoint.X;
                        snappedAngleY = tPoint.Y;

                        break;
                    }
                }
            }

            //current pipe direction
            if (currentPipingValues.PipeDirection != null)
            {
                // Runs even after a ring snap and wins when in range. It uses the verticalPlane
                // point, which lies in the plane built to contain the heading.
                currentSeg = new Segment3D(startPoint.X, startPoint.Y, startPoint.Z,
                    startPoint.X + currentPipingValues.PipeDirection.X,
                    startPoint.Y + currentPipingValues.PipeDirection.Y, startPoint.Z + currentPipingValues.PipeDirection.Z);

                pResult = pppointer.ProjectTo(currentSeg);

                tPoint = scene.WorldToScreen(pResult);

                tPoint.Z = 0;

                if (tPoint.DistanceTo(r) < 40 * drawController.ScreenScale)
                {
                    pmpointer.X = pResult.X;
                    pmpointer.Y = pResult.Y;
                    pmpointer.Z = pResult.Z;

                    operationColor = DrawLineColor.Fuchsia;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Starts drawing at explicit coordinates. A node found there within 0.001 is selected,
        /// plugins are notified, and its first element's direction becomes the heading; without a
        /// node the heading stays cleared by UnSelectList. The planes and the marker are then
        /// rebuilt at the point.
        /// </summary>
        public void SetStartPoint(double aX, double aY, double aZ)
        {
            Node cNode;
            Piping pipeAtNode;

            UnSelectList();

            cNode = model.FindNodeByCoordinates(aX, aY, aZ, 0.001);

            if (cNode != null)
            {
                //manually adding measure point 
                selectionController.AddNodeToSelection(cNode);

                selectionController.NotifyAllPluginsFromSelectionChanged();

                if (cNode.Elements.Count > 0)
                {
                    // Cast with as, so a first element that is not Piping gives no heading.
                    pipeAtNode = cNode.Elements[0] as Piping;

                    if (pipeAtNode != null)
                    {
                        currentPipingValues.PipeDirection = new Vector3D(pipeAtNode.DL.X, pipeAtNode.DL.Y, pipeAtNode.DL.Z);
                        currentPipingValues.PipeDirection.Normalize();
                    }
                }
            }

            // Taken from the arguments, not from the node's coordinates, even when a node was
            // found within the tolerance.
            startPoint = new Point3D(aX, aY, aZ);

            SetCurrentWorkplane(aX, aY, aZ, currentWorkplaneDirection);

        }

    }
}
