namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Plug-ins that draw or colour the model; Draw hands them the shared draw controller once the
    /// application has started.
    /// </summary>
    public interface IObdanixDrawObserver
    {
        void SetDrawController(DrawController aDrawController);
    }
}
