/*
 * A window that runs a cutoff frequency calculation on the signals of a THF event and hands all
 * work to a view model: the Calculate button runs the computation, and each change in the criteria
 * list redraws the curves.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for CutoffCalculation.xaml
    /// </summary>
    public partial class CutoffCalculation : Window
    {
        /// <summary>
        /// Opens on the signals of the given THF event.
        /// </summary>
        public CutoffCalculation(Obdanix.MetaPiping.Core.THFEvent aEvent) : this()
        {
            _viewModel = new CutoffCalculationViewModel(this, new Obdanix.MetaPiping.Core.CutoffFrequency(aEvent));
        }

        /// <summary>
        /// Set only by the event constructor, so both click handlers expect the window to have been
        /// opened through that constructor.
        /// </summary>
        private CutoffCalculationViewModel _viewModel;

        public CutoffCalculation()
        {
            InitializeComponent();
        }

        #region Events
        private void Calculate_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.Calculate();
        }

        private void listCriteria_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._viewModel.ViewCurves();
        }
        #endregion
    }
}
