/*
 * Fills the text, weight, colour, tooltip and visibility of one cell in the specification tree,
 * chosen by the row's kind key and the column index. InitTextBlock first needs
 * MethodDispatcher.DeleteEvent(200) to return true and a non-null key. It then switches on the
 * key's length and compares the key with strings from MethodDispatcher.HiddenString. Data rows
 * cast the tree item's Tag to the matching specification type and write one of its values, with
 * lengths passed through StrUtils.WriteImperialLength in imperial mode. Header rows write label
 * strings, set bold weight or the _highlightBrush foreground, and put unit labels from
 * _model.Units into the ToolTip. The page fields _isImperial, _specificationLibraryModel, _model,
 * _highlightBrush and _selectedItemName are only read here.
 */
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for SpecificationPage.xaml
    /// </summary>
    public partial class SpecificationPage : Page, IComponentConnector
    {
        /// <summary>
        /// Fills one tree cell: item is the tree row (its Tag holds the specification object), textBlock is
        /// the cell's TextBlock, key is the row's kind key and column is the column index. The method only
        /// writes to textBlock; it never changes the tree item or its Tag.
        /// </summary>
        private void InitTextBlock(ExtendedTreeviewItem item, TextBlock textBlock, string key, int column)
        {
            // DeleteEvent(200) is always called first, and the null test runs only when it returns
            // true. The null test must come before the switch, because key.Length would throw
            // NullReferenceException on a null key.
            if (!MethodDispatcher.DeleteEvent(200) || key == null)
            {
                // The method returns nothing, so the caller cannot tell that the cell was skipped.
                // The TextBlock keeps every property it had before the call.
                return;
            }
            // The switch on key.Length only narrows the candidates. Each case still compares key with
            // the exact key, so a key of the right length that matches no branch leaves the cell
            // untouched. A new kind key must go under the case for its own length, or it will
            // never be reached.
            switch (key.Length)
            {
                // Every length from 3 to 13 has a case. A key shorter than 3 or longer than 13
                // falls past the switch and changes nothing. Each comparison uses C#'s string ==,
                // which is ordinal and case-sensitive, and every HiddenString call runs again on
                // each call to this method.
                case 3:
                    if (key == MethodDispatcher.HiddenString(28))
                    {
                        // The cast throws InvalidCastException if the Tag holds another type, and
                        // member access fails if the Tag is null.
                        SpecificationTee tee = (SpecificationTee)item.Tag;
                        // This branch does not check column, so every column of a tee row shows
                        // the same DN.
                        textBlock.Text = tee.DN;
                    }
                    break;
                // Keys of this length cover three kinds of row. Two read data from the Tag (pipe
                // and bend), and one writes a bold label.
                case 4:
                    if (key == MethodDispatcher.HiddenString(1352))
                    {
                        // As with the tee row, column is ignored, and each cell of a pipe row gets
                        // the pipe's DN.
                        SpecificationPipe pipe = (SpecificationPipe)item.Tag;
                        textBlock.Text = pipe.DN;
                    }
                    else if (key == MethodDispatcher.HiddenString(1364))
                    {
                        // The Tag must hold a SpecificationBend here. Any other type throws before
                        // a column is checked.
                        SpecificationBend bend = (SpecificationBend)item.Tag;
                        // Only columns 0 to 3 are filled for a bend. Any other column leaves the cell
                        // as it was.
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = bend.DN;
                                break;
                            case 1:
                                // Imperial text needs both conditions. For example, with
                                // _isImperial true but _specificationLibraryModel.Units equal to
                                // 0, the else branch writes bend.LR.ToString().
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    // All imperial length conversions in this method pass the same
                                    // two extra arguments, 1.0 and 20.
                                    textBlock.Text = StrUtils.WriteImperialLength(bend.LR, 1.0, 20);
                                }
                                else
                                {
                                    textBlock.Text = bend.LR.ToString();
                                }
                                break;
                            case 2:
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    textBlock.Text = StrUtils.WriteImperialLength(bend.SR, 1.0, 20);
                                }
                                else
                                {
                                    textBlock.Text = bend.SR.ToString();
                                }
                                break;
                            case 3:
                                // Mass is never converted, so it shows the same text whether or
                                // not imperial mode is on.
                                textBlock.Text = bend.Mass.ToString();
                                break;
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(1384))
                    {
                        // For these label rows the text written is the same string the key was
                        // matched against, so the label and the key cannot differ.
                        textBlock.Text = MethodDispatcher.HiddenString(1384);
                        // Bold is set but never cleared anywhere in this method. A TextBlock that
                        // once got bold keeps it on later calls with other keys.
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    break;
                // Three keys share this length. Two are plain bold labels, and one is a header
                // whose column 0 differs from the rest.
                case 5:
                    if (key == MethodDispatcher.HiddenString(1356))
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(1356);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    else if (key == MethodDispatcher.HiddenString(1340))
                    {
                        // Column 0 of this row is the bold header. Every other column gets the
                        // highlight brush and the same _selectedItemName text.
                        if (column == 0)
                        {
                            // The column-0 label is the matched key's own string.
                            textBlock.Text = MethodDispatcher.HiddenString(1340);
                            textBlock.FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            // The cast assumes _highlightBrush holds a Brush. If it holds anything
                            // else, InvalidCastException is thrown.
                            textBlock.Foreground = (Brush)_highlightBrush;
                            // Every column except 0 gets the same text, so _selectedItemName
                            // repeats across the whole row.
                            textBlock.Text = _selectedItemName;
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(68))
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(68);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    break;
                // Only one key has this length: the flange row.
                case 6:
                    if (key == MethodDispatcher.HiddenString(1404))
                    {
                        // A null Tag or a Tag of another type makes this line throw before any
                        // text is written.
                        SpecificationFlange flange = (SpecificationFlange)item.Tag;
                        // Only columns 0, 3 and 4 are filled. Columns 1, 2 and any column above 4
                        // keep their previous text.
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = flange.DN;
                                break;
                            case 3:
                                // In imperial mode the text is written only when LoginGlobal()
                                // returns false. When it returns true, the cell keeps its earlier
                                // text.
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    if (!LoginGlobal())
                                    {
                                        textBlock.Text = StrUtils.WriteImperialLength(flange.Length, 1.0, 20);
                                    }
                                }
                                else
                                {
                                    // This branch runs when _isImperial is false or the library
                                    // model's Units is 0, and it writes the raw value through
                                    // ToString().
                                    textBlock.Text = flange.Length.ToString();
                                }
                                break;
                            case 4:
                                // As with bends, flange mass is written unconverted in either unit
                                // mode.
                                textBlock.Text = flange.Mass.ToString();
                                break;
                        }
                    }
                    break;
                // Four keys share this length. Two are bold labels with unit tooltips, and two are
                // data rows read from the Tag.
                case 7:
                    if (key == MethodDispatcher.HiddenString(1396))
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(1396);
                        textBlock.FontWeight = FontWeights.Bold;
                        // The Length unit tooltip is added only when LoginGlobal() returns true.
                        // Otherwise ToolTip keeps whatever value it already had.
                        if (LoginGlobal())
                        {
                            textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(1320))
                    {
                        // The label text comes from a different key than the one matched, so the
                        // displayed header is not key itself.
                        textBlock.Text = MethodDispatcher.HiddenString(1416);
                        textBlock.FontWeight = FontWeights.Bold;
                        // This header's tooltip gives the thermal conductivity unit label taken
                        // from the page's _model.
                        textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.ThermalConductivity);
                    }
                    else if (key == MethodDispatcher.HiddenString(1372))
                    {
                        // The reducer row ignores column, like the tee and pipe rows, and shows
                        // only DN.
                        SpecificationReducer reducer = (SpecificationReducer)item.Tag;
                        textBlock.Text = reducer.DN;
                    }
                    else if (key == MethodDispatcher.HiddenString(1392))
                    {
                        // SpecificationTeeItem is a different type from the SpecificationTee cast
                        // in the length-3 branch. Each key must match the type stored in the Tag.
                        SpecificationTeeItem teeItem = (SpecificationTeeItem)item.Tag;
                        // Only columns 0, 10, 11 and 12 are filled. Columns 1 to 9 keep their
                        // earlier content.
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = teeItem.DN;
                                break;
                            case 10:
                                // Visibility is set on every call, so a cell that was hidden
                                // becomes visible again once its tee's Type is REDUCING. Hidden
                                // keeps the cell's layout space, unlike Collapsed. The text below
                                // is still written while the cell is hidden.
                                textBlock.Visibility = ((teeItem.Type == TeeType.REDUCING) ? Visibility.Visible : Visibility.Hidden);
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    textBlock.Text = StrUtils.WriteImperialLength(teeItem.CollectorLength, 1.0, 20);
                                }
                                else
                                {
                                    textBlock.Text = teeItem.CollectorLength.ToString();
                                }
                                break;
                            case 11:
                                // This uses the same visibility rule as column 10. For example, a
                                // tee with a Type other than REDUCING gets its BranchLength text,
                                // but the cell stays invisible.
                                textBlock.Visibility = ((teeItem.Type == TeeType.REDUCING) ? Visibility.Visible : Visibility.Hidden);
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    textBlock.Text = StrUtils.WriteImperialLength(teeItem.BranchLength, 1.0, 20);
                                }
                                else
                                {
                                    textBlock.Text = teeItem.BranchLength.ToString();
                                }
                                break;
                            case 12:
                                // Mass follows the same visibility rule and gets no imperial
                                // conversion.
                                textBlock.Visibility = ((teeItem.Type == TeeType.REDUCING) ? Visibility.Visible : Visibility.Hidden);
                                textBlock.Text = teeItem.Mass.ToString();
                                break;
                        }
                    }
                    break;
                // This length holds four keys, but which of them can match depends on
                // LoginGlobal().
                case 8:
                    // For keys of this length, LoginGlobal() decides the branch. When it returns
                    // true, only the key in this block is checked, and the three header keys in
                    // the else-if chain below are never matched, even if key equals one of them.
                    if (LoginGlobal())
                    {
                        if (key == MethodDispatcher.HiddenString(1388))
                        {
                            // The highlight brush is set before the column switch, so even a
                            // column with no case (column above 12) turns highlighted while its text
                            // stays unchanged.
                            textBlock.Foreground = (Brush)_highlightBrush;
                            // This header has one label for each column from 0 to 12. The tooltips
                            // give the Length unit for columns 2 to 4 and 6 to 9, Diameter for
                            // columns 10 and 11, and Stress for column 12.
                            switch (column)
                            {
                                case 0:
                                    // Columns 0, 1 and 5 get a label but no tooltip, so any
                                    // earlier ToolTip on those cells stays.
                                    textBlock.Text = MethodDispatcher.HiddenString(1560);
                                    break;
                                case 1:
                                    textBlock.Text = MethodDispatcher.HiddenString(1564);
                                    break;
                                case 2:
                                    textBlock.Text = MethodDispatcher.HiddenString(1568);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 3:
                                    textBlock.Text = MethodDispatcher.HiddenString(1572);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 4:
                                    textBlock.Text = MethodDispatcher.HiddenString(1576);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 5:
                                    textBlock.Text = MethodDispatcher.HiddenString(1580);
                                    break;
                                case 6:
                                    textBlock.Text = MethodDispatcher.HiddenString(1584);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 7:
                                    textBlock.Text = MethodDispatcher.HiddenString(1588);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 8:
                                    textBlock.Text = MethodDispatcher.HiddenString(1592);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 9:
                                    textBlock.Text = MethodDispatcher.HiddenString(1596);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 10:
                                    textBlock.Text = MethodDispatcher.HiddenString(1600);
                                    // Columns 10 and 11 take the Diameter unit label instead of
                                    // Length.
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                    break;
                                case 11:
                                    textBlock.Text = MethodDispatcher.HiddenString(1604);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                    break;
                                case 12:
                                    // The same label string, paired with the Stress unit, also
                                    // heads one column in the length-10, length-12 and length-13
                                    // header rows.
                                    textBlock.Text = MethodDispatcher.HiddenString(1532);
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                    break;
                            }
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(1312))
                    {
                        // The matched key and the label come from different HiddenString indices,
                        // so the header shows text other than the key.
                        textBlock.Text = MethodDispatcher.HiddenString(1408);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    else if (key == MethodDispatcher.HiddenString(1368))
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(1368);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    else if (key == MethodDispatcher.HiddenString(1336))
                    {
                        // This writes the string that serves as the length-5 key, without bold.
                        // The row therefore shows that header's text in normal weight.
                        textBlock.Text = MethodDispatcher.HiddenString(1340);
                    }
                    break;
                // Only one key has this length, and it writes its own string as a bold label in
                // every column.
                case 9:
                    if (key == MethodDispatcher.HiddenString(1328))
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(1328);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    break;
                // Two highlighted header rows share this length. Both put the same column-0 label,
                // HiddenString(400), in place.
                case 10:
                    if (key == MethodDispatcher.HiddenString(1360))
                    {
                        // As in the other highlighted headers, the foreground is set before the
                        // column switch. Columns above 4 turn highlighted and keep their old text.
                        textBlock.Foreground = (Brush)_highlightBrush;
                        switch (column)
                        {
                            case 0:
                                // HiddenString(400) is the column-0 label for three header rows:
                                // the two of length 10 and the first of length 12.
                                textBlock.Text = MethodDispatcher.HiddenString(400);
                                break;
                            case 1:
                                textBlock.Text = MethodDispatcher.HiddenString(1524);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 2:
                                textBlock.Text = MethodDispatcher.HiddenString(1528);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 3:
                                textBlock.Text = MethodDispatcher.HiddenString(1532);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                break;
                            case 4:
                                textBlock.Text = MethodDispatcher.HiddenString(1536);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(1344))
                    {
                        // This header row covers columns 0 to 19. Columns 11 and 12 share one
                        // label, and any column above 19 keeps the highlight colour but gets no text.
                        textBlock.Foreground = (Brush)_highlightBrush;
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = MethodDispatcher.HiddenString(400);
                                break;
                            case 1:
                                textBlock.Text = MethodDispatcher.HiddenString(1424);
                                break;
                            case 2:
                                textBlock.Text = MethodDispatcher.HiddenString(1428);
                                break;
                            case 3:
                                textBlock.Text = MethodDispatcher.HiddenString(1432);
                                break;
                            case 4:
                                textBlock.Text = MethodDispatcher.HiddenString(1436);
                                // Only some columns of this header get tooltips. Columns 4, 6 and
                                // 8 to 10 use Length, and column 7 uses Mass.
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 5:
                                textBlock.Text = MethodDispatcher.HiddenString(1440);
                                break;
                            case 6:
                                textBlock.Text = MethodDispatcher.HiddenString(1444);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 7:
                                textBlock.Text = MethodDispatcher.HiddenString(1448);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Mass);
                                break;
                            case 8:
                                textBlock.Text = MethodDispatcher.HiddenString(1452);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 9:
                                textBlock.Text = MethodDispatcher.HiddenString(1456);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 10:
                                textBlock.Text = MethodDispatcher.HiddenString(1460);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 11:
                            case 12:
                                textBlock.Text = MethodDispatcher.HiddenString(1464);
                                break;
                            case 13:
                                textBlock.Text = MethodDispatcher.HiddenString(1468);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 14:
                                textBlock.Text = MethodDispatcher.HiddenString(1472);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                // The Length tooltip set just above is replaced by the Diameter
                                // label when LoginGlobal() returns true, so the second assignment
                                // wins.
                                if (LoginGlobal())
                                {
                                    textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                }
                                break;
                            case 15:
                                textBlock.Text = MethodDispatcher.HiddenString(1476);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 16:
                                // This label is the same string that identifies bend rows in the
                                // length-4 branch.
                                textBlock.Text = MethodDispatcher.HiddenString(1364);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 17:
                                textBlock.Text = MethodDispatcher.HiddenString(1480);
                                break;
                            case 18:
                                textBlock.Text = MethodDispatcher.HiddenString(1484);
                                break;
                            case 19:
                                // This label is the same string that the length-11 branch matches
                                // as a bold row key.
                                textBlock.Text = MethodDispatcher.HiddenString(1308);
                                break;
                        }
                    }
                    break;
                // Five keys share this length. They are a bold label, a bold label with a density
                // tooltip, reducer items, another bold label and a highlighted header.
                case 11:
                    if (key == MethodDispatcher.HiddenString(1308))
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(1308);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    else if (key == MethodDispatcher.HiddenString(1324))
                    {
                        // The matched key and the label come from different HiddenString indices.
                        // The tooltip shows the Density unit label.
                        textBlock.Text = MethodDispatcher.HiddenString(1420);
                        textBlock.FontWeight = FontWeights.Bold;
                        textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Density);
                    }
                    else if (key == MethodDispatcher.HiddenString(1380))
                    {
                        // SpecificationReducerItem differs from the SpecificationReducer cast in
                        // the length-7 branch. Only columns 0 to 2 are filled.
                        SpecificationReducerItem reducerItem = (SpecificationReducerItem)item.Tag;
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = reducerItem.DN;
                                break;
                            case 1:
                                // The same imperial rule applies as for bends. Conversion happens
                                // only when _isImperial is set and
                                // _specificationLibraryModel.Units is nonzero.
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    textBlock.Text = StrUtils.WriteImperialLength(reducerItem.Length, 1.0, 20);
                                }
                                else
                                {
                                    textBlock.Text = reducerItem.Length.ToString();
                                }
                                break;
                            case 2:
                                // Reducer item mass is written unconverted.
                                textBlock.Text = reducerItem.Mass.ToString();
                                break;
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(1316))
                    {
                        // The label string differs from the matched key, and the text is bold.
                        textBlock.Text = MethodDispatcher.HiddenString(1412);
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    else if (key == MethodDispatcher.HiddenString(1348))
                    {
                        // This header has no case for columns 0 to 3 or 5. Those cells get the
                        // highlight colour but keep their earlier text.
                        textBlock.Foreground = (Brush)_highlightBrush;
                        switch (column)
                        {
                            case 4:
                                textBlock.Text = MethodDispatcher.HiddenString(1488);
                                break;
                            case 6:
                                textBlock.Text = MethodDispatcher.HiddenString(1492);
                                break;
                            case 7:
                                textBlock.Text = MethodDispatcher.HiddenString(1496);
                                break;
                            case 8:
                            // Columns 8 and 13 to 16 all show one shared label, and columns 17 and
                            // 18 share another.
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                textBlock.Text = MethodDispatcher.HiddenString(1500);
                                break;
                            case 9:
                                textBlock.Text = MethodDispatcher.HiddenString(1504);
                                break;
                            case 10:
                                textBlock.Text = MethodDispatcher.HiddenString(1508);
                                break;
                            case 11:
                                textBlock.Text = MethodDispatcher.HiddenString(1512);
                                break;
                            case 12:
                                textBlock.Text = MethodDispatcher.HiddenString(1516);
                                break;
                            case 17:
                            case 18:
                                textBlock.Text = MethodDispatcher.HiddenString(1520);
                                break;
                        }
                    }
                    break;
                // Two keys share this length: a highlighted header with five labelled columns and
                // a row with one plain label.
                case 12:
                    if (key == MethodDispatcher.HiddenString(1400))
                    {
                        textBlock.Foreground = (Brush)_highlightBrush;
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = MethodDispatcher.HiddenString(400);
                                break;
                            case 1:
                                textBlock.Text = MethodDispatcher.HiddenString(1608);
                                break;
                            case 2:
                                // Column 2 takes its label from a low HiddenString index, with no
                                // tooltip.
                                textBlock.Text = MethodDispatcher.HiddenString(64);
                                break;
                            case 3:
                                // This label and its Diameter tooltip also appear in column 1 of
                                // the length-13 header.
                                textBlock.Text = MethodDispatcher.HiddenString(1544);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 4:
                                textBlock.Text = MethodDispatcher.HiddenString(1532);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                break;
                        }
                    }
                    else if (key == MethodDispatcher.HiddenString(1332))
                    {
                        // The text written is not the key's own string. Column is ignored and no
                        // bold is set.
                        textBlock.Text = MethodDispatcher.HiddenString(532);
                    }
                    break;
                // Only one key has this length. It is a highlighted header with labels for columns
                // 0 to 5.
                case 13:
                    if (key == MethodDispatcher.HiddenString(1376))
                    {
                        textBlock.Foreground = (Brush)_highlightBrush;
                        switch (column)
                        {
                            case 0:
                                textBlock.Text = MethodDispatcher.HiddenString(1540);
                                break;
                            case 1:
                                textBlock.Text = MethodDispatcher.HiddenString(1544);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 2:
                                textBlock.Text = MethodDispatcher.HiddenString(1532);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                break;
                            case 3:
                                textBlock.Text = MethodDispatcher.HiddenString(1548);
                                // Column 3 is the only column in this method that uses the
                                // Temperature unit label.
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Temperature);
                                break;
                            case 4:
                                textBlock.Text = MethodDispatcher.HiddenString(1552);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 5:
                                textBlock.Text = MethodDispatcher.HiddenString(1556);
                                textBlock.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                        }
                    }
                    // After this break no other code runs, so every change made to the TextBlock
                    // comes from the single case branch that matched.
                    break;
            }
        }
    }
}
