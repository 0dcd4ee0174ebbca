namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Keys of the stiffener entries of a model file, written and read by Stiffener.
    /// </summary>
    public static class ParserConstants
    {
        public const string FlangeBottomHeight = "FlangeBottomHeight";
        public const string FlangeNegativeYBottomLength = "FlangeNegativeYBottomLength";
        public const string FlangeNegativeYTopLength = "FlangeNegativeYTopLength";
        public const string FlangePositiveYBottomLength = "FlangePositiveYBottomLength";
        public const string FlangePositiveYTopLength = "FlangePositiveYTopLength";
        public const string FlangeThickness = "FlangeThickness";
        public const string Height = "Height";
        public const string StiffConfig = "StiffConfig";
        public const string StiffTypeWeldHeight = "StiffTypeWeldHeight";
        public const string StiffenerArray = "StiffenerArray";
        public const string Thickness = "Thickness";
        public const string WebBottomHeight = "WebBottomHeight";
        public const string WebNegativeXBottomLength = "WebNegativeXBottomLength";
        public const string WebNegativeXTopLength = "WebNegativeXTopLength";
        public const string WebPositiveXBottomLength = "WebPositiveXBottomLength";
        public const string WebPositiveXTopLength = "WebPositiveXTopLength";
        public const string WebThickness = "WebThickness";
    }
}
