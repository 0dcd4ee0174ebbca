/*
 * Fills the review data grid, the custom legend and the drawing's element colors for one review
 * mode: distinct room temperatures or design conditions. Each method runs the same sequence: it
 * checks ProccesorPolicyListener.GetTest, calls PrepareGrid on dataGrid, creates a new custom
 * legend, sets m_ReviewDataType, adds the columns, adds one row per distinct value and then colors
 * elements through drawController. Values are converted from MKS into display units before they
 * are compared or shown. Each row's position in the list gives a color fraction, and the element
 * coloring reuses that position.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Revision.Listeners;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        /// <summary>
        /// Lists each distinct room temperature as a grid row with its own color, then colors every
        /// element by its room temperature.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillRoomTemperatures()
        {
            List<Double> temperatures;
            Double temperature;
            Double celsiusRoomTemperature;

            // Returns without touching the grid or legend when GetTest(120) gives false.
            if (!ProccesorPolicyListener.GetTest(120))
                return;

            // Stops if PrepareGrid reports false, before the legend and review type are changed.
            if (!PrepareGrid(dataGrid))
                return;

            //Legend and custom legend//
            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;

            m_ReviewDataType = ReviewDataType.RoomTemperatures;
            //Add datagrid column//
            WPFUtils.AddDatagridColoredColumn(dataGrid, "", ProccesorPolicyListener.HiddenString(444), 50);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(1084) + m_Model.Units.GetUnitLabel(UNIT.Temperature) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(1088), 150, FontWeights.Regular, "");

            //Build up list of unique temperatures
            temperatures = new List<Double>();
            // The default room temperature is always entry 0, so its color fraction is 0 and
            // elements with no temperature of their own can reuse index 0 below.
            celsiusRoomTemperature = m_Model.Units.ConvertTemperatureFromMKS(m_Model.DefaultRoomTemperature);
            temperatures.Add(celsiusRoomTemperature);
            temperature = 0;

            foreach (Element element in m_Model.Elements)
            {
                Nullable<Double> elementTemperature = element.RoomTemperature;

                if (elementTemperature == null)
                    continue;

                temperature = m_Model.Units.ConvertTemperatureFromMKS((Double)elementTemperature);

                // Duplicates are found by exact double equality on converted values, so a
                // temperature equal to the default is not added a second time.
                if (temperatures.IndexOf(temperature) == -1)
                    temperatures.Add(temperature);
            }

            // Row i gets the color fraction i / Count; for example, three temperatures give 0, 1/3
            // and 2/3.
            for (int i = 0; i < temperatures.Count; i++)
            {
                dataGrid.Items.Add(new RoomTemperatureElement()
                {
                    Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor(i / (Double)temperatures.Count)),
                    RoomTemperature = temperatures[i],

                });

                // The legend is keyed by the temperature's string form, and this check skips a key
                // that is already present.
                if (!drawController.customLegend.legendLines.ContainsKey(temperatures[i].ToString()))
                {
                    drawController.customLegend.legendLines.Add(temperatures[i].ToString(), WPFUtils.GetMapColor(i / (Double)temperatures.Count));
                }
            }

            //Iterate over elements.  Elements without a room temperature will use the default room temperature color.
            foreach (Element element in m_Model.Elements)
            {
                // Index 0 is the default temperature's slot, used when the element has no room
                // temperature.
                int index = 0;
                Nullable<double> elementTemperature = element.RoomTemperature;

                if (elementTemperature != null)
                {
                    temperature = m_Model.Units.ConvertTemperatureFromMKS((Double)elementTemperature);
                    // The converted value is looked up with the same exact equality used to build
                    // the list, so it matches an entry added in the first loop.
                    index = temperatures.IndexOf(temperature);
                }

                drawController.AddElementToColorList(element, WPFUtils.GetMapColor(index / (Double)temperatures.Count));
            }
        }

        /// <summary>
        /// Lists the model's default design condition and then each design condition as grid rows
        /// with colors, then colors only Piping elements by their condition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillDesignConditions()
        {
            double defaultTemperature;
            double defaultPressure;

            string label;

            int index;

            OperatingCondition designCondition;

            double temperature;
            double pressure;

            if (ProccesorPolicyListener.GetTest(124))
                return;

            if (!PrepareGrid(dataGrid))
                return;

            //Legend and custom legend//
            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;

            m_ReviewDataType = ReviewDataType.DesignConditions;
            WPFUtils.AddDatagridColoredColumn(dataGrid, "", ProccesorPolicyListener.HiddenString(444), 50);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(1092) + m_Model.Units.GetUnitLabel(UNIT.Temperature) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(1096), 150, FontWeights.Regular, "");
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(1100) + m_Model.Units.GetUnitLabel(UNIT.Pressure) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(1104), 150, FontWeights.Regular, "");

            //Build up list of unique operating conditions//

            //Include the system default design condition first
            defaultTemperature = m_Model.Units.ConvertTemperatureFromMKS(m_Model.DefaultDesignCondition.Temperature);
            // Pressure is converted with the generic unit conversion, while temperature uses its
            // own conversion method.
            defaultPressure = m_Model.Units.ConvertFromMKS(UNIT.Pressure, m_Model.DefaultDesignCondition.Pressure);
            // The default condition is always row 0 with color fraction 0, ahead of the model's
            // conditions.
            dataGrid.Items.Add(new DesignConditionElement()
            {

                Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor(0))
                ,
                Temperature = defaultTemperature,
                Pressure = defaultPressure
                ,

            });
            // The legend label is built from the converted temperature, the temperature unit
            // label, the converted pressure and the pressure unit label.
            label = string.Format(ProccesorPolicyListener.HiddenString(1108), defaultTemperature, m_Model.Units.GetUnitLabel(UNIT.Temperature), defaultPressure, m_Model.Units.GetUnitLabel(UNIT.Pressure));
            drawController.customLegend.legendLines.Add(label, WPFUtils.GetMapColor(0));

            for (int i = 0; i < m_Model.DesignConditions.Count; i++)
            {
                designCondition = m_Model.DesignConditions[i];
                temperature = m_Model.Units.ConvertTemperatureFromMKS(designCondition.Temperature);
                pressure = m_Model.Units.ConvertFromMKS(UNIT.Pressure, designCondition.Pressure);

                // Condition i is shown at position i + 1 with fraction (i + 1) / Count; for
                // example, two conditions give 0.5 and 1.0, after the default at 0.
                dataGrid.Items.Add(new DesignConditionElement()
                {
                    Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor((i + 1) / (double)m_Model.DesignConditions.Count)),
                    Temperature = temperature,
                    Pressure = pressure

                });

                //Only add label if it's not already in the legend
                label = string.Format(ProccesorPolicyListener.HiddenString(1108), temperature, m_Model.Units.GetUnitLabel(UNIT.Temperature), pressure, m_Model.Units.GetUnitLabel(UNIT.Pressure));
                // Two conditions that format to the same label share one legend line, which keeps
                // the color of the first one.
                if (!drawController.customLegend.legendLines.ContainsKey(label))
                {
                    drawController.customLegend.legendLines.Add(label, WPFUtils.GetMapColor((i + 1) / (Double)m_Model.DesignConditions.Count));
                }
            }

            //Iterate over elements.  Elements without a design condition, will use the system default design condition.
            foreach (Element element in m_Model.Elements)
            {
                // Elements that are not Piping get no entry in the color list.
                if (element is Piping)
                {
                    if (((Piping)element).DesignCondition == null)
                    {
                        index = 0;
                    }
                    else
                    {
                        // The + 1 skips the default row. If the condition is not in the list,
                        // IndexOf gives -1, so the element falls back to index 0, the default
                        // color.
                        index = m_Model.DesignConditions.IndexOf(((Piping)element).DesignCondition) + 1;
                    }

                    // With no design conditions every element gets color 0, and the division by
                    // Count is never reached.
                    if (m_Model.DesignConditions.Count > 0)
                    {
                        drawController.AddElementToColorList(element, WPFUtils.GetMapColor(index / (Double)m_Model.DesignConditions.Count));
                    }
                    else
                    {
                        drawController.AddElementToColorList(element, WPFUtils.GetMapColor(0));
                    }
                }
            }
        }
    }
}
