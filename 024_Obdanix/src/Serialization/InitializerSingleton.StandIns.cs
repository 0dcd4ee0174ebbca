using System.Security.Cryptography;

namespace Obdanix.Serialization
{
    /// <summary>
    /// The missing half of the hidden-flag reader: its called members only. Nothing is decoded: the
    /// hidden resource is not part of the program.
    /// </summary>
    internal partial class InitializerSingleton
    {
        private static byte[] exporterSingleton = new byte[0];
        private static byte[] expressionSingleton = new byte[0];

        /// <summary>Where the hidden check finds the assembly; nothing is looked up.</summary>
        private static object StopAlgo(System.Reflection.Assembly aAssembly)
        {
            return "";
        }

        /// <summary>The bytes the hidden check reads; none are read.</summary>
        private static byte[] CheckAlgo(string aLocation)
        {
            return new byte[0];
        }

        /// <summary>The hidden cipher of the reader; there is none.</summary>
        private static SymmetricAlgorithm CompareAlgo()
        {
            return null;
        }
    }
}
