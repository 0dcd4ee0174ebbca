using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.Treeview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    public partial class SpecificationPage : Page
    {
        /// <summary>
        /// Dispatches a combo box change by comparing the row kind against localized strings; w
        /// selects which column of that row changed, and unknown values of w fall through with no
        /// effect.
        /// </summary>
        private void SelectCode(ExtendedTreeviewItem i, ComboBox m, string s, int w)
        {
            // Events raised while the page is still being populated are ignored, so the initial
            // filling of combo boxes never triggers a save.
            if (!m_ProccesorInstance || s == null)
                return;

            if (s == MethodDispatcher.AddEvent(1392))
            {
                // The tee row keeps the item in Tag and the owning tee in Tag2; both are needed
                // because dimension lookup uses the tee's DN together with the item's DN.
                SpecificationTeeItem teeItem = (SpecificationTeeItem)((FrameworkElement)i).Tag;
                SpecificationTee tee = (SpecificationTee)i.Tag2;
                if (w == 1)
                {
                    // The selected index maps directly onto TeeType, so the combo entries must
                    // stay in enum order.
                    teeItem.Type = (TeeType)m.SelectedIndex;
                    // Properties are reset before SetupCode so that a non-welding type keeps its
                    // defaults instead of stale welding lengths.
                    teeItem.InitProperties();
                    SetupCode(tee, teeItem);
                    _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                    PrintCode(_IssuerInstance);
                }
                else if (w == 5)
                {
                    teeItem.ThicknessType = m.SelectedIndex;
                    _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                }
            }
            else if (s == MethodDispatcher.AddEvent(1352))
            {
                SpecificationPipe pipe = (SpecificationPipe)((FrameworkElement)i).Tag;
                switch (w)
                {
                    case 1:
                        // Changing the size class reloads thickness, outside diameter and linear
                        // mass from the pipe library, so bend thickness is overwritten as well.
                        pipe.PN = (string)m.SelectedItem;
                        // Requires a loaded pipe library; with no library selected the manager is
                        // null.
                        Core.PipeModel pipeModelByNameAndSchedule = m_ManagerInstance.GetPipeModelByNameAndSchedule(pipe.DN, pipe.PN);
                        pipe.BendThickness = pipeModelByNameAndSchedule.Thickness;
                        pipe.Diameter = pipeModelByNameAndSchedule.OutsideDiameter;
                        pipe.Thickness = pipeModelByNameAndSchedule.Thickness;
                        pipe.TotalMass = pipeModelByNameAndSchedule.LinearMass;
                        // Recalculation runs before saving so the stored specification holds the
                        // derived values.
                        ChangeCode();
                        _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                        PrintCode(_IssuerInstance);
                        break;
                    case 2:
                        pipe.Material = (string)m.SelectedItem;
                        ChangeCode();
                        _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                        PrintCode(_IssuerInstance);
                        break;
                    case 3:
                        pipe.Connection = ConnectionHelper.GetConnectionTypeFromString(serializerInstance, (string)m.SelectedItem);
                        _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                        PrintCode(_IssuerInstance);
                        break;
                    case 5:
                        pipe.LongWeldType = (LongWeldType)m.SelectedIndex;
                        _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                        PrintCode(_IssuerInstance);
                        break;
                    // Ovalization shape only saves; the display is not refreshed for this column.
                    case 11:
                        pipe.OutOfRoundnessShape = (OvalizationOption)m.SelectedIndex;
                        _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                        break;
                }
            }
            else if (s == MethodDispatcher.AddEvent(1404))
            {
                SpecificationFlange flange = (SpecificationFlange)((FrameworkElement)i).Tag;
                if (w == 1)
                {
                    flange.PN = (string)m.SelectedItem;
                    ChangeCode();
                    _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                    PrintCode(_IssuerInstance);
                }
                else if (w == 2)
                {
                    flange.Type = CommonMethods.ConvertStringToFlangeType((string)m.SelectedItem);
                    ChangeCode();
                    _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                    PrintCode(_IssuerInstance);
                }
            }
            else if (s == MethodDispatcher.AddEvent(1332))
            {
                // Index 0 is the "no library" entry; choosing it clears the name and drops the
                // loaded material library.
                if (m.SelectedIndex > 0)
                {
                    m_ParamsInstance.MaterialLibrary = (string)m.SelectedItem;
                    taskInstance = MaterialLibraryViewModel.LoadLibrary(_CollectionInstance.GetMaterialDirectory(), m_ParamsInstance.MaterialLibrary);
                }
                else
                {
                    m_ParamsInstance.MaterialLibrary = "";
                    taskInstance = null;
                }
                _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
            }
            else if (s == MethodDispatcher.AddEvent(1336))
            {
                if (m.SelectedIndex > 0)
                {
                    m_ParamsInstance.PipeLibrary = (string)m.SelectedItem;
                    // Replacing the pipe library replaces the manager used for every later
                    // dimension lookup.
                    m_ManagerInstance = PipingLibraryViewModel.LoadLibrary(m_AttrInstance.GetPipingDirectory(), m_ParamsInstance.PipeLibrary);
                }
                else
                {
                    m_ParamsInstance.PipeLibrary = "";
                    m_ManagerInstance = null;
                }
                _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
            }
            else if (s == MethodDispatcher.AddEvent(1312))
            {
                m_ParamsInstance.Code = (char)((ComboBoxItem)m.SelectedItem).Tag;
                // Editions belong to a code, so switching code resets the edition to 0 rather than
                // keeping one that may not exist for the new code.
                m_ParamsInstance.Edition = 0;
                _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                PrintCode(_IssuerInstance);
            }
            else if (s == MethodDispatcher.AddEvent(1316))
            {
                m_ParamsInstance.Edition = (int)((ComboBoxItem)m.SelectedItem).Tag;
                _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                PrintCode(_IssuerInstance);
            }
            else if (s == MethodDispatcher.AddEvent(68))
            {
                // Index 0 is imperial and any other index is metric.
                UNITSYSTEM unitSystem = ((m.SelectedIndex == 0) ? UNITSYSTEM.IMPERIAL : UNITSYSTEM.METRIC);
                // Reselecting the current system does nothing, which also stops the revert below
                // from asking again.
                if (unitSystem == m_ParamsInstance.Units)
                    return;

                if (MessageBox.Show(MethodDispatcher.AddEvent(260), MethodDispatcher.AddEvent(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    m_ParamsInstance.Units = unitSystem;
                    _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                    // Units are rebuilt after the save so the display converts with the new
                    // system.
                    m_CallbackInstance.Units = new Units(m_ParamsInstance.Units);
                    PrintCode(_IssuerInstance);
                }
                else
                {
                    // On refusal the combo is set back to the stored system; this raises another
                    // change that returns at the equality check above.
                    m.SelectedIndex = m_ParamsInstance.Units == UNITSYSTEM.METRIC ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Handles the add-pipe and delete-pipe buttons.
        /// </summary>
        private void FindCode(ExtendedTreeviewItem i, Button m, string s, int w)
        {
            if (s == MethodDispatcher.AddEvent(1340))
            {
                // Both libraries must exist, since the new pipe needs a material and dimensions
                // from the pipe library.
                if (!m_AttrInstance.LibraryExists(m_ParamsInstance.PipeLibrary) || !_CollectionInstance.LibraryExists(m_ParamsInstance.MaterialLibrary))
                {
                    MessageBox.Show(MethodDispatcher.AddEvent(1664));
                    return;
                }

                string materialOfLastPipe = m_ParamsInstance.GetMaterialOfLastPipe();
                // An empty specification takes the first material of the material library; if that
                // is empty too, no pipe is added.
                if (materialOfLastPipe == "")
                    materialOfLastPipe = taskInstance.GetDescriptionOfFirstMaterial();
                if (materialOfLastPipe == "")
                {
                    MessageBox.Show(MethodDispatcher.AddEvent(1660));
                    return;
                }

                List<string> diameters = new List<string>();
                foreach (Core.PipeGroupModel pipeGroup in m_ManagerInstance.PipeGroups)
                {
                    // Only diameter groups that contain at least one pipe are offered, because
                    // line 201 reads Pipes[0].
                    if (pipeGroup.Pipes.Count > 0)
                        diameters.Add(pipeGroup.DN);
                }
                if (diameters.Count <= 0)
                    return;

                int index = new ComboWindow().ShowModal(MethodDispatcher.AddEvent(264), MethodDispatcher.AddEvent(524), diameters, 0, MethodDispatcher.AddEvent(516), MethodDispatcher.AddEvent(520));
                // A negative index means the dialog was cancelled.
                if (index <= -1)
                    return;

                string selectedDN = diameters[index];
                SpecificationPipe pipe = m_ParamsInstance.AddPipe(selectedDN);
                pipe.PN = m_ManagerInstance.GetFirstPipeModelPNofGroup(selectedDN);
                pipe.Material = materialOfLastPipe;
                pipe.Connection = default(JointType);
                pipe.Mismatch = 0d;
                pipe.LongWeldType = default(LongWeldType);
                pipe.LongWeldMismatch = 0d;
                // Mass comes from the group's first pipe, while thickness and diameter come from
                // the model matching the chosen PN; these agree only if the first PN belongs to
                // that first pipe.
                pipe.TotalMass = m_ManagerInstance.PipeGroups.First(g => g.DN == selectedDN).Pipes[0].LinearMass;
                Core.PipeModel pipeModelByNameAndSchedule = m_ManagerInstance.GetPipeModelByNameAndSchedule(pipe.DN, pipe.PN);
                pipe.BendThickness = pipeModelByNameAndSchedule.Thickness;
                pipe.Diameter = pipeModelByNameAndSchedule.OutsideDiameter;
                pipe.Thickness = pipeModelByNameAndSchedule.Thickness;
                ChangeCode();
                _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                PrintCode(_IssuerInstance);
                // Once a pipe exists the library choices are locked, so pipes never refer to a
                // different library.
                publisherInstance.IsEnabled = false;
                _GetterInstance.IsEnabled = false;
            }
            else if (s == MethodDispatcher.AddEvent(1352))
            {
                if (MessageBox.Show(MethodDispatcher.AddEvent(1668), MethodDispatcher.AddEvent(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                SpecificationPipe pipe = (SpecificationPipe)((FrameworkElement)i).Tag;
                m_ParamsInstance.DeletePipe(pipe);
                ChangeCode();
                _ImporterInstance.SaveLibrary(_IssuerInstance, m_ParamsInstance);
                PrintCode(_IssuerInstance);
                // Library choices unlock again only when the last pipe is removed.
                publisherInstance.IsEnabled = m_ParamsInstance.Pipes.Count == 0;
                _GetterInstance.IsEnabled = m_ParamsInstance.Pipes.Count == 0;
            }
        }

        private void SetupCode(SpecificationTee i, SpecificationTeeItem m)
        {
            // Lengths and mass are copied only for welding tees that the pipe library defines for
            // this pair of diameters; otherwise the item keeps its current values.
            if (m.Type == TeeType.WELDING && m_ManagerInstance.WeldingTeeExists(i.DN, m.DN, out var cl, out var bL, out var mass))
            {
                m.CollectorLength = cl;
                m.BranchLength = bL;
                m.Mass = mass;
            }
        }
    }
}
