using System.Security.Cryptography;

namespace Obdanix.SDK.Managers
{
    /// <summary>
    /// The missing half of the obfuscator runtime: the members its callers use, with their called
    /// signatures only. Nothing is decoded: the hidden resources are not part of the program.
    /// </summary>
    internal partial class ImporterResolverManager
    {
        /// <summary>Start-up hook of the obfuscator; there is nothing to prepare.</summary>
        internal static void ForgotRecord()
        {
        }

        /// <summary>A hidden string of the resolver; none is decoded.</summary>
        internal static string HiddenString(int aIndex)
        {
            return "";
        }

        /// <summary>A hidden transform of the resolver; nothing is transformed.</summary>
        internal static byte[] InstantiateRecord(byte[] aData)
        {
            return new byte[0];
        }

        /// <summary>The hidden cipher of the resolver; there is none.</summary>
        internal static SymmetricAlgorithm AwakeRecord()
        {
            return null;
        }
    }
}
