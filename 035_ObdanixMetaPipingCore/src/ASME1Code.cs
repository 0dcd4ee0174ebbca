namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Piping code that GetPipingCode and GetMatchingPipingCode create and that no file held: it
    /// runs the checks of the PipingCode base, with the general options set by the caller.
    /// </summary>
    public class ASME1Code : PipingCode
    {
        public ASME1Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : base(code, edition, pressureStiffening, branchModeling)
        {
        }
    }
}
