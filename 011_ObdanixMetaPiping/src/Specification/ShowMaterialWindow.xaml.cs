namespace Obdanix.MetaPiping.Specification
{
	using System.Windows;
	using System.Windows.Controls;
	using Obdanix.SDK;
	using Obdanix.Helper;

	/// <summary>
	/// Interaction logic for ShowMaterialWindow.xaml
	/// </summary>
	public partial class ShowMaterialWindow : Window
	{
		private IObdanixApplication application;
		private MaterialPage materialPage;

		public ShowMaterialWindow(IObdanixApplication app)
		{
			InitializeComponent();

			application = app;

			materialPage = new MaterialPage();
			// The page is shown inside the frame, and the frame's own navigation bar is hidden in
			// the XAML.
			MaterialFrame.NavigationService.Navigate(materialPage);
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// DialogResult is never set here, so ShowDialog returns false even when OK is pressed.
			Close();
		}
	}
}
