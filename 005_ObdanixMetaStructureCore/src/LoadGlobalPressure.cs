/*
 * XML mapping for the LoadGlobalPressure subtype of Subloads: a LoadedBeams integer list plus
 * three doubles, PRX, PRY and PRZ, each written as its own child element.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadGlobalPressure")]
    public class LoadGlobalPressure : Subloads
    {
        /// <summary>
        /// XmlSerializer writes each entry as an int child element, and a null list is left out of
        /// the output.
        /// </summary>
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }

        [XmlElement(ElementName = "PRX")]
        public double PRX { get; set; }
        [XmlElement(ElementName = "PRY")]
        public double PRY { get; set; }
        [XmlElement(ElementName = "PRZ")]
        public double PRZ { get; set; }
    }
}
