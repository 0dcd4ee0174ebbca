/*
 * Plugin that adds a "Specification" settings entry, plus a "Database" entry when the MetaPiping
 * module is allowed, and shows the matching page for each. The constructor builds the two pages
 * and one SpecController, and they are reused for the plugin's whole life. SetApplication must run
 * first: it stores the host application, registers the settings entries, then loads the current
 * data directory through the same path used when the data source changes. That path creates the
 * data subfolders and builds fresh library view models, which it hands to both pages. Later calls
 * pass the same SpecController to specification observers and forward the command controller and
 * current model to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Specification
{
    public class Specification : IObdanixPlugin, IObdanixSettingItemObserver, IObdanixTranslatable, IObdanixStartApplicationObserver, IObdanixDatasObserver, IObdanixCommandObserver, IObdanixModelObserver
    {
        /// <summary>
        /// Serves as both the settings entry name, through Name, and the subfolder name created
        /// under the data directory, so changing it changes both.
        /// </summary>
        private const string m_SpecificationName = "Specification";
        private const string m_DatabaseName = "Database";
        /// <summary>
        /// Stays null until SetApplication runs; the pages, view models and SpecController all
        /// receive this instance.
        /// </summary>
        private IObdanixApplication m_Application;
        private DatabasePage m_DatabasePage;
        private SpecificationPage m_SpecificationPage;
        /// <summary>
        /// Replaced on each CurrentDataSourceChanged call, and the pages get the new instances at
        /// that time.
        /// </summary>
        private MaterialLibraryViewModel m_MaterialLibraryViewModel;
        private PipingLibraryViewModel m_PipingLibraryViewModel;
        private SpecificationLibraryViewModel m_SpecificationLibraryViewModel;
        /// <summary>
        /// The one instance passed to specification observers in ApplicationStarted, so replacing
        /// it would leave those observers holding the old one.
        /// </summary>
        private SpecController m_SpecController;

        public Specification()
        {
            m_DatabasePage = new DatabasePage();
            m_SpecificationPage = new SpecificationPage();
            m_SpecController = new SpecController();
        }

        public string Title => "Specification";
        public string Description => "Set the different specification for a MetaPiping project";

        /// <summary>
        /// Private properties that return the constants; the names the host passes back are
        /// compared against them.
        /// </summary>
        string Name => m_SpecificationName;
        string DatabaseItemName => m_DatabaseName;

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            IObdanixSettingsController settingsController = m_Application.GetSettingsController();
            if (settingsController != null)
            {
                settingsController.AddSettingItemControl(Name);
                // The Database entry is only registered when the module may be used.
                if (m_Application.CanUseModule(ObdanixModule.eMetaPiping))
                    settingsController.AddSettingItemControl(DatabaseItemName);
            }
            // Loads the initial data source through the same method the host calls on a change.
            string databaseFolder = m_Application.GetDatasDirectory();
            CurrentDataSourceChanged(databaseFolder);
        }

        public void SelectSettingItem(string settingItemName, System.Windows.Controls.Frame contentFrame)
        {
            if (settingItemName == Name)
            {
                // The page instance is reused, so its units and list are refreshed before each
                // navigation.
                m_SpecificationPage.UpdateImperial();
                m_SpecificationPage.UpdateSpecificationListView();
                contentFrame.NavigationService.Navigate(m_SpecificationPage);
            }
            else if (settingItemName == DatabaseItemName)
            {
                m_DatabasePage.UpdateImperial();
                m_DatabasePage.UpdateAllListView();
                contentFrame.NavigationService.Navigate(m_DatabasePage);
            }
        }

        public BitmapImage GetSettingItem32x32BitmapImage(string settingItemName)
        {
            if (settingItemName == Name)
            {
                // Relative pack URI into this assembly's resources; a new image is built on each
                // call.
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/Obdanix.MetaPiping.Specification;component/Resources/SpecificationIcon.png", UriKind.Relative);
                bitmap.EndInit();
                return bitmap;
            }
            else if (settingItemName == DatabaseItemName)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/Obdanix.MetaPiping.Specification;component/Resources/SpecificationDbIcon.png", UriKind.Relative);
                bitmap.EndInit();
                return bitmap;
            }
            // Any other name gets no icon.
            return null;
        }

        public void UpdateSettings()
        {
        }

        public void TranslateAll()
        {
        }

        public void ApplicationStarted()
        {
            // Uses the host as a plugin registry to find every plugin that implements
            // IObdanixSpecificationObserver.
            IEnumerable<object> specificationObservable =
                (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSpecificationObserver>();
            foreach (IObdanixSpecificationObserver specificationObserver in specificationObservable)
                specificationObserver.SetSpecificationController(m_SpecController);
        }

        /// <summary>
        /// Creates the data folders and reloads the libraries for a new data source.
        /// </summary>
        /// <param name="NewDataSourceDirectory">The New Data Source Directory.</param>
        public void CurrentDataSourceChanged(string NewDataSourceDirectory)
        {
            // The Directory.Exists checks mean repeated calls on the same directory create nothing
            // new.
            string databaseSpecificationDirectory = Path.Combine(NewDataSourceDirectory, m_SpecificationName);
            if (!Directory.Exists(databaseSpecificationDirectory))
                Directory.CreateDirectory(databaseSpecificationDirectory);
            string databaseMetaPipingDirectory = Path.Combine(NewDataSourceDirectory, m_DatabaseName);
            if (!Directory.Exists(databaseMetaPipingDirectory))
                Directory.CreateDirectory(databaseMetaPipingDirectory);

            // All three view models are built from the host application stored by SetApplication.
            m_MaterialLibraryViewModel = new MaterialLibraryViewModel(m_Application);
            m_PipingLibraryViewModel = new PipingLibraryViewModel(m_Application);
            m_SpecificationLibraryViewModel = new SpecificationLibraryViewModel(m_Application);

            // The database page gets only the specification library, while the specification page
            // gets all three.
            m_DatabasePage.SetApplication(m_Application, m_SpecificationLibraryViewModel);
            m_SpecificationPage.SetApplication(m_Application, m_SpecificationLibraryViewModel, m_MaterialLibraryViewModel, m_PipingLibraryViewModel);
            // Passes the host application on to the SpecController each time the data source
            // changes.
            m_SpecController.SetApplication(m_Application);
        }

        public void SetCommandController(CommandController aCommandController)
        {
            // Passes the command controller straight through to the SpecController.
            m_SpecController.SetCommandController(aCommandController);
        }

        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
        }

        /// <summary>
        /// Hands the model being edited to the SpecController, which the editors read it from once
        /// the model observers have run (MetalEditorPage).
        /// </summary>
        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            // Other model types are ignored.
            if (aModelType == ModelType.CurrentModel)
                m_SpecController.SetModel(aModel);
        }
    }
}
