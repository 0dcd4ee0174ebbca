using System.Windows.Controls;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Fastener Properties page (Tab Page)
    /// </summary>
    public partial class FastenerPropertiesPage : Page
    {
        /// <summary>
        /// Fills a label cell of the fastener tree: the first column shows the row's name,
        /// translated. The other label cells keep the text the tree gives them.
        /// </summary>
        private void InitTextBlock(ExtendedTreeviewItem item, TextBlock textBlock, string key, int index)
        {
            if (key == null || index != 0)
                return;
            textBlock.Text = m_Application.GetTranslated(key);
        }

        /// <summary>
        /// Fills an editable cell of the fastener tree; its value is written back by TextBoxChanged.
        /// No cell holds a value before the user types one.
        /// </summary>
        private void InitTextBox(ExtendedTreeviewItem item, TextBox textBox, string key, int index)
        {
        }
    }
}
