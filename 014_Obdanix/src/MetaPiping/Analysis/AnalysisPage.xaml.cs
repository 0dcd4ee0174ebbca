/*
 * Code-behind for a WPF analysis page that forwards button events to the view model it is given.
 * The page holds the view model and also sets it as the page's data context. It switches the
 * result type from the checked button, and it triggers the animation and force-factor changes.
 */
using Obdanix.MetaPiping.Core;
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
            // Setting the data context to the same view model lets the page's bindings read it.
            DataContext = aViewModel;
        }

        /// <summary>
        /// Each result-type button shows its own kind of result.
        /// </summary>
        private void ResultTypeButton_Checked(object sender, RoutedEventArgs e)
        {
            // Sender is matched by reference against each named button, and an unmatched sender
            // leaves ResultType unchanged.
            if (sender == displ) _viewModel.ResultType = ResultType.Displacements;
            else if (sender == force) _viewModel.ResultType = ResultType.Forces;
            else if (sender == react) _viewModel.ResultType = ResultType.Reactions;
            else if (sender == stress) _viewModel.ResultType = ResultType.Stresses;
            else if (sender == anchor) _viewModel.ResultType = ResultType.Anchors;
            else if (sender == joint) _viewModel.ResultType = ResultType.Joints;
        }

        private AnalysisViewModel _viewModel;

        private void AnimationButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Animate();
        }

        private void ForceFactorButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the clicked control itself, so the view model decides from the sender how to
            // change the factor.
            _viewModel.ChangeForceFactor(sender);
        }
    }
}
