/*
 * A callback contract, called with no arguments when the current piping values change.
 */
namespace Obdanix.MetaPiping.Conception
{
    public interface IObdanixCurrentPipingValuesObserver
    {
        void CurrentPipingValuesChanged();
    }

}
