/*
 * Implements a piping code that works out section properties and eight stress intensification
 * factors (SIFs) for each element end, then checks code stress equations against allowables and
 * writes the results as tables. CalculateSIFs must run first. It fills SIFs, Z, A and Dot, which
 * CalculateThermalStress and CalculateStresses read by element index and end, and which
 * DisposeSIFs clears. Joint, bend, reducer and tee factors come from the B31J helper. Tee values
 * overwrite joint values at tee ends, user-defined factors come next, and branches that are small
 * against their run have their factors moved to the far end. CalculateStresses loads solver forces
 * for a load case, picks a formula by the equation character, and stores the ratio, stress,
 * allowable and stress components for each end in the caller's stresses array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Every stress method here reads arrays indexed [element, end], where end 0 and 1 are the
    /// element ends. The SIFs array also has row 2, which holds the body factor of a bend or
    /// reducer, 1s for plain pipe, and 0s for a tee branch element.
    /// </summary>
    public class B31_1_B31JCode : PipingCode
    {
        public B31_1_B31JCode(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : base(code, edition, pressureStiffening, branchModeling)
        {
            // The SIF slots, in the order CalculateSIFs fills them: out-plane, in-plane, torsion
            // and axial (3 repeats 1), then the sustained ones (7 the pressure factor).
            SIFList.AddRange(new[] { "io", "ii", "it", "ia", "ioS", "iiS", "itS", "iaS" });
        }

        /// <summary>
        /// Cross-section area at each end, indexed [element.Index, end]. It is filled beside Z in
        /// CalculateSIFs and divides axial forces in both stress methods.
        /// </summary>
        protected double[,] A;
        /// <summary>
        /// Pressure stress factor at each end, indexed [element.Index, end]. Multiplying it by the
        /// operating pressure gives the longitudinal pressure stress used in the sustained
        /// equations.
        /// </summary>
        protected double[,] Dot;

        /// <summary>
        /// Disposes the sifs.
        /// </summary>
        protected override void DisposeSIFs()
        {
            // All four arrays are dropped together, so CalculateSIFs must run again before
            // CalculateThermalStress or CalculateStresses index into them.
            SIFs = null;
            Z = null;
            A = null;
            Dot = null;
        }

        /// <summary>
        /// Calculates the sifs.
        /// </summary>
        protected override void CalculateSIFs()
        {
            // When PrepareIssuer(1276) returns false, the method returns before any array is
            // allocated or rebuilt.
            if (!AnnotationInterpreter.PrepareIssuer(1276))
            {
                return;
            }
            // The helper writes its messages into this same list, so warnings from the B31J
            // formulas show up next to the ones this class adds.
            B31J.Warnings = Warnings;

            int count = SIFList.Count;
            // The third dimension has one slot per name in SIFList, which is eight from the
            // constructor. The middle dimension has three rows: the two ends and the element body.
            SIFs = new double[model.Elements.Count, 3, count];
            Z = new double[model.Elements.Count, 2];
            A = new double[model.Elements.Count, 2];
            Dot = new double[model.Elements.Count, 2];
            // Scratch rows for one element. Every slot is rewritten on each pass before it is
            // copied into SIFs, so values never carry over from one element to the next.
            double[,] temp = new double[3, count];
            double[] modulus = new double[2];
            double[] area = new double[2];
            double[] pressureFactor = new double[2];
            // Limits the material warning to one entry per call, however many elements are skipped
            // for it.
            bool materialWarned = false;

            // Only pipes, branches, bends and reducers get entries. Every other element keeps the
            // zeros from allocation, which later makes CalculateStresses skip both of its ends.
            foreach (Piping piping in model.Elements.Where(e => e is Pipe || e is Branch || e is Bend || e is Reducer))
            {
                // A null PipingCode means the element falls under this code. An element assigned
                // to a different code object is left to that code.
                if (piping.PipingCode != null && piping.PipingCode != this)
                {
                    continue;
                }
                // Elements whose material type value is above 9 get no factors or section data
                // here. CalculateThermalStress and CalculateStresses skip them by the same test.
                if ((int)piping.Material.Type > 9)
                {
                    if (!materialWarned)
                    {
                        materialWarned = true;
                        Warnings.Add(AnnotationInterpreter.HiddenString(4976));
                    }
                    continue;
                }

                double thickness = piping.Thickness;
                double outside = piping.OutsideDiameter;
                double inside = outside - 2 * thickness;
                // Section modulus of a hollow circle, π(Do⁴−Di⁴)/(32·Do). For Do=0.1 and t=0.01,
                // Di=0.08 and Z=π·(1e-4−4.096e-5)/3.2 ≈ 5.80e-5. End 1 copies end 0 unless a
                // reducer overrides it below.
                modulus[0] = Math.PI * (Math.Pow(outside, 4) - Math.Pow(inside, 4)) / (32 * outside);
                modulus[1] = modulus[0];
                area[0] = Math.PI * (Math.Pow(outside, 2) - Math.Pow(inside, 2)) / 4;
                area[1] = area[0];
                // The simple form Do/(4t) gives 0.1/0.01/4 = 2.5 for the pipe above. The other
                // form Di²/(Do²−Di²) gives 0.0064/0.0036 ≈ 1.78. Both are later multiplied by
                // pressure.
                pressureFactor[0] = model.SimplePressureStress ? outside / thickness / 4 : inside * inside / (outside * outside - inside * inside);
                pressureFactor[1] = pressureFactor[0];

                for (int end = 0; end < 2; end++)
                {
                    double j0, j1, j2, j3, j4, j5;
                    // Joint factors depend on the end, so the helper is called for each end. Its
                    // six outputs fill slots 0–2 and 4–6, and slot 3 copies slot 1.
                    B31J.JointSIF(piping, end, out j0, out j1, out j2, out j3, out j4, out j5);
                    temp[end, 0] = j0;
                    temp[end, 1] = j1;
                    temp[end, 2] = j2;
                    temp[end, 3] = j1;
                    temp[end, 4] = j3;
                    temp[end, 5] = j4;
                    temp[end, 6] = j5;
                    // The pressure slot is 1 only where the helper returned a nonzero out-plane
                    // factor. A zero there leaves slot 0 at 0, and CalculateStresses then treats
                    // that end as having no check unless row 2 has one.
                    temp[end, 7] = j0 != 0 ? 1 : 0;
                }

                Bend bend = piping as Bend;
                if (bend != null)
                {
                    double b0, b1, b2, b3, b4, b5;
                    B31J.BendSIF(bend, out b0, out b1, out b2, out b3, out b4, out b5);
                    temp[2, 0] = b0;
                    temp[2, 1] = b1;
                    temp[2, 2] = b2;
                    // For a bend, the body-row axial and pressure slots are fixed at 1 rather than
                    // taken from the helper.
                    temp[2, 3] = 1;
                    temp[2, 4] = b3;
                    temp[2, 5] = b4;
                    temp[2, 6] = b5;
                    temp[2, 7] = 1;
                }
                else
                {
                    Reducer reducer = piping as Reducer;
                    if (reducer != null)
                    {
                        double r0, r1, r2, r3, r4, r5;
                        B31J.ReducerSIF(reducer, out r0, out r1, out r2, out r3, out r4, out r5);
                        temp[2, 0] = r0;
                        temp[2, 1] = r1;
                        temp[2, 2] = r2;
                        // Unlike the bend, the reducer body row copies in-plane into axial, the
                        // same way the joint ends do.
                        temp[2, 3] = r1;
                        temp[2, 4] = r3;
                        temp[2, 5] = r4;
                        temp[2, 6] = r5;
                        temp[2, 7] = 1;

                        // A reducer changes section along its length, so end 1 is recomputed from
                        // Section2 while end 0 keeps the values from OutsideDiameter and
                        // Thickness.
                        thickness = reducer.Section2.Thickness;
                        outside = reducer.Section2.Diameter;
                        inside = outside - 2 * thickness;
                        modulus[1] = Math.PI * (Math.Pow(outside, 4) - Math.Pow(inside, 4)) / (32 * outside);
                        area[1] = Math.PI * (Math.Pow(outside, 2) - Math.Pow(inside, 2)) / 4;
                        pressureFactor[1] = model.SimplePressureStress ? outside / thickness / 4 : inside * inside / (outside * outside - inside * inside);
                    }
                    else
                    {
                        for (int index = 0; index < count; index++)
                        {
                            // A plain pipe or branch element gets unit factors on its body row.
                            // Its stress is then at least the unintensified value even where the
                            // joint factors are lower.
                            temp[2, index] = 1;
                        }
                    }
                }

                for (int end = 0; end < 3; end++)
                {
                    for (int index = 0; index < count; index++)
                    {
                        // Copies all three rows, including row 2 for a bend, reducer or plain
                        // pipe. This overwrites anything left in SIFs for this element from
                        // earlier.
                        SIFs[piping.Index, end, index] = temp[end, index];
                    }
                }
                for (int end = 0; end < 2; end++)
                {
                    // Only the two ends have section data. Row 2 of SIFs uses the end's Z, A and
                    // Dot when CalculateStresses evaluates it.
                    Z[piping.Index, end] = modulus[end];
                    A[piping.Index, end] = area[end];
                    Dot[piping.Index, end] = pressureFactor[end];
                }
            }

            // Runs after the element loop, so tee factors replace the joint factors already
            // written at the three ends that meet at each tee node.
            foreach (KeyValuePair<Node, Tee> pair in model.Tees)
            {
                Tee tee = pair.Value;
                // Non-standard tees keep whatever the element loop wrote at their ends.
                if (tee.Type == TeeType.NonStandard)
                {
                    continue;
                }
                if ((int)tee.Branch.Material.Type > 9)
                {
                    continue;
                }
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                {
                    continue;
                }
                Node node = pair.Key;

                double runSif0, runSif1, runSif2, branchSif0, branchSif1, branchSif2;
                double runSif4, runSif5, runSif6, branchSif4, branchSif5, branchSif6;
                // One helper call returns both run and branch factors for the tee. These are the
                // in-plane, out-plane and torsion sets for slots 0–2 and 4–6.
                B31J.TeeSIF(tee, out runSif0, out runSif1, out runSif2, out branchSif0, out branchSif1, out branchSif2,
                    out runSif4, out runSif5, out runSif6, out branchSif4, out branchSif5, out branchSif6);

                Element elem;
                int run;
                // FindSubRun resolves which element and which end of it touch the tee node along
                // Run1. The run factors then go into that end's slots.
                model.FindSubRun(tee.Run1, node, out elem, out run);
                SIFs[elem.Index, run, 0] = runSif0;
                SIFs[elem.Index, run, 1] = runSif1;
                SIFs[elem.Index, run, 2] = runSif2;
                SIFs[elem.Index, run, 3] = runSif1;
                SIFs[elem.Index, run, 4] = runSif4;
                SIFs[elem.Index, run, 5] = runSif5;
                SIFs[elem.Index, run, 6] = runSif6;
                // Tee ends get a pressure slot of 1, unlike the joint case where it depended on
                // slot 0.
                SIFs[elem.Index, run, 7] = 1;

                model.FindSubRun(tee.Run2, node, out elem, out run);
                SIFs[elem.Index, run, 0] = runSif0;
                SIFs[elem.Index, run, 1] = runSif1;
                SIFs[elem.Index, run, 2] = runSif2;
                SIFs[elem.Index, run, 3] = runSif1;
                SIFs[elem.Index, run, 4] = runSif4;
                SIFs[elem.Index, run, 5] = runSif5;
                SIFs[elem.Index, run, 6] = runSif6;
                SIFs[elem.Index, run, 7] = 1;

                // The branch is resolved with FindSubElement rather than FindSubRun. The run
                // out-variable receives the branch end index at the node.
                model.FindSubElement(tee.Branch, node, out elem, out run);
                SIFs[elem.Index, run, 0] = branchSif0;
                SIFs[elem.Index, run, 1] = branchSif1;
                SIFs[elem.Index, run, 2] = branchSif2;
                SIFs[elem.Index, run, 3] = branchSif1;
                SIFs[elem.Index, run, 4] = branchSif4;
                SIFs[elem.Index, run, 5] = branchSif5;
                SIFs[elem.Index, run, 6] = branchSif6;
                SIFs[elem.Index, run, 7] = 1;
                for (int index = 0; index < count; index++)
                {
                    // Zeroing the body row of the branch element means CalculateStresses uses only
                    // the tee factors at its ends. That row adds no extra check for this element.
                    SIFs[elem.Index, 2, index] = 0;
                }
            }

            // User-defined factors are applied after the code values and before the relocation
            // below, so a user value at a small branch's tee end is moved together with the rest.
            ApplyUserDefinedSIFs();

            // Second pass over tees: when the branch is small against the run, all factors at the
            // branch's tee end are moved to its other end.
            foreach (KeyValuePair<Node, Tee> pair in model.Tees)
            {
                Tee tee = pair.Value;
                if (tee.Type == TeeType.NonStandard)
                {
                    continue;
                }
                if (tee.Branch.PipingCode != null && tee.Branch.PipingCode != this)
                {
                    continue;
                }
                Node node = pair.Key;
                // Ratio of mean diameters (diameter minus thickness). For a run of D=0.3, t=0.01
                // (mean 0.29) and a branch of D=0.1, t=0.008 (mean 0.092), the ratio is about
                // 0.317, so the factors are moved.
                double runMean = tee.Run1.Diameter - tee.Run1.Thickness;
                // The negated comparison also skips the tee when the ratio is NaN, for example
                // when both means are zero.
                if (!((tee.Branch.Diameter - tee.Branch.Thickness) / runMean < 0.5))
                {
                    continue;
                }

                Element elem;
                int end;
                model.FindSubElement(tee.Branch, node, out elem, out end);
                int otherEnd = end == 0 ? 1 : 0;
                for (int index = 0; index < count; index++)
                {
                    // Each slot is copied before it is zeroed, so the far end ends up with the tee
                    // values. The tee end is left all zero and is skipped in CalculateStresses
                    // unless row 2 has a factor there.
                    SIFs[elem.Index, otherEnd, index] = SIFs[elem.Index, end, index];
                    SIFs[elem.Index, end, index] = 0;
                }
            }
        }

        /// <summary>
        /// Gets the fif of bend.
        /// </summary>
        public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        {
            // Delegates fully to the helper and passes the stiffening flag set by
            // SetGeneralOptions. The ref arguments are overwritten with the helper's out values,
            // so what the caller passes in is not read.
            B31J.BendFIF(bend, oper, PressureBendStiffening, out ki, out ko);
        }

        /// <summary>
        /// Gets the equation id list.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetEquationIDList()
        {
            // Returns seven equation identifiers in a fixed order; callers that index into this
            // list depend on that order.
            return new List<string> {
            AnnotationInterpreter.HiddenString(4524), AnnotationInterpreter.HiddenString(5028),
            AnnotationInterpreter.HiddenString(5032), AnnotationInterpreter.HiddenString(5036),
            AnnotationInterpreter.HiddenString(5040), AnnotationInterpreter.HiddenString(5044),
            AnnotationInterpreter.HiddenString(5172)
        };
        }

        /// <summary>
        /// Gets the stress id list.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetStressIDList(char equation)
        {
            // When PrepareIssuer(1280) returns false, the switch supplies lists for known
            // equations. The lowercase 's' case after it is reached either way, and any other
            // character gets null.
            if (!AnnotationInterpreter.PrepareIssuer(1280))
            {
                switch (equation)
                {
                    case '0':
                    case '1':
                        // Equations '0' and '1' produce no stress columns, so an empty list is
                        // returned rather than null.
                        return new List<string>();
                    case '2':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5176),
                        AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                        AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184)
                    };
                    case '3':
                    case '4':
                    case '5':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5188),
                        AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                        AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184)
                    };
                    case '6':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5192),
                        AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                        AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184)
                    };
                    case '7':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5196),
                        AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                        AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184)
                    };
                    case '8':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5196),
                        AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                        AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184),
                        AnnotationInterpreter.HiddenString(5084)
                    };
                    case 'S':
                        return new List<string> {
                        AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5200),
                        AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                        AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184)
                    };
                }
            }
            if (equation == 's')
            {
                return new List<string> {
                AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(5200),
                AnnotationInterpreter.HiddenString(4564), AnnotationInterpreter.HiddenString(4572),
                AnnotationInterpreter.HiddenString(5180), AnnotationInterpreter.HiddenString(5184)
            };
            }
            return null;
        }

        /// <summary>
        /// Gets the stress unit list.
        /// </summary>
        /// <returns></returns>
        public override List<UNIT> GetStressUnitList(char equation)
        {
            // Same gating and same cases as GetStressIDList, so the identifier list and the unit
            // list for an equation stay parallel.
            if (!AnnotationInterpreter.PrepareIssuer(1284))
            {
                switch (equation)
                {
                    case '0':
                    case '1':
                        return new List<UNIT>();
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case 'S':
                        // Slot 0 is dimensionless because values[0] in CalculateStresses is stress
                        // divided by allowable. Slots 1–5 are the stress, allowable, axial,
                        // bending and torsion values.
                        return new List<UNIT> {
                        UNIT.Dimensionless, UNIT.RStress, UNIT.RStress,
                        UNIT.RStress, UNIT.RStress, UNIT.RStress
                    };
                    case '8':
                        // The extra stress unit covers values[6], the sustained stress that
                        // equation '8' also reports.
                        return new List<UNIT> {
                        UNIT.Dimensionless, UNIT.RStress, UNIT.RStress,
                        UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                    };
                }
            }
            if (equation == 's')
            {
                return new List<UNIT> {
                UNIT.Dimensionless, UNIT.RStress, UNIT.RStress,
                UNIT.RStress, UNIT.RStress, UNIT.RStress
            };
            }
            return null;
        }

        /// <summary>
        /// Calculates the combined stress.
        /// </summary>
        /// <param name="Z">The z.</param>
        /// <param name="SIFi">The sifi.</param>
        /// <param name="SIFo">The sifo.</param>
        /// <param name="tr">The tr.</param>
        /// <param name="Mx">The mx.</param>
        /// <param name="My">The my.</param>
        /// <param name="Mz">The mz.</param>
        /// <param name="Faf">The faf.</param>
        /// <param name="bending">The bending.</param>
        /// <param name="torsion">The torsion.</param>
        /// <returns></returns>
        double CalculateCombinedStress(double Z, double SIFi, double SIFo, double tr, double Mx, double My, double Mz, double Faf, out double bending, out double torsion)
        {
            // Bending combines the in-plane and out-plane moments as a vector magnitude, each
            // moment scaled by its own factor, divided by the section modulus.
            bending = Math.Sqrt(
                          Math.Pow(SIFo * My, 2)
                          + Math.Pow(SIFi * Mx, 2)
                         ) / Z;
            torsion = Math.Abs(tr * Mz / Z);
            // Adds the axial stress to bending linearly, then combines torsion by root-sum-square.
            // With Z=2, both bending factors 1, Mx=3, My=4, tr=1, Mz=4 and Faf=1.5: bending is
            // 2.5, torsion is 2, and the result is √(16+4) ≈ 4.47.
            return Math.Sqrt(Math.Pow(Faf + bending, 2) + Math.Pow(torsion, 2));
        }

        /// <summary>
        /// Calculates the thermal stress.
        /// </summary>
        /// <param name="piping">The piping.</param>
        /// <param name="end">The end.</param>
        /// <param name="oper">The oper.</param>
        /// <param name="forces">The forces.</param>
        /// <returns></returns>
        public override double CalculateThermalStress(Piping piping, int end, OperatingCondition oper, double[] forces)
        {
            // Returns zero when PrepareIssuer(1288) returns true. In all other cases Z, A and SIFs
            // must already be filled by CalculateSIFs for this element.
            if (AnnotationInterpreter.PrepareIssuer(1288))
            {
                return 0;
            }
            // Mirrors the skip in CalculateSIFs, so elements that have no section data never reach
            // the array reads below.
            if ((int)piping.Material.Type > 9)
            {
                return 0;
            }

            double modulus = Z[piping.Index, end];
            double area = A[piping.Index, end];
            double sif0 = SIFs[piping.Index, end, 0];
            double sif1 = SIFs[piping.Index, end, 1];
            double sif2 = SIFs[piping.Index, end, 2];
            double sif3 = SIFs[piping.Index, end, 3];
            // Row 2 is the body row. Its four factors are checked against the same end forces and
            // the end's section properties.
            double branchSif0 = SIFs[piping.Index, 2, 0];
            double branchSif1 = SIFs[piping.Index, 2, 1];
            double branchSif2 = SIFs[piping.Index, 2, 2];
            double branchSif3 = SIFs[piping.Index, 2, 3];
            double runStress = 0, branchStress = 0;
            double bending, torsion;

            // A zero in-plane factor means no check for that row. With both zero, the method
            // returns 0.
            if (sif1 != 0)
            {
                // forces is expected to hold the axial force at index 2 and the three moments at
                // indices 3–5. Only the absolute axial stress is used.
                double axial = Math.Abs(sif3 * forces[2] / area);
                runStress = CalculateCombinedStress(modulus, sif1, sif0, sif2, forces[3], forces[4], forces[5], axial, out bending, out torsion);
            }
            if (branchSif1 != 0)
            {
                double axial = Math.Abs(branchSif3 * forces[2] / area);
                branchStress = CalculateCombinedStress(modulus, branchSif1, branchSif0, branchSif2, forces[3], forces[4], forces[5], axial, out torsion, out bending);
            }
            // The governing value is the larger of the end-row and body-row results.
            return Math.Max(runStress, branchStress);
        }

        /// <summary>
        /// Gets the stress range factor for a number of cycles.
        /// </summary>
        /// <param name="cycles">The cycles.</param>
        /// <returns></returns>
        double GetStressRangeFactor(int cycles)
        {
            // Clamped to [0.15, 1]. Cycles of 7000 give 6·7000^-0.2 ≈ 1.02, capped to 1. Cycles of
            // 14000 give ≈ 0.89. The 0.15 floor is reached near 102,400,000 cycles. Zero cycles
            // make the power infinite, which is capped to 1.
            return Math.Max(Math.Min(6 * Math.Pow(cycles, -0.2), 1), 0.15);
        }

        /// <summary>
        /// Calculates the stresses.
        /// </summary>
        /// <param name="lc">The load case.</param>
        /// <param name="loadset">The loadset.</param>
        /// <param name="nbStresses">The nb stresses.</param>
        /// <param name="stresses">The stresses.</param>
        /// <param name="maxRatio">The max ratio.</param>
        /// <param name="maxElem">The max element.</param>
        /// <returns></returns>
        public override Boolean CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            // When PrepareIssuer(1292) returns true, the method throws before any output or stress
            // is written.
            if (AnnotationInterpreter.PrepareIssuer(1292))
            {
                throw new InvalidOperationException();
            }

            maxRatio = 0;
            maxElem = null;
            double[] values = new double[nbStresses];
            // Up to three force sets. Index 0 is the base or sustained case, 1 is the case that
            // equations 3–5 add, and 2 is the range case that equation 8 needs. Each holds 12
            // values per element, six per end.
            double[][] forces = new double[3][];
            // fs stays 0 for plain load cases. Each formula below then uses its own default
            // allowable instead of fs × allowable.
            double fs = 0;

            StressCase stressCase = lc as StressCase;
            if (stressCase == null)
            {
                // Equation '8' needs two separate force sets, which only a StressCase can supply,
                // so a plain case is rejected with a warning.
                if (lc.Equation == '8')
                {
                    Warnings.Add(String.Format(AnnotationInterpreter.HiddenString(5100), lc.Equation, lc.Number));
                    return false;
                }
                forces[0] = new double[model.Elements.Count * 12];
                solution.GetForces(lc.Number, loadset, ref forces[0]);
            }
            else
            {
                // These equations are evaluated only from a single plain load case, so a combined
                // StressCase for them is rejected.
                if (lc.Equation == '2' || lc.Equation == '6' || lc.Equation == '7' || lc.Equation == 'S' || lc.Equation == 's')
                {
                    Warnings.Add(String.Format(AnnotationInterpreter.HiddenString(5092), lc.Equation, lc.Number));
                    return false;
                }

                for (int caseIndex = 0; caseIndex < 3; caseIndex++)
                {
                    if (stressCase.Cases[caseIndex] == null)
                    {
                        continue;
                    }
                    forces[caseIndex] = new double[model.Elements.Count * 12];
                    solution.GetForces(stressCase.Cases[caseIndex].Number, loadset, ref forces[caseIndex]);
                    // Scaling is done in place on the freshly loaded forces. A multiplier of
                    // exactly 1 skips the loop.
                    double multiplier = stressCase.Multipliers[caseIndex];
                    if (multiplier == 1)
                    {
                        continue;
                    }
                    for (int index = 0; index < model.Elements.Count * 12; index++)
                    {
                        forces[caseIndex][index] *= multiplier;
                    }
                }

                fs = stressCase.FS;
                bool valid;
                // For 3–5, forces[0] must be the sustained set and forces[1] the occasional set,
                // with no third case. For 8, forces[0] and forces[2] must be present and forces[1]
                // absent. The shape is checked here so the equation code below can index these
                // arrays directly.
                if (lc.Equation == '3' || lc.Equation == '4' || lc.Equation == '5')
                {
                    valid = forces[0] != null && forces[1] != null && forces[2] == null;
                }
                else if (lc.Equation == '8')
                {
                    valid = forces[0] != null && forces[1] == null && forces[2] != null;
                }
                else
                {
                    valid = true;
                }
                if (!valid)
                {
                    Warnings.Add(String.Format(AnnotationInterpreter.HiddenString(5096), lc.Equation, lc.Number));
                    return false;
                }
            }

            // Operating pressure and temperature come from the reference case, or from the case
            // itself when it is static. When neither exists, pressure is 0 and room temperature is
            // used.
            StaticCase refCase = lc.RefCase ?? (lc as StaticCase);

            bool cyclic, perElement;
            int cycles;
            int[] elementCycles;
            GetThermalCycles(lc, out cyclic, out perElement, out cycles, out elementCycles);
            // With one cycle count for the whole model, the factor is computed once here.
            // Per-element counts recompute it for each end further down. When cycling is off, it
            // stays 0.
            double rangeFactor = cyclic && !perElement ? GetStressRangeFactor(cycles) : 0;

            string stressUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string pressureUnit = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
            string momentUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
            string forceUnit = model.OutUnits.GetUnitLabel(UNIT.RForce, 9);
            string modulusUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
            string areaUnit = model.OutUnits.GetUnitLabel(UNIT.SectionArea, 9);

            // The table headings depend on the equation and on per-element cycles. They must be
            // written before any row, because WriteCells below adds rows under them.
            WriteHeaders(lc, true);
            switch (lc.Equation)
            {
                case '2':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5204));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit));
                    break;
                case '3':
                case '4':
                case '5':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5208));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), forceUnit, AnnotationInterpreter.HiddenString(424), areaUnit, momentUnit, AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit));
                    break;
                case '6':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5212));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureUnit, AnnotationInterpreter.HiddenString(424), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit));
                    break;
                case '7':
                    if (perElement)
                    {
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5140));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5220));
                    }
                    else
                    {
                        Output.AddTitle(String.Format(AnnotationInterpreter.HiddenString(5128), rangeFactor, cycles));
                        Output.AddTitle();
                        Output.AddTitle(AnnotationInterpreter.HiddenString(5216));
                    }
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit));
                    break;
                case '8':
                    if (!perElement)
                    {
                        Output.AddTitle(String.Format(AnnotationInterpreter.HiddenString(5224), rangeFactor, cycles));
                        Output.AddTitle();
                    }
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5232));
                    Output.AddTitle();
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5236));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit));
                    break;
                case 'S':
                case 's':
                    Output.AddTitle(AnnotationInterpreter.HiddenString(5240));
                    Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), forceUnit, areaUnit, momentUnit, AnnotationInterpreter.HiddenString(444), modulusUnit, stressUnit));
                    break;
            }
            Output.AddTitle();
            Output.WriteTitles();

            Element supElement = null;
            Material material = null;
            double pressure = 0, operTemperature = 0, designTemperature = 0, roomTemperature = 0;
            double coldAllowable = 0, allowable = 0, limitStress = 0, coldLimit = 0, hotLimit = 0;
            double[] endForces = new double[6];
            // Both indices start at this worker's first element: nbStresses values per end and 12
            // forces per element. They must move in step with the ends handled below.
            int stressIndex = firstElem * nbStresses * 2;
            int forceIndex = firstElem * 12;

            for (int elemIndex = firstElem; elemIndex <= lastElem; elemIndex++)
            {
                Element element = model.Elements[elemIndex];
                if (!IsElementChecked(element) || (int)element.Material.Type > 9)
                {
                    // Both indices go by reference to FlushElementStresses for each skipped end.
                    // The normal path advances them only at the bottom of the end loop.
                    FlushElementStresses(element, 0, stresses, nbStresses, ref stressIndex, ref forceIndex);
                    FlushElementStresses(element, 1, stresses, nbStresses, ref stressIndex, ref forceIndex);
                    continue;
                }

                Element support = model.FindSupElement(element);
                // Material values are cached per support element, so consecutive elements that
                // share the same support do not repeat the lookups.
                if (support != supElement)
                {
                    supElement = support;
                    double newRoomTemperature = supElement.RoomTemperature ?? model.DefaultRoomTemperature;
                    OperatingCondition design = ((Piping)supElement).DesignCondition ?? model.DefaultDesignCondition;
                    double newDesignTemperature = design.Temperature;
                    OperatingCondition oper = refCase != null ? refCase.GetOperatingCondition(supElement) : null;
                    pressure = oper != null ? Math.Abs(oper.Pressure) : 0;
                    double newOperTemperature = oper != null ? oper.Temperature : newRoomTemperature;

                    // Properties are fetched again only when the material or one of the three
                    // temperatures changes. A new support with identical conditions keeps the
                    // cached allowables.
                    if (material != supElement.Material || operTemperature != newOperTemperature
                        || designTemperature != newDesignTemperature || roomTemperature != newRoomTemperature)
                    {
                        material = supElement.Material;
                        operTemperature = newOperTemperature;
                        designTemperature = newDesignTemperature;
                        roomTemperature = newRoomTemperature;
                        coldAllowable = material.GetProperty(AnnotationInterpreter.HiddenString(2220), roomTemperature, 0);
                        // HotAllowable chooses between the operating and design temperature for
                        // both the hot allowable and the limit stress. The cold allowable always
                        // uses room temperature.
                        allowable = model.HotAllowable
                            ? material.GetProperty(AnnotationInterpreter.HiddenString(2220), operTemperature, 0)
                            : material.GetProperty(AnnotationInterpreter.HiddenString(2220), designTemperature, 0);
                        limitStress = model.HotAllowable
                            ? material.GetProperty(AnnotationInterpreter.HiddenString(2768), operTemperature, 0)
                            : material.GetProperty(AnnotationInterpreter.HiddenString(2768), designTemperature, 0);
                        if (double.IsNaN(limitStress))
                        {
                            Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(5164), material.Name, AnnotationInterpreter.HiddenString(5168)));
                            // A missing limit property produces a warning and falls back to 1.5 ×
                            // allowable. For an allowable of 100, the limit becomes 150.
                            limitStress = 1.5 * allowable;
                        }
                        // Both limits are capped at the same fixed value before the range
                        // allowables use them. Only coldAllowable and allowable themselves remain
                        // uncapped.
                        coldLimit = Math.Min(coldAllowable, 1.37895145863368e+08);
                        hotLimit = Math.Min(allowable, 1.37895145863368e+08);
                    }
                }

                // Body-row factors for this element, read into the locals named branchSif. They
                // are shared by both ends and can be corrected for bend pressure below.
                double branchSif0 = SIFs[elemIndex, 2, 0];
                double branchSif1 = SIFs[elemIndex, 2, 1];
                double branchSif2 = SIFs[elemIndex, 2, 2];
                double branchSif3 = SIFs[elemIndex, 2, 3];
                double branchSif4 = SIFs[elemIndex, 2, 4];
                double branchSif5 = SIFs[elemIndex, 2, 5];
                double branchSif6 = SIFs[elemIndex, 2, 6];
                double branchSif7 = SIFs[elemIndex, 2, 7];
                if (PressureBendSIF)
                {
                    Bend bend = element as Bend;
                    if (bend != null && pressure != 0)
                    {
                        double bendModulus = material.GetProperty(AnnotationInterpreter.HiddenString(1284), roomTemperature, 0);
                        double correction = PipingCode.StdBendSIFPressureCorrection(bend, pressure, bendModulus);
                        // Each factor is divided by the pressure correction and floored at 1. A
                        // factor of 1.8 with a correction of 1.2 becomes 1.5, while 1.1 becomes 1.
                        branchSif0 = Math.Max(branchSif0 / correction, 1);
                        branchSif1 = Math.Max(branchSif1 / correction, 1);
                        branchSif2 = Math.Max(branchSif2 / correction, 1);
                        branchSif3 = Math.Max(branchSif3 / correction, 1);
                        branchSif4 = Math.Max(branchSif4 / correction, 1);
                        branchSif5 = Math.Max(branchSif5 / correction, 1);
                        branchSif6 = Math.Max(branchSif6 / correction, 1);
                        branchSif7 = Math.Max(branchSif7 / correction, 1);
                    }
                }
                // From edition 20 onward, slot 7 scales the pressure stress. Earlier editions use
                // 1, so pressure is never intensified there.
                double branchPressureSif = Edition >= 20 ? branchSif7 : 1;

                for (int end = 0; end < 2; end++)
                {
                    double modulus = Z[elemIndex, end];
                    double pressureFactor = Dot[elemIndex, end];
                    double area = A[elemIndex, end];
                    double sif0 = SIFs[elemIndex, end, 0];
                    double sif1 = SIFs[elemIndex, end, 1];
                    double sif2 = SIFs[elemIndex, end, 2];
                    double sif3 = SIFs[elemIndex, end, 3];
                    double sif4 = SIFs[elemIndex, end, 4];
                    double sif5 = SIFs[elemIndex, end, 5];
                    double sif6 = SIFs[elemIndex, end, 6];
                    double sif7 = SIFs[elemIndex, end, 7];
                    double pressureSif = Edition >= 20 ? sif7 : 1;

                    // An end with no out-plane factor in either its own row or the body row gets
                    // no row in the table. It is flushed like a skipped element.
                    if (sif0 == 0 && branchSif0 == 0)
                    {
                        FlushElementStresses(element, end, stresses, nbStresses, ref stressIndex, ref forceIndex);
                        continue;
                    }

                    if (perElement)
                    {
                        // Per-element cycles are stored two per element, end 0 then end 1. This
                        // overwrites the shared cycles and rangeFactor, which are then also
                        // written to the row.
                        cycles = elementCycles[2 * elemIndex + end];
                        rangeFactor = GetStressRangeFactor(cycles);
                    }
                    WriteElementDescription(element, end);

                    double runStress = 0, runAxial = 0, runBending = 0, runTorsion = 0;
                    double branchStress = 0, branchAxial = 0, branchBending = 0, branchTorsion = 0;
                    double axialForce = 0;

                    switch (lc.Equation)
                    {
                        case '2':
                        case '6':
                            {
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                // The axial force is negated at end 1 so both ends use the same
                                // sign convention before pressure stress is added.
                                axialForce = end == 0 ? endForces[2] : -endForces[2];
                                if (sif5 != 0)
                                {
                                    // Takes the larger of axial stress alone and axial plus
                                    // pressure stress. With sif7·F/A = −5 and a pressure term of
                                    // 8, these are 5 and 3, so 5 governs.
                                    runAxial = Math.Max(Math.Abs(sif7 * axialForce / area), Math.Abs(pressureSif * pressure * pressureFactor + sif7 * axialForce / area));
                                    runStress = CalculateCombinedStress(modulus, sif5, sif4, sif6, endForces[3], endForces[4], endForces[5], runAxial, out runBending, out runTorsion);
                                }
                                if (branchSif5 != 0)
                                {
                                    branchAxial = Math.Max(Math.Abs(branchSif7 * axialForce / area), Math.Abs(branchPressureSif * pressure * pressureFactor + branchSif7 * axialForce / area));
                                    branchStress = CalculateCombinedStress(modulus, branchSif5, branchSif4, branchSif6, endForces[3], endForces[4], endForces[5], branchAxial, out branchBending, out branchTorsion);
                                }
                                values[1] = Math.Max(runStress, branchStress);
                                if (lc.Equation == '2')
                                {
                                    values[2] = fs == 0 ? allowable : fs * allowable;
                                }
                                else
                                {
                                    // Equation '2' defaults to the allowable. Equation '6'
                                    // defaults to 0.9 × limitStress. Any nonzero fs replaces both
                                    // defaults with fs × allowable.
                                    values[2] = fs == 0 ? 0.9 * limitStress : fs * allowable;
                                }
                                // Whichever row gives the larger stress supplies the reported
                                // components. A tie goes to the body row.
                                values[3] = runStress > branchStress ? runAxial : branchAxial;
                                values[4] = runStress > branchStress ? runBending : branchBending;
                                values[5] = runStress > branchStress ? runTorsion : branchTorsion;
                                values[0] = values[1] / values[2];

                                Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(axialForce, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endForces[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(runStress > branchStress ? sif5 : branchSif5, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(runStress > branchStress ? sif4 : branchSif4, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(runStress > branchStress ? sif6 : branchSif6, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case '3':
                        case '4':
                        case '5':
                            {
                                // For a StressCase, forces[1] is the occasional set and forces[0]
                                // the sustained set. A plain case has only forces[0], which is
                                // then treated as occasional with no sustained part.
                                double[] sustainedForces = forces[1] == null ? null : forces[0];
                                Array.Copy(forces[1] == null ? forces[0] : forces[1], forceIndex, endForces, 0, 6);
                                double absAxial = Math.Abs(endForces[2]);
                                double sumMx = Math.Abs(endForces[3]);
                                double sumMy = Math.Abs(endForces[4]);
                                double sumMz = Math.Abs(endForces[5]);
                                // With no sustained set, the signed axial force stays 0, so the
                                // max() term below reduces to the pressure stress alone.
                                axialForce = 0;
                                if (sustainedForces != null)
                                {
                                    Array.Copy(sustainedForces, forceIndex, endForces, 0, 6);
                                    axialForce = end == 0 ? endForces[2] : -endForces[2];
                                    // Sustained and occasional moments are added as absolute
                                    // values. Each moment is then at its worst-case size before
                                    // intensification.
                                    sumMx += Math.Abs(endForces[3]);
                                    sumMy += Math.Abs(endForces[4]);
                                    sumMz += Math.Abs(endForces[5]);
                                }
                                if (sif5 != 0)
                                {
                                    // The occasional axial stress is always added as an absolute
                                    // value on top of the larger of the sustained axial stress and
                                    // the sustained axial-plus-pressure stress.
                                    runAxial = sif7 * absAxial / area + Math.Max(Math.Abs(sif7 * axialForce / area), Math.Abs(pressureSif * pressure * pressureFactor + sif7 * axialForce / area));
                                    runStress = CalculateCombinedStress(modulus, sif5, sif4, sif6, sumMx, sumMy, sumMz, runAxial, out runBending, out runTorsion);
                                }
                                if (branchSif5 != 0)
                                {
                                    branchAxial = branchSif7 * absAxial / area + Math.Max(Math.Abs(branchSif7 * axialForce / area), Math.Abs(branchPressureSif * pressure * pressureFactor + branchSif7 * axialForce / area));
                                    branchStress = CalculateCombinedStress(modulus, branchSif5, branchSif4, branchSif6, sumMx, sumMy, sumMz, branchAxial, out branchBending, out branchTorsion);
                                }
                                values[1] = Math.Max(runStress, branchStress);
                                // The default allowable for equations 3–5 is 1.2 × allowable.
                                values[2] = fs == 0 ? 1.2 * allowable : fs * allowable;
                                values[3] = runStress > branchStress ? runAxial : branchAxial;
                                values[4] = runStress > branchStress ? runBending : branchBending;
                                values[5] = runStress > branchStress ? runTorsion : branchTorsion;
                                values[0] = values[1] / values[2];

                                Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(pressureFactor, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(axialForce, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(absAxial, UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                // When a sustained set exists, endForces now holds the sustained
                                // values, so these moment cells show those values rather than the
                                // summed moments.
                                Output.AddCell(endForces[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(runStress > branchStress ? sif5 : branchSif5, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(runStress > branchStress ? sif4 : branchSif4, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(runStress > branchStress ? sif6 : branchSif6, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case '7':
                        case 'S':
                        case 's':
                            {
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                // The range equations use the in-plane factor as the trigger and
                                // ignore pressure. They take the plain, unscaled axial stress
                                // times slot 3.
                                if (sif1 != 0)
                                {
                                    runAxial = Math.Abs(sif3 * endForces[2] / area);
                                    runStress = CalculateCombinedStress(modulus, sif1, sif0, sif2, endForces[3], endForces[4], endForces[5], runAxial, out runBending, out runTorsion);
                                }
                                if (branchSif1 != 0)
                                {
                                    branchAxial = Math.Abs(branchSif3 * endForces[2] / area);
                                    branchStress = CalculateCombinedStress(modulus, branchSif1, branchSif0, branchSif2, endForces[3], endForces[4], endForces[5], branchAxial, out branchBending, out branchTorsion);
                                }
                                values[1] = Math.Max(runStress, branchStress);
                                if (lc.Equation == '7')
                                {
                                    // For equation '7' the default is rangeFactor ×
                                    // (1.25·coldLimit + 0.25·hotLimit). With a factor of 1,
                                    // coldLimit 138 and hotLimit 100, that is 172.5 + 25 = 197.5.
                                    values[2] = fs == 0 ? rangeFactor * (1.25 * coldLimit + 0.25 * hotLimit) : fs * allowable;
                                }
                                else
                                {
                                    // 'S' and 's' default to three times the uncapped cold
                                    // allowable.
                                    values[2] = fs == 0 ? 3 * coldAllowable : fs * allowable;
                                }
                                values[3] = runStress > branchStress ? runAxial : branchAxial;
                                values[4] = runStress > branchStress ? runBending : branchBending;
                                values[5] = runStress > branchStress ? runTorsion : branchTorsion;
                                values[0] = values[1] / values[2];

                                Output.AddCell(endForces[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endForces[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(runStress > branchStress ? sif1 : branchSif1, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(runStress > branchStress ? sif0 : branchSif0, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(runStress > branchStress ? sif2 : branchSif2, AnnotationInterpreter.HiddenString(408));
                                Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                        case '8':
                            {
                                Array.Copy(forces[0], forceIndex, endForces, 0, 6);
                                axialForce = end == 0 ? endForces[2] : -endForces[2];
                                // Equation '8' first works out the sustained stress from
                                // forces[0]. That value feeds the allowable, and only the range
                                // stress below is compared against it.
                                double runSustained = 0, branchSustained = 0;
                                double unusedBending, unusedTorsion;
                                if (sif5 != 0)
                                {
                                    double sustainedAxial = Math.Max(Math.Abs(sif7 * axialForce / area), Math.Abs(pressureSif * pressure * pressureFactor + sif7 * axialForce / area));
                                    runSustained = CalculateCombinedStress(modulus, sif5, sif4, sif6, endForces[3], endForces[4], endForces[5], sustainedAxial, out unusedBending, out unusedTorsion);
                                }
                                if (branchSif5 != 0)
                                {
                                    double sustainedAxial = Math.Max(Math.Abs(branchSif7 * axialForce / area), Math.Abs(branchPressureSif * pressure * pressureFactor + branchSif7 * axialForce / area));
                                    branchSustained = CalculateCombinedStress(modulus, branchSif5, branchSif4, branchSif6, endForces[3], endForces[4], endForces[5], sustainedAxial, out unusedTorsion, out unusedBending);
                                }

                                // endForces is reloaded with the range set from forces[2] before
                                // the range stress is calculated. The force cells written next
                                // therefore show range values.
                                Array.Copy(forces[2], forceIndex, endForces, 0, 6);
                                Output.AddCell(endForces[2], UNIT.RForce, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(area, UNIT.SectionArea, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(endForces[3], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[4], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                                Output.AddCell(endForces[5], UNIT.RMoment, AnnotationInterpreter.HiddenString(340));

                                if (sif1 != 0)
                                {
                                    runAxial = Math.Abs(sif3 * endForces[2] / area);
                                    runStress = CalculateCombinedStress(modulus, sif1, sif0, sif2, endForces[3], endForces[4], endForces[5], runAxial, out runBending, out runTorsion);
                                }
                                if (branchSif1 != 0)
                                {
                                    branchAxial = Math.Abs(branchSif3 * endForces[2] / area);
                                    branchStress = CalculateCombinedStress(modulus, branchSif1, branchSif0, branchSif2, endForces[3], endForces[4], endForces[5], branchAxial, out branchBending, out branchTorsion);
                                }

                                // When the sustained stress is below hotLimit, the difference
                                // times the range factor is added. With a factor of 1, limits of
                                // 138 and 100, and sustained 60, the allowable is 197.5 + 40 =
                                // 237.5.
                                double runAllowable = fs == 0
                                    ? rangeFactor * (1.25 * coldLimit + 0.25 * hotLimit) + (runSustained < hotLimit ? rangeFactor * (hotLimit - runSustained) : 0)
                                    : fs * allowable;
                                double branchAllowable = fs == 0
                                    ? rangeFactor * (1.25 * coldLimit + 0.25 * hotLimit) + (branchSustained < hotLimit ? rangeFactor * (hotLimit - branchSustained) : 0)
                                    : fs * allowable;

                                // Unlike the other equations, the governing row is chosen by
                                // ratio, since run and body have different allowables. A tie goes
                                // to the end row.
                                if (runStress / runAllowable >= branchStress / branchAllowable)
                                {
                                    values[1] = runStress;
                                    values[2] = runAllowable;
                                    values[3] = runAxial;
                                    values[4] = runBending;
                                    values[5] = runTorsion;
                                    // values needs at least seven entries here, which matches the
                                    // seven units that GetStressUnitList returns for '8'.
                                    values[6] = runSustained;
                                    values[0] = values[1] / values[2];
                                    Output.AddCell(sif1, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(sif0, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(sif2, AnnotationInterpreter.HiddenString(408));
                                }
                                else
                                {
                                    values[1] = branchStress;
                                    values[2] = branchAllowable;
                                    values[3] = branchAxial;
                                    values[4] = branchBending;
                                    values[5] = branchTorsion;
                                    values[6] = branchSustained;
                                    values[0] = values[1] / values[2];
                                    Output.AddCell(branchSif1, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(branchSif0, AnnotationInterpreter.HiddenString(408));
                                    Output.AddCell(branchSif2, AnnotationInterpreter.HiddenString(408));
                                }
                                Output.AddCell(modulus, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(values[6], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                                break;
                            }
                    }

                    // Exactly nbStresses values are copied per end. The force index moves six
                    // places, one end's share of the 12 per element.
                    Array.Copy(values, 0, stresses, stressIndex, nbStresses);
                    stressIndex += nbStresses;
                    forceIndex += 6;

                    Output.AddCell(values[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    if (perElement)
                    {
                        Output.AddCell(cycles, AnnotationInterpreter.HiddenString(340));
                        Output.AddCell(rangeFactor, AnnotationInterpreter.HiddenString(408));
                    }
                    Output.AddCell(values[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                    Output.AddCell(values[0], AnnotationInterpreter.HiddenString(408));
                    Output.WriteCells();

                    // Using >= means that among equal ratios, the last element checked is reported
                    // as the maximum.
                    if (values[0] >= maxRatio)
                    {
                        maxRatio = values[0];
                        maxElem = element;
                    }
                }
            }

            // Runs after all rows are written, with the stresses array now filled for this
            // worker's range of elements.
            ExtendBranchStresses(nbStresses, ref stresses, false);
            return true;
        }

        /// <summary>
        /// Sets the general options.
        /// </summary>
        /// <param name="pressureStiffening">if set to <c>true</c> [pressure stiffening].</param>
        /// <param name="branchModeling"> </param>
        public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
        {
            // A single flag drives both bend stiffening in GetBendFIFs and the pressure correction
            // to bend factors in CalculateStresses.
            PressureBendStiffening = pressureStiffening;
            PressureBendSIF = pressureStiffening;
            // TeeModeling is set to B31J here, so tees under this code are always modelled that
            // way.
            this.TeeModeling = TeeModeling.B31J;
        }
    }
}
