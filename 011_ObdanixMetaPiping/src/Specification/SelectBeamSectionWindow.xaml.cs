/*
 * Shows a beam database page in a frame as a modal picker: the constructor builds the page, passes
 * it the application and navigates the frame to it, and ShowModal reads the chosen section back
 * from that page after the dialog closes.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;


namespace Obdanix.MetaPiping.Specification
{
    public partial class SelectBeamSectionWindow
    {
        public SelectBeamSectionWindow(Obdanix.SDK.IObdanixApplication aApplication)
        {
            InitializeComponent();
            _BeamDatabasePage = new BeamDatabasePage();
            _BeamDatabasePage.SetApplication(aApplication);
            BeamDatabaseFrame.NavigationService.Navigate(_BeamDatabasePage);
        }


        private BeamDatabasePage _BeamDatabasePage;



        public BeamSection ShowModal()
        {
            // OK returns the page's selection and Cancel returns null.
            if (ShowDialog().Value)
                return _BeamDatabasePage.GetSelected();
            else
                return null;
        }
        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
