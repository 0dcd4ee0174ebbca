// Hidden-string and hidden-flag table of the Settings part, with the called signatures only. The
// table's data is not in the project and is not decoded: a string returns "", a flag false.
namespace Obdanix.Maps
{
    internal static class MapMapping
    {
        internal static string HiddenString(int id) => "";

        internal static bool SetupAccount(int id) => false;
    }
}
