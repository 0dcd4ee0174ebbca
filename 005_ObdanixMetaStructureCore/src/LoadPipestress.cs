/*
 * Carries a LoadPipestress subload as XML: a free-text TypeDescription, a Signed flag and a
 * Factor, with no beam or node list.
 */
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlType(TypeName = "LoadPipestress")]
    public class LoadPipestress : Subloads
    {
        [XmlElement(ElementName = "TypeDescription")]
        public string TypeDescription { get; set; }
        /// <summary>
        /// XmlSerializer writes this flag as true or false.
        /// </summary>
        [XmlElement(ElementName = "Signed")]
        public bool Signed { get; set; }
        [XmlElement(ElementName = "Factor")]
        public double Factor { get; set; }
    }
}
