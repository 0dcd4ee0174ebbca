/*
 * Computes stress intensification factors, section moduli and pressure stress factors for the
 * piping elements and standard tees that belong to this code, then uses them to evaluate the
 * code's stress equations at each element end. CalculateSIFs fills three shared arrays indexed by
 * element (SIFs, Z, Dot), which CalculateStresses and CalculateThermalStress read later, so it
 * must run before them; DisposeSIFs releases all three. CalculateStresses chooses a formula by the
 * load case's Equation character, gathers the solved end forces, and writes table titles and
 * cells. It copies one row of nbStresses values per end into the caller's array and tracks the
 * highest stress ratio. GetStressIDList and GetStressUnitList describe the column layout of each
 * equation's row.
 */
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Piping code with a single SIF per element location. Element ends and element bodies are
    /// handled separately, and tee nodes override the element-end values.
    /// </summary>
    public class RCCM2Code : PipingCode
    {
        /// <summary>
        /// Passes all settings to the base class and registers one SIF name, so nbSIFs is 1 and the
        /// last dimension of SIFs has length 1.
        /// </summary>
        public RCCM2Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : base(code, edition, pressureStiffening, branchModeling)
        {
            // The SIF slots, in the order CalculateSIFs fills them: one factor, slot 0.
            SIFList.AddRange(new[] { "i" });
        }

        /// <summary>
        /// Pressure stress factor per element and per end (0 = Node1, 1 = Node2). CalculateStresses
        /// multiplies it by the absolute operating pressure to get the pressure stress term. It is
        /// filled with Z in CalculateSIFs.
        /// </summary>
        protected double[,] Dot;

        /// <summary>
        /// Clears the three per-element arrays together, so none is left from an earlier model.
        /// After this call, CalculateSIFs must run again before any stress calculation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DisposeSIFs()
        {
            SIFs = null;
            Z = null;
            Dot = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CalculateSIFs()
        {
            // When PrepareIssuer(2024) returns true, nothing is allocated and the arrays keep
            // whatever they held before.
            if (!AnnotationInterpreter.PrepareIssuer(2024))
                return;

            int nbSIFs = SIFList.Count;
            // SIFs is [element, location, SIF]: location 0 and 1 are the two ends and 2 is the
            // element body factor. Rows that no pass below writes stay zero, and CalculateStresses
            // flushes an end whose end and body factors are both zero.
            SIFs = new double[model.Elements.Count, 3, nbSIFs];
            Z = new double[model.Elements.Count, 2];
            Dot = new double[model.Elements.Count, 2];
            // Scratch buffers reused from element to element: sif holds ends 0 and 1 plus the body
            // in slot 2, and modulus and pressureFactor hold one value per end.
            double[] sif = new double[3];
            double[] modulus = new double[2];
            double[] pressureFactor = new double[2];
            // Ensures the unsupported-material warning is added at most once per call, while every
            // such element is still skipped.
            bool warned = false;
            double thickness;
            double outside;
            double inside;
            double mismatch;

            // Only these four element kinds get computed values; all other elements keep zero
            // rows.
            foreach (Piping piping in model.Elements.Where(e => e is Pipe || e is Branch || e is Bend || e is Reducer))
            {
                // An element with no code of its own follows this code. An element assigned to
                // another code is left to that code.
                if (piping.PipingCode != null && piping.PipingCode != this)
                    continue;
                // Material types ordered after Cast get no factors here. CalculateStresses skips
                // the same types, so they end up with no results.
                if (piping.Material.Type > MaterialType.Cast)
                {
                    if (warned)
                        continue;
                    warned = true;
                    Warnings.Add(AnnotationInterpreter.HiddenString(5468));
                    continue;
                }

                // Values from the element's first section. A reducer's second section replaces
                // them at end 1 further down.
                thickness = piping.Thickness;
                outside = piping.OutsideDiameter;
                inside = outside - 2 * thickness;
                // Thin-wall section modulus using the mean diameter: π (D − t)² t / 4. Example: D
                // = 0.2, t = 0.01 gives π · 0.0361 · 0.01 / 4 ≈ 2.835e-4.
                modulus[0] = Math.PI * Math.Pow(outside - thickness, 2) * thickness / 4;
                // End 1 starts as a copy of end 0; only a reducer overwrites it.
                modulus[1] = modulus[0];
                // With SimplePressureStress the factor is D / 4t, otherwise d² / (D² − d²) with d
                // = D − 2t. Example: D = 0.2, t = 0.01 gives 5 for the first and 0.0324 / 0.0076 ≈
                // 4.26 for the second.
                pressureFactor[0] = model.SimplePressureStress ? outside / thickness / 4 : inside * inside / (outside * outside - inside * inside);
                pressureFactor[1] = pressureFactor[0];

                // End 0 uses Node1 and end 1 uses Node2, matching the end index used by SIFs, Z
                // and Dot.
                for (int end = 0; end < 2; end++)
                {
                    var node = end == 0 ? piping.Node1 : piping.Node2;
                    // A zero node mismatch is replaced by a fixed default, so the as-welded
                    // formulas never run with zero mismatch.
                    mismatch = node.Mismatch != 0 ? node.Mismatch : 0.0023812499999999997;
                    // At a reducer's end 1, thickness and outside are switched to the second
                    // section before the joint SIF is chosen. The tapered formulas for that end
                    // therefore use the second section's D/t.
                    if (end == 1)
                    {
                        var endReducer = piping as Reducer;
                        if (endReducer != null)
                        {
                            thickness = endReducer.Section2.Thickness;
                            outside = endReducer.Section2.Diameter;
                            inside = outside - 2 * thickness;
                            modulus[1] = Math.PI * Math.Pow(outside - thickness, 2) * thickness / 4;
                            pressureFactor[1] = model.SimplePressureStress ? outside / thickness / 4 : inside * inside / (outside * outside - inside * inside);
                        }
                    }
                    // Generated nodes get a zero end SIF.
                    if (node.IsGenerated)
                    {
                        sif[end] = 0;
                        // The joint switch is skipped, but this end's Z and Dot are still stored
                        // below. CalculateStresses takes the larger of the end and body factors,
                        // so the end is still checked when the body factor is nonzero.
                        continue;
                    }
                    // A joint type not listed here leaves sif[end] as it was.
                    switch (node.JointType)
                    {
                        case JointType.None:
                        case JointType.ButtWeldFlush:
                            sif[end] = 1;
                            break;
                        case JointType.ButtWeldAsWelded:
                        case JointType.CappedEnd:
                            // Gives 1 only when the wall is thicker than the threshold and
                            // mismatch / t ≤ 0.1; otherwise 1.8. Example: t = 0.01 with the
                            // default mismatch gives a ratio of about 0.24, so 1.8; a mismatch of
                            // 0.0005 gives 0.05, so 1.
                            sif[end] = thickness > 0.00475 && mismatch / thickness <= 0.1 ? 1 : 1.8;
                            break;
                        case JointType.FilletWeld:
                            sif[end] = 2.1;
                            break;
                        case JointType.Brazed:
                            sif[end] = 2.1;
                            break;
                        case JointType.Threaded:
                            sif[end] = 2.3;
                            break;
                        case JointType.FullFilletWeld:
                            sif[end] = 1.3;
                            break;
                        case JointType.TaperedFlush:
                        case JointType.OneThirdSlopeFlush:
                            // Example: D/t = 20 gives 1.3 + 0.072 = 1.372. The result is capped at
                            // 1.9 and reaches the cap once D/t is about 167.
                            sif[end] = Math.Min(1.3 + 0.0036 * outside / thickness, 1.9);
                            break;
                        case JointType.TaperedAsWelded:
                        case JointType.OneThirdSlopeAsWelded:
                            // Adds a mismatch term to the flush formula. Example: D/t = 20,
                            // mismatch 0.0005, t = 0.01 gives 1.3 + 0.072 + 0.18 = 1.552. With the
                            // default mismatch the sum exceeds 1.9, so the result is capped.
                            sif[end] = Math.Min(1.3 + 0.0036 * outside / thickness + 3.6 * mismatch / thickness, 1.9);
                            break;
                    }
                }

                // Body factor in slot 2: bends use the shared standard bend SIF, reducers use the
                // cone formula, and every other element gets 1.
                var bend = piping as Bend;
                if (bend != null)
                {
                    sif[2] = StdBendSIF(bend);
                }
                else
                {
                    var reducer = piping as Reducer;
                    if (reducer == null)
                    {
                        sif[2] = 1;
                    }
                    else
                    {
                        // D/t of the smaller-diameter section. When both diameters are equal, the
                        // first section is used.
                        double ratio = reducer.Section2.Diameter < reducer.Section.Diameter
                            ? reducer.Section2.Diameter / reducer.Section2.Thickness
                            : reducer.Section.Diameter / reducer.Section.Thickness;
                        // A zero cone angle is treated as 60.
                        double angle = reducer.Angle == 0 ? 60 : reducer.Angle;
                        // 0.5 + 0.01 · angle · √(D/t), limited to the range [1, 2]. Example: angle
                        // 20 and D/t 25 give 0.5 + 0.2 · 5 = 1.5; angle 60 and D/t 20 give about
                        // 3.18, which is capped to 2.
                        sif[2] = Math.Max(Math.Min(0.5 + 0.01 * angle * Math.Sqrt(ratio), 2), 1);
                    }
                }

                // Only SIF index 0 exists, because SIFList has one entry.
                for (int k = 0; k < 3; k++)
                    SIFs[piping.Index, k, 0] = sif[k];
                for (int k = 0; k < 2; k++)
                {
                    Z[piping.Index, k] = modulus[k];
                    Dot[piping.Index, k] = pressureFactor[k];
                }
            }

            // Second pass: each standard tee overwrites the end SIFs of its three members at the
            // tee node. Because it runs after the element pass, tee values replace any joint value
            // computed for those ends.
            foreach (var kv in model.Tees)
            {
                Tee tee = kv.Value;
                // Non-standard tees keep the element-pass values at their node.
                if (tee.Type == TeeType.NonStandard)
                    continue;
                // Material and code ownership are checked on the branch member only; the run
                // members take the tee values regardless.
                if (tee.Branch.Material.Type > MaterialType.Cast)
                    continue;
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    continue;

                Node node = kv.Key;
                double runThickness = tee.Run1.Thickness;
                // Mean run radius (D − T) / 2, which the characteristic formulas below use.
                double runRadius = (tee.Run1.Diameter - runThickness) / 2;
                double branchThickness = tee.Branch.Thickness;
                double branchDiameter = tee.Branch.Diameter;
                // A type with no formula keeps 1 for both factors, and the default case adds a
                // warning that names the type and the node.
                double runSIF = 1;
                double branchSIF = 1;
                double characteristic;

                switch (tee.Type)
                {
                    case TeeType.SweepoletFlush:
                    case TeeType.SweepoletAsWelded:
                        BFSweepolet(tee, out branchSIF, out runSIF, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _);
                        break;
                    case TeeType.Fabricated:
                        // Pad thickness counts up to 1.5 T. The characteristic is (T + pad/2)^2.5
                        // / (r · T^1.5). Example: T = 0.01, r = 0.095, no pad gives h ≈ 0.105,
                        // h^(2/3) ≈ 0.223, and a SIF of about 4.04.
                        double pad = Math.Min(tee.PD, 1.5 * runThickness);
                        characteristic = Math.Pow(runThickness + pad / 2, 2.5) / runRadius / Math.Pow(runThickness, 1.5);
                        // The SIF is 0.9 / h^(2/3), never below 1, and the branch side uses the
                        // same value as the run.
                        runSIF = Math.Max(0.9 / Math.Pow(characteristic, 2.0 / 3), 1);
                        branchSIF = runSIF;
                        break;
                    case TeeType.Weldolet:
                        BFWeldolet(tee, out branchSIF, out runSIF, out _, out _);
                        break;
                    case TeeType.Lateral:
                        WRC360(tee, out branchSIF, out runSIF, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _);
                        break;
                    case TeeType.WeldingTee:
                        // Characteristic 4.4 T / r. Example: T = 0.01, r = 0.095 gives h ≈ 0.463,
                        // h^(2/3) ≈ 0.599, and a SIF of about 1.50, used for both run and branch.
                        characteristic = 4.4 * runThickness / runRadius;
                        runSIF = Math.Max(0.9 / Math.Pow(characteristic, 2.0 / 3), 1);
                        branchSIF = runSIF;
                        break;
                    case TeeType.BranchConnection:
                        // The branch mean radius and the reinforcement radius from
                        // BranchReinforcedThickness feed the two factors below. The run factor is
                        // never less than 1.5 and the branch factor never less than 1.
                        double branchRadius = (branchDiameter - branchThickness) / 2;
                        BranchReinforcedThickness(tee, out _, out _, out double reinforcementRadius, out _, out _, false, false);
                        // Example: r/T = 9.5 gives a multiplier of about 4.49 · 0.4 ≈ 1.79. With
                        // rb/r = 0.5 this gives about 0.90, which is raised to the floor of 1.5.
                        runSIF = Math.Max(0.4 * Math.Pow(runRadius / runThickness, 2.0 / 3) * branchRadius / runRadius, 1.5);
                        branchSIF = Math.Max(1.5 * Math.Pow(runRadius / runThickness, 2.0 / 3) * Math.Pow(branchRadius / runRadius, 0.5) * (branchThickness / runThickness) * (branchRadius / reinforcementRadius), 1);
                        break;
                    default:
                        Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(4520), tee.Type, node.Name));
                        break;
                }

                // FindSubElement returns the actual element and which of its ends lies at the tee
                // node, for each of the three connecting members. Both runs get runSIF.
                model.FindSubElement((Element)tee.Run1, node, out Element element, out int end);
                SIFs[element.Index, end, 0] = runSIF;
                model.FindSubElement((Element)tee.Run2, node, out element, out end);
                SIFs[element.Index, end, 0] = runSIF;
                model.FindSubElement((Element)tee.Branch, node, out element, out end);
                SIFs[element.Index, end, 0] = branchSIF;
                // Zeroing the branch body factor means CalculateStresses uses only the end values
                // on this element through max(fif, sif).
                SIFs[element.Index, 2, 0] = 0;
            }

            // User-defined values are applied after the computed ones, so they can replace them,
            // and the third pass below reads the result.
            ApplyUserDefinedSIFs();

            // Third pass, for reduced branches only. It can reset the branch section modulus and
            // move the branch SIF away from the tee node.
            foreach (var kv in model.Tees)
            {
                Tee tee = kv.Value;
                if (tee.Type == TeeType.NonStandard)
                    continue;
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                    continue;
                // Full-size tees, with equal branch and run diameters, keep the element-pass Z and
                // SIF positions.
                if (tee.Branch.Diameter == tee.Run1.Diameter)
                    continue;

                Node node = kv.Key;
                double runThickness = tee.Run1.Thickness;
                double runRadius = (tee.Run1.Diameter - runThickness) / 2;
                double branchThickness = tee.Branch.Thickness;
                double branchRadius = (tee.Branch.Diameter - branchThickness) / 2;
                model.FindSubElement((Element)tee.Branch, node, out Element element, out int end);
                // Read after user-defined SIFs were applied, so a user value drives the modulus
                // below.
                double branchSIF = SIFs[element.Index, end, 0];

                // For every tee type other than the enum's zero value, both ends of the branch
                // element get Z = π rb² te, with te = min(T, i · tb). Example: rb = 0.0475, tb =
                // 0.005, T = 0.01, i = 1.5 gives te = 0.0075 and Z ≈ 5.32e-5.
                if (tee.Type != default(TeeType))
                {
                    double effectiveThickness = Math.Min(runThickness, branchSIF * branchThickness);
                    Z[element.Index, 0] = Math.PI * Math.Pow(branchRadius, 2) * effectiveThickness;
                    Z[element.Index, 1] = Z[element.Index, 0];
                }

                // The SIF move needs both the BranchForcesAtSurface option and rb / r below 0.5.
                if (!model.BranchForcesAtSurface)
                    continue;
                if (!(branchRadius / runRadius < 0.5))
                    continue;
                // The branch SIF moves to the branch element's far end and the tee-node end gets
                // zero. With the zeroed body factor, that end is then flushed in
                // CalculateStresses.
                SIFs[element.Index, 0, 0] = end == 0 ? 0 : branchSIF;
                SIFs[element.Index, 1, 0] = end == 0 ? branchSIF : 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        {
            // One standard bend factor serves as both the in-plane and out-of-plane value. The
            // operating condition is not used.
            var fif = StdBendFIF(bend, false, 0, 20);
            ki = fif;
            ko = fif;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetEquationIDList()
        {
            // Builds a new list of nine labels on every call.
            return new List<string>
            {
                AnnotationInterpreter.HiddenString(4524),
                AnnotationInterpreter.HiddenString(7444),
                AnnotationInterpreter.HiddenString(7448),
                AnnotationInterpreter.HiddenString(7452),
                AnnotationInterpreter.HiddenString(7456),
                AnnotationInterpreter.HiddenString(7460),
                AnnotationInterpreter.HiddenString(7464),
                AnnotationInterpreter.HiddenString(7468),
                AnnotationInterpreter.HiddenString(5484),
            };
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetStressIDList(char equation)
        {
            // When PrepareIssuer(2028) returns true, or the equation has no case, the result is
            // null. Each list has as many entries as the endStresses slots the matching case in
            // CalculateStresses fills; for example, '5' has ten entries for slots 0 to 9.
            if (AnnotationInterpreter.PrepareIssuer(2028)) ;
            else
            {
                switch (equation)
                {
                    case '0':
                    case '1':
                        // Equations 0 and 1 have no stress columns.
                        return new List<string>();

                    case '2':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7472), AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4568),
                        AnnotationInterpreter.HiddenString(5056), };
                    case '3':
                    case '4':
                        // 3 and 4 share one layout; only the second label differs, through the
                        // suffix chosen by the equation.
                        string unit_label = AnnotationInterpreter.HiddenString(7476) + (equation == '3' ? AnnotationInterpreter.HiddenString(4304) : AnnotationInterpreter.HiddenString(2380));
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), unit_label, AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4568),
                        AnnotationInterpreter.HiddenString(5056), AnnotationInterpreter.HiddenString(5068), };
                    case '5':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7480), AnnotationInterpreter.HiddenString(4564),
                        AnnotationInterpreter.HiddenString(4568), AnnotationInterpreter.HiddenString(5056), AnnotationInterpreter.HiddenString(5068),
                        AnnotationInterpreter.HiddenString(7484), AnnotationInterpreter.HiddenString(7488), AnnotationInterpreter.HiddenString(7492),
                        AnnotationInterpreter.HiddenString(7496), };
                    case '6':
                        // Matches the two formulas in CalculateStresses: five slots from edition
                        // 10 on, otherwise three (ratio, stress, allowable).
                        return Edition >= 10 ? new List<string>() { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7500), AnnotationInterpreter.HiddenString(4564),
                                    AnnotationInterpreter.HiddenString(4568), AnnotationInterpreter.HiddenString(5056) }
                            : new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7372), AnnotationInterpreter.HiddenString(4564) };
                    case '7':
                        return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7504), AnnotationInterpreter.HiddenString(4564) };
                    case '8':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7356), AnnotationInterpreter.HiddenString(4564),
                        AnnotationInterpreter.HiddenString(4568), AnnotationInterpreter.HiddenString(5056), AnnotationInterpreter.HiddenString(5420), };
                    case 'S':
                    case 's':
                        return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(4700), AnnotationInterpreter.HiddenString(4564) };
                }
            }
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<UNIT> GetStressUnitList(char equation)
        {
            // Same gating as GetStressIDList. Each list matches that method's entries one for one:
            // the first entry is the dimensionless ratio in slot 0, and all others are stresses.
            if (AnnotationInterpreter.PrepareIssuer(2032)) ;
            else
            {
                switch (equation)
                {
                    case '0':
                    case '1':
                        return new List<UNIT>();
                    case '2':
                        return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
                    case '3':
                    case '4':
                        return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
                    case '5':
                        return new List<UNIT> {
                        UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress,
                        UNIT.RStress, UNIT.RStress, };
                    case '6':
                        return Edition >= 10 ? new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress }
                             : new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
                    case '7':
                        return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
                    case '8':
                        return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
                    case 'S':
                    case 's':
                        return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the larger of two values, each divided by the section modulus: the SIF times the
        /// resultant moment, and a componentwise root-sum-square. In the second, forces[3] is
        /// scaled by psi = max(0.75 α / 0.9, 1), forces[4] by α, and forces[5] is unscaled.
        /// Example: α = 1.8 gives psi = 1.5; α = 1 gives psi = 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double BendStress(double sectionModulus, double sif, double fif, double[] forces)
        {
            var combined = sif * ResultantMoment(forces);
            var alpha = fif;
            var psi = Math.Max(alpha * 0.75 / 0.9, 1);
            var componentwise = Math.Sqrt(Math.Pow(forces[3] * psi, 2) + Math.Pow(forces[4] * alpha, 2) + Math.Pow(forces[5], 2));
            return Math.Max(combined, componentwise) / sectionModulus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override double CalculateThermalStress(Piping piping, int end, OperatingCondition oper, double[] forces)
        {
            double z = 0;
            double sif = 0;
            double fif = 0;
            // When PrepareIssuer(2036) returns false, the element's stored factors are read.
            // Unsupported materials give 0, and editions before 11 always use max(sif, fif) · M /
            // Z.
            if (!AnnotationInterpreter.PrepareIssuer(2036))
            {
                if (piping.Material.Type > MaterialType.Cast)
                    return 0;
                z = Z[piping.Index, end];
                sif = SIFs[piping.Index, end, 0];
                fif = SIFs[piping.Index, 2, 0];
                if (Edition < 11)
                    return Math.Max(sif, fif) * ResultantMoment(forces) / z;
            }
            var bend = piping as Bend;
            // From edition 11 on, only smooth bends, not mitered ones, use the componentwise bend
            // formula. The end SIF is passed as the SIF and the body factor as α.
            if (bend == null || bend.Miter)
                return Math.Max(sif, fif) * ResultantMoment(forces) / z;
            return BendStress(z, sif, fif, forces);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double CyclicReductionFactor(int cycles)
        {
            if (cycles <= 7000)
                return 1;
            if (cycles <= 14000)
                return 0.9;
            if (cycles <= 22000)
                return 0.8;
            if (cycles <= 45000)
                return 0.7;
            if (cycles <= 100000)
                return 0.6;
            return 0.5;
        }

        /// <summary>
        /// Returns false, with no table written, when PrepareIssuer(2040) returns true or the load
        /// case does not suit the equation. Otherwise it fills the firstElem..lastElem rows of
        /// stresses and reports the highest ratio and its element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            maxRatio = 0;
            maxElem = null;
            if (AnnotationInterpreter.PrepareIssuer(2040))
                return false;

            double[] endStresses = new double[nbStresses];
            // One force array per component case. Each element has 12 values (6 per end), so
            // forceIndex advances by 6 per end.
            double[][] forces = new double[3][];
            double fs = 0;
            var stressCase = lc as StressCase;
            if (stressCase != null)
            {
                // Combination cases are rejected for equations 2, 6, 7 and S/s, with a warning
                // that names the equation and case number.
                if (lc.Equation == '2' || lc.Equation == '6' || lc.Equation == '7' || lc.Equation == 'S' || lc.Equation == 's')
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5092), lc.Equation, lc.Number));
                    return false;
                }
                for (int i = 0; i < 3; i++)
                {
                    if (stressCase.Cases[i] == null)
                        continue;
                    // Each present component's forces are fetched and scaled by its multiplier. A
                    // multiplier of exactly 1 skips the scaling loop.
                    forces[i] = new double[model.Elements.Count * 12];
                    solution.GetForces(stressCase.Cases[i].Number, loadset, ref forces[i]);
                    double multiplier = stressCase.Multipliers[i];
                    if (multiplier == 1)
                        continue;
                    for (int k = 0; k < model.Elements.Count * 12; k++)
                        forces[i][k] *= multiplier;
                }
                // A nonzero FS replaces every equation's built-in allowable with FS times the hot
                // allowable.
                fs = stressCase.FS;

                bool valid = true;
                // Equations 3, 4 and 5 need components 0 and 1 but not 2; equation 8 needs
                // components 0 and 2 but not 1. Other equations are not checked.
                if (lc.Equation == '3' || lc.Equation == '4' || lc.Equation == '5')
                    valid = forces[0] != null && forces[1] != null && forces[2] == null;
                else if (lc.Equation == '8')
                    valid = forces[0] != null && forces[1] == null && forces[2] != null;
                if (!valid)
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5096), lc.Equation, lc.Number));
                    return false;
                }
            }
            else
            {
                // A plain load case fills only component 0, so equation 8, which needs a second
                // force set, is refused.
                if (lc.Equation == '8')
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5100), lc.Equation, lc.Number));
                    return false;
                }
                forces[0] = new double[model.Elements.Count * 12];
                solution.GetForces(lc.Number, loadset, ref forces[0]);
            }

            // The reference case gives pressure and temperature. When there is none, pressure is 0
            // and the operating temperature falls back to room temperature.
            StaticCase refCase = lc.RefCase ?? (lc as StaticCase);
            GetThermalCycles(lc, out bool thermalRange, out bool elementCycles, out int nbCycles, out int[] cycles);
            // One reduction factor for the whole case when there is a thermal range without
            // per-element cycles. With per-element cycles, each end recomputes it further down.
            double reduction = thermalRange && !elementCycles ? CyclicReductionFactor(nbCycles) : 0;
            string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string pressureUnit = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
            string momentUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
            string modulusUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
            // Headers first, then two equation-specific title rows and a blank one. Equations 7
            // and 8 show either one cycle count and reduction, or columns for per-element cycles.
            WriteHeaders(lc, true);

            switch (lc.Equation)
            {
                case '2':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7508));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(424), modulusUnit, stressUnit));
                    break;
                case '3':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7512));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(4620), modulusUnit, stressUnit));
                    break;
                case '4':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7516));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(4620), modulusUnit, stressUnit));
                    break;
                case '5':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7520));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(4620), modulusUnit, stressUnit));
                    break;
                case '6':
                    if (Edition > 9)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7528));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(424), modulusUnit, stressUnit));
                    }
                    else
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7524));
                        Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), stressUnit));
                    }
                    break;
                case '7':
                    if (elementCycles)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5140));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7536));
                    }
                    else
                    {
                        Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(5128), reduction, nbCycles));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7532));
                    }
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentUnit, AnnotationInterpreter.HiddenString(424), modulusUnit, stressUnit));
                    break;
                case '8':
                    if (elementCycles)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7428));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7544));
                    }
                    else
                    {
                        Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(7420), reduction, nbCycles));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(7540));
                    }
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), momentUnit, AnnotationInterpreter.HiddenString(4620), modulusUnit, stressUnit));
                    break;
                case 'S':
                case 's':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(7548));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentUnit, AnnotationInterpreter.HiddenString(424), modulusUnit, stressUnit));
                    break;
            }
            Output.AddTitle();
            Output.WriteTitles();

            Element supElement = null;
            Material material = null;
            double pressure = 0;
            double temperature = 0;
            double designTemperature = 0;
            double roomTemperature = 0;
            double coldAllowable = 0;
            double hotAllowable = 0;
            double yield = 0;
            double[] endForces = new double[6];
            // stressIndex counts nbStresses values per end and two ends per element; forceIndex
            // counts 12 per element. Every end, skipped or not, must advance both so the rows stay
            // aligned.
            int stressIndex = firstElem * nbStresses * 2;
            int forceIndex = firstElem * 12;

            for (int index = firstElem; index <= lastElem; index++)
            {
                Element element = model.Elements[index];
                // Unchecked elements and unsupported materials are flushed at both ends, which
                // keeps both indices in step.
                if (!IsElementChecked(element) || element.Material.Type > MaterialType.Cast)
                {
                    FlushElementStresses(element, 0, stresses, nbStresses, ref stressIndex, ref forceIndex);
                    FlushElementStresses(element, 1, stresses, nbStresses, ref stressIndex, ref forceIndex);
                    continue;
                }

                // Pressure, temperatures and allowables are refreshed only when the super element
                // changes. Material properties are read again only if the material or one of the
                // three temperatures differs from the cached values.
                Element sup = model.FindSupElement(element);
                if (sup != supElement)
                {
                    supElement = sup;
                    double room = supElement.RoomTemperature ?? model.DefaultRoomTemperature;
                    // The design temperature comes from the super element's design condition, or
                    // the model default when it has none. The super element is cast to Piping
                    // here.
                    double design = (((Piping)supElement).DesignCondition ?? model.DefaultDesignCondition).Temperature;
                    OperatingCondition condition = refCase?.GetOperatingCondition(supElement);
                    pressure = condition != null ? Math.Abs(condition.Pressure) : 0;
                    double operating = condition != null ? condition.Temperature : room;
                    if (material != supElement.Material || temperature != operating || designTemperature != design || roomTemperature != room)
                    {
                        material = supElement.Material;
                        temperature = operating;
                        designTemperature = design;
                        roomTemperature = room;
                        coldAllowable = material.GetProperty(AnnotationInterpreter.HiddenString(2220), roomTemperature, 0.0);
                        // The hot allowable is taken at the operating temperature when
                        // HotAllowable is set, otherwise at the design temperature.
                        hotAllowable = material.GetProperty(AnnotationInterpreter.HiddenString(2220), model.HotAllowable ? temperature : designTemperature, 0.0);
                        // The yield property is needed only by the older form of equation 6. A
                        // missing (NaN) value triggers a warning naming the material and falls
                        // back to 1.5 times the hot allowable.
                        if (lc.Equation == '6' && Edition <= 9)
                        {
                            yield = material.GetProperty(AnnotationInterpreter.HiddenString(2768), model.HotAllowable ? temperature : designTemperature, 0.0);
                            if (double.IsNaN(yield))
                            {
                                Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(5164), material.Name, AnnotationInterpreter.HiddenString(5168)));
                                yield = 1.5 * hotAllowable;
                            }
                        }
                    }
                }

                // The body factor is shared by both ends of the element.
                double fif = SIFs[index, 2, 0];
                var bend = element as Bend;
                bool bendStress = bend != null && !bend.Miter;

                for (int end = 0; end < 2; end++)
                {
                    double sif = SIFs[index, end, 0];
                    double maxSIF = Math.Max(fif, sif);
                    // Both factors zero, as at generated nodes on plain pipe or at a branch end
                    // moved away from a tee: the end is flushed without output.
                    if (maxSIF == 0)
                    {
                        FlushElementStresses(element, end, stresses, nbStresses, ref stressIndex, ref forceIndex);
                        continue;
                    }
                    // 0.75 i, never below 1. Example: i = 1.8 gives 1.35; i = 1.2 gives 0.9, which
                    // is raised to 1.
                    double sif075 = Math.Max(0.75 * maxSIF, 1);
                    double sectionModulus = Z[index, end];
                    double pressureFactor = Dot[index, end];
                    if (elementCycles)
                    {
                        // Per-element cycles are stored per end at 2 · index + end.
                        nbCycles = cycles[2 * index + end];
                        reduction = CyclicReductionFactor(nbCycles);
                    }
                    WriteElementDescription(element, end);

                    // For every case, slot 0 is the ratio, slot 1 the stress compared, slot 2 the
                    // allowable, and later slots are component terms.
                    switch (lc.Equation)
                    {
                        case '2':
                            {
                                // Pressure term plus 0.75i · M / Z, compared with the hot
                                // allowable. Example: factor 5 and pressure 2 give 10; adding a
                                // moment term of 4.76 gives 14.76, and against an allowable of 120
                                // the ratio is about 0.12.
                                endStresses[2] = fs == 0 ? hotAllowable : fs * hotAllowable;
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                endStresses[3] = pressureFactor * pressure;
                                double moment = ResultantMoment(endForces);
                                endStresses[4] = sif075 * moment / sectionModulus;
                                endStresses[1] = endStresses[3] + endStresses[4];
                                endStresses[0] = endStresses[1] / endStresses[2];
                                Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell((object)pressureFactor, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(moment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell((object)sif075, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(sectionModulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case '3':
                        case '4':
                        case '5':
                            {
                                // Without FS, the allowable is 1.2, 1.8 or 2.4 times the hot
                                // allowable for equations 3, 4 and 5.
                                endStresses[2] = fs == 0 ? hotAllowable * (lc.Equation == '3' ? 1.2 : lc.Equation == '4' ? 1.8 : 2.4) : fs * hotAllowable;
                                // With two components, component 0 gives the first moment and
                                // component 1 the occasional one. A plain load case has only
                                // component 0, so the first moment term is 0 and component 0 is
                                // treated as occasional.
                                double[] primary = forces[1] == null ? null : forces[0];
                                double[] secondary = forces[1] == null ? forces[0] : forces[1];
                                double moment = 0;
                                endStresses[4] = 0;
                                if (primary != null)
                                {
                                    Array.Copy(primary, forceIndex, endForces, 0, 6);
                                    moment = ResultantMoment(endForces);
                                    endStresses[4] = sif075 * moment / sectionModulus;
                                }
                                Array.Copy(secondary, forceIndex, endForces, 0, 6);
                                double occasionalMoment = ResultantMoment(endForces);
                                endStresses[5] = sif075 * occasionalMoment / sectionModulus;
                                endStresses[3] = pressureFactor * pressure;
                                endStresses[1] = endStresses[3] + endStresses[4] + endStresses[5];
                                endStresses[0] = endStresses[1] / endStresses[2];
                                Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell((object)pressureFactor, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(moment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(occasionalMoment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell((object)sif075, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(sectionModulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                // Equation 5 writes its own total, allowable and ratio cells, and
                                // adds a second check. If twice the pressure stress is at most the
                                // hot allowable, the two moment terms are compared with 1.9 times
                                // the hot allowable; otherwise twice the pressure stress is
                                // compared with twice the hot allowable. The ratio is the larger
                                // of the two checks.
                                if (lc.Equation == '5')
                                {
                                    Output.AddCell(endStresses[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(endStresses[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    if (2 * pressureFactor * pressure <= hotAllowable)
                                    {
                                        endStresses[6] = endStresses[4] + endStresses[5];
                                        endStresses[7] = 1.9 * hotAllowable;
                                        endStresses[0] = Math.Max(endStresses[0], endStresses[6] / endStresses[7]);
                                        Output.AddCell(endStresses[6], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                        Output.AddCell(endStresses[7], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                        Output.AddCell(18);
                                    }
                                    else
                                    {
                                        endStresses[8] = 2 * pressureFactor * pressure;
                                        endStresses[9] = 2 * hotAllowable;
                                        endStresses[0] = Math.Max(endStresses[0], endStresses[8] / endStresses[9]);
                                        Output.AddCell(18);
                                        Output.AddCell(endStresses[8], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                        Output.AddCell(endStresses[9], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    }
                                    Output.AddCell((object)endStresses[0], AnnotationInterpreter.HiddenString(408));
                                }
                                break;
                            }
                        case '6':
                            {
                                if (Edition > 9)
                                {
                                    endStresses[2] = fs == 0 ? 1.6 * hotAllowable : fs * hotAllowable;
                                    Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                    endStresses[3] = pressureFactor * pressure;
                                    double moment = ResultantMoment(endForces);
                                    endStresses[4] = sif075 * moment / sectionModulus;
                                    endStresses[1] = endStresses[3] + endStresses[4];
                                    endStresses[0] = endStresses[1] / endStresses[2];
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell((object)pressureFactor, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(moment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                    Output.AddCell((object)sif075, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(sectionModulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(endStresses[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell(endStresses[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                }
                                else
                                {
                                    // Editions up to 9: twice the pressure term against 0.95 times
                                    // the yield. Example: a pressure term of 10 and a yield of 250
                                    // give 20 / 237.5 ≈ 0.084.
                                    endStresses[2] = 0.95 * yield;
                                    endStresses[1] = 2 * pressureFactor * pressure;
                                    endStresses[0] = endStresses[1] / endStresses[2];
                                    Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                    Output.AddCell((object)pressureFactor, AnnotationInterpreter.HiddenString(408));
                                }
                                break;
                            }
                        case '7':
                            {
                                // Without FS, the allowable is the reduction times (1.25 Sc + 0.25
                                // Sh). Example: Sc = 138, Sh = 120, reduction 0.8 gives 0.8 ·
                                // 202.5 = 162.
                                endStresses[2] = fs == 0 ? reduction * (1.25 * coldAllowable + 0.25 * hotAllowable) : fs * hotAllowable;
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                double moment = ResultantMoment(endForces);
                                // This equation uses the full larger SIF, not the 0.75 form. From
                                // edition 11, smooth bends use the componentwise bend formula
                                // instead.
                                endStresses[1] = Edition >= 11 && bendStress
                                    ? BendStress(sectionModulus, sif, fif, endForces)
                                    : maxSIF * moment / sectionModulus;
                                endStresses[0] = endStresses[1] / endStresses[2];
                                Output.AddCell(moment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell((object)maxSIF, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(sectionModulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case '8':
                            {
                                // Same range allowable as equation 7 plus the hot allowable; the
                                // example above gives 162 + 120 = 282. Component 2 gives the range
                                // moment and component 0 the sustained moment.
                                endStresses[2] = fs == 0 ? reduction * (1.25 * coldAllowable + 0.25 * hotAllowable) + hotAllowable : fs * hotAllowable;
                                Array.Copy(forces[2], forceIndex, endForces, 0, 6);
                                double thermalMoment = ResultantMoment(endForces);
                                endStresses[5] = Edition >= 11 && bendStress
                                    ? BendStress(sectionModulus, sif, fif, endForces)
                                    : maxSIF * thermalMoment / sectionModulus;
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                double moment = ResultantMoment(endForces);
                                endStresses[4] = sif075 * moment / sectionModulus;
                                endStresses[3] = pressureFactor * pressure;
                                endStresses[1] = endStresses[3] + endStresses[4] + endStresses[5];
                                endStresses[0] = endStresses[1] / endStresses[2];
                                Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell((object)pressureFactor, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(moment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(thermalMoment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell((object)maxSIF, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(sectionModulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endStresses[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case 'S':
                        case 's':
                            {
                                // Without FS, the allowable is three times the cold allowable;
                                // with FS it is FS times the hot allowable, as in every other
                                // equation.
                                endStresses[2] = fs == 0 ? 3 * coldAllowable : fs * hotAllowable;
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                double moment = ResultantMoment(endForces);
                                endStresses[1] = Edition >= 11 && bendStress
                                    ? BendStress(sectionModulus, sif, fif, endForces)
                                    : maxSIF * moment / sectionModulus;
                                endStresses[0] = endStresses[1] / endStresses[2];
                                Output.AddCell(moment, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell((object)maxSIF, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(sectionModulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                    }

                    // The first nbStresses slots become this end's row in the caller's array; then
                    // both indices move on to the next end.
                    Array.Copy(endStresses, 0, stresses, stressIndex, nbStresses);
                    stressIndex += nbStresses;
                    forceIndex += 6;
                    // All equations except 5 share these closing cells: stress, optional
                    // per-element cycles and reduction, allowable and ratio.
                    if (lc.Equation != '5')
                    {
                        Output.AddCell(endStresses[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                        if (elementCycles)
                        {
                            Output.AddCell((object)nbCycles, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)reduction, AnnotationInterpreter.HiddenString(408));
                        }
                        Output.AddCell(endStresses[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                        Output.AddCell((object)endStresses[0], AnnotationInterpreter.HiddenString(408));
                    }
                    Output.WriteCells();
                    // Uses >=, so among equal ratios the later end sets maxElem. A NaN ratio never
                    // replaces the current maximum.
                    if (endStresses[0] >= maxRatio)
                    {
                        maxRatio = endStresses[0];
                        maxElem = element;
                    }
                }
            }

            // Runs once, after every end in the range has its row.
            ExtendBranchStresses(nbStresses, ref stresses, false);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
        {
            PressureBendStiffening = false;
            PressureBendSIF = false;
            TeeModeling = branchModeling;
        }
    }
}
