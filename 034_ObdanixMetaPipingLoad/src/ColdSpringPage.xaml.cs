/*
 * Edits the cold spring length change for the loading view model, following the same page pattern
 * as the acceleration page. SetDesignModel must run before SetColdspring or Apply, since both
 * convert through the model's length units. Apply turns the Delta text into MKS and passes a new
 * ColdSpring to the view model, and Remove asks the view model to drop the current one.
 */
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for ColdSpringPage.xaml
    /// </summary>
    public partial class ColdspringPage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public ColdspringPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            _ViewModel = aViewModel;
            m_TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(m_TitlePage);
        }

        #region Private Fields

        private LoadTitlePage m_TitlePage;

        private LoadingViewModel _ViewModel;

        private Obdanix.MetaPiping.Core.Model _Model;

        #endregion Private Fields

        #region Public Methods

        public void SetDesignModel(Obdanix.MetaPiping.Core.Model aModel)
        {
            _Model = aModel;

            Delta.ToolTip = _Model.Units.GetUnitLabel(UNIT.Length);
        }

        public void SetColdspring(Obdanix.MetaPiping.Core.ColdSpring aColdspring)
        {
            // A null cold spring clears the box; otherwise the length change is shown in display
            // units.
            Delta.Text = (aColdspring != null ? _Model.Units.ConvertFromMKSToString(UNIT.Length, aColdspring.LengthChange, 20, false) : "");
        }

        public void SetTitleDescription(string aValue)
        {
            m_TitlePage.SetDescription(aValue);
        }
        #endregion Public Methods

        #region Private Methods

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            double x;

            // Unlike the acceleration page, the unit system converts the text straight to MKS
            // rather than this code parsing it and applying a multiplier.
            x = _Model.Units.ConvertToMKS(UNIT.Length, Delta.Text);

            ColdSpring spring = new ColdSpring(-1, x);

            // Commit the new spring
            _ViewModel.CreateColdspring(spring);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            _ViewModel.RemoveColdspring();
        }

        #endregion Private Methods
    }
}
