namespace Obdanix.MetaPiping.Core
{
  public partial class EN1992_4 : AnchorCode
  {
  }
}
