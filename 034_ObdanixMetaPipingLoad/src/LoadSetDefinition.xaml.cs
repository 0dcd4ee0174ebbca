/*
 * Edits one load set in a modal dialog. The constructor builds a view model over the model, which
 * fills the controls from the load set. The button handler asks it to save, and the dialog closes
 * with DialogResult true only if Save succeeds.
 */
#region Namespace Using

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadSetDefinition : System.Windows.Window
    {
        public LoadSetDefinition(Obdanix.SDK.IObdanixApplication aApplication, Model aModel, Obdanix.MetaPiping.Core.LoadSet aLoadSet)
        {
            InitializeComponent();
            _Application = aApplication;
            m_ViewModel = new LoadSetDefinitionViewModel(this, aModel);
            m_ViewModel.SetLoadSet(aLoadSet);
        }

        #region private members

        private Obdanix.SDK.IObdanixApplication _Application;

        private LoadSetDefinitionViewModel m_ViewModel;

        #endregion

        private void InstantiateConfig(object sender, RoutedEventArgs e)
        {
            // If Save returns false, the dialog stays open after the message box so the user can
            // correct the input.
            if (m_ViewModel.Save())
            {
                this.DialogResult = true;
                Close();
            }
        }
    }
}
