/*
 * Shows the registered setting items as clickable controls, and each control takes its icon from
 * the first observer plugin that supplies one. A click is sent to every setting-item observer; an
 * observer can navigate ContentFrame, and the clicked name becomes the title. SetApplication
 * registers this page's own item. ApplicationStarted then builds the list from the controller's
 * items, so items registered by other plugins before start-up also appear.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obdanix.Controls;
using Obdanix.SDK;
using Obdanix.Treeview;

using SettingsController = Obdanix.Settings.SettingsController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page
    {
        private IObdanixApplication mApplication;

        public SettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the application has no settings controller, the item is not registered.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.mApplication = application;
            IObdanixSettingsController settingsController = this.mApplication.GetSettingsController();
            if (settingsController != null)
            {
                settingsController.AddSettingItemControl(Maps.MapMapping.HiddenString(32));
            }
        }

        /// <summary>
        /// Clearing first means repeated calls rebuild the list instead of appending duplicates.
        /// Labels are translated, but the image lookup uses the untranslated name.
        /// </summary>
        private void FillSettingItems(SettingsController settingsController)
        {
            this.SettingsItems.Children.Clear();
            foreach (string name in settingsController.items)
            {
                string translated = this.mApplication.GetTranslated(name);
                SettingItemControl settingItemControl = new SettingItemControl();
                settingItemControl.Label = translated;
                settingItemControl.ImageSource = this.GetSettingItemImage(name);
                settingItemControl.OnClick += new SettingItemControl.ClickHandler(this.SettingItem_Click);
                this.SettingsItems.Children.Add(settingItemControl);
            }
        }

        /// <summary>
        /// The first non-null image wins; if no observer recognises the name, the result is null.
        /// </summary>
        private BitmapImage GetSettingItemImage(string settingItemName)
        {
            BitmapImage result = null;
            foreach (IObdanixSettingItemObserver obdanixSettingItemObserver in (this.mApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSettingItemObserver>())
            {
                result = obdanixSettingItemObserver.GetSettingItem32x32BitmapImage(settingItemName);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Every observer receives the name and decides for itself whether to act. The title is set
        /// even when none of them navigates.
        /// </summary>
        private void SettingItem_Click(string settingItemName)
        {
            foreach (object obj in (this.mApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSettingItemObserver>())
            {
                ((IObdanixSettingItemObserver)obj).SelectSettingItem(settingItemName, this.ContentFrame);
            }
            this.ItemTitle.Text = settingItemName;
        }

        public void TranslateAll()
        {
        }

        public void ApplicationStarted()
        {
            // This requires a settings controller whose object is the concrete SettingsController,
            // because it reads items directly; SetApplication's null check is not repeated here.
            SettingsController settingsController = (SettingsController)this.mApplication.GetSettingsController().GetObject();
            this.FillSettingItems(settingsController);
        }
    }
}
