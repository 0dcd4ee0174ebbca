/*
 * Draws one finite-element shell as Eyeshot entities in a Block, as a thick line for two nodes or
 * a mesh for three or four. Ordinary plots use one color-smooth mesh whose vertex colors come from
 * the nodes. Iso plots cut each triangle into flat-colored bands instead. BuildIsoRegions picks up
 * to seven thresholds across the min–max range, and SplitAtThreshold uses CutAtThreshold to cut
 * each region along the straight line where the interpolated result equals a threshold.
 * BuildEntity then merges all bands of the same color into one mesh.
 */
using Obdanix.Helper;
using Obdanix.Wrappers;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Region = devDept.Eyeshot.Entities.Region;
using ICurve = devDept.Eyeshot.Entities.ICurve;

namespace Obdanix.FEA
{
    /// <summary>
    /// One element of the model, defined by up to four node references and an optional group that
    /// controls visibility and line color.
    /// </summary>
    public class Shell
    {
        /// <summary>
        /// node3 and node4 are null for a two-node line, and node4 is null for a triangle. Node
        /// order sets triangle winding and the split of a quadrangle.
        /// </summary>
        public ShellNode node1 = null;
        public ShellNode node2 = null;
        public ShellNode node3 = null;
        public ShellNode node4 = null;

        /// <summary>
        /// When set and not visible, BuildEntity adds nothing; for a line element it also supplies
        /// the color.
        /// </summary>
        public ShellGroup group = null;

        /// <summary>A shell of two to four nodes (a line, a triangle or a quadrangle).</summary>
        public Shell(ShellNode aNode1, ShellNode aNode2, ShellNode aNode3, ShellNode aNode4)
        {
            node1 = aNode1;
            node2 = aNode2;
            node3 = aNode3;
            node4 = aNode4;
        }

        #region build entity

        /// <summary>
        /// A shell counts as a line only when the first two nodes are set and the last two are
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsLine()
        {
            if (node1 == null || node2 == null || node3 != null)
                return false;

            return node4 == null;
        }

        /// <summary>
        /// Linear search, so each call costs one comparison per point already in the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsNewPoint(List<Point3D> aPoint3DList, Point3D aPoint3D, double aTolerance)
        {
            // Returns false when a point lies within aTolerance of one already in the list.
            foreach (Point3D p in aPoint3DList)
                if (Geometry.Equal(p.X, p.Y, p.Z, aPoint3D.X, aPoint3D.Y, aPoint3D.Z, aTolerance))
                    return false;

            return true;
        }

        /// <summary>
        /// Compares every pair of points, so the cost grows with the square of the count. Lists of
        /// zero to two points always pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ArePointsDistinct(List<Point3D> aPoint3DList, double aTolerance)
        {
            // When StrategyVisitorWrapper.CreateModel(28) returns true, the points are reported as
            // not distinct without being compared.
            if (StrategyVisitorWrapper.CreateModel(28))
                return false;

            if (aPoint3DList.Count > 2)
                for (int i = 0; i < aPoint3DList.Count - 1; i++)
                    for (int j = i + 1; j < aPoint3DList.Count; j++)
                    {
                        Point3D first = aPoint3DList[i];
                        Point3D second = aPoint3DList[j];

                        if (Geometry.Equal(first.X, first.Y, first.Z, second.X, second.Y, second.Z, aTolerance))
                            return false;
                    }

            return true;
        }

        /// <summary>
        /// Accepts a region only if its first contour is a GCompositeCurve built with linear paths
        /// of more than two vertices. An empty contour list or a different curve type is rejected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValidContour(Region aRegion)
        {
            GCompositeCurve composite = null;

            if (aRegion.ContourList.Count > 0)
                composite = aRegion.ContourList[0] as GCompositeCurve;

            if (composite == null)
                return false;

            // With more than two curves, the first linear path of over two vertices decides the
            // result through ArePointsDistinct; if there is no such path, the contour passes.
            if (composite.CurveList.Count > 2)
            {
                foreach (IGCurve gCurve in composite.CurveList)
                {
                    GLinearPath linearPath = gCurve as GLinearPath;

                    if (linearPath == null)
                        continue;

                    if (linearPath.Vertices.Length <= 2)
                        continue;

                    return ArePointsDistinct(linearPath.Vertices.ToList(), 0.00001);
                }

                return true;
            }

            // With two or fewer curves, the contour passes only if some linear path has more than
            // two vertices.
            foreach (IGCurve gCurve in composite.CurveList)
            {
                GLinearPath linearPath = gCurve as GLinearPath;

                if (linearPath != null)
                    if (linearPath.Vertices.Length > 2)
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Returns one side of aSource, cut along the line where the result interpolated over the
        /// triangle's edges equals aThreshold, or null when no usable cut exists. aRising reports
        /// whether the result increases along the first crossed edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Region CutAtThreshold(Region aSource, double aThreshold, ShellNode aNode1, ShellNode aNode2, ShellNode aNode3, PlotMode aPlotMode, double aFactor, out bool aRising)
        {
            // default
            aRising = true;

            // Any exception thrown by the geometry calls below is caught and reported as null, the
            // same as "no cut".
            try
            {
                // build the limit line
                List<Point3D> vertexList = new List<Point3D>();
                Point3D one = aNode1.GetPosition(aPlotMode, aFactor);
                Point3D two = aNode2.GetPosition(aPlotMode, aFactor);
                Point3D three = aNode3.GetPosition(aPlotMode, aFactor);
                Point3D crossing;

                double factor = 0.0;

                // edge between node 1 and node 2
                if ((aNode1.currentResult <= aThreshold && aNode2.currentResult >= aThreshold) ||
                    (aNode1.currentResult >= aThreshold && aNode2.currentResult <= aThreshold))
                {
                    // Linear interpolation along the edge. For results 2 and 6 and a threshold of
                    // 3, factor is (3-2)/(6-2) = 0.25, so the crossing lies a quarter of the way
                    // from node 1 to node 2.
                    factor = (aThreshold - aNode1.currentResult) / (aNode2.currentResult - aNode1.currentResult);

                    // A negative factor is wrapped into 0..1 by adding 1, so the crossing point
                    // stays between the edge's ends.
                    if (factor < 0.0)
                        factor = 1.0 + factor;

                    crossing = new Point3D(one.X + (two.X - one.X) * factor,
                                         one.Y + (two.Y - one.Y) * factor,
                                         one.Z + (two.Z - one.Z) * factor);

                    vertexList.Add(crossing);

                    // Results 2 then 6 give true, so in SplitAtThreshold the cut piece takes the
                    // lower color and the remainder the upper one.
                    aRising = aNode1.currentResult < aNode2.currentResult;
                }

                // edge between node 2 and node 3
                if ((aNode2.currentResult <= aThreshold && aNode3.currentResult >= aThreshold) ||
                    (aNode2.currentResult >= aThreshold && aNode3.currentResult <= aThreshold))
                {
                    factor = (aThreshold - aNode2.currentResult) / (aNode3.currentResult - aNode2.currentResult);

                    if (factor < 0.0)
                        factor = 1.0 + factor;

                    crossing = new Point3D(two.X + (three.X - two.X) * factor,
                                         two.Y + (three.Y - two.Y) * factor,
                                         two.Z + (three.Z - two.Z) * factor);

                    // A threshold through a node makes two edges report the same crossing; the
                    // tolerance check drops the copy so that it can still yield two distinct
                    // points.
                    if (IsNewPoint(vertexList, crossing, 0.000001))
                    {
                        vertexList.Add(crossing);

                        // aRising is taken from this edge only when edge 1–2 contributed no
                        // crossing.
                        if (vertexList.Count == 1)
                            aRising = aNode2.currentResult < aNode3.currentResult;
                    }
                }

                // edge between node 3 and node 1
                if ((aNode1.currentResult <= aThreshold && aNode3.currentResult >= aThreshold) ||
                    (aNode1.currentResult >= aThreshold && aNode3.currentResult <= aThreshold))
                {
                    // Interpolates from node 3 toward node 1, so factor is measured from node 3.
                    factor = (aThreshold - aNode3.currentResult) / (aNode1.currentResult - aNode3.currentResult);

                    if (factor < 0.0)
                        factor = 1.0 + factor;

                    crossing = new Point3D(three.X + (one.X - three.X) * factor,
                                         three.Y + (one.Y - three.Y) * factor,
                                         three.Z + (one.Z - three.Z) * factor);

                    if (IsNewPoint(vertexList, crossing, 0.000001))
                        vertexList.Add(crossing);
                }

                // intersect with the limit line
                if (vertexList.Count != 2)
                    return null;

                // A straight cut needs exactly two crossings; otherwise null was already returned.
                Line limit = new Line(vertexList[0].X, vertexList[0].Y, vertexList[0].Z, vertexList[1].X, vertexList[1].Y, vertexList[1].Z);

                // A cut shorter than 0.0001 would trim nothing useful, so it yields null.
                if (!(limit.Length() > 0.0001))
                    return null;

                Region[] pieces = null;

                // Trim must succeed and give exactly one piece; several pieces mean the line did
                // not split the region cleanly.
                if (!Region.Trim(aSource, new List<ICurve> { limit }, ref pieces) || pieces == null)
                    return null;

                if (pieces.Length != 1)
                    return null;

                // valid
                Region result = pieces[0];
                // The piece takes the source's plane and color so that Difference and
                // ConvertToMesh work in the same plane.
                result.Plane = aSource.Plane;
                result.ColorMethod = colorMethodType.byEntity;
                result.Color = aSource.Color;

                double sourcePerimeter = aSource.GetPerimeter();
                double resultPerimeter = result.GetPerimeter();

                bool isValidResult = IsValidContour(result);

                // The piece is kept only if its perimeter differs from the source by more than
                // 0.0001, is positive and passes IsValidContour, so a trim that left the region
                // unchanged does not loop forever.
                if (!(Math.Abs(sourcePerimeter - resultPerimeter) > 0.0001 && resultPerimeter > 0.0 && isValidResult))
                    return null;

                return result;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Removes open parts from a single-contour region only when its composite mixes closed
        /// linear paths with open paths or bare lines. The call does nothing unless
        /// StrategyVisitorWrapper.CreateModel(32) returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveOpenCurves(Region aRegion)
        {
            if (!StrategyVisitorWrapper.CreateModel(32))
                return;

            if (aRegion.ContourList.Count != 1)
                return;

            GCompositeCurve composite = aRegion.ContourList[0] as GCompositeCurve;

            if (composite == null)
                return;

            bool isClosed = false, isOpen = false;

            foreach (IGCurve gCurve in composite.CurveList)
            {
                GLinearPath linearPath = gCurve as GLinearPath;

                if (linearPath != null)
                {
                    if (linearPath.IsClosed)
                        isClosed = true;
                    else
                        isOpen = true;
                }
                else if (gCurve is GLine)
                    isOpen = true;
            }

            // A contour that is all closed or all open is left as it is.
            if (!(isClosed && isOpen))
                return;

            // keep only the closed curves
            List<IGCurve> list = new List<IGCurve>();

            // Open items are collected first and removed in a second loop, because CurveList
            // cannot change while it is being enumerated.
            foreach (IGCurve gCurve in composite.CurveList)
            {
                GLinearPath linearPath = gCurve as GLinearPath;

                if (linearPath != null)
                {
                    if (!linearPath.IsClosed)
                        list.Add(gCurve);

                    continue;
                }

                if (gCurve is GLine)
                    list.Add(gCurve);
            }

            foreach (IGCurve gCurve in list)
                composite.CurveList.Remove(gCurve);
        }

        /// <summary>
        /// Replaces regions in aRegionList, in place, with pairs split at one threshold and colored
        /// by side, until no region can be cut further. When StrategyVisitorWrapper.CreateModel(36)
        /// returns true, the list is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitAtThreshold(List<Region> aRegionList, double aThreshold, Color aLowerColor, Color aUpperColor, ShellNode aNode1, ShellNode aNode2, ShellNode aNode3, PlotMode aPlotMode, double aFactor)
        {
            if (StrategyVisitorWrapper.CreateModel(36)) { return; }

            bool stay = true;

            // Each pass splits at most one region, then starts over, because the list was changed
            // inside foreach; a pass with no split ends the loop.
            while (stay)
            {
                stay = false;

                foreach (Region region in aRegionList)
                {
                    bool rising;
                    // All three nodes are passed each time, so every region is cut by the same
                    // threshold line of the whole triangle.
                    Region cut = CutAtThreshold(region, aThreshold, aNode1, aNode2, aNode3, aPlotMode, aFactor, out rising);

                    if (cut != null)
                    {
                        // The cut's open curves are removed before Difference so that only its
                        // closed outline is subtracted.
                        RemoveOpenCurves(cut);

                        Region[] difference = Region.Difference(region, cut);

                        if (difference != null)
                        {
                            if (difference.Length > 0)
                            {
                                cut.Color = rising ? aLowerColor : aUpperColor;
                                // Only the last Difference piece is kept as the remainder; any
                                // other pieces are dropped.
                                Region remainder = difference[difference.Length - 1];

                                double cutPerimeter = cut.GetPerimeter();
                                double remainderPerimeter = remainder.GetPerimeter();

                                bool isValidRemainder = IsValidContour(remainder);

                                // When the remainder's perimeter matches the cut's, or the
                                // remainder has no valid contour, the split is abandoned and the
                                // pass ends. This stops the same region from being split again
                                // forever.
                                if (!(Math.Abs(cutPerimeter - remainderPerimeter) > 0.0001 && remainderPerimeter > 0.0 && isValidRemainder))
                                    break;

                                RemoveOpenCurves(remainder);
                                remainder.Plane = region.Plane;
                                remainder.ColorMethod = colorMethodType.byEntity;
                                remainder.Color = rising ? aUpperColor : aLowerColor;

                                // The list changes during enumeration here, so the break right
                                // after it is needed to leave the foreach before the enumerator
                                // moves on.
                                aRegionList.Remove(region);
                                aRegionList.Add(cut);
                                aRegionList.Add(remainder);

                                stay = true;

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the colored pieces of triangle 1-2-3 for an iso plot. When aMin and aMax are
        /// both zero, the whole triangle is returned with no color assigned here; when aMax is not
        /// above aMin otherwise, the list comes back empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Region> BuildIsoRegions(double aMin, double aMax, ShellNode aNode1, ShellNode aNode2, ShellNode aNode3, PlotMode aPlotMode, double aFactor)
        {
            // operate the main visual mesh
            List<Region> regionList = new List<Region>();
            Point3D one = aNode1.GetPosition(aPlotMode, aFactor);
            Point3D two = aNode2.GetPosition(aPlotMode, aFactor);
            Point3D three = aNode3.GetPosition(aPlotMode, aFactor);

            // fill the visual mesh
            Region triangle = Region.CreatePolygon(new Point3D[] { one, two, three });
            triangle.ColorMethod = colorMethodType.byEntity;

            // The mean of the three node results picks the flat color used when no threshold
            // crosses the triangle.
            double meanResult = (aNode1.currentResult + aNode2.currentResult + aNode3.currentResult) / 3d;

            if (aMin == 0.0 && aMax == 0.0)
                regionList.Add(triangle);
            else if (aMax > aMin)
            {
                List<double> thresholdList = new List<double>();
                List<Color> lowerColorList = new List<Color>();
                List<Color> upperColorList = new List<Color>();

                // Seven inner thresholds split the range into eight bands. With aMin 0 and aMax 8
                // they are 1 through 7, and band i has color GetMapColor(i).
                for (int i = 1; i < 8; i++)
                {
                    double factor = 1d / 8d;
                    double currentThreshold = aMin + i * factor * (aMax - aMin);
                    double oldThreshold = aMin + (i - 1) * factor * (aMax - aMin);

                    // A threshold that is strictly below one node's result and strictly above
                    // another's crosses the triangle. It is queued with the colors of the bands
                    // below and above it.
                    if (aNode1.currentResult < currentThreshold || aNode2.currentResult < currentThreshold || aNode3.currentResult < currentThreshold)
                        if (aNode1.currentResult > currentThreshold || aNode2.currentResult > currentThreshold || aNode3.currentResult > currentThreshold)
                        {
                            thresholdList.Add(currentThreshold);
                            lowerColorList.Add(WPFUtils.GetMapColor(i - 1));
                            upperColorList.Add(WPFUtils.GetMapColor(i));

                            continue;
                        }

                    // For thresholds that do not cross, a mean above the threshold sets color i,
                    // and a mean in [oldThreshold, currentThreshold) sets color i-1; later
                    // thresholds overwrite earlier ones.
                    if (meanResult > currentThreshold)
                        triangle.Color = WPFUtils.GetMapColor(i);
                    else if (meanResult < currentThreshold && meanResult >= oldThreshold)
                        triangle.Color = WPFUtils.GetMapColor(i - 1);
                }

                // Thresholds are applied in rising order, and each split works on all pieces made
                // by the earlier ones.
                List<Region> pieceList = new List<Region>();
                pieceList.Add(triangle);

                if (thresholdList.Count > 0)
                {
                    for (int i = 0; i < thresholdList.Count; i++)
                        SplitAtThreshold(pieceList, thresholdList[i], lowerColorList[i], upperColorList[i], aNode1, aNode2, aNode3, aPlotMode, aFactor);

                    foreach (Region region in pieceList)
                        regionList.Add(region);
                }
                else
                    regionList.Add(triangle);
            }

            // valid
            return regionList;
        }

        /// <summary>
        /// Adds this shell's entities to aBlock. A line becomes one Line, a non-iso plot becomes
        /// one smooth mesh, and an iso plot with aMax above zero becomes one mesh per band color.
        /// StrategyVisitorWrapper.CreateModel(40) returning true, or a hidden group, makes it add
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildEntity(double aMin, double aMax, Block aBlock, PlotMode aPlotMode, double aFactor)
        {
            Mesh visualMesh;
            Line visualLine;

            if (StrategyVisitorWrapper.CreateModel(40))
                return;

            if (group != null && !group.visible)
                return;

            // define line
            if (IsLine())
            {
                // With no group, the line keeps its default color. With a group, the group's RGB
                // is used with alpha forced to 255.
                visualLine = new Line(node1.GetPosition(aPlotMode, aFactor), node2.GetPosition(aPlotMode, aFactor));

                visualLine.ColorMethod = colorMethodType.byEntity;
                visualLine.LineWeight = 3f;
                visualLine.LineWeightMethod = colorMethodType.byEntity;

                if (group != null)
                    visualLine.Color = Color.FromArgb(255, group.color.R, group.color.G, group.color.B);

                aBlock.Entities.Add(visualLine);

                return;
            }

            bool isoPlot = aPlotMode == PlotMode.IsoDisplacement ||
                           aPlotMode == PlotMode.IsoStress ||
                           aPlotMode == PlotMode.IsoStrain ||
                           aPlotMode == PlotMode.IsoCompression;

            // The smooth path also covers iso modes when aMax is zero or negative, so
            // BuildIsoRegions is never called with a non-positive maximum.
            if (!isoPlot || !(aMax > 0.0))
            {
                // operate the main visual mesh
                visualMesh = new Mesh(Mesh.natureType.ColorSmooth);

                List<PointRGB> pointRGBList = new List<PointRGB>();
                List<SmoothTriangle> triangleList = new List<SmoothTriangle>();

                pointRGBList.Add(node1.GetPositionAndColor(aPlotMode, aFactor, group));
                pointRGBList.Add(node2.GetPositionAndColor(aPlotMode, aFactor, group));
                pointRGBList.Add(node3.GetPositionAndColor(aPlotMode, aFactor, group));

                if (node4 != null)
                    pointRGBList.Add(node4.GetPositionAndColor(aPlotMode, aFactor, group));

                // A quadrangle is drawn as triangles 0-1-2 and 0-2-3, split along its diagonal
                // from node 1 to node 3. BuildIsoRegions below uses the same split.
                triangleList.Add(new SmoothTriangle(0, 1, 2));

                if (node4 != null)
                    triangleList.Add(new SmoothTriangle(0, 2, 3));

                visualMesh.Vertices = pointRGBList.ToArray();
                visualMesh.Triangles = triangleList.ToArray();
                visualMesh.ColorMethod = colorMethodType.byEntity;

                // valid
                aBlock.Entities.Add(visualMesh);

                return;
            }

            // initialize
            List<Region> regionList = BuildIsoRegions(aMin, aMax, node1, node2, node3, aPlotMode, aFactor);

            // The second triangle of a quadrangle gets its own bands, and they join the same list
            // so that colors can merge across the diagonal.
            if (node4 != null)
                foreach (Region region in BuildIsoRegions(aMin, aMax, node1, node3, node4, aPlotMode, aFactor))
                    regionList.Add(region);

            // one visual mesh for each color
            while (regionList.Count > 0)
            {
                // Each pass takes the first remaining region, merges every other region of the
                // same color into its mesh, and removes all of them, so each color yields one
                // entity.
                List<Region> doneList = new List<Region>();
                Region region0 = regionList[0];
                doneList.Add(region0);

                visualMesh = region0.ConvertToMesh(0.0, Mesh.natureType.Smooth);
                visualMesh.ColorMethod = colorMethodType.byEntity;
                visualMesh.Color = region0.Color;

                foreach (Region subRegion in regionList)
                {
                    // Identity test, so region0 is not merged into its own mesh.
                    if ((object)subRegion == (object)region0)
                        continue;

                    // Color.Equals compares the full color value, so regions that match in RGB but
                    // differ in alpha are not merged together.
                    if (!subRegion.Color.Equals(region0.Color))
                        continue;

                    Mesh visualMesh0 = subRegion.ConvertToMesh(0.0, Mesh.natureType.Smooth);
                    visualMesh0.ColorMethod = colorMethodType.byEntity;
                    visualMesh0.Color = subRegion.Color;

                    visualMesh.MergeWith(visualMesh0, true, true);
                    doneList.Add(subRegion);
                }

                // valid
                aBlock.Entities.Add(visualMesh);

                // Removal waits until enumeration is finished, since regionList cannot change
                // inside the foreach above.
                foreach (Region region in doneList)
                    regionList.Remove(region);
            }
        }

        #endregion

        #region method 

        /// <summary>
        /// Always returns true and reads no state.
        /// </summary>
        internal static bool RemoveGetter()
        {
            return true;
        }

        /// <summary>
        /// Always returns false and reads no state.
        /// </summary>
        internal static bool PostGetter()
        {
            return false;
        }

        #endregion
    }
}
