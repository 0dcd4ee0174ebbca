namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Told by the draw controller each time the scene has been rebuilt.
    /// </summary>
    public interface IObdanixUpdateSceneObserver
    {
        void SceneUpdated();
    }
}
