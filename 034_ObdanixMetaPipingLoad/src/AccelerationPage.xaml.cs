/*
 * Edits one static acceleration vector for the loading view model. The caller must pass the design
 * model to SetDesignModel before SetAcceleration or Apply, because both read its unit system.
 * SetAcceleration shows the X, Y and Z components in display units, Apply parses the three boxes
 * back into a vector and hands it to the view model, and Remove asks the view model to drop it. A
 * LoadTitlePage in the top frame carries the description text.
 */
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for AccelerationPage.xaml
    /// </summary>
    public partial class AccelerationPage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public AccelerationPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            m_ViewModel = aViewModel;
            m_TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(m_TitlePage);
        }

        #region Private Fields

        private LoadTitlePage m_TitlePage;

        private LoadingViewModel m_ViewModel;

        private Obdanix.MetaPiping.Core.Model m_Model;

        #endregion Private Fields

        #region Public Methods

        public void SetDesignModel(Obdanix.MetaPiping.Core.Model aModel)
        {
            m_Model = aModel;

            // All three boxes share one tooltip, the acceleration unit label.
            GX.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Acceleration);
            GY.ToolTip = GX.ToolTip;
            GZ.ToolTip = GX.ToolTip;
        }

        public void SetTitleDescription(string aValue)
        {
            m_TitlePage.SetDescription(aValue);
        }

        public void SetAcceleration(StaticAcceleration aAcceleration)
        {
            // A null acceleration clears all three boxes; otherwise each component is converted
            // from MKS to the model's display unit.
            GX.Text = (aAcceleration != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Acceleration, aAcceleration.Acceleration.X, 20, false) : "");
            GY.Text = (aAcceleration != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Acceleration, aAcceleration.Acceleration.Y, 20, false) : "");
            GZ.Text = (aAcceleration != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Acceleration, aAcceleration.Acceleration.Z, 20, false) : "");
        }

        #endregion Public Methods

        #region Private Methods

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            double x, y, z, multiplier;

            x = 0;
            // A box that does not parse, including an empty one, gives 0 for that component.
            double.TryParse(GX.Text, out x);

            y = 0;
            double.TryParse(GY.Text, out y);

            z = 0;
            double.TryParse(GZ.Text, out z);

            // Each component is scaled by the model's acceleration multiplier, so with a
            // multiplier of 2 an entry of 3 becomes 6.
            multiplier = m_Model.Units.GetUnitMultiplier(UNIT.Acceleration);
            x *= multiplier;
            y *= multiplier;
            z *= multiplier;

            StaticAcceleration acceleration = new StaticAcceleration(-1, new Vector3D(x, y, z));

            // Commit the new acceleration
            m_ViewModel.CreateAcceleration(acceleration);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.RemoveAcceleration();
        }
        #endregion Private Methods
    }
}
