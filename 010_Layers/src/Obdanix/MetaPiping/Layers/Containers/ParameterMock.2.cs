using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.MetaPiping.Layers.Containers
{
    /// <summary>
    /// The other half of ParameterMock, which the project does not hold: the members ReflectMock
    /// reads. Their data is not in the project; they decode nothing.
    /// </summary>
    internal partial class ParameterMock
    {
        private static byte[] roleMock = new byte[0];

        private static byte[] _PrototypeMock = new byte[0];

        private static SymmetricAlgorithm VisitMock()
        {
            return null;
        }

        private static byte[] CloneMock(string m)
        {
            return new byte[0];
        }

        private static string StartMock(Assembly m)
        {
            return string.Empty;
        }
    }
}
