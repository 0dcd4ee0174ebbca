/*
 * Code-behind for a WPF ribbon page that passes user actions to the LoadingViewModel given to its
 * constructor. Changing the combo box selection selects a loadcase by index, and the new, edit and
 * delete buttons each call the matching view-model method.
 */
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load.Pages
{
    /// <summary>
    /// Interaction logic for LoadcaseRibbonPage.xaml
    /// </summary>
    public partial class LoadcaseRibbonPage : Page
    {
        public LoadcaseRibbonPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            viewModel = aViewModel;
        }

        LoadingViewModel viewModel;

        private void CbLoadcases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the combo box has no selection, and that value is passed on
            // unchanged.
            viewModel.SelectLoadcase(cbLoadcases.SelectedIndex);
        }

        private void NewButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            viewModel.NewLoadcase(-1);
        }

        private void ButtonEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            viewModel.EditLoadcase();
        }

        private void DeleteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            viewModel.DeleteLoadcase();
        }
    }
}
