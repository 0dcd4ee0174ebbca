namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Dimension labels of a beam section (ModelHelper.GetDimension): the label asked for is given back, blank or replaced as the section type requires.
    /// </summary>
    public static class Annotation
    {
        public const string Depth = "H";
        public const string FlangeWidth = "B";
        public const string FlangeThickness = "TF";
        public const string Thickness = "TW";
        public const string PlateDepth = "HP";
        public const string PlateThickness = "T";
        public const string Radius = "R";
        public const string Diameter = "D";
    }
}
