/*
 * Adds a settings tab to the application ribbon with two groups: one button opens the settings
 * page and the other runs a solver validation. It also acts as a setting-item observer for the
 * item named by Maps.MapMapping.HiddenString(32), supplying that item's icon and opening the
 * parameters page when it is chosen. SetApplication must run first, because almost every other
 * method reads mApplication. AddRibbonTabToRibbon records the tab name that AddControlsToRibbonTab
 * later matches against, and TranslateAll expects the groups and buttons built there to exist.
 * Both pages are created once and reused for every show.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using Obdanix.Treeview;

namespace Obdanix.Home.Settings
{
    public class SettingController : IObdanixPlugin, IObdanixTranslatable, IObdanixRibbonObserver, IObdanixSettingItemObserver, IObdanixStartApplicationObserver
    {
        private IObdanixApplication mApplication;
        private SettingsPage m_SettingsPage;
        private ParametersPage m_ParametersPage;
        private RibbonGroup settingsGroup;
        private RibbonGroup validationGroup;
        private RibbonButton settingsButton;
        private RibbonButton validationButton;
        /// <summary>
        /// Translated tab name stored by AddRibbonTabToRibbon; AddControlsToRibbonTab compares
        /// incoming tab names against it.
        /// </summary>
        private string mRibbonTabName;

        public string Title
        {
            get
            {
                return Maps.MapMapping.HiddenString(40);
            }
        }
        public string Description
        {
            get
            {
                return Maps.MapMapping.HiddenString(44);
            }
        }

        public SettingController()
        {
            this.m_SettingsPage = new SettingsPage();
            this.m_ParametersPage = new ParametersPage();
        }

        /// <summary>
        /// Passes the application on to both pages; SettingsPage uses it to register its setting
        /// item with the settings controller.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.mApplication = application;
            this.m_SettingsPage.SetApplication(application);
            this.m_ParametersPage.SetApplication(application);
        }

        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            // The name is translated before the tab is requested, so the stored value is the
            // translated text that later tab callbacks will carry.
            this.mRibbonTabName = this.mApplication.GetTranslated(Maps.MapMapping.HiddenString(48));
            (this.mApplication as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.mRibbonTabName, "");
        }

        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // When SetupAccount(8) is true, no groups or buttons are added, so the fields used by
            // TranslateAll stay null.
            if (Maps.MapMapping.SetupAccount(8))
            {
                return;
            }
            // This is called for each tab; only the tab created in AddRibbonTabToRibbon gets these
            // controls.
            if (!(aRibbonTabName == this.mRibbonTabName))
            {
                return;
            }
            // The groups and buttons are kept in fields so TranslateAll can relabel them later.
            this.settingsGroup = new RibbonGroup();
            this.settingsGroup.Header = Maps.MapMapping.HiddenString(52);
            aTab.Items.Add(this.settingsGroup);
            this.settingsButton = new RibbonButton();
            this.settingsButton.Label = Maps.MapMapping.HiddenString(56);
            this.settingsButton.LargeImageSource = (ImageSource)WPFUtils.CreateBitmapImage(Maps.MapMapping.HiddenString(60));
            this.settingsButton.Click += this.SettingsButton_Click;
            this.settingsGroup.Items.Add(this.settingsButton);
            this.validationGroup = new RibbonGroup();
            this.validationGroup.Header = Maps.MapMapping.HiddenString(64);
            aTab.Items.Add(this.validationGroup);
            this.validationButton = new RibbonButton();
            this.validationButton.Label = Maps.MapMapping.HiddenString(68);
            this.validationButton.LargeImageSource = (ImageSource)WPFUtils.CreateBitmapImage(Maps.MapMapping.HiddenString(72));
            this.validationButton.Click += this.ValidationButton_Click;
            this.validationGroup.Items.Add(this.validationButton);
        }

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        public void RibbonTabChange(string aRibbonTabName)
        {
            // Only when the last page recorded for this tab is the one named HiddenString(76) does
            // this show the settings page again and hide the ribbon tabs after this one.
            if ((this.mApplication as IObdanixPageObservable).GetLasPageNameByTabName(aRibbonTabName) == Maps.MapMapping.HiddenString(76))
            {
                (this.mApplication as IObdanixPageObservable).ShowPage(this.m_SettingsPage, Maps.MapMapping.HiddenString(76));
                (this.mApplication as IObdanixRibbonObservable).ChangeVisibilityOfAllRibbonAfterName(aRibbonTabName, Visibility.Hidden);
            }
        }

        public void HidingPage(string aPagename)
        {
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Sets the help topic, shows the page and then asks every setting-item observer plugin
            // to refresh its settings.
            this.mApplication.SetHelpTopic(HelpTopic.SettingsSettingsPage);
            (this.mApplication as IObdanixPageObservable).ShowPage(this.m_SettingsPage, Maps.MapMapping.HiddenString(76));
            foreach (IObdanixSettingItemObserver obj in (this.mApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSettingItemObserver>())
            {
                obj.UpdateSettings();
            }
        }

        /// <summary>
        /// Gathers every validation plugin and calls ShowValidation only when exactly one exists;
        /// with zero or two or more, the click does nothing.
        /// </summary>
        private void ValidationButton_Click(object sender, RoutedEventArgs e)
        {
            List<IObdanixSolverValidation> list = new List<IObdanixSolverValidation>();
            foreach (object obj in (this.mApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolverValidation>())
            {
                IObdanixSolverValidation item = (IObdanixSolverValidation)obj;
                list.Add(item);
            }
            if (list.Count == 1)
            {
                list[0].ShowValidation();
            }
        }

        /// <summary>
        /// Relabels through GetTranslated using keys other than the ones AddControlsToRibbonTab
        /// used for the first labels, then passes the call on to the settings page.
        /// </summary>
        public void TranslateAll()
        {
            this.settingsGroup.Header = this.mApplication.GetTranslated(Maps.MapMapping.HiddenString(80));
            this.settingsButton.Label = this.mApplication.GetTranslated(Maps.MapMapping.HiddenString(84));
            this.validationGroup.Header = this.mApplication.GetTranslated(Maps.MapMapping.HiddenString(88));
            this.validationButton.Label = this.mApplication.GetTranslated(Maps.MapMapping.HiddenString(92));
            this.m_SettingsPage.TranslateAll();
        }

        /// <summary>
        /// Called by SettingsPage for every click on a setting item; only the name
        /// HiddenString(32), the same item SettingsPage registers, is handled here. The tree is
        /// rebuilt before navigating.
        /// </summary>
        public void SelectSettingItem(string settingItemName, Frame contentFrame)
        {
            if (settingItemName == Maps.MapMapping.HiddenString(32))
            {
                this.mApplication.SetHelpTopic(HelpTopic.SettingsParametersPage);
                this.m_ParametersPage.InitializeTreeview();
                contentFrame.NavigationService.Navigate(this.m_ParametersPage);
            }
        }

        /// <summary>
        /// Returns null for names that are not its own, so SettingsPage.GetSettingItemImage moves
        /// on to the next observer.
        /// </summary>
        public BitmapImage GetSettingItem32x32BitmapImage(string settingItemName)
        {
            if (settingItemName == Maps.MapMapping.HiddenString(32))
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(Maps.MapMapping.HiddenString(96), UriKind.Relative);
                bitmapImage.EndInit();
                return bitmapImage;
            }
            return null;
        }

        public void UpdateSettings()
        {
        }

        /// <summary>
        /// Passes the start notification to the settings page, which fills its item list only at
        /// this point.
        /// </summary>
        public void ApplicationStarted()
        {
            this.m_SettingsPage.ApplicationStarted();
        }
    }
}
