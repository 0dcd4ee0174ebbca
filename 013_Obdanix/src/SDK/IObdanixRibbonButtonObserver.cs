namespace Obdanix.SDK
{
    /// <summary>
    /// Observer for anything related to quick access buttons
    /// </summary>
    public interface IObdanixRibbonButtonObserver
    {
        /// <summary>
        /// Called when user clicks a button of the quick access
        /// </summary>
        /// <param name="aRibbonButtonTag">the tag of the clicked button</param>
        void RibbonButtonPressed(int aRibbonButtonTag);
    }
}
