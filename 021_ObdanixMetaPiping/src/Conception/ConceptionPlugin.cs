using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.Engine3D;
using Image = System.Windows.Controls.Image;

namespace Obdanix.MetaPiping.Conception
{
    /// <summary>
    /// The piping design plug-in, created by the host registry: it owns the 3D design page with
    /// its workplane aid, hands the page and its left frame to the plug-ins that add pages to it,
    /// fills the design ribbon tab with the Elements/Restraints, Modification, View, Python and
    /// Pipeline groups, and passes the program's controllers on to the view models. The element
    /// and modification pages issue commands, so their view models are made when the command
    /// history exists.
    /// </summary>
    public class ConceptionPlugin : IObdanixPlugin
        , IObdanixTranslatable
        , IObdanixStartApplicationObserver
        , IObdanixRibbonObserver
        , IObdanixCommandObserver
        , IObdanixModelObserver
        , IObdanixSelectionObserver
        , IObdanixDrawObserver
        , IObdanixOverlayDrawable
        , IObdanixSpecificationObserver
        , IObdanixLayerObserver
        , IObdanixEngine3DMouseDownObserver
        , IObdanixTabControlPlugable
        , IObdanixProjectModelObserver
        , IObdanixKeyEventObserver
    {
        private const string ConceptionTabName = "CONCEPTION";

        private IObdanixApplication m_Application;
        private readonly DrawController m_WorkplaneController;
        private readonly ConceptionPage m_ConceptionPage;
        private readonly ViewViewModel m_ViewViewModel;
        private readonly PythonViewModel m_PythonViewModel;
        private readonly PipelineViewModel m_PipelineViewModel;
        private RibbonPageController m_RibbonPageController;
        private ElementViewModel m_ElementViewModel;
        private ModificationViewModel m_ModificationViewModel;

        private CommandController m_CommandController;
        private SelectionController m_SelectionController;
        private Obdanix.MetaPiping.Draw.DrawController m_DrawController;
        private SpecController m_SpecController;
        private LayerController m_LayerController;
        private ProjectModel m_CurrentProject;
        private RibbonTab m_ConceptionTab;
        private bool m_IsConceptionTabActive;
        private bool m_TabsInitialized;

        public ConceptionPlugin()
        {
            m_WorkplaneController = new DrawController();
            m_ConceptionPage = new ConceptionPage(m_WorkplaneController);
            m_ViewViewModel = new ViewViewModel();
            m_PythonViewModel = new PythonViewModel();
            m_PipelineViewModel = new PipelineViewModel();
        }

        public string Title
        {
            get { return "ConceptionPlugin"; }
        }

        public string Description
        {
            get { return "Plugin for the piping model design page"; }
        }

        public ConceptionPage GetConceptionPage()
        {
            return m_ConceptionPage;
        }

        /// <summary>
        /// Besides the application, hands the design page and its left frame to every plug-in
        /// that adds pages or ribbon buttons to it.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            m_RibbonPageController = new RibbonPageController(m_ConceptionPage.LeftUpFrame);
            m_RibbonPageController.SetApplication(aApplication);
            m_WorkplaneController.SetApplication(aApplication);
            m_WorkplaneController.SetMainScene(m_ConceptionPage.GetEngine().Scene());
            m_ConceptionPage.SetApplication(aApplication);
            m_ViewViewModel.SetApplication(aApplication);
            m_PythonViewModel.SetApplication(aApplication);
            m_PythonViewModel.SetLeftUpFrame(m_ConceptionPage.LeftUpFrame);
            m_PythonViewModel.SetRibbonPageController(m_RibbonPageController);
            m_PipelineViewModel.SetApplication(aApplication);

            IObdanixPluginRegistry registry = aApplication as IObdanixPluginRegistry;
            if (registry == null)
                return;
            foreach (IObdanixConceptionPagePlugable plugin in registry.EnumPluginSupportingInterface<IObdanixConceptionPagePlugable>())
                plugin.SetConceptionPage(m_ConceptionPage);
            foreach (IObdanixLeftUpFramePlugable plugin in registry.EnumPluginSupportingInterface<IObdanixLeftUpFramePlugable>())
                plugin.SetLeftUpFrame(m_ConceptionPage.LeftUpFrame);
        }

        public void TranslateAll()
        {
            m_ViewViewModel.TranslateAll();
            m_PythonViewModel.TranslateAll();
            m_PipelineViewModel.TranslateAll();
            m_ElementViewModel?.TranslateAll();
            m_ModificationViewModel?.TranslateAll();
        }

        /// <summary>
        /// All plug-ins are set up now: the Python view model looks for the Python plug-in.
        /// </summary>
        public void ApplicationStarted()
        {
            m_PythonViewModel.ApplicationStarted();
        }

        #region Ribbon

        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            (m_Application as IObdanixRibbonObservable)?.GetOrCreateRibbonTab(ConceptionTabName, m_Application.GetTranslated(ConceptionTabName));
            m_ConceptionPage.SetRibbon(aRibbon);
        }

        /// <summary>
        /// The View, Python and Pipeline groups are added at once; the element and modification
        /// groups when their view models exist (they need the command history).
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            if (aRibbonTabName != ConceptionTabName)
                return;
            m_ConceptionTab = aTab;
            m_ElementViewModel?.AddControlsToRibbonTab(aTab);
            m_ModificationViewModel?.AddControlsToRibbonTab(aTab);
            m_ViewViewModel.AddControlsToRibbonTab(aTab);
            m_PythonViewModel.AddControlsToRibbonTab(aTab);
            m_PipelineViewModel.AddControlsToRibbonTab(aTab);
        }

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        /// <summary>
        /// The first change comes once the program has started (and the command history
        /// exists): the right-hand tabs of the design page are built then, from every plug-in
        /// that fills one.
        /// </summary>
        public void RibbonTabChange(string aRibbonTabName)
        {
            if (!m_TabsInitialized)
            {
                m_TabsInitialized = true;
                m_ConceptionPage.InitializeTabControl();
            }
            m_ConceptionPage.currentRibbonTabName = aRibbonTabName;
            // The workplane aid follows the pointer and the selection only on the design tab.
            m_WorkplaneController.Active = aRibbonTabName == ConceptionTabName;
            if (aRibbonTabName == ConceptionTabName)
            {
                m_IsConceptionTabActive = true;
                (m_Application as IObdanixPageObservable)?.ShowPage(m_ConceptionPage, "ConceptionPage");
                m_ViewViewModel.UpdateToggleButtons();
                m_PythonViewModel.ShowControlTab(true);
                m_ConceptionPage.OnChangeTabItemVisibility();
            }
            else
            {
                m_IsConceptionTabActive = false;
                m_PythonViewModel.ShowControlTab(false);
                m_ModificationViewModel?.ShowPropertyTab(false);
                m_RibbonPageController?.UnselectButton();
                m_ConceptionPage.OnChangeTabItemVisibility();
            }
        }

        public void HidingPage(string aPagename)
        {
        }

        #endregion

        #region Controllers

        /// <summary>
        /// The command history exists from here on: the element and modification view models
        /// are made with it and get the controllers already known.
        /// </summary>
        public void SetCommandController(CommandController aCommandController)
        {
            m_CommandController = aCommandController;
            m_PythonViewModel.SetCommandController(aCommandController);
            if (m_ElementViewModel != null)
                return;

            m_ElementViewModel = new ElementViewModel(m_ConceptionPage.LeftUpFrame, aCommandController, m_WorkplaneController);
            m_ModificationViewModel = new ModificationViewModel(m_ConceptionPage.LeftUpFrame, aCommandController, m_WorkplaneController);
            m_ElementViewModel.SetRibbonPageController(m_RibbonPageController);
            m_ModificationViewModel.SetRibbonPageController(m_RibbonPageController);
            if (m_Application != null)
            {
                m_ElementViewModel.SetApplication(m_Application);
                m_ModificationViewModel.SetApplication(m_Application);
            }
            if (m_SelectionController != null)
            {
                m_ElementViewModel.SetSelectionController(m_SelectionController);
                m_ModificationViewModel.SetSelectionController(m_SelectionController);
            }
            if (m_DrawController != null)
            {
                m_ElementViewModel.SetDrawController(m_DrawController);
                m_ModificationViewModel.SetDrawController(m_DrawController);
            }
            if (m_SpecController != null)
            {
                m_ElementViewModel.SetSpecificationController(m_SpecController);
                m_ModificationViewModel.SetSpecificationController(m_SpecController);
            }
            if (m_LayerController != null)
                m_ElementViewModel.SetLayerController(m_LayerController);
            if (m_ConceptionTab != null)
            {
                m_ElementViewModel.AddControlsToRibbonTab(m_ConceptionTab);
                m_ModificationViewModel.AddControlsToRibbonTab(m_ConceptionTab);
            }
            if (m_Application != null)
            {
                m_ElementViewModel.TranslateAll();
                m_ModificationViewModel.TranslateAll();
            }
            if (m_CurrentProject != null)
                SetCurrentStudy();
        }

        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
            if (m_IsConceptionTabActive && aCommand != null)
                m_ModificationViewModel?.UpdateViewAfterCommand(aCommand);
        }

        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            if (aModelType != ModelType.Design || aModel == null)
                return;
            m_WorkplaneController.SetModel(aModel);
            m_WorkplaneController.Initialize(!aModel.ZVertical);
            m_PipelineViewModel.SetModel(aModel);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_WorkplaneController.SetSelectionController(aSelectionController);
            m_ConceptionPage.SetSelectionController(aSelectionController);
            m_ViewViewModel.SetSelectionController(aSelectionController);
            m_PythonViewModel.SetSelectionController(aSelectionController);
            m_ElementViewModel?.SetSelectionController(aSelectionController);
            m_ModificationViewModel?.SetSelectionController(aSelectionController);
        }

        public void SelectionChanged()
        {
            if (!m_IsConceptionTabActive)
                return;
            m_ElementViewModel?.SelectionChanged();
            m_ModificationViewModel?.SelectionChanged();
            m_PythonViewModel.SelectionChanged();
            m_WorkplaneController.SelectionChanged();
        }

        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            if (!m_IsConceptionTabActive)
                return;
            m_ElementViewModel?.SelectionTypeChanged(aSelectionType);
            m_ModificationViewModel?.SelectionTypeChanged(aSelectionType);
        }

        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            m_WorkplaneController.SetDrawController(aDrawController);
            m_ConceptionPage.SetDrawController(aDrawController);
            m_ViewViewModel.SetDrawController(aDrawController);
            m_ElementViewModel?.SetDrawController(aDrawController);
            m_ModificationViewModel?.SetDrawController(aDrawController);
        }

        public void DrawOverlay(object aScene)
        {
            if (!m_IsConceptionTabActive)
                return;
            m_ElementViewModel?.DrawOverlay(aScene);
            m_ModificationViewModel?.DrawOverlay(aScene);
        }

        public void SetSpecificationController(SpecController aSpecificationController)
        {
            m_SpecController = aSpecificationController;
            m_PythonViewModel.SetSpecificationController(aSpecificationController);
            m_ElementViewModel?.SetSpecificationController(aSpecificationController);
            m_ModificationViewModel?.SetSpecificationController(aSpecificationController);
        }

        public void SpecificationChanged()
        {
            m_ElementViewModel?.SpecificationChanged();
        }

        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
            m_ConceptionPage.SetLayerController(aLayerController);
            m_PythonViewModel.SetLayerController(aLayerController);
            m_ElementViewModel?.SetLayerController(aLayerController);
        }

        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (m_IsConceptionTabActive)
                m_ElementViewModel?.MouseDownWithSelection(aSelectedObject);
        }

        #endregion

        #region Project

        public void ProjectChanged(ProjectModel aNewProject)
        {
            m_CurrentProject = aNewProject;
            StudyModel study = aNewProject.GetCurrentStudy();
            if (study != null)
            {
                m_PythonViewModel.SetCurrentModule(study.Type);
                m_PythonViewModel.SetSolverName(study.SolverName);
            }
            m_PythonViewModel.SetStudyDirectory(aNewProject.GetCurrentStudyDirectory());
            m_PythonViewModel.UpdateControlsInRibbonTab();
            SetCurrentStudy();
            // Last: the page's panel width sits behind a hidden gate.
            m_ConceptionPage.ProjectChanged(aNewProject);
        }

        private void SetCurrentStudy()
        {
            m_ElementViewModel?.SetCurrentStudy(m_CurrentProject.GetCurrentStudyDirectory(), m_CurrentProject.GetCurrentStudy());
            m_ModificationViewModel?.SetCurrentStudy(m_CurrentProject.GetCurrentStudyDirectory(), m_CurrentProject.GetCurrentStudy());
        }

        #endregion

        #region Right-hand tabs and keys

        /// <summary>
        /// Tab 0 is the property tab of the Modification group, tab 1 the Python scripts.
        /// </summary>
        public int GetTabCount(out string aRibbonTabName)
        {
            aRibbonTabName = ConceptionTabName;
            return 2;
        }

        public void FillItem(int TabIndex, Image TabItemImage, Frame TabContent, Action<bool> OnChangeTabItemVisibility)
        {
            switch (TabIndex)
            {
                case 0:
                    m_ModificationViewModel?.FillItem(TabItemImage, TabContent);
                    break;
                case 1:
                    m_PythonViewModel.FillItem(TabItemImage, TabContent);
                    OnChangeTabItemVisibility(true);
                    break;
            }
        }

        public void SelectTab(Page aTabPage, bool aTabOpen)
        {
            m_PythonViewModel.SelectTab(aTabPage, aTabOpen);
        }

        public void DetectedKeyDown(KeyEventArgs aKeyEventArgs)
        {
            if (m_IsConceptionTabActive)
                m_ConceptionPage.DetectedKeyDown(aKeyEventArgs);
        }

        public void DetectedKeyUp(KeyEventArgs aKeyEventArgs)
        {
            if (m_IsConceptionTabActive)
                m_ConceptionPage.DetectedKeyUp(aKeyEventArgs);
        }

        #endregion
    }
}
