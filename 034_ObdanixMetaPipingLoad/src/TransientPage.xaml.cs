/*
 * Edits one Transient in a WPF page. SetTransient converts the transient's MKS values to display
 * strings through the model's Units and fills the bound grid rows. GetTransient builds a new
 * Transient from the same fields, converting back to MKS. The type combo controls which tabs are
 * visible, which grid columns are built and which curves can be chosen. The curve combo and grid
 * edits trigger RedrawChart, which draws through TransientUtils. Grid edits set a flag that a
 * later event consumes, so the chart is redrawn once per committed edit.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Load
{

    /// <summary>
    /// Interaction logic for TransientPage.xaml
    /// </summary>
    public partial class TransientPage : Page
    {
        /// <summary>
        /// Creates the page; its fields convert through the units of the given model.
        /// </summary>
        public TransientPage(Model aModel) : this()
        {
            // The Model supplies the units and the calculation code that every conversion on this
            // page uses.
            _Model = aModel;
        }

        private Model _Model;
        /// <summary>
        /// Set when a grid cell edit ends and cleared when RemoveConfig redraws, so one edit causes
        /// one redraw.
        /// </summary>
        private bool m_CellEdited;

        public void SetTransient(Transient aTransient)
        {
            // Drops any pending edit flag so that a late event from the previous transient does
            // not redraw the new one.
            m_CellEdited = false;
            if (aTransient == null)
            {
                Name.Text = "";
                MaxTemperatureVariation.Text = "";
                OutsideFilmCoefficient.Text = "";
                OutsideTemperature.Text = "";
                PipeConductivity.Text = "";
                PipeDiffusivity.Text = "";
                PipeRoomExpansionCoef.Text = "";
                DT1.Text = "";
                DT2.Text = "";
                PipeRoomExpansionCoef2.Text = "";
                transientDataItems.Clear();
                // A null transient leaves every field blank, empties the grid and falls back to
                // type index 0.
                TypeCombo.SelectedIndex = 0;
                return;
            }
            Name.Text = aTransient.Label;
            if (aTransient.Type == TransientType.UserDef)
            {
                // A user-defined transient keeps its two temperatures in TR[0,0] and TR[0,1], and
                // its history grid stays empty. GetTransient reads them back into the same cells.
                DT1.Text = _Model.Units.ConvertFromMKSToString(UNIT.Temperature, aTransient.TR[0, 0], 20, false);
                DT2.Text = _Model.Units.ConvertFromMKSToString(UNIT.Temperature, aTransient.TR[0, 1], 20, false);
                // The unit for this coefficient depends on the calculation code: code 'R' uses
                // LinearThermalExpansion. GetTransient repeats the same choice, so a value
                // survives a round trip.
                PipeRoomExpansionCoef2.Text = _Model.Units.ConvertFromMKSToString((_Model.CalculationCode.Code=='R')?UNIT.LinearThermalExpansion: UNIT.ThermalExpansionCoefficient, aTransient.PipeRoomExpansionCoefficient, 20, false);
                transientDataItems.Clear();
                TypeCombo.SelectedIndex = 2;
                return;
            }
            MaxTemperatureVariation.Text = _Model.Units.ConvertFromMKSToString(UNIT.Temperature, aTransient.MaxTemperatureVariation, 20, false);
            OutsideFilmCoefficient.Text = _Model.Units.ConvertFromMKSToString(UNIT.FilmCoefficient, aTransient.OutsideFilmCoefficient, 20, false);
            OutsideTemperature.Text = _Model.Units.ConvertTemperatureFromMKSToString(aTransient.OutsideTemperature, 20);
            PipeConductivity.Text = _Model.Units.ConvertFromMKSToString(UNIT.ThermalConductivity, aTransient.PipeConductivity, 20, false);
            PipeDiffusivity.Text = _Model.Units.ConvertFromMKSToString(UNIT.ThermalDiffusivity, aTransient.PipeDiffusivity, 20, false);
            PipeRoomExpansionCoef.Text = _Model.Units.ConvertFromMKSToString(UNIT.ThermalExpansionCoefficient, aTransient.PipeRoomExpansionCoefficient, 20, false);
            // Fills the bound collection in place, so the grid stays attached to the same
            // instance.
            TransientUtils.ConvertTransientToList(aTransient, _Model.Units, transientDataItems);

            // Maps enum value 0 to combo index 0 and every other non-user-defined type to index 1.
            int typeIndex = (int)aTransient.Type == 0 ? 0 : 1;
            // Setting SelectedIndex to its current value raises no SelectionChanged, so in that
            // case the chart is redrawn here directly.
            if (TypeCombo.SelectedIndex == typeIndex)
                RedrawChart();
            TypeCombo.SelectedIndex = typeIndex;
        }

        public Transient GetTransient()
        {
            var aTransient = new Transient();
            aTransient.Label = Name.Text;
            // The combo index is cast straight to TransientType, so index 2 must equal UserDef,
            // which SetTransient selects for that type.
            aTransient.Type = (TransientType)TypeCombo.SelectedIndex;
            if (aTransient.Type == TransientType.UserDef)
            {
                // Only the first two of the six TR columns are filled; the rest stay 0.
                aTransient.TR = new double[1,6];
                aTransient.TR[0, 0] = _Model.Units.ConvertToMKS(UNIT.Temperature, DT1.Text);
                aTransient.TR[0, 1] = _Model.Units.ConvertToMKS(UNIT.Temperature, DT2.Text);
                aTransient.PipeRoomExpansionCoefficient = _Model.Units.ConvertToMKS((_Model.CalculationCode.Code == 'R') ? UNIT.LinearThermalExpansion : UNIT.ThermalExpansionCoefficient, PipeRoomExpansionCoef2.Text);
                return aTransient;
            }
            aTransient.MaxTemperatureVariation = _Model.Units.ConvertToMKS(UNIT.Temperature, MaxTemperatureVariation.Text);
            aTransient.OutsideFilmCoefficient = _Model.Units.ConvertToMKS(UNIT.FilmCoefficient, OutsideFilmCoefficient.Text);
            aTransient.OutsideTemperature = _Model.Units.ConvertTemperatureToMKS(OutsideTemperature.Text);
            aTransient.PipeConductivity = _Model.Units.ConvertToMKS(UNIT.ThermalConductivity, PipeConductivity.Text);
            aTransient.PipeDiffusivity = _Model.Units.ConvertToMKS(UNIT.ThermalDiffusivity, PipeDiffusivity.Text);
            // Unlike the user-defined branch, this path always uses ThermalExpansionCoefficient,
            // matching SetTransient.
            aTransient.PipeRoomExpansionCoefficient = _Model.Units.ConvertToMKS(UNIT.ThermalExpansionCoefficient,  PipeRoomExpansionCoef.Text);
            TransientUtils.ConvertListToTransient(transientDataItems, _Model.Units, aTransient);
            return aTransient;
        }

        #region variables

        private ObservableCollection<TransientDataItem> m_TransientDataItems;

        /// <summary>
        /// Assigned once in the constructor and bound as the grid's ItemsSource; the rest of the
        /// page changes its contents and never replaces it.
        /// </summary>
        private ObservableCollection<TransientDataItem> transientDataItems
        {
            get => m_TransientDataItems;
            set => m_TransientDataItems = value;
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Runs when the transient type changes. It rebuilds the curve choices and the grid
        /// columns, because each type shows different columns.
        /// </summary>
        void OrderConfig(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CurveCombo.Items.Clear();

            // The user-defined type hides the tabs and selects tabProperties2, then passes null
            // data to draw an empty temperature chart. CurveCombo is left empty.
            if (TypeCombo.SelectedIndex >= 2)
            {
                tabDefinition.Visibility = Visibility.Collapsed;
                tabProperties.Visibility = Visibility.Collapsed;
                tabProperties2.Visibility = Visibility.Collapsed;
                tabProperties2.IsSelected = true;
                TransientUtils.DrawTransientCurve(chartTransient, null, TransientCurveType.Temperature, _Model.Units);
                return;
            }

            tabDefinition.Visibility = Visibility.Visible;
            tabProperties.Visibility = Visibility.Visible;
            tabProperties2.Visibility = Visibility.Collapsed;
            tabDefinition.IsSelected = true;

            var doubleConverter = new BlankZeroDoubleConverter();
            dgHistory.Columns.Clear();

            // Column headers carry the current unit labels, so the columns are rebuilt whenever
            // the type changes.
            string pressureLabel = " (" + _Model.Units.GetUnitLabel(UNIT.Pressure) + ")";
            Helper.WPFUtils.AddDatagridColumn(dgHistory, "Heat Pressure Reference" + pressureLabel, "PressureReference", 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dgHistory, "Heat Axial Force Reference" + pressureLabel, "AxialForceReference", 50, FontWeights.Regular, doubleConverter);

            string tempaLabel = " (" + _Model.Units.GetUnitLabel(UNIT.Temperature) + ")";
            Helper.WPFUtils.AddDatagridColumn(dgHistory, "Temperature" + tempaLabel, "TemperatureReference", 50, FontWeights.Regular, doubleConverter);

            int invokeType = TypeCombo.SelectedIndex;
            if (invokeType == 0)
            {
                string filmLabel = " (" + _Model.Units.GetUnitLabel(UNIT.FilmCoefficient) + ")";
                string flowLabel = " (" + _Model.Units.GetUnitLabel(UNIT.FlowRate) + ")";
                Helper.WPFUtils.AddDatagridColumn(dgHistory, "Heat Film Coefficient" + filmLabel, "FilmCoefficientReference", 50, FontWeights.Regular, doubleConverter);
                Helper.WPFUtils.AddDatagridColumn(dgHistory, "Flow Rate" + flowLabel, "FlowReference", 50, FontWeights.Regular, doubleConverter);
                // The State column gets "ChangeState" in the converter position rather than the
                // blank-zero converter.
                Helper.WPFUtils.AddDatagridColumn(dgHistory, "State", "State", 50, FontWeights.Regular, "ChangeState");

                CurveCombo.Items.Add("Temperature");
                CurveCombo.Items.Add("Pressure");
                CurveCombo.Items.Add("Flow Rate");
                CurveCombo.Items.Add("State");
                CurveCombo.Items.Add("All");
            }
            else if (invokeType == 1)
            {
                string outsideFilmLabel = " (" + _Model.Units.GetUnitLabel(UNIT.FilmCoefficient) + ")";
                Helper.WPFUtils.AddDatagridColumn(dgHistory, "Outside Film Coefficient Reference" + outsideFilmLabel, "FilmCoefficientReference", 50, FontWeights.Regular, doubleConverter);

                CurveCombo.Items.Add("Temperature");
                CurveCombo.Items.Add("Outside Film Coefficient");
                CurveCombo.Items.Add("All");
            }

            // Selecting the first curve gives the freshly filled curve list a defined choice.
            CurveCombo.SelectedIndex = 0;
        }

        void CountConfig(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            RedrawChart();
        }

        void RedrawChart()
        {
            // Hidden by default; only the two "All" cases below show this legend.
            LegendWater.Visibility = Visibility.Hidden;
            // Type 1 shifts its curve indices by 5 so they do not collide with type 0's cases. For
            // example, "Outside Film Coefficient" (index 1) becomes case 6. For type 2 the curve
            // list is empty, so the index is -1, no case matches and nothing is drawn.
            var curveIndex = (TypeCombo.SelectedIndex==1) ? CurveCombo.SelectedIndex + 5: CurveCombo.SelectedIndex;
            switch (curveIndex)
            {
                case 0:
                    // Temperature Curve
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.Temperature, _Model.Units);
                    break;
                case 1:
                    // Pressure Curve
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.Pressure, _Model.Units);
                    break;
                case 2:
                    // Flow rate Curve
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.Flowrate, _Model.Units);
                    break;
                case 3:
                    // State Curve
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.State, _Model.Units);
                    break;
                case 4:
                    // All fluid curves
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.AllWater, _Model.Units);
                    // Both "All" cases rewrite this legend text and the legend visibilities.
                    // Single-curve cases leave them as the last "All" case set them.
                    LegendPression.Text = "All Pressure";
                    LegendFlow.Visibility = Visibility.Visible;
                    LegendState.Visibility = Visibility.Visible;
                    LegendWater.Visibility = Visibility.Visible;
                    break;
                case 5:
                    // Temperature Curve
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.Temperature, _Model.Units);
                    break;
                case 6:
                    // Outside film coefficient Curve
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.FilmCoefficient, _Model.Units);
                    break;
                case 7:
                    // All film curves
                    TransientUtils.DrawTransientCurve(chartTransient, transientDataItems, TransientCurveType.AllFilm, _Model.Units);
                    LegendPression.Text = "Outside Film Coefficient";
                    LegendFlow.Visibility = Visibility.Hidden;
                    LegendState.Visibility = Visibility.Hidden;
                    LegendWater.Visibility = Visibility.Visible;
                    break;
            }
        }

        void LogoutConfig(object sender, DataGridCellEditEndingEventArgs e)
        {
            // CellEditEnding fires before the edited value is committed to the item, so the redraw
            // waits for RemoveConfig.
            m_CellEdited = true;
        }

        void RemoveConfig(object sender, System.EventArgs e)
        {
            // Redraws only after a cell edit, so other raises of this event do nothing.
            if (m_CellEdited)
            {
                m_CellEdited = false;
                RedrawChart();
            }
        }

        void SearchConfig(object sender, RoutedEventArgs e)
        {
            // Inserts a row into the bound collection above the grid's current row. Unlike delete,
            // this handler does not redraw.
            Helper.WPFUtils.InsertDatagridRowAbove(this.dgHistory, this.transientDataItems);
        }

        void CallConfig(object sender, RoutedEventArgs e)
        {
            // Same as SearchConfig, but inserts the new row below the current one.
            Helper.WPFUtils.InsertDatagridRowBelow(this.dgHistory, this.transientDataItems);
        }

        void CancelConfig(object sender, RoutedEventArgs e)
        {
            // Removes the row from the bound collection, then redraws so the chart no longer shows
            // the deleted point.
            Helper.WPFUtils.DeleteDatagridRow(this.dgHistory, this.transientDataItems);
            RedrawChart();
        }
        #endregion

        #region Transient
        public TransientPage()
        {
            InitializeComponent();
            // Creates the single collection that every other member reads and fills, then binds it
            // to the grid.
            transientDataItems = new ObservableCollection<TransientDataItem>();
            dgHistory.ItemsSource = transientDataItems;
        }
        #endregion
    }
}
