/*
 * Holds anchor-calculation settings as a plain bag of properties that XmlSerializer reads from and
 * writes to an AnchorCalculation element, one child element per property, with no logic of its
 * own.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "AnchorCalculation")]
    public class AnchorCalculation
    {
        [XmlElement(ElementName = "ConcreteCompression")]
        public bool ConcreteCompression { get; set; }
        [XmlElement(ElementName = "N")]
        public double N { get; set; }
        [XmlElement(ElementName = "Precision")]
        public double Precision { get; set; }
        [XmlElement(ElementName = "AngleStep")]
        public double AngleStep { get; set; }
        [XmlElement(ElementName = "LengthStep")]
        public double LengthStep { get; set; }
        /// <summary>
        /// Parsed as an xsd:int; an absent element leaves it at 0.
        /// </summary>
        [XmlElement(ElementName = "MaxIterationNumber")]
        public int MaxIterationNumber { get; set; }
        [XmlElement(ElementName = "ToleranceAngle")]
        public double ToleranceAngle { get; set; }
    }
}
