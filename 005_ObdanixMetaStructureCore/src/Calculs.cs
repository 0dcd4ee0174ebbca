/*
 * Forms the top of the calculation document: XmlSerializer maps each child element of a Calculs
 * root onto one section object, which it then fills from that element's own children. The class
 * holds no logic, so any checking or use of the sections happens in the code that deserializes it.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Calculs")]
    public class Calculs
    {
        /// <summary>
        /// On nested sections the element name set here wins over the section type's own XmlRoot,
        /// which only matters when that type is serialized alone; an absent section stays null.
        /// </summary>
        [XmlElement(ElementName = "Informations_generales")]
        public InformationsGenerales InformationsGenerales { get; set; }

        [XmlElement(ElementName = "Tableau_noeuds")]
        public TableauNoeuds TableauNoeuds { get; set; }

        [XmlElement(ElementName = "Tableau_barres")]
        public TableauBarres TableauBarres { get; set; }

        [XmlElement(ElementName = "Tableau_chargements")]
        public TableauChargements TableauChargements { get; set; }

        [XmlElement(ElementName = "Tableau_combinaisons")]
        public TableauCombinaisons TableauCombinaisons { get; set; }

        [XmlElement(ElementName = "Tableau_masses")]
        public TableauMasses TableauMasses { get; set; }

        [XmlElement(ElementName = "Spectres")]
        public Spectres Spectres { get; set; }

        [XmlElement(ElementName = "Parametres_graphiques")]
        public ParametresGraphiques ParametresGraphiques { get; set; }

        [XmlElement(ElementName = "Caracteristiques_materiaux")]
        public CaracteristiquesMateriaux CaracteristiquesMateriaux { get; set; }

        [XmlElement(ElementName = "Caracteristiques_profiles")]
        public CaracteristiquesProfiles CaracteristiquesProfiles { get; set; }

        [XmlElement(ElementName = "Caracteristiques_appuis")]
        public CaracteristiquesAppuis CaracteristiquesAppuis { get; set; }

        [XmlElement(ElementName = "Caracteristiques_chevilles")]
        public CaracteristiquesChevilles CaracteristiquesChevilles { get; set; }
    }
}
