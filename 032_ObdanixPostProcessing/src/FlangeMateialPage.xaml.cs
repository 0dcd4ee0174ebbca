/*
 * A WPF page whose code-behind keeps no state of its own. Each button or menu click is forwarded
 * to the PostViewModel given to the constructor, and the row handlers also pass dgProperties so
 * the view model edits that control's rows.
 */
using System.Windows.Controls;
using System.Windows;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Interaction logic for FlangeMateialPage.xaml
    /// </summary>
    public partial class FlangeMaterialPage : Page
    {
        public FlangeMaterialPage(PostViewModel aViewModel)
        {
            InitializeComponent();
            // InitializeComponent runs first so that dgProperties exists before any handler can
            // pass it on; the view model is supplied by the caller, not created here.
            _viewModel = aViewModel;
        }

        
        private PostViewModel _viewModel;

        
        private void btnImportMaterial_Click(object sender, RoutedEventArgs e) => _viewModel.ImportMaterialFromDatabase();

        
        private void InsertRowAbove_Click(object sender, RoutedEventArgs e) => _viewModel.InsertRowAbove(dgProperties);

        
        private void InsertRowBelow_Click(object sender, RoutedEventArgs e) => _viewModel.InsertRowBelow(dgProperties);

        
        private void DeleteRow_Click(object sender, RoutedEventArgs e) => _viewModel.DeleteRow(dgProperties);
	}
}
