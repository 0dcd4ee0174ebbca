/*
 * Fills a loading-page grid with the stratification or cold spring loads of the current static
 * case, and starts commands that set or clear a stratification on the current selection. Elements
 * whose loads match share one row, and each row gets a colour from a map that is also sent to the
 * draw controller, so the grid and the 3D scene match. CreateStratification reads the shared
 * fields m_SharedLoad and _SharedLoadLine, and ShowSelectedColdspring writes them from the
 * selection. The current selection is read through _SelectionController, and changes go through
 * commandController.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.MetaPiping.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Rebuilds the grid from scratch: columns first, then one row per distinct stratification,
        /// then colours, then a redraw of the scene.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateLoadingPageStratification()
        {
            String header, unit;
            List<LoadRow<Element, Stratification>> stratificationItems;
            int numOfStratifications;

            // When this check is false, the method returns before touching the grid or the scene.
            if (!StateIdentifierWorker.DefineInterpreter(532))
                return;

            // The unit text wraps the angle label, and the header joins the temperature and
            // gradient labels, because the F2 and F3 columns hold either temperatures or gradients
            // depending on the stratification type.
            unit = StateIdentifierWorker.HiddenString(488) + model.Units.GetUnitLabel(UNIT.Angle) + StateIdentifierWorker.HiddenString(492);
            header = StateIdentifierWorker.HiddenString(488) + model.Units.GetUnitLabel(UNIT.Temperature) + StateIdentifierWorker.HiddenString(1124) + model.Units.GetUnitLabel(UNIT.TemperatureGradient) + StateIdentifierWorker.HiddenString(492);
            // Clearing first keeps repeated calls from piling up duplicate columns and rows.
            _LoadingPage.ClearDataGrid();
            _LoadingPage.AddColoredColumn("", StateIdentifierWorker.HiddenString(1064), 50);
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1068), StateIdentifierWorker.HiddenString(992), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1128), StateIdentifierWorker.HiddenString(1048), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1132) + unit, StateIdentifierWorker.HiddenString(1000), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1136) + header, StateIdentifierWorker.HiddenString(1008), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1140) + header, StateIdentifierWorker.HiddenString(1016), 50, "");
            stratificationItems = new List<LoadRow<Element, Stratification>>();

            // Each element is grouped with earlier elements whose stratification matches through
            // HoldsSameLoad. For example, three elements where two carry equal loads give two
            // rows, and the first row holds two elements.
            foreach (KeyValuePair<Element, Stratification> pair in model.StaticCases[currentCase].Stratifications)
            {
                StratificationRowFinder finder = new StratificationRowFinder();
                Element element = pair.Key;
                finder.stratification = pair.Value;
                // Find returns null when no existing row matches, so only the first element of a
                // group creates the row and converts its values from MKS.
                LoadRow<Element, Stratification> parameter = stratificationItems.Find(finder.HoldsSameLoad);
                if (parameter == null)
                {
                    parameter = new LoadRow<Element, Stratification>();
                    stratificationItems.Add(parameter);
                    parameter.m_Value = finder.stratification;
                    parameter.F1 = model.Units.ConvertFromMKS(UNIT.Angle, finder.stratification.Alpha);
                    // A skewed type fills both gradient columns from Gu and Gv.
                    if (finder.stratification.Type == StratificationType.Skewed)
                    {
                        parameter.Text = StateIdentifierWorker.HiddenString(1144);
                        parameter.F2 = model.Units.ConvertFromMKS(UNIT.TemperatureGradient, finder.stratification.Gu);
                        parameter.F3 = model.Units.ConvertFromMKS(UNIT.TemperatureGradient, finder.stratification.Gv);
                    }
                    else
                    {
                        parameter.Text = finder.stratification.Type == StratificationType.HorizontalLinear ? StateIdentifierWorker.HiddenString(1160)
                            : finder.stratification.Type == StratificationType.HorizontalStep ? StateIdentifierWorker.HiddenString(1156)
                            : finder.stratification.Type == StratificationType.HorizontalLaminar ? StateIdentifierWorker.HiddenString(1152)
                            : StateIdentifierWorker.HiddenString(1148);
                        // HorizontalGu fills only F2 with a gradient and leaves F3 at its default.
                        // Every other non-skewed type shows the temperatures T1 and T2.
                        if (finder.stratification.Type == StratificationType.HorizontalGu)
                        {
                            parameter.F2 = model.Units.ConvertFromMKS(UNIT.TemperatureGradient, finder.stratification.Gu);
                        }
                        else
                        {
                            parameter.F2 = model.Units.ConvertTemperatureFromMKS(finder.stratification.T1);
                            parameter.F3 = model.Units.ConvertTemperatureFromMKS(finder.stratification.T2);
                        }
                    }
                }
                // The element is added whether the row is new or found, so every row holds at
                // least one element.
                parameter.m_Objects.Add(element);
            }

            numOfStratifications = stratificationItems.Count;
            for (int count = 0; count < numOfStratifications; count++)
            {
                LoadRow<Element, Stratification> item = stratificationItems[count];
                // The row name joins Node1 of the first grouped element and Node2 of the last one.
                // m_Objects is never empty here, so indexing it is valid.
                item.Name = item.m_Objects[0].Node1.Name + StateIdentifierWorker.HiddenString(1052) + item.m_Objects.Last().Node2.Name;
                // Rows are spread evenly over the range 0 to 1, so four rows give 0, 1/3, 2/3 and
                // 1. A single row uses 0 to avoid dividing by zero.
                double fraction = numOfStratifications != 1 ? (double)count / (double)(numOfStratifications - 1) : 0;
                // The same fraction gives a WPF brush for the grid and a System.Drawing colour for
                // the scene, which keeps both colourings in step.
                item.Brush = new SolidColorBrush(WPFUtils._GetMapColor(fraction));
                System.Drawing.Color mapColor = WPFUtils.GetMapColor(fraction);
                foreach (Element element in item.m_Objects)
                {
                    _DrawController.AddElementToColorList(element, mapColor);
                }
                _LoadingPage.dataGrid.Items.Add(item);
            }

            // The scene is invalidated once, after every element has its colour.
            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Checks the new stratification against the current selection, then queues it as an
        /// undoable command on the selected elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateStratification(Stratification aStratification)
        {
            // Unlike the update methods, this one returns when the check is true.
            if (StateIdentifierWorker.DefineInterpreter(536))
                return;

            // If the value matches the load already shared by the selection, no command is queued.
            if (m_SharedLoad != null && aStratification.IsEquivalent(m_SharedLoad))
                return;

            // Only the step and laminar types carry levels to check. Each level must lie within
            // plus or minus the inner radius, which is the diameter divided by 2 minus the
            // thickness. For example, a diameter of 0.2 and a thickness of 0.01 give a radius of
            // 0.09, so a level of 0.1 is rejected.
            if (aStratification.Type == StratificationType.HorizontalStep || aStratification.Type == StratificationType.HorizontalLaminar)
            {
                double level1 = aStratification.V1;
                double level2 = aStratification.V2;
                // Selected items that are not Piping are skipped. The first piping that fails a
                // check shows a message and stops the method, so no command is added.
                foreach (object selected in _SelectionController.selectedList)
                {
                    Piping piping = selected as Piping;
                    if (piping == null)
                        continue;

                    double radius = piping.Section.Diameter / 2 - piping.Section.Thickness;
                    if (level1 < -radius || level1 > radius)
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(1164));
                        return;
                    }
                    // The step type checks only V1. The laminar type also needs V2 to be in range
                    // and not below V1.
                    if (aStratification.Type != StratificationType.HorizontalLaminar)
                        continue;

                    if (level2 < -radius || level2 > radius)
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(1168));
                        return;
                    }
                    if (level2 < level1)
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(1172));
                        return;
                    }
                }
            }

            // The line found for the shared load is attached before the command captures the
            // value.
            aStratification.Line = _SharedLoadLine;
            // ToList passes a new list to the command, not the selection list itself. Cast throws
            // InvalidCastException if the selection holds an item that is not an Element.
            commandController.AddCommand(new GenericLoadCommand<Element, Stratification>(model, _SelectionController.selectedList.Cast<Element>().ToList(), model.StaticCases[currentCase].Stratifications, aStratification));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveStratification()
        {
            // Builds the same command as CreateStratification but passes null as the value, with
            // no validation and no equality check.
            commandController.AddCommand(new GenericLoadCommand<Element, Stratification>(model, _SelectionController.selectedList.Cast<Element>().ToList(), model.StaticCases[currentCase].Stratifications, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSelectedColdspring()
        {
            // The page title is formatted with the number of selected items.
            m_ColdspringPage.SetTitleDescription(string.Format(StateIdentifierWorker.HiddenString(1060), _SelectionController.selectedList.Count));
            // Finds the cold spring shared by the whole selection and keeps it for the equality
            // check when a new value is created; the line found is written to _SharedLoadLine.
            m_SharedLoad = FindSharedLoad<Element, ColdSpring>(_SelectionController.selectedList.Cast<Element>().ToList(), model.StaticCases[currentCase].ColdSprings, out _SharedLoadLine, null);
            m_ColdspringPage.SetColdspring((ColdSpring)m_SharedLoad);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateLoadingPageColdspring()
        {
            String unit;
            List<LoadRow<Element, ColdSpring>> coldspringItems;
            int numOfColdsprings;

            if (!StateIdentifierWorker.DefineInterpreter(540))
                return;

            unit = StateIdentifierWorker.HiddenString(488) + model.Units.GetUnitLabel(UNIT.Length) + StateIdentifierWorker.HiddenString(492);
            _LoadingPage.ClearDataGrid();
            _LoadingPage.AddColoredColumn("", StateIdentifierWorker.HiddenString(1064), 50);
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1068), StateIdentifierWorker.HiddenString(992), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1176) + unit, StateIdentifierWorker.HiddenString(1000), 50, "");
            coldspringItems = new List<LoadRow<Element, ColdSpring>>();

            foreach (KeyValuePair<Element, ColdSpring> pair in model.StaticCases[currentCase].ColdSprings)
            {
                ColdSpringRowFinder finder = new ColdSpringRowFinder();
                Element element = pair.Key;
                finder.coldspring = pair.Value;
                // Cold springs that match through HoldsSameLoad share a row, so the length is
                // converted once for each group.
                LoadRow<Element, ColdSpring> parameter = coldspringItems.Find(finder.HoldsSameLoad);
                if (parameter == null)
                {
                    parameter = new LoadRow<Element, ColdSpring>();
                    coldspringItems.Add(parameter);
                    parameter.m_Value = finder.coldspring;
                    parameter.F1 = model.Units.ConvertFromMKS(UNIT.Length, finder.coldspring.LengthChange);
                }
                parameter.m_Objects.Add(element);
            }

            numOfColdsprings = coldspringItems.Count;
            for (int count = 0; count < numOfColdsprings; count++)
            {
                LoadRow<Element, ColdSpring> item = coldspringItems[count];
                item.Name = item.m_Objects[0].Node1.Name + StateIdentifierWorker.HiddenString(1052) + item.m_Objects.Last().Node2.Name;
                // Uses the same even spread over 0 to 1 as the stratification rows, with 0 when
                // there is only one row.
                double fraction = numOfColdsprings != 1 ? (double)count / (double)(numOfColdsprings - 1) : 0;
                item.Brush = new SolidColorBrush(WPFUtils._GetMapColor(fraction));
                System.Drawing.Color mapColor = WPFUtils.GetMapColor(fraction);
                foreach (Element element in item.m_Objects)
                {
                    _DrawController.AddElementToColorList(element, mapColor);
                }
                _LoadingPage.dataGrid.Items.Add(item);
            }

            // The scene is redrawn once, after all cold spring elements have their colours.
            _DrawController.InvalidateScene(false);
        }
    }
}
