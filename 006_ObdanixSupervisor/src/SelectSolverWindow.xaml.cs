using System.Windows;
using System.Windows.Controls;

namespace Obdanix.Supervisor
{
    /// <summary>
    /// Interaction logic for SelectSolverWindow.xaml
    /// </summary>
    public partial class SelectSolverWindow : Window
    {
        private void ValidateButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult tells the caller's ShowDialog that the user confirmed.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Returns null when nothing is selected. The caller compares the result with the default
        /// entry.
        /// </summary>
        public string GetSolverName()
        {
            return (string)SolverComboBox.SelectedItem;
        }

    }
}
