#region Using Directives
using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;
using Obdanix.Common;
#endregion Using Directives
namespace Obdanix.Reporting.Properties
{
    #region Settings
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator",
        "11.0.0.0")]
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        #region defaultInstance
        private static Settings defaultInstance;
        #endregion defaultInstance

        #region Default
        public static Settings Default
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return defaultInstance;
            }
        }
        #endregion Default
        #region Constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Settings()
        {
            ProcessFactory.Bootstrap();
        }
        #endregion Constructor
        #region Static Constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Settings()
        {
            ProcessFactory.Bootstrap();
            defaultInstance = (Settings)(ApplicationSettingsBase.Synchronized(new Settings()));
        }
        #endregion Static Constructor
    }
    #endregion Settings
}
