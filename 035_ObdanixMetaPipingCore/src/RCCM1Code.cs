/*
 * Sets up the Class 1 code variant. The full constructor passes its settings to the base and
 * appends nine SIF slot names to SIFList. DisposeSIFs releases the SIF-related arrays.
 */
namespace Obdanix.MetaPiping.Core
{
    public partial class RCCM1Code : PipingCode
    {
        public RCCM1Code(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
            : base(code, edition, pressureStiffening, branchModeling)
        {
            // The SIF slots, in the order CalculateSIFs fills them: the Class 1 indices in the
            // order ConvertSPPStressesCl1 takes them.
            SIFList.AddRange(new[] { "B1", "C1", "K1", "B2", "C2", "K2", "C3", "K3", "C3p" });
        }

        /// <summary>
        /// Unlike the other constructor, this one adds no names to SIFList.
        /// </summary>
        public RCCM1Code()
        {
            

        }
        
       
        /// <summary>
        /// These static curve arrays are shared by every instance.
        /// </summary>
        private static double[] _ferriticCurveStresses;
        private static double[] _austeniticCurveStresses;
        private static double[] _ferriticCurveCycles;
        private static double[] _austeniticCurveCycles;
        protected double[,] Dot;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DisposeSIFs()
        {
            ExcludeProxy();
            // SIFs is cleared only when CloneProxy returns false, while Z and Dot are cleared
            // either way.
            if (!CloneProxy())
            {
                SIFs = null;
            }
            Z = null;
            Dot = null;
        }
    }
}
