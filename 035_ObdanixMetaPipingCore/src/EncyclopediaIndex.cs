namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Keys of the section entries of a model file, written and read by Section and PipeSection.
    /// </summary>
    public static class EncyclopediaIndex
    {
        public const string Type = "Type";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string Diameter = "Diameter";
        public const string Thickness = "Thickness";
        public const string LinearMass = "LinearMass";
        public const string InsulationThickness = "InsulationThickness";
        public const string Corrosion = "Corrosion";
        public const string Erosion = "Erosion";
        public const string MillTolerance = "MillTolerance";
        public const string QualityFactor = "QualityFactor";
        public const string OvalizationOption = "OvalizationOption";
        public const string OvalizationRatio = "OvalizationRatio";
        public const string LinerThickness = "LinerThickness";
        public const string TopCoatThickness = "TopCoatThickness";
        public const string SpecialThickness = "SpecialThickness";
        public const string BendThickness = "BendThickness";
        public const string OperatingDensity = "OperatingDensity";
        public const string TestDensity = "TestDensity";
    }
}
