/*
 * Edits a thermal case in a dialog. The three-argument constructor first chains to the
 * parameterless one so the XAML controls exist. It then shows a TransientPage in TransientFrame
 * and passes the window, model and page to a view model, which fills in the controls. Clicks are
 * forwarded to that view model, and OK closes with DialogResult true only when Save accepts the
 * input.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for ThermalCaseDefinition.xaml
    /// </summary>
    public partial class ThermalCaseDefinition : Window
    {
        public ThermalCaseDefinition(IObdanixApplication aApplication, Model aModel, ThermalCase aCase) : this()
        {
            _application = aApplication;
            _transientPage = new TransientPage(aModel);
            TransientFrame.Navigate(_transientPage);
            _viewModel = new ThermalCaseDefinitionViewModel(this, aModel, _transientPage);
            // This must run last, because it fills controls and can load the transient page, which
            // is set a few lines earlier.
            _viewModel.SetThermalCase(aCase);
        }

        private TransientPage _transientPage;

        private ThermalCaseDefinitionViewModel _viewModel;

        private IObdanixApplication _application;
        public ThermalCaseDefinition()
        {
            InitializeComponent();
        }

        #region EVENT HANDLER

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this._viewModel.Save())
            {
                this.DialogResult = new bool?(true);
                this.Close();
            }
        }

        private void chkDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this._viewModel.DefaultClick(this.chkDefault.IsChecked.Value);
        }

        #endregion
    }
}
