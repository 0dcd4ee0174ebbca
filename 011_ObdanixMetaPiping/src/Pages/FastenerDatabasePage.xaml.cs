using Obdanix.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System;
using System.IO;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    public partial class FastenerDatabasePage : Page
    {
        public FastenerDatabasePage()
        {
            InitializeComponent();
            hierarchyPage = new FileHierarchyPage();
            propertiesPage = new FastenerPropertiesPage();
        }

        #region Fields

        private IObdanixApplication m_Application;
        private string m_DatabaseDirectory;
        public FileHierarchyPage hierarchyPage;
        private FastenerPropertiesPage propertiesPage;

        #endregion Fields

        #region Public Methods

        /// <summary>
        ///     Sets the application, creates the fastener database directory
        ///     when it does not exist yet and initializes the hierarchy and
        ///     properties pages.
        /// </summary>
        /// <param name="aApplication"></param>
        public void SetApplication(IObdanixApplication aApplication)
        {
            String datasDirectory;

            m_Application = aApplication;
            datasDirectory = Path.Combine(m_Application.GetDatasDirectory(),
                MethodDispatcher.HiddenString(0));
            m_DatabaseDirectory = Path.Combine(datasDirectory,
                MethodDispatcher.HiddenString(564));

            // CreateDirectory also creates the data subfolder if it is missing, so one call is
            // enough for both levels.
            if (!Directory.Exists(m_DatabaseDirectory))
                Directory.CreateDirectory(m_DatabaseDirectory);

            // This must run after the folder exists so the hierarchy page can list it. The same
            // folder name is passed as the hierarchy's label. propertiesPage.OnEvent is the
            // callback that lets the hierarchy forward its events to the properties page.
            hierarchyPage.SetApplication(m_Application, m_DatabaseDirectory,
                MethodDispatcher.HiddenString(564), propertiesPage.OnEvent);
            // The properties page gets the application only after the hierarchy is wired, and
            // before Update refreshes it.
            propertiesPage.SetApplication(m_Application);
            // Update navigates and refreshes, so it needs both pages to have their application set
            // first.
            Update();
        }

        /// <summary>
        ///     Translates the texts of the hierarchy page and of the
        ///     properties page.
        /// </summary>
        public void TranslateAll()
        {
            hierarchyPage.TranslateAll();
            propertiesPage.TranslateAll();
        }

        /// <summary>
        ///     Shows the hierarchy page and the properties page in their
        ///     frames and refreshes both.
        /// </summary>
        public void Update()
        {
            // Both frames navigate before the refreshes, so the refreshed content is the content
            // shown.
            HierarchyFrame.NavigationService.Navigate(hierarchyPage);
            PropertiesFrame.NavigationService.Navigate(propertiesPage);
            hierarchyPage.Refresh();
            propertiesPage.Refresh();
        }

        /// <summary>
        ///     This method is to get the Selected MKS Fastener from the
        ///     Properties Page
        /// </summary>
        /// <returns>
        ///     Fastener Object in MKS Units.
        /// </returns>
        public Fastener GetSelected()
        {
            return propertiesPage.GetSelected();
        }

        /// <summary>
        ///     This method is to set the Selected MKS Fastener from outside the
        ///     Properties Page.
        /// </summary>
        public void SetSelected(UNITSYSTEM aUserUnits, Fastener aMKSFastener)
        {
            // The fastener is passed in MKS units. aUserUnits only selects the unit system the
            // page shows.
            propertiesPage.SetSelected(aUserUnits, aMKSFastener);
        }

        #endregion Public Methods
    }
}
