/*
 * Builds a clamp database screen by showing a file hierarchy page and a clamp properties page in
 * two frames. The hierarchy page reports its events straight to the properties page's OnEvent
 * handler. SetApplication must run first: it picks the database folder, sets up both child pages
 * and then calls Update.
 */
using Obdanix.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Interaction logic for ClampDatabasePage.xaml
	/// </summary>
	public partial class ClampDatabasePage : Page
	{
		public ClampDatabasePage()
		{
			InitializeComponent();
			// Both child pages are created once here and reused every time the frames navigate.
			hierarchyPage = new Obdanix.Controls.FileHierarchyPage();
			clampPropertiesPage = new Obdanix.MetaPiping.Pages.ClampPropertiesPage();
		}

		Obdanix.SDK.IObdanixApplication _Application;

		string _DirectoryPath;
		public Obdanix.Controls.FileHierarchyPage hierarchyPage;
		public Obdanix.MetaPiping.Pages.ClampPropertiesPage clampPropertiesPage;
		public void SetApplication(Obdanix.SDK.IObdanixApplication aApplication)
		{
			_Application = aApplication;
			string lDatabasesDirectory = Path.Combine(_Application.GetDatasDirectory(), "Databases");
			_DirectoryPath = Path.Combine(lDatabasesDirectory, "GasketsAndClamps");
			// Creating the folder when it is missing gives the hierarchy page a directory to list.
			if (!Directory.Exists(_DirectoryPath))
			{
				Directory.CreateDirectory(_DirectoryPath);
			}
			// Passing clampPropertiesPage.OnEvent as the callback links the two pages.
			hierarchyPage.SetApplication(_Application, _DirectoryPath, "Clamp", clampPropertiesPage.OnEvent);
			clampPropertiesPage.SetApplication(_Application);
			Update();
		}
		public void TranslateAll()
		{
			hierarchyPage.TranslateAll();
			clampPropertiesPage.TranslateAll();
		}
		public void Update()
		{
			// Navigating each frame to its page again and then calling Refresh reloads both views.
			HierarchyFrame.NavigationService.Navigate(hierarchyPage);
			PropertiesFrame.NavigationService.Navigate(clampPropertiesPage);
			hierarchyPage.Refresh();
			clampPropertiesPage.Refresh();
		}
		public Clamp GetSelected(bool aConvertToMKS)
		{
			// Reading and writing the selection both go through the properties page.
			return clampPropertiesPage.GetSelected(aConvertToMKS);
		}
		public void SetSelected(UNITSYSTEM aUserUnits, Clamp aMKSClamp, double aPipeMKSDiameter)
		{
			clampPropertiesPage.SetSelected(aUserUnits, aMKSClamp, aPipeMKSDiameter);
		}
	}
}
