/*
 * Shows a rating database as two frames: a file hierarchy page and a rating properties page.
 * SetApplication builds the Rating/User folder under the application's data directory and creates
 * it if it is missing. It then points the hierarchy page at that folder, with the properties
 * page's OnEvent as its event callback, and navigates and refreshes both pages. Selection and
 * unit-system queries are passed through to the properties page.
 */
using Obdanix.SDK;
using Obdanix.Controls;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for RatingDatabasePage.xaml
    /// </summary>
    public partial class RatingDatabasePage
    {
        public RatingDatabasePage()
        {
            InitializeComponent();
            // Both pages are created once here, and Update navigates the frames to these same
            // instances.
            hierarchyPage = new FileHierarchyPage();
            propertiesPage = new RatingPropertiesPage();
        }

        private IObdanixApplication m_Application;
        private string m_UserDirectory;
        public FileHierarchyPage hierarchyPage;
        private RatingPropertiesPage propertiesPage;

        #region Construction and Initialization ##################################################
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            // For a data directory D, the user folder becomes D/Rating/User.
            var path = System.IO.Path.Combine(m_Application.GetDatasDirectory(), "Rating");
            m_UserDirectory = System.IO.Path.Combine(path, "User");
            if (!System.IO.Directory.Exists(m_UserDirectory))
            {
                System.IO.Directory.CreateDirectory(m_UserDirectory);
            }
            // Events from the hierarchy are delivered to the properties page through its OnEvent
            // handler.
            hierarchyPage.SetApplication(m_Application, m_UserDirectory, "User", propertiesPage.OnEvent);

            propertiesPage.SetApplication(m_Application);
            Update();
        }

        public void TranslateAll()
        {
            hierarchyPage.TranslateAll();
            propertiesPage.TranslateAll();
        }

        public void Update()
        {
            HierarchyFrame.NavigationService.Navigate(hierarchyPage);
            PropertiesFrame.NavigationService.Navigate(propertiesPage);
            hierarchyPage.Refresh();
            propertiesPage.Refresh();
        }
        #endregion Construction and Initialization

        #region Access Functions #################################################################
        public RatingGroup GetSelected() { return propertiesPage.GetSelected(); }

        public UNITSYSTEM GetLibraryUnitSystem() { return propertiesPage.GetLibraryUnitSystem(); }
        #endregion Access Functions
    }
}
