using MetaPiping.Polices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Obdanix.Registry;
using System.Runtime.ExceptionServices;
using System.Windows;

namespace MetaPiping
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [LicenseProvider(typeof(MetaPiping.Collections.TagDatabaseCollection))]
    public partial class App : Application
    {
        /// <summary>
        /// Validates the licence when the type is first used.
        /// </summary>
        static App()
        {
            LicenseManager.Validate(typeof(MainWindow));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The OnStartup
        /// </summary>
        /// <param name="e">The e<see cref="StartupEventArgs"/></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SplashScreenWindow splashScreen = new SplashScreenWindow();
            splashScreen.Show();
            PluginRegistry pluginRegistry = new PluginRegistry(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Extensions"), progress => splashScreen.Progress = progress);
            MainWindow mainWindow = new MainWindow(pluginRegistry, typeof(App).Assembly.GetName().Name);
            MainWindow = mainWindow;
            mainWindow.Initialize();
            mainWindow.Show();
            splashScreen.Close();
            mainWindow.StartApplication(e.Args);
        }

        /// <summary>
        /// The Main
        /// </summary>
        [STAThread()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            LicenseManager.Validate(typeof(MainWindow));
            App app = new App();
            app.Run();
        }
    }
}
