/*
 * A dialog that shows a transient editing page in its frame and returns the edited transient. The
 * caller opens it with a model, loads a transient through SetTransient and, after OK, reads the
 * result with GetTransient. OK is accepted only when the page returns null or a transient whose
 * time steps pass TransientHasAscendantTimeStep.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for TransientWindow.xaml
    /// </summary>
    public partial class TransientWindow : Window
    {
        TransientPage _page;
        Transient _transient;

        public TransientWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens with a transient page on the given model in its frame.
        /// </summary>
        public TransientWindow(Model aModel) : this()
        {
            _page = new TransientPage(aModel);
            TransientFrame.Navigate(_page);
        }

        public void SetTransient(Transient aTransient)
        {
            _page.SetTransient(aTransient);
        }

        public Transient GetTransient()
        {
            // Holds the value taken from the page on the last accepted OK, and null before that.
            return _transient;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            _transient = _page.GetTransient();
            if (_transient == null || TransientUtils.TransientHasAscendantTimeStep(_transient))
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // The window stays open so the user can correct the times and press OK again.
                MessageBox.Show("The time step must be a ascendant order");
            }
        }
    }
}
