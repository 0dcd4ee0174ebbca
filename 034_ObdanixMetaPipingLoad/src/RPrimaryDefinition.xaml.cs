/*
 * Dialog window for editing an RPrimCase: the constructor passes the model to a view model that
 * fills the controls from the case, and the button handler closes the window with a true result
 * only when the view model's Save accepts the input.
 */
using System;
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for RPrimaryDefinition.xaml
    /// </summary>
    public partial class RPrimaryDefinition : Window
    {
        public RPrimaryDefinition(SDK.IObdanixApplication aApplication, Model aModel, RPrimCase aCase, SDK.ObdanixModule aModule)
        {
            InitializeComponent();
            _application = aApplication;
            _module = aModule;
            // The view model writes to the named controls at once, so it is created only after
            // InitializeComponent has built them.
            _viewModel = new RPrimaryDefinitionViewModel(this, aModel);
            _viewModel.SetRPrimary(aCase);
        }

        private SDK.IObdanixApplication _application;

        private RPrimaryDefinitionViewModel _viewModel;
        private SDK.ObdanixModule _module;

        private void ComputeConfig(object sender, RoutedEventArgs e)
        {
            // When Save returns false the window stays open so the user can correct the input.
            if (_viewModel.Save())
            {
                this.DialogResult = new bool?(true);
                Close();
            }
        }
    }
}
