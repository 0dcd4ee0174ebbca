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
        /// Cracked values are the default; uncracked ones are used only when the concrete is
        /// uncracked and the uncracked value is nonzero. When PrepareIssuer(528) is false, all
        /// outputs are zero.
        /// </summary>
        void ForgotStub(out double smin, out double c, out double s, out double cmin)
        {
            if (AnnotationInterpreter.PrepareIssuer(528)) {
                smin = m_TokenizerConfig.SminCr;
                c = m_TokenizerConfig.CCr;
                if (!databaseConfig.IsCracked && m_TokenizerConfig.SminUcr != 0)
                {
                    smin = m_TokenizerConfig.SminUcr;
                    c = m_TokenizerConfig.CUcr;
                }

                s = smin;
                cmin = c;
                // Without SCr, s and cmin simply repeat smin and c.
                if (m_TokenizerConfig.SCr != 0)
                {
                    s = m_TokenizerConfig.SCr;
                    cmin = m_TokenizerConfig.CminCr;
                    if (!databaseConfig.IsCracked && m_TokenizerConfig.SUcr != 0)
                    {
                        s = m_TokenizerConfig.SUcr;
                        cmin = m_TokenizerConfig.CminUcr;
                    }
                }

                return;
            }

            smin = 0;
            c = 0;
            s = 0;
            cmin = 0;
        }
        /// <summary>
        /// Ccrsp takes precedence. For bonded fasteners, a thickness ratio between H1 and H2
        /// interpolates linearly between Ccrsp1 and Ccrsp2 before scaling by _PoolFacade. Any other
        /// type with zero Ccrsp returns 0.
        /// </summary>
        double FlushStub()
        {
            double ccrsp, ratio;
            if (AnnotationInterpreter.PrepareIssuer(532))
            {
                return m_TokenizerConfig.Ccrsp2 * _PoolFacade;
            }

            ccrsp = m_TokenizerConfig.Ccrsp;
            if (ccrsp != 0)
            {
                return ccrsp;
            }

            if (m_TokenizerConfig.Type == FastenerType.Bonded)
            {
                ratio = databaseConfig.Thickness / _PoolFacade;
                if (ratio <= m_TokenizerConfig.H1)
                {
                    ccrsp = m_TokenizerConfig.Ccrsp1;
                }
                else if (ratio >= m_TokenizerConfig.H2)
                {
                    ccrsp = m_TokenizerConfig.Ccrsp2;
                }
                else
                {
                    ccrsp = m_TokenizerConfig.Ccrsp1 + (ratio - m_TokenizerConfig.H1) / (m_TokenizerConfig.H2 - m_TokenizerConfig.H1) * (m_TokenizerConfig.Ccrsp2 - m_TokenizerConfig.Ccrsp1);
                }

                ccrsp *= _PoolFacade;

            }
            else if (m_TokenizerConfig.Type == FastenerType.CastIn)
            {
                ccrsp = 2 * _PoolFacade;
            }

            return ccrsp;
        }

        double ListStub(double c, double ccr)
        {
            // The edge factor rises from 0.7 at c = 0 to 1 at c = 0.3... reaching 1 once c >= ccr.
            // Example: c/ccr = 0.5 gives 0.85.
            return Math.Min(0.7 + 0.3 * c / ccr, 1);
        }
        double PopStub(double e, double s) 
        {
            // Example: e/s = 0.25 gives 0.8. A zero s gives infinity, and the result then becomes
            // 0.
            return Math.Min(1 / (1 + e / s), 1);
            
        }
        /// <summary>
        /// Both f and g are floored at 1. Example: n = 4 with tauRk = tauRkc gives f = 1, so g = 1.
        /// </summary>
        double CreateStub(int n, double s, double ccr, double tauRk, double tauRkc)
        {
            double f, g;
            if (n <= 1)//单
            {
                g = 1;
            }
            else
            {
                f = Math.Max(Math.Sqrt(n) - (Math.Sqrt(n) - 1) * Math.Pow(tauRk / tauRkc, 1.5), 1);
                g = Math.Max(f - Math.Sqrt(s / (2 * ccr)) * (f - 1), 1);
            }
            return g;

        }
        /// <summary>
        /// Interpolates the factor over concrete classes 1..8 using fck. A class at or above the
        /// largest listed value keeps that class's factor; below the smallest, interpolation runs
        /// from minPara = 2e7.
        /// </summary>
        double PatchStub(Fastener fastener, Concrete concrete)
        {
            int j;
            ConcreteClass cl;
            Dictionary<ConcreteClass, double> psic;
            double value;

            double psiMax = 0, maxPara = 0;
            double ret = 1, minPara = 2e+07;

            if (AnnotationInterpreter.PrepareIssuer(536)) return 1;

            if (concrete.Class == 0) return 1;

            // Cracked values are used when the concrete is cracked or no uncracked table exists.
            psic = concrete.IsCracked || fastener.PsicUcr.Count == 0 ? fastener.PsicCr : fastener.PsicUcr;
            if (psic.Count == 0) return 1;

            for (j = 1; j <= 8; j++)
            {
                cl = (ConcreteClass)j;
                if (!psic.TryGetValue(cl, out value)) continue;
                double param = Concrete.fck[cl];
                if (value == 0) continue;
                if (param <= _QueueFacade)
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
            if (maxPara == 0) return ret;
            return ret + (_QueueFacade - minPara) * (psiMax - ret) / (maxPara - minPara);


        }

        /// <summary>
        /// Average spacing along the bottom or top row (0/1) or the left or right column (2/3).
        /// Returns 0 for a single fastener or another anch value.
        /// </summary>
        double SelectStub(int anch)
        {
            double ret = 0;
            int row, col, first, last;
            Point p1, p2;

            if (AnnotationInterpreter.PrepareIssuer(540))
            {
                return (0 - m_AdapterConfig.Positions[0].X) / (m_AdapterConfig.n1 - 1);
            }

            //计算尺寸----无法适应锚栓交错、双排的情况
            if (anch == 0 || anch == 1)
            {
                if (m_AdapterConfig.n1 > 1)
                {
                    row = anch == 0 ? 0 : m_AdapterConfig.n2 - 1;
                    first = m_AdapterConfig.FastenerIndex(row, 0);
                    last = m_AdapterConfig.FastenerIndex(row, m_AdapterConfig.n1 - 1);
                    p1 = m_AdapterConfig.Positions[last];
                    p2 = m_AdapterConfig.Positions[first];
                    ret = (p1.X - p2.X) / (m_AdapterConfig.n1 - 1);
                    return ret;
                }
            }
            else if (anch == 2 || anch == 3)
            {
                if (m_AdapterConfig.n2 > 1)
                {
                    col = anch == 2 ? 0 : m_AdapterConfig.n1 - 1;
                    first = m_AdapterConfig.FastenerIndex(0, col);
                    last = m_AdapterConfig.FastenerIndex(m_AdapterConfig.n2 - 1, col);
                    p1 = m_AdapterConfig.Positions[last];
                    p2 = m_AdapterConfig.Positions[first];
                    ret = (p1.Y - p2.Y) / (m_AdapterConfig.n2 - 1);
                    return ret;
                }
            }
            return 0;
        }

        /// <summary>
        /// The spacings are averages over the outer rows and columns. Edge distances come from the
        /// outermost fasteners, and a side flagged v1l, v1r, v2b or v2t counts as infinitely far.
        /// </summary>
        void RateStub()
        {
            Point p;
            int anchor, ind1, ind2;

            if (AnnotationInterpreter.PrepareIssuer(544)) {
                schemaConfig = m_AdapterConfig.n1 <= 1 ? 0 : (SelectStub(0) + SelectStub(1)) / 2;
                m_AdvisorConfig = m_AdapterConfig.n2 <= 1 ? 0 : (SelectStub(2) + SelectStub(3)) / 2;

                stubFacade = Double.PositiveInfinity;
                pageFacade = Double.PositiveInfinity;
                visitorFacade = Double.PositiveInfinity;
                parameterFacade = Double.PositiveInfinity;

                anchor = 0;
                while (anchor < m_AdapterConfig.n2)
                {
                    ind1 = m_AdapterConfig.FastenerIndex(anchor, 0);
                    ind2 = m_AdapterConfig.FastenerIndex(anchor, m_AdapterConfig.n1 - 1);

                    p = m_AdapterConfig.Positions[ind1];
                    stubFacade = Math.Min(stubFacade, p.X - m_GetterConfig);
                    p = m_AdapterConfig.Positions[ind2];
                    pageFacade = Math.Min(pageFacade, m_RepositoryConfig - p.X);

                    anchor++;
                }

                for (int i = 0; i < m_AdapterConfig.n1; i++)
                {
                    ind1 = m_AdapterConfig.FastenerIndex(0, i);
                    ind2 = m_AdapterConfig.FastenerIndex(m_AdapterConfig.n2 - 1, i);

                    p = m_AdapterConfig.Positions[ind1];
                    visitorFacade = Math.Min(visitorFacade, p.Y - m_RequestConfig);
                    p = m_AdapterConfig.Positions[ind2];
                    parameterFacade = Math.Min(parameterFacade, _StateConfig - p.Y);
                }

                valueConfig = m_AdapterConfig.v1l ? Double.PositiveInfinity : stubFacade;
                m_ComposerConfig = m_AdapterConfig.v1r ? Double.PositiveInfinity : pageFacade;
                _ThreadConfig = m_AdapterConfig.v2b ? Double.PositiveInfinity : visitorFacade;
                _ProcConfig = m_AdapterConfig.v2t ? Double.PositiveInfinity : parameterFacade;
            }
        }

        /// <summary>
        /// For members with three or four nearby edges, both scr and ccr are scaled by
        /// max(cmax/ccr, smax/(2ccr)). They change only when PrepareIssuer(548) holds and at least
        /// three edges lie closer than ccr.
        /// </summary>
        void CountStub(ref double scr, ref double ccr)
        {
            double cxMax, cyMax, cxMin, cyMin;
            int edges;
            double cmax, smax, factor;
            if (AnnotationInterpreter.PrepareIssuer(548)) {
                cxMax = Math.Max(valueConfig, m_ComposerConfig);
                cyMax = Math.Max(_ThreadConfig, _ProcConfig);
                cxMin = Math.Min(valueConfig, m_ComposerConfig);
                cyMin = Math.Min(_ThreadConfig, _ProcConfig);

                edges = 0;
                cmax = 0;
                smax = 0;

                if (cxMax < ccr && cyMax < ccr)
                {
                    edges = 4;
                    cmax = Math.Max(cxMax, cyMax);
                    smax = Math.Max(schemaConfig, m_AdvisorConfig);
                }
                else if (cxMax < ccr)
                {
                    if (cyMin < ccr)
                    {
                        edges = 3;
                        cmax = Math.Max(cxMax, cyMin);
                        smax = schemaConfig;
                    }
                }
                else if (cyMax < ccr)
                {
                    if (cxMin < ccr)
                    {
                        edges = 3;
                        cmax = Math.Max(cyMax, cxMin);
                        smax = m_AdvisorConfig;
                    }
                }

                if (edges >= 3)
                {
                    // smax is capped at 2ccr, so smax/(2ccr) never exceeds 1.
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
        /// PrepareIssuer(552) holds. Indices whose useFactor is at or below _ContainerFacade stay
        /// unlabelled (0) and appear in no group.
        /// </summary>
        List<List<int>> ResetStub(double R, double[] useFactor)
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
            set = new int[initializerConfig];

            for (i = 0; i < initializerConfig; ++i)
            {
                set[i] = 0;
                if (useFactor != null)
                {
                    if (useFactor[i] <= _ContainerFacade) continue;
                }
                Point p = m_AdapterConfig.Positions[i];
                // Only earlier fasteners are scanned, so the test relies on p.X - q.X and p.Y -
                // q.Y alone; a negative difference always passes, and the result depends on the
                // order of Positions.
                for (j = i - 1; j >= 0; j--)
                {
                    if (set[j] == 0) continue;

                    Point q = m_AdapterConfig.Positions[j];
                    if (p.X - q.X > ds || p.Y - q.Y > ds) continue;


                    if (set[i] == 0)
                    {
                        set[i] = set[j];
                    }
                    else if (set[i] != set[j])
                    {
                        // Two existing clusters meet through fastener i: every earlier fastener
                        // labelled k is relabelled to target. Labels only ever shrink in number,
                        // so some labels up to cnt can end up empty.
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
                if (set[i] == 0)
                {
                    cnt++;
                    set[i] = cnt;
                }
            }

            ret = new List<List<int>>();
            for (i = 1; i <= cnt; i++)
            {
                List<int> li = new List<int>();
                for (j = 0; j < initializerConfig; j++)
                {
                    if (set[j] == i)
                    {
                        li.Add(j);
                    }
                }
                // Labels emptied by a merge are skipped, so the returned groups are never empty,
                // though their count can be below cnt.
                if (li.Count == 0) continue;
                ret.Add(li);
            }

            return ret;
        }

        /// <summary>
        /// Per group: fastener count, smallest distance to the bounds m_WrapperConfig,
        /// structConfig, _ObjectConfig, identifierConfig, projected area, and the offset of the
        /// useFactor-weighted centroid from the plain centroid. When PrepareIssuer(556) is false,
        /// all outputs are zero.
        /// </summary>
        void LogoutStub(List<int> selected,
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
                    var x = m_AdapterConfig.Positions[i].X;
                    var y = m_AdapterConfig.Positions[i].Y;
                    var e = useFactor[i];
                    _xa += x;
                    _ya += y;
                    _xea += x * e;
                    _yea += y * e;
                    sum_e += e;
                    s_min = Math.Min(s_min, Math.Min(Math.Min(x - m_WrapperConfig, structConfig - x), Math.Min(y - _ObjectConfig, identifierConfig - y)));
                }
                _xa /= cnt;
                _ya /= cnt;
                // An all-zero useFactor sum gives NaN for the weighted centroid, and so for dx and
                // dy; an empty selection gives NaN for the plain centroid.
                _xea /= sum_e;
                _yea /= sum_e;
                dx = Math.Abs(_xea - _xa);
                dy = Math.Abs(_yea - _ya);
                Area = WriteStub(selected, R);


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

        /// <summary>
        /// Area of the union of the fasteners' squares of half-side R clipped to the member bounds,
        /// by inclusion-exclusion. Every overlap with an earlier piece is stored with the opposite
        /// sign so later overlaps correct it. Example: two 100x100 squares overlapping by 50x100
        /// give 10000 + 10000 - 5000 = 15000.
        /// </summary>
        double WriteStub(List<int> selected, double R)
        {

            List<Rect> areaList = new List<Rect>();
            double Area = 0;
            foreach (int i in selected)
            {
                var x = m_AdapterConfig.Positions[i].X;
                var y = m_AdapterConfig.Positions[i].Y;

                // Each square is clipped to the edges m_GetterConfig, m_RepositoryConfig,
                // m_RequestConfig and _StateConfig, so the edge-limited area is what gets summed.
                Rect r = new Rect(Math.Max(x - R, m_GetterConfig), Math.Min(x + R, m_RepositoryConfig), Math.Max(y - R, m_RequestConfig), Math.Min(y + R, _StateConfig));
                Area += r.Area;
                // Iterates backwards over a copy-free list while appending; new entries land
                // beyond j and are not revisited in this pass.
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


        /// <summary>
        /// Splits one boundary row (dir 0/1) or column (dir 2/3) into runs where consecutive active
        /// fasteners are at most 2R apart along that axis. Returns null when PrepareIssuer(560)
        /// holds.
        /// </summary>
        List<List<int>> QueryStub(int dir, double R, double[] useFactor)
        {
            if (AnnotationInterpreter.PrepareIssuer(560))
                return null;
            List<List<int>> ret = new List<List<int>>();
            List<int> li = null;
            double c;
            int cnt, index0, i, j = -1;
            if (dir <= 1)
            {
                cnt = m_AdapterConfig.n1;
                index0 = dir == 0 ? 0 : m_AdapterConfig.n2 - 1;

            }
            else
            {
                cnt = m_AdapterConfig.n2;
                index0 = dir == 2 ? 0 : m_AdapterConfig.n1 - 1;
            }
            for (i = 0; i < cnt; i++)
            {
                int index = dir <= 1 ? m_AdapterConfig.FastenerIndex(index0, i) : m_AdapterConfig.FastenerIndex(i, index0);
                // A null useFactor keeps every fastener; otherwise only those strictly above
                // _ContainerFacade take part, so a NaN factor is skipped.
                if (useFactor != null && !(useFactor[index] > _ContainerFacade)) continue;
                if (j == -1)
                {
                    li = new List<int>();
                    li.Add(index);
                    j = index;
                }
                else
                {
                    c = dir <= 1 ? m_AdapterConfig.Positions[index].X - m_AdapterConfig.Positions[j].X : m_AdapterConfig.Positions[index].Y - m_AdapterConfig.Positions[j].Y;

                    // The gap is measured from the last kept fastener, so a skipped fastener does
                    // not break a run.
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
            if (j != -1)
            {
                ret.Add(li);
            }
            return ret;
        }


        /// <summary>
        /// One-dimensional form of LogoutStub along X for dir 0/1 and along Y for dir 2/3. selected
        /// is taken as ordered along that axis, so its first and last entries are the ends of the
        /// run.
        /// </summary>
        void UpdateStub(List<int> selected, int dir, double R, double[] useFactor, out int cnt, out double s_min, out double a_real, out double dc, out double sum_e)
        {
            if (AnnotationInterpreter.PrepareIssuer(564)) {
                double _xa = 0, _xea = 0;
                sum_e = 0;
                cnt = 0;
                foreach (int i in selected)
                {
                    cnt++;
                    var x = dir <= 1 ? m_AdapterConfig.Positions[i].X : m_AdapterConfig.Positions[i].Y;
                    var e = useFactor[i];
                    _xa += x;
                    _xea += x * e;
                    sum_e += e;
                }
                _xa /= cnt;
                _xea /= sum_e;
                dc = Math.Abs(_xea - _xa);
                var s = selected[0];
                var e1 = selected[cnt - 1];
                double x0, x1;
                double dx0, dx1, t0, t1;
                if (dir <= 1)
                {
                    x0 = m_AdapterConfig.Positions[s].X;
                    x1 = m_AdapterConfig.Positions[e1].X;
                    dx0 = x0 - m_GetterConfig;
                    dx1 = m_RepositoryConfig - x1;
                    t0 = x0 - m_WrapperConfig;
                    t1 = structConfig - x1;
                }
                else
                {
                    x0 = m_AdapterConfig.Positions[s].Y;
                    x1 = m_AdapterConfig.Positions[e1].Y;
                    dx0 = x0 - m_RequestConfig;
                    dx1 = _StateConfig - x1;
                    t0 = x0 - _ObjectConfig;
                    t1 = identifierConfig - x1;
                }
                // The real length is the span of the run plus, at each end, the edge distance
                // capped at 2R. Example: span 200, edges 50 and 400, R 150 gives 200 + 50 + 300 =
                // 550.
                a_real = x1 - x0 + Math.Min(dx0, 2 * R) + Math.Min(dx1, 2 * R);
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
