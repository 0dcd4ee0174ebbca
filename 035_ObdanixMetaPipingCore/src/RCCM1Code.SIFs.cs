/*
 * Computes stress intensification factors for every piping element handled by this code and stores
 * them in the shared SIFs, Z and Dot arrays, indexed by element index. Each element first gets a
 * working row per end node and one for its body, filled from joint types, bend geometry, reducer
 * geometry or longitudinal welds. Then the DotCorrection and OvalityCorrection factors are applied
 * and the rows are copied into SIFs. A second pass overwrites the entries at tee nodes with branch
 * and run values, then user-defined SIFs are applied. When BranchForcesAtSurface is set, a last
 * pass moves the branch SIFs of small branches away from the tee node.
 */
namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Controls;
    using Obdanix.SDK;
    using Obdanix.Wrappers;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class RCCM1Code : PipingCode
    {
        /// <summary>
        /// 计算应力强度系数
        /// </summary>
        protected override void CalculateSIFs()
        {
            // When this call returns true the method exits before anything is allocated, so SIFs,
            // Z and Dot keep whatever they held before.
            if (AnnotationInterpreter.PrepareIssuer(1344))
                return;

            // The number of SIF columns per row comes from SIFList; the working row b writes
            // columns 0 through 8, so SIFList must hold at least nine entries.
            int count = SIFList.Count;
            // SIFs is indexed by element index, then row, then column: row 0 is the Node1 end, row
            // 1 the Node2 end, row 2 the element body.
            SIFs = new double[model.Elements.Count, 3, count];
            // Z and Dot hold one value per element end, 0 for Node1 and 1 for Node2.
            Z = new double[model.Elements.Count, 2];
            Dot = new double[model.Elements.Count, 2];
            // Working buffers reused for every element: b holds the three SIF rows, c the per-end
            // section modulus and d the per-end diameter-to-thickness term.
            double[,] b = new double[3, count];
            double[] c = new double[2];
            double[] d = new double[2];
            HashSet<Node> nodes; //节点
            // The returned node set is used later only to decide which bend end nodes receive the
            // bend body factors.
            GetBendConnectivities(out var bendConnectivities, out nodes);
            // Ensures the unsupported-material warning is added once per call, however many
            // elements are skipped.
            bool tagOut = false;

            foreach (Piping pipe in model.Elements.Where(ElementFilters.Instance.IsPipingElement))
            {
                // A null PipingCode means the element falls to this code; elements assigned to
                // another code are left untouched in SIFs.
                if (pipe.PipingCode != null && pipe.PipingCode != this)
                    continue;

                // Materials ordered after Titanium are skipped, so their SIFs entries stay at zero
                // from the allocation above.
                if (pipe.Material.Type > MaterialType.Titanium)
                {
                    if (!tagOut)
                    {
                        tagOut = true;
                        Warnings.Add(AnnotationInterpreter.HiddenString(5468));
                    }
                    continue;
                }

                double thickness = pipe.Thickness;
                double diameter = pipe.OutsideDiameter;
                double insideDiameter = diameter - 2.0 * thickness;
                // Section modulus of a tube, π(D⁴ − d⁴)/(32D); for D = 0.1, t = 0.01, d = 0.08
                // this gives π·5.904e-5/3.2 ≈ 5.80e-5. Both ends start with the Section value; a
                // Reducer replaces the Node2 end below.
                c[0] = Math.PI * (Math.Pow(diameter, 4) - Math.Pow(insideDiameter, 4)) / (32.0 * diameter);
                c[1] = c[0];
                // Half of D/t, e.g. 0.1/0.01/2 = 5.
                d[0] = diameter / thickness / 2.0;
                d[1] = d[0];

                // Resets all three rows to the default factors, because b still holds the previous
                // element's values.
                for (int t = 0; t < 3; t++)
                {
                    b[t, 0] = 0.5;
                    b[t, 1] = 1.0;
                    b[t, 2] = 1.0;
                    b[t, 3] = 1.0;
                    b[t, 4] = 1.0;
                    b[t, 5] = 1.0;
                    b[t, 6] = 0.5;
                    b[t, 8] = 0.5;
                    b[t, 7] = 1.0;
                }

                double roomTemperature = pipe.RoomTemperature ?? model.DefaultRoomTemperature;
                OperatingCondition designCondition = pipe.DesignCondition ?? model.DefaultDesignCondition;
                // Both corrections are computed from Section here; for a Reducer they are
                // recomputed from Section2 before the Node2 end is processed.
                double dotCorrection = DotCorrection(diameter, thickness, pipe.Material, designCondition);
                double ovalityCorrection = OvalityCorrection(pipe.Section, pipe.Material, designCondition, roomTemperature);

                // v = 0 handles Node1 and v = 1 handles Node2, each filling its own row of b.
                for (int v = 0; v < 2; v++)
                {
                    Node node = v == 0 ? pipe.Node1 : pipe.Node2;
                    // A zero Mismatch on the node falls back to this fixed default.
                    double mismatch = node.Mismatch != 0.0 ? node.Mismatch : 0.00079375;
                    // The Reducer switch to Section2 happens here and the values are not restored,
                    // so thickness, diameter and both corrections stay at Section2 values for the
                    // rest of this element.
                    if (v == 1)
                    {
                        Reducer endReducer = pipe as Reducer;
                        if (endReducer != null)
                        {
                            thickness = endReducer.Section2.Thickness;
                            diameter = endReducer.Section2.Diameter;
                            insideDiameter = diameter - 2.0 * thickness;
                            c[1] = Math.PI * (Math.Pow(diameter, 4) - Math.Pow(insideDiameter, 4)) / (32.0 * diameter);
                            d[1] = diameter / thickness / 2.0;
                            dotCorrection = DotCorrection(diameter, thickness, pipe.Material, designCondition);
                            ovalityCorrection = OvalityCorrection(endReducer.Section2, pipe.Material, designCondition, roomTemperature);
                        }
                    }

                    // Generated nodes get an all-zero row; continue also skips the corrections at
                    // the bottom of the loop, so the zeros stay as they are.
                    if (node.IsGenerated)
                    {
                        for (int n = 0; n < count; n++)
                        {
                            b[v, n] = 0.0;
                        }
                        continue;
                    }

                    JointType jointType = node.JointType;
                    // A one-third-slope joint whose TMax/thickness is at most 1.1 is handled as
                    // the matching butt weld, e.g. TMax = 0.011 and thickness = 0.01 gives exactly
                    // 1.1 and falls to ButtWeldFlush.
                    if (jointType == JointType.OneThirdSlopeFlush && node.TMax / thickness <= 1.1)
                    {
                        jointType = JointType.ButtWeldFlush;
                    }
                    else if (jointType == JointType.OneThirdSlopeAsWelded && node.TMax / thickness <= 1.1)
                    {
                        jointType = JointType.ButtWeldAsWelded;
                    }

                    // Joint types without a case keep the default factors set above.
                    switch (jointType)
                    {
                        case JointType.ButtWeldFlush:
                            b[v, 2] = 1.1;
                            b[v, 5] = 1.1;
                            b[v, 6] = 0.6;
                            b[v, 7] = 1.1;
                            break;
                        case JointType.ButtWeldAsWelded:
                        case JointType.CappedEnd:
                            b[v, 2] = 1.2;
                            b[v, 5] = 1.8;
                            b[v, 6] = 0.6;
                            b[v, 7] = 1.7;
                            // For thin walls the factor grows with mismatch, e.g. thickness 0.005
                            // and mismatch 0.0016 give 1 + 3·0.32 = 1.96, under the 2.1 cap;
                            // thicker walls jump straight to 2.1 once mismatch exceeds 10% of the
                            // wall.
                            if (thickness <= 0.006)
                            {
                                b[v, 4] = Math.Min(1.0 + 3.0 * mismatch / thickness, 2.1);
                            }
                            else if (mismatch / thickness > 0.1)
                            {
                                b[v, 4] = 2.1;
                            }
                            break;
                        case JointType.FilletWeld:
                        case JointType.FullFilletWeld:
                            b[v, 0] = 0.75;
                            b[v, 1] = 1.8;
                            b[v, 2] = 3.0;
                            b[v, 3] = 1.5;
                            b[v, 4] = 2.1;
                            b[v, 5] = 2.0;
                            b[v, 6] = 2.0;
                            b[v, 8] = 1.0;
                            b[v, 7] = 3.0;
                            break;
                        case JointType.TaperedFlush:
                        case JointType.TaperedAsWelded:
                            if (jointType == JointType.TaperedFlush)
                            {
                                b[v, 2] = 1.1;
                                b[v, 5] = 1.1;
                                b[v, 7] = 1.1;
                            }
                            else
                            {
                                b[v, 2] = 1.2;
                                b[v, 5] = 1.8;
                                b[v, 7] = 1.7;
                            }
                            // Flush joints and walls thicker than the threshold ignore mismatch,
                            // which only changes the local copy for this end.
                            if (jointType == JointType.TaperedFlush || thickness > 0.006)
                            {
                                mismatch = 0.0;
                            }
                            // With no mismatch and D/t = 20: 20^0.3 ≈ 2.456, so b1 = 0.5 +
                            // 0.33·2.456 ≈ 1.31, b4 = 1.7 and b6 = 1 + 0.6 = 1.6.
                            b[v, 1] = Math.Min(0.5 + 0.33 * Math.Pow(diameter / thickness, 0.3) + 1.5 * mismatch / thickness, 1.8);
                            b[v, 4] = Math.Min(1.7 + 3.0 * mismatch / thickness, 2.1);
                            b[v, 6] = Math.Min(1.0 + 0.03 * diameter / thickness, 2.0);
                            break;
                        case JointType.OneThirdSlopeFlush:
                        case JointType.OneThirdSlopeAsWelded:
                            b[v, 8] = 0.6;
                            if (jointType == JointType.OneThirdSlopeFlush)
                            {
                                b[v, 2] = 1.1;
                                b[v, 5] = 1.1;
                                b[v, 7] = 1.1;
                            }
                            else
                            {
                                b[v, 2] = 1.2;
                                b[v, 5] = 1.8;
                                b[v, 7] = 1.7;
                            }
                            if (jointType == JointType.OneThirdSlopeFlush || thickness > 0.006)
                            {
                                mismatch = 0.0;
                            }
                            b[v, 1] = Math.Min(1.0 + 1.5 * mismatch / thickness, 1.8);
                            // The cap on column 4 grows with √(D/t) and mismatch; the line below
                            // then limits TMax/thickness plus the mismatch term to that cap.
                            double @as = Math.Min(1.33 + 0.04 * Math.Sqrt(diameter / thickness) + 3.0 * mismatch / thickness, 2.1);
                            b[v, 4] = Math.Min(node.TMax / thickness + 3.0 * mismatch / thickness, @as);
                            b[v, 6] = Math.Min(0.35 * node.TMax / thickness + 0.25, 2.0);
                            break;
                    }

                    // Each end row gets the dot correction divided out of column 3 and the ovality
                    // correction multiplied into column 2.
                    b[v, 3] /= dotCorrection;
                    b[v, 2] *= ovalityCorrection;
                }

                if (pipe is Bend bend)
                {
                    // Example: D = 0.2, t = 0.01 gives mean radius 0.095; with bend radius 0.3, aw
                    // = 0.01·0.3/0.009025 ≈ 0.332 and aw^(2/3) ≈ 0.480.
                    double meanRadius = (diameter - thickness) / 2.0;
                    double aw = thickness * bend.Radius / Math.Pow(meanRadius, 2.0);
                    // Continuing the example, column 3 becomes max(1.3/0.480, 1) ≈ 2.71 and column
                    // 4 below becomes max(1.95/0.480, 1.5) ≈ 4.06.
                    b[2, 3] = Math.Max(1.3 / Math.Pow(aw, 2.0 / 3.0), 1.0);
                    // Continuing the example, (0.6 − 0.095)/2/(0.3 − 0.095) ≈ 1.23.
                    b[2, 1] = (2.0 * bend.Radius - meanRadius) / 2.0 / (bend.Radius - meanRadius);
                    b[2, 4] = Math.Max(1.95 / Math.Pow(aw, 2.0 / 3.0), 1.5);
                    // A longitudinal weld scales the body factors in columns 2, 5 and 7 by 1.1 for
                    // a flush weld and 1.3 otherwise.
                    if (pipe.LongWeldType != LongWeldType.None)
                    {
                        double weldFactor = pipe.LongWeldType == LongWeldType.ButtWeldFlush ? 1.1 : 1.3;
                        b[2, 2] *= weldFactor;
                        b[2, 5] *= weldFactor;
                        b[2, 7] *= weldFactor;
                    }

                    // Ends that are not generated and belong to the bend-connectivity set take the
                    // larger of the end and body values in columns 0, 6 and 8, and the product in
                    // the other columns.
                    for (int end = 0; end < 2; end++)
                    {
                        Node endNode = end == 0 ? pipe.Node1 : pipe.Node2;
                        if (!endNode.IsGenerated && nodes.Contains(endNode))
                        {
                            b[end, 0] = Math.Max(b[2, 0], b[end, 0]);
                            b[end, 6] = Math.Max(b[2, 6], b[end, 6]);
                            b[end, 8] = Math.Max(b[2, 8], b[end, 8]);
                            b[end, 1] *= b[2, 1];
                            b[end, 2] *= b[2, 2];
                            b[end, 3] *= b[2, 3];
                            b[end, 4] *= b[2, 4];
                            b[end, 5] *= b[2, 5];
                            b[end, 7] *= b[2, 7];
                        }
                    }

                    // The body row is corrected only after it has been folded into the end rows,
                    // because the end rows already carry their own corrections from the end loop.
                    b[2, 3] /= dotCorrection;
                    b[2, 2] *= ovalityCorrection;
                }
                else if (pipe is Reducer reducer)
                {
                    double largeThickness;
                    double largeDiameter;
                    double smallThickness;
                    double smallDiameter;
                    // Large and small sides are picked by diameter, whichever end they sit on.
                    if (reducer.Section.Diameter >= reducer.Section2.Diameter)
                    {
                        largeThickness = reducer.Section.Thickness;
                        largeDiameter = reducer.Section.Diameter;
                        smallThickness = reducer.Section2.Thickness;
                        smallDiameter = reducer.Section2.Diameter;
                    }
                    else
                    {
                        largeThickness = reducer.Section2.Thickness;
                        largeDiameter = reducer.Section2.Diameter;
                        smallThickness = reducer.Section.Thickness;
                        smallDiameter = reducer.Section.Diameter;
                    }

                    // Uses the larger of the two D/t ratios in the formulas below.
                    double ratio = Math.Max(largeDiameter / largeThickness, smallDiameter / smallThickness);
                    // A zero Angle falls back to 60; up to 30 degrees the body gets the lower
                    // factors in columns 0 and 6.
                    double angle = reducer.Angle != 0.0 ? reducer.Angle : 60.0;
                    b[2, 0] = angle <= 30.0 ? 0.5 : 1.0;
                    b[2, 6] = angle <= 30.0 ? 0.6 : 1.0;
                    // The knuckle radius R12, measured against 10% of the large diameter, selects
                    // between the two sets of formulas for columns 1 and 4.
                    if (reducer.R12 >= 0.1 * largeDiameter)
                    {
                        b[2, 1] = 1.0 + 0.0058 * angle * Math.Sqrt(ratio);
                        b[2, 4] = 1.0 + 0.36 * Math.Pow(angle, 0.4) * Math.Pow(ratio, 0.4 * smallDiameter / largeDiameter - 0.5);
                    }
                    else
                    {
                        b[2, 1] = 1.0 + 0.00465 * Math.Pow(angle, 1.285) * Math.Pow(ratio, 0.39);
                        b[2, 4] = 1.0 + 0.0185 * angle * Math.Sqrt(ratio);
                    }

                    // The transition length is compared with √(D·t) of each side and the smaller
                    // ratio is kept; longer transitions pull columns 2 and 5 toward their floor of
                    // 1.0.
                    double lengthRatio = Math.Min(reducer.L12 / Math.Sqrt(largeDiameter * largeThickness), reducer.L12 / Math.Sqrt(smallDiameter * smallThickness));
                    JointType joint1 = reducer.Node1.JointType;
                    JointType joint2 = reducer.Node2.JointType;
                    // Any as-welded or capped-end joint at either end selects the as-welded body
                    // factors; otherwise the flush formulas apply.
                    if (joint1 == JointType.ButtWeldAsWelded || joint1 == JointType.CappedEnd ||
                        joint1 == JointType.TaperedAsWelded || joint1 == JointType.OneThirdSlopeAsWelded ||
                        joint2 == JointType.ButtWeldAsWelded || joint2 == JointType.CappedEnd ||
                        joint2 == JointType.TaperedAsWelded || joint2 == JointType.OneThirdSlopeAsWelded)
                    {
                        double mismatch1 = reducer.Node1.Mismatch != 0.0 ? reducer.Node1.Mismatch : 0.00079375;
                        double mismatch2 = reducer.Node2.Mismatch != 0.0 ? reducer.Node2.Mismatch : 0.00079375;
                        b[2, 2] = Math.Max(1.2 - 0.2 * lengthRatio, 1.0);
                        // The lower column-5 formula needs both walls above the thickness
                        // threshold and each end's mismatch at most 10% of its own section's wall.
                        if (largeThickness > 0.006 && smallThickness > 0.006 &&
                            mismatch1 / reducer.Section.Thickness <= 0.1 && mismatch2 / reducer.Section2.Thickness <= 0.1)
                        {
                            b[2, 5] = Math.Max(1.8 - 0.8 * lengthRatio, 1.0);
                        }
                        else
                        {
                            b[2, 5] = Math.Max(2.5 - 1.5 * lengthRatio, 1.0);
                        }
                    }
                    else
                    {
                        b[2, 2] = Math.Max(1.1 - 0.1 * lengthRatio, 1.0);
                        b[2, 5] = b[2, 2];
                    }

                    // The reducer body row is left without dot and ovality corrections; only its
                    // longitudinal weld factor is applied.
                    if (pipe.LongWeldType != LongWeldType.None)
                    {
                        double weldFactor = pipe.LongWeldType == LongWeldType.ButtWeldFlush ? 1.1 : 1.3;
                        b[2, 2] *= weldFactor;
                        b[2, 5] *= weldFactor;
                        b[2, 7] *= weldFactor;
                    }
                }
                else if (pipe is Pipe)
                {
                    // For a straight pipe the body row differs from the defaults only when there
                    // is a longitudinal weld; otherwise only the corrections below change it.
                    if (pipe.LongWeldType != LongWeldType.None)
                    {
                        if (pipe.LongWeldType == LongWeldType.ButtWeldFlush)
                        {
                            b[2, 2] = 1.1;
                            b[2, 5] = 1.1;
                            b[2, 7] = 1.1;
                        }
                        else
                        {
                            // A zero LongWeldMismatch falls back to the same default used for node
                            // mismatch.
                            double weldMismatch = pipe.LongWeldMismatch != 0.0 ? pipe.LongWeldMismatch : 0.00079375;
                            b[2, 2] = 1.8;
                            b[2, 5] = 1.4;
                            b[2, 7] = 1.7;
                            // Thin walls scale columns 1 and 6 with mismatch up to their caps of
                            // 1.8 and 1.0; thicker walls take the caps once mismatch exceeds 10%
                            // of the wall.
                            if (thickness <= 0.006)
                            {
                                b[2, 1] = Math.Min(1.0 + 3.0 * weldMismatch / thickness, 1.8);
                                b[2, 6] = Math.Min(0.5 + 1.5 * weldMismatch / thickness, 1.0);
                            }
                            else if (weldMismatch / thickness > 0.1)
                            {
                                b[2, 1] = 1.8;
                                b[2, 6] = 1.0;
                            }
                        }

                        // Unlike the bend case, every non-generated end takes the weld factors,
                        // and column 3 is merged by maximum instead of by product.
                        for (int end = 0; end < 2; end++)
                        {
                            Node endNode = end == 0 ? pipe.Node1 : pipe.Node2;
                            if (!endNode.IsGenerated)
                            {
                                b[end, 0] = Math.Max(b[end, 0], b[2, 0]);
                                b[end, 3] = Math.Max(b[end, 3], b[2, 3]);
                                b[end, 6] = Math.Max(b[end, 6], b[2, 6]);
                                b[end, 8] = Math.Max(b[end, 8], b[2, 8]);
                                b[end, 1] *= b[2, 1];
                                b[end, 2] *= b[2, 2];
                                b[end, 4] *= b[2, 4];
                                b[end, 5] *= b[2, 5];
                                b[end, 7] *= b[2, 7];
                            }
                        }
                    }

                    // As for bends, the body correction comes after the merge so the end rows are
                    // not corrected twice.
                    b[2, 3] /= dotCorrection;
                    b[2, 2] *= ovalityCorrection;
                }

                // Copies only count columns per row, so the tee pass below can still overwrite the
                // entries at tee nodes.
                for (int row = 0; row < 3; row++)
                {
                    for (int col = 0; col < count; col++)
                    {
                        SIFs[pipe.Index, row, col] = b[row, col];
                    }
                }
                for (int end = 0; end < 2; end++)
                {
                    Z[pipe.Index, end] = c[end];
                    Dot[pipe.Index, end] = d[end];
                }
            }

            // Tees run after every element has been filled and overwrite the SIFs of the run and
            // branch ends that meet at the tee node.
            foreach (KeyValuePair<Node, Tee> pair in model.Tees)
            {
                Tee tee = pair.Value;
                // Non-standard tees, branch materials after Titanium and branches assigned to
                // another code keep the element values from the first pass.
                if (tee.Type == TeeType.NonStandard)
                    continue;
                if (tee.Branch.Material.Type > MaterialType.Titanium)
                    continue;
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    continue;

                Node teeNode = pair.Key;
                double runT = tee.Run1.Thickness;
                double runD = tee.Run1.Diameter;
                // runMean is the mean diameter and runRadius the mean radius of the run;
                // branchRadius is the branch mean radius and may be enlarged by reinforcement
                // below.
                double runMean = runD - runT;
                double runRadius = runMean / 2.0;
                double branchT = tee.Branch.Thickness;
                double branchD = tee.Branch.Diameter;
                double branchRadius = (branchD - branchT) / 2.0;

                // Defaults used when the tee type hits the default case, which only adds a
                // warning.
                double sif0 = 0.5;
                double sif1 = 1.0;
                double sif2 = 1.0;
                double run3 = 1.0;
                double run4 = 1.0;
                double run5 = 1.0;
                double branch3 = 1.0;
                double branch4 = 1.0;
                double branch5 = 1.0;
                double sif6 = 0.5;
                double sif8 = 0.5;
                double sif7 = 1.0;

                switch (tee.Type)
                {
                    case TeeType.WeldingTee:
                        sif1 = 1.5;
                        sif2 = 4.0;
                        sif6 = 1.0;
                        // Example: run mean radius over wall of 10 gives 10^(2/3) ≈ 4.64, so
                        // branch3 ≈ 1.86, run3 ≈ 2.32 and branch4 = run4 ≈ 3.11.
                        double radiusRatio = Math.Pow(runRadius / runT, 2.0 / 3.0);
                        branch3 = Math.Max(0.4 * radiusRatio, 1.0);
                        run3 = Math.Max(0.5 * radiusRatio, 1.0);
                        branch4 = Math.Max(0.67 * radiusRatio, 2.0);
                        run4 = branch4;
                        branch5 = 1.0;
                        run5 = 1.0;
                        break;
                    case TeeType.SweepoletFlush:
                    case TeeType.SweepoletAsWelded:
                        // Both sweepolet types take every factor from BFSweepolet; its first two
                        // outputs are discarded.
                        BFSweepolet(tee, out _, out _, out sif0, out sif1, out sif2, out branch3, out branch4, out branch5,
                            out run3, out run4, out run5, out sif6, out sif8, out sif7);
                        break;
                    case TeeType.Lateral:
                        WRC360(tee, out _, out _, out sif0, out sif1, out sif2, out branch3, out branch4, out branch5,
                            out run3, out run4, out run5, out sif6, out sif8, out sif7);
                        break;
                    case TeeType.BranchConnection:
                    case TeeType.Weldolet:
                        PipingCode.BranchReinforcedThickness(tee, out double reinforced1, out double reinforced2, out double reinforced3,
                            out double taperAddition, out double reinforcedLength, false, false);
                        // Series term for the branch fit: branch inside diameter plus the first
                        // reinforced thickness.
                        double dotsSeries = branchD - 2.0 * branchT + reinforced1;
                        double dotsPara = tee.R2;
                        // A zero R2 falls back to the larger of half the run wall and half the
                        // branch wall, where the taper addition is included only for tapered tees.
                        if (dotsPara == 0.0)
                        {
                            double branchWall = branchT;
                            if (tee.Taper)
                            {
                                branchWall += taperAddition;
                            }
                            dotsPara = Math.Max(branchWall / 2.0, runT / 2.0);
                        }
                        // The branch mean radius switches to the reinforced value only when the
                        // reinforcement is thicker than the branch wall and reaches at least
                        // 0.5·√((D/2 − t)·reinforced2).
                        if (reinforcedLength != 0.0 && reinforced2 > branchT &&
                            reinforcedLength >= 0.5 * Math.Sqrt((branchD / 2.0 - branchT) * reinforced2))
                        {
                            branchRadius = (branchD - 2.0 * branchT + reinforced2) / 2.0;
                        }
                        sif2 = 2.0;
                        sif6 = 1.8;
                        sif8 = 1.0;
                        // The ratio is capped at 12 before entering the −0.148 power; the result
                        // of the product below is floored at 1.2.
                        double z = Math.Min(dotsPara / reinforced1, 12.0);
                        sif1 = 1.4 * Math.Pow(runMean / runT, 0.182) * Math.Pow(dotsSeries / runMean, 0.367) * Math.Pow(runT / reinforced1, 0.382) * Math.Pow(z, -0.148);
                        if (sif1 < 1.2)
                        {
                            sif1 = 1.2;
                        }
                        branch4 = 3.0 * Math.Pow(runRadius / runT, 2.0 / 3.0) * Math.Sqrt(branchRadius / runRadius) * (branchT / runT) * (branchRadius / reinforced3);
                        run4 = 1.15 * Math.Pow(branchRadius / reinforced1, 0.25);
                        // branch3 and run3 are derived from branch4 and run4 before those get
                        // their 1.5 floors, so the floors do not feed into them; branch3 and run3
                        // get their own floor of 1.0.
                        branch3 = 0.5 * branch4;
                        run3 = 0.75 * run4;
                        if (branch4 < 1.5)
                        {
                            branch4 = 1.5;
                        }
                        if (run4 < 1.5)
                        {
                            run4 = 1.5;
                        }
                        if (branch3 < 1.0)
                        {
                            branch3 = 1.0;
                        }
                        if (run3 < 1.0)
                        {
                            run3 = 1.0;
                        }
                        branch5 = 1.0;
                        run5 = 1.75;
                        sif7 = 1.7;
                        break;
                    default:
                        Warnings.Add(String.Format(AnnotationInterpreter.HiddenString(4520), tee.Type, teeNode.Name));
                        break;
                }

                // Z here is π·r²·t, using the mean radius; e.g. r = 0.05 and t = 0.005 gives about
                // 3.93e-5.
                double branchZ = Math.PI * Math.Pow(branchRadius, 2.0) * branchT;
                double runZ = Math.PI * Math.Pow(runRadius, 2.0) * runT;
                double roomTemperature = tee.Branch.RoomTemperature ?? model.DefaultRoomTemperature;
                OperatingCondition designCondition = tee.Branch.DesignCondition ?? model.DefaultDesignCondition;
                double branchOvality = OvalityCorrection(tee.Branch.Section, tee.Branch.Material, designCondition, roomTemperature);
                double runOvality = OvalityCorrection(tee.Run1.Section, tee.Run1.Material, designCondition, roomTemperature);
                // A single ovality factor, the larger of branch and run, is applied to column 2
                // for all three ends.
                sif2 *= Math.Max(branchOvality, runOvality);
                double dotCorrection = DotCorrection(runD, runT, tee.Run1.Material, designCondition);
                run3 /= dotCorrection;
                dotCorrection = DotCorrection(branchD, branchT, tee.Branch.Material, designCondition);
                branch3 /= dotCorrection;

                // Both run elements get the run values at the end that touches the tee node; only
                // that end's Z is replaced, and Dot is left as set in the first pass.
                for (int side = 0; side < 2; side++)
                {
                    Pipe run = side == 0 ? tee.Run1 : tee.Run2;
                    model.FindSubElement(run, teeNode, out Element element, out int end);
                    SIFs[element.Index, end, 0] = sif0;
                    SIFs[element.Index, end, 1] = sif1;
                    SIFs[element.Index, end, 2] = sif2;
                    SIFs[element.Index, end, 3] = run3;
                    SIFs[element.Index, end, 4] = run4;
                    SIFs[element.Index, end, 5] = run5;
                    SIFs[element.Index, end, 6] = sif6;
                    SIFs[element.Index, end, 8] = sif8;
                    SIFs[element.Index, end, 7] = sif7;
                    Z[element.Index, end] = runZ;
                }

                // The branch element gets the branch values at its tee end and branchZ at both
                // ends.
                model.FindSubElement(tee.Branch, teeNode, out Element branchElement, out int branchEnd);
                SIFs[branchElement.Index, branchEnd, 0] = sif0;
                SIFs[branchElement.Index, branchEnd, 1] = sif1;
                SIFs[branchElement.Index, branchEnd, 2] = sif2;
                SIFs[branchElement.Index, branchEnd, 3] = branch3;
                SIFs[branchElement.Index, branchEnd, 4] = branch4;
                SIFs[branchElement.Index, branchEnd, 5] = branch5;
                SIFs[branchElement.Index, branchEnd, 6] = sif6;
                SIFs[branchElement.Index, branchEnd, 8] = sif8;
                SIFs[branchElement.Index, branchEnd, 7] = sif7;
                Z[branchElement.Index, 0] = branchZ;
                Z[branchElement.Index, 1] = branchZ;
                // Zeroes the branch element's body row, replacing what the first pass stored
                // there.
                for (int n = 0; n < count; n++)
                {
                    SIFs[branchElement.Index, 2, n] = 0.0;
                }
            }

            // Runs after all computed values are stored so user entries take precedence over them;
            // the surface step below still moves whatever sits at the branch's tee end.
            ApplyUserDefinedSIFs();

            if (!model.BranchForcesAtSurface)
                return;

            foreach (Tee tee in model.Tees.Values)
            {
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    continue;
                // Only default-type, Weldolet and PartialPenetration tees are moved.
                if (tee.Type != default(TeeType) && tee.Type != TeeType.Weldolet && tee.Type != TeeType.PartialPenetration)
                    continue;
                // Written as a negation so a ratio that is not a number is also skipped; a branch
                // diameter of 0.1 on a run of 0.3 gives 0.33 and is moved.
                if (!(tee.Branch.Diameter / tee.Run1.Diameter <= 0.5))
                    continue;

                model.FindSubElement(tee.Branch, tee.Node, out Element element, out int end);
                int otherEnd = end == 0 ? 1 : 0;
                for (int n = 0; n < count; n++)
                {
                    // Copies the tee-end factors to the branch's far end, then zeroes the tee end,
                    // column by column.
                    SIFs[element.Index, otherEnd, n] = SIFs[element.Index, end, n];
                    SIFs[element.Index, end, n] = 0.0;
                }
            }
        }
    }
}
