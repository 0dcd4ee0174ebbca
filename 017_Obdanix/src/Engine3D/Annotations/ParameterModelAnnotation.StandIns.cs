using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.Engine3D.Annotations
{
    /// <summary>
    /// The members of ParameterModelAnnotation that NewProduct reads and the project does not
    /// hold. Their data is not in the project; they decode nothing.
    /// </summary>
    internal partial class ParameterModelAnnotation
    {
        private static byte[] m_VisitorToken = new byte[0];

        private static byte[] m_StrategyToken = new byte[0];

        private static SymmetricAlgorithm InsertProduct()
        {
            return null;
        }

        private static byte[] CancelProduct(string e)
        {
            return new byte[0];
        }

        private static string InvokeProduct(Assembly e)
        {
            return string.Empty;
        }
    }
}
