/*
 * Computes stress intensification factors and section properties for the piping elements governed
 * by this code, then turns solver forces into code stresses, allowables and ratios for each
 * load-case equation. CalculateSIFs fills the shared arrays SIFs, Z, Zc, A, Ac, Ai, Aic and Dot in
 * several passes: straight elements with their end joints, then tee legs, then user-defined SIFs,
 * then a branch modulus adjustment. Those arrays must be filled before CalculateThermalStress or
 * CalculateStresses reads them, and DisposeSIFs drops them. Below Edition 4 the stresses are
 * moment terms plus a separate pressure term; from Edition 4 on, axial, bending and torsion are
 * combined in one formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// EN13480 code
    /// </summary>
    public class EN13480Code : PipingCode
    {
        /// <summary>
        /// Passes every option to the base constructor, then appends two names to SIFList.
        /// CalculateSIFs uses SIFList.Count as the size of the last SIFs dimension and writes
        /// indices 0 and 1 of it, so both entries must stay in this order.
        /// </summary>
        public EN13480Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : base(code, edition, pressureStiffening, branchModeling)
        {
            // The SIF slots, in the order CalculateSIFs fills them: in-plane and out-of-plane.
            SIFList.AddRange(new[] { "ii", "io" });
        }

        #region Construction & Destruction (shared)

        const int recordAccount = 0;
        const int serverAccount = 1;

        /// <summary>
        /// Material types above this value are not handled by the code
        /// </summary>
        const int MaxSupportedMaterialType = 9;

        #region Protected data members

        /// <summary>
        /// Per element and per end (column 0 = Node1 end, 1 = Node2 end), the section modulus
        /// worked out from the outside diameter reduced by twice Section.Corrosion and the inside
        /// diameter enlarged by twice Section.Erosion. The sustained and occasional equations from
        /// Edition 4 on divide by this value instead of Z.
        /// </summary>
        protected double[,] Zc;
        /// <summary>
        /// Per element and per end, the metal area pi*(od^2 - id^2)/4 of the nominal section; for
        /// example od 100 and id 90 give 1900*pi/4, about 1492.3.
        /// </summary>
        protected double[,] A;
        /// <summary>
        /// Same area formula as A but built from the corrosion- and erosion-adjusted diameters;
        /// CalculateStresses pairs it with Zc.
        /// </summary>
        protected double[,] Ac;
        /// <summary>
        /// Per element and per end, the bore area pi*id^2/4 of the nominal section. From Edition 4
        /// on, equation '6' multiplies it by pressure to add a pressure thrust to the axial force.
        /// </summary>
        protected double[,] Ai;
        /// <summary>
        /// Bore area from the erosion-enlarged inside diameter. From Edition 4 on, equations '2',
        /// '3' to '5', '8' and '9' multiply it by pressure for the axial force.
        /// </summary>
        protected double[,] Aic;
        /// <summary>
        /// Per element and per end, the factor that CalculateStresses multiplies by pressure to get
        /// the pressure stress below Edition 4; it is either od/(4t) or id^2/(od^2 - id^2) + 0.5,
        /// depending on model.SimplePressureStress.
        /// </summary>
        protected double[,] Dot;

        /// <summary>
        /// This function disposes the stress intensification factors and section properties
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DisposeSIFs()
        {
            // Releases the same eight arrays that CalculateSIFs allocates, so CalculateSIFs must
            // run again before any stress routine reads them.
            SIFs = null;
            Z = null;
            Zc = null;
            A = null;
            Ac = null;
            Ai = null;
            Aic = null;     
            Dot = null;
        }
        #endregion
        #endregion

        #region SIF calculations
        /// <summary>
        /// This function computes the SIFs and the section properties of all elements
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CalculateSIFs()
        {
            // The third SIFs dimension follows SIFList; the code below writes only indices 0
            // (in-plane) and 1 (out-of-plane).
            int nbMax = SIFList.Count;
            // SIFs is laid out as [element, slot, direction]: slots 0 and 1 are the two element
            // ends, slot 2 is the element body. Every array here is sized by model.Elements.Count
            // and indexed by Element.Index. Elements that none of the passes below reach keep
            // zeros, and a zero in-plane factor later makes the stress routines skip that slot.
            SIFs = new double[model.Elements.Count, 3, nbMax];
            Z = new double[model.Elements.Count, 2];
            Zc = new double[model.Elements.Count, 2];
            A = new double[model.Elements.Count, 2];
            Ac = new double[model.Elements.Count, 2];
            Ai = new double[model.Elements.Count, 2];
            Aic = new double[model.Elements.Count, 2];
            Dot = new double[model.Elements.Count, 2];

            // Scratch rows for one element: rows 0 and 1 are the ends, row 2 the body. The array
            // is reused across elements and not cleared between them.
            double[,] SifStore = new double[3, nbMax];
            // Scratch section properties, index 0 for the Node1 end and 1 for the Node2 end. Index
            // 1 copies index 0 unless the element is a reducer, which recomputes it from Section2.
            double[] modulus = new double[2];
            double[] modulusC = new double[2];
            double[] area = new double[2];
            double[] areaC = new double[2];
            double[] insideArea = new double[2];
            double[] insideAreaC = new double[2];
            double[] pressureFactor = new double[2];
            // Keeps the unsupported-material warning to one entry per call, however many elements
            // trip it.
            bool warned = false;

            // The first pass covers pipes, branches, bends and reducers. Tee legs are revised in
            // the next pass, after their element-level values are set here.
            foreach (Piping item in model.Elements.Where(e => e is Pipe || e is Branch || e is Bend || e is Reducer))
            {
                // An element bound to another code is left to that code; a null PipingCode counts
                // as this code.
                if (item.PipingCode != null && item.PipingCode != this)
                    continue;
                // Material types above MaxSupportedMaterialType get no SIFs or section properties
                // here and keep zeros; CalculateStresses and CalculateThermalStress apply the same
                // test and skip them.
                if ((int)item.Material.Type > MaxSupportedMaterialType)
                {
                    if (warned)
                        continue;
                    warned = true;
                    Warnings.Add(AnnotationInterpreter.HiddenString(7084));
                    continue;
                }

                // Example: od 100 and t 5 give id 90; a Section.Corrosion of 1 gives odc 98, and a
                // Section.Erosion of 0.5 gives idc 91.
                double t = item.Thickness;
                double od = item.OutsideDiameter;
                double id = od - 2 * t;
                double odc = od - 2 * item.Section.Corrosion;
                double idc = id + 2 * item.Section.Erosion;

                // Hollow circle modulus pi*(od^4 - id^4)/(32*od). With od 100 and id 90: (1e8 -
                // 6.561e7)*pi/3200 = about 33,762. A fillet weld below can lower it per end, so
                // both ends start from this value.
                modulus[0] = Math.PI * (Math.Pow(od, 4.0) - Math.Pow(id, 4.0)) / (32 * od);
                modulusC[0] = Math.PI * (Math.Pow(odc, 4.0) - Math.Pow(idc, 4.0)) / (32 * odc);
                modulus[1] = modulus[0];
                modulusC[1] = modulusC[0];
                area[0] = Math.PI * (Math.Pow(od, 2.0) - Math.Pow(id, 2.0)) / 4;
                areaC[0] = Math.PI * (Math.Pow(odc, 2.0) - Math.Pow(idc, 2.0)) / 4;
                area[1] = area[0];
                areaC[1] = areaC[0];
                insideArea[0] = Math.PI * Math.Pow(id, 2.0) / 4;
                insideAreaC[0] = Math.PI * Math.Pow(idc, 2.0) / 4;
                insideArea[1] = insideArea[0];
                insideAreaC[1] = insideAreaC[0];
                // With SimplePressureStress the factor is od/(4t), 100/5/4 = 5 in the example;
                // otherwise id^2/(od^2 - id^2) + 0.5 = 8100/1900 + 0.5, about 4.763. The t used is
                // the nominal thickness, not the corroded one.
                pressureFactor[0] = model.SimplePressureStress ? od / t / 4 : id * id / (od * od - id * id) + 0.5;
                pressureFactor[1] = pressureFactor[0];

                // Sets the joint SIF for each end from that end's node; the in-plane value is
                // copied to out-of-plane at the bottom of the loop.
                for (int end = 0; end < 2; end++)
                {
                    Node node = end == 0 ? item.Node1 : item.Node2;
                    // A zero Node.Mismatch is replaced by the fixed value 0.00079375 here, so the
                    // as-welded and tapered formulas never see zero mismatch.
                    double mismatch = node.Mismatch != 0 ? node.Mismatch : 0.00079375;

                    // At the Node2 end of a reducer, t, od and id are overwritten with Section2
                    // values before the joint switch. The switch at that end therefore uses the
                    // second section's thickness and diameter in its formulas and fillet modulus.
                    if (end == 1)
                    {
                        Reducer reducer = item as Reducer;
                        if (reducer != null)
                        {
                            t = reducer.Section2.Thickness;
                            od = reducer.Section2.Diameter;
                            id = od - 2 * t;
                            modulus[1] = Math.PI * (Math.Pow(od, 4.0) - Math.Pow(id, 4.0)) / (32 * od);
                            odc = od - 2 * reducer.Section2.Corrosion;
                            idc = id + 2 * reducer.Section2.Erosion;
                            modulusC[1] = Math.PI * (Math.Pow(odc, 4.0) - Math.Pow(idc, 4.0)) / (32 * odc);
                            area[1] = Math.PI * (Math.Pow(od, 2.0) - Math.Pow(id, 2.0)) / 4;
                            areaC[1] = Math.PI * (Math.Pow(odc, 2.0) - Math.Pow(idc, 2.0)) / 4;
                            insideArea[1] = Math.PI * Math.Pow(id, 2.0) / 4;
                            insideAreaC[1] = Math.PI * Math.Pow(idc, 2.0) / 4;
                            pressureFactor[1] = model.SimplePressureStress ? od / t / 4 : id * id / (od * od - id * id) + 0.5;
                        }
                    }

                    // Generated nodes get zero SIFs at that end, and the copy into row 1 is
                    // skipped by the continue. With a zero in-plane SIF the end term drops out of
                    // the thermal and code stress routines.
                    if (node.IsGenerated)
                    {
                        SifStore[end, 0] = 0;
                        SifStore[end, 1] = 0;
                        continue;
                    }
                    // Joint types not listed here write nothing into the scratch row.
                    switch (node.JointType)
                    {
                        case JointType.None:
                        case JointType.ButtWeldFlush:
                            SifStore[end, 0] = 1;
                            break;
                        case JointType.ButtWeldAsWelded:
                        case JointType.CappedEnd:
                            // As-welded butt welds and capped ends get 1 only when t is at least
                            // 0.005 and mismatch is at most a tenth of t; otherwise 1.8. Example:
                            // t 0.006 allows 0.0006, so the default mismatch 0.00079375 gives 1.8;
                            // t 0.01 allows 0.001 and gives 1.
                            SifStore[end, 0] = t >= 0.005 && mismatch <= 0.1 * t ? 1 : 1.8;
                            break;
                        case JointType.FilletWeld:
                        case JointType.FullFilletWeld:
                            // Fillet welds get 2.1 and full fillet welds 1.3. A nonzero
                            // FilletLength caps both moduli of this end at pi*od^2*FilletLength;
                            // with od 100 and length 2 the cap is about 62,832, above 33,762, so
                            // nothing changes.
                            SifStore[end, 0] = node.JointType == JointType.FilletWeld ? 2.1 : 1.3;
                            if (node.FilletLength != 0)
                            {
                                double filletModulus = Math.PI * Math.Pow(od, 2.0) * node.FilletLength;
                                modulus[end] = Math.Min(modulus[end], filletModulus);
                                modulusC[end] = Math.Min(modulusC[end], filletModulus);
                            }
                            break;
                        case JointType.TaperedAsWelded:
                        case JointType.OneThirdSlopeAsWelded:
                            // Tapered or one-third-slope as-welded joints use 1.3 + 0.0036*od/t +
                            // 3.6*mismatch/t, capped at 1.9. With od/t = 20 and mismatch/t = 0.1:
                            // 1.3 + 0.072 + 0.36 = 1.732.
                            SifStore[end, 0] = Math.Min(1.3 + 0.0036 * od / t + 3.6 * mismatch / t, 1.9);
                            break;
                        case JointType.TaperedFlush:
                        case JointType.OneThirdSlopeFlush:
                            // Flush tapered joints drop the mismatch term: with od/t = 20 the
                            // result is 1.372, still capped at 1.9.
                            SifStore[end, 0] = Math.Min(1.3 + 0.0036 * od / t, 1.9);
                            break;
                        default:
                            break;
                    }
                    // End joints use one factor for both directions.
                    SifStore[end, 1] = SifStore[end, 0];
                }

                // The body SIF of a bend comes from the shared bend routine as the out-of-plane
                // value. For a smooth bend, in-plane is max(0.75*out/0.9, 1), so an out-of-plane
                // value of 2.7 gives 2.25; a miter bend uses the same value for both.
                Bend bend = item as Bend;
                if (bend != null)
                {
                    SifStore[2, 1] = PipingCode.StdBendSIF(bend);
                    SifStore[2, 0] = !bend.Miter ? Math.Max(0.75 * SifStore[2, 1] / 0.9, 1) : SifStore[2, 1];
                }
                else
                {
                    // Straight pipes and branch elements have a body SIF of 1 in both directions.
                    Reducer reducer = item as Reducer;
                    if (reducer == null)
                    {
                        SifStore[2, 0] = 1;
                        SifStore[2, 1] = 1;
                    }
                    else
                    {
                        double t1 = reducer.Section.Thickness;
                        double d1 = reducer.Section.Diameter;
                        double t2 = reducer.Section2.Thickness;
                        double d2 = reducer.Section2.Diameter;
                        // The diameter-to-thickness ratio comes from the smaller-diameter section;
                        // equal diameters use Section. A zero Angle is read as 60.
                        double ratio = d2 < d1 ? d2 / t2 : d1 / t1;
                        double angle = reducer.Angle == 0 ? 60 : reducer.Angle;
                        // The body SIF is 0.5 + 0.01*angle*sqrt(ratio), clamped to the range 1 to
                        // 2. With angle 60 and ratio 4: 0.5 + 0.6*2 = 1.7; ratio 25 gives 3.5,
                        // clamped to 2.
                        SifStore[2, 0] = Math.Max(Math.Min(0.5 + 0.01 * angle * Math.Sqrt(ratio), 2), 1);
                        SifStore[2, 1] = SifStore[2, 0];
                    }
                }

                // Copies the three scratch rows into the element's slots, ends first and body
                // last.
                for (int k = 0; k < 3; k++)
                {
                    SIFs[item.Index, k, 0] = SifStore[k, 0];
                    SIFs[item.Index, k, 1] = SifStore[k, 1];
                }
                // Per-end properties go in after the joint switch, so a fillet-weld cap on the
                // modulus is kept.
                for (int end = 0; end < 2; end++)
                {
                    Z[item.Index, end] = modulus[end];
                    Zc[item.Index, end] = modulusC[end];
                    A[item.Index, end] = area[end];
                    Ac[item.Index, end] = areaC[end];
                    Ai[item.Index, end] = insideArea[end];
                    Aic[item.Index, end] = insideAreaC[end];
                    Dot[item.Index, end] = pressureFactor[end];
                }
            }

            // The second pass overwrites the end SIFs of the three legs meeting at each tee node.
            // NonStandard tees, tees whose branch material is above the supported type and
            // branches bound to another code are skipped without a warning, and keep their
            // first-pass values.
            foreach (KeyValuePair<Node, Tee> item in model.Tees)
            {
                Tee tee = item.Value;
                if (tee.Type == TeeType.NonStandard)
                    continue;
                if ((int)tee.Branch.Material.Type > MaxSupportedMaterialType)
                    continue;
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    continue;

                Node node = item.Key;
                double runThickness = tee.Run1.Thickness;
                // Mean diameters here are diameter minus one thickness; the run values come from
                // Run1 alone and are applied to both run legs.
                double runMeanDiameter = tee.Run1.Diameter - runThickness;
                double branchThickness = tee.Branch.Thickness;
                double branchDiameter = tee.Branch.Diameter;
                double branchMeanDiameter = branchDiameter - branchThickness;
                double runOut = 1, runIn = 1, branchOut = 1, branchIn = 1;
                double branchModulus = 0, runModulus = 0;

                // Branch connections derive an effective branch thickness and mean diameter from
                // TN, RP and the Taper flag, while keeping the nominal branch values for the SIF
                // formulas.
                if (tee.Type == TeeType.BranchConnection)
                {
                    double nominalMeanDiameter = branchMeanDiameter;
                    double nominalThickness = branchThickness;
                    double length = tee.L1;
                    double rp = tee.RP;
                    double tn = tee.TN;
                    double r2 = tee.R2;
                    double taper = 0;
                    // With TN and RP both zero the nominal values stand; with both set, thickness
                    // is TN and the mean diameter is 2*RP - TN.
                    if (tn == 0 && rp == 0)
                    {
                        branchThickness = nominalThickness;
                        branchMeanDiameter = nominalMeanDiameter;
                    }
                    else if (tn != 0 && rp != 0)
                    {
                        branchThickness = tn;
                        branchMeanDiameter = 2 * rp - branchThickness;
                    }
                    else if (tee.Taper)
                    {
                        // With a taper, the taper amount is TN minus nominal thickness, or RP
                        // minus half the branch diameter when TN is zero. Two thirds of it is
                        // added to the thickness, and the mean diameter becomes the full branch
                        // diameter.
                        taper = tn != 0 ? tn - nominalThickness : rp - branchDiameter / 2;
                        branchThickness = nominalThickness + 2 * taper / 3;
                        branchMeanDiameter = branchDiameter;
                        // Warns when the taper slope atan(taper/L1) exceeds 30 degrees, for
                        // example taper 3 over L1 4 is about 36.9 degrees; a zero L1 skips the
                        // check. The calculation continues either way.
                        if (length != 0 && Math.Atan(taper / length) * 180 / Math.PI > 30)
                            Warnings.Add(AnnotationInterpreter.HiddenString(7088) + node.Name);
                    }
                    else
                    {
                        // Only one of TN or RP is set and there is no taper: the missing quantity
                        // is derived from the other and the nominal branch size.
                        branchThickness = tn != 0 ? tn : rp - branchDiameter / 2 + nominalThickness;
                        branchMeanDiameter = rp != 0 ? 2 * rp - branchThickness : nominalMeanDiameter - nominalThickness + branchThickness;
                    }
                    // Warns when the nominal branch-to-run mean diameter ratio exceeds 0.5 or the
                    // run mean diameter over thickness exceeds 100; the SIFs are still computed.
                    if (nominalMeanDiameter / runMeanDiameter > 0.5 || runMeanDiameter / runThickness > 100)
                        Warnings.Add(AnnotationInterpreter.HiddenString(7092) + node.Name);
                    // The threshold for R2 is half the largest of the effective branch thickness,
                    // nominal thickness plus taper, and run thickness.
                    double limit = Math.Max(Math.Max(branchThickness, nominalThickness + taper), runThickness) / 2;
                    // Example: run mean diameter 200 and thickness 10 give (200/20)^(2/3), about
                    // 4.64; with a nominal branch mean diameter of 95 this is 0.4*4.64*0.475,
                    // about 0.88. If R2 reaches the limit the run SIF becomes max(0.88, 1.5) =
                    // 1.5, otherwise max(1.76, 2.1) = 2.1.
                    runIn = 0.4 * Math.Pow(runMeanDiameter / (2 * runThickness), 0.6666666666666666) * nominalMeanDiameter / runMeanDiameter;
                    runIn = r2 >= limit ? Math.Max(runIn, 1.5) : Math.Max(2 * runIn, 2.1);
                    runOut = runIn;
                    // The branch SIF scales with the same run slenderness term, the root of the
                    // diameter ratio, the thickness ratio and nominal over effective branch size,
                    // and is floored at 1.5.
                    branchIn = Math.Max(1.5 * Math.Pow(runMeanDiameter / (2 * runThickness), 0.6666666666666666) * Math.Pow(nominalMeanDiameter / runMeanDiameter, 0.5) * (nominalThickness / runThickness) * (nominalMeanDiameter / (branchMeanDiameter + branchThickness)), 1.5);
                    branchOut = branchIn;
                    // Below Edition 4 the tee legs get a modulus of pi*d^2*t/4 from mean diameter
                    // and thickness; the code writes these into Z for the legs after the SIFs.
                    if (Edition < 4)
                    {
                        branchModulus = Math.PI * Math.Pow(nominalMeanDiameter, 2.0) * nominalThickness / 4;
                        runModulus = Math.PI * Math.Pow(runMeanDiameter, 2.0) * runThickness / 4;
                    }
                }
                else
                {
                    // The remaining tee types share one formula, 0.9/h^(2/3), and differ only in
                    // how h is derived from run thickness and mean radius.
                    double h = 0;
                    double runRadius = runMeanDiameter / 2;
                    if (tee.Type == TeeType.WeldingTee || tee.Type == TeeType.WeldedInContourInsert)
                    {
                        // Welding tees and contour inserts use h = 4.4*T/r. From Edition 4 on, h
                        // drops to 3.1*T/r when RX is below an eighth of the branch mean diameter
                        // or TN is below 1.5 times the run thickness.
                        h = 4.4 * runThickness / runRadius;
                        if (Edition >= 4 && (tee.RX < branchMeanDiameter / 8 || tee.TN < 1.5 * runThickness))
                            h = 3.1 * runThickness / runRadius;
                    }
                    else if (tee.Type == TeeType.Fabricated)
                    {
                        double pad = Math.Min(tee.PD, runThickness);
                        // The fabricated tee pad is capped at the run thickness. A zero pad gives
                        // h = T/r; otherwise h = (T + pad/2)^2.5/(r*T^1.5).
                        h = pad == 0 ? runThickness / runRadius : Math.Pow(runThickness + pad / 2, 2.5) / runRadius / Math.Pow(runThickness, 1.5);
                    }
                    else if (tee.Type == TeeType.ExtrudedOutlet)
                    {
                        h = (1 + tee.RX / runRadius) * runThickness / runRadius;
                    }
                    else if (tee.Type == TeeType.BranchWeldedOnFitting)
                    {
                        h = 3.3 * runThickness / runRadius;
                    }
                    else
                    {
                        // An unrecognised tee type only warns; the legs keep their first-pass SIFs
                        // and Z.
                        Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(4520), tee.Type, node.Name));
                        continue;
                    }
                    // Example: T 10 and r 95 give h = 4.4*10/95, about 0.463. Then h^(2/3) is
                    // about 0.599, so in-plane is about 1.50 and out-of-plane 0.75*1.50 + 0.25,
                    // about 1.38. Both are then floored at 1.
                    runIn = 0.9 / Math.Pow(h, 0.6666666666666666);
                    runOut = 0.75 * runIn + 0.25;
                    // From Edition 4 on, a branch welded on a fitting uses the in-plane value for
                    // out-of-plane as well.
                    if (tee.Type == TeeType.BranchWeldedOnFitting && Edition >= 4)
                        runOut = runIn;
                    if (runIn < 1)
                        runIn = 1;
                    if (runOut < 1)
                        runOut = 1;
                    // For these tee types the branch leg uses the run leg factors.
                    branchIn = runIn;
                    branchOut = runOut;
                }

                Element element;
                int sub;
                // FindSubElement returns the element that has this leg at the node, and which of
                // its two ends touches it. That end index selects the SIF slot and Z column
                // written below.
                model.FindSubElement(tee.Run1, node, out element, out sub);
                SIFs[element.Index, sub, 0] = runIn;
                SIFs[element.Index, sub, 1] = runOut;
                if (tee.Type == TeeType.BranchConnection && Edition < 4)
                    Z[element.Index, sub] = runModulus;

                model.FindSubElement(tee.Run2, node, out element, out sub);
                SIFs[element.Index, sub, 0] = runIn;
                SIFs[element.Index, sub, 1] = runOut;
                if (tee.Type == TeeType.BranchConnection && Edition < 4)
                    Z[element.Index, sub] = runModulus;

                model.FindSubElement(tee.Branch, node, out element, out sub);
                SIFs[element.Index, sub, 0] = branchIn;
                SIFs[element.Index, sub, 1] = branchOut;
                // Zeroing the branch body slot makes the stress routines drop the body term for
                // the branch element, so only its end factors govern.
                SIFs[element.Index, 2, 0] = 0;
                SIFs[element.Index, 2, 1] = 0;
                // Below Edition 4 the branch connection moduli from above replace Z at the three
                // tee ends; Zc is left as computed in the first pass.
                if (tee.Type == TeeType.BranchConnection && Edition < 4)
                    Z[element.Index, sub] = branchModulus;
            }

            // User-defined SIFs are applied after the code values, and the next loop reads the
            // out-of-plane SIF as it stands after this call.
            ApplyUserDefinedSIFs();

            // Adjusts the branch leg modulus of every standard tee type except branch connections,
            // which set their moduli above. Unlike the second pass, this loop has no material-type
            // check.
            foreach (KeyValuePair<Node, Tee> item in model.Tees)
            {
                Tee tee = item.Value;
                if (tee.Type == TeeType.NonStandard)
                    continue;
                if (tee.Type == TeeType.BranchConnection)
                    continue;
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    continue;

                Element element;
                int sub;
                model.FindSubElement(tee.Branch, item.Key, out element, out sub);
                double branchDiameter = tee.Branch.Diameter;
                double runThickness = tee.Run1.Thickness;
                double branchThickness = tee.Branch.Thickness;
                double sifOut = SIFs[element.Index, sub, 1];
                // Below Edition 4, Z becomes pi*(D - t)^2*min(SIFo*t, T)/4, with t the branch
                // thickness and T the run thickness. Both columns of the branch element are
                // overwritten, not only the end at the tee.
                if (Edition < 4)
                    Z[element.Index, 0] = Math.PI * Math.Pow(branchDiameter - branchThickness, 2.0) * Math.Min(sifOut * branchThickness, runThickness) / 4;
                else
                    Z[element.Index, 0] = Math.Min(sifOut * Z[element.Index, 0], Math.PI * Math.Pow(branchDiameter, 2.0) * runThickness / 4);
                Z[element.Index, 1] = Z[element.Index, 0];
                // The reduced modulus uses the run thickness minus Run1 corrosion and erosion in
                // the cap, and its formula is the same for every edition.
                runThickness -= tee.Run1.Section.Corrosion + tee.Run1.Section.Erosion;
                Zc[element.Index, 0] = Math.Min(sifOut * Zc[element.Index, 0], Math.PI * Math.Pow(branchDiameter, 2.0) * runThickness / 4);
                Zc[element.Index, 1] = Zc[element.Index, 0];
            }
        }

        /// <summary>
        /// This function obtains the in-plane and out-plane flexibility factors of a bend
        /// </summary>
        /// <param name="bend">Analysis element</param>
        /// <param name="oper">Operating condition</param>
        /// <param name="ki">in-plane flexibility factor (output)</param>
        /// <param name="ko">out-plane flexibility factor (output)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        {
            // A null operating condition disables pressure stiffening and uses zero pressure.
            // Otherwise the PressureBendStiffening flag and the condition pressure are passed on.
            // In-plane and out-of-plane get the same factor.
            double jki;
            if (oper == null)
            {
                jki = PipingCode.StdBendFIF(bend, false, 0, 20);
            }
            else
            {
                jki = PipingCode.StdBendFIF(bend, PressureBendStiffening, oper.Pressure, 20);
            }
            ki = jki;
            ko = jki;
        }

        #endregion
        #region Stress case definition

        /// <summary>
        /// This function obtains the list of equation titles
        /// </summary>
        /// <returns>Equation titles</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetEquationIDList()
        {
            // Returns eight equation titles chosen by edition; the first and sixth entries are the
            // same for both editions.
            if (Edition < 4)
            {
                return new List<string>() {
                    AnnotationInterpreter.HiddenString(4524),
                    AnnotationInterpreter.HiddenString(7096),
                    AnnotationInterpreter.HiddenString(7100),
                    AnnotationInterpreter.HiddenString(7104),
                    AnnotationInterpreter.HiddenString(7108),
                    AnnotationInterpreter.HiddenString(7112),
                    AnnotationInterpreter.HiddenString(7116),
                    AnnotationInterpreter.HiddenString(7120)
                };
            }
            return new List<string>() {
                AnnotationInterpreter.HiddenString(4524),
                AnnotationInterpreter.HiddenString(7124),
                AnnotationInterpreter.HiddenString(7128),
                AnnotationInterpreter.HiddenString(7132),
                AnnotationInterpreter.HiddenString(7136),
                AnnotationInterpreter.HiddenString(7112),
                AnnotationInterpreter.HiddenString(7140),
                AnnotationInterpreter.HiddenString(7144)
            };
        }

        /// <summary>
        /// This function obtains the stress column titles of an equation
        /// </summary>
        /// <param name="equation">Equation identifier</param>
        /// <returns>Column titles</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetStressIDList(char equation)
        {
            // Column titles per equation character. Column k of the list lines up with values[k],
            // which CalculateStresses fills in the same order. The count must match
            // GetStressUnitList for the same equation and edition. Equations '0' and '1' have no
            // columns, and an unknown character returns null.
            if (Edition >= 4)
            {
                switch (equation)
                {
                    case '0':
                    case '1': // operating and maximum load stresses
                        return new List<string>();
                    case '2': // sustained stress
                        // From Edition 4 on, the single-case equations have six columns: ratio,
                        // stress, allowable, then axial, bending and torsion parts.
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7176),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184)
                        };
                    case '3':
                    case '4':
                    case '5': // occasional load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7180),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184)
                        };
                    case '6': // expansion load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7184),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184)
                        };
                    case '7': // expansion+sustained load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7188),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184)
                        };
                    case '8': // occasionals+sustained load stress
                        // Equations '8' and '9' add a seventh column for the sustained part that
                        // CalculateStresses stores in values[6].
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7164),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184),
                            AnnotationInterpreter.HiddenString(5084)
                        };
                    case '9': // expansion+sustained+occasional load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7192),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184),
                            AnnotationInterpreter.HiddenString(5084)
                        };
                    case 'S':
                    case 's': // seismic load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7196),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4572),
                            AnnotationInterpreter.HiddenString(5180),
                            AnnotationInterpreter.HiddenString(5184)
                        };
                    default:
                        return null;
                }
            }
            else
            {
                switch (equation)
                {
                    case '0':
                    case '1': // operating and maximum load stresses
                        return new List<string>();
                    case '2': // sustained stress
                        // Below Edition 4, the sustained and expansion lists have five columns,
                        // from ratio through pressure and moment stress.
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7148),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4568),
                            AnnotationInterpreter.HiddenString(5056)
                        };
                    case '3':
                    case '4':
                    case '5': // occasional load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7152),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4568),
                            AnnotationInterpreter.HiddenString(5056),
                            AnnotationInterpreter.HiddenString(5068)
                        };
                    case '6': // expansion load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7156),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4568),
                            AnnotationInterpreter.HiddenString(5056)
                        };
                    case '7': // expansion+sustained load stress
                        // Below Edition 4, equations '7' and the seismic cases carry only ratio,
                        // stress and allowable.
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7160),
                            AnnotationInterpreter.HiddenString(4564)
                        };
                    case '8': // occasionals+sustained load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7164),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4568),
                            AnnotationInterpreter.HiddenString(5056),
                            AnnotationInterpreter.HiddenString(5420)
                        };
                    case '9': // expansion+sustained+occasional load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7168),
                            AnnotationInterpreter.HiddenString(4564),
                            AnnotationInterpreter.HiddenString(4568),
                            AnnotationInterpreter.HiddenString(5056),
                            AnnotationInterpreter.HiddenString(5420)
                        };
                    case 'S':
                    case 's': // seismic load stress
                        return new List<string>()
                        {
                            AnnotationInterpreter.HiddenString(4560),
                            AnnotationInterpreter.HiddenString(7172),
                            AnnotationInterpreter.HiddenString(4564)
                        };
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// This function obtains the units of the stress columns of an equation
        /// </summary>
        /// <param name="equation">Equation identifier</param>
        /// <returns>Column units</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<UNIT> GetStressUnitList(char equation)
        {
            // Units follow the same column order as GetStressIDList: the ratio is dimensionless
            // and every other column is a stress.
            if (Edition >= 4)
            {
                switch (equation)
                {
                    case '0':
                    case '1': // operating and maximum load stresses
                        return new List<UNIT>();
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case 'S':
                    case 's':
                        return new List<UNIT>()
                        {
                            UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                        };
                    case '8':
                    case '9': // sustained+occasional load case
                        return new List<UNIT>()
                        {
                            UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                        };
                    default:
                        return null;
                }
            }
            else
            {
                switch (equation)
                {
                    case '0':
                    case '1': // operating and maximum load stresses
                        return new List<UNIT>();
                    case '2':
                    case '6':
                        return new List<UNIT>()
                        {
                            UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                        };
                    case '3':
                    case '4':
                    case '5':
                    case '8':
                    case '9':
                        return new List<UNIT>()
                        {
                            UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                        };
                    case '7':
                    case 'S':
                    case 's':
                        return new List<UNIT>()
                        {
                            UNIT.Dimensionless, UNIT.RStress, UNIT.RStress
                        };
                    default:
                        return null;
                }
            }
        }
        #endregion
        #region Stress calculation
        /// <summary>
        /// This function computes the bending stress resulting from the moments
        /// and the in-plane and out-plane intensification factors
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double MomentStress(double modulus, double sifIn, double sifOut, double mx, double my, double mz)
        {
            // Bending stress sqrt((io*My)^2 + (ii*Mx)^2 + Mz^2)/Z, with torsion unintensified.
            // Example: Mx 1000, My 2000, Mz 500, ii 1.5, io 1.2, Z 100 give sqrt(1500^2 + 2400^2 +
            // 500^2)/100 = sqrt(8.26e6)/100, about 28.7.
            return Math.Sqrt(Math.Pow(sifOut * my, 2.0) + Math.Pow(sifIn * mx, 2.0) + Math.Pow(mz, 2.0)) / modulus;
        }

        /// <summary>
        /// This function computes the stress combining the axial force, the bending moments
        /// and the torsion moment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double CombinedStress(double modulus, double area, double axialFactor, double sifIn, double sifOut, double torsionFactor,
                  double force, double mx, double my, double mz,
                  out double axialStress, out double bendingStress, out double torsionStress)
        {
            // Axial stress is |F|/A times the axial factor, so the force sign is lost; callers
            // fold pressure thrust into F before calling.
            axialStress = axialFactor * Math.Abs(force) / area;
            bendingStress = Math.Sqrt(Math.Pow(sifOut * my, 2.0) + Math.Pow(sifIn * mx, 2.0)) / modulus;
            torsionStress = Math.Abs(torsionFactor * mz / modulus);
            // The axial and bending parts add directly and then combine with torsion by square
            // root. With axial 10, bending 20 and torsion 40: sqrt(30^2 + 40^2) = 50.
            return Math.Sqrt(Math.Pow(axialStress + bendingStress, 2.0) + Math.Pow(torsionStress, 2.0));
        }

        /// <summary>
        /// This function computes the thermal stress at an element end
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override double CalculateThermalStress(Piping piping, int end, OperatingCondition oper, double[] forces)
        {
            // Unsupported material types report zero thermal stress.
            if ((int)piping.Material.Type > MaxSupportedMaterialType)
                return 0;

            // Reads forces[2] as the axial force and forces[3] to forces[5] as the three moments,
            // and uses the nominal Z and A of the requested end.
            double modulus = Z[piping.Index, end];
            double area = A[piping.Index, end];
            double axialFactor = 1;
            double torsionFactor = 1;
            double sifIn = SIFs[piping.Index, end, 0];
            double sifOut = SIFs[piping.Index, end, 1];
            double sif2In = SIFs[piping.Index, 2, 0];
            double sif2Out = SIFs[piping.Index, 2, 1];
            double endStress, elementStress;

            // The end slot and the body slot are evaluated with the same loads, and the larger
            // stress is returned. A zero in-plane SIF in a slot, such as a generated node end or a
            // tee branch body, removes that slot.
            if (Edition >= 4)
            {
                endStress = sifIn == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sifIn, sifOut, torsionFactor, forces[2], forces[3], forces[4], forces[5], out _, out _, out _);
                elementStress = sif2In == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sif2In, sif2Out, torsionFactor, forces[2], forces[3], forces[4], forces[5], out _, out _, out _);
            }
            else
            {
                endStress = sifIn == 0 ? 0 : MomentStress(modulus, sifIn, sifOut, forces[3], forces[4], forces[5]);
                elementStress = sif2In == 0 ? 0 : MomentStress(modulus, sif2In, sif2Out, forces[3], forces[4], forces[5]);
            }
            return Math.Max(endStress, elementStress);
        }

        /// <summary>
        /// This function computes the cyclic stress range reduction factor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double CyclicReductionFactor(int cycles)
        {
            // Factor 6*N^-0.2, capped at 1. N 7000 gives about 1.02, capped to 1; N 14000 gives
            // 6/6.75, about 0.89. A zero count gives an infinite power, which the cap turns into
            // 1.
            return Math.Min(6 * Math.Pow(cycles, -0.2), 1);
        }

        /// <summary>
        /// This function computes the code stresses of all checked elements for a load case
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            // maxRatio and maxElem stay 0 and null when no end is evaluated; a false return means
            // the case was rejected with a warning.
            maxRatio = 0;
            maxElem = null;
            double[] values = new double[nbStresses];
            // Up to three force arrays, each with 12 values per element: 6 for the Node1 end
            // followed by 6 for the Node2 end.
            double[][] caseForces = new double[3][];
            double fs = 0;

            StressCase stressCase = lc as StressCase;
            if (stressCase != null)
            {
                // Combination cases cannot use the sustained, expansion, expansion+sustained or
                // seismic equations.
                if (lc.Equation == '2' || lc.Equation == '6' || lc.Equation == '7' || lc.Equation == 'S' || lc.Equation == 's')
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5092), lc.Equation, lc.Number));
                    return false;
                }
                // Loads each present component case and scales it in place by its multiplier; a
                // multiplier of exactly 1 skips the scaling loop.
                for (int i = 0; i < 3; i++)
                {
                    if (stressCase.Cases[i] == null)
                        continue;
                    caseForces[i] = new double[model.Elements.Count * 12];
                    solution.GetForces(stressCase.Cases[i].Number, loadset, ref caseForces[i]);
                    double multiplier = stressCase.Multipliers[i];
                    if (multiplier == 1)
                        continue;
                    for (int n = 0; n < model.Elements.Count * 12; n++)
                        caseForces[i][n] *= multiplier;
                }
                fs = stressCase.FS;

                bool missing = false;
                // Equations '3' to '5' need components 0 and 1 and no component 2. Equations '8'
                // and '9' need components 0 and 2 and no component 1. Other equations pass this
                // check.
                if (lc.Equation == '3' || lc.Equation == '4' || lc.Equation == '5')
                    missing = caseForces[0] == null || caseForces[1] == null || caseForces[2] != null;
                else if (lc.Equation == '8' || lc.Equation == '9')
                    missing = caseForces[0] == null || caseForces[1] != null || caseForces[2] == null;
                if (missing)
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5096), lc.Equation, lc.Number));
                    return false;
                }
            }
            else
            {
                // A plain static case supplies one force set, so the two-part equations '8' and
                // '9' are refused.
                if (lc.Equation == '8' || lc.Equation == '9')
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5100), lc.Equation, lc.Number));
                    return false;
                }
                caseForces[0] = new double[model.Elements.Count * 12];
                solution.GetForces(lc.Number, loadset, ref caseForces[0]);
            }

            // The reference case provides the operating pressure and temperature per support
            // element. Without one, pressure is taken as zero and hot temperature equals room
            // temperature.
            StaticCase refCase = lc.RefCase ?? (lc as StaticCase);
            bool useCycles, perElement;
            int nbCycles;
            int[] elementCycles;
            GetThermalCycles(lc, out useCycles, out perElement, out nbCycles, out elementCycles);
            // With one cycle count for the whole model the reduction factor is fixed here;
            // per-element cycles recompute it for each end inside the loop.
            double cycleFactor = useCycles && !perElement ? CyclicReductionFactor(nbCycles) : 0;

            // Unit labels are fetched once and joined into the column header lines written below.
            string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string pressureUnit = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
            string momentUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
            string forceUnit = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
            string modulusUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
            string areaUnit = model.OutUnits.GetUnitLabel(UNIT.SectionArea, 9);
            // Each equation writes its own title lines, with an edition-specific column header
            // that matches the cells added for each end further down.
            WriteHeaders(lc, Edition < 4);

            switch (lc.Equation)
            {
                case '2':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7200));
                    Output.AddTitle();
                    if (Edition >= 4)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7208));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    else
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7204));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    break;
                case '3':
                case '4':
                case '5':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7212));
                    Output.AddTitle();
                    if (Edition >= 4)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7224));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    else
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7216));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(7220), modulusUnit, stressUnit));
                    }
                    break;
                case '6':
                    if (Edition >= 4)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7232));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    else
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7228));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    break;
                case '7':
                    if (perElement)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7248));
                        Output.AddTitle();
                        if (Edition >= 4)
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7256));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                        }
                        else
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7252));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                        }
                    }
                    else
                    {
                        Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(7236), cycleFactor, nbCycles));
                        Output.AddTitle();
                        if (Edition >= 4)
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7244));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                        }
                        else
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7240));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                        }
                    }
                    break;
                case '8':
                    if (perElement)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7272));
                        Output.AddTitle();
                        if (Edition >= 4)
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7280));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                        }
                        else
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7276));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(7220), modulusUnit, stressUnit));
                        }
                    }
                    else
                    {
                        Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(7260), cycleFactor, nbCycles));
                        Output.AddTitle();
                        if (Edition >= 4)
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7268));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                        }
                        else
                        {
                            Output.AddTitle(AnnotationInterpreter.HiddenString(7264));
                            Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(7220), modulusUnit, stressUnit));
                        }
                    }
                    break;
                case '9':
                    Output.AddTitle();
                    if (Edition >= 4)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7288));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    else
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7284));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(7220), modulusUnit, stressUnit));
                    }
                    break;
                case 'S':
                case 's':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7292));
                    Output.AddTitle();
                    if (Edition >= 4)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7300));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    else
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7296));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentUnit, AnnotationInterpreter.HiddenString(492), modulusUnit, stressUnit));
                    }
                    break;
            }
            Output.AddTitle();
            Output.WriteTitles();

            // These values cache the support element's material limits so that the property
            // lookups run only when the support element, its material or a temperature changes.
            Element lastSup = null;
            Material material = null;
            double pressure = 0;
            double hotTemp = 0;
            double roomTemp = 0;
            double coldAllowable = 0;
            double hotAllowable = 0;
            double hotLimit = 0;
            double tensileLimit = 0;
            double creepLimit = 0;
            double allowableRange = 0;
            double coldE = 0;
            double hotE = 0;
            double axialFactor = 1;
            double torsionFactor = 1;
            double[] loads = new double[6];
            // Both indices start at the first element in range. stresses holds nbStresses values
            // per end, two ends per element; the forces hold 6 values per end.
            int stressIndex = firstElem * nbStresses * 2;
            int forceIndex = firstElem * 12;

            for (int index = firstElem; index <= lastElem; index++)
            {
                Element element = model.Elements[index];
                // Skipped elements still flush both ends, so that stressIndex and forceIndex stay
                // aligned with the element order.
                if (!IsElementChecked(element) || (int)element.Material.Type > MaxSupportedMaterialType)
                {
                    FlushElementStresses(element, 0, stresses, nbStresses, ref stressIndex, ref forceIndex);
                    FlushElementStresses(element, 1, stresses, nbStresses, ref stressIndex, ref forceIndex);
                    continue;
                }

                Element sup = model.FindSupElement(element);
                if (sup != lastSup)
                {
                    lastSup = sup;
                    double? room = lastSup.RoomTemperature;
                    // A support element without its own room temperature uses the model default.
                    double roomTemperature = room.HasValue ? room.Value : model.DefaultRoomTemperature;
                    OperatingCondition condition = refCase != null ? refCase.GetOperatingCondition(lastSup) : null;
                    // Pressure is taken as an absolute value, so a negative operating pressure
                    // produces the same pressure stresses as a positive one.
                    pressure = condition != null ? Math.Abs(condition.Pressure) : 0;
                    double hotTemperature = condition != null ? condition.Temperature : roomTemperature;
                    if (material != lastSup.Material || hotTemp != hotTemperature || roomTemp != roomTemperature)
                    {
                        material = lastSup.Material;
                        hotTemp = hotTemperature;
                        roomTemp = roomTemperature;
                        coldAllowable = material.GetProperty(AnnotationInterpreter.HiddenString(2220), roomTemp, 0);
                        hotAllowable = material.GetProperty(AnnotationInterpreter.HiddenString(2220), hotTemp, 0);
                        hotLimit = material.GetProperty(AnnotationInterpreter.HiddenString(2768), hotTemp, 0);
                        // A missing hot limit defaults to 1.5 times the hot allowable, with a
                        // warning naming the material.
                        if (double.IsNaN(hotLimit))
                        {
                            Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(5164), material.Name, AnnotationInterpreter.HiddenString(7304)));
                            hotLimit = 1.5 * hotAllowable;
                        }
                        tensileLimit = material.GetProperty(AnnotationInterpreter.HiddenString(2344), hotTemp, 0);
                        // A missing tensile limit defaults to 2.4 times the hot allowable, with a
                        // warning.
                        if (double.IsNaN(tensileLimit))
                        {
                            Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(7308), material.Name, AnnotationInterpreter.HiddenString(7312)));
                            tensileLimit = 2.4 * hotAllowable;
                        }
                        creepLimit = material.GetProperty(AnnotationInterpreter.HiddenString(2772), hotTemp, 0);
                        // A missing creep limit defaults to the hot allowable, so min(hot
                        // allowable, creep limit) then equals the hot allowable.
                        if (double.IsNaN(creepLimit))
                        {
                            Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(7316), material.Name, AnnotationInterpreter.HiddenString(7320)));
                            creepLimit = hotAllowable;
                        }
                        coldE = material.GetProperty(AnnotationInterpreter.HiddenString(1284), roomTemp, 0);
                        hotE = material.GetProperty(AnnotationInterpreter.HiddenString(1284), hotTemp, 0);
                        // The range allowable is reset on each reload and stays zero unless one
                        // global cycle count applies; per-element cycles recompute it for each end
                        // below.
                        allowableRange = 0;
                        if (useCycles && !perElement)
                        {
                            double limit = Math.Min(coldAllowable, tensileLimit / 3);
                            // Range = f*(1.25*min(cold, tensile/3) + 0.25*min(that, hot,
                            // creep))*Ehot/Ecold. Example: cold 150 and tensile 450 give 150; hot
                            // 120 and creep 130 give 120. So 187.5 + 30 = 217.5, times f = 1 and
                            // an E ratio of 0.9 gives 195.75.
                            allowableRange = cycleFactor * (1.25 * limit + 0.25 * Math.Min(limit, Math.Min(hotAllowable, creepLimit))) * hotE / coldE;
                        }
                    }
                }

                double sif2In, sif2Out, k2In, k2Out;
                // When the pressure SIF option is on and the element is a pressurised bend, the
                // body SIFs are divided by the pressure correction and floored at 1. The k factors
                // are 0.75 times the SIF, also floored at 1.
                Bend bend = PressureBendSIF ? element as Bend : null;
                if (bend != null && pressure != 0)
                {
                    double correction = PipingCode.StdBendSIFPressureCorrection(bend, pressure, coldE);
                    sif2In = Math.Max(SIFs[index, 2, 0] / correction, 1);
                    sif2Out = Math.Max(SIFs[index, 2, 1] / correction, 1);
                    k2In = Math.Max(sif2In * 0.75, 1);
                    k2Out = Math.Max(sif2Out * 0.75, 1);
                }
                else
                {
                    sif2In = SIFs[index, 2, 0];
                    sif2Out = SIFs[index, 2, 1];
                    // Otherwise a zero body SIF keeps k at zero, so the body term stays removed; a
                    // SIF of 2.4 gives k 1.8, and 1.2 gives 0.9, raised to 1.
                    k2In = sif2In == 0 ? 0 : Math.Max(sif2In * 0.75, 1);
                    k2Out = sif2Out == 0 ? 0 : Math.Max(sif2Out * 0.75, 1);
                }

                for (int end = 0; end < 2; end++)
                {
                    double modulus = Z[index, end];
                    double area = A[index, end];
                    double insideArea = Ai[index, end];
                    double modulusC = Zc[index, end];
                    double areaC = Ac[index, end];
                    double insideAreaC = Aic[index, end];
                    double pressureFactor = Dot[index, end];
                    double sifIn = SIFs[index, end, 0];
                    double sifOut = SIFs[index, end, 1];
                    // The end k factors follow the same rule: zero stays zero, anything else is
                    // 0.75 times the SIF with a floor of 1.
                    double kIn = sifIn == 0 ? 0 : Math.Max(sifIn * 0.75, 1);
                    double kOut = sifOut == 0 ? 0 : Math.Max(sifOut * 0.75, 1);

                    // An end with no out-of-plane factor either at the end or in the body gets no
                    // report row and is flushed to keep the indices aligned.
                    if (sifOut == 0 && sif2Out == 0)
                    {
                        FlushElementStresses(element, end, stresses, nbStresses, ref stressIndex, ref forceIndex);
                        continue;
                    }

                    if (perElement)
                    {
                        // Per-element cycle counts hold two entries per element, ordered by
                        // element index and then end.
                        nbCycles = elementCycles[2 * index + end];
                        cycleFactor = CyclicReductionFactor(nbCycles);
                        double limit = Math.Min(coldAllowable, tensileLimit / 3);
                        allowableRange = cycleFactor * (1.25 * limit + 0.25 * Math.Min(limit, Math.Min(hotAllowable, creepLimit))) * hotE / coldE;
                    }

                    WriteElementDescription(element, end);
                    double axial1 = 0, bending1 = 0, torsion1 = 0;
                    double axial2 = 0, bending2 = 0, torsion2 = 0;
                    double first, second;

                    switch (lc.Equation)
                    {
                        case '2':
                            {
                                // Each case copies the six loads of this end from the force array
                                // at forceIndex; index 2 is axial and indices 3 to 5 the moments.
                                Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                if (Edition >= 4)
                                {
                                    // The axial force is negated at the Node2 end before the
                                    // pressure thrust is added. With pressure 2, a reduced bore
                                    // area of 6504 and loads[2] = 1000, end 0 gives max(1000,
                                    // 14008) and end 1 gives max(1000, 12008).
                                    double axial = end == 0 ? loads[2] : -loads[2];
                                    double force = Math.Max(Math.Abs(axial), Math.Abs(pressure * insideAreaC + axial));
                                    // The sustained check uses the reduced section and the k
                                    // factors; the end and body results are both computed and the
                                    // larger is kept.
                                    first = kIn == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, kIn, kOut, torsionFactor, force, loads[3], loads[4], loads[5], out axial1, out bending1, out torsion1);
                                    second = k2In == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, k2In, k2Out, torsionFactor, force, loads[3], loads[4], loads[5], out axial2, out bending2, out torsion2);
                                    values[1] = Math.Max(first, second);
                                    // The reported parts and factors come from the end result only
                                    // when it is strictly larger; a tie reports the body values.
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    Output.AddCell(force, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(areaC, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? kIn : k2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? kOut : k2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulusC, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    // Below Edition 4, the pressure stress is the pressure factor
                                    // times pressure, and it adds directly to the larger of the
                                    // end and body moment stresses.
                                    values[3] = pressureFactor * pressure;
                                    first = kIn == 0 ? 0 : MomentStress(modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                    second = k2In == 0 ? 0 : MomentStress(modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                    values[4] = Math.Max(first, second);
                                    values[1] = values[3] + values[4];
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? kIn : k2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? kOut : k2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                // Without an FS value the allowable is min(hot allowable, creep
                                // limit); a nonzero FS replaces it with FS times the hot
                                // allowable.
                                values[2] = fs == 0 ? Math.Min(hotAllowable, creepLimit) : fs * hotAllowable;
                                // The ratio is stress over allowable; a zero allowable produces an
                                // infinite or NaN ratio.
                                values[0] = values[1] / values[2];
                                break;
                            }
                        case '3':
                        case '4':
                        case '5':
                            {
                                // With a second component, component 0 is the sustained load and
                                // component 1 the occasional one. A plain static case has no
                                // sustained part and uses its own forces as the occasional load.
                                double[] sustained = caseForces[1] != null ? caseForces[0] : null;
                                double[] occasional = caseForces[1] ?? caseForces[0];
                                if (Edition >= 4)
                                {
                                    Array.Copy(occasional, forceIndex, loads, 0, 6);
                                    double occasionalAxial = loads[2];
                                    double mx = Math.Abs(loads[3]);
                                    double my = Math.Abs(loads[4]);
                                    double mz = Math.Abs(loads[5]);
                                    double sustainedAxial = 0;
                                    if (sustained != null)
                                    {
                                        Array.Copy(sustained, forceIndex, loads, 0, 6);
                                        sustainedAxial = end == 0 ? loads[2] : -loads[2];
                                        mx += Math.Abs(loads[3]);
                                        my += Math.Abs(loads[4]);
                                        mz += Math.Abs(loads[5]);
                                    }
                                    // Moments add as absolute values. The force is the larger of
                                    // |sustained axial| + |occasional axial| and |p*bore area +
                                    // sustained axial| + |occasional axial|, and only the
                                    // sustained axial is flipped at the Node2 end.
                                    double force = Math.Max(Math.Abs(sustainedAxial) + Math.Abs(occasionalAxial), Math.Abs(pressure * insideAreaC + sustainedAxial) + Math.Abs(occasionalAxial));
                                    first = kIn == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, kIn, kOut, torsionFactor, force, mx, my, mz, out axial1, out bending1, out torsion1);
                                    second = k2In == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, k2In, k2Out, torsionFactor, force, mx, my, mz, out axial2, out bending2, out torsion2);
                                    values[1] = Math.Max(first, second);
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    Output.AddCell(force, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(areaC, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(mx, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(my, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(mz, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? kIn : k2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? kOut : k2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulusC, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    values[3] = pressureFactor * pressure;
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                    // Below Edition 4, the sustained and occasional moment
                                    // stresses are computed separately for end and body factors,
                                    // and the pair with the larger sum is kept.
                                    double sustainedIn = 0;
                                    double sustained2 = 0;
                                    if (sustained != null)
                                    {
                                        Array.Copy(sustained, forceIndex, loads, 0, 6);
                                        sustainedIn = MomentStress(modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                        sustained2 = MomentStress(modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                        Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                        Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                        Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    }
                                    else
                                    {
                                        Output.AddCell(27);
                                    }
                                    Array.Copy(occasional, forceIndex, loads, 0, 6);
                                    double occasionalIn = MomentStress(modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                    double occasional2 = MomentStress(modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    // A tie between the two sums keeps the end factors.
                                    if (sustained2 + occasional2 > sustainedIn + occasionalIn)
                                    {
                                        values[4] = sustained2;
                                        values[5] = occasional2;
                                        Output.AddCell(k2In, AnnotationInterpreter.HiddenString(408));
                                        Output.AddCell(k2Out, AnnotationInterpreter.HiddenString(408));
                                    }
                                    else
                                    {
                                        values[4] = sustainedIn;
                                        values[5] = occasionalIn;
                                        Output.AddCell(kIn, AnnotationInterpreter.HiddenString(408));
                                        Output.AddCell(kOut, AnnotationInterpreter.HiddenString(408));
                                    }
                                    values[1] = values[3] + values[4] + values[5];
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                // The occasional allowable is 1.2 times min(hot allowable, creep
                                // limit) unless FS is set.
                                values[2] = fs == 0 ? 1.2 * Math.Min(hotAllowable, creepLimit) : fs * hotAllowable;
                                values[0] = values[1] / values[2];
                                break;
                            }
                        case '6':
                            {
                                Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                if (Edition >= 4)
                                {
                                    // The expansion equation '6' uses the nominal section and the
                                    // nominal bore area, not the reduced ones of the sustained
                                    // check.
                                    double axial = end == 0 ? loads[2] : -loads[2];
                                    double force = Math.Max(Math.Abs(axial), Math.Abs(pressure * insideArea + axial));
                                    first = kIn == 0 ? 0 : CombinedStress(modulus, area, axialFactor, kIn, kOut, torsionFactor, force, loads[3], loads[4], loads[5], out axial1, out bending1, out torsion1);
                                    second = k2In == 0 ? 0 : CombinedStress(modulus, area, axialFactor, k2In, k2Out, torsionFactor, force, loads[3], loads[4], loads[5], out axial2, out bending2, out torsion2);
                                    values[1] = Math.Max(first, second);
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    Output.AddCell(force, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? kIn : k2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? kOut : k2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    values[3] = pressureFactor * pressure;
                                    first = kIn == 0 ? 0 : MomentStress(modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                    second = k2In == 0 ? 0 : MomentStress(modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                    values[4] = Math.Max(first, second);
                                    values[1] = values[3] + values[4];
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? kIn : k2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? kOut : k2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                // The allowable here is 0.95 times the hot limit unless FS is set.
                                values[2] = fs == 0 ? 0.95 * hotLimit : fs * hotAllowable;
                                values[0] = values[1] / values[2];
                                break;
                            }
                        case '7':
                            {
                                Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                if (Edition >= 4)
                                {
                                    // Equation '7' uses the full SIFs instead of the k factors,
                                    // the nominal section and the raw axial load, with no sign
                                    // flip and no pressure term.
                                    first = sifIn == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sifIn, sifOut, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial1, out bending1, out torsion1);
                                    second = sif2In == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sif2In, sif2Out, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial2, out bending2, out torsion2);
                                    values[1] = Math.Max(first, second);
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    Output.AddCell(loads[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? sifIn : sif2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? sifOut : sif2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    first = sifIn == 0 ? 0 : MomentStress(modulus, sifIn, sifOut, loads[3], loads[4], loads[5]);
                                    second = sif2In == 0 ? 0 : MomentStress(modulus, sif2In, sif2Out, loads[3], loads[4], loads[5]);
                                    values[1] = Math.Max(first, second);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? sifIn : sif2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? sifOut : sif2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                }
                                // The allowable is the cyclic range from the material limits
                                // unless FS is set.
                                values[2] = fs == 0 ? allowableRange : fs * hotAllowable;
                                values[0] = values[1] / values[2];
                                break;
                            }
                        case '8':
                            {
                                if (Edition >= 4)
                                {
                                    // From Edition 4 on, the sustained part uses component 0 with
                                    // the reduced section and k factors. The range part uses
                                    // component 2 with the nominal section and full SIFs, and each
                                    // pairing adds the two.
                                    Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                    double axial = end == 0 ? loads[2] : -loads[2];
                                    double force = Math.Max(Math.Abs(axial), Math.Abs(pressure * insideAreaC + axial));
                                    double sustainedIn = kIn == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, kIn, kOut, torsionFactor, force, loads[3], loads[4], loads[5], out _, out _, out _);
                                    double sustained2 = k2In == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, k2In, k2Out, torsionFactor, force, loads[3], loads[4], loads[5], out _, out _, out _);
                                    Array.Copy(caseForces[2], forceIndex, loads, 0, 6);
                                    double rangeIn = sifIn == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sifIn, sifOut, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial1, out bending1, out torsion1);
                                    double range2 = sif2In == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sif2In, sif2Out, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial2, out bending2, out torsion2);
                                    first = sustainedIn + rangeIn;
                                    second = sustained2 + range2;
                                    values[1] = Math.Max(first, second);
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    // values[6] keeps the sustained part of whichever pairing
                                    // governed, for the seventh column.
                                    values[6] = first > second ? sustainedIn : sustained2;
                                    Output.AddCell(loads[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? sifIn : sif2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? sifOut : sif2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[6], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    // Below Edition 4, the pressure stress is added to the
                                    // sustained and range moment stresses of the pairing with the
                                    // larger sum.
                                    values[3] = pressureFactor * pressure;
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                    Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                    double sustainedIn = kIn == 0 ? 0 : MomentStress(modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                    double sustained2 = k2In == 0 ? 0 : MomentStress(modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Array.Copy(caseForces[2], forceIndex, loads, 0, 6);
                                    double rangeIn = sifIn == 0 ? 0 : MomentStress(modulus, sifIn, sifOut, loads[3], loads[4], loads[5]);
                                    double range2 = sif2In == 0 ? 0 : MomentStress(modulus, sif2In, sif2Out, loads[3], loads[4], loads[5]);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    if (sustained2 + range2 > sustainedIn + rangeIn)
                                    {
                                        values[4] = sustained2;
                                        values[5] = range2;
                                        Output.AddCell(sif2In, AnnotationInterpreter.HiddenString(408));
                                        Output.AddCell(sif2Out, AnnotationInterpreter.HiddenString(408));
                                    }
                                    else
                                    {
                                        values[4] = sustainedIn;
                                        values[5] = rangeIn;
                                        Output.AddCell(sifIn, AnnotationInterpreter.HiddenString(408));
                                        Output.AddCell(sifOut, AnnotationInterpreter.HiddenString(408));
                                    }
                                    values[1] = values[3] + values[4] + values[5];
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                // The allowable is the cyclic range plus min(hot allowable, creep
                                // limit) unless FS is set.
                                values[2] = fs == 0 ? allowableRange + Math.Min(hotAllowable, creepLimit) : fs * hotAllowable;
                                values[0] = values[1] / values[2];
                                break;
                            }
                        case '9':
                            {
                                if (Edition >= 4)
                                {
                                    Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                    double axial = end == 0 ? loads[2] : -loads[2];
                                    double force = Math.Max(Math.Abs(axial), Math.Abs(pressure * insideAreaC + axial));
                                    double sustainedIn = kIn == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, kIn, kOut, torsionFactor, force, loads[3], loads[4], loads[5], out _, out _, out _);
                                    double sustained2 = k2In == 0 ? 0 : CombinedStress(modulusC, areaC, axialFactor, k2In, k2Out, torsionFactor, force, loads[3], loads[4], loads[5], out _, out _, out _);
                                    Array.Copy(caseForces[2], forceIndex, loads, 0, 6);
                                    // The component-2 load is evaluated with three times the
                                    // modulus and area, which divides all three of its stress
                                    // parts by 3; for example a combined 90 counts as 30.
                                    double occasionalIn = kIn == 0 ? 0 : CombinedStress(3 * modulus, 3 * area, axialFactor, kIn, kOut, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial1, out bending1, out torsion1);
                                    double occasional2 = k2In == 0 ? 0 : CombinedStress(3 * modulus, 3 * area, axialFactor, k2In, k2Out, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial2, out bending2, out torsion2);
                                    first = sustainedIn + occasionalIn;
                                    second = sustained2 + occasional2;
                                    values[1] = Math.Max(first, second);
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    values[6] = first > second ? sustainedIn : sustained2;
                                    Output.AddCell(loads[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? kIn : k2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? kOut : k2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[6], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    values[3] = pressureFactor * pressure;
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                    Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                    double sustainedIn = kIn == 0 ? 0 : MomentStress(modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                    double sustained2 = k2In == 0 ? 0 : MomentStress(modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Array.Copy(caseForces[2], forceIndex, loads, 0, 6);
                                    // Below Edition 4, the component-2 moment stress is likewise
                                    // divided by three through a tripled modulus.
                                    double occasionalIn = kIn == 0 ? 0 : MomentStress(3 * modulus, kIn, kOut, loads[3], loads[4], loads[5]);
                                    double occasional2 = k2In == 0 ? 0 : MomentStress(3 * modulus, k2In, k2Out, loads[3], loads[4], loads[5]);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    if (sustained2 + occasional2 > sustainedIn + occasionalIn)
                                    {
                                        values[4] = sustained2;
                                        values[5] = occasional2;
                                        Output.AddCell(k2In, AnnotationInterpreter.HiddenString(408));
                                        Output.AddCell(k2Out, AnnotationInterpreter.HiddenString(408));
                                    }
                                    else
                                    {
                                        values[4] = sustainedIn;
                                        values[5] = occasionalIn;
                                        Output.AddCell(kIn, AnnotationInterpreter.HiddenString(408));
                                        Output.AddCell(kOut, AnnotationInterpreter.HiddenString(408));
                                    }
                                    values[1] = values[3] + values[4] + values[5];
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                // Equation '9' is checked against the creep limit unless FS is
                                // set.
                                values[2] = fs == 0 ? creepLimit : fs * hotAllowable;
                                values[0] = values[1] / values[2];
                                break;
                            }
                        case 'S':
                        case 's':
                            {
                                Array.Copy(caseForces[0], forceIndex, loads, 0, 6);
                                if (Edition >= 4)
                                {
                                    // Seismic checks use the full SIFs, the nominal section and
                                    // raw loads, like equation '7'.
                                    first = sifIn == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sifIn, sifOut, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial1, out bending1, out torsion1);
                                    second = sif2In == 0 ? 0 : CombinedStress(modulus, area, axialFactor, sif2In, sif2Out, torsionFactor, loads[2], loads[3], loads[4], loads[5], out axial2, out bending2, out torsion2);
                                    values[1] = Math.Max(first, second);
                                    values[3] = first > second ? axial1 : axial2;
                                    values[4] = first > second ? bending1 : bending2;
                                    values[5] = first > second ? torsion1 : torsion2;
                                    Output.AddCell(loads[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? sifIn : sif2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? sifOut : sif2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    first = sifIn == 0 ? 0 : MomentStress(modulus, sifIn, sifOut, loads[3], loads[4], loads[5]);
                                    second = sif2In == 0 ? 0 : MomentStress(modulus, sif2In, sif2Out, loads[3], loads[4], loads[5]);
                                    values[1] = Math.Max(first, second);
                                    Output.AddCell(loads[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(loads[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell(first > second ? sifIn : sif2In, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(first > second ? sifOut : sif2Out, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                }
                                // The seismic allowable is min(tensile limit, 2 times hot limit)
                                // unless FS is set.
                                values[2] = fs == 0 ? Math.Min(tensileLimit, 2 * hotLimit) : fs * hotAllowable;
                                values[0] = values[1] / values[2];
                                break;
                            }
                        default:
                            break;
                    }

                    // Copies the first nbStresses values, in column order, into the output and
                    // advances both indices by one end.
                    Array.Copy(values, 0, stresses, stressIndex, nbStresses);
                    stressIndex += nbStresses;
                    forceIndex += 6;
                    Output.AddCell(values[1], UNIT.RStress, AnnotationInterpreter.HiddenString(4660));
                    // Per-element cycles add the cycle count and factor to the row before the
                    // allowable and ratio.
                    if (perElement)
                    {
                        Output.AddCell(nbCycles, AnnotationInterpreter.HiddenString(340));
                        Output.AddCell(cycleFactor, AnnotationInterpreter.HiddenString(408));
                    }
                    Output.AddCell(values[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(values[0], AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();
                    // Using >= means that, among equal ratios, the last end evaluated becomes
                    // maxElem.
                    if (values[0] >= maxRatio)
                    {
                        maxRatio = values[0];
                        maxElem = element;
                    }
                }
            }

            // Runs once after every element is written, so that it works on the complete stresses
            // array.
            ExtendBranchStresses(nbStresses, ref stresses, false);
            return true;
        }

        /// <summary>
        /// This function sets the pressure stiffening and branch modeling options
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
        {
            // A single flag drives both the bend flexibility stiffening in GetBendFIFs and the
            // pressure reduction of bend SIFs in CalculateStresses.
            PressureBendStiffening = pressureStiffening;
            PressureBendSIF = pressureStiffening;
            this.TeeModeling = branchModeling;
        }
        #endregion
    }
}
