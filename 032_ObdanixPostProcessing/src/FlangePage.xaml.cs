/*
 * Routes the flange page's user actions to the PostViewModel passed in: a selection change and
 * each import or copy button call one view-model method with no arguments.
 */
using System.Windows.Controls;
using System.Windows;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Interaction logic for FlangePage.xaml
    /// </summary>
    public partial class FlangePage : Page
    {
        public FlangePage(PostViewModel aViewModel)
        {
            InitializeComponent();
            _viewModel = aViewModel;
        }

        
        private PostViewModel _viewModel;

        /// <summary>
        /// The event args are ignored, so the view model must read the current selection itself;
        /// WPF also raises this when the selection is changed in code.
        /// </summary>
        private void cbFlange_SelectionChanged(object sender, SelectionChangedEventArgs e) => _viewModel.FlangePageSelected();

        
        private void btnImportFlange_Click(object sender, RoutedEventArgs e) => _viewModel.ImportFlangeFromDatabase();

        
        private void btnImportBolt_Click(object sender, RoutedEventArgs e) => _viewModel.ImportBoltFromDatabase();

        
        private void btnCopyFlange_Click(object sender, RoutedEventArgs e) => _viewModel.CopyFlange();
    }
}
