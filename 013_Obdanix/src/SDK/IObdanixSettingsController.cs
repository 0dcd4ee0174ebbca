using System;
using System.Collections.Generic;

namespace Obdanix.SDK
{
    /// <summary>
    /// Registers settings under a family, subfamily and name path, then reads and writes their
    /// values. The Add methods do not update an existing item, while reads and writes use only
    /// family and name, so a name should be unique within its family.
    /// </summary>
    public interface IObdanixSettingsController
    {
        #region sauvegarde de settings pools
        /// <summary>
        ///  Add setting by string path - item isnt updated
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        void AddSettingFilename(string settingFamily, string settingSubfamily, string settingName, string defaultValue);

        /// <summary>
        ///  Add setting by string path - item isnt updated
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        /// <param name="settingItems">the setting values</param>
        /// <param name="defaultIndex">the default value</param>

        void AddSettingStringList(string settingFamily, string settingSubfamily, string settingName, List<string> settingItems, int defaultIndex);


        /// <summary>
        ///  Add setting by string path - item isnt updated
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        void AddSettingCheckbox(string settingFamily, string settingSubfamily, string settingName, int defaultValue);

        /// <summary>
        ///  Add setting by string path - item isnt updated
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        void AddSettingIntValue(string settingFamily, string settingSubfamily, string settingName, int defaultValue);

        /// <summary>
        ///  Add setting by string path - item isnt updated
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        void AddSettingFloatValue(string settingFamily, string settingSubfamily, string settingName, float defaultValue);

        /// <summary>
        ///  Add setting by string path - item isnt updated
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        /// <param name="settingItems">a name that contrains an event and a tooltip</param>
        /// <param name="aEvent">the event to dispatch when clicked</param>
        void AddSettingButton(string settingFamily, string settingSubfamily, string settingName, List<string> settingItems, Action aEvent);

        /// <summary>
        /// Removes the setting at the given family, subfamily and name path.
        /// </summary>
        void RemoveSetting(string settingFamily, string settingSubfamily, string settingName);

        #endregion

        #region Récupération de la valeur des settings

        /// <summary>
        /// Returns the underlying settings object as object; callers must cast it to the type they
        /// expect.
        /// </summary>
        object GetObject();

        /// <summary>
        /// Get the value of the setting indicated from the path
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        /// <returns> the value of the setting </returns>
        object GetSettingValue(string settingFamily, string settingName);

        /// <summary>
        /// Set the value of a setting
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        /// <param name="settingValue">The value of the setting (with types: Fichier/Fichiers)</param>
        void SetSettingValue(string settingFamily, string settingName, object settingValue, ControlType settingType);

        /// <summary>
        /// Returns the list of items attached to a setting, such as the choices of a string list.
        /// </summary>
        List<string> GetSettingData(string settingFamily, string settingName);

        /// <summary>
        /// Replaces the list of items attached to a setting; settingType tells which kind of
        /// control the items belong to.
        /// </summary>
        void SetSettingData(string settingFamily, string settingName, List<string> settingItems, ControlType settingType);

        #endregion

        /// <summary>
        /// Add a setting item control based on a name
        /// </summary>
        /// <param name="settingItemName">the name of the setting item control</param>
        void AddSettingItemControl(string settingItemName);

        /// <summary>
        /// Change the visibility of a setting based on its path
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        /// <param name="settingVisibility">the setting visibility</param>
        void ChangeSettingVisibility(string settingFamily, string settingSubfamily, string settingName, bool settingVisibility);

        /// <summary>
        /// Change the position of a subfamily based on its path
        /// </summary>
        /// <param name="settingFamily">the family where the setting is registered (left)</param>
        /// <param name="settingSubfamily">the subfamily where the setting in the showed (middle)</param>
        /// <param name="settingName">the setting parameter name (right)</param>
        /// <param name="upDirection">Move the specified setting</param>
        void ChangeSettingPosition(string settingFamily, string settingSubfamily, string settingName, bool upDirection);
    }
}
