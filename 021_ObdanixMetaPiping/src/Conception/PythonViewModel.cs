using Obdanix.Engine3D;
using Obdanix.Script;
using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception.Configurations;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Specification;
using Obdanix.Python;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Conception
{
    //=======================================================================
    /// <summary>
    /// Main control for Python panel of model Conception.
    /// </summary>
    //=======================================================================
    public class PythonViewModel
    {
        #region Private and public fields

        private IObdanixApplication m_Application;
        private SelectionController m_SelectionController;
        private Obdanix.MetaPiping.Core.CommandController m_CommandController;
        private LayerController m_LayerController;
        private SpecController m_SpecController;
        private RibbonPageController m_RibbonPageController;
        private ScriptType m_ScriptType;
        private ButtonLocation m_ButtonLocation;
        private ObdanixModule m_CurrentModule;
        private string m_StudyDirectory;
        private string m_SolverName;
        private RibbonTab m_RibbonTab;
        private Frame m_LeftUpFrame;
        private PythonTabPage m_PythonTabPage;
        public TabItem controlTabItem;
        private PythonController m_PythonController;

        /// <summary>
        /// The Python tab of the design page (the pages that reuse it show the same scripts).
        /// </summary>
        public PythonViewModel()
        {
            m_ScriptType = ScriptType.Python;
            m_ButtonLocation = ButtonLocation.Design;
            m_PythonTabPage = new PythonTabPage(this);
        }
        #endregion

        #region Set Application
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the application with necessary reference for Conception.
        /// </summary>
        /// <param name="application">Main Obdanix application.</param>
        //-----------------------------------------------------------------------
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            // The tab page must exist before this call, because the application is forwarded to it
            // at once.
            m_PythonTabPage.SetApplication(application);
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Deals with stuff that needs to happen after all main modules have been load.
        /// </summary>
        //-----------------------------------------------------------------------
        public void ApplicationStarted()
        {
            // This must run after all plug-ins are loaded, because the lookup goes through the
            // plug-in registry. The first observable whose current controller is a
            // PythonController is kept. Later candidates are ignored.
            foreach (Object current in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixPythonObservable>())
            {
                object controller = (current as IObdanixPythonObservable).GetCurrentPythonController();
                if (controller is PythonController)
                {
                    this.m_PythonController = (PythonController)controller;
                    break;
                }
            }

            // A missing controller is only reported here. Script clicks can still run through the
            // virtual environment path without it.
            if (this.m_PythonController == null)
            {
                System.Windows.MessageBox.Show("Python plugin not found!");
            }
        }
        #endregion

        #region Set selection controller
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the selection controller needed for conception.
        /// </summary>
        /// <param name="aSelectionController">Selection controller of Obdanix.</param>
        //-----------------------------------------------------------------------
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;

        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the layer controller needed for conception.
        /// </summary>
        /// <param name="aLayerController">Layer controller of Obdanix.</param>
        //-----------------------------------------------------------------------
        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the ribbon page controller needed for conception.
        /// </summary>
        /// <param name="aRibbonPageController">Ribbon page controller of Obdanix.</param>
        //-----------------------------------------------------------------------
        public void SetRibbonPageController(RibbonPageController aRibbonPageController)
        {
            m_RibbonPageController = aRibbonPageController;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Called back by dashboard when the selection changes.
        /// </summary>
        //-----------------------------------------------------------------------
        public void SelectionChanged()
        {
            // Selection changes that arrive before the frame or the selection controller is set
            // are ignored.
            if (this.m_LeftUpFrame == null)
            {
                return;
            }

            if (m_SelectionController == null)
            {
                return;
            }

            // The frame is only hidden here when the selection becomes empty. It is never made
            // visible from this method.
            if (m_SelectionController.selectedList.Count == 0)
            {
                this.m_LeftUpFrame.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the specification controller needed for conception.
        /// </summary>
        /// <param name="aSpecController">Specification controller of Obdanix.</param>
        //-----------------------------------------------------------------------
        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the command controller needed for conception.
        /// </summary>
        /// <param name="aCommandController">Command controller of Obdanix.</param>
        //-----------------------------------------------------------------------
        public void SetCommandController(Obdanix.MetaPiping.Core.CommandController aCommandController)
        {
            m_CommandController = aCommandController;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Set the module controller needed for conception.
        /// </summary>
        /// <param name="aObdanixModule">Module controller of Obdanix.</param>
        //-----------------------------------------------------------------------
        public void SetCurrentModule(ObdanixModule aObdanixModule)
        {
            m_CurrentModule = aObdanixModule;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Sets the study directory.
        /// </summary>
        /// <param name="aStudyDirectory">Obdanix study directory.</param>
        //-----------------------------------------------------------------------
        public void SetStudyDirectory(string aStudyDirectory)
        {
            m_StudyDirectory = aStudyDirectory;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Sets the solver.
        /// </summary>
        /// <param name="aSolverName">Obdanix solver name.</param>
        //-----------------------------------------------------------------------
        public void SetSolverName(string aSolverName)
        {
            m_SolverName = aSolverName;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Keeps the Python ribbon tab of the Obdanix application.
        /// </summary>
        /// <param name="aTab">RibbonTab of this pluggin.</param>
        //-----------------------------------------------------------------------
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            m_RibbonTab = aTab;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Updates controls in ribbon tab.
        /// </summary>
        //-----------------------------------------------------------------------
        public void UpdateControlsInRibbonTab()
        {
            // Scripts are read from the "Scripts" subfolder of the application data directory. The
            // click handler is bound to every button the page creates on each refresh.
            string foldername = System.IO.Path.Combine(m_Application.GetDatasDirectory(), "Scripts");
            this.m_PythonTabPage.Refresh(foldername, this.m_ScriptType, this.m_ButtonLocation, m_CurrentModule, new System.Windows.RoutedEventHandler(this.OnScriptButtonClick));
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Runs the script of the folder held by the clicked button.
        /// </summary>
        /// <param name="sender">Script button.</param>
        /// <param name="e">Event arguments.</param>
        //-----------------------------------------------------------------------
        private void OnScriptButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The click is refused when this configuration check returns false, before any plug-in
            // lookup or file access.
            if (!ParamsDatabaseConfig.InvokeReponse(1592))
            {
                return;
            }
            // The button Tag is expected to hold the script folder path as a string. Any other
            // sender or Tag type makes the cast throw.
            string folder = (string)((Button)sender).Tag;
            string pythonDll = "";
            // The first registered plug-in whose reported library file exists on disk wins.
            // Plug-ins reporting a path that does not exist are skipped.
            foreach (Object current in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixPythonObservable>())
            {
                string dll = (current as IObdanixPythonObservable).GetCurrentPythonDll();
                if (File.Exists(dll))
                {
                    pythonDll = dll;
                    break;
                }
            }
            // The check needs both a Python library found on disk and an existing script folder.
            // With either missing, the same "plugin not found" message is shown and nothing runs.
            if (pythonDll == "" || !Directory.Exists(folder))
            {
                System.Windows.MessageBox.Show("Python plugin not found!");
                return;
            }
            // A fresh DesignController is built per click, so no result or state from an earlier
            // run carries over. It receives every controller set through the setters, and any that
            // were never set are passed as null.
            DesignController designController = new DesignController(this.m_Application, this.m_SelectionController, this.m_CommandController, this.m_LayerController, this.m_SpecController, this.m_LeftUpFrame, folder, this.m_StudyDirectory, this.m_SolverName);
            // A script folder with a ".venv" virtual environment runs in it; any other runs the
            // "Script" file on the host script engine.
            string scriptPath = Path.Combine(folder, "Script");
            string environmentPath = Path.Combine(folder, ".venv");
            object result = null;
            // The virtual environment path is the only one that sets result. The host engine path
            // reports only through designController.result, which is why both are shown below.
            if (Directory.Exists(environmentPath))
            {
                PythonEnv pythonEnv = new PythonEnv(pythonDll);
                result = pythonEnv.RunScriptInVirtualEnv(scriptPath, folder, designController, "Script", "");
            }
            else if (this.m_PythonController != null)
            {
                string text = File.ReadAllText(scriptPath);
                this.m_PythonController.ExecuteScript(text, designController, designController.getScriptDirectory(), "Script", false);
            }
            // An empty string or a value that is not a string is ignored, so only a non-empty text
            // result opens a message box.
            if (result is string && (string)result != "")
            {
                System.Windows.MessageBox.Show((string)result);
            }
            // The DesignController carries a result text that the script can fill on either run
            // path. A null or empty result shows nothing.
            if (designController.result != null && designController.result != "")
            {
                System.Windows.MessageBox.Show(designController.result);
            }
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Call the translate method of the Python tab page.
        /// </summary>
        //-----------------------------------------------------------------------
        public void TranslateAll()
        {
            m_PythonTabPage.TranslateAll();
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Sets the left up frame.
        /// </summary>
        /// <param name="aLeftUpFrame">A left up frame.</param>
        //-----------------------------------------------------------------------
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            m_LeftUpFrame = aLeftUpFrame;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Fills the item.
        /// </summary>
        /// <param name="TabItemImage">The tab item image.</param>
        /// <param name="TabContent">Content of the tab.</param>
        //-----------------------------------------------------------------------
        public void FillItem(System.Windows.Controls.Image TabItemImage, Frame TabContent)
        {
            TabItemImage.Source = WPFUtils.CreateBitmapImage("Images/Python.png");
            // The frame is expected to sit directly inside a TabItem, otherwise the cast throws.
            // The tab starts collapsed until ShowControlTab makes it visible.
            controlTabItem = (System.Windows.Controls.TabItem)TabContent.Parent;
            TabContent.NavigationService.Navigate(m_PythonTabPage);
            this.controlTabItem.Visibility = System.Windows.Visibility.Collapsed;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Shows the control tab.
        /// </summary>
        /// <param name="aValue">if set to <c>true</c> [a value].</param>
        //-----------------------------------------------------------------------
        public void ShowControlTab(bool aValue)
        {
            // The tab item is known only after FillItem has run. Before that, show requests are
            // dropped.
            if (this.controlTabItem == null)
            {
                return;
            }
            this.controlTabItem.Visibility = (aValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            // An empty Python page keeps the tab collapsed even when showing was requested, so
            // this check must come after the visibility assignment.
            if (this.m_PythonTabPage.IsEmpty())
            {
                this.controlTabItem.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Selects the tab.
        /// </summary>
        /// <param name="aTabPage">A tab page.</param>
        /// <param name="aTabOpen">if set to <c>true</c> [a tab open].</param>
        //-----------------------------------------------------------------------
        public void SelectTab(System.Windows.Controls.Page aTabPage, bool aTabOpen)
        {
            // Only selection of this plug-in's own page changes the help topic.
            if (aTabPage != this.m_PythonTabPage)
            {
                return;
            }

            // The Python help topic applies only in the CwMetaPiping module. Every other module
            // falls back to the generic page topic.
            if (this.m_CurrentModule != ObdanixModule.CwMetaPiping)
            {
                this.m_Application.SetHelpTopic(HelpTopic.TopicPage);
            } else
            {
                this.m_Application.SetHelpTopic(HelpTopic.TopicPythonPage);
            }
        }
        #endregion
    }
}
