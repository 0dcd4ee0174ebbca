/*
 * Computes geometric inputs for the anchor checks of an anchor plate. For a group of anchors it
 * finds the force resultant and its eccentricity about the group centre, the nearest edge
 * distances, the width an edge side can draw on, the rectangle each grid anchor claims, and the
 * smallest ratio between the areas claimed under two load sets. All methods read the shared plate
 * geometry in _anchorPlate and the edge and bound fields of the class. MinAreaRatio walks anchors
 * row by row with n1 per row, and GapShare splits the gap between two neighbours by their loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    public partial class EN1992_4 : AnchorCode
    {
        /// <summary>
        /// Sums the forces of the listed anchors, takes their moment about the origin and moves it
        /// to the group centroid to get the lever arm of the resultant. Example: anchors at (0,0)
        /// and (100,0), each with forceY 1, give sumY 2, moment 100, centre (50,0), shifted moment
        /// 100 - 2 * 50 = 0 and eccentricity 0. The list must be non-empty because count divides
        /// the centre.
        /// </summary>
        void GetShearGroupData(List<int> anchors, double value, double[] forcesX, double[] forcesY, out int count, out double minEdge, out double result, out double eccentricity, out double resultant)
        {
            count = 0;
            eccentricity = 0.0;
            minEdge = double.PositiveInfinity;
            double centerX = 0.0;
            double centerY = 0.0;
            double sumX = 0.0;
            double sumY = 0.0;
            double moment = 0.0;
            foreach (int index in anchors)
            {
                count += 1;
                double x = _anchorPlate.Positions[index].X;
                double y = _anchorPlate.Positions[index].Y;
                sumX += forcesX[index];
                sumY += forcesY[index];
                moment += -forcesX[index] * y + forcesY[index] * x;
                centerX += x;
                centerY += y;
                // Distance from this anchor to the nearest of the four edges; the smallest value
                // over the group is kept.
                minEdge = Math.Min(minEdge, Math.Min(Math.Min(x - _edgeLeft, _edgeRight - x), Math.Min(y - _edgeBottom, _edgeTop - y)));
            }
            centerX /= count;
            centerY /= count;
            resultant = Math.Sqrt(sumX * sumX + sumY * sumY);
            eccentricity = 0.0;
            if (resultant != 0.0)
            {
                // Moving the moment from the origin to the centroid subtracts the cross product of
                // the centroid with the summed force.
                moment += sumX * centerY - sumY * centerX;
                eccentricity = Math.Abs(moment / resultant);
            }
            result = UnionArea(anchors, value);
        }

        /// <summary>
        /// Evaluates one edge side. Sides 0 and 1 work along X and sides 2 and 3 along Y, and sides
        /// 0 and 2 take loads with a negative sign. count is only added to, yet it divides the mean
        /// and locates the last anchor, so it must come in as 0. The anchors must be ordered along
        /// the axis, because the first and last of them give the span.
        /// </summary>
        void GetEdgeSideData(List<int> anchors, int side, double hef, double limit, double loadY, double loadX, double[] forcesX, double[] forcesY, double[] loadsY, double[] loadsX,
            ref int count, ref double minEdge, ref double width, ref double eccentricity, ref double total, ref double sum)
        {
            total = 0.0;
            sum = 0.0;
            double mean = 0.0;
            double center = 0.0;
            int sign = (side == 0 || side == 2) ? -1 : 1;
            double share = (side <= 1) ? loadX : loadY;
            // Once hef reaches the limit the extra load is shared over all anchors passed in; below
            // it, it is shared over the anchors of one row or column.
            if (hef >= limit)
            {
                share /= anchors.Count;
            }
            else if (side <= 1)
            {
                share /= _anchorPlate.n1;
                // Example: side 0 with loadX -10 and n1 2 gives share -5 and sign -1, so share *
                // sign is 5 and the share is kept; with loadX +10 it points away from the side and
                // is dropped when there is more than one row.
                if (share * sign < 0.0 && _anchorPlate.n2 > 1) share = 0.0;
            }
            else
            {
                share /= _anchorPlate.n2;
                if (share * sign < 0.0 && _anchorPlate.n1 > 1) share = 0.0;
            }
            foreach (int index in anchors)
            {
                count += 1;
                double position;
                double load;
                if (side <= 1)
                {
                    position = _anchorPlate.Positions[index].X;
                    sum += forcesX[index];
                    load = loadsX[index] + share;
                }
                else
                {
                    position = _anchorPlate.Positions[index].Y;
                    sum += forcesY[index];
                    load = loadsY[index] + share;
                }
                // After flipping by sign, loads pointing away from this side are clipped to zero,
                // so only loads toward the side weight the centre.
                load *= sign;
                if (load < 0)
                {
                    load = 0;
                }
                mean += position;
                center += position * load;
                total += load;
            }
            mean /= count;
            if (total != 0.0)
            {
                center /= total;
            }
            eccentricity = Math.Abs(center - mean);
            int first = anchors[0];
            int last = anchors[count - 1];
            double start;
            double end;
            double edgeStart;
            double edgeEnd;
            double distanceStart;
            double distanceEnd;
            if (side <= 1)
            {
                start = _anchorPlate.Positions[first].X;
                end = _anchorPlate.Positions[last].X;
                edgeStart = start - _boundLeft;
                edgeEnd = _boundRight - end;
                distanceStart = start - _edgeLeft;
                distanceEnd = _edgeRight - end;
            }
            else
            {
                start = _anchorPlate.Positions[first].Y;
                end = _anchorPlate.Positions[last].Y;
                edgeStart = start - _boundBottom;
                edgeEnd = _boundTop - end;
                distanceStart = start - _edgeBottom;
                distanceEnd = _edgeTop - end;
            }
            // Span from the first to the last anchor plus, at each end, the room up to the bound
            // capped at 1.5 * hef; for example span 200, room 50 and 400 and hef 100 give 200 + 50
            // + 150 = 400.
            width = end - start + Math.Min(edgeStart, 1.5 * hef) + Math.Min(edgeEnd, 1.5 * hef);
            minEdge = Math.Min(distanceStart, distanceEnd);
        }

        /// <summary>
        /// Gives the rectangle a grid anchor claims: inner sides reach half the spacing and outer
        /// sides reach the fastener's distance to the edge, each capped at characteristicDistance.
        /// minEdge is set only on outer rows or columns and stays infinite for interior anchors.
        /// With a single row or column both checks hit, so both sides use edge distances. Example:
        /// spacingX 200, characteristicDistance 150, column 0 and _fastenerDistanceLeft 80 give
        /// left 80 and right 100.
        /// </summary>
        void GridAnchorArea(double characteristicDistance, int row, int column, out double area, out double minEdge)
        {
            double left = Math.Min(_spacingX / 2, characteristicDistance);
            double right = left;
            double bottom = Math.Min(_spacingY / 2, characteristicDistance);
            double top = bottom;
            minEdge = double.PositiveInfinity;
            if (row == 0)
            {
                bottom = Math.Min(_fastenerDistanceBottom, characteristicDistance);
                minEdge = Math.Min(minEdge, _edgeDistanceBottom);
            }
            if (row == _anchorPlate.n2 - 1)
            {
                top = Math.Min(_fastenerDistanceTop, characteristicDistance);
                minEdge = Math.Min(minEdge, _edgeDistanceTop);
            }
            if (column == 0)
            {
                left = Math.Min(_fastenerDistanceLeft, characteristicDistance);
                minEdge = Math.Min(minEdge, _edgeDistanceLeft);
            }
            if (column == _anchorPlate.n1 - 1)
            {
                right = Math.Min(_fastenerDistanceRight, characteristicDistance);
                minEdge = Math.Min(minEdge, _edgeDistanceRight);
            }
            area = (left + right) * (bottom + top);
        }

        /// <summary>
        /// For each anchor loaded above ConstantFactor, builds the rectangle it claims under loads
        /// and under otherLoads and returns the smallest ratio of the second area to the first.
        /// Outer sides run to the plate outline, capped at 1.5 * hef, and are the same for both
        /// sets, so only the inner sides split by GapShare change the ratio. If no anchor is loaded
        /// the result stays double.MaxValue.
        /// </summary>
        double MinAreaRatio(double[] loads, double[] otherLoads)
        {
            double hef = _anchorPlate.Fastener.Hef;
            double[] filteredLoads = new double[loads.Length];
            double[] filteredOtherLoads = new double[otherLoads.Length];
            for (int t = 0; t < loads.Length; t++)
            {
                // Loads at or below ConstantFactor count as zero; an anchor loaded only in loads
                // gets that floor value in otherLoads so the ratio in GapShare never divides by
                // zero.
                filteredLoads[t] = (loads[t] <= ConstantFactor) ? 0.0 : loads[t];
                filteredOtherLoads[t] = (otherLoads[t] <= ConstantFactor) ? 0.0 : otherLoads[t];
                if (filteredOtherLoads[t] == 0.0 && filteredLoads[t] > 0.0)
                {
                    filteredOtherLoads[t] = ConstantFactor;
                }
            }
            double ratio = double.MaxValue;
            int index = -1;
            for (int row = 0; row < _anchorPlate.n2; row++)
            {
                for (int column = 0; column < _anchorPlate.n1; column++)
                {
                    // index follows row * n1 + column, so index - 1 and index + 1 are column
                    // neighbours and index minus or plus n1 are row neighbours.
                    index++;
                    if (filteredLoads[index] == 0.0)
                    {
                        continue;
                    }
                    double spacing;
                    double left;
                    double right;
                    double bottom;
                    double top;
                    double otherLeft;
                    double otherRight;
                    double otherBottom;
                    double otherTop;
                    if (column == 0)
                    {
                        // Positions are measured so that the left outline lies at -(bp / 2 + p1l);
                        // adding X gives the anchor's distance to it.
                        double edge = _anchorPlate.bp / 2 + _anchorPlate.p1l;
                        left = Math.Min(edge + _anchorPlate.Positions[index].X, 1.5 * hef);
                        otherLeft = left;
                    }
                    else
                    {
                        spacing = _anchorPlate.Positions[index].X - _anchorPlate.Positions[index - 1].X;
                        left = GapShare(filteredLoads[index], filteredLoads[index - 1], spacing, hef);
                        otherLeft = GapShare(filteredOtherLoads[index], filteredOtherLoads[index - 1], spacing, hef);
                    }
                    if (column == _anchorPlate.n1 - 1)
                    {
                        double edge = _anchorPlate.bp / 2 + _anchorPlate.p1r;
                        right = Math.Min(edge - _anchorPlate.Positions[index].X, 1.5 * hef);
                        otherRight = right;
                    }
                    else
                    {
                        spacing = _anchorPlate.Positions[index + 1].X - _anchorPlate.Positions[index].X;
                        right = GapShare(filteredLoads[index], filteredLoads[index + 1], spacing, hef);
                        otherRight = GapShare(filteredOtherLoads[index], filteredOtherLoads[index + 1], spacing, hef);
                    }
                    if (row == 0)
                    {
                        double edge = _anchorPlate.hp / 2 + _anchorPlate.p2b;
                        bottom = Math.Min(edge + _anchorPlate.Positions[index].Y, 1.5 * hef);
                        otherBottom = bottom;
                    }
                    else
                    {
                        spacing = _anchorPlate.Positions[index].Y - _anchorPlate.Positions[index - _anchorPlate.n1].Y;
                        bottom = GapShare(filteredLoads[index], filteredLoads[index - _anchorPlate.n1], spacing, hef);
                        otherBottom = GapShare(filteredOtherLoads[index], filteredOtherLoads[index - _anchorPlate.n1], spacing, hef);
                    }
                    if (row == _anchorPlate.n2 - 1)
                    {
                        double edge = _anchorPlate.hp / 2 + _anchorPlate.p2t;
                        top = Math.Min(edge - _anchorPlate.Positions[index].Y, 1.5 * hef);
                        otherTop = top;
                    }
                    else
                    {
                        spacing = _anchorPlate.Positions[index + _anchorPlate.n1].Y - _anchorPlate.Positions[index].Y;
                        top = GapShare(filteredLoads[index], filteredLoads[index + _anchorPlate.n1], spacing, hef);
                        otherTop = GapShare(filteredOtherLoads[index], filteredOtherLoads[index + _anchorPlate.n1], spacing, hef);
                    }
                    double area = (left + right) * (bottom + top);
                    ratio = Math.Min((otherLeft + otherRight) * (otherBottom + otherTop) / area, ratio);
                }
            }
            return ratio;
        }

        /// <summary>
        /// Returns the part of the gap between two anchors that belongs to the first. At 3 * hef or
        /// more each anchor gets 1.5 * hef; below that the more loaded anchor gets more than half,
        /// and the two shares of a pair add up to spacing. Example: hef 100, spacing 200, loads 16
        /// and 1 give (1/16)^0.75 = 1/8, so this anchor gets 100 + 0.875 * 50 = 143.75 and the
        /// neighbour gets 56.25.
        /// </summary>
        double GapShare(double load, double neighbourLoad, double spacing, double hef)
        {
            if (spacing >= 3 * hef)
            {
                return 1.5 * hef;
            }
            if (load == neighbourLoad)
            {
                return spacing / 2;
            }
            if (load > neighbourLoad)
            {
                return 0.5 * spacing + (1 - Math.Pow(neighbourLoad / load, 0.75)) * (1.5 * hef - 0.5 * spacing);
            }
            return 0.5 * spacing - (1 - Math.Pow(load / neighbourLoad, 0.75)) * (1.5 * hef - 0.5 * spacing);
        }
    }
}
