/*
 * Edits a single stress value for a gross discontinuity and sends it to the loading view model as
 * a new GrossDisc. SetDesignModel must run first, because both display and parsing use the model's
 * units.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for GrossDiscPage.xaml
    /// </summary>
    public partial class GrossDiscPage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public GrossDiscPage(LoadingViewModel aViewModel) : this()
        {
            m_ViewModel = aViewModel;
            TitleFrame.Navigate(m_TitlePage);
        }

        LoadTitlePage m_TitlePage = new LoadTitlePage();
        LoadingViewModel m_ViewModel;
        Model m_Model;

        public GrossDiscPage()
        {
            InitializeComponent();
        }

        public void SetTitleDescription(string aValue)
        {
            m_TitlePage.SetDescription(aValue);
        }

        public void SetDesignModel(Model aModel)
        {
            m_Model = aModel;
            // The tooltip shows the stress unit that the text box expects.
            txtStress.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
        }

        public void SetGrossDisc(GrossDisc aGrossDisc)
        {
            // A null value blanks the box; otherwise the stored MKS stress is shown in display
            // units.
            txtStress.Text = ((aGrossDisc != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Stress, aGrossDisc.Stress, 20, false) : "");
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The text is converted back to MKS with no range check, so this page accepts any
            // value the converter returns.
            double s = m_Model.Units.ConvertToMKS(UNIT.Stress, txtStress.Text);
            GrossDisc aGen = new GrossDisc(-1, s);
            m_ViewModel.CreateGrossDisc(aGen);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.RemoveGrossDisc();
        }
    }
}
