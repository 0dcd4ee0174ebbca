using Obdanix;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// Represents a piping code.
  /// </summary>
  public partial class RCCMRxCode : PipingCode
  {
    #region Анализ

    /// <summary>
    /// Calculates the creep strain and the design life fraction with relaxation of the secondary stress.
    /// </summary>
    /// <param name="material">Material to use in the calculations.</param>
    /// <param name="Thold">Design temperature in °C.</param>
    /// <param name="rr">Characteristic ratio according to SDC 3.2r: R=P2r(To)sigm(T)/(P1r(T)sigm(To))-1.</param>
    /// <param name="duration">Duration of relaxation, hours.</param>
    /// <param name="PStress">Primary stress, MPa.</param>
    /// <param name="SStress">Secondary stress, MPa.</param>
    /// <param name="epsFl">Cumulative creep strain under conditions according to SDC 3.2r.</param>
    /// <param name="WA">Design life fraction.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CalculateStrainWithRelaxation(RCCMRxMaterial material, double Thold, double rr, double duration,
      double PStress, double SStress, out double epsFl, out double WA)
    {
      double E = material.GetProperty(RCCMRxMaterial.YoungModulusId, Thold, 0);
      double sigR;
      double t0;
      double eps;
      double dtMax;
      double p;
      double rate;
      double dt;
      double k1, k2, k3, k4;
      double dsig;
      double dt2;
      double q1, q2, q3, q4;
      double deps;

      WA = 0;
      sigR = SStress;
      t0 = 0;
      eps = 0;
      dtMax = duration / 10;
      // Relaxation stiffness. For example, E = 200000 MPa and rr = 1 give p = -100000 MPa per unit
      // strain. rr = -1 divides by zero.
      p = -E / (rr + 1);

      do
      {
        rate = material.GetCreepStrainRate(Thold, t0, PStress + sigR, eps);
        // Step size is the smallest of three limits: the step at which the relaxation rate times
        // the step is about 1e6 in magnitude, the time left, and a tenth of the duration, so the
        // loop needs at least ten steps.
        dt = Math.Min(Math.Min(-1e6 / (p * rate), duration - t0), dtMax);
        k1 = p * rate;
        rate = material.GetCreepStrainRate(Thold, t0 + dt / 2, PStress + sigR + dt * k1 / 2, eps + rate * dt / 2);
        k2 = p * rate;
        rate = material.GetCreepStrainRate(Thold, t0 + dt / 2, PStress + sigR + dt * k2 / 2, eps + rate * dt / 2);
        k3 = p * rate;
        rate = material.GetCreepStrainRate(Thold, t0 + dt, PStress + sigR + dt * k3, eps + rate * dt);
        k4 = p * rate;
        // Runge-Kutta fourth-order weighting of the four slopes. Since p is negative, dsig is
        // negative whenever the creep rates are positive.
        dsig = (k1 + 2 * k2 + 2 * k3 + k4) / 6;
        // If a full step would push the secondary stress below zero, the step is shortened to end
        // exactly at zero and the relaxation loop stops.
        if (sigR + dt * dsig < 0)
        {
          dt = -sigR / dsig;
          t0 += dt;
          // Life fraction is time divided by the rupture duration at the total stress divided by
          // 0.9, counting only the part of the step that was taken.
          WA = WA + dt / material.GeSrDuration(Thold, (PStress + sigR) / 0.9, model.ExtrapolateCreepCurves);
          sigR = 0;
          // Creep strain is the drop in secondary stress times (rr + 1) / E, the inverse of the
          // relaxation rate p = -E / (rr + 1).
          eps -= dt * dsig * (rr + 1) / E;
          break;
        }

        WA = WA + dt / material.GeSrDuration(Thold, (PStress + sigR) / 0.9, model.ExtrapolateCreepCurves);
        sigR += dt * dsig;
        t0 += dt;
        eps -= dt * dsig * (rr + 1) / E;
      }
      while (t0 < duration);

      // Reached only after the break, when the secondary stress has fully relaxed. The remaining
      // time runs under primary stress alone.
      if (t0 < duration)
      {
        // Damage for the rest of the hold is added in a single step, because the stress stays
        // constant from here on.
        WA = WA + (duration - t0) / material.GeSrDuration(Thold, PStress / 0.9, model.ExtrapolateCreepCurves);
        while (t0 < duration)
        {
          q1 = material.GetCreepStrainRate(Thold, t0, PStress, eps);
          // Step limit here is the step at which E times the creep rate times the step is about
          // 1e6.
          dt2 = Math.Min(Math.Min(1e6 / (E * q1), duration - t0), dtMax);
          q2 = material.GetCreepStrainRate(Thold, t0 + dt2 / 2, PStress, eps + q1 * dt2 / 2);
          q3 = material.GetCreepStrainRate(Thold, t0 + dt2 / 2, PStress, eps + q2 * dt2 / 2);
          q4 = material.GetCreepStrainRate(Thold, t0 + dt2, PStress, eps + q3 * dt2);
          deps = (q1 + 2 * q2 + 2 * q3 + q4) / 6;
          t0 += dt2;
          eps += dt2 * deps;
        }
      }

      epsFl = eps;
    }

    /// <summary>
    /// Calculates the creep strain and the design life fraction without relaxation.
    /// </summary>
    /// <param name="material">Material to use in the calculations.</param>
    /// <param name="Thold">Design temperature in °C.</param>
    /// <param name="duration">Duration of relaxation, hours.</param>
    /// <param name="sigmak">Primary stress, MPa.</param>
    /// <param name="epsFl">Cumulative creep strain under conditions according to SDC 3.2r.</param>
    /// <param name="WA">Design life fraction.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CalculateStrainWithoutRelaxation(RCCMRxMaterial material, double Thold, double duration,
      double sigmak, out double epsFl, out double WA)
    {
      epsFl = material.GetCreepStrain(Thold, duration, sigmak);
      WA = duration / material.GeSrDuration(Thold, sigmak / 0.9, model.ExtrapolateCreepCurves);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
    {
      // Both method arguments are ignored; these fixed values always apply to this code.
      PressureBendStiffening = true;
      PressureBendSIF = true;

      TeeModeling = TeeModeling.Class1;
    }

    #region Структуры

    /// <summary>
    /// Представляет переход между состояниями передачи.
    /// </summary>
    protected class StateTransition
    {
      /// <summary>
      /// Состояние внешней нагрузки.
      /// </summary>
      public StaticCase StateFrom;
      /// <summary>
      /// Состояние внешней нагрузки.
      /// </summary>
      public StaticCase StateTo;
      /// <summary>
      /// Количество переходов.
      /// </summary>
      public int Number;

      /// <summary>
      /// Создает копию данного перехода.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public StateTransition Clone()
      {
        return (StateTransition)MemberwiseClone();
      }
    }
    #endregion

    private static int[] errorSpecification = { 16, 17 };

    private static int[] creepStrainColumns = { 18, 19 };

    private static int[] creepCycleColumns = { 20, 21 };

    private static int[] serializerSpecification = { 22, 23 };
    #endregion
  }
}
