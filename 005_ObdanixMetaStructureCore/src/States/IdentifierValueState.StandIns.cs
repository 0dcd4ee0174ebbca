using System.Security.Cryptography;

namespace Obdanix.MetaStructure.Core.States
{
    /// <summary>
    /// The missing half of the structure part's hidden-string and hidden-flag table: the members its
    /// callers use, with their called signatures only. Nothing is decoded: the hidden resource that
    /// CallInvocation reads is not part of the program, so the callers are not pointed at it (every
    /// lookup would throw).
    /// </summary>
    internal partial class IdentifierValueState
    {
        private static byte[] _MessageMethod = new byte[0];

        /// <summary>The hidden mark of a blocked degree of freedom; none is decoded.</summary>
        internal static string BlockSymbol => "";

        /// <summary>A hidden string (labels, image addresses, table names, messages); none is decoded.</summary>
        internal static string HiddenString(int aIndex)
        {
            return "";
        }

        /// <summary>A hidden flag; none is decoded.</summary>
        internal static bool LogoutInvocation(int aIndex)
        {
            return false;
        }

        /// <summary>A hidden transform of the table; nothing is transformed.</summary>
        private static byte[] DisableInvocation(byte[] aData)
        {
            return new byte[0];
        }

        /// <summary>The hidden cipher of the table; there is none.</summary>
        private static SymmetricAlgorithm FindInvocation()
        {
            return null;
        }
    }
}
