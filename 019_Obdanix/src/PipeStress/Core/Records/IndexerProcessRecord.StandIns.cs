using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.PipeStress.Core.Records
{
    /// <summary>
    /// The missing half of the solver part's hidden-flag table: the members ListListener uses,
    /// with their called signatures only. Its resource is not part of the program and nothing is
    /// decoded: every flag is false.
    /// </summary>
    internal partial class IndexerProcessRecord
    {
        private static byte[] customerListener = new byte[0];

        private static byte[] m_ModelListener = new byte[0];

        private static bool NewAttribute()
        {
            return false;
        }

        private static bool MoveAttribute()
        {
            return false;
        }

        private static string RateListener(Assembly assembly)
        {
            return string.Empty;
        }

        private static byte[] AssetListener(string name)
        {
            return new byte[0];
        }

        private static SymmetricAlgorithm CallListener()
        {
            return null;
        }
    }
}
