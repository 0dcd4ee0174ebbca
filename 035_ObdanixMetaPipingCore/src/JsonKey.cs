namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Keys of the spectrum case entries of a model file, written and read by RPrimCase and
    /// RSecCase.
    /// </summary>
    public static class JsonKey
    {
        public const string CombinationOrder = "CombinationOrder";
        public const string Event = "Event";
        public const string FX = "FX";
        public const string FY = "FY";
        public const string FZ = "FZ";
        public const string IsSecondary = "IsSecondary";
        public const string LevelCombination = "LevelCombination";
        public const string ModalCombination = "ModalCombination";
        public const string RigidCorrection = "RigidCorrection";
        public const string SecondaryCombination = "SecondaryCombination";
        public const string SpatialCombination = "SpatialCombination";
    }
}
