using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Obdanix.SDK.Services.File;

namespace Obdanix.SDK
{
    /// <summary>
    /// Used to restrict (aka "DRM") the use of the SDK.
    /// You should use the method CheckModule before most business logic calls.
    /// </summary>
    public static class ObdanixLicence
    {
        /// <summary>
        /// Checks the module.
        /// </summary>
        /// <param name="aModule">A module.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckModule(int aModule)
        {
            // This body returns true for every value of aModule, so callers gating logic on it
            // always proceed.
            return true;
        }

        /// <summary>
        /// NoInlining keeps this method a separate frame, so stack-based lookups and profilers
        /// always see it under its own name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ComparePrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SetPrinter()
        {
            return true;
        }

        /// <summary>
        /// The runtime runs this once, before the first access to any static member of the class,
        /// so ForgotRecord has already run by the time CheckModule executes.
        /// </summary>
        static ObdanixLicence()
        {
            // An exception thrown here surfaces as a TypeInitializationException, and every later
            // use of the class fails the same way for the rest of the AppDomain.
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    /// <summary>
    /// Public api class for SDK.
    /// </summary>
    public static class ObdanixClassInspector
    {
        /// <summary>
        /// Serializes an object to a JSON format string.
        /// May include methods, fields, properties and documentation.
        /// May include non-public members.
        /// </summary>
        /// <param name="input">An object.</param>
        /// <param name="indent">Pretty-print the JSON text (indented).</param>
        /// <returns>A JSON format string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportObjectToJson(object input, bool indent = false)
        {
            // This body returns null for any input, including null, so callers must handle a null
            // string rather than empty JSON.
            return null;
        }

        /// <summary>
        /// Serializes a class to a JSON format string (no need to have an object).
        /// May include methods, fields, properties and documentation.
        /// May include non-public members.
        /// </summary>
        /// <param name="type">A class type.</param>
        /// <param name="indent">Pretty-print the JSON text (indented).</param>
        /// <returns>A JSON format string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportTypeToJson(Type type, bool indent = false)
        {
            // Returns null whatever type is passed, so any JSON parse of the result needs a null
            // check first.
            return null;
        }

        /// <summary>
        /// Private helper with no callers among the members shown; it returns null, so a caller
        /// iterating the list would throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Dictionary<string, string>> PatchRecord(Type f, Dictionary<string, string> s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Dictionary<string, object>> ChangeRecord(Type f, Dictionary<string, string> s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> SearchRecord(Type f, Dictionary<string, string> s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> PushRecord()
        {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty tuple, so Item1 and Item2 cannot be read without a
        /// null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<string, string> FindNamespaceAndAssemblyFromClassName(string directoryPath, string className)
        {
            return null;
        }

        /// <summary>
        /// Returns null for any directory and class name, including ones that do not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FindNamespaceFromClassName(string directoryPath, string className)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LogoutPrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InsertPrinter()
        {
            return true;
        }

        /// <summary>
        /// Runs once per AppDomain before first use of the type, the same ordering as the other
        /// classes that call ForgotRecord.
        /// </summary>
        static ObdanixClassInspector()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }

    /// <summary>
    /// Application access for SDK.
    /// </summary>
    public class ObdanixApplication : IObdanixApplication, IObdanixPluginRegistry
    {
        /// <summary>
        /// Returns the translated text for the current application language.
        /// The translation system is using properties files with the language appended to the file name (default = "en").
        /// The file name is the name of the client (the defaut file name is the input property key of ObdanixPluginManager instance).
        /// </summary>
        /// <param name="RefText">Reference key of the text.</param>
        /// <returns>The translated text.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTranslated(string RefText)
        {
            // Returns null for every key, so UI bindings fed from this show nothing rather than
            // the key itself.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetExtensionsDirectory()
        {
            // Every directory getter in this class returns null, so Path.Combine on the result
            // throws ArgumentNullException.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSettingsDirectory()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDatasDirectory()
        {
            return null;
        }

        /// <summary>
        /// The argument is not stored, so GetDatasDirectory still returns null after this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDatasDirectory(string aDataDirectory)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentProjectDirectory()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValidationDirectory()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetApplicationVersion()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IObdanixSettingsController GetSettingsController()
        {
            return null;
        }

        /// <summary>
        /// The title is not applied, so the main window keeps whatever title it had.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWindowTitle(string aTitle)
        {
        }

        /// <summary>
        /// Returns true for any key, including null or empty, so true does not show that a control
        /// was found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InvokeControl(string aKey)
        {
            return true;
        }

        /// <summary>
        /// Always returns true here, so any branch taken only outside the debugger is never
        /// reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartedFromVisualStudio()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowHelp()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHelpTopic(HelpTopic aHelpTopic)
        {
        }

        /// <summary>
        /// default of the HelpTopic type; if it is an enum this is the member with value 0, and
        /// setting a topic before the call does not change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HelpTopic GetHelpTopic()
        {
            return default;
        }

        /// <summary>
        /// Always true, so offline fallbacks keyed on this never run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsConnectedToInternet()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddImportableExtension(string aExtension, string aRegistryKeyName, string aFileDescription)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object CreateNewFileHierarchyPage()
        {
            return null;
        }

        /// <summary>
        /// Returns true for every module value, which matches CheckModule also returning true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanUseModule(ObdanixModule aModule)
        {
            return true;
        }

        /// <summary>
        /// Returns null, so using it as a dialog Owner or reading its Dispatcher throws
        /// NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Window GetMainWindow()
        {
            return null;
        }

        /// <summary>
        /// The empty-string default stands for no version given; this body returns null either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPythonDLL(string aPythonVersion = "")
        {
            return null;
        }

        #region IObdanixPluginRegistry

        /// <summary>
        /// T only selects the interface; the result is null rather than an empty sequence, so
        /// foreach over it throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<object> EnumPluginSupportingInterface<T>()
        {
            return null;
        }

        #endregion IObdanixPluginRegistry

        /// <summary>
        /// Parameterless and empty, so instances hold no state and every call behaves the same on
        /// any instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObdanixApplication()
        {
        }

        #region private

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ClonePrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RestartPrinter()
        {
            return true;
        }

        /// <summary>
        /// Runs before the first instance is built or static member used, so it precedes the
        /// instance constructor.
        /// </summary>
        static ObdanixApplication()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }

        #endregion private
    }
}
