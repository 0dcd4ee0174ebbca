/*
 * Plugs a grid-editing page into the host application by passing the application, controllers and
 * design model to a GridViewModel shared with the page. The Active flag records whether the grid
 * page is in use. It turns on when the page's tab is selected while the current study is a
 * Structure module, or when the page calls ForceActive. It turns off when the ribbon leaves
 * "Structure", when the tab is closed or another page is chosen, or when a ribbon button tagged
 * other than -1 is pressed. While active, command-driven model changes, selection changes and
 * overlay drawing reach the page. RibbonTabChange and SelectTab rely on controlTabItem and the
 * callback stored by FillItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Ribbon;
using Obdanix.SDK;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Specification;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.Engine3D;
using System.Windows.Navigation;
using System.ComponentModel;

namespace Obdanix.MetaStructure.GridEditor
{
    public class GridEditor : IObdanixPlugin, IObdanixTranslatable, IObdanixProjectModelObserver, IObdanixModelObserver, IObdanixCommandObserver,
        IObdanixSelectionObserver, IObdanixTabControlPlugable, IObdanixDrawObserver, IObdanixSpecificationObserver, IObdanixLeftUpFramePlugable,
        IObdanixOverlayDrawable, IObdanixRibbonObserver, IObdanixRibbonButtonObserver
    {
        /// <summary>
        /// Created in the constructor and handed to the page, so the plugin and the page work on
        /// the same controllers and model.
        /// </summary>
        private GridViewModel gridViewModel;
        private GridEditorPage gridEditorPage;
        private ObdanixModule currentModule;
        private bool Active;
        /// <summary>
        /// Host callback stored by FillItem. It is called with false on fill and on every ribbon
        /// tab change, and with true on a qualifying ribbon button press.
        /// </summary>
        private Action<bool> changeTabItemVisibility;
        private System.Windows.Controls.TabItem controlTabItem;
        public string Title
        {
            get
            {
                return "Grid Editor Plugin";
            }
        }

        public string Description
        {
            get
            {
                return "Obdanix Grid Editor";
            }
        }

        public GridEditor()
        {
            gridViewModel = new GridViewModel();
            gridEditorPage = new GridEditorPage(gridViewModel, ForceActive);
        }

        /// <summary>
        /// Activates without the Structure-module check that SelectTab applies, then redraws. The
        /// draw controller must already have been set through SetDrawController.
        /// </summary>
        public void ForceActive()
        {
            Active = true;
            gridViewModel.drawController.InvalidateScene(false);
        }

        public void SetApplication(IObdanixApplication aApplication)
        {
            gridViewModel.SetApplication(aApplication);
        }

        public void TranslateAll()
        {
            gridEditorPage.TranslateAll();
        }

        /// <summary>
        /// The stored module type is what SelectTab compares with ObdanixModule.Structure before
        /// activating.
        /// </summary>
        public void ProjectChanged(ProjectModel aNewProject) 
        {
            StudyModel currentStudy = aNewProject.GetCurrentStudy();
            currentModule = currentStudy.Type;
        }

        /// <summary>
        /// Only non-null Design models reach the view model. The page is not refreshed here, only
        /// in ModelChangedByCommand while active and in SelectTab on activation.
        /// </summary>
        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            if (aModel != null && aModelType == ModelType.Design)
            {
                gridViewModel.SetDesignModel(aModel);
            }
        }

        public void SetCommandController(CommandController aCommandController)
        {
            gridViewModel.SetCommandController(aCommandController);
        }

        /// <summary>
        /// While inactive, a command's model is neither passed on nor shown. The page catches up
        /// through the Refresh in SelectTab when it is reactivated.
        /// </summary>
        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
            if (Active)
            {
                gridViewModel.SetDesignModel(aModel);
                gridEditorPage.Refresh();
            }
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            gridViewModel.SetSelectionController(aSelectionController);
        }

        public void SelectionChanged()
        {
            if (Active)
            {
                gridEditorPage.SelectionChanged();
            }
        }

        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            // does nothing.
        }
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // does nothing.
        }
        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
            // does nothing.
        }
        /// <summary>
        /// The tab is shown only for the exact name "Structure". For example, "Piping" collapses it
        /// and clears Active. If the plugin was active, the draw colouring that activation left is
        /// undone and beam intersection detection is turned back on. After that, the callback
        /// always receives false, and the scene is redrawn once a draw controller exists.
        /// </summary>
        public void RibbonTabChange(string aRibbonTabName)
        {
            if (controlTabItem == null)
            {
                return;
            }

            controlTabItem.Visibility = (aRibbonTabName == "Structure") ? Visibility.Visible : Visibility.Collapsed;
            if (controlTabItem.Visibility == Visibility.Collapsed)
            {
                if (Active)
                {
                    gridViewModel.drawController.UncolorList();
                    gridViewModel.drawController.EnableBeamIntersectionPointDetection = true;
                }
                Active = false;
            }

            changeTabItemVisibility(false);
            if (gridViewModel.drawController != null)
            {
                gridViewModel.drawController.InvalidateScene(false);
            }
        }
        public void HidingPage(string aPagename)
        {
            // does nothing.
        }


        /// <summary>
        /// A single tab, placed under the "Structure" ribbon tab.
        /// </summary>
        public int GetTabCount(out string aRibbonTabName)
        {
            aRibbonTabName = "Structure";
            return 1;
        }

        /// <summary>
        /// Casts TabContent.Parent to TabItem, which throws if the frame sits elsewhere. The page
        /// loads into the frame, but the tab starts collapsed until RibbonTabChange shows it.
        /// </summary>
        public void FillItem(int TabIndex, Image TabItemImage, System.Windows.Controls.Frame TabContent, Action<bool> OnChangeTabItemVisibility)
        {
            changeTabItemVisibility = OnChangeTabItemVisibility;
            controlTabItem = (System.Windows.Controls.TabItem)TabContent.Parent;
            TabItemImage.Source = (ImageSource)WPFUtils.CreateBitmapImage("pack://application:,,,/Obdanix.MetaStructure.GridEditor;component/Resources/grid32x32.png");
            TabContent.NavigationService.Navigate(gridEditorPage);
            controlTabItem.Visibility = Visibility.Collapsed;
            changeTabItemVisibility(false);
        }

        /// <summary>
        /// Does nothing while the tab is collapsed. Activation needs all of these: the grid page
        /// itself, the tab open and a Structure study. For example, opening it in any other module,
        /// choosing a different page or closing the tab leads to one of the deactivating branches.
        /// </summary>
        public void SelectTab(System.Windows.Controls.Page aTabPage, bool aTabOpen)
        {
            if (controlTabItem.Visibility == Visibility.Visible)
            {
                if (!aTabOpen && aTabPage == gridEditorPage)
                {
                    Active = false;
                    gridViewModel.drawController.UncolorList();
                    gridViewModel.drawController.InvalidateScene(false);
                    gridViewModel.drawController.EnableBeamIntersectionPointDetection = true;
                }
                else if (currentModule == ObdanixModule.Structure && aTabPage == gridEditorPage)
                {
                    Active = true;
                    // Active is already true here, so the notification to all plugins also runs
                    // this plugin's SelectionChanged and passes the now-empty selection to the
                    // page.
                    gridViewModel.selectionController.UnselectList();
                    gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                    gridViewModel.drawController.EnableBeamIntersectionPointDetection = false;
                    gridViewModel.application.SetHelpTopic(HelpTopic.GridEditorPlugin);
                    gridEditorPage.Refresh();
                    // Setting -1 and then 0 forces a selection change even if index 0 was already
                    // selected, so the tab control's selection handling runs again.
                    gridEditorPage.GridTabControl.SelectedIndex = -1;
                    gridEditorPage.GridTabControl.SelectedIndex = 0;
                }
                else
                {
                    Active = false;
                    gridViewModel.drawController.UncolorList();
                    gridViewModel.drawController.InvalidateScene(false);
                    gridViewModel.drawController.EnableBeamIntersectionPointDetection = true;
                }
            }
        }

        public void SetDrawController(DrawController aDrawController)
        {
            gridViewModel.SetDrawController(aDrawController);
        }

        public void SetSpecificationController(SpecController aSpecificationController)
        {
            gridViewModel.SetSpecificationController(aSpecificationController);
        }

        public void SpecificationChanged()
        {
            
        }

        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            // does nothing
        }

        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            gridViewModel.SetLeftUpFrame(aLeftUpFrame);
        }

        /// <summary>
        /// Overlay drawing is passed to the view model only while the grid page is active.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (Active)
            {
                gridViewModel.DrawOverlay(aScene);
            }
        }
        /// <summary>
        /// Tag -1 and presses while inactive are ignored. Unlike the other deactivation paths, this
        /// one does not turn beam intersection detection back on.
        /// </summary>
        public void RibbonButtonPressed(int aRibbonButtonTag)
        {
            if (aRibbonButtonTag != -1 && Active)
            {
                changeTabItemVisibility(true);
                gridViewModel.drawController.UncolorList();
                gridViewModel.drawController.InvalidateScene(false);
                Active = false;
            }
        }
    }
}
