/*
 * Connects the host application to a single editor page as a plug-in: the host hands it the
 * application and its controllers, and it passes them on to the page. It also reacts to ribbon,
 * tab, project, model, specification and selection events. When a command changes the design
 * model, the model is saved into the current study's directory. For studies of type None that have
 * elements, a solver input file is also written beside the model and can be reloaded into the
 * editor. Whether a solver with a fixed name was found at startup decides whether translation,
 * file loading and model updates reach the page. SetApplication, FillItem and ProjectChanged must
 * run before the handlers that read the fields they set.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Metal
{
  /// <summary>
  /// Each host interface is met by one member, and many of them only forward to the editor page;
  /// the empty members accept events this plug-in ignores.
  /// </summary>
  public class Metal : IObdanixPlugin, IObdanixTranslatable, IObdanixProjectModelObserver,
      IObdanixTabControlPlugable, IObdanixMetalLoader, IObdanixCommandObserver, IObdanixStartApplicationObserver, IObdanixRibbonObserver,
      IObdanixSpecificationObserver, IObdanixModelObserver, IObdanixSelectionObserver, IObdanixDrawObserver, IObdanixCloseApplicationObserver, IObdanixLeftUpFramePlugable
  {
    /// <summary>
    /// Set by SetApplication; the ribbon, command, startup and close handlers dereference it
    /// without a null check.
    /// </summary>
    private IObdanixApplication application;
    private MetalEditorPage editorPage;
    private ProjectModel project;
    private string studyDirectory;
    /// <summary>
    /// True only after LoadMetal loaded a file with a solver present; ProjectChanged resets it.
    /// ModelChangedByCommand reloads the regenerated file only while it is true.
    /// </summary>
    private bool freFileLoaded;
    /// <summary>
    /// Stays false until ApplicationStarted finds the solver, so any LoadMetal call made earlier
    /// clears the editor instead of loading.
    /// </summary>
    private bool solverAvailable;
    private TabItem tabItem;
    private Frame tabContent;
    /// <summary>
    /// Visibility callback received in FillItem; RibbonTabChange calls it on every tab switch.
    /// </summary>
    private Action<bool> changeTabItemVisibility;
    /// <summary>
    /// Copied from the current study in ProjectChanged; None is the only type that shows the page
    /// on the second ribbon tab and writes the solver file.
    /// </summary>
    private ObdanixModule studyType;
    /// <summary>
    /// Re-entry guard for SpecificationChanged, because saving the model from there can raise
    /// further notifications.
    /// </summary>
    private bool updatingSpecification;
    private DrawController drawController;
    /// <summary>
    /// True only while the editor page is the selected page and its tab is open; it gates selection
    /// forwarding.
    /// </summary>
    private bool tabActive;

    /// <summary>
    /// Created by the host's plug-in registry with its editor page.
    /// </summary>
    public Metal()
    {
      editorPage = new MetalEditorPage();
    }

    public string Title
    {
      get => Templates.MappingValueTemplate.HiddenString(204);
    }

    public string Description
    {
      get => Templates.MappingValueTemplate.HiddenString(208);
    }

    public void SetApplication(IObdanixApplication application)
    {
      this.application = application;
      // The page builds its components against the application, so this must precede any use of
      // the page.
      editorPage.InitializeComponents(this.application);
    }

    public void TranslateAll()
    {
      if (solverAvailable == true)
      {
        editorPage.TranslateAll();
      }
    }

    public void AddRibbonTabToRibbon(Ribbon aRibbon) { }

    public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName) { }

    public void PreviewRibbonTabChange(string aRibbonTabName)
    {
      // Leaving the editor's ribbon tab triggers a check for unsaved edits; CheckModifications is
      // passed Yes here, where ModelChangedByCommand passes No.
      if (aRibbonTabName != application.GetTranslated(Templates.MappingValueTemplate.HiddenString(212)))
      {
        editorPage.CheckModifications(application.GetTranslated(Templates.MappingValueTemplate.HiddenString(216)), true, MessageBoxResult.Yes);
      }
    }

    public void RibbonTabChange(string aRibbonTabName)
    {
      bool showPage;
      // The name compared is the translated form of the name GetTabCount reports, so both must
      // stay in step.
      if (aRibbonTabName == application.GetTranslated(Templates.MappingValueTemplate.HiddenString(212)))
      {
        showPage = true;
      }
      else if (aRibbonTabName == application.GetTranslated(Templates.MappingValueTemplate.HiddenString(220)))
      {
        // On the second ribbon tab, the page appears only for studies of type None.
        showPage = studyType == ObdanixModule.None;
      }
      else
      {
        showPage = false;
      }

      if (showPage)
      {
        tabItem.Visibility = Visibility.Visible;
        tabContent.NavigationService.Navigate(editorPage);
        changeTabItemVisibility(false);
      }
      else
      {
        tabItem.Visibility = Visibility.Collapsed;
        // Navigating to a null Uri empties the frame while the tab is hidden.
        tabContent.NavigationService.Navigate((Uri)null);
        changeTabItemVisibility(false);
      }
    }

    public void HidingPage(string aPagename) { }

    public void ProjectChanged(ProjectModel aNewProject)
    {
      StudyModel study = aNewProject.GetCurrentStudy();
      studyType = study.Type;
      project = aNewProject;
      studyDirectory = aNewProject.GetCurrentStudyDirectory();
      editorPage.SetWorkingDirectory(studyDirectory, aNewProject);
      freFileLoaded = false;
    }

    public void FillItem(int TabIndex, System.Windows.Controls.Image aTabItemImage, System.Windows.Controls.Frame aTabContent, Action<bool> OnChangeTabItemVisibility)
    {
      changeTabItemVisibility = OnChangeTabItemVisibility;
      tabContent = aTabContent;
      aTabContent.Tag = Templates.MappingValueTemplate.HiddenString(224);
      // The cast requires the frame to sit directly inside a TabItem; any other parent throws
      // InvalidCastException.
      tabItem = (TabItem)aTabContent.Parent;
      aTabItemImage.Source = WPFUtils.CreateBitmapImage(Templates.MappingValueTemplate.HiddenString(228));
      // The page is loaded into the frame now, but its tab stays collapsed until RibbonTabChange
      // shows it.
      aTabContent.NavigationService.Navigate(editorPage);
      tabItem.Visibility = Visibility.Collapsed;
      changeTabItemVisibility(false);
    }

    public int GetTabCount(out string aRibbonTabName)
    {
      // Returns the untranslated name; translation happens at comparison time in the ribbon
      // handlers.
      aRibbonTabName = Templates.MappingValueTemplate.HiddenString(212);
      return 1;
    }

    public void SelectTab(System.Windows.Controls.Page aTabPage, bool aTabOpen)
    {
      if (aTabPage == editorPage)
      {
        application.SetHelpTopic(HelpTopic.Page_Metal_Editor);
      }
      tabActive = aTabPage == editorPage && aTabOpen;
    }

    public void LoadMetal(string Filename, ObdanixModule aStudyType, string aSolverName)
    {
      if (solverAvailable == true)
      {
        // Without a solver the editor is cleared instead, and the cleared flag stops later saves
        // from reloading a file.
        editorPage.LoadFreFile(Filename);
        freFileLoaded = true;
      }
      else
      {
        editorPage.ClearEditor(true);
        freFileLoaded = false;
      }
    }

    public void SetCommandController(CommandController aCommandController)
    {
      editorPage.SetCommandController(aCommandController);
    }

    public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
    {
      // A null command is how SpecificationChanged calls in; that call is skipped while the page
      // is refreshing. Commands that do not need a save end here.
      if (aCommand == null)
      {
        if (editorPage.refreshing)
        {
          return;
        }
      }
      else if (aCommand.NeedToSaveModelAfterCommand == false)
      {
        return;
      }

      // A true result from CheckModifications ends the handler before anything is written.
      if (editorPage.CheckModifications(application.GetTranslated(Templates.MappingValueTemplate.HiddenString(232)), true, MessageBoxResult.No) == true)
      {
        return;
      }

      string studyName = project.GetCurrentStudy().StudyName;
      // Stays empty unless the solver-file branch runs, so File.Exists below is false and no
      // reload happens.
      string freFilePath = "";
      string loadcasesPath = System.IO.Path.Combine(studyDirectory, studyName + Templates.MappingValueTemplate.HiddenString(88));
      string modelPath = System.IO.Path.Combine(studyDirectory, studyName + Templates.MappingValueTemplate.HiddenString(92));
      // When neither per-study file exists, the model goes to a fixed file name in the study
      // directory instead of the study-named one.
      if (!System.IO.File.Exists(loadcasesPath) && !System.IO.File.Exists(modelPath))
      {
        modelPath = System.IO.Path.Combine(studyDirectory, Templates.MappingValueTemplate.HiddenString(96));
      }

      if (studyType == ObdanixModule.None && aModel.Elements.Count > 0)
      {
        // A load case is passed only for a spectrum load-case edit; any other command leaves it
        // null.
        var editCommand = aCommand as EditLoadcaseCommand<RSpectrum>;
        RSpectrum load = null;
        if (editCommand != null)
        {
          load = editCommand.GetLoadCase();
        }

        // These defaults are written when the application has no settings controller.
        int intSetting = 15;
        int modeSetting = 0;
        bool flagSetting1 = false;
        bool flagSetting2 = false;
        bool flagSetting3 = false;
        bool globalFlagSetting = false;

        IObdanixSettingsController settings = application.GetSettingsController();
        if (settings != null)
        {
          intSetting = Convert.ToInt32(settings.GetSettingValue(Templates.MappingValueTemplate.HiddenString(4), Templates.MappingValueTemplate.HiddenString(8)));
          string mode = (string)settings.GetSettingValue(Templates.MappingValueTemplate.HiddenString(4), Templates.MappingValueTemplate.HiddenString(236));
          // A mode equal to the first or the second known value maps to 1 or 2; any other string,
          // including null, maps to 0.
          if (mode == Templates.MappingValueTemplate.HiddenString(240))
          {
            modeSetting = 1;
          }
          else if (mode == Templates.MappingValueTemplate.HiddenString(244))
          {
            modeSetting = 2;
          }
          else
          {
            modeSetting = 0;
          }
          // A flag is true only when its setting converts to exactly 1; a null setting converts to
          // 0 and so gives false.
          flagSetting1 = Convert.ToInt32(settings.GetSettingValue(Templates.MappingValueTemplate.HiddenString(4), Templates.MappingValueTemplate.HiddenString(248))) == 1;
          flagSetting2 = Convert.ToInt32(settings.GetSettingValue(Templates.MappingValueTemplate.HiddenString(4), Templates.MappingValueTemplate.HiddenString(252))) == 1;
          flagSetting3 = Convert.ToInt32(settings.GetSettingValue(Templates.MappingValueTemplate.HiddenString(4), Templates.MappingValueTemplate.HiddenString(256))) == 1;
          globalFlagSetting = Convert.ToInt32(settings.GetSettingValue(Templates.MappingValueTemplate.HiddenString(260), Templates.MappingValueTemplate.HiddenString(264))) == 1;
        }

        // The solver file keeps the model path's directory and base name and changes only the
        // extension.
        freFilePath = System.IO.Path.ChangeExtension(modelPath, Templates.MappingValueTemplate.HiddenString(268));
        aModel.WriteFreFile(freFilePath, project.GetCurrentStudy(), intSetting, modeSetting, false, globalFlagSetting, flagSetting1, flagSetting2, flagSetting3, false, null, load);
      }

      // The model is saved for every study type, after the solver file has been written.
      aModel.SaveToFile(modelPath);

      if (freFileLoaded && studyType == ObdanixModule.None && System.IO.File.Exists(freFilePath))
      {
        editorPage.LoadFreFile(freFilePath);
      }
      editorPage.SetDesignModel(aModel);
    }

    public void ApplicationStarted()
    {
      solverAvailable = false;
      // Stops at the first solver whose name matches; if none matches, the flag stays false.
      foreach (IObdanixSolver solver in (application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
      {
        if (solver.GetSolverName() == Templates.MappingValueTemplate.HiddenString(272))
        {
          solverAvailable = true;
          return;
        }
      }
    }

    public void SetSpecificationController(SpecController aSpecController)
    {
      editorPage.SetSpecificationController(aSpecController);
    }

    public void SpecificationChanged()
    {
      if (updatingSpecification)
      {
        return;
      }
      updatingSpecification = true;

      string studyName = project.GetCurrentStudy().StudyName;
      string loadcasesPath = System.IO.Path.Combine(studyDirectory, studyName + Templates.MappingValueTemplate.HiddenString(88));
      string modelPath = System.IO.Path.Combine(studyDirectory, studyName + Templates.MappingValueTemplate.HiddenString(92));
      if (!System.IO.File.Exists(loadcasesPath) && !System.IO.File.Exists(modelPath))
      {
        modelPath = System.IO.Path.Combine(studyDirectory, Templates.MappingValueTemplate.HiddenString(96));
      }

      // The model is resaved only when the editor holds one and the chosen model file already
      // exists; passing a null command routes it through the refreshing check.
      if (editorPage.model != null)
      {
        if (System.IO.File.Exists(modelPath))
        {
          ModelChangedByCommand(editorPage.model, null);
        }
      }

      updatingSpecification = false;
    }

    public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
    {
      // Models are ignored when there is no solver, when the model is null or when it is not the
      // design model.
      if (solverAvailable == false)
      {
        return;
      }
      if (aModel != null)
      {
        if (aModelType != ModelType.Design)
        {
          return;
        }
        editorPage.SetDesignModel(aModel);
      }
    }

    public void SetSelectionController(SelectionController aSelectionController)
    {
      editorPage.SetSelectionController(aSelectionController);
    }

    public void SelectionChanged()
    {
      if (tabActive == true)
      {
        // Selection changes reach the page only while its tab is active, so a hidden editor does
        // not react.
        editorPage.SelectionChanged();
      }
    }

    public void SelectionTypeChanged(SelectionType aSelectionType) { }

    public void SetDrawController(DrawController aDrawController)
    {
      drawController = aDrawController;
      editorPage.SetDrawController(aDrawController);
    }

    public bool CanCloseApplication(out string aMessage)
    {
      // Offers to handle unsaved edits, then always allows the application to close, with an empty
      // message.
      editorPage.CheckModifications(application.GetTranslated(Templates.MappingValueTemplate.HiddenString(276)), true, MessageBoxResult.Yes);
      aMessage = "";
      return true;
    }

    public void ApplicationClosed() { }

    public void SetLeftUpFrame(Frame aLeftUpFrame)
    {
      editorPage.SetLeftUpFrame(aLeftUpFrame);
    }
  }
}
