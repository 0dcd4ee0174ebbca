/*
 * Wraps a bolt database page in a modal window for picking a bolt. The constructor loads the page
 * into the frame. ShowModal can preselect an existing bolt, opens the dialog, and on OK asks the
 * page for its selection, converted to MKS units when requested.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SelectBoltWindow
    {
        public SelectBoltWindow(Obdanix.SDK.IObdanixApplication aApplication)
        {
            InitializeComponent();
            _BoltDatabasePage = new BoltDatabasePage();
            _BoltDatabasePage.SetApplication(aApplication);
            BoltDatabaseFrame.NavigationService.Navigate(_BoltDatabasePage);
        }


        private BoltDatabasePage _BoltDatabasePage;

        public BoltModel ShowModal(bool aConvertToMKS, Bolt currentMKSBolt = null)
        {

            bool? aDialog;
            if (currentMKSBolt == null)
                aDialog = ShowDialog();
            else
            {
                // The current bolt is preselected, tagged with the preferred unit system, before
                // the dialog opens so the user starts from it.
                _BoltDatabasePage.SetSelected(UNITSYSTEM.PREFERRED, currentMKSBolt);
                aDialog = ShowDialog();
            }

            if (aDialog.Value)
                return _BoltDatabasePage.GetSelected(aConvertToMKS);
            else
                return null;
        }

        public UNITSYSTEM GetLibraryUnitSystem()
        {
            return this._BoltDatabasePage.GetLibraryUnitSystem();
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

        private void BoltDatabaseFrame_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // After a double-click, the OK button is shown only when the page reports a selection
            // and is hidden otherwise; the MKS conversion flag only matters for the null test
            // here.
            OKButton.Visibility = _BoltDatabasePage.GetSelected(true) != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }
    }
}
