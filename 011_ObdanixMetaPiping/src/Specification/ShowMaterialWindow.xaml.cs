/*
 * Dialog that shows a single material through a MaterialPage hosted in its frame. Every
 * constructor chains to the application-only one, which creates the page and navigates the frame
 * to it. The two overloads then pass either a Material or a MaterialModel, with the user's unit
 * system, to the page.
 */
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
			// MaterialFrame exists only after InitializeComponent, so navigation must follow it.
			MaterialFrame.NavigationService.Navigate(materialPage);
		}

		/// <summary>Shows one material in the user's units (the anchor-plate and joint windows of 021).</summary>
		public ShowMaterialWindow(IObdanixApplication app, Obdanix.MetaPiping.Core.Material aMaterial, Obdanix.MetaPiping.Core.UNITSYSTEM aUserUnits) : this(app)
		{
			materialPage.ShowOneMaterial(aMaterial, aUserUnits);
		}

		public ShowMaterialWindow(IObdanixApplication app, Obdanix.MetaPiping.Core.MaterialModel aMaterial, Obdanix.MetaPiping.Core.UNITSYSTEM aUserUnits) : this(app)
		{
			materialPage.ShowOneMaterial(aMaterial, aUserUnits);
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Closes without setting DialogResult, so a ShowDialog caller gets false.
			Close();
		}
	}
}
