/*
 * Lets the user pick a fastener from a database page shown in a frame, as a modal dialog. The
 * constructor creates the page, gives it the application and navigates the frame to it. ShowModal
 * passes the unit system and current fastener to the page, then blocks in ShowDialog. It returns
 * the page's selected fastener only when the OK button closed the dialog, and null otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SelectFastenerWindow.xaml
    /// </summary>
    public partial class SelectFastenerWindow : Window
    {
        FastenerDatabasePage m_vRightPage;

        public SelectFastenerWindow(Obdanix.SDK.IObdanixApplication aApplication)
        {
            InitializeComponent();
            m_vRightPage = new FastenerDatabasePage();
            m_vRightPage.SetApplication(aApplication);
            FastenerDatabaseFrame.NavigationService.Navigate(m_vRightPage);
        }

        public Fastener ShowModal(UNITSYSTEM aUserUnits, Fastener aCurrentMKSFastener = null)
        {
            // ShowDialog returns a nullable bool, so the result is held in one and compared with
            // true below; false or null both lead to returning null.
            System.Nullable<bool> fResult = false;

            m_vRightPage.SetSelected(aUserUnits, aCurrentMKSFastener);

            fResult = this.ShowDialog();

            if (fResult == true)
                return m_vRightPage.GetSelected();

            return null;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is what makes ShowDialog return true in ShowModal, which
            // decides whether the page's selection is returned.
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
