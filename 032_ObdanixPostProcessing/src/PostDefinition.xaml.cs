/*
 * Code-behind for a WPF window that passes list, button, combo box, context-menu and key events to
 * a PostViewModel, which is built in the constructor from the application, this window and the
 * post model. Most handlers only forward the event. The window itself handles the OpenFileDialog
 * for the import buttons, showing or hiding the factor columns of dgGroups, and one piece of
 * state: a group row whose edit is noted in CellEditEnding and acted on in CurrentCellChanged. The
 * OK button closes the window with DialogResult true only when Save succeeds.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using Microsoft.Win32;
using System.Data.Common;
using Telerik.Windows.Annotations;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Interaction logic for PostDefinition.xaml
    /// </summary>
    public partial class PostDefinition : Window
    {
        /// <summary>
        /// viewModel is set only after InitializeComponent returns, so any handler that runs during
        /// it sees null; the two combo box handlers check for that.
        /// </summary>
        public PostDefinition(IObdanixApplication aApplication, PostModel aPostModel)
        {
            InitializeComponent();
            viewModel = new PostViewModel(aApplication, this, aPostModel);
        }

        PostViewModel viewModel;
        /// <summary>
        /// Row item of dgGroups whose edited column matched one of two headers. It is set in
        /// dgGroups_CellEditEnding, then used and reset to null in dgGroups_CurrentCellChanged.
        /// </summary>
        private object editedGroup;

        /// <summary>
        /// The flange list calls FlangeSelected on both selection change and focus, so clicking
        /// back into the list refreshes the view model even when the selected item did not change;
        /// the rating and material lists work the same way.
        /// </summary>
        private void lbFlanges_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.FlangeSelected();
        }

        private void lbFlanges_GotFocus(object sender, RoutedEventArgs e)
        {
            viewModel.FlangeSelected();
        }

        private void btnAddFlange_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddFlange();
        }

        private void btnRemoveFlange_Click(object sender, RoutedEventArgs e)
        {
            viewModel.RemoveFlange();
        }

        private void lbRatings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.RatingSelected();
        }

        private void lbRatings_GotFocus(object sender, RoutedEventArgs e)
        {
            viewModel.RatingSelected();
        }

        private void btnAddRating_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddRating();
        }

        private void btnRemoveRating_Click(object sender, RoutedEventArgs e)
        {
            viewModel.RemoveRating();
        }

        private void lbMaterials_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.MaterialSelected();
        }

        private void lbMaterials_GotFocus(object sender, RoutedEventArgs e)
        {
            viewModel.MaterialSelected();
        }

        private void btnAddMaterial_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddMaterial();
        }

        private void btnRemoveMaterial_Click(object sender, RoutedEventArgs e)
        {
            viewModel.RemoveMaterial();
        }

        /// <summary>
        /// This check stops a selection change that arrives before the constructor has assigned
        /// viewModel from causing a null dereference.
        /// </summary>
        private void cbFlangeCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.FlangeCodeSelected();
            }
        }

        private void cbFlangeMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.FlangeMethodSelected();
            }
        }

        private void InsertRowAbove_Click(object sender, RoutedEventArgs e)
        {
            // The row commands find their grid through the context menu's PlacementTarget, so one
            // handler can serve every DataGrid that shares the menu; if the target is not a
            // DataGrid, null is passed on.
            var grid = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget) as DataGrid;
            viewModel.InsertRowAbove(grid);
        }

        private void InsertRowBelow_Click(object sender, RoutedEventArgs e)
        {
            var grid = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget) as DataGrid;
            viewModel.InsertRowBelow(grid);
        }

        private void DeleteRow_Click(object sender, RoutedEventArgs e)
        {
            var grid = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget) as DataGrid;
            viewModel.DeleteRow(grid);
        }
      
        /// <summary>
        /// Double-clicking a list applies its selected item; the matching KeyDown handlers below
        /// reuse these methods for the Return key.
        /// </summary>
        private void lbCases_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel.SetGroupCase();
        }

        private void lbRestraints_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel.AddRestraint();
        }

        private void lbNodes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel.AddNode();
        }

        private void lbElements_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel.AddElement();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // If Save returns false, the window stays open with the user's input kept.
            if (viewModel.Save())
            {
                DialogResult = true;
                Close();
            }
        }

        private void btnImportPostr_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The file-type filter comes from HiddenString(1864); the Post and Groups imports both
            // use entry 1868. Nothing is imported if the dialog is cancelled.
            dialog.Filter = Connections.ProcessMapping.HiddenString(1864);

            if (dialog.ShowDialog() == true)
            {
                viewModel.ImportPOSTR(dialog.FileName);
            }
        }

        private void btnImportPost_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Connections.ProcessMapping.HiddenString(1868);

            if (dialog.ShowDialog() == true)
            {
                viewModel.ImportPost(dialog.FileName);
            }
        }

        private void btnImportGroups_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Connections.ProcessMapping.HiddenString(1868);

            if (dialog.ShowDialog() == true)
            {
                viewModel.ImportGroups(dialog.FileName);
            }
        }

        private void chkFactorsVisible_Checked(object sender, RoutedEventArgs e)
        {
            // Shows every second column from index 7: i=0 gives column 7 and i=5 gives column 17,
            // so dgGroups must have at least 18 columns.
            for (int i = 0; i < 6; i++)
            {
                dgGroups.Columns[2 * i + 7].Visibility = Visibility.Visible;
            }
        }

        private void chkFactorsVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < 6; i++)
            {
                dgGroups.Columns[2 * i + 7].Visibility = Visibility.Collapsed;
            }
        }

        private void dgGroups_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var grid = sender as System.Windows.Controls.DataGrid;

            // Starting the edit on a key press lets the user work a combo box cell from the
            // keyboard without clicking it first.
            if (grid.CurrentColumn is System.Windows.Controls.DataGridComboBoxColumn)
            {
                grid.BeginEdit();
            }
        }

        private void lbRestraints_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Marking the key as handled stops the list's default Return handling. The
                // double-click handler is called with null arguments, which is harmless because it
                // never reads them.
                e.Handled = true;
                lbRestraints_MouseDoubleClick(null, null);
            }
        }

        private void lbNodes_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                e.Handled = true;
                lbNodes_MouseDoubleClick(null, null);
            }
        }

        private void lbElements_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                e.Handled = true;
                lbElements_MouseDoubleClick(null, null);
            }
        }

        private void dgGroups_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // Only edits in the two columns whose headers equal HiddenString(1872) or
            // HiddenString(1136) are recorded for a load case refresh.
            string header = e.Column.Header.ToString();

            if (header == Connections.ProcessMapping.HiddenString(1872) || header == Connections.ProcessMapping.HiddenString(1136))
            {
                editedGroup = e.Row.Item;
            }
        }

        private void dgGroups_CurrentCellChanged(object sender, System.EventArgs e)
        {
            if (editedGroup != null)
            {
                // The row edit is committed first so that the bound item holds the new value when
                // UpdateLoadcaseList reads it. Clearing editedGroup afterwards makes the refresh
                // happen once per edit.
                dgGroups.CommitEdit(DataGridEditingUnit.Row, true);
                viewModel.UpdateLoadcaseList(editedGroup);
                editedGroup = null;
            }
        }
    }
}
