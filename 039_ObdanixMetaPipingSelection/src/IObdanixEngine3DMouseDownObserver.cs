namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// Told of a mouse press in the 3D view that picked a node or an element.
    /// </summary>
    public interface IObdanixEngine3DMouseDownObserver
    {
        void MouseDownWithSelection(object aSelectedObject);
    }
}
