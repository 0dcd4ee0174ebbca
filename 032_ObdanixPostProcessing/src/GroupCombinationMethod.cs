namespace Obdanix.PostProcessing
{
    /// <summary>
    /// How a group combines its load cases. The values are the POST.R METH numbers that
    /// PostModel.ImportPOSTR casts (1, root min, is not supported and read as 2).
    /// </summary>
    public enum GroupCombinationMethod
    {
        Multiply = 0,
        Algebraic = 2,
        Envelope = 3,
        SRSS = 4,
        Absolute = 5
    }

    /// <summary>
    /// The sign of a group's combined results: not yet known, signed, unsigned, or a min/max range.
    /// </summary>
    public enum GroupType
    {
        Undefined,
        Signed,
        Unsigned,
        Range
    }

    /// <summary>
    /// The ASME design type of a post-processed flange, in the order of the POST.R TYPE numbers
    /// 1..4 (PostModel.ImportPOSTR). A weld-neck library flange is an integral one (PostViewModel).
    /// </summary>
    public enum FlangeType
    {
        Integral,
        Loose,
        Optional,
        Lap
    }
}
