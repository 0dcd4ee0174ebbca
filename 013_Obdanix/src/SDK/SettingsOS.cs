using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.SDK
{
    /// <summary>
    /// Model used to store current settings or settings needing to be stored.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// The settings name.
        /// </summary>
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The settings value.
        /// </summary>
        public object Value { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The settings type.
        /// </summary>
        public ControlType Type { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The settings datas for ControlType List of String mappings.
        /// </summary>
        public List<string> Datas { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Setting"/> class.
        /// </summary>
        /// <param name="aName">The setting name.</param>
        /// <param name="aValue">The setting value.</param>
        /// <param name="aType">The setting type.</param>
        /// <param name="aEvent">The setting event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Setting(string aName, object aValue, ControlType aType, Action aEvent = null)
        {
            Name = aName;
            Value = aValue;
            Type = aType;
            m_Event = aEvent;
        }

        /// <summary>The action of a button setting; it is not written to the settings file.</summary>
        private Action m_Event;

        /// <summary>Whether the setting is shown; it is not written to the settings file.</summary>
        private bool m_Visibility = true;

        /// <summary>
        /// Gets the setting event.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Action GetEvent()
        {
            return m_Event;
        }

        /// <summary>
        /// Sets the setting event.
        /// </summary>
        /// <param name="aEvent">The event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEvent(Action aEvent)
        {
            m_Event = aEvent;
        }

        /// <summary>
        /// Sets the visibility of the setting control.
        /// </summary>
        /// <param name="aVisibility"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVisibility(bool aVisibility)
        {
            m_Visibility = aVisibility;
        }

        /// <summary>
        /// Gets the visibility of the setting control.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetVisibility()
        {
            return m_Visibility;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VisitTest()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MapTest()
        {
            return true;
        }

        /// <summary>
        /// Runs once before the first Setting is constructed or its static members used.
        /// </summary>
        static Setting()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    /// <summary>
    /// Model used to store sub family of settings.
    /// </summary>
    public class SettingSubFamily
    {
        /// <summary>
        /// The sub-family name.
        /// </summary>
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The sub-family settings.
        /// </summary>
        public List<Setting> Settings { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingSubFamily" /> class.
        /// </summary>
        /// <param name="aName">The sub-family name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingSubFamily(string aName)
        {
            Name = aName;
            Settings = new List<Setting>();
        }

        /// <summary>
        /// Retrieves a setting from the sub-family
        /// </summary>
        /// <param name="aName">The settings name.</param>
        /// <returns>The setting with the matching name. If no match, returns null.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Setting GetSetting(string aName)
        {
            return Settings.Find(s => s.Name == aName);
        }

        /// <summary>
        /// Sets a setting from the sub-family or creates one if it didn't exist.
        /// </summary>
        /// <param name="aName">The setting name.</param>
        /// <param name="aValue">The setting value.</param>
        /// <param name="aType">The settings type.</param>
        /// <param name="aEvent">The events.</param>
        /// <returns>The new setting.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Setting SetOrAddSetting(string aName, object aValue, ControlType aType, Action aEvent = null)
        {
            Setting setting = GetSetting(aName);
            if (setting == null)
            {
                setting = new Setting(aName, aValue, aType, aEvent);
                Settings.Add(setting);
            }
            else
            {
                setting.Value = aValue;
                setting.Type = aType;
                if (aEvent != null)
                    setting.SetEvent(aEvent);
            }
            return setting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CustomizeTest()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InterruptTest()
        {
            return true;
        }

        static SettingSubFamily()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    /// <summary>
    /// Model used to store a Family of Settings.
    /// </summary>
    public class SettingFamily
    {
        /// <summary>
        /// The family name.
        /// </summary>
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// <see cref="SettingSubFamily"/> stored with the family.
        /// </summary>
        public List<SettingSubFamily> SubFamilies { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingFamily" /> class.
        /// </summary>
        /// <param name="aName">The settings family name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingFamily(string aName)
        {
            Name = aName;
            SubFamilies = new List<SettingSubFamily>();
        }

        /// <summary>
        /// Gets the matching <see cref="SettingSubFamily"/> from the family.
        /// </summary>
        /// <param name="aName">The name of the sub-family.</param>
        /// <returns>The matching <see cref="SettingSubFamily"/>. If no match, returns null.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingSubFamily GetSubFamily(string aName)
        {
            return SubFamilies.Find(s => s.Name == aName);
        }

        /// <summary>
        /// Gets a <see cref="SettingSubFamily"/> from the family or creates one.
        /// </summary>
        /// <param name="aName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingSubFamily GetOrCreateSubFamily(string aName)
        {
            SettingSubFamily subFamily = GetSubFamily(aName);
            if (subFamily == null)
            {
                subFamily = new SettingSubFamily(aName);
                SubFamilies.Add(subFamily);
            }
            return subFamily;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RateTest()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DeleteTest()
        {
            return true;
        }

        static SettingFamily()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    /// <summary>
    /// Model used to serialized every user setting.
    /// </summary>
    public class SettingFile
    {
        /// <summary>
        /// The settings version.
        /// </summary>
        public int Version;

        /// <summary>
        /// The settings families.
        /// </summary>
        public List<SettingFamily> Families;

        /// <summary>
        /// Do not use, for Serialization only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingFile()
        {
            Version = 4;
            Families = new List<SettingFamily>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ManageTest()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateTest()
        {
            return true;
        }

        /// <summary>
        /// Runs before the parameterless constructor the serializer uses, once per AppDomain.
        /// </summary>
        static SettingFile()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }
}
