/*
 * Modal dialog that keeps the Clamp passed to its constructor and closes with a positive result
 * when OK is clicked.
 */
namespace Obdanix.MetaPiping.Specification
{
	using System.Windows;
	using System.Windows.Controls;
	using Obdanix.MetaPiping.Core;
	using Obdanix.Helper;

	/// <summary>
	/// Interaction logic for ShowClampCurvesWindow.xaml
	/// </summary>
	public partial class ShowClampCurvesWindow : Window
	{
		public ShowClampCurvesWindow(Clamp aClamp)
		{
			InitializeComponent();
			clamp = aClamp;
		}

		private Clamp clamp;

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting this requires the window to have been opened with ShowDialog, which then
			// returns true.
			DialogResult = true;
			Close();
		}
	}
}
