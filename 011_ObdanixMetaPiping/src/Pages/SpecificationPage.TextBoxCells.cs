/*
 * Fills one text box in a specification tree-view row from the page's models. InitTextBox picks
 * the source by key. Three keys read values stored on _specificationLibraryModel itself. The
 * others take the row object from the item's Tag and hand it to a per-type filler that switches on
 * the column number. Every length cell goes through UseImperialLengths, which reads _isImperial
 * and the library's unit system, to choose between imperial text and plain ToString. Besides
 * setting Text, some cells also set IsEnabled or Visibility, and the pipe mismatch cell can reset
 * a value on the pipe object itself.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Spacification
    /// </summary>
    public partial class SpecificationPage : Page
    {
        private void InitTextBox(ExtendedTreeviewItem item, TextBox textBox, string key, int column)
        {
            // When this check returns true, the method exits before touching the box, so it keeps
            // whatever text it already had.
            if (MethodDispatcher.DeleteEvent(204))
            {
                return;
            }

            // Each branch compares the key with a string from MethodDispatcher.HiddenString for a
            // different id, and the first match wins. A key that matches none leaves the box
            // unchanged. These first three branches ignore both item and column.
            if (key == MethodDispatcher.HiddenString(1308))
            {
                textBox.Text = _specificationLibraryModel.Description;
            }
            else if (key == MethodDispatcher.HiddenString(1320))
            {
                textBox.Text = _specificationLibraryModel.MaxDesignTemperature.ToString();
            }
            else if (key == MethodDispatcher.HiddenString(1324))
            {
                textBox.Text = _specificationLibraryModel.MaxDesignPressure.ToString();
            }
            else if (key == MethodDispatcher.HiddenString(1352))
            {
                // Both casts throw InvalidCastException if the item or its Tag is not of the
                // expected type, so the key and the row's Tag type must agree.
                SpecificationPipe pipe = (SpecificationPipe)((FrameworkElement)item).Tag;
                FillPipeField(pipe, textBox, column);
            }
            else if (key == MethodDispatcher.HiddenString(1380))
            {
                SpecificationReducerItem reducer = (SpecificationReducerItem)((FrameworkElement)item).Tag;
                FillReducerField(reducer, textBox, column);
            }
            else if (key == MethodDispatcher.HiddenString(1392))
            {
                SpecificationTeeItem tee = (SpecificationTeeItem)((FrameworkElement)item).Tag;
                FillTeeField(tee, textBox, column);
            }
        }

        /// <summary>
        /// Lengths are shown in imperial form only when _isImperial is true and the parameter
        /// units are not SI. Either condition alone keeps the plain ToString output.
        /// </summary>
        private bool UseImperialLengths()
        {
            return _isImperial && _specificationLibraryModel.Units != UNITSYSTEM.SI;
        }

        /// <summary>
        /// Columns not listed here (0 to 3, 5 and 11) match no case, so the box is left as it was.
        /// </summary>
        private void FillPipeField(SpecificationPipe pipe, TextBox textBox, int column)
        {
            switch (column)
            {
                case 4:
                    {
                        // As in column 6, an unknown material description leaves textBox
                        // unchanged.
                        MaterialModel material = _materialLibraryModel?.GetMaterialByDescription(pipe.Material);
                        if (material == null)
                        {
                            break;
                        }
                        MaterialFamily family = material.GetFamily();
                        // The box is enabled when either mismatch or fillet applies to this
                        // connection and material family. The text is written even when the box is
                        // disabled.
                        textBox.IsEnabled = ConnectionHelper.IsMismatchEnabled(pipe.Connection, family) || ConnectionHelper.IsFilletEnabled(pipe.Connection, family);
                        textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.Mismatch, 1, 20) : pipe.Mismatch.ToString();
                        break;
                    }
                case 6:
                    {
                        MaterialModel material = _materialLibraryModel?.GetMaterialByDescription(pipe.Material);
                        if (material == null)
                        {
                            break;
                        }
                        MaterialFamily family = material.GetFamily();
                        // For plastic families this clears the value on the pipe object itself,
                        // not just in the display, so filling the cell changes the model.
                        if (family == MaterialFamily.Plastic || family == MaterialFamily.PlasticFRP)
                        {
                            pipe.LongWeldMismatch = 0;
                        }
                        // A pipe with no long weld, or a seamless one, gets a disabled box. Its
                        // stored mismatch is then cleared, so the box shows 0 rather than an old
                        // value.
                        textBox.IsEnabled = pipe.LongWeldType != LongWeldType.None && pipe.LongWeldType != LongWeldType.Seamless;
                        if (!textBox.IsEnabled)
                        {
                            pipe.LongWeldMismatch = 0;
                        }
                        // Every length cell in this file passes the same arguments, 1 and 20, to
                        // WriteImperialLength, so all length cells are formatted the same way.
                        textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.LongWeldMismatch, 1, 20) : pipe.LongWeldMismatch.ToString();
                        break;
                    }
                case 7:
                    // Mass and the out-of-roundness ratio (column 12) skip UseImperialLengths and
                    // always use plain ToString.
                    textBox.Text = pipe.TotalMass.ToString();
                    break;
                case 8:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.InsulationThickness, 1, 20) : pipe.InsulationThickness.ToString();
                    break;
                case 9:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.Corrosion, 1, 20) : pipe.Corrosion.ToString();
                    break;
                case 10:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.Erosion, 1, 20) : pipe.Erosion.ToString();
                    break;
                case 12:
                    textBox.Text = pipe.OutOfRoundnessRatio.ToString();
                    break;
                case 13:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.LinerThickness, 1, 20) : pipe.LinerThickness.ToString();
                    break;
                case 14:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.TopCoatThickness, 1, 20) : pipe.TopCoatThickness.ToString();
                    break;
                case 15:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.SpecialThickness, 1, 20) : pipe.SpecialThickness.ToString();
                    break;
                case 16:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(pipe.BendThickness, 1, 20) : pipe.BendThickness.ToString();
                    break;
                case 17:
                    // The value -1 marks a density that has not been set, and it is shown as an
                    // empty box. For example, -1 gives "" and 1000 gives "1000". Column 18 follows
                    // the same rule.
                    textBox.Text = pipe.OperatingDensity != -1 ? pipe.OperatingDensity.ToString() : "";
                    break;
                case 18:
                    textBox.Text = pipe.TestDensity != -1 ? pipe.TestDensity.ToString() : "";
                    break;
                case 19:
                    textBox.Text = pipe.Description;
                    break;
            }
        }

        /// <summary>
        /// Only columns 3 to 5 are filled here; any other column leaves the box unchanged. The
        /// angle is never passed through imperial formatting.
        /// </summary>
        private void FillReducerField(SpecificationReducerItem reducer, TextBox textBox, int column)
        {
            switch (column)
            {
                case 3:
                    textBox.Text = reducer.Angle.ToString();
                    break;
                case 4:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(reducer.MinR1R2, 1, 20) : reducer.MinR1R2.ToString();
                    break;
                case 5:
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(reducer.MinL1L2, 1, 20) : reducer.MinL1L2.ToString();
                    break;
            }
        }

        /// <summary>
        /// Each case hides the box unless the tee type is one the column applies to.
        /// Visibility.Hidden keeps the cell's layout space, unlike Collapsed. The text is written
        /// whether the box is hidden or not.
        /// </summary>
        private void FillTeeField(SpecificationTeeItem tee, TextBox textBox, int column)
        {
            switch (column)
            {
                case 2:
                    // Columns 2 and 3 share the same four tee types: Other, Spare1, FanType and
                    // FabricatedOp.
                    textBox.Visibility = tee.Type == TeeType.Other || tee.Type == TeeType.Spare1 || tee.Type == TeeType.FanType || tee.Type == TeeType.FabricatedOp ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.L1, 1, 20) : tee.L1.ToString();
                    break;
                case 3:
                    textBox.Visibility = tee.Type == TeeType.Other || tee.Type == TeeType.Spare1 || tee.Type == TeeType.FanType || tee.Type == TeeType.FabricatedOp ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.R2, 1, 20) : tee.R2.ToString();
                    break;
                case 4:
                    // Column 4 uses the same set as columns 2 and 3, plus FabricatedBranch and
                    // FabricatedSptBranch, which makes six types.
                    textBox.Visibility = tee.Type == TeeType.Other || tee.Type == TeeType.FabricatedBranch || tee.Type == TeeType.Spare1 || tee.Type == TeeType.FabricatedSptBranch || tee.Type == TeeType.FanType || tee.Type == TeeType.FabricatedOp ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.TN_TB_Y, 1, 20) : tee.TN_TB_Y.ToString();
                    break;
                case 6:
                    // Only the Other type shows the RP cell.
                    textBox.Visibility = tee.Type == TeeType.Other ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.RP, 1, 20) : tee.RP.ToString();
                    break;
                case 7:
                    // Columns 7 and 9 are visible only for OpenEnd tees.
                    textBox.Visibility = tee.Type == TeeType.OpenEnd ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.RE, 1, 20) : tee.RE.ToString();
                    break;
                case 8:
                    // The RX cell is limited to the three fabricated branch types:
                    // FabricatedBranch, FabricatedReinfXsBranch and FabricatedSptBranch.
                    textBox.Visibility = tee.Type == TeeType.FabricatedBranch || tee.Type == TeeType.FabricatedReinfXsBranch || tee.Type == TeeType.FabricatedSptBranch ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.RX, 1, 20) : tee.RX.ToString();
                    break;
                case 9:
                    textBox.Visibility = tee.Type == TeeType.OpenEnd ? Visibility.Visible : Visibility.Hidden;
                    textBox.Text = UseImperialLengths() ? StrUtils.WriteImperialLength(tee.PD, 1, 20) : tee.PD.ToString();
                    break;
            }
        }
    }
}
