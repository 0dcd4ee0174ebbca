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
        public DatabasePage()
        {
            InitializeComponent();
            m_AlgoInstance = new FileHierarchyPage();
            m_ItemInstance = new FileHierarchyPage();
            m_PrototypeInstance = new FileHierarchyPage();
            accountInstance = new FileHierarchyPage();
            _DecoratorInstance = new FileHierarchyPage();
            m_TestsInstance = new Obdanix.MetaPiping.Specification.MaterialPage();
            m_PrinterInstance = new Obdanix.MetaPiping.Specification.PipingPage();
            _RoleInstance = new Obdanix.MetaPiping.Specification.ComponentPage();
            exceptionInstance = new Obdanix.MetaPiping.Specification.SupportPage();
            creatorInstance = new Obdanix.MetaPiping.Specification.SpectraPage();
            _ResolverInstance = new BeamDatabasePage();
            m_PoolInstance = new FastenerDatabasePage();
            _ObserverInstance = new BoltDatabasePage();
            _IdentifierInstance = new RatingDatabasePage();
            _ProxyInstance = new ClampDatabasePage();
        }

        IObdanixApplication _ReaderInstance;
        Obdanix.MetaPiping.Specification.SpecificationLibraryViewModel _PolicyInstance;
        SolidColorBrush requestInstance;
        Model indexerInstance;
        bool refInstance;
        HelpTopic descriptorInstance;
        FileHierarchyPage m_PrototypeInstance;
        FileHierarchyPage accountInstance;
        FileHierarchyPage _DecoratorInstance;
        FileHierarchyPage m_AlgoInstance;
        FileHierarchyPage m_ItemInstance;
        Obdanix.MetaPiping.Specification.ComponentPage _RoleInstance;
        Obdanix.MetaPiping.Specification.SupportPage exceptionInstance;
        Obdanix.MetaPiping.Specification.SpectraPage creatorInstance;
        Obdanix.MetaPiping.Specification.MaterialPage m_TestsInstance;
        Obdanix.MetaPiping.Specification.PipingPage m_PrinterInstance;
        BeamDatabasePage _ResolverInstance;
        FastenerDatabasePage m_PoolInstance;
        BoltDatabasePage _ObserverInstance;
        RatingDatabasePage _IdentifierInstance;
        ClampDatabasePage _ProxyInstance;

        public void SetApplication(IObdanixApplication application, Obdanix.MetaPiping.Specification.SpecificationLibraryViewModel aSpecificationLibraryViewModel)
        {
            _ReaderInstance = application;
            _PolicyInstance = aSpecificationLibraryViewModel;

            // All database directories below hang off this one folder under the application data
            // directory.
            string localDataDirectory = Path.Combine(_ReaderInstance.GetDatasDirectory(), Obdanix.Lists.MethodDispatcher.HiddenString(0));

            // Material, spectra and bolt tabs are shared by both modules, so they stay if either
            // one is licensed.
            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingProjectGeneration) || _ReaderInstance.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                string algoDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(532));
                // Each database folder is created on first use so the hierarchy page can list an
                // empty folder instead of failing.
                if (!Directory.Exists(algoDatabaseDirectory))
                {
                    Directory.CreateDirectory(algoDatabaseDirectory);
                }
                // The material page must receive its own application only after the hierarchy page
                // is wired to its handler; both are set here so a hierarchy selection always has a
                // configured target.
                m_AlgoInstance.SetApplication(application, algoDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(532), m_TestsInstance.OnEvent);
                m_TestsInstance.SetApplication(application, _PolicyInstance);

                string materialDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(536));
                if (!Directory.Exists(materialDatabaseDirectory))
                {
                    Directory.CreateDirectory(materialDatabaseDirectory);
                }
                _DecoratorInstance.SetApplication(application, materialDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(536), creatorInstance.OnEvent);
                creatorInstance.SetApplication(application);
                _ObserverInstance.SetApplication(application);
            }
            else
            {
                // Removing the tab leaves its pages unconfigured; later code that touches them,
                // such as TranslateAll and CancelCode, still reaches them.
                DatabaseTabControl.Items.Remove(MaterialTab);
                DatabaseTabControl.Items.Remove(SpectraTab);
                DatabaseTabControl.Items.Remove(BoltTab);
            }

            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                string itemDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(540));
                if (!Directory.Exists(itemDatabaseDirectory))
                {
                    Directory.CreateDirectory(itemDatabaseDirectory);
                }
                m_ItemInstance.SetApplication(application, itemDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(540), m_PrinterInstance.OnEvent);
                m_PrinterInstance.SetApplication(application, _PolicyInstance);

                string prototypeDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(544));
                if (!Directory.Exists(prototypeDatabaseDirectory))
                {
                    Directory.CreateDirectory(prototypeDatabaseDirectory);
                }
                m_PrototypeInstance.SetApplication(application, prototypeDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(544), _RoleInstance.OnEvent);
                _RoleInstance.SetApplication(application);

                string facetDatabaseDirectory = Path.Combine(localDataDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(548));
                if (!Directory.Exists(facetDatabaseDirectory))
                {
                    Directory.CreateDirectory(facetDatabaseDirectory);
                }
                accountInstance.SetApplication(application, facetDatabaseDirectory, Obdanix.Lists.MethodDispatcher.HiddenString(548), exceptionInstance.OnEvent);
                exceptionInstance.SetApplication(application);
                _IdentifierInstance.SetApplication(application);
            }
            else
            {
                DatabaseTabControl.Items.Remove(PipingTab);
                DatabaseTabControl.Items.Remove(ComponentTab);
                DatabaseTabControl.Items.Remove(SupportTab);
                DatabaseTabControl.Items.Remove(RatingTab);
                DatabaseTabControl.Items.Remove(ClampTab);
            }

            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                _ResolverInstance.SetApplication(application);
                m_PoolInstance.SetApplication(application);
                _ProxyInstance.SetApplication(application);
            }
            else
            {
                DatabaseTabControl.Items.Remove(BeamTab);
                DatabaseTabControl.Items.Remove(FastenerTab);
            }

            // UpdateImperial checks the same module itself; this guard keeps it from running
            // before UpdateAllListView on pages that were never configured.
            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                UpdateImperial();
            }
            UpdateAllListView();
        }


        public void TranslateAll()
        {
            // Every page is translated whatever the licensed modules, including pages whose tabs
            // were removed.
            m_AlgoInstance.TranslateAll();
            m_ItemInstance.TranslateAll();
            m_TestsInstance.TranslateAll();
            m_PrototypeInstance.TranslateAll();
            _RoleInstance.TranslateAll();
            accountInstance.TranslateAll();
            exceptionInstance.TranslateAll();
            _DecoratorInstance.TranslateAll();
            creatorInstance.TranslateAll();
            _ResolverInstance.TranslateAll();
            m_PoolInstance.TranslateAll();
            _ObserverInstance.TranslateAll();
            _IdentifierInstance.TranslateAll();
            _ProxyInstance.TranslateAll();
        }

        public void UpdateAllListView()
        {
            // The help topic cached from the last tab selection is restored here, because
            // navigating frames below can change the selection.
            _ReaderInstance.SetHelpTopic(descriptorInstance);
            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingProjectGeneration) || _ReaderInstance.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                // The guards here mirror those in SetApplication, so a frame is only navigated to
                // a page that was given an application.
                DefineCode();
                AwakeCode();
                TestCode();
            }
            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                InterruptCode();
                MoveCode();
                ForgotCode();
            }
            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingTypical))
            {
                CalculateCode();
                QueryCode();
                WriteCode();
            }
            // Plug-in tabs are added last, after every built-in frame has been navigated, so
            // built-in tab order is kept.
            CancelCode();
        }

        void PublishCode(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Nothing is selected at index -1, which is reported while items are being removed or
            // the control is reset; indexing Items with it would throw.
            if (DatabaseTabControl.SelectedIndex <= -1)
            {
                return;
            }

            var selectedDatabaseTab = (TabItem)DatabaseTabControl.Items[DatabaseTabControl.SelectedIndex];
            Frame tabFrame = null;
            string tabHeader;

            tabHeader = (string)selectedDatabaseTab.Header;

            if (selectedDatabaseTab.Tag != null)
            {
                // Only tabs created for plug-ins carry this Tag, so built-in tabs never reach the
                // observer loop and keep their own frames.
                if ((string)selectedDatabaseTab.Tag == Obdanix.Lists.MethodDispatcher.HiddenString(572))
                {
                    tabFrame = (Frame)selectedDatabaseTab.Content;

                    foreach (IObdanixDatabaseObserver databaseObserver in (_ReaderInstance as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixDatabaseObserver>())
                    {
                        // The first plug-in that accepts the tab wins; later observers are not
                        // asked, so plug-in order decides who fills a shared header.
                        if (databaseObserver.SelectDatabaseTab(tabHeader, tabFrame))
                        {
                            break;
                        }
                    }
                }
            }
            // The help topic is set from the tab's Name, not its Header, so plug-in tabs (which
            // have no Name) fall through to the default topic.
            _ReaderInstance.SetHelpTopic(LoginCode(selectedDatabaseTab));
            // The topic is cached so UpdateAllListView can restore the same help context after a
            // rebuild instead of resetting it.
            descriptorInstance = _ReaderInstance.GetHelpTopic();
        }

        HelpTopic LoginCode(TabItem tab)
        {
            // Any tab name that matches none of the branches below, including an empty one, keeps
            // this material topic.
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

        bool MapCode(string tabName)
        {
            bool found = false;
            foreach (TabItem tab in DatabaseTabControl.Items)
            {
                // Matching is by Header text, so a plug-in tab whose name equals the header of an
                // existing tab, built-in or plug-in, is not added twice.
                if ((string)tab.Header == tabName)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        void AwakeCode()
        {
            SpectraHierarchyFrame.NavigationService.Navigate(_DecoratorInstance);
            SpectraFrame.NavigationService.Navigate(creatorInstance);
            // Refresh comes after the frames navigate, so the detail page is already shown when
            // the hierarchy raises its first selection.
            _DecoratorInstance.Refresh();
        }

        void CalculateCode()
        {
            BeamFrame.NavigationService.Navigate(_ResolverInstance);
        }

        void CancelCode()
        {
            // Every observer is handed every hierarchy page, including pages whose tabs were
            // removed for lack of a module, so observers must tolerate pages that were never given
            // an application.
            foreach (IObdanixDatabaseObserver databaseObserver in (_ReaderInstance as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixDatabaseObserver>())
            {
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(532), m_AlgoInstance);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(560), m_ItemInstance);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(544), m_PrototypeInstance);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(548), accountInstance);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(536), _DecoratorInstance);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(4), _ResolverInstance.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(564), m_PoolInstance.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(280), _ObserverInstance.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(568), _IdentifierInstance.hierarchyPage);
                databaseObserver.InitialiseDatabaseHierarchyPage(Obdanix.Lists.MethodDispatcher.HiddenString(356), _ProxyInstance.hierarchyPage);

                List<string> tabNameList = databaseObserver.GetDatabaseTabNames();

                if (tabNameList != null)
                {
                    foreach (string tabName in tabNameList)
                    {
                        // Null and empty names are skipped; a header must be non-empty to be
                        // matched and selected later.
                        if (tabName != null && tabName != "" && !MapCode(tabName))
                        {
                            // Otherwise, add new tab and map string to it
                            TabItem newTab = new TabItem();
                            // The tab is added to the control before its properties are set, so
                            // adding it can raise SelectionChanged while Header and Tag are still
                            // unset; in that case the Tag check in PublishCode finds no Tag.
                            DatabaseTabControl.Items.Add(newTab);
                            newTab.Header = tabName;
                            newTab.Width = 150;
                            newTab.Content = new Frame();
                            // This Tag is the marker PublishCode looks for to route the selection
                            // to plug-in observers.
                            newTab.Tag = Obdanix.Lists.MethodDispatcher.HiddenString(572);
                        }
                    }
                }
            }
        }

        void DefineCode()
        {
            MaterialHierarchyFrame.NavigationService.Navigate(m_AlgoInstance);
            MaterialFrame.NavigationService.Navigate(m_TestsInstance);
            m_AlgoInstance.Refresh();
        }

        void InterruptCode()
        {
            PipingHierarchyFrame.NavigationService.Navigate(m_ItemInstance);
            PipingFrame.NavigationService.Navigate(m_PrinterInstance);
            m_ItemInstance.Refresh();
        }

        void MoveCode()
        {
            ComponentHierarchyFrame.NavigationService.Navigate(m_PrototypeInstance);
            ComponentFrame.NavigationService.Navigate(_RoleInstance);
            SpringboxHierarchyFrame.NavigationService.Navigate(accountInstance);
            SpringboxFrame.NavigationService.Navigate(exceptionInstance);
            // Both hierarchy pages are refreshed only after all four frames have navigated, so
            // each selection lands on a visible detail page.
            m_PrototypeInstance.Refresh();
            accountInstance.Refresh();
        }

        void QueryCode()
        {
            FastenerFrame.NavigationService.Navigate(m_PoolInstance);
        }

        void TestCode()
        {
            BoltFrame.NavigationService.Navigate(_ObserverInstance);
        }

        void ForgotCode()
        {
            RatingFrame.NavigationService.Navigate(_IdentifierInstance);
        }

        void WriteCode()
        {
            ClampFrame.NavigationService.Navigate(_ProxyInstance);
        }

        public void UpdateImperial()
        {
            if (_ReaderInstance.CanUseModule(ObdanixModule.MetaPipingProjectGeneration))
            {
                // The setting counts as imperial only when it converts to exactly 1; any other
                // number gives false, and text that is not a number makes Convert throw.
                refInstance = Convert.ToInt32(_ReaderInstance.GetSettingsController().GetSettingValue(Obdanix.Lists.MethodDispatcher.HiddenString(552), Obdanix.Lists.MethodDispatcher.HiddenString(556))) == 1;
                // The piping hierarchy is reloaded so its listed values follow the unit setting
                // just read.
                m_ItemInstance.Refresh();
            }
        }
    }
}
