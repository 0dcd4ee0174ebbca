/*
 * Edits a restraint movement as three translations, three rotations and a local flag.
 * SetDesignModel must run first, because showing a non-null movement and Apply both convert
 * lengths through m_Model.Units. Translations go through the model's length unit in both
 * directions. Rotations are shown and parsed as plain numbers with no unit conversion. Apply
 * builds a new RestraintMovement for the view model, and Remove goes straight to the view model.
 */
namespace Obdanix.MetaPiping.Load
{
    using Obdanix.MetaPiping.Core;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;

    public partial class MovementPage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public MovementPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            m_ViewModel = aViewModel;
            m_TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(m_TitlePage);
        }

        private LoadTitlePage m_TitlePage;

        private LoadingViewModel m_ViewModel;

        /// <summary>
        /// Null until SetDesignModel runs; only the translation boxes need it.
        /// </summary>
        private Model m_Model;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDesignModel(Model aModel)
        {
            this.m_Model = aModel;
            // Translations take the model's length label, while the rotation boxes get a fixed
            // string from StateIdentifierWorker, matching their lack of unit conversion.
            this.DX.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
            this.DY.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
            this.DZ.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
            this.RX.ToolTip = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(684);
            this.RY.ToolTip = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(684);
            this.RZ.ToolTip = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(684);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTitleDescription(string aValue)
        {
            this.m_TitlePage.SetDescription(aValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMovement(RestraintMovement aMovement)
        {
            // Fills the boxes only when the check with argument 208 returns true. In that branch a
            // null movement clears them and unchecks LO without reading m_Model.
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(208))
            {
                this.LO.IsChecked = new bool?(aMovement?.Local ?? false);
                this.DX.Text = aMovement != null ? this.m_Model.Units.ConvertFromMKSToString(UNIT.Length, aMovement.Translation.X, 20, false) : "";
                this.DY.Text = aMovement != null ? this.m_Model.Units.ConvertFromMKSToString(UNIT.Length, aMovement.Translation.Y, 20, false) : "";
                this.DZ.Text = aMovement != null ? this.m_Model.Units.ConvertFromMKSToString(UNIT.Length, aMovement.Translation.Z, 20, false) : "";
                // Rotations are shown with plain ToString under the current culture, with no
                // conversion.
                this.RX.Text = aMovement != null ? aMovement.Rotation.X.ToString() : "";
                this.RY.Text = aMovement != null ? aMovement.Rotation.Y.ToString() : "";
                this.RZ.Text = aMovement != null ? aMovement.Rotation.Z.ToString() : "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Returns without creating anything when the check with argument 212 returns true.
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(212))
            {
                return;
            }

            // Translation text is taken in the model's length unit and converted back to MKS.
            double dx = this.m_Model.Units.ConvertToMKS(UNIT.Length, this.DX.Text);
            double dy = this.m_Model.Units.ConvertToMKS(UNIT.Length, this.DY.Text);
            double dz = this.m_Model.Units.ConvertToMKS(UNIT.Length, this.DZ.Text);
            // The success flag is ignored, so empty or unreadable text such as "abc" yields a
            // rotation of 0 rather than an error. Parsing uses the current culture, matching
            // ToString in SetMovement.
            double.TryParse(this.RX.Text, out double rx);
            double.TryParse(this.RY.Text, out double ry);
            double.TryParse(this.RZ.Text, out double rz);
            // Value throws InvalidOperationException if the checkbox reports null.
            bool local = this.LO.IsChecked.Value;
            // Built with -1 as the first constructor argument, followed by the two vectors and the
            // flag.
            RestraintMovement movement = new RestraintMovement(-1, new Vector3D(dx, dy, dz), new Vector3D(rx, ry, rz), local);
            this.m_ViewModel.CreateMovement(movement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removal is left to the view model, and the boxes are not cleared here.
            this.m_ViewModel.RemoveMovement();
        }
    }
}
