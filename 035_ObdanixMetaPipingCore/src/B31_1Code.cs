/*
 * Computes stress intensification factors, section moduli and pressure-stress factors for pipes,
 * bends, reducers and tee sub-elements, then checks each element end against an allowable stress
 * for the load case's equation. CalculateSIFs fills the per-element arrays SIFs, Z and Dot, which
 * CalculateThermalStress and CalculateStresses read by element index, so it must run before them;
 * DisposeSIFs clears them. Tee factors overwrite the ends of run and branch sub-elements after the
 * straight-element pass, and user-defined SIFs are applied before the branch section moduli are
 * derived. Each equation's ID list and unit list line up slot by slot with the stress values
 * written per end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.Wrappers;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Core
{
    public class B31_1Code : PipingCode
    {
        /// <summary>
        /// Passes all settings to PipingCode and then registers a single SIF name, which sets the
        /// last dimension of the SIFs array to one.
        /// </summary>
        public B31_1Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : base(code, edition, pressureStiffening, branchModeling)
        {
            // The SIF slots, in the order CalculateSIFs fills them: one factor, slot 0.
            SIFList.AddRange(new[] { "i" });
        }

        /// <summary>
        /// Pressure-stress factor per element and end, [element index, end 0 or 1];
        /// CalculateStresses multiplies it by the operating pressure to get the pressure stress
        /// term.
        /// </summary>
        protected double[,] Dot;

        /// <summary>
        /// Releases the three per-element arrays; CalculateSIFs must run again before any stress
        /// method indexes into them.
        /// </summary>
        protected override void DisposeSIFs()
        {
            // VerifyRegistry returns true, so the arrays are always cleared here.
            if (VerifyRegistry())
            {
                Dot = null;
                Z = null;
                SIFs = null;
            }
        }

        /// <summary>
        /// Two passes build the factors: straight elements get end and body SIFs from joint types
        /// and geometry, then tees overwrite the ends of their sub-elements. User-defined SIFs are
        /// applied next, and a final tee pass derives branch section moduli from the resulting
        /// SIFs. Elements that are skipped keep zeros in every array, and CalculateStresses treats
        /// a zero SIF as "no stress at this end".
        /// </summary>
        protected override void CalculateSIFs()
        {
            // F holds end 0, end 1 and body factors, C the section modulus at each end, and D the
            // pressure-stress factor at each end; all three are reused from one element to the
            // next.
            double[] F = new double[3];
            double[] C = new double[2];
            double[] D = new double[2];
            // Makes the material warning appear once per run rather than once per element.
            bool GoOut = false;

            // SIFs is [element, 0 = end 1, 1 = end 2, 2 = body, SIF slot]; Z and Dot are [element,
            // end].
            SIFs = new double[model.Elements.Count, 3, SIFList.Count];
            Z = new double[model.Elements.Count, 2];
            Dot = new double[model.Elements.Count, 2];

            foreach (Element E in model.Elements.Where(O => O is Pipe || O is Branch || O is Reducer || O is Bend))
            {
                Piping P = (Piping)E;
                Reducer R = E as Reducer;

                // Elements assigned to another piping code are left at zero so that code's own
                // calculation governs them.
                if (P.PipingCode != null && P.PipingCode != this)
                    continue;

                // Elements whose material type number is above 9 get no factors and are later
                // flushed from the stress output.
                if ((int)P.Material.Type > 9)
                {
                    if (!GoOut)
                    {
                        GoOut = true;
                        Warnings.Add(AnnotationInterpreter.HiddenString(4976));
                    }
                    continue;
                }

                double th = P.Thickness;
                double D0 = P.OutsideDiameter;
                double Di = D0 - 2.0 * th;

                // Section modulus of a tube with outside diameter D0 and inside diameter Di,
                // pi*(D0^4 - Di^4)/(32*D0); both ends share it unless a reducer changes the second
                // section.
                C[0] = Math.PI * (Math.Pow(D0, 4.0) - Math.Pow(Di, 4.0)) / (32.0 * D0);
                C[1] = C[0];

                // Pressure-stress factor, either D0/(4*th) or Di^2/(D0^2 - Di^2); for D0 = 0.2 and
                // th = 0.01 these give 5 and 0.0324/0.0076 ≈ 4.26.
                D[0] = model.SimplePressureStress ? (D0 / th) / 4.0 : Di * Di / (D0 * D0 - Di * Di);
                D[1] = D[0];

                for (int end = 0; end < 2; end++)
                {
                    Node N = end == 0 ? P.Node1 : P.Node2;

                    double mi = (N.Mismatch != 0) ? N.Mismatch : 0.00079375; // 1/32" if not given

                    // Only the second end of a reducer takes new th, D0 and Di; these also feed
                    // the weld-factor formulas below for that end.
                    if (end == 1 && R is not null)
                    {
                        // Second end of a reducer uses its second section
                        th = R.Section2.Thickness;
                        D0 = R.Section2.Diameter;
                        Di = D0 - 2.0 * th;

                        C[1] = Math.PI * (Math.Pow(D0, 4.0) - Math.Pow(Di, 4.0)) / (32.0 * D0);
                        D[1] = model.SimplePressureStress ? (D0 / th) / 4.0 : Di * Di / (D0 * D0 - Di * Di);
                    }

                    // A zero end factor makes CalculateStresses fall back to the body factor,
                    // because it uses the larger of the two.
                    if (N.IsGenerated)
                    {
                        F[end] = 0;
                        continue;
                    }

                    // Joint types without a case leave F[end] at whatever the previous element or
                    // end put there.
                    switch (N.JointType)
                    {
                        case JointType.None:
                        case JointType.ButtWeldFlush:
                            F[end] = 1.0;
                            break;
                        case JointType.FilletWeld:
                            // Editions below 13 use the higher fillet-weld factor.
                            F[end] = Edition < 13 ? 2.1 : 1.3;
                            break;
                        case JointType.FullFilletWeld:
                            F[end] = 1.3;
                            break;
                        case JointType.CappedEnd:
                        case JointType.ButtWeldAsWelded:
                            // A thick wall with a small absolute and relative mismatch gives 1.0.
                            // Otherwise 0.9 + 2.7*mi/th is clamped to [1.0, 1.9]; for example th =
                            // 0.01 and mi = 0.002 fails the first test, passes the second and
                            // gives 0.9 + 0.54 = 1.44. Mismatches beyond both limits give a
                            // warning and 1.9.
                            if (th >= 0.0060198 && mi <= 0.0015875 && mi / th <= 0.13)
                                F[end] = 1.0;
                            else if ((th >= 0.0060198 && mi <= 0.003175) || (th < 0.0060198 && mi <= 0.0015875 && mi / th <= 0.33))
                                F[end] = Math.Max(Math.Min(0.9 + 2.7 * mi / th, 1.9), 1.0);
                            else
                            {
                                Warnings.Add(AnnotationInterpreter.HiddenString(4964) + N.Name + AnnotationInterpreter.HiddenString(4968));
                                F[end] = 1.9;
                            }
                            break;
                        case JointType.OneThirdSlopeAsWelded:
                        case JointType.TaperedAsWelded:
                            // Rises with the D0/th slenderness and the relative mismatch and is
                            // capped at 1.9 with no lower floor.
                            F[end] = Math.Min(1.3 + 0.0036 * D0 / th + 3.6 * mi / th, 1.9);
                            break;
                        case JointType.Brazed:
                            Warnings.Add(AnnotationInterpreter.HiddenString(4980) + N.Name + AnnotationInterpreter.HiddenString(4984));
                            F[end] = 2.3;
                            break;
                        case JointType.Threaded:
                            F[end] = 2.3;
                            break;
                        case JointType.OneThirdSlopeFlush:
                        case JointType.TaperedFlush:
                            // Same as the as-welded taper formula without the mismatch term.
                            F[end] = Math.Min(1.3 + 0.0036 * D0 / th, 1.9);
                            break;
                        default:
                            break;
                    }
                }

                // The body factor comes from the shared bend SIF for bends, from cone geometry for
                // reducers, and is 1.0 for other elements.
                if (E is Bend B)
                    F[2] = PipingCode.StdBendSIF(B);
                else if (R is not null)
                {
                    double t1 = R.Section.Thickness;
                    double d1 = R.Section.Diameter;
                    double t2 = R.Section2.Thickness;
                    double d2 = R.Section2.Diameter;
                    // Uses the D/t of the smaller section: with d1 = 0.3, t1 = 0.01, d2 = 0.2 and
                    // t2 = 0.008 the ratio is 25.
                    double ratio = d2 < d1 ? d2 / t2 : d1 / t1;
                    double angle = R.Angle != 0 ? R.Angle : 60.0;

                    // 0.5 + 0.01*angle*sqrt(ratio) clamped to [1, 2]; with ratio 25 a 20-degree
                    // cone gives 1.5, and the 60-degree default gives 3.5, which is clamped to
                    // 2.0.
                    F[2] = Math.Max(Math.Min(0.5 + 0.01 * angle * Math.Sqrt(ratio), 2.0), 1.0);
                }
                else
                    F[2] = 1.0;

                // Stores end and body factors in SIF slot 0, the only slot, indexed by the
                // element's model index.
                for (int i = 0; i < 3; i++)
                    SIFs[P.Index, i, 0] = F[i];

                for (int i = 0; i < 2; i++)
                {
                    Z[P.Index, i] = C[i];
                    Dot[P.Index, i] = D[i];
                }
            }

            // Tee pass: computes a branch factor ib and a run factor ir at each tee node, then
            // overwrites the end factors of the sub-elements meeting there.
            foreach (KeyValuePair<Node, Tee> pair in model.Tees)
            {
                Tee T = pair.Value;

                // Non-standard tees, and tees whose branch material type is above 9, keep the
                // factors from the first pass.
                if (T.Type == TeeType.NonStandard || (int)T.Branch.Material.Type > 9)
                    continue;

                if (T.Branch.PipingCode != null && T.Branch.PipingCode != this)
                    continue;

                Node N = pair.Key;
                double Th = T.Run1.Thickness;
                // Mean radius of the first run pipe.
                double r2 = (T.Run1.Diameter - Th) / 2.0;
                double tb = T.Branch.Thickness;
                double Db = T.Branch.Diameter;
                double ib = 1.0;
                double ir = 1.0;

                switch (T.Type)
                {
                    // Branch-connection geometry: Tp and rp are the reinforced branch wall and its
                    // outer radius, and missing values are derived from the branch size.
                    case TeeType.BranchConnection:
                        {
                            double rm = (Db - tb) / 2.0;
                            double L1 = T.L1;
                            double rp = T.RP;
                            double Tp = T.TN;
                            double y = 0;

                            // With neither value given, the branch pipe itself is used: Tp = tb
                            // and rp = Db/2.
                            if (Tp == 0 && rp == 0)
                            {
                                Tp = tb;
                                rp = Db / 2.0;
                            }
                            else if (Tp == 0 || rp == 0)
                            {
                                // For a tapered branch, y is how far rp lies outside the branch
                                // pipe, and Tp becomes tb + 0.667*y. If only Tp was given, rp is
                                // derived from it first.
                                if (T.Taper)
                                {
                                    if (rp == 0)
                                        rp = Db / 2.0 - tb + Tp;
                                    y = rp - Db / 2.0;
                                    Tp = tb + 0.667 * y;
                                }
                                else if (Tp != 0)
                                    rp = Db / 2.0 - tb + Tp;
                                else
                                    Tp = rp - Db / 2.0 + tb;
                            }

                            // These geometry checks only add warnings; the factor is still
                            // computed.
                            if (r2 / Th > 50)
                                Warnings.Add(AnnotationInterpreter.HiddenString(4988) + N.Name);

                            if (rm / r2 > 0.5)
                                Warnings.Add(AnnotationInterpreter.HiddenString(4992) + N.Name);

                            double R2 = T.R2;
                            if (R2 != 0 && (R2 < Tp / 2.0 || R2 < Th / 2.0 || R2 < (tb + y) / 2.0))
                                Warnings.Add(AnnotationInterpreter.HiddenString(4996) + N.Name);

                            // If the reinforcement extends far enough along the branch (L1 at
                            // least 0.5*sqrt((Db/2 - tb)*Tp)), rm moves outward by half the
                            // difference Tp - tb.
                            if (Tp != tb && L1 != 0)
                            {
                                double limit = 0.5 * Math.Sqrt((Db / 2.0 - tb) * Tp);
                                if (L1 >= limit)
                                    rm = (Db - 2.0 * tb + Tp) / 2.0;
                            }

                            // The branch factor is floored at 1, and the run ends get the same
                            // value. C[0] becomes pi*rm^2*Tp, which is later stored as the branch
                            // section modulus for both ends.
                            ib = Math.Max(1.5 * Math.Pow(r2 / Th, 2.0 / 3.0) * Math.Sqrt(rm / r2) * (tb / Th) * (rm / rp), 1.0);
                            ir = ib;
                            C[0] = Math.PI * Math.Pow(rm, 2.0) * Tp;
                            break;
                        }
                    case TeeType.WeldingTee:
                        {
                            // Editions below 13 always use h = 4.4*Th/r2, as do tees meeting both
                            // the RX and TN limits; other tees use 3.1*Th/r2.
                            double h = (Edition < 13 || (T.RX >= Db / 8.0 && T.TN >= 1.5 * Th)) ? 4.4 * Th / r2 : 3.1 * Th / r2;
                            // 0.9/h^(2/3) floored at 1; for Th = 0.01 and r2 = 0.1, h = 0.44 and
                            // ib ≈ 0.9/0.578 ≈ 1.56.
                            ib = Math.Max(0.9 / Math.Pow(h, 2.0 / 3.0), 1.0);
                            ir = ib;
                            break;
                        }
                    case TeeType.Fabricated:
                        {
                            // Pads up to 1.5*Th thick use an h built from Th + PD/2; thicker pads
                            // use a fixed 4.05*Th/r2.
                            double h = T.PD <= 1.5 * Th ? Math.Pow(Th + T.PD / 2.0, 2.5) / r2 / Math.Pow(Th, 1.5) : 4.05 * Th / r2;
                            ib = Math.Max(0.9 / Math.Pow(h, 2.0 / 3.0), 1.0);
                            ir = ib;
                            break;
                        }
                    case TeeType.SweepoletFlush:
                    case TeeType.SweepoletAsWelded:
                        // Only the branch and run factors from these helpers are used; their other
                        // outputs are discarded.
                        BFSweepolet(T, out ib, out ir, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _);
                        break;
                    case TeeType.Weldolet:
                        BFWeldolet(T, out ib, out ir, out _, out _);
                        break;
                    case TeeType.ExtrudedOutlet:
                        {
                            double h = Th / r2;
                            ib = Math.Max(0.9 / Math.Pow(h, 2.0 / 3.0), 1.0);
                            ir = ib;
                            break;
                        }
                    case TeeType.WeldedInContourInsert:
                        {
                            double h;
                            // Before edition 13 the RX and TN limits only trigger a warning and h
                            // stays 4.4*Th/r2; later editions switch to 3.1*Th/r2 when either
                            // limit is not met.
                            if (Edition < 13)
                            {
                                if ((T.RX != 0 && T.RX < Db / 8.0) || (T.TN != 0 && T.TN < 1.5 * Th))
                                    Warnings.Add(AnnotationInterpreter.HiddenString(5000) + N.Name);
                                h = 4.4 * Th / r2;
                            }
                            else
                                h = (T.RX >= Db / 8.0 && T.TN >= 1.5 * Th) ? 4.4 * Th / r2 : 3.1 * Th / r2;

                            ib = Math.Max(0.9 / Math.Pow(h, 2.0 / 3.0), 1.0);
                            ir = ib;
                            break;
                        }
                    case TeeType.BranchWeldedOnFitting:
                        {
                            double h = 3.3 * Th / r2;
                            ib = Math.Max(0.9 / Math.Pow(h, 2.0 / 3.0), 1.0);
                            ir = ib;
                            break;
                        }
                    case TeeType.Lateral:
                        WRC360(T, out ib, out ir, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _);
                        break;
                    // Tee types without a case leave ib and ir at 1.0.
                    default:
                        break;
                }

                Element sub;
                int end;

                // Run ends are overwritten for all tee types except branch connections, whose run
                // pipes keep the factors from the first pass.
                if (T.Type != TeeType.BranchConnection)
                {
                    model.FindSubElement(T.Run1, N, out sub, out end);
                    SIFs[sub.Index, end, 0] = ir;
                    model.FindSubElement(T.Run2, N, out sub, out end);
                    SIFs[sub.Index, end, 0] = ir;
                }

                model.FindSubElement(T.Branch, N, out sub, out end);
                // The branch end at the tee gets ib, and the branch body factor is zeroed so the
                // stress check does not also apply the first-pass body factor along that
                // sub-element.
                SIFs[sub.Index, end, 0] = ib;
                SIFs[sub.Index, 2, 0] = 0;

                // Only branch connections set Z here; other tees get their branch moduli in the
                // last pass.
                if (T.Type == TeeType.BranchConnection)
                {
                    Z[sub.Index, 0] = C[0];
                    Z[sub.Index, 1] = C[0];
                }
            }

            // User-defined SIFs are applied here, between the two tee passes, so the branch moduli
            // below are built from the SIF values that apply after any user overrides.
            ApplyUserDefinedSIFs();

            foreach (KeyValuePair<Node, Tee> pair in model.Tees)
            {
                Tee T = pair.Value;

                if (T.Type == TeeType.NonStandard)
                    continue;

                if (T.Branch.PipingCode != null && T.Branch.PipingCode != this)
                    continue;

                // Branch connections already have Z from C[0], and equal-diameter tees keep the
                // tube modulus from the first pass.
                if (T.Type == TeeType.BranchConnection || T.Branch.Diameter == T.Run1.Diameter)
                    continue;

                double Th = T.Run1.Thickness;
                double tb = T.Branch.Thickness;
                // Mean radius of the branch.
                double rb = (T.Branch.Diameter - tb) / 2.0;

                model.FindSubElement(T.Branch, pair.Key, out Element sub, out int end);
                double i0 = SIFs[sub.Index, end, 0];

                // Slot 0 uses an effective wall min(Th, i0*tb) and slot 1 uses min(Th,
                // max(0.75*i0, 1)*tb). CalculateStresses reads slot 0 for the expansion equations
                // and slot 1 for the others.
                Z[sub.Index, 0] = Math.PI * Math.Pow(rb, 2.0) * Math.Min(Th, i0 * tb);
                Z[sub.Index, 1] = Math.PI * Math.Pow(rb, 2.0) * Math.Min(Th, Math.Max(0.75 * i0, 1.0) * tb);
            }
        }

        /// <summary>
        /// Sets the flexibility factors of a bend.
        /// </summary>
        /// <param name="bend">Bend to calculate flexibility factors for.</param>
        /// <param name="oper">Selected operating condition, or null.</param>
        /// <param name="ki">Set to the in-plane flexibility factor.</param>
        /// <param name="ko">Set to the out-plane flexibility factor.</param>
        public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        {
            // VerifyRegistry returns true, so the factors are always set.
            if (VerifyRegistry())
            {
                // Without an operating condition the bend factor is computed with no pressure
                // stiffening and zero pressure; otherwise the operating pressure is used if
                // stiffening is enabled.
                double r0 = oper == null ? PipingCode.StdBendFIF(bend, false, 0, 20) : PipingCode.StdBendFIF(bend, PressureBendStiffening, oper.Pressure, 20);

                // The in-plane and out-of-plane factors are set to the same value.
                ki = r0;
                ko = ki;
            }
        }

        /// <summary>
        /// Both lists have seven entries; only the middle five depend on whether the edition is
        /// below 14.
        /// </summary>
        public override List<string> GetEquationIDList()
        {
            if (Edition < 14)
                return [AnnotationInterpreter.HiddenString(4524), AnnotationInterpreter.HiddenString(5004), AnnotationInterpreter.HiddenString(5008), AnnotationInterpreter.HiddenString(5012), AnnotationInterpreter.HiddenString(5016), AnnotationInterpreter.HiddenString(5020), AnnotationInterpreter.HiddenString(5024)];
            else
                return [AnnotationInterpreter.HiddenString(4524), AnnotationInterpreter.HiddenString(5028), AnnotationInterpreter.HiddenString(5032), AnnotationInterpreter.HiddenString(5036), AnnotationInterpreter.HiddenString(5040), AnnotationInterpreter.HiddenString(5044), AnnotationInterpreter.HiddenString(5024)];
        }

        /// <summary>
        /// Returns column labels for the stress values of an equation. The count per equation
        /// matches GetStressUnitList and the S slots filled in CalculateStresses. Equations '0' and
        /// '1' have no columns, and any other unknown character returns null.
        /// </summary>
        public override List<string> GetStressIDList(char equation)
        {
            string eqv;

            switch (equation)
            {
                case '0':
                case '1':
                    return [];
                case '2':
                    // The edition selects the label suffix for the second column.
                    eqv = Edition < 14 ? AnnotationInterpreter.HiddenString(3080) : AnnotationInterpreter.HiddenString(5048);
                    return [AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5052) + eqv, AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4568), AnnotationInterpreter.HiddenString(5056)];
                case '3':
                case '4':
                case '5':
                    eqv = Edition < 14 ? AnnotationInterpreter.HiddenString(5064) : AnnotationInterpreter.HiddenString(5060);
                    return [AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5052) + eqv, AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4568), AnnotationInterpreter.HiddenString(5056), AnnotationInterpreter.HiddenString(5068)];
                case '6':
                    eqv = Edition < 14 ? AnnotationInterpreter.HiddenString(3080) : AnnotationInterpreter.HiddenString(5048);
                    return [AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5052) + eqv + AnnotationInterpreter.HiddenString(5072), AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4568), AnnotationInterpreter.HiddenString(5056)];
                case '7':
                    eqv = Edition < 14 ? AnnotationInterpreter.HiddenString(5080) : AnnotationInterpreter.HiddenString(5076);
                    return [AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5052) + eqv, AnnotationInterpreter.HiddenString(4564)];
                case '8':
                    eqv = Edition < 14 ? AnnotationInterpreter.HiddenString(5080) : AnnotationInterpreter.HiddenString(5076);
                    return [AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5052) + eqv, AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(5084)];
                case 'S':
                case 's':
                    return [AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5088), AnnotationInterpreter.HiddenString(4564)];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Units for each stress slot in the same order as GetStressIDList: slot 0 is the
        /// dimensionless ratio and the rest are stresses. Keep both lists in step when adding a
        /// slot.
        /// </summary>
        public override List<UNIT> GetStressUnitList(char equation)
        {
            switch (equation)
            {
                case '0':
                case '1':
                    return [];
                case '2':
                    return [UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress];
                case '3':
                case '4':
                case '5':
                    return [UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress];
                case '6':
                    return [UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress];
                case '7':
                    return [UNIT.Dimensionless, UNIT.RStress, UNIT.RStress];
                case '8':
                    return [UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress];
                case 'S':
                case 's':
                    return [UNIT.Dimensionless, UNIT.RStress, UNIT.RStress];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives a single moment stress at one element end: the larger of the end and body SIFs,
        /// times the resultant moment of forces, divided by the section modulus.
        /// </summary>
        public override double CalculateThermalStress(Piping piping, int end, OperatingCondition oper, double[] forces)
        {
            // Materials with a type number above 9 were given no factors and produce zero stress.
            if ((int)piping.Material.Type > 9)
                return 0;

            // Branch sub-elements use modulus slot 0, the one derived for expansion equations;
            // other elements use the modulus of the requested end.
            double modulus = piping is Branch ? Z[piping.Index, 0] : Z[piping.Index, end];

            double i0 = SIFs[piping.Index, end, 0];
            double io = SIFs[piping.Index, 2, 0];

            return Math.Max(i0, io) * ResultantMoment(forces) / modulus;
        }

        /// <summary>
        /// Cyclic reduction factor for the expansion allowable. From edition 13 it is 6*N^-0.2
        /// clamped to [0.15, 1]: 100000 cycles give 6*0.1 = 0.6, and zero cycles give an infinite
        /// power that clamps to 1. Earlier editions use a step table that falls from 1 to 0.5.
        /// </summary>
        private double StressRangeFactor(int cycles)
        {
            if (Edition >= 13)
                return Math.Max(Math.Min(6 * Math.Pow(cycles, -0.2), 1), 0.15);

            switch (cycles)
            {
                case int c when c <= 7000:
                    return 1;
                case int c when c <= 14000:
                    return 0.9;
                case int c when c <= 22000:
                    return 0.8;
                case int c when c <= 45000:
                    return 0.7;
                case int c when c <= 100000:
                    return 0.6;
                default:
                    return 0.5;
            }
        }

        /// <summary>
        /// Calculates stresses for a LoadCase.
        /// </summary>
        /// <param name="lc">Load case.</param>
        /// <param name="loadset">Load set.</param>
        /// <param name="nbStresses">Number of stress types.</param>
        /// <param name="stresses">Stress array to complete.</param>
        /// <param name="maxRatio">The maximum ratio.</param>
        /// <param name="maxElem">The corresponding element.</param>
        /// <returns>True for successful calculation.</returns>
        public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            // Each checked element end is written to the output table and copied into stresses.
            // The end with the highest stress-to-allowable ratio is reported, ties going to the
            // later end. Returns false, with only a warning, when the equation does not suit the
            // case type or its subcases.
            maxRatio = 0;
            maxElem = null;

            double[] S = new double[nbStresses];
            // F[0..2] hold the forces of up to three subcases, 12 values per element and 6 per
            // end, all laid out by element index.
            double[][] F = new double[3][];
            double FS = 0;

            StressCase SC = lc as StressCase;

            if (SC != null)
            {
                char q = lc.Equation;
                // Combined stress cases cannot use equations '2', '6', '7', 'S' or 's'.
                if (q == '2' || q == '6' || q == '7' || q == 'S' || q == 's')
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5092), lc.Equation, lc.Number));
                    return false;
                }

                for (int k = 0; k < 3; k++)
                {
                    if (SC.Cases[k] == null)
                        continue;

                    F[k] = new double[model.Elements.Count * 12];
                    solution.GetForces(SC.Cases[k].Number, loadset, ref F[k]);

                    // Each subcase's forces are scaled by its multiplier before any moment is
                    // taken.
                    double mult = SC.Multipliers[k];
                    if (mult != 1)
                        for (int j = 0; j < model.Elements.Count * 12; j++)
                            F[k][j] *= mult;
                }

                FS = SC.FS;

                bool invalid;
                // Equations '3' to '5' need subcases 0 and 1 and no subcase 2; equation '8' needs
                // subcases 0 and 2 and no subcase 1. Other equations pass this check.
                if (q == '3' || q == '4' || q == '5')
                    invalid = F[0] == null || F[1] == null || F[2] != null;
                else if (q == '8')
                    invalid = F[0] == null || F[1] != null || F[2] == null;
                else
                    invalid = false;

                if (invalid)
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5096), lc.Equation, lc.Number));
                    return false;
                }
            }
            else
            {
                // Equation '8' needs two subcases, so it cannot run on a single load case.
                if (lc.Equation == '8')
                {
                    Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5100), lc.Equation, lc.Number));
                    return false;
                }

                F[0] = new double[model.Elements.Count * 12];
                solution.GetForces(lc.Number, loadset, ref F[0]);
            }

            // Pressure and temperature come from the referenced static case, or from the case
            // itself if it is static.
            StaticCase Static = lc.RefCase ?? (lc as StaticCase);

            // Expansion equations read branch modulus slot 0 and use the full SIF instead of
            // 0.75*SIF.
            bool expansion = lc.Equation == '7' || lc.Equation == '8' || lc.Equation == 'S' || lc.Equation == 's';

            GetThermalCycles(lc, out bool thermal, out bool shock, out int NE, out int[] N);

            // The range factor applies only to non-shock thermal cases; with shock it is
            // recomputed per end from that end's cycle count.
            double f = thermal && !shock ? StressRangeFactor(NE) : 0;

            string sb = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string pr = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
            string mes = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
            string st = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
            WriteHeaders(lc, true);

            char eq = lc.Equation;
            string ld;

            // Headers differ by equation, edition and shock state, and their columns follow the
            // order of the AddCell calls in the per-end switch below.
            switch (eq)
            {
                case '2':
                    ld = Edition < 14 ? AnnotationInterpreter.HiddenString(3080) : AnnotationInterpreter.HiddenString(5048);
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5104) + ld + AnnotationInterpreter.HiddenString(5108));
                    Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + pr + AnnotationInterpreter.HiddenString(424) + mes + AnnotationInterpreter.HiddenString(424) + st + sb);
                    break;
                case '3':
                case '4':
                case '5':
                    ld = Edition < 14 ? AnnotationInterpreter.HiddenString(5064) : AnnotationInterpreter.HiddenString(5060);
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5112) + ld + AnnotationInterpreter.HiddenString(5116));
                    Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + pr + AnnotationInterpreter.HiddenString(424) + mes + AnnotationInterpreter.HiddenString(4620) + st + sb);
                    break;
                case '6':
                    ld = Edition < 14 ? AnnotationInterpreter.HiddenString(3080) : AnnotationInterpreter.HiddenString(5048);
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5120) + ld + AnnotationInterpreter.HiddenString(5124));
                    Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + pr + AnnotationInterpreter.HiddenString(424) + mes + AnnotationInterpreter.HiddenString(424) + st + sb);
                    break;
                case '7':
                    ld = Edition < 14 ? AnnotationInterpreter.HiddenString(5080) : AnnotationInterpreter.HiddenString(5076);
                    if (shock)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5140));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5132) + ld + AnnotationInterpreter.HiddenString(5144));
                    }
                    else
                    {
                        Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(5128), f, NE));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5132) + ld + AnnotationInterpreter.HiddenString(5136));
                    }
                    Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + mes + AnnotationInterpreter.HiddenString(424) + st + sb);
                    break;
                case '8':
                    ld = Edition < 14 ? AnnotationInterpreter.HiddenString(5080) : AnnotationInterpreter.HiddenString(5076);
                    if (shock)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5156));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5152) + ld + AnnotationInterpreter.HiddenString(5144));
                    }
                    else
                    {
                        Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(5148), f, NE));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5152) + ld + AnnotationInterpreter.HiddenString(5136));
                    }
                    Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + mes + AnnotationInterpreter.HiddenString(424) + st + sb);
                    break;
                case 'S':
                case 's':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5160));
                    Output.AddTitle(AnnotationInterpreter.HiddenString(4620) + mes + AnnotationInterpreter.HiddenString(424) + st + sb);
                    break;
            }

            Output.AddTitle();
            Output.WriteTitles();

            Element sup = null;
            Material mat = null;
            double P = 0;
            double To = 0, Td = 0, Tr = 0;
            double Sc = 0, Sh = 0, Sy = 0;
            double Sc20 = 0, Sh20 = 0;

            double[] dum = new double[6];
            // ic indexes stresses (nbStresses values per end, two ends per element) and jc indexes
            // the force arrays (six values per end); both start at firstElem.
            int ic = firstElem * nbStresses * 2;
            int jc = firstElem * 12;

            for (int selem = firstElem; selem <= lastElem; selem++)
            {
                Element el = model.Elements[selem];

                // Unchecked elements, and those whose material type is above 9, are passed to
                // FlushElementStresses for both ends with the cursors by reference instead of
                // being computed.
                if (!IsElementChecked(el) || (int)el.Material.Type > 9)
                {
                    FlushElementStresses(el, 0, stresses, nbStresses, ref ic, ref jc);
                    FlushElementStresses(el, 1, stresses, nbStresses, ref ic, ref jc);
                    continue;
                }

                // Material allowables are cached per owning element and looked up again only when
                // the material or any of the three temperatures changes.
                Element owner = model.FindSupElement(el);
                if (owner != sup)
                {
                    sup = owner;

                    double room = sup.RoomTemperature ?? model.DefaultRoomTemperature;
                    OperatingCondition DC = ((Piping)sup).DesignCondition ?? model.DefaultDesignCondition;
                    double design = DC.Temperature;

                    OperatingCondition oper = Static != null ? Static.GetOperatingCondition(sup) : null;
                    // The pressure magnitude is used; without an operating condition, pressure is
                    // zero and the operating temperature is the room temperature.
                    P = oper != null ? Math.Abs(oper.Pressure) : 0;
                    double operating = oper != null ? oper.Temperature : room;

                    if (mat != sup.Material || To != operating || Td != design || Tr != room)
                    {
                        mat = sup.Material;
                        To = operating;
                        Td = design;
                        Tr = room;

                        Sc = mat.GetProperty(AnnotationInterpreter.HiddenString(2220), Tr, 0);
                        // HotAllowable selects whether the hot allowable and yield are read at the
                        // operating or the design temperature.
                        Sh = model.HotAllowable ? mat.GetProperty(AnnotationInterpreter.HiddenString(2220), To, 0) : mat.GetProperty(AnnotationInterpreter.HiddenString(2220), Td, 0);
                        Sy = model.HotAllowable ? mat.GetProperty(AnnotationInterpreter.HiddenString(2768), To, 0) : mat.GetProperty(AnnotationInterpreter.HiddenString(2768), Td, 0);

                        // A missing yield strength gives a warning and 1.5 times the hot
                        // allowable.
                        if (double.IsNaN(Sy))
                        {
                            Warnings.Add(AnnotationInterpreter.HiddenString(5164) + mat.Name + AnnotationInterpreter.HiddenString(5168));
                            Sy = 1.5 * Sh;
                        }

                        // The allowables used in the expansion equations are capped at a fixed
                        // limit; Sc and Sh themselves remain uncapped for the other equations.
                        Sc20 = Math.Min(Sc, 1.37895145863368e+08);
                        Sh20 = Math.Min(Sh, 1.37895145863368e+08);
                    }
                }

                double sifBody = SIFs[selem, 2, 0];

                // With pressure correction enabled, a bend's body SIF is divided by a pressure
                // factor computed with the modulus at room temperature and floored at 1.
                if (PressureBendSIF && el is Bend B && P != 0)
                {
                    double Ec = mat.GetProperty(AnnotationInterpreter.HiddenString(1284), Tr, 0);
                    sifBody = Math.Max(sifBody / PipingCode.StdBendSIFPressureCorrection(B, P, Ec), 1.0);
                }

                for (int end = 0; end < 2; end++)
                {
                    // The end SIF governs if it is larger than the body SIF; if both are zero the
                    // end is flushed instead of computed.
                    double sif = Math.Max(sifBody, SIFs[selem, end, 0]);

                    if (sif == 0)
                    {
                        FlushElementStresses(el, end, stresses, nbStresses, ref ic, ref jc);
                        continue;
                    }

                    // Sustained and occasional terms use 0.75*SIF floored at 1; for example a SIF
                    // of 1.2 gives 0.9, which becomes 1.0.
                    double sif75 = Math.Max(0.75 * sif, 1.0);
                    double Ze = el is Branch ? (expansion ? Z[selem, 0] : Z[selem, 1]) : Z[selem, end];
                    double Kp = Dot[selem, end];

                    if (shock)
                    {
                        NE = N[2 * selem + end];
                        f = StressRangeFactor(NE);
                    }

                    WriteElementDescription(el, end);

                    double Ma = 0;
                    double Mb = 0;

                    // S[0] is stress/allowable, S[1] the computed stress and S[2] the allowable;
                    // S[3] onward hold the component terms listed for each equation.
                    switch (eq)
                    {
                        case '2':
                            // A nonzero FS from a stress case replaces the default allowable with
                            // FS times the hot allowable; this applies in every branch below.
                            S[2] = FS == 0 ? Sh : FS * Sh;
                            Array.Copy(F[0], jc, dum, 0, 6);
                            Ma = ResultantMoment(dum);
                            S[3] = Kp * P;
                            S[4] = sif75 * Ma / Ze;
                            S[1] = S[3] + S[4];
                            S[0] = S[1] / S[2];

                            Output.AddCell(P, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell((object)Kp, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ma, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sif75, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ze, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(S[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(S[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            break;
                        case '3':
                        case '4':
                        case '5':
                            {
                                S[2] = FS == 0 ? 1.2 * Sh : FS * Sh;

                                // With two subcases, subcase 0 gives the Ma term and subcase 1 the
                                // Mb term. With only one force set, Ma stays zero and all of the
                                // moment goes to Mb.
                                double[] Fs = F[1] == null ? null : F[0];
                                double[] Fo = F[1] == null ? F[0] : F[1];

                                S[4] = 0;
                                if (Fs != null)
                                {
                                    Array.Copy(Fs, jc, dum, 0, 6);
                                    Ma = ResultantMoment(dum);
                                    S[4] = sif75 * Ma / Ze;
                                }

                                Array.Copy(Fo, jc, dum, 0, 6);
                                Mb = ResultantMoment(dum);
                                S[5] = sif75 * Mb / Ze;
                                S[3] = Kp * P;
                                S[1] = S[3] + S[4] + S[5];
                                S[0] = S[1] / S[2];

                                Output.AddCell(P, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell((object)Kp, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(Ma, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(Mb, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell((object)sif75, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(Ze, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(S[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(S[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(S[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case '6':
                            // By default the allowable is based on yield, 0.9*Sy, rather than on
                            // the hot allowable.
                            S[2] = FS == 0 ? 0.9 * Sy : FS * Sh;
                            Array.Copy(F[0], jc, dum, 0, 6);
                            Ma = ResultantMoment(dum);
                            S[3] = Kp * P;
                            S[4] = sif75 * Ma / Ze;
                            S[1] = S[3] + S[4];
                            S[0] = S[1] / S[2];

                            Output.AddCell(P, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell((object)Kp, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ma, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sif75, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ze, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(S[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(S[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            break;
                        case '7':
                            // Allowable f*(1.25*Sc20 + 0.25*Sh20); with f = 0.6, Sc20 = 120 and
                            // Sh20 = 100 it is 0.6*175 = 105.
                            S[2] = FS == 0 ? f * (1.25 * Sc20 + 0.25 * Sh20) : FS * Sh;
                            Array.Copy(F[0], jc, dum, 0, 6);
                            Mb = ResultantMoment(dum);
                            S[1] = sif * Mb / Ze;
                            S[0] = S[1] / S[2];

                            Output.AddCell(Mb, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sif, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ze, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                            break;
                        case '8':
                            Array.Copy(F[0], jc, dum, 0, 6);
                            Ma = ResultantMoment(dum);
                            // Sustained stress from subcase 0. When it is below Sh20, the unused
                            // margin times f is added to the allowable; for f = 1, Sc20 = 100,
                            // Sh20 = 80 and S[3] = 50 the allowable is 145 + 30 = 175. The
                            // expansion moment comes from subcase 2.
                            S[3] = Kp * P + sif75 * Ma / Ze;
                            S[2] = FS == 0 ? f * (1.25 * Sc20 + 0.25 * Sh20) + (S[3] < Sh20 ? f * (Sh20 - S[3]) : 0) : FS * Sh;

                            Array.Copy(F[2], jc, dum, 0, 6);
                            Mb = ResultantMoment(dum);
                            S[1] = sif * Mb / Ze;
                            S[0] = S[1] / S[2];

                            Output.AddCell(Mb, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sif, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ze, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(S[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                            break;
                        case 'S':
                        case 's':
                            // Allowable three times the cold allowable.
                            S[2] = FS == 0 ? 3 * Sc : FS * Sh;
                            Array.Copy(F[0], jc, dum, 0, 6);
                            Mb = ResultantMoment(dum);
                            S[1] = sif * Mb / Ze;
                            S[0] = S[1] / S[2];

                            Output.AddCell(Mb, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sif, AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(Ze, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                            break;
                        default:
                            break;
                    }

                    // The full S array is copied for each end, including slots left over from an
                    // earlier end or equation beyond those this equation sets.
                    Array.Copy(S, 0, stresses, ic, nbStresses);
                    ic += nbStresses;
                    jc += 6;

                    Output.AddCell(S[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));

                    if (shock)
                    {
                        Output.AddCell((object)NE, AnnotationInterpreter.HiddenString(340));
                        Output.AddCell((object)f, AnnotationInterpreter.HiddenString(408));
                    }

                    Output.AddCell(S[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell((object)S[0], AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();

                    // Uses >= so an end with ratio 0 still sets maxElem, and a later end with an
                    // equal ratio replaces an earlier one.
                    if (S[0] >= maxRatio)
                    {
                        maxRatio = S[0];
                        maxElem = el;
                    }
                }
            }

            // Called after every element is written; the false argument is passed through
            // unchanged.
            ExtendBranchStresses(nbStresses, ref stresses, false);
            return true;
        }

        /// <summary>
        /// Sets some general code options.
        /// </summary>
        /// <param name="pressureStiffening">True to use pressure stiffening.</param>
        /// <param name="branchModeling">Branch modeling option.</param>
        public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
        {
            // One flag turns on both pressure stiffening of bend flexibility and pressure
            // correction of bend SIFs.
            PressureBendStiffening = pressureStiffening;
            PressureBendSIF = pressureStiffening;
            this.TeeModeling = branchModeling;
        }

        /// <summary>
        /// Returns true; DisposeSIFs and GetBendFIFs run their bodies only when it does.
        /// </summary>
        internal static bool VerifyRegistry()
        {
            return true;
        }

        /// <summary>
        /// Returns false.
        /// </summary>
        internal static bool RevertRegistry()
        {
            return false;
        }

    }
}
