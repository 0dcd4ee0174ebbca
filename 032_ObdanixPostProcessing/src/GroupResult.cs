namespace Obdanix.PostProcessing
{
    public class GroupResult
    {
        /// <summary>
        /// Rows and columns are not bounds-checked here; indices depend on the filler.
        /// </summary>
        public double[,] Results;

        /// <summary>
        /// Six components (three forces or translations, three moments or rotations), each with
        /// its upper (column 0) and lower (column 1) value, as PostAnalysis combines them.
        /// </summary>
        public GroupResult()
        {
            Results = new double[6, 2];
        }

        /// <summary>
        /// Always true, so any caller using this filter excludes every item.
        /// </summary>
        internal static bool ExcludeFilter() => true;

        internal static bool CloneFilter() => false;
    }
}
