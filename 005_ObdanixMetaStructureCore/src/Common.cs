using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    /// <summary>
    /// Coordinates
    /// </summary>
    [XmlRoot(ElementName = "Coor")]
    public class Coor

    {
        /// <summary>
        /// Value in model, x-axis
        /// </summary>
        [XmlElement(ElementName = "X")]
        public double X { get; set; }
        /// <summary>
        /// Value in model, y-axis
        /// </summary>
        [XmlElement(ElementName = "Y")]
        public double Y { get; set; }
        /// <summary>
        ///  Value in model, z-axis
        /// </summary>
        [XmlElement(ElementName = "Z")]
        public double Z { get; set; }
    }

    /// <summary>
    /// Mass
    /// </summary>
    [XmlRoot(ElementName = "Mass")]
    public class Mass
    {

        /// <summary>
        /// Mass ID
        /// </summary>
        [XmlElement(ElementName = "MassID")]
        public int MassID { get; set; }
        /// <summary>
        /// In Global x-axis
        /// </summary>
        [XmlElement(ElementName = "Mx")]
        public double Mx { get; set; }
        /// <summary>
        /// In Global y-axis
        /// </summary>
        [XmlElement(ElementName = "My")]
        public double My { get; set; }
        /// <summary>
        /// In Global z-axis
        /// </summary>
        [XmlElement(ElementName = "Mz")]
        public double Mz { get; set; }

    }

    /// <summary>
    /// Nodes
    /// </summary>
    [XmlRoot(ElementName = "Node")]
    public class Node
    {
        /// <summary>
        /// Id in anlysisModel
        /// </summary>
        [XmlElement(ElementName = "Number")]
        public int Number { get; set; }
        /// <summary>
        /// Coordinates in model
        /// </summary>        
        [XmlElement(ElementName = "Coor")]
        public Coor Coor { get; set; }
        /// <summary>
        /// Name of restrains inpipeline
        /// </summary>
        [XmlElement(ElementName = "RestraintName")]
        public string RestraintName { get; set; }
        /// <summary>
        /// Mass values inpipeline
        /// </summary>        
        [XmlElement(ElementName = "Mass")]
        public Mass Mass { get; set; }
    }

    /// <summary>
    /// Buckling
    /// </summary>
    [XmlRoot(ElementName = "Buckling")]
    public class Buckling
    {
        /// <summary>
        /// Buckling length in y
        /// </summary>
        [XmlElement(ElementName = "BucklingLengthY")]
        public double BucklingLengthY { get; set; }
        /// <summary>
        ///  Buckling length in z
        /// </summary>
        [XmlElement(ElementName = "BucklingLengthZ")]
        public double BucklingLengthZ { get; set; }
        /// <summary>
        /// LTB length
        /// </summary>

        [XmlElement(ElementName = "LTBLength")]
        public double LTBLength { get; set; }
        /// <summary>
        /// Buckling model description
        /// </summary>

        [XmlElement(ElementName = "LTBmodelDescription")]
        public string LTBmodelDescription { get; set; }

    }

    /// <summary>
    /// AdvancedBeam
    /// </summary>
    [XmlRoot(ElementName = "AdvancedBeam")]
    public class AdvancedBeam
    {
        /// <summary>
        /// Bending stafness factor in y-axis
        /// </summary>
        [XmlElement(ElementName = "Cmy")]
        public double Cmy { get; set; }
        /// <summary>
        /// Bending stafness factor in z-axis
        /// </summary>
        [XmlElement(ElementName = "Cmz")]
        public double Cmz { get; set; }
        /// <summary>
        /// Moment correction factor
        /// </summary>
        [XmlElement(ElementName = "Cb")]
        public double Cb { get; set; }
        /// <summary>
        /// Node1 Id in analysis model
        /// </summary>
        [XmlElement(ElementName = "Node1")]
        public int Node1 { get; set; }
        /// <summary>
        /// Node2 Id in anlysis model
        /// </summary>
        [XmlElement(ElementName = "Node2")]
        public int Node2 { get; set; }
        /// <summary>
        /// Torsional displacement
        /// </summary>        
        [XmlElement(ElementName = "KsiLT")]
        public double KsiLT { get; set; }
        /// <summary>
        /// Description about buckling model
        /// </summary>        
        [XmlElement(ElementName = "LTBmodelDescription1")]
        public object LTBmodelDescription1 { get; set; }

        /// <summary>
        /// Description about buckling model
        /// </summary>
        [XmlElement(ElementName = "LTBmodelDescription2")]
        public object LTBmodelDescription2 { get; set; }
    }

    /// <summary>
    /// Beam
    /// </summary>
    [XmlRoot(ElementName = "Beam")]
    public class Beam
    {
        /// <summary>
        /// Additional information of member for lateral torsional buckling analysis
        /// </summary>        
        [XmlElement(ElementName = "Buckling")]
        public Buckling Buckling { get; set; }
        /// <summary>
        /// Member Id in anlysis model
        /// </summary>        
        [XmlElement(ElementName = "Number")]
        public int Number { get; set; }
        /// <summary>
        /// From member to node in analysis model
        /// </summary>        
        [XmlElement(ElementName = "Node1")]
        public int Node1 { get; set; }
        /// <summary>
        /// To member to node in analysis model
        /// </summary>        
        [XmlElement(ElementName = "Node2")]
        public int Node2 { get; set; }
        /// <summary>
        /// Description about member & node
        /// </summary>        
        [XmlElement(ElementName = "Link1Name")]
        public string Link1Name { get; set; }
        /// <summary>
        /// Description about member & node
        /// </summary>
        [XmlElement(ElementName = "Link2Name")]
        public string Link2Name { get; set; }
        /// <summary>
        /// Section name for member
        /// </summary>
        [XmlElement(ElementName = "SectionName")]
        public string SectionName { get; set; }
        /// <summary>
        /// Material name for member
        /// </summary>
        [XmlElement(ElementName = "MaterialName")]
        public string MaterialName { get; set; }
        /// <summary>
        /// Rotation angle of member in plan coordination
        /// </summary>
        [XmlElement(ElementName = "Angle")]
        public double Angle { get; set; }
        /// <summary>
        /// Recalculating bending stiffness factor and moment correction factor
        /// </summary>
        [XmlElement(ElementName = "AutoLength")]
        public bool AutoLength { get; set; }
        /// <summary>
        /// Additional information of member for lateral torsional buckling analysis
        /// </summary>        
        [XmlElement(ElementName = "AdvancedBeam")]
        public AdvancedBeam AdvancedBeam { get; set; }
    }

    /// <summary>
    /// loads
    /// </summary>
    [XmlRoot(ElementName = "Subloads")]
    [XmlInclude(typeof(LoadGlobalUniform))]
    [XmlInclude(typeof(LoadNodal))]
    [XmlInclude(typeof(LoadLocalTrapezoidal))]
    [XmlInclude(typeof(LoadAcceleration))]
    [XmlInclude(typeof(LoadPipestress))]
    [XmlInclude(typeof(LoadFRSA))]
    [XmlInclude(typeof(LoadThermalExpansion))]
    [XmlInclude(typeof(LoadLocalUniform))]
    [XmlInclude(typeof(LoadGlobalPressure))]
    [XmlInclude(typeof(LoadGlobalTrapezoidal))]
    public class Subloads
    {
        /// <summary>
        /// Subload ID
        /// </summary>
        [XmlElement(ElementName = "SubLoadID")]
        public int SubLoadID { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public object Name { get; set; }
        /// <summary>
        /// Load order in pipeline
        /// </summary>        
        [XmlElement(ElementName = "Load")]
        public int Load { get; set; }
        /// <summary>
        /// Localisation flag 
        /// </summary>        
        [XmlElement(ElementName = "Localisation")]
        public string Localisation { get; set; }
        /// <summary>
        /// Level changes flag
        /// </summary>
        [XmlElement(ElementName = "Level")]
        public int Level { get; set; }
        /// <summary>
        /// Load anchoring flage
        /// </summary>
        [XmlElement(ElementName = "AnchorLevel")]
        public int AnchorLevel { get; set; }
    }
}
