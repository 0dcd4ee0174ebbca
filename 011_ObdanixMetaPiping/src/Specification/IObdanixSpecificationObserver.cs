/*
 * Observer contract for receiving a SpecController and for being told when the specification
 * changes.
 */
namespace Obdanix.MetaPiping.Specification
{
    public interface IObdanixSpecificationObserver
    {
        void SetSpecificationController(SpecController aSpecificationController);
        void SpecificationChanged();
    }
}
