/*
 * A WPF page for ratings that only forwards user actions to the caller's PostViewModel: the import
 * button calls it directly, and the three row handlers pass dgProperties so the view model works
 * on that control's rows.
 */
using System.Windows.Controls;
using System.Windows;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Interaction logic for FlangeRatingPage.xaml
    /// </summary>
    public partial class FlangeRatingPage : Page
    {
        public FlangeRatingPage(PostViewModel aViewModel)
        {
            InitializeComponent();
            // The reference is kept for the page's lifetime, and each handler below reuses it
            // instead of looking it up again.
            _viewModel = aViewModel;
        }

        
        private PostViewModel _viewModel;

        
        private void btnImportRating_Click(object sender, RoutedEventArgs e) => _viewModel.ImportRatingFromDatabase();

        
        private void InsertRowAbove_Click(object sender, RoutedEventArgs e) => _viewModel.InsertRowAbove(dgProperties);

        
        private void InsertRowBelow_Click(object sender, RoutedEventArgs e) => _viewModel.InsertRowBelow(dgProperties);

        
        private void DeleteRow_Click(object sender, RoutedEventArgs e) => _viewModel.DeleteRow(dgProperties);
        
    }
}
