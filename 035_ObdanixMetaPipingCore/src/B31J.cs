/*
 * Computes the SIF and FIF factor sets for bends, tees, reducers and pipe joints. Results depend
 * on the static Edition setting, and problems are reported by appending to the static Warnings
 * list. Tee work goes through SetupTee, which fills static fields with one tee's geometry ratios.
 * The TeeNN helpers and TeeSustSIF read those fields, so they give meaningful results only after
 * SetupTee has run for the same tee. TeeSIF and TeeFIF dispatch on tee type, clamp between a
 * welding-tee floor and a branch-connection ceiling, then derive the remaining outputs. The bend,
 * tee, reducer and joint SIF routines divide their capital-letter outputs by ThinWallFactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
  public static class B31J
  {
    /// <summary>
    /// Geometry of the tee most recently passed to SetupTee. The TeeNN helpers, TeeSustSIF and the
    /// tails of TeeSIF and TeeFIF read these fields instead of taking parameters, so the fields
    /// keep whatever the last tee left.
    /// </summary>
    private static double runDiameter;
    private static double branchDiameter;
    private static double runThickness;
    /// <summary>
    /// Mean diameters here are the outside diameter minus one wall thickness, so an outside
    /// diameter of 100 with a wall of 5 gives 95.
    /// </summary>
    private static double runMeanDiameter;
    private static double branchThickness;
    private static double branchMeanDiameter;
    private static double runMeanRadius;
    private static double branchMeanRadius;
    /// <summary>
    /// Branch angle in degrees, converted in SetupTee from tee.Angle, which is taken as radians.
    /// </summary>
    private static double angle;
    /// <summary>
    /// Run mean radius over run wall; a 100x5 run gives 47.5/5 = 9.5.
    /// </summary>
    private static double runRadiusRatio;
    /// <summary>
    /// Branch wall over run wall.
    /// </summary>
    private static double thicknessRatio;
    /// <summary>
    /// Branch mean diameter over run mean diameter; a 50x5 branch on a 100x5 run gives 45/95 ≈
    /// 0.474.
    /// </summary>
    private static double diameterRatio;
    /// <summary>
    /// Run mean diameter over run wall, which is always twice runRadiusRatio (19 for the 100x5
    /// run).
    /// </summary>
    private static double runSlenderness;

    /// <summary>
    /// Selects formula variants: Edition 1 uses one set of exponents and floors, and any other
    /// value uses the alternatives, including the thin-wall reduction.
    /// </summary>
    public static int Edition { get; set; }

    /// <summary>
    /// Receives warning texts tagged with node names. The methods call Add on it directly, so it
    /// must be assigned before any method that can warn runs.
    /// </summary>
    public static List<string> Warnings { get; set; }

    /// <summary>
    /// Returns the divisor for the capital-letter outputs. Outside Edition 1, once D/t exceeds 50
    /// the divisor falls linearly: D/t = 100 gives 1.3 - 0.6 = 0.7, so the results grow by about
    /// 43%. Just above 50 it is 1.0, so there is no jump. Up to 50, or in Edition 1, it is 1.
    /// </summary>
    private static double ThinWallFactor(double diameter, double thickness)
    {
      if (Edition != 1 && diameter / thickness > 50)
      {
        return 1.3 - 0.006 * diameter / thickness;
      }
      return 1;
    }

    /// <summary>
    /// Takes ii from PipingCode.StdBendSIF and derives io from it. For a non-miter bend io =
    /// max(0.75·ii/0.9, 1), so ii = 1.8 gives 1.5 and ii = 1.0 gives 1. A miter keeps io = ii. it
    /// is always 1, and the capital outputs divide each value by the bend's ThinWallFactor.
    /// </summary>
    public static void BendSIF(Bend bend, out double ii, out double io, out double it, out double Ii, out double Io, out double It)
    {
      double thinWallFactor = ThinWallFactor(bend.OutsideDiameter, bend.Thickness);
      ii = PipingCode.StdBendSIF(bend);
      io = !bend.Miter ? Math.Max(0.75 * ii / 0.9, 1) : ii;
      it = 1;
      Ii = ii / thinWallFactor;
      Io = io / thinWallFactor;
      It = it / thinWallFactor;
    }

    /// <summary>
    /// Without an operating condition, pressure stiffening is switched off and zero pressure is
    /// passed, whatever pressureStiffening says. ko always equals ki.
    /// </summary>
    public static void BendFIF(Bend bend, OperatingCondition oper, bool pressureStiffening, out double ki, out double ko)
    {
      ki = (oper != null) ? PipingCode.StdBendFIF(bend, pressureStiffening, oper.Pressure, 20) : PipingCode.StdBendFIF(bend, false, 0, 20);
      ko = ki;
    }

    /// <summary>
    /// Loads the static geometry fields from the tee's Run1 and Branch. Only when sif is true does
    /// it append range warnings tagged with the tee's node name. TeeFIF calls it with sif false, so
    /// the same tee is not warned about twice.
    /// </summary>
    private static void SetupTee(Tee tee, bool sif = false)
    {
      runDiameter = tee.Run1.Diameter;
      runThickness = tee.Run1.Thickness;
      runMeanDiameter = runDiameter - runThickness;
      branchDiameter = tee.Branch.Diameter;
      branchThickness = tee.Branch.Thickness;
      branchMeanDiameter = branchDiameter - branchThickness;
      runMeanRadius = runMeanDiameter / 2;
      branchMeanRadius = branchMeanDiameter / 2;
      // The angle checks below and the itb rule in TeeSIF compare this converted value against
      // degree limits of 45 and 85.
      angle = tee.Angle * 180 / Math.PI;
      runRadiusRatio = runMeanRadius / runThickness;
      thicknessRatio = branchThickness / runThickness;
      diameterRatio = branchMeanDiameter / runMeanDiameter;
      runSlenderness = runMeanDiameter / runThickness;

      if (!sif)
      {
        return;
      }

      // Each check appends its own message, so one tee can collect several warnings.
      if (runRadiusRatio > 50)
      {
        Warnings.Add(AnnotationInterpreter.HiddenString(4908) + tee.Node.Name);
      }
      if (diameterRatio > 1)
      {
        Warnings.Add(AnnotationInterpreter.HiddenString(4912) + tee.Node.Name);
      }
      if (branchMeanRadius / branchThickness > 50)
      {
        Warnings.Add(AnnotationInterpreter.HiddenString(4916) + tee.Node.Name);
      }
      // Below 45 degrees, one message covers every type. From 45 up to 85, a warning is added for
      // welding tees and extruded outlets. For other types it is added only when the run is
      // slender (Dm/t ≥ 50) or the branch is wide (ratio > 0.6).
      if (angle < 85)
      {
        if (angle < 45)
        {
          Warnings.Add(AnnotationInterpreter.HiddenString(4920) + tee.Node.Name);
        }
        else if (tee.Type == TeeType.WeldingTee || tee.Type == TeeType.ExtrudedOutlet)
        {
          Warnings.Add(AnnotationInterpreter.HiddenString(4924) + tee.Node.Name);
        }
        else if (runSlenderness >= 50 || diameterRatio > 0.6)
        {
          Warnings.Add(AnnotationInterpreter.HiddenString(4928) + tee.Node.Name);
        }
      }

      // Per-type checks on the tee's own TN and RX; a zero TN or RX skips the checks that use it.
      // Types without a case here get a generic message naming the type. TeeSIF then gives those
      // types all-1 values before clamping.
      switch (tee.Type)
      {
        case TeeType.BranchConnection:
        case TeeType.Fabricated:
        case TeeType.BranchWeldedOnFitting:
          break;
        case TeeType.WeldingTee:
        case TeeType.WeldedInContourInsert:
          if (thicknessRatio > 1.2)
          {
            Warnings.Add(AnnotationInterpreter.HiddenString(4932) + tee.Node.Name);
          }
          if (tee.TN != 0 && tee.TN < 1.1 * runThickness)
          {
            Warnings.Add(AnnotationInterpreter.HiddenString(4936) + tee.Node.Name);
          }
          break;
        case TeeType.ExtrudedOutlet:
          if (thicknessRatio > 1.2)
          {
            Warnings.Add(AnnotationInterpreter.HiddenString(4932) + tee.Node.Name);
          }
          if (tee.TN != 0)
          {
            if (tee.TN < 1.1 * runThickness)
            {
              Warnings.Add(AnnotationInterpreter.HiddenString(4936) + tee.Node.Name);
            }
            if (tee.TN >= 1.5 * runThickness)
            {
              Warnings.Add(AnnotationInterpreter.HiddenString(4940) + tee.Node.Name);
            }
          }
          if (tee.RX != 0 && tee.RX < 0.05 * branchDiameter)
          {
            Warnings.Add(AnnotationInterpreter.HiddenString(4944) + tee.Node.Name);
          }
          break;
        default:
          Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(4520), tee.Type, tee.Node.Name));
          break;
      }
    }

    /// <summary>
    /// Produces the run (…r) and branch (…b) sets for a tee. Order matters. SetupTee must run first
    /// because every helper reads its fields. The type formula is then raised to the welding-tee
    /// floor and lowered to the branch-connection ceiling. Paired outputs are raised to each other
    /// and a floor of 1 is applied. Only after that are the sustained values derived.
    /// </summary>
    public static void TeeSIF(Tee tee, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb, out double Iir, out double Ior, out double Itr, out double Iib, out double Iob, out double Itb)
    {
      SetupTee(tee, true);
      switch (tee.Type)
      {
        case TeeType.BranchConnection:
          Tee23SIF(tee.TN, tee.RP, tee.R2, tee.L1, tee.Taper, out iir, out ior, out itr, out iib, out iob, out itb);
          break;
        case TeeType.WeldingTee:
          Tee21SIF(tee.TN, tee.RX, out iir, out ior, out itr, out iib, out iob, out itb);
          break;
        case TeeType.Fabricated:
          Tee22SIF(tee.PD, out iir, out ior, out itr, out iib, out iob, out itb);
          break;
        case TeeType.ExtrudedOutlet:
          Tee24SIF(tee.TN, tee.RX, out iir, out ior, out itr, out iib, out iob, out itb);
          break;
        case TeeType.WeldedInContourInsert:
          Tee25SIF(tee.TN, tee.RX, out iir, out ior, out itr, out iib, out iob, out itb);
          break;
        case TeeType.BranchWeldedOnFitting:
          Tee26SIF(tee.RP, out iir, out ior, out itr, out iib, out iob, out itb);
          break;
        default:
          iir = 1;
          ior = 1;
          itr = 1;
          iib = 1;
          iob = 1;
          itb = 1;
          break;
      }

      // The floor is a welding tee computed with Tc = 1.1·runThickness and rx = 0. With rx = 0,
      // the 1.26 reduction in Tee21SIF needs 0 ≥ 0.125·branchDiameter, so for any positive branch
      // diameter the floor is the unreduced welding-tee value. Welding tees skip the floor, so
      // their own result, including any reduction, stands.
      if (tee.Type != TeeType.WeldingTee)
      {
        double minIir, minIor, minItr, minIib, minIob, minItb;
        Tee21SIF(1.1 * runThickness, 0, out minIir, out minIor, out minItr, out minIib, out minIob, out minItb);
        if (iir < minIir)
          iir = minIir;
        if (ior < minIor)
          ior = minIor;
        if (itr < minItr)
          itr = minItr;
        if (iib < minIib)
          iib = minIib;
        if (iob < minIob)
          iob = minIob;
        if (itb < minItb)
          itb = minItb;
      }

      // The ceiling is Tee23SIF with zero tn, rp, r2 and L1 and no taper. An r2 of 0 stays below
      // the weld limit for positive walls, so the ceiling carries no 0.7 reduction. Branch
      // connections skip this step, so their own reinforcement and weld terms stand.
      if (tee.Type != TeeType.BranchConnection)
      {
        double maxIir, maxIor, maxItr, maxIib, maxIob, maxItb;
        Tee23SIF(0, 0, 0, 0, false, out maxIir, out maxIor, out maxItr, out maxIib, out maxIob, out maxItb);
        if (iir > maxIir)
          iir = maxIir;
        if (ior > maxIor)
          ior = maxIor;
        if (itr > maxItr)
          itr = maxItr;
        if (iib > maxIib)
          iib = maxIib;
        if (iob > maxIob)
          iob = maxIob;
        if (itb > maxItb)
          itb = maxItb;
      }

      // iob is raised to at least iib, and iir to at least ior; for example iib 2.4 and iob 2.1
      // give iob 2.4.
      iob = Math.Max(iib, iob);
      iir = Math.Max(ior, iir);
      // For types other than welding tees and extruded outlets, at angles strictly between 45 and
      // 85 degrees, itb takes the already-raised iob.
      if (tee.Type != TeeType.WeldingTee && tee.Type != TeeType.ExtrudedOutlet && angle > 45 && angle < 85)
      {
        itb = iob;
      }

      // After the clamps and pairings, no factor may fall below 1.
      if (iir < 1)
        iir = 1;
      if (ior < 1)
        ior = 1;
      if (itr < 1)
        itr = 1;
      if (iib < 1)
        iib = 1;
      if (iob < 1)
        iob = 1;
      if (itb < 1)
        itb = 1;

      // Run outputs use the run wall's divisor and branch outputs the branch wall's divisor, so a
      // thin run and a thick branch are scaled differently.
      double runFactor = ThinWallFactor(runDiameter, runThickness);
      double branchFactor = ThinWallFactor(branchDiameter, branchThickness);
      // TeeSustSIF also reads thicknessRatio from the SetupTee fields.
      Iir = TeeSustSIF(iir) / runFactor;
      Ior = TeeSustSIF(ior) / runFactor;
      Itr = TeeSustSIF(itr) / runFactor;
      Iib = TeeSustSIF(iib) / branchFactor;
      Iob = TeeSustSIF(iob) / branchFactor;
      Itb = TeeSustSIF(itb) / branchFactor;
    }

    /// <summary>
    /// Computes the tee's six k values and turns them into stiffnesses. After SetupTee (without
    /// warnings) and the per-type formula, it clamps between the same welding-tee floor and
    /// branch-connection ceiling as TeeSIF. It then reduces the branch values for stiff run ends.
    /// Each k above 1 becomes I/(k·Dm) and each k at or below 1 becomes positive infinity. Finally
    /// it doubles the run stiffnesses and removes a run stiffness from each branch stiffness.
    /// </summary>
    public static void TeeFIF(Tee tee, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      SetupTee(tee);
      switch (tee.Type)
      {
        case TeeType.BranchConnection:
          Tee23FIF(tee.TN, tee.RP, tee.R2, tee.L1, tee.Taper, out kir, out kor, out ktr,
              out kib, out kob, out ktb);
          break;
        case TeeType.ExtrudedOutlet:
          Tee24FIF(tee.TN, tee.RX, out kir, out kor, out ktr,
              out kib, out kob, out ktb);
          break;
        case TeeType.WeldedInContourInsert:
          Tee25FIF(tee.TN, tee.RX, out kir, out kor, out ktr,
              out kib, out kob, out ktb);
          break;
        case TeeType.WeldingTee:
          Tee21FIF(tee.TN, tee.RX, out kir, out kor, out ktr,
              out kib, out kob, out ktb);
          break;
        case TeeType.Fabricated:
          Tee22FIF(tee.PD, out kir, out kor, out ktr,
              out kib, out kob, out ktb);
          break;
        case TeeType.BranchWeldedOnFitting:
          Tee26FIF(tee.RP, out kir, out kor, out ktr,
              out kib, out kob, out ktb);
          break;
        // These types start at 1 but still pass through the floor and ceiling below, so their
        // final values need not stay at 1.
        case TeeType.SweepoletFlush:
        case TeeType.SweepoletAsWelded:
        case TeeType.Weldolet:
        case TeeType.NonStandard:
          kir = 1;
          kor = 1;
          ktr = 1;
          kib = 1;
          kob = 1;
          ktb = 1;
          break;
        default:
          kir = 1;
          kor = kir;
          ktr = kir;
          kib = 1;
          kob = 1;
          ktb = 1;
          break;
      }

      // Same floor construction as in TeeSIF, using Tee21FIF. With rx = 0 there is no 1.26
      // reduction for a positive branch diameter.
      if (tee.Type != TeeType.WeldingTee)
      {
        double minKir, minKor, minKtr, minKib, minKob, minKtb;
        Tee21FIF(1.1 * runThickness, 0, out minKir, out minKor, out minKtr, out minKib, out minKob, out minKtb);
        if (kir < minKir)
          kir = minKir;
        if (kor < minKor)
          kor = minKor;
        if (ktr < minKtr)
          ktr = minKtr;
        if (kib < minKib)
          kib = minKib;
        if (kob < minKob)
          kob = minKob;
        if (ktb < minKtb)
          ktb = minKtb;
      }

      // The ceiling comes from Tee23FIF with zero reinforcement inputs. kor is 1 in both the floor
      // and the ceiling. After these clamps kor is therefore 1 for every type except a welding
      // tee, whose kor is at most 1.
      if (tee.Type != TeeType.BranchConnection)
      {
        double maxKir, maxKor, maxKtr, maxKib, maxKob, maxKtb;
        Tee23FIF(0, 0, 0, 0, false, out maxKir, out maxKor, out maxKtr, out maxKib, out maxKob, out maxKtb);
        if (kir > maxKir)
          kir = maxKir;
        if (kor > maxKor)
          kor = maxKor;
        if (ktr > maxKtr)
          ktr = maxKtr;
        if (kib > maxKib)
          kib = maxKib;
        if (kob > maxKob)
          kob = maxKob;
        if (ktb > maxKtb)
          ktb = maxKtb;
      }

      // A nonzero tee.Nc is used as given as the count of stiff run ends; only when it is 0 are
      // the ends counted from the model.
      int stiffEnds = tee.Nc;
      if (stiffEnds == 0)
      {
        // A run counts only if it is shorter than 0.1·Dm·(Dm/t)^0.4; Dm = 95 and Dm/t = 19 give
        // about 0.1·95·3.25 ≈ 30.8. Its node away from the tee must also be a capped end or carry
        // a Flange or Rigid element. The count can therefore only be 0, 1 or 2.
        double shortLength = 0.1 * runMeanDiameter * Math.Pow(runSlenderness, 0.4);
        for (int run = 0; run < 2; run++)
        {
          Pipe pipe = run == 0 ? tee.Run1 : tee.Run2;
          if (pipe.DL.Length < shortLength)
          {
            Node farNode = ReferenceEquals(pipe.Node1, tee.Node) ? pipe.Node2 : pipe.Node1;
            if (farNode.JointType == JointType.CappedEnd || farNode.Elements.Any(e => e is Flange || e is Rigid))
            {
              stiffEnds++;
            }
          }
        }
      }

      // Only the branch k values are reduced. With one stiff end, 2·runRadiusRatio = 19 and
      // diameterRatio = 0.474, kib is multiplied by 1 - 0.032·3.56·0.51 ≈ 0.94.
      if (stiffEnds != 0)
      {
        kib = kib * (1 - 0.032 * Math.Pow(stiffEnds, 1.345) * Math.Pow(2 * runRadiusRatio, 0.431) * Math.Pow(diameterRatio, 0.903));
        kob = kob * (1 - 0.07 * Math.Pow(stiffEnds, 0.61) * Math.Pow(2 * runRadiusRatio, 0.44) * Math.Pow(diameterRatio, 0.339));
        ktb = ktb * (1 - 0.003 * Math.Pow(stiffEnds, 3.962) * Math.Pow(2 * runRadiusRatio, 0.548) * Math.Pow(diameterRatio, 0.693));
      }

      // Second moment of area of each section from its outside diameter and wall: π(D⁴ - (D -
      // 2t)⁴)/64.
      double runInertia = Math.PI * (Math.Pow(runDiameter, 4) - Math.Pow(runDiameter - 2 * runThickness, 4)) / 64;
      double branchInertia = Math.PI * (Math.Pow(branchDiameter, 4) - Math.Pow(branchDiameter - 2 * branchThickness, 4)) / 64;

      kir = kir <= 1 ? double.PositiveInfinity : runInertia / (kir * runMeanDiameter);
      kor = kor <= 1 ? double.PositiveInfinity : runInertia / (kor * runMeanDiameter);
      ktr = ktr <= 1 ? double.PositiveInfinity : runInertia / (ktr * runMeanDiameter);
      kib = kib <= 1 ? double.PositiveInfinity : branchInertia / (kib * branchMeanDiameter);
      kob = kob <= 1 ? double.PositiveInfinity : branchInertia / (kob * branchMeanDiameter);
      ktb = ktb <= 1 ? double.PositiveInfinity : branchInertia / (ktb * branchMeanDiameter);

      // Run stiffnesses are doubled first. Each branch value then has a run value removed as
      // 1/(1/kb - 1/kr): kib with kir, kob with ktr and ktb with kor. An infinite run value has a
      // reciprocal of 0 and leaves the branch value unchanged. Since kor is at most 1 after the
      // clamps, it is infinite here and ktb passes through as it is.
      kir = kir * 2;
      kor = kor * 2;
      ktr = ktr * 2;
      kib = 1 / (1 / kib - 1 / kir);
      kob = 1 / (1 / kob - 1 / ktr);
      ktb = 1 / (1 / ktb - 1 / kor);
    }

    /// <summary>
    /// Welding-tee formulas built from the static ratios. Tc and rx decide only the 1.26 reduction,
    /// which needs rx ≥ 0.125·branchDiameter and Tc ≥ 1.5·runThickness together. Outside Edition 1
    /// the thickness ratio used for the branch values is floored at 0.6, so 0.4 becomes 0.6. The
    /// run values always use the raw ratio.
    /// </summary>
    public static void Tee21SIF(double Tc, double rx, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb)
    {
      iir = 0.98 * Math.Pow(runRadiusRatio, 0.35) * Math.Pow(diameterRatio, 0.72) * Math.Pow(thicknessRatio, -0.52);
      ior = 0.61 * Math.Pow(runRadiusRatio, 0.29) * Math.Pow(diameterRatio, 1.95) * Math.Pow(thicknessRatio, -0.53);
      itr = 0.34 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * diameterRatio * Math.Pow(thicknessRatio, -0.5);
      double ratio = Edition == 1 || thicknessRatio >= 0.6 ? thicknessRatio : 0.6;
      iib = 0.33 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 0.18) * Math.Pow(ratio, 0.7);
      iob = 0.42 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 0.37) * Math.Pow(ratio, 0.37);
      itb = 0.42 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 1.1) * Math.Pow(ratio, 1.1);
      if (rx >= 0.125 * branchDiameter && Tc >= 1.5 * runThickness)
      {
        iir = iir / 1.26;
        ior = ior / 1.26;
        itr = itr / 1.26;
        iib = iib / 1.26;
        iob = iob / 1.26;
        itb = itb / 1.26;
      }
    }

    /// <summary>
    /// Same structure as Tee21SIF, but for k values. kor is fixed at 1, or 1/1.26 when reduced. The
    /// branch terms are cubic polynomials in diameterRatio times powers of runRadiusRatio and the
    /// floored thickness ratio.
    /// </summary>
    public static void Tee21FIF(double Tc, double rx, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      kir = 0.18 * Math.Pow(runRadiusRatio, 0.8) * Math.Pow(diameterRatio, 5);
      kor = 1;
      ktr = 0.08 * Math.Pow(runRadiusRatio, 0.91) * Math.Pow(diameterRatio, 5.7);
      double ratio = Edition == 1 || thicknessRatio >= 0.6 ? thicknessRatio : 0.6;
      kib = (1.91 * diameterRatio - 4.32 * Math.Pow(diameterRatio, 2) + 2.7 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.77) * Math.Pow(diameterRatio, 0.47) * ratio;
      kob = (0.34 * diameterRatio - 0.49 * Math.Pow(diameterRatio, 2) + 0.18 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 1.46) * ratio;
      ktb = (1.08 * diameterRatio - 2.44 * Math.Pow(diameterRatio, 2) + 1.52 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.77) * Math.Pow(diameterRatio, 1.61) * ratio;
      if (rx >= 0.125 * branchDiameter && Tc >= 1.5 * runThickness)
      {
        kir = kir / 1.26;
        kor = kor / 1.26;
        ktr = ktr / 1.26;
        kib = kib / 1.26;
        kob = kob / 1.26;
        ktb = ktb / 1.26;
      }
    }

    /// <summary>
    /// tp is capped at 1.5 run walls, and half of it is added to the run wall. With t = 5 and tp =
    /// 10, tp is capped to 7.5 and the effective thickness is 8.75, so radiusRatio = 47.5/8.75 ≈
    /// 5.43 replaces runRadiusRatio in the run terms. iir never drops below 1.5; Edition 1 uses
    /// diameterRatio^0.54 and later editions diameterRatio^1.
    /// </summary>
    public static void Tee22SIF(double tp, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb)
    {
      if (tp > 1.5 * runThickness)
      {
        tp = 1.5 * runThickness;
      }
      double effectiveThickness = runThickness + 0.5 * tp;
      double radiusRatio = runMeanRadius / effectiveThickness;
      if (Edition == 1)
      {
        iir = Math.Max(Math.Pow(radiusRatio, 0.45) * Math.Pow(diameterRatio, 0.54) * Math.Pow(thicknessRatio, -0.34), 1.5);
      }
      else
      {
        iir = Math.Max(Math.Pow(radiusRatio, 0.45) * diameterRatio * Math.Pow(thicknessRatio, -0.34), 1.5);
      }
      ior = (1.29 * diameterRatio - 2.87 * Math.Pow(diameterRatio, 2) + 2.39 * Math.Pow(diameterRatio, 3)) * Math.Pow(thicknessRatio, -0.25) * Math.Pow(radiusRatio, 0.35);
      itr = 0.36 * Math.Pow(radiusRatio, 2.0 / 3.0) * Math.Pow(thicknessRatio, -0.6) * Math.Pow(diameterRatio, 1.4);
      iib = (3.33 * diameterRatio - 5.49 * Math.Pow(diameterRatio, 2) + 2.94 * Math.Pow(diameterRatio, 3)) * runThickness * Math.Pow(runMeanRadius, 2.0 / 3.0) * Math.Pow(effectiveThickness, -5.0 / 3.0) * Math.Pow(thicknessRatio, 0.3);
      // iob alone uses thicknessRatio floored at 0.85; iib and itb use the raw ratio.
      double limitedRatio = Math.Max(thicknessRatio, 0.85);
      iob = (2.86 * diameterRatio + 2.4 * Math.Pow(diameterRatio, 2) - 4.34 * Math.Pow(diameterRatio, 3)) * runThickness * Math.Pow(runMeanRadius, 2.0 / 3.0) * Math.Pow(effectiveThickness, -5.0 / 3.0) * Math.Pow(limitedRatio, 0.3);
      itb = 0.642 * Math.Pow(diameterRatio, 2) * runThickness * Math.Pow(runMeanRadius, 2.0 / 3.0) * Math.Pow(effectiveThickness, -5.0 / 3.0) * Math.Pow(thicknessRatio, 0.3);
      // For a thin branch (ratio ≤ 0.85) narrower than a slender run (Dm/t ≥ 25), iob is
      // multiplied by (1.07r - 1.08r² + 0.026)·(Dm/t)^0.34. For example r = 0.5 and Dm/t = 30 give
      // 0.291·3.18 ≈ 0.92.
      if (thicknessRatio <= 0.85 && diameterRatio < 1 && runSlenderness >= 25)
      {
        iob = iob * ((1.07 * thicknessRatio - 1.08 * Math.Pow(thicknessRatio, 2) + 0.026) * Math.Pow(runSlenderness, 0.34));
      }
    }

    /// <summary>
    /// Uses the same capped tp and effective thickness as Tee22SIF. The run k values depend on the
    /// reduced radiusRatio, and kor is fixed at 1.
    /// </summary>
    public static void Tee22FIF(double tp, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      if (tp > 1.5 * runThickness)
      {
        tp = 1.5 * runThickness;
      }
      double effectiveThickness = runThickness + 0.5 * tp;
      double radiusRatio = runMeanRadius / effectiveThickness;
      kir = 0.21 * Math.Pow(radiusRatio, 0.97) * Math.Pow(thicknessRatio, -0.65) * Math.Pow(diameterRatio, 6.2);
      kor = 1;
      ktr = 0.12 * Math.Pow(radiusRatio, 1.39) * Math.Pow(thicknessRatio, -0.74) * Math.Pow(diameterRatio, 8.5);
      kib = (1.29 * diameterRatio - 2.73 * Math.Pow(diameterRatio, 2) + 1.62 * Math.Pow(diameterRatio, 3)) * Math.Pow(radiusRatio, 1.2) * Math.Pow(thicknessRatio, 0.56) * Math.Pow(diameterRatio, 0.33);
      kob = (0.84 * diameterRatio - 1.27 * Math.Pow(diameterRatio, 2) + 0.5 * Math.Pow(diameterRatio, 3)) * Math.Pow(radiusRatio, 1.69) * Math.Pow(thicknessRatio, 0.68) * Math.Pow(diameterRatio, 0.21);
      ktb = 1.1 * Math.Pow(radiusRatio, 0.5) * Math.Pow(diameterRatio, 5.42);
    }

    /// <summary>
    /// Asks PipingCode.BranchReinforcedThickness for a reinforced branch thickness and rebuilds the
    /// ratios with it. The effective mean diameter is the branch mean diameter minus the branch
    /// wall plus the reinforced thickness. An unchanged thickness therefore leaves the ratios at
    /// their SetupTee values. The call's other outputs are discarded.
    /// </summary>
    public static void Tee23SIF(double tn, double rp, double r2, double L1, bool taper, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb)
    {
      double reinforced, unused1, unused2, unused3, unused4;
      PipingCode.BranchReinforcedThickness(runThickness, branchDiameter, branchThickness, tn, rp, L1, taper, out reinforced, out unused1, out unused2, out unused3, out unused4, true, true);
      double effectiveMeanDiameter = branchMeanDiameter - branchThickness + reinforced;
      double thickRatio = reinforced / runThickness;
      double diamRatio = effectiveMeanDiameter / runMeanDiameter;
      if (Edition == 1)
      {
        iir = Math.Max(1.2 * Math.Sqrt(diamRatio) * Math.Pow(runRadiusRatio, 0.4) * Math.Pow(thickRatio, -0.35), 1.5);
      }
      else
      {
        iir = Math.Max(1.2 * diamRatio * Math.Pow(runRadiusRatio, 0.4) * Math.Pow(thickRatio, -0.35), 1.5);
      }
      // Each term's input is floored separately: 0.5 for ior, 0.15 for itr, 1 for iib, and 0.6 for
      // iob (0.85 in Edition 1). itb and iir use the raw values.
      double limitedDiamRatio = Math.Max(diamRatio, 0.5);
      double limitedThickRatio = Math.Max(thickRatio, 0.5);
      ior = (limitedDiamRatio - 2.7 * Math.Pow(limitedDiamRatio, 2) + 2.62 * Math.Pow(limitedDiamRatio, 3)) * Math.Pow(runRadiusRatio, 0.43) * Math.Pow(limitedThickRatio, -0.7);
      limitedThickRatio = Math.Max(thickRatio, 0.15);
      itr = 1.2 * Math.Pow(runRadiusRatio, 0.46) * Math.Pow(limitedThickRatio, -0.45) * Math.Pow(diamRatio, 1.37);
      limitedThickRatio = Math.Max(thickRatio, 1);
      iib = (0.038 + 1.45 * diamRatio - 2.39 * Math.Pow(diamRatio, 2) + 1.34 * Math.Pow(diamRatio, 3)) * Math.Pow(runRadiusRatio, 0.76) * Math.Pow(limitedThickRatio, 0.74);
      if (Edition != 1)
      {
        limitedThickRatio = Math.Max(thickRatio, 0.6);
      }
      else
      {
        limitedThickRatio = Math.Max(thickRatio, 0.85);
      }
      iob = (0.038 + 2 * diamRatio + 2 * Math.Pow(diamRatio, 2) - 3.1 * Math.Pow(diamRatio, 3)) * Math.Pow(runRadiusRatio, 2.0 / 3.0) * limitedThickRatio;
      itb = 0.45 * Math.Pow(runRadiusRatio, 0.8) * Math.Pow(thickRatio, 0.29) * Math.Pow(diamRatio, 2);
      // When reinforcement changed the thickness, the branch values are scaled by
      // (tb/Tr)·(Dm_b/Dm_eff)². The run values are left as computed.
      if (reinforced != branchThickness)
      {
        double correction = branchThickness / reinforced * Math.Pow(branchMeanDiameter / effectiveMeanDiameter, 2);
        iib = iib * correction;
        iob = iob * correction;
        itb = itb * correction;
      }

      // An r2 of at least half the thinner of the run and branch walls cuts every value by 30%.
      double weldLimit = Math.Min(0.5 * runThickness, 0.5 * branchThickness);
      if (r2 >= weldLimit)
      {
        iir = iir * 0.7;
        ior = ior * 0.7;
        itr = itr * 0.7;
        iib = iib * 0.7;
        iob = iob * 0.7;
        itb = itb * 0.7;
      }

      // Same thin-branch condition as in Tee22SIF, but here the multiplier is floored at 1, so it
      // can only raise iob.
      if (thicknessRatio <= 0.85 && diameterRatio < 1 && runSlenderness >= 25)
      {
        double factor = Math.Max((0.75 * thicknessRatio - 0.89 * Math.Pow(thicknessRatio, 2) + 0.18) * Math.Pow(runSlenderness, 0.34), 1);
        iob = iob * factor;
      }

      // The final floors of 1.5 apply to four values; ior and itb keep whatever the formulas gave.
      iib = Math.Max(iib, 1.5);
      iob = Math.Max(iob, 1.5);
      iir = Math.Max(iir, 1.5);
      itr = Math.Max(itr, 1.5);
    }

    /// <summary>
    /// Rebuilds the ratios from the reinforced thickness exactly as Tee23SIF does. The early return
    /// skips the branch correction when the thickness is unchanged, and the run k values are never
    /// corrected.
    /// </summary>
    public static void Tee23FIF(double tn, double rp, double r2, double L1, bool taper, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      double reinforced, unused1, unused2, unused3, unused4;
      PipingCode.BranchReinforcedThickness(runThickness, branchDiameter, branchThickness, tn, rp, L1, taper, out reinforced, out unused1, out unused2, out unused3, out unused4, true, true);
      double effectiveMeanDiameter = branchMeanDiameter - branchThickness + reinforced;
      double thickRatio = reinforced / runThickness;
      double diamRatio = effectiveMeanDiameter / runMeanDiameter;
      kir = 1.23 * Math.Pow(runRadiusRatio, 0.47) * Math.Pow(thickRatio, -0.47) * Math.Pow(diamRatio, 5.3);
      kor = 1;
      ktr = Math.Pow(runRadiusRatio, 0.78) * Math.Pow(thickRatio, -0.8) * Math.Pow(diamRatio, 7.8);
      kib = (3.15 * diamRatio - 6.4 * Math.Pow(diamRatio, 2) + 4 * Math.Pow(diamRatio, 3)) * Math.Pow(runRadiusRatio, 0.83) * Math.Pow(thickRatio, 0.49) * Math.Pow(diamRatio, -0.2);
      kob = (2.05 * diamRatio - 2.94 * Math.Pow(diamRatio, 2) + 1.1 * Math.Pow(diamRatio, 3)) * Math.Pow(runRadiusRatio, 1.4) * Math.Pow(thickRatio, 0.6) * Math.Pow(diamRatio, 0.12);
      ktb = 0.95 * Math.Pow(runRadiusRatio, 0.83) * Math.Pow(diamRatio, 5.42);
      if (reinforced == branchThickness)
      {
        return;
      }
      double correction = branchThickness / reinforced * Math.Pow(branchMeanDiameter / effectiveMeanDiameter, 2);
      kib = kib * correction;
      kob = kob * correction;
      ktb = ktb * correction;
    }

    /// <summary>
    /// rx is clamped between 0.05·branchDiameter and the branch mean radius; a 50x5 branch gives a
    /// range of 2.5 to 22.5. Every term is then multiplied by (1 + rx/runMeanRadius)^(-2/3), so a
    /// larger rx lowers all six values.
    /// </summary>
    public static void Tee24SIF(double Tc, double rx, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb)
    {
      if (rx < 0.05 * branchDiameter)
      {
        rx = 0.05 * branchDiameter;
      }
      else if (rx > branchMeanRadius)
      {
        rx = branchMeanRadius;
      }
      double radiusFactor = 1 + rx / runMeanRadius;
      iir = 1.45 * Math.Pow(radiusFactor, -2.0 / 3.0) * Math.Pow(runRadiusRatio, 0.35) * Math.Pow(diameterRatio, 0.72) * Math.Pow(thicknessRatio, -0.52);
      ior = 0.58 * Math.Pow(radiusFactor, -2.0 / 3.0) * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 2.69);
      itr = 0.55 * Math.Pow(radiusFactor, -2.0 / 3.0) * Math.Pow(runRadiusRatio, 2.0 / 3.0) * diameterRatio * Math.Pow(thicknessRatio, -0.5);
      iib = 0.56 * Math.Pow(radiusFactor, -2.0 / 3.0) * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 0.68);
      iob = 0.85 * Math.Pow(radiusFactor, -2.0 / 3.0) * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 0.5);
      itb = 0.71 * Math.Pow(radiusFactor, -2.0 / 3.0) * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 2);
    }

    /// <summary>
    /// Matches Tee21FIF except that ktb uses diameterRatio^1.79 instead of 1.61 and no 1.26
    /// reduction is applied.
    /// </summary>
    public static void Tee24FIF(double Tc, double rx, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      kir = 0.18 * Math.Pow(runRadiusRatio, 0.8) * Math.Pow(diameterRatio, 5);
      kor = 1;
      ktr = 0.08 * Math.Pow(runRadiusRatio, 0.91) * Math.Pow(diameterRatio, 5.7);
      double ratio = Edition == 1 || thicknessRatio >= 0.6 ? thicknessRatio : 0.6;
      kib = (1.91 * diameterRatio - 4.32 * Math.Pow(diameterRatio, 2) + 2.7 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.77) * Math.Pow(diameterRatio, 0.47) * ratio;
      kob = (0.34 * diameterRatio - 0.49 * Math.Pow(diameterRatio, 2) + 0.18 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 1.46) * ratio;
      ktb = (1.08 * diameterRatio - 2.44 * Math.Pow(diameterRatio, 2) + 1.52 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.77) * Math.Pow(diameterRatio, 1.79) * ratio;
    }

    /// <summary>
    /// Same shape as Tee21SIF with different coefficients. iob and itb raise the product
    /// diameterRatio·ratio to a single exponent instead of using separate ones.
    /// </summary>
    public static void Tee25SIF(double Tc, double rx, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb)
    {
      iir = Math.Pow(runRadiusRatio, 0.35) * Math.Pow(diameterRatio, 0.72) * Math.Pow(thicknessRatio, -0.52);
      ior = 0.72 * Math.Pow(runRadiusRatio, 0.29) * Math.Pow(diameterRatio, 1.95) * Math.Pow(thicknessRatio, -0.53);
      itr = 0.36 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * diameterRatio * Math.Pow(thicknessRatio, -0.5);
      double ratio = Edition == 1 || thicknessRatio >= 0.6 ? thicknessRatio : 0.6;
      iib = 0.35 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio, 0.18) * Math.Pow(ratio, 0.7);
      iob = 0.48 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio * ratio, 0.37);
      itb = 0.44 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * Math.Pow(diameterRatio * ratio, 1.1);
      if (rx >= 0.125 * branchDiameter && Tc >= 1.5 * runThickness)
      {
        iir = iir / 1.26;
        ior = ior / 1.26;
        itr = itr / 1.26;
        iib = iib / 1.26;
        iob = iob / 1.26;
        itb = itb / 1.26;
      }
    }

    /// <summary>
    /// kob grows with rx by the factor 1 + rx/runMeanRadius. The 1.26 reduction uses the same rx
    /// and Tc test as Tee21FIF and also requires Tc to be nonzero.
    /// </summary>
    public static void Tee25FIF(double Tc, double rx, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      kir = 0.18 * Math.Pow(runRadiusRatio, 0.84) * Math.Pow(diameterRatio, 5);
      kor = 1;
      ktr = 0.1 * Math.Pow(runRadiusRatio, 0.91) * Math.Pow(diameterRatio, 5.7);
      double ratio = Edition == 1 || thicknessRatio >= 0.6 ? thicknessRatio : 0.6;
      kib = (2.36 * diameterRatio - 5.33 * Math.Pow(diameterRatio, 2) + 3.33 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.77) * Math.Pow(diameterRatio, 0.47) * ratio;
      kob = (1 + rx / runMeanRadius) * (0.67 * diameterRatio - 0.97 * Math.Pow(diameterRatio, 2) + 0.36 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 1.46) * ratio;
      ktb = (1.05 * diameterRatio - 2.36 * Math.Pow(diameterRatio, 2) + 1.49 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.77) * Math.Pow(diameterRatio, 1.61) * ratio;
      if (rx >= 0.125 * branchDiameter && Tc != 0 && Tc >= 1.5 * runThickness)
      {
        kir = kir / 1.26;
        kor = kor / 1.26;
        ktr = ktr / 1.26;
        kib = kib / 1.26;
        kob = kob / 1.26;
        ktb = ktb / 1.26;
      }
    }

    /// <summary>
    /// ratio is 0.85 when rp is 0; otherwise it is the branch mean radius over rp, floored at 0.6,
    /// so 22.5/30 gives 0.75. iir is floored at 1.5, with diameterRatio^0.2 in Edition 1 and ^0.5
    /// otherwise. iob drops by a quarter when the run and branch outside diameters are equal and
    /// runRadiusRatio ≤ 20.
    /// </summary>
    public static void Tee26SIF(double rp, out double iir, out double ior, out double itr, out double iib, out double iob, out double itb)
    {
      double ratio = rp == 0 ? 0.85 : Math.Max(branchMeanRadius / rp, 0.6);
      if (Edition == 1)
      {
        iir = Math.Max(Math.Pow(runRadiusRatio, 0.43) * Math.Pow(diameterRatio, 0.2), 1.5);
      }
      else
      {
        iir = Math.Max(Math.Pow(runRadiusRatio, 0.43) * Math.Pow(diameterRatio, 0.5), 1.5);
      }
      ior = (0.02 + 0.88 * diameterRatio - 2.56 * Math.Pow(diameterRatio, 2) + 2.58 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.43);
      itr = 1.3 * Math.Pow(runRadiusRatio, 0.45) * Math.Pow(diameterRatio, 1.37);
      iib = (0.08 + 1.28 * diameterRatio - 2.35 * Math.Pow(diameterRatio, 2) + 1.45 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.81) * thicknessRatio * ratio;
      iob = (1.83 * diameterRatio - 1.07 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 0.82) * thicknessRatio * Math.Pow(ratio, 1.18);
      itb = 0.77 * Math.Pow(runRadiusRatio, 2.0 / 3.0) * thicknessRatio * Math.Pow(diameterRatio, 2) * ratio;
      if (runDiameter == branchDiameter && runRadiusRatio <= 20)
      {
        iob = iob * 0.75;
      }
    }

    /// <summary>
    /// kor is fixed at 1. The branch k values are cubic polynomials in diameterRatio, scaled by
    /// runRadiusRatio and linearly by thicknessRatio.
    /// </summary>
    public static void Tee26FIF(double rp, out double kir, out double kor, out double ktr, out double kib, out double kob, out double ktb)
    {
      kir = 0.5 * Math.Pow(runRadiusRatio, 0.5) * Math.Pow(diameterRatio, 5);
      kor = 1;
      ktr = 0.1 * runRadiusRatio * Math.Pow(diameterRatio, 5.7);
      kib = (0.55 * diameterRatio - 1.13 * Math.Pow(diameterRatio, 2) + 0.69 * Math.Pow(diameterRatio, 3)) * runRadiusRatio * thicknessRatio;
      kob = (1.03 * diameterRatio - 1.55 * Math.Pow(diameterRatio, 2) + 0.59 * Math.Pow(diameterRatio, 3)) * Math.Pow(runRadiusRatio, 1.4) * thicknessRatio * Math.Pow(diameterRatio, 0.33);
      ktb = (0.37 * diameterRatio - 0.75 * Math.Pow(diameterRatio, 2) + 0.46 * Math.Pow(diameterRatio, 3)) * runRadiusRatio * thicknessRatio * Math.Pow(diameterRatio, 1.2);
    }

    /// <summary>
    /// Derives a sustained factor from one SIF: the smaller of 0.75·i and max(thicknessRatio,
    /// 1)·√i, never below 1. With thicknessRatio ≤ 1, i = 4 gives min(3, 2) = 2, and i = 1.2 gives
    /// 0.9, which is raised to 1. It reads thicknessRatio from the last SetupTee.
    /// </summary>
    public static double TeeSustSIF(double i)
    {
      return Math.Max(Math.Min(0.75 * i, Math.Max(thicknessRatio, 1) * Math.Sqrt(i)), 1);
    }

    /// <summary>
    /// Sorts the two sections by diameter, so that large and small do not depend on which end is
    /// which. It fills missing geometry with defaults, warns on out-of-range geometry and returns
    /// factors clamped to the range 1 to 2.
    /// </summary>
    public static void ReducerSIF(Reducer reducer, out double ii, out double io, out double it, out double Ii, out double Io, out double It)
    {
      double largeDiameter, largeThickness, smallDiameter, smallThickness;
      if (reducer.Section.Diameter >= reducer.Section2.Diameter)
      {
        largeDiameter = reducer.Section.Diameter;
        largeThickness = reducer.Section.Thickness;
        smallDiameter = reducer.Section2.Diameter;
        smallThickness = reducer.Section2.Thickness;
      }
      else
      {
        largeDiameter = reducer.Section2.Diameter;
        largeThickness = reducer.Section2.Thickness;
        smallDiameter = reducer.Section.Diameter;
        smallThickness = reducer.Section.Thickness;
      }

      // Zero means not given. The radius defaults to 0.1 of the large diameter and the length to
      // 0.1 of the small one. alpha defaults to 60·(D/d - 1), capped at 60, so 120 to 100 gives 12
      // and 200 to 100 gives 60.
      double radius = reducer.R12 != 0 ? reducer.R12 : 0.1 * largeDiameter;
      double length = reducer.L12 != 0 ? reducer.L12 : 0.1 * smallDiameter;
      double alpha = reducer.Angle != 0 ? reducer.Angle : Math.Min(60 * (largeDiameter / smallDiameter - 1), 60);

      // These warnings name both end nodes; only the wall-ratio warning below carries no node
      // names.
      if (alpha <= 5 || alpha > 60)
      {
        Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(4948), reducer.Node1.Name, AnnotationInterpreter.HiddenString(16), reducer.Node2.Name));
      }
      if (smallDiameter / smallThickness <= 5 || smallDiameter / smallThickness >= 80)
      {
        Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(4952), reducer.Node1.Name, AnnotationInterpreter.HiddenString(16), reducer.Node2.Name));
      }
      if (radius / smallDiameter <= 0.08 || radius / smallDiameter >= 0.7)
      {
        Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(4956), reducer.Node1.Name, AnnotationInterpreter.HiddenString(16), reducer.Node2.Name));
      }
      if (largeThickness / smallThickness < 1 || largeThickness / smallThickness >= 2.12)
      {
        Warnings.Add(AnnotationInterpreter.HiddenString(4960));
      }

      // Base value 0.6 + 0.003·(alpha·t/T)^0.8·(d/t)^0.25·d/r, where the lower-case values belong
      // to the small end. io copies it and it is half of it.
      ii = 0.6 + 0.003 * Math.Pow(alpha * smallThickness / largeThickness, 0.8) * Math.Pow(smallDiameter / smallThickness, 0.25) * smallDiameter / radius;
      io = ii;
      it = 0.5 * ii;

      // A length shorter than √(d·t) scales all three values by 2 - L/√(d·t). L = 0 doubles them,
      // and L at the limit leaves them as they are.
      double limitLength = Math.Pow(smallDiameter * smallThickness, 0.5);
      if (length < limitLength)
      {
        double lengthFactor = 2 - length / limitLength;
        ii = ii * lengthFactor;
        io = io * lengthFactor;
        it = it * lengthFactor;
      }

      // The clamps come after the length factor, so the doubling can raise a value only up to 2.
      if (ii < 1)
        ii = 1;
      if (io < 1)
        io = 1;
      if (it < 1)
        it = 1;
      if (ii > 2)
        ii = 2;
      if (io > 2)
        io = 2;
      if (it > 2)
        it = 2;

      // The smaller of the two thin-wall divisors is used, which gives the larger result.
      double factor = Math.Min(ThinWallFactor(largeDiameter, largeThickness), ThinWallFactor(smallDiameter, smallThickness));
      Ii = ii / factor;
      Io = io / factor;
      It = it / factor;
    }

    /// <summary>
    /// Chooses Node1 for end 0 and Node2 for any other end. A generated node gets all six outputs
    /// set to 0, with no thin-wall division. At end 1 a reducer supplies its Section2; otherwise
    /// the piping's own Section gives od2 and th2.
    /// </summary>
    public static void JointSIF(Piping piping, int end, out double ii, out double io, out double it, out double Ii, out double Io, out double It)
    {
      Node joint;

      if (end == 0)
      {
        joint = piping.Node1;
      }
      else
      {
        joint = piping.Node2;
      }

      if (joint.IsGenerated)
      {
        ii = 0;
        io = 0;
        it = 0;
        Ii = 0;
        Io = 0;
        It = 0;
        return;
      }

      Reducer rd = end == 1 ? piping as Reducer : null;
      PipeSection section;
      if (rd == null)
      {
        section = piping.Section;
      }
      else
      {
        section = rd.Section2;
      }

      double od2 = section.Diameter;
      double th2 = section.Thickness;
      // A zero joint mismatch is replaced by a fixed default before any branch below uses it.
      double mismatch = joint.Mismatch != 0 ? joint.Mismatch : 0.00079375;

      // Every case sets ii and it; io is set equal to ii after the switch.
      switch (joint.JointType)
      {
        case JointType.ButtWeldAsWelded:
        case JointType.CappedEnd:
          // Butt welds are chosen by wall and mismatch. A thick wall with small absolute and
          // relative mismatch gives 1. The middle band scales with mismatch/th2: th2 = 0.004 and
          // mismatch = 0.001 give ii = min(0.9 + 0.675, 1.9) = 1.575 and it = max(0.7875, 1) = 1.
          // Anything else warns and uses 1.9.
          if (th2 >= 0.006 && mismatch <= 0.0015 && mismatch / th2 <= 0.13)
          {
            ii = 1;
            it = 1;
          }
          else if ((th2 >= 0.006 && mismatch <= 0.003) || (th2 < 0.006 && mismatch <= 0.0015 && mismatch / th2 <= 0.33))
          {
            ii = Math.Max(Math.Min(0.9 + 2.7 * mismatch / th2, 1.9), 1);
            it = Math.Max(0.45 + 1.35 * mismatch / th2, 1);
          }
          else
          {
            Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(4964), joint.Name, AnnotationInterpreter.HiddenString(4968)));
            ii = 1.9;
            it = 1.9;
          }
          break;
        case JointType.TaperedFlush:
        case JointType.OneThirdSlopeFlush:
          // ii grows with od2/th2 and is capped at 1.9, so od2/th2 = 50 gives 1.48. The as-welded
          // variant below adds 3.6·mismatch/th2.
          ii = Math.Min(1.3 + 0.0036 * od2 / th2, 1.9);
          it = 1.3;
          break;
        case JointType.TaperedAsWelded:
        case JointType.OneThirdSlopeAsWelded:
          ii = Math.Min(1.3 + 0.0036 * od2 / th2 + 3.6 * mismatch / th2, 1.9);
          it = 1.3;
          break;
        case JointType.Threaded:
          ii = 2.3;
          it = 2.3;
          break;
        case JointType.None:
        case JointType.ButtWeldFlush:
          ii = 1;
          it = 1;
          break;
        case JointType.LapFlange:
          ii = 1.6;
          it = 1.6;
          break;
        case JointType.SingleWeldSlipOnFlange:
          ii = 1.3;
          it = 1.3;
          break;
        case JointType.FullFilletWeld:
          ii = 1.3;
          it = 1.3;
          break;
        case JointType.DoubleWeldSlipOnFlange:
          ii = 1.2;
          it = 1.2;
          break;
        case JointType.FilletWeld:
          ii = 2.1;
          it = 2.1;
          break;
        // Joint types not listed add a warning naming the node and fall back to 1.
        default:
          Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(4972), joint.Name));
          ii = 1;
          it = 1;
          break;
      }

      io = ii;
      // The divisor uses the same section as od2 and th2, so a reducer's second end is scaled by
      // its own wall.
      double factor = ThinWallFactor(od2, th2);
      Ii = ii / factor;
      Io = io / factor;
      It = it / factor;
    }
  }
}
