// Stands in for the devDept Eyeshot curve helpers the program calls: joins curves end to end and makes regions of the closed chains, with real maths.
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry.Entities;

namespace devDept.Geometry
{
    public static class UtilityEx
    {
        /// <summary>Chains the curves whose ends meet within the tolerance; each chain of two or more becomes a composite curve.</summary>
        public static ICurve[] GetConnectedCurves(IList<ICurve> curves, double tolerance)
        {
            List<ICurve> left = curves.ToList();
            List<ICurve> result = new List<ICurve>();
            while (left.Count > 0)
            {
                List<IGCurve> chain = new List<IGCurve> { left[0] };
                left.RemoveAt(0);
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    Point3D end = chain[chain.Count - 1].EndPoint;
                    int next = left.FindIndex(c => c.StartPoint.DistanceTo(end) <= tolerance);
                    if (next < 0)
                    {
                        // A curve that runs the other way is turned round to fit.
                        next = left.FindIndex(c => c.EndPoint.DistanceTo(end) <= tolerance && (c is GLine || c is GArc));
                        if (next >= 0)
                            Reverse(left[next]);
                    }
                    if (next >= 0)
                    {
                        chain.Add(left[next]);
                        left.RemoveAt(next);
                        grown = true;
                    }
                }
                result.Add(chain.Count == 1 ? (ICurve)chain[0] : new CompositeCurve(chain));
            }
            return result.ToArray();
        }

        private static void Reverse(ICurve curve)
        {
            if (curve is GLine line)
                line.Reverse();
            else if (curve is GArc arc)
                arc.Reverse();
        }

        /// <summary>One region for each closed curve (its ends within the tolerance), largest first.</summary>
        public static Region[] DetectRegionsFromContours(IList<ICurve> contours, double tolerance, Plane plane)
        {
            return contours.Where(c => c.StartPoint.DistanceTo(c.EndPoint) <= tolerance)
                .OrderByDescending(c => c.Length())
                .Select(c => new Region(c))
                .ToArray();
        }
    }
}
