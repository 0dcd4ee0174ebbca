/*
 * Holds one room temperature value together with a brush for showing it.
 */
using Obdanix.MetaPiping.Core;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public class RoomTemperatureElement
    {
        public SolidColorBrush Brush { get; set; }
        public double RoomTemperature { get; set; }
    }
}
