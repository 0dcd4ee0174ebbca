/*
 * Finds which pipes and bends are hidden inside a larger element of the same kind, so that the
 * outer and inner sets can be told apart. The public entry point sorts the elements by diameter
 * and tests each larger/smaller pair of the same type. A pair must pass two checks in turn: first
 * a closeness test, then a masking test. Pipes are compared as straight centreline segments
 * through DistanceBetweenSegments. Bends are compared by sampling points along their arcs. The
 * class keeps no state, so every call is independent.
 */
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Draw
{
    public static class SuperpositionHelper
    {
        /// <summary>
        /// Returns the larger elements that mask something, and fills innerElements with the
        /// smaller elements they mask. An element can appear in both lists. For example, with
        /// diameters 3, 2 and 1 stacked on one axis, the 2 is inner to the 3 and outer to the 1.
        /// </summary>
        public static List<Element> DetectMasquingElements(List<Element> elements, out List<Element> innerElements)
        {
            List<Element> outterElements = new List<Element>();
            innerElements = new List<Element>();
            // Si todos los elementos tienen el mismo diámetro, no habrá outliers
            if (elements.Select(e => e.Diameter).Distinct().ToList().Count <= 1)
            {
                // An empty list or a list with one diameter (Distinct count 0 or 1) returns two
                // empty lists.
                return outterElements; 
            }

            // Sorting in descending order means that every later index j has a diameter no greater
            // than index i. Each unordered pair is therefore visited once, with the larger element
            // as mainElement.
            List<Element> orderedElements = elements.OrderByDescending(e => e.Diameter).ToList();
            for (int i = 0; i < orderedElements.Count; i++)
            {
                Element mainElement = orderedElements[i];

                for (int j = i + 1; j < orderedElements.Count; j++)
                {
                    Element secondaryElement = orderedElements[j];

                    // Equal diameters can sit next to each other after sorting. Skipping them
                    // means only a strictly smaller element can be classed as inner.
                    if(secondaryElement.Diameter >= mainElement.Diameter)
                        continue;

                    // Only the same runtime type is compared, since AreClose and IsMasked return
                    // false for mixed Pipe/Bend pairs.
                    if (mainElement.GetType() == secondaryElement.GetType())
                        if (AreClose(mainElement, secondaryElement))
                        {
                            if (IsMasked(mainElement, secondaryElement))
                            {
                                // The Contains checks keep each element from being added twice
                                // when it takes part in several pairs.
                                if (!outterElements.Contains(mainElement))
                                    outterElements.Add(mainElement);

                                if (!innerElements.Contains(secondaryElement))
                                    innerElements.Add(secondaryElement);
                            }
                        }
                }
            }
            return outterElements;
        }

        private static bool AreCoaxial(Element e, Element s)
        {
            if (e is Pipe ep && s is Pipe sp)
            {
                Vector3D vectorP1 = ep.Node2.Coor - ep.Node1.Coor;
                Vector3D vectorP2 = sp.Node2.Coor - sp.Node1.Coor;

                vectorP1.Normalize();
                vectorP2.Normalize();

                bool areParallel = Vector3D.DotProduct(vectorP1, vectorP2) > 0.95f;

                double distance = DistanceBetweenSegments(ep.Node1.Coor, ep.Node2.Coor, sp.Node1.Coor, sp.Node2.Coor, out double _, out double _);

                return areParallel && distance < ep.Diameter / 2;
            }

            if (e is Bend b1 && s is Bend b2)
            {
                Vector3D normal1 = Vector3D.CrossProduct(b1.Node1.Coor - b1.Node3.Coor, b1.Node2.Coor - b1.Node3.Coor);
                Vector3D normal2 = Vector3D.CrossProduct(b2.Node1.Coor - b2.Node3.Coor, b2.Node2.Coor - b2.Node3.Coor);

                normal1.Normalize();
                normal2.Normalize();

                bool areParallel = Vector3D.DotProduct(normal1, normal2) > 0.95f;

                double radius1 = (b1.Node1.Coor - b1.Node3.Coor).Length;
                double radius2 = (b2.Node1.Coor - b2.Node3.Coor).Length;

                bool withinRadius = Math.Abs(radius1 - radius2) < b1.Diameter / 2;

                Vector3D centerDist = b1.Node3.Coor - b2.Node3.Coor;
                bool centersClose = (centerDist).Length < b1.Diameter / 2;

                return areParallel && withinRadius && centersClose;
            }

            return false;
        }

        /// <summary>
        /// The threshold is half of the larger element's diameter, so the smaller centreline must
        /// come within the larger element's radius.
        /// </summary>
        private static bool AreClose(Element e, Element s)
        {
            if (e is Pipe ep && s is Pipe sp)
                return DistanceBetweenSegments(ep.Node1.Coor, ep.Node2.Coor, sp.Node1.Coor, sp.Node2.Coor, out double _, out double _) < ep.Diameter / 2;

            if (e is Bend eb && s is Bend sb)
                return MinDistanceBetweenBends(eb, sb) < eb.Diameter / 2;

            return false;
        }

        private static bool IsMasked(Element e, Element s)
        {
            if (e is Pipe ep && s is Pipe sp)
                return PipesOverlap(ep, sp);

            if (e is Bend eb1 && s is Bend sb1)
                return IsBendInsideBend(eb1, sb1);

            return false;
        }

        /// <summary>
        /// Pipes count as overlapping when their centrelines come within the sum of their radii. An
        /// exception is made when the pipes only meet end to end.
        /// </summary>
        private static bool PipesOverlap(Pipe e, Pipe s)
        {
            double distance = DistanceBetweenSegments(e.Node1.Coor, e.Node2.Coor, s.Node1.Coor, s.Node2.Coor, out double t, out double u);

            double minRelationDistance = (e.Diameter + s.Diameter) / 2;
            double epsilon = 0.001;

            if (distance > minRelationDistance - epsilon)
                return false;

            // t and u near 0 or 1 mean that the closest points lie at segment endpoints on both
            // pipes, which is the signature of pipes that touch or continue each other.
            bool tAtEnd = t <= epsilon || t >= 1 - epsilon;
            bool uAtEnd = u <= epsilon || u >= 1 - epsilon;

            if (tAtEnd && uAtEnd)
            {
                // Seleccionar el nodo más cercano en la línea mayor
                Vector3D direction = e.Node2.Coor - e.Node1.Coor;
                double dLenght = direction.Length;
                direction.Normalize();
                // Both of s's nodes are projected onto e's axis, measured from e.Node1. For
                // example, with e running from (0,0,0) to (10,0,0) and s from (10,0,0) to
                // (15,0,0), the projections are 10 and 15. Since min 10 >= 10 - 0.001, s lies
                // beyond e's end and the result is false.
                double sNode1Proj = Vector3D.DotProduct(s.Node1.Coor - e.Node1.Coor, direction);
                double sNode2Proj = Vector3D.DotProduct(s.Node2.Coor - e.Node1.Coor, direction);

                double minProj = Math.Min(sNode1Proj, sNode2Proj);

                // Both projections at or behind e.Node1 mean s extends away from e's start rather
                // than along it.
                if (Math.Max(sNode1Proj, sNode2Proj) <= epsilon)
                    return false;

                if (minProj >= dLenght - epsilon)
                    return false;
            }

            return true;
        }

        private static bool BoundingBoxesOverlap(Pipe e, Pipe s)
        {
            double distance = (e.Diameter + s.Diameter) / 2;

            // Test Overlap X
            bool xAxis = Math.Max(e.Node1.Coor.X, e.Node2.Coor.X) + distance >= Math.Min(s.Node1.Coor.X, s.Node2.Coor.X) &&
                         Math.Min(e.Node1.Coor.X, e.Node2.Coor.X) - distance <= Math.Max(s.Node1.Coor.X, s.Node2.Coor.X);

            // Test Overlap Y
            bool yPos = (Math.Max(e.Node1.Coor.Y, e.Node2.Coor.Y) + distance >= Math.Min(s.Node1.Coor.Y, s.Node2.Coor.Y) &&
                         Math.Min(e.Node1.Coor.Y, e.Node2.Coor.Y) - distance <= Math.Max(s.Node1.Coor.Y, s.Node2.Coor.Y));

            // Test Overlap Z
            bool zPos = (Math.Max(e.Node1.Coor.Z, e.Node2.Coor.Z) + distance >= Math.Min(s.Node1.Coor.Z, s.Node2.Coor.Z) &&
                         Math.Min(e.Node1.Coor.Z, e.Node2.Coor.Z) - distance <= Math.Max(s.Node1.Coor.Z, s.Node2.Coor.Z));

            return  xAxis && yPos && zPos;
        }

        /// <summary>
        /// Samples s at 11 points and requires each of them to lie within e's radius of one of e's
        /// 21 sampled points. One outlying point makes the result false.
        /// </summary>
        private static bool IsBendInsideBend(Bend e, Bend s, int count = 10)
        {
            List<Point3D> points1 = GetArcPoints(s, count);

            foreach (var p1 in points1)
            {
                if(MinDistanceToBend(p1,e) > e.Diameter/2)
                    return false;               
            }

            return true;
        }

        /// <summary>
        /// Returns the shortest distance between segments p1-p2 and q1-q2. It also returns the
        /// closest-point parameters: s along p1→p2 and t along q1→q2, each in [0,1].
        /// </summary>
        public static double DistanceBetweenSegments(Point3D p1, Point3D p2, Point3D q1, Point3D q2, out double s, out double t)
        {
            const double smallNumber = 1e-8;

            Vector3D d1 = p2 - p1;
            Vector3D d2 = q2 - q1;
            Vector3D r = p1 - q1;

            double a = Vector3D.DotProduct(d1, d1); // Square of length of segment 1
            double b = Vector3D.DotProduct(d1, d2);
            double e = Vector3D.DotProduct(d2, d2); // Square of length of segment 2
            double c = Vector3D.DotProduct(d1, r);
            double f = Vector3D.DotProduct(d2, r);
            double denom = a * e - b * b;

            double sN, sD = denom;
            double tN, tD = denom;

            // For nearly parallel or zero-length segments, s is fixed at 0 and t is solved on its
            // own. This avoids dividing by a denom close to zero.
            if (denom < smallNumber)
            {
                // Segments are parallel
                sN = 0.0;
                sD = 1.0;
                tN = f;
                tD = e;
            }
            else
            {
                // General case
                sN = b * f - e * c;
                tN = a * f - b * c;

                if (sN < 0.0)
                {
                    sN = 0.0;
                    tN = f;
                    tD = e;
                }
                else if (sN > sD)
                {
                    sN = sD;
                    tN = f + b;
                    tD = e;
                }
            }

            // Then t is clamped to [0,1], and s is re-solved against the clamped end of q.
            if (tN < 0.0)
            {
                tN = 0.0;

                if (-c < 0.0)
                    sN = 0.0;
                else if (-c > a)
                    sN = sD;
                else
                {
                    sN = -c;
                    sD = a;
                }
            }
            else if (tN > tD)
            {
                tN = tD;

                if (-c + b < 0.0)
                    sN = 0.0;
                else if (-c + b > a)
                    sN = sD;
                else
                {
                    sN = -c + b;
                    sD = a;
                }
            }

            // Near-zero numerators snap to 0, so two zero-length segments give s = t = 0 without
            // dividing by zero. Example: for p (0,0,0)-(2,0,0) and q (1,1,0)-(1,-1,0), a=4, b=0,
            // e=4, c=-2, f=2. This gives sN=8 and tN=8 over 16, so s=t=0.5 and the distance is 0.
            s = Math.Abs(sN) < smallNumber ? 0.0 : sN / sD;
            t = Math.Abs(tN) < smallNumber ? 0.0 : tN / tD;

            Vector3D difference = r + s * d1 - t * d2;

            return difference.Length;
        }

        /// <summary>
        /// Returns steps+1 points from Node1, sweeping by e.Angle around centre Node3. The angle is
        /// used as radians by Math.Cos/Math.Sin. The radius is taken from Node1 alone.
        /// </summary>
        private static List<Point3D> GetArcPoints(Bend e, int steps)
        {
            List<Point3D> points1 = new List<Point3D>(steps);

            Point3D center1 = e.Node3.Coor;
            Point3D p1 = e.Node1.Coor;
            Point3D p2 = e.Node2.Coor;

            Vector3D radiusVector1 = p1 - center1;
            double Radius1 = radiusVector1.Length;

            Vector3D axis1 = Vector3D.CrossProduct(p1 - center1, p2 - center1);
            axis1.Normalize();

            Vector3D refVector1 = p1 - center1;
            refVector1.Normalize();

            // axis × ref is perpendicular to ref in the bend plane. It points toward Node2's side,
            // so positive angles sweep from Node1 toward Node2.
            Vector3D tangentVector1 = Vector3D.CrossProduct(axis1, refVector1);

            double arcAngle1 = e.Angle;
            for (int i = 0; i <= steps; i++)
            {
                double t = (float)i / steps * arcAngle1;
                Point3D point = center1 + Radius1 * (Math.Cos(t) * refVector1 + Math.Sin(t) * tangentVector1);
                points1.Add(point);
            }

            return points1;
        }

        /// <summary>
        /// This is a brute-force comparison of 21×21 sampled points, so the result is only as fine
        /// as the sampling.
        /// </summary>
        private static double MinDistanceBetweenBends(Bend e, Bend s, int count = 20)
        {
            List<Point3D> points1 = GetArcPoints(e, count);

            List<Point3D> points2 = GetArcPoints(s, count);

            double minDistance = double.MaxValue;

            foreach (Point3D p1 in points1)
            {
                foreach (Point3D p2 in points2)
                {
                    Vector3D distanceVector = p1 - p2;
                    double distance = distanceVector.Length;

                    if (distance < minDistance)
                        minDistance = distance;
                }
            }

            return minDistance;
        }

        /// <summary>
        /// Returns the distance from p to the nearest of e's 21 sampled arc points, not to the
        /// exact arc.
        /// </summary>
        private static double MinDistanceToBend(Point3D p, Bend e, int count = 20)
        {
            List<Point3D> points = GetArcPoints(e, count);

            double minDistance = float.MaxValue;

            foreach (Point3D point in points)
            {
                Vector3D distanceVector = p - point;
                double distance = distanceVector.Length;

                if (distance < minDistance)
                    minDistance = distance;
            }
            return minDistance;
        }
    }
}
