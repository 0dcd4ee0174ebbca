using System.Security.Cryptography;

namespace Obdanix.PipeStress.MetaPiping.Messages
{
    /// <summary>
    /// The missing half of the solver plug-in's hidden-string and hidden-flag table: the members
    /// its callers use, with their called signatures only. Nothing is decoded: the resources that
    /// FindAlgo and RemoveAlgo read are not part of the program, so the callers are not pointed at
    /// them (every lookup would throw); a string is empty.
    /// </summary>
    internal partial class ClassIssuerMessage
    {
        private static byte[] m_RegistryProduct = new byte[0];

        private static byte[] _SingletonProduct = new byte[0];

        private static byte[] _InterceptorProduct = new byte[0];

        /// <summary>A hidden string (setting keys, node tags, extensions, labels); none is decoded.</summary>
        internal static string HiddenString(int aIndex)
        {
            return "";
        }

        /// <summary>The hidden name hash of the assembly resolver; nothing is hashed.</summary>
        internal static byte[] WriteAlgo(byte[] aData)
        {
            return new byte[0];
        }

        /// <summary>The hidden cipher of the table; there is none.</summary>
        private static SymmetricAlgorithm PostAlgo()
        {
            return null;
        }
    }
}
