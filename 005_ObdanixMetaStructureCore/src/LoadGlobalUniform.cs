/*
 * Maps the LoadGlobalUniform subload to XML as a LoadedBeams list and a single PX, PY, PZ triple
 * of doubles.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadGlobalUniform")]
    public class LoadGlobalUniform : Subloads
    {
        /// <summary>
        /// An empty list is written as an empty LoadedBeams element, while a null list writes
        /// nothing.
        /// </summary>
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }

        [XmlElement(ElementName = "PX")]
        public double PX { get; set; }
        [XmlElement(ElementName = "PY")]
        public double PY { get; set; }
        [XmlElement(ElementName = "PZ")]
        public double PZ { get; set; }
    }
}
