using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Fastener Properties page (Tab Page)
    /// </summary>
    public partial class FastenerPropertiesPage : Page
    {
    }
}
