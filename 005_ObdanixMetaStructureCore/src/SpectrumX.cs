/*
 * Defines two spectrum shapes with identical members, one per direction name, each storing
 * frequency and acceleration values as two separate lists plus a text note, all mapped by
 * XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "SpectrumX")]
    public class SpectrumX
    {
        /// <summary>
        /// With XmlArray and no item attribute, each value is a child element named double inside
        /// Frequencies.
        /// </summary>
        [XmlArray(ElementName = "Frequencies")]
        public List<double> Frequencies { get; set; }
        [XmlArray(ElementName = "Accelerations")]
        public List<double> Accelerations { get; set; }
        [XmlElement(ElementName = "InterpolationDescription")]
        public string InterpolationDescription { get; set; }
    }
    [XmlRoot(ElementName = "SpectrumY")]
    public class SpectrumY
    {
        [XmlArray(ElementName = "Frequencies")]
        public List<double> Frequencies { get; set; }
        [XmlArray(ElementName = "Accelerations")]
        public List<double> Accelerations { get; set; }
        [XmlElement(ElementName = "InterpolationDescription")]
        public string InterpolationDescription { get; set; }
    }
}
