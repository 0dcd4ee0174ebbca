/*
 * Computes stress factor tables for every piping element that this code governs and whose material
 * type is RCCMRx, along with per-end section moduli, two diameter-to-thickness ratios and metal
 * areas. It stores all of these in arrays indexed by element index. A first pass over piping
 * elements fills a scratch 3-by-n table. End rows come from the joint type at each node, then the
 * body row is set, and the end rows are adjusted for bends, reducers and longitudinally welded
 * pipes. A second pass over tees overwrites the factor slots at each tee node, so tee values
 * replace the first-pass values there. ApplyUserDefinedSIFs then runs, branch factors may be moved
 * to the far end of the branch, and a creep check decides whether the creep result arrays are
 * allocated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCMRxCode : PipingCode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CalculateSIFs()
        {
            //SIF = Stress Intensification Factors
            int n = SIFList.Count;
            // Every output array is reallocated on each call, so results from an earlier call are
            // discarded. Elements skipped below keep all-zero entries.
            SIFs = new double[model.Elements.Count, 3, n]; //[Element Index, End 1 / End 2 / Element, SIF i]
            Z = new double[model.Elements.Count, 2];
            Dot = new double[model.Elements.Count, 2];
            Dotm = new double[model.Elements.Count, 2];
            A = new double[model.Elements.Count, 2];
            PmA = new double[model.Elements.Count, 2];
            PmpbA = new double[model.Elements.Count, 2, 2];
            TmA = new double[model.Elements.Count];

            // Scratch table reused for every element: rows 0 and 1 are the two ends and row 2 is
            // the body. Columns 0 to 11 are addressed directly, so SIFList must hold at least 12
            // entries or the indexing throws.
            double[,] SRF = new double[3, n];
            double[] sectionModuli = new double[2];
            double[] dotValues = new double[2];
            double[] dotmValues = new double[2];
            double[] areas = new double[2];

            Dictionary<Bend, double> hA;
            HashSet<Node> bendNodes;

            // hA is read with the dictionary indexer for each bend, so every processed bend must
            // be present as a key or a KeyNotFoundException is thrown. bendNodes decides which
            // bend ends take the combined factors.
            GetBendConnectivities(out hA, out bendNodes);

            // Ensures the material warning is added at most once per call, however many elements
            // have another material.
            bool materialWarned = false;
            foreach (Piping piping in model.Elements.Where(e => e is Piping))
            {
                // An element with no piping code of its own is treated as belonging to this code.
                if (piping.PipingCode != null && piping.PipingCode != this)
                {
                    continue;
                }
                if (piping.Material.Type != MaterialType.RCCMRx)
                {
                    if (!materialWarned)
                    {
                        materialWarned = true;
                        Warnings.Add(AnnotationInterpreter.HiddenString(5564));
                    }
                    continue;
                }

                // t_n is the nominal wall and t_c is the wall left after corrosion and erosion
                // allowances. For D_n = 0.1 and t_n = 0.005, the bore d_n is 0.09.
                double t_n = piping.Thickness;
                double D_n = piping.OutsideDiameter;
                double d_n = D_n - (2d * t_n);
                double t_c = t_n - piping.Section.Corrosion - piping.Section.Erosion;

                // Tube section modulus π(D⁴ − d⁴)/(32D). Both ends share it unless a reducer's
                // second section replaces the end-2 value.
                sectionModuli[0] = Math.PI * (Math.Pow(D_n, 4d) - Math.Pow(d_n, 4d)) / (32d * D_n);
                sectionModuli[1] = sectionModuli[0];
                // D/(2t): with D_n = 0.1 and t_n = 0.005 this gives 10. The next ratio uses the
                // corroded wall: with t_c = 0.005 it gives (0.1 − 0.004)/0.01 = 9.6.
                dotValues[0] = D_n / t_n / 2d;
                dotValues[1] = dotValues[0];
                dotmValues[0] = (D_n - (0.8 * t_c)) / (2d * t_c);
                dotmValues[1] = dotmValues[0];
                areas[0] = Math.PI * (Math.Pow(D_n, 2d) - Math.Pow(d_n, 2d)) / 4d;
                areas[1] = areas[0];

                // For D/t = 20, 20^0.16 ≈ 1.615, so defaultSIF ≈ 0.693. This value seeds columns
                // 10 and 11 in all three rows.
                double defaultSIF = 0.429 * Math.Pow(D_n / t_n, 0.16);
                // Resets every row for each element, because the scratch table still holds the
                // previous element's values.
                for (int x = 0; x < 3; x++)
                {
                    SRF[x, 0] = 0.5;
                    SRF[x, 1] = 1d;
                    SRF[x, 2] = 1d;
                    SRF[x, 3] = 1d;
                    SRF[x, 4] = 1d;
                    SRF[x, 5] = 1d;
                    SRF[x, 6] = 0.5;
                    SRF[x, 7] = 1d;
                    SRF[x, 8] = 0d;
                    SRF[x, 9] = 0.712;
                    SRF[x, 10] = defaultSIF;
                    SRF[x, 11] = defaultSIF;
                }

                // Element-level settings win; model defaults apply when they are null.
                double roomTemperature = piping.RoomTemperature ?? model.DefaultRoomTemperature;
                OperatingCondition condition = piping.DesignCondition ?? model.DefaultDesignCondition;
                // The dot correction later divides column 3 and the ovality correction multiplies
                // column 2, in both end rows and the body row.
                double dotCorrection = DotCorrection(D_n, t_n, piping.Material, condition);
                double ovalityCorrection = OvalityCorrection(piping.Section, piping.Material, condition, roomTemperature);

                // z = 0 handles Node1 into row 0, and z = 1 handles Node2 into row 1.
                for (int z = 0; z < 2; z++)
                {
                    Node node = z == 0 ? piping.Node1 : piping.Node2;
                    // A zero mismatch on the node is replaced by the fixed default, so the
                    // mismatch tests below never see zero from an unset node.
                    double mismatch = node.Mismatch != 0d ? node.Mismatch : 0.00079375;

                    // For a reducer's second end, geometry and corrections are recomputed from
                    // Section2. t_n, D_n, t_c and both corrections keep these Section2 values for
                    // the rest of this element's processing. Row 2's columns 10 and 11 keep the
                    // first-end defaultSIF.
                    if (z == 1)
                    {
                        Reducer endReducer = piping as Reducer;
                        if (endReducer != null)
                        {
                            t_n = endReducer.Section2.Thickness;
                            D_n = endReducer.Section2.Diameter;
                            d_n = D_n - (2d * t_n);
                            sectionModuli[1] = Math.PI * (Math.Pow(D_n, 4d) - Math.Pow(d_n, 4d)) / (32d * D_n);
                            dotValues[1] = D_n / t_n / 2d;
                            t_c = t_n - endReducer.Section2.Corrosion - endReducer.Section2.Erosion;
                            dotmValues[1] = (D_n - (0.8 * t_c)) / (2d * t_c);
                            areas[1] = Math.PI * (Math.Pow(D_n, 2d) - Math.Pow(d_n, 2d)) / 4d;
                            dotCorrection = DotCorrection(D_n, t_n, piping.Material, condition);
                            ovalityCorrection = OvalityCorrection(endReducer.Section2, piping.Material, condition, roomTemperature);
                            defaultSIF = 0.429 * Math.Pow(D_n / t_n, 0.16);
                            SRF[z, 10] = defaultSIF;
                            SRF[z, 11] = defaultSIF;
                        }
                    }

                    // Generated nodes get all-zero end factors and skip the corrections below.
                    if (node.IsGenerated)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            SRF[z, i] = 0d;
                        }
                        continue;
                    }

                    JointType jointType = node.JointType;
                    // A one-third slope joint with little thickness step is rated as a butt weld.
                    // For example, TMax = 0.0055 with t_n = 0.005 gives 1.1, so the joint is
                    // converted.
                    if (jointType == JointType.OneThirdSlopeFlush && node.TMax / t_n <= 1.1)
                    {
                        jointType = JointType.ButtWeldFlush;
                    }
                    else if (jointType == JointType.OneThirdSlopeAsWelded && node.TMax / t_n <= 1.1)
                    {
                        jointType = JointType.ButtWeldAsWelded;
                    }

                    // Joint types with no case keep the defaults set for every row at the start of
                    // the element.
                    switch (jointType)
                    {
                        case JointType.TaperedFlush:
                        case JointType.TaperedAsWelded:
                            if (jointType == JointType.TaperedFlush)
                            {
                                SRF[z, 2] = 1.1;
                                SRF[z, 5] = 1.1;
                                SRF[z, 7] = 1.1;
                            }
                            else
                            {
                                SRF[z, 2] = 1.2;
                                SRF[z, 5] = 1.8;
                                SRF[z, 7] = 1.7;
                            }
                            // Mismatch is dropped for flush tapers, or when the wall exceeds 0.006
                            // and the mismatch is at most a tenth of it. For example, t_n = 0.01
                            // with the default mismatch gives a ratio of about 0.079, so mismatch
                            // becomes 0.
                            if (jointType == JointType.TaperedFlush || (t_n > 0.006 && mismatch / t_n <= 0.1))
                            {
                                mismatch = 0d;
                            }
                            // With D/t = 20 and zero mismatch: 20^0.3 ≈ 2.456, so 0.5 + 0.811 ≈
                            // 1.311, which is below the 1.8 cap.
                            SRF[z, 1] = Math.Min(0.5 + (0.33 * Math.Pow(D_n / t_n, 0.3)) + (1.5 * mismatch / t_n), 1.8);
                            // This is 1.7 when mismatch is zero, and it reaches the 2.1 cap once
                            // mismatch/t is at least about 0.133.
                            SRF[z, 4] = Math.Min(1.7 + (3d * mismatch / t_n), 2.1);
                            // For D/t = 20 this is 1.6. The cap of 2 applies from D/t ≈ 33.3.
                            SRF[z, 6] = Math.Min(1d + (0.03 * D_n / t_n), 2d);
                            break;
                        case JointType.ButtWeldFlush:
                            SRF[z, 2] = 1.1;
                            SRF[z, 5] = 1.1;
                            SRF[z, 6] = 0.6;
                            SRF[z, 7] = 1.1;
                            break;
                        case JointType.ButtWeldAsWelded:
                        // Capped ends share the as-welded butt weld values.
                        case JointType.CappedEnd:
                            SRF[z, 1] = 1.1;
                            SRF[z, 2] = 1.2;
                            SRF[z, 5] = 1.8;
                            SRF[z, 6] = 0.6;
                            SRF[z, 7] = 1.7;
                            // Thin walls or large mismatch add a mismatch term. For example, t_n =
                            // 0.005 with the default mismatch gives a ratio of 0.15875, so the
                            // value is 1 + 0.476 ≈ 1.476.
                            if (t_n <= 0.006 || mismatch / t_n > 0.1)
                            {
                                SRF[z, 4] = Math.Min(1d + (3d * mismatch / t_n), 2.1);
                            }
                            else
                            {
                                SRF[z, 4] = 1d;
                            }
                            break;
                        case JointType.OneThirdSlopeFlush:
                        case JointType.OneThirdSlopeAsWelded:
                            if (jointType == JointType.OneThirdSlopeFlush)
                            {
                                SRF[z, 2] = 1.1;
                                SRF[z, 5] = 1.1;
                                SRF[z, 7] = 1.1;
                            }
                            else
                            {
                                SRF[z, 2] = 1.2;
                                SRF[z, 5] = 1.8;
                                SRF[z, 7] = 1.7;
                            }
                            if (jointType == JointType.OneThirdSlopeFlush || (t_n > 0.006 && mismatch / t_n <= 0.1))
                            {
                                SRF[z, 1] = 1d;
                                // For D/t = 25 the limit is 1.33 + 0.04·5 = 1.53. With TMax/t_n =
                                // 1.3 the factor is 1.3.
                                double limit = Math.Min(1.33 + (0.04 * Math.Sqrt(D_n / t_n)), 2.1);
                                SRF[z, 4] = Math.Min(node.TMax / t_n, limit);
                            }
                            else
                            {
                                // With significant mismatch, both the factor and its limit gain
                                // mismatch terms, still capped at 1.8 and 2.1.
                                SRF[z, 1] = Math.Min(1d + (1.5 * mismatch / t_n), 1.8);
                                double limit = Math.Min(1.33 + (0.04 * Math.Sqrt(D_n / t_n)) + (3d * mismatch / t_n), 2.1);
                                SRF[z, 4] = Math.Min((node.TMax / t_n) + (3d * mismatch / t_n), limit);
                            }
                            // With TMax/t_n = 1.3 this is 0.35·1.3 + 0.25 = 0.705, capped at 2.
                            SRF[z, 6] = Math.Min((0.35 * node.TMax / t_n) + 0.25, 2d);
                            break;
                    }

                    // Corrections are applied after the joint factors, so they scale the final end
                    // values and not the defaults alone.
                    SRF[z, 3] /= dotCorrection;
                    SRF[z, 2] *= ovalityCorrection;
                }

                // Bends replace the body row with bend formulas and then fold those into the ends
                // that touch other bends.
                Bend b = piping as Bend;
                if (b != null)
                {
                    // This is the bend radius over the inner radius. For R = 0.3, D_n = 0.1 and
                    // t_c = 0.005 it gives 0.6/0.09 ≈ 6.667. The scale factor applied is then
                    // (6.167)/(5.667) ≈ 1.088, the same for both ends.
                    double bendRatio = 2d * b.Radius / (D_n - (2d * t_c));
                    dotmValues[0] *= (bendRatio - 0.5) / (bendRatio - 1d);
                    dotmValues[1] = dotmValues[0];

                    // The flexibility characteristic is tR/r² with r as the mean radius. For t =
                    // 0.005, R = 0.15 and r = 0.0475 it is about 0.332. That makes h^(2/3) ≈
                    // 0.480, so column 3 ≈ 2.71 and column 4 ≈ 4.06.
                    double meanRadius = (D_n - t_n) / 2d;
                    double flexibility = t_n * b.Radius / Math.Pow(meanRadius, 2d);
                    SRF[2, 3] = Math.Max(1.3 / Math.Pow(flexibility, 2d / 3d), 1d);
                    // For R = 0.15 and r = 0.0475 this is (0.2525/2)/0.1025 ≈ 1.232.
                    SRF[2, 1] = ((2d * b.Radius) - meanRadius) / 2d / (b.Radius - meanRadius);
                    SRF[2, 4] = Math.Max(1.95 / Math.Pow(flexibility, 2d / 3d), 1.5);
                    SRF[2, 8] = 0.87;
                    SRF[2, 9] = 0.712;
                    double connectivity = hA[b];
                    // Both columns have a floor of 1.02, so a value above 1.02 means the formula,
                    // not the floor, set it.
                    SRF[2, 10] = Math.Max(1.067 * Math.Pow(Math.PI / connectivity, -0.4) * Math.Pow(flexibility, -2d / 3d), 1.02);
                    SRF[2, 11] = Math.Max(0.809 * Math.Pow(flexibility, -0.44), 1.02);

                    // Flush longitudinal welds scale the body by 1.1, and any other weld type by
                    // 1.3.
                    if (piping.LongWeldType != LongWeldType.None)
                    {
                        double weldFactor = piping.LongWeldType == LongWeldType.ButtWeldFlush ? 1.1 : 1.3;
                        SRF[2, 2] *= weldFactor;
                        SRF[2, 5] *= weldFactor;
                        SRF[2, 7] *= weldFactor;
                    }

                    // Only real nodes listed in bendNodes are combined. Columns 0, 6, 8 and 9 take
                    // the larger value, while columns 1 to 5 and 7 take the product.
                    for (int end = 0; end < 2; end++)
                    {
                        Node node = end == 0 ? piping.Node1 : piping.Node2;
                        if (node.IsGenerated || !bendNodes.Contains(node))
                        {
                            continue;
                        }
                        SRF[end, 0] = Math.Max(SRF[2, 0], SRF[end, 0]);
                        SRF[end, 6] = Math.Max(SRF[2, 6], SRF[end, 6]);
                        SRF[end, 8] = Math.Max(SRF[2, 8], SRF[end, 8]);
                        SRF[end, 9] = Math.Max(SRF[2, 9], SRF[end, 9]);
                        // When the bend body value rises above its floor and exceeds the end
                        // value, the end keeps its own magnitude but negated. Otherwise it takes
                        // the larger of the two.
                        if (SRF[2, 10] > 1.02 && SRF[2, 10] > SRF[end, 10])
                        {
                            SRF[end, 10] = -SRF[end, 10];
                        }
                        else
                        {
                            SRF[end, 10] = Math.Max(SRF[2, 10], SRF[end, 10]);
                        }
                        if (SRF[2, 11] > 1.02 && SRF[2, 11] > SRF[end, 11])
                        {
                            SRF[end, 11] = -SRF[end, 11];
                        }
                        else
                        {
                            SRF[end, 11] = Math.Max(SRF[2, 11], SRF[end, 11]);
                        }
                        // These products use the body values after the weld factor but before the
                        // body corrections below. The end rows therefore carry only their own dot
                        // and ovality corrections.
                        SRF[end, 1] *= SRF[2, 1];
                        SRF[end, 2] *= SRF[2, 2];
                        SRF[end, 3] *= SRF[2, 3];
                        SRF[end, 4] *= SRF[2, 4];
                        SRF[end, 5] *= SRF[2, 5];
                        SRF[end, 7] *= SRF[2, 7];
                    }

                    // The body row is corrected only after the ends have been combined with it.
                    SRF[2, 3] /= dotCorrection;
                    SRF[2, 2] *= ovalityCorrection;
                }
                else
                {
                    // A reducer's body row comes from the cone angle, the diameter-to-thickness
                    // ratio and the transition length. Its end rows are not combined with the
                    // body.
                    Reducer reducer = piping as Reducer;
                    if (reducer != null)
                    {
                        double largeThickness, largeDiameter, smallThickness, smallDiameter;
                        // On equal diameters, Section is taken as the large end.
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
                        // The worse of the two D/t ratios drives the reducer formulas.
                        double ratio = Math.Max(largeDiameter / largeThickness, smallDiameter / smallThickness);
                        // A zero angle defaults to 60 degrees. Cones of 30 degrees or less get 0.5
                        // in column 0.
                        double angle = reducer.Angle == 0d ? 60d : reducer.Angle;
                        SRF[2, 0] = angle <= 30d ? 0.5 : 1d;
                        SRF[2, 6] = 1d;
                        // Large knuckle radius case. For angle 60 and ratio 50: 0.0058·60·√50 ≈
                        // 2.461, giving a column 1 value of about 3.461.
                        if (reducer.R12 >= 0.1 * largeDiameter)
                        {
                            SRF[2, 1] = 1d + (0.0058 * angle * Math.Sqrt(ratio));
                            SRF[2, 4] = 1d + (0.36 * Math.Pow(angle, 0.4) * Math.Pow(ratio, (0.4 * smallDiameter / largeDiameter) - 0.5));
                        }
                        else
                        {
                            SRF[2, 1] = 1d + (0.00465 * Math.Pow(angle, 1.285) * Math.Pow(ratio, 0.39));
                            SRF[2, 4] = 1d + (0.0185 * angle * Math.Sqrt(ratio));
                        }
                        // The larger sqrt(D·t) gives the smaller ratio, and that one is kept.
                        double lengthRatio = Math.Min(
                            reducer.L12 / Math.Sqrt(largeDiameter * largeThickness),
                            reducer.L12 / Math.Sqrt(smallDiameter * smallThickness));

                        // The reducer counts as as-welded if either end node has any as-welded or
                        // capped joint type.
                        bool asWelded =
                            reducer.Node1.JointType == JointType.ButtWeldAsWelded ||
                            reducer.Node1.JointType == JointType.CappedEnd ||
                            reducer.Node1.JointType == JointType.TaperedAsWelded ||
                            reducer.Node1.JointType == JointType.OneThirdSlopeAsWelded ||
                            reducer.Node2.JointType == JointType.ButtWeldAsWelded ||
                            reducer.Node2.JointType == JointType.CappedEnd ||
                            reducer.Node2.JointType == JointType.TaperedAsWelded ||
                            reducer.Node2.JointType == JointType.OneThirdSlopeAsWelded;

                        if (asWelded)
                        {
                            // Default mismatches apply as at the ends. Each one is tested against
                            // its own section's thickness, not the large or small section.
                            double mismatch1 = reducer.Node1.Mismatch != 0d ? reducer.Node1.Mismatch : 0.00079375;
                            double mismatch2 = reducer.Node2.Mismatch != 0d ? reducer.Node2.Mismatch : 0.00079375;
                            // With lengthRatio = 0.5 this gives 1.1. From lengthRatio = 1 onward
                            // the floor of 1 applies.
                            SRF[2, 2] = Math.Max(1.2 - (0.2 * lengthRatio), 1d);
                            if (largeThickness > 0.005 && smallThickness > 0.005 &&
                                mismatch1 / reducer.Section.Thickness < 0.1 && mismatch2 / reducer.Section2.Thickness < 0.1)
                            {
                                SRF[2, 5] = Math.Max(1.8 - (0.8 * lengthRatio), 1d);
                            }
                            else
                            {
                                SRF[2, 5] = Math.Max(2.5 - (1.5 * lengthRatio), 1d);
                            }
                        }
                        else
                        {
                            // Flush reducers use the same reduced value for columns 2 and 5.
                            SRF[2, 2] = Math.Max(1.1 - (0.1 * lengthRatio), 1d);
                            SRF[2, 5] = SRF[2, 2];
                        }

                        // Columns 10 of the end rows still hold each end's defaultSIF, or 0 at a
                        // generated node. The body takes the larger one for both columns 10 and
                        // 11.
                        SRF[2, 10] = Math.Max(SRF[0, 10], SRF[1, 10]);
                        SRF[2, 11] = SRF[2, 10];

                        // The longitudinal weld factor is applied as for bends, but the reducer
                        // body row gets no dot or ovality correction in this branch.
                        if (piping.LongWeldType != LongWeldType.None)
                        {
                            double weldFactor = piping.LongWeldType == LongWeldType.ButtWeldFlush ? 1.1 : 1.3;
                            SRF[2, 2] *= weldFactor;
                            SRF[2, 5] *= weldFactor;
                            SRF[2, 7] *= weldFactor;
                        }
                    }
                    else if (piping is Pipe)
                    {
                        // A straight pipe's body row is only changed from the defaults when it has
                        // a longitudinal weld.
                        if (piping.LongWeldType != LongWeldType.None)
                        {
                            // Flush welds set columns 2, 5 and 7 to 1.1. Other welds use higher
                            // values, and walls of 0.005 or less raise columns 1, 2 and 6.
                            if (piping.LongWeldType == LongWeldType.ButtWeldFlush)
                            {
                                SRF[2, 2] = 1.1;
                                SRF[2, 5] = 1.1;
                                SRF[2, 7] = 1.1;
                            }
                            else
                            {
                                SRF[2, 4] = 1.2;
                                SRF[2, 5] = 1.3;
                                SRF[2, 7] = 1.7;
                                if (t_n <= 0.005)
                                {
                                    SRF[2, 1] = 1.4;
                                    SRF[2, 2] = 2.5;
                                    SRF[2, 6] = 1d;
                                }
                                else
                                {
                                    SRF[2, 1] = 1.1;
                                    SRF[2, 2] = 1.2;
                                }
                            }

                            // Each real end is reset and then multiplied by the weld body factors.
                            // Column 3 is set back to 1, which replaces the value the dot
                            // correction produced earlier.
                            for (int end = 0; end < 2; end++)
                            {
                                Node node = end == 0 ? piping.Node1 : piping.Node2;
                                if (node.IsGenerated)
                                {
                                    continue;
                                }
                                SRF[end, 0] = 0.5;
                                SRF[end, 3] = 1d;
                                // Flush welds or walls thicker than 0.005 keep column 6 at no less
                                // than 0.6, and other cases at no less than 1.
                                double minimum = (piping.LongWeldType == LongWeldType.ButtWeldFlush || t_n > 0.005) ? 0.6 : 1d;
                                if (SRF[end, 6] < minimum)
                                {
                                    SRF[end, 6] = minimum;
                                }
                                SRF[end, 1] *= SRF[2, 1];
                                SRF[end, 2] *= SRF[2, 2];
                                SRF[end, 4] *= SRF[2, 4];
                                SRF[end, 5] *= SRF[2, 5];
                                SRF[end, 7] *= SRF[2, 7];
                            }
                        }

                        // Every Pipe element gets these body corrections, whether or not it is
                        // welded.
                        SRF[2, 3] /= dotCorrection;
                        SRF[2, 2] *= ovalityCorrection;
                    }
                }

                // The whole scratch table, including all n columns of all three rows, is copied to
                // the element's slot.
                for (int row = 0; row < 3; row++)
                {
                    for (int i = 0; i < n; i++)
                    {
                        SIFs[piping.Index, row, i] = SRF[row, i];
                    }
                }
                // Bend ratios stored here already include the bend scale factor.
                for (int end = 0; end < 2; end++)
                {
                    Z[piping.Index, end] = sectionModuli[end];
                    Dot[piping.Index, end] = dotValues[end];
                    Dotm[piping.Index, end] = dotmValues[end];
                    A[piping.Index, end] = areas[end];
                }
            }

            // Tees are handled after all elements, so the values written here replace the
            // first-pass factors at each tee node.
            foreach (KeyValuePair<Node, Tee> pair in model.Tees)
            {
                Tee tee = pair.Value;
                if (tee.Type == TeeType.NonStandard)
                {
                    continue;
                }
                // Tees whose branch uses another material are skipped without a warning.
                if (tee.Branch.Material.Type != MaterialType.RCCMRx)
                {
                    continue;
                }
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                {
                    continue;
                }

                Node teeNode = pair.Key;
                // Dm is the run mean diameter Dr − T, and rm and rb are the run and branch mean
                // radii.
                double T = tee.Run1.Thickness;
                double Dr = tee.Run1.Diameter;
                double Dm = Dr - T;
                double rm = Dm / 2d;
                double tb = tee.Branch.Thickness;
                double Db = tee.Branch.Diameter;
                double rb = (Db - tb) / 2d;

                // These defaults remain for the factors that a case below does not set.
                double k0 = 0.5;
                double k1 = 1d;
                double k2 = 1d;
                double k3Run = 1d;
                double k4Run = 1d;
                double k5Run = 1d;
                double k3Branch = 1d;
                double k4Branch = 1d;
                double k5Branch = 1d;
                double k6 = 0.5;
                double k7 = 1d;
                // For Dr/T = 20 and Db/Dr = 0.5, k9Branch ≈ 0.0144·46.27·0.5 + 0.693 ≈ 1.026 and
                // k9Run ≈ 0.024·20·0.25 + 0.693 ≈ 0.813.
                double k9Branch = (0.0144 * Math.Pow(Dr / T, 1.28) * (Db / Dr)) + (0.429 * Math.Pow(Dr / T, 0.16));
                double k9Run = (0.024 * (Dr / T) * Math.Pow(Db / Dr, 2d)) + (0.429 * Math.Pow(Dr / T, 0.16));
                // These receive outputs of the helper calls that this method discards.
                double ignored1, ignored2, ignored3;

                switch (tee.Type)
                {
                    case TeeType.BranchConnection:
                    case TeeType.Weldolet:
                        double tRun, lReinforced, tBranch, lTaper, aReinforced;
                        // tRun is the reinforced run wall and is used instead of T in the branch
                        // formulas below.
                        PipingCode.BranchReinforcedThickness(tee, out tRun, out lReinforced, out tBranch, out lTaper, out aReinforced, true, false);
                        double Dp = Db - (2d * tb) + tRun;
                        double r2 = tee.R2;
                        // A zero R2 falls back to half the branch wall length (taper included when
                        // present), but never less than half the run wall.
                        if (r2 == 0d)
                        {
                            double length = tb;
                            if (tee.Taper)
                            {
                                length += lTaper;
                            }
                            r2 = Math.Max(length / 2d, T / 2d);
                        }
                        k2 = 2d;
                        k6 = 1.8;
                        // r2/tRun is capped at 12 before it enters k1, which has a floor of 1.2.
                        double radiusRatio = Math.Min(r2 / tRun, 12d);
                        k1 = 1.4 * Math.Pow(Dm / T, 0.182) * Math.Pow(Dp / Dm, 0.367) * Math.Pow(T / tRun, 0.382) * Math.Pow(radiusRatio, -0.148);
                        if (k1 < 1.2)
                        {
                            k1 = 1.2;
                        }
                        k4Branch = 3d * Math.Pow(rm / T, 2d / 3d) * Math.Sqrt(rb / rm) * (tb / T) * (rb / tBranch);
                        k4Run = 1.15 * Math.Pow(rb / tRun, 0.25);
                        // k3 is derived from k4 before the 1.5 floor is applied to k4, so flooring
                        // k4 does not raise k3.
                        k3Branch = 0.5 * k4Branch;
                        k3Run = 0.75 * k4Run;
                        if (k4Branch < 1.5)
                        {
                            k4Branch = 1.5;
                        }
                        if (k4Run < 1.5)
                        {
                            k4Run = 1.5;
                        }
                        if (k3Branch < 1d)
                        {
                            k3Branch = 1d;
                        }
                        if (k3Run < 1d)
                        {
                            k3Run = 1d;
                        }
                        k5Branch = 1d;
                        // With k4Run at its 1.5 floor this gives max(1.75, 1.767) ≈ 1.767.
                        k5Run = Math.Max(1.75, 2.65 / k4Run);
                        k7 = 1.7;
                        break;
                    case TeeType.SweepoletFlush:
                    case TeeType.SweepoletAsWelded:
                        // Both sweepolet variants share one routine.
                        BFSweepolet(tee, out ignored1, out ignored2, out k0, out k1, out k2, out k3Branch, out k4Branch, out k5Branch, out k3Run, out k4Run, out k5Run, out k6, out ignored3, out k7);
                        break;
                    case TeeType.Lateral:
                        WRC360(tee, out ignored3, out ignored2, out k0, out k1, out k2, out k3Branch, out k4Branch, out k5Branch, out k3Run, out k4Run, out k5Run, out k6, out ignored1, out k7);
                        break;
                    case TeeType.WeldingTee:
                        k1 = 1.5;
                        k2 = 4d;
                        k6 = 1d;
                        // For rm/T = 10, ls ≈ 4.642, which gives k3Branch ≈ 1.857, k3Run ≈ 2.321
                        // and k4 ≈ 3.110.
                        double ls = Math.Pow(rm / T, 2d / 3d);
                        k3Branch = Math.Max(0.4 * ls, 1d);
                        k3Run = Math.Max(0.5 * ls, 1d);
                        k4Branch = Math.Max(0.67 * ls, 2d);
                        k4Run = k4Branch;
                        k5Branch = 1d;
                        k5Run = 1d;
                        break;
                    // Any other tee type adds a warning but still has the default factors written
                    // below.
                    default:
                        Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(4520), tee.Type, teeNode.Name));
                        break;
                }

                double roomTemperature = tee.Branch.RoomTemperature ?? model.DefaultRoomTemperature;
                OperatingCondition condition = tee.Branch.DesignCondition ?? model.DefaultDesignCondition;
                double branchOvality = OvalityCorrection(tee.Branch.Section, tee.Branch.Material, condition, roomTemperature);
                double runOvality = OvalityCorrection(tee.Run1.Section, tee.Run1.Material, condition, roomTemperature);
                // k2 takes the larger of the branch and run ovality corrections, while each k3
                // uses its own pipe's dot correction.
                k2 *= Math.Max(branchOvality, runOvality);
                k3Run /= DotCorrection(Dr, T, tee.Run1.Material, condition);
                k3Branch /= DotCorrection(Db, tb, tee.Branch.Material, condition);

                Element element;
                int subIndex;
                // subIndex picks the row of the element at the tee node. Column 8 is left as the
                // first pass set it, and columns 10 and 11 are cleared.
                for (int run = 0; run < 2; run++)
                {
                    Pipe runPipe = run == 0 ? tee.Run1 : tee.Run2;
                    model.FindSubElement(runPipe, teeNode, out element, out subIndex);
                    SIFs[element.Index, subIndex, 0] = k0;
                    SIFs[element.Index, subIndex, 1] = k1;
                    SIFs[element.Index, subIndex, 2] = k2;
                    SIFs[element.Index, subIndex, 3] = k3Run;
                    SIFs[element.Index, subIndex, 4] = k4Run;
                    SIFs[element.Index, subIndex, 5] = k5Run;
                    SIFs[element.Index, subIndex, 6] = k6;
                    SIFs[element.Index, subIndex, 7] = k7;
                    SIFs[element.Index, subIndex, 9] = k9Run;
                    SIFs[element.Index, subIndex, 10] = 0d;
                    SIFs[element.Index, subIndex, 11] = 0d;
                }

                model.FindSubElement(tee.Branch, teeNode, out element, out subIndex);
                SIFs[element.Index, subIndex, 0] = k0;
                SIFs[element.Index, subIndex, 1] = k1;
                SIFs[element.Index, subIndex, 2] = k2;
                SIFs[element.Index, subIndex, 3] = k3Branch;
                SIFs[element.Index, subIndex, 4] = k4Branch;
                SIFs[element.Index, subIndex, 5] = k5Branch;
                SIFs[element.Index, subIndex, 6] = k6;
                SIFs[element.Index, subIndex, 7] = k7;
                SIFs[element.Index, subIndex, 9] = k9Branch;
                SIFs[element.Index, subIndex, 10] = 0d;
                SIFs[element.Index, subIndex, 11] = 0d;
                // The branch element's body row is zeroed entirely.
                for (int i = 0; i < n; i++)
                {
                    SIFs[element.Index, 2, i] = 0d;
                }
            }

            // Runs after both passes, so it sees the tee values.
            ApplyUserDefinedSIFs();

            // This loop checks neither tee type nor material, only the code and the diameter
            // ratio. The negated test also skips a NaN ratio.
            if (model.BranchForcesAtSurface)
            {
                foreach (Tee tee in model.Tees.Values)
                {
                    if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    {
                        continue;
                    }
                    if (!(tee.Branch.Diameter / tee.Run1.Diameter <= 0.5))
                    {
                        continue;
                    }
                    Element branchElement;
                    int branchSubIndex;
                    model.FindSubElement(tee.Branch, tee.Node, out branchElement, out branchSubIndex);
                    // s is the branch element's other end.
                    int s = (branchSubIndex == 0 ? 1 : 0);
                    for (int i = 0; i < n; i++)
                    {
                        // The branch factors move from the tee end to the other end of the branch
                        // element, and the tee end is cleared.
                        SIFs[branchElement.Index, s, i] = SIFs[branchElement.Index, branchSubIndex, i];
                        SIFs[branchElement.Index, branchSubIndex, i] = 0.0;
                    }
                }
            }

            // With negligible creep the method returns before the creep arrays are allocated.
            NegligibleCreep = CheckNegligibleCreep();
            if (NegligibleCreep)
            {
                Warnings.Add(AnnotationInterpreter.HiddenString(5568));
                return;
            }

            // Creep result arrays are created empty here, and RrMaxA starts with no entries.
            PmphipbA = new double[model.Elements.Count, 2, 2];
            DeltaUA = new double[model.Elements.Count, 2, 2];
            UACPm = new double[model.Elements.Count, 2];
            UACPmphipb = new double[model.Elements.Count, 2, 2];
            WACDPm = new double[model.Elements.Count, 2];
            WACDPmphipb = new double[model.Elements.Count, 2, 2];
            RrMaxA = new Dictionary<StaticCase, double>();
            Warnings.Add(AnnotationInterpreter.HiddenString(5572));
        }
    }
}
