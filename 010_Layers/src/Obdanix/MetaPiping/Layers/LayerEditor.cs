/*
 * Runs the layer editor as a plugin. The constructor builds one LayerController, one
 * LayerViewModel and a LayerEditorPage around them, and the observer methods pass host events on
 * to these three. The host must call SetApplication before AddRibbonTabToRibbon, RibbonTabChange
 * or ApplicationStarted, because all three use the stored application. FillTabControlItem puts the
 * page in a side tab that starts hidden. RibbonTabChange then shows or hides that tab and sets the
 * flag that decides whether selection changes reach the page. Created models go to the view model,
 * page and controller, and at start-up the same controller is handed to each plugin registered as
 * a layer observer.
 */
namespace Obdanix.MetaPiping.Layers
{
    using Obdanix.Factories;
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Layers.Properties;
    using Obdanix.MetaPiping.Pages;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.MetaPiping.Specification;
    using Obdanix.SDK;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Media.Imaging;
    using Ribbon = System.Windows.Controls.Ribbon.Ribbon;
    using RibbonTab = System.Windows.Controls.Ribbon.RibbonTab;

    public class LayerEditor :
        IObdanixPlugin
      , IObdanixTranslatable
      , IObdanixRibbonObserver
      , IObdanixModelObserver
      , IObdanixSelectionObserver
      , IObdanixSpecificationObserver
      , IObdanixCommandObserver
      , IObdanixStartApplicationObserver
    {
        public LayerEditor()
        {
            // The controller keeps FillTabControlItem below as its fill callback, so a tab filled
            // through LayerController.FillTabControlItem ends up in this method.
            this.m_LayerController = new LayerController(FillTabControlItem);
            this.m_ViewModel = new LayerViewModel();
            // The controller is set on the view model before the page is built around that view
            // model, so the page, the view model and the later layer observers all share one
            // controller instance.
            this.m_ViewModel.SetLayerController(this.m_LayerController);
            this.m_Page = new LayerEditorPage(this.m_ViewModel);
        }

        #region Localized properties

        public string Title
        {
            get { return MerchantThread.HiddenString(60); }
        }

        public string Description
        {
            get { return MerchantThread.HiddenString(64); }
        }

        #endregion

        #region Public

        #region IObdanixPlugin members

        /// <summary>
        /// Provide the application framework to plugin
        /// </summary>
        /// <param name="application">The application</param>
        public void SetApplication(IObdanixApplication application)
        {
            // The application is kept here for ribbon translation and the plugin registry, and is
            // passed on so the view model holds the same application.
            this.m_Application = application;
            this.m_ViewModel.SetApplication(application);
        }

        #endregion

        public void TranslateAll()
        {
            // Only the page is retranslated; the ribbon tab names were translated once in
            // AddRibbonTabToRibbon and are not refreshed here.
            this.m_Page.TranslateAll();
        }
        #region IObdanixTabviewObserver members

        /// <summary>
        /// The frame must sit directly inside a TabItem, whose reference is kept so RibbonTabChange
        /// can later show or hide it.
        /// </summary>
        public void FillTabControlItem(Image TabItemImage, Frame TabContent, Action OnChangeTabItemVisibility)
        {
            m_OnChangeTabItemVisibility = OnChangeTabItemVisibility;
            this.m_TabItem = (TabItem)TabContent.Parent;

            BitmapImage image = new BitmapImage();
            // BeginInit and EndInit bracket the UriSource assignment, so the bitmap loads once
            // with the relative URI already set.
            image.BeginInit();
            image.UriSource = new Uri(MerchantThread.HiddenString(68), UriKind.Relative);
            image.EndInit();
            TabItemImage.Source = image;

            TabContent.NavigationService.Navigate(this.m_Page);
            // The side tab starts hidden and the host callback is then run; only RibbonTabChange
            // makes the tab visible.
            this.m_TabItem.Visibility = Visibility.Hidden;
            this.m_OnChangeTabItemVisibility();
        }

        #endregion

        #region IObdanixRibbonObserver members

        /// <summary>
        /// To create a ribbon, this method will be called when plugin system is finised to create ribbon. Don't use the Constructor for it. 
        /// </summary>
        /// <param name="aRibbon"></param>
        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            // Three ribbon tabs are requested by translated name, and m_RibbonTabName is
            // overwritten each time, so it ends up holding the third. The application must
            // implement IObdanixRibbonObservable, or the as-cast yields null and the call throws.
            this.m_RibbonTabName = this.m_Application.GetTranslated(MerchantThread.HiddenString(72));

            (this.m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.m_RibbonTabName, "");

            this.m_RibbonTabName = this.m_Application.GetTranslated(MerchantThread.HiddenString(76));

            (this.m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.m_RibbonTabName, "");

            this.m_RibbonTabName = this.m_Application.GetTranslated(MerchantThread.HiddenString(80));

            (this.m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.m_RibbonTabName, "");
        }

        /// <summary>
        /// To create a ribbon tab, this method will be called when plugin system is finised to create ribbon tabs. Don't use the Constructor for it.
        /// </summary>
        /// <param name="aTab">the tab to update</param>
        /// <param name="aRibbonTabName">the name of the actual ribbon tab</param>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
        }

        #endregion

        #region IObdanixRibbonObserver Members

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        #endregion

        #region IObdanixRibbonObserver Members

        public void RibbonTabChange(string aRibbonTabName)
        {

            // Nothing happens until FillTabControlItem has stored the tab item.
            if (this.m_TabItem != null)
            {
                // The names are translated again on each call and compared with the first two
                // ribbon tabs created above. Those two hide the side tab; any other tab, such as
                // the third, shows it and turns on selection forwarding.
                if (aRibbonTabName == this.m_Application.GetTranslated(MerchantThread.HiddenString(72)) || aRibbonTabName == this.m_Application.GetTranslated(MerchantThread.HiddenString(76)))
                {
                    this.m_TabItem.Visibility = Visibility.Hidden;
                    this.m_IsTabActive = false;
                }
                else
                {
                    this.m_TabItem.Visibility = Visibility.Visible;
                    this.m_IsTabActive = true;
                }
                m_OnChangeTabItemVisibility();
            }
        }

        public void HidingPage(string aPagename)
        {
        }

        #endregion

        #region IObdanixModelObserver members

        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            // Only a non-null model with ModelType.Create is passed on; other model types and the
            // aLoading flag are not looked at.
            if (aModel != null && aModelType == ModelType.Create)
            {
                this.m_ViewModel.SetDesignModel(aModel);
                this.m_Page.SetDesignModel(aModel);
                // The controller, like the view model and page, follows the newest model and
                // makes its first layer current.
                this.m_LayerController.SetDesignModel(aModel);
            }
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.m_ViewModel.SetSelectionController(aSelectionController);
        }

        #endregion

        #region IObdanixSelectionObserver members

        public void SelectionChanged()
        {
            // While the side tab is hidden or has never been shown, the page is not told of
            // selection changes.
            if (this.m_IsTabActive)
                this.m_Page.SelectionChanged();
        }

        public void SelectionTypeChanged(SelectionType aSelectionType)
        {

        }

        #endregion

        #region IObdanixSpecificationObserver members

        public void SetSpecificationController(Obdanix.MetaPiping.Specification.SpecController aSpecificationController)
        {
            // Assigns the field directly, with the same effect as
            // LayerViewModel.SetSpecificationController.
            this.m_ViewModel.specController = aSpecificationController;
        }

        public void SpecificationChanged()
        {
        }

        #endregion

        #region IObdanixCommandObserver members

        public void SetCommandController(CommandController aCommandController)
        {
            this.m_ViewModel.SetCommandController(aCommandController);
        }

        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
        }

        #endregion

        #region IObdanixStartApplicationObserver members

        public void ApplicationStarted()
        {
            // The application must implement IObdanixPluginRegistry. Each plugin it reports for
            // IObdanixLayerObserver gets this editor's controller, so those plugins read the same
            // current layer that the view model's editing methods change.
            var observers = (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixLayerObserver>();

            foreach (var aObserver in observers)
            {
                (aObserver as IObdanixLayerObserver).SetLayerController(this.m_LayerController);
            }
        }

        #endregion

        #endregion

        #region Protected

        #endregion

        #region Private

        private IObdanixApplication m_Application;

        private LayerEditorPage m_Page;

        /// <summary>
        /// Null until FillTabControlItem runs; RibbonTabChange checks it before touching visibility
        /// or the callback.
        /// </summary>
        private TabItem m_TabItem;

        private string m_RibbonTabName;

        /// <summary>
        /// Set only in RibbonTabChange, and false until the side tab is first shown.
        /// </summary>
        private bool m_IsTabActive = false;

        /// <summary>
        /// Host callback stored by FillTabControlItem and run after each visibility change.
        /// </summary>
        private Action m_OnChangeTabItemVisibility;

        private LayerController m_LayerController;

        private LayerViewModel m_ViewModel;

        #endregion
    }
}
