namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Statement of the PIPESTRESS compatibility warning on the reserved case number (Model.CheckPIPESTRESSCompatibility).
    /// </summary>
    public static class H45
    {
        public const string caseYShouldNotBeUsedByTheUser = " is reserved and should not be used";
    }
}
