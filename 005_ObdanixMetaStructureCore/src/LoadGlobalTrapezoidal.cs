/*
 * Holds a LoadGlobalTrapezoidal subload for XmlSerializer. It stores the indices in LoadedBeams
 * and two triples of doubles, one suffixed 1 and one suffixed 2, with each value written as a
 * sibling element.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadGlobalTrapezoidal")]
    public class LoadGlobalTrapezoidal : Subloads
    {
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }

        /// <summary>
        /// An element missing from the input leaves its value at 0. Values use XmlConvert's
        /// culture-invariant format, so 1.5 is never written as 1,5.
        /// </summary>
        [XmlElement(ElementName = "PX1")]
        public double PX1 { get; set; }
        [XmlElement(ElementName = "PY1")]
        public double PY1 { get; set; }
        [XmlElement(ElementName = "PZ1")]
        public double PZ1 { get; set; }
        [XmlElement(ElementName = "PX2")]
        public double PX2 { get; set; }
        [XmlElement(ElementName = "PY2")]
        public double PY2 { get; set; }
        [XmlElement(ElementName = "PZ2")]
        public double PZ2 { get; set; }
    }
}
