/*
 * Modal picker that takes the user through three linked choices (piping library, then size group,
 * then schedule) and leaves the chosen models in the public library, group and pipe fields.
 * ShowModal fills the library list from the SpecController and selects its first entry. Each
 * selection-change handler then loads the model for its combo, refills the next combo and selects
 * that combo's first item, so one library pick flows down to a pipe. OK is enabled only once a
 * schedule is picked, and any dialog result other than true clears all three fields.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SelectPipeWindow.xaml
    /// </summary>
    public partial class SelectPipeWindow : Window
    {
        public SelectPipeWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by ShowModal; the selection handlers call through it, so ShowModal must run
        /// before any combo selection fires.
        /// </summary>
        private IObdanixApplication m_Application = null;
        private SpecController m_SpecController = null;

        /// <summary>
        /// Results the caller reads after ShowModal returns; null means nothing was chosen or the
        /// dialog was cancelled.
        /// </summary>
        public PipingLibraryModel library = null;
        public PipeGroupModel group = null;
        public PipeModel pipe = null;

        #region InterfaceEntryPoints

        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "<Pending>")]
        public void ShowModal(IObdanixApplication aApplication, SpecController aSpecController)
        {
            m_Application = aApplication;
            m_SpecController = aSpecController;

            // Cleared so that a reused window never reports the previous run's choice.
            library = null;
            group = null;
            pipe = null;

            OKButton.IsEnabled = false;

            ComboLibrary.ItemsSource = m_SpecController.GetPipingLibrariesName();

            if (ComboLibrary.Items.Count > 0)
            {
                ComboLibrary.SelectedIndex = 0;
            }

            // ShowDialog returns bool?, so both false and null count as cancel here.
            if (ShowDialog() != true)
            {
                library = null;
                group = null;
                pipe = null;
            }
        }

        #endregion InterfaceEntryPoints

        #region EventDispatchers

        private void ValidateDispatcher(object sender, SelectionChangedEventArgs e)
        {
            if (ComboLibrary.SelectedIndex == -1)
            {
                return;
            }

            // A new library makes the current schedule choice stale, so OK stays off until
            // DeleteDispatcher sets a pipe again.
            OKButton.IsEnabled = false;

            library = m_SpecController.LoadPipingLibrary((string)ComboLibrary.SelectedItem);

            ComboSize.ItemsSource = library.GetAscendantPipeSizes(99999999.0);

            if (ComboSize.Items.Count > 0)
            {
                ComboSize.SelectedIndex = 0;
            }
        }

        private void PrintDispatcher(object sender, SelectionChangedEventArgs e)
        {
            if (ComboSize.SelectedIndex == -1)
            {
                return;
            }

            OKButton.IsEnabled = false;

            // Depends on library having been loaded by ValidateDispatcher for the current
            // ComboLibrary selection.
            group = library.GetPipeGroupByName((string)ComboSize.SelectedItem);

            ComboSchedule.ItemsSource = group.GetPipeNameList();

            if (ComboSchedule.Items.Count > 0)
            {
                ComboSchedule.SelectedIndex = 0;
            }
        }

        private void DeleteDispatcher(object sender, SelectionChangedEventArgs e)
        {
            if (ComboSchedule.SelectedIndex == -1)
            {
                return;
            }

            // This is the only place OK is enabled, which ensures that confirming always comes
            // with a non-null pipe selection.
            OKButton.IsEnabled = true;

            pipe = group.GetPipeModelByName((string)ComboSchedule.SelectedItem);
        }

        private void CloneDispatcher(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void ComputeDispatcher(object sender, RoutedEventArgs e)
        {
            // Cleared before closing, so a cancel leaves no partial selection behind even if the
            // caller skips ShowModal's own reset.
            library = null;
            group = null;
            pipe = null;

            this.DialogResult = false;
            this.Close();
        }
        #endregion EventDispatchers
    }
}
