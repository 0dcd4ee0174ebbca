namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Subjects of the PIPESTRESS compatibility warnings (Model.CheckPIPESTRESSCompatibility); a warning is a subject, the object named, then a statement (D, H45).
    /// </summary>
    public static class G
    {
        public const string CalculationCode = "Calculation code";
        public const string ParameterTitle = "Node ";
        public const string RestraintMovement = "Restraint movement at node ";
        public const string Restraint = "Restraint at node ";
        public const string MassUpdate = "Beam node ";
        public const string ModalAnalysis = "Modal analysis";
        public const string Calculation = "Calculation";
        public const string StaticLoad = "Static load case ";
        public const string THFLoad = "THF load case ";
        public const string RPrimCase = "Spectrum primary case ";
        public const string RSecCase = "Spectrum secondary case ";
        public const string CombinationCase = "Combination case ";
        public const string StressCase = "Stress case ";
        public const string ThermalCase = "Thermal case ";
        public const string cannotBeUsedForHotModulusCalculation = " cannot be used for the hot modulus calculation";
        public const string MaterialTemperature = "Material temperature limit exceeded on element ";
        public const string BendThicknessDiffersFromThickness = "Bend thickness differs from the thickness of the section";
        public const string ValveBendThicknessIsAtLeast10 = "Valve or bend thickness must be at least 10";
        public const string GlueDifference = "Glued and unglued pipes share a section";
        public const string MaterialIsNotAvailable = "A material type is not available in PIPESTRESS";
        public const string ElementIsNotAvailableForCalculationCode = "An element type is not available for the calculation code";
        public const string MaterialEDFIncorrectEX = "Incorrect thermal expansion for material ";
        public const string MaterialEDFIncorrectPoison = "Incorrect Poisson ratio for material ";
        public const string MaterialEDFIncorrectReferenceTemperature = "Incorrect reference temperature for material ";
        public const string MaterialEDFIncorrectSpec = "Incorrect specification for material ";
    }
}
