using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.MetaPiping.Selection.Filters
{
    /// <summary>
    /// The other half of QueueStruct, which the project does not hold: the hidden-string getter
    /// and the members MoveStruct reads. Their data is not in the project; they decode nothing.
    /// </summary>
    internal partial class QueueStruct
    {
        private static byte[] m_RegistryStruct = new byte[0];

        private static byte[] _ProductStruct = new byte[0];

        internal static string HiddenString(int e)
        {
            return string.Empty;
        }

        private static SymmetricAlgorithm PrintStruct()
        {
            return null;
        }

        private static byte[] ListStruct(string e)
        {
            return new byte[0];
        }

        private static string PatchStruct(Assembly e)
        {
            return string.Empty;
        }
    }
}
