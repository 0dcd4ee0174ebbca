/*
 * Code-behind for a THF event definition window that forwards most user actions to a
 * THFEventDefinitionViewModel, which the constructor creates with this window, the model and the
 * event. The handlers themselves hold only view logic: enabling the import buttons by tab,
 * numbering grid rows, finding the grid a context menu was opened on, and closing the dialog after
 * a successful save.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for THFEventDefinition.xaml
    /// </summary>
    public partial class THFEventDefinition : System.Windows.Window
    {
        public THFEventDefinition(IObdanixApplication aApplication, Model aModel, THFEvent aEvent, ObdanixModule aModule)
        {
            // InitializeComponent runs first so the named controls exist before the view model is
            // given this window.
            InitializeComponent();
            _Application = aApplication;
            m_ViewModel = new THFEventDefinitionViewModel(this, aModel, aEvent);
        }

        #region Atributos

        IObdanixApplication _Application;
        THFEventDefinitionViewModel m_ViewModel;

        #endregion Atributos

        #region Events

        private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as the data grid and list
            // boxes. Checking the source keeps only the tab control's own changes.
            if (e.Source is TabControl)
            {
                // The second tab initializes the function chart and disables both import buttons,
                // and any other tab re-enables them.
                if (tabMain.SelectedIndex == 1)
                {
                    m_ViewModel.InitChartFunctions();
                    btnImportTxt.IsEnabled = false;
                    btnImportThf.IsEnabled = false;
                }
                else
                {
                    btnImportTxt.IsEnabled = true;
                    btnImportThf.IsEnabled = true;
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window closes with a true dialog result only when Save reports success.
            // Otherwise it stays open so the input can be corrected.
            if (m_ViewModel.Save())
            {
                this.DialogResult = true;
                Close();
            }
        }

        private void btnCutoff_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.EvalCutoff();
        }

        private void btnImportTxt_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.ImportTxt();
        }

        private void btnImportThf_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.ImportThf();
        }

        private void ColumnHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Obdanix.Helper.WPFUtils.SwitchDatagridSelectionMode(dgFunctions);
        }

        private void dgFunctions_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers show a 1-based row number, so the row at index 0 is labelled 1.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        private void InsertRowAbove_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.InsertRowAbove();
        }

        private void InsertRowBelow_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.InsertRowBelow();
        }

        private void DeleteRow_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.DeleteRow();
        }

        private void AddFunction_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.AddFunction();
        }

        private void RemoveFunction_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.RemoveFunction();
        }

        private void RenameFunction_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.RenameFunction();
        }

        private void listFunctions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_ViewModel.ViewCurves();
        }

        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            // The clicked menu item's parent is the context menu, and its placement target is the
            // grid it was opened on, so one handler serves any grid that uses this menu.
            DataGrid dg = ((ContextMenu)(sender as MenuItem).Parent).PlacementTarget as DataGrid;
            m_ViewModel.PasteDataFromClipboard(dg);
        }

        #endregion Events

        #region ViewModel

        private void ItemContainerGenerator_ItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs e)
        {
            // Item changes in the function grid are handed to a shared helper together with
            // dgFunctions.
            WPFUtils.ItemContainerGenerator_ItemsChanged(sender, e, dgFunctions);
        }
        #endregion ViewModel
    }
}
