using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
  public partial class EN1992_4 : AnchorCode
  {
    public EN1992_4(char code, int edition)
    {
      Code = code;
      Edition = edition;
      CodeEditionsDef def = Defs.Find(d => d.Code == code);
      if (def != null)
      {
        Name = def.Name;
        def.Editions.TryGetValue(edition, out ReleaseDate);
      }
    }

    /// <summary>
    /// Checks the plate's fasteners and concrete under the given loads (sustained parts apart
    /// for bonded fasteners) with the calculator's force distribution. The result is the error
    /// code that GetErrorDescription explains. Stresses get the fifteen places of GetStressIDList:
    /// the overall ratio first (the one callers read), then the checks' ratios in the order the
    /// result holds them, as the hidden ids can't tell theirs.
    /// </summary>
    public override int CalculateStresses(AnchorPlate plate, Model model, AnchorForceCalculator AFC, bool accidental, bool seismic, double Vx, double Vy, double N, double Mx, double My, double T, double NSust, double MxSust, double MySust, out double[] stresses)
    {
      _model = model;
      _anchorPlate = plate;
      _fastener = plate.Fastener;
      _concrete = plate.Concrete;
      _fastenerCount = plate.NbFasteners;
      _forceCalculator = AFC;
      _secondaryForceCalculator = AFC;
      _accidental = accidental;
      _seismic = seismic;
      AnchorResult result = CalculateWithTolerances(Vx, Vy, N, Mx, My, T, NSust, MxSust, MySust);
      stresses = new double[GetStressIDList().Count];
      double[] ratios = { result.ratioMax, result.ratioNs, result.ratioNc, result.ratioNp, result.ratioNpc, result.ratioNsp, result.ratioNcb,
        result.ratioVs, result.ratioNVs, result.ratioVcp, result.ratioVc, result.ratioNcMax, result.ratioVcMax, result.ratioNVc };
      ratios.CopyTo(stresses, 0);
      return result.error;
    }

    /// <summary>Tells a fastener of a group that is not in the matching rigid-plate group.</summary>
    private sealed class GroupFilter
    {
      public List<int> groupR;

      internal bool IsNotInGroup(int fastener)
      {
        return !groupR.Contains(fastener);
      }
    }
  }
}
