using System.ComponentModel;

namespace Obdanix.MetaPiping.Core
{
    ///<summary>
    ///Descriptive interface, to be implemented by *Description classes
    ///</summary>
    public interface IDescriptive
    {
        string Description { get; }
        string Properties { get; }
    }

    /// <summary>
    /// The Description attributes hold the display text for each member. Code that reads them
    /// through reflection depends on these exact strings.
    /// </summary>
    public enum CardType
    {
        [Description("General options")]
        General,
        [Description("Load cases")]
        LoadCases,
        [Description("Members")]
        Members,
        [Description("Member properties")]
        MemberProperties,
        [Description("Node cards")]
        NodeCards,
        [Description("Restraints")]
        Restraints,
        [Description("Member loads")]
        MemberLoads,
        [Description("Node loads")]
        NodeLoads,
        [Description("Class 1")]
        Class1,
        [Description("Other")]
        Other
    };

    /// <summary>
    /// HDPE Specifications
    /// </summary>
    public enum HDPESpec
    {
        ISO,
        ASTM,
        ASME,
        EDF1,
        EDF2,
        EDF3
    }
}
