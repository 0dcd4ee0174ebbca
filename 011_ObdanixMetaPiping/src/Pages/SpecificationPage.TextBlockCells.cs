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
        /// Fills one tree cell: i is the tree row (its Tag holds the specification object), m is
        /// the cell's TextBlock, s is the row's kind key and w is the column index. The method only
        /// writes to m; it never changes the tree item or its Tag.
        /// </summary>
        private void InitTextBlock(ExtendedTreeviewItem i, TextBlock m, string s, int w)
        {
            // Nothing is written when the dispatcher check fails or when the row has no kind key,
            // so the cell keeps whatever text and style it already had.
            if (!MethodDispatcher.DeleteEvent(200) || s == null)
            {
                return;
            }
            // The switch on s.Length only narrows the candidates. Each case still compares s with
            // the exact key, so a key of the right length that matches no branch leaves the cell
            // untouched. A new kind key must go under the case for its own length, or it will
            // never be reached.
            switch (s.Length)
            {
                case 3:
                    if (s == MethodDispatcher.AddEvent(28))
                    {
                        // The cast assumes a row with this key always carries a SpecificationTee
                        // in its Tag. Any other Tag type throws InvalidCastException here.
                        SpecificationTee tee = (SpecificationTee)i.Tag;
                        m.Text = tee.DN;
                    }
                    break;
                case 4:
                    if (s == MethodDispatcher.AddEvent(1352))
                    {
                        SpecificationPipe pipe = (SpecificationPipe)i.Tag;
                        m.Text = pipe.DN;
                    }
                    else if (s == MethodDispatcher.AddEvent(1364))
                    {
                        SpecificationBend bend = (SpecificationBend)i.Tag;
                        // Only columns 0 to 3 are filled for a bend. Any other w leaves the cell
                        // as it was.
                        switch (w)
                        {
                            case 0:
                                m.Text = bend.DN;
                                break;
                            case 1:
                                // Lengths use imperial form only when both conditions hold, that
                                // is the flag is set and the unit system is not 0. In every other
                                // case the raw number is printed with ToString, which uses the
                                // current culture's decimal separator.
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    // The same arguments 1.0 and 20 are passed at every imperial
                                    // length call in this method, so all length cells share one
                                    // format. Change them everywhere together or the columns will
                                    // differ.
                                    m.Text = StrUtils.WriteImperialLength(bend.LR, 1.0, 20);
                                }
                                else
                                {
                                    m.Text = bend.LR.ToString();
                                }
                                break;
                            case 2:
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    m.Text = StrUtils.WriteImperialLength(bend.SR, 1.0, 20);
                                }
                                else
                                {
                                    m.Text = bend.SR.ToString();
                                }
                                break;
                            case 3:
                                m.Text = bend.Mass.ToString();
                                break;
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(1384))
                    {
                        // Header rows reuse the key's own text as the label and set it bold, which
                        // marks them apart from value rows.
                        m.Text = MethodDispatcher.AddEvent(1384);
                        m.FontWeight = FontWeights.Bold;
                    }
                    break;
                case 5:
                    if (s == MethodDispatcher.AddEvent(1356))
                    {
                        m.Text = MethodDispatcher.AddEvent(1356);
                        m.FontWeight = FontWeights.Bold;
                    }
                    else if (s == MethodDispatcher.AddEvent(1340))
                    {
                        // Column 0 of this row is the bold header. Every other column gets the
                        // highlight brush and the same _selectedItemName text.
                        if (w == 0)
                        {
                            m.Text = MethodDispatcher.AddEvent(1340);
                            m.FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            // The cast assumes _highlightBrush holds a Brush. If it holds anything
                            // else, InvalidCastException is thrown.
                            m.Foreground = (Brush)_highlightBrush;
                            m.Text = _selectedItemName;
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(68))
                    {
                        m.Text = MethodDispatcher.AddEvent(68);
                        m.FontWeight = FontWeights.Bold;
                    }
                    break;
                case 6:
                    if (s == MethodDispatcher.AddEvent(1404))
                    {
                        SpecificationFlange flange = (SpecificationFlange)i.Tag;
                        // Flange columns 1 and 2 are skipped, and so is any column above 4, so
                        // those cells are left untouched.
                        switch (w)
                        {
                            case 0:
                                m.Text = flange.DN;
                                break;
                            case 3:
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    // In imperial mode the flange length is written only when
                                    // LoginGlobal() returns false. When it returns true the cell
                                    // keeps its previous text, and the metric branch is not used
                                    // either.
                                    if (!LoginGlobal())
                                    {
                                        m.Text = StrUtils.WriteImperialLength(flange.Length, 1.0, 20);
                                    }
                                }
                                else
                                {
                                    m.Text = flange.Length.ToString();
                                }
                                break;
                            case 4:
                                m.Text = flange.Mass.ToString();
                                break;
                        }
                    }
                    break;
                case 7:
                    if (s == MethodDispatcher.AddEvent(1396))
                    {
                        m.Text = MethodDispatcher.AddEvent(1396);
                        m.FontWeight = FontWeights.Bold;
                        // The length-unit tooltip is attached to this header only when
                        // LoginGlobal() returns true.
                        if (LoginGlobal())
                        {
                            m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(1320))
                    {
                        // The label text comes from a different key than the one matched, so the
                        // displayed header is not s itself.
                        m.Text = MethodDispatcher.AddEvent(1416);
                        m.FontWeight = FontWeights.Bold;
                        m.ToolTip = _model.Units.GetUnitLabel(UNIT.ThermalConductivity);
                    }
                    else if (s == MethodDispatcher.AddEvent(1372))
                    {
                        SpecificationReducer reducer = (SpecificationReducer)i.Tag;
                        m.Text = reducer.DN;
                    }
                    else if (s == MethodDispatcher.AddEvent(1392))
                    {
                        SpecificationTeeItem teeItem = (SpecificationTeeItem)i.Tag;
                        // Tee items fill column 0 and columns 10 to 12. Other columns are left as
                        // they were.
                        switch (w)
                        {
                            case 0:
                                m.Text = teeItem.DN;
                                break;
                            case 10:
                                // Visibility is set before the text. Columns 10 to 12 are shown
                                // only for REDUCING tees; for other tee types they are hidden but
                                // still filled. Hidden keeps the cell's layout space, so the
                                // columns stay aligned.
                                m.Visibility = ((teeItem.Type == TeeType.REDUCING) ? Visibility.Visible : Visibility.Hidden);
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    m.Text = StrUtils.WriteImperialLength(teeItem.CollectorLength, 1.0, 20);
                                }
                                else
                                {
                                    m.Text = teeItem.CollectorLength.ToString();
                                }
                                break;
                            case 11:
                                m.Visibility = ((teeItem.Type == TeeType.REDUCING) ? Visibility.Visible : Visibility.Hidden);
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    m.Text = StrUtils.WriteImperialLength(teeItem.BranchLength, 1.0, 20);
                                }
                                else
                                {
                                    m.Text = teeItem.BranchLength.ToString();
                                }
                                break;
                            case 12:
                                m.Visibility = ((teeItem.Type == TeeType.REDUCING) ? Visibility.Visible : Visibility.Hidden);
                                m.Text = teeItem.Mass.ToString();
                                break;
                        }
                    }
                    break;
                case 8:
                    // For keys of this length, LoginGlobal() decides the branch. When it returns
                    // true, only the key in this block is checked, and the three header keys in
                    // the else-if chain below are never matched, even if s equals one of them.
                    if (LoginGlobal())
                    {
                        if (s == MethodDispatcher.AddEvent(1388))
                        {
                            // The highlight brush is set before the column switch, so even a
                            // column with no case (w above 12) turns highlighted while its text
                            // stays unchanged.
                            m.Foreground = (Brush)_highlightBrush;
                            switch (w)
                            {
                                case 0:
                                    // Columns 0 to 12 of this header row each get their own label.
                                    // A column's tooltip names the unit its values are shown in:
                                    // length, small length or stress.
                                    m.Text = MethodDispatcher.AddEvent(1560);
                                    break;
                                case 1:
                                    m.Text = MethodDispatcher.AddEvent(1564);
                                    break;
                                case 2:
                                    m.Text = MethodDispatcher.AddEvent(1568);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 3:
                                    m.Text = MethodDispatcher.AddEvent(1572);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 4:
                                    m.Text = MethodDispatcher.AddEvent(1576);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 5:
                                    m.Text = MethodDispatcher.AddEvent(1580);
                                    break;
                                case 6:
                                    m.Text = MethodDispatcher.AddEvent(1584);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 7:
                                    m.Text = MethodDispatcher.AddEvent(1588);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 8:
                                    m.Text = MethodDispatcher.AddEvent(1592);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 9:
                                    m.Text = MethodDispatcher.AddEvent(1596);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                    break;
                                case 10:
                                    m.Text = MethodDispatcher.AddEvent(1600);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                    break;
                                case 11:
                                    m.Text = MethodDispatcher.AddEvent(1604);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                    break;
                                case 12:
                                    m.Text = MethodDispatcher.AddEvent(1532);
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                    break;
                            }
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(1312))
                    {
                        m.Text = MethodDispatcher.AddEvent(1408);
                        m.FontWeight = FontWeights.Bold;
                    }
                    else if (s == MethodDispatcher.AddEvent(1368))
                    {
                        m.Text = MethodDispatcher.AddEvent(1368);
                        m.FontWeight = FontWeights.Bold;
                    }
                    else if (s == MethodDispatcher.AddEvent(1336))
                    {
                        // The label is taken from another key and is not made bold, unlike the
                        // header rows around it.
                        m.Text = MethodDispatcher.AddEvent(1340);
                    }
                    break;
                case 9:
                    if (s == MethodDispatcher.AddEvent(1328))
                    {
                        m.Text = MethodDispatcher.AddEvent(1328);
                        m.FontWeight = FontWeights.Bold;
                    }
                    break;
                case 10:
                    if (s == MethodDispatcher.AddEvent(1360))
                    {
                        // This header row highlights all columns and labels columns 0 to 4, with
                        // unit tooltips where a column holds a measured value.
                        m.Foreground = (Brush)_highlightBrush;
                        switch (w)
                        {
                            case 0:
                                m.Text = MethodDispatcher.AddEvent(400);
                                break;
                            case 1:
                                m.Text = MethodDispatcher.AddEvent(1524);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 2:
                                m.Text = MethodDispatcher.AddEvent(1528);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 3:
                                m.Text = MethodDispatcher.AddEvent(1532);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                break;
                            case 4:
                                m.Text = MethodDispatcher.AddEvent(1536);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(1344))
                    {
                        // This header row covers columns 0 to 19. Columns 11 and 12 share one
                        // label, and any w above 19 keeps the highlight colour but gets no text.
                        m.Foreground = (Brush)_highlightBrush;
                        switch (w)
                        {
                            case 0:
                                m.Text = MethodDispatcher.AddEvent(400);
                                break;
                            case 1:
                                m.Text = MethodDispatcher.AddEvent(1424);
                                break;
                            case 2:
                                m.Text = MethodDispatcher.AddEvent(1428);
                                break;
                            case 3:
                                m.Text = MethodDispatcher.AddEvent(1432);
                                break;
                            case 4:
                                m.Text = MethodDispatcher.AddEvent(1436);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 5:
                                m.Text = MethodDispatcher.AddEvent(1440);
                                break;
                            case 6:
                                m.Text = MethodDispatcher.AddEvent(1444);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 7:
                                m.Text = MethodDispatcher.AddEvent(1448);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Mass);
                                break;
                            case 8:
                                m.Text = MethodDispatcher.AddEvent(1452);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 9:
                                m.Text = MethodDispatcher.AddEvent(1456);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 10:
                                m.Text = MethodDispatcher.AddEvent(1460);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 11:
                            case 12:
                                m.Text = MethodDispatcher.AddEvent(1464);
                                break;
                            case 13:
                                m.Text = MethodDispatcher.AddEvent(1468);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 14:
                                m.Text = MethodDispatcher.AddEvent(1472);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                // The length tooltip is set first and then replaced by the
                                // small-length unit when LoginGlobal() returns true. Which unit
                                // ends up in the tooltip depends on that check.
                                if (LoginGlobal())
                                {
                                    m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                }
                                break;
                            case 15:
                                m.Text = MethodDispatcher.AddEvent(1476);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 16:
                                m.Text = MethodDispatcher.AddEvent(1364);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 17:
                                m.Text = MethodDispatcher.AddEvent(1480);
                                break;
                            case 18:
                                m.Text = MethodDispatcher.AddEvent(1484);
                                break;
                            case 19:
                                m.Text = MethodDispatcher.AddEvent(1308);
                                break;
                        }
                    }
                    break;
                case 11:
                    if (s == MethodDispatcher.AddEvent(1308))
                    {
                        m.Text = MethodDispatcher.AddEvent(1308);
                        m.FontWeight = FontWeights.Bold;
                    }
                    else if (s == MethodDispatcher.AddEvent(1324))
                    {
                        m.Text = MethodDispatcher.AddEvent(1420);
                        m.FontWeight = FontWeights.Bold;
                        // The density-unit tooltip tells the user the unit of this header's
                        // values.
                        m.ToolTip = _model.Units.GetUnitLabel(UNIT.Density);
                    }
                    else if (s == MethodDispatcher.AddEvent(1380))
                    {
                        SpecificationReducerItem reducerItem = (SpecificationReducerItem)i.Tag;
                        // Reducer items fill columns 0 to 2 only, and the length column follows
                        // the same imperial or metric rule as the other length cells.
                        switch (w)
                        {
                            case 0:
                                m.Text = reducerItem.DN;
                                break;
                            case 1:
                                if (_isImperial && _specificationLibraryModel.Units != 0)
                                {
                                    m.Text = StrUtils.WriteImperialLength(reducerItem.Length, 1.0, 20);
                                }
                                else
                                {
                                    m.Text = reducerItem.Length.ToString();
                                }
                                break;
                            case 2:
                                m.Text = reducerItem.Mass.ToString();
                                break;
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(1316))
                    {
                        m.Text = MethodDispatcher.AddEvent(1412);
                        m.FontWeight = FontWeights.Bold;
                    }
                    else if (s == MethodDispatcher.AddEvent(1348))
                    {
                        // Only the listed columns get a label. Columns 0 to 3 and 5 are
                        // highlighted but keep their old text. Several columns share one label: 8
                        // and 13 to 16 share one, and 17 and 18 share another.
                        m.Foreground = (Brush)_highlightBrush;
                        switch (w)
                        {
                            case 4:
                                m.Text = MethodDispatcher.AddEvent(1488);
                                break;
                            case 6:
                                m.Text = MethodDispatcher.AddEvent(1492);
                                break;
                            case 7:
                                m.Text = MethodDispatcher.AddEvent(1496);
                                break;
                            case 8:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                m.Text = MethodDispatcher.AddEvent(1500);
                                break;
                            case 9:
                                m.Text = MethodDispatcher.AddEvent(1504);
                                break;
                            case 10:
                                m.Text = MethodDispatcher.AddEvent(1508);
                                break;
                            case 11:
                                m.Text = MethodDispatcher.AddEvent(1512);
                                break;
                            case 12:
                                m.Text = MethodDispatcher.AddEvent(1516);
                                break;
                            case 17:
                            case 18:
                                m.Text = MethodDispatcher.AddEvent(1520);
                                break;
                        }
                    }
                    break;
                case 12:
                    if (s == MethodDispatcher.AddEvent(1400))
                    {
                        // This header row labels columns 0 to 4. Columns 3 and 4 carry the
                        // small-length and stress unit tooltips.
                        m.Foreground = (Brush)_highlightBrush;
                        switch (w)
                        {
                            case 0:
                                m.Text = MethodDispatcher.AddEvent(400);
                                break;
                            case 1:
                                m.Text = MethodDispatcher.AddEvent(1608);
                                break;
                            case 2:
                                m.Text = MethodDispatcher.AddEvent(64);
                                break;
                            case 3:
                                m.Text = MethodDispatcher.AddEvent(1544);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 4:
                                m.Text = MethodDispatcher.AddEvent(1532);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                break;
                        }
                    }
                    else if (s == MethodDispatcher.AddEvent(1332))
                    {
                        // The text comes from a key outside the header range and is not bold, so
                        // this row reads as a plain entry.
                        m.Text = MethodDispatcher.AddEvent(532);
                    }
                    break;
                case 13:
                    if (s == MethodDispatcher.AddEvent(1376))
                    {
                        // Columns 0 to 5 are labelled here. Column 3 is the only cell in this
                        // method with a temperature tooltip.
                        m.Foreground = (Brush)_highlightBrush;
                        switch (w)
                        {
                            case 0:
                                m.Text = MethodDispatcher.AddEvent(1540);
                                break;
                            case 1:
                                m.Text = MethodDispatcher.AddEvent(1544);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Diameter);
                                break;
                            case 2:
                                m.Text = MethodDispatcher.AddEvent(1532);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
                                break;
                            case 3:
                                m.Text = MethodDispatcher.AddEvent(1548);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Temperature);
                                break;
                            case 4:
                                m.Text = MethodDispatcher.AddEvent(1552);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                            case 5:
                                m.Text = MethodDispatcher.AddEvent(1556);
                                m.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
                                break;
                        }
                    }
                    break;
            }
        }
    }
}
