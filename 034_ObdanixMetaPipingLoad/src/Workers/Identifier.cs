// Labels of the distributed-load button (LoadingViewModel.LoadcaseSelection), a table the project does not hold:
// like the part's hidden strings (StateIdentifierWorker), each returns "".
namespace Obdanix.MetaPiping.Load
{
    internal static class Identifier
    {
        internal static string Temperature => "";

        internal static string Unidirectional => "";

        internal static string Varying => "";
    }
}
