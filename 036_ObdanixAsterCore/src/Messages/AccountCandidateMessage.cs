namespace Obdanix.Aster.Core.Messages
{
    /// <summary>
    /// The Aster core's hidden-string table (solver keywords, file names, messages), which no file
    /// holds: the called signatures only. Nothing is decoded: a string is empty, a flag is false.
    /// </summary>
    internal static class AccountCandidateMessage
    {
        /// <summary>A hidden string of the solver; none is decoded.</summary>
        internal static string HiddenString(int index)
        {
            return "";
        }

        /// <summary>A hidden flag of the solver; none is decoded.</summary>
        internal static bool WritePrototype(int index)
        {
            return false;
        }
    }

    /// <summary>
    /// The text-report labels and formats of the solver, which no file holds: hidden like the
    /// table above, so each is empty.
    /// </summary>
    internal static class Local
    {
        internal const string AccelSubtitle = "";
        internal const string AccelTitle = "";
        internal const string DisplacementAccelColumns = "";
        internal const string DisplacementCellFormat = "";
        internal const string DisplacementColumns = "";
        internal const string DisplacementSubtitle = "";
        internal const string DisplacementTitle = "";
        internal const string DisplacementUnits = "";
        internal const string DistantStructureSubtitle = "";
        internal const string DistantStructureTitle = "";
        internal const string EcEhCorrectionNote = "";
        internal const string ElementCellFormat = "";
        internal const string ForceCellFormat = "";
        internal const string ForceColumns = "";
        internal const string ForceUnits = "";
        internal const string IF = "";
        internal const string IF2Subtitle = "";
        internal const string IF2Title = "";
        internal const string LoadCaseTitle = "";
        internal const string MagnitudeCellFormat = "";
        internal const string NodeCellFormat = "";
        internal const string ReactionColumns = "";
        internal const string ReactionSubtitle = "";
        internal const string ReactionTitle = "";
        internal const string ReactionTotal = "";
        internal const string ReactionUnits = "";
        internal const string RestraintCellFormat = "";
        internal const string SeparatorLine = "";
        internal const string UnitClose = "";
        internal const string UnitOpen = "";
        internal const string UnitSeparator = "";
    }
}
