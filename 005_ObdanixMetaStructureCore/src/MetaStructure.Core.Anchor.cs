/*
 * Holds one anchor's parameter set as plain properties that XmlSerializer reads from and writes to
 * an Anchor element. Each property passes straight through to its own backing field and maps to a
 * child element whose name is fixed by its attribute. Values move only through the serializer or
 * direct property access, and no member checks or derives a value. Most members are doubles; two
 * are lists of doubles written as wrapped arrays, and three are strings. The two internal static
 * methods return constants and touch no instance state.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// The root name applies only when an Anchor is the top-level object being serialized. When it
    /// is nested as a property of another class, that property's own element name is used instead.
    /// </summary>
    [XmlRoot(ElementName = "Anchor")]
    public class Anchor
    {
        /// <summary>
        /// Every backing field keeps its default until a setter or the deserializer assigns it: 0.0
        /// for doubles, null for the strings and lists. A value of 0.0 after reading therefore
        /// cannot tell an absent element apart from one written as 0.
        /// </summary>
        private string m_Type;
        private double m_D;
        private double m_Dnom;
        private double m_Hef;
        private double m_Fuk;
        private double m_Fyk;
        private double m_GammaInst;
        private double m_GammaMsNNor;
        private double m_GammaMsVNor;
        private double m_GammaMsNAcc;
        private double m_GammaMsVAcc;
        private double m_GammaMcNor;
        private double m_GammaMspNor;
        private double m_GammaMpNor;
        private double m_GammaMcAcc;
        private double m_GammaMspAcc;
        private double m_GammaMpAcc;
        private double m_HminCr;
        private double m_HminUcr;
        private double m_SminCr1;
        private double m_CminCr1;
        private double m_SminCr2;
        private double m_CminCr2;
        private double m_SminUcr1;
        private double m_CminUcr1;
        private double m_SminUcr2;
        private double m_CminUcr2;
        private double m_NRks;
        private double m_KCrN;
        private double m_KUcrN;
        private double m_CcrN;
        private double m_NRkpCr20;
        private double m_NRkpUcr20;
        private double m_Ah;
        private double m_Psisus0;
        private double m_TauRkCr20;
        private double m_TauRkUcr20;
        /// <summary>
        /// Both list fields start as null. Nothing here creates a list, so callers must handle null
        /// if the XML did not contain the matching array element.
        /// </summary>
        private List<double> m_PsicCr;
        private List<double> m_PsicUcr;
        private double m_Ccrsp;
        private double m_H1;
        private double m_Ccrsp1;
        private double m_H2;
        private double m_Ccrsp2;
        private double m_NRksp0;
        private double m_K7;
        private double m_VRks0;
        private double m_MRks0;
        private double m_K8;
        private double m_Lf;
        private double m_Alphagap;
        private double m_NRkseq;
        private double m_NRkpeq;
        private double m_TauRkeq;
        private double m_VRks0eq;
        private double m_K15;
        private double m_DeltaN8cr;
        private double m_DeltaN8ucr;
        private double m_DeltaV8cr;
        private double m_DeltaV8ucr;
        private double m_DeltaN0cr;
        private double m_DeltaN0ucr;
        private double m_DeltaV0cr;
        private double m_DeltaV0ucr;
        private double m_DeltaNeq;
        private double m_DeltaVeq;
        private string m_Name;
        private string m_Reference;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// deserializing. Removing it or adding required parameters stops deserialization.
        /// </summary>
        public Anchor()
        {
        }

        /// <summary>
        /// A null string is left out when writing, so a round trip of an unset Type keeps it null.
        /// An empty element reads back as an empty string, not null.
        /// </summary>
        [XmlElement(ElementName = "type")]
        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Doubles are always written, even when zero, because a value type has no null state here.
        /// They are read with XmlConvert, so an empty or non-numeric element such as &lt;d/&gt;
        /// makes Deserialize throw InvalidOperationException.
        /// </summary>
        [XmlElement(ElementName = "d")]
        public double D
        {
            get { return m_D; }
            set { m_D = value; }
        }

        [XmlElement(ElementName = "dnom")]
        public double Dnom
        {
            get { return m_Dnom; }
            set { m_Dnom = value; }
        }

        [XmlElement(ElementName = "hef")]
        public double Hef
        {
            get { return m_Hef; }
            set { m_Hef = value; }
        }

        /// <summary>
        /// The XML name comes from ElementName, not from the property name. Renaming this lowercase
        /// property to match the others would leave the XML unchanged but break any code that
        /// refers to fuk by name.
        /// </summary>
        [XmlElement(ElementName = "fuk")]
        public double fuk
        {
            get { return m_Fuk; }
            set { m_Fuk = value; }
        }

        [XmlElement(ElementName = "fyk")]
        public double fyk
        {
            get { return m_Fyk; }
            set { m_Fyk = value; }
        }

        /// <summary>
        /// Element matching is case-sensitive. Here the XML uses gammaInst while the property is
        /// GammaInst, and an element spelled differently in the file would be skipped as unknown,
        /// leaving the value at 0.
        /// </summary>
        [XmlElement(ElementName = "gammaInst")]
        public double GammaInst
        {
            get { return m_GammaInst; }
            set { m_GammaInst = value; }
        }

        /// <summary>
        /// The underscore-separated element names map to property names without underscores only
        /// through these attributes. For example, gammaMsN_nor binds to GammaMsNNor, so editing the
        /// string changes which XML element fills the property.
        /// </summary>
        [XmlElement(ElementName = "gammaMsN_nor")]
        public double GammaMsNNor
        {
            get { return m_GammaMsNNor; }
            set { m_GammaMsNNor = value; }
        }

        [XmlElement(ElementName = "gammaMsV_nor")]
        public double GammaMsVNor
        {
            get { return m_GammaMsVNor; }
            set { m_GammaMsVNor = value; }
        }

        [XmlElement(ElementName = "gammaMsN_acc")]
        public double GammaMsNAcc
        {
            get { return m_GammaMsNAcc; }
            set { m_GammaMsNAcc = value; }
        }

        [XmlElement(ElementName = "gammaMsV_acc")]
        public double GammaMsVAcc
        {
            get { return m_GammaMsVAcc; }
            set { m_GammaMsVAcc = value; }
        }

        [XmlElement(ElementName = "gammaMc_nor")]
        public double GammaMcNor
        {
            get { return m_GammaMcNor; }
            set { m_GammaMcNor = value; }
        }

        [XmlElement(ElementName = "gammaMsp_nor")]
        public double GammaMspNor
        {
            get { return m_GammaMspNor; }
            set { m_GammaMspNor = value; }
        }

        [XmlElement(ElementName = "gammaMp_nor")]
        public double GammaMpNor
        {
            get { return m_GammaMpNor; }
            set { m_GammaMpNor = value; }
        }

        [XmlElement(ElementName = "gammaMc_acc")]
        public double GammaMcAcc
        {
            get { return m_GammaMcAcc; }
            set { m_GammaMcAcc = value; }
        }

        [XmlElement(ElementName = "gammaMsp_acc")]
        public double GammaMspAcc
        {
            get { return m_GammaMspAcc; }
            set { m_GammaMspAcc = value; }
        }

        [XmlElement(ElementName = "gammaMp_acc")]
        public double GammaMpAcc
        {
            get { return m_GammaMpAcc; }
            set { m_GammaMpAcc = value; }
        }

        /// <summary>
        /// Nothing links the paired Cr/Ucr values below, such as HminCr and HminUcr. Each is read
        /// and written on its own, and no ordering between them is checked.
        /// </summary>
        [XmlElement(ElementName = "hminCr")]
        public double HminCr
        {
            get { return m_HminCr; }
            set { m_HminCr = value; }
        }

        [XmlElement(ElementName = "hminUcr")]
        public double HminUcr
        {
            get { return m_HminUcr; }
            set { m_HminUcr = value; }
        }

        /// <summary>
        /// The numbered pairs SminCr1/CminCr1 and SminCr2/CminCr2, and the Ucr pairs after them,
        /// are separate elements. Supplying only one member of a pair leaves the other at 0.
        /// </summary>
        [XmlElement(ElementName = "sminCr1")]
        public double SminCr1
        {
            get { return m_SminCr1; }
            set { m_SminCr1 = value; }
        }

        [XmlElement(ElementName = "cminCr1")]
        public double CminCr1
        {
            get { return m_CminCr1; }
            set { m_CminCr1 = value; }
        }

        [XmlElement(ElementName = "sminCr2")]
        public double SminCr2
        {
            get { return m_SminCr2; }
            set { m_SminCr2 = value; }
        }

        [XmlElement(ElementName = "cminCr2")]
        public double CminCr2
        {
            get { return m_CminCr2; }
            set { m_CminCr2 = value; }
        }

        [XmlElement(ElementName = "sminUcr1")]
        public double SminUcr1
        {
            get { return m_SminUcr1; }
            set { m_SminUcr1 = value; }
        }

        [XmlElement(ElementName = "cminUcr1")]
        public double CminUcr1
        {
            get { return m_CminUcr1; }
            set { m_CminUcr1 = value; }
        }

        [XmlElement(ElementName = "sminUcr2")]
        public double SminUcr2
        {
            get { return m_SminUcr2; }
            set { m_SminUcr2 = value; }
        }

        [XmlElement(ElementName = "cminUcr2")]
        public double CminUcr2
        {
            get { return m_CminUcr2; }
            set { m_CminUcr2 = value; }
        }

        /// <summary>
        /// The element name starts with an uppercase N, unlike most neighbouring names, so an
        /// element written as nrks would not bind to this property.
        /// </summary>
        [XmlElement(ElementName = "NRks")]
        public double NRks
        {
            get { return m_NRks; }
            set { m_NRks = value; }
        }

        [XmlElement(ElementName = "kCrN")]
        public double KCrN
        {
            get { return m_KCrN; }
            set { m_KCrN = value; }
        }

        [XmlElement(ElementName = "kUcrN")]
        public double KUcrN
        {
            get { return m_KUcrN; }
            set { m_KUcrN = value; }
        }

        [XmlElement(ElementName = "ccrN")]
        public double CcrN
        {
            get { return m_CcrN; }
            set { m_CcrN = value; }
        }

        /// <summary>
        /// The _20 suffix appears only in the element name, as in NRkpCr_20 versus NRkpCr20. The
        /// same pattern holds for NRkpUcr_20 and the tauRk elements.
        /// </summary>
        [XmlElement(ElementName = "NRkpCr_20")]
        public double NRkpCr20
        {
            get { return m_NRkpCr20; }
            set { m_NRkpCr20 = value; }
        }

        [XmlElement(ElementName = "NRkpUcr_20")]
        public double NRkpUcr20
        {
            get { return m_NRkpUcr20; }
            set { m_NRkpUcr20 = value; }
        }

        [XmlElement(ElementName = "Ah")]
        public double Ah
        {
            get { return m_Ah; }
            set { m_Ah = value; }
        }

        [XmlElement(ElementName = "psisus0")]
        public double Psisus0
        {
            get { return m_Psisus0; }
            set { m_Psisus0 = value; }
        }

        [XmlElement(ElementName = "tauRkCr_20")]
        public double TauRkCr20
        {
            get { return m_TauRkCr20; }
            set { m_TauRkCr20 = value; }
        }

        [XmlElement(ElementName = "tauRkUcr_20")]
        public double TauRkUcr20
        {
            get { return m_TauRkUcr20; }
            set { m_TauRkUcr20 = value; }
        }

        /// <summary>
        /// XmlArray writes a psicCr wrapper containing one child per item. For List&lt;double&gt;
        /// the serializer names each child double, e.g.
        /// &lt;psicCr&gt;&lt;double&gt;1.5&lt;/double&gt;&lt;/psicCr&gt;. A missing wrapper leaves
        /// the list null, while an empty wrapper gives an empty list.
        /// </summary>
        [XmlArray("psicCr")]
        public List<double> PsicCr
        {
            get { return m_PsicCr; }
            set { m_PsicCr = value; }
        }

        /// <summary>
        /// Handled the same way as PsicCr. No code ties the counts of the two lists together, so
        /// they may differ in length.
        /// </summary>
        [XmlArray("psicUcr")]
        public List<double> PsicUcr
        {
            get { return m_PsicUcr; }
            set { m_PsicUcr = value; }
        }

        /// <summary>
        /// Ccrsp, Ccrsp1 and Ccrsp2 sit beside H1 and H2 as separate values. No member computes one
        /// from another, so each must be present in the XML or it reads as 0.
        /// </summary>
        [XmlElement(ElementName = "ccrsp")]
        public double Ccrsp
        {
            get { return m_Ccrsp; }
            set { m_Ccrsp = value; }
        }

        [XmlElement(ElementName = "h1")]
        public double H1
        {
            get { return m_H1; }
            set { m_H1 = value; }
        }

        [XmlElement(ElementName = "ccrsp1")]
        public double Ccrsp1
        {
            get { return m_Ccrsp1; }
            set { m_Ccrsp1 = value; }
        }

        [XmlElement(ElementName = "h2")]
        public double H2
        {
            get { return m_H2; }
            set { m_H2 = value; }
        }

        [XmlElement(ElementName = "ccrsp2")]
        public double Ccrsp2
        {
            get { return m_Ccrsp2; }
            set { m_Ccrsp2 = value; }
        }

        /// <summary>
        /// The names ending in 0 here, and in VRks0 and MRks0 below, are plain element names. The
        /// trailing digit is only part of the name and is not interpreted by this class.
        /// </summary>
        [XmlElement(ElementName = "NRksp0")]
        public double NRksp0
        {
            get { return m_NRksp0; }
            set { m_NRksp0 = value; }
        }

        [XmlElement(ElementName = "k7")]
        public double K7
        {
            get { return m_K7; }
            set { m_K7 = value; }
        }

        [XmlElement(ElementName = "VRks0")]
        public double VRks0
        {
            get { return m_VRks0; }
            set { m_VRks0 = value; }
        }

        [XmlElement(ElementName = "MRks0")]
        public double MRks0
        {
            get { return m_MRks0; }
            set { m_MRks0 = value; }
        }

        [XmlElement(ElementName = "k8")]
        public double K8
        {
            get { return m_K8; }
            set { m_K8 = value; }
        }

        [XmlElement(ElementName = "lf")]
        public double Lf
        {
            get { return m_Lf; }
            set { m_Lf = value; }
        }

        [XmlElement(ElementName = "alphagap")]
        public double Alphagap
        {
            get { return m_Alphagap; }
            set { m_Alphagap = value; }
        }

        /// <summary>
        /// The eq-suffixed values (NRkseq, NRkpeq, TauRkeq, VRks0eq) are stored apart from their
        /// counterparts without the suffix, so setting one never updates the other.
        /// </summary>
        [XmlElement(ElementName = "NRkseq")]
        public double NRkseq
        {
            get { return m_NRkseq; }
            set { m_NRkseq = value; }
        }

        [XmlElement(ElementName = "NRkpeq")]
        public double NRkpeq
        {
            get { return m_NRkpeq; }
            set { m_NRkpeq = value; }
        }

        [XmlElement(ElementName = "tauRkeq")]
        public double TauRkeq
        {
            get { return m_TauRkeq; }
            set { m_TauRkeq = value; }
        }

        [XmlElement(ElementName = "VRks0eq")]
        public double VRks0eq
        {
            get { return m_VRks0eq; }
            set { m_VRks0eq = value; }
        }

        [XmlElement(ElementName = "k15")]
        public double K15
        {
            get { return m_K15; }
            set { m_K15 = value; }
        }

        /// <summary>
        /// The eight delta values below combine N or V, 8 or 0, and cr or ucr in their element
        /// names. Each binds only to its exact spelling.
        /// </summary>
        [XmlElement(ElementName = "deltaN8cr")]
        public double DeltaN8cr
        {
            get { return m_DeltaN8cr; }
            set { m_DeltaN8cr = value; }
        }

        [XmlElement(ElementName = "deltaN8ucr")]
        public double DeltaN8ucr
        {
            get { return m_DeltaN8ucr; }
            set { m_DeltaN8ucr = value; }
        }

        [XmlElement(ElementName = "deltaV8cr")]
        public double DeltaV8cr
        {
            get { return m_DeltaV8cr; }
            set { m_DeltaV8cr = value; }
        }

        [XmlElement(ElementName = "deltaV8ucr")]
        public double DeltaV8ucr
        {
            get { return m_DeltaV8ucr; }
            set { m_DeltaV8ucr = value; }
        }

        [XmlElement(ElementName = "deltaN0cr")]
        public double DeltaN0cr
        {
            get { return m_DeltaN0cr; }
            set { m_DeltaN0cr = value; }
        }

        [XmlElement(ElementName = "deltaN0ucr")]
        public double DeltaN0ucr
        {
            get { return m_DeltaN0ucr; }
            set { m_DeltaN0ucr = value; }
        }

        [XmlElement(ElementName = "deltaV0cr")]
        public double DeltaV0cr
        {
            get { return m_DeltaV0cr; }
            set { m_DeltaV0cr = value; }
        }

        [XmlElement(ElementName = "deltaV0ucr")]
        public double DeltaV0ucr
        {
            get { return m_DeltaV0ucr; }
            set { m_DeltaV0ucr = value; }
        }

        /// <summary>
        /// DeltaNeq and DeltaVeq finish the delta group with a single value each rather than a
        /// cr/ucr pair.
        /// </summary>
        [XmlElement(ElementName = "deltaNeq")]
        public double DeltaNeq
        {
            get { return m_DeltaNeq; }
            set { m_DeltaNeq = value; }
        }

        [XmlElement(ElementName = "deltaVeq")]
        public double DeltaVeq
        {
            get { return m_DeltaVeq; }
            set { m_DeltaVeq = value; }
        }

        /// <summary>
        /// Name and Reference use capitalised element names, unlike most elements in this class.
        /// XML that spells them name or reference would leave both null.
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Like the other strings, a null Reference is left out on writing and stays null after
        /// reading such XML.
        /// </summary>
        [XmlElement(ElementName = "Reference")]
        public string Reference
        {
            get { return m_Reference; }
            set { m_Reference = value; }
        }

        /// <summary>
        /// Static and internal, so XmlSerializer ignores it because it serializes only public
        /// instance members. It takes no input and always returns true.
        /// </summary>
        internal static bool DeleteProcess()
        {
            return true;
        }

        /// <summary>
        /// Also static and internal. It always returns false and reads or changes no field.
        /// </summary>
        internal static bool StartProcess()
        {
            return false;
        }
    }
}
