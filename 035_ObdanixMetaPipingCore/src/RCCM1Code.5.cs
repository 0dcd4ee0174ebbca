namespace Obdanix.MetaPiping.Core
{
    public partial class RCCM1Code : PipingCode
    {
    }
}
