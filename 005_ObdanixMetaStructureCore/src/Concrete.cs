/*
 * Maps a concrete XML element holding a cClass string, a cracked flag, an h value and three
 * reinforcement flags; absent boolean elements leave false and an absent h leaves 0.
 */
using System.Xml.Serialization;
using Obdanix.MetaStructure.Core.Dispatcher;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "concrete")]
    public class Concrete
    {
        [XmlElement(ElementName = "cClass")]
        public string CClass { get; set; }

        /// <summary>
        /// Boolean element text must be an xs:boolean value ("true", "false", "1" or "0"), or
        /// deserialization fails.
        /// </summary>
        [XmlElement(ElementName = "cracked")]
        public bool Cracked { get; set; }

        [XmlElement(ElementName = "h")]
        public double H { get; set; }

        [XmlElement(ElementName = "denseReinforcement")]
        public bool DenseReinforcement { get; set; }

        [XmlElement(ElementName = "splittingReinforcement")]
        public bool SplittingReinforcement { get; set; }

        [XmlElement(ElementName = "edgeReinforcement")]
        public bool EdgeReinforcement { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and calls it for every
        /// concrete element it reads, so the dispatcher initialization runs before any property is
        /// filled.
        /// </summary>
        public Concrete() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }

        internal static bool RemoveProcess() { return true; }

        internal static bool CalcProcess() { return false; }
    }
}
