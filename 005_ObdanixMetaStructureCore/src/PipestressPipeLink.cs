/*
 * Binds one PipestressPipeLink XML element to a plain object for XmlSerializer, mixing scalar
 * elements with two list-valued arrays. The collections are only created by the serializer or a
 * setter, so code that reads an instance built in code must handle null Nodes and Friction.
 */
using System.Collections.Generic;
using System.Xml;

using System.Xml.Serialization;
using System.Xml.XPath;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    //<PipestressPipeLink>
    // < Nodes >
    // < int >2217</ int >
    // < int >2483</ int >
    // </ Nodes >
    // < SupportTopologyString />
    // < Symmetric > false </ Symmetric >
    // < Friction />
    // < SupportNodeID > 0 </ SupportNodeID >
    // < RestraintIndex > 0 </ RestraintIndex >
    // < Explosed > true </ Explosed >
    // < Number > 12 </ Number >
    //</ PipestressPipeLink >

    [XmlRoot(ElementName = "PipestressPipeLink")]
    public class PipestressPipeLink
    {
        /// <summary>
        /// This field is not initialized, so a new PipestressPipeLink has a null list, and
        /// serializing it then omits the Nodes element.
        /// </summary>
        private List<int> _nodes;

        private string _supportTopologyString;
        private bool _symmetric;
        private List<string> _friction;
        private int _supportNodeID;

        private int _restraintIndex;
        private bool _explosed;
        private int _number;

        /// <summary>
        /// XmlArray without XmlArrayItem names each item after its type, which yields the
        /// &lt;int&gt; children in the sample, so 2217 and 2483 become two list entries.
        /// </summary>
        [XmlArray("Nodes")]
        public List<int> Nodes { get => _nodes; set => _nodes = value; }
        [XmlElement(ElementName = "SupportTopologyString")]
        public string SupportTopologyString { get => _supportTopologyString; set => _supportTopologyString = value; }
        [XmlElement(ElementName = "Symmetric")]
        public bool Symmetric { get => _symmetric; set => _symmetric = value; }
        /// <summary>
        /// Items are written and read as &lt;string&gt; children. An empty &lt;Friction /&gt; gives
        /// an empty list instead of null.
        /// </summary>
        [XmlArray("Friction")]
        public List<string> Friction { get => _friction; set => _friction = value; }
        [XmlElement(ElementName = "SupportNodeID")]
        public int SupportNodeID { get => _supportNodeID; set => _supportNodeID = value; }
        [XmlElement(ElementName = "RestraintIndex")]
        public int RestraintIndex { get => _restraintIndex; set => _restraintIndex = value; }
        [XmlElement(ElementName = "Explosed")]
        public bool Explosed { get => _explosed; set => _explosed = value; }
        [XmlElement(ElementName = "Number")]
        public int Number { get => _number; set => _number = value; }

        public PipestressPipeLink()
        {

        }

        internal static bool ExcludeProcess()
        {
            return true;
        }

        internal static bool LoginProcess()
        {
            return false;
        }
    }
}
