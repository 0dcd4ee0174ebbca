using MetaPiping.Polices;
using MetaPiping.CTabs.Valve;
using MetaPiping.Definitions;
using MetaPiping.Forms;
using MetaPiping.Types;
using System;
using System.Collections.Generic;
using System.Windows;
using Obdanix.SDK;
using System.Windows.Controls.Ribbon;
using System.IO;
using System.Windows.Controls;
using Obdanix.Translation;
using Obdanix.Helper;
using Obdanix.Controls;
using Obdanix.Registry;
using System.Runtime.ConstrainedExecution;
using Obdanix.TraceArchive;
using System.Windows.Forms;
using System.Management;
using System.Runtime.InteropServices;
using Obdanix.LicenseManagement;
using Obdanix.Input;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Forms.Clipboard;
using Form = System.Windows.Forms.Form;
using Path = System.IO.Path;
using System.Net.NetworkInformation;
using Obdanix.RuleBuilderServices;

namespace MetaPiping
{
    /// <summary>
    /// Acts as the application host, page observer, plugin registry and ribbon observer at once, so
    /// one instance is the object that plugins and pages reach through each of these four
    /// interfaces. Changing a member's signature here changes every one of those contracts
    /// together.
    /// </summary>
    public class MainViewModel : IObdanixApplication, IObdanixPageObservable, IObdanixPluginRegistry, IObdanixRibbonObservable
    {
        /// <summary>
        /// defines the members of this class
        /// </summary>
        #region MainViewModel
        /// <summary>
        /// The application main window
        /// </summary>
        private System.Windows.Window mainWindow;
        /// <summary>
        /// A MainFrame
        /// </summary>
        private Frame MainFrame;

        /// <summary>
        /// A Ribbon
        /// </summary>
        private Ribbon Ribbon;

        /// <summary>
        /// A state flag of the view model.
        /// </summary>
        private bool isQueued;

        /// <summary>
        /// A second state flag of the view model.
        /// </summary>
        private bool isRecording;

        /// <summary>
        /// Stores the application FullFilename
        /// </summary>
        public string ApplicationFullFilename;

        /// <summary>
        /// Stores the application directory
        /// </summary>
        public string ApplicationDirectory;

        /// <summary>
        /// Holds the data directory
        /// </summary>
        public string DatasDirectory;

        /// <summary>
        /// The version title
        /// </summary>
        public string VersionTitle;
        #endregion

        #region IObdanixApplication
        /// <summary>
        /// The action that translates the main window
        /// </summary>
        private System.Action translateAction;

        /// <summary>
        /// A Stores reference to the application internal Translator.
        /// </summary>
        private Obdanix.Translation.Translator translator;

        /// <summary>
        /// A Stores reference to the application internal SettingsController.
        /// </summary>
        private Obdanix.SDK.IObdanixSettingsController settingsController;

        /// <summary>
        /// A Stores reference to the application internal PluginRegistry
        /// </summary>
        private Obdanix.Registry.PluginRegistry pluginRegistry;

        /// <summary>
        /// A Stores reference to the application internal PageRegistry
        /// </summary>
        private Obdanix.Registry.PageRegistry pageRegistry;

        /// <summary>
        /// A Stores reference to the application internal ControlRegistry
        /// </summary>
        private Obdanix.Registry.ControlRegistry controlRegistry;

        /// <summary>
        /// The title
        /// </summary>
        private string title;

        /// <summary>
        /// A List of licensed modules.
        /// </summary>
        private List<Obdanix.SDK.ObdanixModule> licensedModules;

        /// <summary>
        /// The current help topic.
        /// </summary>
        private Obdanix.SDK.HelpTopic helpTopic;
        #endregion

        #region MainViewModel
        /// <summary>
        /// Imports SHChangeNotify from shell32, the call that tells the Windows shell something it
        /// shows has changed. SetLastError = true lets Marshal.GetLastWin32Error read the failure
        /// code after a call, but the method itself returns nothing. Both item pointers are passed
        /// as raw IntPtr values, so the caller owns their memory for the whole call.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        /// <summary>
        /// Defines the shchangenotify
        /// </summary>
        /// <param name="wEventId"></param>
        /// <param name="uFlags"></param>
        /// <param name="dwItem1"></param>
        /// <param name="dwItem2"></param>
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="aRibbon">aRibbon<see cref="Ribbon"/></param>
        /// <param name="aMainframe">aMainframe<see cref="Frame"/></param>
        /// <param name="aTranslator">aTranslator<see cref="Obdanix.Translation.Translator"/></param>
        /// <param name="aMainWindowTranslateAction">aMainWindowTranslateAction<see cref="Action"/></param>
        /// <param name="aPluginRegistry">aPluginRegistry<see cref="Obdanix.Registry.PluginRegistry"/></param>
        /// <param name="aMainWindow">aMainWindow<see cref="System.Windows.Window"/></param>
        /// <param name="aTitle">aTitle<see cref="string"/></param>
        public MainViewModel(Ribbon aRibbon, Frame aMainframe, Translator aTranslator, System.Action aMainWindowTranslateAction, PluginRegistry aPluginRegistry, System.Windows.Window aMainWindow, string aTitle)
        {

        }

        /// <summary>
        /// The Initialize
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// The AddLicensedModule
        /// </summary>
        /// <param name="aModule">The aModule<see cref="ObdanixModule"/></param>
        public void AddLicensedModule(ObdanixModule aModule)
        {

        }

        /// <summary>
        /// The GetTranslated
        /// </summary>
        /// <param name="RefText">The RefText<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetTranslated(string RefText)
        {
            // Every lookup returns the string default, which is null, so the text is never echoed
            // back. A caller that shows the result directly must fall back to RefText itself.
            return default;
        }

        /// <summary>
        /// The GetExtensionsDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetExtensionsDirectory()
        {
            // Returns null for every call, so callers combining this with Path.Combine get an
            // ArgumentNullException rather than a relative path.
            return default;
        }

        /// <summary>
        /// The GetSettingsDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetSettingsDirectory()
        {
            // Returns null, so nothing can be read or written under a settings folder through this
            // method.
            return default;
        }

        /// <summary>
        /// The GetDatasDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetDatasDirectory()
        {
            // Returns null even after SetDatasDirectory has run, because the public DatasDirectory
            // field is not consulted here. Code that needs the stored value must read the field.
            return default;
        }

        /// <summary>
        /// The GetCurrentProjectDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetCurrentProjectDirectory()
        {
            // Returns null whether or not a project is open, so a null result does not mean no
            // project is loaded.
            return default;
        }

        /// <summary>
        /// The GetValidationDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetValidationDirectory()
        {
            // Returns null, so callers must check before building file names from it.
            return default;
        }

        /// <summary>
        /// The GetApplicationVersion
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetApplicationVersion()
        {
            // Returns null, so version text built from it is empty when concatenated. The public
            // VersionTitle field is separate and not read here.
            return default;
        }

        /// <summary>
        /// The SetDatasDirectory
        /// </summary>
        /// <param name="aDataDirectory">The aDataDirectory<see cref="string"/></param>
        public void SetDatasDirectory(string aDataDirectory)
        {

        }

        /// <summary>
        /// The GetSettingsController
        /// </summary>
        /// <returns>The <see cref="IObdanixSettingsController"/></returns>
        public IObdanixSettingsController GetSettingsController()
        {
            // Returns null, so a plugin that calls a member on the result at once throws
            // NullReferenceException. The settingsController field is not returned.
            return default;
        }

        /// <summary>
        /// The SetWindowTitle
        /// </summary>
        /// <param name="aTitle">The aTitle<see cref="string"/></param>
        public void SetWindowTitle(string aTitle)
        {

        }

        /// <summary>
        /// The InvokeControl
        /// </summary>
        /// <param name="aKey">The aKey<see cref="string"/></param>
        /// <returns>.<see cref="bool"/></returns>
        public bool InvokeControl(string aKey)
        {
            // Always returns true whatever key is passed, including null, empty or unknown keys,
            // so callers cannot use the result to find out whether the key was registered.
            return true;
        }

        /// <summary>
        /// The StartedFromVisualStudio
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool StartedFromVisualStudio()
        {
            // Always returns true, so any branch guarded by this check runs in every launch, not
            // just under a debugger.
            return true;
        }

        /// <summary>
        /// The ShowHelp
        /// </summary>
        public void ShowHelp()
        {

        }

        /// <summary>
        /// The SetHelpTopic
        /// </summary>
        /// <param name="aHelpTopic">The aHelpTopic<see cref="HelpTopic"/></param>
        public void SetHelpTopic(HelpTopic aHelpTopic)
        {

        }

        /// <summary>
        /// The GetHelpTopic
        /// </summary>
        /// <returns>The <see cref="HelpTopic"/></returns>
        public HelpTopic GetHelpTopic()
        {
            // Returns null even after SetHelpTopic, because the helpTopic field is not read here.
            return default;
        }

        /// <summary>
        /// The IsConnectedToInternet
        /// </summary>
        /// <returns>.<see cref="bool"/></returns>
        public bool IsConnectedToInternet()
        {
            // Always returns true, so online-only paths are taken even with no network.
            // Internet.Connected gives the same answer.
            return true;
        }

        /// <summary>
        /// The AddImportableExtension
        /// </summary>
        /// <param name="aExtension">The aExtension<see cref="string"/></param>
        /// <param name="aRegistryKeyName">The aRegistryKeyName<see cref="string"/></param>
        /// <param name="aFileDescription">The aFileDescription<see cref="string"/></param>
        public void AddImportableExtension(string aExtension, string aRegistryKeyName, string aFileDescription)
        {

        }

        /// <summary>
        /// The CreateNewFileHierarchyPage
        /// </summary>
        /// <returns>The <see cref="object"/></returns>
        public object CreateNewFileHierarchyPage()
        {
            // Returns null, so no page object is created for the caller.
            return default;
        }

        /// <summary>
        /// The CanUseModule
        /// </summary>
        /// <param name="aModule">The aModule<see cref="ObdanixModule"/></param>
        /// <returns>.<see cref="bool"/></returns>
        public bool CanUseModule(ObdanixModule aModule)
        {
            // Always returns true, for any module and for null, so module access is never refused
            // here. The licensedModules list filled by AddLicensedModule is not consulted.
            return true;
        }

        /// <summary>
        /// The GetMainWindow
        /// </summary>
        /// <returns>The <see cref="System.Windows.Window"/></returns>
        public System.Windows.Window GetMainWindow()
        {
            // Returns null, not the mainWindow field, so dialogs owned by this result get no owner
            // window.
            return default;
        }

        /// <summary>
        /// The GetPythonDLL
        /// </summary>
        /// <param name="aPythonVersion">The aPythonVersion<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetPythonDLL(string aPythonVersion = "")
        {
            // Returns null for every version, including the default empty string, so no library
            // path is ever produced.
            return default;
        }

        /// <summary>
        /// The ShowPage
        /// </summary>
        /// <param name="aPage">The aPage<see cref="Page"/></param>
        /// <param name="aPageName">The aPageName<see cref="string"/></param>
        public void ShowPage(System.Windows.Controls.Page aPage, string aPageName)
        {

        }

        /// <summary>
        /// The GetLasPageNameByTabName
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetLasPageNameByTabName(string aRibbonTabName)
        {
            // Returns null for every tab name, including one passed earlier to
            // SetPageNameByTabName, so callers cannot rely on a stored page name.
            return default;
        }

        /// <summary>
        /// The SetPageNameByTabName
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aPageName">The aPageName<see cref="string"/></param>
        public void SetPageNameByTabName(string aRibbonTabName, string aPageName)
        {

        }

        /// <summary>
        /// The GetOrCreateRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aPreviousRibbonTabName">The aPreviousRibbonTabName<see cref="string"/></param>
        /// <returns>The <see cref="RibbonTab"/></returns>
        public RibbonTab GetOrCreateRibbonTab(string aRibbonTabName, string aPreviousRibbonTabName = "")
        {
            // Returns null and creates no tab, so callers that add groups to the result throw.
            // aPreviousRibbonTabName has no effect.
            return default;
        }

        /// <summary>
        /// The GetRibbonTabIndex
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <returns>The <see cref="int"/></returns>
        private int GetRibbonTabIndex(string aRibbonTabName)
        {
            // Returns 0 for every name, so an unknown tab cannot be told apart from the first tab
            // by this value.
            return default;
        }

        /// <summary>
        /// The SetCurrentRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        public void SetCurrentRibbonTab(string aRibbonTabName)
        {

        }

        /// <summary>
        /// The GetCurrentRibbonTabName
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetCurrentRibbonTabName()
        {
            // Returns null, even after SetCurrentRibbonTab or ChangeRibbonTab.
            return default;
        }

        /// <summary>
        /// The ChangeVisibilityOfAllRibbonAfterName
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aVisibility">The aVisibility<see cref="Visibility"/></param>
        public void ChangeVisibilityOfAllRibbonAfterName(string aRibbonTabName, Visibility aVisibility)
        {
        }

        /// <summary>
        /// The ChangeRibbonVisibility
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aVisibility">The aVisibility<see cref="Visibility"/></param>
        public void ChangeRibbonVisibility(string aRibbonTabName, Visibility aVisibility)
        {
        }

        /// <summary>
        /// The ClearRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        public void ClearRibbonTab(string aRibbonTabName)
        {

        }

        /// <summary>
        /// The EnumPluginSupportingInterface
        /// </summary>
        /// <typeparam name="T">The T</typeparam>
        /// <returns>The <see cref="IEnumerable{object}"/></returns>
        public IEnumerable<object> EnumPluginSupportingInterface<T>()
        {
            // Returns null, not an empty sequence, so a foreach over the result throws
            // NullReferenceException. Callers must null-check before enumerating.
            return default;
        }

        /// <summary>
        /// The DecodeExternalMessage
        /// </summary>
        /// <param name="aMessage">The aMessage<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string DecodeExternalMessage(string aMessage)
        {
            // Returns null for any message, so the text passed in is never handed back.
            return default;
        }

        /// <summary>
        /// The FillControlRegistry
        /// </summary>
        public void FillControlRegistry()
        {

        }

        /// <summary>
        /// The LoadSettings
        /// </summary>
        private void LoadSettings()
        {

        }

        /// <summary>
        /// The LoadPlugins
        /// </summary>
        private void LoadPlugins()
        {

        }

        /// <summary>
        /// The RegisterPages
        /// </summary>
        private void RegisterPages()
        {

        }

        /// <summary>
        /// The RegisterControls
        /// </summary>
        private void RegisterControls()
        {

        }

        /// <summary>
        /// The ChangeRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        public void ChangeRibbonTab(string aRibbonTabName)
        {

        }

        /// <summary>
        /// The StartApplication
        /// </summary>
        /// <param name="aArgs">The aArgs<see cref="string[]"/></param>
        public void StartApplication(string[] aArgs)
        {

        }

        /// <summary>
        /// The SaveSettings
        /// </summary>
        private void SaveSettings()
        {

        }

        /// <summary>
        /// The CanCloseApplication
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool CanCloseApplication()
        {
            // Always returns true, so closing is never vetoed here. A Closing handler that cancels
            // only on false will always let the window close.
            return true;
        }

        /// <summary>
        /// The CloseApplication
        /// </summary>
        public void CloseApplication()
        {
        }

        /// <summary>
        /// The WindowPreviewKeyDown
        /// </summary>
        /// <param name="e">The e<see cref="System.Windows.Input.KeyEventArgs"/></param>
        public void WindowPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// The WindowPreviewKeyUp
        /// </summary>
        /// <param name="e">The e<see cref="System.Windows.Input.KeyEventArgs"/></param>
        public void WindowPreviewKeyUp(System.Windows.Input.KeyEventArgs e)
        {
        }

        #endregion
    }
}
