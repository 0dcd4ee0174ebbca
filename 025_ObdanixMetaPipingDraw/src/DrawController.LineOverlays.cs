/*
 * Draws screen-space overlays on a Design3D scene: square markers at pipe nodes chosen by mass
 * model, leader lines with text labels for elements and restraints, fuchsia highlights for
 * selected nodes, and plain line overlays. Each drawing method sets the render context's wireframe
 * colour, and most also switch off depth testing, so the overlay shows over the model. Markers and
 * labels are projected with WorldToScreen and drawn only when the projected point lies strictly
 * inside the viewport scaled by ScreenScale. The line overlay methods draw into the shared
 * m_MainScene field, while the others take the scene as an argument.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Core;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using Point3D = devDept.Geometry.Point3D;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        #region PrivateMethod

        /// <summary>
        /// Draws a square marker at one or both end nodes of an element, but only for nodes whose
        /// layer is visible according to ModelHelper.IsNodeLayeredVisible. The square is 10 *
        /// ScreenScale on a side and centred on the projected node, so at ScreenScale 1.5 it is 15
        /// pixels wide, starting 7.5 pixels left of and above the node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawMassMarkers(Design3D design, Model model, Color color, MassModel massModel, double outerDiameter, Node node1, Node node2)
        {
            // A zero outer diameter draws no marker for any mass model.
            if (outerDiameter == 0)
                return;

            string temp = model.Units.ConvertFromMKSToString(UNIT.Length, outerDiameter, 20) + "OD" + model.Units.GetUnitLabel(UNIT.Length);

            // Which node gets a marker depends on the mass model: AtEnd marks Node2,
            // AtStart marks Node1, and HalfAtBoth marks both.
            if (massModel == MassModel.AtEnd)
            {
                if (ModelHelper.IsNodeLayeredVisible(node2, model))
                {
                    Point3D screen_p3 = design.WorldToScreen(node2.Coor.X, node2.Coor.Y, node2.Coor.Z);
                    // The bounds are strict, so a node projected exactly onto the left or top edge
                    // (X or Y equal to 0) or onto the scaled right or bottom edge gets no marker.
                    // The limits are ActualWidth and ActualHeight multiplied by ScreenScale.
                    if (screen_p3.X > 0 && screen_p3.X < (this.ScreenScale * design.ActualWidth) && screen_p3.Y > 0 && screen_p3.Y < (this.ScreenScale * design.ActualHeight))
                    {
                        design.RenderContext.SetColorWireframe(color);
                        design.RenderContext.DrawQuad(new System.Drawing.RectangleF((float)screen_p3.X - (5.0f * this.ScreenScale), (float)screen_p3.Y - (5.0f * this.ScreenScale), 10.0f * this.ScreenScale, 10.0f * this.ScreenScale));
                    }
                }
            }
            if (massModel == MassModel.AtStart)
            {
                if (ModelHelper.IsNodeLayeredVisible(node1, model))
                {
                    Point3D screen_p2 = design.WorldToScreen(node1.Coor.X, node1.Coor.Y, node1.Coor.Z);
                    if (screen_p2.X > 0 && screen_p2.X < (this.ScreenScale * design.ActualWidth) && screen_p2.Y > 0 && screen_p2.Y < (this.ScreenScale * design.ActualHeight))
                    {
                        design.RenderContext.SetColorWireframe(color);
                        design.RenderContext.DrawQuad(new System.Drawing.RectangleF((float)screen_p2.X - (5.0f * this.ScreenScale), (float)screen_p2.Y - (5.0f * this.ScreenScale), 10.0f * this.ScreenScale, 10.0f * this.ScreenScale));
                    }
                }
            }
            if (massModel == MassModel.HalfAtBoth)
            {
                if (ModelHelper.IsNodeLayeredVisible(node1, model))
                {
                    Point3D screen_p2 = design.WorldToScreen(node1.Coor.X, node1.Coor.Y, node1.Coor.Z);
                    if (screen_p2.X > 0 && screen_p2.X < (this.ScreenScale * design.ActualWidth) && screen_p2.Y > 0 && screen_p2.Y < (this.ScreenScale * design.ActualHeight))
                    {
                        design.RenderContext.SetColorWireframe(color);
                        design.RenderContext.DrawQuad(new System.Drawing.RectangleF((float)screen_p2.X - (5.0f * this.ScreenScale), (float)screen_p2.Y - (5.0f * this.ScreenScale), 10.0f * this.ScreenScale, 10.0f * this.ScreenScale));
                    }
                }
                if (ModelHelper.IsNodeLayeredVisible(node2, model))
                {
                    Point3D screen_p3 = design.WorldToScreen(node2.Coor.X, node2.Coor.Y, node2.Coor.Z);
                    if (screen_p3.X > 0 && screen_p3.X < (this.ScreenScale * design.ActualWidth) && screen_p3.Y > 0 && screen_p3.Y < (this.ScreenScale * design.ActualHeight))
                    {
                        design.RenderContext.SetColorWireframe(color);
                        design.RenderContext.DrawQuad(new System.Drawing.RectangleF((float)screen_p3.X - (5.0f * this.ScreenScale), (float)screen_p3.Y - (5.0f * this.ScreenScale), 10.0f * this.ScreenScale, 10.0f * this.ScreenScale));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless showLabels is set. Otherwise it labels every element and restraint
        /// that has a non-empty label and a visible layer, drawing a two-segment leader from the
        /// anchor point to the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawElementLabels(Design3D design, Model model, Color color)
        {
            if (showLabels)
            {
                design.RenderContext.SetColorWireframe(color);
                design.RenderContext.SetState(depthStencilStateType.DepthStencilNone);
                design.RenderContext.SetLineSize(1, true, false);
                design.RenderContext.EnableLineStipple(false);

                // Leader geometry is in screen units and is not multiplied by ScreenScale. For an
                // anchor at (100, 200), the elbow is at (130, 230) and the leader ends at (150,
                // 230).
                double offset = 30;
                double leaderLength = offset - 10;

                foreach (var element in model.Elements)
                {
                    // The null layer and null label tests must come before the Visible and
                    // empty-string tests, which read those members.
                    if (element.Layer == null)
                        continue;
                    if (element.Label == null)
                        continue;
                    if (element.Layer.Visible == false)
                        continue;
                    if (element.Label == "")
                        continue;
                    // IsElementVisible is checked only after the cheaper layer and label filters.
                    if (!IsElementVisible(element))
                        continue;

                    // An element is anchored at the midpoint of its two nodes. For example, nodes
                    // at X 0 and X 4 give an anchor at X 2.
                    var midPoint = new Point3D((element.Node1.Coor.X + element.Node2.Coor.X) / 2,
                                               (element.Node1.Coor.Y + element.Node2.Coor.Y) / 2,
                                               (element.Node1.Coor.Z + element.Node2.Coor.Z) / 2);

                    var screenPoint = design.WorldToScreen(midPoint.X, midPoint.Y, midPoint.Z);
                    if (screenPoint.X > 0 && screenPoint.X < (this.ScreenScale * design.ActualWidth) && screenPoint.Y > 0 && screenPoint.Y < (this.ScreenScale * design.ActualHeight))
                    {
                        var elbowPoint = new Point3D(screenPoint.X + offset, screenPoint.Y + offset, screenPoint.Z);
                        var endPoint = new Point3D(elbowPoint.X + leaderLength, elbowPoint.Y, elbowPoint.Z);
                        {
                            // DrawLines treats the array as pairs of points, so the elbow appears
                            // twice to form two joined segments: anchor to elbow, then elbow to
                            // end.
                            var leader = new Point3D[4] { screenPoint, elbowPoint, elbowPoint, endPoint };
                            design.RenderContext.DrawLines(leader);
                        }

                        // The text starts 2 pixels past the leader end and is vertically centred
                        // on it by MiddleLeft alignment, so with the example above it is placed at
                        // (152, 230).
                        design.Draw3DText((int)endPoint.X + 2, (int)endPoint.Y, element.Label, new System.Drawing.Font(this.labelFontName, (float)this.labelFontSize), color, System.Drawing.ContentAlignment.MiddleLeft);
                    }
                }
                // Restraints use the same leader and text layout as elements, but they are
                // anchored at their single node and have no IsElementVisible test.
                foreach (var restraint in model.Restraints)
                {
                    if (restraint.Layer.Visible == false)
                        continue;
                    if (restraint.Label == null)
                        continue;
                    if (restraint.Label == "")
                        continue;

                    // The anchor is the restraint's one node, so no midpoint is needed.
                    var screenPoint = design.WorldToScreen(restraint.Node.Coor.X, restraint.Node.Coor.Y, restraint.Node.Coor.Z);
                    if (screenPoint.X > 0 && screenPoint.X < (this.ScreenScale * design.ActualWidth) && screenPoint.Y > 0 && screenPoint.Y < (this.ScreenScale * design.ActualHeight))
                    {
                        var elbowPoint = new Point3D(screenPoint.X + offset, screenPoint.Y + offset, screenPoint.Z);
                        var endPoint = new Point3D(elbowPoint.X + leaderLength, elbowPoint.Y, elbowPoint.Z);
                        {
                            var leader = new Point3D[4] { screenPoint, elbowPoint, elbowPoint, endPoint };
                            design.RenderContext.DrawLines(leader);
                        }

                        design.Draw3DText((int)endPoint.X + 2, (int)endPoint.Y, restraint.Label, new System.Drawing.Font(this.labelFontName, (float)this.labelFontSize), color, System.Drawing.ContentAlignment.MiddleLeft);
                    }
                }
            }
        }

        /// <summary>
        /// Highlights selected nodes in fuchsia with their name and a square marker. An empty list
        /// returns before any render state is changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlaySelected(object mainScene, List<object> aSelectedList)
        {
            if (aSelectedList.Count > 0)
            {
                // mainScene must be a Design3D, or the cast throws InvalidCastException.
                var scene = (Design3D)mainScene;
                scene.RenderContext.SetState(depthStencilStateType.DepthStencilNone);
                scene.RenderContext.EnableLineStipple(false);
                scene.RenderContext.SetLineSize(1f, true, false);

                // Selected items that are not Node instances are skipped. Unlike the labels, these
                // highlights are not culled against the viewport.
                foreach (var item in aSelectedList)
                {
                    var node = item as Node;

                    if (node != null)
                    {
                        var p = scene.WorldToScreen(node.Coor.X, node.Coor.Y, node.Coor.Z);
                        // The name is placed 10 * ScreenScale pixels right of and below the node,
                        // with BottomLeft alignment.
                        scene.Draw3DText((int)(p.X + (10f * this.ScreenScale)), (int)(p.Y + (10f * this.ScreenScale)), node.Name,
                            new System.Drawing.Font("Arial", 8.25f), System.Drawing.Color.Fuchsia, ContentAlignment.BottomLeft);

                        scene.RenderContext.SetColorWireframe(System.Drawing.Color.Fuchsia);
                        // The marker is the same square used by DrawMassMarkers, so a selected
                        // node that also carries a mass marker gets a square of the same size and
                        // place.
                        scene.RenderContext.DrawQuad(new System.Drawing.RectangleF((float)p.X - (5.0f * this.ScreenScale), (float)p.Y - (5.0f * this.ScreenScale), 10.0f * this.ScreenScale, 10.0f * this.ScreenScale));
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the value that ModelHelper maps to item and returns it as an Entity. A null
        /// result passes the cast as null, but a mapped value of another type throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Entity GetMappedEntity(object item)
        {
            return (Entity)ModelHelper.GetValueFromEntityMap(item);
        }

        /// <summary>
        /// Draws one solid segment between two world-space points after projecting both into screen
        /// space.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawMonoColorLineOverlay(double aX1, double aY1, double aZ1, double aX2, double aY2, double aZ2,
                                            Color aColor, float aLineSize)
        {
            // Nothing is drawn while m_MainScene is null.
            if (m_MainScene == null)
            {
                return;
            }
            m_MainScene.RenderContext.SetColorWireframe(aColor, false);
            m_MainScene.RenderContext.SetState(depthStencilStateType.DepthStencilNone);
            // The line width is scaled by ScreenScale, so a size of 2 at ScreenScale 1.5 draws
            // 3-pixel lines.
            m_MainScene.RenderContext.SetLineSize(aLineSize * ScreenScale, true, false);
            m_MainScene.RenderContext.EnableLineStipple(false);
            Point3D aPoint1 = m_MainScene.WorldToScreen(aX1, aY1, aZ1);
            Point3D aPoint2 = m_MainScene.WorldToScreen(aX2, aY2, aZ2);

            Point3D[] vertices = new Point3D[2] { aPoint1, aPoint2 };
            m_MainScene.RenderContext.DrawLines(vertices);
        }

        /// <summary>
        /// Unlike DrawMonoColorLineOverlay, p1 and p2 are drawn as given, without WorldToScreen, so
        /// callers must pass screen coordinates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawMonoColorLineOverlay2D(Point3D p1, Point3D p2,
                                            Color aColor, float aLineSize)
        {
            if (m_MainScene == null)
            {
                return;
            }
            m_MainScene.RenderContext.SetColorWireframe(aColor, false);
            m_MainScene.RenderContext.SetState(depthStencilStateType.DepthStencilNone);
            m_MainScene.RenderContext.SetLineSize(aLineSize * ScreenScale, true, false);

            Point3D[] vertices = new Point3D[2] { p1, p2 };
            m_MainScene.RenderContext.DrawLines(vertices);
            // Stipple is switched off after the segment is drawn, so later overlays draw solid
            // lines.
            m_MainScene.RenderContext.EnableLineStipple(false);
        }

        /// <summary>
        /// Projects every world point in aPointList to screen space, then passes them all to one
        /// DrawLines call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawLinesOverlay(List<Point3D> aPointList, Color aColor, float aLineSize)
        {
            if (m_MainScene == null)
            {
                return;
            }
            m_MainScene.RenderContext.SetColorWireframe(aColor, false);
            m_MainScene.RenderContext.SetState(depthStencilStateType.DepthStencilNone);
            m_MainScene.RenderContext.SetLineSize(aLineSize * ScreenScale, true, false);
            m_MainScene.RenderContext.EnableLineStipple(false); //solid line

            List<Point3D> point3Ds = new List<Point3D>();
            foreach (var i in aPointList)
            {
                // Points are projected in list order, which keeps the pairing that DrawLines
                // applies.
                point3Ds.Add(m_MainScene.WorldToScreen(i.X, i.Y, i.Z));
            }
            Point3D[] vectices = point3Ds.ToArray();
            // DrawLines treats the points as pairs, so four points give two separate segments,
            // (p0, p1) and (p2, p3). To draw a connected path, the caller must repeat the shared
            // points, as the label leaders do.
            m_MainScene.RenderContext.DrawLines(vectices);
        }

        #endregion PrivateMethod
    }
}
