/*
 * Plots the curves of one SpectrumDamping on a Telerik chart. Each time the list selection
 * changes, the chart is emptied and one coloured scatter-line series is built for each selected
 * curve from its X/Y points.
 */
namespace Obdanix.MetaPiping.Specification
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;
	using Telerik.Windows.Controls.ChartView;
	using Obdanix.MetaPiping.Core;
	using Obdanix.Helper;

	/// <summary>
	/// Interaction logic for ShowSpectrumWindow.xaml
	/// </summary>
	public partial class ShowSpectrumWindow : Window
	{
		private SpectrumDamping spectrum;
		/// <summary>
		/// Colours cycle by a curve's position in spectrum.Curves, not by selection order. For
		/// example, the sixth curve (index 5) gets 5 % 4 = 1, which is yellow.
		/// </summary>
		private SolidColorBrush[] curveBrushes = new[] { Brushes.Red, Brushes.Yellow, Brushes.Green, Brushes.Blue };

		public ShowSpectrumWindow(SpectrumDamping spectrum)
		{
			InitializeComponent();

			this.spectrum = spectrum;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void listSpectra_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Obdanix.Lists.MethodDispatcher.DeleteEvent(628))
			{
				// Clearing first leaves only the current selection on the chart.
				chartSpectra.Series.Clear();
				foreach (SpectrumCurve curve in listSpectra.SelectedItems)
				{
					int index = spectrum.Curves.IndexOf(curve);

					ScatterLineSeries part = new ScatterLineSeries();
					part.Stroke = curveBrushes[index % curveBrushes.Length];

					chartSpectra.Series.Add(part);

					for (int i = 0; i < curve.Points.Count; i++)
					{
						part.DataPoints.Add(new Telerik.Charting.ScatterDataPoint { XValue = curve.Points[i].X, YValue = curve.Points[i].Y });
					}
				}
			}
		}
	}
}
