/*
 * Builds simplified cross-section outlines for beams as Eyeshot curves, and draws lines, arrows,
 * text and circles onto a WPF Canvas. GetLocalBeamCurves turns the halved section dimensions into
 * Line or Arc entities for the section type, then places each one with up to two transformations
 * and an X/Y offset. The canvas helpers all map model coordinates the same way: subtract the
 * minimum, scale by the unit size, add the middle, and flip Y. DrawCanvasArrow is built from three
 * DrawCanvasLine calls and an optional DrawCanvasText call. Every helper only adds children to the
 * canvas and never removes any.
 */
namespace Obdanix.MetaPiping.Draw
{
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using Obdanix.Helper;
  using Obdanix.MetaPiping.Core;
  using Obdanix.MetaPiping.Draw.Descriptors;
  using devDept.Eyeshot.Entities;
  using devDept.Geometry;

  public partial class DrawController
  {
    #region GetLocalBeamCurves
    /// <summary>
    /// Returns the curves for one section, centred on the local origin before placement. Each curve
    /// is transformed by aTransformation1 and then aTransformation2, skipping either one when it is
    /// null, and is translated only after that. The offset is therefore applied in the final frame
    /// and is not rotated by the transformations. A section type with no matching case returns an
    /// empty list.
    /// </summary>
    public static List<ICurve> GetLocalBeamCurves(BeamSection aSection, double aOffsetX, double aOffsetY, Transformation aTransformation1, Transformation aTransformation2)
    {
      // Every dimension is halved, so the curves lie around the origin and the flange inset is
      // half the flange thickness. Example: H=200, B=100, Tf=10 gives H=100, B=50, tf=5, so the
      // lines sit at x=±95.
      double H = aSection.H / 2;
      double B = aSection.B / 2;
      double tf = aSection.Tf / 2;
      double tw = aSection.Tw / 2;
      double offsetX = aOffsetX;
      double offsetY = aOffsetY;

      List<ICurve> linesList = new List<ICurve>();
      switch (aSection.Type)
      {
        // Six segments in total. Two vertical lines at x=-H+tf and x=H-tf each run from y=-B to
        // y=B and are split at y=0. The axis line at y=0 runs from -H+tf to H-tf and is split at
        // x=0. Each segment is tagged with one of two HiddenString codes.
        case BeamSectionType.I:

          var outLine = new Line(-H + tf, -B, 0, -H + tf, 0, 0);
          outLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            outLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            outLine.TransformBy(aTransformation2);
          outLine.Translate(offsetX, offsetY, 0);
          linesList.Add(outLine);

          outLine = new Line(-H + tf, 0, 0, -H + tf, B, 0);
          outLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            outLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            outLine.TransformBy(aTransformation2);
          outLine.Translate(offsetX, offsetY, 0);
          linesList.Add(outLine);

          outLine = new Line(-H + tf, 0, 0, 0, 0, 0);
          outLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            outLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            outLine.TransformBy(aTransformation2);
          outLine.Translate(offsetX, offsetY, 0);
          linesList.Add(outLine);

          outLine = new Line(0, 0, 0, H - tf, 0, 0);
          outLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            outLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            outLine.TransformBy(aTransformation2);
          outLine.Translate(offsetX, offsetY, 0);
          linesList.Add(outLine);

          outLine = new Line(H - tf, -B, 0, H - tf, 0, 0);
          outLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            outLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            outLine.TransformBy(aTransformation2);
          outLine.Translate(offsetX, offsetY, 0);
          linesList.Add(outLine);

          outLine = new Line(H - tf, 0, 0, H - tf, B, 0);
          outLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            outLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            outLine.TransformBy(aTransformation2);
          outLine.Translate(offsetX, offsetY, 0);
          linesList.Add(outLine);

          break;

        // Three segments form a U that is open toward +y. They are a side at x=-H+tf, a base at
        // y=-B+tw, and a side at x=H-tf, and each side runs from the base up to y=B.
        case BeamSectionType.C:

          var line = new Line(-H + tf, -B + tw, 0, -H + tf, B, 0);
          line.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            line.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            line.TransformBy(aTransformation2);
          line.Translate(offsetX, offsetY, 0);
          linesList.Add(line);

          line = new Line(-H + tf, -B + tw, 0, H - tf, -B + tw, 0);
          line.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            line.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            line.TransformBy(aTransformation2);
          line.Translate(offsetX, offsetY, 0);
          linesList.Add(line);

          line = new Line(H - tf, B, 0, H - tf, -B + tw, 0);
          line.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            line.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            line.TransformBy(aTransformation2);
          line.Translate(offsetX, offsetY, 0);
          linesList.Add(line);

          break;

        // Four segments close a rectangle with corners (-H+tf,-B+tw), (H-tf,-B+tw), (H-tf,B-tw)
        // and (-H+tf,B-tw). The horizontal edges and the vertical edges carry different
        // HiddenString codes.
        case BeamSectionType.Tee:
          var trLine = new Line(-H + tf, -B + tw, 0, H - tf, -B + tw, 0);
          trLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            trLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            trLine.TransformBy(aTransformation2);
          trLine.Translate(offsetX, offsetY, 0);
          linesList.Add(trLine);

          trLine = new Line(H - tf, -B + tw, 0, H - tf, B - tw, 0);
          trLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            trLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            trLine.TransformBy(aTransformation2);
          trLine.Translate(offsetX, offsetY, 0);
          linesList.Add(trLine);

          trLine = new Line(H - tf, B - tw, 0, -H + tf, B - tw, 0);
          trLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            trLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            trLine.TransformBy(aTransformation2);
          trLine.Translate(offsetX, offsetY, 0);
          linesList.Add(trLine);

          trLine = new Line(-H + tf, B - tw, 0, -H + tf, -B + tw, 0);
          trLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            trLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            trLine.TransformBy(aTransformation2);
          trLine.Translate(offsetX, offsetY, 0);
          linesList.Add(trLine);

          break;

        // A T-shape. It has a vertical line at x=H-tf split at y=0, plus a line along y=0 that
        // runs from that line to x=-H. Unlike the other cases, the far end is not inset by tf.
        case BeamSectionType.Rect:
          var rhssLine = new Line(H - tf, -B, 0, H - tf, 0, 0);
          rhssLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            rhssLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            rhssLine.TransformBy(aTransformation2);
          rhssLine.Translate(offsetX, offsetY, 0);
          linesList.Add(rhssLine);

          rhssLine = new Line(H - tf, 0, 0, H - tf, B, 0);
          rhssLine.EntityData = TokenizerProcessDescriptor.HiddenString(216);
          if (aTransformation1 != null)
            rhssLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            rhssLine.TransformBy(aTransformation2);
          rhssLine.Translate(offsetX, offsetY, 0);
          linesList.Add(rhssLine);

          rhssLine = new Line(H - tf, 0, 0, -H, 0, 0);
          rhssLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            rhssLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            rhssLine.TransformBy(aTransformation2);
          rhssLine.Translate(offsetX, offsetY, 0);
          linesList.Add(rhssLine);

          break;

        // A single line along the X axis spanning the full halved height, from -H to H. B, Tf and
        // Tw are not used.
        case BeamSectionType.Plate:
          var hssrfLine = new Line(-H, 0, 0, H, 0, 0);
          hssrfLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            hssrfLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            hssrfLine.TransformBy(aTransformation2);
          hssrfLine.Translate(offsetX, offsetY, 0);
          linesList.Add(hssrfLine);

          break;

        // A full circle of radius H-tf, built from four quarter arcs split at 0, π/2, π and 3π/2
        // radians. Example: H=100 and Tf=10 give a radius of 50-5=45.
        case BeamSectionType.Round:
          var tub = new Arc(new Point3D(0, 0, 0), H - tf, 0, 0.5 * System.Math.PI);
          tub.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            tub.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            tub.TransformBy(aTransformation2);
          tub.Translate(offsetX, offsetY, 0);
          linesList.Add(tub);

          tub = new Arc(new Point3D(0, 0, 0), H - tf, 0.5 * System.Math.PI, System.Math.PI);
          tub.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            tub.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            tub.TransformBy(aTransformation2);
          tub.Translate(offsetX, offsetY, 0);
          linesList.Add(tub);

          tub = new Arc(new Point3D(0, 0, 0), H - tf, System.Math.PI, 1.5 * System.Math.PI);
          tub.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            tub.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            tub.TransformBy(aTransformation2);
          tub.Translate(offsetX, offsetY, 0);
          linesList.Add(tub);

          tub = new Arc(new Point3D(0, 0, 0), H - tf, 1.5 * System.Math.PI, 2 * System.Math.PI);
          tub.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            tub.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            tub.TransformBy(aTransformation2);
          tub.Translate(offsetX, offsetY, 0);
          linesList.Add(tub);

          break;

        // Two legs of an angle meet at (-H+tf, -B+tf). The first runs from y=B down to the corner
        // at x=-H+tf, and the second runs from the corner to x=H along y=-B+tf.
        case BeamSectionType.L:
        case BeamSectionType.UnequalAngle:
          var squareLine = new Line(-H + tf, B, 0, -H + tf, -B + tf, 0);
          // The 45-degree turn about Z happens before the two transformations and the offset, so
          // it acts in the section's local frame.
          squareLine.Rotate(System.Math.PI * 0.25, new Vector3D(0.0, 0.0, 1.0));
          squareLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            squareLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            squareLine.TransformBy(aTransformation2);
          squareLine.Translate(offsetX, offsetY, 0);
          linesList.Add(squareLine);

          squareLine = new Line(-H + tf, -B + tf, 0, H, -B + tf, 0);
          squareLine.Rotate(System.Math.PI * 0.25, new Vector3D(0.0, 0.0, 1.0));
          squareLine.EntityData = TokenizerProcessDescriptor.HiddenString(220);
          if (aTransformation1 != null)
            squareLine.TransformBy(aTransformation1);
          if (aTransformation2 != null)
            squareLine.TransformBy(aTransformation2);
          squareLine.Translate(offsetX, offsetY, 0);
          linesList.Add(squareLine);

          break;
      }
      return linesList;
    }
    #endregion

    #region DrawCanvasLine
    /// <summary>
    /// Adds a WPF line between two model points. Each point is mapped as canvasX = aXMiddle +
    /// aLocalUnitSize*(x - aXMin) and canvasY = aYMiddle - aLocalUnitSize*(y - aYMin). Example: a
    /// unit of 10, a middle of (200,150) and a minimum of (0,0) map the point (3,2) to (230,130).
    /// </summary>
    private void DrawCanvasLine(Canvas aCanvas, double aLocalUnitSize, double aXMiddle, double aYMiddle, double aXMin, double aYMin, double aXFrom, double aYFrom, double aXTo, double aYTo, SolidColorBrush aBrush, double aThickness = 1, string aString = "")
    {
      System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
      line.VerticalAlignment = System.Windows.VerticalAlignment.Top;
      line.Stroke = aBrush;
      line.StrokeThickness = aThickness;
      line.X1 = aXMiddle + aLocalUnitSize * (aXFrom - aXMin);
      // Y is subtracted because canvas Y grows downward while model Y grows upward.
      line.Y1 = aYMiddle - aLocalUnitSize * (aYFrom - aYMin);
      line.X2 = aXMiddle + aLocalUnitSize * (aXTo - aXMin);
      line.Y2 = aYMiddle - aLocalUnitSize * (aYTo - aYMin);

      // An empty string leaves the stroke solid. Otherwise the string is parsed as a WPF dash
      // pattern, and a malformed string makes DoubleCollection.Parse throw.
      if (aString != "")
        line.StrokeDashArray = DoubleCollection.Parse(aString);
      line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

      aCanvas.Children.Add(line);
    }
    #endregion

    #region DrawCanvasArrow
    /// <summary>
    /// Here aString is label text rather than a dash pattern, so the shaft and the barbs are always
    /// drawn solid.
    /// </summary>
    private void DrawCanvasArrow(Canvas aCanvas, double aLocalUnitSize, double aXMiddle, double aYMiddle, double aXMin, double aYMin, double aXFrom, double aYFrom, double aXTo, double aYTo, SolidColorBrush aBrush, double aThickness = 1, string aString = "")
    {
      double dxMiddle, dyMiddle, dxScaled = 0, dyScaled = 0, dzScaled = 0;
      DrawCanvasLine(aCanvas, aLocalUnitSize, aXMiddle, aYMiddle, aXMin, aYMin, aXFrom, aYFrom, aXTo, aYTo, aBrush, aThickness);
      // The barb base point sits a quarter of the way back from the tip toward the start. Example:
      // from (0,0) to (4,0) it is (3,0), and the vector from it to the tip is (1,0).
      dxMiddle = aXTo + (aXFrom - aXTo) * 0.25;
      dyMiddle = aYTo + (aYFrom - aYTo) * 0.25;
      // The base-to-tip vector is passed to RotateZ with 90. Its result, scaled by 0.4, is added
      // to and subtracted from the base point to give the two barb ends. For example, a result of
      // (0,1) would give barbs at (3,0.4) and (3,-0.4).
      Obdanix.Helper.Geometry.RotateZ(aXTo - dxMiddle, aYTo - dyMiddle, 0, 90, out dxScaled, out dyScaled, out dzScaled);
      DrawCanvasLine(aCanvas, aLocalUnitSize, aXMiddle, aYMiddle, aXMin, aYMin, dxMiddle + 0.4 * dxScaled, dyMiddle + 0.4 * dyScaled, aXTo, aYTo, aBrush, aThickness);
      DrawCanvasLine(aCanvas, aLocalUnitSize, aXMiddle, aYMiddle, aXMin, aYMin, dxMiddle - 0.4 * dxScaled, dyMiddle - 0.4 * dyScaled, aXTo, aYTo, aBrush, aThickness);
      // The label's top-left corner is placed at the second barb end, with a fixed font size of
      // 14.
      if(aString != "")
        DrawCanvasText(aCanvas, aLocalUnitSize, aXMiddle, aYMiddle, aXMin, aYMin, dxMiddle - 0.4 * dxScaled, dyMiddle - 0.4 * dyScaled, 14, aBrush, aString);
    }
    #endregion

    #region DrawCanvasText
    /// <summary>
    /// Places the TextBlock's top-left corner, not its centre, at the mapped point. It uses the
    /// same model-to-canvas mapping as DrawCanvasLine.
    /// </summary>
    private void DrawCanvasText(Canvas aCanvas, double aLocalUnitSize, double aXMiddle, double aYMiddle, double aXMin, double aYMin, double aXCenter, double aYCenter, double aFontSize, SolidColorBrush aBrush, string aString)
    {
      TextBlock piping = new();
      piping.Text = aString;
      piping.Foreground = aBrush;
      piping.FontSize = aFontSize;

      double canvasLeft = aXMiddle + aLocalUnitSize * (aXCenter - aXMin);
      double canvasTop = aYMiddle - aLocalUnitSize * (aYCenter - aYMin);

      // Canvas.Left and Canvas.Top are attached properties, so the position takes effect only when
      // the block is a child of a Canvas.
      piping.SetValue(Canvas.LeftProperty, canvasLeft);
      piping.SetValue(Canvas.TopProperty, canvasTop);

      aCanvas.Children.Add(piping);
    }
    #endregion

    #region DrawCanvasCircle
    /// <summary>
    /// aSize acts as a radius in model units, so the on-screen diameter is 2*aLocalUnitSize*aSize.
    /// Example: a unit of 10 and a size of 0.5 give a 10-pixel circle.
    /// </summary>
    private void DrawCanvasCircle(Canvas aCanvas, double aLocalUnitSize, double aXMiddle, double aYMiddle, double aXMin, double aYMin, double aXFrom, double aYFrom, double aSize, SolidColorBrush aBrush, double aThickness = 1, string aString = "")
    {
      System.Windows.Shapes.Ellipse node = new();

      node.Width = aLocalUnitSize * 2 * aSize;
      node.Height = aLocalUnitSize * 2 * aSize;

      // Half the width is subtracted so that the ellipse's centre, not its corner, lands on the
      // mapped point.
      double canvasLeft = aXMiddle + aLocalUnitSize * (aXFrom - aXMin) - node.Width / 2;

      double canvasTop = aYMiddle - aLocalUnitSize * (aYFrom - aYMin) - node.Height / 2;

      // The ellipse is positioned through its Margin rather than Canvas.Left/Top, so the offset is
      // measured from the canvas origin.
      node.Margin = new Thickness(canvasLeft, canvasTop, 0, 0);

      node.Stroke = aBrush;
      node.StrokeThickness = aThickness;

      // As with lines, an empty string draws a solid outline. Otherwise the string is parsed as a
      // dash pattern.
      if (aString != "")
        node.StrokeDashArray = DoubleCollection.Parse(aString);

      aCanvas.Children.Add(node);
    }
    #endregion
  }
}
