/*
 * Maps one Noeud XML element onto properties through XmlSerializer attributes, each property bound
 * to a child element of the given name. Numbers become int or double, several fields are declared
 * as object so their content type is left open, and Sens_traction is kept as raw text from which a
 * boolean is derived.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Noeud")]
    public class Noeud
    {
        /// <summary>
        /// Value-type properties like this keep 0 when their element is absent, so a missing number
        /// and a real zero cannot be told apart.
        /// </summary>
        [XmlElement(ElementName = "Numero_noeud")]
        public int NumeroNoeud { get; set; }

        [XmlElement(ElementName = "CoordonneeX")]
        public double CoordonneeX { get; set; }

        [XmlElement(ElementName = "CoordonneeY")]
        public double CoordonneeY { get; set; }

        [XmlElement(ElementName = "CoordonneeZ")]
        public double CoordonneeZ { get; set; }

        [XmlElement(ElementName = "Type_appui")]
        public string TypeAppui { get; set; }

        /// <summary>
        /// Declared as object, so code reading this or the other object fields must check the
        /// runtime type before use instead of assuming a number or string.
        /// </summary>
        [XmlElement(ElementName = "Normale_platine")]
        public object NormalePlatine { get; set; }

        /// <summary>
        /// Holds the serialized text of Sens_traction; the boolean below is computed from it on
        /// each read.
        /// </summary>
        [XmlElement(ElementName = "Sens_traction")]
        public string _SensTraction { get; set; }

        /// <summary>
        /// Getter-only, so XmlSerializer skips it when writing and only the text above is
        /// round-tripped.
        /// </summary>
        public bool SensTraction
        {
            get
            {
                // Ordinal, case-sensitive compare with no trimming, so extra spaces or different
                // casing in the XML give false.
                return this._SensTraction == Core.States.IdentifierValueState.HiddenString(220);
            }
        }

        [XmlElement(ElementName = "Nombre_chevilles")]
        public int NombreChevilles { get; set; }

        [XmlElement(ElementName = "Axe_chevilles")]
        public object AxeChevilles { get; set; }

        [XmlElement(ElementName = "Axe_bord_libre")]
        public object AxeBordLibre { get; set; }

        [XmlElement(ElementName = "Distance_bord_libre")]
        public double DistanceBordLibre { get; set; }

        /// <summary>
        /// XML names are case-sensitive, so an element spelled L would not fill this property.
        /// </summary>
        [XmlElement(ElementName = "l")]
        public double L { get; set; }

        [XmlElement(ElementName = "h")]
        public double H { get; set; }

        [XmlElement(ElementName = "a")]
        public double A { get; set; }

        [XmlElement(ElementName = "b")]
        public double B { get; set; }

        [XmlElement(ElementName = "Epaisseur")]
        public double Epaisseur { get; set; }

        [XmlElement(ElementName = "Type_chevilles")]
        public object TypeChevilles { get; set; }

        [XmlElement(ElementName = "Beton_fissure")]
        public object BetonFissure { get; set; }

        [XmlElement(ElementName = "Durete_beton")]
        public object DureteBeton { get; set; }

        [XmlElement(ElementName = "Profondeur_beton")]
        public double ProfondeurBeton { get; set; }

        [XmlElement(ElementName = "Carre_incertitude")]
        public int CarreIncertitude { get; set; }

        [XmlElement(ElementName = "type_etrier")]
        public object TypeEtrier { get; set; }

        [XmlElement(ElementName = "sens_arrachement_etrier")]
        public object SensArrachementEtrier { get; set; }

        [XmlElement(ElementName = "niveau_RCCM_etrier")]
        public object NiveauRCCMEtrier { get; set; }

        [XmlElement(ElementName = "axe_tuyauterie")]
        public object AxeTuyauterie { get; set; }

        /// <summary>
        /// Non-integer text in an int element such as this makes deserialization throw rather than
        /// round.
        /// </summary>
        [XmlElement(ElementName = "etrier_axial_normal")]
        public int EtrierAxialNormal { get; set; }

        [XmlElement(ElementName = "etrier_cisaillement_normal")]
        public int EtrierCisaillementNormal { get; set; }

        [XmlElement(ElementName = "etrier_arrachement_normal")]
        public int EtrierArrachementNormal { get; set; }

        [XmlElement(ElementName = "etrier_axial_exceptionnel")]
        public int EtrierAxialExceptionnel { get; set; }

        [XmlElement(ElementName = "etrier_cisaillement_exceptionnel")]
        public int EtrierCisaillementExceptionnel { get; set; }

        [XmlElement(ElementName = "etrier_arrachement_exceptionnel")]
        public int EtrierArrachementExceptionnel { get; set; }
    }
}
