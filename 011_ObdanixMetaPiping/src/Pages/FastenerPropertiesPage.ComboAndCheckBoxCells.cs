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
        /// Fills one combo box according to the key s. Every control starts with the page's
        /// editable state, though the unit-system box is then always disabled.
        /// </summary>
        private void InitComboBox(ExtendedTreeviewItem i, System.Windows.Controls.ComboBox m, string s
            , int w)
        {
            m.IsEnabled = m_IsEditable;
            m.Items.Clear();

            if (s == MethodDispatcher.AddEvent(64))
            {
                string n = "";
                foreach (var a in m_FastenerTypes)
                {
                    m.Items.Add(a.Key);

                    // If no entry's value matches the fastener's type, n stays empty and the box
                    // shows no selection; with several matches the last key wins.
                    if (m_FastenerModel.fastener.Type == a.Value)
                    {
                        n = a.Key;
                    }
                }

                m.SelectedItem = n;
            }
            else if (s == MethodDispatcher.AddEvent(68))
            {
                CommonMethods.OnInitComboBox((int)m_UserUnits, m, s, w);

                // Every unit system other than METRIC maps to ENGLISH, so the Units object is only
                // ever built for one of these two.
                UNITSYSTEM p;
                if (m_UserUnits == UNITSYSTEM.METRIC)
                {
                    p = UNITSYSTEM.METRIC;
                }
                else
                {
                    p = UNITSYSTEM.ENGLISH;
                }

                m_Model.Units = new Units(p);
                m.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets up a check box from the fastener data according to the key s.
        /// </summary>
        private void InitCheckBox(ExtendedTreeviewItem i, System.Windows.Controls.CheckBox m, string s
            , int w)
        {
            bool n;
            m.IsEnabled = m_IsEditable;

            if (s == MethodDispatcher.AddEvent(664))
            {
                m.Content = m_Application.GetTranslated(MethodDispatcher.AddEvent(1228));
                // Checked only when all five uncracked values equal their cracked counterparts;
                // any single difference leaves the box unchecked.
                n = m_FastenerModel.fastener.SUcr == m_FastenerModel.fastener.SCr && 
                    m_FastenerModel.fastener.SminUcr == m_FastenerModel.fastener.SminCr && 
                    m_FastenerModel.fastener.HminUcr == m_FastenerModel.fastener.HminCr && 
                    m_FastenerModel.fastener.CminUcr == m_FastenerModel.fastener.CminCr && 
                    m_FastenerModel.fastener.CUcr == m_FastenerModel.fastener.CCr;
                m.IsChecked = n;
            }
            else if (s == MethodDispatcher.AddEvent(784))
            {
                m.Content = m_Application.GetTranslated(MethodDispatcher.AddEvent(1232));
                m.IsChecked = m_FastenerModel.fastener.ConcreteThicknessDependence;
            }
        }
    }
}
