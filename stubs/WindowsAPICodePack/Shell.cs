// Stands in for the Windows API Code Pack's shell namespaces (Microsoft.WindowsAPICodePack.Shell and
// .Shell.PropertySystem), which no registry serves. 007's StudyInfoPage names both in `using`
// directives and calls nothing from them; a namespace exists only through a type, so each holds one
// empty internal marker.
namespace Microsoft.WindowsAPICodePack.Shell
{
    internal static class ShellNamespace
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    internal static class PropertySystemNamespace
    {
    }
}
