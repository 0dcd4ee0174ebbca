namespace Obdanix.Engine3D
{
    public interface IObdanixOverlayDrawable
    {
        /// <summary>
        /// Draws overlay content for the given scene, which is passed untyped.
        /// </summary>
        void DrawOverlay(object aScene);
    }
}
