using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Controls.Ribbon;
using Obdanix.SDK;
using Obdanix.Translation;
using MetaPiping.Polices;
using Obdanix.Controls;
using Obdanix.Registry;
using Obdanix.Helper;
using Obdanix.Communication;
using System.Xml.Serialization;

namespace MetaPiping
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {

        /// <summary>
        /// A view model
        /// </summary>
        private MainViewModel viewModel;

        /// <summary>
        /// A translator
        /// </summary>
        private Translator translator;

        /// <summary>
        /// The selected tab index
        /// </summary>
        private int selectedTabIndex;

        /// <summary>
        /// The previous tab index
        /// </summary>
        private int previousTabIndex;

        /// <summary>
        /// A communication server
        /// </summary>
        private CommunicationServer communicationServer;

        /// <summary>
        /// The current page name
        /// </summary>
        private string currentPageName;

        internal System.Windows.Controls.Ribbon.Ribbon Ribbon;

        /// <summary>
        /// A Application main mainframe.
        /// </summary>
        internal System.Windows.Controls.Frame MainFrame;

        internal System.Windows.Controls.TextBlock Message;

        internal System.Windows.Controls.TextBlock Version;

        /// <summary>
        /// Whether the component content has been loaded.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        /// <param name="aPluginRegistry">aPluginRegistry<see cref="PluginRegistry"/></param>
        /// <param name="aTitle">aTitle<see cref="string"/></param>
        public MainWindow(PluginRegistry aPluginRegistry, string aTitle)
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
        /// The Ribbon_SelectionChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Controls.SelectionChangedEventArgs"/></param>
        private void Ribbon_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {

        }

        /// <summary>
        /// The Window_SizeChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.SizeChangedEventArgs"/></param>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs args)
        {

        }

        /// <summary>
        /// The TranslateAll
        /// </summary>
        public void TranslateAll()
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
        /// The InitializeRibbon
        /// </summary>
        private void InitializeRibbon()
        {

        }

        /// <summary>
        /// The ShowVersion
        /// </summary>
        private void ShowVersion()
        {

        }

        /// <summary>
        /// The SetStatusbarMessage
        /// </summary>
        /// <param name="aMessage">The aMessage<see cref="string"/></param>
        public void SetStatusbarMessage(string aMessage)
        {

        }

        /// <summary>
        /// The FillControlRegistry
        /// </summary>
        public void FillControlRegistry()
        {

        }

        /// <summary>
        /// The Window_Loaded
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.RoutedEventArgs"/></param>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs args)
        {

        }

        /// <summary>
        /// The Window_PreviewMouseWheel
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Input.MouseWheelEventArgs"/></param>
        private void Window_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs args)
        {

        }

        /// <summary>
        /// The Window_Closing
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.ComponentModel.CancelEventArgs"/></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs args)
        {

        }

        /// <summary>
        /// The OnExternalMessage
        /// </summary>
        /// <param name="aMessage">The aMessage<see cref="object"/></param>
        private void OnExternalMessage(object aMessage)
        {

        }

        /// <summary>
        /// The Window_PreviewKeyDown
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Input.KeyEventArgs"/></param>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {

        }

        /// <summary>
        /// The Window_PreviewKeyUp
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Input.KeyEventArgs"/></param>
        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs args)
        {

        }

        /// <summary>
        /// The InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
        }

        /// <summary>
        /// The Connect
        /// </summary>
        /// <param name="connectionId">The connectionId</param>
        /// <param name="target">The target</param>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }

        /// <summary>
        /// The RestoreLayout
        /// </summary>
        private void RestoreLayout()
        {

        }
    }
}
