/*
 * Dialog window that edits one external load case. The constructor builds the view model over the
 * model and loads the given case into the controls. The combo selection handlers pass the chosen
 * study or case to the view model, and the confirm handler asks the view model to validate and
 * store the values before closing with a positive dialog result.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for ExternalCaseDefinition.xaml
    /// </summary>
    public partial class ExternalCaseDefinition : Window
    {
        public ExternalCaseDefinition(IObdanixApplication aApplication, Model aModel, ExternalCase aCase)
        {
            InitializeComponent();
            application = aApplication;
            // Created after InitializeComponent because the view model reads and fills the named
            // controls of this window.
            viewModel = new ExternalCaseDefinitionViewModel(this, aModel);
            viewModel.SetExternalCase(aCase);
        }

        #region Internal Variables

        private IObdanixApplication application;
        private ExternalCaseDefinitionViewModel viewModel;

        #endregion




        #region Public Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTranslated(string aText)
        {
            return application.GetTranslated(aText);
        }

        #endregion




        #region On Event Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeConfig(object sender, RoutedEventArgs e)
        {
            // When validation fails the view model has already shown a message, so the window
            // stays open.
            if (!viewModel.Save())
                return;
            DialogResult = true;
            Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeConfig(object sender, SelectionChangedEventArgs e)
        {
            viewModel.SelectStudyID((int)((ComboBoxItem)cbStudy.SelectedItem).Tag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateConfig(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem selectedCase = cbCase.SelectedItem as ComboBoxItem;
            // No item is selected while the case list is being cleared and refilled.
            if (selectedCase == null)
                return;
            viewModel.SelectCase((string)selectedCase.Content, (int)selectedCase.Tag);
        }

        #endregion
    }
}
