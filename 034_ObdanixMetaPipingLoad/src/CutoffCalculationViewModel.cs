/*
 * Drives a cutoff-frequency dialog by reading damping and precision percentages from the view,
 * converting them to fractions and passing them to the CutoffFrequency object. The criteria curves
 * are recomputed and replotted only when the damping changes. The cutoff itself is recalculated on
 * every call, and its three results are written to labels. ViewCurves plots each selected
 * criterion array against the shared frequency array.
 */
using System.Windows;
using Obdanix.SDK;
using Obdanix.Helper;
using System.Windows.Controls;
using Obdanix.Treeview;
using Telerik.Windows.Controls.ChartView;
using Telerik.Charting;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Obdanix.MetaPiping.Core;
using static Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker;

namespace Obdanix.MetaPiping.Load
{
    public class CutoffCalculationViewModel
    {
        public CutoffCalculationViewModel(CutoffCalculation aView, CutoffFrequency aCutoff)
        {
            _View = aView;
            _Cutoff = aCutoff;
        }

        #region Attributes

        private CutoffCalculation _View;

        private CutoffFrequency _Cutoff;
        /// <summary>
        /// Holds the damping fraction used for the last curve computation. It starts at 0, and
        /// Calculate compares against it to skip recomputing unchanged curves.
        /// </summary>
        private double _LastDamping;

        #endregion Attributes

        #region Methods

        public void Calculate()
        {
            double tmpFrac, tmpPrecision, ampli = 0, correl = 0, area = 0;
            // Damping is entered as a percentage and must parse and be non-negative, so 5 becomes
            // 0.05. Any other input shows a message and stops the calculation.
            if (double.TryParse(_View.txtDamping.Text, out tmpFrac) && tmpFrac >= 0)
                tmpFrac /= 100;

            else
            {
                MessageBox.Show(_(888));


                return;
            }

            // Blank precision counts as 0. Otherwise it is also a percentage, so 2 becomes 0.02,
            // and unparsable text shows a message and returns.
            if (string.IsNullOrEmpty(_View.txtPrecision.Text))
                tmpPrecision = 0;

            else if (double.TryParse(_View.txtPrecision.Text, out tmpPrecision))
                tmpPrecision /= 100;

            else
            {
                MessageBox.Show(_(892));


                return;
            }

            // Criteria curves depend only on damping, so they are recomputed and redrawn only when
            // the fraction differs from the one last used.
            if (tmpFrac != _LastDamping)
            {
                _LastDamping = tmpFrac;
                _Cutoff.CalculateCriteriaCurves(tmpFrac);
                ViewCurves();
            }

            // Values come back through out parameters; they start at 0 so labels show 0 if nothing
            // is written.
            _Cutoff.CalculateCutoff(tmpPrecision, out ampli, out correl, out area);
            _View.lblAmpli.Text = ampli.ToString();
            _View.lblCorrel.Text = correl.ToString();
            _View.lblArea.Text = area.ToString();

            if (_View.listCriteria.SelectedIndex == -1)
            {
                _View.listCriteria.SelectedIndex = 0;
            }
        }

        private void InitChart()
        {
            // Frequencies span the horizontal axis on a logarithmic scale, and the vertical axis
            // has an empty title.
            _View.chartCriteria.HorizontalAxis = new LogarithmicAxis {Title = _(788)};
            _View.chartCriteria.VerticalAxis = new LinearAxis { Title = "" };
            _View.chartCriteria.Series.Clear();
        }

        public void ViewCurves()
        {
            ScatterLineSeries serie;

            // Each call rebuilds the chart from scratch. It adds one series per selected list item
            // that matches one of the three criterion items, and other items add nothing.
            _View.chartCriteria.Series.Clear();
            foreach (var item in _View.listCriteria.SelectedItems)
            {

                serie = new ScatterLineSeries();
                if (item == _View.lbiCorrel)
                {
                    // Criterion arrays are read with the index of Freqs, so each must hold at
                    // least as many values as Freqs.
                    for (int i = 0; i < _Cutoff.Freqs.Length; i++)
                        serie.DataPoints.Add(new ScatterDataPoint
                        {
                            XValue = _Cutoff.Freqs[i],
                            YValue = _Cutoff.Correls[i]
                        });
                    serie.Stroke = new SolidColorBrush(Colors.Blue);
                    _View.chartCriteria.Series.Add(serie);
                }

                if (item == _View.lbiArea)
                {
                    for (int i = 0; i < _Cutoff.Freqs.Length; i++)
                        serie.DataPoints.Add(new ScatterDataPoint
                        {
                            XValue = _Cutoff.Freqs[i],
                            YValue = _Cutoff.NormAreas[i]
                        });
                    serie.Stroke = new SolidColorBrush(Colors.Green);
                    _View.chartCriteria.Series.Add(serie);
                }

                if (item == _View.lbiDynAmpl)
                {
                    for (int i = 0; i < _Cutoff.Freqs.Length; i++)
                        serie.DataPoints.Add(new ScatterDataPoint
                        {
                            XValue = _Cutoff.Freqs[i],
                            YValue = _Cutoff.DynAmpls[i]
                        });
                    serie.Stroke = new SolidColorBrush(Colors.Red);
                    _View.chartCriteria.Series.Add(serie);
                }
            }
        }
        #endregion Methods


    }
}
