// Hidden-string and hidden-flag table of the Reporting part, with the called signatures only. The
// table's data is not in the project and is not decoded: a string returns "", a flag false, and
// the resource-name hash is empty.
namespace Obdanix.Reporting.Consumers
{
    internal static class RepositoryMockConsumer
    {
        internal static string HiddenString(int id) => "";

        internal static bool SelectTokenizer(int id) => false;

        internal static byte[] DestroyTokenizer(byte[] data) => new byte[0];
    }
}
