/*
 * Draws beam cross-sections and bolted joint plates onto a WPF Canvas. Each public method works
 * out a bounding box in section units, pads it by 2.5% per side, and picks one uniform scale and
 * two offsets that fit the box on the canvas. That scale, those offsets and the padded lower-left
 * corner (minX, minY) are then passed unchanged to every line, circle, arrow and outline helper,
 * so all parts share one placement. Each method first calls
 * TokenizerProcessDescriptor.ValidateExporter and may return without drawing anything.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Draw
{
	public partial class DrawController
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawBeamBoltedJoint(BeamSection aSection, BoltedJoint aJoint, Canvas aCanvas, SolidColorBrush aColor, double aLineThickness, double aScaleX, double aScaleY, double aSigned)
		{
			if (TokenizerProcessDescriptor.ValidateExporter(232))
			{
				return;
			}
			// The box is the union of two rectangles. One is the section, shifted by the attach
			// point: AttachCG.X moves it vertically, and aSigned times AttachCG.Y moves it
			// horizontally. The other is the bp by hp plate centred on the origin. For example,
			// with B=0.2, AttachCG.Y=0.05 and aSigned=-1, the section spans -0.15..0.05; with
			// bp=0.3 the plate spans -0.15..0.15, so minX=-0.15 and maxX=0.15.
			double minX = System.Math.Min(-(aSection.B / 2.0) + aSigned * aJoint.AttachCG.Y, -(aJoint.bp / 2.0));
			double minY = System.Math.Min(-(aSection.H / 2.0) + aJoint.AttachCG.X, -(aJoint.hp / 2.0));
			double maxX = System.Math.Max(aSection.B / 2.0 + aSigned * aJoint.AttachCG.Y, aJoint.bp / 2.0);
			double maxY = System.Math.Max(aSection.H / 2.0 + aJoint.AttachCG.X, aJoint.hp / 2.0);
			double width = maxX - minX;
			double height = maxY - minY;
			// The margin grows the box by 5% in each direction, 2.5% per side, so edge strokes are
			// not clipped.
			double marginX = width * 0.025;
			double marginY = height * 0.025;
			minX -= marginX;
			minY -= marginY;
			width += 2.0 * marginX;
			height += 2.0 * marginY;
			// ActualHeight and ActualWidth are 0 before layout, which makes the scale 0 here. This
			// method, unlike DrawBeamSectionOnCanvas, has no MinHeight fallback.
			double scaleY = aCanvas.ActualHeight / height;
			double scaleX = aCanvas.ActualWidth / width;
			double scale;
			double offsetX;
			double offsetY;
			// The smaller axis scale is used so the whole box fits, and the drawing is centred
			// along the other axis. For example, a 400 by 200 canvas with a 1 by 1 box gives
			// scale=200, offsetX=100 and offsetY=200. A 200 by 200 canvas with a 2 by 1 box gives
			// scale=100, offsetX=0 and offsetY=150.
			if (scaleY < scaleX)
			{
				scale = scaleY;
				offsetX = (aCanvas.ActualWidth - scale * width) / 2.0;
				offsetY = aCanvas.ActualHeight;
			}
			else
			{
				scale = scaleX;
				offsetX = 0.0;
				offsetY = aCanvas.ActualHeight - (aCanvas.ActualHeight - scale * height) / 2.0;
			}
			// These four segments close the plate rectangle, bp wide and hp high, centred on the
			// origin.
			DrawCanvasLine(aCanvas, scale, offsetX, offsetY, minX, minY, -aJoint.bp / 2.0, -aJoint.hp / 2.0, aJoint.bp / 2.0, -aJoint.hp / 2.0, aColor, aLineThickness, "");
			DrawCanvasLine(aCanvas, scale, offsetX, offsetY, minX, minY, aJoint.bp / 2.0, -aJoint.hp / 2.0, aJoint.bp / 2.0, aJoint.hp / 2.0, aColor, aLineThickness, "");
			DrawCanvasLine(aCanvas, scale, offsetX, offsetY, minX, minY, aJoint.bp / 2.0, aJoint.hp / 2.0, -aJoint.bp / 2.0, aJoint.hp / 2.0, aColor, aLineThickness, "");
			DrawCanvasLine(aCanvas, scale, offsetX, offsetY, minX, minY, -aJoint.bp / 2.0, aJoint.hp / 2.0, -aJoint.bp / 2.0, -aJoint.hp / 2.0, aColor, aLineThickness, "");
			// The outline is offset to the attach point, and its x scale is multiplied by aSigned
			// so the section is mirrored when aSigned is negative.
			DrawSectionOutlineOnCanvas(aSection, aCanvas, scale, offsetX, offsetY, minX, minY, aSigned * aJoint.AttachCG.Y, aJoint.AttachCG.X, 0.0, aSigned * aScaleX, aScaleY, aColor, aLineThickness, "");
			// Both arrows start at the origin: red runs up to the plate's top edge, green runs to
			// the plate's side edge on the side chosen by aSigned.
			DrawCanvasArrow(aCanvas, scale, offsetX, offsetY, minX, minY, 0.0, 0.0, 0.0, aJoint.hp / 2.0, Brushes.Red, 1.0, TokenizerProcessDescriptor.HiddenString(92));
			DrawCanvasArrow(aCanvas, scale, offsetX, offsetY, minX, minY, 0.0, 0.0, aSigned * aJoint.bp / 2.0, 0.0, Brushes.Green, 1.0, TokenizerProcessDescriptor.HiddenString(96));
			// These two short strokes form a cross, 0.01 units across, marking the attach point.
			DrawCanvasLine(aCanvas, scale, offsetX, offsetY, minX, minY, aSigned * aJoint.AttachCG.Y - 0.005, aJoint.AttachCG.X, aSigned * aJoint.AttachCG.Y + 0.005, aJoint.AttachCG.X, aColor, 2.0, "");
			DrawCanvasLine(aCanvas, scale, offsetX, offsetY, minX, minY, aSigned * aJoint.AttachCG.Y, aJoint.AttachCG.X - 0.005, aSigned * aJoint.AttachCG.Y, aJoint.AttachCG.X + 0.005, aColor, 2.0, "");
			foreach (Point bolt in aJoint.BoltPositions(aSection))
			{
				// Bolt offsets are relative to the attach point, with x mirrored by aSigned just
				// as the outline is; each circle's radius is half the bolt diameter.
				DrawCanvasCircle(aCanvas, scale, offsetX, offsetY, minX, minY, aSigned * aJoint.AttachCG.Y + aSigned * bolt.X, aJoint.AttachCG.X + bolt.Y, aJoint.Bolt.Diameter / 2.0, aColor, aLineThickness, "");
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawBeamSectionOnCanvas(BeamSection aSection, Canvas aCanvas, SolidColorBrush aColor, double aLineThickness, string aDash = "")
		{
			if (TokenizerProcessDescriptor.ValidateExporter(236))
			{
				return;
			}
			// A zero actual size, as before layout, falls back to the canvas minimum size.
			double canvasHeight = aCanvas.ActualHeight != 0.0 ? aCanvas.ActualHeight : aCanvas.MinHeight;
			double canvasWidth = aCanvas.ActualWidth != 0.0 ? aCanvas.ActualWidth : aCanvas.MinWidth;
			double minX = -aSection.B / 2.0;
			double minY = -aSection.H / 2.0;
			double width = aSection.B;
			double height = aSection.H;
			double marginX = width * 0.025;
			double marginY = height * 0.025;
			minX -= marginX;
			minY -= marginY;
			width += 2.0 * marginX;
			height += 2.0 * marginY;
			double scaleY = canvasHeight / height;
			double scaleX = canvasWidth / width;
			double scale;
			double offsetX;
			double offsetY;
			if (scaleY < scaleX)
			{
				scale = scaleY;
				offsetX = (canvasWidth - scale * width) / 2.0;
				offsetY = canvasHeight;
			}
			else
			{
				scale = scaleX;
				offsetX = 0.0;
				offsetY = canvasHeight - (canvasHeight - scale * height) / 2.0;
			}
			// No shift and unit axis scales are used, so the outline sits centred in the padded B
			// by H box.
			DrawSectionOutlineOnCanvas(aSection, aCanvas, scale, offsetX, offsetY, minX, minY, 0.0, 0.0, 0.0, 1.0, 1.0, aColor, aLineThickness, aDash);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawOutlineOnCanvas(Shape aOutline, Canvas aCanvas, double aScale, double aOffsetX, double aOffsetY, double aMinX, double aMinY, SolidColorBrush aColor, double aLineThickness, string aDash = "")
		{
			if (!TokenizerProcessDescriptor.ValidateExporter(240))
			{
				return;
			}
			// Each point joins the next, and the last joins the first to close the polygon; an
			// empty list draws nothing.
			List<Point3D> points = (List<Point3D>)aOutline;
			if (points.Count <= 0)
			{
				return;
			}
			for (int i = 0; i < points.Count; i++)
			{
				int next = (i == points.Count - 1) ? 0 : (i + 1);
				DrawCanvasLine(aCanvas, aScale, aOffsetX, aOffsetY, aMinX, aMinY, points[i].X, points[i].Y, points[next].X, points[next].Y, aColor, aLineThickness, aDash);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawOutlinesOnCanvas(List<Shape> aOutlines, Canvas aCanvas, double aScale, double aOffsetX, double aOffsetY, double aMinX, double aMinY, SolidColorBrush aColor, double aLineThickness, string aDash = "")
		{
			if (TokenizerProcessDescriptor.ValidateExporter(244))
			{
				SolidColorBrush color = aColor;
				foreach (Shape outline in aOutlines)
				{
					List<Point3D> points = (List<Point3D>)outline;
					if (points.Count > 0)
					{
						for (int i = 0; i < points.Count; i++)
						{
							int next = (i == points.Count - 1) ? 0 : (i + 1);
							DrawCanvasLine(aCanvas, aScale, aOffsetX, aOffsetY, aMinX, aMinY, points[i].X, points[i].Y, points[next].X, points[next].Y, color, aLineThickness, aDash);
						}
					}
					color = new SolidColorBrush(Colors.Blue);
				}
			}
		}
	}
}
