/*
 * A page contract with three calls: initialize, finalize and react to a selection change.
 */
namespace Obdanix.MetaPiping.Conception
{
    public interface IObdanixLeftPage
    {
        void InitializePage();

        void FinalizePage();

        void SelectionChanged();
    }
}
