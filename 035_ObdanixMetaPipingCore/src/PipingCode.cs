/*
 * Holds one piping design code and edition and carries its options, its per-element
 * stress-intensification tables, and shared bend and tee formulas. A constructor looks up the name
 * and release date in the static Defs table; subclasses set the option properties. During a run,
 * InitCalculation fills the SIFs table and EndCalculation releases it. GetSIF and GetSIFs read
 * that table only between those two calls. The static Std* helpers compute bend flexibility,
 * intensification and miter radius from geometry alone, so they can be used without an instance.
 */
using System;
using System.Collections.Generic;
using static Obdanix.Wrappers.AnnotationInterpreter;

namespace Obdanix.MetaPiping.Core
{
    public partial class PipingCode : CalculationCode
    {

        public PipingCode()
        {
            // SIFList must exist before any lookup, because GetSIF and GetSIFs use its count and
            // order as the third index into SIFs.
            SIFList = new List<String>();
        }

        public PipingCode(char code, int edition)
            : this()
        {
            Code = code;
            Edition = edition;
            // Name and release date come from the code picker's table; a code or edition it
            // doesn't list leaves them null.
            CodeEditionsDef def = Defs.Find(d => d.Code == code);
            if (def != null)
            {
                Name = def.Name;
                def.Editions.TryGetValue(edition, out ReleaseDate);
            }
        }

        public PipingCode(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : this(code, edition)
        {
            // The option setter runs after the chained constructors, so it can rely on Code,
            // Edition and the looked-up name being set already.
            SetGeneralOptions(pressureStiffening, branchModeling);
        }

        public PipingClass Class { get; protected set; }
        public bool HotModulusAlways { get; protected set; }
        public bool EcEhCorrection { get; protected set; }
        public bool PressureElongationAlways { get; protected set; }
        public bool PressureBendStiffening { get; protected set; }
        public bool PressureBendSIF { get; protected set; }
        public bool DirectionalSIF { get; protected set; }
        public bool CombinedTeeStress { get; protected set; }
        public TeeModeling TeeModeling { get; protected set; }
        public double FatigueExponent { get; protected set; }

        public override CodeTarget Target { get { return CodeTarget.Piping; } }

        protected bool IsElementChecked (Element element)
        {
           // An element is checked only if it is a Pipe, Bend, Reducer or Branch with stress on,
           // and if the code it resolves to is this instance. That code is its own PipingCode, or
           // the model's calculation code when it has none.
           CalculationCode calcCode;
           Piping piping = element as Piping;
           if (piping == null || piping.StressOff)
               return false;
            if (piping is Branch || piping is Reducer || piping is Pipe || piping is Bend)
            {
                calcCode = piping.PipingCode;
                if (calcCode == null)
                    calcCode = model.CalculationCode;
                return (this == calcCode);
            }
            return false;
        }

        public virtual void GetBendFIFs (Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        { }
        public virtual double GetBendMiterRadius (Bend bend)
        {
            return StdBendMiterRadius(bend);
        }

        public virtual void GetTeeBranchFIFs (Tee tee, ref double ki, ref double ko, ref double kt)
        {
            // Infinite factors are returned for Rigid and Pipe modeling. Class1 leaves only
            // torsion infinite and gets ki and ko from Cl1BranchFIFs. B31J keeps the last three of
            // its six outputs, which are the branch values. Any other value leaves ki, ko and kt
            // as passed in.
            switch (this.TeeModeling)
            {
                case TeeModeling.Rigid:
                case TeeModeling.Pipe:
                    ki = double.PositiveInfinity;
                    ko = double.PositiveInfinity;
                    kt = double.PositiveInfinity;
                    break;
                case TeeModeling.Class1:
                    kt = double.PositiveInfinity;
                    Cl1BranchFIFs(tee, ref ki, ref ko, false);
                    break;
                case TeeModeling.B31J:
                    B31J.TeeFIF(tee, out _, out _, out _, out ki, out ko, out kt);
                    break;
            }
        }
        public virtual void GetTeeRunFIFs (Tee tee, ref double ki, ref double ko, ref double kt)
        {
            // Only B31J gives finite run factors, taken from the first three outputs of the same
            // TeeFIF call; every other modeling returns infinity for all three.
            switch (this.TeeModeling)
            {
                case TeeModeling.B31J:
                    B31J.TeeFIF(tee, out ki, out ko, out kt, out _, out _, out _);
                    break;
                default:
                    ki = double.PositiveInfinity;
                    ko = double.PositiveInfinity;
                    kt = double.PositiveInfinity;
                    break;
            }
        }

        public override void InitCalculation (Model model, IMechanicalSolution solution, string inputFile, int firstElem, int lastElem)
        {
            // The base set-up runs first, so the model and solution are in place before subclasses
            // fill SIFs and before WriteSIFs reports them.
            base.InitCalculation (model, solution, inputFile, firstElem, lastElem);
            CalculateSIFs();
            WriteSIFs();
        }

        public override void EndCalculation ()
        {
            base.EndCalculation ();
           // SIFs and Z are dropped after the base tear-down, so GetSIF and GetSIFs must not be
           // called after EndCalculation.
           DisposeSIFs ();
        }

        protected virtual void CalculateSIFs ()
        {}

        protected virtual void DisposeSIFs ()
        {
           SIFs = null;
           Z = null;
        }
        public List<String> SIFList { get; protected set; }

        protected double[,,] SIFs;
        protected double[,] Z;

        public virtual void GetSIFs (Piping piping, int end, OperatingCondition oper, ref double[] sifs)
        {
            // sifs must hold at least SIFList.Count entries; entry i takes the value stored for
            // the element's Index, the given end and the i-th ID in SIFList.
            for (int i = 0; i < SIFList.Count; i++)
                sifs[i] = SIFs[piping.Index, end, i];
        }

        protected const int iB1 = 0;
        protected const int iC1 = 1;
        protected const int iK1 = 2;
        protected const int iB2 = 3;
        protected const int iC2 = 4;
        protected const int iK2 = 5;
        protected const int iC3 = 6;
        protected const int iK3 = 7;
        protected const int iC3P = 8;
        protected const int iD1 = 8;
        protected const int iD21 = 9;
        protected const int iD22 = 10;
        protected const int iD23 = 11;
        public static List<CodeEditionsDef> Defs;

        public virtual double GetSIF (string sifID, Piping piping, int end, OperatingCondition oper)
        {
            // An ID missing from SIFList returns -1 instead of throwing, so callers can test for
            // an unsupported factor.
            int n = SIFList.IndexOf(sifID);
            if (n < 0)
                return -1d;
            return SIFs[piping.Index, end, n];
        }

        protected const int iLset1 = 0;
        protected const int iLset2 = 1;
        protected const int iSn = 2;
        protected const int iS12 = 3;
        protected const int iS13 = 4;
        protected const int iSp = 5;
        protected const int iKe = 6;
        protected const int iKeTherm = 12;
        protected const int iSalt = 7;
        protected const int iCyclesMax = 8;
        protected const int i3Sm = 9;
        protected const int ithDT1 = 10;
        protected const int iDT1Max = 11;
        protected const int ith10 = 13;
        protected const int ith11 = 14;
        protected const int ith13 = 15;
        protected const int itm10_1 = 16;
        protected const int itm10_2 = 17;
        protected const int itm11_1 = 18;
        protected const int itm11_2 = 19;
        protected const int itm13_1 = 20;
        protected const int itm13_2 = 21;
        protected const int itmDT1_1 = 22;
        protected const int itmDT1_2 = 23;
        protected const int iCyclesUsed = 24;

        public override List<string> GetEquationIDList ()
        {
            return new List<string> { HiddenString(4524), HiddenString(7552), HiddenString(7556), HiddenString(7560), HiddenString(7564), HiddenString(4688), HiddenString(7568), HiddenString(7572), HiddenString(5172) };
        }

        public override List<string> GetStressIDList (char equation)
        {
            return new List<string> { HiddenString(4560), HiddenString(7576), HiddenString(7580), HiddenString(4568), HiddenString(4576) };
        }

        public override List<UNIT> GetStressUnitList (char equation)
        {
            return new List<UNIT> { UNIT.Dimensionless,UNIT.RStress,UNIT.RStress,UNIT.RStress,UNIT.RStress };
        }

        public virtual double CalculateThermalStress (Piping piping, int end, OperatingCondition oper, double[] forces)
        {
            return 0d;
        }

        public override bool CalculateStresses (LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
        {
           // This base version finds no stresses: it reports a zero ratio, no governing element,
           // and returns false.
           maxRatio = 0d;
           maxElem = null;
           return false;
        }

        public virtual void ConvertSPPStresses (char equation, double SIF, double B1, double B2, double allowableStress, double pressureStress, double momentStress, double stressRatio, ref double[] stresses)
        {
            // Output order: ratio, total stress (pressure plus moment), allowable, then pressure
            // and moment only if the array is long enough; any further slots are zeroed. The array
            // must hold at least three entries.
            stresses[0] = stressRatio;
            stresses[1] = pressureStress + momentStress;
            stresses[2] = allowableStress;
            if (stresses.Length > 3)
                stresses[3] = pressureStress;
            if (stresses.Length > 4)
                stresses[4] = momentStress;
            for (int i = 5; i < stresses.Length; i++)
                stresses[i] = 0d;
        }

        public static double StdBendFIF (Bend bend, bool pressureStiffening = false, double P = 0d, double T = 20d)
        {
            // A nonzero user flexibility overrides the whole calculation.
            if (bend.UserFlex != 0.0)
                return bend.UserFlex;

            // r is the mean radius. For D = 100, t = 10 and bend radius 150, r = 45 and h = 1500 /
            // 2025 ≈ 0.741, so a smooth bend gets k = 1.65 / 0.741 ≈ 2.23.
            double r = (bend.OutsideDiameter - bend.Thickness) / 2.0;
            double h = bend.Thickness * bend.Radius / Math.Pow(r, 2.0);
            double k;
            if (bend.Miter)
                k = 1.52 / Math.Pow(h, 5.0 / 6.0);
            else
                k = 1.65 / h;

            if (pressureStiffening && P != 0.0)
            {
                // E is read from the material at temperature T, which defaults to 20. The
                // stiffening divisor grows with P/E and with r/t, which lowers k.
                double E = bend.Material.GetProperty(HiddenString(1284), T, 0d);
                k /= 1.0 + 6.0 * P / E * Math.Pow(r / bend.Thickness, 7.0 / 3.0) * Math.Pow(bend.Radius / r, 1.0 / 3.0);
            }

            // The exponent 1 / (6 / NbFlanges) equals NbFlanges / 6, so one flange multiplies k by
            // h^(1/6) and two flanges by h^(1/3). With h below 1, this lowers the factor.
            if (bend.NbFlanges >= 1)
                k *= Math.Pow(h, 1.0 / (6.0 / bend.NbFlanges));

            // The result is never allowed below 1.
            if (k < 1.0)
                k = 1.0;
            return k;
        }

        public static double StdBendSIF (Bend bend)
        {
            double r = (bend.OutsideDiameter - bend.Thickness) / 2.0;
            double h = bend.Thickness * bend.Radius / Math.Pow(r, 2.0);
            // Using the same h ≈ 0.741 as above, i = 0.9 / 0.819 ≈ 1.10. The flange correction and
            // the lower limit of 1 then apply as they do for flexibility.
            double i = 0.9 / Math.Pow(h, 2.0 / 3.0);
            if (bend.NbFlanges >= 1)
                i *= Math.Pow(h, 1.0 / (6.0 / bend.NbFlanges));
            if (i < 1.0)
                i = 1.0;
            return i;
        }

        public static double StdBendSIFPressureCorrection (Bend bend, double P, double E)
        {
            double r = (bend.OutsideDiameter - bend.Thickness) / 2.0;
            double R = bend.Radius;
            double t = bend.Thickness;
            // The result is a multiplier that equals 1 at zero pressure and rises with P/E, r/t
            // and R/r.
            return 1.0 + 3.25 * (P / E) * Math.Pow(r / t, 5.0 / 2.0) * Math.Pow(R / r, 2.0 / 3.0);
        }

        public static double StdBendMiterRadius (Bend bend)
        {
            // The angle of each miter is the bend Angle divided by NbDivisions, in radians because
            // it goes through Math.Tan. For D - t = 90 and a per-miter angle of π/2, the cotangent
            // of π/4 is 1, so the radius is 90 · 2 / 4 = 45.
            return (bend.Section.Diameter - bend.Section.Thickness) * (1.0 + 1.0 / Math.Tan(bend.Angle / bend.NbDivisions / 2.0)) / 4.0;
        }

        public static double StdBendMiterRadius (double diameter, double thickness, double miterAngle)
        {
            // This overload takes the per-miter angle directly, in radians, and applies the same
            // formula.
            return (diameter - thickness) * (1.0 + 1.0 / Math.Tan(miterAngle / 2.0)) / 4.0;
        }
    }
}
