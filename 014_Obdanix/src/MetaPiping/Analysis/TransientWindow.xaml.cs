using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Obdanix.Metapiping.Analysis
{
    /// <summary>
    /// Graphs a transient .ini result file: each line made only of numbers is one time step, its
    /// first number the time and each further number a point of its own curve. Other lines
    /// (sections, keys, text) are not drawn.
    /// </summary>
    public partial class TransientWindow : Window
    {
        public TransientWindow(string aFilename)
        {
            InitializeComponent();
            Title = Path.GetFileName(aFilename);
            chartTransient.HorizontalAxis = new LinearAxis();
            chartTransient.VerticalAxis = new LinearAxis();
            foreach (ScatterLineSeries series in ReadCurves(File.ReadAllLines(aFilename)))
                chartTransient.Series.Add(series);
        }

        private static List<ScatterLineSeries> ReadCurves(string[] aLines)
        {
            List<ScatterLineSeries> curves = new List<ScatterLineSeries>();
            foreach (string line in aLines)
            {
                string[] fields = line.Split(new[] { ' ', '\t', ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                double[] values = new double[fields.Length];
                bool numeric = fields.Length > 1;
                for (int i = 0; numeric && i < fields.Length; i++)
                    numeric = double.TryParse(fields[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
                if (!numeric)
                    continue;
                for (int i = 1; i < values.Length; i++)
                {
                    if (curves.Count < i)
                        curves.Add(new ScatterLineSeries());
                    curves[i - 1].DataPoints.Add(new ScatterDataPoint { XValue = values[0], YValue = values[i] });
                }
            }
            return curves;
        }
    }
}
