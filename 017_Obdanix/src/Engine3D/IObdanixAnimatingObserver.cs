namespace Obdanix.Engine3D
{
    /// <summary>
    /// Implemented by objects that must be called on each animation tick.
    /// </summary>
    public interface IObdanixAnimatingObserver
    {
        void Animating();
    }
}
