// Hidden-string and hidden-flag table of the Scripts part, with the called signatures only. The
// table's data is not in the project and is not decoded: a string returns "", a flag false.
namespace Obdanix.Exporters
{
    internal static class RecordReponseExporter
    {
        internal static string HiddenString(int id) => "";

        internal static bool MoveUtils(int id) => false;

        internal static byte[] CountUtils(byte[] data) => new byte[0];
    }
}
