/*
 * Draws screen-space overlays on the main scene (single and double arrows, squares, text, gradient
 * lines and x/y/z axis triads) and controls the colour legend. Each drawing method projects world
 * points with WorldToScreen and scales line widths, sizes and text offsets by ScreenScale, so the
 * overlays keep their pixel size whatever the zoom. The arrow methods build their barbs the same
 * way: a point a fraction of the way down the shaft, a perpendicular taken from the screen vector
 * between it and the head, and two barb ends at plus and minus 0.4 of it. The legend methods set
 * m_Legend and keep the two-colour flag, maximum, left and bottom fields in step with what is
 * shown.
 */
using System;
using devDept.Graphics;
using devDept.Eyeshot;
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Core;
using System.Drawing;
using devDept.Geometry;
using System.Collections.Generic;
using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Draw.Descriptors;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {

        #region public methodsDrawController
        /// <summary>
        /// Draws an arrow whose tip is at the head point and whose tail is at the bottom point,
        /// with the two barbs worked out in screen pixels so they keep their shape at any zoom.
        /// Does nothing when no main scene is attached.
        /// </summary>
        public void DrawArrowOverlay(double aHeadX, double aHeadY, double aHeadZ, double aBottomX, double aBottomY, double aBottomZ, System.Drawing.Color aColor, System.Single aLineSize, System.Double aHeadPercent = 0.25)
        {
            if (m_MainScene == null)
            {
                return;
            }
            // Colour, default depth state and scaled line width are set before any geometry is
            // sent, so they apply to all three segments drawn below.
            m_MainScene.RenderContext.SetColorWireframe(aColor);
            m_MainScene.RenderContext.SetState(depthStencilStateType.Default);
            m_MainScene.RenderContext.SetLineSize(aLineSize * ScreenScale);


            // Head and base are projected first, so the barbs are built in screen pixels rather
            // than in world units.
            devDept.Geometry.Point3D Head_pt = m_MainScene.WorldToScreen(aHeadX, aHeadY, aHeadZ);
            devDept.Geometry.Point3D Base_pt = m_MainScene.WorldToScreen(aBottomX, aBottomY, aBottomZ);

            // The barb root is interpolated in world space from head towards bottom. For example,
            // head (0,0,0), bottom (4,0,0) and aHeadPercent 0.25 give (1,0,0), a quarter of the
            // way down the shaft.
            double midX = aHeadX + (aBottomX - aHeadX) * aHeadPercent;
            double midY = aHeadY + (aBottomY - aHeadY) * aHeadPercent;
            double midZ = aHeadZ + (aBottomZ - aHeadZ) * aHeadPercent;

            devDept.Geometry.Point3D Mid_pt = m_MainScene.WorldToScreen(midX, midY, midZ);

            double R0x = 0;
            double R0y = 0;
            double R0z = 0;

            // The screen vector from barb root to head goes to RotateZ with 90. The result, scaled
            // by 0.4, is the half-width of the arrow head, so a long head also gets a wide one.
            Helper.Geometry.RotateZ(Head_pt.X - Mid_pt.X, Head_pt.Y - Mid_pt.Y, Head_pt.Z - Mid_pt.Z, 90, out R0x, out R0y, out R0z);

            // P1 and P2 sit on opposite sides of the shaft. A rotated vector 40 pixels long puts
            // each of them 16 pixels from the barb root.
            devDept.Geometry.Point3D P1 = new devDept.Geometry.Point3D(Mid_pt.X - 0.4 * R0x, Mid_pt.Y - 0.4 * R0y, Mid_pt.Z - 0.4 * R0z);
            devDept.Geometry.Point3D P2 = new devDept.Geometry.Point3D(Mid_pt.X + 0.4 * R0x, Mid_pt.Y + 0.4 * R0y, Mid_pt.Z + 0.4 * R0z);

            // DrawLines reads the array in pairs, giving three segments: the shaft, head to P2,
            // and head to P1.
            devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[]
            {
                Head_pt, Base_pt, Head_pt, P2, Head_pt, P1
            };

            // Stippling is switched off so the arrow is drawn solid, whatever state an earlier
            // overlay left behind.
            m_MainScene.RenderContext.EnableLineStipple(false);
            m_MainScene.RenderContext.DrawLines(points);
        }
        /// <summary>
        /// Same as DrawArrowOverlay, plus a second chevron further down the shaft. Does nothing
        /// when no main scene is attached.
        /// </summary>
        public void DrawDoubleArrowOverlay(double aHeadX, double aHeadY, double aHeadZ, double aBottomX, double aBottomY, double aBottomZ, System.Drawing.Color aColor, System.Single aLineSize, System.Double aHeadPercent = 0.25)
        {
            if (m_MainScene != null)
            {
                m_MainScene.RenderContext.SetColorWireframe(aColor);
                m_MainScene.RenderContext.SetState(depthStencilStateType.Default);
                m_MainScene.RenderContext.SetLineSize(aLineSize * ScreenScale);


                devDept.Geometry.Point3D Head_pt = m_MainScene.WorldToScreen(aHeadX, aHeadY, aHeadZ);
                devDept.Geometry.Point3D Base_pt = m_MainScene.WorldToScreen(aBottomX, aBottomY, aBottomZ);

                double midX = aHeadX + (aBottomX - aHeadX) * aHeadPercent;
                double midY = aHeadY + (aBottomY - aHeadY) * aHeadPercent;
                double midZ = aHeadZ + (aBottomZ - aHeadZ) * aHeadPercent;

                // The second chevron's root lies twice as far down the shaft. With the default
                // 0.25 it sits halfway between head and bottom.
                double mid2X = aHeadX + (aBottomX - aHeadX) * 2 * aHeadPercent;
                double mid2Y = aHeadY + (aBottomY - aHeadY) * 2 * aHeadPercent;
                double mid2Z = aHeadZ + (aBottomZ - aHeadZ) * 2 * aHeadPercent;

                devDept.Geometry.Point3D Mid_pt = m_MainScene.WorldToScreen(midX, midY, midZ);

                devDept.Geometry.Point3D Mid_pt2 = m_MainScene.WorldToScreen(mid2X, mid2Y, mid2Z);

                double R0x = 0;
                double R0y = 0;
                double R0z = 0;

                Helper.Geometry.RotateZ(Head_pt.X - Mid_pt.X, Head_pt.Y - Mid_pt.Y, Head_pt.Z - Mid_pt.Z, 90, out R0x, out R0y, out R0z);

                devDept.Geometry.Point3D P1 = new devDept.Geometry.Point3D(Mid_pt.X - 0.4 * R0x, Mid_pt.Y - 0.4 * R0y, Mid_pt.Z - 0.4 * R0z);
                devDept.Geometry.Point3D P2 = new devDept.Geometry.Point3D(Mid_pt.X + 0.4 * R0x, Mid_pt.Y + 0.4 * R0y, Mid_pt.Z + 0.4 * R0z);

                // The second chevron reuses R0 from the first, so both chevrons have the same
                // width in pixels.
                devDept.Geometry.Point3D Mid_pt2_P1 = new devDept.Geometry.Point3D(Mid_pt2.X - 0.4 * R0x, Mid_pt2.Y - 0.4 * R0y, Mid_pt2.Z - 0.4 * R0z);
                devDept.Geometry.Point3D Mid_pt2_P2 = new devDept.Geometry.Point3D(Mid_pt2.X + 0.4 * R0x, Mid_pt2.Y + 0.4 * R0y, Mid_pt2.Z + 0.4 * R0z);

                // Five segments: the shaft, the two head barbs, and two lines from the first barb
                // root to the second root's offset points. These lines form a second chevron with
                // its apex at Mid_pt.
                devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[]
                {
                    Head_pt, Base_pt, Head_pt, P2, Head_pt, P1, Mid_pt, Mid_pt2_P2, Mid_pt, Mid_pt2_P1
                };

                m_MainScene.RenderContext.EnableLineStipple(false);
                m_MainScene.RenderContext.DrawLines(points);
            }
        }
        /// <summary>
        /// Draws a square outline centred on the projected point, with a side of aPixelSize screen
        /// pixels scaled by ScreenScale.
        /// </summary>
        public void DrawSquareOverlay(double aCenterX, double aCenterY, double aCenterZ, System.Double aPixelSize, System.Drawing.Color aColor, System.Single aLineSize)
        {
            if (m_MainScene == null)
            {
                return;
            }
            m_MainScene.RenderContext.EnableLineStipple(false);

            m_MainScene.RenderContext.SetColorWireframe(aColor);

            m_MainScene.RenderContext.SetState(depthStencilStateType.Default);

            devDept.Geometry.Point3D pt = m_MainScene.WorldToScreen(aCenterX, aCenterY, aCenterZ);

            // With aPixelSize 8 and ScreenScale 1, the rectangle starts 4 pixels left of and above
            // the centre and is 9 pixels on each side, the extra pixel coming from the +1.
            var rect = new RectangleF((float)(pt.X - aPixelSize * ScreenScale / 2),
                            (float)(pt.Y - aPixelSize * ScreenScale / 2),
                            (float)(aPixelSize * ScreenScale + 1),
                            (float)(aPixelSize * ScreenScale + 1));

            // The outline width is fixed at one pixel and is not scaled by ScreenScale.
            m_MainScene.RenderContext.SetLineSize(1);
            m_MainScene.RenderContext.DrawQuad(rect);


        }
        /// <summary>
        /// Draws text centred on the projected point, shifted by the offsets aDecalX and aDecalY
        /// scaled by ScreenScale. The main scene must be a Design3D, because the call casts to it.
        /// </summary>
        public void DrawTextOverlay(double aX, double aY, double aZ, System.String aText, System.Single aSize, System.Drawing.Color aColor, float aDecalX = 0, float aDecalY = 0)
        {
            if (m_MainScene == null)
            {
                return;
            }
            m_MainScene.RenderContext.SetColorWireframe(aColor);

            m_MainScene.RenderContext.SetState(depthStencilStateType.Default);

            // The text position is truncated to whole pixels after the offset is added.
            devDept.Geometry.Point3D pt = m_MainScene.WorldToScreen(aX, aY, aZ);

            ((Design3D)m_MainScene).Draw3DText((int)(pt.X + (aDecalX * ScreenScale)), (int)(pt.Y + aDecalY * ScreenScale), aText, new System.Drawing.Font(labelFontName, aSize), aColor, System.Drawing.ContentAlignment.MiddleCenter);
        }
        /// <summary>
        /// Draws each line with a colour gradient from color1 at pt1 to color2 at pt2. The list
        /// must not be null, because foreach reads it directly.
        /// </summary>
        public void DrawColoredLinesOverlay(List<ColoredLine> drawablelines, float aLineSize)
        {
            if (m_MainScene == null)
            {
                return;
            }

            m_MainScene.RenderContext.SetLineSize(aLineSize * ScreenScale);

            // The weights 0 and 1 map the first and second line ends to the start and end of the
            // one-dimensional texture.
            float[] colorWeights = new float[2] { 0, 1 };

            // The gradient shader is set once and serves every line in the loop.
            m_MainScene.RenderContext.SetShader(shaderType.Gradient1DH, null);
            foreach (ColoredLine line in drawablelines)
            {
                devDept.Geometry.Point3D pt1 = m_MainScene.WorldToScreen(line.pt1.X, line.pt1.Y, line.pt1.Z);

                devDept.Geometry.Point3D pt2 = m_MainScene.WorldToScreen(line.pt2.X, line.pt2.Y, line.pt2.Z);
                // The projected depth is dropped, so both ends lie in the screen plane.
                pt1.Z = 0;
                pt2.Z = 0;

                devDept.Geometry.Point3D[] points = new devDept.Geometry.Point3D[]
                {
                        pt1, pt2
                };

                // Each line gets its own two-colour texture with linear filtering, which blends
                // the colours along the segment. The texture is disposed right after the draw
                // call, so none are kept between lines.
                devDept.Graphics.TextureBase res = m_MainScene.RenderContext.CreateTexture1D(new Color[2] { line.color1, line.color2 }, devDept.Graphics.textureFilteringFunctionType.Linear, devDept.Graphics.textureFilteringFunctionType.Linear);
                m_MainScene.RenderContext.SetTexture(res);
                m_MainScene.RenderContext.DrawLines(points, colorWeights);
                res.Dispose();

            }

        }
        /// <summary>
        /// For each arrow, pt1 is passed as the head and pt2 as the tail. The doubleArrow flag
        /// chooses between the two-chevron and one-chevron shapes.
        /// </summary>
        public void DrawColoredArrowsOverlay(List<ColoredArrow> drawablearrows, float aLineSize, double aHeadPercent = 0.25)
        {
            if (m_MainScene == null)
            {
                return;
            }

            foreach (ColoredArrow arrow in drawablearrows)
            {
                if (arrow.doubleArrow == true)
                {
                    DrawDoubleArrowOverlay(arrow.pt1.X, arrow.pt1.Y, arrow.pt1.Z, arrow.pt2.X, arrow.pt2.Y, arrow.pt2.Z, arrow.color, aLineSize);
                }
                else
                {
                    DrawArrowOverlay(arrow.pt1.X, arrow.pt1.Y, arrow.pt1.Z, arrow.pt2.X, arrow.pt2.Y, arrow.pt2.Z, arrow.color, aLineSize);
                }
            }

        }
        /// <summary>
        /// Draws three arrows from the given point, each with its tip at the point plus one axis
        /// vector, and labels each tip with x, y or z in red, green or blue. The vector lengths set
        /// the arrow lengths in world units. The scene check is left to the methods called.
        /// </summary>
        public void DrawAxisFromPoint(double aPointX, double aPointY, double aPointZ, double aXx, double aXy, double aXz, double aYx, double aYy, double aYz, double aZx, double aZy, double aZz)
        {
            DrawArrowOverlay(aPointX + aXx, aPointY + aXy, aPointZ + aXz, aPointX, aPointY, aPointZ, System.Drawing.Color.Red, 1.0f);
            DrawTextOverlay(aPointX + aXx, aPointY + aXy, aPointZ + aXz, "x", 16.0f, System.Drawing.Color.Red);
            DrawArrowOverlay(aPointX + aYx, aPointY + aYy, aPointZ + aYz, aPointX, aPointY, aPointZ, System.Drawing.Color.Green, 1.0f);
            DrawTextOverlay(aPointX + aYx, aPointY + aYy, aPointZ + aYz, "y", 16.0f, System.Drawing.Color.Green);
            DrawArrowOverlay(aPointX + aZx, aPointY + aZy, aPointZ + aZz, aPointX, aPointY, aPointZ, System.Drawing.Color.Blue, 1.0f);
            DrawTextOverlay(aPointX + aZx, aPointY + aZy, aPointZ + aZz, "z", 16.0f, System.Drawing.Color.Blue);
        }

        /// <summary>
        /// Shows the nine-colour red-to-blue legend for Min to Max, placed at left and 24 pixels
        /// from the top, with black text.
        /// </summary>
        public void ShowLegend(int left, double Min, double Max, string Title, string SubTitle)
        {
            m_Legend.Title = Title;
            m_Legend.Subtitle = SubTitle;
            m_Legend.ColorTable = Legend.RedToBlue9;
            m_Legend.Min = Min;
            m_Legend.Max = Max;
            m_Legend.Position = new System.Drawing.Point(left, 24);
            m_Legend.TextColor = System.Windows.Media.Brushes.Black;
            m_Legend.Visible = true;
            // Clearing the flag marks that the two-colour fields no longer describe what is on
            // screen.
            m_TwoColorsLegendShown = false;
        }

        /// <summary>
        /// Shows a legend of two colours, blue and then red. The colour table's contents are
        /// replaced in place rather than swapped for a new list.
        /// </summary>
        public void Show2ColorsLegend(int left, double Min, double Max, string Title, string SubTitle)
        {
            m_Legend.Title = Title;
            m_Legend.Subtitle = SubTitle;
            m_Legend.ColorTable.Clear();
            m_Legend.ColorTable.Add(System.Windows.Media.Brushes.Blue);
            m_Legend.ColorTable.Add(System.Windows.Media.Brushes.Red);
            m_Legend.Min = Min;
            m_Legend.Max = Max;
            m_Legend.Position = new System.Drawing.Point(left, 24);
            // The transparent text colour keeps the legend labels from showing.
            m_Legend.TextColor = System.Windows.Media.Brushes.Transparent;
            m_Legend.Visible = true;
            // Needs an attached main scene with at least one viewport; the bounds are read after the
            // legend is made visible and positioned.
            System.Drawing.Rectangle bounds = m_Legend.GetBounds(m_MainScene.Viewports[0]);
            // Max and the legend's left and bottom screen edges are saved with the flag, so they
            // match the legend just positioned.
            m_TwoColorsLegendShown = true;
            m_TwoColorsLegendMax = Max;
            m_TwoColorsLegendLeft = bounds.Left;
            m_TwoColorsLegendBottom = bounds.Bottom;
        }

        /// <summary>
        /// Hides the legend and clears the two-colour flag together, so both stay consistent.
        /// </summary>
        public void HideLegend()
        {
            m_Legend.Visible = false;
            m_TwoColorsLegendShown = false;
        }
        #endregion

        #region private methods DrawController

        /// <summary>
        /// Fills the given plane in place from three points P, Q and R by calling CreateFromPoints,
        /// and returns nothing.
        /// </summary>
        private void SetPlaneFromPoints(
              devDept.Geometry.Plane aPlane,
              double aPx,
              double aPy,
              double aPz,
              double aQx,
              double aQy,
              double aQz,
              double aRx,
              double aRy,
              double aRz)
        {
            devDept.Geometry.Point3D firstPoint;
            devDept.Geometry.Point3D secondPoint;
            devDept.Geometry.Point3D thirdPoint;

            firstPoint = new devDept.Geometry.Point3D(aPx, aPy, aPz);
            secondPoint = new devDept.Geometry.Point3D(aQx, aQy, aQz);
            thirdPoint = new devDept.Geometry.Point3D(aRx, aRy, aRz);

            aPlane.CreateFromPoints(firstPoint, secondPoint, thirdPoint);
        }
        #endregion

    }
}
