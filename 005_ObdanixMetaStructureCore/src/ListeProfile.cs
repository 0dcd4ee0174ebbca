/*
 * Carries one profile as XmlSerializer reads it from a Liste_Profile element: a name, an integer
 * image code, an integer Classe and a set of double dimension and section values. Every property
 * is a plain read/write value with no derived logic, so the values stay exactly as the XML
 * supplies them.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Liste_Profile")]
    public class ListeProfile
    {
        [XmlElement(ElementName = "Nom_profile")]
        public string NomProfile { get; set; }

        /// <summary>
        /// This value is parsed as an int. A missing element leaves 0, and non-integer text makes
        /// deserialization throw.
        /// </summary>
        [XmlElement(ElementName = "Code_image")]
        public int CodeImage { get; set; }

        /// <summary>
        /// Doubles are parsed with XmlConvert, so they need a decimal point: text such as 12,5
        /// fails instead of reading as 12.5.
        /// </summary>
        [XmlElement(ElementName = "Dim_h")]
        public double DimH { get; set; }

        [XmlElement(ElementName = "Dim_b")]
        public double DimB { get; set; }

        [XmlElement(ElementName = "Dim_a")]
        public double DimA { get; set; }

        [XmlElement(ElementName = "Dim_e")]
        public double DimE { get; set; }

        /// <summary>
        /// This binds to the lowercase element d, and XML names are case-sensitive, so an element
        /// named D is not read.
        /// </summary>
        [XmlElement(ElementName = "d")]
        public double D { get; set; }

        [XmlElement(ElementName = "Section")]
        public double Section { get; set; }

        [XmlElement(ElementName = "Section_reduiteY")]
        public double SectionReduiteY { get; set; }

        [XmlElement(ElementName = "Section_reduiteZ")]
        public double SectionReduiteZ { get; set; }

        [XmlElement(ElementName = "Facteur_cisaillementY")]
        public double FacteurCisaillementY { get; set; }

        [XmlElement(ElementName = "Facteur_cisaillementZ")]
        public double FacteurCisaillementZ { get; set; }

        [XmlElement(ElementName = "Inertie_torsion")]
        public double InertieTorsion { get; set; }

        [XmlElement(ElementName = "Inertie_flexionY")]
        public double InertieFlexionY { get; set; }

        [XmlElement(ElementName = "Inertie_flexionZ")]
        public double InertieFlexionZ { get; set; }

        [XmlElement(ElementName = "Module_torsion")]
        public double ModuleTorsion { get; set; }

        [XmlElement(ElementName = "Module_flexion_el_Y")]
        public double ModuleFlexionElY { get; set; }

        [XmlElement(ElementName = "Module_flexion_el_Z")]
        public double ModuleFlexionElZ { get; set; }

        /// <summary>
        /// Classe is an int like CodeImage, so the same rules apply: 0 when the element is missing,
        /// and a failure on non-integer text.
        /// </summary>
        [XmlElement(ElementName = "Classe")]
        public int Classe { get; set; }

        [XmlElement(ElementName = "Module_flexion_pl_Y")]
        public double ModuleFlexionPlY { get; set; }

        [XmlElement(ElementName = "Module_flexion_pl_Z")]
        public double ModuleFlexionPlZ { get; set; }

        [XmlElement(ElementName = "Inertie_gauchissement")]
        public double InertieGauchissement { get; set; }
    }
}
