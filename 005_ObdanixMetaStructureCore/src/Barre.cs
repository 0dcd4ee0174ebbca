/*
 * XML data model for one bar of a structure, filled by XmlSerializer, which maps each property to
 * the child element named in its attribute. A bar links two node numbers and carries section,
 * material, angle and buckling-length values, then two parallel groups of connection fields ending
 * in 1 and 2. Elements missing from the input leave numbers at 0 and strings and objects at null.
 * Only AutoLongueur is computed, read from the raw _AutoLongueur text.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// XmlRoot applies only when a Barre is the document root; inside TableauBarres each item's
    /// element name comes from that list's XmlElement attribute.
    /// </summary>
    [XmlRoot(ElementName = "Barre")]
    public class Barre
    {
        [XmlElement(ElementName = "Numero_barre")]
        public int NumeroBarre { get; set; }

        /// <summary>
        /// Noeud1 and Noeud2 are read as integers, so non-numeric text in either element makes
        /// deserialization throw.
        /// </summary>
        [XmlElement(ElementName = "Noeud1")]
        public int Noeud1 { get; set; }

        [XmlElement(ElementName = "Noeud2")]
        public int Noeud2 { get; set; }

        [XmlElement(ElementName = "Profile")]
        public string Profile { get; set; }

        [XmlElement(ElementName = "Liaisons")]
        public string Liaisons { get; set; }

        [XmlElement(ElementName = "Materiau")]
        public string Materiau { get; set; }

        [XmlElement(ElementName = "Angle")]
        public double Angle { get; set; }

        [XmlElement(ElementName = "Longueur_flambement_Y")]
        public double LongueurFlambementY { get; set; }

        [XmlElement(ElementName = "Longueur_flambement_Z")]
        public double LongueurFlambementZ { get; set; }

        [XmlElement(ElementName = "Longueur_deversement")]
        public double LongueurDeversement { get; set; }

        [XmlElement(ElementName = "Modele_deversement")]
        public string ModeleDeversement { get; set; }

        /// <summary>
        /// Raw text kept as a public read-write property because XmlSerializer only binds those;
        /// AutoLongueur interprets it.
        /// </summary>
        [XmlElement(ElementName = "Auto_longueur")]
        public string _AutoLongueur { get; set; }

        /// <summary>
        /// True only when the raw text equals the literal exactly, with the same case and spacing
        /// under ordinal comparison; a missing element (null) or any other text gives false, and
        /// with no setter the flag can be changed only by assigning _AutoLongueur.
        /// </summary>
        [XmlIgnore()]
        public bool AutoLongueur { get { return _AutoLongueur == "01001111 01001110"; } }

        /// <summary>
        /// Typed as object, so the serializer fixes no type here and callers must check the runtime
        /// value before use, as with the other object fields.
        /// </summary>
        [XmlElement(ElementName = "Type1_assemblage")]
        public object Type1Assemblage { get; set; }

        [XmlElement(ElementName = "Nombre1")]
        public int Nombre1 { get; set; }

        [XmlElement(ElementName = "Normale1")]
        public object Normale1 { get; set; }

        [XmlElement(ElementName = "Orientation1")]
        public object Orientation1 { get; set; }

        [XmlElement(ElementName = "l1")]
        public double L1 { get; set; }

        [XmlElement(ElementName = "h1")]
        public double H1 { get; set; }

        [XmlElement(ElementName = "a1")]
        public double A1 { get; set; }

        [XmlElement(ElementName = "b1")]
        public double B1 { get; set; }

        [XmlElement(ElementName = "Apotheme1")]
        public double Apotheme1 { get; set; }

        [XmlElement(ElementName = "Contrainte_admissible_soudure1")]
        public double ContrainteAdmissibleSoudure1 { get; set; }

        [XmlElement(ElementName = "Contrainte_admissible_T_boulons1")]
        public double ContrainteAdmissibleTBoulons1 { get; set; }

        [XmlElement(ElementName = "Contrainte_admissible_C_boulons1")]
        public double ContrainteAdmissibleCBoulons1 { get; set; }

        [XmlElement(ElementName = "Diametre_boulons1")]
        public object DiametreBoulons1 { get; set; }

        /// <summary>
        /// Fields from here to the end mirror the group ending in 1 one for one, with the suffix 2.
        /// </summary>
        [XmlElement(ElementName = "Type2_assemblage")]
        public object Type2Assemblage { get; set; }

        [XmlElement(ElementName = "Nombre2")]
        public int Nombre2 { get; set; }

        [XmlElement(ElementName = "Normale2")]
        public object Normale2 { get; set; }

        [XmlElement(ElementName = "Orientation2")]
        public object Orientation2 { get; set; }

        [XmlElement(ElementName = "l2")]
        public double L2 { get; set; }

        [XmlElement(ElementName = "h2")]
        public double H2 { get; set; }

        [XmlElement(ElementName = "a2")]
        public double A2 { get; set; }

        [XmlElement(ElementName = "b2")]
        public double B2 { get; set; }

        [XmlElement(ElementName = "Apotheme2")]
        public double Apotheme2 { get; set; }

        [XmlElement(ElementName = "Contrainte_admissible_soudure2")]
        public double ContrainteAdmissibleSoudure2 { get; set; }

        [XmlElement(ElementName = "Contrainte_admissible_T_boulons2")]
        public double ContrainteAdmissibleTBoulons2 { get; set; }

        [XmlElement(ElementName = "Contrainte_admissible_C_boulons2")]
        public double ContrainteAdmissibleCBoulons2 { get; set; }

        [XmlElement(ElementName = "Diametre_boulons2")]
        public object DiametreBoulons2 { get; set; }

        /// <summary>
        /// Public parameterless constructor that XmlSerializer needs to create instances; it sets
        /// nothing, so defaults stand until elements are read.
        /// </summary>
        public Barre()
        {
        }
    }
}
