namespace Obdanix.PostProcessing
{
    public class GroupResult
    {
        /// <summary>
        /// Rows and columns are not bounds-checked here; indices depend on the filler.
        /// </summary>
        public double[,] Results;

        /// <summary>
        /// Always true, so any caller using this filter excludes every item.
        /// </summary>
        internal static bool ExcludeFilter() => true;

        internal static bool CloneFilter() => false;
    }
}
