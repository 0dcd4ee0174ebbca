namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A release element at a node; the tee status of a node leaves releases out of the count of
    /// its elements (ModelHelper.GetNodeTeeStatus).
    /// </summary>
    public class Release : Element
    {
    }
}
