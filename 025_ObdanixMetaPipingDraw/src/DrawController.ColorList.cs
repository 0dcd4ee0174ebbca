/*
 * Applies highlight colors to model elements and draws a 2D overlay of colored nodes, labels and
 * legends on top of the 3D scene. Each element is recorded once in coloredList and then resolved
 * through the entity map. A textured line is recolored directly, a block reference has the
 * textured lines in its block definition recolored, and any other element has its named material's
 * texture replaced by a one-pixel-high color bitmap. Nodes collect in coloredNodes, and
 * DrawOverlay turns each one into a screen-space square on every call.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Material = devDept.Graphics.Material;
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.Engine3D;
using System.Drawing;
using Obdanix.MetaPiping.Draw.Descriptors;
using Point = devDept.Geometry.Point3D;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Single-color variant; nothing is recorded or changed when ValidateExporter(12) returns
        /// true.
        /// </summary>
        public void AddElementToColorList(Element aElement, System.Drawing.Color aColor)
        {
            object _Element;
            TexturedLine pipeLine;
            BlockReference blkRef;
            Block block;
            string key;
            Material mat;
            System.Drawing.Bitmap bmpColor;

            if (TokenizerProcessDescriptor.ValidateExporter(12)) return;

            // Keeps coloredList free of duplicates, so repeated calls for the same element add it
            // only once. The element is recorded before the entity lookup, so it stays listed even
            // if no entity, block or material is found below.
            if (coloredList.IndexOf(aElement) == -1)
            {
                coloredList.Add(aElement);
            }

            _Element = ModelHelper.GetValueFromEntityMap(aElement);
            pipeLine = _Element as TexturedLine;

            // A textured line gets the color, a fixed thickness of 3 and layer-based coloring, and
            // then the scene's entity list is regenerated so the new settings are rebuilt.
            if (pipeLine != null)
            {
                 pipeLine.SetColors(aColor);
                 pipeLine.Thickness = 3.0f;
                 pipeLine.ColorMethod = colorMethodType.byLayer;
                 pipeLine.RegenMode = regenType.CompileOnly;
                 m_MainScene.Entities.Regen();
                 return;
             }

             blkRef = _Element as BlockReference;
             if (blkRef != null)
             {
                 // An unknown block name ends the call silently; the material fallback is not
                 // tried for block references.
                 if (!m_MainScene.Blocks.TryGetValue(blkRef.BlockName, out block)) {
                     return;
                 }

                 // Only TexturedLine entities inside the block are changed. The block is looked up
                 // by name, so every reference to the same block shows the new color.
                 foreach (Entity _BlockElement in block.Entities) {
                     if (_BlockElement is TexturedLine ppLine) {
                         ppLine.SetColors(aColor);
                         ppLine.Thickness = 3.0f;

                         ppLine.ColorMethod = colorMethodType.byLayer;
                         ppLine.RegenMode = regenType.CompileOnly;
                         m_MainScene.Entities.Regen();
                     }
                 }
                 return;
             }

             // Elements that are neither lines nor block references are colored through a material
             // keyed by the element's unique name; without a matching material the call returns
             // with no visible change.
             key = ModelHelper.GetElementUniqueName(aElement);
             if (!(m_MainScene.Materials.TryGetValue(key, out mat))) {
                 return;
             }

             // The material's texture image is replaced and then loaded into the render context,
             // so the new color is used for drawing.
             bmpColor = Get1DBitmapFrom1Color(aColor);
             mat.TextureImage = bmpColor;
             mat.LoadTexture(m_MainScene.RenderContext);
        }

        /// <summary>
        /// Two-color variant that mirrors the single-color path, but passes a top and a bottom
        /// color to SetColors and builds the texture from both colors.
        /// </summary>
        public void AddElementToColorList(Element aElement, System.Drawing.Color aTopColor, System.Drawing.Color aBottomColor)
        {
            object _Element;
            TexturedLine pipeLine;
            BlockReference blkRef;
            Block block;
            string key;
            Material mat;
            System.Drawing.Bitmap bmpColor;


            // Here the method continues only when ValidateExporter(16) returns true.
            if (!TokenizerProcessDescriptor.ValidateExporter(16)) return;

            if (coloredList.IndexOf(aElement) == -1){coloredList.Add(aElement);}

            _Element = ModelHelper.GetValueFromEntityMap(aElement);
            pipeLine = _Element as TexturedLine;

            if (pipeLine != null)
            {
                 pipeLine.SetColors(aTopColor, aBottomColor);
                 pipeLine.Thickness = 3.0f;
                 pipeLine.ColorMethod = colorMethodType.byLayer;
                 pipeLine.RegenMode = regenType.CompileOnly;
                 m_MainScene.Entities.Regen();
                 return;
             }

             blkRef = _Element as BlockReference;
             if (blkRef != null)
             {
                 if (!m_MainScene.Blocks.TryGetValue(blkRef.BlockName, out block)) {
                     return;
                 }

                 foreach (Entity ppLine in block.Entities) {
                     if (ppLine is TexturedLine pLine) {
                         pLine.SetColors(aTopColor, aBottomColor);
                         pLine.Thickness = 3.0f;

                         pLine.ColorMethod = colorMethodType.byLayer;
                         pLine.RegenMode = regenType.CompileOnly;
                         m_MainScene.Entities.Regen();
                     }
                 }
                 return;
             }

             key = ModelHelper.GetElementUniqueName(aElement);
             if (!(m_MainScene.Materials.TryGetValue(key, out mat))) {
                 return;
             }

             bmpColor = Get1DBitmapFrom2Colors(aTopColor, aBottomColor);

             mat.TextureImage = bmpColor;
             mat.LoadTexture(m_MainScene.RenderContext);
        }

        /// <summary>
        /// No duplicate check is made, so adding the same node twice draws two squares on it.
        /// </summary>
        public void AddNodeToColorList(Node aNode, System.Drawing.Color aColor, int aPixelSize = 5)
        {
            coloredNodes.Add(new ColoredNode(aNode, aColor, aPixelSize));
        }

        /// <summary>
        /// Takes the scene as object and casts it to Design3D, so any other type throws an
        /// InvalidCastException.
        /// </summary>
        public void DrawOverlay(object mainScene)
        {
            Design3D mScene;
            Point _Coor;
            RectangleF colorPoint;
            int idx;
            int _Horizontal, _VerticalPointSize;
            int _FontSize, _FromTop;

            if (TokenizerProcessDescriptor.ValidateExporter(20)) return;

            mScene = (Design3D)mainScene;

            foreach (ColoredNode currColoredNode in coloredNodes)
            {
                _Coor = mScene.WorldToScreen(currColoredNode.node.Coor.X, currColoredNode.node.Coor.Y, currColoredNode.node.Coor.Z);
                // The node's world position is projected to the screen, and a square of side
                // pixelSize times ScreenScale is centered on it. For example, pixelSize 5 and
                // ScreenScale 2 give a 10-pixel square starting 5 pixels left of and above the
                // projected point.
                colorPoint = new RectangleF((float)_Coor.X - currColoredNode.pixelSize * ScreenScale / 2, (float)_Coor.Y - currColoredNode.pixelSize * ScreenScale / 2, currColoredNode.pixelSize * ScreenScale, currColoredNode.pixelSize * ScreenScale);
                mScene.RenderContext.SetColorWireframe(currColoredNode.color, false);
                mScene.RenderContext.DrawQuad(colorPoint);
            }

            // Node labels are drawn only when a model is loaded and names or points are switched
            // on. Linked study models are labeled in blue, and only when both study-link flags are
            // set.
            if ((showNodeName > 0 || showNodePoint) && model != null) {
                DrawNodeLabels(mScene, model, System.Drawing.Color.Black);
                if ((showStudyLinks && StudyLinksVisible))
                {
                    for (idx = 0; idx < ModelHelper.linkedModels.datas.Count; idx++)
                    {
                        // Linked entries without a model are skipped.
                        if ((ModelHelper.linkedModels.datas[idx].model != null))
                        {
                            DrawNodeLabels(mScene, ModelHelper.linkedModels.datas[idx].model, System.Drawing.Color.Blue);
                        }
                    }
                }
            }

            if (showCustomLegend && customLegend != null) {

                // The legend row height equals the scaled font size, and the same value is used
                // for the square size, the font size and the left margin.
                _Horizontal = (int)(customLegend.fontSize * ScreenScale);
                _VerticalPointSize = 1;

                foreach (KeyValuePair<string, System.Drawing.Color> currLine in customLegend.legendLines)
                {
                    mScene.RenderContext.SetColorWireframe(currLine.Value, false);
                    // Rows stack upward from the bottom edge. With _Horizontal 12, row 1 has its
                    // square at y = height minus 24 and its text at x 24, y = height minus 12, and
                    // row 2 moves up by another 12.
                    mScene.RenderContext.DrawQuad(new RectangleF(_Horizontal, (float)(mScene.ActualHeight * ScreenScale - ((_VerticalPointSize + 1) * _Horizontal)), _Horizontal, _Horizontal));
                    mScene.Draw3DText(_Horizontal * 2, (int)(mScene.ActualHeight * ScreenScale) - _VerticalPointSize * _Horizontal, currLine.Key , new System.Drawing.Font(TokenizerProcessDescriptor.HiddenString(72), _Horizontal, System.Drawing.GraphicsUnit.Pixel), System.Drawing.Color.Black, System.Drawing.ContentAlignment.TopLeft);
                    _VerticalPointSize++;
                }
            }

            if (m_TwoColorsLegendShown) {
                _FontSize = (int)(12f * ScreenScale);
                // The legend text starts one and a half font sizes from m_TwoColorsLegendBottom.
                // At ScreenScale 1 the font is 12 and the offset is 18, and the same 18 is added
                // to m_TwoColorsLegendLeft for the x position.
                _FromTop = (int)(mScene.ActualHeight * ScreenScale - m_TwoColorsLegendBottom + 1.5 * _FontSize);

                mScene.Draw3DText((int)(m_TwoColorsLegendLeft + _FontSize * 1.5), _FromTop, TokenizerProcessDescriptor.HiddenString(76), new System.Drawing.Font(m_Legend.FontFamily.ToString(), _FontSize, System.Drawing.GraphicsUnit.Pixel), System.Drawing.Color.Black, System.Drawing.ContentAlignment.TopLeft);
                // When the maximum is above 1, three lines are drawn at offsets 0, 30 and 60 times
                // ScreenScale, and the last one shows the maximum formatted with the
                // HiddenString(84) format.
                if (m_TwoColorsLegendMax > 1d) {
                    mScene.Draw3DText((int)(m_TwoColorsLegendLeft + _FontSize * 1.5), (int)(_FromTop + 30f * ScreenScale), TokenizerProcessDescriptor.HiddenString(80), new System.Drawing.Font(m_Legend.FontFamily.ToString(), _FontSize, System.Drawing.GraphicsUnit.Pixel), System.Drawing.Color.Black, System.Drawing.ContentAlignment.TopLeft);
                    mScene.Draw3DText((int)(m_TwoColorsLegendLeft + _FontSize * 1.5), (int)(_FromTop + 60f * ScreenScale), m_TwoColorsLegendMax.ToString(TokenizerProcessDescriptor.HiddenString(84)), new System.Drawing.Font(m_Legend.FontFamily.ToString(), _FontSize, System.Drawing.GraphicsUnit.Pixel), System.Drawing.Color.Black, System.Drawing.ContentAlignment.TopLeft);
                }
                else {
                    // Otherwise only the maximum is added, placed 20 plus 28 times ScreenScale
                    // below the legend bottom reference rather than relative to _FromTop.
                    mScene.Draw3DText((int)(m_TwoColorsLegendLeft + _FontSize * 1.5), (int)(mScene.ActualHeight * ScreenScale - m_TwoColorsLegendBottom + 20d + 28f * ScreenScale), m_TwoColorsLegendMax.ToString(TokenizerProcessDescriptor.HiddenString(84)), new System.Drawing.Font(m_Legend.FontFamily.ToString(), _FontSize, System.Drawing.GraphicsUnit.Pixel), System.Drawing.Color.Black, System.Drawing.ContentAlignment.TopLeft);
                }
            }

            // Lumped masses and element labels are drawn on every call, outside the label and
            // legend conditions above.
            DrawLumpedMasses(mScene, model, System.Drawing.Color.Orange);
            DrawElementLabels(mScene, model, labelFontColor);
        }
    }
}
