/*
 * Shows the data of one RCCMRxMaterial and lets the user evaluate and plot its property curves.
 * The constructor fills static text fields and the list of property choices. Choosing an entry
 * resets the inputs and results, shows the fields that entry needs, and replots. Compute reads the
 * inputs, converts them from display units to MKS, calls the material, converts the result back,
 * stores it in _parameter and _pointValid, and replots so the computed point appears as a marker.
 * Each entry is identified by its position in parameterCollection, and the same index numbers
 * drive the selection, compute, plot and unit switches, so they must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

using Obdanix.Helper;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for InspectSpecialMaterialWindow.xaml
    /// </summary>
    public partial class InspectSpecialMaterialWindow : Window
    {
        /// <summary>
        /// The fields are set before FillMaterialProperties runs, because that method and the
        /// SelectionChanged handler it triggers read _material, _metaPipingModel and
        /// _obdanixApplication.
        /// </summary>
        public InspectSpecialMaterialWindow(Obdanix.SDK.IObdanixApplication aApplication, Obdanix.MetaPiping.Core.Model aModel, Material aMaterial)
        {
            InitializeComponent();
            _obdanixApplication = aApplication;
            _metaPipingModel = aModel;
            _material = aMaterial;
            FillMaterialProperties();
        }

        private Obdanix.SDK.IObdanixApplication _obdanixApplication;
        private Material _material;
        private Obdanix.MetaPiping.Core.Model _metaPipingModel;
        // The 25 entry names are hidden texts (empty here, like GetPropertyUnit's property names).
        List<string> parameterCollection = Enumerable.Repeat("", 25).ToList();
        /// <summary>
        /// True only while _parameter holds a computed single value that PlotProperty may draw as a
        /// marker. Coefficient-only entries and out-of-range creep temperatures leave it false.
        /// </summary>
        bool _pointValid;
        /// <summary>
        /// The last computed point, in display units, with X on the same axis quantity the chart
        /// uses for the selected entry and Y the computed value.
        /// </summary>
        Point _parameter;

        private void FillMaterialProperties()
        {
            // The list is cleared first, so an HDPEMaterial or any material that is not an
            // RCCMRxMaterial leaves it empty and the text fields untouched.
            PropertyComboBox.Items.Clear();
            if (_material is HDPEMaterial)
            {
                return;
            }
            RCCMRxMaterial material = _material as RCCMRxMaterial;
            if (material == null)
            {
                return;
            }

            // The description is taken from the same position as the spec in SupportedSpecIDs. A
            // spec missing from that list gives position -1, and the lookup then throws.
            SpecificationTextBlock.Text = RCCMRxMaterial.SupportedSpecDescriptions[RCCMRxMaterial.SupportedSpecIDs.IndexOf(material.Spec)];
            DescriptionTextBlock.Text = material.Description;
            TypeTextBlock.Text = CommonMethods.MaterialTypeToString(material.SubType);
            // Stored values are MKS and are converted to the model's display units, with the unit
            // label appended to the text.
            DensityTextBlock.Text = _metaPipingModel.Units.ConvertFromMKSToString(UNIT.Density, material.Density, 20, false) + " " + _metaPipingModel.Units.GetUnitLabel(UNIT.Density);
            PoissonTextBlock.Text = StrUtils.SmartFormat(material.Poisson, 20);
            MaxTempTextBlock.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.MaxTemperature, 20) + " " + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature);
            CreepTempTextBlock.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.CreepTemperature, 20) + " " + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature);
            // EpsDpf1 and EpsDpf3 are shown multiplied by 100. Compute and plot also scale strains
            // by 100 in the same way.
            edpf1TextBlock.Text = StrUtils.SmartFormat(material.EpsDpf1 * 100, 20);
            edpf3TextBlock.Text = StrUtils.SmartFormat(material.EpsDpf3 * 100, 20);
            Kdp1TextBlock.Text = StrUtils.SmartFormat(material.KDp1, 20);
            Kdp2TextBlock.Text = StrUtils.SmartFormat(material.KDp2, 20);

            // Entries 0 to 12 are always offered. The remaining entries depend on which material
            // data is non-zero.
            for (int index = 0; index <= 12; index++)
            {
                PropertyComboBox.Items.Add(parameterCollection[index]);
            }
            // Entry 13 needs EpsDpf1, which also gates the creep group further down.
            if (material.EpsDpf1 != 0)
            {
                PropertyComboBox.Items.Add(parameterCollection[13]);
            }
            // Entries 14 and 24 are always offered, in that order, after the optional entry 13.
            PropertyComboBox.Items.Add(parameterCollection[14]);
            PropertyComboBox.Items.Add(parameterCollection[24]);
            if (material.KDp1 != 0)
            {
                PropertyComboBox.Items.Add(parameterCollection[15]);
            }
            // The creep entries are added in the list order 16, 21, 17, 22, 18, 23, 19, 20.
            // Because handlers find the entry by IndexOf, display order and index number are
            // independent.
            if (material.EpsDpf1 != 0)
            {
                PropertyComboBox.Items.Add(parameterCollection[16]);
                PropertyComboBox.Items.Add(parameterCollection[21]);
                PropertyComboBox.Items.Add(parameterCollection[17]);
                PropertyComboBox.Items.Add(parameterCollection[22]);
                PropertyComboBox.Items.Add(parameterCollection[18]);
                PropertyComboBox.Items.Add(parameterCollection[23]);
                PropertyComboBox.Items.Add(parameterCollection[19]);
                PropertyComboBox.Items.Add(parameterCollection[20]);
            }
            // Moving the selection from none to the first item raises SelectionChanged, which sets
            // up the input fields and draws the first chart.
            PropertyComboBox.SelectedIndex = 0;
        }

        private void OKButton_Click(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Replots so the extra temperature curves are added or removed. PlotMultiCurves reads the
        /// checkbox state on each plot.
        /// </summary>
        private void MultiCurveCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (_material is RCCMRxMaterial)
            {
                PlotProperty();
            }
        }

        private void ComputeButton_Click(object sender, RoutedEventArgs e)
        {
            double input1, input2;
            double temperature, stress, value;
            double coefficient1 = 0, coefficient2 = 0, coefficient3 = 0;
            string propertyName;
            UNIT unit;
            var material = _material as RCCMRxMaterial;

            // Every result and unit field is cleared before each computation, so fields a case
            // does not write stay empty.
            ResultTextBox.Text = "";
            UnitTextBlock.Text = "";
            Result2TextBox.Text = "";
            Unit2TextBlock.Text = "";
            Result3TextBox.Text = "";
            Unit3TextBlock.Text = "";
            // Assumed valid here. Cases that yield only coefficients, or whose temperature is
            // outside the creep range, reset this flag so no marker is drawn.
            _pointValid = true;
            // A text that does not parse leaves the input at 0 and raises no error.
            double.TryParse(Input1TextBox.Text, out input1);
            double.TryParse(Input2TextBox.Text, out input2);

            // The index is the position in parameterCollection and selects the case below. The
            // same numbers are used in PropertyComboBox_SelectionChanged and PlotProperty.
            int index = parameterCollection.IndexOf((string)PropertyComboBox.SelectedItem);
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    // Entries 0 to 6 read a named property at the given temperature. The unit from
                    // GetPropertyUnit converts the MKS result to display units.
                    unit = GetPropertyUnit(index, out propertyName);
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    value = _material.GetProperty(propertyName, temperature, input2);
                    // X keeps the display temperature, matching the chart's horizontal axis for
                    // these entries.
                    _parameter.X = input1;
                    _parameter.Y = _metaPipingModel.Units.ConvertFromMKS(unit, value);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = _metaPipingModel.Units.GetUnitLabel(unit);
                    break;
                // Entries 7 and 9 give two coefficients rather than one value, so nothing is
                // marked on the chart, which is hidden for them anyway.
                case 7:
                case 9:
                    _pointValid = false;
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    if (index == 7)
                    {
                        material.GetMonotonicCoefficients(temperature, out coefficient1, out coefficient2);
                    }
                    else
                    {
                        material.GetCyclicCoefficients(temperature, out coefficient1, out coefficient2);
                    }
                    // The first coefficient is shown as a stress in display units. The second is
                    // shown without conversion and without a unit.
                    ResultTextBox.Text = _metaPipingModel.Units.ConvertFromMKSToString(UNIT.Stress, coefficient1, 20, false);
                    Result2TextBox.Text = StrUtils.SmartFormat(coefficient2, 20);
                    UnitTextBlock.Text = _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                    Unit2TextBlock.Text = "";
                    break;
                case 8:
                case 10:
                    // Input2 is a strain in percent and is divided by 100 before the call. For
                    // example, 0.5 becomes 0.005. X keeps the percent, matching the plot, which
                    // draws strain multiplied by 100.
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    stress = index == 8
                        ? material.GetTensileStress(temperature, input2 / 100)
                        : material.GetCyclicStress(temperature, input2 / 100);
                    _parameter.X = input2;
                    _parameter.Y = _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                    break;
                case 11:
                case 12:
                    // Input2 is a stress in display units, converted to MKS for the call. X keeps
                    // the display value to match the chart axis.
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    stress = _metaPipingModel.Units.ConvertToMKS(UNIT.Stress, input2);
                    _parameter.X = input2;
                    _parameter.Y = index == 11
                        ? material.GetKe(temperature, stress)
                        : material.GetKn(temperature, stress);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = "";
                    break;
                case 13:
                    // The second input goes to GetKs unconverted, and the factor is shown without
                    // a unit.
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    _parameter.X = input2;
                    _parameter.Y = material.GetKs(temperature, input2);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = "";
                    break;
                case 14:
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    // The fatigue strain is shown and plotted multiplied by 100. The model's
                    // ExtrapolateFatigueCurves flag is passed through to the material.
                    value = material.GetFatigueStrain(temperature, input2, _metaPipingModel.ExtrapolateFatigueCurves);
                    _parameter.X = input2;
                    _parameter.Y = value * 100;
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = "";
                    break;
                case 15:
                    // Input1 is passed unconverted here. It is not treated as a temperature,
                    // although the input label is reset.
                    _parameter.X = input1;
                    _parameter.Y = material.GetEfficiency(input1);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = "";
                    break;
                case 16:
                    // Input1 is a time. The MKS creep temperature returned is converted to display
                    // units for both the result and the marker.
                    temperature = material.GetCreepTemperature(input1);
                    _parameter.X = input1;
                    _parameter.Y = _metaPipingModel.Units.ConvertTemperatureFromMKS(temperature);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature);
                    break;
                case 17:
                case 18:
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    // Creep stress is computed only between CreepTemperature and MaxTemperature,
                    // both in MKS. Outside that range no result is shown and no marker is drawn.
                    if (temperature >= material.CreepTemperature && temperature <= material.MaxTemperature)
                    {
                        stress = index == 17
                            ? material.GeStStress(temperature, input2, _metaPipingModel.ExtrapolateCreepCurves)
                            : material.GeSrStress(temperature, input2, _metaPipingModel.ExtrapolateCreepCurves);
                        _parameter.X = input2;
                        _parameter.Y = _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress);
                        ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                        UnitTextBlock.Text = _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                    }
                    else
                    {
                        _pointValid = false;
                    }
                    break;
                case 19:
                    // Three primary creep coefficients are shown in the three result boxes, with
                    // no marker.
                    _pointValid = false;
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    material.GetPrimaryCreepCoefficients(temperature, out coefficient1, out coefficient2, out coefficient3);
                    ResultTextBox.Text = StrUtils.SmartFormat(coefficient1, 20);
                    Result2TextBox.Text = StrUtils.SmartFormat(coefficient2, 20);
                    Result3TextBox.Text = StrUtils.SmartFormat(coefficient3, 20);
                    UnitTextBlock.Text = "";
                    Unit2TextBlock.Text = "";
                    Unit3TextBlock.Text = "";
                    break;
                case 20:
                    _pointValid = false;
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    material.GetSecondaryCreepCoefficients(temperature, out coefficient1, out coefficient2);
                    ResultTextBox.Text = StrUtils.SmartFormat(coefficient1, 20);
                    Result2TextBox.Text = StrUtils.SmartFormat(coefficient2, 20);
                    UnitTextBlock.Text = "";
                    Unit2TextBlock.Text = "";
                    break;
                case 21:
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    // Same creep temperature range check as entries 17 and 18. For example, with a
                    // creep range of 400 to 650, an input of 380 gives no result.
                    if (temperature >= material.CreepTemperature && temperature <= material.MaxTemperature)
                    {
                        _parameter.X = input1;
                        _parameter.Y = material.GetCreepDuration(temperature);
                        ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                        UnitTextBlock.Text = "";
                    }
                    else
                    {
                        _pointValid = false;
                    }
                    break;
                case 22:
                case 23:
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    // The stress input is converted from display units to MKS before looking up
                    // the time. The resulting duration is shown unconverted.
                    stress = _metaPipingModel.Units.ConvertToMKS(UNIT.Stress, input2);
                    _parameter.X = input2;
                    _parameter.Y = index == 22
                        ? material.GeStDuration(temperature, stress, _metaPipingModel.ExtrapolateCreepCurves)
                        : material.GeSrDuration(temperature, stress, _metaPipingModel.ExtrapolateCreepCurves);
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = "";
                    break;
                case 24:
                    temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(input1);
                    _parameter.X = input2;
                    // The cycle count is rounded down to a whole number. Input2 is a percent
                    // strain, divided by 100 as in entries 8 and 10.
                    _parameter.Y = Math.Floor(material.GetFatigueCycles(temperature, input2 / 100, _metaPipingModel.ExtrapolateFatigueCurves));
                    ResultTextBox.Text = StrUtils.SmartFormat(_parameter.Y, 20);
                    UnitTextBlock.Text = "";
                    break;
                default:
                    break;
            }
            // Replotting draws the new marker when _pointValid is set.
            if (_material is RCCMRxMaterial)
            {
                PlotProperty();
            }
        }

        private void PropertyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the material is not an RCCMRxMaterial. The creep cases below then skip
            // prefilling the temperature.
            var material = _material as RCCMRxMaterial;

            // Every entry starts from the same layout: a temperature input, a hidden second input,
            // and hidden second and third results. The switch then shows only what the entry
            // needs.
            Input1TextBlock.Text = _obdanixApplication.GetTranslated("Identification.Temperature") + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature);
            Input1TextBlock.Visibility = Visibility.Visible;
            Input1TextBox.Text = "";
            Input1TextBox.Visibility = Visibility.Visible;
            Input2TextBlock.Text = _obdanixApplication.GetTranslated("");
            Input2TextBlock.Visibility = Visibility.Hidden;
            Input2TextBox.Text = "";
            Input2TextBox.Visibility = Visibility.Hidden;
            Result2TextBlock.Visibility = Visibility.Hidden;
            Result2TextBox.Visibility = Visibility.Hidden;
            Unit2TextBlock.Visibility = Visibility.Hidden;
            Result3TextBlock.Visibility = Visibility.Hidden;
            Result3TextBox.Visibility = Visibility.Hidden;
            Unit3TextBlock.Visibility = Visibility.Hidden;
            ResultTextBlock.Text = "";
            ResultTextBox.Text = "";
            Result2TextBox.Text = "";
            Result2TextBlock.Text = "";
            UnitTextBlock.Text = "";
            Unit2TextBlock.Text = "";
            Result3TextBlock.Text = "";
            Unit3TextBlock.Text = "";
            // Clears the marker flag so a point computed for the previous entry is not drawn on
            // the new chart.
            _pointValid = false;
            MultiCurveCheckBox.Visibility = Visibility.Hidden;

            switch (parameterCollection.IndexOf((string)PropertyComboBox.SelectedItem))
            {
                case 7:
                case 9:
                    ResultTextBlock.Text = "";
                    Result2TextBlock.Text = "";
                    Result2TextBlock.Visibility = Visibility.Visible;
                    Result2TextBox.Visibility = Visibility.Visible;
                    Unit2TextBlock.Visibility = Visibility.Visible;
                    break;
                case 8:
                case 10:
                case 24:
                    // Entries 8, 10 and 24 take a strain, which Compute treats as percent.
                    Input2TextBlock.Text = _obdanixApplication.GetTranslated("Identification.Strain");
                    Input2TextBlock.Visibility = Visibility.Visible;
                    Input2TextBox.Text = "";
                    Input2TextBox.Visibility = Visibility.Visible;
                    break;
                case 11:
                case 12:
                    Input2TextBlock.Text = _obdanixApplication.GetTranslated("")
                        + _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                    Input2TextBlock.Visibility = Visibility.Visible;
                    Input2TextBox.Text = "";
                    Input2TextBox.Visibility = Visibility.Visible;
                    break;
                case 13:
                case 14:
                    Input2TextBlock.Text = _obdanixApplication.GetTranslated("");
                    Input2TextBlock.Visibility = Visibility.Visible;
                    Input2TextBox.Text = "";
                    Input2TextBox.Visibility = Visibility.Visible;
                    break;
                case 15:
                    Input1TextBlock.Text = _obdanixApplication.GetTranslated("");
                    break;
                case 16:
                    // Entry 16 reuses the first input for a time instead of a temperature.
                    Input1TextBlock.Text = _obdanixApplication.GetTranslated("Identification.Time");
                    Input1TextBox.Text = "";
                    break;
                case 17:
                case 18:
                    // Creep entries prefill the temperature with the material's creep temperature,
                    // the lower bound of the range that Compute and PlotProperty accept.
                    if (material != null)
                    {
                        Input1TextBox.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.CreepTemperature, 20);
                    }
                    Input2TextBlock.Text = _obdanixApplication.GetTranslated("Identification.Time");
                    Input2TextBlock.Visibility = Visibility.Visible;
                    Input2TextBox.Text = "";
                    Input2TextBox.Visibility = Visibility.Visible;
                    // Only entries 17, 18, 22 and 23 offer extra temperature curves. These are the
                    // cases PlotMultiCurves and PlotCreepCurve handle.
                    MultiCurveCheckBox.Visibility = Visibility.Visible;
                    break;
                case 19:
                    if (material != null)
                    {
                        Input1TextBox.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.CreepTemperature, 20);
                    }
                    ResultTextBlock.Text = "";
                    Result2TextBlock.Text = "";
                    Result3TextBlock.Text = "";
                    Result2TextBlock.Visibility = Visibility.Visible;
                    Result2TextBox.Visibility = Visibility.Visible;
                    Unit2TextBlock.Visibility = Visibility.Visible;
                    Result3TextBlock.Visibility = Visibility.Visible;
                    Result3TextBox.Visibility = Visibility.Visible;
                    Unit3TextBlock.Visibility = Visibility.Visible;
                    break;
                case 20:
                    if (material != null)
                    {
                        Input1TextBox.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.CreepTemperature, 20);
                    }
                    ResultTextBlock.Text = "";
                    Result2TextBlock.Text = "";
                    Result2TextBlock.Visibility = Visibility.Visible;
                    Result2TextBox.Visibility = Visibility.Visible;
                    Unit2TextBlock.Visibility = Visibility.Visible;
                    break;
                case 21:
                    if (material != null)
                    {
                        Input1TextBox.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.CreepTemperature, 20);
                    }
                    break;
                case 22:
                case 23:
                    if (material != null)
                    {
                        Input1TextBox.Text = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(material.CreepTemperature, 20);
                    }
                    Input2TextBlock.Text = _obdanixApplication.GetTranslated("Identification.Stress")
                        + _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                    Input2TextBlock.Visibility = Visibility.Visible;
                    Input2TextBox.Text = "";
                    Input2TextBox.Visibility = Visibility.Visible;
                    MultiCurveCheckBox.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
            // Plotting reads Input1TextBox.Text, so it runs after that text has been reset or
            // prefilled above.
            if (_material is RCCMRxMaterial)
            {
                PlotProperty();
            }
        }

        /// <summary>
        /// Every shown call uses the defaults, so temp is 0 and x is 0. The temperature ranges then
        /// run from their lower limits up to MaxTemperature. The chart is rebuilt from scratch on
        /// each call.
        /// </summary>
        private void PlotProperty(double temp = 0, double x = 0)
        {
            var material = (RCCMRxMaterial)_material;
            double temperature;

            Chart.Visibility = Visibility.Visible;
            Chart.Series.Clear();
            Chart.Annotations.Clear();
            Chart.HorizontalAxis = new LinearAxis();
            Chart.VerticalAxis = new LinearAxis();
            Chart.HorizontalAxis.Title = "Identification.Temperature" + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature);
            Chart.VerticalAxis.Title = "";

            // Only the first line series receives the curve points. Any extra curves from
            // PlotMultiCurves are added to the chart after the point series.
            var series = new ScatterLineSeries();
            var spareSeries1 = new ScatterLineSeries();
            var spareSeries2 = new ScatterLineSeries();
            var spareSeries3 = new ScatterLineSeries();
            var spareSeries4 = new ScatterLineSeries();
            var spareSeries5 = new ScatterLineSeries();
            Chart.Series.Add(series);
            Chart.Series.Add(spareSeries1);
            Chart.Series.Add(spareSeries2);
            Chart.Series.Add(spareSeries3);
            Chart.Series.Add(spareSeries4);
            Chart.Series.Add(spareSeries5);

            // Holds the marker for _parameter, drawn as a navy circle 12 units wide.
            var pointSeries = new ScatterPointSeries();
            var pointFactory = new FrameworkElementFactory(typeof(Ellipse));
            pointFactory.SetValue(FrameworkElement.WidthProperty, 12d);
            pointFactory.SetValue(FrameworkElement.HeightProperty, 12d);
            pointFactory.SetValue(System.Windows.Shapes.Shape.FillProperty, Brushes.Navy);
            pointSeries.PointTemplate = new DataTemplate() { VisualTree = pointFactory };
            Chart.Series.Add(pointSeries);

            int index = parameterCollection.IndexOf((string)PropertyComboBox.SelectedItem);
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    {
                        double step = 10;
                        // With the defaults the range is 20 to MaxTemperature in steps of 10. For
                        // example, a MaxTemperature of 500 gives round(480 / 10) + 1 = 49 points,
                        // from 20 to 500.
                        double minTemperature = temp > 20 ? temp : 20;
                        double maxTemperature = x != 0 && x > temp ? x : material.MaxTemperature;
                        int count = (int)Math.Round((maxTemperature - minTemperature) / step) + 1;
                        string propertyName;
                        UNIT unit = GetPropertyUnit(index, out propertyName);
                        Chart.VerticalAxis.Title = propertyName + " " + _metaPipingModel.Units.GetUnitLabel(unit);
                        for (int i = 0; i < count; i++)
                        {
                            temperature = minTemperature + i * step;
                            double value = material.GetProperty(propertyName, temperature, 0);
                            AddPoint(series, _metaPipingModel.Units.ConvertTemperatureFromMKS(temperature),
                                _metaPipingModel.Units.ConvertFromMKS(unit, value));
                        }
                        break;
                    }
                case 7:
                case 9:
                case 19:
                case 20:
                    // These entries produce only coefficients, so the chart is hidden.
                    Chart.Visibility = Visibility.Hidden;
                    break;
                case 8:
                case 10:
                    {
                        double step = 0.005;
                        // Strain runs from 0 to 0.1 in steps of 0.005, giving round(0.1 / 0.005) +
                        // 1 = 21 points. The horizontal axis shows these as 0 to 10 percent.
                        int count = (int)Math.Round(0.1 / step) + 1;
                        Chart.HorizontalAxis.Title = "Identification.Strain";
                        Chart.VerticalAxis.Title = "Identification.Stress" + _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                        // The temperature comes from the text box as typed in display units,
                        // through a string overload of the converter.
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        for (int i = 0; i < count; i++)
                        {
                            double strain = i * step;
                            double stress = index == 8
                                ? material.GetTensileStress(temperature, strain)
                                : material.GetCyclicStress(temperature, strain);
                            AddPoint(series, strain * 100, _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress));
                        }
                        // The loop always adds at least one point, so the label can be placed at
                        // the last point without a count check.
                        AddTemperatureAnnotation(series, Brushes.DodgerBlue);
                        break;
                    }
                case 11:
                case 12:
                    {
                        double step = 5e7;
                        // Stress runs from 0 to 1.5e9 MKS in steps of 5e7, giving 31 points, each
                        // shown in display units on the horizontal axis.
                        int count = (int)Math.Round(1.5e9 / step) + 1;
                        Chart.HorizontalAxis.Title = "" + _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                        Chart.VerticalAxis.Title = "";
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        for (int i = 0; i < count; i++)
                        {
                            double stress = i * step;
                            double factor = index == 11
                                ? material.GetKe(temperature, stress)
                                : material.GetKn(temperature, stress);
                            AddPoint(series, _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress), factor);
                        }
                        AddTemperatureAnnotation(series, Brushes.DodgerBlue);
                        break;
                    }
                case 13:
                    {
                        double step = 0.1;
                        // The parameter runs from 0 to 2.5 in steps of 0.1, giving 26 points.
                        int count = (int)Math.Round(2.5 / step) + 1;
                        Chart.HorizontalAxis.Title = "";
                        Chart.VerticalAxis.Title = "";
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        for (int i = 0; i < count; i++)
                        {
                            double parameter = i * step;
                            AddPoint(series, parameter, material.GetKs(temperature, parameter));
                        }
                        AddTemperatureAnnotation(series, Brushes.DodgerBlue);
                        break;
                    }
                case 14:
                    {
                        Chart.HorizontalAxis = new LogarithmicAxis();
                        Chart.VerticalAxis = new LogarithmicAxis();
                        Chart.HorizontalAxis.Title = "";
                        Chart.VerticalAxis.Title = "Identification.Strain";
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        int step = 0;
                        // Cycles follow 10 times 1.5 to the power of the step: 10, 15, 22.5 and so
                        // on up to 1e8, giving 40 values. Computing from the power avoids
                        // accumulating rounding. Non-positive strains are dropped because the axes
                        // are logarithmic.
                        for (double cycles = 10; cycles <= 1e8; cycles = 10 * Math.Pow(1.5, ++step))
                        {
                            double strain = material.GetFatigueStrain(temperature, cycles, _metaPipingModel.ExtrapolateFatigueCurves) * 100;
                            if (strain > 0)
                            {
                                AddPoint(series, cycles, strain);
                            }
                        }
                        // The label needs at least one point, because AddTemperatureAnnotation
                        // reads the last one.
                        if (series.DataPoints.Count > 0)
                        {
                            AddTemperatureAnnotation(series, Brushes.DodgerBlue);
                        }
                        break;
                    }
                case 15:
                    {
                        Chart.HorizontalAxis = new LogarithmicAxis();
                        Chart.VerticalAxis = new LogarithmicAxis();
                        Chart.HorizontalAxis.Title = "";
                        Chart.VerticalAxis.Title = "";
                        int step = 0;
                        // Geometric values 0.1 times 1.5 to the power of the step, up to 100, give
                        // 18 values. Only positive efficiencies can appear on the log axes.
                        for (double parameter = 0.1; parameter <= 100; parameter = 0.1 * Math.Pow(1.5, ++step))
                        {
                            double efficiency = material.GetEfficiency(parameter);
                            if (efficiency > 0)
                            {
                                AddPoint(series, parameter, efficiency);
                            }
                        }
                        break;
                    }
                case 16:
                    {
                        Chart.HorizontalAxis = new LogarithmicAxis();
                        Chart.HorizontalAxis.Title = "Identification.Time";
                        Chart.VerticalAxis.Title = "Identification.Temperature" + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature);
                        int step = 0;
                        // Time follows 1.5 to the power of the step, from 1 up to 300000, giving
                        // 32 values on a logarithmic horizontal axis with a linear temperature
                        // axis.
                        for (double time = 1; time <= 300000; time = Math.Pow(1.5, ++step))
                        {
                            double creepTemperature = material.GetCreepTemperature(time);
                            AddPoint(series, time, _metaPipingModel.Units.ConvertTemperatureFromMKS(creepTemperature));
                        }
                        break;
                    }
                case 17:
                case 18:
                    {
                        Chart.HorizontalAxis = new LogarithmicAxis();
                        Chart.VerticalAxis = new LogarithmicAxis();
                        Chart.HorizontalAxis.Title = "Identification.Time";
                        Chart.VerticalAxis.Title = "Identification.Stress" + _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        // The main curve is drawn only for a temperature inside the creep range.
                        // The extra curves are still drawn, because PlotMultiCurves generates its
                        // own temperatures.
                        if (temperature >= material.CreepTemperature && temperature <= material.MaxTemperature)
                        {
                            int step = 0;
                            for (double time = 1; time <= 300000; time = Math.Pow(1.5, ++step))
                            {
                                double stress = index == 17
                                    ? material.GeStStress(temperature, time, _metaPipingModel.ExtrapolateCreepCurves)
                                    : material.GeSrStress(temperature, time, _metaPipingModel.ExtrapolateCreepCurves);
                                stress = _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress);
                                if (stress > 0)
                                {
                                    AddPoint(series, time, stress);
                                }
                            }
                            if (series.DataPoints.Count > 0)
                            {
                                AddTemperatureAnnotation(series, Brushes.Black);
                            }
                        }
                        PlotMultiCurves(index);
                        break;
                    }
                case 21:
                    {
                        double step = 10;
                        // With the defaults the range runs from CreepTemperature to MaxTemperature
                        // in steps of 10. For example, 400 to 650 gives 26 points.
                        double minTemperature = temp > material.CreepTemperature ? temp : material.CreepTemperature;
                        double maxTemperature = x != 0 && x > temp ? x : material.MaxTemperature;
                        int count = (int)Math.Round((maxTemperature - minTemperature) / step) + 1;
                        Chart.VerticalAxis = new LogarithmicAxis();
                        Chart.VerticalAxis.Title = "Identification.Time";
                        Chart.HorizontalZoomRangeStart = 0.3;
                        for (int i = 0; i < count; i++)
                        {
                            temperature = minTemperature + i * step;
                            AddPoint(series, _metaPipingModel.Units.ConvertTemperatureFromMKS(temperature),
                                material.GetCreepDuration(temperature));
                        }
                        break;
                    }
                case 22:
                case 23:
                    {
                        // Stress runs from 1e6 geometrically up to 1.5e9. A factor of 1.5 gives 19
                        // values, and 1.2 gives 41. Durations outside the range from 0 to 1e8 are
                        // left out.
                        double factor = index == 22 ? 1.5 : 1.2;
                        Chart.HorizontalAxis = new LogarithmicAxis();
                        Chart.VerticalAxis = new LogarithmicAxis();
                        Chart.HorizontalAxis.Title = "Identification.Stress" + _metaPipingModel.Units.GetUnitLabel(UNIT.Stress);
                        Chart.VerticalAxis.Title = "Identification.Time";
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        int step = 0;
                        for (double stress = 1e6; stress <= 1.5e9; stress = 1e6 * Math.Pow(factor, ++step))
                        {
                            double duration = index == 22
                                ? material.GeStDuration(temperature, stress, _metaPipingModel.ExtrapolateCreepCurves)
                                : material.GeSrDuration(temperature, stress, _metaPipingModel.ExtrapolateCreepCurves);
                            if (duration > 0 && duration < 1e8)
                            {
                                AddPoint(series, _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress), duration);
                            }
                        }
                        // The label is added only when the curve has more than one point.
                        if (series.DataPoints.Count > 1)
                        {
                            AddTemperatureAnnotation(series, Brushes.Black);
                        }
                        PlotMultiCurves(index);
                        break;
                    }
                case 24:
                    {
                        Chart.HorizontalAxis = new LogarithmicAxis();
                        Chart.VerticalAxis = new LogarithmicAxis();
                        Chart.HorizontalAxis.Title = "Identification.Strain";
                        Chart.VerticalAxis.Title = "";
                        temperature = _metaPipingModel.Units.ConvertTemperatureToMKS(Input1TextBox.Text);
                        int step = 0;
                        // Strain runs from 0.001 to 0.1 by a factor of 1.5, giving 12 values,
                        // plotted as percent against cycles. Zero or negative cycle counts are
                        // skipped.
                        for (double strain = 0.001; strain <= 0.1; strain = 0.001 * Math.Pow(1.5, ++step))
                        {
                            double cycles = material.GetFatigueCycles(temperature, strain, _metaPipingModel.ExtrapolateFatigueCurves);
                            if (cycles > 0)
                            {
                                AddPoint(series, strain * 100, cycles);
                            }
                        }
                        if (series.DataPoints.Count > 1)
                        {
                            AddTemperatureAnnotation(series, Brushes.DodgerBlue);
                        }
                        break;
                    }
                default:
                    break;
            }

            // The marker is drawn only for a finite value below 1e20 in size. A NaN fails both
            // comparisons and is skipped as well.
            if (_pointValid && Math.Abs(_parameter.X) < 1e+20 && Math.Abs(_parameter.Y) < 1e+20)
            {
                pointSeries.DataPoints.Add(new ScatterDataPoint() { XValue = _parameter.X, YValue = _parameter.Y });
            }
        }

        private void PlotMultiCurves(int index)
        {
            // Only curves are added here. With the box unchecked, the chart keeps just the main
            // curve.
            if (!MultiCurveCheckBox.IsChecked.Value)
            {
                return;
            }
            var material = (RCCMRxMaterial)_material;
            // Temperatures are truncated to whole MKS degrees, then spread over the creep range at
            // multiples of 50 by GenerateSteps.
            List<int> temperatures = GenerateSteps((int)material.CreepTemperature, (int)material.MaxTemperature);
            int curve = 1;
            foreach (int current in temperatures)
            {
                var curveSeries = new ScatterLineSeries();
                // Curve numbers 1 to n map to colour fractions 1/n up to 1. For example, six
                // temperatures give 1/6, 2/6 and so on up to 1.
                PlotCreepCurve(curveSeries, index, current, new SolidColorBrush(WPFUtils._GetMapColor((double)curve / (double)temperatures.Count)));
                Chart.Series.Add(curveSeries);
                curve++;
            }
        }

        /// <summary>
        /// Maps the mechanical entries 0 to 6 to the unit of their value. Any other index gives
        /// UNIT.Dimensionless and a null property name, so only entries 0 to 6 may pass here.
        /// </summary>
        private static UNIT GetPropertyUnit(int index, out string propertyName)
        {
            switch (index)
            {
                case 0:
                    propertyName = "";
                    return UNIT.YoungModulus;
                case 1:
                    propertyName = "";
                    return UNIT.ThermalExpansionCoefficient;
                case 2:
                    propertyName = "";
                    return UNIT.ThermalConductivity;
                case 3:
                    propertyName = "";
                    return UNIT.ThermalDiffusivity;
                case 4:
                case 5:
                case 6:
                    propertyName = "";
                    return UNIT.Stress;
                default:
                    propertyName = null;
                    return UNIT.Dimensionless;
            }
        }

        /// <summary>
        /// Appends in call order, so the last point added is where the annotations are placed.
        /// </summary>
        private static void AddPoint(ScatterLineSeries series, double xValue, double yValue)
        {
            series.DataPoints.Add(new ScatterDataPoint() { XValue = xValue, YValue = yValue });
        }

        private void AddTemperatureAnnotation(ScatterLineSeries series, Brush foreground)
        {
            // Reads the last point, so the series must hold at least one point, or the index is
            // out of range. The label shows the input temperature text as typed.
            ScatterDataPoint lastPoint = series.DataPoints[series.DataPoints.Count - 1];
            CartesianCustomAnnotation cartesianCustomAnnotation = new CartesianCustomAnnotation()
            {
                HorizontalValue = lastPoint.XValue,
                VerticalValue = lastPoint.YValue,
                Content = Input1TextBox.Text + " " + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature),
                Foreground = foreground,
                FontSize = 14
            };
            Chart.Annotations.Add(cartesianCustomAnnotation);
        }

        public static List<int> GenerateSteps(int min, int max)
        {
            // Returns min, the multiples of 50 from min rounded up to max, and max, sorted without
            // duplicates. For example, 425 and 650 give 425, 450, 500, 550, 600, 650. If min
            // exceeds max by 100 or more, the count is negative and Enumerable.Range throws.
            return Enumerable.Range(0, (max - min) / 50 + 1)
                .Select(index => (min + 49) / 50 * 50 + index * 50)
                .Where(step => step <= max)
                .Prepend(min).Append(max)
                .Distinct().OrderBy(i => i).ToList();
        }

        private void PlotCreepCurve(ScatterLineSeries scatterLineSeries, int index, double temp, Brush stroke)
        {
            var material = (RCCMRxMaterial)_material;
            // Temp is an MKS temperature from GenerateSteps, so it is converted to display units
            // only for the curve label.
            string temperatureText = _metaPipingModel.Units.ConvertTemperatureFromMKSToString(temp, 20);
            scatterLineSeries.Stroke = stroke;

            // The loops repeat the time and stress sweeps of PlotProperty's entries 17, 18, 22 and
            // 23 at another temperature. Any other index returns without drawing.
            switch (index)
            {
                case 17:
                case 18:
                    {
                        int step = 0;
                        for (double time = 1; time <= 300000; time = Math.Pow(1.5, ++step))
                        {
                            double stress = index == 17
                                ? material.GeStStress(temp, time, _metaPipingModel.ExtrapolateCreepCurves)
                                : material.GeSrStress(temp, time, _metaPipingModel.ExtrapolateCreepCurves);
                            stress = _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress);
                            if (stress > 0)
                            {
                                AddPoint(scatterLineSeries, time, stress);
                            }
                        }
                        break;
                    }
                case 22:
                case 23:
                    {
                        double factor = index == 22 ? 1.5 : 1.2;
                        int step = 0;
                        for (double stress = 1e6; stress <= 1.5e9; stress = 1e6 * Math.Pow(factor, ++step))
                        {
                            double duration = index == 22
                                ? material.GeStDuration(temp, stress, _metaPipingModel.ExtrapolateCreepCurves)
                                : material.GeSrDuration(temp, stress, _metaPipingModel.ExtrapolateCreepCurves);
                            // Stress is converted for display after the call, because the material
                            // methods take MKS values.
                            double stressValue = _metaPipingModel.Units.ConvertFromMKS(UNIT.Stress, stress);
                            if (duration > 0 && duration < 1e+8)
                            {
                                AddPoint(scatterLineSeries, stressValue, duration);
                            }
                        }
                        break;
                    }
                default:
                    return;
            }

            // As in PlotProperty, a curve gets its temperature label in its own colour only when
            // it has more than one point.
            if (scatterLineSeries.DataPoints.Count > 1)
            {
                ScatterDataPoint lastPoint = scatterLineSeries.DataPoints[scatterLineSeries.DataPoints.Count - 1];
                CartesianCustomAnnotation cartesianCustomAnnotation = new CartesianCustomAnnotation()
                {
                    HorizontalValue = lastPoint.XValue,
                    VerticalValue = lastPoint.YValue,
                    Content = temperatureText + " " + _metaPipingModel.Units.GetUnitLabel(UNIT.Temperature),
                    Foreground = stroke,
                    FontSize = 14
                };
                Chart.Annotations.Add(cartesianCustomAnnotation);
            }
        }

        private void InputTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter in an input box runs the same computation as the button. Marking the
            // key handled stops any further processing of it.
            if (e.Key == Key.Return)
            {
                ComputeButton_Click(sender, e);
                e.Handled = true;
            }
        }
    }
}
