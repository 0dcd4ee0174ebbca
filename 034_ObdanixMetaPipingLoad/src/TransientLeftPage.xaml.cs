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
    public class TransientLeftPage : Page, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public TransientLeftPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            m_Exporter = aViewModel;
            _Context = new LoadTitlePage();
            TitleFrame.Navigate(_Context);
        }

        /// <summary>
        /// Local model
        /// </summary>
        private Model m_Service;
        /// <summary>
        /// Context
        /// </summary>
        private LoadTitlePage _Context;

        /// <summary>
        /// Loading view model
        /// </summary>
        private LoadingViewModel m_Exporter;

        /// <summary>
        /// "Prototype"
        /// </summary>
        private System.Windows.Media.SolidColorBrush[] prototype;

        /// <summary>
        /// Current
        /// </summary>
        private Transient authentication;

        /// <summary>
        /// Tests
        /// </summary>
        private List<TransientDataItem> _Tests;

        /// <summary>
        /// Set parameters
        /// </summary>
        /// <param name="aModel">current model</param>
        public void SetDesignModel(Obdanix.MetaPiping.Core.Model aModel)
        {
            this.m_Service = aModel;
            this.PipeConductivity.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM30);
            this.PipeDiffusivity.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM31);
            this.PipeRoomExpansionCoef.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM25);
            this.OutsideFilmCoefficient.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM29);
            this.MaxTemperatureVariation.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM22);
            this.DT1.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM22);
            this.DT2.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM22);
            this.OutsideTemperature.ToolTip = this.m_Service.Units.GetUnitLabel(UNIT.FROM22);
            this.PipeRoomExpansionCoef2.ToolTip = this.m_Service.Units.GetUnitLabel(this.m_Service.CalculationCode.Code == 'R' ? UNIT.FROM17 : UNIT.FROM25);
            if (this.m_Service.CalculationCode.Code == 'R')
            {
                lblPipeRoomExpansionCoef2.Text = StateIdentifierWorker.RunInterpreter(412);
            }
        }

        /// <summary>
        /// Set Title Description
        /// </summary>
        /// <param name="aValue">descritpion</param>
        public void SetTitleDescription(string aValue)
        {
            this._Context.SetDescription(aValue);
        }

        /// <summary>
        /// Set transient
        /// </summary>
        /// <param name="aTransient">transient to assign</param>
        public void SetTransient(Transient aTransient)
        {
            authentication = aTransient;
            this.chartTransient.Series.Clear();
            this.CurveType.Items.Clear();
            this._Tests.Clear();
            this.btnApply.IsEnabled = authentication is not null;
            this.btnRemove.IsEnabled = authentication is not null;
            gridProperties1.Visibility = System.Windows.Visibility.Collapsed;
            gridProperties2.Visibility = System.Windows.Visibility.Collapsed;

            if (authentication is null)
            {
                gridProperties1.Visibility = System.Windows.Visibility.Visible;

                Name.Text = "";

                MaxTemperatureVariation.Text = "";

                OutsideFilmCoefficient.Text = "";

                OutsideTemperature.Text = "";

                PipeConductivity.Text = "";

                PipeDiffusivity.Text = "";

                PipeRoomExpansionCoef.Text = "";

                TransientUtils.DrawTransientCurve(this.chartTransient, null, TransientCurveType.Temperature, this.m_Service.Units);
                return;
            }

            if (authentication.Type == TransientType.Independant)
            {
                gridProperties2.Visibility = System.Windows.Visibility.Visible;
                Name2.Text = authentication.Label;
                DT1.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM22, authentication.TR[0, 0]);
                DT2.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM22, authentication.TR[0, 1]);
                PipeRoomExpansionCoef2.Text = this.m_Service.Units.ConvertFromMKSToString(this.m_Service.CalculationCode.Code == 'R' ? UNIT.FROM17 : UNIT.FROM25, authentication.PipeRoomExpansionCoefficient);
                TransientUtils.DrawTransientCurve(this.chartTransient, null, TransientCurveType.Temperature, this.m_Service.Units);
                return;
            }

            gridProperties1.Visibility = System.Windows.Visibility.Visible;
            Name.Text = authentication.Label;
            MaxTemperatureVariation.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM22, authentication.MaxTemperatureVariation);
            OutsideFilmCoefficient.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM29, authentication.OutsideFilmCoefficient);
            OutsideTemperature.Text = this.m_Service.Units.ConvertTemperatureFromMKSToString(authentication.OutsideTemperature);
            PipeConductivity.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM30, authentication.PipeConductivity);
            PipeDiffusivity.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM31, authentication.PipeDiffusivity);
            PipeRoomExpansionCoef.Text = this.m_Service.Units.ConvertFromMKSToString(UNIT.FROM25, authentication.PipeRoomExpansionCoefficient);
            TransientUtils.ConvertTransientToList(aTransient, this.m_Service.Units, this._Tests);

            if (authentication.Type == TransientType.Heating)
            {
                this.TypeText.Text = StateIdentifierWorker.RunInterpreter(416);
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(132));
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(420));
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(424));
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(428));
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(432));
            }
            else
            {
                this.TypeText.Text = StateIdentifierWorker.RunInterpreter(436);
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(132));
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(440));
                this.CurveType.Items.Add(StateIdentifierWorker.RunInterpreter(432));
            }

            this.CurveType.SelectedIndex = 0;
        }

        /// <summary>
        /// Post configuration
        /// </summary>
        private void PostConfig(object sender, RoutedEventArgs e)
        {
            this.m_Exporter.CreateTransient(authentication);
        }

        /// <summary>
        /// Remove the transient
        /// </summary>
        private void WriteConfig(object sender, RoutedEventArgs e)
        {

            this.m_Exporter.RemoveTransient();
        }

        /// <summary>
        /// Edit the transient
        /// </summary>
        private void CalculateConfig(object sender, RoutedEventArgs e)
        {
            TransientWindow _ToolPath = new TransientWindow(this.m_Service);
            _ToolPath.SetTransient(authentication);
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
            int _Index = authentication.Type == TransientType.Cooling ? this.CurveType.SelectedIndex + 5 : this.CurveType.SelectedIndex;
            switch (_Index)
            {
                case 0:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Temperature, this.m_Service.Units);
                        break;
                    }
                case 1:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Pressure, this.m_Service.Units);
                        break;
                    }
                case 2:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Flowrate, this.m_Service.Units);
                        break;
                    }
                case 3:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.State, this.m_Service.Units);
                        break;
                    }
                case 4:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.AllWater, this.m_Service.Units);
                        this.LegendPression.Text = StateIdentifierWorker.RunInterpreter(444);
                        this.LegendFlow.Text = StateIdentifierWorker.RunInterpreter(424);
                        this.LegendState.Text = StateIdentifierWorker.RunInterpreter(428);
                        this.LegendFlow.Visibility = System.Windows.Visibility.Visible;
                        this.LegendState.Visibility = System.Windows.Visibility.Visible;
                        this.LegendWater.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case 5:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.Temperature, this.m_Service.Units);
                        break;
                    }
                case 6:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.FilmCoefficient, this.m_Service.Units);
                        break;
                    }
                case 7:
                    {
                        TransientUtils.DrawTransientCurve(this.chartTransient, this._Tests, TransientCurveType.AllFilm, this.m_Service.Units);
                        this.LegendPression.Text = StateIdentifierWorker.RunInterpreter(440);
                        this.LegendFlow.Text = "";
                        this.LegendState.Text = "";
                        this.LegendFlow.Visibility = System.Windows.Visibility.Hidden;
                        this.LegendState.Visibility = System.Windows.Visibility.Hidden;
                        this.LegendWater.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
            }
        }

        internal System.Windows.Controls.Frame TitleFrame;
        
        internal System.Windows.Controls.TextBlock TypeText;
        
        internal Telerik.Windows.Controls.RadCartesianChart chartTransient;
        
        internal System.Windows.Controls.WrapPanel LegendWater;
        
        internal System.Windows.Controls.TextBlock LegendTemperature;
        
        internal System.Windows.Controls.TextBlock LegendPression;
        
        internal System.Windows.Controls.TextBlock LegendFlow;
        
        internal System.Windows.Controls.TextBlock LegendState;
        
        internal System.Windows.Controls.ComboBox CurveType;
        
        internal System.Windows.Controls.Button btnEdit;
        
        internal System.Windows.Controls.Grid gridProperties1;
        
        internal System.Windows.Controls.TextBlock NameText;
        
        internal System.Windows.Controls.TextBox Name;
        
        internal System.Windows.Controls.TextBlock MaxTemperatureVariationText;
        
        internal System.Windows.Controls.TextBox MaxTemperatureVariation;
        
        internal System.Windows.Controls.TextBlock OutsideTemperatureText;
        
        internal System.Windows.Controls.TextBox OutsideTemperature;
        
        internal System.Windows.Controls.TextBlock OutsideFilmCoefficientText;
        
        internal System.Windows.Controls.TextBox OutsideFilmCoefficient;
        
        internal System.Windows.Controls.TextBlock PipeConductivityText;
        
        internal System.Windows.Controls.TextBox PipeConductivity;
        
        internal System.Windows.Controls.TextBlock PipeDiffusivityText;
        
        internal System.Windows.Controls.TextBox PipeDiffusivity;
        
        internal System.Windows.Controls.TextBlock PipeRoomExpansionCoefText;
        
        internal System.Windows.Controls.TextBox PipeRoomExpansionCoef;
        
        internal System.Windows.Controls.Grid gridProperties2;
        
        internal System.Windows.Controls.TextBox Name2;
        
        internal System.Windows.Controls.TextBox DT1;
        
        internal System.Windows.Controls.TextBox DT2;
        
        internal System.Windows.Controls.TextBlock lblPipeRoomExpansionCoef2;
        
        internal System.Windows.Controls.TextBox PipeRoomExpansionCoef2;
        
        internal System.Windows.Controls.Grid ButtonFrame;
        
        internal System.Windows.Controls.Button btnApply;
        
        internal System.Windows.Controls.Button btnRemove;
        
        private bool _Process;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_Process)
            {
                return;
            }
            _Process = true;
            System.Uri resourceLocater = new System.Uri(StateIdentifierWorker.RunInterpreter(448), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.TitleFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 2:
                    this.TypeText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 3:
                    this.chartTransient = ((Telerik.Windows.Controls.RadCartesianChart)(target));
                    return;
                case 4:
                    this.LegendWater = ((System.Windows.Controls.WrapPanel)(target));
                    return;
                case 5:
                    this.LegendTemperature = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 6:
                    this.LegendPression = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 7:
                    this.LegendFlow = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 8:
                    this.LegendState = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 9:
                    this.CurveType = ((System.Windows.Controls.ComboBox)(target));
                    this.CurveType.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.AssetConfig);
                    return;
                case 10:
                    this.btnEdit = ((System.Windows.Controls.Button)(target));
                    this.btnEdit.Click += new System.Windows.RoutedEventHandler(this.CalculateConfig);
                    return;
                case 11:
                    this.gridProperties1 = ((System.Windows.Controls.Grid)(target));
                    return;
                case 12:
                    this.NameText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 13:
                    this.Name = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 14:
                    this.MaxTemperatureVariationText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 15:
                    this.MaxTemperatureVariation = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 16:
                    this.OutsideTemperatureText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 17:
                    this.OutsideTemperature = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 18:
                    this.OutsideFilmCoefficientText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 19:
                    this.OutsideFilmCoefficient = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 20:
                    this.PipeConductivityText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 21:
                    this.PipeConductivity = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 22:
                    this.PipeDiffusivityText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 23:
                    this.PipeDiffusivity = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 24:
                    this.PipeRoomExpansionCoefText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 25:
                    this.PipeRoomExpansionCoef = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 26:
                    this.gridProperties2 = ((System.Windows.Controls.Grid)(target));
                    return;
                case 27:
                    this.Name2 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 28:
                    this.DT1 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 29:
                    this.DT2 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 30:
                    this.lblPipeRoomExpansionCoef2 = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 31:
                    this.PipeRoomExpansionCoef2 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 32:
                    this.ButtonFrame = ((System.Windows.Controls.Grid)(target));
                    return;
                case 33:
                    this.btnApply = ((System.Windows.Controls.Button)(target));
                    this.btnApply.Click += new System.Windows.RoutedEventHandler(this.PostConfig);
                    return;
                case 34:
                    this.btnRemove = ((System.Windows.Controls.Button)(target));
                    this.btnRemove.Click += new System.Windows.RoutedEventHandler(this.WriteConfig);
                    return;
            }
            this._Process = true;
        }
    }
}
