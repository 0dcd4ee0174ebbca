/*
 * Carries a single count, read by XmlSerializer from the Nombre_chevilles element of its section.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Caracteristiques_chevilles")]
    public class CaracteristiquesChevilles
    {
        [XmlElement(ElementName = "Nombre_chevilles")]
        public int NombreChevilles { get; set; }
    }
}
