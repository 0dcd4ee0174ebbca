/*
 * Runs the command behind a button clicked in one of the window's trees: specifications, pipe
 * groups, pipes, bends, reducers, welding tees, specification pipes, beams, sections, materials,
 * fatigue curves and soils. Each command is picked by comparing the key with a lookup string, and
 * most branches read the model object the row carries in its Tag (and sometimes its owner in
 * Tag2). Before changing anything, a branch checks that the change is allowed, asks the user to
 * pick or confirm, and stops early when they cancel. Once the library or model is changed, most
 * branches call RefreshAllTrees, and the specification-pipe commands then call BuildPipeGroups so
 * the trees show the new state.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using Obdanix.Treeview;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        // Treeview button event
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonClick(ExtendedTreeviewItem item, Button button, string key, int column)
        {
            // This method handles every tree button command. Each command is picked by comparing key
            // with a lookup string, and column chooses the variant inside a command. It returns without
            // any effect unless both guards pass.
            if (!MethodDispatcher.DeleteEvent(700))
                return;

            // When m_HandlersEnabled is false, clicks are ignored entirely, so m_IsModified is
            // left unchanged.
            if (!m_HandlersEnabled)
                return;

            // The flag is set before the null check on key, so a call with a null command still
            // leaves it set.
            m_IsModified = true;

            if (key == null)
                return;

            // Adds a specification library to the project. The library must not already be listed
            // in the project, and its units, code and edition must match the current calculation.
            // m_IsModified stays set even if the user cancels here or no branch matches the key.
            if (key == MethodDispatcher.HiddenString(2968))
            {
                // Exactly ten specifications is the limit this branch enforces. With ten already
                // listed, only a message is shown and nothing is added.
                if (m_Model.Specifications.Count == 10)
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3252));
                    return;
                }

                // Get the list of all specification file name in the library directory...
                List<string> _FileNames = m_SpecController.GetSpecificationLibrariesName();

                // Remove the specification that already user spec...
                if (_FileNames.Count > 0)
                {
                    // The loop walks the project list and removes from the separate file-name
                    // list, so the list being enumerated is never changed during the loop.
                    foreach (string _FileName in m_Model.Specifications)
                    {
                        if (!_FileNames.Contains(_FileName))
                            continue;

                        // Contains was checked just above, so Remove always finds the name. The
                        // Count guard only saves the loop when the directory listing is empty.
                        _FileNames.Remove(_FileName);
                    }
                }

                // The directory is read once here and combined with each remaining name below.
                string _SpecificationDBDirectory = m_SpecController.GetSpecificationLibrariesDirectory();

                // Remove the libraries that are not compatible with the current calculation...
                for (int _LibraryIndex = _FileNames.Count - 1; _LibraryIndex >= 0; _LibraryIndex--)
                {
                    // Builds the full path from the library directory, the listed name and a fixed
                    // suffix, then loads that file to test whether it fits.
                    string _FileName = System.IO.Path.Combine(_SpecificationDBDirectory, _FileNames[_LibraryIndex] + MethodDispatcher.HiddenString(1288));

                    SpecificationLibraryModel _Library = new SpecificationLibraryModel();
                    _Library.LoadFromFile(_FileName);

                    // Units are always compared. Code and edition are checked only when the model
                    // has a calculation code, so a model without one accepts any library whose
                    // units match.
                    bool _IsCompatible = _Library.Units == m_Model.Units.UnitSystem;

                    if (_IsCompatible && m_Model.CalculationCode != null)
                    {
                        // Both the code and the edition must be compatible. The && skips the
                        // edition check once the code check fails.
                        _IsCompatible = m_SpecController.AreCodesCompatibles(_Library.Code, ((BaseCode)m_Model.CalculationCode).Code)
                            && m_SpecController.AreEditionsCompatibles(_Library.Edition, ((BaseCode)m_Model.CalculationCode).Edition);
                    }

                    // The loop runs from the last index down so that removing an entry never
                    // shifts indices that are still to be visited. For example, with three names
                    // and index 2 removed, indices 0 and 1 keep their entries.
                    if (!_IsCompatible)
                        _FileNames.Remove(_FileNames[_LibraryIndex]);
                }

                // Every candidate was either already used or incompatible, so there is nothing to
                // offer.
                if (_FileNames.Count <= 0)
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3256));
                    return;
                }

                // Display select window...
                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(1728),
                    _FileNames, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                // A negative index means the selection window was left without a choice, and the
                // project stays unchanged.
                if (_Index <= -1)
                    return;

                // Refresh specification file name...
                m_Model.Specifications.Add(_FileNames[_Index]);

                // The chosen name is appended to the project list after the filtering above, so it
                // cannot duplicate an entry already in the project.
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2976))
            {
                // For specification rows the Tag holds the specification name as a string, not a
                // model object.
                string _Name = (string)((FrameworkElement)item).Tag;

                // column == 8 removes the specification from the project. Any other column reloads it from
                // the database instead, and that path does not refresh the tree.
                if (column == 8)
                {
                    // Specification already use...
                    if (m_SpecController.IsSpecificationNameUsed(_Name))
                    {
                        // A specification that is still in use cannot be removed. Only a message
                        // is shown.
                        MessageBox.Show(MethodDispatcher.HiddenString(3260));
                        return;
                    }

                    if (MessageBox.Show(MethodDispatcher.HiddenString(1304),
                        MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) !=
                        MessageBoxResult.Yes)
                        return;

                    // Removal happens only after the usage check and a Yes answer, in that order.
                    m_Model.Specifications.Remove(_Name);
                    RefreshAllTrees(0);
                }
                else
                {
                    // Reload specification from actual database...
                    if (MessageBox.Show(MethodDispatcher.HiddenString(3264),
                        MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) !=
                        MessageBoxResult.Yes)
                        return;

                    m_SpecController.ReloadSpecificationFromSettings(_Name);
                }
            }
            else if (key == MethodDispatcher.HiddenString(1340))
            {
                // Asks for the name of a new pipe group, starting from an empty text box.
                string _PipeGroupDenomination = new EditWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                    "", MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                // An empty entry ends the command without adding a group.
                if (!(_PipeGroupDenomination != ""))
                    return;

                // Names that already exist are rejected before AddPipeGroup, so each group name in
                // the piping library stays unique.
                if (m_PipingLibrary.PipeGroupNameExists(_PipeGroupDenomination, false))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2364));
                    return;
                }

                // Add new pipe groupe to registry...
                m_PipingLibrary.AddPipeGroup(_PipeGroupDenomination);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2296))
            {
                // For pipe group rows the Tag holds the PipeGroupModel itself. The new pipe is
                // added by the group, with no dialog.
                PipeGroupModel _PipeGroup = (PipeGroupModel)((FrameworkElement)item).Tag;

                // Add pipe to group...
                _PipeGroup.AddPipe();
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2292))
            {
                // Deleting a pipe group goes through two usage checks, both keyed on its DN,
                // before asking for confirmation.
                PipeGroupModel _PipeGroup = (PipeGroupModel)((FrameworkElement)item).Tag;

                // Check...
                if (m_PipingLibrary.PipeGroupNameUsed(_PipeGroup.DN))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2368));
                    return;
                }

                // The group is also kept while any specification in the specification library
                // still uses this pipe size.
                if (m_SpecificationLibrary.PipeSizeIsUsed(_PipeGroup.DN))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2372));
                    return;
                }

                if (MessageBox.Show(MethodDispatcher.HiddenString(2376),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                // The group is deleted only after both checks pass and the user answers Yes.
                m_PipingLibrary.DeletePipeGroup(_PipeGroup);
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(1352))
            {
                // For pipe rows the Tag holds the PipeModel, and Tag2 holds the PipeGroupModel
                // that owns it, which does the deletion below.
                PipeModel _Pipe = (PipeModel)((FrameworkElement)item).Tag;

                // A pipe is identified by its DN together with its PN, so a pipe referenced by a
                // specification cannot be deleted.
                bool _ScheduleIsUsed = m_SpecificationLibrary.ScheduleIsUsed(_Pipe.DN, _Pipe.PN);

                // Pipe is use...
                if (_ScheduleIsUsed)
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(2380));
                    return;
                }

                // After confirmation, the deletion is done by the owning group taken from Tag2,
                // not by the piping library.
                if (MessageBox.Show(MethodDispatcher.HiddenString(2384),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                ((PipeGroupModel)item.Tag2).DeletePipe(_Pipe);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(1356))
            {
                // Retrieve insertable piping group...
                List<string> _CompatiblePipeSizeList = new List<string>();

                // Only pipe sizes that do not yet have a bend are offered, so each size gets at
                // most one bend.
                foreach (PipeGroupModel _BendPipeGroup in m_PipingLibrary.PipeGroups)
                {
                    if (m_PipingLibrary.PipeBendNameExists(_BendPipeGroup.DN))
                        continue;

                    _CompatiblePipeSizeList.Add(_BendPipeGroup.DN);
                }

                // When every size already has a bend, the command ends quietly with no message.
                if (_CompatiblePipeSizeList.Count <= 0)
                    return;

                // Display select window (pipe size)...
                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                     _CompatiblePipeSizeList, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                if (_Index <= -1)
                    return;

                // The index comes from the filtered list, so it maps to the DN shown in the
                // selection window.
                m_PipingLibrary.AddPipeBend(_CompatiblePipeSizeList[_Index]);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(1364))
            {
                // Confirmation is asked before the bend is read from the Tag. Unlike pipe group
                // deletion, there is no usage check here.
                if (MessageBox.Show(MethodDispatcher.HiddenString(2388),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                PipeBend _PipeBend = (PipeBend)((FrameworkElement)item).Tag;

                m_PipingLibrary.DeletePipeBend(_PipeBend);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(1368))
            {
                // Reducer candidates are pipe sizes that have no reducer yet, excluding the size
                // FindSmallestPipeSize returns.
                List<string> _CompatiblePipeSizeList = new List<string>();

                // Find the smallest pipe size...
                string _SmallestSize = m_PipingLibrary.FindSmallestPipeSize();

                foreach (PipeGroupModel _PipeGroup in m_PipingLibrary.PipeGroups)
                {
                    if (m_PipingLibrary.PipeReducerNameExists(_PipeGroup.DN))
                        continue;

                    // Sizes are compared by name, so only the group whose DN equals the
                    // smallest-size name is skipped.
                    if (_PipeGroup.DN == _SmallestSize)
                        continue;

                    _CompatiblePipeSizeList.Add(_PipeGroup.DN);
                }

                // When no size qualifies, the command ends without a message.
                if (_CompatiblePipeSizeList.Count <= 0)
                    return;

                // Display select window (pipe size)...
                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                     _CompatiblePipeSizeList, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                if (_Index <= -1)
                    return;

                m_PipingLibrary.AddPipeReducer(_CompatiblePipeSizeList[_Index]);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2304))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2392),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                // For reducer rows the Tag holds the PipeReducer. It is removed from the piping
                // library as a whole.
                PipeReducer _PipeReducer = (PipeReducer)((FrameworkElement)item).Tag;

                m_PipingLibrary.DeletePipeReducer(_PipeReducer);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2308))
            {
                List<string> _CompatiblePipeSizeList = new List<string>();

                PipeReducer _PipeReducer = (PipeReducer)((FrameworkElement)item).Tag;
                // Subtracts 0.01 from the reducer's own diameter before asking for sizes, so the
                // threshold sits just under it. For example, 114.3 becomes 114.29. The welding-tee
                // command below adds 0.01 instead.
                double _CurrentSize = m_PipingLibrary.FindPipeDiameterByName(_PipeReducer.DN) - 0.01;

                foreach (string _PipeName in m_PipingLibrary.GetAscendantPipeSizes(_CurrentSize))
                {
                    // Sizes the reducer already holds are skipped, so no size is added to one
                    // reducer twice.
                    if (_PipeReducer.PipeSizeExists(_PipeName))
                        continue;

                    _CompatiblePipeSizeList.Add(_PipeName);
                }

                if (_CompatiblePipeSizeList.Count <= 0)
                    return;

                // Display select window (pipe size)...
                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                     _CompatiblePipeSizeList, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                if (_Index <= -1)
                    return;

                // The new size becomes an item of this reducer, not a new reducer in the library.
                _PipeReducer.AddItem(_CompatiblePipeSizeList[_Index]);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(1380))
            {
                // Uses the same confirmation message as the reducer delete command above.
                if (MessageBox.Show(MethodDispatcher.HiddenString(2392),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                PipeReducerItem _PipeReducerItem = (PipeReducerItem)((FrameworkElement)item).Tag;
                // Tag holds the item to remove and Tag2 holds the reducer that owns it. The owner
                // performs the deletion.
                PipeReducer _PipeReducer = (PipeReducer)item.Tag2;

                _PipeReducer.DeleteItem(_PipeReducerItem);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2312))
            {
                List<string> _CompatiblePipeSizeList = new List<string>();

                // Offers only pipe sizes that have no welding tee yet, so each size gets at most
                // one tee.
                foreach (PipeGroupModel _PipeGroup in m_PipingLibrary.PipeGroups)
                {
                    if (m_PipingLibrary.WeldingTeeNameExists(_PipeGroup.DN))
                        continue;

                    _CompatiblePipeSizeList.Add(_PipeGroup.DN);
                }

                // When every size already has a tee, nothing is shown and nothing changes.
                if (_CompatiblePipeSizeList.Count <= 0)
                    return;

                // Display select window (pipe size)...
                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                     _CompatiblePipeSizeList, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                if (_Index <= -1)
                    return;

                m_PipingLibrary.AddWeldingTee(_CompatiblePipeSizeList[_Index]);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(1828))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2396),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                // For tee rows the Tag holds the WeldingTee, which is removed from the piping
                // library.
                WeldingTee _WeldingTee = (WeldingTee)((FrameworkElement)item).Tag;

                m_PipingLibrary.DeleteWeldingTee(_WeldingTee);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2320))
            {
                List<string> _CompatiblePipeSizeList = new List<string>();

                WeldingTee _WeldingTee = (WeldingTee)((FrameworkElement)item).Tag;
                // Unlike the reducer command, adds 0.01 to the tee's diameter, so the threshold
                // sits just above it. For example, 114.3 becomes 114.31.
                double _CurrentSize = m_PipingLibrary.FindPipeDiameterByName(_WeldingTee.DN) + 0.01;

                foreach (string _PipeName in m_PipingLibrary.GetAscendantPipeSizes(_CurrentSize))
                {
                    // Branch sizes the tee already has are skipped, so each size appears once per
                    // tee.
                    if (_WeldingTee.PipeSizeExists(_PipeName))
                        continue;

                    _CompatiblePipeSizeList.Add(_PipeName);
                }

                if (_CompatiblePipeSizeList.Count <= 0)
                    return;

                // Display select window (pipe size)...
                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                     _CompatiblePipeSizeList, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                if (_Index <= -1)
                    return;

                // The chosen size is added as a branch of this tee.
                _WeldingTee.AddItem(_CompatiblePipeSizeList[_Index]);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2324))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2400),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                // Retrieve the tee where pipe must be deleted...
                PipeBranchItem _PipeBranchItem = (PipeBranchItem)((FrameworkElement)item).Tag;
                // Tag2 holds the tee that owns the branch item, and that tee deletes it.
                WeldingTee _WeldingTee = (WeldingTee)item.Tag2;

                _WeldingTee.DeleteItem(_PipeBranchItem);
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2984))
            {
                // A new specification pipe takes the first material's description as its material.
                // An empty string stops the command, because then there is no material to assign.
                string _MaterialDescription = m_MaterialLibrary.GetDescriptionOfFirstMaterial();

                if (_MaterialDescription == "")
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3276));
                    return;
                }

                // A local alias for the piping library, used throughout the rest of this branch.
                PipingLibraryModel _Registry = m_PipingLibrary;

                // Retrieve list of pipe group (Resource).
                List<string> _PipeResources = new List<string>();

                foreach (PipeGroupModel _Group in _Registry.PipeGroups)
                {
                    // Groups with no pipes are left out, which is why Pipes[0] further down always
                    // exists for the chosen group.
                    if (_Group.Pipes.Count <= 0)
                        continue;

                    _PipeResources.Add(_Group.DN);
                }

                // Without any group that has pipes, a specification pipe cannot be created, so a
                // message is shown.
                if (_PipeResources.Count <= 0)
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3280));
                    return;
                }

                int _Index = new ComboWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(524),
                      _PipeResources, 0, MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                if (_Index <= -1)
                    return;

                // The ID is obtained before the pipe is added and is assigned to the new entry
                // straight after creation.
                string _ID = m_SpecController.outofspecSpecification.GetUnicID("");

                // Add wanted size to a specification...
                SpecificationPipe _SpecificationPipe = m_SpecificationLibrary.AddPipe(_PipeResources[_Index]);

                _SpecificationPipe.ID = _ID;
                // The PN is the one of the first pipe model in the chosen group. DN and PN then
                // locate the pipe model whose dimensions are copied below.
                _SpecificationPipe.PN = _Registry.GetFirstPipeModelPNofGroup(_PipeResources[_Index]);

                // The description joins DN and PN with a fixed separator string.
                _SpecificationPipe.Description = _SpecificationPipe.DN + MethodDispatcher.HiddenString(448) + _SpecificationPipe.PN;
                _SpecificationPipe.Material = _MaterialDescription;

                // New specification pipes start welded, both at the connection and at the long
                // weld, with zero mismatch for each.
                _SpecificationPipe.Connection = JointType.Welded;
                _SpecificationPipe.Mismatch = 0.0;
                _SpecificationPipe.LongWeldType = LongWeldType.Welded;
                _SpecificationPipe.LongWeldMismatch = 0.0;

                // Find matches the group by DN. It exists and has pipes, because the chosen DN
                // came from the filtered list built above.
                PipeGroupModel _PipeGroup = _Registry.PipeGroups.Find(_Item => _Item.DN == _PipeResources[_Index]);
                // TotalMass is taken from the first pipe in the group, which is the same pipe the
                // PN came from.
                _SpecificationPipe.TotalMass = _PipeGroup.Pipes[0].LinearMass;

                PipeModel _PipeModel = _Registry.GetPipeModelByNameAndSchedule(_SpecificationPipe.DN, _SpecificationPipe.PN);

                // Bend thickness starts equal to the wall thickness of the pipe model. Diameter is
                // the outside diameter.
                _SpecificationPipe.BendThickness = _PipeModel.Thickness;
                _SpecificationPipe.Diameter = _PipeModel.OutsideDiameter;
                _SpecificationPipe.Thickness = _PipeModel.Thickness;

                // Specification result must be global...
                RefreshAllTrees(0);
                // BuildPipeGroups runs after the refresh, as in the other specification pipe commands.
                BuildPipeGroups();
            }
            else if (key == MethodDispatcher.HiddenString(2988))
            {
                // For specification pipe rows the Tag holds the SpecificationPipe. The column
                // picks the action.
                SpecificationPipe _SpecificationPipe = (SpecificationPipe)((FrameworkElement)item).Tag;

                // column == 20 deletes the pipe and column == 21 duplicates it. Other values do nothing.
                if (column == 20)
                {
                    // A specification pipe that is still used somewhere cannot be deleted. Only a
                    // message is shown.
                    if (m_SpecController.IsSpecificationPipeUsed(_SpecificationPipe))
                    {
                        MessageBox.Show(MethodDispatcher.HiddenString(3284));
                        return;
                    }

                    if (MessageBox.Show(MethodDispatcher.HiddenString(1668),
                        MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) !=
                        MessageBoxResult.Yes)
                        return;

                    // Deletion happens only after the usage check and a Yes answer.
                    m_SpecificationLibrary.DeletePipe(_SpecificationPipe);

                    RefreshAllTrees(0);
                    BuildPipeGroups();
                }
                else if (column == 21)
                {
                    // Duplication needs no confirmation and runs no usage check.
                    m_SpecificationLibrary.DuplicatePipe(_SpecificationPipe);

                    RefreshAllTrees(0);
                    BuildPipeGroups();
                }
            }
            else if (key == MethodDispatcher.HiddenString(3008))
            {
                // A new beam specification needs at least one material and one section. These
                // messages are passed through GetTranslated, unlike most messages in this method.
                if (m_MaterialLibrary.Materials.Count <= 0 || m_SectionLibrary.Sections.Count <= 0)
                {
                    MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(3300)));
                    return;
                }

                // The new beam specification defaults to the first section and the first material.
                // Both exist thanks to the count check above.
                BeamSpecificationModel _BeamSpec = new BeamSpecificationModel();

                _BeamSpec.SectionName = ((Section)m_SectionLibrary.Sections[0]).Description;
                _BeamSpec.MaterialName = m_MaterialLibrary.Materials[0].Description;

                m_SpecificationLibrary.AddBeam(_BeamSpec);

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(3016))
            {
                // For beam specification rows the Tag holds the BeamSpecificationModel.
                BeamSpecificationModel _BeamSpecification = (BeamSpecificationModel)((FrameworkElement)item).Tag;

                // column == 4 edits the colour and column == 5 deletes the beam specification.
                if (column == 4)
                {
                    // The colour window starts with the current colour.
                    ColorWindow _ColorWindow = new ColorWindow();
                    _ColorWindow.DrawingColor = _BeamSpecification.Color;

                    // The chosen colour is written back only when the dialog result is true. Any
                    // other result leaves the colour unchanged.
                    if (!((Window)_ColorWindow).ShowDialog().Value) return;
                    _BeamSpecification.Color = _ColorWindow.DrawingColor;

                    RefreshAllTrees(0);
                }
                else if (column == 5)
                {
                    // Section already use...
                    if (m_SpecController.IsSpecificationBeamSectionUsed(_BeamSpecification))
                    {
                        // A beam specification whose section is in use cannot be deleted.
                        MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(3304)));
                        return;
                    }

                    if (MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(3308)),
                        MethodDispatcher.HiddenString(3296), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                        return;

                    // The beam specification is removed from the specification library only after
                    // the usage check and a Yes answer.
                    m_SpecificationLibrary.DeleteSection(_BeamSpecification);

                    RefreshAllTrees(0);
                }
            }
            else if (key == MethodDispatcher.HiddenString(3024))
            {
                // For section rows the Tag holds the BeamSection. It is cast to Section to read
                // its Description.
                BeamSection _BeamSection = (BeamSection)((FrameworkElement)item).Tag;

                // A section cannot be deleted while any beam specification refers to its
                // description.
                if (m_SpecificationLibrary.BeamSectionIsUsed(((Section)_BeamSection).Description))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3288));
                    return;
                }

                if (MessageBox.Show(MethodDispatcher.HiddenString(3292),
                    MethodDispatcher.HiddenString(3296), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                // The section is removed directly from the section list.
                m_SectionLibrary.Sections.Remove(_BeamSection);
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(532))
            {
                // Asks for the description of a new material, starting from an empty text box.
                string _MaterialDescription = new EditWindow().ShowModal(MethodDispatcher.HiddenString(264), MethodDispatcher.HiddenString(2256),
                    "", MethodDispatcher.HiddenString(516), MethodDispatcher.HiddenString(520));

                // An empty description ends the command without creating a material.
                if (!(_MaterialDescription != ""))
                    return;

                // Retrieve new default material name...
                string _MaterialDenomination = m_MaterialLibrary.CreateNewMaterialName();

                // Rejects the new material when the generated denomination or the typed
                // description already exists, so both stay unique.
                if (m_MaterialLibrary.MaterialDenominationExists(_MaterialDenomination) ||
                    m_MaterialLibrary.MaterialDescriptionExists(_MaterialDescription))
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3268));
                    return;
                }

                // The material is created only after the checks pass, and its denomination and
                // description are filled in afterwards. This branch refreshes with 4 where the
                // others pass 0.
                MaterialModel _Material = m_MaterialLibrary.AddMaterial();
                _Material.Denomination = _MaterialDenomination;
                _Material.Description = _MaterialDescription;

                RefreshAllTrees(4);
            }
            else if (key == MethodDispatcher.HiddenString(60))
            {
                // For material rows the Tag holds the MaterialModel. The column decides between
                // opening it and deleting it.
                MaterialModel _Material = (MaterialModel)((FrameworkElement)item).Tag;

                // Any column other than 2 opens the material instead of deleting it.
                if (column != 2)
                {
                    // Opening the material returns at once without refreshing the trees.
                    PickMaterialFromLibrary(_Material);
                    return;
                }

                // Some specification use it...
                bool _IsUsedInSpecification = m_SpecificationLibrary.MaterialIsUsed(_Material.Description);
                // Usage in the specification library is checked by description, while usage in the
                // calculation model is checked by denomination.
                bool _IsUsedInCalculation = ModelHelper.IsMaterialUsed(m_Model, _Material.Denomination, false);

                // If either check finds a use, deletion is refused. Both checks have already run
                // before this test.
                if (_IsUsedInSpecification | _IsUsedInCalculation)
                {
                    MessageBox.Show(MethodDispatcher.HiddenString(3272));
                    return;
                }

                if (MessageBox.Show(MethodDispatcher.HiddenString(2268),
                   MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) !=
                   MessageBoxResult.Yes)
                    return;

                m_MaterialLibrary.DeleteMaterial(_Material);
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2992))
            {
                MaterialModel _TargetMaterial = (MaterialModel)((FrameworkElement)item).Tag;
                // The library entry is turned into a material for the current model, which is
                // shown in a modal window. The trees are not refreshed afterwards.
                Material _Material = _TargetMaterial.GetMaterial(m_Model);

                new InspectSpecialMaterialWindow(m_Application, m_Model, _Material).ShowDialog();
            }
            else if (key == MethodDispatcher.HiddenString(296))
            {
                MaterialModel _TargetMaterial = (MaterialModel)((FrameworkElement)item).Tag;

                // Adds a property set to the material without a dialog.
                _TargetMaterial.AddProperties();

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2152))
            {
                if (MessageBox.Show(MethodDispatcher.HiddenString(2272),
                    MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;

                // Tag holds the properties to remove and Tag2 the material that owns them.
                // Confirmation is asked before either is read.
                MaterialProperties _MaterialProperties = (MaterialProperties)((FrameworkElement)item).Tag;
                MaterialModel _Material = (MaterialModel)item.Tag2;

                _Material.Deleteproperties(_MaterialProperties);
                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(2996))
            {
                MaterialModel _Material = (MaterialModel)((FrameworkElement)item).Tag;

                // A missing fatigue curve is created when the first point is added.
                if (_Material.FatigueCurve == null)
                    _Material.FatigueCurve = new List<KeyValuePair<double, double>>();

                // Each new point starts at (0, 0) and is appended to the end of the curve.
                _Material.FatigueCurve.Add(new KeyValuePair<double, double>(0.0, 0.0));

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(3004))
            {
                MaterialModel _Material = (MaterialModel)((FrameworkElement)item).Tag;
                // Tag2 holds the index of the point in FatigueCurve.
                int _FatigueIndex = (int)item.Tag2;

                _Material.FatigueCurve.RemoveAt(_FatigueIndex);

                // Removing the last point sets the curve back to null, so the curve is null or
                // non-empty after these two commands.
                if (_Material.FatigueCurve.Count == 0)
                    _Material.FatigueCurve = null;

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(3036))
            {
                // Adds a default soil to the soil list with no dialog.
                m_Soils.Add(new Soil());

                RefreshAllTrees(0);
            }
            else if (key == MethodDispatcher.HiddenString(3040))
            {
                // The tree shows soil copies. The loop finds the key in m_SoilCopies whose value
                // is this exact object, matched by reference, not by value.
                Soil _Soil = (Soil)((FrameworkElement)item).Tag;
                Soil _SoilKey = null;

                foreach (KeyValuePair<Soil, Soil> _Pair in m_SoilCopies)
                {
                    if (!ReferenceEquals(_Pair.Value, _Soil))
                        continue;

                    _SoilKey = _Pair.Key;
                    break;
                }

                // The usage check runs on the matching key. A soil with no entry in m_SoilCopies
                // is removed without a usage check.
                if (_SoilKey != null && m_SpecController.IsSoilUsed(_SoilKey))
                {
                    MessageBox.Show(m_Application.GetTranslated(MethodDispatcher.HiddenString(3312)));
                    return;
                }

                // The displayed soil object itself is removed from m_Soils.
                m_Soils.Remove(_Soil);
                RefreshAllTrees(0);
            }
        }

    }
}
