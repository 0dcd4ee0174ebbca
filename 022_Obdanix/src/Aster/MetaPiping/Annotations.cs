namespace Obdanix.Aster.MetaPiping
{
    /// <summary>
    /// The Aster plug-in's hidden strings (setting section and keys, solver choices, file names
    /// and suffixes, messages), which no file holds: each is empty. Nothing is decoded.
    /// </summary>
    internal static class Annotations
    {
        internal const string EXE_NAP_005C5F48 = "";
        internal const string EXE_NAP_0666C3CF = "";
        internal const string EXE_NAP_0E5F4F4E = "";
        internal const string EXE_NAP_29287F74 = "";
        internal const string EXE_NAP_335F4F4A = "";
        internal const string EXE_NAP_33664F7A = "";
        internal const string EXE_NAP_356A6439 = "";
        internal const string EXE_NAP_365D6B26 = "";
        internal const string EXE_NAP_37524F49 = "";
        internal const string EXE_NAP_38634361 = "";
        internal const string EXE_NAP_39575D4B = "";
        internal const string EXE_NAP_3A686F4C = "";
        internal const string EXE_NAP_3B306227 = "";
        internal const string EXE_NAP_3E755144 = "";
        internal const string EXE_NAP_3F404B75 = "";
        internal const string EXE_NAP_432A2853 = "";
        internal const string EXE_NAP_432A6659 = "";
        internal const string EXE_NAP_442E6137 = "";
        internal const string EXE_NAP_445E3C5C = "";
        internal const string EXE_NAP_4565384B = "";
        internal const string EXE_NAP_476A7944 = "";
        internal const string EXE_NAP_48534372 = "";
        internal const string EXE_NAP_49354E50 = "";
        internal const string EXE_NAP_4942453F = "";
        internal const string EXE_NAP_4F495F69 = "";
        internal const string EXE_NAP_5258445F = "";
        internal const string EXE_NAP_565E5E43 = "";
        internal const string EXE_NAP_5B414541 = "";
        internal const string EXE_NAP_5B663A35 = "";
        internal const string EXE_NAP_5C685035 = "";
        internal const string EXE_NAP_5F574144 = "";
        internal const string EXE_NAP_606B6B49 = "";
        internal const string EXE_NAP_65264156 = "";
        internal const string EXE_NAP_66627868 = "";
        internal const string EXE_NAP_71163177 = "";
        internal const string EXE_NAP_7D5A3B07 = "";
        internal const string PRICE_NAP_05595C5B = "";
        internal const string PRICE_NAP_4839695A = "";
        internal const string PRICE_NAP_565A3639 = "";
        internal const string PRICE_NAP_5E6B7040 = "";
        internal const string PRICE_NAP_604E6458 = "";
        internal const string PRICE_NAP_68786542 = "";
    }
}
