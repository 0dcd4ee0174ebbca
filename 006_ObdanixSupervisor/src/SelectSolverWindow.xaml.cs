/*
 * Lists the solvers that a module filter admits and returns the one the user picks. The
 * constructor fills the combo box with a default entry, then adds each solver when the application
 * also acts as a plugin registry. The filter value All skips the compatibility check. The two
 * buttons set DialogResult for ShowDialog, and GetSolverName is read after the dialog closes.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.Supervisor
{
    /// <summary>
    /// Interaction logic for SelectSolverWindow.xaml
    /// </summary>
    public partial class SelectSolverWindow : Window
    {
        public SelectSolverWindow(IObdanixApplication aApplication, ObdanixModuleFilter aModuleFilter)
        {
            InitializeComponent();
            // The first entry runs each study with the solver it last used.
            SolverComboBox.Items.Add(Properties.Resources.DEFAULT);
            if (aApplication is IObdanixPluginRegistry registry)
            {
                foreach (IObdanixSolver solver in registry.EnumPluginSupportingInterface<IObdanixSolver>())
                {
                    if (aModuleFilter == ObdanixModuleFilter.All || solver.IsCompatible((ObdanixModule)aModuleFilter))
                        SolverComboBox.Items.Add(solver.GetSolverName());
                }
            }
            // Starting at index 0 keeps the default entry chosen unless the user picks a solver.
            SolverComboBox.SelectedIndex = 0;
        }

        private void ValidateButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public string GetSolverName()
        {
            return (string)SolverComboBox.SelectedItem;
        }

    }
}
