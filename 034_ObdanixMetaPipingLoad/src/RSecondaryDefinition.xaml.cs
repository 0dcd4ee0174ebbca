/*
 * Dialog window for editing an RSecCase: the constructor builds the controls, then creates an
 * RSecondaryDefinitionViewModel with this window and the model and passes it the case through
 * SetRSecondary. The button handler closes with a true result only when the view model's Save
 * returns true.
 */
using Obdanix.SDK;
using System;
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for RSecondaryDefinition.xaml
    /// </summary>
    public partial class RSecondaryDefinition : Window
    {
        public RSecondaryDefinition(IObdanixApplication aApplication, Model aModel, RSecCase aCase, ObdanixModule aModule)
        {
            InitializeComponent();
            _application = aApplication;
            _module = aModule;
            _viewModel = new RSecondaryDefinitionViewModel(this, aModel);
            _viewModel.SetRSecondary(aCase);
        }

        private IObdanixApplication _application;

        private RSecondaryDefinitionViewModel _viewModel;
        private ObdanixModule _module;

        private void PrepareConfig(object sender, RoutedEventArgs e)
        {
            // When Save returns false the window stays open for correction.
            if (_viewModel.Save())
            {
                DialogResult = new bool?(true);
                Close();
            }
        }
    }
}
