/*
 * Fills one cell of a tree view row in the specification database window. InitTextBlock receives
 * the tree item, the TextBlock for one column, a row-kind key and the column index. It sets the
 * block's text, and sometimes its foreground brush, font weight and tooltip. The key is compared
 * against a long chain of strings returned by MethodDispatcher.HiddenString, and the first equal
 * one picks the branch. Data rows read their values from the objects in the item's Tag and Tag2,
 * while header rows use fixed or translated captions and put unit labels from m_Model.Units into
 * tooltips. The method only reads shared state: m_Application, m_Model, m_SpecificationLibrary,
 * m_BlueBrush and m_GrayBrush.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        /// <summary>
        /// NoInlining tells the JIT not to inline this method into its callers. The method only
        /// assigns properties and never resets Foreground, FontWeight or ToolTip, so any property a
        /// branch does not touch keeps whatever value the TextBlock already had. Column is a
        /// zero-based index, and each branch handles only the columns listed in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitTextBlock(ExtendedTreeviewItem item, TextBlock textBlock, string key, int column)
        {
            // A null key returns before any comparison, so the cell is left exactly as it was
            // given.
            if (key == null)
            {
                return;
            }

            // Branches are tested from top to bottom with string value equality, and the first
            // match wins. A key that matches none of them leaves the TextBlock untouched. A key
            // handled near the end is compared against every earlier branch first, so the order of
            // the chain decides which branch a key reaches if two HiddenString calls return equal
            // strings.
            if (key == MethodDispatcher.HiddenString(2156))
            {
                // Fixed-caption row: column is not consulted, so every column of this row shows
                // the same string.
                textBlock.Text = MethodDispatcher.HiddenString(2188);
            }
            else if (key == MethodDispatcher.HiddenString(1720))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2180);
            }
            else if (key == MethodDispatcher.HiddenString(1724))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2184);
            }
            else if (key == MethodDispatcher.HiddenString(2160))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2192);
            }
            else if (key == MethodDispatcher.HiddenString(60))
            {
                // Here the displayed text is the same string the key was matched against.
                textBlock.Text = MethodDispatcher.HiddenString(60);
            }
            else if (key == MethodDispatcher.HiddenString(1364))
            {
                // Tag must hold a PipeBend here, or the cast throws. Column is ignored, so every
                // column of a bend row shows its DN.
                PipeBend pipeBend = (PipeBend)item.Tag;
                textBlock.Text = pipeBend.DN;
            }
            else if (key == MethodDispatcher.HiddenString(3040))
            {
                // The key string itself is passed through GetTranslated, so the cell shows the
                // application's translation of the row kind.
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3040));
            }
            else if (key == MethodDispatcher.HiddenString(2976))
            {
                // A cast to string accepts a null Tag and yields null, which sets Text to null. A
                // Tag of any other type throws.
                string name = (string)item.Tag;
                // A null Tag2 casts to a null model, and that sends the row into the gray branch
                // below.
                SpecificationLibraryModel specificationLibraryModel = (SpecificationLibraryModel)item.Tag2;
                // Tag holds the row name and Tag2 holds the library model. A null model still gets
                // a row: it takes the m_GrayBrush brush, its name in column 0 and fixed
                // text in column 1. Every other column keeps only the brush.
                if (specificationLibraryModel == null)
                {
                    textBlock.Foreground = m_GrayBrush;
                    if (column == 0)
                    {
                        textBlock.Text = name;
                    }
                    else if (column == 1)
                    {
                        textBlock.Text = MethodDispatcher.HiddenString(3088);
                    }
                    // Returning here stops the switch below from reading members of the null
                    // model.
                    return;
                }

                // Columns 2 and 3 share this variable, but each builds a fresh PipingCode from
                // Code and Edition. No value carries over from one cell to the next.
                PipingCode pipingCode;
                // Only columns 0 to 7 are filled. Any other column keeps its previous text.
                switch (column)
                {
                    case 0:
                        textBlock.Text = name;
                        break;
                    case 1:
                        textBlock.Text = specificationLibraryModel.Description;
                        break;
                    case 2:
                        // A Code equal to '*' skips the PipingCode lookup and shows the fallback
                        // string from HiddenString(1780). Any other Code is resolved through
                        // PipingCode and its Name is shown.
                        if (specificationLibraryModel.Code != '*')
                        {
                            pipingCode = new PipingCode(specificationLibraryModel.Code, specificationLibraryModel.Edition);
                            textBlock.Text = pipingCode.Name;
                        }
                        else
                        {
                            textBlock.Text = MethodDispatcher.HiddenString(1780);
                        }
                        break;
                    case 3:
                        // This check looks only at Edition, not at Code. An Edition of 0 shows the
                        // same fallback string as column 2. A nonzero Edition builds a PipingCode
                        // and shows ReleaseDate, even when Code is '*'. For example, Code '*' with
                        // Edition 3 shows the fallback in column 2 but a release date in column 3.
                        if (specificationLibraryModel.Edition != 0)
                        {
                            pipingCode = new PipingCode(specificationLibraryModel.Code, specificationLibraryModel.Edition);
                            textBlock.Text = pipingCode.ReleaseDate;
                        }
                        else
                        {
                            textBlock.Text = MethodDispatcher.HiddenString(1780);
                        }
                        break;
                    case 4:
                        // The value is shown with its plain ToString and no unit conversion. The
                        // header branch for HiddenString(2972) gives columns 4 and 5 Temperature
                        // and Pressure unit tooltips, matching these two positions.
                        textBlock.Text = specificationLibraryModel.MaxDesignTemperature.ToString();
                        break;
                    case 5:
                        textBlock.Text = specificationLibraryModel.MaxDesignPressure.ToString();
                        break;
                    case 6:
                        textBlock.Text = specificationLibraryModel.MaterialLibrary;
                        break;
                    case 7:
                        textBlock.Text = specificationLibraryModel.PipeLibrary;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2988))
            {
                // Tag must hold a SpecificationPipe, or the cast throws. Column is ignored, so
                // every column repeats the same text.
                SpecificationPipe specificationPipe = (SpecificationPipe)item.Tag;
                // The text is ID, then the string from HiddenString(1688), then DN. For an ID "A"
                // and DN "50", the cell shows "A", that string and "50" joined in this order.
                textBlock.Text = specificationPipe.ID + MethodDispatcher.HiddenString(1688) + specificationPipe.DN;
            }
            else if (key == MethodDispatcher.HiddenString(1356))
            {
                textBlock.Text = MethodDispatcher.HiddenString(1356);
                // Group heading row: the caption and bold weight go to every column, because
                // column is not consulted.
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(1340))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2344);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2968))
            {
                textBlock.Text = MethodDispatcher.HiddenString(1728);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2324))
            {
                // Tag must hold a PipeBranchItem here, and every column shows its DN.
                PipeBranchItem pipeBranchItem = (PipeBranchItem)item.Tag;
                textBlock.Text = pipeBranchItem.DN;
            }
            else if (key == MethodDispatcher.HiddenString(2984))
            {
                // Column 0 gets the bold caption. Every other column gets the blue brush and an
                // empty string, which clears any text the block held before.
                if (column != 0)
                {
                    textBlock.Foreground = m_BlueBrush;
                    textBlock.Text = "";
                }
                else
                {
                    textBlock.Text = MethodDispatcher.HiddenString(1340);
                    textBlock.FontWeight = FontWeights.Bold;
                }
            }
            else if (key == MethodDispatcher.HiddenString(1320))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2176);
            }
            else if (key == MethodDispatcher.HiddenString(2140))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2172);
            }
            else if (key == MethodDispatcher.HiddenString(3024))
            {
                // Only columns 0 and 1 are filled. The cast is done only in column 1, so column 0
                // works whatever Tag holds.
                if (column == 0)
                {
                    textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(60));
                }
                else if (column == 1)
                {
                    BeamSection beamSection = (BeamSection)item.Tag;
                    textBlock.Text = beamSection.Name;
                }
            }
            else if (key == MethodDispatcher.HiddenString(1368))
            {
                // Like the other bold rows, the text equals the string the key was matched
                // against.
                textBlock.Text = MethodDispatcher.HiddenString(1368);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2292))
            {
                // Tag must hold a PipeGroupModel, and every column shows its DN.
                PipeGroupModel pipeGroupModel = (PipeGroupModel)item.Tag;
                textBlock.Text = pipeGroupModel.DN;
            }
            else if (key == MethodDispatcher.HiddenString(3036))
            {
                // The translated caption comes from HiddenString(3116), not from the key string
                // itself.
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3116));
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(3016))
            {
                BeamSpecificationModel beamSpecificationModel = (BeamSpecificationModel)item.Tag;
                // The row number is the model's position in m_SpecificationLibrary.Beams plus one,
                // so numbering starts at 1. For example, index 0 shows "1" and index 4 shows "5".
                // If IndexOf reports -1 for a model that is not in Beams, the cell shows "0".
                int num = m_SpecificationLibrary.Beams.IndexOf(beamSpecificationModel);
                textBlock.Text = (num + 1).ToString();
            }
            else if (key == MethodDispatcher.HiddenString(532))
            {
                textBlock.Text = MethodDispatcher.HiddenString(532);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2980))
            {
                textBlock.Text = MethodDispatcher.HiddenString(1684);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2992))
            {
                // This key shows the same caption as the key from HiddenString(2160).
                textBlock.Text = MethodDispatcher.HiddenString(2192);
            }
            else if (key == MethodDispatcher.HiddenString(1828))
            {
                // Tag must hold a WeldingTee here, and every column shows its DN.
                WeldingTee weldingTee = (WeldingTee)item.Tag;
                textBlock.Text = weldingTee.DN;
            }
            else if (key == MethodDispatcher.HiddenString(1344))
            {
                // Header row with captions for columns 0 to 19. The blue brush is set before the
                // switch, so a column beyond 19 still turns blue but gets no text. Length-like
                // columns carry only the Diameter or LinearMass unit label as their tooltip, with
                // no translated explanation.
                textBlock.Foreground = m_BlueBrush;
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
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 5:
                        textBlock.Text = MethodDispatcher.HiddenString(1440);
                        break;
                    case 6:
                        textBlock.Text = MethodDispatcher.HiddenString(1444);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 7:
                        textBlock.Text = MethodDispatcher.HiddenString(1448);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.LinearMass);
                        break;
                    case 8:
                        textBlock.Text = MethodDispatcher.HiddenString(1452);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 9:
                        textBlock.Text = MethodDispatcher.HiddenString(1456);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 10:
                        textBlock.Text = MethodDispatcher.HiddenString(1460);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 11:
                        // Columns 11 and 12 show the same caption string.
                        textBlock.Text = MethodDispatcher.HiddenString(1464);
                        break;
                    case 12:
                        textBlock.Text = MethodDispatcher.HiddenString(1464);
                        break;
                    case 13:
                        textBlock.Text = MethodDispatcher.HiddenString(1468);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 14:
                        textBlock.Text = MethodDispatcher.HiddenString(1472);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 15:
                        textBlock.Text = MethodDispatcher.HiddenString(1476);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 16:
                        // Column 16 shows the same string used as the key for pipe bend rows.
                        textBlock.Text = MethodDispatcher.HiddenString(1364);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 17:
                        textBlock.Text = MethodDispatcher.HiddenString(1480);
                        break;
                    case 18:
                        textBlock.Text = MethodDispatcher.HiddenString(1484);
                        break;
                    case 19:
                        textBlock.Text = MethodDispatcher.HiddenString(1308);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2972))
            {
                // Header row matching the library rows' columns 0 to 7. Only columns 4 and 5 get
                // tooltips, the Temperature and Pressure unit labels.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = MethodDispatcher.HiddenString(60);
                        break;
                    case 1:
                        textBlock.Text = MethodDispatcher.HiddenString(1308);
                        break;
                    case 2:
                        textBlock.Text = MethodDispatcher.HiddenString(1408);
                        break;
                    case 3:
                        textBlock.Text = MethodDispatcher.HiddenString(1412);
                        break;
                    case 4:
                        textBlock.Text = MethodDispatcher.HiddenString(3076);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                        break;
                    case 5:
                        textBlock.Text = MethodDispatcher.HiddenString(3080);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Pressure);
                        break;
                    case 6:
                        textBlock.Text = MethodDispatcher.HiddenString(3084);
                        break;
                    case 7:
                        textBlock.Text = MethodDispatcher.HiddenString(512);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(296))
            {
                textBlock.Text = MethodDispatcher.HiddenString(296);
            }
            else if (key == MethodDispatcher.HiddenString(1348))
            {
                // Only column 4 and columns 6 to 18 receive text. Columns 0 to 3 and 5 keep just
                // the blue brush. Columns 13 to 16 repeat column 8's string, and columns 17 and 18
                // share one string.
                textBlock.Foreground = m_BlueBrush;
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
                    case 13:
                        textBlock.Text = MethodDispatcher.HiddenString(1500);
                        break;
                    case 14:
                        textBlock.Text = MethodDispatcher.HiddenString(1500);
                        break;
                    case 15:
                        textBlock.Text = MethodDispatcher.HiddenString(1500);
                        break;
                    case 16:
                        textBlock.Text = MethodDispatcher.HiddenString(1500);
                        break;
                    case 17:
                        textBlock.Text = MethodDispatcher.HiddenString(1520);
                        break;
                    case 18:
                        textBlock.Text = MethodDispatcher.HiddenString(1520);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(3052))
            {
                // Translated header row. Columns 1 to 4 get a tooltip built from a unit label, the
                // separator from HiddenString(2520) and a translated explanation. Columns 1 to 3
                // use the Stress unit, and column 4 uses Dimensionless.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3156));
                        break;
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3160));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3164));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3168));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3172));
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3176));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3180));
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3184));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Dimensionless) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3188));
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(3044))
            {
                // Columns 1 and 2 combine the Length unit label with a translated explanation.
                // Columns 3 and 4 have no unit, so their tooltip is only the translated text.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3120));
                        break;
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3124));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3128));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3132));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3136));
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3140));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(3144));
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3148));
                        textBlock.ToolTip = m_Application.GetTranslated(MethodDispatcher.HiddenString(3152));
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(3060))
            {
                // Same pattern as the stress header above, but all four tooltip columns use the
                // Diameter unit label.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3192));
                        break;
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3196));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3200));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3208));
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3212));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3216));
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3220));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3224));
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(1380))
            {
                // Tag must hold a PipeReducerItem here, and every column shows its DN.
                PipeReducerItem pipeReducerItem = (PipeReducerItem)item.Tag;
                textBlock.Text = pipeReducerItem.DN;
            }
            else if (key == MethodDispatcher.HiddenString(3068))
            {
                // Only columns 0 to 2 are filled. Both tooltips use the Length unit label followed
                // by the separator and a translated explanation.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3228));
                        break;
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3232));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3236));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3240));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520) + m_Application.GetTranslated(MethodDispatcher.HiddenString(3244));
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2304))
            {
                // Tag must hold a PipeReducer, which is a different type from the PipeReducerItem
                // used by the key from HiddenString(1380).
                PipeReducer pipeReducer = (PipeReducer)item.Tag;
                textBlock.Text = pipeReducer.DN;
            }
            else if (key == MethodDispatcher.HiddenString(1308))
            {
                textBlock.Text = MethodDispatcher.HiddenString(1308);
            }
            else if (key == MethodDispatcher.HiddenString(2312))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2352);
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(3020))
            {
                // The bold caption is translated from HiddenString(3100) and applied to every
                // column.
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3100));
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2996))
            {
                textBlock.Text = MethodDispatcher.HiddenString(2704);
            }
            else if (key == MethodDispatcher.HiddenString(1772))
            {
                textBlock.Text = MethodDispatcher.HiddenString(64);
            }
            else if (key == MethodDispatcher.HiddenString(3008))
            {
                // The translated caption comes from HiddenString(4), and the same bold caption is
                // applied to every column.
                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(4));
                textBlock.FontWeight = FontWeights.Bold;
            }
            else if (key == MethodDispatcher.HiddenString(2300))
            {
                // Columns 1 and 2 show their unit as Length, and column 3 as Mass. The tooltip
                // holds only the unit label.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = MethodDispatcher.HiddenString(524);
                        break;
                    case 1:
                        textBlock.Text = MethodDispatcher.HiddenString(1524);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        textBlock.Text = MethodDispatcher.HiddenString(1528);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 3:
                        textBlock.Text = MethodDispatcher.HiddenString(1532);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2296))
            {
                // Column 0 is set to an empty string explicitly, so a reused block loses any
                // earlier text there. It still takes the blue brush.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = "";
                        break;
                    case 1:
                        textBlock.Text = MethodDispatcher.HiddenString(1424);
                        break;
                    case 2:
                        textBlock.Text = MethodDispatcher.HiddenString(2348);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 3:
                        textBlock.Text = MethodDispatcher.HiddenString(1536);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Diameter);
                        break;
                    case 4:
                        // This caption and its LinearMass tooltip are the same as column 7 of the
                        // header for HiddenString(1344).
                        textBlock.Text = MethodDispatcher.HiddenString(1448);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.LinearMass);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(3012))
            {
                // Every caption here goes through GetTranslated, and no column gets a tooltip.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3104));
                        break;
                    case 1:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3108));
                        break;
                    case 2:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1428));
                        break;
                    case 3:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1308));
                        break;
                    case 4:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(3112));
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2148))
            {
                // Material property header. Column 0 uses the Temperature unit. Columns 1 to 11
                // take their caption from CommonMethods.TranslateMaterialPropertyByCodeIndex,
                // always with HiddenString(2204) as the second argument, and a unit label chosen
                // per column.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = MethodDispatcher.HiddenString(1276);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                        break;
                    case 1:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2200), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.YoungModulus);
                        break;
                    case 2:
                        {
                            // Tag is cast to MaterialModel only in this column, because only the
                            // thermal expansion tooltip depends on the model. The braces keep
                            // materialModel local to this case.
                            MaterialModel materialModel = (MaterialModel)item.Tag;
                            textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2156), MethodDispatcher.HiddenString(2204));
                            // ThermalExpansionOption picks the unit. A value of 0 gives the
                            // ThermalExpansionCoefficient label, and 1 or 2 give
                            // LinearThermalExpansion. Any other value, such as 3, leaves the
                            // tooltip as it was.
                            int option = materialModel.ThermalExpansionOption;
                            if (option == 0)
                            {
                                textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.ThermalExpansionCoefficient);
                            }
                            else if (option == 1 || option == 2)
                            {
                                textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.LinearThermalExpansion);
                            }
                            break;
                        }
                    case 3:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2208), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;
                    case 4:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(1900), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;
                    case 5:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(1896), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;
                    case 6:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2212), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;
                    case 7:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(1904), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                        break;
                    case 8:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2216), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.YoungModulus);
                        break;
                    case 9:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2220), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.YoungModulus);
                        break;
                    case 10:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2224), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Density);
                        break;
                    case 11:
                        textBlock.Text = CommonMethods.TranslateMaterialPropertyByCodeIndex(MethodDispatcher.HiddenString(2228), MethodDispatcher.HiddenString(2204));
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.ThermalConductivity);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2316))
            {
                // Single-caption header: column is ignored, so every column gets the same caption
                // and Length tooltip.
                textBlock.Foreground = m_BlueBrush;
                textBlock.Text = MethodDispatcher.HiddenString(1544);
                textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
            }
            else if (key == MethodDispatcher.HiddenString(2320))
            {
                // This matches the header for HiddenString(2308) below in columns 1 and 2. Only
                // the column 0 caption differs.
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = MethodDispatcher.HiddenString(1560);
                        break;
                    case 1:
                        textBlock.Text = MethodDispatcher.HiddenString(1544);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        textBlock.Text = MethodDispatcher.HiddenString(1532);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2308))
            {
                textBlock.Foreground = m_BlueBrush;
                switch (column)
                {
                    case 0:
                        textBlock.Text = MethodDispatcher.HiddenString(1540);
                        break;
                    case 1:
                        textBlock.Text = MethodDispatcher.HiddenString(1544);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        textBlock.Text = MethodDispatcher.HiddenString(1532);
                        textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Mass);
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(3000))
            {
                // Only columns 0 and 1 get captions, and only column 0 gets a tooltip, the Stress
                // unit label.
                textBlock.Foreground = m_BlueBrush;
                if (column == 0)
                {
                    textBlock.Text = MethodDispatcher.HiddenString(3092);
                    textBlock.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                }
                else if (column == 1)
                {
                    textBlock.Text = MethodDispatcher.HiddenString(3096);
                }
            }
            else if (key == MethodDispatcher.HiddenString(3028))
            {
                // Beam section row. Column 0 shows a translated caption, column 1 the section's
                // Description in bold, and column 2 its fabrication kind. Tag must hold a
                // BeamSection for columns 1 and 2.
                BeamSection beamSection;
                switch (column)
                {
                    case 0:
                        textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(1308));
                        break;
                    case 1:
                        beamSection = (BeamSection)item.Tag;
                        textBlock.Text = beamSection.Description;
                        textBlock.FontWeight = FontWeights.Bold;
                        break;
                    case 2:
                        beamSection = (BeamSection)item.Tag;
                        // Each of the three listed Fabrication values maps to its own translated
                        // word. Any other value leaves the text unchanged.
                        switch (beamSection.Fabrication)
                        {
                            case BeamSectionFabrication.Standard:
                                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(208));
                                break;
                            case BeamSectionFabrication.Fabricated:
                                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(212));
                                break;
                            case BeamSectionFabrication.Imported:
                                textBlock.Text = m_Application.GetTranslated(MethodDispatcher.HiddenString(216));
                                break;
                        }
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(2168))
            {
                // This is the last branch, so a key matching nothing above or here falls through
                // with the TextBlock unchanged.
                textBlock.Text = MethodDispatcher.HiddenString(2196);
            }
        }
    }
}
