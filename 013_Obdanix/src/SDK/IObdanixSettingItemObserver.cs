using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Obdanix.SDK
{
    /// <summary>
    /// Each plugin/module wanting to handle a setting item should implement this interface
    /// </summary>
    public interface IObdanixSettingItemObserver
    {
        /// <summary>
        /// Update the setting item panel to the selected setting item
        /// </summary>
        /// <param name="settingItemName">Name of the setting item</param>
        /// <param name="contentFrame">Frame in which settings will be displayed</param>
        void SelectSettingItem(string settingItemName, Frame contentFrame);

        /// <summary>
        /// Get image of selected setting item
        /// </summary>
        /// <param name="settingItemName">Name of the setting item</param>
        /// <returns>Image of selected setting item</returns>
        BitmapImage GetSettingItem32x32BitmapImage(string settingItemName);

        /// <summary>
        /// Asks the observer to refresh the settings it shows, for example after values were
        /// changed elsewhere.
        /// </summary>
        void UpdateSettings();
    }
}
