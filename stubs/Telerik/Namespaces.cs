// Stands in for Telerik: namespaces that the program imports but takes nothing from. Each holds one empty
// marker type only so that the namespace exists for the using directives.
namespace Telerik.Windows.Controls.Chart
{
    /// <summary>Marks the namespace; nothing in the program uses it.</summary>
    public static class ChartNamespace
    {
    }
}

namespace Telerik.Windows.Annotations
{
    /// <summary>Marks the namespace; nothing in the program uses it.</summary>
    public static class AnnotationsNamespace
    {
    }
}
