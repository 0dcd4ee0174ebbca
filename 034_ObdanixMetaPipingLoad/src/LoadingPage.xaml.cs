/*
 * Code-behind for a WPF page that hosts one data grid and forwards user actions on it to the
 * LoadingViewModel passed in at construction. Callers rebuild the grid through ClearDataGrid,
 * AddColumn and AddColoredColumn, which hand column creation to WPFUtils. A selection of exactly
 * one row and a click on a column header are reported back to the view model. The copy command
 * puts the grid's selection on the clipboard.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using Obdanix.Helper;

using Obdanix.MetaPiping;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Load
{
	public partial class LoadingPage : Page
	{
		public LoadingPage(LoadingViewModel aViewModel)
		{
			InitializeComponent();
			_ViewModel = aViewModel;
		}

		private LoadingViewModel _ViewModel;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TranslateAll()
		{ 
		}
			
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearDataGrid()
		{
			dataGrid.Columns.Clear();
			// Items are cleared directly, which WPF allows only while the grid has no ItemsSource
			// bound.
			dataGrid.Items.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddColumn(string columnName, string bindingName, int width, string format = "")
		{
			WPFUtils.AddDatagridColumn(dataGrid, columnName, bindingName, width, FontWeights.Regular, format);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddColoredColumn(string columnName, string colorName, int width)
		{
			WPFUtils.AddDatagridColoredColumn(dataGrid, columnName, colorName, width);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Empty and multi-row selections are ignored, so the view model hears of a change only
			// when exactly one row is selected.
			if (dataGrid.SelectedItems.Count == 1)
			{
				_ViewModel.LoadingPageRowSelection(dataGrid.SelectedItems[0]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDataGridPreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			DependencyObject originalSource = (DependencyObject)e.OriginalSource;

			// The click may land on a text block or border inside the header, so the loop climbs
			// the visual tree until it reaches a column header or runs out of parents. Clicks on
			// cells end at null and are ignored.
			while ((originalSource != null) && !(originalSource is System.Windows.Controls.Primitives.DataGridColumnHeader))
			{
				originalSource = System.Windows.Media.VisualTreeHelper.GetParent(originalSource);
			}

			if (originalSource != null)
			{
				if (originalSource is System.Windows.Controls.Primitives.DataGridColumnHeader)
				{
					var column = ((System.Windows.Controls.Primitives.DataGridColumnHeader) originalSource).Column;

					if (column != null)
					{
						// This is the column's current display position, which moves if columns
						// are reordered, not the order in which columns were added.
						var colName = column.DisplayIndex;

						_ViewModel.LoadingPageColumnHeaderClick(colName);
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCopyExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			WPFUtils.CopyDatagridSelectionToClipboard(dataGrid);
		}
	}
}
