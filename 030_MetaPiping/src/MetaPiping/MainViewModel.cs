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
            Ribbon = aRibbon;
            MainFrame = aMainframe;
            translator = aTranslator;
            translateAction = aMainWindowTranslateAction;
            pluginRegistry = aPluginRegistry;
            mainWindow = aMainWindow;
            title = aTitle;
            pageRegistry = new PageRegistry();
            controlRegistry = new ControlRegistry();
            licensedModules = new List<ObdanixModule>();
            ApplicationFullFilename = (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(MainViewModel).Assembly).Location;
            ApplicationDirectory = Path.GetDirectoryName(ApplicationFullFilename);
            DatasDirectory = Path.Combine(ApplicationDirectory, "Datas");
            VersionTitle = aTitle + " " + GetApplicationVersion();
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        public void Initialize()
        {
            LoadSettings();
            LoadPlugins();
            RegisterControls();
        }

        /// <summary>
        /// The AddLicensedModule
        /// </summary>
        /// <param name="aModule">The aModule<see cref="ObdanixModule"/></param>
        public void AddLicensedModule(ObdanixModule aModule)
        {
            if (!licensedModules.Contains(aModule))
                licensedModules.Add(aModule);
        }

        /// <summary>
        /// The GetTranslated
        /// </summary>
        /// <param name="RefText">The RefText<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetTranslated(string RefText)
        {
            return translator.Translate(RefText);
        }

        /// <summary>
        /// The GetExtensionsDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetExtensionsDirectory()
        {
            return pluginRegistry.ExtensionsDirectory;
        }

        /// <summary>
        /// The GetSettingsDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetSettingsDirectory()
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obdanix", "MetaPiping");
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// The GetDatasDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetDatasDirectory()
        {
            return DatasDirectory;
        }

        /// <summary>
        /// The GetCurrentProjectDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetCurrentProjectDirectory()
        {
            foreach (IObdanixDataSourceObservable observable in EnumPluginSupportingInterface<IObdanixDataSourceObservable>())
                return observable.GetCurrentProjectsDirectory();
            return null;
        }

        /// <summary>
        /// The GetValidationDirectory
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetValidationDirectory()
        {
            return Path.Combine(ApplicationDirectory, "Validation");
        }

        /// <summary>
        /// The GetApplicationVersion
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetApplicationVersion()
        {
            return typeof(MainViewModel).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The SetDatasDirectory
        /// </summary>
        /// <param name="aDataDirectory">The aDataDirectory<see cref="string"/></param>
        public void SetDatasDirectory(string aDataDirectory)
        {
            DatasDirectory = aDataDirectory;
            Notify<IObdanixDatasObserver>(o => o.CurrentDataSourceChanged(aDataDirectory));
        }

        /// <summary>
        /// The GetSettingsController
        /// </summary>
        /// <returns>The <see cref="IObdanixSettingsController"/></returns>
        public IObdanixSettingsController GetSettingsController()
        {
            return settingsController;
        }

        /// <summary>
        /// The SetWindowTitle
        /// </summary>
        /// <param name="aTitle">The aTitle<see cref="string"/></param>
        public void SetWindowTitle(string aTitle)
        {
            mainWindow.Title = string.IsNullOrEmpty(aTitle) ? title : title + " - " + aTitle;
        }

        /// <summary>
        /// The InvokeControl
        /// </summary>
        /// <param name="aKey">The aKey<see cref="string"/></param>
        /// <returns>.<see cref="bool"/></returns>
        public bool InvokeControl(string aKey)
        {
            return controlRegistry.InvokeControl(aKey);
        }

        /// <summary>
        /// The StartedFromVisualStudio
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool StartedFromVisualStudio()
        {
            return System.Diagnostics.Debugger.IsAttached;
        }

        /// <summary>
        /// The ShowHelp
        /// </summary>
        public void ShowHelp()
        {
            string helpFile = Path.Combine(ApplicationDirectory, "MetaPiping.chm");
            if (File.Exists(helpFile))
                Help.ShowHelp(null, helpFile, HelpNavigator.TopicId, ((int)helpTopic).ToString());
        }

        /// <summary>
        /// The SetHelpTopic
        /// </summary>
        /// <param name="aHelpTopic">The aHelpTopic<see cref="HelpTopic"/></param>
        public void SetHelpTopic(HelpTopic aHelpTopic)
        {
            helpTopic = aHelpTopic;
        }

        /// <summary>
        /// The GetHelpTopic
        /// </summary>
        /// <returns>The <see cref="HelpTopic"/></returns>
        public HelpTopic GetHelpTopic()
        {
            return helpTopic;
        }

        /// <summary>
        /// The IsConnectedToInternet
        /// </summary>
        /// <returns>.<see cref="bool"/></returns>
        public bool IsConnectedToInternet()
        {
            return MetaPiping.Communication.Internet.Connected();
        }

        /// <summary>
        /// The AddImportableExtension
        /// </summary>
        /// <param name="aExtension">The aExtension<see cref="string"/></param>
        /// <param name="aRegistryKeyName">The aRegistryKeyName<see cref="string"/></param>
        /// <param name="aFileDescription">The aFileDescription<see cref="string"/></param>
        public void AddImportableExtension(string aExtension, string aRegistryKeyName, string aFileDescription)
        {
            // An empty extension or key name would write into Software\Classes itself.
            if (string.IsNullOrEmpty(aExtension) || string.IsNullOrEmpty(aRegistryKeyName))
                return;
            // The file type opens with this program, for the current user.
            using (Microsoft.Win32.RegistryKey classes = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
            {
                using (Microsoft.Win32.RegistryKey extension = classes.CreateSubKey(aExtension))
                    extension.SetValue("", aRegistryKeyName);
                using (Microsoft.Win32.RegistryKey fileType = classes.CreateSubKey(aRegistryKeyName))
                {
                    fileType.SetValue("", aFileDescription);
                    using (Microsoft.Win32.RegistryKey command = fileType.CreateSubKey(@"shell\open\command"))
                        command.SetValue("", "\"" + ApplicationFullFilename + "\" \"%1\"");
                }
            }
            // SHCNE_ASSOCCHANGED, SHCNF_IDLIST
            SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// The CreateNewFileHierarchyPage
        /// </summary>
        /// <returns>The <see cref="object"/></returns>
        public object CreateNewFileHierarchyPage()
        {
            return new FileHierarchyPage();
        }

        /// <summary>
        /// The CanUseModule
        /// </summary>
        /// <param name="aModule">The aModule<see cref="ObdanixModule"/></param>
        /// <returns>.<see cref="bool"/></returns>
        public bool CanUseModule(ObdanixModule aModule)
        {
            // Only the modules that the licence grants (AddLicensedModule) can be used.
            return licensedModules.Contains(aModule);
        }

        /// <summary>
        /// The GetMainWindow
        /// </summary>
        /// <returns>The <see cref="System.Windows.Window"/></returns>
        public System.Windows.Window GetMainWindow()
        {
            return mainWindow;
        }

        /// <summary>
        /// The GetPythonDLL
        /// </summary>
        /// <param name="aPythonVersion">The aPythonVersion<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetPythonDLL(string aPythonVersion = "")
        {
            // The Python plug-in knows the installed versions; with no version it gives its default.
            foreach (IObdanixPythonObservable observable in EnumPluginSupportingInterface<IObdanixPythonObservable>())
                return string.IsNullOrEmpty(aPythonVersion) ? observable.GetCurrentPythonDll() : observable.GetCurrentPythonDll(aPythonVersion);
            return null;
        }

        /// <summary>
        /// The ShowPage
        /// </summary>
        /// <param name="aPage">The aPage<see cref="Page"/></param>
        /// <param name="aPageName">The aPageName<see cref="string"/></param>
        public void ShowPage(System.Windows.Controls.Page aPage, string aPageName)
        {
            pageRegistry.CurrentPageName = aPageName;
            pageRegistry.SetPageNameByTabName(GetCurrentRibbonTabName(), aPageName);
            MainFrame.Navigate(aPage);
        }

        /// <summary>
        /// The GetLasPageNameByTabName
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetLasPageNameByTabName(string aRibbonTabName)
        {
            return pageRegistry.GetPageNameByTabName(aRibbonTabName);
        }

        /// <summary>
        /// The SetPageNameByTabName
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aPageName">The aPageName<see cref="string"/></param>
        public void SetPageNameByTabName(string aRibbonTabName, string aPageName)
        {
            pageRegistry.SetPageNameByTabName(aRibbonTabName, aPageName);
        }

        /// <summary>
        /// The GetOrCreateRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aPreviousRibbonTabName">The aPreviousRibbonTabName<see cref="string"/></param>
        /// <returns>The <see cref="RibbonTab"/></returns>
        public RibbonTab GetOrCreateRibbonTab(string aRibbonTabName, string aPreviousRibbonTabName = "")
        {
            int index = GetRibbonTabIndex(aRibbonTabName);
            if (index >= 0)
                return (RibbonTab)Ribbon.Items[index];
            RibbonTab tab = new RibbonTab { Header = aRibbonTabName };
            int previousIndex = string.IsNullOrEmpty(aPreviousRibbonTabName) ? -1 : GetRibbonTabIndex(aPreviousRibbonTabName);
            if (previousIndex >= 0)
                Ribbon.Items.Insert(previousIndex + 1, tab);
            else
                Ribbon.Items.Add(tab);
            return tab;
        }

        /// <summary>
        /// The GetRibbonTabIndex
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <returns>The <see cref="int"/></returns>
        private int GetRibbonTabIndex(string aRibbonTabName)
        {
            for (int i = 0; i < Ribbon.Items.Count; i++)
            {
                if (Ribbon.Items[i] is RibbonTab tab && tab.Header as string == aRibbonTabName)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The SetCurrentRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        public void SetCurrentRibbonTab(string aRibbonTabName)
        {
            int index = GetRibbonTabIndex(aRibbonTabName);
            if (index >= 0)
                Ribbon.SelectedIndex = index;
        }

        /// <summary>
        /// The GetCurrentRibbonTabName
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetCurrentRibbonTabName()
        {
            return (Ribbon?.SelectedItem as RibbonTab)?.Header as string;
        }

        /// <summary>
        /// The ChangeVisibilityOfAllRibbonAfterName
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aVisibility">The aVisibility<see cref="Visibility"/></param>
        public void ChangeVisibilityOfAllRibbonAfterName(string aRibbonTabName, Visibility aVisibility)
        {
            int index = GetRibbonTabIndex(aRibbonTabName);
            if (index < 0)
                return;
            for (int i = index + 1; i < Ribbon.Items.Count; i++)
            {
                if (Ribbon.Items[i] is RibbonTab tab)
                    tab.Visibility = aVisibility;
            }
        }

        /// <summary>
        /// The ChangeRibbonVisibility
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        /// <param name="aVisibility">The aVisibility<see cref="Visibility"/></param>
        public void ChangeRibbonVisibility(string aRibbonTabName, Visibility aVisibility)
        {
            int index = GetRibbonTabIndex(aRibbonTabName);
            if (index >= 0)
                ((RibbonTab)Ribbon.Items[index]).Visibility = aVisibility;
        }

        /// <summary>
        /// The ClearRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        public void ClearRibbonTab(string aRibbonTabName)
        {
            int index = GetRibbonTabIndex(aRibbonTabName);
            if (index >= 0)
                ((RibbonTab)Ribbon.Items[index]).Items.Clear();
        }

        /// <summary>
        /// The EnumPluginSupportingInterface
        /// </summary>
        /// <typeparam name="T">The T</typeparam>
        /// <returns>The <see cref="IEnumerable{object}"/></returns>
        public IEnumerable<object> EnumPluginSupportingInterface<T>()
        {
            return pluginRegistry.EnumPluginSupportingInterface<T>();
        }

        /// <summary>
        /// The DecodeExternalMessage
        /// </summary>
        /// <param name="aMessage">The aMessage<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string DecodeExternalMessage(string aMessage)
        {
            // The first observer that answers gives the answer.
            foreach (IObdanixMessageObserver observer in EnumPluginSupportingInterface<IObdanixMessageObserver>())
            {
                string answer = observer.DecodeExternalMessage(aMessage);
                if (answer != null)
                    return answer;
            }
            return null;
        }

        /// <summary>
        /// The FillControlRegistry
        /// </summary>
        public void FillControlRegistry()
        {
            controlRegistry.Clear();
            foreach (object item in Ribbon.Items)
            {
                if (!(item is RibbonTab tab))
                    continue;
                foreach (object groupItem in tab.Items)
                {
                    if (!(groupItem is RibbonGroup group))
                        continue;
                    foreach (object control in group.Items)
                    {
                        if (control is RibbonButton button)
                            controlRegistry.RegisterControl(string.IsNullOrEmpty(button.Name) ? tab.Header + "." + button.Label : button.Name, button);
                    }
                }
            }
        }

        /// <summary>
        /// The LoadSettings
        /// </summary>
        private void LoadSettings()
        {
            string settingsFile = Path.Combine(GetSettingsDirectory(), "Settings.json");
            if (!File.Exists(settingsFile))
                File.WriteAllText(settingsFile, Newtonsoft.Json.JsonConvert.SerializeObject(new SettingFile(), Obdanix.Settings.PubConst.JsonSettings));
            settingsController = new Obdanix.Settings.SettingsController(settingsFile);
            translator.Load(Path.Combine(GetSettingsDirectory(), "Translation.json"));
        }

        /// <summary>
        /// The LoadPlugins
        /// </summary>
        private void LoadPlugins()
        {
            pluginRegistry.SetApplication(this);
            foreach (IObdanixPluginAsync plugin in EnumPluginSupportingInterface<IObdanixPluginAsync>())
                plugin.InitPluginAsync(mainWindow.Dispatcher);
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
            controlRegistry.Clear();
        }

        /// <summary>
        /// The ChangeRibbonTab
        /// </summary>
        /// <param name="aRibbonTabName">The aRibbonTabName<see cref="string"/></param>
        public void ChangeRibbonTab(string aRibbonTabName)
        {
            Notify<IObdanixRibbonObserver>(o => o.PreviewRibbonTabChange(aRibbonTabName));
            string currentPageName = pageRegistry.CurrentPageName;
            if (currentPageName != null)
                Notify<IObdanixRibbonObserver>(o => o.HidingPage(currentPageName));
            Notify<IObdanixRibbonObserver>(o => o.RibbonTabChange(aRibbonTabName));
        }

        /// <summary>
        /// The StartApplication
        /// </summary>
        /// <param name="aArgs">The aArgs<see cref="string[]"/></param>
        public void StartApplication(string[] aArgs)
        {
            Notify<IObdanixStartApplicationObserver>(o => o.ApplicationStarted());
            if (aArgs != null && aArgs.Length > 0)
                Notify<IObdanixApplicationArgumentObserver>(o => o.ApplicationStartedWithArgument(aArgs));
        }

        /// <summary>
        /// The SaveSettings
        /// </summary>
        private void SaveSettings()
        {
            (settingsController as Obdanix.Settings.SettingsController)?.AutoSave();
        }

        /// <summary>
        /// The CanCloseApplication
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool CanCloseApplication()
        {
            foreach (IObdanixCloseApplicationObserver observer in EnumPluginSupportingInterface<IObdanixCloseApplicationObserver>())
            {
                if (!observer.CanCloseApplication(out string message))
                {
                    if (!string.IsNullOrEmpty(message))
                        System.Windows.MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The CloseApplication
        /// </summary>
        public void CloseApplication()
        {
            Notify<IObdanixCloseApplicationObserver>(o => o.ApplicationClosed());
            SaveSettings();
        }

        /// <summary>
        /// The WindowPreviewKeyDown
        /// </summary>
        /// <param name="e">The e<see cref="System.Windows.Input.KeyEventArgs"/></param>
        public void WindowPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            Notify<IObdanixKeyEventObserver>(o => o.DetectedKeyDown(e));
        }

        /// <summary>
        /// The WindowPreviewKeyUp
        /// </summary>
        /// <param name="e">The e<see cref="System.Windows.Input.KeyEventArgs"/></param>
        public void WindowPreviewKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            Notify<IObdanixKeyEventObserver>(o => o.DetectedKeyUp(e));
        }

        /// <summary>
        /// Calls every plug-in that implements T; one that throws is logged and the others go on.
        /// </summary>
        public void Notify<T>(Action<T> aCall)
        {
            foreach (T observer in EnumPluginSupportingInterface<T>())
            {
                try
                {
                    aCall(observer);
                }
                catch (Exception e)
                {
                    MetaPiping.Log.DebugViewLog.LogMessage(observer.GetType().FullName + ": " + e.Message);
                }
            }
        }

        #endregion
    }
}
