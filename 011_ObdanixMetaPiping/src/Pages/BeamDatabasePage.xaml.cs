/*
 * Shows a file hierarchy and a beam property editor side by side in two frames and returns the
 * selected beam section to callers. SetApplication builds a data folder, gives it to the hierarchy
 * page with the property page's OnEvent as its callback, then navigates and refreshes both pages.
 */
using Obdanix.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BeamDatabasePage.xaml
    /// </summary>
    public partial class BeamDatabasePage : Page
    {
        public BeamDatabasePage()
        {
            InitializeComponent();
            // Both child pages are created once here and reused on every Update navigation.
            hierarchyPage = new FileHierarchyPage();
            propertyPage = new BeamPropertiesPage();
        }

        IObdanixApplication app;
        string ptr;

        public FileHierarchyPage hierarchyPage;
        BeamPropertiesPage propertyPage;

        public void SetApplication(IObdanixApplication aApplication)
        {
            app = aApplication;

            string ptr0 = System.IO.Path.Combine(app.GetDatasDirectory(), MethodDispatcher.HiddenString(0));

            ptr = System.IO.Path.Combine(ptr0, MethodDispatcher.HiddenString(4));

            // Created up front so the folder exists before the hierarchy page is given it.
            if (!Directory.Exists(ptr)) Directory.CreateDirectory(ptr);

            hierarchyPage.SetApplication(app, ptr, MethodDispatcher.HiddenString(4), propertyPage.OnEvent);

            propertyPage.SetApplication(app);

            Update();
        }

        public void TranslateAll()
        {
            hierarchyPage.TranslateAll();

            propertyPage.TranslateAll();
        }

        public void Update()
        {
            HierarchyFrame.NavigationService.Navigate(hierarchyPage);

            PropertiesFrame.NavigationService.Navigate(propertyPage);

            hierarchyPage.Refresh();

            propertyPage.Refresh();
        }

        /// <summary>
        /// The property page holds the selection, and this method only forwards it.
        /// </summary>
        public BeamSection GetSelected()
        {
            return propertyPage.GetSelected();
        }
    }
}
