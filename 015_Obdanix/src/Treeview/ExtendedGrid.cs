using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
namespace Obdanix.Treeview
{
    /// <summary>
    /// Grid that can draw gray one-pixel separator lines for its columns and rows.
    /// </summary>
    public class ExtendedGrid : Grid
    {
        private bool m_ShowVerticalLines;

        private bool m_ShowHorizontalLines;

        public bool ShowVerticalLines
        {
            get { return m_ShowVerticalLines; }
            // InvalidateVisual is needed because these flags are plain fields, not dependency
            // properties that would trigger a redraw.
            set { m_ShowVerticalLines = value; InvalidateVisual(); }
        }
        public bool ShowHorizontalLines
        {
            get
            {
                return m_ShowHorizontalLines;
            }
            set { m_ShowHorizontalLines = value; InvalidateVisual(); }
        }
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Pen pen = new Pen(Brushes.Gray, 1);

            // Each line is placed at that column's right edge (its offset plus its width) plus the
            // left margin, so with two columns of 30 and 200 and a margin of 0 the lines are at
            // x=30 and x=230.
            if (ShowVerticalLines)
                foreach (ColumnDefinition columnDefinition in ColumnDefinitions)
                    dc.DrawLine(pen, new Point((columnDefinition.Offset + columnDefinition.ActualWidth + Margin.Left) * 1, 0), new Point((columnDefinition.Offset + columnDefinition.ActualWidth + Margin.Left) * 1, this.ActualHeight));

            if (ShowHorizontalLines)
                foreach (RowDefinition rowDefinition in RowDefinitions)
                    dc.DrawLine(pen, new Point(0, (rowDefinition.Offset + rowDefinition.ActualHeight + Margin.Top) * 1), new Point(this.ActualWidth, (rowDefinition.Offset + rowDefinition.ActualHeight + Margin.Top) * 1));
        }
    }
}
