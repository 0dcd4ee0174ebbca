/*
 * Handles mouse input and column styling for the input-data DataGrid. A left-button release is
 * traced up the visual tree to the column header it landed in, and that header's display index
 * goes to the header-click handler. Overlay drawing is passed on to the measure page.
 */
namespace Obdanix.MetaPiping.Revision
{
    using Obdanix.Helper;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// InputData ViewModel class of DataGrid
    /// </summary>
    public partial class InputDataViewModel
    {
        public void AddColoredColumn(string columnName, string colorName, int width)
        {
            WPFUtils.AddDatagridColoredColumn(dataGrid, columnName, colorName, width);
        }

        public void PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = (DependencyObject)e.OriginalSource;

            // Walks parents from the element actually hit; a click inside a cell never meets a
            // header, so the loop ends with null.
            while (!(obj is System.Windows.Controls.Primitives.DataGridColumnHeader) &&
                    obj != null)
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            if (obj is System.Windows.Controls.Primitives.DataGridColumnHeader)
            {
                System.Windows.Controls.Primitives.DataGridColumnHeader columnHeader =
                    obj as System.Windows.Controls.Primitives.DataGridColumnHeader;

                // DisplayIndex is the column's current on-screen position, which shifts if the
                // user reorders columns.
                int column = columnHeader.Column.DisplayIndex;

                ColumnHeaderClick(column);
            }
        }

        public void ColumnHeaderClick(int column)
        {
            if (m_ReviewDataType == ReviewDataType.EndConditions)
            {
                return;
            }
        }

        public void DrawOverlay(object aScene)
        {
            m_MeasurePage.DrawOverlay(aScene, drawController);
        }

        private bool HasCalculationCode(Obdanix.MetaPiping.Core.CodeEditionsDef edition)
        {
            // The cast requires the model's calculation code to be a BaseCode, otherwise it throws
            // InvalidCastException.
            return edition.Code == ((Obdanix.MetaPiping.Core.BaseCode)m_Model.CalculationCode).Code;
        }

        private bool IsCalculationCodeEdition(Obdanix.MetaPiping.Core.CodeEditionsDef edition)
        {
            return edition.Code == ((Obdanix.MetaPiping.Core.BaseCode)m_Model.CalculationCode).Code;
        }
    }
}
