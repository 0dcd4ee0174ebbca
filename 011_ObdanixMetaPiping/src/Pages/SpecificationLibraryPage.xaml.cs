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
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TextBoxChanged(ExtendedTreeviewItem i, TextBox m, String s, int w)
        {
            // x starts at 0 so that branches not overwriting it, such as the tee imperial path,
            // still pass a defined value by ref.
            double x = 0;
            SpecificationPipe y;
            SpecificationReducerItem z;
            SpecificationTeeItem aa;

            // Edits are ignored until _isUpdating is set, so nothing is written or saved
            // before then.
            if (!_isUpdating)
            {
                return;
            }

            // s selects the target: the library's general settings, or the pipe, reducer or tee
            // held in the tree item's Tag. Each branch saves the whole library after writing.
            if (s == TreeviewOutlineAddComponents.mPipeDesc)
            {
                _specificationLibraryModel.Description = m.Text;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (s == TreeviewOutlineAddComponents.PipeDensityAtcx)
            {
                // Unparsable text is stored as 0 rather than rejected, so clearing the field
                // writes a zero temperature.
                if (!double.TryParse(m.Text, out x))
                {
                    x = 0;
                }
                _specificationLibraryModel.MaxDesignTemperature = x;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (s == TreeviewOutlineAddComponents.PipeDensityAtPD)
            {
                if (!double.TryParse(m.Text, out x))
                {
                    x = 0;
                }
                _specificationLibraryModel.MaxDesignPressure = x;
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (s == TreeviewOutlineAddComponents.PipeDesc)
            {
                // The cast throws InvalidCastException if the item's Tag holds another type,
                // before anything is written or saved.
                y = (SpecificationPipe)i.Tag;
                if (!double.TryParse(m.Text, out x))
                {
                    x = 0;
                }

                // w picks the edited column. Unlisted values write nothing, but the library is
                // still saved.
                switch (w)
                {
                    case 4:
                        // In imperial mode the TryParse result is discarded and the text is
                        // re-read as an imperial length into x; an unreadable entry becomes 0. In
                        // SI mode, or when _isImperial is false, the plain TryParse value
                        // stands.
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.Mismatch = x;
                        break;
                    case 6:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.LongWeldMismatch = x;
                        break;
                    // Mass and the out-of-roundness ratio are not lengths, so they skip imperial
                    // reading.
                    case 7:
                        y.TotalMass = x;
                        break;
                    case 8:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.InsulationThickness = x;
                        break;
                    case 9:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.Corrosion = x;
                        break;
                    case 10:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.Erosion = x;
                        break;
                    case 12:
                        y.OutOfRoundnessRatio = x;
                        break;
                    case 13:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.LinerThickness = x;
                        break;
                    case 14:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.TopCoatThickness = x;
                        break;
                    case 15:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.SpecialThickness = x;
                        break;
                    case 16:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        y.BendThickness = x;
                        break;
                    case 17:
                        // Empty text stores -1 rather than 0, so an empty field stays distinct
                        // from a zero density. Non-numeric but non-empty text still stores 0.
                        y.OperatingDensity = (m.Text == "") ? -1 : x;
                        break;
                    case 18:
                        y.TestDensity = (m.Text == "") ? -1 : x;
                        break;
                    case 19:
                        // Description is the raw text; the parsed x is unused here.
                        y.Description = m.Text;
                        break;
                    default:
                        break;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (s == TreeviewOutlineAddComponents.ReducerAngleA)
            {
                // The reducer Tag must be a SpecificationReducerItem, or the cast throws before
                // saving.
                z = (SpecificationReducerItem)i.Tag;
                if (!double.TryParse(m.Text, out x))
                {
                    x = 0;
                }

                switch (w)
                {
                    // Angle is never read as a length, regardless of the unit system.
                    case 3:
                        z.Angle = x;
                        break;
                    case 4:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        z.MinR1R2 = x;
                        break;
                    case 5:
                        if (_isImperial && !(_specificationLibraryModel.Units == UNITSYSTEM.Si || StrUtils.ReadImperialLength(m.Text, ref x, 1)))
                        {
                            x = 0;
                        }
                        z.MinL1L2 = x;
                        break;
                    default:
                        break;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
            else if (s == TreeviewOutlineAddComponents.TeeMinSeparatioZ)
            {
                // The tee Tag must be a SpecificationTeeItem, or the cast throws before saving.
                aa = (SpecificationTeeItem)i.Tag;
                // Tee entries are read one way only: an imperial length when _isImperial is
                // set and units are not SI, otherwise a plain double. Every tee field, R2
                // included, goes through the same length reading.
                if (_isImperial && _specificationLibraryModel.Units != UNITSYSTEM.Si)
                {
                    if (!StrUtils.ReadImperialLength(m.Text, ref x, 1))
                    {
                        x = 0;
                    }
                }
                else if (!double.TryParse(m.Text, out x))
                {
                    x = 0;
                }

                switch (w)
                {
                    case 2:
                        aa.L1 = x;
                        break;
                    case 3:
                        aa.R2 = x;
                        break;
                    case 4:
                        aa.TN_TB_Y = x;
                        break;
                    case 6:
                        aa.RP = x;
                        break;
                    case 7:
                        aa.RE = x;
                        break;
                    case 8:
                        aa.RX = x;
                        break;
                    case 9:
                        aa.PD = x;
                        break;
                    default:
                        break;
                }
                _specificationLibraryViewModel.SaveLibrary(_currentLibraryName, _specificationLibraryModel);
            }
        }
    }
}
