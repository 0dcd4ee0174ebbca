/*
 * Holds a name and six doubles, KX, KY, KZ, RX, RY and RZ, each mapped by XmlSerializer to an
 * element of the same name.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Restraint")]
    public class Restraint
    {
        /// <summary>
        /// A null Name is left out on write and stays null if its element is missing. The doubles
        /// fall back to 0 instead.
        /// </summary>
        private string _name;
        [XmlElement(ElementName = "Name")]
        public string Name { get => _name; set => _name = value; }

        private double _kx;
        [XmlElement(ElementName = "KX")]
        public double KX { get => _kx; set => _kx = value; }

        private double _ky;
        [XmlElement(ElementName = "KY")]
        public double KY { get => _ky; set => _ky = value; }

        private double _kz;
        [XmlElement(ElementName = "KZ")]
        public double KZ { get => _kz; set => _kz = value; }

        private double _rx;
        [XmlElement(ElementName = "RX")]
        public double RX { get => _rx; set => _rx = value; }

        private double _ry;
        [XmlElement(ElementName = "RY")]
        public double RY { get => _ry; set => _ry = value; }

        private double _rz;
        [XmlElement(ElementName = "RZ")]
        public double RZ { get => _rz; set => _rz = value; }
    }
}
