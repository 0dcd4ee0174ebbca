/*
 * Holds fourteen doubles as a plain XmlSerializer model. Each private field backs a public
 * read/write property, and each property maps to a child element with the same name. Nothing here
 * computes, checks or links the values, so any consistency between them depends on the code that
 * fills the object.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// XmlRoot sets the element name only when Characteristics is the document root. When it is a
    /// member of another type, that member's own attribute decides the name.
    /// </summary>
    [XmlRoot(ElementName = "Characteristics")]
    public class Characteristics
    {
        private double _ax;
        /// <summary>
        /// A missing Ax element leaves the value at 0 after reading, so zero and absent cannot be
        /// told apart. This holds for every property here.
        /// </summary>
        [XmlElement(ElementName = "Ax")]
        public double Ax { get => _ax; set => _ax = value; }

        private double _ay;
        [XmlElement(ElementName = "Ay")]
        public double Ay { get => _ay; set => _ay = value; }

        private double _az;
        [XmlElement(ElementName = "Az")]
        public double Az { get => _az; set => _az = value; }

        private double _wx;
        [XmlElement(ElementName = "Wx")]
        public double Wx { get => _wx; set => _wx = value; }

        private double _wy;
        [XmlElement(ElementName = "Wy")]
        public double Wy { get => _wy; set => _wy = value; }

        private double _wz;
        [XmlElement(ElementName = "Wz")]
        public double Wz { get => _wz; set => _wz = value; }

        private double _ix;
        [XmlElement(ElementName = "Ix")]
        public double Ix { get => _ix; set => _ix = value; }

        private double _iy;
        [XmlElement(ElementName = "Iy")]
        public double Iy { get => _iy; set => _iy = value; }

        private double _iz;
        [XmlElement(ElementName = "Iz")]
        public double Iz { get => _iz; set => _iz = value; }

        private double _wely;
        [XmlElement(ElementName = "Wely")]
        public double Wely { get => _wely; set => _wely = value; }

        private double _welz;
        [XmlElement(ElementName = "Welz")]
        public double Welz { get => _welz; set => _welz = value; }

        private double _wply;
        [XmlElement(ElementName = "Wply")]
        public double Wply { get => _wply; set => _wply = value; }

        private double _wplz;
        [XmlElement(ElementName = "Wplz")]
        public double Wplz { get => _wplz; set => _wplz = value; }

        private double _iw;
        [XmlElement(ElementName = "Iw")]
        public double Iw { get => _iw; set => _iw = value; }
    }
}
