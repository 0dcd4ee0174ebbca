/*
 * Maps LoadThermalExpansion to XML as the LoadedBeams list and a single Alpha double.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadThermalExpansion")]
    public class LoadThermalExpansion : Subloads
    {
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }

        /// <summary>
        /// A missing Alpha element deserializes as 0.
        /// </summary>
        [XmlElement(ElementName = "Alpha")]
        public double Alpha { get; set; }
    }
}
