/*
 * Describes a cross-section read from a Section element: its name, a nested Characteristics
 * element, integer CodeImage and Class codes, dimension doubles and fabrication details. The root
 * name applies only when a Section is serialized on its own; nested inside another type, its
 * element name comes from that type's attributes.
 */
using System.Xml.Serialization;
using Obdanix.MetaStructure.Core.Dispatcher;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Section")]
    public class Section
    {
        /// <summary>
        /// XmlSerializer reads this as its own nested type; it stays null when the XML has no
        /// Characteristics element, since the constructor does not create one.
        /// </summary>
        [XmlElement(ElementName = "Characteristics")]
        public Characteristics Characteristics { get; set; }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "CodeImage")]
        public int CodeImage { get; set; }

        [XmlElement(ElementName = "H")]
        public double H { get; set; }

        [XmlElement(ElementName = "H2")]
        public double H2 { get; set; }

        [XmlElement(ElementName = "B")]
        public double B { get; set; }

        [XmlElement(ElementName = "B2")]
        public double B2 { get; set; }

        [XmlElement(ElementName = "Tw")]
        public double Tw { get; set; }

        [XmlElement(ElementName = "Tf")]
        public double Tf { get; set; }

        [XmlElement(ElementName = "D")]
        public double D { get; set; }

        [XmlElement(ElementName = "Class")]
        public int Class { get; set; }

        [XmlElement(ElementName = "Y0")]
        public double Y0 { get; set; }

        [XmlElement(ElementName = "Z0")]
        public double Z0 { get; set; }

        [XmlElement(ElementName = "Fabrication")]
        public string Fabrication { get; set; }

        [XmlElement(ElementName = "HotFinished")]
        public bool HotFinished { get; set; }

        public Section() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }

        internal static bool AddProcess() { return true; }

        internal static bool FlushProcess() { return false; }
    }
}
