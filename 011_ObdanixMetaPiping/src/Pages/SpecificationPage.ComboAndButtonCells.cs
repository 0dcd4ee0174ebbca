/*
 * Fills the combo box and button cells of a tree view of specification rows, choosing each cell's
 * contents by its key string and column number. The boxes that select a piping or material library
 * load those libraries into _pipingLibraryModel and _materialLibraryModel. Flange and pipe rows
 * then read their lists from those models, so the selector boxes must be initialized before the
 * rows that depend on them. The units, code, edition, material library and piping library boxes
 * are kept in fields, and pipe rows use three of them to lock the units and library choices once
 * the specification holds any pipe. Buttons get a 16 by 16 icon for two keys.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Specification;
using Obdanix.Treeview;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace Obdanix.MetaPiping.Pages
{
    public partial class SpecificationPage
    {
        /// <summary>
        /// Load the contents (comboxs)
        /// </summary>
        void InitComboBox(ExtendedTreeviewItem item, ComboBox comboBox, string key, int column)
        {
            // Clearing first means a box that is initialized again never gets duplicate entries; a
            // null key leaves it empty.
            comboBox.Items.Clear();
            if (key == null)
                return;

            if (key == Lists.MethodDispatcher.HiddenString(1404))
            {
                // Item.Tag must hold a SpecificationFlange here or the cast throws. The return
                // below leaves the box empty until a piping library is loaded.
                var task = (Core.SpecificationFlange)item.Tag;
                if (_pipingLibraryModel == null)
                    return;
                if (column == 1)
                {
                    // Column 1 lists the nominal pressures the loaded library offers for the
                    // flange's DN.
                    var list = _pipingLibraryModel.GetFlangeNominalPressionBySize(task.DN);
                    foreach (var i_local_string_item in list)
                    {
                        comboBox.Items.Add(i_local_string_item);
                    }

                    // IndexOf returns -1 when the stored PN is not in the list, and a
                    // SelectedIndex of -1 shows no selection.
                    comboBox.SelectedIndex = comboBox.Items.IndexOf(task.PN);
                }
                else if (column == 2)
                {
                    // Column 2 is filtered by both DN and the current PN, so its choices depend on
                    // the value in column 1.
                    var flangeTypes = _pipingLibraryModel.GetFlangeTypeBySizeAndNominalPression(task.DN, task.PN);
                    foreach (var flangeType in flangeTypes)
                    {
                        comboBox.Items.Add(Obdanix.MetaPiping.Specification.CommonMethods.ConvertFlangeTypeToString(flangeType));
                    }

                    // The same converter builds the items and the lookup text, so the stored type
                    // matches its own entry by string equality.
                    comboBox.SelectedIndex = comboBox.Items.IndexOf(Obdanix.MetaPiping.Specification.CommonMethods.ConvertFlangeTypeToString(task.Type));
                }
            }
            else if (key == Lists.MethodDispatcher.HiddenString(68))
            {
                // This reference is kept so pipe rows can later enable or disable this box.
                _firstComboBox = comboBox;
                Obdanix.MetaPiping.Specification.CommonMethods.OnInitComboBox((int)_specificationLibraryModel.Units, comboBox, key, column);
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1312))
            {
                _secondComboBox = comboBox;
                Obdanix.MetaPiping.Specification.CommonMethods.OnInitComboBox(_specificationLibraryModel.Code, comboBox, key, column);
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1336))
            {
                _fifthComboBox = comboBox;
                // Only piping libraries for the specification's current units are offered.
                var libraries = Obdanix.MetaPiping.Specification.PipingLibraryViewModel.FindLibrariesByUnits(_pipingLibraryViewModel.GetPipingDirectory(), _specificationLibraryModel.Units);
                // With no library for the current units, the box becomes a read-only editable box.
                // It shows a message and holds only the placeholder item. The return leaves
                // _pipingLibraryModel as it was.
                if (libraries.Count <= 0)
                {
                    comboBox.Focusable = false;
                    comboBox.IsEditable = true;
                    comboBox.IsReadOnly = true;
                    comboBox.Text = Lists.MethodDispatcher.HiddenString(1620);
                    comboBox.Items.Add(Lists.MethodDispatcher.HiddenString(1612));
                    comboBox.SelectedIndex = 0;
                    return;
                }

                comboBox.Focusable = true;
                comboBox.IsEditable = false;
                // The placeholder always sits at index 0, so every library's index is one higher
                // than its position in the found list.
                comboBox.Items.Add(Lists.MethodDispatcher.HiddenString(1612));
                foreach (var library in libraries)
                {
                    comboBox.Items.Add(library);
                }

                // Example: found libraries [A, B] and saved library B give items [placeholder, A,
                // B] and index 2.
                var index = comboBox.Items.IndexOf(_specificationLibraryModel.PipeLibrary);
                // The saved library is not among those found for these units. Select the
                // placeholder and drop the manager, so the flange and pipe PN lists stay empty.
                if (index == -1)
                {
                    comboBox.SelectedIndex = 0;
                    _pipingLibraryModel = null;
                }
                else
                {
                    comboBox.SelectedIndex = index;
                    // The loaded model feeds the flange rows and the pipe PN column.
                    _pipingLibraryModel = Obdanix.MetaPiping.Specification.PipingLibraryViewModel.LoadLibrary(_pipingLibraryViewModel.GetPipingDirectory(), _specificationLibraryModel.PipeLibrary);
                }
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1316))
            {
                _thirdComboBox = comboBox;
                // The column argument is replaced by the index of the current code, so the edition
                // list follows the chosen code.
                var codeIndex = Obdanix.MetaPiping.Specification.CommonMethods.CharCodeToComboboxIndex(_specificationLibraryModel.Code);
                Obdanix.MetaPiping.Specification.CommonMethods.OnInitComboBox(_specificationLibraryModel.Edition, comboBox, key, codeIndex);
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1332))
            {
                _fourthComboBox = comboBox;
                // Only Standard material libraries for the current units are listed.
                var libraries = Obdanix.MetaPiping.Specification.MaterialLibraryViewModel.FindLibrariesByUnits(_materialLibraryViewModel.GetMaterialDirectory(), _specificationLibraryModel.Units, Core.MaterialLibraryType.Standard);
                if (libraries.Count <= 0)
                {
                    comboBox.Focusable = false;
                    comboBox.IsEditable = true;
                    comboBox.IsReadOnly = true;
                    comboBox.Text = Lists.MethodDispatcher.HiddenString(1616);
                    comboBox.Items.Add(Lists.MethodDispatcher.HiddenString(1612));
                    comboBox.SelectedIndex = 0;
                    return;
                }

                comboBox.Focusable = true;
                comboBox.IsEditable = false;
                comboBox.Items.Add(Lists.MethodDispatcher.HiddenString(1612));
                foreach (var library in libraries)
                {
                    comboBox.Items.Add(library);
                }

                var index = comboBox.Items.IndexOf(_specificationLibraryModel.MaterialLibrary);
                // The saved material library is not found. Select the placeholder and clear
                // _materialLibraryModel, so the pipe material, connection and weld lists stay empty.
                if (index == -1)
                {
                    comboBox.SelectedIndex = 0;
                    _materialLibraryModel = null;
                }
                else
                {
                    comboBox.SelectedIndex = index;
                    // This model supplies the pipe material list and the material lookups in pipe
                    // columns 3 and 5.
                    _materialLibraryModel = Obdanix.MetaPiping.Specification.MaterialLibraryViewModel.LoadLibrary(_materialLibraryViewModel.GetMaterialDirectory(), _specificationLibraryModel.MaterialLibrary);
                }
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1352))
            {
                // The units, material library and piping library boxes must already have been set
                // by their own branches. Once the specification holds any pipe, these boxes are
                // disabled, so existing pipes keep the units and libraries they were made with.
                _firstComboBox.IsEnabled = _specificationLibraryModel.Pipes.Count == 0;
                _fourthComboBox.IsEnabled = _specificationLibraryModel.Pipes.Count == 0;
                _fifthComboBox.IsEnabled = _specificationLibraryModel.Pipes.Count == 0;

                // Item.Tag must hold a SpecificationPipe here.
                var pipe = (Core.SpecificationPipe)item.Tag;
                switch (column)
                {
                    case 5:
                        {
                            var material = _materialLibraryModel?.GetMaterialByDescription(pipe.Material);
                            if (material == null)
                                break;
                            // Plastic and composite pipes are forced to the straight long weld
                            // type, and the box is locked. This changes the pipe model itself
                            // during initialization, not just the display.
                            if (material.GetFamily() == Core.MaterialFamily.Plastic || material.GetFamily() == Core.MaterialFamily.Composite)
                            {
                                pipe.LongWeldType = Core.LongWeldType.Straigth;
                                comboBox.IsEnabled = false;
                            }
                            comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1624)));
                            comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1628)));
                            comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1632)));
                            // The enum value is used as an index, so its order must match the
                            // three items added above. For example, a value of 2 selects the third
                            // item.
                            comboBox.SelectedIndex = (int)pipe.LongWeldType;
                            break;
                        }
                    case 1:
                        {
                            if (_pipingLibraryModel == null)
                                break;
                            // The PN choices come from the group matching the pipe's DN.
                            var list = _pipingLibraryModel.GetAllPNOfGroup(pipe.DN);
                            foreach (var i_local_string_item in list)
                            {
                                comboBox.Items.Add(i_local_string_item);
                            }
                            // If the stored PN is not among the items, nothing is selected.
                            comboBox.SelectedItem = pipe.PN;
                            break;
                        }
                    case 2:
                        {
                            if (_materialLibraryModel == null)
                                break;
                            var list3 = _materialLibraryModel.GetAllMaterialDescriptions();
                            foreach (var i_local_string_item in list3)
                            {
                                comboBox.Items.Add(i_local_string_item);
                            }
                            comboBox.SelectedItem = pipe.Material;
                            break;
                        }
                    case 3:
                        {
                            var material = _materialLibraryModel?.GetMaterialByDescription(pipe.Material);
                            if (material == null)
                                break;
                            // The connection types offered depend on the material's family.
                            var matFamilies = Core.ConnectionHelper.GetConnectionTypeTexts(_application, material.GetFamily(), false);
                            foreach (var s_local_type in matFamilies)
                            {
                                comboBox.Items.Add(s_local_type);
                            }
                            comboBox.SelectedItem = Core.ConnectionHelper.GetConnectionTypeString(_application, pipe.Connection);
                            // When the stored connection is not offered for this family, the box
                            // falls back to the welded connection text.
                            if (comboBox.SelectedItem == null)
                                comboBox.SelectedItem = Core.ConnectionHelper.GetConnectionTypeString(_application, Core.JointType.Welded);
                            break;
                        }
                    case 11:
                        comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1636)));
                        comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1640)));
                        comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1644)));
                        // As with the long weld type, the enum order must match the order of the
                        // three items.
                        comboBox.SelectedIndex = (int)pipe.OutOfRoundnessShape;
                        break;
                    default:
                        break;
                }
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1392))
            {
                var tee = (Core.SpecificationTeeItem)item.Tag;
                if (column == 1)
                {
                    // A fixed key and column 0 let the shared helper fill the tee type list, with
                    // the tee's current type as the selection.
                    Obdanix.MetaPiping.Specification.CommonMethods.OnInitComboBox((int)tee.Type, comboBox, Lists.MethodDispatcher.HiddenString(1648), 0);
                }
                else if (column == 5)
                {
                    // The thickness choice only shows for the welded, stub-in, reinforced stub-in
                    // and weldolet tee types. Hidden keeps the cell's space in the layout, so the
                    // row does not shift.
                    comboBox.Visibility = tee.Type == Core.TeeType.Welded
                        || tee.Type == Core.TeeType.StubIn
                        || tee.Type == Core.TeeType.ReinforcedStubIn
                        || tee.Type == Core.TeeType.Weldolet
                        ? Visibility.Visible
                        : Visibility.Hidden;
                    comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1652)));
                    comboBox.Items.Add(_application.GetTranslated(Lists.MethodDispatcher.HiddenString(1656)));
                    // ThicknessType is used directly as an index into the two items added above.
                    comboBox.SelectedIndex = tee.ThicknessType;
                }
            }
        }
        #region ModelView
        /// <summary>
        /// Gives the button a 16 by 16 image for two keys. Any other key returns before Content is
        /// set, so those buttons keep whatever content they already had.
        /// </summary>
        void InitButton(ExtendedTreeviewItem item, Button button, string key, int column)
        {
            var image = new Image();
            if (key == Lists.MethodDispatcher.HiddenString(1340))
            {
                var bitmap32 = new BitmapImage();
                // A BitmapImage's source must be set between BeginInit and EndInit; EndInit is
                // what starts the load.
                bitmap32.BeginInit();
                bitmap32.UriSource = new Uri(Lists.MethodDispatcher.HiddenString(340), UriKind.Relative);
                bitmap32.EndInit();
                image.Width = 16;
                image.Height = 16;
                image.Source = bitmap32;
            }
            else if (key == Lists.MethodDispatcher.HiddenString(1352))
            {
                // This branch is the same as the one above, except that it loads a different image
                // path.
                var bitmap32 = new BitmapImage();
                bitmap32.BeginInit();
                bitmap32.UriSource = new Uri(Lists.MethodDispatcher.HiddenString(344), UriKind.Relative);
                bitmap32.EndInit();
                image.Width = 16;
                image.Height = 16;
                image.Source = bitmap32;
            }
            else
            {
                return;
            }
            button.Content = image;
        }
        #endregion
    }
}
