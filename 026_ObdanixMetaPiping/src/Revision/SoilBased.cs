/*
 * Holds a soil entry as a display brush and text label, calling TokenClassManager.WarmUp on each
 * construction; its static descriptor helpers return fixed values.
 */
namespace Obdanix.MetaPiping.Revision
{
    public class SoilBased
    {
        public SoilBased()
        {
            Obdanix.Managers.TokenClassManager.WarmUp();
        }

        public System.Windows.Media.SolidColorBrush Brush { get; set; }

        public string Label { get; set; }

        internal static bool CreateDescriptor()
        {
            return true;
        }

        internal static bool ViewDescriptor()
        {
            return false;
        }
    }
}
