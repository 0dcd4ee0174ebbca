/*
 * Holds a specification's name and description together with a brush for display.
 */
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public class SpecificationBased
    {
        public string SpecificationName { get; set; }
        public string SpecificationDescription { get; set; }
        public SolidColorBrush Brush { get; set; }
    }
}
