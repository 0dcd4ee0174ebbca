/*
 * Applies a drop-down change in the specification database window to the object in the tree item's
 * Tag: a SpecificationPipe, a MaterialModel or a BeamSpecificationModel. The key string picks the
 * object kind, and for pipes and beams the column picks the property. The selected text or index
 * is written into that object, and most branches then call RefreshAllTrees(0). The shared flags
 * m_HandlersEnabled and m_IsModified decide whether the change is applied and record that it was.
 * A pipe's schedule change also pulls its dimensions from m_PipingLibrary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Chart;
using Obdanix.SDK;
using Obdanix.Treeview;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using Obdanix.Lists;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SpecDatabaseWindow.xaml
    /// </summary>
    public partial class SpecDatabaseWindow : Window
    {
        #region Events
        /// <summary>
        /// Applies a drop-down change to the tree item's tagged entry. key selects the entry kind and
        /// column selects the edited column; an unmatched key or column leaves the entry unchanged.
        /// </summary>
        private void ComboBoxChanged(ExtendedTreeviewItem item, ComboBox comboBox, string key, int column)
        {
            // Nothing happens, and m_IsModified is left unchanged, when
            // MethodDispatcher.DeleteEvent(696) returns false.
            if (!MethodDispatcher.DeleteEvent(696))
                return;

            // While m_HandlersEnabled is false, selection changes are ignored, so they don't mark
            // the window modified.
            if (!m_HandlersEnabled)
                return;

            // This is set before key is checked, so an unmatched key or column, such as pipe
            // column 4, still marks the window modified.
            m_IsModified = true;

            if (key == MethodDispatcher.HiddenString(2988))
            {
                // The cast expects a SpecificationPipe in the Tag for this key; any other type
                // throws InvalidCastException.
                SpecificationPipe tag = (SpecificationPipe)item.Tag;
                switch (column)
                {
                    case 1:
                        {
                            // PN is stored before ListMapper runs, so the pipe keeps the new value
                            // whichever path follows.
                            tag.PN = (string)comboBox.SelectedItem;
                            // When ListMapper returns true, the library lookup is skipped, and the
                            // trees refresh only if InvokeMapper also returns true.
                            if (ListMapper())
                            {
                                if (InvokeMapper())
                                    RefreshAllTrees(0);
                                return;
                            }

                            // The model is found by the pipe's current DN and the new PN. Its
                            // thickness fills both BendThickness and Thickness.
                            PipeModel t3 = this.m_PipingLibrary.GetPipeModelByNameAndSchedule(tag.DN, tag.PN);
                            tag.BendThickness = t3.Thickness;
                            tag.Diameter = t3.OutsideDiameter;
                            tag.Thickness = t3.Thickness;
                            tag.TotalMass = t3.LinearMass;
                            // The description is the DN, a fixed separator string and the PN,
                            // joined in that order.
                            tag.Description = tag.DN + MethodDispatcher.HiddenString(448) + tag.PN;
                            RefreshAllTrees(0);
                            return;
                        }
                    case 2:
                        tag.Material = (string)comboBox.SelectedItem;
                        RefreshAllTrees(0);
                        return;
                    case 3:
                        // The connection type is parsed from the selected text, not from the
                        // index.
                        tag.Connection = ConnectionHelper.GetConnectionTypeFromString(m_Application, (string)comboBox.SelectedItem);
                        RefreshAllTrees(0);
                        return;
                    case 4:
                        return;
                    case 5:
                        // The raw SelectedIndex is cast to LongWeldType, so the combo's item order
                        // must match the enum's values.
                        tag.LongWeldType = (LongWeldType)comboBox.SelectedIndex;
                        RefreshAllTrees(0);
                        return;
                    case 11:
                        {
                            // When FindPipeGroup returns a list, the shape goes to every pipe in it
                            // and is saved through RefreshSpecificationControls. Otherwise only this pipe is set.
                            IList<SpecificationPipe> specificationPipeList = FindPipeGroup(tag);
                            if (specificationPipeList != null)
                            {
                                foreach (SpecificationPipe specificationPipe in specificationPipeList)
                                    specificationPipe.OutOfRoundnessShape = (OvalizationOption)comboBox.SelectedIndex;
                                this.RefreshSpecificationControls();
                                return;
                            }
                            // A single pipe runs InvokeMapper instead of RefreshAllTrees.
                            tag.OutOfRoundnessShape = (OvalizationOption)comboBox.SelectedIndex;
                            InvokeMapper();
                            return;
                        }
                }
                return;
            }

            if (key == MethodDispatcher.HiddenString(1772))
            {
                ((MaterialModel)item.Tag).MaterialType = (MaterialType)CommonMethods.TransforComboIndexToMaterialType(comboBox.SelectedIndex);
                return;
            }

            if (key == MethodDispatcher.HiddenString(2168))
            {
                ((MaterialModel)item.Tag).ThermalExpansionOption = comboBox.SelectedIndex;
                RefreshAllTrees(0);
                return;
            }

            if (key == MethodDispatcher.HiddenString(2160))
            {
                ((MaterialModel)item.Tag).HDPE_Spec = HDPEMaterial.SupportedSpecIDs[comboBox.SelectedIndex];
                RefreshAllTrees(0);
                return;
            }

            // Runs for every key value not handled above, including when no branch below matches.
            ListMapper();

            if (key == MethodDispatcher.HiddenString(2992))
            {
                ((MaterialModel)item.Tag).RCCMRx_Spec = CommonMethods.ComboIndexToRCCMRxSpecId(comboBox.SelectedIndex);
                RefreshAllTrees(0);
                return;
            }

            if (key == MethodDispatcher.HiddenString(3016))
            {
                BeamSpecificationModel beam = (BeamSpecificationModel)item.Tag;
                // Columns other than 1 and 2 fall through. The method then ends with only
                // m_IsModified set and ListMapper called.
                switch (column)
                {
                    case 1:
                        // Beam edits return without calling RefreshAllTrees.
                        beam.SectionName = (string)comboBox.SelectedItem;
                        return;
                    case 2:
                        beam.MaterialName = (string)comboBox.SelectedItem;
                        return;
                }
            }
        }
        #endregion
    }
}
