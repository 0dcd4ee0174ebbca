/*
 * Stores a load's number, name, level, anchor level and a list of integer subload entries as
 * XmlSerializer elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Load")]
    public class Load
    {
        private int _number;
        [XmlElement(ElementName = "Number")]
        public int Number { get => _number; set => _number = value; }

        private string _name;
        [XmlElement(ElementName = "Name")]
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Each entry is written as an int child element inside a Subloads wrapper. An absent
        /// wrapper leaves the list null after reading.
        /// </summary>
        private List<int> _subloads;
        [XmlArray("Subloads")]
        public List<int> Subloads { get => _subloads; set => _subloads = value; }

        private int _level;
        [XmlElement(ElementName = "Level")]
        public int Level { get => _level; set => _level = value; }

        private int _anchorLevel;
        [XmlElement(ElementName = "AnchorLevel")]
        public int AnchorLevel { get => _anchorLevel; set => _anchorLevel = value; }
    }
   
}
