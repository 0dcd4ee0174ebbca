using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.PipeStress.MetaPiping.Polices
{
    /// <summary>
    /// The missing half of the POS page's hidden-string and hidden-flag table: the members its
    /// callers use, with their called signatures only. Nothing is decoded: the resources that
    /// InitWatcher and NewWatcher read are not part of the program, so the callers are not
    /// pointed at them; a string is empty and a flag is false.
    /// </summary>
    internal partial class WrapperWatcher
    {
        private static byte[] m_ExpressionWatcher = new byte[0];

        private static byte[] fieldWatcher = new byte[0];

        private static byte[] helperWatcher = new byte[0];

        /// <summary>A hidden string (labels, setting keys, file names); none is decoded.</summary>
        internal static string HiddenString(int aIndex)
        {
            return "";
        }

        private static SymmetricAlgorithm RemoveWatcher()
        {
            return null;
        }

        private static string EnableWatcher(Assembly aAssembly)
        {
            return "";
        }

        private static byte[] QueryWatcher(string aName)
        {
            return new byte[0];
        }

        private static bool LogoutAlgo()
        {
            return false;
        }

        private static bool CancelAlgo()
        {
            return false;
        }

        private static bool CalculateAlgo()
        {
            return false;
        }
    }
}
