namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Keys of a stiffener's properties in a saved model, written and read back by
    /// Stiffener.GetProperties and SetProperties; each key is its member's name.
    /// </summary>
    public static class ParserConstants
    {
        public const string StiffConfig = "StiffConfig";
        public const string Thickness = "Thickness";
        public const string Height = "Height";
        public const string StiffTypeWeldHeight = "StiffTypeWeldHeight";
        public const string WebThickness = "WebThickness";
        public const string WebPositiveXBottomLength = "WebPositiveXBottomLength";
        public const string WebNegativeXBottomLength = "WebNegativeXBottomLength";
        public const string WebPositiveXTopLength = "WebPositiveXTopLength";
        public const string WebNegativeXTopLength = "WebNegativeXTopLength";
        public const string WebBottomHeight = "WebBottomHeight";
        public const string FlangeThickness = "FlangeThickness";
        public const string FlangePositiveYBottomLength = "FlangePositiveYBottomLength";
        public const string FlangeNegativeYBottomLength = "FlangeNegativeYBottomLength";
        public const string FlangePositiveYTopLength = "FlangePositiveYTopLength";
        public const string FlangeNegativeYTopLength = "FlangeNegativeYTopLength";
        public const string FlangeBottomHeight = "FlangeBottomHeight";
        public const string StiffenerArray = "StiffenerArray";
    }
}
