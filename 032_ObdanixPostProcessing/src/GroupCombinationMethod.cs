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
}
