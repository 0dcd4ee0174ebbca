using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Analysis
{
    public partial class AnalysisPage : Page
    {
        public AnalysisPage(AnalysisViewModel aViewModel)
        {
            InitializeComponent();
            _viewModel = aViewModel;
        }

        private AnalysisViewModel _viewModel;

        private void AnimationButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Animate();
        }

        /// <summary>
        /// Shared by both force factor buttons; the sender tells the view model which button was
        /// pressed.
        /// </summary>
        private void ForceFactorButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ChangeForceFactor(sender);
        }
    }
}
