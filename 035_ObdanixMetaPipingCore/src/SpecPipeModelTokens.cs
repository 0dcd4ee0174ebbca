namespace Obdanix.MetaPiping.Core
{
    /// <summary>Format pieces of a specification pipe's texts.</summary>
    public static class SpecPipeModelTokens
    {
        /// <summary>The schedule (thickness) itself, the one argument of the PN format.</summary>
        public const string ScheduleSchema = "{0}";
    }
}
