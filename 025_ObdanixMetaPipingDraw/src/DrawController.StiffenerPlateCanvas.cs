/*
 * Draws 2D outlines on a WPF Canvas: one method traces a beam section's cross-section as line
 * segments, or as two circles for round sections, rotated about its own centre and moved to a
 * given point. The other method fits a stiffener plate's side profile to the canvas, traces its
 * five edges and adds a text label. Every segment goes through DrawCanvasLine with a shared scale,
 * offset and origin. The section method takes these values from its caller, while the plate method
 * works them out from the canvas size.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using devDept.Geometry;
using System;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawSectionOutlineOnCanvas(BeamSection aSection, Canvas aCanvas, double aScale, double aOffsetX, double aOffsetY, double aOriginX, double aOriginY, double aCenterX, double aCenterY, double aAngle, double aWidthFactor, double aHeightFactor, SolidColorBrush aColor, double aLineThickness, string aDash = "")
        {
            // These are captured by the local DrawLine and overwritten by each RotateZLine call,
            // so they only hold the rotated endpoints of the segment being drawn.
            double x1 = 0d, y1 = 0d, x2 = 0d, y2 = 0d;

            // The section is modelled centred on (0,0), with height along Y and width along X. For
            // example, H = 200 with aHeightFactor = 0.5 gives halfHeight = 50. Flange thickness is
            // scaled by the height factor and web thickness by the width factor.
            double halfHeight = aSection.H * aHeightFactor / 2d;
            double halfWidth = aSection.B * aWidthFactor / 2d;
            double flange = aSection.Tf * aHeightFactor;
            double web = aSection.Tw * aWidthFactor;
            // Angle sections take the vertical leg's thickness from Tf, so both legs are drawn
            // with the same thickness.
            if (aSection.Type == BeamSectionType.EqualAngle || aSection.Type == BeamSectionType.UnequalAngle)
            {
                web = aSection.Tf * aWidthFactor;
            }

            // Each segment is rotated about the section's own origin by aAngle before being
            // shifted by the centre, so the shape turns in place rather than around the canvas
            // origin.
            void DrawLine(double aX1, double aY1, double aX2, double aY2)
            {
                Obdanix.Helper.Geometry.RotateZLine(aX1, aY1, aX2, aY2, aAngle, out x1, out y1, out x2, out y2);
                DrawCanvasLine(aCanvas, aScale, aOffsetX, aOffsetY, aOriginX, aOriginY, x1 + aCenterX, y1 + aCenterY, x2 + aCenterX, y2 + aCenterY, aColor, aLineThickness, aDash);
            }

            switch (aSection.Type)
            {
                case BeamSectionType.IBeam:
                    DrawLine(-halfWidth, -halfHeight, halfWidth, -halfHeight);
                    DrawLine(halfWidth, -halfHeight, halfWidth, -halfHeight + flange);
                    DrawLine(halfWidth, -halfHeight + flange, web / 2d, -halfHeight + flange);
                    DrawLine(web / 2d, -halfHeight + flange, web / 2d, halfHeight - flange);
                    DrawLine(web / 2d, halfHeight - flange, halfWidth, halfHeight - flange);
                    DrawLine(halfWidth, halfHeight - flange, halfWidth, halfHeight);
                    DrawLine(halfWidth, halfHeight, -halfWidth, halfHeight);
                    DrawLine(-halfWidth, halfHeight, -halfWidth, halfHeight - flange);
                    DrawLine(-halfWidth, halfHeight - flange, -web / 2d, halfHeight - flange);
                    DrawLine(-web / 2d, halfHeight - flange, -web / 2d, -halfHeight + flange);
                    DrawLine(-web / 2d, -halfHeight + flange, -halfWidth, -halfHeight + flange);
                    DrawLine(-halfWidth, -halfHeight + flange, -halfWidth, -halfHeight);
                    break;
                // The web lies against the left edge, from -halfWidth to -halfWidth + web, and
                // both flanges open to the right. The left outer edge is drawn as a single
                // segment.
                case BeamSectionType.Channel:
                    DrawLine(-halfWidth, -halfHeight, halfWidth, -halfHeight);
                    DrawLine(halfWidth, -halfHeight, halfWidth, -halfHeight + flange);
                    DrawLine(halfWidth, -halfHeight + flange, -halfWidth + web, -halfHeight + flange);
                    DrawLine(-halfWidth + web, -halfHeight + flange, -halfWidth + web, halfHeight - flange);
                    DrawLine(-halfWidth + web, halfHeight - flange, halfWidth, halfHeight - flange);
                    DrawLine(halfWidth, halfHeight - flange, halfWidth, halfHeight);
                    DrawLine(halfWidth, halfHeight, -halfWidth, halfHeight);
                    DrawLine(-halfWidth, halfHeight, -halfWidth, -halfHeight);
                    break;
                // The outer rectangle is drawn first, then an inner one inset by the flange
                // thickness on all four sides, giving a hollow box whose walls all use Tf.
                case BeamSectionType.Rect:
                    DrawLine(-halfWidth, -halfHeight, halfWidth, -halfHeight);
                    DrawLine(halfWidth, -halfHeight, halfWidth, halfHeight);
                    DrawLine(halfWidth, halfHeight, -halfWidth, halfHeight);
                    DrawLine(-halfWidth, halfHeight, -halfWidth, -halfHeight);
                    DrawLine(-halfWidth + flange, -halfHeight + flange, halfWidth - flange, -halfHeight + flange);
                    DrawLine(halfWidth - flange, -halfHeight + flange, halfWidth - flange, halfHeight - flange);
                    DrawLine(halfWidth - flange, halfHeight - flange, -halfWidth + flange, halfHeight - flange);
                    DrawLine(-halfWidth + flange, halfHeight - flange, -halfWidth + flange, -halfHeight + flange);
                    break;
                // The flange forms the top band, from halfHeight - flange up to halfHeight, and
                // the stem of width web runs down to -halfHeight.
                case BeamSectionType.Tee:
                    DrawLine(-web / 2d, -halfHeight, web / 2d, -halfHeight);
                    DrawLine(web / 2d, -halfHeight, web / 2d, halfHeight - flange);
                    DrawLine(web / 2d, halfHeight - flange, halfWidth, halfHeight - flange);
                    DrawLine(halfWidth, halfHeight - flange, halfWidth, halfHeight);
                    DrawLine(halfWidth, halfHeight, -halfWidth, halfHeight);
                    DrawLine(-halfWidth, halfHeight, -halfWidth, halfHeight - flange);
                    DrawLine(-halfWidth, halfHeight - flange, -web / 2d, halfHeight - flange);
                    DrawLine(-web / 2d, halfHeight - flange, -web / 2d, -halfHeight);
                    break;
                // The horizontal leg runs along the bottom and the vertical leg along the left
                // side, meeting at the bottom-left corner.
                case BeamSectionType.EqualAngle:
                case BeamSectionType.UnequalAngle:
                    DrawLine(-halfWidth, -halfHeight, halfWidth, -halfHeight);
                    DrawLine(halfWidth, -halfHeight, halfWidth, -halfHeight + flange);
                    DrawLine(halfWidth, -halfHeight + flange, -halfWidth + web, -halfHeight + flange);
                    DrawLine(-halfWidth + web, -halfHeight + flange, -halfWidth + web, halfHeight);
                    DrawLine(-halfWidth + web, halfHeight, -halfWidth, halfHeight);
                    DrawLine(-halfWidth, halfHeight, -halfWidth, -halfHeight);
                    break;
                // The two concentric circles use radii halfHeight and halfHeight - flange.
                // Rotation plays no part here, and neither B nor the width factor is used.
                case BeamSectionType.Round:
                    DrawCanvasCircle(aCanvas, aScale, aOffsetX, aOffsetY, aOriginX, aOriginY, aCenterX, aCenterY, halfHeight, aColor, aLineThickness, aDash);
                    DrawCanvasCircle(aCanvas, aScale, aOffsetX, aOffsetY, aOriginX, aOriginY, aCenterX, aCenterY, halfHeight - flange, aColor, aLineThickness, aDash);
                    break;
                // A plain rectangle is drawn with no thickness lines.
                case BeamSectionType.Plate:
                    DrawLine(-halfWidth, -halfHeight, halfWidth, -halfHeight);
                    DrawLine(halfWidth, -halfHeight, halfWidth, halfHeight);
                    DrawLine(halfWidth, halfHeight, -halfWidth, halfHeight);
                    DrawLine(-halfWidth, halfHeight, -halfWidth, -halfHeight);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawStiffenerPlateOnCanvas(StiffenerPlate aPlate, Canvas aCanvas, SolidColorBrush aColor, double aLineThickness, string aDash = "")
        {
            // The plate's length is the planar distance between its two end points. For example,
            // (0,0) to (300,400) gives 500.
            double length = new Vector3D(aPlate.X2 - aPlate.X1, aPlate.Y2 - aPlate.Y1, 0d).Length;

            // ActualHeight and ActualWidth are zero before WPF layout runs, so the minimum size is
            // used instead.
            double canvasHeight = aCanvas.ActualHeight != 0d ? aCanvas.ActualHeight : aCanvas.MinHeight;
            double canvasWidth = aCanvas.ActualWidth == 0d ? aCanvas.MinWidth : aCanvas.ActualWidth;

            double originX = 0d;
            double originY = 0d;
            double sizeX = length;
            double sizeY = aPlate.Height;

            // A 2.5% margin is added on each side. For example, length 500 gives a margin of 12.5,
            // originX -12.5 and sizeX 525.
            double marginX = sizeX * 0.025;
            double marginY = sizeY * 0.025;
            originX -= marginX;
            originY -= marginY;
            sizeX += 2d * marginX;
            sizeY += 2d * marginY;

            // The smaller of the two axis scales is chosen so the whole plate fits while keeping
            // its aspect ratio.
            double scaleY = canvasHeight / sizeY;
            double scaleX = canvasWidth / sizeX;

            double scale;
            double offsetX;
            double offsetY;
            // When height limits the scale, the drawing is centred horizontally. Otherwise it is
            // centred vertically. For example, a 400×200 canvas with sizeX 525 and sizeY 105 gives
            // scaleX ≈ 0.762 and scaleY ≈ 1.905. The else branch then sets scale ≈ 0.762 and
            // offsetY = 200 - (200 - 80) / 2 = 140.
            if (scaleY < scaleX)
            {
                scale = scaleY;
                offsetX = (canvasWidth - scale * sizeX) / 2d;
                offsetY = canvasHeight;
            }
            else
            {
                scale = scaleX;
                offsetX = 0d;
                offsetY = canvasHeight - (canvasHeight - scale * sizeY) / 2d;
            }

            // These five edges close the profile: the bottom edge, the right edge up to
            // BottomHeight, a slanted edge to (TopLength, Height), the top edge back to x = 0, and
            // the left edge down.
            DrawCanvasLine(aCanvas, scale, offsetX, offsetY, originX, originY, 0d, 0d, length, 0d, aColor, aLineThickness, aDash);
            DrawCanvasLine(aCanvas, scale, offsetX, offsetY, originX, originY, length, 0d, length, aPlate.BottomHeight, aColor, aLineThickness, aDash);
            DrawCanvasLine(aCanvas, scale, offsetX, offsetY, originX, originY, length, aPlate.BottomHeight, aPlate.TopLength, aPlate.Height, aColor, aLineThickness, aDash);
            DrawCanvasLine(aCanvas, scale, offsetX, offsetY, originX, originY, aPlate.TopLength, aPlate.Height, 0d, aPlate.Height, aColor, aLineThickness, aDash);
            DrawCanvasLine(aCanvas, scale, offsetX, offsetY, originX, originY, 0d, aPlate.Height, 0d, 0d, aColor, aLineThickness, aDash);

            // The label sits at fixed model coordinates with size 10, whatever the size of the
            // plate.
            DrawCanvasText(aCanvas, scale, offsetX, offsetY, originX, originY, -0.08, 0.025, 10d, aColor, TokenizerProcessDescriptor.HiddenString(212));
        }
    }
}
