/*
 * Presents a clamp database page in a modal window for choosing a clamp. The constructor stores
 * the application with a filter value and index, then loads the page into the frame. ShowModal may
 * preselect the current clamp using the stored filter value and opens the dialog. On OK it returns
 * the page's selection, converted to MKS units when asked, and on Cancel it returns null.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SelectClampWindow
    {
        public SelectClampWindow(IObdanixApplication aApplication, double aFilterValue, int aFilterIndex)
        {
            InitializeComponent();
            _Application = aApplication;
            _FilterValue = aFilterValue;
            _FilterIndex = aFilterIndex;
            _ClampDatabasePage = new ClampDatabasePage();
            _ClampDatabasePage.SetApplication(aApplication);
            ClampDatabaseFrame.NavigationService.Navigate(_ClampDatabasePage);
        }

        private IObdanixApplication _Application;
        private ClampDatabasePage _ClampDatabasePage;
        private double _FilterValue;
        private int _FilterIndex;

        public Clamp ShowModal(bool aConvertToMKS, Clamp aCurrentMKSClamp = null)
        {

            bool? aDialog;
            if (aCurrentMKSClamp == null)
            {
                aDialog = ShowDialog();
            }
            else
            {
                // Preselection passes the preferred unit system and the constructor's filter value
                // along with the clamp; without a current clamp the page opens with nothing
                // preselected here.
                _ClampDatabasePage.SetSelected(UNITSYSTEM.PREFERRED, aCurrentMKSClamp, _FilterValue);
                aDialog = ShowDialog();
            }

            if (aDialog.Value)
                return _ClampDatabasePage.GetSelected(aConvertToMKS);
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

        private void ClampDatabaseFrame_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // After a double-click, OK is visible only while the page has a selection.
            OKButton.Visibility = _ClampDatabasePage.GetSelected(true) != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

    }
}
