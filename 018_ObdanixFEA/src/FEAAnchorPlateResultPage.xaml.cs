using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Obdanix.MetaPiping.Core;
using Obdanix.SDK;

namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for FEAAnchorPlateResultPage.xaml
    /// </summary>
    public partial class FEAAnchorPlateResultPage : Page
    {
        /// <summary>
        /// A reference to the core application
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Reference to the current core model of the selected plate
        /// </summary>
        private Model m_Model;
        /// <summary>
        /// Reference to the method that should be triggered 
        /// when the result mode changes on this view
        /// </summary>
        private Action<PlotMode, double, bool> m_OnResultChangedAction;
        /// <summary>
        /// Identifier for the working directory path
        /// </summary>
        private string m_WorkingDirectory;
        /// <summary>
        /// Name of the analysis folder
        /// </summary>
        private string m_AnalysisName;
        /// <summary>
        /// Whether or not to show model dimensions
        /// </summary>
        private bool m_ShowDimensions;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="aApplication"></param>
        /// <param name="aModel"></param>
        /// <param name="aOnResultChangedMethod"></param>
        /// <param name="aWorkingDirectory"></param>
        public FEAAnchorPlateResultPage(IObdanixApplication aApplication, Model aModel, 
            Action<PlotMode, double, bool> aOnResultChangedMethod, string aWorkingDirectory)
        {
            InitializeComponent();
            m_Application = aApplication;
            m_Model = aModel;
            m_OnResultChangedAction = aOnResultChangedMethod;
            m_WorkingDirectory = aWorkingDirectory;
            // The analysis name is the last segment of the working directory without any
            // extension, for example "C:\Work\Plate1" gives "Plate1". A trailing separator gives
            // an empty name.
            m_AnalysisName = Path.GetFileNameWithoutExtension(m_WorkingDirectory);
            // This must run before InitializeResultPage so that the combo indices chosen there
            // point at items that already exist.
            LocalizeUI();
            //default view settings
            InitializeResultPage(PlotMode.Displacement, 1,true);
        }


        /// <summary>
        /// Activates the control components on the result page and 
        /// tells the visualization which plot mode to show if 
        /// corresponding FEM results are available.
        /// </summary>
        /// <param name="aPlotMode">The requested plot mode</param>
        /// <param name="aFactor">The requested factor</param>
        /// <param name="aShowDimensions">Whether or not to show model dimensions</param>
        public void InitializeResultPage(PlotMode aPlotMode, double aFactor, bool aShowDimensions)
        {
            tbMaxDisplacement.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Displacement);
            tbMaxStress.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
            tbMaxStrain.ToolTip = "mm/m";

            // This is stored before the combos are changed, so the notification raised by the
            // selection changes below passes the new value.
            m_ShowDimensions = aShowDimensions;

            // Resetting to -1 first makes sure SelectionChanged fires even when the requested
            // index equals the current one. While the factor combo is still -1, the handler skips
            // the notification.
            ResultCombobox.SelectedIndex = -1;
            ResultCombobox.SelectedIndex = PlotModeHelper.ConvertPlotModeToComboIndex(aPlotMode, aAcceptCompression: true);
            // The delegate is notified only once, here, because both combos then hold a valid
            // index.
            FactorCombobox.SelectedIndex = -1;
            FactorCombobox.SelectedIndex = PlotModeHelper.ConvertFactorToComboIndex(aFactor);

            // The result boxes are disabled in XAML, and tooltips on disabled controls are hidden
            // unless ShowOnDisabled is set.
            tbMaxStress.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            tbMaxDisplacement.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            tbMaxStrain.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            tbStaticEquilibrium.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            tbStaticEquilibrium.ToolTip = "mm/m";
        }




        /// <summary>
        /// Method that is called from the ComboBox-objects when their 
        /// selection changes. If both comboboxes have a valid selected-index, 
        /// it notifies the caller-delegate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnComboboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_OnResultChangedAction != null)
            {
                // An index of -1 happens during the resets in InitializeResultPage or before any
                // selection is made. No plot mode or factor can be derived from it.
                if (ResultCombobox.SelectedIndex > -1 && FactorCombobox.SelectedIndex > -1)
                {
                    m_OnResultChangedAction(PlotModeHelper.ConvertComboboxToPlotMode(ResultCombobox.SelectedIndex, aAcceptCompression: true),
                        PlotModeHelper.ConvertComboboxToFactor(FactorCombobox.SelectedIndex), m_ShowDimensions);
                }
            }
        }

        /// <summary>
        /// Makes UI-text localizable
        /// </summary>
        private void LocalizeUI()
        {
            // The item order must match the index mapping in PlotModeHelper for FEA plots.
            // Clearing first keeps repeated calls from adding duplicate items.
            ResultCombobox.Items.Clear();
            ResultCombobox.Items.Add(m_Application.GetTranslated("Bending_Scaled"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Bending_1_100"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Bending_1_10"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Bending_1"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Bending_10"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Bending_100"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Stress"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Strain"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Fastener"));
            ResultCombobox.Items.Add(m_Application.GetTranslated("Equilibrium"));

            // The positions must match ConvertComboboxToFactor and ConvertFactorToComboIndex. For
            // example, factor 1 sits at index 4.
            FactorCombobox.Items.Clear();
            FactorCombobox.Items.Add("0.0001");
            FactorCombobox.Items.Add("0.001");
            FactorCombobox.Items.Add("0.01");
            FactorCombobox.Items.Add("0.1");
            FactorCombobox.Items.Add("1");
            FactorCombobox.Items.Add("10");
            FactorCombobox.Items.Add("50");
            FactorCombobox.Items.Add("100");
        }

        /// <summary>
        /// Method that is called when the register button is clicked. 
        /// It tries to open FEA Report Writer element. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // For example, the working directory "C:\Work\Plate1" gives
            // "C:\Work\Plate1\Plate1.register".
            var filepath = Path.Combine(m_WorkingDirectory, m_AnalysisName + ".register");

            // Without a register file, the click does nothing and shows no message.
            if (!File.Exists(filepath))
            {
                return;
            }

            // The quotes keep a path that contains spaces as a single argument for the report
            // writer.
            try
            {
                Process.Start(InitializeReportWriterApplication(), "\"" + filepath + "\"");
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The report writer could not be started; the click does nothing.
            }
        }

        /// <summary>
        /// Retrieves data to open Report Writer with install package
        /// </summary>
        /// <returns></returns>
        private string InitializeReportWriterApplication()
        {
            string path = "";

            IObdanixSettingsController settingsController = m_Application.GetSettingsController();

            if (settingsController != null)
            {
                // The configured path is used only if the file exists. Otherwise the bare
                // executable name is passed, and Process.Start has to resolve it itself.
                path = (string)settingsController.GetSettingValue("Report_Writer", "ReportWriterFilePath");
                if (File.Exists(path))
                    return path;
                else
                    return "ReportWriter.exe";
            }

            return "ReportWriter.exe";
        }
    }
}
