namespace Obdanix.MetaPiping.Core
{
  public partial class EN1992_4 : AnchorCode
  {
    public override int CalculateStresses(AnchorPlate plate, Model model, AnchorForceCalculator AFC, bool accidental, bool seismic, double Vx, double Vy, double N, double Mx, double My, double T, double NSust, double MxSust, double MySust, ref double[] stresses)
    {
      return 0;
    }
  }
}
