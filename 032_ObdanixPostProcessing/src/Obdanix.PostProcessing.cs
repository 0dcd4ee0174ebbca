/*
 * Holds the results of a flange design check as public fields, extending GroupResult. No code here
 * computes, checks or links these values; callers assign them after construction, and the
 * constructor only makes one static call.
 */
using Obdanix.Common;
using Obdanix.Helper;
using Obdanix.MetaPiping.Specification;
using System.Runtime.CompilerServices;
using System.Security.Policy;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Class for storing the postprocessing results of a Flange Design check.
    /// </summary>
    public class FlangeGroupResult : GroupResult
    {
        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public PostGroup PostGroup;
        public double T;
        public double P;
        public double Mf;
        public double To;
        public double Fax;
        public double Fv;
        public double PM;
        public double ShF;
        public double SyF;
        public double Eh;
        public double Pprime;
        public double H;
        public double FS;
        public double FSo;
        public double FSp;
        public double FSpo;
        public double Sb;
        public double Am;
        public double W;
        public double HD;
        public double HT;
        public double MO;
        public double MA;
        public double BETA;
        public double SHO;
        public double SRO;
        public double STO;
        public double SHA;
        public double SRA;
        public double STA;
        public double Ratio_PR;
        public double Ratio_MF;
        public double Ratio_Bolt;
        public double Ratio_SHO;
        public double Ratio_SRO;
        public double Ratio_STO;
        public double Ratio_SHA;
        public double Ratio_SRA;
        public double Ratio_STA;
        public double Wmin;
        public double WmaxFlange;
        /// <summary>
        /// This array and the two below start as null, and no length is set here, so readers must
        /// check for null and length before indexing.
        /// </summary>
        public double[] Wmax;
        public double[] Tmin;
        public double[] Tmax;

        /// <summary>
        /// Tells the JIT not to inline this constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlangeGroupResult()
        {
            // Runs on every construction before the object is returned, and any exception it
            // throws leaves the constructor unfinished.
            ManagerItem.SLV0fFIsptsZtjvFft17();
        }

        internal static bool ReadFilter()
        {
            // Returns true whatever the state, since no data is consulted.
            return true;
        }

        internal static bool CustomizeFilter()
        {
            // Returns false unconditionally.
            return false;
        }
    }
}
