namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Statements of the PIPESTRESS compatibility warnings (Model.CheckPIPESTRESSCompatibility), following a subject of G and the object named.
    /// </summary>
    public static class D
    {
        public const string calculationCodeEIsOnlyAvailableForEdition1 = " E is only available for edition 1";
        public const string nodeExceedsMaximumLength = " exceeds the maximum name length";
        public const string hasPositiveDirectionStiffnessAndPositiveDirectionGap = " has a stiffness and a gap in the same direction";
        public const string hasDifferentPositiveDirectionAndNegativeDirectionLiftOffForces = " has different lift-off forces in the two directions";
        public const string isNotOnANode = " is not on a node";
        public const string isNotOnAnAnchor = " is not on an anchor";
        public const string hasNoModalRefCase = " has no modal reference case";
        public const string modalFrequencyCalculationIsNotAvailableForConsistentMasses = " of modal frequencies is not available for consistent masses";
        public const string coldModulusV3OnlyAvailableOnSustainedStaticLoads = ": cold modulus is only available on sustained static loads";
        public const string pressureCannotCoexistWithWeightCaseNotTest = ": pressure cannot coexist with a weight case other than test";
        public const string secondaryCaseCannotCoexistWithOtherStaticCategory = ": a secondary case cannot coexist with another static category";
        public const string dynamicCaseCannotCoexistWithOtherStaticCategory = ": a dynamic case cannot coexist with another static category";
        public const string disableHangersInactiveCaseCannotCoexistWithOtherStaticCategory = ": a case with inactive hangers cannot coexist with another static category";
        public const string pressuredDynamicCaseCannotCoexistWithOtherStaticCategory = ": a pressured dynamic case cannot coexist with another static category";
        public const string pressuredDisableHangersInactiveCaseCannotCoexistWithOtherStaticCategory = ": a pressured case with inactive hangers cannot coexist with another static category";
        public const string hasNoRefCaseOperatingConditions = " has no operating conditions in its reference case";
        public const string hasNoOperatingConditions = " has no operating conditions";
        public const string hasNoTemperaturesAssigned = " has no temperatures assigned";
        public const string hasNoRefCaseTemperaturesAssigned = " has no temperatures assigned in its reference case";
    }
}
