using System.Collections.Generic;
using System.Windows;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// The stiffener plates of an anchor plate, opened from the anchor-plate window: the plates are
    /// listed in the model's units, the user may remove some, and OK hands the list back.
    /// </summary>
    public partial class AnchorPlateStiffenerWindow : Window
    {
        private Model m_Model;
        private List<StiffenerPlate> m_StiffenerPlates = new List<StiffenerPlate>();

        public AnchorPlateStiffenerWindow()
        {
            InitializeComponent();
        }

        public bool ShowModal(IObdanixApplication aApplication, Model aModel, AnchorPlate aAnchorPlate, Beam aBeam, DrawController aDrawController)
        {
            m_Model = aModel;
            Title = aApplication.GetTranslated(Title);
            foreach (StiffenerPlate plate in aAnchorPlate.Stiffener.StiffenerPlates)
            {
                m_StiffenerPlates.Add(plate.DeepClone());
            }
            FillList();
            return ShowDialog() == true;
        }

        public List<StiffenerPlate> GetStiffenerPlates()
        {
            return m_StiffenerPlates;
        }

        private void FillList()
        {
            PlateList.Items.Clear();
            foreach (StiffenerPlate plate in m_StiffenerPlates)
            {
                PlateList.Items.Add(string.Join("  ",
                    m_Model.Units.ConvertFromMKSToString(UNIT.Diameter, plate.X1, 20, true),
                    m_Model.Units.ConvertFromMKSToString(UNIT.Diameter, plate.Y1, 20, true),
                    m_Model.Units.ConvertFromMKSToString(UNIT.Diameter, plate.X2, 20, true),
                    m_Model.Units.ConvertFromMKSToString(UNIT.Diameter, plate.Y2, 20, true),
                    m_Model.Units.ConvertFromMKSToString(UNIT.Diameter, plate.Thickness, 20, true),
                    m_Model.Units.ConvertFromMKSToString(UNIT.Diameter, plate.Height, 20, true)));
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (PlateList.SelectedIndex < 0)
                return;
            m_StiffenerPlates.RemoveAt(PlateList.SelectedIndex);
            FillList();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
