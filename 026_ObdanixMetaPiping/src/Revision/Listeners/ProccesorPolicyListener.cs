// Hidden-string and hidden-flag table of the Review part, with the called signatures only. The
// table's data is not in the project and is not decoded: a string returns "", a flag false, and
// the resource-name hash is empty.
namespace Obdanix.MetaPiping.Revision.Listeners
{
    internal static class ProccesorPolicyListener
    {
        internal static string HiddenString(int id) => "";

        internal static bool GetTest(int id) => false;

        internal static byte[] CustomizeTest(byte[] data) => new byte[0];
    }

    /// <summary>
    /// The id of the flag that RemoveFromSelection asks for.
    /// </summary>
    internal static class SpeedPolicy
    {
        internal const int NO_VALUE_X = 0;
    }
}
