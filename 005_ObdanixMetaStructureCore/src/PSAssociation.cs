/*
 * Maps a PSAssociation element whose rotation angles and friction limitation are kept as unparsed
 * strings.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Obdanix.MetaStructure.Core.Dispatcher;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "PSAssociation")]
    public class PSAssociation
    {
        /// <summary>
        /// Without XmlArrayItem each entry is a child element named string inside RotationAngle;
        /// the list stays null when that element is absent.
        /// </summary>
        [XmlArray("RotationAngle")]
        public List<string> RotationAngle { get; set; }

        [XmlElement(ElementName = "FrictionLimitation")]
        public string FrictionLimitation { get; set; }

        public PSAssociation() { Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized(); }

        internal static bool PrintProcess() { return true; }

        internal static bool EnableProcess() { return false; }
    }
}
