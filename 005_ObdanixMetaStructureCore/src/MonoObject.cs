/*
 * Maps an XML configuration document with French element names onto plain classes that
 * System.Xml.Serialization.XmlSerializer can read and write. Each class keeps private backing
 * fields behind public get/set properties, and each property's XmlElement attribute gives the
 * exact element name to match. When a class is nested, the element name comes from the containing
 * property's XmlElement attribute, not from the class's XmlRoot, which applies only when that
 * class is the document root. Numeric elements are parsed with XML schema number rules, so a comma
 * decimal separator or empty text makes deserialization throw. A missing element leaves the field
 * at its default: 0 for numbers and null for strings. The two boolean flags, Spectres.LOF and
 * ParametresGraphiques.DessinTuyauterie, are worked out from raw string properties rather than
 * read from the XML directly.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// Holds a single integer read from Nombre_masses; nothing here checks it against any other
    /// count in the model.
    /// </summary>
    [XmlRoot(ElementName = "Tableau_masses")]
    public class TableauMasses
    {
        int nombreMasses;
        [XmlElement(ElementName = "Nombre_masses")]
        public int NombreMasses { get => nombreMasses; set => nombreMasses = value; }
    }

    /// <summary>
    /// Spectrum settings: two integers and a double are parsed as numbers, while the choice-like
    /// settings (Type_limite_souple, Interpolation, Cumul_modes, LOF) stay as free text with no
    /// check on which values are allowed.
    /// </summary>
    [XmlRoot(ElementName = "Spectres")]
    public class Spectres
    {
        private int entreesSpectres;
        private string typeLimiteSouple;
        private double frequenceZPA;
        private int nombreModesSouples;
        private string interpolation;
        private string cumulModes;
        private string lof;
        [XmlElement(ElementName = "Entrees_spectres")]
        public int EntreesSpectres { get => entreesSpectres;
            set => entreesSpectres = value; }
        [XmlElement(ElementName = "Type_limite_souple")]
        public string TypeLimiteSouple { get => typeLimiteSouple; 
            set => typeLimiteSouple = value; }
        /// <summary>
        /// Parsed as a double using the invariant, dot-decimal format, so "33.5" reads correctly
        /// but "33,5" throws during deserialization.
        /// </summary>
        [XmlElement(ElementName = "Frequence_ZPA")]
        public double FrequenceZPA { get => frequenceZPA;
            set => frequenceZPA = value; }
        [XmlElement(ElementName = "Nombre_modes_souples")]
        public int NombreModesSouples { get => nombreModesSouples;
            set => nombreModesSouples = value ; }
        [XmlElement(ElementName = "Interpolation")]
        public string Interpolation { get => interpolation;
            set => interpolation = value; }
        [XmlElement(ElementName = "Cumul_modes")]
        public string CumulModes { get => cumulModes;
            set => cumulModes = value; }
        /// <summary>
        /// Keeps the element's exact text so that a save after a load writes back whatever was
        /// read. It has to be public with a setter because XmlSerializer only maps public
        /// read/write properties; the LOF flag below reads it.
        /// </summary>
        [XmlElement(ElementName = "LOF")]
        public string _LOF { get => lof; 
            set => lof = value; }
        /// <summary>
        /// Read-only computed property with no XmlElement attribute: XmlSerializer skips it because
        /// it has no setter, so only the raw text in _LOF is written and read back. It is true only
        /// when that text equals the string returned by HiddenString(220); any other value,
        /// including null when the element is absent, gives false.
        /// </summary>
        public bool LOF { get => _LOF == States.IdentifierValueState.HiddenString(220); }
    }

    /// <summary>
    /// Display and drawing settings. The Tuy_ elements repeat one pattern for three numbered pipe
    /// slots (suffixes 1, 2 and 3), each with X/Y/Z coordinates, a diameter and a direction.
    /// Because they are separate properties and not a list, adding a fourth slot means adding five
    /// new properties and elements.
    /// </summary>
    [XmlRoot(ElementName = "Parametres_graphiques")]
    public class ParametresGraphiques
    {
        private int taillePolice;
        private double deplacementCamera;
        private double zoomDeformee;
        private double diametreChargement;
        private double tailleChargement;
        private double tailleBlocage;
        private double rayonCheville;
        private double tuyCoordX1;
        private double tuyCoordY1;
        private double tuyCoordZ1;
        private double tuyDiametre1;
        private object tuyDirection1;
        private double tuyCoordX2;
        private double tuyCoordY2;
        private double tuyCoordZ2;
        private double tuyDiametre2;
        private object tuyDirection2;
        private double tuyCoordX3;
        private double tuyCoordY3;
        private double tuyCoordZ3;
        private double tuyDiametre3;
        private object tuyDirection3;
        private string dessinTuyauterie;
        [XmlElement(ElementName = "Taille_police")]
        public int TaillePolice { get => taillePolice; 
            set => taillePolice = value; }
        [XmlElement(ElementName = "Deplacement_camera")]
        public double DeplacementCamera { get => deplacementCamera; 
            set => deplacementCamera = value; }
        [XmlElement(ElementName = "Zoom_deformee")]
        public double ZoomDeformee { get => zoomDeformee; 
            set => zoomDeformee = value; }
        [XmlElement(ElementName = "Diametre_chargement")]
        public double DiametreChargement { get => diametreChargement; 
            set => diametreChargement = value; }
        [XmlElement(ElementName = "Taille_chargement")]
        public double TailleChargement { get => tailleChargement;
            set => tailleChargement = value; }
        [XmlElement(ElementName = "Taille_blocage")]
        public double TailleBlocage { get => tailleBlocage; 
            set => tailleBlocage = value; }
        [XmlElement(ElementName = "Rayon_cheville")]
        public double RayonCheville { get => rayonCheville; 
            set => rayonCheville = value; }
        [XmlElement(ElementName = "Tuy_coordX1")]
        public double TuyCoordX1 { get => tuyCoordX1;
            set => tuyCoordX1 = value; }
        [XmlElement(ElementName = "Tuy_coordY1")]
        public double TuyCoordY1 { get => tuyCoordY1; 
            set => tuyCoordY1 = value; }
        [XmlElement(ElementName = "Tuy_coordZ1")]
        public double TuyCoordZ1 { get => tuyCoordZ1;
            set => tuyCoordZ1 = value; }
        [XmlElement(ElementName = "Tuy_diametre1")]
        public double TuyDiametre1 { get => tuyDiametre1; 
            set => tuyDiametre1 = value; }
        /// <summary>
        /// Unlike the double coordinates next to it, the direction is typed as object, so no
        /// numeric parse is done. What the property holds after loading depends on how the
        /// serializer reads untyped element content, and on saving, the value must be of a type the
        /// serializer can write.
        /// </summary>
        [XmlElement(ElementName = "Tuy_direction1")]
        public object TuyDirection1 { get => tuyDirection1; 
            set => tuyDirection1 = value; }
        [XmlElement(ElementName = "Tuy_coordX2")]
        public double TuyCoordX2 { get => tuyCoordX2; 
            set => tuyCoordX2 = value; }
        [XmlElement(ElementName = "Tuy_coordY2")]
        public double TuyCoordY2 { get => tuyCoordY2; 
            set => tuyCoordY2 = value; }
        [XmlElement(ElementName = "Tuy_coordZ2")]
        public double TuyCoordZ2 { get => tuyCoordZ2; 
            set => tuyCoordZ2 = value; }
        [XmlElement(ElementName = "Tuy_diametre2")]
        public double TuyDiametre2 { get => tuyDiametre2;
            set => tuyDiametre2 = value; }
        [XmlElement(ElementName = "Tuy_direction2")]
        public object TuyDirection2 { get => tuyDirection2;
            set => tuyDirection2 = value; }
        [XmlElement(ElementName = "Tuy_coordX3")]
        public double TuyCoordX3 { get => tuyCoordX3;
            set => tuyCoordX3 = value; }
        [XmlElement(ElementName = "Tuy_coordY3")]        
        public double TuyCoordY3 { get => tuyCoordY3; 
            set => tuyCoordY3 = value; }
        [XmlElement(ElementName = "Tuy_coordZ3")]
        public double TuyCoordZ3 { get => tuyCoordZ3;
            set => tuyCoordZ3 = value; }
        [XmlElement(ElementName = "Tuy_diametre3")]
        public double TuyDiametre3 { get => tuyDiametre3;
            set => tuyDiametre3 = value; }
        [XmlElement(ElementName = "Tuy_direction3")]
        public object TuyDirection3 { get => tuyDirection3; 
            set => tuyDirection3 = value; }
        /// <summary>
        /// Raw text source for the DessinTuyauterie flag; like _LOF it stays public and settable so
        /// that XmlSerializer round-trips the original string unchanged.
        /// </summary>
        [XmlElement(ElementName = "Dessin_tuyauterie")]
        public string _DessinTuyauterie { get => dessinTuyauterie; 
            set => dessinTuyauterie = value; }
        /// <summary>
        /// Same rule as Spectres.LOF: true only on an exact, case-sensitive match with
        /// HiddenString(220), false for any other text or a missing element. Having no setter
        /// keeps it out of the XML.
        /// </summary>
        public bool DessinTuyauterie { get => _DessinTuyauterie == States.IdentifierValueState.HiddenString(220); }
    }

    /// <summary>
    /// One material record with a name plus six doubles. Inside CaracteristiquesMateriaux it
    /// appears as a repeated element, and any numeric field that is missing from a record reads as
    /// 0.
    /// </summary>
    [XmlRoot(ElementName = "Liste_Materiau")]
    public class ListeMateriau
    {
        string nomMateriau;
        double moduleYoungMateriau;
        double masseVolumique;
        double coefficientPoisson;
        double limiteElastique;
        double limiteRupture;
        double contrainteAdmissibleS;
        [XmlElement(ElementName = "Nom_materiau")]
        public string NomMateriau { get => nomMateriau; 
            set => nomMateriau = value; }
        [XmlElement(ElementName = "Module_Young_materiau")]
        public double ModuleYoungMateriau { get => moduleYoungMateriau;
            set => moduleYoungMateriau = value; }
        [XmlElement(ElementName = "Masse_volumique")]
        public double MasseVolumique { get => masseVolumique;
            set => masseVolumique = value; }
        [XmlElement(ElementName = "Coefficient_Poisson")]
        public double CoefficientPoisson { get => coefficientPoisson;
            set => coefficientPoisson = value; }
        [XmlElement(ElementName = "Limite_elastique")]
        public double LimiteElastique { get => limiteElastique; 
            set => limiteElastique = value; }
        [XmlElement(ElementName = "Limite_rupture")]
        public double LimiteRupture { get => limiteRupture; 
            set => limiteRupture = value; }
        [XmlElement(ElementName = "Contrainte_admissible_S")]
        public double ContrainteAdmissibleS { get => contrainteAdmissibleS;
            set => contrainteAdmissibleS = value; }
    }

    /// <summary>
    /// Material table made of a declared count and a list of records. The two are set separately
    /// from the XML, so NombreMateriaux may not equal the number of entries in ListeMateriau; code
    /// that uses the table should decide which of them to trust.
    /// </summary>
    [XmlRoot(ElementName = "Caracteristiques_materiaux")]
    public class CaracteristiquesMateriaux
    {
        int nombreMateriaux;
        List<ListeMateriau> listeMateriau;
        /// <summary>
        /// Taken from the XML as written; it is never recomputed from the list, so changing
        /// ListeMateriau in code leaves this count out of date until it is set by hand.
        /// </summary>
        [XmlElement(ElementName = "Nombre_materiaux")]
        public int NombreMateriaux { get => nombreMateriaux;
            set => nombreMateriaux = value; }
        /// <summary>
        /// Because XmlElement is placed on a List property, the records are written and read as
        /// sibling Liste_Materiau elements directly under the parent, with no wrapping element. For
        /// example, three materials appear as three consecutive Liste_Materiau blocks after
        /// Nombre_materiaux.
        /// </summary>
        [XmlElement(ElementName = "Liste_Materiau")]
        public List<ListeMateriau> ListeMateriau { get => listeMateriau;
            set => listeMateriau = value; }
    }

}
