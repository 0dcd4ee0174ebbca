namespace Obdanix.Engine3D
{
    public interface IObdanixEngine3DObserver
    {
        /// <summary>
        /// The scene arrives untyped, so any cast is left to the implementer.
        /// </summary>
        void SetEngine3DScene(object aScene);
    }
}
