#pragma warning disable

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// The explicit codes may be persisted with nodes, so add new ones with new numbers instead of
    /// renumbering.
    /// </summary>
    public enum NodeCode
    {
        CONCEPTION = 0,
        SOLVER = 1,
        FILE = 2,
        FRE=3,
        POS=4,
        THF=5,
        PY=6,
        COMMENT = 7, LINK = 8, STRUCTURESLINK = 9, EXPORTSTL=10
    }

}
