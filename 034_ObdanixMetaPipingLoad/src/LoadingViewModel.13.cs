namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
    }
}
