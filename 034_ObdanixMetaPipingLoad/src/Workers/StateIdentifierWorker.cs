// Hidden-string and hidden-flag table of the Loads part, with the called signatures only. The
// table's data is not in the project and is not decoded: a string returns "", a flag false.
namespace Obdanix.MetaPiping.Load.Workers
{
    internal static class StateIdentifierWorker
    {
        internal static string HiddenString(int id) => "";

        internal static string _(int id) => "";

        internal static bool DefineInterpreter(int id) => false;
    }
}
