/*
 * Handles combo box changes and button clicks from the specification tree view, and writes each
 * edit into the shared specification model. Both handlers compare the incoming key against strings
 * from MethodDispatcher.HiddenString to choose a branch. The edited pipe, flange or tee comes from
 * the tree item's Tag, and tees also use Tag2. A typical branch updates the model, calls
 * SyncFittingsWithPipes if pipes or flanges changed, saves through
 * _specificationLibraryViewModel.SaveLibrary under _currentLibraryName, and then calls
 * ShowSpecification to rebuild the view. Pipe dimensions and mass are copied from
 * _pipingLibraryModel, looked up by DN and PN.
 */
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
        /// Dispatches a combo box change by comparing the row kind against localized strings; column
        /// selects which column of that row changed, and unknown values of column fall through with no
        /// effect.
        /// </summary>
        private void ComboBoxChanged(ExtendedTreeviewItem item, ComboBox comboBox, string key, int column)
        {
            // The handler does nothing unless _isUpdating is true, and a null key returns before
            // any string comparison.
            if (!_isUpdating || key == null)
                return;

            if (key == MethodDispatcher.HiddenString(1392))
            {
                // The tee item comes from Tag and its parent tee from Tag2.
                // SetWeldingTeeDimensions needs both, because the welding lookup pairs the tee's
                // DN with the item's DN.
                SpecificationTeeItem teeItem = (SpecificationTeeItem)((FrameworkElement)item).Tag;
                SpecificationTee tee = (SpecificationTee)item.Tag2;
                if (column == 1)
                {
                    // The selected index is cast straight to TeeType, so the combo entries must
                    // follow the enum's order.
                    teeItem.Type = (TeeType)comboBox.SelectedIndex;
                    // Properties are reset before SetWeldingTeeDimensions so that a non-welding type keeps its
                    // defaults instead of stale welding lengths.
                    teeItem.InitProperties();
                    SetWeldingTeeDimensions(tee, teeItem);
                    _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                    ShowSpecification(_currentLibraryName);
                }
                else if (column == 5)
                {
                    // A thickness-type change is saved without redrawing the tree.
                    teeItem.ThicknessType = comboBox.SelectedIndex;
                    _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                }
            }
            else if (key == MethodDispatcher.HiddenString(1352))
            {
                SpecificationPipe pipe = (SpecificationPipe)((FrameworkElement)item).Tag;
                switch (column)
                {
                    case 1:
                        // Changing PN looks up the pipe model again by the existing DN and the new
                        // PN. Diameter, thickness and linear mass are overwritten from the
                        // library, and BendThickness is reset to the plain wall thickness.
                        pipe.PN = (string)comboBox.SelectedItem;
                        Core.PipeModel pipeModelByNameAndSchedule = _pipingLibraryModel.GetPipeModelByNameAndSchedule(pipe.DN, pipe.PN);
                        pipe.BendThickness = pipeModelByNameAndSchedule.Thickness;
                        pipe.Diameter = pipeModelByNameAndSchedule.OutsideDiameter;
                        pipe.Thickness = pipeModelByNameAndSchedule.Thickness;
                        pipe.TotalMass = pipeModelByNameAndSchedule.LinearMass;
                        // Fittings are synced before the save so that the saved file already holds
                        // fittings that match the new pipe values.
                        SyncFittingsWithPipes();
                        _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                        ShowSpecification(_currentLibraryName);
                        break;
                    case 2:
                        pipe.Material = (string)comboBox.SelectedItem;
                        SyncFittingsWithPipes();
                        _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                        ShowSpecification(_currentLibraryName);
                        break;
                    case 3:
                        // The connection type is parsed back from the displayed text, so the combo
                        // items must be strings that ConnectionHelper recognises.
                        pipe.Connection = ConnectionHelper.GetConnectionTypeFromString(_application, (string)comboBox.SelectedItem);
                        _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                        ShowSpecification(_currentLibraryName);
                        break;
                    case 5:
                        pipe.LongWeldType = (LongWeldType)comboBox.SelectedIndex;
                        _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                        ShowSpecification(_currentLibraryName);
                        break;
                    case 11:
                        // Column 11 saves without redrawing. Column values not listed in this
                        // switch change nothing and save nothing.
                        pipe.OutOfRoundnessShape = (OvalizationOption)comboBox.SelectedIndex;
                        _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(1404))
            {
                SpecificationFlange flange = (SpecificationFlange)((FrameworkElement)item).Tag;
                if (column == 1)
                {
                    flange.PN = (string)comboBox.SelectedItem;
                    SyncFittingsWithPipes();
                    _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                    ShowSpecification(_currentLibraryName);
                }
                else if (column == 2)
                {
                    // The flange type is converted from the combo's display text, not from its
                    // index.
                    flange.Type = CommonMethods.ConvertStringToFlangeType((string)comboBox.SelectedItem);
                    SyncFittingsWithPipes();
                    _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                    ShowSpecification(_currentLibraryName);
                }
            }
            else if (key == MethodDispatcher.HiddenString(1332))
            {
                // Index 0 means no library is chosen: the stored name becomes empty and the loaded
                // material model is dropped to null. Any higher index loads the named library from
                // the material directory.
                if (comboBox.SelectedIndex > 0)
                {
                    _specificationLibraryModel.MaterialLibrary = (string)comboBox.SelectedItem;
                    _materialLibraryModel = MaterialLibraryViewModel.LoadLibrary(_materialLibraryViewModel.GetMaterialDirectory(), _specificationLibraryModel.MaterialLibrary);
                }
                else
                {
                    _specificationLibraryModel.MaterialLibrary = "";
                    _materialLibraryModel = null;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == MethodDispatcher.HiddenString(1336))
            {
                // Same rule as the material library: index 0 clears the pipe library name and sets
                // _pipingLibraryModel to null, and a higher index loads the named library from the
                // piping directory.
                if (comboBox.SelectedIndex > 0)
                {
                    _specificationLibraryModel.PipeLibrary = (string)comboBox.SelectedItem;
                    _pipingLibraryModel = PipingLibraryViewModel.LoadLibrary(_pipingLibraryViewModel.GetPipingDirectory(), _specificationLibraryModel.PipeLibrary);
                }
                else
                {
                    _specificationLibraryModel.PipeLibrary = "";
                    _pipingLibraryModel = null;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == MethodDispatcher.HiddenString(1312))
            {
                // The code value is the char stored in the selected ComboBoxItem's Tag. Edition is
                // reset to 0 whenever the code changes, so the old edition choice is not kept.
                _specificationLibraryModel.Code = (char)((ComboBoxItem)comboBox.SelectedItem).Tag;
                _specificationLibraryModel.Edition = 0;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                ShowSpecification(_currentLibraryName);
            }
            else if (key == MethodDispatcher.HiddenString(1316))
            {
                // The edition is the int stored in the selected item's Tag.
                _specificationLibraryModel.Edition = (int)((ComboBoxItem)comboBox.SelectedItem).Tag;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                ShowSpecification(_currentLibraryName);
            }
            else if (key == MethodDispatcher.HiddenString(68))
            {
                // Index 0 maps to imperial and any other index to metric. Picking the system
                // already stored returns without a prompt.
                UNITSYSTEM unitSystem = ((comboBox.SelectedIndex == 0) ? UNITSYSTEM.IMPERIAL : UNITSYSTEM.METRIC);
                if (unitSystem == _specificationLibraryModel.Units)
                    return;

                // The switch happens only after a Yes answer. It then also replaces _model.Units
                // with a Units built from the new system before the view is rebuilt.
                if (MessageBox.Show(MethodDispatcher.HiddenString(260), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    _specificationLibraryModel.Units = unitSystem;
                    _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                    _model.Units = new Units(_specificationLibraryModel.Units);
                    ShowSpecification(_currentLibraryName);
                }
                else
                {
                    // On No, the combo goes back to the stored system (metric gives 1, imperial
                    // gives 0). If this assignment raises the change event again, the equal-units
                    // check above returns at once.
                    comboBox.SelectedIndex = _specificationLibraryModel.Units == UNITSYSTEM.METRIC ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// One key adds a new pipe row and the other deletes the clicked pipe. Any other key is
        /// ignored.
        /// </summary>
        private void ButtonClick(ExtendedTreeviewItem item, Button button, string key, int column)
        {
            if (key == MethodDispatcher.HiddenString(1340))
            {
                // Both the pipe library and the material library named in the specification must
                // exist before a pipe can be added.
                if (!_pipingLibraryViewModel.LibraryExists(_specificationLibraryModel.PipeLibrary) || !_materialLibraryViewModel.LibraryExists(_specificationLibraryModel.MaterialLibrary))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(1664));
                    return;
                }

                // The new pipe takes the material of the last pipe, or else the first material in
                // the material library. If both give an empty string, the add stops with a
                // message.
                string materialOfLastPipe = _specificationLibraryModel.GetMaterialOfLastPipe();
                if (materialOfLastPipe == "")
                    materialOfLastPipe = _materialLibraryModel.GetDescriptionOfFirstMaterial();
                if (materialOfLastPipe == "")
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(1660));
                    return;
                }

                List<string> diameters = new List<string>();
                // Only groups that hold at least one pipe are offered, so the chosen group has a
                // first pipe to read.
                foreach (Core.PipeGroupModel pipeGroup in _pipingLibraryModel.PipeGroups)
                {
                    if (pipeGroup.Pipes.Count > 0)
                        diameters.Add(pipeGroup.DN);
                }
                if (diameters.Count <= 0)
                    return;

                // ShowModal returns an index into diameters, with 0 preselected. A negative result
                // means the dialog was cancelled.
                int index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524), diameters, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));
                if (index <= -1)
                    return;

                string selectedDN = diameters[index];
                SpecificationPipe pipe = _specificationLibraryModel.AddPipe(selectedDN);
                // PN is the group's first pipe-model PN. Connection, weld type and both mismatches
                // go back to their defaults. Mass comes from the first group whose DN matches, and
                // the dimensions come from the model matching DN and PN.
                pipe.PN = _pipingLibraryModel.GetFirstPipeModelPNofGroup(selectedDN);
                pipe.Material = materialOfLastPipe;
                pipe.Connection = default(JointType);
                pipe.Mismatch = 0d;
                pipe.LongWeldType = default(LongWeldType);
                pipe.LongWeldMismatch = 0d;
                pipe.TotalMass = _pipingLibraryModel.PipeGroups.First(g => g.DN == selectedDN).Pipes[0].LinearMass;
                Core.PipeModel pipeModelByNameAndSchedule = _pipingLibraryModel.GetPipeModelByNameAndSchedule(pipe.DN, pipe.PN);
                pipe.BendThickness = pipeModelByNameAndSchedule.Thickness;
                pipe.Diameter = pipeModelByNameAndSchedule.OutsideDiameter;
                pipe.Thickness = pipeModelByNameAndSchedule.Thickness;
                SyncFittingsWithPipes();
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                ShowSpecification(_currentLibraryName);
                // Adding a pipe disables both combo boxes. Deleting a pipe re-enables them only
                // when no pipes remain, so they can change only while the specification has no
                // pipes.
                _fourthComboBox.IsEnabled = false;
                _fifthComboBox.IsEnabled = false;
            }
            else if (key == MethodDispatcher.HiddenString(1352))
            {
                // Any answer other than Yes leaves the specification untouched.
                if (MessageBox.Show(MethodDispatcher.HiddenString(1668), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                SpecificationPipe pipe = (SpecificationPipe)((FrameworkElement)item).Tag;
                _specificationLibraryModel.DeletePipe(pipe);
                SyncFittingsWithPipes();
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
                ShowSpecification(_currentLibraryName);
                _fourthComboBox.IsEnabled = _specificationLibraryModel.Pipes.Count == 0;
                _fifthComboBox.IsEnabled = _specificationLibraryModel.Pipes.Count == 0;
            }
        }

        private void SetWeldingTeeDimensions(SpecificationTee tee, SpecificationTeeItem teeItem)
        {
            // Lengths and mass are copied only for a WELDING tee that the library finds for this
            // collector DN and branch DN. Otherwise the item keeps the values it already had,
            // which are the defaults when InitProperties ran first.
            if (teeItem.Type == TeeType.WELDING && _pipingLibraryModel.WeldingTeeExists(tee.DN, teeItem.DN, out var cl, out var bL, out var mass))
            {
                teeItem.CollectorLength = cl;
                teeItem.BranchLength = bL;
                teeItem.Mass = mass;
            }
        }
    }
}
