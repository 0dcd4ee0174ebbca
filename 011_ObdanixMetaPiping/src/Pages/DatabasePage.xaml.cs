/*
 * Builds the database screen as a tab control whose tabs each host frames showing a file-hierarchy
 * page, a specification page, or a self-contained database page. SetApplication must be called
 * first. It stores the host application, creates the data folders, wires each hierarchy page to
 * its specification page's OnEvent callback, and removes the tabs the current licence does not
 * allow. UpdateAllListView then loads the allowed pages into their frames and lets plugin database
 * observers attach to the hierarchy pages and add their own tabs. Tab selection is sent to those
 * observers for plugin tabs and updates the application's help topic, which this page keeps for
 * later restores.
 */
using Obdanix.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for DatabasePage.xaml
    /// </summary>
    public partial class DatabasePage
    {
        /// <summary>
        /// Creates every page object whether or not its module is licensed, so these fields are
        /// never null. TranslateAll and InitialiseDatabaseObservers depend on that because they
        /// touch all pages unconditionally.
        /// </summary>
        public DatabasePage()
        {
            InitializeComponent();
            m_MaterialHierarchyPage = new FileHierarchyPage();
            m_PipingHierarchyPage = new FileHierarchyPage();
            m_ComponentHierarchyPage = new FileHierarchyPage();
            m_SupportHierarchyPage = new FileHierarchyPage();
            m_SpectraHierarchyPage = new FileHierarchyPage();
            m_MaterialPage = new Obdanix.MetaPiping.Specification.MaterialPage();
            m_PipingPage = new Obdanix.MetaPiping.Specification.PipingPage();
            m_ComponentPage = new Obdanix.MetaPiping.Specification.ComponentPage();
            m_SupportPage = new Obdanix.MetaPiping.Specification.SupportPage();
            m_SpectraPage = new Obdanix.MetaPiping.Specification.SpectraPage();
            m_BeamDatabasePage = new BeamDatabasePage();
            m_FastenerDatabasePage = new FastenerDatabasePage();
            m_BoltDatabasePage = new BoltDatabasePage();
            m_RatingDatabasePage = new RatingDatabasePage();
            m_ClampDatabasePage = new ClampDatabasePage();
        }

        /// <summary>
        /// Null until SetApplication runs; every method here except TranslateAll and HasTab
        /// dereferences it.
        /// </summary>
        IObdanixApplication m_Application;
        Obdanix.MetaPiping.Specification.SpecificationLibraryViewModel m_SpecificationLibraryViewModel;
        SolidColorBrush requestInstance;
        Model indexerInstance;
        /// <summary>
        /// Set only by UpdateImperial: true when the stored unit setting converts to the integer 1.
        /// </summary>
        bool m_IsImperial;
        /// <summary>
        /// Help topic last reported by the application after a tab selection; UpdateAllListView
        /// pushes it back to the application. Until a selection happens it holds the enum's default
        /// value.
        /// </summary>
        HelpTopic m_HelpTopic;
        FileHierarchyPage m_ComponentHierarchyPage;
        FileHierarchyPage m_SupportHierarchyPage;
        FileHierarchyPage m_SpectraHierarchyPage;
        FileHierarchyPage m_MaterialHierarchyPage;
        FileHierarchyPage m_PipingHierarchyPage;
        Obdanix.MetaPiping.Specification.ComponentPage m_ComponentPage;
        Obdanix.MetaPiping.Specification.SupportPage m_SupportPage;
        Obdanix.MetaPiping.Specification.SpectraPage m_SpectraPage;
        Obdanix.MetaPiping.Specification.MaterialPage m_MaterialPage;
        Obdanix.MetaPiping.Specification.PipingPage m_PipingPage;
        BeamDatabasePage m_BeamDatabasePage;
        FastenerDatabasePage m_FastenerDatabasePage;
        BoltDatabasePage m_BoltDatabasePage;
        RatingDatabasePage m_RatingDatabasePage;
        ClampDatabasePage m_ClampDatabasePage;

        /// <summary>
        /// Must run before UpdateAllListView, PublishCode or UpdateImperial. Both
        /// MetaPipingProjectGeneration and MetaPipingTypical are checked, and the three blocks
        /// below follow that split. Material, spectra and bolt need either module. Piping,
        /// component, support and rating need project generation. Beam, fastener and clamp pages
        /// are configured with Typical. A tab that is removed stays removed for the life of this
        /// page.
        /// </summary>
        public void SetApplication(IObdanixApplication application, Obdanix.MetaPiping.Specification.SpecificationLibraryViewModel aSpecificationLibraryViewModel)
        {
            m_Application = application;
            m_SpecificationLibraryViewModel = aSpecificationLibraryViewModel;

            // Every database folder below is a subfolder of this one, which sits inside the
            // application's data directory.
            string localDataDirectory = Path.Combine(m_Application.GetDatasDirectory(), Obdanix.Lists.MethodDispatcher.HiddenString(0));

            // Shared block: runs if at least one of the two modules is licensed, so a user with
            // only Typical still gets material, spectra and bolt.
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingProjectGeneration) || m_Application.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                string materialDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(532));
                // Creates the folder up front so the hierarchy page is always given a directory
                // that exists.
                if (!Directory.Exists(materialDatabaseDirectory))
                {
                    Directory.CreateDirectory(materialDatabaseDirectory);
                }
                // The hierarchy page lists files under the folder and reports events to the
                // material page through its OnEvent callback. The same key string is used again in
                // InitialiseDatabaseObservers to identify this hierarchy to plugins.
                m_MaterialHierarchyPage.SetApplication(application, materialDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(532), m_MaterialPage.OnEvent);
                m_MaterialPage.SetApplication(application, m_SpecificationLibraryViewModel);

                string spectraDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(536));
                if (!Directory.Exists(spectraDatabaseDirectory))
                {
                    Directory.CreateDirectory(spectraDatabaseDirectory);
                }
                m_SpectraHierarchyPage.SetApplication(application, spectraDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(536), m_SpectraPage.OnEvent);
                m_SpectraPage.SetApplication(application);
                m_BoltDatabasePage.SetApplication(application);
            }
            else
            {
                // Removing the tab leaves its pages unconfigured; later code that touches them,
                // such as TranslateAll and InitialiseDatabaseObservers, still reaches them.
                DatabaseTabControl.Items.Remove(MaterialTab);
                DatabaseTabControl.Items.Remove(SpectraTab);
                DatabaseTabControl.Items.Remove(BoltTab);
            }

            // Project-generation block. The support hierarchy and page are loaded into the frames
            // UpdateAllListView calls Springbox frames.
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                string pipingDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(540));
                if (!Directory.Exists(pipingDatabaseDirectory))
                {
                    Directory.CreateDirectory(pipingDatabaseDirectory);
                }
                // Pairs the hierarchy with the piping page the same way as the material pair; the
                // key passed here is a different one from the key used for piping in
                // InitialiseDatabaseObservers.
                m_PipingHierarchyPage.SetApplication(application, pipingDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(540), m_PipingPage.OnEvent);
                m_PipingPage.SetApplication(application, m_SpecificationLibraryViewModel);

                string componentDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(544));
                if (!Directory.Exists(componentDatabaseDirectory))
                {
                    Directory.CreateDirectory(componentDatabaseDirectory);
                }
                m_ComponentHierarchyPage.SetApplication(application, componentDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(544), m_ComponentPage.OnEvent);
                m_ComponentPage.SetApplication(application);

                string supportDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(548));
                if (!Directory.Exists(supportDatabaseDirectory))
                {
                    Directory.CreateDirectory(supportDatabaseDirectory);
                }
                m_SupportHierarchyPage.SetApplication(application, supportDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(548), m_SupportPage.OnEvent);
                m_SupportPage.SetApplication(application);
                m_RatingDatabasePage.SetApplication(application);
            }
            else
            {
                DatabaseTabControl.Items.Remove(PipingTab);
                DatabaseTabControl.Items.Remove(ComponentTab);
                DatabaseTabControl.Items.Remove(SupportTab);
                DatabaseTabControl.Items.Remove(RatingTab);
                DatabaseTabControl.Items.Remove(ClampTab);
            }

            // Typical-only pages take just the application; each keeps its own hierarchy page,
            // exposed as hierarchyPage.
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                m_BeamDatabasePage.SetApplication(application);
                m_FastenerDatabasePage.SetApplication(application);
                m_ClampDatabasePage.SetApplication(application);
            }
            else
            {
                DatabaseTabControl.Items.Remove(BeamTab);
                DatabaseTabControl.Items.Remove(FastenerTab);
            }

            // Reads the unit setting once during setup; UpdateImperial applies the same module
            // check itself.
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                UpdateImperial();
            }
            // Loads the frames and runs the observer pass right away, so the tabs are filled as
            // soon as setup ends.
            UpdateAllListView();
        }


        /// <summary>
        /// Calls TranslateAll on every page, including pages whose tabs were removed; the
        /// constructor guarantees none is null.
        /// </summary>
        public void TranslateAll()
        {
            m_MaterialHierarchyPage.TranslateAll();
            m_PipingHierarchyPage.TranslateAll();
            m_MaterialPage.TranslateAll();
            m_ComponentHierarchyPage.TranslateAll();
            m_ComponentPage.TranslateAll();
            m_SupportHierarchyPage.TranslateAll();
            m_SupportPage.TranslateAll();
            m_SpectraHierarchyPage.TranslateAll();
            m_SpectraPage.TranslateAll();
            m_BeamDatabasePage.TranslateAll();
            m_FastenerDatabasePage.TranslateAll();
            m_BoltDatabasePage.TranslateAll();
            m_RatingDatabasePage.TranslateAll();
            m_ClampDatabasePage.TranslateAll();
        }

        /// <summary>
        /// Repeats the module grouping from SetApplication so it only navigates frames whose pages
        /// were configured. It can be called again later: pages are reused, and HasTab stops plugin
        /// tabs from being added twice.
        /// </summary>
        public void UpdateAllListView()
        {
            // Restores the topic saved by PublishCode, so refreshing the page does not reset the
            // help context.
            m_Application.SetHelpTopic(m_HelpTopic);
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingProjectGeneration) || m_Application.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                NavigateMaterialFrames();
                NavigateSpectraFrames();
                NavigateBoltFrame();
            }
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                NavigatePipingFrames();
                NavigateComponentAndSupportFrames();
                NavigateRatingFrame();
            }
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                NavigateBeamFrame();
                NavigateFastenerFrame();
                NavigateClampFrame();
            }
            // Runs after the frames are loaded so observers see hierarchy pages that are already
            // navigated and refreshed.
            InitialiseDatabaseObservers();
        }

        /// <summary>
        /// Tab selection handler. Plugin tabs are passed to observers, then the help topic for the
        /// new tab is set and saved.
        /// </summary>
        void PublishCode(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which can happen while tabs are being
            // removed; Items would throw on that index.
            if (DatabaseTabControl.SelectedIndex <= -1)
            {
                return;
            }

            // Header is cast to string below, so every tab in the control is expected to have a
            // string header.
            var selectedDatabaseTab = (TabItem)DatabaseTabControl.Items[DatabaseTabControl.SelectedIndex];
            Frame tabFrame = null;
            string tabHeader;

            tabHeader = (string)selectedDatabaseTab.Header;

            // Only tabs marked with this tag, which InitialiseDatabaseObservers sets on the tabs
            // it creates, are given to the observers.
            if (selectedDatabaseTab.Tag != null)
            {
                if ((string)selectedDatabaseTab.Tag == Obdanix.Lists.MethodDispatcher.HiddenString(572))
                {
                    tabFrame = (Frame)selectedDatabaseTab.Content;

                    // The application must also implement IObdanixPluginRegistry; otherwise the
                    // as-cast gives null and the call throws.
                    foreach (IObdanixDatabaseObserver databaseObserver in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixDatabaseObserver>())
                    {
                        // Observers are asked in registry order and the first one that returns
                        // true claims the tab. A plugin tab nobody claims keeps its empty Frame.
                        if (databaseObserver.SelectDatabaseTab(tabHeader, tabFrame))
                        {
                            break;
                        }
                    }
                }
            }
            // Set first, then read back, so m_HelpTopic holds what the application actually kept
            // rather than the requested value.
            m_Application.SetHelpTopic(GetTabHelpTopic(selectedDatabaseTab));
            m_HelpTopic = m_Application.GetHelpTopic();
        }

        /// <summary>
        /// Maps the tab's Name, not its Header, to a help topic by comparing it with a fixed key
        /// for each built-in tab.
        /// </summary>
        HelpTopic GetTabHelpTopic(TabItem tab)
        {
            // Fallback for unmatched names. This covers plugin tabs, which are given no Name, so
            // they show the material help.
            HelpTopic descriptor = HelpTopic.DatabaseHierarchyMaterial;
            string tabName = tab.Name;

            if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(576))
            {
                descriptor = HelpTopic.DatabaseHierarchyMaterial;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(580))
            {
                descriptor = HelpTopic.DatabaseHierarchyFastener;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(584))
            {
                descriptor = HelpTopic.DatabaseHierarchyPiping;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(588))
            {
                descriptor = HelpTopic.DatabaseHierarchyRating;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(592))
            {
                descriptor = HelpTopic.DatabaseHierarchyComponent;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(596))
            {
                descriptor = HelpTopic.DatabaseHierarchySupport;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(600))
            {
                descriptor = HelpTopic.DatabaseHierarchySpectra;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(604))
            {
                descriptor = HelpTopic.DatabaseHierarchyBeam;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(608))
            {
                descriptor = HelpTopic.DatabaseHierarchyBolt;
            }
            else if (tabName == Obdanix.Lists.MethodDispatcher.HiddenString(612))
            {
                descriptor = HelpTopic.DatabaseHierarchyClamp;
            }
            return descriptor;
        }

        /// <summary>
        /// Detects duplicates by Header text, the same text observers return from
        /// GetDatabaseTabNames, and stops at the first match.
        /// </summary>
        bool HasTab(string tabName)
        {
            bool found = false;
            foreach (TabItem tab in DatabaseTabControl.Items)
            {
                // The cast assumes string headers; a tab with a non-string header would throw
                // here.
                if ((string)tab.Header == tabName)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Each Navigate call places the same page instance in its frame on every refresh. Refresh
        /// then reloads the hierarchy list from its folder.
        /// </summary>
        void NavigateSpectraFrames()
        {
            SpectraHierarchyFrame.NavigationService.Navigate(m_SpectraHierarchyPage);
            SpectraFrame.NavigationService.Navigate(m_SpectraPage);
            m_SpectraHierarchyPage.Refresh();
        }

        void NavigateBeamFrame()
        {
            BeamFrame.NavigationService.Navigate(m_BeamDatabasePage);
        }

        /// <summary>
        /// Runs every observer against every hierarchy page, whether or not its module is licensed
        /// or its tab still exists. Each page is identified by a fixed key string.
        /// </summary>
        void InitialiseDatabaseObservers()
        {
            // Same precondition as in PublishCode: the application must be a plugin registry.
            foreach (IObdanixDatabaseObserver databaseObserver in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixDatabaseObserver>())
            {
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(532), m_MaterialHierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(560), m_PipingHierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(544), m_ComponentHierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(548), m_SupportHierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(536), m_SpectraHierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(4), m_BeamDatabasePage.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(564), m_FastenerDatabasePage.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(280), m_BoltDatabasePage.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(568), m_RatingDatabasePage.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(356), m_ClampDatabasePage.hierarchyPage);

                // A null list means the observer adds no tabs.
                List<string> tabNameList = databaseObserver.GetDatabaseTabNames();

                if (tabNameList != null)
                {
                    foreach (string tabName in tabNameList)
                    {
                        // Skips null or empty names and any header already present. For example,
                        // if two observers both return "Extra", only the first creates a tab, and
                        // a second call to UpdateAllListView adds nothing.
                        if (tabName != null && tabName != "" && !HasTab(tabName))
                        {
                            // Otherwise, add new tab and map string to it
                            TabItem newTab = new TabItem();
                            // The tab is added before its header is set. HasTab only runs before
                            // this point, so the order has no effect on duplicate checks.
                            DatabaseTabControl.Items.Add(newTab);
                            newTab.Header = tabName;
                            newTab.Width = 150;
                            newTab.Content = new Frame();
                            // This tag lets PublishCode know the tab belongs to plugins. The empty
                            // Frame is what the claiming observer receives to fill.
                            newTab.Tag = Obdanix.Lists.MethodDispatcher.HiddenString(572);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refresh follows navigation so the hierarchy lists the current contents of the material
        /// folder.
        /// </summary>
        void NavigateMaterialFrames()
        {
            MaterialHierarchyFrame.NavigationService.Navigate(m_MaterialHierarchyPage);
            MaterialFrame.NavigationService.Navigate(m_MaterialPage);
            m_MaterialHierarchyPage.Refresh();
        }

        void NavigatePipingFrames()
        {
            PipingHierarchyFrame.NavigationService.Navigate(m_PipingHierarchyPage);
            PipingFrame.NavigationService.Navigate(m_PipingPage);
            m_PipingHierarchyPage.Refresh();
        }

        /// <summary>
        /// The component and support pairs are loaded together because both are gated by project
        /// generation. The support pair goes into the Springbox frames.
        /// </summary>
        void NavigateComponentAndSupportFrames()
        {
            ComponentHierarchyFrame.NavigationService.Navigate(m_ComponentHierarchyPage);
            ComponentFrame.NavigationService.Navigate(m_ComponentPage);
            SpringboxHierarchyFrame.NavigationService.Navigate(m_SupportHierarchyPage);
            SpringboxFrame.NavigationService.Navigate(m_SupportPage);
            m_ComponentHierarchyPage.Refresh();
            m_SupportHierarchyPage.Refresh();
        }

        void NavigateFastenerFrame()
        {
            FastenerFrame.NavigationService.Navigate(m_FastenerDatabasePage);
        }

        void NavigateBoltFrame()
        {
            BoltFrame.NavigationService.Navigate(m_BoltDatabasePage);
        }

        void NavigateRatingFrame()
        {
            RatingFrame.NavigationService.Navigate(m_RatingDatabasePage);
        }

        void NavigateClampFrame()
        {
            ClampFrame.NavigationService.Navigate(m_ClampDatabasePage);
        }

        /// <summary>
        /// Public so the unit setting can be read again after setup. It does nothing without
        /// project generation, and only the piping hierarchy is refreshed.
        /// </summary>
        public void UpdateImperial()
        {
            if (m_Application.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                // A missing (null) value converts to 0, so the page is not imperial. Text that is
                // not numeric makes Convert.ToInt32 throw.
                m_IsImperial = Convert.ToInt32(m_Application.GetSettingsController().GetSettingValue(Obdanix.Lists.MethodDispatcher.HiddenString(552), Obdanix.Lists.MethodDispatcher.HiddenString(556))) == 1;
                // Refreshes the piping hierarchy after the unit flag changes.
                m_PipingHierarchyPage.Refresh();
            }
        }
    }
}
