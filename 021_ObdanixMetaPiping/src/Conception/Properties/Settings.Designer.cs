using System.Configuration;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Conception.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance;

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        public Settings() {
            ValDatabaseConfig.EnsureInitialized();
        }

        static Settings() {
            ValDatabaseConfig.EnsureInitialized();
            defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        }

        internal static bool ChangeDefinition()
        {
            return true;
        }

        internal static bool AssetDefinition()
        {
            return false;
        }
    }
}
