/*
 * Extends Subloads with a list of integer beam entries and three doubles, GX, GY and GZ, all read
 * and written by XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// XmlType sets the type name. XmlSerializer writes this name as the xsi:type value when the
    /// object appears where a Subloads is declared.
    /// </summary>
    [XmlType(TypeName = "LoadAcceleration")]
    public class LoadAcceleration : Subloads
    {
        private List<int> _loadedBeams;
        [XmlArray("LoadedBeams")]
        public List<int> LoadedBeams { get => _loadedBeams; set => _loadedBeams = value; }

        private double _gx;
        [XmlElement(ElementName = "GX")]
        public double GX { get => _gx; set => _gx = value; }

        private double _gy;
        [XmlElement(ElementName = "GY")]
        public double GY { get => _gy; set => _gy = value; }

        private double _gz;
        [XmlElement(ElementName = "GZ")]
        public double GZ { get => _gz; set => _gz = value; }
    }
}
