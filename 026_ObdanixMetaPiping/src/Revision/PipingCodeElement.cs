/*
 * Pairs a piping code name and edition with a display brush.
 */
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public class PipingCodeElement
    {
        public SolidColorBrush Brush { get; set; }
        public string Code { get; set; }
        public string Edition { get; set; }
    }
}
