namespace Obdanix.MetaStructure.Core.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance;
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        public Settings() {
            Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized();
        }
        static Settings() {
            Obdanix.MetaStructure.Core.Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized();
            defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        }

        internal static bool ChangeStruct() {
            return true;
        }
        internal static bool CustomizeStruct() {
            return false;
        }
    }
}
