/*
 * Dialog window for editing a time-history force case. The constructor builds the controls and
 * then a view model that fills them from the case. The OK button closes the dialog only after the
 * view model saves successfully.
 */
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for THForceDefinition.xaml
    /// </summary>
    public partial class THForceDefinition : Window
    {
        public THForceDefinition(IObdanixApplication aApplication, Model aModel, THFCase aCase, ObdanixModule aModule)
        {
            // This must run before the view model is created, because SetTFHistory writes straight
            // into the named controls.
            InitializeComponent();
            m_Application = aApplication;
            m_Module = aModule;
            m_ViewModel = new THForceDefinitionViewModel(this, aModel);
            m_ViewModel.SetTFHistory(aCase);
        }

        IObdanixApplication m_Application;
        THForceDefinitionViewModel m_ViewModel;
        ObdanixModule m_Module;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // If the save is rejected, the dialog stays open with no result set, so the user can
            // correct the case number.
            if (m_ViewModel.Save())
            {
                DialogResult = true;
                Close();
            }
        }
    }
}
