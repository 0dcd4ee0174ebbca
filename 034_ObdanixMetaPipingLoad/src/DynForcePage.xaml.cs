/*
 * Edits one dynamic nodal load (three force and three moment components, each group tied to a
 * function list entry) and passes it to the loading view model. SetDesignModel supplies the units
 * used to show stored MKS values and to parse typed text, so it must run before SetForce or Apply.
 * SetTHFEvent fills both function lists before SetForce selects entries by stored index.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for DynForcePage.xaml
    /// </summary>
    public partial class DynForcePage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public DynForcePage(LoadingViewModel aViewModel) : this()
        {
            m_ViewModel = aViewModel;
            // The chained parameterless constructor has already run InitializeComponent, so
            // TitleFrame exists here.
            TitleFrame.Navigate(m_TitlePage);
        }

        LoadTitlePage m_TitlePage = new LoadTitlePage();
        LoadingViewModel m_ViewModel;
        /// <summary>
        /// Set only by SetDesignModel; SetForce and btnApply_Click read its Units without a null
        /// check.
        /// </summary>
        Model m_Model;

        public DynForcePage()
        {
            InitializeComponent();
        }

        public void SetDesignModel(Model aModel)
        {
            m_Model = aModel;
            // The Y and Z boxes reuse the X tooltip, so all three force boxes show the same unit
            // label.
            FX.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Force);
            FY.ToolTip = FX.ToolTip;
            FZ.ToolTip = FX.ToolTip;
            MX.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Moment);
            MY.ToolTip = MX.ToolTip;
            MZ.ToolTip = MX.ToolTip;
        }

        public void SetTHFEvent(THFEvent aTHFEvent)
        {
            // The lists are cleared first so that calling this again for another event does not
            // append duplicate entries.
            ForceFunction.Items.Clear();
            MomentFunction.Items.Clear();
            // "Nodal" sits at index 0, so event function i lands at index i+1. With two functions
            // the list is Nodal, F1, F2, and choosing F2 stores 2.
            ForceFunction.Items.Add("Nodal");
            MomentFunction.Items.Add("Nodal");
            for (int i = 0; i < aTHFEvent.NbFunctions; i++)
            {
                ForceFunction.Items.Add(aTHFEvent.FunctionIDs[i]);
                MomentFunction.Items.Add(aTHFEvent.FunctionIDs[i]);
            }
        }

        public void SetTitleDescription(string aValue)
        {
            m_TitlePage.SetDescription(aValue);
        }

        public void SetForce(DynamicNodeLoad aForce)
        {
            // A null load blanks all six boxes instead of showing zeros.
            FX.Text = ((aForce != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Force, aForce.Force.X, 20, false) : "");
            FY.Text = ((aForce != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Force, aForce.Force.Y, 20, false) : "");
            FZ.Text = ((aForce != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Force, aForce.Force.Z, 20, false) : "");
            MX.Text = ((aForce != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Moment, aForce.Moment.X, 20, false) : "");
            MY.Text = ((aForce != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Moment, aForce.Moment.Y, 20, false) : "");
            MZ.Text = ((aForce != null) ? m_Model.Units.ConvertFromMKSToString(UNIT.Moment, aForce.Moment.Z, 20, false) : "");
            // -1 clears the selection. A stored index picks the same entry only if SetTHFEvent
            // filled the list from the same event.
            ForceFunction.SelectedIndex = ((aForce != null) ? aForce.ForceFunction : -1);
            MomentFunction.SelectedIndex = ((aForce != null) ? aForce.MomentFunction : -1);
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            double fx = m_Model.Units.ConvertToMKS(UNIT.Force, FX.Text);
            double fy = m_Model.Units.ConvertToMKS(UNIT.Force, FY.Text);
            double fz = m_Model.Units.ConvertToMKS(UNIT.Force, FZ.Text);
            double mx = m_Model.Units.ConvertToMKS(UNIT.Moment, MX.Text);
            double my = m_Model.Units.ConvertToMKS(UNIT.Moment, MY.Text);
            double mz = m_Model.Units.ConvertToMKS(UNIT.Moment, MZ.Text);

            // A nonzero component with no selection (-1) or with "Nodal" (0) is rejected; a
            // message is shown and no load is created.
            if ((fx != 0 || fy != 0 || fz != 0) && ForceFunction.SelectedIndex <= 0)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(380));
                return;
            }
            if ((mx != 0 || my != 0 || mz != 0) && MomentFunction.SelectedIndex <= 0)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(384));
                return;
            }
            // The selected indexes are stored as they are, so they can later be given back to
            // SetForce.
            DynamicNodeLoad aGen = new DynamicNodeLoad()
            {
                Force = new System.Windows.Media.Media3D.Vector3D(fx, fy, fz),
                Moment = new System.Windows.Media.Media3D.Vector3D(mx, my, mz),
                ForceFunction = ForceFunction.SelectedIndex,
                MomentFunction = MomentFunction.SelectedIndex
            };
            m_ViewModel.CreateDynForce(aGen);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.RemoveDynForce();
        }
    }
}
