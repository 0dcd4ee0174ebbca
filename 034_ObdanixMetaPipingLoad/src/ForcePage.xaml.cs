/*
 * Edits one node load as three force and three moment components plus a local flag, in the model's
 * display units. SetDesignModel must run before any non-null load is shown and before Apply,
 * because both convert through m_Model.Units. SetForce turns stored MKS values into display text.
 * Apply reads the text back into MKS, builds a new NodeLoad and hands it to the view model. Remove
 * and local-flag changes go straight to the view model, and SetTitleDescription writes to the
 * embedded title page.
 */
namespace Obdanix.MetaPiping.Load
{
    using Obdanix.MetaPiping.Core;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;

    public partial class ForcePage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public ForcePage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            m_ViewModel = aViewModel;
            m_TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(m_TitlePage);
        }


        /// <summary>
        /// Created once in the constructor and shown in TitleFrame; SetTitleDescription writes
        /// through to it.
        /// </summary>
        private LoadTitlePage m_TitlePage;

        private LoadingViewModel m_ViewModel;

        /// <summary>
        /// Stays null until SetDesignModel runs; a non-null load in SetForce and every Apply read
        /// its Units.
        /// </summary>
        private Model m_Model;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDesignModel(Model aModel)
        {
            m_Model = aModel;
            // Each kind of value fetches its unit label once and copies it to the Y and Z boxes,
            // so all force boxes share one label and all moment boxes share another.
            FX.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Force);
            FY.ToolTip = FX.ToolTip;
            FZ.ToolTip = FX.ToolTip;
            MX.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Moment);
            MY.ToolTip = MX.ToolTip;
            MZ.ToolTip = MX.ToolTip;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTitleDescription(string aValue)
        {
            this.m_TitlePage.SetDescription(aValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetForce(NodeLoad aForce)
        {
            // When the check with argument 196 returns true, all fields stay as they were.
            // Otherwise a null load clears the six boxes and unchecks LO, and the ternaries never
            // read m_Model in that case.
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(196))
            {
                return;
            }

            this.LO.IsChecked = new bool?(aForce?.Local ?? false);
            // Each component goes from MKS to the model's display unit with the same trailing
            // arguments, so all six boxes are formatted alike.
            this.FX.Text = aForce != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Force, aForce.Force.X, 20, false) : "";
            this.FY.Text = aForce != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Force, aForce.Force.Y, 20, false) : "";
            this.FZ.Text = aForce != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Force, aForce.Force.Z, 20, false) : "";
            this.MX.Text = aForce != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Moment, aForce.Moment.X, 20, false) : "";
            this.MY.Text = aForce != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Moment, aForce.Moment.Y, 20, false) : "";
            this.MZ.Text = aForce != null ? m_Model.Units.ConvertFromMKSToString(UNIT.Moment, aForce.Moment.Z, 20, false) : "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Proceeds only when the check with argument 200 returns true.
            if (!Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(200))
            {
                return;
            }

            // Text is read as a value in the model's display units and converted back to MKS, the
            // reverse of the conversion SetForce uses.
            double fx = m_Model.Units.ConvertToMKS(UNIT.Force, FX.Text);
            double fy = m_Model.Units.ConvertToMKS(UNIT.Force, FY.Text);
            double fz = m_Model.Units.ConvertToMKS(UNIT.Force, FZ.Text);
            double mx = m_Model.Units.ConvertToMKS(UNIT.Moment, MX.Text);
            double my = m_Model.Units.ConvertToMKS(UNIT.Moment, MY.Text);
            double mz = m_Model.Units.ConvertToMKS(UNIT.Moment, MZ.Text);
            // Value throws InvalidOperationException if the checkbox reports null, as a
            // three-state box can.
            bool local = LO.IsChecked.Value;
            NodeLoad force = new NodeLoad
            {
                Local = local,
                Force = new Vector3D(fx, fy, fz),
                Moment = new Vector3D(mx, my, mz)
            };
            // The view model receives a freshly built load; this page keeps no reference to it.
            m_ViewModel.CreateForce(force);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removal is left to the view model, and the boxes are not cleared here.
            this.m_ViewModel.RemoveForce();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeLocal(object sender, RoutedEventArgs e)
        {
            // Only signals that the flag changed; the checkbox state is not passed, and Apply
            // reads LO on its own.
            this.m_ViewModel.ChangeLocalForce();
        }
    }
}
