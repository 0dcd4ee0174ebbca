/*
 * Plain data holder for a material: brush, name, temperatures, density, Poisson value and
 * description, all settable with no validation; the brush and strings start null.
 */
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public class MaterialBased
    {
        public SolidColorBrush Brush { get; set; }
        public string Name { get; set; }
        public double RefTemperature { get; set; }
        public double MaxTemperature { get; set; }
        public double ThermalExpansionOption { get; set; }
        public double Density { get; set; }
        public double Poisson { get; set; }
        public string Description { get; set; }
    }
}
