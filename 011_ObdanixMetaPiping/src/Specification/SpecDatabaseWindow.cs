/*
 * Fills the combo-box editor of a tree row with the choices for one editable cell, and selects the
 * value the row's model holds now. The branch is chosen by comparing the property name with
 * MethodDispatcher.HiddenString results, and for pipe and beam rows also by column. Each branch
 * casts item.Tag to the model type it expects, so the tag must match the property name. Some
 * branches write a default back into the model as well as showing it.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        /// <summary>
        /// Fills the combo box of a tree row with the choices of the edited column and selects the current value.
        /// </summary>
        private void InitComboBox(ExtendedTreeviewItem item, ComboBox comboBox, string propertyName, int column)
        {
            // Resetting first lets one combo box be reused: earlier items would otherwise pile up,
            // and a box disabled by the long-weld branch would stay disabled.
            comboBox.Items.Clear();
            comboBox.IsEnabled = true;

            if (propertyName == MethodDispatcher.HiddenString(2988))
            {
                SpecificationPipe pipe = (SpecificationPipe)item.Tag;
                MaterialModel pipeMaterial;

                // Columns not listed here, such as 4 or 6, leave the box empty and enabled.
                switch (column)
                {
                    case 1:
                        // The pressure classes offered depend on pipe.DN, so a pipe only sees the
                        // classes of its own group.
                        foreach (string pressureClass in m_PipingLibrary.GetAllPNOfGroup(pipe.DN))
                        {
                            comboBox.Items.Add(pressureClass);
                        }
                        // If the stored value is not among the items, WPF leaves nothing selected.
                        comboBox.SelectedItem = pipe.PN;
                        break;

                    case 2:
                        foreach (string description in m_MaterialLibrary.GetAllMaterialDescriptions())
                        {
                            comboBox.Items.Add(description);
                        }
                        comboBox.SelectedItem = pipe.Material;
                        break;

                    case 3:
                        // The connection choices depend on the family of the pipe's material. An
                        // unknown material description ends the method with the box left empty.
                        pipeMaterial = m_MaterialLibrary.GetMaterialByDescription(pipe.Material);
                        if (pipeMaterial == null)
                        {
                            return;
                        }
                        foreach (string connectionText in ConnectionHelper.GetConnectionTypeTexts(m_Application, pipeMaterial.GetFamily(), false))
                        {
                            comboBox.Items.Add(connectionText);
                        }
                        comboBox.SelectedItem = ConnectionHelper.GetConnectionTypeString(m_Application, pipe.Connection);
                        // A stored connection with no matching text falls back to Welded, and the
                        // pipe model itself is changed to match, not only the display.
                        if (comboBox.SelectedItem == null)
                        {
                            comboBox.SelectedItem = ConnectionHelper.GetConnectionTypeString(m_Application, JointType.Welded);
                            pipe.Connection = JointType.Welded;
                        }
                        break;

                    case 5:
                        pipeMaterial = m_MaterialLibrary.GetMaterialByDescription(pipe.Material);
                        if (pipeMaterial == null)
                        {
                            return;
                        }
                        // HDPE and GRP pipes get no long weld: the model is forced to None and the
                        // box is disabled. It is still filled, so the reset value shows.
                        if (pipeMaterial.GetFamily() == MaterialFamily.HDPE || pipeMaterial.GetFamily() == MaterialFamily.GRP)
                        {
                            pipe.LongWeldType = LongWeldType.None;
                            comboBox.IsEnabled = false;
                        }
                        comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1624)));
                        comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1628)));
                        comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1632)));
                        // The enum value is used as the index, so the order of the three items
                        // added above must follow the LongWeldType order.
                        comboBox.SelectedIndex = (int)pipe.LongWeldType;
                        break;

                    case 11:
                        comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1636)));
                        comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1640)));
                        comboBox.Items.Add(m_Application.GetTranslated(MethodDispatcher.HiddenString(1644)));
                        // This uses the same index mapping, so the three items must follow the
                        // OutOfRoundnessShape order.
                        comboBox.SelectedIndex = (int)pipe.OutOfRoundnessShape;
                        break;
                }
            }
            else if (propertyName == MethodDispatcher.HiddenString(1772))
            {
                MaterialModel material = (MaterialModel)item.Tag;
                // The material type is first turned into a combo index, then CommonMethods fills
                // the box and selects that index.
                CommonMethods.OnInitComboBox(CommonMethods.TransforMaterialTypeToComboIndex((int)material.MaterialType), comboBox, propertyName, 0);
            }
            else if (propertyName == MethodDispatcher.HiddenString(2168))
            {
                MaterialModel material = (MaterialModel)item.Tag;
                comboBox.Items.Add(MethodDispatcher.HiddenString(2244));
                comboBox.Items.Add(MethodDispatcher.HiddenString(2248));
                comboBox.Items.Add(MethodDispatcher.HiddenString(2252));
                // ThermalExpansionOption is used directly as the index, so only values 0 to 2
                // select one of the three fixed items.
                comboBox.SelectedIndex = material.ThermalExpansionOption;
            }
            else if (propertyName == MethodDispatcher.HiddenString(2160))
            {
                MaterialModel material = (MaterialModel)item.Tag;
                foreach (string specDescription in HDPEMaterial.SupportedSpecDescriptions)
                {
                    comboBox.Items.Add(specDescription);
                }
                // The stored id is looked up in the id list but selects from the description list,
                // so both lists must share one order.
                comboBox.SelectedIndex = HDPEMaterial.SupportedSpecIDs.IndexOf(material.HDPE_Spec);
            }
            else if (propertyName == MethodDispatcher.HiddenString(2992))
            {
                MaterialModel material = (MaterialModel)item.Tag;
                foreach (string specDescription in RCCMRxMaterial.SupportedSpecDescriptions)
                {
                    comboBox.Items.Add(specDescription);
                }
                // An empty spec is replaced in the model by the id for combo index 0, so the first
                // entry is both shown and stored.
                if (material.RCCMRx_Spec == "")
                {
                    material.RCCMRx_Spec = CommonMethods.ComboIndexToRCCMRxSpecId(0);
                }
                comboBox.SelectedIndex = CommonMethods.RCCMRxSpecIdToComboIndex(material.RCCMRx_Spec);
            }
            else if (propertyName == MethodDispatcher.HiddenString(3016))
            {
                BeamSpecificationModel beam = (BeamSpecificationModel)item.Tag;

                // Beam rows only offer choices in columns 1 (section) and 2 (material). Any other
                // column leaves the box empty.
                if (column == 1)
                {
                    foreach (string sectionDescription in m_SectionLibrary.GetAllSectionDescriptions())
                    {
                        comboBox.Items.Add(sectionDescription);
                    }
                    comboBox.SelectedItem = beam.SectionName;
                }
                else if (column == 2)
                {
                    foreach (string description in m_MaterialLibrary.GetAllMaterialDescriptions())
                    {
                        comboBox.Items.Add(description);
                    }
                    comboBox.SelectedItem = beam.MaterialName;
                }
            }
        }
    }
}
