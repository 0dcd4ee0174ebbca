using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obdanix.Helper
{
    /// <summary>
    /// Prints a flow document page by page with the title in a header band and the page number in a
    /// footer band (ResultFilePage and MetalEditorPage print through it).
    /// </summary>
    public class HeaderedFlowDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator m_Paginator;
        private readonly string m_Title;
        private readonly double m_HeaderHeight;
        private readonly double m_FooterHeight;

        public HeaderedFlowDocumentPaginator(FlowDocument aDocument, string aTitle, double aHeaderHeight, double aFooterHeight)
        {
            m_Paginator = ((IDocumentPaginatorSource)aDocument).DocumentPaginator;
            m_Title = aTitle;
            m_HeaderHeight = aHeaderHeight;
            m_FooterHeight = aFooterHeight;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage page = m_Paginator.GetPage(pageNumber);
            ContainerVisual visual = new ContainerVisual();
            DrawingVisual bands = new DrawingVisual();
            using (DrawingContext context = bands.RenderOpen())
            {
                Typeface typeface = new Typeface("Arial");
                context.DrawText(Text(m_Title, typeface), new Point(60, m_HeaderHeight / 2));
                context.DrawText(Text((pageNumber + 1).ToString(CultureInfo.InvariantCulture), typeface),
                    new Point(page.Size.Width / 2, page.Size.Height - m_FooterHeight / 2));
            }
            visual.Children.Add(page.Visual);
            visual.Children.Add(bands);
            return new DocumentPage(visual, page.Size, page.BleedBox, page.ContentBox);
        }

        private static FormattedText Text(string aText, Typeface aTypeface)
        {
#pragma warning disable CS0618
            return new FormattedText(aText ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, aTypeface, 10, Brushes.Black);
#pragma warning restore CS0618
        }

        public override bool IsPageCountValid => m_Paginator.IsPageCountValid;

        public override int PageCount => m_Paginator.PageCount;

        public override Size PageSize { get => m_Paginator.PageSize; set => m_Paginator.PageSize = value; }

        public override IDocumentPaginatorSource Source => m_Paginator.Source;
    }
}
