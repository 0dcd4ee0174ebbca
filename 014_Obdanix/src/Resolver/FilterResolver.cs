// Hidden-string and hidden-flag table of the Analysis part, with the called signatures only. The
// table's data is not in the project and is not decoded: a string returns "", a flag false.
namespace Obdanix.Resolver
{
    internal static class FilterResolver
    {
        internal static string HiddenString(int id) => "";

        internal static bool ChangeComposer(int id) => false;
    }
}
