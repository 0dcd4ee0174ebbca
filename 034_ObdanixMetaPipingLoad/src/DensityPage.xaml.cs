/*
 * Edits the content density for the loading view model. Unlike the other load pages, it holds no
 * design model and does no unit conversion. SetDensity shows the stored value as is, Apply parses
 * the box and passes a new ContentDensity to the view model, and Remove asks the view model to
 * drop it.
 */
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for DensityPage.xaml
    /// </summary>
    public partial class DensityPage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public DensityPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            m_ViewModel = aViewModel;
            m_TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(m_TitlePage);
        }

        #region Private Fields

        private LoadTitlePage m_TitlePage;

        private LoadingViewModel m_ViewModel;

        #endregion Private Fields

        #region Public Methods

        public void SetTitleDescription(string aValue)
        {
            m_TitlePage.SetDescription(aValue);
        }

        public void SetDensity(ContentDensity aDensity)
        {
            // A null density clears the box.
            Ro.Text = (aDensity != null ? aDensity.Density.ToString() : "");
        }

        #endregion Public Methods

        #region Private Methods

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            double x;

            // Text that does not parse, such as an empty box, is committed as a density of 0.
            if (!double.TryParse(Ro.Text, out x))
                x = 0;

            ContentDensity density = new ContentDensity(-1, x);

            // Commit the new density
            m_ViewModel.CreateDensity(density);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.RemoveDensity();
        }

        #endregion Private Methods
    }
}
