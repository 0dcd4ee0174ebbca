/*
 * Draws screen-space overlays for a piping model onto a 3D design. DrawNodeLabels projects each
 * visible node to screen coordinates and keeps only those inside the viewport. For those nodes it
 * can draw a small square marker, and it draws name labels that are thinned out as their number
 * grows. DrawLumpedMasses draws a square at every visible lumped mass node. It then passes each
 * valve, structural, socket, rigid, bellow or flange element to DrawMassMarkers with that
 * element's mass model, mass and nodes.
 */
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Core;
using devDept.Geometry;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Color = System.Drawing.Color;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawNodeLabels(Design3D aDesign, Model aModel, Color aColor)
        {
            // Nothing is drawn unless names are enabled (any positive mode) or node points are
            // shown.
            if (this.showNodeName <= 0 && !this.showNodePoint)
                return;
            // Label thinning thresholds, compared against the number of on-screen nodes that
            // qualified for a name.
            int allLabelsLimit = 500;
            int junctionLabelsLimit = 1500;
            Dictionary<Core.Node, Point3D> screenPoints = new Dictionary<Core.Node, Point3D>();
            Font labelFont = new Font(this.labelFontName, (float)this.labelFontSize);
            foreach (Core.Node node in aModel.Nodes)
            {
                // Mode 1 names every node, mode 2 only restrained nodes, and mode 3 only nodes
                // that key a tee.
                bool showName = this.showNodeName == 1
                    || (this.showNodeName == 2 && ModelHelper.FindFirstRestraintOnNode(aModel, node) != null)
                    || (this.showNodeName == 3 && aModel.Tees.ContainsKey(node));
                if (showName)
                {
                    if (!ModelHelper.IsNodeLayeredVisible(node, aModel))
                        continue;
                    Point3D point3D = aDesign.WorldToScreen(node.Coor.X, node.Coor.Y, node.Coor.Z);
                    // Screen bounds are the design's actual size scaled by ScreenScale; points
                    // exactly on an edge or outside it are dropped.
                    if (point3D.X > 0.0 && point3D.Y > 0.0 && point3D.X < this.ScreenScale * aDesign.ActualWidth && point3D.Y < this.ScreenScale * aDesign.ActualHeight)
                    {
                        screenPoints.Add(node, point3D);
                        if (this.showNodePoint)
                        {
                            aDesign.RenderContext.SetColorWireframe(aColor, false);
                            aDesign.RenderContext.SetLineSize(1f, true, false);
                            // With ScreenScale 1 and a point at (100,50), the quad starts at
                            // (99,49) and is 3 by 3.
                            aDesign.RenderContext.DrawQuad(new RectangleF((float)point3D.X - 1f * this.ScreenScale, (float)point3D.Y - 1f * this.ScreenScale, 3f * this.ScreenScale, 3f * this.ScreenScale));
                        }
                    }
                }
                else if (this.showNodePoint && ModelHelper.IsNodeLayeredVisible(node, aModel))
                {
                    Point3D point3D = aDesign.WorldToScreen(node.Coor.X, node.Coor.Y, node.Coor.Z);
                    if (point3D.X > 0.0 && point3D.Y > 0.0 && point3D.X < this.ScreenScale * aDesign.ActualWidth && point3D.Y < this.ScreenScale * aDesign.ActualHeight)
                    {
                        aDesign.RenderContext.SetColorWireframe(aColor, false);
                        aDesign.RenderContext.SetLineSize(1f, true, false);
                        aDesign.RenderContext.DrawQuad(new RectangleF((float)point3D.X - 1f * this.ScreenScale, (float)point3D.Y - 1f * this.ScreenScale, 3f * this.ScreenScale, 3f * this.ScreenScale));
                    }
                }
            }
            // In points-only mode the labels pass is skipped.
            if (this.showNodeName <= 0)
                return;
            int count = screenPoints.Count;
            foreach (KeyValuePair<Core.Node, Point3D> current in screenPoints)
            {
                bool draw;
                // For example, 800 qualifying nodes keep only labels on junctions with more than
                // two elements, restraints or lumped masses. 2000 nodes keep only restrained ones.
                // 500 or fewer keep all of them.
                if (count > junctionLabelsLimit)
                    draw = ModelHelper.FindFirstRestraintOnNode(aModel, current.Key) != null;
                else if (count > allLabelsLimit)
                    draw = current.Key.Elements.Count > 2
                        || ModelHelper.FindFirstRestraintOnNode(aModel, current.Key) != null
                        || ModelHelper.FindLumpMassWithNode(aModel, current.Key) != null;
                else
                    draw = true;
                // Labels sit 10 scaled pixels right of and below the projected point, bottom-left
                // aligned.
                if (draw)
                    aDesign.Draw3DText((int)(current.Value.X + 10.0 * this.ScreenScale), (int)(current.Value.Y + 10.0 * this.ScreenScale), current.Key.Name, labelFont, aColor, ContentAlignment.BottomLeft);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawLumpedMasses(Design3D aDesign, Model aModel, Color aColor)
        {
            if (!this.showLumpMasses)
                return;
            foreach (LumpedMass w in aModel.LumpedMasses)
            {
                if (!ModelHelper.IsNodeLayeredVisible(w.Node, aModel))
                    continue;
                // Unlike node markers, mass squares get no viewport bounds check.
                Point3D screen = aDesign.WorldToScreen(w.Node.Coor.X, w.Node.Coor.Y, w.Node.Coor.Z);
                aDesign.RenderContext.SetColorWireframe(aColor, false);
                // This gives a 10 by 10 square centred on the point, so with scale 1 a point at
                // (200,100) spans 195 to 205 and 95 to 105.
                aDesign.RenderContext.DrawQuad(new RectangleF((float)screen.X - 5f * this.ScreenScale, (float)screen.Y - 5f * this.ScreenScale, 10f * this.ScreenScale, 10f * this.ScreenScale));
            }
            // Elements come from this.model, while lumped masses come from the passed model aModel.
            foreach (Core.Element m in this.model.Elements)
            {
                // Each element is handled by the first type test that matches, and the continue
                // statements stop later tests.
                Valve valve = m as Valve;
                if (valve != null)
                {
                    // PC takes precedence over PB. In both cases the mass is drawn as at-start on
                    // that single node, with no second node.
                    if (valve.PC != null)
                        this.DrawMassMarkers(aDesign, aModel, aColor, MassModel.AtStart, valve.Mass, valve.PC, null);
                    else if (valve.PB != null)
                        this.DrawMassMarkers(aDesign, aModel, aColor, MassModel.AtStart, valve.Mass, valve.PB, null);
                    else
                        this.DrawMassMarkers(aDesign, aModel, aColor, valve.MassModel, valve.Mass, valve.Node1, valve.Node2);
                    continue;
                }
                Core.Structural structural = m as Core.Structural;
                if (structural != null)
                {
                    this.DrawMassMarkers(aDesign, aModel, aColor, structural.MassModel, structural.Mass, structural.Node1, structural.Node2);
                    continue;
                }
                Core.Socket socket = m as Core.Socket;
                if (socket != null)
                {
                    this.DrawMassMarkers(aDesign, aModel, aColor, socket.MassModel, socket.Mass, socket.Node1, socket.Node2);
                    continue;
                }
                Rigid rigid = m as Rigid;
                if (rigid != null)
                {
                    this.DrawMassMarkers(aDesign, aModel, aColor, rigid.MassModel, rigid.Mass, rigid.Node1, rigid.Node2);
                    continue;
                }
                Bellow bellow = m as Bellow;
                if (bellow != null)
                {
                    this.DrawMassMarkers(aDesign, aModel, aColor, bellow.MassModel, bellow.Mass, bellow.Node1, bellow.Node2);
                    continue;
                }
                Core.Flange flange = m as Core.Flange;
                // Elements of any other type draw no mass marker.
                if (flange != null)
                    this.DrawMassMarkers(aDesign, aModel, aColor, flange.MassModel, flange.Mass, flange.Node1, flange.Node2);
            }
        }
    }
}
