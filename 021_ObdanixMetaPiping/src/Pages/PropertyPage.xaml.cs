/*
 * Hosts a set of per-property editor pages and shows the one that matches the current property
 * type and selection. The constructor builds every child page up front. The Set... methods then
 * pass the shared application, selection, specification, draw and solver objects on to the
 * children that need them, and TranslateAll pushes translated text into the title, the message and
 * each child. InitializePage raises the isProgramming flag, shows the property tab, clears the
 * selection and runs SelectionChanged. SelectionChanged does nothing until that flag is set and
 * both the selection and draw controllers are assigned. FinalizePage hides the tab and clears the
 * flag, so later selection events are ignored.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using devDept.Geometry;
using System;
using System.Drawing.Imaging;
using System.Windows.Controls;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for PropertyPage.xaml
    /// </summary>
    public partial class PropertyPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// The host page of the property pages (one per property type, shown in the main frame);
        /// each issues its command and tells the controller to refresh the property tab.
        /// </summary>
        public PropertyPage(CommandController aCommandController, Conception.IPropertyPageController aPropertyPageController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
            // The title page starts with empty texts. TranslateAll fills them later, which needs
            // mApp from SetApplication first.
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
            // Every child page gets the same command and property-page controllers. They are
            // created once here, and the same instances are reused on each navigation.
            m_RoomTemperaturePage = new RoomTemperaturePage(aCommandController, aPropertyPageController);
            m_DesignConditionPage = new DesignConditionPage(aCommandController, aPropertyPageController);
            m_PipingCodePage = new PipingCodePage(aCommandController, aPropertyPageController);
            m_SoilPage = new SoilPage(aCommandController, aPropertyPageController);
            m_StressPage = new StressPage(aCommandController, aPropertyPageController);
            m_SectionPage = new PropertySectionPage(aCommandController, aPropertyPageController);
            m_EndConditionPage = new Obdanix.MetaPiping.Conception.Pages.EndConditionPage(aCommandController, aPropertyPageController);
            m_BeamSectionPage = new BeamSectionPage(aCommandController, aPropertyPageController);
        }
        /// <summary>
        /// Set by SetApplication. TranslateAll dereferences it without a null check, so
        /// SetApplication must run before TranslateAll. SelectionChanged does check it before
        /// writing the message.
        /// </summary>
        private IObdanixApplication mApp;
        private CommandController m_CommandController;
        private SelectionController m_SelectionController;
        private DrawController m_DrawController;
        private SpecController m_SpecController;
        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;
        private RoomTemperaturePage m_RoomTemperaturePage;
        private DesignConditionPage m_DesignConditionPage;
        private PipingCodePage m_PipingCodePage;
        private SoilPage m_SoilPage;
        private StressPage m_StressPage;
        private PropertySectionPage m_SectionPage;
        private Obdanix.MetaPiping.Conception.Pages.EndConditionPage m_EndConditionPage;
        private BeamSectionPage m_BeamSectionPage;
        /// <summary>
        /// True only between InitializePage and FinalizePage. While it is false, SelectionChanged
        /// returns before touching any frame.
        /// </summary>
        private bool isProgramming = false;
        private Conception.IPropertyPageController m_PropertyPageController;

        /// <summary>
        /// Chooses which child page SelectionChanged shows. It stays RoomTemperature until
        /// InitializePropertyType changes it.
        /// </summary>
        public Conception.PropertyType propertyType = Conception.PropertyType.RoomTemperature;

        public void SetApplication(IObdanixApplication application)
        {
            mApp = application;
            m_RoomTemperaturePage.SetApplication(application);
            m_DesignConditionPage.SetApplication(application);
            m_PipingCodePage.SetApplication(application);
            m_SoilPage.SetApplication(application);
            m_StressPage.SetApplication(application);
            m_SectionPage.SetApplication(application);
            m_EndConditionPage.SetApplication(application);
            m_BeamSectionPage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_RoomTemperaturePage.SetSelectionController(m_SelectionController);
            m_DesignConditionPage.SetSelectionController(m_SelectionController);
            m_PipingCodePage.SetSelectionController(m_SelectionController);
            m_SoilPage.SetSelectionController(m_SelectionController);
            m_StressPage.SetSelectionController(m_SelectionController);
            m_SectionPage.SetSelectionController(m_SelectionController);
            m_EndConditionPage.SetSelectionController(m_SelectionController);
            m_BeamSectionPage.SetSelectionController(m_SelectionController);
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
            // Only the section, end-condition and beam-section pages take the specification
            // controller.
            m_SectionPage.SetSpecificationController(aSpecController);
            m_EndConditionPage.SetSpecificationController(aSpecController);
            m_BeamSectionPage.SetSpecificationController(aSpecController);
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            // Only the beam-section page receives the draw controller. This page keeps its own
            // reference for the module check and the InvalidateScene call in SelectionChanged.
            m_BeamSectionPage.SetDrawController(m_DrawController);
        }

        public void SetSolver(IObdanixSolver aSolver)
        {
            // The solver is not stored here; only the piping-code page receives it.
            m_PipingCodePage.SetSolver(aSolver);
        }

        public void TranslateAll()
        {
            m_TitlePage.Title.Text = mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(924)); m_TitlePage.Description.Text = mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(928));
            m_MessagePage.Message.Text = mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(932));
            m_RoomTemperaturePage.TranslateAll();
            m_DesignConditionPage.TranslateAll();
            m_PipingCodePage.TranslateAll();
            m_SoilPage.TranslateAll();
            m_StressPage.TranslateAll();
            m_SectionPage.TranslateAll();
            m_EndConditionPage.TranslateAll();
            m_BeamSectionPage.TranslateAll();
        }

        public void InitializePropertyType(Conception.PropertyType aPropertyType)
        {
            // This only stores the type. The displayed page changes on the next SelectionChanged
            // call.
            propertyType = aPropertyType;
        }

        public void InitializePage()
        {
            // Without a selection controller the page is not activated, so isProgramming stays
            // false and the tab is not shown.
            if (m_SelectionController == null)
                return;
            // Must be set before SelectionChanged below, which would otherwise return immediately.
            isProgramming = true;
            m_PropertyPageController.ShowPropertyTab(true);
            // With the selection cleared, the following SelectionChanged finds an empty list and
            // shows the message strip instead of an editor.
            m_SelectionController.UnselectList();
            SelectionChanged();
        }

        public void FinalizePage()
        {
            m_PropertyPageController.ShowPropertyTab(false);
            isProgramming = false;
        }

        public void SelectionChanged()
        {
            if (m_SelectionController == null)
                return;
            if (m_DrawController == null)
                return;
            if (!isProgramming)
                return;
            // Navigating to a null Uri empties the main frame first. If no branch below picks a
            // page, the frame stays empty.
            MainFrame.NavigationService.Navigate((Uri)null);
            // The tests run in order: all piping, all beam, all element, then all node, with any
            // other selection falling to the message case. The first test that passes decides the
            // page, so a selection passing several tests is handled by the earliest.
            if (m_SelectionController.selectedList.Count > 0)
            {
                if (m_SelectionController.SelectedAreAllPiping())
                {
                    // Height 0 collapses the message strip while the editor panel is visible.
                    MessageFrame.Height = 0;
                    MainPanel.Visibility = System.Windows.Visibility.Visible;
                    // Piping selections map to six property types. EndConditions has no case here,
                    // so for it the panel is visible with an empty frame.
                    switch (propertyType)
                    {
                        case Conception.PropertyType.RoomTemperature:
                            MainFrame.NavigationService.Navigate(m_RoomTemperaturePage);
                            m_RoomTemperaturePage.SelectionChanged();
                            break;
                        case Conception.PropertyType.Section:
                            MainFrame.NavigationService.Navigate(m_SectionPage);
                            m_SectionPage.SelectionChanged();
                            break;
                        case Conception.PropertyType.PipingCode:
                            MainFrame.NavigationService.Navigate(m_PipingCodePage);
                            m_PipingCodePage.SelectionChanged();
                            break;
                        case Conception.PropertyType.Soil:
                            MainFrame.NavigationService.Navigate(m_SoilPage);
                            m_SoilPage.SelectionChanged();
                            break;
                        case Conception.PropertyType.DesignConditions:
                            MainFrame.NavigationService.Navigate(m_DesignConditionPage);
                            m_DesignConditionPage.SelectionChanged();
                            break;
                        case Conception.PropertyType.Stress:
                            MainFrame.NavigationService.Navigate(m_StressPage);
                            m_StressPage.SelectionChanged();
                            break;
                    }
                }
                else if (m_SelectionController.SelectedAreAllBeam())
                {
                    MessageFrame.Height = 0;
                    MainPanel.Visibility = System.Windows.Visibility.Visible;
                    // Beams have only a section editor. For any other property type the panel is
                    // shown with an empty frame.
                    if (propertyType == Conception.PropertyType.Section)
                    {
                        MainFrame.NavigationService.Navigate(m_BeamSectionPage);
                        m_BeamSectionPage.SelectionChanged();
                    }
                }
                else if (m_SelectionController.SelectedAreAllElement())
                {
                    MessageFrame.Height = 0;
                    MainPanel.Visibility = System.Windows.Visibility.Visible;
                    // Elements are edited only for room temperature; other types leave an empty,
                    // visible frame.
                    if (propertyType == Conception.PropertyType.RoomTemperature)
                    {
                        MainFrame.NavigationService.Navigate(m_RoomTemperaturePage);
                        m_RoomTemperaturePage.SelectionChanged();
                    }
                }
                else if (m_SelectionController.SelectedAreAllNode())
                {
                    MessageFrame.Height = 0;
                    MainPanel.Visibility = System.Windows.Visibility.Visible;
                    // Nodes are edited only for end conditions; other types leave an empty,
                    // visible frame.
                    if (propertyType == Conception.PropertyType.EndConditions)
                    {
                        MainFrame.NavigationService.Navigate(m_EndConditionPage);
                        m_EndConditionPage.SelectionChanged();
                    }
                }
                else
                {
                    // The message chosen depends on whether the draw controller's current module
                    // is MetaPiping. Before SetApplication, mApp is null and the previous text is
                    // left as is.
                    if (mApp != null)
                        m_MessagePage.Message.Text = m_DrawController.currentModule == ObdanixModule.MetaPiping ? mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(804)) : mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(936));
                    // A 40-unit message strip replaces the hidden editor panel.
                    MessageFrame.Height = 40;
                    MainPanel.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                if (mApp != null)
                    m_MessagePage.Message.Text = m_DrawController.currentModule == ObdanixModule.MetaPiping ? mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(804)) : mApp.GetTranslated(ParamsDatabaseConfig.HiddenString(936));
                MessageFrame.Height = 40;
                MainPanel.Visibility = System.Windows.Visibility.Hidden;
            }
            // Reached on every path that passes the guards, including both message cases.
            m_DrawController.InvalidateScene(false);
        }
    }
}
