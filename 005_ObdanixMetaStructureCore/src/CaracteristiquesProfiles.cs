/*
 * Maps Caracteristiques_profiles XML, for XmlSerializer, to a profile count and a list of
 * profiles.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Caracteristiques_profiles")]
    public class CaracteristiquesProfiles
    {

        [XmlElement(ElementName = "Nombre_profiles")]
        public int NombreProfiles { get; set; }

        /// <summary>
        /// Each repeated Liste_Profile element becomes one item, and the list is not checked
        /// against NombreProfiles.
        /// </summary>
        [XmlElement(ElementName = "Liste_Profile")]
        public List<ListeProfile> ListeProfile { get; set; }
    }
}
