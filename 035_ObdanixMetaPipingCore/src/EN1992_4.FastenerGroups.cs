using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace Obdanix.MetaPiping.Core
{
    public partial class EN1992_4 : AnchorCode
    {
        /// <summary>
        /// Picks the cracked-concrete values, then replaces them with uncracked ones only when the
        /// concrete is uncracked and the uncracked value is nonzero; zero is treated as "not
        /// given". Example: SminCr = 50 and SminUcr = 0 keeps smin = 50 even in uncracked concrete.
        /// </summary>
        void GetMinimumSpacings(out double smin, out double c, out double s, out double cmin)
        {
            if (AnnotationInterpreter.PrepareIssuer(528)) {
                smin = _fastener.SminCr;
                c = _fastener.CCr;
                if (!_concrete.IsCracked && _fastener.SminUcr != 0)
                {
                    smin = _fastener.SminUcr;
                    c = _fastener.CUcr;
                }

                // s and cmin fall back to smin and c unless a separate SCr pair is supplied.
                s = smin;
                cmin = c;
                if (_fastener.SCr != 0)
                {
                    s = _fastener.SCr;
                    cmin = _fastener.CminCr;
                    // SUcr is only looked at inside the SCr branch, so an uncracked s on its own
                    // is ignored when SCr is 0.
                    if (!_concrete.IsCracked && _fastener.SUcr != 0)
                    {
                        s = _fastener.SUcr;
                        cmin = _fastener.CminUcr;
                    }
                }

                return;
            }

            // When the gate is closed, every output is zero.
            smin = 0;
            c = 0;
            s = 0;
            cmin = 0;
        }
        /// <summary>
        /// Ccrsp takes precedence. For bonded fasteners, a thickness ratio between H1 and H2
        /// interpolates linearly between Ccrsp1 and Ccrsp2 before scaling by _hef. Any other
        /// type with zero Ccrsp returns 0.
        /// </summary>
        double GetSplittingEdgeDistance()
        {
            double ccrsp, ratio;
            if (AnnotationInterpreter.PrepareIssuer(532))
            {
                // With this gate open, Ccrsp2 scaled by _hef is returned without looking at Ccrsp
                // or the fastener type.
                return _fastener.Ccrsp2 * _hef;
            }

            ccrsp = _fastener.Ccrsp;
            if (ccrsp != 0)
            {
                return ccrsp;
            }

            if (_fastener.Type == FastenerType.Bonded)
            {
                ratio = _concrete.Thickness / _hef;
                if (ratio <= _fastener.H1)
                {
                    ccrsp = _fastener.Ccrsp1;
                }
                else if (ratio >= _fastener.H2)
                {
                    ccrsp = _fastener.Ccrsp2;
                }
                else
                {
                    // Linear interpolation on the thickness ratio. Example: H1 = 1, H2 = 2, Ccrsp1
                    // = 2.5, Ccrsp2 = 1.5 and ratio 1.5 give 2.0, which becomes 200 after scaling
                    // by _hef = 100.
                    ccrsp = _fastener.Ccrsp1 + (ratio - _fastener.H1) / (_fastener.H2 - _fastener.H1) * (_fastener.Ccrsp2 - _fastener.Ccrsp1);
                }

                ccrsp *= _hef;

            }
            else if (_fastener.Type == FastenerType.CastIn)
            {
                ccrsp = 2 * _hef;
            }

            return ccrsp;
        }

        double EdgeDistanceFactor(double c, double ccr)
        {
            // Rises from 0.7 at c = 0 and is capped at 1 once c reaches ccr. Example: c = 75 and
            // ccr = 150 give 0.85.
            return Math.Min(0.7 + 0.3 * c / ccr, 1);
        }
        double EccentricityFactor(double e, double s) 
        {
            // Example: e = 50 and s = 100 give 0.667, and e = 0 gives 1. A negative e would push
            // the value above 1, so the cap applies.
            return Math.Min(1 / (1 + e / s), 1);
            
        }
        double BondGroupFactor(int n, double s, double ccr, double tauRk, double tauRkc)
        {
            double f, g;
            if (n <= 1)//单
            {
                g = 1;
            }
            else
            {
                // f starts at sqrt(n) and drops toward 1 as tauRk approaches tauRkc. Example: n =
                // 4 and tauRk/tauRkc = 0.25 give 2 - 1 * 0.125 = 1.875. A ratio of 1 gives 1.
                f = Math.Max(Math.Sqrt(n) - (Math.Sqrt(n) - 1) * Math.Pow(tauRk / tauRkc, 1.5), 1);
                // Spacing reduces f toward 1, reaching it at s = 2 * ccr. Example: f = 1.875 and s
                // = ccr / 2 give 1.875 - 0.5 * 0.875 = 1.4375. s = 0 keeps f.
                g = Math.Max(f - Math.Sqrt(s / (2 * ccr)) * (f - 1), 1);
            }
            return g;

        }
        double ConcreteStrengthFactor(Fastener fastener, Concrete concrete)
        {
            int j;
            ConcreteClass cl;
            Dictionary<ConcreteClass, double> psic;
            double value;

            double psiMax = 0, maxPara = 0;
            double ret = 1, minPara = 2e+07;

            if (AnnotationInterpreter.PrepareIssuer(536)) return 1;

            if (concrete.Class == 0) return 1;

            // Uses the cracked table for cracked concrete, and also whenever no uncracked table
            // exists.
            psic = concrete.IsCracked || fastener.PsicUcr.Count == 0 ? fastener.PsicCr : fastener.PsicUcr;
            if (psic.Count == 0) return 1;

            // Walks the concrete classes in order. ret/minPara keep the last class whose fck is at
            // or below _concreteStrength, and psiMax/maxPara keep the first class above it, which
            // ends the walk. Zero entries and classes missing from the table are skipped.
            for (j = 1; j <= 8; j++)
            {
                cl = (ConcreteClass)j;
                if (!psic.TryGetValue(cl, out value)) continue;
                double param = Concrete.fck[cl];
                if (value == 0) continue;
                if (param <= _concreteStrength)
                {
                    ret = value;
                    minPara = param;
                }
                else
                {
                    psiMax = value;
                    maxPara = param;
                    break;
                }
            }
            // When no listed class lies above the strength, the last value at or below it is
            // returned unchanged (1 if none).
            if (maxPara == 0) return ret;
            // Linear interpolation in fck. Example: psi 1.0 at fck 20 and 1.1 at fck 30 with
            // strength 25 give 1.05.
            return ret + (_concreteStrength - minPara) * (psiMax - ret) / (maxPara - minPara);


        }

        double AverageSpacing(int anch)
        {
            double ret = 0;
            int row, col, first, last;
            Point p1, p2;

            if (AnnotationInterpreter.PrepareIssuer(540))
            {
                // With this gate open, the result comes only from the first position's X and n1,
                // whatever anch is.
                return (0 - _anchorPlate.Positions[0].X) / (_anchorPlate.n1 - 1);
            }

            //计算尺寸----无法适应锚栓交错、双排的情况
            if (anch == 0 || anch == 1)
            {
                // anch 0/1 take the first/last row along X, and anch 2/3 the first/last column
                // along Y. The mean gap is (last - first) / (count - 1). Example: X = 0, 100, 200
                // gives 100. A single fastener or any other anch gives 0.
                if (_anchorPlate.n1 > 1)
                {
                    row = anch == 0 ? 0 : _anchorPlate.n2 - 1;
                    first = _anchorPlate.FastenerIndex(row, 0);
                    last = _anchorPlate.FastenerIndex(row, _anchorPlate.n1 - 1);
                    p1 = _anchorPlate.Positions[last];
                    p2 = _anchorPlate.Positions[first];
                    ret = (p1.X - p2.X) / (_anchorPlate.n1 - 1);
                    return ret;
                }
            }
            else if (anch == 2 || anch == 3)
            {
                if (_anchorPlate.n2 > 1)
                {
                    col = anch == 2 ? 0 : _anchorPlate.n1 - 1;
                    first = _anchorPlate.FastenerIndex(0, col);
                    last = _anchorPlate.FastenerIndex(_anchorPlate.n2 - 1, col);
                    p1 = _anchorPlate.Positions[last];
                    p2 = _anchorPlate.Positions[first];
                    ret = (p1.Y - p2.Y) / (_anchorPlate.n2 - 1);
                    return ret;
                }
            }
            return 0;
        }

        void SetSpacingsAndEdgeDistances()
        {
            Point p;
            int anchor, ind1, ind2;

            // When the gate is closed, none of the spacing or distance fields are written.
            if (AnnotationInterpreter.PrepareIssuer(544)) {
                // Averages the two outer rows (or columns). A single row or column gives 0.
                _spacingX = _anchorPlate.n1 <= 1 ? 0 : (AverageSpacing(0) + AverageSpacing(1)) / 2;
                _spacingY = _anchorPlate.n2 <= 1 ? 0 : (AverageSpacing(2) + AverageSpacing(3)) / 2;

                // Starting at infinity lets the Min calls below keep the smallest real distance.
                _fastenerDistanceLeft = Double.PositiveInfinity;
                _fastenerDistanceRight = Double.PositiveInfinity;
                _fastenerDistanceBottom = Double.PositiveInfinity;
                _fastenerDistanceTop = Double.PositiveInfinity;

                anchor = 0;
                // For each row, the first fastener is measured against _boundLeft and the last
                // against _boundRight.
                while (anchor < _anchorPlate.n2)
                {
                    ind1 = _anchorPlate.FastenerIndex(anchor, 0);
                    ind2 = _anchorPlate.FastenerIndex(anchor, _anchorPlate.n1 - 1);

                    p = _anchorPlate.Positions[ind1];
                    _fastenerDistanceLeft = Math.Min(_fastenerDistanceLeft, p.X - _boundLeft);
                    p = _anchorPlate.Positions[ind2];
                    _fastenerDistanceRight = Math.Min(_fastenerDistanceRight, _boundRight - p.X);

                    anchor++;
                }

                // For each column, the first fastener is measured against _boundBottom and the
                // last against _boundTop.
                for (int i = 0; i < _anchorPlate.n1; i++)
                {
                    ind1 = _anchorPlate.FastenerIndex(0, i);
                    ind2 = _anchorPlate.FastenerIndex(_anchorPlate.n2 - 1, i);

                    p = _anchorPlate.Positions[ind1];
                    _fastenerDistanceBottom = Math.Min(_fastenerDistanceBottom, p.Y - _boundBottom);
                    p = _anchorPlate.Positions[ind2];
                    _fastenerDistanceTop = Math.Min(_fastenerDistanceTop, _boundTop - p.Y);
                }

                // When v1l (and its siblings) is set, that side counts as having no edge (infinite
                // distance). The matching _fastenerDistance* value still holds the geometric
                // distance.
                _edgeDistanceLeft = _anchorPlate.v1l ? Double.PositiveInfinity : _fastenerDistanceLeft;
                _edgeDistanceRight = _anchorPlate.v1r ? Double.PositiveInfinity : _fastenerDistanceRight;
                _edgeDistanceBottom = _anchorPlate.v2b ? Double.PositiveInfinity : _fastenerDistanceBottom;
                _edgeDistanceTop = _anchorPlate.v2t ? Double.PositiveInfinity : _fastenerDistanceTop;
            }
        }

        void AdjustForNarrowMember(ref double scr, ref double ccr)
        {
            double cxMax, cyMax, cxMin, cyMin;
            int edges;
            double cmax, smax, factor;
            if (AnnotationInterpreter.PrepareIssuer(548)) {
                // Infinite (absent) edges are never below ccr, so they cannot count toward the
                // three- or four-edge cases.
                cxMax = Math.Max(_edgeDistanceLeft, _edgeDistanceRight);
                cyMax = Math.Max(_edgeDistanceBottom, _edgeDistanceTop);
                cxMin = Math.Min(_edgeDistanceLeft, _edgeDistanceRight);
                cyMin = Math.Min(_edgeDistanceBottom, _edgeDistanceTop);

                edges = 0;
                cmax = 0;
                smax = 0;

                // Example: edges 60/80 in X and 100/120 in Y, ccr = 150, spacings 100 and 80 give
                // four edges, cmax = 120 and smax = 100. That makes factor = max(0.8, 0.33) = 0.8,
                // so ccr becomes 120 and scr becomes 240 when scr was 300.
                if (cxMax < ccr && cyMax < ccr)
                {
                    edges = 4;
                    cmax = Math.Max(cxMax, cyMax);
                    smax = Math.Max(_spacingX, _spacingY);
                }
                else if (cxMax < ccr)
                {
                    // Both X edges are near, so at least the nearer Y edge must also be below ccr
                    // for three edges. cmax then uses that nearer Y edge.
                    if (cyMin < ccr)
                    {
                        edges = 3;
                        cmax = Math.Max(cxMax, cyMin);
                        smax = _spacingX;
                    }
                }
                else if (cyMax < ccr)
                {
                    if (cxMin < ccr)
                    {
                        edges = 3;
                        cmax = Math.Max(cyMax, cxMin);
                        smax = _spacingY;
                    }
                }

                if (edges >= 3)
                {
                    // Capping smax at 2 * ccr keeps the spacing term at most 1. Every cmax chosen
                    // above is below ccr, so the factor never enlarges scr or ccr.
                    smax = Math.Min(smax, 2 * ccr);
                    factor = Math.Max(cmax / ccr, smax / (2 * ccr));
                    scr = scr * factor;
                    ccr = ccr * factor;
                }
            }
        }
        /// <summary>
        /// Groups fastener indices into connected clusters: two fasteners join when their X and Y
        /// differences are both at most 2R, and clusters merge transitively. Returns null when
        /// PrepareIssuer(552) holds. Indices whose useFactor is at or below ConstantFactor stay
        /// unlabelled (0) and appear in no group.
        /// </summary>
        List<List<int>> GroupFasteners(double R, double[] useFactor)
        {
            if (AnnotationInterpreter.PrepareIssuer(552))
                return null;
            List<List<int>> ret;
            double ds;
            int cnt = 0;
            int i, j, k;
            int[] set;
            ds = 2 * R;
            cnt = 0;
            // A label of 0 means not yet grouped. Labels start at 1.
            set = new int[_fastenerCount];

            for (i = 0; i < _fastenerCount; ++i)
            {
                set[i] = 0;
                if (useFactor != null)
                {
                    if (useFactor[i] <= ConstantFactor) continue;
                }
                Point p = _anchorPlate.Positions[i];
                // Only earlier fasteners are scanned; the distance on each axis is taken either
                // way, so the result does not depend on the order of Positions.
                for (j = i - 1; j >= 0; j--)
                {
                    // Unlabelled earlier fasteners are those filtered out by useFactor and never
                    // act as links.
                    if (set[j] == 0) continue;

                    Point q = _anchorPlate.Positions[j];
                    // Proximity is a square test on each axis, not a circular distance.
                    if (Math.Abs(p.X - q.X) > ds || Math.Abs(p.Y - q.Y) > ds) continue;


                    if (set[i] == 0)
                    {
                        set[i] = set[j];
                    }
                    else if (set[i] != set[j])
                    {
                        // The current fastener already joined one group and now touches another.
                        // Every earlier fastener with the other label is relabelled, merging the
                        // two groups.
                        int target = set[i];
                        k = set[j];
                        for (int l = 0; l < i; l++)
                        {
                            if (set[l] == k)
                            {
                                set[l] = target;
                            }
                        }
                    }

                }
                // With no neighbour found, the fastener opens a new group.
                if (set[i] == 0)
                {
                    cnt++;
                    set[i] = cnt;
                }
            }

            ret = new List<List<int>>();
            // Merging leaves some labels unused, and their empty lists are dropped. Example: with
            // R = 100, fasteners at X = 0, 300, 150 get labels 1 and 2, then 150 links both, so
            // one group {0, 1, 2} remains.
            for (i = 1; i <= cnt; i++)
            {
                List<int> li = new List<int>();
                for (j = 0; j < _fastenerCount; j++)
                {
                    if (set[j] == i)
                    {
                        li.Add(j);
                    }
                }
                if (li.Count == 0) continue;
                ret.Add(li);
            }

            return ret;
        }

        /// <summary>
        /// Per group: fastener count, smallest distance to the bounds _edgeLeft,
        /// _edgeRight, _edgeBottom, _edgeTop, projected area, and the offset of the
        /// useFactor-weighted centroid from the plain centroid. When PrepareIssuer(556) is false,
        /// all outputs are zero.
        /// </summary>
        void GetConeGroupData(List<int> selected,
            double R,
            double[] useFactor,
            out int cnt,
            out double s_min,
            out double Area,
            out double dx,
            out double dy,
            out double sum_e)
        {
            if (AnnotationInterpreter.PrepareIssuer(556)) {
                s_min = Double.PositiveInfinity;
                sum_e = 0;
                double _xa = 0, _ya = 0, _xea = 0, _yea = 0;
                cnt = 0;
                foreach (int i in selected)
                {
                    cnt++;
                    var x = _anchorPlate.Positions[i].X;
                    var y = _anchorPlate.Positions[i].Y;
                    var e = useFactor[i];
                    _xa += x;
                    _ya += y;
                    _xea += x * e;
                    _yea += y * e;
                    sum_e += e;
                    // Edge distance here is measured to _edge*, while the area below is clipped to
                    // _bound*.
                    s_min = Math.Min(s_min, Math.Min(Math.Min(x - _edgeLeft, _edgeRight - x), Math.Min(y - _edgeBottom, _edgeTop - y)));
                }
                // An empty selection divides by zero and gives NaN.
                _xa /= cnt;
                _ya /= cnt;
                _xea /= sum_e;
                _yea /= sum_e;
                // Example: two fasteners at X = 0 and 100 with factors 1 and 3 put the weighted
                // centroid at 75 and the plain centroid at 50, so dx = 25.
                dx = Math.Abs(_xea - _xa);
                dy = Math.Abs(_yea - _ya);
                Area = UnionArea(selected, R);


            }
            else
            {
                cnt = 0;
                s_min = 0;
                Area = 0;
                dx = 0;
                dy = 0;
                sum_e = 0;
            }

        }

        double UnionArea(List<int> selected, double R)
        {

            List<Rect> areaList = new List<Rect>();
            double Area = 0;
            foreach (int i in selected)
            {
                var x = _anchorPlate.Positions[i].X;
                var y = _anchorPlate.Positions[i].Y;

                // Each square is clipped to the edges _boundLeft, _boundRight,
                // _boundBottom and _boundTop, so the edge-limited area is what gets summed.
                Rect r = new Rect(Math.Max(x - R, _boundLeft), Math.Min(x + R, _boundRight), Math.Max(y - R, _boundBottom), Math.Min(y + R, _boundTop));
                // Inclusion–exclusion: each new square's area is added, then its overlap with
                // every stored entry is applied with a sign taken from that entry's Additive flag.
                // The overlap is stored with the opposite flag so later squares correct it.
                // Example: with the first square's flag unset, a second square of area 4
                // overlapping it by 1 gives 4 + 4 - 1 = 7.
                Area += r.Area;
                // Overlaps appended during this loop are not visited for the current square,
                // because j only moves toward 0.
                for (int j = areaList.Count - 1; j >= 0; j--)
                {
                    Rect t = r.Intersect(areaList[j]);
                    if (t.Area != 0)
                    {
                        if (areaList[j].Additive)
                        {
                            Area += t.Area;
                            t.Additive = false;
                        }
                        else
                        {
                            Area -= t.Area;
                            t.Additive = true;
                        }

                        areaList.Add(t);
                    }
                }
                areaList.Add(r);
            }
            return Area;
        }


        List<List<int>> SplitEdgeRuns(int dir, double R, double[] useFactor)
        {
            if (AnnotationInterpreter.PrepareIssuer(560))
                return null;
            List<List<int>> ret = new List<List<int>>();
            List<int> li = null;
            double c;
            int cnt, index0, i, j = -1;
            // dir 0/1 walk the first/last row along X, and dir 2/3 the first/last column along Y.
            if (dir <= 1)
            {
                cnt = _anchorPlate.n1;
                index0 = dir == 0 ? 0 : _anchorPlate.n2 - 1;

            }
            else
            {
                cnt = _anchorPlate.n2;
                index0 = dir == 2 ? 0 : _anchorPlate.n1 - 1;
            }
            for (i = 0; i < cnt; i++)
            {
                int index = dir <= 1 ? _anchorPlate.FastenerIndex(index0, i) : _anchorPlate.FastenerIndex(i, index0);
                // A null useFactor keeps every fastener; otherwise only those strictly above
                // ConstantFactor take part, so a NaN factor is skipped.
                if (useFactor != null && !(useFactor[index] > ConstantFactor)) continue;
                if (j == -1)
                {
                    li = new List<int>();
                    li.Add(index);
                    j = index;
                }
                else
                {
                    // The signed gap to the previous kept fastener assumes positions grow with the
                    // walk index.
                    c = dir <= 1 ? _anchorPlate.Positions[index].X - _anchorPlate.Positions[j].X : _anchorPlate.Positions[index].Y - _anchorPlate.Positions[j].Y;

                    // A gap above 2R closes the current run. Example: X = 0, 100, 400 with R = 100
                    // gives runs {0, 100} and {400}.
                    if (c > 2 * R)
                    {
                        ret.Add(li);
                        li = new List<int>();
                        li.Add(index);
                        j = index;
                    }
                    else
                    {
                        li.Add(index);
                        j = index;
                    }
                }
            }
            // j stays -1 when every fastener was filtered out, and an empty list is returned.
            if (j != -1)
            {
                ret.Add(li);
            }
            return ret;
        }


        /// <summary>
        /// One-dimensional form of GetConeGroupData along X for dir 0/1 and along Y for dir 2/3. selected
        /// is taken as ordered along that axis, so its first and last entries are the ends of the
        /// run.
        /// </summary>
        void GetEdgeRunData(List<int> selected, int dir, double R, double[] useFactor, out int cnt, out double s_min, out double a_real, out double dc, out double sum_e)
        {
            if (AnnotationInterpreter.PrepareIssuer(564)) {
                double _xa = 0, _xea = 0;
                sum_e = 0;
                cnt = 0;
                foreach (int i in selected)
                {
                    cnt++;
                    var x = dir <= 1 ? _anchorPlate.Positions[i].X : _anchorPlate.Positions[i].Y;
                    var e = useFactor[i];
                    _xa += x;
                    _xea += x * e;
                    sum_e += e;
                }
                // An empty selection divides by zero and gives NaN.
                _xa /= cnt;
                _xea /= sum_e;
                dc = Math.Abs(_xea - _xa);
                var s = selected[0];
                var e1 = selected[cnt - 1];
                double x0, x1;
                double dx0, dx1, t0, t1;
                if (dir <= 1)
                {
                    x0 = _anchorPlate.Positions[s].X;
                    x1 = _anchorPlate.Positions[e1].X;
                    dx0 = x0 - _boundLeft;
                    dx1 = _boundRight - x1;
                    t0 = x0 - _edgeLeft;
                    t1 = _edgeRight - x1;
                }
                else
                {
                    x0 = _anchorPlate.Positions[s].Y;
                    x1 = _anchorPlate.Positions[e1].Y;
                    dx0 = x0 - _boundBottom;
                    dx1 = _boundTop - x1;
                    t0 = x0 - _edgeBottom;
                    t1 = _edgeTop - x1;
                }
                // Run length plus the room beyond each end up to _bound*, each side capped at 2R.
                // Example: x0 = 100, x1 = 300, bounds 0 and 1000, R = 75 give 200 + 100 + 150 =
                // 450.
                a_real = x1 - x0 + Math.Min(dx0, 2 * R) + Math.Min(dx1, 2 * R);
                // The ends' distances to _edge*, not _bound*, give s_min.
                s_min = Math.Min(t0, t1);


            }
            else
            {
                cnt = 0;
                s_min = 0;
                a_real = 0;
                dc = 0;
                sum_e = 0;
            }
        }
    }
}
