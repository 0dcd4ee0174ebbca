using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obdanix.Helper
{
    /// <summary>
    /// Prints a flow document with a header line (a title and the page number) in the top margin
    /// of every page.
    /// </summary>
    public class HeaderedFlowDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator m_Paginator;
        private readonly string m_Header;
        private readonly double m_Left;
        private readonly double m_Top;

        public HeaderedFlowDocumentPaginator(FlowDocument aDocument, string aHeader, double aLeft, double aTop)
        {
            m_Paginator = ((IDocumentPaginatorSource)aDocument).DocumentPaginator;
            m_Header = aHeader;
            m_Left = aLeft;
            m_Top = aTop;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage page = m_Paginator.GetPage(pageNumber);
            DrawingVisual header = new DrawingVisual();
            using (DrawingContext context = header.RenderOpen())
            {
                FormattedText text = new FormattedText(m_Header + "    " + (pageNumber + 1), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Courier New"), 10, Brushes.Black);
                context.DrawText(text, new Point(m_Left, m_Top - text.Height));
            }
            ContainerVisual visual = new ContainerVisual();
            visual.Children.Add(page.Visual);
            visual.Children.Add(header);
            return new DocumentPage(visual, page.Size, page.BleedBox, page.ContentBox);
        }

        public override bool IsPageCountValid => m_Paginator.IsPageCountValid;

        public override int PageCount => m_Paginator.PageCount;

        public override Size PageSize
        {
            get { return m_Paginator.PageSize; }
            set { m_Paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source => m_Paginator.Source;
    }
}
