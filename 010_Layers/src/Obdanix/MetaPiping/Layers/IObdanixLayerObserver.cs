namespace Obdanix.MetaPiping.Layers
{
    /// <summary>
    /// Plug-ins that use layers; the layer editor hands them its layer controller.
    /// </summary>
    public interface IObdanixLayerObserver
    {
        void SetLayerController(LayerController aLayerController);
    }
}
