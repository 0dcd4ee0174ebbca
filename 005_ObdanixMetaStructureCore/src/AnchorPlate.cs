/*
 * Holds anchor plate input for XmlSerializer to read and write: plate sizes, flags, anchor
 * positions, material, concrete, grout and stiffener settings, each mapped to its own XML element.
 * The constructor makes sure the algorithm dispatcher repository is set up before any instance
 * exists. The two static methods return fixed values and share no state with the properties.
 */
using System.Collections.Generic;
using Obdanix.MetaStructure.Core.XmlModel;
using Obdanix.MetaPiping.Core;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix.MetaStructure.Core.Dispatcher;
using Obdanix.MetaStructure.Core;
namespace Obdanix.MetaStructure.Core.XmlModel
{
	/// <summary>
	/// Properties map to lowercase child tags of this root, so renaming a property keeps the XML
	/// format, but changing an ElementName breaks files already written.
	/// </summary>
	[XmlRoot(ElementName = "AnchorPlate")]
    public class AnchorPlate
    {
		//AnchorPlate
		
		[XmlElement(ElementName="a")]
		public double A{ get; set; }
		
		[XmlElement(ElementName="b")]
		public double B{ get; set; }
		
		[XmlElement(ElementName="t")]
		public double T{ get; set; }
		
		[XmlElement(ElementName="p1l")]
		public double P1l{ get; set; }
		
		[XmlElement(ElementName="p1r")]
		public double P1r{ get; set; }
		
		[XmlElement(ElementName="p2b")]
		public double P2b{ get; set; }
		
		[XmlElement(ElementName="p2t")]
		public double P2t{ get; set; }
		
		/// <summary>
		/// These flags are read as xsd:boolean text, so "true", "false", "1" and "0" are accepted.
		/// A missing element leaves false.
		/// </summary>
		[XmlElement(ElementName="v1l")]
		public bool V1l{ get; set; }
		
		[XmlElement(ElementName="v1r")]
		public bool V1r{ get; set; }
		
		[XmlElement(ElementName="v2b")]
		public bool V2b{ get; set; }
		
		[XmlElement(ElementName="v2t")]
		public bool V2t{ get; set; }
		
		/// <summary>
		/// Each list item is written as a child element named after its type, Vector2d, inside a
		/// positions wrapper. With no initializer, the list stays null when the wrapper is absent.
		/// </summary>
		[XmlArray("positions")]
		public List<Vector2d> Positions{ get; set; }
		
		//dh
		[XmlElement(ElementName="dh")]
		public double Dh{ get; set; }
		
		//tolerance
		[XmlElement(ElementName="tolerance")]
		public double Tolerance{ get; set; }
		
		[XmlElement(ElementName="n1")]
		public int N1{ get; set; }
		
		[XmlElement(ElementName="n2")]
		public int N2{ get; set; }
		
		[XmlElement(ElementName="s1")]
		public double S1{ get; set; }
		
		[XmlElement(ElementName="s2")]
		public double S2{ get; set; }
		
		[XmlElement(ElementName="e1")]
		public double E1{ get; set; }
		
		[XmlElement(ElementName="e2")]
		public double E2{ get; set; }
		
		//internAnchors
		[XmlElement(ElementName="internAnchors")]
		public bool InternAnchors{ get; set; }
		
		//material name
		[XmlElement(ElementName="materialName")]
		public string MaterialName{ get; set; }
		
		[XmlElement(ElementName="anchorName")]
		public string AnchorName{ get; set; }
		
		//concrete
		[XmlElement(ElementName="concrete")]
		public Concrete Concrete{ get; set; }
		
		//shearLug
		[XmlElement(ElementName="shearLug")]
		public bool ShearLug{ get; set; }
		
		//TGrout
		[XmlElement(ElementName="tgrout")]
		public double Tgrout{ get; set; }
		
		//FGrout
		[XmlElement(ElementName="fgrout")]
		public double Fgrout{ get; set; }
		
		//washerNut
		[XmlElement(ElementName="washerNut")]
		public bool WasherNut{ get; set; }
		
		//cantRotate
		[XmlElement(ElementName="cantRotate")]
		public bool CantRotate{ get; set; }
		
		//attachCG
		[XmlElement(ElementName="attachCG")]
		public AttachCG AttachCG{ get; set; }
		
		//stiffener_arrangement
		[XmlElement(ElementName="stiffenerArrangement")]
		public string StiffenerArrangement{ get; set; }
		
		//Tsw
		[XmlElement(ElementName="tsw")]
		public double Tsw{ get; set; }
		
		//Tsf
		[XmlElement(ElementName="tsf")]
		public double Tsf{ get; set; }
		
		//Hsw
		[XmlElement(ElementName="hsw")]
		public double Hsw{ get; set; }
		
		//Hsf
		[XmlElement(ElementName="hsf")]
		public double Hsf{ get; set; }
		
		//Fyks
		[XmlElement(ElementName="fyks")]
		public double Fyks{ get; set; }
		
		//Axis
		[XmlElement(ElementName="axis")]
		public string Axis{ get; set; }
		
		/// <summary>
		/// Unlike the tags above, these two element names match the property names exactly, with
		/// their capitals.
		/// </summary>
		[XmlElement("NumberNode")]
		public int NumberNode{ get; set; }

	    [XmlElement("IsRegular")]
	    public bool IsRegular{ get; set; }

        /// <summary>
        /// XmlSerializer calls this parameterless constructor for every instance it reads, so
        /// dispatcher setup runs before any deserialized plate is used.
        /// </summary>
        public AnchorPlate()
        {
            Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized();
		}

#pragma warning disable 162
        /// <summary>
        /// PostProcess always returns true and StopProcess always returns false. Neither reads
        /// instance data.
        /// </summary>
        internal static bool PostProcess()
        {
            return true;

        }
        internal static bool StopProcess()
        {
            return false;
        }

        #pragma warning restore 162
    }
}
