/*
 * Adds to ElementBased a brush plus type, two node and Off values held as strings.
 */
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public class StressOnOffBased : ElementBased
    {
        public SolidColorBrush Brush { get; set; }
        public string Type { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }
        public string Off { get; set; }
    }
}
