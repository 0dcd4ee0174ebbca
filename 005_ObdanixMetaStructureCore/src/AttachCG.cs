/*
 * Maps an attachCG XML element holding an integer Vector2dID and X and Y doubles, with the same
 * element layout as Vector2d; every construction, including by XmlSerializer during
 * deserialization, first runs the dispatcher's EnsureInitialized.
 */
using System.Xml.Serialization;
using Obdanix.MetaStructure.Core.Dispatcher;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "attachCG")]
    public class AttachCG
    {
        [XmlElement(ElementName = "Vector2dID")]
        public int Vector2dID { get; set; }

        [XmlElement(ElementName = "X")]
        public double X { get; set; }

        [XmlElement(ElementName = "Y")]
        public double Y { get; set; }

        public AttachCG() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }

        internal static bool QueryProcess() { return true; }

        internal static bool ConnectProcess() { return false; }
    }
}
