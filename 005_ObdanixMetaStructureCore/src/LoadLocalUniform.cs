/*
 * Maps the LoadLocalUniform subload: beam indices under LoadedBeams plus one PU, PV, PW triple of
 * doubles, each its own element.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadLocalUniform")]
    public class LoadLocalUniform : Subloads
    {
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }

        /// <summary>
        /// ElementName fixes the XML name, so the property can be renamed without changing existing
        /// files.
        /// </summary>
        [XmlElement(ElementName = "PU")]
        public double PU { get; set; }
        [XmlElement(ElementName = "PV")]
        public double PV { get; set; }
        [XmlElement(ElementName = "PW")]
        public double PW { get; set; }
    }
}
