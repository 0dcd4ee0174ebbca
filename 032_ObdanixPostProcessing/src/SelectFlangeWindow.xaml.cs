using System.Collections.Generic;
using System.Windows;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Lists the flanges of the definition; the one picked is the source of PostViewModel.CopyFlange.
    /// </summary>
    public partial class SelectFlangeWindow : Window
    {
        /// <summary>
        /// The position of the picked entry in the given list, or -1.
        /// </summary>
        public int selectedIndex = -1;

        public SelectFlangeWindow(List<string> aItems)
        {
            InitializeComponent();
            lbFlanges.ItemsSource = aItems;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            selectedIndex = lbFlanges.SelectedIndex;
            DialogResult = true;
        }
    }
}
