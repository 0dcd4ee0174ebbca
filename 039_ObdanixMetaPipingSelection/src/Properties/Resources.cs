namespace Obdanix.MetaPiping.Selection.Properties
{
    /// <summary>
    /// The part's resources: the label of the selection ribbon button.
    /// </summary>
    internal class Resources
    {
        internal static string SelectionControllerLabel
        {
            get { return "Selection"; }
        }
    }
}
