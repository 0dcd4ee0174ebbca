/*
 * Holds the modal-extraction settings that XmlSerializer maps to and from a
 * ModalExtractionCalculation element, one child element per property, with no behaviour of its
 * own.
 */
using System;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "ModalExtractionCalculation")]
    public class ModalExtractionCalculation
    {
        /// <summary>
        /// Booleans here are read as xsd:boolean, so the element text must be true, false, 1 or 0;
        /// other text makes deserialization throw.
        /// </summary>
        [XmlElement(ElementName = "ModalExtraction")]
        public bool ModalExtraction { get; set; }
        [XmlElement(ElementName = "M1")]
        public double M1 { get; set; }
        [XmlElement(ElementName = "M2")]
        public double M2 { get; set; }
        [XmlElement(ElementName = "AMP")]
        public bool AMP { get; set; }
        [XmlElement(ElementName = "AMPFr")]
        public double AMPFr { get; set; }
        [XmlElement(ElementName = "RotationalInertia")]
        public bool RotationalInertia { get; set; }
        [XmlElement(ElementName = "Frequency")]
        public double Frequency { get; set; }
        [XmlElement(ElementName = "NumberModes")]
        public int NumberModes { get; set; }
        [XmlElement(ElementName = "IterNumber")]
        public int IterNumber { get; set; }
        [XmlElement(ElementName = "SubIterNumber")]
        public int SubIterNumber { get; set; }
        /// <summary>
        /// Doubles use the invariant XML number format, so a decimal comma in the file is rejected.
        /// </summary>
        [XmlElement(ElementName = "Random")]
        public double Random { get; set; }
        [XmlElement(ElementName = "Precision")]
        public double Precision { get; set; }
    }
}
