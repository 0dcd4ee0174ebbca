/*
 * A WPF results page that forwards a single newly selected data-grid row to the shared analysis
 * view model and copies the grid selection to the clipboard, plus plain data holders for cases and
 * result rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Analysis
{
  public partial class ResultPage : Page
  {
    public ResultPage(AnalysisViewModel aViewModel)
    {
      InitializeComponent();
      m_ViewModel = aViewModel;
    }

    private AnalysisViewModel m_ViewModel;

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only acts when exactly one row was added, so pure deselections and multi-row additions are
      // not passed on.
      if (e.AddedItems.Count == 1)
      {
        m_ViewModel.ResultPageRowSelection(e.AddedItems[0]);
      }
    }

    private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Delegates to a helper, passing the page's grid.
      WPFUtils.CopyDatagridSelectionToClipboard(dataGrid);
    }
  }

  public class CaseComponent
  {
    public int Id { get; set; }

    public string Title { get; set; }
  }

  public class RowDataItem
  {
    public string Name { get; set; }

    public string Text { get; set; }

    public string Text2 { get; set; }

    public SolidColorBrush Brush { get; set; }

    /// <summary>
    /// Per-row numeric values.
    /// </summary>
    public IList<double> Values { get; set; }

    public MetaPiping.Core.PSObject Item;
  }
}
