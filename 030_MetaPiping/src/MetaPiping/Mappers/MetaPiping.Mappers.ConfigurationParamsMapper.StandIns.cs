using System.Security.Cryptography;

namespace MetaPiping.Mappers
{
    /// <summary>
    /// The missing half of the obfuscator's string table: the members its callers use, with their
    /// called signatures only. Nothing is decoded: the hidden resource is not part of the program.
    /// </summary>
    internal partial class ConfigurationParamsMapper
    {
        /// <summary>The decoded table; it stays empty.</summary>
        private static byte[] _Interceptor = new byte[0];

        /// <summary>Start-up hook of the obfuscator; there is nothing to prepare.</summary>
        internal static void PrintMapper()
        {
        }

        /// <summary>A hidden string; none is decoded.</summary>
        internal static string HiddenString(int e)
        {
            return "";
        }

        /// <summary>The hidden cipher of the table; there is none.</summary>
        internal static SymmetricAlgorithm CreateMapper()
        {
            return null;
        }
    }
}
