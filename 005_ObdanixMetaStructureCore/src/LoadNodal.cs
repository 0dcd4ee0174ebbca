/*
 * Represents a LoadNodal subload for XmlSerializer. Unlike the beam-based subloads, it targets
 * node indices in LoadedNodes and carries six doubles, FX to FZ and MX to MZ.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadNodal")]
    public class LoadNodal : Subloads
    {
        /// <summary>
        /// Each node index is written as an int child of LoadedNodes. Duplicates are kept as
        /// separate entries because List&lt;int&gt; does no checking.
        /// </summary>
        [XmlArray("LoadedNodes")]
        public List<int> LoadedNodes { get; set; }

        [XmlElement(ElementName = "FX")]
        public double FX { get; set; }
        [XmlElement(ElementName = "FY")]
        public double FY { get; set; }
        [XmlElement(ElementName = "FZ")]
        public double FZ { get; set; }
        [XmlElement(ElementName = "MX")]
        public double MX { get; set; }
        [XmlElement(ElementName = "MY")]
        public double MY { get; set; }
        [XmlElement(ElementName = "MZ")]
        public double MZ { get; set; }
    }
}
