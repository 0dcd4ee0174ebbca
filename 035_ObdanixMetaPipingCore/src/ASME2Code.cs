/*
 * Computes stress intensification, pressure and bending factors and section moduli for the
 * metallic pipes, branches, bends, reducers and tees that use this code (or none), then checks the
 * numbered stress equations against allowables and writes result rows. CalculateSIFs fills three
 * per-element arrays that later calls read: SIFs by element, row and slot, Z (section modulus per
 * end) and Dot (pressure factor per end). It must run before CalculateThermalStress or
 * CalculateStresses, and DisposeSIFs clears all three. Rows 0 and 1 of SIFs are the element's two
 * ends and row 2 is its body. Each tee then overwrites the run and branch entries at its
 * intersection node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// Piping code whose SIF slots are i, B1, B2, i3 and i4, and whose CalculateStresses takes the
  /// largest of the body and end values for each element end.
  /// </summary>
  public class ASME2Code : PipingCode
  {
    /// <summary>
    /// The slot count registered here sets the third dimension of SIFs and the inner loop bounds in
    /// CalculateSIFs and the branch move loop.
    /// </summary>
    public ASME2Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
        : base(code, edition, pressureStiffening, branchModeling)
    {
        // The SIF slots, in the order CalculateSIFs fills them: the SIF, the pressure and bending
        // factors, and the two further slots CalculateSIFs fills (default 1).
        SIFList.AddRange(new[] { "i", "B1", "B2", "i3", "i4" });
    }

    #region Protected Fields

    /// <summary>
    /// Per element and end (0 or 1), the longitudinal pressure stress per unit pressure;
    /// CalculateStresses multiplies it by the operating pressure. Sized in CalculateSIFs and set to
    /// null by DisposeSIFs.
    /// </summary>
    protected double[,] Dot;

    #endregion


    #region Protected Methods

    /// <summary>
    /// Drops all three per-element arrays; CalculateSIFs allocates new ones, so nothing here is
    /// reused across calls.
    /// </summary>
    protected override void DisposeSIFs()
    {
      SIFs = null;
      Z = null;
      Dot = null;
    }

    protected override void CalculateSIFs()
    {
      // When this check fails the method returns before allocating, so SIFs, Z and Dot keep
      // whatever they held, possibly null.
      if(!AnnotationInterpreter.PrepareIssuer(2004)) return;
      int size = SIFList.Count;
      // Fresh arrays start at zero, so elements skipped below (other codes, nonmetallic) keep
      // all-zero rows, which CalculateStresses treats as nothing to check.
      SIFs = new double[model.Elements.Count, 3, size];
      Z = new double[model.Elements.Count, 2];
      Dot = new double[model.Elements.Count, 2];
      // Scratch buffers reused for each element: sif mirrors the element's three rows, while p and
      // s hold the section modulus and pressure factor for end 0 and end 1.
      double[,] sif = new double[3, size];
      double[] p = new double[2], s = new double[2];
      bool warned = false;
      // Only these four element kinds get values here; tee intersections are handled by the second
      // loop.
      foreach(Piping pp in model.Elements.Where(el => el is Pipe || el is Branch || el is Bend || el is Reducer)) {
        // Elements assigned to another piping code are left to that code.
        if(pp.PipingCode != null && pp.PipingCode != this) continue;
        // Nonmetallic elements are skipped with a single warning per call, guarded by warned.
        if(pp.Material.Type > MaterialType.Steel) {                  //Nonmetallic piping.
          if(!warned) {
            warned = true;
            Warnings.Add(AnnotationInterpreter.HiddenString(4664));
          }
          continue;
        }
        double t = pp.Thickness;
        double Do = pp.OutsideDiameter;
        double di = Do - 2 * t;
        // Exact section modulus of the hollow circle, π(Do⁴ − di⁴)/(32·Do). Both ends start equal;
        // only a reducer changes end 1.
        p[0] = Math.PI * (Math.Pow(Do, 4.0) - Math.Pow(di, 4.0)) / (32 * Do);
        p[1] = p[0];
        // Pressure factor Do/(4t) in simple mode, otherwise di²/(Do² − di²). For Do = 168.3 and t
        // = 7.11 (di = 154.08) these give about 5.92 and 5.18.
        s[0] = model.SimplePressureStress ? Do / t / 4 : di * di / (Do * Do - di * di);
        s[1] = s[0];
        // Defaults for both ends and the body: i = 1, B1 = 0.5, B2 = 1, i3 = i4 = 1. B1 = 0.5
        // together with the factor 2 in CalculateStresses makes the pressure term exactly
        // dot·pressure.
        for(int i = 0; i < 3; i++) {
          sif[i, 0] = 1;
          sif[i, 1] = 0.5;
          sif[i, 2] = 1;
          sif[i, 3] = 1;
          sif[i, 4] = 1;
        }
        // Falls back to the model's default when the element has no design condition;
        // DotCorrection needs it.
        OperatingCondition oCond = pp.DesignCondition ?? model.DefaultDesignCondition;
        // Every B2 computed below is divided by this value. A reducer recomputes it for its second
        // end.
        double rho = DotCorrection(Do, t, pp.Material, oCond);

        #region ENDS
        for(int end = 0; end < 2; end++) {
          Node node = end == 0 ? pp.Node1 : pp.Node2;
          // For a reducer, end 1 switches to Section2 for Z, Dot and rho. The changed t and Do
          // also feed that end's joint factors.
          if(end == 1) {
            Reducer red = pp as Reducer;
            if(red != null) {
              t = red.Section2.Thickness;
              Do = red.Section2.Diameter;
              di = Do - 2 * t;
              p[1] = Math.PI * (Math.Pow(Do, 4.0) - Math.Pow(di, 4.0)) / (32 * Do);
              s[1] = model.SimplePressureStress ? Do / t / 4 : di * di / (Do * Do - di * di);
              rho = DotCorrection(Do, t, pp.Material, oCond);
            }
          }
          // A generated node gets all-zero slots for that end. The continue also skips the rho
          // division, which would not change zeros.
          if(node.IsGenerated) {
            for(int k = 0; k < size; k++) {
              sif[end, k] = 0;
            }
            continue;
          }
          // Joint types without a case keep i = 1, B1 = 0.5 and B2 = 1 before the rho division.
          switch(node.JointType) {
            case JointType.FullFilletWeld:
              sif[end, 0] = 1.3;
              break;
            case JointType.TaperedFlush:
            case JointType.TaperedAsWelded:
            case JointType.OneThirdSlopeFlush:
            case JointType.OneThirdSlopeAsWelded:
              // Example: Do/t = 50 gives 1.3 + 0.18 = 1.48. Without the thin-wall term the 1.9 cap
              // is reached once Do/t is about 166.7.
              sif[end, 0] = 1.3 + 0.0036 * Do / t;
              if(t < 0.0060198) sif[end, 0] += 0.0028702 / t;
              if(sif[end, 0] > 1.9) sif[end, 0] = 1.9;
              break;
            case JointType.FilletWeld: {
                double cx = 1.09 * t;
                // A zero fillet length means the 1.09·t default. A shorter given length adds a
                // warning with the node name.
                if(node.FilletLength != 0) {
                  cx = node.FilletLength;
                  if(cx < 1.09 * t) Warnings.Add(AnnotationInterpreter.HiddenString(4668) + node.Name);
                }
                // With cx at least 1.09·t the values are i = 1.3, B1 ≈ 0.688 and B2 ≈ 1.376. With
                // cx = t they become i = 2.1, B1 = 0.75 and B2 = 1.5.
                sif[end, 0] = cx >= 1.09 * t ? 1.3 : Math.Max(2.1 * t / cx, 1.3);
                sif[end, 1] = Math.Max(0.75 * t / cx, 0.5);
                sif[end, 2] = Math.Max(1.5 * t / cx, 1);
                break;
              }
            case JointType.Threaded:
              sif[end, 0] = 2.3;
              // Edition 23 and later use fixed B1 and B2. Earlier editions keep B1 at 0.5 and take
              // B2 as 0.75·i, here 1.725.
              if(Edition >= 23) {
                sif[end, 1] = 0.75;
                sif[end, 2] = 1.7;
              } else {
                sif[end, 1] = 0.5;
                sif[end, 2] = 0.75 * sif[end, 0];
              }
              break;
            case JointType.Brazed:
              sif[end, 0] = 2.1;
              sif[end, 2] = Edition >= 23 ? 1.6 : 0.75 * sif[end, 0];
              break;
          }
          // Applied to every non-generated end, including joint types that kept the defaults.
          sif[end, 2] /= rho;
        }
        #endregion

        #region BODY
        Bend bend = pp as Bend;
        if(bend != null) {
          //Pipe Bends
          double r = (Do - t) / 2;
          double h = t * bend.Radius / Math.Pow(r, 2.0);
          sif[2, 0] = 0.9 / Math.Pow(h, 2.0 / 3.0);
          //Flanges
          if(bend.NbFlanges >= 1) {
            // The exponent 1/(6/NbFlanges) equals NbFlanges/6: one flange multiplies by h^(1/6)
            // (0.765 at h = 0.2) and two flanges by h^(1/3) (0.585). The floor of 1 is applied
            // afterwards.
            sif[2, 0] *= Math.Pow(h, 1.0 / (6.0 / bend.NbFlanges));
          }
          if(sif[2, 0] < 1) sif[2, 0] = 1;
          if(bend.Miter) {
            // Miter bends keep the default B1 of 0.5. Before edition 23 their B2 is 0.75·i, which
            // already includes the flange factor.
            sif[2, 2] = Edition < 23 ? 0.75 * sif[2, 0] : 1.3 / Math.Pow(h, 2.0 / 3.0);
          } else {
            // B1 = 0.4h − 0.1, capped at 0.5 and floored at 0: h = 0.2 gives −0.02, so 0; h = 1.5
            // gives 0.5.
            sif[2, 1] = Math.Min(0.4 * h - 0.1, 0.5);
            if(sif[2, 1] < 0) sif[2, 1] = 0;
            sif[2, 2] = 1.3 / Math.Pow(h, 2.0 / 3.0);
          }
          if(sif[2, 2] < 1) sif[2, 2] = 1;
          sif[2, 2] /= rho;
        } else {
          Reducer reducer = pp as Reducer;
          // A plain pipe or branch body only gets the rho division. A reducer body is not divided
          // here; CalculateStresses divides it separately for each end's section.
          if(reducer == null) {
            sif[2, 2] /= rho;
          } else {
            double t1 = reducer.Section.Thickness, D1 = reducer.Section.Diameter;
            double t2 = reducer.Section2.Thickness, D2 = reducer.Section2.Diameter;
            // Uses D/t of the smaller-diameter end, and a cone angle of 60 when Angle is 0. With
            // ratio 4: 0.5 + 0.6·2 = 1.7. Ratios of 6.25 or more hit the cap of 2.
            double ratio = D2 < D1 ? D2 / t2 : D1 / t1;
            double alpha = reducer.Angle == 0 ? 60 : reducer.Angle;
            sif[2, 0] = Math.Min(0.5 + 0.01 * alpha * Math.Sqrt(ratio), 2);
            if(sif[2, 0] < 1) sif[2, 0] = 1;
            // The body B2, i3 and i4 of a reducer keep their defaults.
            sif[2, 1] = alpha <= 30 ? 0.5 : 1;
          }
        }
        #endregion

        // Stored under the element's own Index. Z and Dot take the per-end values, which differ
        // only for reducers.
        for(int row = 0; row < 3; row++) {
          for(int k = 0; k < size; k++) {
            SIFs[pp.Index, row, k] = sif[row, k];
          }
        }
        for(int end = 0; end < 2; end++) {
          Z[pp.Index, end] = p[end];
          Dot[pp.Index, end] = s[end];
        }
      }

      //Branches
      foreach(KeyValuePair<Node, Tee> kvp in model.Tees) {   //Traverse branches tee-by-tee
        Tee tee = kvp.Value;
        // Skipped tees leave the values written by the first loop untouched.
        if(tee.Type == TeeType.NonStandard) continue;
        if(tee.Branch.Material.Type > MaterialType.Steel) continue;
        if(tee.Branch.PipingCode != null && tee.Branch.PipingCode != this) continue;
        Node intersection = kvp.Key;
        // Run geometry comes from Run1 only. R and rm are mean radii of the run and the branch.
        double T = tee.Run1.Thickness;
        double D = tee.Run1.Diameter;
        double R = (D - T) / 2;
        double t = tee.Branch.Thickness;
        double d = tee.Branch.Diameter;
        double rm = (d - t) / 2;
        // Defaults for the run and branch in-plane i, B1, and the run and branch B2 slot. A tee
        // type that reaches the default case keeps them.
        double runI = 1, brI = 1, k1 = 0.5, runO = 1, brO = 1;
        switch(tee.Type) {
          case TeeType.BranchConnection:
          case TeeType.PartialPenetration: {
              // The helper returns the thicknesses and lengths tb, lh, tc and lb used below. rx is
              // taken from the tee's R2.
              PipingCode.BranchReinforcedThickness(tee, out double tb, out double lh, out double tc, out double lb, out _, true, true);
              double rx = tee.R2;
              // Example: R/T = 20 and rm/R = 0.5 give 20^(2/3) ≈ 7.37 and 0.8·7.37·0.5 ≈ 2.95,
              // above the 2.1 floor.
              runI = Math.Max(0.8 * Math.Pow(R / T, 2.0 / 3.0) * rm / R, 2.1);
              brI = 1.5 * Math.Pow(R / T, 2.0 / 3.0) * Math.Sqrt(rm / R) * (t / T) * (rm / tc);
              // Partial penetration triples the branch value with a floor of 3, halves it for the
              // branch B2 slot, and floors the run value at 1.5.
              if(tee.Type != TeeType.BranchConnection) {
                brI = Math.Max(brI * 3, 3);
                brO = 0.5 * brI;
                runO = Math.Max(1.3 * Math.Pow(rm / tb, 0.25), 1.5);
              } else {
                // For rm/R above 0.9 the branch value is blended linearly toward ko. At rm/R =
                // 0.95 it lands halfway, and at 1.0 it equals ko.
                if(rm / R > 0.9) {
                  double ko = 0.9 * Math.Pow(R / T, 2.0 / 3.0) * (rm / tc);
                  brI += (ko - brI) * (rm / R - 0.9) / 0.1;
                }
                brO = 0.5 * brI;
                double lim = Math.Max(lh, T) / 2;
                if(tee.Taper) lim = Math.Max(lim, (t + lb) / 2);
                // When R2 reaches the limit the branch value is halved, and then floored at 1.5.
                if(rx >= lim) brI /= 2;
                if(brI < 1.5) brI = 1.5;
                // Edition 24 and later use this path for rm/R up to 0.5; a NaN ratio also takes
                // it. kr is capped at 0.5, so the run floor never falls below 0.75.
                if(Edition >= 24 && !(rm / R > 0.5)) {
                  double kr = Math.Min(0.5 * (tb / T) * Math.Sqrt(tb / (d - 2 * t)), 0.5);
                  runI = Math.Max(0.8 * Math.Pow(rm / tb, 0.3), 1.5 * (1 - kr));
                  runO = 0.75 * Math.Pow(rm / tb, 0.3);
                } else {
                  runO = 0.9 * Math.Pow(rm / tb, 0.25);
                  if(rx >= lim) runI = Math.Max(runI / 2, 1.5);
                }
              }
              // Whatever path was taken, no factor for this tee type ends below 1.
              if(runI < 1) runI = 1;
              if(brI < 1) brI = 1;
              if(runO < 1) runO = 1;
              if(brO < 1) brO = 1;
              break;
            }
          case TeeType.WeldingTee: {
              // Example: T/R = 0.05 gives h = 0.22, h^(2/3) ≈ 0.3645 and run i ≈ 2.47. The branch
              // value is scaled by t/T only when the branch is smaller than the run.
              double h = 4.4 * T / R;
              runI = 0.9 / Math.Pow(h, 2.0 / 3.0);
              brI = runI;
              if(d < D) brI = runI * t / T;
              if(runI < 1) runI = 1;
              if(brI < 1) brI = 1;
              // With R/T = 20 the run value is 3.68 and the branch value 2.95.
              runO = 0.5 * Math.Pow(R / T, 2.0 / 3.0);
              brO = 0.4 * Math.Pow(R / T, 2.0 / 3.0);
              if(runO < 1) runO = 1;
              if(brO < 1) brO = 1;
              break;
            }
          case TeeType.Fabricated: {
              // tr is taken from PD. With tr = 0 the first formula reduces to h = T/R. A tr above
              // 1.5·T uses 4.05·T/R instead.
              double tr = tee.PD;
              double h = tr <= 1.5 * T ? Math.Pow(T + tr / 2, 2.5) / R / Math.Pow(T, 1.5) : 4.05 * T / R;
              runI = 0.9 / Math.Pow(h, 2.0 / 3.0);
              brI = runI;
              if(d < D) brI = runI * t / T;
              if(runI < 2.1) runI = 2.1;
              if(brI < 2.1) brI = 2.1;
              // Edition 23 and later: re defaults to rm + t/2 + PD when RE is 0, and te is capped
              // at T. With te = T the run value is divided by 1.5^(5/3) ≈ 1.97.
              if(Edition >= 23) {
                double re = tee.RE == 0 ? rm + t / 2 + tee.PD : tee.RE;
                double te = Math.Min(tr * (re / rm - 1), T);
                double rx = tr >= 0.8 * T ? (rm + re) / 2 : rm + t / 2;
                runO = 0.675 * Math.Pow(R / T, 2.0 / 3.0) / Math.Pow(1 + te / (2 * T), 5.0 / 3.0);
                brO = 0.75 * Math.Pow(R / T, 2.0 / 3.0) * Math.Sqrt(Math.Min(rm / R, 0.5)) * (t / T) * Math.Max(rm / rx, 0.5);
              } else {
                runO = 0.75 * runI;
                brO = 0.75 * brI;
              }
              if(runO < 1) runO = 1;
              if(brO < 1) brO = 1;
              break;
            }
          // These helpers supply every factor; the sweepolet and lateral cases also supply k1,
          // while the weldolet keeps k1 at 0.5.
          case TeeType.SweepoletFlush:
          case TeeType.SweepoletAsWelded:
            BFSweepolet(tee, out brI, out runI, out k1, out _, out _, out brO, out _, out _, out runO, out _, out _, out _, out _, out _);
            break;
          case TeeType.Weldolet:
            BFWeldolet(tee, out brI, out runI, out brO, out runO);
            break;
          case TeeType.Lateral:
            WRC360(tee, out brI, out runI, out k1, out _, out _, out brO, out _, out _, out runO, out _, out _, out _, out _, out _);
            break;
          default:
            // The warning names the tee type and node. The defaults set above are still stored for
            // this tee.
            Warnings.Add(String.Format(AnnotationInterpreter.HiddenString(4520), tee.Type, intersection.Name));
            break;
        }
        // Thin-wall moduli π·r²·t on the mean radii. They replace the exact values only at the
        // intersection ends.
        double Zb = Math.PI * Math.Pow(rm, 2.0) * t;
        double Zr = Math.PI * Math.Pow(R, 2.0) * T;
        OperatingCondition oCond = tee.Run1.DesignCondition ?? model.DefaultDesignCondition;
        // Only the values stored in slot 2 are divided, each by the correction for its own pipe.
        // Both divisions use Run1's design condition.
        runO /= DotCorrection(D, T, tee.Run1.Material, oCond);
        brO /= DotCorrection(d, t, tee.Branch.Material, oCond);

        // FindSubElement gives the element and the end that touches the intersection. Only that
        // end's row and Z change; slots 3 and 4 keep their earlier values.
        model.FindSubElement((Element) tee.Run1, intersection, out Element run, out int subrun);
        SIFs[run.Index, subrun, 0] = runI;
        SIFs[run.Index, subrun, 1] = k1;
        SIFs[run.Index, subrun, 2] = runO;
        Z[run.Index, subrun] = Zr;

        model.FindSubElement((Element) tee.Run2, intersection, out Element run2, out int subrun2);
        SIFs[run2.Index, subrun2, 0] = runI;
        SIFs[run2.Index, subrun2, 1] = k1;
        SIFs[run2.Index, subrun2, 2] = runO;
        Z[run2.Index, subrun2] = Zr;

        model.FindSubElement((Element) tee.Branch, intersection, out Element branch, out int subbranch);
        SIFs[branch.Index, subbranch, 0] = brI;
        SIFs[branch.Index, subbranch, 1] = k1;
        SIFs[branch.Index, subbranch, 2] = brO;
        // The branch gets Zb at both ends, and its body row is zeroed, so it is checked at its
        // ends only.
        Z[branch.Index, 0] = Zb;
        Z[branch.Index, 1] = Zb;
        for(int k = 0; k < size; k++) {
          SIFs[branch.Index, 2, k] = 0;
        }
      }

      // Called once all computed factors and moduli are stored in the arrays.
      ApplyUserDefinedSIFs();
      if(!model.BranchForcesAtSurface) return;

      //For branch forces at surface, move the branch SIFs from the intersection end to the far end.
      foreach(KeyValuePair<Node, Tee> kvp in model.Tees) {
        Tee tee = kvp.Value;
        if(tee.Type == TeeType.NonStandard) continue;
        Node intersection = kvp.Key;
        double R = (tee.Run1.Diameter - tee.Run1.Thickness) / 2;
        // Only branches whose mean-radius ratio to the run is below 0.5 are moved: R = 100 and rm
        // = 40 gives 0.4, so it moves. A ratio of exactly 0.5 stays. This loop does not repeat the
        // material or code filter of the one above.
        if(!((tee.Branch.Diameter - tee.Branch.Thickness) / 2 / R < 0.5)) continue;
        model.FindSubElement((Element) tee.Branch, intersection, out Element branch, out int subbranch);
        // All slots move to the far end and the intersection end is zeroed. Z needs no change,
        // since both branch ends already hold Zb.
        int other = subbranch == 0 ? 1 : 0;
        for(int k = 0; k < size; k++) {
          SIFs[branch.Index, other, k] = SIFs[branch.Index, subbranch, k];
          SIFs[branch.Index, subbranch, k] = 0;
        }
      }
    }

    #endregion


    #region Public Methods

    public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
    {
      // The same value is used for ki and ko, and the operating condition is not read.
      double fif = PipingCode.StdBendFIF(bend, false, 0, 20);
      ki = fif;
      ko = fif;
    }

    public override List<string> GetEquationIDList()
    {
      // Nine equation identifiers.
      return new List<string>() {
        AnnotationInterpreter.HiddenString(4524),
        AnnotationInterpreter.HiddenString(7324),
        AnnotationInterpreter.HiddenString(7328),
        AnnotationInterpreter.HiddenString(7332),
        AnnotationInterpreter.HiddenString(7336),
        AnnotationInterpreter.HiddenString(7340),
        AnnotationInterpreter.HiddenString(7344),
        AnnotationInterpreter.HiddenString(7348),
        AnnotationInterpreter.HiddenString(7352),
      };
    }

    /// <summary>
    /// Per equation, the labels line up index by index with GetStressUnitList and with the result
    /// array CalculateStresses fills: ratio, total, allowable, then up to three components. Other
    /// characters, or a passing check, return null.
    /// </summary>
    public override List<string> GetStressIDList(char equation)
    {
      if(!AnnotationInterpreter.PrepareIssuer(2008)) switch(equation) {
          case '0':
          case '1':
            return new List<string>();
          case '2':
            return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7356),
              AnnotationInterpreter.HiddenString(4564),
              AnnotationInterpreter.HiddenString(4568),
              AnnotationInterpreter.HiddenString(5056) };
          case '3':
          case '4':
          case '5':
            // The second label is built from a shared prefix plus a suffix chosen by equation:
            // '4', then '3', otherwise '5'.
            string item1 = AnnotationInterpreter.HiddenString(7360), item2 = equation == '4' ?
              AnnotationInterpreter.HiddenString(2380) : equation == '3' ? AnnotationInterpreter.HiddenString(4304) : AnnotationInterpreter.HiddenString(1396);
            return new List<string> { AnnotationInterpreter.HiddenString(4560), item1 + item2,
              AnnotationInterpreter.HiddenString(4564),
              AnnotationInterpreter.HiddenString(4568),
              AnnotationInterpreter.HiddenString(5056),
              AnnotationInterpreter.HiddenString(5068) };
          case '6':
            return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7364),
              AnnotationInterpreter.HiddenString(4564),
              AnnotationInterpreter.HiddenString(4568),
              AnnotationInterpreter.HiddenString(5056) };
          case '7':
            return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7368),
              AnnotationInterpreter.HiddenString(4564) };
          case '8':
            return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7372),
              AnnotationInterpreter.HiddenString(4564),
              AnnotationInterpreter.HiddenString(4568),
              AnnotationInterpreter.HiddenString(5056),
              AnnotationInterpreter.HiddenString(5420) };
          case 'S':
          case 's':
            return new List<string> { AnnotationInterpreter.HiddenString(4560), AnnotationInterpreter.HiddenString(7376),
              AnnotationInterpreter.HiddenString(4564) };
        }
      return null;
    }

    /// <summary>
    /// Same lengths and order as GetStressIDList. 's' is tested after the switch, so it gets a list
    /// even when the check passes.
    /// </summary>
    public override List<UNIT> GetStressUnitList(char equation)
    {
      if(!AnnotationInterpreter.PrepareIssuer(2012)) switch(equation) {
          case '0':
          case '1':
            return new List<UNIT>();
          case '2':
            return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
          case '3':
          case '4':
          case '5':
            return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
          case '6':
            return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
          case '7':
            return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
          case '8':
            return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress };
          case 'S':
            return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
        }
      if(equation == 's')
        return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
      return null;
    }

    /// <summary>
    /// Uses the larger of the end and body i. For example, iE = 1.3 and iL = 2.0 give 2.0·M/Z, with
    /// Z the modulus of that end. Nonmetallic piping returns 0.
    /// </summary>
    public override double CalculateThermalStress(Piping piping, int end, OperatingCondition oper, double[] forces)
    {
      if(piping.Material.Type > MaterialType.Steel) return 0;                  //Nonmetallic piping.
      double SL = Z[piping.Index, end];
      double iE = SIFs[piping.Index, end, 0];
      double iL = SIFs[piping.Index, 2, 0];
      double Mthermal = Math.Max(iE, iL) * ResultantMoment(forces);
      return Mthermal / SL;
    }

    /// <summary>
    /// Checks each element end in the firstElem..lastElem range against the case's equation, writes
    /// a table row and stores nbStresses values per end in stresses, tracking the largest ratio.
    /// Returns false with a warning when the case cannot be used.
    /// </summary>
    public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem)
    {
      if(AnnotationInterpreter.PrepareIssuer(2016))
        throw new InvalidOperationException();
      maxRatio = 0;
      maxElem = null;
      double[] res = new double[nbStresses];
      double[][] forces = new double[3][];
      double fs = 0;
      StressCase stCase = lc as StressCase;
      // A StressCase combines up to three solved cases, each scaled by its multiplier before use.
      if(stCase != null) {
        if(lc.Equation == '2' || lc.Equation == '6' || lc.Equation == '7' || lc.Equation == 'S' || lc.Equation == 's') {
          Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5092), lc.Equation, lc.Number));
          return false;
        }
        for(int n = 0; n < 3; n++) {
          if(stCase.Cases[n] == null) continue;
          // Twelve force values per element, six for each end. A multiplier of 1 skips the scaling
          // pass.
          forces[n] = new double[model.Elements.Count * 12];
          solution.GetForces(stCase.Cases[n].Number, loadset, ref forces[n]);
          double mult = stCase.Multipliers[n];
          if(mult == 1) continue;
          for(int k = 0; k < model.Elements.Count * 12; k++) {
            forces[n][k] *= mult;
          }
        }
        fs = stCase.FS;
        bool valid = true;
        // Equations '3' to '5' need cases 0 and 1 only, while '8' needs cases 0 and 2 only. Any
        // other pattern is rejected.
        if(lc.Equation == '3' || lc.Equation == '4' || lc.Equation == '5')
          valid = forces[0] != null && forces[1] != null && forces[2] == null;
        else if(lc.Equation == '8')
          valid = forces[0] != null && forces[1] == null && forces[2] != null;
        if(!valid) {
          Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5096), lc.Equation, lc.Number));
          return false;
        }
      } else {
        // A single solved case cannot feed equation '8', which reads two force sets.
        if(lc.Equation == '8') {
          Warnings.Add(string.Format(AnnotationInterpreter.HiddenString(5100), lc.Equation, lc.Number));
          return false;
        }
        forces[0] = new double[model.Elements.Count * 12];
        solution.GetForces(lc.Number, loadset, ref forces[0]);
      }

      // Supplies operating pressure and temperature. When it is null, pressure becomes 0 and the
      // operating temperature falls back to room temperature.
      StaticCase refCase = lc.RefCase ?? (lc as StaticCase);
      GetThermalCycles(lc, out bool cyclic, out bool perElement, out int nbCycles, out int[] elemCycles);
      // Stays 0 unless cycles are counted for the whole case. The per-element mode recomputes it
      // for every end inside the loop.
      double rangeFactor = cyclic && !perElement ? StressRangeFactor(nbCycles) : 0;

      string stressLabel = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
      string pressureLabel = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
      string momentLabel = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
      string modulusLabel = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);
      // The headings depend on the equation: '6' changes with edition 25, and '7' and '8' change
      // with per-element cycles.
      WriteHeaders(lc, true);
      char eq = lc.Equation;
      switch(eq) {
        case '2':
          Output.AddTitle(AnnotationInterpreter.HiddenString(7380));
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureLabel, AnnotationInterpreter.HiddenString(4620), momentLabel, AnnotationInterpreter.HiddenString(424), modulusLabel, stressLabel));
          break;
        case '3':
          Output.AddTitle(AnnotationInterpreter.HiddenString(4788));
          Output.AddTitle();
          Output.AddTitle(AnnotationInterpreter.HiddenString(7384));
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureLabel, AnnotationInterpreter.HiddenString(7388), momentLabel, AnnotationInterpreter.HiddenString(420), modulusLabel, stressLabel));
          break;
        case '4':
          Output.AddTitle(AnnotationInterpreter.HiddenString(4796));
          Output.AddTitle();
          Output.AddTitle(AnnotationInterpreter.HiddenString(7392));
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureLabel, AnnotationInterpreter.HiddenString(7388), momentLabel, AnnotationInterpreter.HiddenString(420), modulusLabel, stressLabel));
          break;
        case '5':
          Output.AddTitle(AnnotationInterpreter.HiddenString(4804));
          Output.AddTitle();
          Output.AddTitle(AnnotationInterpreter.HiddenString(7396));
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureLabel, AnnotationInterpreter.HiddenString(7388), momentLabel, AnnotationInterpreter.HiddenString(420), modulusLabel, stressLabel));
          break;
        case '6':
          if(Edition >= 25)
            Output.AddTitle(AnnotationInterpreter.HiddenString(7404));
          else
            Output.AddTitle(AnnotationInterpreter.HiddenString(7400));
          Output.AddTitle();
          Output.AddTitle(AnnotationInterpreter.HiddenString(7408));
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureLabel, AnnotationInterpreter.HiddenString(4620), momentLabel, AnnotationInterpreter.HiddenString(424), modulusLabel, stressLabel));
          break;
        case '7':
          if(perElement) {
            Output.AddTitle(AnnotationInterpreter.HiddenString(5140));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7416));
          } else {
            Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(5128), rangeFactor, nbCycles));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7412));
          }
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentLabel, AnnotationInterpreter.HiddenString(424), modulusLabel, stressLabel));
          break;
        case '8':
          if(perElement) {
            Output.AddTitle(AnnotationInterpreter.HiddenString(7428));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7432));
          } else {
            Output.AddTitle(string.Format(AnnotationInterpreter.HiddenString(7420), rangeFactor, nbCycles));
            Output.AddTitle();
            Output.AddTitle(AnnotationInterpreter.HiddenString(7424));
          }
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), pressureLabel, AnnotationInterpreter.HiddenString(7388), momentLabel, AnnotationInterpreter.HiddenString(420), modulusLabel, stressLabel));
          break;
        case 'S':
        case 's':
          Output.AddTitle(AnnotationInterpreter.HiddenString(7436));
          Output.AddTitle(string.Concat(AnnotationInterpreter.HiddenString(4620), momentLabel, AnnotationInterpreter.HiddenString(424), modulusLabel, stressLabel));
          break;
      }
      Output.AddTitle();
      Output.WriteTitles();

      Element supElem = null;
      Material mat = null;
      OperatingCondition design = null;
      // Cached per super-element, so the material lookups run only when something they depend on
      // changes.
      double pressure = 0, operTemp = 0, designTemp = 0, roomTemp = 0, Sc = 0, Sh = 0, Sm = 0;
      double[] sifI = new double[2], sifSus = new double[2], sifP = new double[2], sifB = new double[2];
      double[] f6 = new double[6];
      // Both cursors start at firstElem, at 2·nbStresses results and 12 forces per element, so
      // this call writes only its own slice.
      int stressIndex = firstElem * nbStresses * 2;
      int forceIndex = firstElem * 12;
      for(int ie = firstElem; ie <= lastElem; ie++) {
        Element element = model.Elements[ie];
        if(!IsElementChecked(element) || element.Material.Type > MaterialType.Steel) {
          // Unchecked or nonmetallic elements are flushed for both ends. The helper receives both
          // cursors by reference, just as each computed end advances them by nbStresses and 6.
          FlushElementStresses(element, 0, stresses, nbStresses, ref stressIndex, ref forceIndex);
          FlushElementStresses(element, 1, stresses, nbStresses, ref stressIndex, ref forceIndex);
          continue;
        }
        Element sup = model.FindSupElement(element);
        if(sup != supElem) {
          supElem = sup;
          double room = supElem.RoomTemperature ?? model.DefaultRoomTemperature;
          design = ((Piping) supElem).DesignCondition ?? model.DefaultDesignCondition;
          double designT = design.Temperature;
          OperatingCondition oper = refCase?.GetOperatingCondition(supElem);
          pressure = oper != null ? Math.Abs(oper.Pressure) : 0;
          double operT = oper != null ? oper.Temperature : room;
          if(mat != supElem.Material || operTemp != operT || designTemp != designT || roomTemp != room) {
            mat = supElem.Material;
            operTemp = operT;
            designTemp = designT;
            roomTemp = room;
            Sc = mat.GetProperty(AnnotationInterpreter.HiddenString(2220), roomTemp, 0);
            // Sc is read at room temperature, and Sh at the operating temperature when
            // HotAllowable is set, otherwise at the design temperature.
            Sh = mat.GetProperty(AnnotationInterpreter.HiddenString(2220), model.HotAllowable ? operTemp : designTemp, 0);
            Sm = model.HotAllowable ? mat.GetProperty(AnnotationInterpreter.HiddenString(2768), operTemp, 0) :
              mat.GetProperty(AnnotationInterpreter.HiddenString(2768), designTemp, 0);
            // A missing Sm adds a warning naming the material and is replaced by 1.5·Sh.
            if(double.IsNaN(Sm)) {
              Warnings.Add(string.Concat(AnnotationInterpreter.HiddenString(5164), mat.Name, AnnotationInterpreter.HiddenString(5168)));
              Sm = 1.5 * Sh;
            }
          }
        }

        // Index 0 of these pairs holds the body values, fixed for both ends. Index 1 is refilled
        // for each end.
        sifI[0] = SIFs[ie, 2, 0];
        // Sustained i = max(0.75·i, 1), with 0 kept as 0: i = 2.0 gives 1.5, and i = 1.2 gives 1.
        sifSus[0] = sifI[0] == 0 ? 0 : Math.Max(0.75 * sifI[0], 1);
        sifP[0] = SIFs[ie, 2, 1];
        sifB[0] = SIFs[ie, 2, 2];
        for(int end = 0; end < 2; end++) {
          Reducer reducer = element as Reducer;
          // A reducer's body B2 is divided by the correction for the current end's section.
          // CalculateSIFs left it undivided.
          if(reducer != null) {
            PipeSection section = end == 0 ? reducer.Section : reducer.Section2;
            sifB[0] = SIFs[ie, 2, 2] / DotCorrection(section.Diameter, section.Thickness, reducer.Material, design);
          }
          double sectMod = Z[ie, end];
          double dot = Dot[ie, end];
          sifI[1] = SIFs[ie, end, 0];
          sifSus[1] = sifI[1] == 0 ? 0 : Math.Max(0.75 * sifI[1], 1);
          sifP[1] = SIFs[ie, end, 1];
          sifB[1] = SIFs[ie, end, 2];
          // Nothing to check when both body and end are zero, for example a generated end of a
          // branch.
          if(sifI[0] == 0 && sifI[1] == 0) {
            FlushElementStresses(element, end, stresses, nbStresses, ref stressIndex, ref forceIndex);
            continue;
          }
          if(perElement) {
            // Cycle counts are stored two per element, ordered by end.
            nbCycles = elemCycles[2 * ie + end];
            rangeFactor = StressRangeFactor(nbCycles);
          }
          WriteElementDescription(element, end);
          for(int k = 0; k < nbStresses; k++) {
            res[k] = 0;
          }
          // Records whether the body (0) or the end (1) gave the governing total, so the row shows
          // that factor.
          int maxIdx = 0;
          double Ma, Mb, Mc;
          switch(eq) {
            case '8':
              // With fs 0, Sc = 138, Sh = 120 and a factor of 1: 1.25·138 + 0.25·120 + 120 =
              // 322.5.
              res[2] = fs == 0 ? rangeFactor * (1.25 * Sc + 0.25 * Sh) + Sh : fs * Sh;
              Array.Copy(forces[0], forceIndex, f6, 0, 6);
              Ma = ResultantMoment(f6);
              Array.Copy(forces[2], forceIndex, f6, 0, 6);
              Mc = ResultantMoment(f6);
              for(int k = 0; k < 2; k++) {
                if(sifI[k] == 0) continue;
                // Here the pressure term carries no B1; moment sets 0 and 2 use the sustained and
                // the full i.
                double Sp = dot * pressure;
                double Sa = sifSus[k] * Ma / sectMod;
                double Sb = sifI[k] * Mc / sectMod;
                double total = Sp + Sa + Sb;
                // Strict comparison from 0: when both totals are 0, res stays zero and maxIdx
                // stays 0.
                if(total > res[1]) {
                  maxIdx = k;
                  res[1] = total;
                  res[3] = Sp;
                  res[4] = Sa;
                  res[5] = Sb;
                  res[0] = res[1] / res[2];
                }
              }
              Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
              Output.AddCell((object) dot, AnnotationInterpreter.HiddenString(408));
              Output.AddCell(Ma, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
              Output.AddCell(Mc, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
              Output.AddCell((object) sifI[maxIdx], AnnotationInterpreter.HiddenString(408));
              Output.AddCell(sectMod, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
              Output.AddCell(res[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
              Output.AddCell(res[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
              Output.AddCell(res[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
              break;
            case '7':
              // The same range term without the added Sh: 202.5 for the numbers above.
              res[2] = fs == 0 ? rangeFactor * (1.25 * Sc + 0.25 * Sh) : fs * Sh;
              Array.Copy(forces[0], forceIndex, f6, 0, 6);
              Mc = ResultantMoment(f6);
              for(int k = 0; k < 2; k++) {
                if(sifI[k] == 0) continue;
                double total = sifI[k] * Mc / sectMod;
                if(total > res[1]) {
                  maxIdx = k;
                  res[1] = total;
                  res[0] = res[1] / res[2];
                }
              }
              Output.AddCell(Mc, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
              Output.AddCell((object) sifI[maxIdx], AnnotationInterpreter.HiddenString(408));
              Output.AddCell(sectMod, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
              break;
            case '2':
            case '6':
              // Equation '2' uses 1.5·Sh. Equation '6' uses 1.35·Sm before edition 25 and
              // max(1.5·Sh, 1.1·Sm) from then on.
              res[2] = fs == 0 ? (eq == '2' ? 1.5 * Sh : Edition < 25 ? 1.35 * Sm : Math.Max(1.5 * Sh, 1.1 * Sm)) : fs * Sh;
              Array.Copy(forces[0], forceIndex, f6, 0, 6);
              Ma = ResultantMoment(f6);
              for(int k = 0; k < 2; k++) {
                if(sifP[k] == 0 && sifB[k] == 0) continue;
                // B1·2·dot·P. The default B1 of 0.5 gives exactly dot·P.
                double Sp = sifP[k] * 2 * dot * pressure;
                double Sa = sifB[k] * Ma / sectMod;
                double total = Sp + Sa;
                if(total > res[1]) {
                  maxIdx = k;
                  res[1] = total;
                  res[3] = Sp;
                  res[4] = Sa;
                  res[0] = res[1] / res[2];
                }
              }
              Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
              Output.AddCell((object) sifP[maxIdx], AnnotationInterpreter.HiddenString(408));
              Output.AddCell((object) dot, AnnotationInterpreter.HiddenString(408));
              Output.AddCell(Ma, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
              Output.AddCell((object) sifB[maxIdx], AnnotationInterpreter.HiddenString(408));
              Output.AddCell(sectMod, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
              Output.AddCell(res[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
              Output.AddCell(res[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
              break;
            case '3':
            case '4':
            case '5': {
                // Allowables for '3', '4' and '5': min(1.8·Sh, 1.5·Sm), min(2.25·Sh, 1.8·Sm) and
                // min(3·Sh, 2·Sm).
                res[2] = fs == 0 ? (eq == '3' ? Math.Min(1.8 * Sh, 1.5 * Sm) :
                  eq == '4' ? Math.Min(2.25 * Sh, 1.8 * Sm) : Math.Min(3 * Sh, 2 * Sm)) : fs * Sh;
                // In a combined case, case 0 gives Ma and case 1 gives Mb. A single case leaves
                // forces[1] null, so Ma is 0 and Mb comes from forces[0].
                double[] prev = forces[1] == null ? null : forces[0];
                double[] curr = forces[1] ?? forces[0];
                Ma = 0;
                if(prev != null) {
                  Array.Copy(prev, forceIndex, f6, 0, 6);
                  Ma = ResultantMoment(f6);
                }
                Array.Copy(curr, forceIndex, f6, 0, 6);
                Mb = ResultantMoment(f6);
                for(int k = 0; k < 2; k++) {
                  if(sifP[k] == 0 && sifB[k] == 0) continue;
                  double Sp = sifP[k] * 2 * dot * pressure;
                  double Sa = sifB[k] * Ma / sectMod;
                  double Sb = sifB[k] * Mb / sectMod;
                  double total = Sp + Sa + Sb;
                  if(total > res[1]) {
                    maxIdx = k;
                    res[1] = total;
                    res[3] = Sp;
                    res[4] = Sa;
                    res[5] = Sb;
                    res[0] = res[1] / res[2];
                  }
                }
                Output.AddCell(pressure, UNIT.Pressure, AnnotationInterpreter.HiddenString(404));
                Output.AddCell((object) sifP[maxIdx], AnnotationInterpreter.HiddenString(408));
                Output.AddCell((object) dot, AnnotationInterpreter.HiddenString(408));
                Output.AddCell(Ma, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                Output.AddCell(Mb, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
                Output.AddCell((object) sifB[maxIdx], AnnotationInterpreter.HiddenString(408));
                Output.AddCell(sectMod, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
                Output.AddCell(res[3], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                Output.AddCell(res[4], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                Output.AddCell(res[5], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
                break;
              }
            case 'S':
            case 's':
              // With fs 0 the allowable is 3·Sc.
              res[2] = fs == 0 ? 3 * Sc : fs * Sh;
              Array.Copy(forces[0], forceIndex, f6, 0, 6);
              Mc = ResultantMoment(f6);
              for(int k = 0; k < 2; k++) {
                if(sifI[k] == 0) continue;
                double total = sifI[k] * Mc / sectMod;
                if(total > res[1]) {
                  maxIdx = k;
                  res[1] = total;
                  res[0] = res[1] / res[2];
                }
              }
              Output.AddCell(Mc, UNIT.RMoment, AnnotationInterpreter.HiddenString(340));
              Output.AddCell((object) sifI[maxIdx], AnnotationInterpreter.HiddenString(408));
              Output.AddCell(sectMod, UNIT.SectionModulus, AnnotationInterpreter.HiddenString(404));
              break;
          }
          // Entries the equation did not fill stay zero from the reset above.
          Array.Copy(res, 0, stresses, stressIndex, nbStresses);
          stressIndex += nbStresses;
          forceIndex += 6;
          Output.AddCell(res[1], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
          if(perElement) {
            Output.AddCell((object) nbCycles, AnnotationInterpreter.HiddenString(340));
            Output.AddCell((object) rangeFactor, AnnotationInterpreter.HiddenString(408));
          }
          Output.AddCell(res[2], UNIT.RStress, AnnotationInterpreter.HiddenString(404));
          Output.AddCell((object) res[0], AnnotationInterpreter.HiddenString(408));
          Output.WriteCells();
          // Using >= lets a later end with an equal ratio replace the earlier one.
          if(res[0] >= maxRatio) {
            maxRatio = res[0];
            maxElem = element;
          }
        }
      }
      ExtendBranchStresses(nbStresses, ref stresses, false);
      return true;
    }

    public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
    {
      // The pressureStiffening argument is not read; both pressure flags are always turned off
      // here.
      PressureBendStiffening = false;
      PressureBendSIF = false;
      this.TeeModeling = branchModeling;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Step table of the cycle count: 7000 or fewer gives 1, 10000 gives 0.9, 50000 gives 0.6, and
    /// more than 100000 gives 0.5.
    /// </summary>
    private double StressRangeFactor(int nbCycles)
    {
      if(nbCycles <= 7000) return 1;
      if(nbCycles <= 14000) return 0.9;
      if(nbCycles <= 22000) return 0.8;
      if(nbCycles <= 45000) return 0.7;
      if(nbCycles <= 100000) return 0.6;
      return 0.5;
    }

    #endregion
  }
}
