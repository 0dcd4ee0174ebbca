using System.Security.Cryptography;

namespace Obdanix.Graph.Connections
{
    /// <summary>
    /// The missing half of the graph's hidden-string table: the members its callers use, with their
    /// called signatures only. Nothing is decoded: the hidden data is not part of the program.
    /// </summary>
    internal partial class FacadeManager
    {
        /// <summary>A hidden string of the graph (texts, connector names, state name); none is decoded.</summary>
        internal static string HiddenString(int aIndex)
        {
            return "";
        }

        /// <summary>A hidden flag of the graph; none is decoded.</summary>
        internal static bool CompareInterpreter(int aIndex)
        {
            return false;
        }

        /// <summary>The hidden cipher of the resolver; there is none.</summary>
        internal static SymmetricAlgorithm InstantiateInterpreter()
        {
            return null;
        }

        /// <summary>A hidden transform of the resolver; nothing is transformed.</summary>
        internal static byte[] SetupInterpreter(byte[] aData)
        {
            return new byte[0];
        }
    }
}
