/*
 * Defines the object model that XmlSerializer maps to and from an XML parameters document.
 * Parameters is the outermost section: it holds scalar settings plus one nested object per
 * sub-section, and RSACalculations in turn holds three spectrum objects. Every getter and setter
 * only reads or writes a private backing field, so nothing here validates, defaults or converts a
 * value. On reading, the serializer creates each object through the implicit public parameterless
 * constructor and fills it through the setters; on writing, it reads the values back through the
 * getters.
 */
using System.Collections.Generic;
using Obdanix.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// The XmlRoot name only applies when a SpectrumZ is serialized on its own. When it is nested
    /// inside RSACalculations, the XmlElement attribute on that property decides the tag, which
    /// here is the same name.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "SpectrumZ")]
    public class SpectrumZ{
        /// <summary>
        /// Frequencies and accelerations are two independent lists, and nothing in this class
        /// requires them to have the same length. Code that pairs entries by index has to check the
        /// counts itself.
        /// </summary>
        private List<double> frequencies;
        private List<double> accelerations;
        private string interpolationDescription;
        /// <summary>
        /// XmlArray writes a wrapper element named Frequencies with one child element per value. No
        /// XmlArrayItem name is given, so each child uses the serializer's default element name for
        /// double. Values are written in the invariant XML number format, so the decimal separator
        /// does not depend on the machine's culture. If the wrapper is absent on read, the setter
        /// is never called and the list stays null.
        /// </summary>
        [System.Xml.Serialization.XmlArray(ElementName = "Frequencies")]
        public List<double> Frequencies
        {
            get
            {
                return this.frequencies;
            }
            set
            {
                this.frequencies = value;
            }
        }

        /// <summary>
        /// Serialized the same way as Frequencies. A missing wrapper element leaves this property
        /// null, so readers cannot assume a list is present.
        /// </summary>
        [System.Xml.Serialization.XmlArray(ElementName = "Accelerations")]
        public List<double> Accelerations
        {
            get
            {
                return this.accelerations;
            }
            set
            {
                this.accelerations = value;
            }
        }

        /// <summary>
        /// Stored as free text with no set of accepted values. A null value makes the serializer
        /// leave the element out when writing.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "InterpolationDescription")]
        public string InterpolationDescription
        {
            get
            {
                return this.interpolationDescription;
            }
            set
            {
                this.interpolationDescription = value;
            }
        }
    }

    /// <summary>
    /// Groups one RSACalculations section: a text choice for modal superposition, a flag, a damping
    /// value, and three separately held spectrum objects named X, Y and Z.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "RSACalculations")]
    public class RSACalculations{
        /// <summary>
        /// Held as a string, so any spelling is accepted on read. Turning it into a concrete choice
        /// is left to the code that consumes this object.
        /// </summary>
        private string modalSuperposition;
        /// <summary>
        /// This bool and the damping double are value types and cannot be null. If their elements
        /// are missing from the XML, they keep their defaults of false and 0.0, which cannot be
        /// told apart from an explicit false or 0 in the document.
        /// </summary>
        private bool lof;
        /// <summary>
        /// The setter does no check, so any double is accepted, including negative values and the
        /// XML forms INF and NaN.
        /// </summary>
        private double damping;
        private SpectrumX spectrumX;
        private SpectrumY spectrumY;
        private SpectrumZ spectrumZ;
        [System.Xml.Serialization.XmlElement(ElementName = "ModalSuperposition")]
        public string ModalSuperposition
        {
            get
            {
                return this.modalSuperposition;
            }
            set
            {
                this.modalSuperposition = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "LOF")]
        public bool LOF
        {
            get
            {
                return this.lof;
            }
            set
            {
                this.lof = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "Damping")]
        public double Damping
        {
            get
            {
                return this.damping;
            }
            set
            {
                this.damping = value;
            }
        }

        /// <summary>
        /// The three spectrum references are independent of each other. Any of them may be null
        /// after reading if its element is absent, and a null one is omitted on writing.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "SpectrumX")]
        public SpectrumX SpectrumX
        {
            get
            {
                return this.spectrumX;
            }
            set
            {
                this.spectrumX = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "SpectrumY")]
        public SpectrumY SpectrumY
        {
            get
            {
                return this.spectrumY;
            }
            set
            {
                this.spectrumY = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "SpectrumZ")]
        public SpectrumZ SpectrumZ
        {
            get
            {
                return this.spectrumZ;
            }
            set
            {
                this.spectrumZ = value;
            }
        }
    }

    /// <summary>
    /// Holds an integer count and a double distance. Neither is checked against zero or negative
    /// values, so code that uses them as divisors or loop bounds must guard against 0.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "Mesh")]
    public class Mesh{
        private int number;
        private double distance;
        [System.Xml.Serialization.XmlElement(ElementName = "Number")]
        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "Distance")]
        public double Distance
        {
            get
            {
                return this.distance;
            }
            set
            {
                this.distance = value;
            }
        }
    }

    /// <summary>
    /// Holds the code identifier as text, an integer edition, three flags and an integer
    /// EN13480Material value. Edition and EN13480Material are ints, so the XML must contain integer
    /// text. A value such as 2.5, or an empty element, makes deserialization throw rather than fall
    /// back to 0.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "CodeVerification")]
    public class CodeVerification{
        private string code;
        private int edition;
        private bool rccmx;
        private bool austenitic;
        private bool completeBending;
        private int en13480Material;
        [System.Xml.Serialization.XmlElement(ElementName = "Code")]
        public string Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "Edition")]
        public int Edition
        {
            get
            {
                return this.edition;
            }
            set
            {
                this.edition = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "RCCMX")]
        public bool RCCMX
        {
            get
            {
                return this.rccmx;
            }
            set
            {
                this.rccmx = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "Austenitic")]
        public bool Austenitic
        {
            get
            {
                return this.austenitic;
            }
            set
            {
                this.austenitic = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "CompleteBending")]
        public bool CompleteBending
        {
            get
            {
                return this.completeBending;
            }
            set
            {
                this.completeBending = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "EN13480Material")]
        public int EN13480Material
        {
            get
            {
                return this.en13480Material;
            }
            set
            {
                this.en13480Material = value;
            }
        }
    }

    /// <summary>
    /// Holds an anchor code string and two double coefficients, one for tension and one for shear.
    /// Neither coefficient has a lower bound.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "AnchorVerification")]
    public class AnchorVerification{
        private string anchorCode;
        private double securityCoefTension;
        private double securityCoefShear;
        [System.Xml.Serialization.XmlElement(ElementName = "AnchorCode")]
        public string AnchorCode
        {
            get
            {
                return this.anchorCode;
            }
            set
            {
                this.anchorCode = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "SecurityCoefTension")]
        public double SecurityCoefTension
        {
            get
            {
                return this.securityCoefTension;
            }
            set
            {
                this.securityCoefTension = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "SecurityCoefShear")]
        public double SecurityCoefShear
        {
            get
            {
                return this.securityCoefShear;
            }
            set
            {
                this.securityCoefShear = value;
            }
        }
    }

    /// <summary>
    /// Every header field is typed as object, so the serializer does not bind it to a fixed CLR
    /// type. An element read without a type annotation comes back as an XmlNode array rather than a
    /// string. A string value that is written out carries an xsi:type attribute. Callers should
    /// inspect the runtime type before casting.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "Information")]
    public class Information{
        private object project;
        private object pipingSystem;
        private object supportRef;
        private object classSupport;
        private object supportDrawingRef;
        private object designSpecRef;
        private object calculatorName;
        [System.Xml.Serialization.XmlElement(ElementName = "Project")]
        public object Project
        {
            get
            {
                return this.project;
            }
            set
            {
                this.project = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "PipingSystem")]
        public object PipingSystem
        {
            get
            {
                return this.pipingSystem;
            }
            set
            {
                this.pipingSystem = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "SupportRef")]
        public object SupportRef
        {
            get
            {
                return this.supportRef;
            }
            set
            {
                this.supportRef = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "ClassSupport")]
        public object ClassSupport
        {
            get
            {
                return this.classSupport;
            }
            set
            {
                this.classSupport = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "SupportDrawingRef")]
        public object SupportDrawingRef
        {
            get
            {
                return this.supportDrawingRef;
            }
            set
            {
                this.supportDrawingRef = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "DesignSpecRef")]
        public object DesignSpecRef
        {
            get
            {
                return this.designSpecRef;
            }
            set
            {
                this.designSpecRef = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "CalculatorName")]
        public object CalculatorName
        {
            get
            {
                return this.calculatorName;
            }
            set
            {
                this.calculatorName = value;
            }
        }
    }

    /// <summary>
    /// Each nested section property is a separate reference that may be null after reading if its
    /// element is missing. For example, reaching Parameters.RSACalculations.SpectrumZ.Frequencies
    /// safely needs a null check at RSACalculations, at SpectrumZ and at Frequencies.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "Parameters")]
    public class Parameters{
        private bool timoshenko;
        private bool lumpMassForStatic;
        /// <summary>
        /// An int with no range check. A missing element yields 0, the same value as an explicit 0
        /// in the document.
        /// </summary>
        private int numberPtsIntegration;
        private AnchorCalculation anchorCalculation;
        private ModalExtractionCalculation modalExtractionCalculation;
        private RSACalculations rsaCalculations;
        private Mesh mesh;
        private CodeVerification codeVerification;
        private AnchorVerification anchorVerification;
        private Information information;
        /// <summary>
        /// Timoshenko and LumpMassForStatic are plain flags that stay false when their elements are
        /// missing.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Timoshenko")]
        public bool Timoshenko
        {
            get
            {
                return this.timoshenko;
            }
            set
            {
                this.timoshenko = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "LumpMassForStatic")]
        public bool LumpMassForStatic
        {
            get
            {
                return this.lumpMassForStatic;
            }
            set
            {
                this.lumpMassForStatic = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "NumberPtsIntegration")]
        public int NumberPtsIntegration
        {
            get
            {
                return this.numberPtsIntegration;
            }
            set
            {
                this.numberPtsIntegration = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "AnchorCalculation")]
        public AnchorCalculation AnchorCalculation
        {
            get
            {
                return this.anchorCalculation;
            }
            set
            {
                this.anchorCalculation = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "ModalExtractionCalculation")]
        public ModalExtractionCalculation ModalExtractionCalculation
        {
            get
            {
                return this.modalExtractionCalculation;
            }
            set
            {
                this.modalExtractionCalculation = value;
            }
        }

        /// <summary>
        /// The property, its element and its type all share the name RSACalculations. When nested
        /// here, the XmlElement name, not the type's XmlRoot, governs the tag.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "RSACalculations")]
        public RSACalculations RSACalculations
        {
            get
            {
                return this.rsaCalculations;
            }
            set
            {
                this.rsaCalculations = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "Mesh")]
        public Mesh Mesh
        {
            get
            {
                return this.mesh;
            }
            set
            {
                this.mesh = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "CodeVerification")]
        public CodeVerification CodeVerification
        {
            get
            {
                return this.codeVerification;
            }
            set
            {
                this.codeVerification = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "AnchorVerification")]
        public AnchorVerification AnchorVerification
        {
            get
            {
                return this.anchorVerification;
            }
            set
            {
                this.anchorVerification = value;
            }
        }

        /// <summary>
        /// Setting this or any other nested section to null drops that whole sub-section from the
        /// written XML, because the serializer skips null reference members that are not marked
        /// nullable.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Information")]
        public Information Information
        {
            get
            {
                return this.information;
            }
            set
            {
                this.information = value;
            }
        }
    }
}
