/*
 * Hosts a data grid that the view model fills with one kind of review data, chosen by a
 * ReviewDataType. ShowGrid stores the chosen type and reloads the grid, and RefreshGrid can be
 * called again later to reload the same type. Grid selection changes, mouse-up events and the copy
 * command are passed on to the view model or to a helper.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Revision;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for DataListsPage.xaml
    /// </summary>
    public partial class DataListsPage : Page
    {
        InputDataViewModel _viewModel;

        /// <summary>
        /// Holds the ReviewDataType as an int, so RefreshGrid can switch on plain numbers; it
        /// starts at 0, which also loads coordinates.
        /// </summary>
        int _dataType;

        public DataListsPage(InputDataViewModel aViewModel)
        {
            InitializeComponent();
            _viewModel = aViewModel;
        }

        public void ShowGrid(ReviewDataType aReviewDataType)
        {
            _dataType = (int)aReviewDataType;            
            // Reloads at once, so a new type shows without a separate RefreshGrid call.
            this.RefreshGrid();
        }

        public void RefreshGrid()
        {
            // Runs on every refresh, before the clear and fill calls, so the view model is given
            // this page's grid each time.
            _viewModel.SetDataGrid(dataGrid);
            _viewModel.ClearDataGrid();
            // Lumped-mass display is switched off on every refresh, whatever type is loaded next.
            _viewModel.drawController.SetShowLumpMasses(false);

            // There is no default case: a value outside -1 to 16 leaves the grid as just cleared.
            switch (_dataType)
            {
                case -1:
                case 0:
                    _viewModel.FillCoordinates();
                    break;
                case 1:
                    _viewModel.FillLumpedMasses();
                    break;
                case 2:
                    _viewModel.FillElements();
                    break;
                case 3:
                    _viewModel.FillSections();
                    break;
                case 4:
                    _viewModel.FillMaterials();
                    break;
                case 5:
                    _viewModel.FillLocalCoordinates();
                    break;
                case 6:
                    _viewModel.FillEndConditions();
                    break;
                case 7:
                    _viewModel.FillTees();
                    break;
                case 8:
                    _viewModel.FillRestraints();
                    break;
                case 9:
                    _viewModel.FillSpecifications();
                    break;
                case 10:
                    _viewModel.FillSifs();
                    break;
                case 11:
                    _viewModel.FillStressOnOff();
                    break;
                case 12:
                    _viewModel.FillNodeLinks();
                    break;
                case 13:
                    _viewModel.FillSoils();
                    break;
                case 14:
                    _viewModel.FillPipingCodes();
                    break;
                case 15:
                    _viewModel.FillRoomTemperatures();
                    break;
                case 16:
                    _viewModel.FillDesignConditions();
                    break;
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Removals are passed on before additions, and only the last item of each batch is
            // flagged. With three removed items, index runs 1, 2, 3, so only the third call gets
            // true.
            int count = e.RemovedItems.Count;
            int index = 0;
            foreach (object item in e.RemovedItems)
            {
                index++;
                _viewModel.RemoveFromSelection(item, index == count);
            }

            count = e.AddedItems.Count;
            index = 0;
            foreach (object item in e.AddedItems)
            {
                index++;
                _viewModel.GridRowSelection(item, index == count);
            }
        }

        private void DataGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.PreviewMouseLeftButtonUp(sender, e);
        }
        private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            object selectedItem = this.dataGrid.SelectedItem;
        }
        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the grid's current selection to the clipboard through the shared WPF helper.
            WPFUtils.CopyDatagridSelectionToClipboard(dataGrid);
        }
    }
}
