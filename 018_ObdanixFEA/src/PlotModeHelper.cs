/*
 * Translates between two combo-box selections (plot mode and exaggeration factor) and the values
 * they stand for, in both directions. The plot-mode list changes with aAcceptCompression: when
 * true, index 4 is Compression and the three iso modes sit at 5 to 7. When false, the iso modes
 * move up to 4 to 6. Editing one switch without its partner breaks the round trip.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.FEA
{
  public static class PlotModeHelper
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static PlotMode ConvertComboboxToPlotMode(int aSelectedIndex,
      bool aAcceptCompression)
    {
      // Index 0 and any unlisted index, such as -1 or 9, fall to Group.
      switch (aSelectedIndex)
      {
        case 1:
          return PlotMode.Displacement;
        case 2:
          return PlotMode.Stress;
        case 3:
          return PlotMode.Strain;
        case 4:
          return aAcceptCompression ? PlotMode.Compression : PlotMode.IsoDisplacement;
        case 5:
          return aAcceptCompression ? PlotMode.IsoDisplacement : PlotMode.IsoStress;
        case 6:
          return aAcceptCompression ? PlotMode.IsoStress : PlotMode.IsoStrain;
        case 7:
          return PlotMode.IsoStrain;
        case 8:
          return PlotMode.IsoCompression;
        default:
          return PlotMode.Group;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int ConvertPlotModeToComboIndex(PlotMode aPlotMode,
      bool aAcceptCompression)
    {
      // Modes without a case here, such as Group or Mesh, map back to index 0.
      switch (aPlotMode)
      {
        case PlotMode.Displacement:
          return 1;
        case PlotMode.Stress:
          return 2;
        case PlotMode.Strain:
          return 3;
        case PlotMode.Compression:
          return 4;
        case PlotMode.IsoDisplacement:
          return aAcceptCompression ? 5 : 4;
        case PlotMode.IsoStress:
          return aAcceptCompression ? 6 : 5;
        case PlotMode.IsoStrain:
          return aAcceptCompression ? 7 : 6;
        case PlotMode.IsoCompression:
          return 8;
        default:
          return 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double ConvertComboboxToFactor(int aSelectedIndex)
    {
      // Index n from 1 to 7 gives 2 to the power n, e.g. index 3 gives 8.0; any other index gives
      // 1.0.
      switch (aSelectedIndex)
      {
        case 1:
          return 2.0;
        case 2:
          return 4.0;
        case 3:
          return 8.0;
        case 4:
          return 16.0;
        case 5:
          return 32.0;
        case 6:
          return 64.0;
        case 7:
          return 128.0;
        default:
          return 1.0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int ConvertFactorToComboIndex(double aFactor)
    {
      // Exact equality is used, so a factor such as 10.0 matches nothing and returns 0, which
      // ConvertComboboxToFactor reads back as 1.0.
      if (aFactor == 2.0)
        return 1;
      if (aFactor == 4.0)
        return 2;
      if (aFactor == 8.0)
        return 3;
      if (aFactor == 16.0)
        return 4;
      if (aFactor == 32.0)
        return 5;
      if (aFactor == 64.0)
        return 6;
      if (aFactor == 128.0)
        return 7;
      return 0;
    }
  }
}
