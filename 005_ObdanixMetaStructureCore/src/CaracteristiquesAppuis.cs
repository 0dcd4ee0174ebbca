/*
 * Maps the Caracteristiques_appuis XML element, for XmlSerializer, to a support count and one
 * Liste_Appui entry.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Caracteristiques_appuis")]
    public class CaracteristiquesAppuis
    {
        [XmlElement(ElementName = "Nombre_appuis")]
        public int NombreAppuis { get; set; }

        /// <summary>
        /// NombreAppuis is kept as read, and nothing here checks it against this entry.
        /// </summary>
        [XmlElement(ElementName = "Liste_Appui")]
        public ListeAppui ListeAppui { get; set; }
    }
}
