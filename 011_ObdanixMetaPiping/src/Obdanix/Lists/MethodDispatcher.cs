// Stand-in for the part's hidden-string table, which no file holds: the called signatures only.
// It decodes nothing: a string is the empty string, a flag is false, a digest is empty.
namespace Obdanix.Lists
{
    internal static class MethodDispatcher
    {
        internal static string HiddenString(int id)
        {
            return string.Empty;
        }

        internal static bool DeleteEvent(int id)
        {
            return false;
        }

        internal static byte[] PrintEvent(byte[] data)
        {
            return new byte[0];
        }
    }
}
