/*
 * Edits one operating condition, a temperature and a pressure, on a WPF page and passes it to a
 * LoadingViewModel. SetDesignModel must run first: it stores the model whose units convert the
 * values both ways. It also shows the pressure field only for the HSE module. SetOper fills the
 * boxes from a stored condition, and Apply and Remove send the result to the view model.
 */
#region --- Using directives ---

using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

#endregion

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Логика взаимодействия для OperPage.xaml
    /// </summary>
    public partial class OperPage : Page, IComponentConnector
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public OperPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            _viewModel = aViewModel;
            _titlePage = new LoadTitlePage();
            TitleFrame.Navigate(_titlePage);
        }

        private LoadTitlePage _titlePage;

        private LoadingViewModel _viewModel;

        private Model _model;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDesignModel(Model aModel)
        {
            _model = aModel;
            T.ToolTip = _model.Units.GetUnitLabel(UNIT.Temperature);
            P.ToolTip = _model.Units.GetUnitLabel(UNIT.Pressure);
            ObdanixModule module = _viewModel.GetCurrentModule();
            // HSE shows the pressure input, and MetaPiping hides it but keeps its layout space;
            // for any other module the visibility is left as it was.
            if (module == ObdanixModule.HSE)
            {
                textP.Visibility = Visibility.Visible;
                P.Visibility = Visibility.Visible;
            }
            else if (module == ObdanixModule.MetaPiping)
            {
                textP.Visibility = Visibility.Hidden;
                P.Visibility = Visibility.Hidden;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTitleDescription(string aValue)
        {
            _titlePage.SetDescription(aValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetOper(OperatingCondition aOper)
        {
            // A null condition clears both boxes.
            T.Text = ((aOper != null) ? _model.Units.ConvertFromMKSToString(UNIT.Temperature, aOper.Temperature, 20) : "");
            P.Text = ((aOper != null) ? _model.Units.ConvertFromMKSToString(UNIT.Pressure, aOper.Pressure, 20) : "");
        }

        /**
              Create a new operating condition.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // An empty temperature box falls back to the model's default room temperature.
            // Temperature uses its own conversion method, not the unit-based ConvertToMKS used for
            // pressure.
            double temperature = (T.Text != "") ? _model.Units.ConvertTemperatureToMKS(T.Text) : _model.DefaultRoomTemperature;
            double pressure = _model.Units.ConvertToMKS(UNIT.Pressure, P.Text);
            // Created with -1 like the distributed loads, and the view model takes it from here.
            OperatingCondition oper = new OperatingCondition(-1, temperature, pressure);
            _viewModel.CreateOper(oper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RemoveOper();
        }
    }
}
