/*
 * Applies a text box edit from the specification library tree to the library model and then saves
 * it under _currentLibraryName. A key string picks the target: the library's own fields, or the
 * pipe, reducer or tee entry held in the tree item's Tag. The column index then picks the field in
 * that entry. Numbers come from double.TryParse, or from StrUtils.ReadImperialLength for lengths
 * when _isImperial is set and the library's units are not SI. Descriptions are stored as raw text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Pages
{
    public partial class SpecificationPage : Page
    {
        /// <summary>
        /// NoInlining tells the runtime never to inline this method into its callers, so it always
        /// runs as its own call frame.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TextBoxChanged(ExtendedTreeviewItem item, TextBox textBox, String key, int column)
        {
            // value starts at 0 so that branches not overwriting it, such as the tee imperial path,
            // still pass a defined value by ref.
            double value = 0;
            // Only the branch that matches key assigns one of these. Each cast expects item.Tag to
            // hold exactly that type, and any other Tag makes the cast throw InvalidCastException.
            SpecificationPipe pipe;
            SpecificationReducerItem reducer;
            SpecificationTeeItem aa;

            // Edits are ignored until _isUpdating is set, so nothing is written or saved
            // before then.
            if (!_isUpdating)
            {
                return;
            }

            // key selects the target: the library's general settings, or the pipe, reducer or tee
            // held in the tree item's Tag. Each branch saves the whole library after writing.
            if (key == TreeviewOutlineAddComponents.mPipeDesc)
            {
                // The text is stored exactly as typed, including an empty string, with no parsing
                // for this key.
                _specificationLibraryModel.Description = textBox.Text;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == TreeviewOutlineAddComponents.PipeDensityAtcx)
            {
                // double.TryParse uses the current culture's number format, so the decimal
                // separator it accepts depends on the machine's locale; a failed parse leaves
                // value at 0.
                if (!double.TryParse(textBox.Text, out value))
                {
                    value = 0;
                }
                // Under the PipeDensityAtcx key the parsed number goes to MaxDesignTemperature.
                // Numeric text is stored as parsed, and text such as "abc" stores 0.
                _specificationLibraryModel.MaxDesignTemperature = value;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == TreeviewOutlineAddComponents.PipeDensityAtPD)
            {
                if (!double.TryParse(textBox.Text, out value))
                {
                    value = 0;
                }
                // MaxDesignPressure takes the parsed number the same way, with unreadable text
                // stored as 0.
                _specificationLibraryModel.MaxDesignPressure = value;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == TreeviewOutlineAddComponents.PipeDesc)
            {
                // The number is parsed once before the switch for every column, including column
                // 19, whose text is kept as a string instead.
                pipe = (SpecificationPipe)item.Tag;
                if (!double.TryParse(textBox.Text, out value))
                {
                    value = 0;
                }

                // The column index picks the edited column. Unlisted values write nothing, but the library is
                // still saved.
                switch (column)
                {
                    case 4:
                        // In imperial mode the TryParse result is discarded and the text is
                        // re-read as an imperial length into value; an unreadable entry becomes 0. In
                        // SI mode, or when _isImperial is false, the plain TryParse value
                        // stands.
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.Mismatch = value;
                        break;
                    case 6:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.LongWeldMismatch = value;
                        break;
                    // TotalMass, like OutOfRoundnessRatio in column 12 and the densities in
                    // columns 17 and 18, never goes through the imperial length reading. It always
                    // takes the plain TryParse value, even in imperial mode.
                    case 7:
                        pipe.TotalMass = value;
                        break;
                    case 8:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.InsulationThickness = value;
                        break;
                    case 9:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.Corrosion = value;
                        break;
                    case 10:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.Erosion = value;
                        break;
                    case 12:
                        pipe.OutOfRoundnessRatio = value;
                        break;
                    case 13:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.LinerThickness = value;
                        break;
                    case 14:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.TopCoatThickness = value;
                        break;
                    case 15:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.SpecialThickness = value;
                        break;
                    case 16:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        pipe.BendThickness = value;
                        break;
                    // An empty box stores -1 instead of 0, so a cleared density can be told apart
                    // from unreadable text. For example, "" stores -1, "x" stores 0 and "1000"
                    // stores 1000.
                    case 17:
                        pipe.OperatingDensity = (textBox.Text == "") ? -1 : value;
                        break;
                    case 18:
                        pipe.TestDensity = (textBox.Text == "") ? -1 : value;
                        break;
                    case 19:
                        // Description is the raw text; the parsed value is unused here.
                        pipe.Description = textBox.Text;
                        break;
                    // Columns 5 and 11, and any index above 19, have no case and change no pipe
                    // field.
                    default:
                        break;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == TreeviewOutlineAddComponents.ReducerAngleA)
            {
                reducer = (SpecificationReducerItem)item.Tag;
                if (!double.TryParse(textBox.Text, out value))
                {
                    value = 0;
                }

                switch (column)
                {
                    // Angle is read as a plain number in both unit modes, so it never passes
                    // through ReadImperialLength.
                    case 3:
                        reducer.Angle = value;
                        break;
                    // MinR1R2 and MinL1L2 follow the pipe length rule. With _isImperial set and
                    // non-SI units the text is re-read as an imperial length, and 0 is stored if
                    // that reading fails.
                    case 4:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        reducer.MinR1R2 = value;
                        break;
                    case 5:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(textBox.Text, ref value, 1)))
                        {
                            value = 0;
                        }
                        reducer.MinL1L2 = value;
                        break;
                    // Columns other than 3, 4 and 5 leave the reducer unchanged.
                    default:
                        break;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (key == TreeviewOutlineAddComponents.TeeMinSeparatioZ)
            {
                aa = (SpecificationTeeItem)item.Tag;
                // Tee entries are read one way only: an imperial length when _isImperial is
                // set and units are not SI, otherwise a plain double. Every tee field, R2
                // included, goes through the same length reading.
                if (_isImperial && _specificationLibraryModel.Units != UNITSYSTEM.Si)
                {
                    if (!StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
                    {
                        value = 0;
                    }
                }
                else if (!double.TryParse(textBox.Text, out value))
                {
                    value = 0;
                }

                // Column 5 has no case, so an edit there is parsed but writes no tee field.
                switch (column)
                {
                    case 2:
                        aa.L1 = value;
                        break;
                    case 3:
                        aa.R2 = value;
                        break;
                    case 4:
                        aa.TN_TB_Y = value;
                        break;
                    case 6:
                        aa.RP = value;
                        break;
                    case 7:
                        aa.RE = value;
                        break;
                    case 8:
                        aa.RX = value;
                        break;
                    case 9:
                        aa.PD = value;
                        break;
                    // Unlisted columns still reach the save below; the text has already been
                    // parsed, but nothing in the tee changes.
                    default:
                        break;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
        }
    }
}
