/*
 * Holds a named material's numeric properties as XML elements; any property whose element is
 * missing keeps the default 0, which a caller cannot tell apart from an explicit zero.
 */
using System.Xml.Serialization;
using Obdanix.MetaStructure.Core.Dispatcher;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Material")]
    public class Material
    {
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Young")]
        public double Young { get; set; }

        [XmlElement(ElementName = "Density")]
        public double Density { get; set; }

        [XmlElement(ElementName = "Poisson")]
        public double Poisson { get; set; }

        [XmlElement(ElementName = "YieldStrength")]
        public double YieldStrength { get; set; }

        [XmlElement(ElementName = "Rupture")]
        public double Rupture { get; set; }

        [XmlElement(ElementName = "Allowable")]
        public double Allowable { get; set; }

        [XmlElement(ElementName = "F")]
        public double F { get; set; }

        public Material() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }

        /// <summary>
        /// Both static helpers return fixed constants, true here and false in ForgotProcess,
        /// without reading any instance or dispatcher state.
        /// </summary>
        internal static bool InitProcess() { return true; }

        internal static bool ForgotProcess() { return false; }
    }
}
