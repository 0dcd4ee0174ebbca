using System.Windows.Media;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Brushes of the base colours the support editor draws its cells with.
    /// </summary>
    internal static class ResourceHelper
    {
        internal enum BaseColors
        {
            Accent,
            Focus
        }

        internal static SolidColorBrush CreateColorBrush(BaseColors aColor)
        {
            return new SolidColorBrush(aColor == BaseColors.Accent ? Color.FromRgb(0, 122, 204) : Color.FromRgb(220, 253, 255));
        }
    }
}
