/*
 * Shows a two-pane bolt library page, with a file hierarchy in one frame and bolt properties in
 * the other. SetApplication must run before Update or the accessors: it stores the application,
 * sets up and creates the database folder, and initializes both child pages. Selection,
 * unit-system and translation calls are passed through to the child pages.
 */
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.IO;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BoltDatabasePage.xaml
    /// </summary>
    public partial class BoltDatabasePage : Page
    {
        /// <summary>
        /// Only creates the child pages; they are not shown in their frames until Update runs.
        /// </summary>
        public BoltDatabasePage()
        {
            InitializeComponent();
            hierarchyPage = new Controls.FileHierarchyPage();
            boltPropertiesPage = new BoltPropertiesPage();
        }


        private IObdanixApplication m_Application;

        private string m_DatabaseDirectory;


        public Controls.FileHierarchyPage hierarchyPage;
        public BoltPropertiesPage boltPropertiesPage;



        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            
           
            var datadir = Path.Combine(m_Application.GetDatasDirectory(), MethodDispatcher.HiddenString(0));

            // The database folder sits two levels below the application's data directory.
            m_DatabaseDirectory = Path.Combine(datadir, MethodDispatcher.HiddenString(280));
            

            // The folder is created if missing, so the hierarchy page has a directory to list.
            if (!Directory.Exists(m_DatabaseDirectory))
                Directory.CreateDirectory(m_DatabaseDirectory);

            // The properties page's OnEvent is passed as a callback, so events from the hierarchy
            // page reach the properties page.
            hierarchyPage.SetApplication(m_Application, m_DatabaseDirectory, MethodDispatcher.HiddenString(280), boltPropertiesPage.OnEvent);

            boltPropertiesPage.SetApplication(m_Application);

            Update();
        }

        public void TranslateAll()
        {
            this.hierarchyPage.TranslateAll();
            this.boltPropertiesPage.TranslateAll();
        }

        /// <summary>
        /// Each call navigates both frames again and then refreshes both pages.
        /// </summary>
        public void Update()
        {
            HierarchyFrame.NavigationService.Navigate(hierarchyPage);
            PropertiesFrame.NavigationService.Navigate(boltPropertiesPage);

            this.hierarchyPage.Refresh();
            this.boltPropertiesPage.Refresh();
        }

        /// <summary>
        /// The conversion flag is passed unchanged to the properties page.
        /// </summary>
        public BoltModel GetSelected(bool aConvertToMKS)
        {
            return this.boltPropertiesPage.GetSelected(aConvertToMKS);
        }

        public UNITSYSTEM GetLibraryUnitSystem()
        {
            return this.boltPropertiesPage.GetLibraryUnitSystem();
        }

        public void SetSelected(UNITSYSTEM aUserUnits, Bolt aMKSBolt)
        {
            this.boltPropertiesPage.SetSelected(aUserUnits, aMKSBolt);
        }
    }
}
