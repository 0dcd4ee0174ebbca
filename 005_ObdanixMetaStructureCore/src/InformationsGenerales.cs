/*
 * Maps the "Informations_generales" XML element to an object through XmlSerializer, one property
 * per child element. Numeric elements are read straight into int or double properties. Yes/no
 * elements are stored as raw text in underscore-prefixed properties, which the serializer reads
 * and writes. Matching bool properties with no setter derive a flag from that text each time they
 * are read. Every construction, including the one the serializer performs while reading, first
 * calls a static event handler.
 */
using System;
using System.Xml.Serialization;
using Obdanix.MetaStructure.Core.Events;
using Obdanix.MetaStructure.Core.States;
using System.Runtime.CompilerServices;


namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// XmlSerializer needs the public parameterless constructor further down to create instances
    /// while deserializing.
    /// </summary>
    [XmlRoot(ElementName = "Informations_generales")]
    public class InformationsGenerales
    {
        /// <summary>
        /// Backing fields keep their defaults (null for strings, zero for numbers) when the
        /// matching element is absent from the XML.
        /// </summary>
        private string typeVerifChevillesELS;
        private int nombreModes;
        private int algoExtractionModale;
        private string inertieRotationnelle;
        private string prescriptionsParticulieres;
        private string deformationEffortsTranchants;
        private string critereAlgo3;
        private string baseProfile;
        private double precisionLescouarch;
        private string cisma;
        private string automaticMass;
        private string compressionSurBeton;
        private string analyseModale;
        private string version;
        private string contrainteFCODETI;
        private int typeMateriauEN13480;
        private double frequenceAMP;
        private double coefEquivalence;
        private string typeVerifBoulons;
        private string code;

        /// <summary>
        /// Version is kept as unparsed text, so any string round-trips unchanged.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public string Version { [MethodImpl(MethodImplOptions.NoInlining)] get => version; [MethodImpl(MethodImplOptions.NoInlining)] set => version = value; }

        [XmlElement(ElementName = "Code")]
        public string Code { [MethodImpl(MethodImplOptions.NoInlining)] get => code; [MethodImpl(MethodImplOptions.NoInlining)] set => code = value; }

        [XmlElement(ElementName = "Contrainte_f_CODETI")]
        public string ContrainteFCODETI { [MethodImpl(MethodImplOptions.NoInlining)] get => contrainteFCODETI; [MethodImpl(MethodImplOptions.NoInlining)] set => contrainteFCODETI = value; }

        /// <summary>
        /// The element text must be a valid XML integer, otherwise deserialization of the whole
        /// document fails.
        /// </summary>
        [XmlElement(ElementName = "Type_materiau_EN13480")]
        public int TypeMateriauEN13480 { [MethodImpl(MethodImplOptions.NoInlining)] get => typeMateriauEN13480; [MethodImpl(MethodImplOptions.NoInlining)] set => typeMateriauEN13480 = value; }

        [XmlElement(ElementName = "Type_verif_chevilles_ELS")]
        public string TypeVerifChevillesELS { [MethodImpl(MethodImplOptions.NoInlining)] get => typeVerifChevillesELS; [MethodImpl(MethodImplOptions.NoInlining)] set => typeVerifChevillesELS = value; }


        /// <summary>
        /// The serializer uses this public read/write string property; making it read-only would
        /// stop the element from being read or written.
        /// </summary>
        [XmlElement(ElementName = "Prescriptions_particulieres")]
        public string _PrescriptionsParticulieres { [MethodImpl(MethodImplOptions.NoInlining)] get => prescriptionsParticulieres; [MethodImpl(MethodImplOptions.NoInlining)] set => prescriptionsParticulieres = value; }

        /// <summary>
        /// Each flag is true only when the stored text equals the value from
        /// IdentifierValueState.HiddenString(220), compared ordinally and case-sensitively. Any
        /// other text, including a different casing, reads as false.
        /// </summary>
        public bool PrescriptionsParticulieres { [MethodImpl(MethodImplOptions.NoInlining)] get => _PrescriptionsParticulieres == IdentifierValueState.HiddenString(220); }


        /// <summary>
        /// Same pairing as above: the text lives here and the bool below is computed from it.
        /// </summary>
        [XmlElement(ElementName = "CISMA")]
        public string _CISMA { [MethodImpl(MethodImplOptions.NoInlining)] get => cisma; [MethodImpl(MethodImplOptions.NoInlining)] set => cisma = value; }

        /// <summary>
        /// With only a getter, XmlSerializer skips this property, so the flag is never written to
        /// XML and only the string above persists.
        /// </summary>
        public bool CISMA { [MethodImpl(MethodImplOptions.NoInlining)] get => _CISMA == IdentifierValueState.HiddenString(220); }


        [XmlElement(ElementName = "Compression_sur_beton")]
        public string _CompressionSurBeton { [MethodImpl(MethodImplOptions.NoInlining)] get => compressionSurBeton; [MethodImpl(MethodImplOptions.NoInlining)] set => compressionSurBeton = value; }

        /// <summary>
        /// Nothing is cached, so changing _CompressionSurBeton changes this value on the very next
        /// read.
        /// </summary>
        public bool CompressionSurBeton { [MethodImpl(MethodImplOptions.NoInlining)] get => _CompressionSurBeton == IdentifierValueState.HiddenString(220); }

        /// <summary>
        /// XmlSerializer parses doubles with XML rules, using a period as the decimal separator
        /// whatever the current culture.
        /// </summary>
        [XmlElement(ElementName = "Coef_equivalence")]
        public double CoefEquivalence { [MethodImpl(MethodImplOptions.NoInlining)] get => coefEquivalence; [MethodImpl(MethodImplOptions.NoInlining)] set => coefEquivalence = value; }

        [XmlElement(ElementName = "Precision_lescouarch")]
        public double PrecisionLescouarch { [MethodImpl(MethodImplOptions.NoInlining)] get => precisionLescouarch; [MethodImpl(MethodImplOptions.NoInlining)] set => precisionLescouarch = value; }

        /// <summary>
        /// An integer code held as-is; no range check is made here.
        /// </summary>
        [XmlElement(ElementName = "Algo_extraction_modale")]
        public int AlgoExtractionModale { [MethodImpl(MethodImplOptions.NoInlining)] get => algoExtractionModale; [MethodImpl(MethodImplOptions.NoInlining)] set => algoExtractionModale = value; }

        [XmlElement(ElementName = "Deformation_efforts_tranchants")]
        public string _DeformationEffortsTranchants { [MethodImpl(MethodImplOptions.NoInlining)] get => deformationEffortsTranchants; [MethodImpl(MethodImplOptions.NoInlining)] set => deformationEffortsTranchants = value; }

        /// <summary>
        /// Derived from _DeformationEffortsTranchants by the same comparison; it cannot be set
        /// directly.
        /// </summary>
        public bool DeformationEffortsTranchants { [MethodImpl(MethodImplOptions.NoInlining)] get => _DeformationEffortsTranchants == IdentifierValueState.HiddenString(220); }


        [XmlElement(ElementName = "Analyse_modale")]
        public string _AnalyseModale { [MethodImpl(MethodImplOptions.NoInlining)] get => analyseModale; [MethodImpl(MethodImplOptions.NoInlining)] set => analyseModale = value; }

        public bool AnalyseModale { [MethodImpl(MethodImplOptions.NoInlining)] get => _AnalyseModale == IdentifierValueState.HiddenString(220); }

        /// <summary>
        /// Reads as zero when the element is missing, because nothing assigns a default.
        /// </summary>
        [XmlElement(ElementName = "Nombre_modes")]
        public int NombreModes { [MethodImpl(MethodImplOptions.NoInlining)] get => nombreModes; [MethodImpl(MethodImplOptions.NoInlining)] set => nombreModes = value; }


        [XmlElement(ElementName = "Type_verif_boulons")]
        public string TypeVerifBoulons { [MethodImpl(MethodImplOptions.NoInlining)] get => typeVerifBoulons; [MethodImpl(MethodImplOptions.NoInlining)] set => typeVerifBoulons = value; }


        /// <summary>
        /// The raw text for the flag below; an empty element gives an empty string, not null.
        /// </summary>
        [XmlElement(ElementName = "Automatic_mass")]
        public string _AutomaticMass { [MethodImpl(MethodImplOptions.NoInlining)] get => automaticMass; [MethodImpl(MethodImplOptions.NoInlining)] set => automaticMass = value; }

        /// <summary>
        /// Recomputed on each access from _AutomaticMass.
        /// </summary>
        public bool AutomaticMass { [MethodImpl(MethodImplOptions.NoInlining)] get => _AutomaticMass == IdentifierValueState.HiddenString(220); }


        /// <summary>
        /// Stored as a double; no unit conversion or validation happens here.
        /// </summary>
        [XmlElement(ElementName = "Frequence_AMP")]
        public double FrequenceAMP { [MethodImpl(MethodImplOptions.NoInlining)] get => frequenceAMP; [MethodImpl(MethodImplOptions.NoInlining)] set => frequenceAMP = value; }


        /// <summary>
        /// Text is stored verbatim, with no lookup or check.
        /// </summary>
        [XmlElement(ElementName = "Base_profile")]
        public string BaseProfile { [MethodImpl(MethodImplOptions.NoInlining)] get => baseProfile; [MethodImpl(MethodImplOptions.NoInlining)] set => baseProfile = value; }


        [XmlElement(ElementName = "Inertie_rotationnelle")]
        public string _InertieRotationnelle { [MethodImpl(MethodImplOptions.NoInlining)] get => inertieRotationnelle; [MethodImpl(MethodImplOptions.NoInlining)] set => inertieRotationnelle = value; }

        /// <summary>
        /// Derived from _InertieRotationnelle; to change it, assign the string property.
        /// </summary>
        public bool InertieRotationnelle { [MethodImpl(MethodImplOptions.NoInlining)] get => _InertieRotationnelle == IdentifierValueState.HiddenString(220); }


        /// <summary>
        /// CritereAlgo3 is kept as text, not converted to a flag or a number.
        /// </summary>
        [XmlElement(ElementName = "Critere_algo3")]
        public string CritereAlgo3 { [MethodImpl(MethodImplOptions.NoInlining)] get => critereAlgo3; [MethodImpl(MethodImplOptions.NoInlining)] set => critereAlgo3 = value; }

        /// <summary>
        /// The deserializer calls this constructor once per "Informations_generales" element it
        /// reads, before any property is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InformationsGenerales()
        {
            // Runs on every instantiation, so any side effect of this handler repeats for each
            // object created, whether by code or by deserialization.
            MetaStructureInterpreterEvent.MetaStructureEngineCopyEventHandler();


        }

        /// <summary>
        /// Takes no input and reads no state; it returns the constant true.
        /// </summary>
        internal static bool InterruptCandidate()
        {
            return true;
        }

        /// <summary>
        /// Takes no input and reads no state; it returns the constant false.
        /// </summary>
        internal static bool InvokeCandidate()
        {
            return false;
        }
    }
}
