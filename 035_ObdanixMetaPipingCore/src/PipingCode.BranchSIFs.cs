/*
 * Computes tee branch geometry and stress-intensification factors, applies user-entered SIF
 * values, and copies branch-end stresses across tee connections. BranchReinforcedThickness works
 * out an effective reinforced thickness, either from raw values or from a Tee. BFWeldolet,
 * BFSweepolet and WRC360 each read a Tee's run and branch sizes and return their factors through
 * out parameters. ApplyUserDefinedSIFs writes into this.SIFs, indexed by element index, end slot
 * (0, 1, or 2 for body) and position in SIFList. ExtendBranchStresses edits a flat array that
 * holds two blocks of nbStresses values per element, start end first.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core;

public partial class PipingCode : CalculationCode
{
    #region Branch reinforcement

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void BranchReinforcedThickness(double    Tr,       double    db,    double    Tbp,       double TbGeo,
        double rpGeo,
        double L1Geo,    bool      taper, out double tn, out double Tb, out double rp, out double y, out double L1,
        bool   useL1Geo  = false,   bool      useTbp = false)
    {
        // Geometric inputs are copied to the outputs first, so each branch below only overrides
        // what it derives; y stays 0 unless the taper path runs.
        Tb = TbGeo;
        rp = rpGeo;
        L1 = L1Geo;
        y  = 0;

        // With no reinforcement given, the plain branch wall is used and rp falls back to the
        // branch outside radius, e.g. db=0.2 gives rp=0.1.
        if (Tb == 0 && rp == 0)
        {
            Tb = Tbp;
            tn = Tbp;
            rp = db / 2;
            return;
        }

        // When both are given they are taken as they are, and L1 is left unchanged.
        if (Tb != 0 && rp != 0)
        {
            tn = Tb;
            return;
        }

        if (taper)
        {
            // The taper path sets y to the radial reach of the reinforcement beyond the branch
            // radius and replaces Tb with Tbp + 2y/3. For example, db=0.2, Tbp=0.01, Tb=0.02, rp=0
            // gives rp=0.11, y=0.01 and Tb≈0.0167.
            if (rp == 0)
                rp = db / 2 - Tbp + Tb;
            y  = rp - db / 2;
            Tb = Tbp + 2.0 * y / 3.0;
            tn = Tb;
            // rp is moved along the taper line by Tr/2. The taper angle beta is in degrees, and
            // above 30 degrees tn becomes Tbp + 0.385·L1. This uses L1 after it is shortened,
            // unless useL1Geo keeps the geometric value.
            if (L1 > Tr / 2)
            {
                rp = db / 2 + (y / L1) * (L1 - Tr / 2);
                double beta = Math.Atan(y / L1) * 180 / Math.PI;
                if (!useL1Geo) L1 = L1 - Tr / 2;
                if (beta > 30.0)
                    tn = Tbp + 0.385 * L1;
            }
        }
        else
        {
            // Whichever of Tb or rp is zero is derived from the other, so that rp - db/2 always
            // equals Tb - Tbp.
            if (Tb != 0)
                rp = db / 2 - Tbp + Tb;
            else
                Tb = rp - db / 2 + Tbp;
            double d = useTbp ? db - Tbp : db - 2.0 * Tbp + Tb;
            // Tb counts only when L1 reaches 0.5·sqrt(d·Tb). For example, d=0.2 and Tb=0.02 need
            // L1 ≥ about 0.0316; otherwise the plain branch wall Tbp is used.
            tn = L1 >= 0.5 * Math.Sqrt(d * Tb) ? Tb : Tbp;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void BranchReinforcedThickness(Tee tee, out double tn, out double Tb, out double rp, out double y,
        out double L1,
        bool useGeomL1 = false, bool useTbp = false)
    {
        // The run's thickness becomes Tr, and tee.TN and tee.RP serve as the geometric Tb and rp.
        BranchReinforcedThickness(tee.Run1.Thickness, tee.Branch.Diameter, tee.Branch.Thickness, tee.TN, tee.RP,
            tee.L1, tee.Taper, out tn, out Tb,
            out rp, out y, out L1, useGeomL1, useTbp);
    }

    #endregion

    #region Pipe Weldolets

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void BFWeldolet(Tee tee, out double ib, out double ir, out double B2b, out double B2r)
    {
        double Toh = tee.Run1.Diameter;
        double Th = tee.Run1.Thickness;
        double Db = tee.Branch.Diameter;
        double Tb = tee.Branch.Thickness;
        // rp is resolved by the same rule as the non-taper path above, with the plain outside
        // radius when neither value is set.
        double rp = tee.RP != 0 ? tee.RP :
            tee.TN != 0 ? Db / 2 - Tb + tee.TN : Db / 2;
        // di and doh are mean radii, (outside diameter − thickness)/2.
        double di = (Db - Tb) / 2;
        double doh = (Toh - Th) / 2;
        double h = 3.3 * Th / doh;

        // Both in-plane and out-of-plane factors share this value, which never drops below 1.
        ir  = Math.Max(0.9 / Math.Pow(h, 2.0 / 3.0), 1);
        ib  = ir;
        // Dividing by rp means a wider reinforcement radius lowers B2b, down to a floor of 1.
        B2b = Math.Max(1.5 * Math.Pow(doh / Th, 2.0 / 3.0) * Math.Sqrt(di / doh) * (Tb   / Th) * (di / rp),
            1);
        B2r = Math.Max(0.8625 * Math.Pow(di / Tb, 0.25), 1);
    }

    #endregion

    #region Pipe Sweepolets

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void BFSweepolet(Tee    tee, out double ib,    out double ir,    out double B1,    out double C1,
        out double K1,
        out double B2b,    out double C2b,    out double K2b,   out double B2r,   out double C2r,   out double K2r,
        out double C3, out double C3P,    out double K3)
    {
        double Toh = tee.Run1.Diameter;
        double Th = tee.Run1.Thickness;
        double Db = tee.Branch.Diameter;
        double Tb = tee.Branch.Thickness;
        bool flush = tee.Type == TeeType.SweepoletFlush;
        double di = (Db - Tb) / 2;
        double doh = (Toh - Th) / 2;
        // Flush sweepolets use smaller constants throughout (rfh, K1, K2b, K2r and the ib floor).
        double rfh = flush ? 1.0 : 1.6;
        // h2 rises by 0.05 for each unit di/0.0254 exceeds 3, and is floored at 1; di=0.1016 gives
        // a ratio of 4 and h2=1.05.
        double h2 = 1 + 0.05 * (di / 0.0254 - 3);
        if (h2 < 1)
            h2 = 1;

        B1 = 1;
        C1 = Math.Max(1.1 * Math.Sqrt((di / doh) * Math.Sqrt(2 * doh / Th)) * h2, 2);
        K1 = (flush ? 1.45 : 2.4);
        // The K1 floor is 3.4/C1 for small branch-to-run ratios and 6/C1 otherwise.
        if (di / doh <= 0.5)
            K1 = Math.Max(K1, 3.4 / C1);
        else
            K1 = Math.Max(K1, 6 / C1);

        C2b = 0.9 * Math.Pow(doh / Th, 2.0 / 3.0) * Math.Sqrt(di / doh) * (Tb / Th) * h2;
        // B2b is taken from C2b before C2b is raised to 1.5, so the order of these lines changes
        // the results.
        B2b = Math.Max(0.75 * C2b, 1);
        if (C2b < 1.5)
            C2b = 1.5;
        K2b = flush ? Math.Max(1, 1.7 / C2b) : Math.Max(1.6, 2 / C2b);

        ib = (0.45 * Math.Pow(doh / Th, 2.0 / 3.0)) * Math.Sqrt(di / doh) * (Tb / Th) * rfh * h2;
        ib = flush ? Math.Max(ib, 0.85) : Math.Max(ib, 1);

        // The same order applies here: B2r comes from C2r before the floor. For di/doh ≤ 0.5, C2r
        // is also scaled by that ratio and floored at 1 instead of 1.5.
        C2r = 0.8 * Math.Pow(doh / Th, 2.0 / 3.0) * h2;
        if (di / doh <= 0.5)
        {
            C2r = C2r * (di / doh);
            B2r = Math.Max(0.75 * C2r, 1);
            if (C2r < 1)
                C2r = 1.0;
            K2r = Math.Max(2, 3 / C2r);
        }
        else
        {
            B2r = Math.Max(0.75 * C2r, 1);
            if (C2r < 1.5)
                C2r = 1.5;
            K2r = flush ? Math.Max(1, 3 / C2r) : Math.Max(0.5 + di / doh, 3 / C2r);
        }

        // The out-of-plane factor is set equal to the in-plane one, and the C3/K3 factors are
        // constants.
        ir  = ib;
        C3  = 1;
        C3P = 0.5;
        K3  = 1;
    }

    #endregion

    #region WRC 360

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void WRC360(Tee    tee, out double ib,    out double ir,    out double B1,    out double C1,
        out double K1,
        out double B2b,    out double C2b,    out double K2b,   out double B2r,   out double C2r,   out double K2r,
        out double C3, out double C3P,    out double K3)
    {
        double Oh = tee.Run1.Diameter;
        double Toh = tee.Run1.Thickness;
        double Db = tee.Branch.Diameter;
        double Tb = tee.Branch.Thickness;
        double TN = tee.TN;
        double RP = tee.RP;
        double R2 = tee.R2;
        double THETA = tee.Angle;
        // Missing TN or RP is filled in so that RP − Db/2 = TN − Tb, matching
        // BranchReinforcedThickness.
        if (TN == 0 && RP == 0)
        {
            TN = Tb;
            RP = Db / 2;
        }
        else if (TN == 0)
        {
            TN = RP - Db / 2 + Tb;
        }
        else if (RP == 0)
        {
            RP = Db / 2 - Tb + TN;
        }

        double Doh = Oh - Toh;
        double Dh = Db - Tb;
        double Rm = Doh / 2;
        double rm = Dh / 2;
        double r2;
        if (R2 != 0)
        {
            r2 = R2;
        }
        else
        {
            // A missing R2 adds a warning naming the tee's node. r2 then falls back to half of the
            // larger of the two wall thicknesses.
            Warnings.Add(AnnotationInterpreter.HiddenString(7584) + tee.Node.Name +
                         AnnotationInterpreter.HiddenString(7588));
            r2 = Math.Max(Toh / 2, Tb / 2);
        }

        // THETA goes to Math.Tan, so it is in radians. Below the threshold, pn grows with a
        // smaller angle, doubled when Dh/Doh ≥ 0.75.
        double pn = THETA < 1.553343
            ? 1 + Math.Pow(Math.Tan(THETA), -4.0 / 3.0) * (Dh / Doh < 0.75 ? 1 : 2)
            : 1;
        B1 = pn * 0.5;
        C1 = 1.40 * Math.Pow(Doh / Toh, 0.182) * Math.Pow(Dh / Doh, 0.367) * Math.Pow(Toh / TN, 0.382) *
             Math.Pow(TN / r2, 0.148) * (0.5 + 0.5 * pn);
        if (C1 < 1.2)
            C1 = 1.2;
        K1 = 2 * pn / (0.5 + 0.5 * pn);

        C2b = 1.5 * Math.Pow(Rm / Toh, 2.0 / 3.0) * Math.Sqrt(rm / Rm) * (Tb / Toh) * (rm / RP);
        // Above rm/Rm = 0.9, C2b blends linearly toward C2bLimit, which it reaches at ratio 1.0; a
        // ratio of 0.95 lands halfway.
        if (rm / Rm > 0.9)
        {
            double C2bLimit = 0.9 * Math.Pow(Rm / Toh, 2.0 / 3.0) * (rm / RP);
            C2b = C2b + (C2bLimit - C2b) * (rm / Rm - 0.9) / 0.1;
        }

        B2b = Math.Max(C2b * 0.5, 1);
        if (C2b < 1.5)
            C2b = 1.5;
        K2b = 1.0;

        // ib starts from the floored C2b. With R2 given it is halved with a floor of 1; without R2
        // it is floored at 2.1.
        ib = C2b;
        if (R2 != 0)
        {
            ib = ib / 2.0;
            if (ib < 1)
                ib = 1;
        }
        else if (ib < 2.1)
        {
            ib = 2.1;
        }

        C2r = 1.15 * Math.Pow(rm / TN, 0.25);
        B2r = Math.Max(0.75 * C2r, 1);
        if (C2r < 1.5)
            C2r = 1.5;
        K2r = 1.75;

        // ir follows the same pattern, except that the floor after halving is 1.5.
        ir = 0.8 * Math.Pow(Rm / Toh, 2.0 / 3.0) * (rm / Rm);
        if (R2 != 0)
        {
            ir = ir / 2.0;
            if (ir < 1.5)
                ir = 1.5;
        }
        else if (ir < 2.1)
        {
            ir = 2.1;
        }

        C3  = 1.8;
        C3P = 1;
        K3  = 1.7;
    }

    #endregion

    #region Resultant moment

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected double ResultantMoment(double[] forces)
    {
        // Only entries 3–5 are combined as a vector magnitude, so forces needs at least six
        // entries.
        return Math.Sqrt(forces[3] * forces[3] + forces[4] * forces[4] + forces[5] * forces[5]);
    }

    #endregion

    #region Calculation of user defined SIFs

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void ApplyUserDefinedSIFs()
    {
        // A name's position in this list becomes the third index of SIFs, so names and columns
        // stay aligned.
        List<string> sifNames = SIFList;

        foreach (UserSIF userSIF in model.UserSIFs)
        {
            Node nodeAt = userSIF.NodeAt;
            Node nodeAf = userSIF.NodeAf;
            Dictionary<string, double> values = userSIF.SIFs;
            for (int index = 0; index < sifNames.Count; ++index)
            {
                double sif;
                // Names missing from an entry leave the existing SIF values untouched.
                if (!values.TryGetValue(sifNames[index], out sif))
                    continue;

                // A body SIF writes slot 2 of every sub-element between the two nodes; if no
                // sub-element list is found, the value is skipped.
                if (userSIF.IsBodySIF)
                {
                    List<Element> subElements = model.FindSubElements(nodeAt, nodeAf);
                    if (subElements == null)
                        continue;
                    foreach (Element element in subElements)
                        this.SIFs[element.Index, 2, index] = sif;
                }
                else if (nodeAf != null)
                {
                    // With both nodes set, the end slot reported by FindSubElement picks which end
                    // gets the value.
                    model.FindSubElement(nodeAt, nodeAf, out Element element, out int end);
                    if (element != null) this.SIFs[element.Index, end, index] = sif;
                }
                else
                {
                    // With only NodeAt set, every element touching that node gets the value at
                    // that end. An element whose Node1 matches is written at end 0 only.
                    foreach (Element element in model.Elements)
                    {
                        if (element.Node1 == nodeAt)
                            this.SIFs[element.Index, 0, index] = sif;
                        else if (element.Node2 == nodeAt)
                            this.SIFs[element.Index, 1, index] = sif;
                    }
                }
            }
        }
    }

    #endregion

    #region Insersion of branches stresses into pipe stresses array

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void ExtendBranchStresses(int nbStresses, ref double[] stresses, bool extendToRuns = false)
    {
        // One buffer is reused for every tee and holds the chosen end block.
        double[] endStresses = new double[nbStresses];
        foreach (Tee tee in model.Tees.Values)
        {
            if (tee.Type == TeeType.NonStandard)
                continue;

            Pipe branch = tee.Branch;
            // element1 is the sub-element at the tee end. element2 is the first (or last) one
            // passing the pipe filter, searched from that same side.
            List<Element> elementList = model.SubElements[branch];
            Element element1;
            Element element2;
            int teeEnd;
            if (branch.Node1 == tee.Node)
            {
                element1 = elementList[0];
                element2 = elementList.Find(LookupFilters.Instance.IsPipe);
                teeEnd     = 0;
            }
            else
            {
                element1 = elementList[elementList.Count - 1];
                element2 = elementList.FindLast(LookupFilters.Instance.IsPipeFromEnd);
                teeEnd     = 1;
            }

            System.Array.Copy(stresses, element1.Index * nbStresses * 2, endStresses, 0, nbStresses);
            // The test always reads element1's start block. If its first value is zero, the end
            // block overwrites the start; otherwise the start overwrites the end. Either way, both
            // ends end up equal.
            if (endStresses[0] == 0.0)
            {
                System.Array.Copy(stresses, element1.Index * nbStresses * 2 + nbStresses, endStresses, 0, nbStresses);
                System.Array.Copy(endStresses, 0, stresses, element1.Index * nbStresses * 2, nbStresses);
            }
            else
            {
                System.Array.Copy(endStresses, 0, stresses, element1.Index * nbStresses * 2 + nbStresses, nbStresses);
            }

            // The chosen block is written to the other located element at the tee-side end (teeEnd),
            // so it carries the same stresses there.
            System.Array.Copy(endStresses, 0, stresses, element2.Index * nbStresses * 2 + teeEnd * nbStresses, nbStresses);

            if (!extendToRuns)
                continue;

            // Runs get the same block at their ends touching the tee node. A run element that is
            // not found would fail on .Index.
            model.FindSubElement(tee.Run1, tee.Node, out Element run1Element, out int run1End);
            model.FindSubElement(tee.Run2, tee.Node, out Element run2Element, out int run2End);
            System.Array.Copy(endStresses, 0, stresses, run1Element.Index * nbStresses * 2 + run1End * nbStresses, nbStresses);
            System.Array.Copy(endStresses, 0, stresses, run2Element.Index * nbStresses * 2 + run2End * nbStresses, nbStresses);
        }
    }

    #endregion
}
