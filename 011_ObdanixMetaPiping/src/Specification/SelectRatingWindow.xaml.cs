/*
 * Modal wrapper that hosts a RatingDatabasePage in a frame and returns the rating group the user
 * selected there. The constructor creates the page, gives it the application and navigates to it.
 * ShowModal returns the page's selection only when the dialog closes with true, and otherwise
 * returns null. GetLibraryUnitSystem passes straight through to the same page instance.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using System.Windows;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SelectRatingWindow.xaml
    /// </summary>
    public partial class SelectRatingWindow : Window
    {
        public SelectRatingWindow(Obdanix.SDK.IObdanixApplication aApplication)
        {
            InitializeComponent();
            m_GetterState = new RatingDatabasePage();
            m_GetterState.SetApplication(aApplication);
            RatingDatabaseFrame.NavigationService.Navigate(m_GetterState);
        }

        private RatingDatabasePage m_GetterState = null;

        #region InterfaceEntryPoints

        public RatingGroup ShowModal()
        {

            // A cancel through GetDispatcher yields null instead of whatever the page currently
            // has selected.
            return ShowDialog().Value ? m_GetterState.GetSelected() : null;
        }

        public UNITSYSTEM GetLibraryUnitSystem()
        {
            return m_GetterState.GetLibraryUnitSystem();
        }

        #endregion InterfaceEntryPoints

        #region EventDispatchers

        private void AddDispatcher(object sender, RoutedEventArgs asEvent)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void GetDispatcher(object sender, RoutedEventArgs asEvent)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion EventDispatchers

    }
}
