namespace Obdanix.MetaPiping.Core
{
    /// <summary>Names of the codes that the code tables list by constant.</summary>
    public static class Alphabetic
    {
        public const string EN1992_4 = "EN 1992-4";
    }
}
