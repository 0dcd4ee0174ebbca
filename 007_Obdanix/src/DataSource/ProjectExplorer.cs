/*
 * Connects a data-source area to the host application. SetApplication builds a project explorer
 * page and a data source settings page around one shared DataSourceViewModel, whose file paths are
 * derived from the host's settings directory. The host then drives the class through callbacks:
 * ribbon callbacks create the data tab and its button, tab changes and button clicks show the
 * explorer page, the settings callback opens the data source page, and project changes reload and
 * reselect the explorer tree. The other callbacks read fields that SetApplication fills, so it has
 * to run first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Obdanix.SDK;
using System.Windows.Controls.Ribbon;
using System.IO;
using System.ServiceModel;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Obdanix.MetaPiping.Pages;
using System.Windows.Forms;
using Obdanix.MetaPiping.Core;
using Obdanix.Script;
namespace Obdanix.DataSource
{
    public class ProjectExplorer : IObdanixPlugin, IObdanixTranslatable, IObdanixRibbonObserver, IObdanixSettingItemObserver, IObdanixProjectObserver, IObdanixStartApplicationObserver, IObdanixApplicationArgumentObserver, IObdanixCloseApplicationObserver, IObdanixDataSourceObservable
    {
        /// <summary>
        /// Host reference set by SetApplication; every later callback reaches the host through it
        /// and casts it to the host's observable interfaces.
        /// </summary>
        IObdanixApplication obdanix_Application = null;
        ProjectExplorerPage projectExplorer_Page = null;
        DataSourcePage dataSource_Page = null;
        RibbonGroup histortyTab_RibbonGroup = null;
        RibbonButton showPage_RibbonButton = null;
        /// <summary>
        /// One view model shared by both pages, so a change made through either page is seen by the
        /// other.
        /// </summary>
        DataSourceViewModel dataSourceViewModel = null;
        /// <summary>
        /// Only a file name; SetApplication joins it to the host settings directory to form the
        /// view model's client data file path.
        /// </summary>
        static string TempDsLicenseFileName = "dataSource.time";
        /// <summary>
        /// Translated name of the data tab, stored by AddRibbonTabToRibbon. AddControlsToRibbonTab
        /// and RibbonTabChange compare tab names against it, so while it is still empty no tab name
        /// matches it except an empty one.
        /// </summary>
        string dataTabName_String = "";
        public string Title
        {
            get { return "Data Source Explorer"; }
        }

        public string Description
        {
            get { return "Click to show Data Source Explorer!"; }
        }

        private string SettingItem_Name()
        {
            return "Data Source";
        }

        public void SetApplication(IObdanixApplication application)
        {
            obdanix_Application = application;

            // The two pages are created here, so they exist before any ribbon, settings or project
            // callback uses them.
            projectExplorer_Page = new ProjectExplorerPage(application);
            dataSource_Page = new DataSourcePage();
            string clientDataDirectory = obdanix_Application.GetSettingsDirectory();
            string clientDataFile = Path.Combine(clientDataDirectory,TempDsLicenseFileName);
            // The projects folder sits next to the settings folder, not inside it: settings in
            // C:\App\settings gives C:\App\projects.
            string projectsDirectory = Directory.GetParent(clientDataDirectory).FullName;

            projectsDirectory = Path.Combine(projectsDirectory, "projects");
            dataSourceViewModel = new DataSourceViewModel(clientDataFile, projectsDirectory);
            if (projectExplorer_Page != null)
            {
                projectExplorer_Page.InitializeComponents(dataSourceViewModel);
            }

            dataSource_Page.SetApplication(obdanix_Application, dataSourceViewModel);

            IObdanixSettingsController settingsController = obdanix_Application.GetSettingsController();
              if(  settingsController!=null)
            {
            // Registers the "Data Source" entry. SelectSettingItem and
            // GetSettingItem32x32BitmapImage later answer only for this same name.
            settingsController.AddSettingItemControl(this.SettingItem_Name());
            }
        }

        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            dataTabName_String = obdanix_Application.GetTranslated("DataSource");

            // Add Tab its name
            RibbonTab aTab = ((IObdanixRibbonObservable)obdanix_Application).GetOrCreateRibbonTab(dataTabName_String, "");
            aTab.Visibility = Visibility.Visible;

            aRibbon.SelectedItem = aTab; ;

            // Navigate To Page
            ((IObdanixPageObservable)obdanix_Application).ShowPage(dataSource_Page, "");
        }

        public void AddControlsToRibbonTab(RibbonTab aTab, string aTabName)
        {
            string path = "resources/images/databaseFile32x32.png";
            // Controls are added only to the tab this class created; calls for other tabs fall
            // through without doing anything.
            if (aTabName == dataTabName_String)
            {
                this.histortyTab_RibbonGroup = new RibbonGroup();
                this.histortyTab_RibbonGroup.Header = "DataSources";


                aTab.Items.Add(this.histortyTab_RibbonGroup);

                showPage_RibbonButton = new RibbonButton();
                showPage_RibbonButton.Label = "DataSources";


                BitmapImage bitmapImagePlay = new BitmapImage();
                bitmapImagePlay.BeginInit();
                bitmapImagePlay.UriSource = new Uri(path, UriKind.Relative);
                bitmapImagePlay.EndInit();
                showPage_RibbonButton.LargeImageSource = bitmapImagePlay;
                showPage_RibbonButton.Click += new RoutedEventHandler(showPage_RibbonButton_Click);
                this.histortyTab_RibbonGroup.Items.Add(showPage_RibbonButton);
            }
        }

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        public void RibbonTabChange(string aRibbonTabName)
        {
            // An empty page name for the tab is the case handled here. The project explorer is
            // shown, ribbon tabs after the data tab are hidden, the window title is cleared and
            // the linked models are reset.
            if (((IObdanixPageObservable)obdanix_Application).GetLasPageNameByTabName(aRibbonTabName) == "")
            {
                ((IObdanixPageObservable)obdanix_Application).ShowPage(projectExplorer_Page, "");
                ((IObdanixRibbonObservable)obdanix_Application).ChangeVisibilityOfAllRibbonAfterName(dataTabName_String, Visibility.Hidden);
                projectExplorer_Page.ShowProjectPreview();
                obdanix_Application.SetWindowTitle("");
                ModelHelper.InitializeLinkedModelsAndStructures();
            }
        }
        public void HidingPage(string aPagename)
        {
        }

        void showPage_RibbonButton_Click(object sender, RoutedEventArgs e)
        {
            obdanix_Application.SetHelpTopic(HelpTopic.DataSourceExplorer);
            ((IObdanixPageObservable)obdanix_Application).ShowPage(projectExplorer_Page, "");
        }

        public void TranslateAll()
        {
            // The group and button are created only in AddControlsToRibbonTab for the data tab, so
            // this relies on that method having run first.
            showPage_RibbonButton.Label = obdanix_Application.GetTranslated("DataSource");
            histortyTab_RibbonGroup.Header = obdanix_Application.GetTranslated("DataSource");
            projectExplorer_Page.TranslateAll();
        }

        public void SelectSettingItem(string settingItemName, Frame contentFrame)
        {
            if (settingItemName == this.SettingItem_Name())
            {
                obdanix_Application.SetHelpTopic(HelpTopic.DataSourceExplorerSettings);
                // The settings frame shows the data source page, which shares its view model with
                // the explorer page.
                contentFrame.NavigationService.Navigate(dataSource_Page);
            }
        }

        public BitmapImage GetSettingItem32x32BitmapImage(String settingItemName)
        {
            if (settingItemName == this.SettingItem_Name())
            {

                BitmapImage bitmapImagePlay = new BitmapImage();
                bitmapImagePlay.BeginInit();
                bitmapImagePlay.UriSource = new Uri("resources/images/DB32x32.png", UriKind.Relative);
                bitmapImagePlay.EndInit();
                return bitmapImagePlay;
            }
            // Any other setting name gets no icon.
            return null;
        }

        public void UpdateSettings()
        {
        }

        public void CurrentProjectDataSourceChanged(string NewDataSourceDirectory)
        {
            if (projectExplorer_Page != null)
            {
                // The page is rebuilt from the shared view model, so it reflects the view model's
                // current state.
                projectExplorer_Page.InitializeComponents(dataSourceViewModel);
            }
        }

        public void CurrentProjectChange(string aNewProjectDirectory)
        {
            TreeViewItem foundTItem = null;
            if (projectExplorer_Page != null)
            {
                projectExplorer_Page.InitializeComponents(dataSourceViewModel);

                // Looks up the new project's directory in the rebuilt tree starting at its root.
                // When the search returns null, nothing is selected.
                foundTItem = projectExplorer_Page.ProjectNameExistsInDirectory(aNewProjectDirectory, projectExplorer_Page.TreeRoot);
                if (foundTItem != null)
                {
                    foundTItem.IsSelected = true;
                    projectExplorer_Page.SelectedNode = foundTItem;
                    // The tree item, the page's SelectedNode and the page's own project selection
                    // are all set, so they point to the same project.
                    projectExplorer_Page.SelectProjectOrFolder(aNewProjectDirectory);
                }
            }
        }

        public void CurrentStudyChange(string NewStudyName)
        {
        }

        public string GetStudyDirectory(string aStudyName)
        {
            return "";
        }

        public void CreateNewProject(string NewProjectDirectory, string aDefaultStudyDirectory, string aDefaultStudyName, ObdanixModule aModule)
        {
        }

        public void DeleteProject(string ProjectDirectory)
        {
        }

        public void ExportProject(string aProjectDirectory)
        {
        }

        public void ImportProject(string aFolderDirectory)
        {
        }


        public void ApplicationStarted()
        {
            // This runs before the script lookup below, because that lookup builds its path from
            // GetDatasDirectory.
            obdanix_Application.SetDatasDirectory(dataSourceViewModel.GetCurrentDatasDirectory());

            if (projectExplorer_Page != null)
            {
                projectExplorer_Page.ApplicationStarted();
            }

            IObdanixSettingsController settingsController = obdanix_Application.GetSettingsController();
            if (settingsController != null)
            {
                string scriptsDirectory = Path.Combine(obdanix_Application.GetDatasDirectory(), "scripts");
                List<string> scriptNames = new List<string>();
                // The empty string takes index 0, the index passed as the last argument of
                // AddSettingStringList. The Python script names found under the "scripts" folder
                // of the data directory follow it.
                scriptNames.Add("");
                foreach (string scriptName in ScriptViewModel.GetScriptNames(scriptsDirectory, ScriptType.Python, ObdanixModule.None))
                {
                    scriptNames.Add(scriptName);
                }
                settingsController.AddSettingStringList("Data Source", "Startup script", "", scriptNames, 0);
            }
        }

        public void ApplicationStartedWithArgument(string[] aArgs)
        {
            if (projectExplorer_Page != null)
            {
                projectExplorer_Page.ApplicationStartedWithArgument(aArgs);
            }
        }

        public void DistantStudyCreated(string aProjectName, string aDistantStudyDirectory)
        {
        }
        public bool CanCloseApplication(out string aMessage)
        {
            aMessage = "";
            // Never blocks the host from closing.
            return true;
        }

        public void ApplicationClosed()
        {
            projectExplorer_Page.ApplicationIsClosing();
        }
        public string GetCurrentProjectsDirectory()
        {
            return dataSourceViewModel.GetCurrentProjectsDirectory();
        }



    }
}
