/*
 * Serializes a LoadLocalTrapezoidal subload: the beams it applies to and two PU/PV/PW triples of
 * doubles, one suffixed 1 and one suffixed 2, each stored as its own element.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadLocalTrapezoidal")]
    public class LoadLocalTrapezoidal : Subloads
    {
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }

        /// <summary>
        /// Each property maps one-to-one to an element of the same name. A property can be renamed
        /// without breaking existing XML only if its ElementName stays the same.
        /// </summary>
        [XmlElement(ElementName = "PU1")]
        public double PU1 { get; set; }
        [XmlElement(ElementName = "PV1")]
        public double PV1 { get; set; }
        [XmlElement(ElementName = "PW1")]
        public double PW1 { get; set; }
        [XmlElement(ElementName = "PU2")]
        public double PU2 { get; set; }
        [XmlElement(ElementName = "PV2")]
        public double PV2 { get; set; }
        [XmlElement(ElementName = "PW2")]
        public double PW2 { get; set; }
    }
}
