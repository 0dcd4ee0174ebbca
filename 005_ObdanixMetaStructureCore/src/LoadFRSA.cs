/*
 * Maps an XML LoadFRSA element, a Subloads subtype, carrying only a LoadedBeams integer list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadFRSA")]
    public class LoadFRSA : Subloads
    {
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get; set; }
    }
}
