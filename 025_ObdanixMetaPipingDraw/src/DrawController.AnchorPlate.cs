/*
 * Renders a 2D view of an anchor plate on a WPF Canvas: the beam section projected onto the plate
 * fixes a world rectangle, together with the plate size and edge distances. That rectangle is
 * padded and fitted to the canvas to get one uniform scale and two offsets. Every later draw call
 * receives the same scale, translation and lower-left corner (l, b), so all primitives share one
 * mapping. Coordinates are shifted by AttachCG so that point becomes the origin. The plate
 * rectangle, axis arrows, origin cross, edge outline, positions and projected outlines are drawn
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Shape = Obdanix.MetaPiping.Core.Shape;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawAnchorPlate(Model aModel, AnchorPlate aAnchorPlate, Beam aBeam, Canvas aCanvas, System.Windows.Media.SolidColorBrush aColor, double aLineThickness, Point? aSelected = null)
        {
            // All drawing is gated on this check; when it fails, nothing is added to the canvas.
            if (Descriptors.TokenizerProcessDescriptor.ValidateExporter(224))
            {
                // An infinite edge distance counts as 0, so it neither widens the bounds nor
                // offsets the silver outline below.
                double el = aAnchorPlate.p1l == double.PositiveInfinity ? 0 : aAnchorPlate.p1l;
                double er = aAnchorPlate.p1r == double.PositiveInfinity ? 0 : aAnchorPlate.p1r;
                double et = aAnchorPlate.p2t == double.PositiveInfinity ? 0 : aAnchorPlate.p2t;
                double eb = aAnchorPlate.p2b == double.PositiveInfinity ? 0 : aAnchorPlate.p2b;

                // Returns the projected beam outline and, through the out parameter, hole shapes
                // that may be null; both are drawn at the end.
                var beamShapesProjected = GetBeamShapeProjectedOnAnchorPlate(aModel, aAnchorPlate, aBeam, out var holeShapes);

                // With no projected shape there is nothing to fit, so nothing is drawn at all.
                if (beamShapesProjected.Count == 0)
                {
                    return;
                }

                var bounds = beamShapesProjected.CalculateBounds();
                // Each side takes the farther of the beam outline or the plate edge, pushed out by
                // that side's edge distance and shifted by AttachCG. Example: bounds.Left = -0.1,
                // bp = 0.3, el = 0.02, AttachCG.X = 0 gives min(-0.12, -0.17) = -0.17.
                var l = Math.Min(bounds.Left - el - aAnchorPlate.AttachCG.X, -aAnchorPlate.bp / 2 - el - aAnchorPlate.AttachCG.X);
                var b = Math.Min(bounds.Bottom - eb - aAnchorPlate.AttachCG.Y, -aAnchorPlate.hp / 2 - eb - aAnchorPlate.AttachCG.Y);
                var r = Math.Max(bounds.Right + er - aAnchorPlate.AttachCG.X, aAnchorPlate.bp / 2 + er - aAnchorPlate.AttachCG.X);
                var t = Math.Max(bounds.Top + et - aAnchorPlate.AttachCG.Y, aAnchorPlate.hp / 2 + et - aAnchorPlate.AttachCG.Y);
                var w = r - l;
                var h = t - b;

                // The padding is 2.5% of each extent per side, so geometry never touches the
                // canvas border. For example, w = 2 becomes 2.1 with l moved left by 0.05.
                var stretchX = w * 0.025;
                var stretchY = h * 0.025;
                
                l -= stretchX;
                b -= stretchY;
                w += 2 * stretchX;
                h += 2 * stretchY;

                double scale;
                double transitionX;
                double transitionY;
                var scaleY = aCanvas.ActualHeight / h;
                var scaleX = aCanvas.ActualWidth / w;
                // The smaller ratio is used so the whole rectangle fits with unchanged
                // proportions. Height-limited drawings are centred horizontally and sit on the
                // canvas bottom. Width-limited ones start at x = 0 and are centred vertically.
                // Example: a 400x300 canvas with w = 2 and h = 1 gives scaleX 200 and scaleY 300,
                // so scale = 200 and transitionY = 300 - (300 - 200)/2 = 250.
                if (scaleY < scaleX)
                {
                    scale = scaleY;
                    transitionX = (aCanvas.ActualWidth - scale * w) / 2;
                    // transitionY is measured from the top, so the world y axis is presumably
                    // drawn upward from this canvas row.
                    transitionY = (aCanvas.ActualHeight);
                }
                else
                {
                    scale = scaleX;
                    transitionX = 0;
                    transitionY = aCanvas.ActualHeight - (aCanvas.ActualHeight - scale * h) / 2;
                }

                // These four lines draw the plate rectangle itself, bp wide and hp high, centred
                // at -AttachCG.
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,
                    -aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y,
                    aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, aColor, aLineThickness, "");
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,
                    aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y,
                    aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, aColor, aLineThickness, "");
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,
                    aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y,
                    -aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, aColor, aLineThickness, "");
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,
                    -aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y,
                    -aAnchorPlate.bp / 2 - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - aAnchorPlate.AttachCG.Y, aColor, aLineThickness, "");

                // The red and green arrows start at the plate centre and reach half the plate
                // width along x and half the height along y.
                DrawCanvasArrow(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,
                    -aAnchorPlate.AttachCG.X, -aAnchorPlate.AttachCG.Y,
                    -aAnchorPlate.AttachCG.X + aAnchorPlate.bp / 2, -aAnchorPlate.AttachCG.Y, Brushes.Red, 1, Descriptors.TokenizerProcessDescriptor.HiddenString(92));

                DrawCanvasArrow(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,
                    -aAnchorPlate.AttachCG.X, -aAnchorPlate.AttachCG.Y,
                    -aAnchorPlate.AttachCG.X, -aAnchorPlate.AttachCG.Y + aAnchorPlate.hp / 2, Brushes.Green, 1, Descriptors.TokenizerProcessDescriptor.HiddenString(96));

                // This small cross of half-length 0.005 in world units marks the origin, which is
                // the AttachCG point after the shift.
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY, l, b, -0.005, 0,
                    0.005, 0, aColor, 2, "");
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY, l, b, 0, -0.005,
                    0, 0.005, aColor, 2, "");

                // The silver rectangle is the plate grown by the four edge distances. Each side
                // gets the HiddenString(200) label only when its matching v flag is set.
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,                    
                    -aAnchorPlate.bp / 2 - el - aAnchorPlate.AttachCG.X,  -aAnchorPlate.hp / 2 - eb - aAnchorPlate.AttachCG.Y,
                    aAnchorPlate.bp / 2 + er - aAnchorPlate.AttachCG.X,  -aAnchorPlate.hp / 2 - eb - aAnchorPlate.AttachCG.Y,
                    Brushes.Silver, 2, aAnchorPlate.v2b ? Descriptors.TokenizerProcessDescriptor.HiddenString(200) : "");               
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,                    
                    aAnchorPlate.bp / 2 + er - aAnchorPlate.AttachCG.X,  -aAnchorPlate.hp / 2 - eb - aAnchorPlate.AttachCG.Y,
                    aAnchorPlate.bp / 2 + er - aAnchorPlate.AttachCG.X,  aAnchorPlate.hp / 2 + et - aAnchorPlate.AttachCG.Y,
                    Brushes.Silver, 2, aAnchorPlate.v1r ? Descriptors.TokenizerProcessDescriptor.HiddenString(200) : "");
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,                    
                    aAnchorPlate.bp / 2 + er - aAnchorPlate.AttachCG.X,  aAnchorPlate.hp / 2 + et - aAnchorPlate.AttachCG.Y,
                    -aAnchorPlate.bp / 2 - el - aAnchorPlate.AttachCG.X, aAnchorPlate.hp / 2 + et - aAnchorPlate.AttachCG.Y,
                    Brushes.Silver, 2, aAnchorPlate.v2t ? Descriptors.TokenizerProcessDescriptor.HiddenString(200) : "");
                DrawCanvasLine(aCanvas, scale, transitionX,
                    transitionY,
                    l, b,                    
                    -aAnchorPlate.bp / 2 - el - aAnchorPlate.AttachCG.X,  aAnchorPlate.hp / 2 + et - aAnchorPlate.AttachCG.Y,
                    -aAnchorPlate.bp / 2 - el - aAnchorPlate.AttachCG.X, -aAnchorPlate.hp / 2 - eb - aAnchorPlate.AttachCG.Y,
                    Brushes.Silver, 2, aAnchorPlate.v1l ? Descriptors.TokenizerProcessDescriptor.HiddenString(200) : "");

                // Each position is drawn as a circle of radius Dh/2, and also as a square when
                // Tolerance is positive.
                foreach (var aPosition in aAnchorPlate.Positions)
                {
                    // The comparison lifts Point to Point?, so with no selection (null) no
                    // position matches and all use the normal style.
                    if (aPosition == aSelected)
                    {
                        // The selected position is drawn in fuchsia with triple line thickness,
                        // and its tolerance square is drawn at thickness 3.
                        DrawCanvasCircle(aCanvas, scale, transitionX,
                            transitionY,
                            l, b,
                            aPosition.X - aAnchorPlate.AttachCG.X,  aPosition.Y- aAnchorPlate.AttachCG.Y,
                            aAnchorPlate.Dh / 2, new SolidColorBrush(Colors.Fuchsia), aLineThickness * 3, "");
                        if (aAnchorPlate.Tolerance > 0)
                        {

                            DrawCanvasSquare(aCanvas, scale, transitionX,
                                transitionY,
                                l, b,
                                aPosition.X - aAnchorPlate.AttachCG.X,  aPosition.Y- aAnchorPlate.AttachCG.Y,
                                aAnchorPlate.Tolerance, new SolidColorBrush(Colors.Fuchsia), 3, "");
                        }
                    }
                    else
                    {
                        DrawCanvasCircle(aCanvas, scale, transitionX,
                            transitionY,
                            l, b,
                            aPosition.X - aAnchorPlate.AttachCG.X,  aPosition.Y- aAnchorPlate.AttachCG.Y,
                            aAnchorPlate.Dh / 2, aColor, aLineThickness, "");
                        if (aAnchorPlate.Tolerance > 0)
                        {
                            // Unselected positions get a silver square of thickness 1.
                            DrawCanvasSquare(aCanvas, scale, transitionX,
                                transitionY,
                                l, b,
                                aPosition.X - aAnchorPlate.AttachCG.X,  aPosition.Y- aAnchorPlate.AttachCG.Y,
                                aAnchorPlate.Tolerance, new SolidColorBrush(Colors.Silver), 1, "");
                        }
                    }
                }

                // The last argument to DrawOutlinesOnCanvas is HiddenString(204) only when the
                // plate sits on the beam's Node2 in a local coordinate system. Otherwise it is the
                // empty string.
                string color = aAnchorPlate.Node == aBeam.Node2 && aAnchorPlate.LCS == CoordinateSystem.Local ? Descriptors.TokenizerProcessDescriptor.HiddenString(204) : "";

                // The projected beam outline comes first, followed by any holes, so all outlines
                // go out in one call with the same mapping.
                List<Shape> shapes = new List<Shape>();
                shapes.Add(beamShapesProjected);
                // Hole shapes may be null, which is not the same as an empty collection, so they
                // are added only when present.
                if (holeShapes != null)
                {
                    foreach (var holeShape in holeShapes)
                    {
                        shapes.Add(holeShape);
                    }
                }

                DrawOutlinesOnCanvas(shapes, aCanvas, scale, transitionX,
                    transitionY,
                    l, b, aColor, aLineThickness, color);
            }
        }
    }
}
