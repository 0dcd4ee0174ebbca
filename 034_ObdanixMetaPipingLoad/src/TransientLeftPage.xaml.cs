namespace Obdanix.MetaPiping.Load
{
    using Obdanix.MetaPiping.Conception;
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Load.Workers;
    using Obdanix.MetaPiping.Specification;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Left Page of the Transient
    /// </summary>
    public partial class TransientLeftPage : Page
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public TransientLeftPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            m_ViewModel = aViewModel;
            _TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(_TitlePage);
        }

        /// <summary>
        /// Local model
        /// </summary>
        private Model m_Model;
        /// <summary>
        /// Context
        /// </summary>
        private LoadTitlePage _TitlePage;

        /// <summary>
        /// Loading view model
        /// </summary>
        private LoadingViewModel m_ViewModel;

        /// <summary>
        /// "Prototype"
        /// </summary>
        private System.Windows.Media.SolidColorBrush[] prototype;

        /// <summary>
        /// Current
        /// </summary>
        private Transient transient;

        /// <summary>
        /// Tests
        /// </summary>
        private List<TransientDataItem> _Tests = new List<TransientDataItem>();

        /// <summary>
        /// Set parameters
        /// </summary>
        /// <param name="aModel">current model</param>
        public void SetDesignModel(Obdanix.MetaPiping.Core.Model aModel)
        {
            this.m_Model = aModel;
            this.PipeConductivity.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.ThermalConductivity);
            this.PipeDiffusivity.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.ThermalDiffusivity);
            this.PipeRoomExpansionCoef.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.ThermalExpansionCoefficient);
            this.OutsideFilmCoefficient.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.FilmCoefficient);
            this.MaxTemperatureVariation.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Temperature);
            this.DT1.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Temperature);
            this.DT2.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Temperature);
            this.OutsideTemperature.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Temperature);
            this.PipeRoomExpansionCoef2.ToolTip = this.m_Model.Units.GetUnitLabel(this.m_Model.CalculationCode.Code == 'R' ? UNIT.LinearThermalExpansion : UNIT.ThermalExpansionCoefficient);
            if (this.m_Model.CalculationCode.Code == 'R')
            {
                lblPipeRoomExpansionCoef2.Text = StateIdentifierWorker.HiddenString(412);
            }
        }

        /// <summary>
        /// Set Title Description
        /// </summary>
        /// <param name="aValue">descritpion</param>
        public void SetTitleDescription(string aValue)
        {
            this._TitlePage.SetDescription(aValue);
        }

        /// <summary>
        /// Set transient
        /// </summary>
        /// <param name="aTransient">transient to assign</param>
        public void SetTransient(Transient aTransient)
        {
            transient = aTransient;
            this.chartTransient.Series.Clear();
            this.CurveType.Items.Clear();
            this._Tests.Clear();
            this.btnApply.IsEnabled = transient is not null;
            this.btnRemove.IsEnabled = transient is not null;
            gridProperties1.Visibility = System.Windows.Visibility.Collapsed;
            gridProperties2.Visibility = System.Windows.Visibility.Collapsed;

            if (transient is null)
            {
                gridProperties1.Visibility = System.Windows.Visibility.Visible;

                Name.Text = "";

                MaxTemperatureVariation.Text = "";

                OutsideFilmCoefficient.Text = "";

                OutsideTemperature.Text = "";

                PipeConductivity.Text = "";

                PipeDiffusivity.Text = "";

                PipeRoomExpansionCoef.Text = "";

                TransientUtils.DrawTransientCurve(this.chartTransient, null, TransientCurveType.Temperature, this.m_Model.Units);
                return;
            }

            if (transient.Type == TransientType.UserDef)
            {
                gridProperties2.Visibility = System.Windows.Visibility.Visible;
                Name2.Text = transient.Label;
                DT1.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.Temperature, transient.TR[0, 0]);
                DT2.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.Temperature, transient.TR[0, 1]);
                PipeRoomExpansionCoef2.Text = this.m_Model.Units.ConvertFromMKSToString(this.m_Model.CalculationCode.Code == 'R' ? UNIT.LinearThermalExpansion : UNIT.ThermalExpansionCoefficient, transient.PipeRoomExpansionCoefficient);
                TransientUtils.DrawTransientCurve(this.chartTransient, null, TransientCurveType.Temperature, this.m_Model.Units);
                return;
            }

            gridProperties1.Visibility = System.Windows.Visibility.Visible;
            Name.Text = transient.Label;
            MaxTemperatureVariation.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.Temperature, transient.MaxTemperatureVariation);
            OutsideFilmCoefficient.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.FilmCoefficient, transient.OutsideFilmCoefficient);
            OutsideTemperature.Text = this.m_Model.Units.ConvertTemperatureFromMKSToString(transient.OutsideTemperature);
            PipeConductivity.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.ThermalConductivity, transient.PipeConductivity);
            PipeDiffusivity.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.ThermalDiffusivity, transient.PipeDiffusivity);
            PipeRoomExpansionCoef.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.ThermalExpansionCoefficient, transient.PipeRoomExpansionCoefficient);
            TransientUtils.ConvertTransientToList(aTransient, this.m_Model.Units, this._Tests);

            if (transient.Type == TransientType.PT)
            {
                this.TypeText.Text = StateIdentifierWorker.HiddenString(416);
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(132));
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(420));
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(424));
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(428));
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(432));
            }
            else
            {
                this.TypeText.Text = StateIdentifierWorker.HiddenString(436);
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(132));
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(440));
                this.CurveType.Items.Add(StateIdentifierWorker.HiddenString(432));
            }

            this.CurveType.SelectedIndex = 0;
        }

        /// <summary>
        /// Post configuration
        /// </summary>
        private void PostConfig(object sender, RoutedEventArgs e)
        {
            this.m_ViewModel.CreateTransient(transient);
        }

        /// <summary>
        /// Remove the transient
        /// </summary>
        private void WriteConfig(object sender, RoutedEventArgs e)
        {

            this.m_ViewModel.RemoveTransient();
        }

        /// <summary>
        /// Edit the transient
        /// </summary>
        private void CalculateConfig(object sender, RoutedEventArgs e)
        {
            TransientWindow _ToolPath = new TransientWindow(this.m_Model);
            _ToolPath.SetTransient(transient);
            bool? result = _ToolPath.ShowDialog();
            if (result.Value == true)
            {
                this.SetTransient(_ToolPath.GetTransient());
            }
        }

        /// <summary>
        /// Curve type changed
        /// </summary>
        private void AssetConfig(object sender, SelectionChangedEventArgs e)
        {
            this.LegendWater.Visibility = System.Windows.Visibility.Hidden;
            if (this.CurveType.SelectedIndex is -1)
            {
                return;
            }
            int _Index = transient.Type == TransientType.Film ? this.CurveType.SelectedIndex + 5 : this.CurveType.SelectedIndex;
            switch (_Index)
            {
                case 0:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Temperature, this.m_Model.Units);
                        break;
                    }
                case 1:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Pressure, this.m_Model.Units);
                        break;
                    }
                case 2:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Flowrate, this.m_Model.Units);
                        break;
                    }
                case 3:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.State, this.m_Model.Units);
                        break;
                    }
                case 4:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.AllWater, this.m_Model.Units);
                        this.LegendPression.Text = StateIdentifierWorker.HiddenString(444);
                        this.LegendFlow.Text = StateIdentifierWorker.HiddenString(424);
                        this.LegendState.Text = StateIdentifierWorker.HiddenString(428);
                        this.LegendFlow.Visibility = System.Windows.Visibility.Visible;
                        this.LegendState.Visibility = System.Windows.Visibility.Visible;
                        this.LegendWater.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case 5:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Temperature, this.m_Model.Units);
                        break;
                    }
                case 6:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.FilmCoefficient, this.m_Model.Units);
                        break;
                    }
                case 7:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.AllFilm, this.m_Model.Units);
                        this.LegendPression.Text = StateIdentifierWorker.HiddenString(440);
                        this.LegendFlow.Text = "";
                        this.LegendState.Text = "";
                        this.LegendFlow.Visibility = System.Windows.Visibility.Hidden;
                        this.LegendState.Visibility = System.Windows.Visibility.Hidden;
                        this.LegendWater.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
            }
        }

    }
}
