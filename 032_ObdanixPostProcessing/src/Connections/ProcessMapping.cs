// Hidden-string and hidden-flag table of the post-processing part, with the called signatures
// only. The table's data is not in the project and is not decoded: a string returns "", a flag false.
namespace Obdanix.PostProcessing.Connections
{
    internal static class ProcessMapping
    {
        internal static string HiddenString(int id) => "";

        internal static bool FindUtils(int id) => false;
    }
}
