using System.Security.Cryptography;

namespace Obdanix.Factories
{
    /// <summary>
    /// The missing half of the hidden-string reader: its called members only. Nothing is decoded: the
    /// hidden resource is not part of the program.
    /// </summary>
    internal partial class CallbackOrderFactory
    {
        private static byte[] _InitializerProducer = new byte[0];

        /// <summary>The hidden cipher of the reader; there is none.</summary>
        private static SymmetricAlgorithm MoveTag()
        {
            return null;
        }
    }
}
