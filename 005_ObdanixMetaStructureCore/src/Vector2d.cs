/*
 * Maps a Vector2d XML element with an integer Vector2dID and X and Y coordinates.
 */
using System.Xml.Serialization;
using Obdanix.MetaStructure.Core.Dispatcher;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Vector2d")]
    public class Vector2d
    {
        /// <summary>
        /// A missing Vector2dID leaves 0; text that is not a valid integer makes
        /// XmlSerializer.Deserialize throw rather than fall back to a default.
        /// </summary>
        [XmlElement(ElementName = "Vector2dID")]
        public int Vector2dID { get; set; }

        [XmlElement(ElementName = "X")]
        public double X { get; set; }

        [XmlElement(ElementName = "Y")]
        public double Y { get; set; }

        public Vector2d() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }

        internal static bool ReflectProcess() { return true; }

        internal static bool PrepareProcess() { return false; }
    }
}
