using Obdanix.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.Treeview;
using System;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for FastenerPropertiesPage.xaml
    /// </summary>
    public partial class FastenerPropertiesPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Fills one combo box according to the key. Every control starts with the page's
        /// editable state, though the unit-system box is then always disabled.
        /// </summary>
        private void InitComboBox(ExtendedTreeviewItem item, System.Windows.Controls.ComboBox comboBox, string key
            , int index)
        {
            comboBox.IsEnabled = m_IsEditable;
            comboBox.Items.Clear();

            if (key == MethodDispatcher.HiddenString(64))
            {
                string selectedKey = "";
                foreach (var entry in m_FastenerTypes)
                {
                    comboBox.Items.Add(entry.Key);

                    // If no entry's value matches the fastener's type, selectedKey stays empty and the box
                    // shows no selection; with several matches the last key wins.
                    if (m_FastenerModel.fastener.Type == entry.Value)
                    {
                        selectedKey = entry.Key;
                    }
                }

                comboBox.SelectedItem = selectedKey;
            }
            else if (key == MethodDispatcher.HiddenString(68))
            {
                CommonMethods.OnInitComboBox((int)m_UserUnits, comboBox, key, index);

                // Every unit system other than METRIC maps to ENGLISH, so the Units object is only
                // ever built for one of these two.
                UNITSYSTEM units;
                if (m_UserUnits == UNITSYSTEM.METRIC)
                {
                    units = UNITSYSTEM.METRIC;
                }
                else
                {
                    units = UNITSYSTEM.ENGLISH;
                }

                m_Model.Units = new Units(units);
                comboBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets up a check box from the fastener data according to the key.
        /// </summary>
        private void InitCheckBox(ExtendedTreeviewItem item, System.Windows.Controls.CheckBox checkBox, string key
            , int index)
        {
            bool isChecked;
            checkBox.IsEnabled = m_IsEditable;

            if (key == MethodDispatcher.HiddenString(664))
            {
                checkBox.Content = m_Application.GetTranslated(MethodDispatcher.HiddenString(1228));
                // Checked only when all five uncracked values equal their cracked counterparts;
                // any single difference leaves the box unchecked.
                isChecked = m_FastenerModel.fastener.SUcr == m_FastenerModel.fastener.SCr && 
                    m_FastenerModel.fastener.SminUcr == m_FastenerModel.fastener.SminCr && 
                    m_FastenerModel.fastener.HminUcr == m_FastenerModel.fastener.HminCr && 
                    m_FastenerModel.fastener.CminUcr == m_FastenerModel.fastener.CminCr && 
                    m_FastenerModel.fastener.CUcr == m_FastenerModel.fastener.CCr;
                checkBox.IsChecked = isChecked;
            }
            else if (key == MethodDispatcher.HiddenString(784))
            {
                checkBox.Content = m_Application.GetTranslated(MethodDispatcher.HiddenString(1232));
                checkBox.IsChecked = m_FastenerModel.fastener.ConcreteThicknessDependence;
            }
        }
    }
}
