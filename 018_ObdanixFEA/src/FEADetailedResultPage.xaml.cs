/*
 * A WPF page that lets the user pick a result kind and a scale factor from two combo boxes, and
 * reports each complete pick through the callback given to the constructor. The constructor stores
 * its inputs, fills both lists, then selects displacement with factor 1.0. InitializeResultPage
 * sets each combo box to -1 and then to its target index, so a selection event is raised even when
 * the index is unchanged. The compression flag adds entries to the result list and is also passed
 * to every index conversion, so the list and the conversions stay aligned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Wrappers;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for FEADetailedResultPage.xaml
    /// </summary>
    public partial class FEADetailedResultPage : Page
    {
        private IObdanixApplication m_Application;
        private Model m_Model;

        /// <summary>
        /// Receives the plot mode, factor and show-dimensions flag whenever both combo boxes hold a
        /// selection; it may be null.
        /// </summary>
        private Action<PlotMode, double, bool> m_OnResultChanged;
        private string m_WorkingDirectory;
        private string m_WorkingName;

        private bool m_ShowDimensions;

        private bool m_AcceptCompression;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FEADetailedResultPage(IObdanixApplication aApplication, Model aModel, Action<PlotMode, double, bool> aOnResultChangedMethod, string aWorkingDirectory, bool aAcceptCompression)
        {
            InitializeComponent();
            m_Application = aApplication;
            m_Model = aModel;
            m_OnResultChanged = aOnResultChangedMethod;
            m_WorkingDirectory = aWorkingDirectory;
            // Takes the last segment of the working directory, for example "models\pipeA" gives
            // "pipeA"; a path ending with a separator gives an empty name.
            m_WorkingName = System.IO.Path.GetFileNameWithoutExtension(m_WorkingDirectory);

            m_AcceptCompression = aAcceptCompression;

            // The lists must be filled before InitializeResultPage, which selects items in them by
            // index.
            FillComboboxes();

            InitializeResultPage(PlotMode.Displacement, 1.0, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeResultPage(PlotMode aPlotMode, double aFactor, bool aShowDimensions)
        {
            // When StrategyVisitorWrapper.CreateModel(208) returns true, the method leaves the
            // selections, flag and tooltips unchanged.
            if (StrategyVisitorWrapper.CreateModel(208))
            {
                return;
            }
            // This is set before the selections change, so the callbacks raised below already
            // carry the new flag.
            m_ShowDimensions = aShowDimensions;

            ResultCombobox.SelectedIndex = -1;
            // If the factor box still holds an earlier pick, this line already triggers a callback
            // with the old factor; resetting the factor box to -1 and then setting it triggers the
            // call with the new factor.
            ResultCombobox.SelectedIndex = PlotModeHelper.ConvertPlotModeToComboIndex(aPlotMode, m_AcceptCompression);
            FactorCombobox.SelectedIndex = -1;
            FactorCombobox.SelectedIndex = PlotModeHelper.ConvertFactorToComboIndex(aFactor);

            tbStaticEquilibrium.ToolTip = StrategyVisitorWrapper.HiddenString(2100);
            // The displacement and stress tooltips show the unit labels of the model's own length
            // and pressure units.
            tbMaxDisplacement.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Length);
            tbMaxStress.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Pressure);
            tbMaxStrain.ToolTip = StrategyVisitorWrapper.HiddenString(2100);
            // These tooltips are still shown when the text boxes are disabled.
            tbStaticEquilibrium.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            tbMaxDisplacement.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            tbMaxStress.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            tbMaxStrain.SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Either box at -1, as during the reset in InitializeResultPage, suppresses the
            // callback.
            if (ResultCombobox.SelectedIndex > -1 && FactorCombobox.SelectedIndex > -1)
            {
                if (m_OnResultChanged != null)
                {
                    m_OnResultChanged(PlotModeHelper.ConvertComboboxToPlotMode(ResultCombobox.SelectedIndex, m_AcceptCompression), PlotModeHelper.ConvertComboboxToFactor(FactorCombobox.SelectedIndex), m_ShowDimensions);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillComboboxes()
        {
            // Unless StrategyVisitorWrapper.CreateModel(212) returns true, both combo boxes keep
            // whatever items they already hold.
            if (!StrategyVisitorWrapper.CreateModel(212))
            {
                return;
            }

            ResultCombobox.Items.Clear();

            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2104)));
            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2108)));
            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2112)));
            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2116)));
            // With compression the result list has nine entries, with these two at indices 4 and
            // 8; without it, seven entries.
            if (m_AcceptCompression)
            {
                ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2120)));
            }
            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2124)));
            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2128)));
            ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2132)));
            if (m_AcceptCompression)
            {
                ResultCombobox.Items.Add(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2136)));
            }

            FactorCombobox.Items.Clear();

            // The order of these eight entries must match the index mapping in PlotModeHelper's
            // factor conversions.
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(836));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(708));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(716));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(784));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(2140));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(2144));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(2148));
            FactorCombobox.Items.Add(StrategyVisitorWrapper.HiddenString(2152));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSettingsFilePath()
        {
            IObdanixSettingsController settingsController = m_Application.GetSettingsController();
            if (settingsController != null)
            {
                // The cast throws if the stored setting is not a string.
                string value = (string)settingsController.GetSettingValue(StrategyVisitorWrapper.HiddenString(2156), StrategyVisitorWrapper.HiddenString(2160));
                // A stored path is returned only if a file exists there; otherwise, as when no
                // settings controller exists, the fixed fallback is returned.
                if (File.Exists(value))
                {
                    return value;
                }
                return StrategyVisitorWrapper.HiddenString(2164);
            }
            else
            {
                return StrategyVisitorWrapper.HiddenString(2164);
            }
        }
    }
}
