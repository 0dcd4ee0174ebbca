namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Row keys of the specification tree that the text-box handler (TextBoxChanged) answers to.
    /// </summary>
    internal static class TreeviewOutlineAddComponents
    {
        internal const string mPipeDesc = "mPipeDesc";
        internal const string PipeDensityAtcx = "PipeDensityAtcx";
        internal const string PipeDensityAtPD = "PipeDensityAtPD";
        internal const string PipeDesc = "PipeDesc";
        internal const string ReducerAngleA = "ReducerAngleA";
        internal const string TeeMinSeparatioZ = "TeeMinSeparatioZ";
    }
}
