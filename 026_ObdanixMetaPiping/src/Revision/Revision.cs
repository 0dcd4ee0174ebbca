/*
 * Adds a review tab to the host's ribbon and keeps a property-grid page, a measure tool and the
 * review view models in step with the current project, selection and report settings. The host
 * first calls SetApplication and the Set*Controller methods, which hand the application and
 * controllers to the three view models. AddControlsToRibbonTab then creates the ribbon groups, and
 * ProjectChanged fills the view group with one toggle button per data set for the study's module.
 * Clicking a toggle shows that data set in the property page and sets a matching help topic.
 * RibbonTabChange and SetReportingView set isReviewActive, which controls whether model, selection
 * and specification changes refresh the review views. The ribbon groups must exist before
 * ProjectChanged, TranslateAll or SetSelectionController run, because those dereference them
 * without a null check.
 */
namespace Obdanix.MetaPiping.Revision
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using Obdanix.Helper;
    using devDept.Eyeshot;
    using Obdanix.MetaPiping.Revision.Listeners;
    using System.Runtime.CompilerServices;
    using Obdanix.MetaPiping.Layers;
    using Obdanix.MetaPiping.Pages;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.MetaPiping.Specification;
    using Obdanix.MetaPiping.Conception;
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Draw;
    using Obdanix.Reporting;
    using Obdanix.SDK;
    using Obdanix.Engine3D;
    using Obdanix.MetaPiping.Project;
    using DrawController = Obdanix.MetaPiping.Draw.DrawController;

    /// <summary>
    /// Each interface member is a callback from the host. The class mostly forwards work to
    /// inputDataViewModel, analysisViewModel and outputDataViewModel, and it owns the ribbon
    /// controls and the review state flags.
    /// </summary>
    public class Revision : IObdanixPlugin, IObdanixRibbonObserver, IObdanixTranslatable, IObdanixTabControlPlugable, IObdanixModelObserver, IObdanixSelectionObserver, IObdanixSpecificationObserver, IObdanixDrawObserver, IObdanixCommandObserver, IObdanixProjectModelObserver, IObdanixLayerObserver, IObdanixLeftUpFramePlugable, IObdanixReportingObserver, IObdanixStartApplicationObserver, IObdanixOverlayDrawable
    {
        #region Member Variables

        /// <summary>
        /// Holds the host application passed to SetApplication. Every tab lookup, translation,
        /// settings read and help-topic call goes through it, so SetApplication has to run before
        /// the ribbon and tab callbacks.
        /// </summary>
        private Obdanix.SDK.IObdanixApplication deserializer = null;
        /// <summary>
        /// Page built in the constructor on inputDataViewModel. FillItem navigates tab 0 to it, and
        /// ShowGrid chooses which data set it lists.
        /// </summary>
        private Obdanix.MetaPiping.Pages.DataListsPage propertyDataList;
        /// <summary>
        /// The TabItem that contains the frame for tab index 0. It stays null until FillItem runs
        /// with index 0, and both SetPropertyTabHidden and RibbonTabChange check for that before
        /// touching it.
        /// </summary>
        private System.Windows.Controls.TabItem propertyTabItem;
        private Obdanix.MetaPiping.Draw.DrawController drawController;
        private Obdanix.MetaPiping.Core.CommandController commandController;
        private Obdanix.MetaPiping.Selection.SelectionController selectionController;
        /// <summary>
        /// Visibility callback received in FillItem and replaced on every FillItem call, so the
        /// last one wins. It is invoked with false after each change to the property tab's
        /// visibility.
        /// </summary>
        private Action<bool> aDelegated;
        private InputDataViewModel inputDataViewModel;
        private PythonViewModel analysisViewModel;
        private ViewViewModel outputDataViewModel;
        /// <summary>
        /// Title and Description are looked up through ProccesorPolicyListener.HiddenString with
        /// fixed indexes rather than kept as literals.
        /// </summary>
        public string Title => ProccesorPolicyListener.HiddenString(4);
        public string Description => ProccesorPolicyListener.HiddenString(8);

        /// <summary>
        /// Translated name of the last tab created in AddRibbonTabToRibbon. AddControlsToRibbonTab
        /// and RibbonTabChange compare incoming tab names against it, and it stays null if
        /// AddRibbonTabToRibbon returned early.
        /// </summary>
        private string reviewTabName;

        /// <summary>
        /// viewRibbonGroup's items are rebuilt by ProjectChanged for each project,
        /// reviewRibbonGroup receives the selection button, and measureRibbonGroup holds only the
        /// measure toggle.
        /// </summary>
        private RibbonGroup viewRibbonGroup;
        private RibbonGroup measureRibbonGroup;
        private RibbonGroup reviewRibbonGroup;
        /// <summary>
        /// The data-set toggle buttons below are created fresh in ProjectChanged, and only those
        /// that match the current module are added to the view group.
        /// </summary>
        private RibbonButton reportRibbonButton;
        private RibbonToggleButton nodesCoordinatesRibbonToggleButton;
        private RibbonToggleButton roomTemperaturesRibbonToggleButton;
        private RibbonToggleButton localCoordinatesRibbonToggleButton;
        private RibbonToggleButton endConditionsRibbonToggleButton;
        private RibbonToggleButton nodeLinksRibbonToggleButton;
        private RibbonToggleButton restriantsRibbonToggleButton;
        private RibbonToggleButton materialsRibbonToggleButton;
        private RibbonToggleButton soilsRibbonToggleButton;
        private RibbonToggleButton tessRibbonToggleButton;
        private RibbonToggleButton lumpedMassesRibbonToggleButton;
        private RibbonToggleButton specificationsRibbonToggleButton;
        private RibbonToggleButton designConditionsRibbonToggleButton;
        private RibbonToggleButton sectionsRibbonToggleButton;
        private RibbonToggleButton pipingCodesRibbonToggleButton;
        private RibbonToggleButton sifRibbonToggleButton;
        private RibbonToggleButton measureRibbonToggleButton;
        private RibbonToggleButton stressOnOffRibbonToggleButton;
        private RibbonToggleButton elementsRibbonToggleButton;
        /// <summary>
        /// True while the review tab is shown, or while a report asks for the Review view type.
        /// ModelChanged, SelectionChanged and SpecificationChanged do their refresh work only while
        /// it is true.
        /// </summary>
        private bool isReviewActive;
        /// <summary>
        /// Value of drawController.showStudyLinks captured when a report first switches the custom
        /// legend on. It is read back when the report leaves review.
        /// </summary>
        private bool savedShowStudyLinks;
        /// <summary>
        /// Module type of the current study, set in ProjectChanged. It decides which toggle buttons
        /// are built and whether the MetaPiping or Pipeline help topics are used.
        /// </summary>
        private ObdanixModule currentModule;

        #endregion Member Variables

        /// <summary>
        /// Created by the host's plug-in registry: the review view model with its data-list page,
        /// and the view and Python controls the review tab hosts.
        /// </summary>
        public Revision()
        {
            // The input view model is created first because the DataListsPage constructor takes
            // it.
            inputDataViewModel = new InputDataViewModel();
            propertyDataList = new Obdanix.MetaPiping.Pages.DataListsPage(inputDataViewModel);
            analysisViewModel = new PythonViewModel();
            outputDataViewModel = new ViewViewModel();
        }

        #region IObdanixPlugin

        [MethodImpl(MethodImplOptions.NoInlining)]        
        /// <summary>
        /// Sets the application 
        /// </summary>
        /// <param name="application"></param>
        public void SetApplication(IObdanixApplication application)
        {
            // The application is stored first and then handed to each of the three view models.
            deserializer = application;
            inputDataViewModel.SetApplication(application);
            analysisViewModel.SetApplication(application);
            outputDataViewModel.SetApplication(application);
        }

        #endregion IObdanixPlugin

        #region IObdanixRibbonObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Adds the actual tab to the main ribbon header
        /// </summary>
        /// <param name="aRibbon"></param> 
        public void AddRibbonTabToRibbon(System.Windows.Controls.Ribbon.Ribbon aRibbon)
        {
            // When GetTest(8) is true no tabs are created and reviewTabName stays null, so
            // AddControlsToRibbonTab and RibbonTabChange never match the review tab.
            if (ProccesorPolicyListener.GetTest(8))
            {
                return;
            }

            (this.deserializer as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(12)), "");
            (this.deserializer as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(16)), "");
            (this.deserializer as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(20)), "");
            (this.deserializer as IObdanixRibbonObservable).GetOrCreateRibbonTab(this.deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(24)), "");
            // Four other tabs are requested first. The fifth tab's translated name is kept so
            // later callbacks can recognise the review tab by name.
            reviewTabName = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(28));
            (this.deserializer as IObdanixRibbonObservable).GetOrCreateRibbonTab(reviewTabName, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Adds all group and controls in order on the fixed tab
        /// </summary>
        /// <param name="aTab"></param>
        /// <param name="aRibbonTabName"></param>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // The controls are added only when GetTest(12) is true.
            if (!ProccesorPolicyListener.GetTest(12))
            {
                return;
            }
            // The host calls this for every tab, and only the review tab gets these groups.
            if (aRibbonTabName != reviewTabName)
            {
                return;
            }

            //Measure
            measureRibbonGroup = new RibbonGroup();
            // The group header starts as raw HiddenString text. TranslateAll later replaces it
            // with the translated string.
            measureRibbonGroup.Header = ProccesorPolicyListener.HiddenString(32);
            aTab.Items.Add(measureRibbonGroup);

            //Measure_Distance
            measureRibbonToggleButton = new RibbonToggleButton();
            // The ReviewDataType.Measure tag marks this toggle, but its click goes to
            // MeasureRibbonToggleButton_Click rather than to the data-set handler.
            measureRibbonToggleButton.Tag = ReviewDataType.Measure;
            measureRibbonToggleButton.Click += MeasureRibbonToggleButton_Click;
            measureRibbonToggleButton.Label = ProccesorPolicyListener.HiddenString(36);
            measureRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(40));
            measureRibbonGroup.Items.Add(measureRibbonToggleButton);

            //View
            viewRibbonGroup = new RibbonGroup();
            // The view group is created empty here. ProjectChanged clears and fills it once the
            // study's module is known.
            viewRibbonGroup.Header = ProccesorPolicyListener.HiddenString(44);
            aTab.Items.Add(viewRibbonGroup);

            //Selection_Tool
            reviewRibbonGroup = new RibbonGroup();
            // SetSelectionController adds its selection button to this group, so it has to exist
            // before that call arrives.
            reviewRibbonGroup.Header = ProccesorPolicyListener.HiddenString(48);
            aTab.Items.Add(reviewRibbonGroup);

            // Both view models append their own ribbon content to the same tab after the three
            // groups built here.
            outputDataViewModel.AddControlsToRibbonTab(aTab);
            analysisViewModel.AddControlsToRibbonTab(aTab);
        }

        /// <summary>
        /// Shows the data grid of the clicked review button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReviewRibbonToggleButton_Click(Object sender, RoutedEventArgs e)
        {
            // The handler does nothing unless GetTest(16) is true.
            if (!ProccesorPolicyListener.GetTest(16))
            {
                return;
            }

            // Resets every other review state before showing the new grid: it hides the left
            // frame, unchecks all view toggles and the measure toggle, clears the selection list
            // and removes the coloring.
            inputDataViewModel.HideLeftFrame();
            // Each item is cast to RibbonToggleButton. ProjectChanged adds only toggle buttons to
            // this group.
            foreach (RibbonToggleButton item in viewRibbonGroup.Items)
                item.IsChecked = false;

            measureRibbonToggleButton.IsChecked = false;
            selectionController.UnselectList();
            drawController.UncolorList();

            // This handler is wired only to the data-set toggles that ProjectChanged creates, so
            // sender is one of them and its Tag holds a ReviewDataType.
            RibbonToggleButton toggleButton = (RibbonToggleButton)sender;
            toggleButton.IsChecked = true;
            // The grid is switched to the data set stored in the clicked button's Tag. The scene
            // is invalidated afterwards so the cleared selection and coloring are redrawn.
            propertyDataList.ShowGrid((ReviewDataType)toggleButton.Tag);
            propertyDataList.ShowGrid((ReviewDataType)toggleButton.Tag);
            ((Workspace)selectionController.GetMainScene()).Invalidate();

            if (!(toggleButton.Tag is ReviewDataType))
            {
                return;
            }

            // Picks the help topic for the shown data set. For Materials, LumpedMasses,
            // Restraints, LocalCoordinates, Elements, Sections and NodesCoordinates, any module
            // other than MetaPiping gets the Pipeline variant. For example, Materials in a
            // Pipeline study sets PipelinePropiedadesDatasetMaterial.
            switch ((ReviewDataType)toggleButton.Tag)
            {
                case ReviewDataType.Soils:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetSoils);
                    break;
                case ReviewDataType.Materials:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetMaterial);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetMaterial);
                    }
                    break;
                case ReviewDataType.Tees:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetTees);
                    break;
                case ReviewDataType.EndConditions:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetEndConditions);
                    break;
                case ReviewDataType.LumpedMasses:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetLumpedMasses);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetLumpedMasses);
                    }
                    break;
                case ReviewDataType.Restraints:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetRestraints);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetRestraints);
                    }
                    break;
                case ReviewDataType.RoomTemperatures:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetRoomTemperatures);
                    break;
                case ReviewDataType.LocalCoordinates:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetLocalCoordinates);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetLocalCoordinates);
                    }
                    break;
                case ReviewDataType.PipingCodes:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetPipingCodes);
                    break;
                case ReviewDataType.Elements:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetElements);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetElements);
                    }
                    break;
                case ReviewDataType.Sections:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetSections);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetSections);
                    }
                    break;
                case ReviewDataType.Specifications:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetSpecifications);
                    break;
                case ReviewDataType.NodesCoordinates:
                    if (currentModule == ObdanixModule.MetaPiping)
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetNodesCoordinates);
                    }
                    else
                    {
                        deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetNodesCoordinates);
                    }
                    break;
                // NodeLinks has only a Pipeline topic, which matches the Pipeline button set, the
                // only place a NodeLinks button is built.
                case ReviewDataType.NodeLinks:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDatasetNodeLinks);
                    break;
                case ReviewDataType.Sif:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetSif);
                    break;
                case ReviewDataType.StressOnOff:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetStressOnOff);
                    break;
                case ReviewDataType.DesignConditions:
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDatasetDesignConditions);
                    // Tags with no case here, such as None or Measure, leave the current help
                    // topic unchanged.
                    break;
            }
        }

        /// <summary>
        /// Starts the distance measurement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MeasureRibbonToggleButton_Click(Object sender, RoutedEventArgs e)
        {
            // Returns at once when GetTest(20) is true.
            if (ProccesorPolicyListener.GetTest(20))
            {
                return;
            }
            // A non-MetaPiping module gets the Pipeline measure help topic.
            if (currentModule == ObdanixModule.MetaPiping)
            {
                deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesMeasureDistance);
            }
            else
            {
                deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesMeasureDistance);
            }
            // Clears the coloring, the left frame and the view toggles, then checks only the
            // measure toggle. Unlike the data-set handler, it does not clear the selection list.
            drawController.UncolorList();
            inputDataViewModel.HideLeftFrame();
            foreach (RibbonToggleButton item in viewRibbonGroup.Items)
                item.IsChecked = false;

            measureRibbonToggleButton.IsChecked = true;

            // The data grid is emptied before measuring starts, so rows from the previous data set
            // do not stay next to the measurement.
            inputDataViewModel.ClearDataGrid();
            inputDataViewModel.MeasureDistance();
        }

        /// <summary>
        /// Nothing is done before the tab is displayed. All tab-switch work happens in
        /// RibbonTabChange.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// the tab is downloaded, but not displayed yet
        /// </summary>
        /// <param name="aRibbonTabName"></param>
        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// the tab is being displayed
        /// </summary>
        /// <param name="aRibbonTabName"></param>
        public void RibbonTabChange(string aRibbonTabName)
        {
            // Tab changes are handled only when GetTest(24) is true.
            if (!ProccesorPolicyListener.GetTest(24))
            {
                return;
            }
            // The draw controller may not have arrived yet on an early tab change. When it is set,
            // the coloring is cleared on every tab switch, not only when entering review.
            if (drawController != null)
            {
                drawController.UncolorList();
            }
            if (aRibbonTabName == reviewTabName)
            {
                // Entering review reads the node symbol size setting, which ApplicationStarted
                // registers with a default of 10. A value of 0 leaves the view model's current
                // size. For example, a stored 10 becomes SetNodeSymbolSize(10).
                IObdanixSettingsController settingsController = deserializer.GetSettingsController();
                if (settingsController != null)
                {
                    int nodeSymbolSize = Convert.ToInt32(settingsController.GetSettingValue(ProccesorPolicyListener.HiddenString(52), ProccesorPolicyListener.HiddenString(56)));
                    if (nodeSymbolSize != 0)
                    {
                        inputDataViewModel.SetNodeSymbolSize(nodeSymbolSize);
                    }
                }
                // Shows the property tab, which also refreshes its grid, then marks review as
                // active so the other observers start refreshing.
                SetPropertyTabHidden(false);
                isReviewActive = true;
                // The selection controller follows the current selection type, colors and textures
                // are redefined, and study links are made visible before the link-visibility state
                // is checked below.
                selectionController.FollowCurrentSelectionType = true;
                drawController.DefineAllColorsAndTextures();
                drawController.StudyLinksVisible = true;
                selectionController.SetLinkVisibility(true);
                // SwapStudyLinkVisibility is called only when showStudyLinks is already true at
                // this point.
                if (drawController.showStudyLinks == true)
                {
                    drawController.SwapStudyLinkVisibility();
                }
                outputDataViewModel.UpdateToggleButtons();
                // If the measure toggle was left checked on an earlier visit, the measurement
                // restarts when the tab is shown again.
                if (measureRibbonToggleButton.IsChecked == true)
                {
                    inputDataViewModel.MeasureDistance();
                }
                // The analysis view model's control tab is shown only while review is active. The
                // else branch hides it again.
                analysisViewModel.ShowControlTab(true);
                // Sets the general data-set help topic, with the Pipeline variant for any module
                // other than MetaPiping.
                if (currentModule == ObdanixModule.MetaPiping)
                {
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDataset);
                }
                else
                {
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDataset);
                }
            }
            else
            {
                // Leaving review hides the left frame, empties the grid, hides the analysis tab
                // and collapses the property tab.
                inputDataViewModel.HideLeftFrame();
                inputDataViewModel.ClearDataGrid();
                analysisViewModel.ShowControlTab(false);
                SetPropertyTabHidden(true);
                // When the property tab exists, it is collapsed again here and the visibility
                // callback is invoked once more.
                if (propertyTabItem != null)
                {
                    propertyTabItem.Visibility = Visibility.Collapsed;
                    aDelegated(false);
                }
                // Clearing the flag stops ModelChanged, SelectionChanged and SpecificationChanged
                // from refreshing the review views.
                isReviewActive = false;
            }
        }
        #endregion IObdanixRibbonObserver

        #region Optional Items

        /// <summary>
        /// Page hiding needs no action from this plug-in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Page hiding
        /// </summary>
        /// <param name="aPagename"></param>
        public void HidingPage(string aPagename)
        {
        }

        #endregion Optional Items

        #region IObdanixModelObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the model
        /// </summary>        
        /// <param name="aModel"></param>
        /// <param name="aModelType"></param>
        /// <param name="aLoading"></param>
        public void ModelChanged(Obdanix.MetaPiping.Core.Model aModel, ModelType aModelType, bool aLoading = false)
        {
            // Only a non-null design model is used. Other model types and null are ignored.
            if (aModel == null || aModelType != ModelType.Design)
                return;
            // The design model is always passed to the view model, so its data is current when
            // review opens. The grid is refreshed only while review is active.
            inputDataViewModel.SetDesignModel(aModel);
            if (isReviewActive == true)
                propertyDataList.RefreshGrid();
        }
        #endregion IObdanixModelObserver

        #region IObdanixTranslatable

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Translates the ribbon groups and the view models
        /// </summary>
        public void TranslateAll()
        {
            // Requires the three groups and the measure toggle from AddControlsToRibbonTab. The
            // view group header uses the same HiddenString index as the review tab name. The
            // data-set button labels are not updated here, because ProjectChanged translates them
            // when it builds them.
            reviewRibbonGroup.Header = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(60));
            measureRibbonGroup.Header = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(64));
            viewRibbonGroup.Header = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(28));
            measureRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(68));
            analysisViewModel.TranslateAll();
            outputDataViewModel.TranslateAll();
            inputDataViewModel.TranslateAll();
        }
        #endregion IObdanixTranslatable

        #region IObdanixLayerObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLayerController(Obdanix.MetaPiping.Layers.LayerController aLayerController)
        {
            // Only the analysis view model receives the layer controller.
            analysisViewModel.SetLayerController(aLayerController);
        }
        #endregion IObdanixLayerObserver

        #region IObdanixProjectModelObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the project
        /// </summary>
        /// <param name="aNewProject"></param>
        public void ProjectChanged(Obdanix.MetaPiping.Core.ProjectModel aNewProject)
        {
            // Project changes are handled only when GetTest(28) is true.
            if (!ProccesorPolicyListener.GetTest(28))
            {
                return;
            }

            // The current study's type becomes currentModule and is passed on before the buttons
            // are rebuilt, so the handlers and help topics use the new module.
            Obdanix.MetaPiping.Core.StudyModel studyModel = aNewProject.GetCurrentStudy();
            currentModule = studyModel.Type;
            inputDataViewModel.SetCurrentModule(currentModule);
            // Resets the grid to None, unchecks the measure toggle and removes the old data-set
            // buttons. A module switch therefore leaves no buttons from the previous module.
            propertyDataList.ShowGrid(ReviewDataType.None);
            measureRibbonToggleButton.IsChecked = false;
            viewRibbonGroup.Items.Clear();

            // A module value with no case here leaves the view group empty and does not change the
            // concrete button.
            switch (currentModule)
            {
                // MetaPiping builds sixteen data-set toggles. The nodes-coordinates toggle starts
                // checked, even though the grid was just set to None, and it shows its data only
                // when clicked.
                case ObdanixModule.MetaPiping:
                    //Nodes_Coordinates
                    nodesCoordinatesRibbonToggleButton = new RibbonToggleButton();
                    nodesCoordinatesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    nodesCoordinatesRibbonToggleButton.Tag = ReviewDataType.NodesCoordinates;
                    nodesCoordinatesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(76));
                    nodesCoordinatesRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(80);
                    nodesCoordinatesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(84));
                    nodesCoordinatesRibbonToggleButton.IsChecked = true;
                    viewRibbonGroup.Items.Add(nodesCoordinatesRibbonToggleButton);

                    //Elements
                    elementsRibbonToggleButton = new RibbonToggleButton();
                    elementsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    elementsRibbonToggleButton.Tag = ReviewDataType.Elements;
                    elementsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(88));
                    elementsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(92);
                    elementsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(96));
                    viewRibbonGroup.Items.Add(elementsRibbonToggleButton);

                    //Sections
                    sectionsRibbonToggleButton = new RibbonToggleButton();
                    sectionsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    sectionsRibbonToggleButton.Tag = ReviewDataType.Sections;
                    sectionsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(100));
                    sectionsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(104);
                    sectionsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(108));
                    viewRibbonGroup.Items.Add(sectionsRibbonToggleButton);

                    //Materials
                    materialsRibbonToggleButton = new RibbonToggleButton();
                    materialsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    materialsRibbonToggleButton.Tag = ReviewDataType.Materials;
                    materialsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(112));
                    materialsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(116);
                    materialsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(120));
                    viewRibbonGroup.Items.Add(materialsRibbonToggleButton);

                    //Restraints
                    restriantsRibbonToggleButton = new RibbonToggleButton();
                    restriantsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    restriantsRibbonToggleButton.Tag = ReviewDataType.Restraints;
                    restriantsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(124));
                    restriantsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(128);
                    restriantsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(132));
                    viewRibbonGroup.Items.Add(restriantsRibbonToggleButton);

                    //Tees
                    tessRibbonToggleButton = new RibbonToggleButton();
                    tessRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    tessRibbonToggleButton.Tag = ReviewDataType.Tees;
                    tessRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(136));
                    tessRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(140);
                    tessRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(144));
                    viewRibbonGroup.Items.Add(tessRibbonToggleButton);

                    //End_Conditions
                    endConditionsRibbonToggleButton = new RibbonToggleButton();
                    endConditionsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    endConditionsRibbonToggleButton.Tag = ReviewDataType.EndConditions;
                    endConditionsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(148));
                    endConditionsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(152);
                    endConditionsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(156));
                    viewRibbonGroup.Items.Add(endConditionsRibbonToggleButton);

                    //Lumped_Masses
                    lumpedMassesRibbonToggleButton = new RibbonToggleButton();
                    lumpedMassesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    lumpedMassesRibbonToggleButton.Tag = ReviewDataType.LumpedMasses;
                    lumpedMassesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(160));
                    lumpedMassesRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(164);
                    lumpedMassesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(168));
                    viewRibbonGroup.Items.Add(lumpedMassesRibbonToggleButton);

                    //Local_Coordinates
                    localCoordinatesRibbonToggleButton = new RibbonToggleButton();
                    localCoordinatesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    localCoordinatesRibbonToggleButton.Tag = ReviewDataType.LocalCoordinates;
                    localCoordinatesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(172));
                    localCoordinatesRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(176);
                    localCoordinatesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(180));
                    viewRibbonGroup.Items.Add(localCoordinatesRibbonToggleButton);

                    //Specifications
                    specificationsRibbonToggleButton = new RibbonToggleButton();
                    specificationsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    specificationsRibbonToggleButton.Tag = ReviewDataType.Specifications;
                    specificationsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(184));
                    specificationsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(188);
                    specificationsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(192));
                    viewRibbonGroup.Items.Add(specificationsRibbonToggleButton);

                    //SIF_TEES
                    sifRibbonToggleButton = new RibbonToggleButton();
                    sifRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    sifRibbonToggleButton.Tag = ReviewDataType.Sif;
                    sifRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(196));
                    sifRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(200);
                    sifRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(204));
                    viewRibbonGroup.Items.Add(sifRibbonToggleButton);

                    //Stress_On_Off
                    stressOnOffRibbonToggleButton = new RibbonToggleButton();
                    stressOnOffRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    stressOnOffRibbonToggleButton.Tag = ReviewDataType.StressOnOff;
                    stressOnOffRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(208));
                    stressOnOffRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(212);
                    stressOnOffRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(216));
                    viewRibbonGroup.Items.Add(stressOnOffRibbonToggleButton);

                    //Soils
                    soilsRibbonToggleButton = new RibbonToggleButton();
                    soilsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    soilsRibbonToggleButton.Tag = ReviewDataType.Soils;
                    soilsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(220));
                    soilsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(224);
                    soilsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(228));
                    viewRibbonGroup.Items.Add(soilsRibbonToggleButton);

                    //Piping_Codes
                    pipingCodesRibbonToggleButton = new RibbonToggleButton();
                    pipingCodesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    pipingCodesRibbonToggleButton.Tag = ReviewDataType.PipingCodes;
                    pipingCodesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(232));
                    pipingCodesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(236));
                    viewRibbonGroup.Items.Add(pipingCodesRibbonToggleButton);

                    //Room_Temperature
                    roomTemperaturesRibbonToggleButton = new RibbonToggleButton();
                    roomTemperaturesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    roomTemperaturesRibbonToggleButton.Tag = ReviewDataType.RoomTemperatures;
                    roomTemperaturesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(240));
                    roomTemperaturesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(244));
                    viewRibbonGroup.Items.Add(roomTemperaturesRibbonToggleButton);

                    //Design_Conditions
                    designConditionsRibbonToggleButton = new RibbonToggleButton();
                    designConditionsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    designConditionsRibbonToggleButton.Tag = ReviewDataType.DesignConditions;
                    designConditionsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(248));
                    designConditionsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(252));
                    viewRibbonGroup.Items.Add(designConditionsRibbonToggleButton);

                    // The output view model's concrete button is hidden for MetaPiping and shown
                    // for Pipeline.
                    outputDataViewModel.ShowConcreteButton(false);
                    break;
                // Pipeline builds eight toggles: the shared data sets without tees, end
                // conditions, specifications, SIF, stress, soils, codes, room temperatures and
                // design conditions, plus Node Links, which only Pipeline has.
                case ObdanixModule.Pipeline:
                    //Nodes_Coordinates
                    nodesCoordinatesRibbonToggleButton = new RibbonToggleButton();
                    nodesCoordinatesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    nodesCoordinatesRibbonToggleButton.Tag = ReviewDataType.NodesCoordinates;
                    nodesCoordinatesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(76));
                    nodesCoordinatesRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(80);
                    nodesCoordinatesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(84));
                    nodesCoordinatesRibbonToggleButton.IsChecked = true;
                    viewRibbonGroup.Items.Add(nodesCoordinatesRibbonToggleButton);

                    //Elements
                    elementsRibbonToggleButton = new RibbonToggleButton();
                    elementsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    elementsRibbonToggleButton.Tag = ReviewDataType.Elements;
                    elementsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(88));
                    elementsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(92);
                    // Pipeline's elements and sections toggles use different image keys from the
                    // MetaPiping ones, while the labels and names share the same keys.
                    elementsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(256));
                    viewRibbonGroup.Items.Add(elementsRibbonToggleButton);

                    //Sections
                    sectionsRibbonToggleButton = new RibbonToggleButton();
                    sectionsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    sectionsRibbonToggleButton.Tag = ReviewDataType.Sections;
                    sectionsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(100));
                    sectionsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(104);
                    sectionsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(260));
                    viewRibbonGroup.Items.Add(sectionsRibbonToggleButton);

                    //Materials
                    materialsRibbonToggleButton = new RibbonToggleButton();
                    materialsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    materialsRibbonToggleButton.Tag = ReviewDataType.Materials;
                    materialsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(112));
                    materialsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(116);
                    materialsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(120));
                    viewRibbonGroup.Items.Add(materialsRibbonToggleButton);

                    //Restraints
                    restriantsRibbonToggleButton = new RibbonToggleButton();
                    restriantsRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    restriantsRibbonToggleButton.Tag = ReviewDataType.Restraints;
                    restriantsRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(124));
                    restriantsRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(128);
                    restriantsRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(132));
                    viewRibbonGroup.Items.Add(restriantsRibbonToggleButton);

                    //Lumped_Masses
                    lumpedMassesRibbonToggleButton = new RibbonToggleButton();
                    lumpedMassesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    lumpedMassesRibbonToggleButton.Tag = ReviewDataType.LumpedMasses;
                    lumpedMassesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(160));
                    lumpedMassesRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(164);
                    lumpedMassesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(168));
                    viewRibbonGroup.Items.Add(lumpedMassesRibbonToggleButton);

                    //Local_Coordinates
                    localCoordinatesRibbonToggleButton = new RibbonToggleButton();
                    localCoordinatesRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    localCoordinatesRibbonToggleButton.Tag = ReviewDataType.LocalCoordinates;
                    localCoordinatesRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(172));
                    localCoordinatesRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(176);
                    localCoordinatesRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(180));
                    viewRibbonGroup.Items.Add(localCoordinatesRibbonToggleButton);

                    //Node_Links
                    nodeLinksRibbonToggleButton = new RibbonToggleButton();
                    nodeLinksRibbonToggleButton.Click += ReviewRibbonToggleButton_Click;
                    nodeLinksRibbonToggleButton.Tag = ReviewDataType.NodeLinks;
                    nodeLinksRibbonToggleButton.Label = deserializer.GetTranslated(ProccesorPolicyListener.HiddenString(264));
                    nodeLinksRibbonToggleButton.Name = ProccesorPolicyListener.HiddenString(268);
                    nodeLinksRibbonToggleButton.LargeImageSource = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(272));
                    viewRibbonGroup.Items.Add(nodeLinksRibbonToggleButton);

                    outputDataViewModel.ShowConcreteButton(true);
                    break;
            }

            // The analysis view model gets the module, study directory and solver name before it
            // is asked to update its ribbon controls, so the update sees the new study.
            analysisViewModel.SetCurrentModule(currentModule);
            analysisViewModel.SetStudyDirectory(aNewProject.GetCurrentStudyDirectory());
            analysisViewModel.SetSolverName(studyModel.SolverName);
            analysisViewModel.UpdateControlsInRibbonTab();
        }
        #endregion IObdanixProjectModelObserver

        #region IObdanixLeftUpFramePlugable

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftUpFrame(System.Windows.Controls.Frame aLeftUpFrame)
        {
            // Both the input and the analysis view models draw into the same left upper frame.
            inputDataViewModel.SetLeftUpFrame(aLeftUpFrame);
            analysisViewModel.SetLeftUpFrame(aLeftUpFrame);
        }
        #endregion IObdanixLeftUpFramePlugable

        #region IObdanixTabControlPlugable

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillItem(int TabIndex, System.Windows.Controls.Image TabItemImage, System.Windows.Controls.Frame TabContent, Action<bool> OnChangeTabItemVisibility)
        {
            // The callback is overwritten on each call, and the stored one is later used by
            // SetPropertyTabHidden and RibbonTabChange.
            aDelegated = OnChangeTabItemVisibility;
            switch (TabIndex)
            {
                // For index 0 the frame's parent is cast to TabItem and kept, the frame navigates
                // to the property page, and the tab starts collapsed until the review tab is
                // shown.
                case 0:
                    propertyTabItem = (System.Windows.Controls.TabItem)TabContent.Parent;
                    TabItemImage.Source = WPFUtils.CreateBitmapImage(ProccesorPolicyListener.HiddenString(72));
                    TabContent.NavigationService.Navigate(propertyDataList);
                    propertyTabItem.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    // Index 1 is filled by the analysis view model. Other indexes only store the
                    // callback and invoke it.
                    analysisViewModel.FillItem(TabItemImage, TabContent);
                    break;
            }
            aDelegated(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetTabCount(out string aRibbonTabName)
        {
            // Two tabs are reported, matching FillItem's indexes 0 and 1. The tab name is the
            // untranslated HiddenString(28), the same index translated into reviewTabName.
            aRibbonTabName = ProccesorPolicyListener.HiddenString(28);
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectTab(System.Windows.Controls.Page aTabPage, bool aTabOpen)
        {
            // A reference comparison with the property page. That page only sets a help topic, and
            // every other page is passed to the analysis view model.
            if (aTabPage == propertyDataList)
            {
                if (currentModule == ObdanixModule.MetaPiping)
                {
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PropiedadesDataset);
                }
                else
                {
                    deserializer.SetHelpTopic(Obdanix.SDK.HelpTopic.PipelinePropiedadesDataset);
                }
                return;
            }
            analysisViewModel.SelectTab(aTabPage, aTabOpen);
        }
        #endregion IObdanixTabControlPlugable

        #region IObdanixSelectionObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the selection controller                
        /// </summary>
        /// <param name="aSelectionController"></param>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            // The controller is stored and handed to all three view models. The selection button
            // is then added to reviewRibbonGroup with the module known at this moment.
            selectionController = aSelectionController;
            inputDataViewModel.SetSelectionController(aSelectionController);
            analysisViewModel.SetSelectionController(aSelectionController);
            outputDataViewModel.SetSelectionController(aSelectionController);

            //Selection_Tool
            selectionController.AddSelectionRibbonButton(reviewRibbonGroup, currentModule);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        //Actions after changing selections                
        public void SelectionChanged()
        {
            // Selection changes are ignored outside review, and while review is active both the
            // input and analysis view models refresh.
            if (isReviewActive == false)
                return;
            inputDataViewModel.SelectionChanged();
            analysisViewModel.SelectionChanged();
        }

        /// <summary>
        /// The selection type change needs no action here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the type of selection                
        /// </summary>
        /// <param name="aSelectionType"></param>
        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
        }
        #endregion IObdanixSelectionObserver

        #region IObdanixSpecificationObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the specification controller
        /// </summary>        
        /// <param name="aSpecController"></param>
        public void SetSpecificationController(SpecController aSpecController)
        {
            // The specification controller is shared by the input and analysis view models and is
            // not stored in this class.
            inputDataViewModel.SetSpecificationController(aSpecController);
            analysisViewModel.SetSpecificationController(aSpecController);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing specification
        /// </summary>
        public void SpecificationChanged()
        {
            // Only the input view model reacts to a specification change, and only while review is
            // active.
            if (isReviewActive == true)
                inputDataViewModel.SpecificationChanged();
        }

        #endregion IObdanixSpecificationObserver

        #region IObdanixDrawObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the drawing controller
        /// </summary>        
        /// <param name="aDrawController"></param>
        public void SetDrawController(DrawController aDrawController)
        {
            // The draw controller is stored for coloring, invalidation and the report settings,
            // and handed to the input and output view models.
            drawController = aDrawController;
            inputDataViewModel.SetDrawController(aDrawController);
            outputDataViewModel.SetDrawController(aDrawController);
        }

        #endregion IObdanixDrawObserver

        #region Obdanix

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Shows or hides the property tab
        /// </summary>
        /// <param name="aHidden"></param>
        private void SetPropertyTabHidden(bool aHidden = false)
        {
            // Does nothing until FillItem has set up tab 0, so early calls are harmless.
            if (propertyTabItem == null)
            {
                return;
            }
            if (aHidden)
            {
                propertyTabItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Showing the tab also refreshes the grid so it reflects the current design model.
                propertyTabItem.Visibility = Visibility.Visible;
                propertyDataList.RefreshGrid();
            }
            // The visibility callback is invoked with false after either state change.
            aDelegated(false);
        }

        #endregion Obdanix

        #region IObdanixCommandObserver

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the command controller
        /// </summary>
        /// <param name="aCommandController"></param>
        public void SetCommandController(CommandController aCommandController)
        {
            // The command controller is stored and passed only to the analysis view model.
            commandController = aCommandController;
            analysisViewModel.SetCommandController(aCommandController);
        }

        /// <summary>
        /// Commands that change the model need no handling here. Design model refreshes come
        /// through ModelChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing the model by a command
        /// </summary>        
        /// <param name="aModel"></param>
        /// <param name="aCommand"></param>
        public void ModelChangedByCommand(Obdanix.MetaPiping.Core.Model aModel, BaseCommand aCommand)
        {
        }

        #endregion IObdanixCommandObserver

        #region IObdanixStartApplicationObserver

        /// <summary>
        /// At start-up, registers the node symbol size setting that RibbonTabChange reads back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Actions after changing start application
        /// </summary>
        public void ApplicationStarted()
        {
            // The analysis view model starts first. Then an integer setting with default 10 is
            // registered under the same HiddenString(52) and HiddenString(56) keys that
            // RibbonTabChange reads.
            analysisViewModel.ApplicationStarted();
            IObdanixSettingsController m_SettingsController = deserializer.GetSettingsController();
            if (m_SettingsController != null)
            {
                m_SettingsController.AddSettingIntValue(ProccesorPolicyListener.HiddenString(52), ProccesorPolicyListener.HiddenString(276), ProccesorPolicyListener.HiddenString(56), 10);
            }
        }

        #endregion IObdanixStartApplicationObserver

        #region IObdanixReportingObserver

        /// <summary>
        /// The report controller is not used by this plug-in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Reporter refresh actions
        /// </summary>        
        /// <param name="aReportController"></param>
        public void SetReportController(ReportController aReportController)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Report refresh actions
        /// </summary>
        /// <param name="aReportingPropertyList"></param>
        public void SetReportingView(Dictionary<ReportingProperty, object> aReportingPropertyList)
        {
            // Report settings are skipped entirely when GetTest(32) is true.
            if (ProccesorPolicyListener.GetTest(32))
            {
                return;
            }

            // reporte starts false for each report call, and the settings are applied in
            // dictionary enumeration order.
            bool reporte = false;
            foreach (var item in aReportingPropertyList)
            {
                switch (item.Key)
                {
                    case ReportingProperty.ViewType:

                        // Only this key sets reporte. Every later case reads it, so those cases
                        // act only when the ViewType entry is enumerated before them in
                        // the dictionary.
                        reporte = (item.Value is ReportingViewType) && ((ReportingViewType)item.Value) == ReportingViewType.Review;

                        if (reporte)
                        {
                            isReviewActive = true;
                            // State is saved only on the transition into the custom legend. A
                            // second Review report while the legend is already on keeps the first
                            // saved study-link value.
                            if (drawController.showCustomLegend == false)
                            {
                                drawController.showCustomLegend = true;
                                savedShowStudyLinks = drawController.showStudyLinks;
                                drawController.showStudyLinks = true;
                                drawController.SwapStudyLinkVisibility();
                            }
                        }

                        break;

                    // Maps the report's review type to a grid. StressOff shows StressOnOff and
                    // Codes shows PipingCodes. Any other value leaves the grid as it is, but the
                    // scene is still invalidated.
                    case ReportingProperty.ReviewType:
                        if (reporte)
                        {
                            if (item.Value is ReportingReviewType)
                            {
                                ReportingReviewType reportingReviewType = (ReportingReviewType)item.Value;
                                inputDataViewModel.HideLeftFrame();
                                switch (reportingReviewType)
                                {
                                    case ReportingReviewType.Sections:
                                        propertyDataList.ShowGrid(ReviewDataType.Sections);
                                        break;

                                    case ReportingReviewType.Materials:
                                        propertyDataList.ShowGrid(ReviewDataType.Materials);
                                        break;

                                    case ReportingReviewType.Specifications:
                                        propertyDataList.ShowGrid(ReviewDataType.Specifications);
                                        break;

                                    case ReportingReviewType.StressOff:
                                        propertyDataList.ShowGrid(ReviewDataType.StressOnOff);
                                        break;

                                    case ReportingReviewType.Soils:
                                        propertyDataList.ShowGrid(ReviewDataType.Soils);
                                        break;

                                    case ReportingReviewType.Codes:
                                        propertyDataList.ShowGrid(ReviewDataType.PipingCodes);
                                        break;

                                    case ReportingReviewType.RoomTemperatures:
                                        propertyDataList.ShowGrid(ReviewDataType.RoomTemperatures);
                                        break;

                                    case ReportingReviewType.DesignConditions:
                                        propertyDataList.ShowGrid(ReviewDataType.DesignConditions);
                                        break;

                                    case ReportingReviewType.EndConditions:
                                        propertyDataList.ShowGrid(ReviewDataType.EndConditions);
                                        break;
                                }
                                drawController.InvalidateScene(false);
                            }
                        }
                        break;

                    case ReportingProperty.VisibleLayers:
                        if (reporte)
                        {
                            // The value is cast directly to List<string>. An empty list makes
                            // every model layer visible.
                            List<string> visibleLayerNames = (List<string>)item.Value;
                            if (visibleLayerNames.Count == 0)
                            {
                                foreach (Obdanix.MetaPiping.Core.Layer layer in selectionController.model.Layers)
                                {
                                    layer.Visible = true;

                                    // Each model layer's visibility is mirrored onto the scene
                                    // layer with the same name. Names missing from the scene are
                                    // skipped.
                                    devDept.Eyeshot.Layer infos;
                                    ((Workspace)drawController.GetMainScene()).Layers.TryGetValue(layer.Name, out infos);
                                    if (infos != null)

                                        infos.Visible = layer.Visible;
                                }
                            }
                            else
                            {
                                // For example, with the list {"A"} and model layers A and B, A
                                // stays visible and B is hidden, along with any other unlisted
                                // layer except the fixed-name one.
                                foreach (Obdanix.MetaPiping.Core.Layer layer in selectionController.model.Layers)
                                {
                                    // A layer stays visible when it is listed or when it has the
                                    // fixed name from HiddenString(280). That layer therefore can
                                    // never be hidden by the report filter.
                                    layer.Visible = visibleLayerNames.Contains(layer.Name) || layer.Name == ProccesorPolicyListener.HiddenString(280) ? true : false;

                                    devDept.Eyeshot.Layer infos;
                                    ((Workspace)drawController.GetMainScene()).Layers.TryGetValue(layer.Name, out infos);
                                    if (infos != null)
                                        infos.Visible = layer.Visible;
                                }
                            }
                        }
                        break;

                    case ReportingProperty.ShowNodes:
                        if (reporte)
                        {
                            // The integer is passed on as-is for node names. Node points are shown
                            // for any value above 0, so 0 turns them off and 2 turns them on.
                            drawController.SetShowNodeName((int)item.Value);
                            drawController.SetShowNodePoint(((int)item.Value > 0) ? true : false);
                        }
                        break;

                    case ReportingProperty.ShowOrigin:
                        if (reporte)
                        {
                            // Only the value 1 shows the origin symbol. Any other integer hides
                            // it.
                            drawController.GetMainScene().ActiveViewport.OriginSymbol.Visible = ((int)item.Value == 1) ? true : false;
                        }
                        break;

                    case ReportingProperty.ShowAxis:
                        if (reporte)
                        {
                            // The axis icon follows the same rule: 1 shows it and anything else
                            // hides it.
                            drawController.GetMainScene().ActiveViewport.CoordinateSystemIcon.Visible = ((int)item.Value == 1) ? true : false;
                        }
                        break;

                    case ReportingProperty.ShowLabels:
                        if (reporte)
                        {
                            // Labels are on only for the value 1.
                            drawController.SetShowLabels(((int)item.Value == 1) ? true : false);
                        }
                        break;
                }
            }
            // Leaving the report form that entered review (legend flag set above) clears the grid
            // and restores the legend and study-link state saved at 960. isReviewActive is reset
            // so this runs once; review entered through the tab alone is left as it is.
            if (!reporte && isReviewActive && drawController.showCustomLegend)
            {
                inputDataViewModel.ClearDataGrid();

                drawController.showCustomLegend = false;
                // The flag is set to the inverse of the saved value before the swap call. For
                // example, a saved true sets showStudyLinks to false and then calls
                // SwapStudyLinkVisibility.
                drawController.showStudyLinks = !savedShowStudyLinks;
                drawController.SwapStudyLinkVisibility();
                isReviewActive = false;
            }
        }

        #endregion IObdanixReportingObserver

        #region IObdanixOverlayDrawable

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            // Overlay drawing is delegated to the input view model, which receives the scene
            // object unchanged.
            inputDataViewModel.DrawOverlay(aScene);
        }
        #endregion IObdanixOverlayDrawable
    }
}
