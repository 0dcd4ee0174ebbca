/*
 * Models one combination for XmlSerializer: a number, a name, method text and two level integers.
 * It also holds two pairs of lists: called Load objects with load factors, and called combination
 * numbers with combination factors. The class does not tie the lists in a pair together, so
 * matching their lengths and order is up to the callers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Combination")]
    public class Combination
    {
        /// <summary>
        /// Each Load is written in full inside CalledLoads, not as a reference. After reading, each
        /// entry is a separate object, even if it was shared before writing.
        /// </summary>
        private List<Load> _calledLoads;
        [XmlArray("CalledLoads")]
        public List<Load> CalledLoads { get => _calledLoads; set => _calledLoads = value; }

        /// <summary>
        /// A null list is left out on write. An absent element leaves the property null on read, so
        /// expect null as well as empty.
        /// </summary>
        private List<double> _factorLoads;
        [XmlArray("FactorLoads")]
        public List<double> FactorLoads { get => _factorLoads; set => _factorLoads = value; }

        private string _methodDescription;
        [XmlElement(ElementName = "MethodDescription")]
        public string MethodDescription { get => _methodDescription; set => _methodDescription = value; }

        private int _level;
        [XmlElement(ElementName = "Level")]
        public int Level { get => _level; set => _level = value; }

        private int _anchorLevel;
        [XmlElement(ElementName = "AnchorLevel")]
        public int AnchorLevel { get => _anchorLevel; set => _anchorLevel = value; }

        private int _number;
        [XmlElement(ElementName = "Number")]
        public int Number { get => _number; set => _number = value; }

        private string _name;
        [XmlElement(ElementName = "Name")]
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Unlike CalledLoads, this list holds only int values, so no Combination object is
        /// embedded.
        /// </summary>
        private List<int> _calledCombinations;
        [XmlArray("CalledCombinations")]
        public List<int> CalledCombinations { get => _calledCombinations; set => _calledCombinations = value; }

        private List<double> _factorCombinations;
        [XmlArray("FactorCombinations")]
        public List<double> FactorCombinations { get => _factorCombinations; set => _factorCombinations = value; }
    }
}
