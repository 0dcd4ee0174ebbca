/*
 * Moves transient load tables between the model's six-column array in MKS units and a list of rows
 * in display units, checks that a transient's time column is usable, and plots its columns on a
 * chart. ConvertTransientToList and ConvertListToTransient work as a pair over the same column
 * layout: time in columns 0 and 1, temperature in 2, then pressure, flow rate and state for PT
 * transients, or a film coefficient in 3 otherwise. DrawTransientCurve picks columns by curve type
 * and passes each to CreateSeries, which reads zero as a missing value and fills it by linear
 * interpolation over time with the help of FindNextNonZeroValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.MetaPiping.Core;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Charting;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Load
{
    public static class TransientUtils
    {
        /// <summary>
        /// Indexed by column number minus one, so columns 2 to 5 are drawn in red, blue, green and
        /// orange, and each quantity keeps its colour in the combined views.
        /// </summary>
        private static readonly SolidColorBrush[] _SeriesBrushes = new SolidColorBrush[] { Brushes.Black, Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.Orange };

        /// <summary>
        /// Builds one line series of the given column against the time in column 0. A zero is read
        /// as a gap and gets one of three values: the straight line between the previous and next
        /// nonzero points, the next nonzero value if there is no earlier one, or the last nonzero
        /// value if none follows. For times 0,1,2,3 and values 10,0,0,40 the plotted points are
        /// 10,20,30,40.
        /// </summary>
        private static ScatterLineSeries CreateSeries(IList<TransientDataItem> items, int index, bool normalize = false)
        {
            ScatterLineSeries series = new ScatterLineSeries();
            double value, scale, lastValue = 0;
            int lastIndex = -1;

            // With normalize, scale starts far below any real value, so the loop below leaves it
            // at the column's maximum and every point is divided by that maximum. Without
            // normalize, dividing by 1 leaves the values unchanged.
            scale = (normalize ? -999999999 : 1);
            series.Stroke = TransientUtils._SeriesBrushes[index - 1];

            if (normalize)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Values[index] > scale) scale = items[i].Values[index];
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                value = items[i].Values[index];
                if (value != 0)
                {
                    // Only real nonzero readings become the left anchor. Interpolated values never
                    // replace it, so a whole run of zeros is filled from the same two anchors.
                    lastIndex = i;
                    lastValue = value;
                }
                else
                {
                    int nextIndex;
                    value = FindNextNonZeroValue(items, index, i, lastValue, out nextIndex);
                    // Interpolation needs an anchor on both sides. Otherwise value already holds
                    // the next nonzero reading, or lastValue when no nonzero reading follows.
                    if (nextIndex != -1 && lastIndex != -1)
                    {
                        double xDiff = items[nextIndex].Values[0] - items[lastIndex].Values[0];
                        double yDiff = value - lastValue;
                        double x1 = items[i].Values[0] - items[lastIndex].Values[0];

                        // Linear interpolation in time: in the example above, at time 1 xDiff is
                        // 3, yDiff is 30 and x1 is 1, which gives 10 + 10 = 20.
                        value = lastValue + (yDiff / xDiff) * x1;
                    }
                }
                series.DataPoints.Add(new ScatterDataPoint() { XValue = items[i].Values[0], YValue = value / scale });
            }
            return series;
        }

        /// <summary>
        /// Replaces every series on the chart with the curves for the chosen type and builds the
        /// axis titles from the unit labels in aUnits.
        /// </summary>
        public static void DrawTransientCurve(RadCartesianChart aChart, IList<TransientDataItem> aTransient, TransientCurveType aCurveType, Units aUnits)
        {
            aChart.Series.Clear();
            aChart.VerticalAxis.ShowLabels = true;

            // With no data, a single point at the origin is drawn, so the chart still has one
            // series to show.
            if (aTransient == null || aTransient.Count == 0)
            {
                ScatterLineSeries test = new ScatterLineSeries();
                test.DataPoints.Add(new ScatterDataPoint() { XValue = 0, YValue = 0 });
                aChart.Series.Add(test);

                return;
            }

            aChart.HorizontalAxis.Title = "Time (" + aUnits.GetUnitLabel(UNIT.Time) + ")";

            switch (aCurveType)
            {
                case TransientCurveType.Temperature:
                    {
                        aChart.VerticalAxis.Title = "Temperature (" + aUnits.GetUnitLabel(UNIT.Temperature) + ")";
                        ScatterLineSeries TR = CreateSeries(aTransient, 2);
                        aChart.Series.Add(TR);
                        break;
                    }
                case TransientCurveType.Pressure:
                    {
                        aChart.VerticalAxis.Title = "Pressure (" + aUnits.GetUnitLabel(UNIT.Pressure) + ")";
                        ScatterLineSeries TP = CreateSeries(aTransient, 3);
                        aChart.Series.Add(TP);
                        break;
                    }
                case TransientCurveType.Flowrate:
                    {
                        aChart.VerticalAxis.Title = "Flowrate (" + aUnits.GetUnitLabel(UNIT.FlowRate) + ")";
                        ScatterLineSeries MF = CreateSeries(aTransient, 4);
                        aChart.Series.Add(MF);
                        break;
                    }
                case TransientCurveType.State:
                    {
                        aChart.VerticalAxis.Title = "Phase";
                        ScatterLineSeries ST = CreateSeries(aTransient, 5);
                        aChart.Series.Add(ST);
                        break;
                    }
                case TransientCurveType.FilmCoefficient:
                    {
                        aChart.VerticalAxis.Title = "Coefficient (" + aUnits.GetUnitLabel(UNIT.FilmCoefficient) + ")";
                        // Film transients keep their coefficient in column 3, the slot that
                        // pressure uses in PT transients, so the same column is read here.
                        ScatterLineSeries TP = CreateSeries(aTransient, 3);
                        aChart.Series.Add(TP);
                        break;
                    }
                case TransientCurveType.AllWater:
                    {
                        aChart.VerticalAxis.Title = "Normalized parametes of water (\x00B0C)";
                        // Each curve is divided by its own maximum, so the values on the shared
                        // axis have no single unit and the labels are hidden.
                        aChart.VerticalAxis.ShowLabels = false;
                        aChart.Series.Add(CreateSeries(aTransient, 2, true));
                        aChart.Series.Add(CreateSeries(aTransient, 3, true));
                        aChart.Series.Add(CreateSeries(aTransient, 4, true));
                        aChart.Series.Add(CreateSeries(aTransient, 5, true));
                        break;
                    }
                case TransientCurveType.AllFilm:
                    {
                        aChart.VerticalAxis.Title = "Normalized parametes of water (\x00B0C)";
                        aChart.VerticalAxis.ShowLabels = false;
                        aChart.Series.Add(CreateSeries(aTransient, 2, true));
                        aChart.Series.Add(CreateSeries(aTransient, 3, true));
                        break;
                    }
            }
        }

        /// <summary>
        /// Scans forward from the row after position, one row per recursive call, and returns the
        /// first nonzero value in the column, with its row in foundIndex. If it reaches the end, it
        /// returns defaultValue and sets foundIndex to -1.
        /// </summary>
        private static double FindNextNonZeroValue(IList<TransientDataItem> items, int index, int position, double defaultValue, out int foundIndex)
        {
            if (position + 1 < items.Count)
            {
                double next = items[position + 1].Values[index];
                if (next != 0)
                {
                    foundIndex = position + 1;
                    return next;
                }
                else
                {
                    return FindNextNonZeroValue(items, index, position + 1, defaultValue, out foundIndex);
                }
            }
            else
            {
                foundIndex = -1;
                return defaultValue;
            }
        }

        /// <summary>
        /// Rebuilds transientData from the MKS array, converting each column to display units. The
        /// list is cleared first, so a null transient or a null array leaves it empty.
        /// </summary>
        public static void ConvertTransientToList(Transient transient, Units units, IList<TransientDataItem> transientData)
        {
            transientData.Clear();

            if (transient == null || transient.TR == null)
            {
                return;
            }

            for (int i = 0; i < transient.TR.GetLength(0); i++)
            {
                TransientDataItem item = new TransientDataItem();
                item.Values[0] = units.ConvertFromMKS(UNIT.Time, transient.TR[i, 0]);
                item.Values[1] = units.ConvertFromMKS(UNIT.Time, transient.TR[i, 1]);
                item.Values[2] = units.ConvertTemperatureFromMKS(transient.TR[i, 2]);
                if (transient.Type == TransientType.PT)
                {
                    item.Values[3] = units.ConvertFromMKS(UNIT.Pressure, transient.TR[i, 3]);
                    item.Values[4] = units.ConvertFromMKS(UNIT.FlowRate, transient.TR[i, 4]);
                    // The state is cast to int, so any fractional part is dropped before it
                    // reaches the list.
                    item.Values[5] = (int)transient.TR[i, 5];
                }
                else
                {
                    // For non-PT transients only columns 0 to 3 are filled here.
                    item.Values[3] = units.ConvertFromMKS(UNIT.FilmCoefficient, transient.TR[i, 3]);
                }
                transientData.Add(item);
            }
        }

        /// <summary>
        /// Does the reverse of ConvertTransientToList: writes the rows back into transient.TR in
        /// MKS units and replaces any earlier array. An empty list sets TR to null.
        /// </summary>
        public static void ConvertListToTransient(IList<TransientDataItem> transientData, Units units, Transient transient)
        {
            if (transientData.Count == 0)
            {
                transient.TR = null;
                return;
            }

            // The array always has six columns whatever the type, so for non-PT transients columns
            // 4 and 5 stay at 0.
            transient.TR = new double[transientData.Count, 6];

            for (int i = 0; i < transientData.Count; i++)
            {
                TransientDataItem item = transientData[i];
                transient.TR[i, 0] = units.ConvertToMKS(UNIT.Time, item.Values[0]);
                transient.TR[i, 1] = units.ConvertToMKS(UNIT.Time, item.Values[1]);
                // A zero temperature is stored as zero without conversion, so the zero that
                // CreateSeries reads as a gap is still zero in the array.
                transient.TR[i, 2] = (item.Values[2] != 0) ? units.ConvertTemperatureToMKS(item.Values[2]) : 0;
                if (transient.Type == TransientType.PT)
                {
                    transient.TR[i, 3] = units.ConvertToMKS(UNIT.Pressure, item.Values[3]);
                    transient.TR[i, 4] = units.ConvertToMKS(UNIT.FlowRate, item.Values[4]);
                    transient.TR[i, 5] = item.Values[5];
                }
                else
                {
                    transient.TR[i, 3] = units.ConvertToMKS(UNIT.FilmCoefficient, item.Values[3]);
                }
            }
        }

        /// <summary>
        /// Accepts a transient whose time column (column 0) never decreases and starts at zero;
        /// equal neighbours are allowed. Times 0,1,1,2 return true, while 1,2 or 0,2,1 return
        /// false. A null array fails, and user-defined transients pass without any check.
        /// </summary>
        public static bool TransientHasAscendantTimeStep(Transient aTransient)
        {
            if (aTransient.TR == null)
            {
                return false;
            }

            if (aTransient.Type == TransientType.UserDef)
            {
                return true;
            }

            List<double> timeStep = new List<double>();
            for (int i = 0; i < aTransient.TR.GetLength(0); i++)
            {
                timeStep.Add(aTransient.TR[i, 0]);
            }

            // Zip pairs each time with the next one. With fewer than two rows there are no pairs,
            // and All yields true.
            bool tester = timeStep.Zip(timeStep.Skip(1), (a, b) => a <= b).All(x => x);
            if (!tester)
            {
                return false;
            }

            // An array with no rows skips this check and so returns true.
            if (aTransient.TR.GetLength(0) > 0)
            {
                // The first time step must be zero
                tester = aTransient.TR[0, 0] == 0;
            }
            return tester;
        }
    }
}
