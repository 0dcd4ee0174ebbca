/*
 * Hosts a file-hierarchy page and a workflow-definition page in two frames of one settings page.
 * SetApplication must run first: it puts the hierarchy folder under the application's data
 * directory, creates the folder if missing, and hands the hierarchy page the definition page's
 * OnEvent callback, so events from the hierarchy reach the definition page. Update then shows and
 * refreshes both sub-pages.
 */
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Supervisor.Properties;
using System.IO;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Obdanix.Supervisor
{
    /// <summary>
    /// Interaction logic for SupervisorSettingPage.xaml
    /// </summary>
    public partial class SupervisorSettingPage : Page
    {
        private IObdanixApplication mApplication;

        private string mHierarchyDirectory;


        WorkflowDefinitionPage WorkflowDefinitionPage = null;

        FileHierarchyPage WorkflowHierarchyPage = null;

        /// <summary>
        /// Both sub-pages are built once here, and every later Update navigates to these same
        /// instances.
        /// </summary>
        public SupervisorSettingPage()
        {
            InitializeComponent();
            WorkflowDefinitionPage = new WorkflowDefinitionPage();
            WorkflowHierarchyPage = new FileHierarchyPage();
        }

        /// <summary>
        /// Translate application.
        /// </summary>
        public void TranslateAll()
        {
            WorkflowHierarchyPage.TranslateAll();

            WorkflowDefinitionPage.TranslateAll();
        }

        public void SetApplication(IObdanixApplication aApplication)
        {
            mApplication = aApplication;
            //- get application utilities for visual interaction
            string lSettingsDirectory = string.Empty;

            lSettingsDirectory = mApplication.GetDatasDirectory();

            mHierarchyDirectory = Path.Combine(lSettingsDirectory, Properties.Resources.ProjectDirectory);

            // Created up front so the hierarchy page is handed a folder that exists.
            if (!Directory.Exists(mHierarchyDirectory))
                Directory.CreateDirectory(mHierarchyDirectory);

            //- pass these utilities to your UI model
            WorkflowHierarchyPage.SetApplication(mApplication
                , mHierarchyDirectory
                , Properties.Resources.Workflow
                , WorkflowDefinitionPage.OnEvent);
            // The definition page gets the application only after the hierarchy page has been
            // given its callback.
            WorkflowDefinitionPage.SetApplication(mApplication);

            //- update your ui
            Update();
        }

        #region IObdanixSettingsPage

        /// <summary>
        /// Update your controls here.
        /// </summary>
        public void Update()
        {
            // Navigating before Refresh puts each sub-page in its frame before its contents are
            // reloaded.
            WorkflowHierarchyFrame.NavigationService.Navigate(WorkflowHierarchyPage);

            WorkflowDefinitionFrame.NavigationService.Navigate(WorkflowDefinitionPage);

            WorkflowHierarchyPage.Refresh();

            WorkflowDefinitionPage.Refresh(false);
        }

        #endregion IObdanixSettingsPage
    }
}
