/*
 * Handles the camera, the animated colored lines and the display switches of the main Eyeshot
 * scene. CenterViewToSelected turns a selection into its nodes and takes their bounding box. It
 * then pans that box's center to the middle of the screen, or zooms to it. AddLines fills
 * m_AnimatedLines, SetAnimatingFactorToColoredLines drives those lines, and InitializeLines clears
 * them, so InitializeLines comes before a new AddLines batch. The setters store the flags that
 * IsElementVisible and the redraw read; CollectSystem and PopSystem always return false, and that
 * decides which branches run.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Brings the selected nodes, elements and restraints into view. With aZoomFit it zooms;
        /// otherwise it pans, and with aOnlyOutOfScreen true it pans only when the box center is
        /// off screen.
        /// </summary>
        public void CenterViewToSelected(List<object> aSelectionList, bool aOnlyOutOfScreen = true, bool aZoomFit = false)
        {
            // The call ends before any camera change when ValidateExporter(136) returns false, and
            // also when the list is null.
            if (!Descriptors.TokenizerProcessDescriptor.ValidateExporter(136))
                return;
            if (aSelectionList == null)
                return;
            bool isoutScreen = false;
            // These starting values are replaced by the first node's coordinates, so the box
            // always starts at a real node.
            Point3D nodeMinCoor = new Point3D(99999999, 99999999, 99999999);
            Point3D nodeMaxCoor = new Point3D(-99999999, -99999999, -99999999);
            List<Node> checkedNodeList = new List<Node>();
            // An element adds both of its end nodes and a restraint adds its one node; other
            // objects are ignored. Duplicate nodes are kept, which does not change the min/max
            // result.
            foreach (var selected in aSelectionList)
            {
                Node thisNode = selected as Node;
                if (thisNode != null)
                {
                    checkedNodeList.Add(thisNode);
                    continue;
                }
                Element thisElement = selected as Element;
                if (thisElement != null)
                {
                    checkedNodeList.Add(thisElement.Node1);
                    checkedNodeList.Add(thisElement.Node2);
                    continue;
                }
                Restraint thisRestraint = selected as Restraint;
                if (thisRestraint != null)
                {
                    checkedNodeList.Add(thisRestraint.Node);
                    continue;
                }
            }
            // If nothing in the selection maps to a node, the camera is left as it is.
            if (checkedNodeList.Count == 0)
                return;
            foreach (var node in checkedNodeList)
            {
                if (node.Coor.X < nodeMinCoor.X)
                    nodeMinCoor.X = node.Coor.X;
                if (node.Coor.Y < nodeMinCoor.Y)
                    nodeMinCoor.Y = node.Coor.Y;
                if (node.Coor.Z < nodeMinCoor.Z)
                    nodeMinCoor.Z = node.Coor.Z;
                if (node.Coor.X > nodeMaxCoor.X)
                    nodeMaxCoor.X = node.Coor.X;
                if (node.Coor.Y > nodeMaxCoor.Y)
                    nodeMaxCoor.Y = node.Coor.Y;
                if (node.Coor.Z > nodeMaxCoor.Z)
                    nodeMaxCoor.Z = node.Coor.Z;
                // The bounds still grow for every node. The costly projection stops once one node
                // is found off screen, because isoutScreen only ever turns true.
                if (isoutScreen)
                    continue;
                var nodeCoor = m_MainScene.WorldToScreen(node.Coor.X, node.Coor.Y, node.Coor.Z);
                // Bounds are in device pixels (ScreenScale times the control size). The
                // comparisons are strict, so a node exactly on an edge counts as off screen.
                if (nodeCoor.X > 0 && nodeCoor.X < ScreenScale * m_MainScene.ActualWidth &&
                    nodeCoor.Y > 0 && nodeCoor.Y < ScreenScale * m_MainScene.ActualHeight)
                    continue;
                isoutScreen = true;
            }

            var distCoor = m_MainScene.WorldToScreen((nodeMaxCoor.X + nodeMinCoor.X) / 2,
                (nodeMaxCoor.Y + nodeMinCoor.Y) / 2, (nodeMaxCoor.Z + nodeMinCoor.Z) / 2);
            Point centerScr = new Point((int)(ScreenScale * m_MainScene.ActualWidth / 2),
                (int)(ScreenScale * m_MainScene.ActualHeight / 2));
            // Y is flipped against the screen height before it is used with PanCamera and
            // ZoomWindow. For example, a height of 800 and a projected Y of 100 give 700.
            Point blockCenterScr = new Point((int)distCoor.X,
                (int)(ScreenScale * m_MainScene.ActualHeight - distCoor.Y));

            if (aZoomFit)
            {
                // The fit runs without animation so the camera is already final when the box is
                // projected again just below.
                m_MainScene.AnimateCamera = false;
                m_MainScene.ZoomFit();
                m_MainScene.Invalidate();

                m_MainScene.AnimateCamera = true;
                distCoor = m_MainScene.WorldToScreen((nodeMaxCoor.X + nodeMinCoor.X) / 2,
                (nodeMaxCoor.Y + nodeMinCoor.Y) / 2, (nodeMaxCoor.Z + nodeMinCoor.Z) / 2);
                // The square window is never smaller than 50 pixels from its center to its edge,
                // even when the selection is a single point.
                double maxDist = 50.0;
                List<Point3D> listPts = new List<Point3D>();
                listPts.Add(m_MainScene.WorldToScreen(nodeMinCoor.X, nodeMinCoor.Y, nodeMinCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMaxCoor.X, nodeMinCoor.Y, nodeMinCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMaxCoor.X, nodeMaxCoor.Y, nodeMinCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMinCoor.X, nodeMaxCoor.Y, nodeMinCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMinCoor.X, nodeMinCoor.Y, nodeMaxCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMaxCoor.X, nodeMinCoor.Y, nodeMaxCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMaxCoor.X, nodeMaxCoor.Y, nodeMaxCoor.Z));
                listPts.Add(m_MainScene.WorldToScreen(nodeMinCoor.X, nodeMaxCoor.Y, nodeMaxCoor.Z));
                Point leftDownPt, topRightPt;
                // maxDist becomes the largest screen distance from the box center to any of the
                // eight projected box corners.
                foreach (var pt in listPts)
                {
                    double thisDist = Point3D.Distance(distCoor, pt);
                    if (thisDist <= maxDist)
                        continue;
                    maxDist = thisDist;
                }

                // Example: a center at (400,300), maxDist 120 and a height of 800 give corners
                // (280,380) and (520,620).
                leftDownPt = new Point((int)(distCoor.X - maxDist),(int)(ScreenScale * m_MainScene.ActualHeight - distCoor.Y - maxDist));
                topRightPt = new Point((int)(distCoor.X + maxDist), (int)(ScreenScale * m_MainScene.ActualHeight - distCoor.Y + maxDist));
                // It zooms into the window only if the whole window lies on screen and some node
                // was off screen before the fit. Otherwise the plain fit below is applied again.
                if (leftDownPt.X > 0 && leftDownPt.X < ScreenScale * m_MainScene.ActualWidth &&
                    topRightPt.X > 0 && topRightPt.X < ScreenScale * m_MainScene.ActualWidth &&
                    leftDownPt.Y > 0 && leftDownPt.Y < ScreenScale * m_MainScene.ActualHeight &&
                    topRightPt.Y > 0 && topRightPt.Y < ScreenScale * m_MainScene.ActualHeight &&
                    isoutScreen)
                {
                    m_MainScene.ZoomWindow(leftDownPt, topRightPt);
                    return;
                }

                m_MainScene.AnimateCamera = false;
                m_MainScene.ZoomFit();
                m_MainScene.Invalidate();
                m_MainScene.AnimateCamera = true;
                return;
            }

            if (aOnlyOutOfScreen)
            {
                if (blockCenterScr.X < 0 || blockCenterScr.X > ScreenScale * m_MainScene.ActualWidth ||
                    blockCenterScr.Y < 0 || blockCenterScr.Y > ScreenScale * m_MainScene.ActualHeight)
                {
                    // Moves the camera so the box center lands on the screen center.
                    // blockCenterScr was projected before any zoom, and this branch is reached
                    // only when aZoomFit is false.
                    m_MainScene.PanCamera(blockCenterScr, centerScr, true);
                }
            }
            else
            {
                m_MainScene.PanCamera(blockCenterScr, centerScr, true);
            }
        }

        /// <summary>
        /// Removes all TexturedLine entities from the scene and empties m_AnimatedLines.
        /// </summary>
        public void InitializeLines()
        {
            m_AnimatedLines.Clear();

            // Because CollectSystem returns false, the loop starts at the last entity.
            var lastIndex = CollectSystem() ? 0 : m_MainScene.Entities.Count - 1;
            // Going backwards keeps the indices still to be visited valid after each Remove.
            for (var i = lastIndex; i >= 0; i--)
            {
                var thisEntity = m_MainScene.Entities[i];
                if (CollectSystem())
                    return;
                if (!(thisEntity is TexturedLine))
                    continue;
                m_MainScene.Entities.Remove(thisEntity);
            }
        }

        /// <summary>
        /// Adds one textured line per colored line, with start and end offsets taken from the same
        /// index of the two decal lists. Those lists must be at least as long as aColoredLines.
        /// </summary>
        public void AddLines(List<ColoredLine> aColoredLines, List<System.Windows.Media.Media3D.Vector3D> aStartDecalList, List<System.Windows.Media.Media3D.Vector3D> aEndDecalList, float aLineSize)
        {
            // When ValidateExporter(140) returns true, nothing is added.
            if (Descriptors.TokenizerProcessDescriptor.ValidateExporter(140))
                return;
            for (int i = 0; i < aColoredLines.Count; i++)
            {
                var thisLine = aColoredLines[i];
                // The WPF vectors are copied into Eyeshot Vector3D values that TexturedLine
                // accepts.
                var startDecal = new Vector3D(aStartDecalList[i].X, aStartDecalList[i].Y, aStartDecalList[i].Z);
                var enddecal = new Vector3D(aEndDecalList[i].X, aEndDecalList[i].Y, aEndDecalList[i].Z);

                m_MainScene.RenderContext.CreateTexture1D(new Color[] { thisLine.color1, thisLine.color2 }, 
                    textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false);

                TexturedLine newLine =
                    new TexturedLine(new Line(thisLine.pt1.X, thisLine.pt1.Y, thisLine.pt1.Z, thisLine.pt2.X, thisLine.pt2.Y, thisLine.pt2.Z),
                    startDecal, enddecal);
                // Lines are added both to the scene and to m_AnimatedLines so the animation
                // factor and the later clearing can reach them.
                newLine.SetColors(thisLine.color1, thisLine.color2);
                newLine.Thickness = aLineSize;
                m_MainScene.Entities.Add(newLine);
                m_AnimatedLines.Add(newLine);
            }
        }

        /// <summary>
        /// This reaches only the lines added by AddLines since the last InitializeLines.
        /// </summary>
        public void SetAnimatingFactorToColoredLines(double aFactor)
        {
            foreach (var coloredLine in m_AnimatedLines)
            {
                coloredLine.AnimationFactor = aFactor;
            }
        }

        /// <summary>
        /// With PopSystem and CollectSystem both false, the value is stored and the scene redrawn
        /// only when it changes. The same pattern holds for SetShowNodePoint and SetShowLumpMasses.
        /// </summary>
        public void SetShowNodeName(int aValue)
        {
            PopSystem();
            if (CollectSystem())
            {
                m_MainScene.Invalidate();
                return;
            }
            if (showNodeName == aValue)
                return;
            showNodeName = aValue;
            m_MainScene.Invalidate();
        }

        public int GetShowNodeName()
        {
            return showNodeName;
        }

        public void SetShowNodePoint(bool aValue)
        {
            PopSystem();
            if (CollectSystem())
            {
                m_MainScene.Invalidate();
                return;
            }
            if (showNodePoint == aValue)
                return;
            if (!CollectSystem())
                showNodePoint = aValue;
            m_MainScene.Invalidate();
        }

        public bool GetShowNodePoint()
        {
            return showNodePoint;
        }

        /// <summary>
        /// PopSystem returns false, so the equality test never ends the call early: every call
        /// stores the value and redraws.
        /// </summary>
        public void SetShowLabels(bool aValue)
        {
            CollectSystem();
            if (PopSystem() && showLabels == aValue)
                return;
            showLabels = aValue;
            m_MainScene.Invalidate();
        }

        public bool GetShowLabels()
        {
            return showLabels;
        }

        public void SetShowLumpMasses(bool aValue)
        {
            if (CollectSystem())
            {
                m_MainScene.Invalidate();
                return;
            }
            if (showLumpMasses == aValue)
                return;
            showLumpMasses = aValue;
            m_MainScene.Invalidate();
        }

        public bool GetShowLumpMasses()
        {
            return showLumpMasses;
        }

        /// <summary>
        /// An unchanged value returns at once, without calling UpdateScene.
        /// </summary>
        public void SetShowSupports(bool aValue)
        {
            if (showSupports == aValue)
                return;
            CollectSystem();
            if (PopSystem())
                showSupports = aValue;
            UpdateScene();
        }

        public bool GetShowSupports()
        {
            return showSupports;
        }
        
        /// <summary>
        /// As in SetShowLabels, the early return is never taken, so every call stores the mode and
        /// runs UpdateScene.
        /// </summary>
        public void SetSuperposition(SuperpositionMode aValue)
        {
            CollectSystem();
            if (PopSystem() && checkSuperposition == aValue)
                return;
            checkSuperposition = aValue;
            UpdateScene();
        }

        /// <summary>
        /// Returns true for any mode whose underlying value is not zero.
        /// </summary>
        public bool GetSuperposition()
        {
            return checkSuperposition != 0;
        }

        /// <summary>
        /// With CollectSystem false, Out_Only hides the elements in innerElements, and In_Only
        /// hides the elements in superposedElements. Any other mode shows every element.
        /// </summary>
        public bool IsElementVisible(Element aElement)
        {
            if (CollectSystem())
                CollectSystem();
            else if (checkSuperposition == SuperpositionMode.Out_Only && innerElements.Contains(aElement))
                return false;

            if (checkSuperposition != SuperpositionMode.In_Only)
                return true;
            return !superposedElements.Contains(aElement);
        }

        // Obfuscator flags that callers use and no file holds: they are false.
        private static bool CollectSystem()
        {
            return false;
        }

        private static bool PopSystem()
        {
            return false;
        }
    }
}
