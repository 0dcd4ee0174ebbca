using System;
using System.Diagnostics;
using System.Linq;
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
    public partial class MainWindow : System.Windows.Window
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






        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        /// <param name="aPluginRegistry">aPluginRegistry<see cref="PluginRegistry"/></param>
        /// <param name="aTitle">aTitle<see cref="string"/></param>
        public MainWindow(PluginRegistry aPluginRegistry, string aTitle)
        {
            InitializeComponent();
            Title = aTitle;
            translator = new Translator();
            viewModel = new MainViewModel(Ribbon, MainFrame, translator, TranslateAll, aPluginRegistry, this, aTitle);
            // Other processes of this user send their messages on this pipe.
            communicationServer = new CommunicationServer(typeof(MainWindow).Assembly.GetName().Name + "." + Environment.UserName, OnExternalMessage);
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        public void Initialize()
        {
            viewModel.Initialize();
            InitializeRibbon();
            FillControlRegistry();
            ShowVersion();
        }

        /// <summary>
        /// The AddLicensedModule
        /// </summary>
        /// <param name="aModule">The aModule<see cref="ObdanixModule"/></param>
        public void AddLicensedModule(ObdanixModule aModule)
        {
            viewModel.AddLicensedModule(aModule);
        }

        /// <summary>
        /// The Ribbon_SelectionChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Controls.SelectionChangedEventArgs"/></param>
        private void Ribbon_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            // Selectors inside the ribbon's tabs raise this event too.
            if (args.OriginalSource != Ribbon || Ribbon.SelectedIndex == selectedTabIndex)
                return;
            previousTabIndex = selectedTabIndex;
            selectedTabIndex = Ribbon.SelectedIndex;
            viewModel.ChangeRibbonTab(viewModel.GetCurrentRibbonTabName());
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
            viewModel.Notify<IObdanixTranslatable>(o => o.TranslateAll());
        }

        /// <summary>
        /// The StartApplication
        /// </summary>
        /// <param name="aArgs">The aArgs<see cref="string[]"/></param>
        public void StartApplication(string[] aArgs)
        {
            viewModel.StartApplication(aArgs);
            viewModel.ChangeRibbonTab(viewModel.GetCurrentRibbonTabName());
        }

        /// <summary>
        /// The InitializeRibbon
        /// </summary>
        private void InitializeRibbon()
        {
            // The first tab is selected as it is added (selectedTabIndex stays 0): its change is
            // told once the application has started.
            viewModel.Notify<IObdanixRibbonObserver>(o => o.AddRibbonTabToRibbon(Ribbon));
            // A plug-in may add a tab while it fills one.
            foreach (RibbonTab tab in Ribbon.Items.OfType<RibbonTab>().ToList())
                viewModel.Notify<IObdanixRibbonObserver>(o => o.AddControlsToRibbonTab(tab, tab.Header as string));
            if (Ribbon.Items.Count > 0)
                Ribbon.SelectedIndex = 0;
        }

        /// <summary>
        /// The ShowVersion
        /// </summary>
        private void ShowVersion()
        {
            Version.Text = viewModel.VersionTitle;
        }

        /// <summary>
        /// The SetStatusbarMessage
        /// </summary>
        /// <param name="aMessage">The aMessage<see cref="string"/></param>
        public void SetStatusbarMessage(string aMessage)
        {
            Message.Text = aMessage;
        }

        /// <summary>
        /// The FillControlRegistry
        /// </summary>
        public void FillControlRegistry()
        {
            viewModel.FillControlRegistry();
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
            if (!viewModel.CanCloseApplication())
            {
                args.Cancel = true;
                return;
            }
            viewModel.CloseApplication();
            communicationServer.Dispose();
        }

        /// <summary>
        /// The OnExternalMessage
        /// </summary>
        /// <param name="aMessage">The aMessage<see cref="object"/></param>
        private void OnExternalMessage(object aMessage)
        {
            viewModel.DecodeExternalMessage(aMessage as string);
        }

        /// <summary>
        /// The Window_PreviewKeyDown
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Input.KeyEventArgs"/></param>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            viewModel.WindowPreviewKeyDown(args);
        }

        /// <summary>
        /// The Window_PreviewKeyUp
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="args">The args<see cref="System.Windows.Input.KeyEventArgs"/></param>
        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs args)
        {
            viewModel.WindowPreviewKeyUp(args);
        }



        /// <summary>
        /// The RestoreLayout
        /// </summary>
        private void RestoreLayout()
        {

        }
    }
}
