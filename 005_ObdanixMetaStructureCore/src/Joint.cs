/*
 * Binds one Joint XML element, as in the sample below, to a plain object through
 * System.Xml.Serialization. Each public property carries an XmlElement name equal to its own and
 * only reads or writes a private backing field, so the serializer fills and emits the element
 * through these accessors with no checks or conversion. Normal and Orientation stay as raw
 * comma-separated text, for example "0.0,0.0,1.0", and are not split into numbers here.
 */
using System.Xml;

using System.Xml.Serialization;
using System.Xml.XPath;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    //<Joint>
    //< BeamNumber > 12 </ BeamNumber >
    //< NodeNumber > 33 </ NodeNumber >
    //< TypeJoint > Tee </ TypeJoint >
    //< Number > 1 </ Number >
	//<Normal>0.0,0.0,1.0</Normal>
	//<Orientation>0.0,-1.0,0.0</Orientation>
    //< L > 200.0 </ L >
    //< H > 101.0 </ H >
    //< A > 0.0 </ A >
    //< B > 0.0 </ B >
    //< Apothem > 0.0 </ Apothem >
    //< AllowableStressWeld > 9000.0 </ AllowableStressWeld >
    //< Diameter > 16.0 </ Diameter >
    //< AllowableStressBoltTension > 9000.0 </ AllowableStressBoltTension >
    //< AllowableStressBoltShear > 6000.0 </ AllowableStressBoltShear >
    //< WeldInspection > 0.6 </ WeldInspection >
    //</ Joint >



    [XmlRoot(ElementName = "Joint")]
    public class Joint
    {
        /// <summary>
        /// These backing fields are not serialized themselves, because XmlSerializer only handles
        /// public members. An element missing on read leaves its field at the default: 0 for
        /// numbers and null for strings.
        /// </summary>
        private int _beamNumber;
        private int _nodeNumber;
        private string _typeJoint;
        private int _number;
        /// <summary>
        /// Vectors are held as text, so a component can only be used after the string is split on
        /// commas and parsed.
        /// </summary>
        private string _normal;
        private string _orientation;
        private double _l;
        private double _h;
        private double _a;
        private double _b;
        private double _apothem;
        private double _allowableStressWeld;
        private double _diameter;
        private double _allowableStressBoltTension;
        private double _allowableStressBoltShear;
        private double _weldInspection;

        [XmlElement(ElementName = "BeamNumber")]
        public int BeamNumber { get => _beamNumber; set => _beamNumber = value; }
        [XmlElement(ElementName = "NodeNumber")]
        public int NodeNumber { get => _nodeNumber; set => _nodeNumber = value; }
        [XmlElement(ElementName = "TypeJoint")]
        public string TypeJoint { get => _typeJoint; set => _typeJoint = value; }
        [XmlElement(ElementName = "Number")]
        public int Number { get => _number; set => _number = value; }
        [XmlElement(ElementName = "Normal")]
        public string Normal { get => _normal; set => _normal = value; }
        [XmlElement(ElementName = "Orientation")]
        public string Orientation { get => _orientation; set => _orientation = value; }
        /// <summary>
        /// Numeric elements go through the serializer's invariant-culture double parsing, so 200.0
        /// reads with a dot whatever the machine's locale. An empty element such as &lt;L/&gt;
        /// makes deserialization throw rather than yield 0.
        /// </summary>
        [XmlElement(ElementName = "L")]
        public double L { get => _l; set => _l = value; }
        [XmlElement(ElementName = "H")]
        public double H { get => _h; set => _h = value; }

        [XmlElement(ElementName = "A")]
        public double A { get => _a; set => _a = value; }
        [XmlElement(ElementName = "B")]
        public double B { get => _b; set => _b = value; }
        [XmlElement(ElementName = "Apothem")]
        public double Apothem { get => _apothem; set => _apothem = value; }
        [XmlElement(ElementName = "AllowableStressWeld")]
        public double AllowableStressWeld { get => _allowableStressWeld; set => _allowableStressWeld = value; }
        [XmlElement(ElementName = "Diameter")]
        public double Diameter { get => _diameter; set => _diameter = value; }
        [XmlElement(ElementName = "AllowableStressBoltTension")]
        public double AllowableStressBoltTension { get => _allowableStressBoltTension; set => _allowableStressBoltTension = value; }
        [XmlElement(ElementName = "AllowableStressBoltShear")]
        public double AllowableStressBoltShear { get => _allowableStressBoltShear; set => _allowableStressBoltShear = value; }
        [XmlElement(ElementName = "WeldInspection")]
        public double WeldInspection { get => _weldInspection; set => _weldInspection = value; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the instance before
        /// it sets properties from the child elements.
        /// </summary>
        public Joint()
        {

        }

        internal static bool ReadProcess()
        {
            return true;
        }

        internal static bool PublishProcess()
        {
            return false;
        }
    }
}
