/*
 * Binds one Link XML element to a plain object for XmlSerializer, with each public property mapped
 * by XmlElement to the child element of the same name and backed by a private field. The values
 * pass through unchanged: SystemCoordinates is kept as free text such as Cartesian, and K1 to K6
 * as six independent doubles.
 */
using System.Xml;

using System.Xml.Serialization;
using System.Xml.XPath;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    //< Link >
    //< Name > Beam_to_Beam_contact </ Name >

    //< SystemCoordinates > Cartesian </ SystemCoordinates >
    //< K1 > 10000.0 </ K1 >
    //< K2 > 0.0 </ K2 >
    //< K3 > 0.0 </ K3 >
    //< K4 > 0.0 </ K4 >
    //< K5 > 0.0 </ K5 >
    //< K6 > 0.0 </ K6 >
    //</ Link >

    [XmlRoot(ElementName = "Link")]
    public class Link
    {
        private string _name;
        private string _systemCoordinates;
        /// <summary>
        /// In the sample only K1 is non-zero (10000.0). An absent K element reads back as 0.0, the
        /// same as an explicit 0.0.
        /// </summary>
        private double _k1;
        private double _k2;
        private double _k3;
        private double _k4;
        private double _k5;
        private double _k6;

        [XmlElement(ElementName = "Name")]
        public string Name { get => _name; set => _name = value; }
        [XmlElement(ElementName = "SystemCoordinates")]
        public string SystemCoordinates { get => _systemCoordinates; set => _systemCoordinates = value; }
        [XmlElement(ElementName = "K1")]
        public double K1 { get => _k1; set => _k1 = value; }
        [XmlElement(ElementName = "K2")]
        public double K2 { get => _k2; set => _k2 = value; }
        [XmlElement(ElementName = "K3")]
        public double K3 { get => _k3; set => _k3 = value; }
        [XmlElement(ElementName = "K4")]
        public double K4 { get => _k4; set => _k4 = value; }
        [XmlElement(ElementName = "K5")]
        public double K5 { get => _k5; set => _k5 = value; }
        [XmlElement(ElementName = "K6")]
        public double K6 { get => _k6; set => _k6 = value; }

        /// <summary>
        /// XmlSerializer needs this constructor to build the object before filling it.
        /// </summary>
        public Link()
        {

        }

        internal static bool PushProcess()
        {
            return true;
        }

        internal static bool FindProcess()
        {
            return false;
        }
    }
}
