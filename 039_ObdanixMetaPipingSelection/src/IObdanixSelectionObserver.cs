namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// Plug-ins that follow the selection in the 3D view: they get the selection controller at
    /// start and are told when the selection or the selection type changes.
    /// </summary>
    public interface IObdanixSelectionObserver
    {
        void SetSelectionController(SelectionController aSelectionController);
        void SelectionChanged();
        void SelectionTypeChanged(SelectionType aSelectionType);
    }
}
