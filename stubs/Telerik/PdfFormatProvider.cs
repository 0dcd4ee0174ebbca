// Stands in for Telerik's PDF export of flow documents: writes a real PDF through PDFsharp 6.2.4. The layout is
// plain: each section on pages of its size and margins, paragraphs wrapped word by word (bold, italic, size and
// alignment read from the Word properties), tables with their column widths and cell borders, and images at
// their size. Content kept as read from a .docx without being taken apart gives only its text (template drawings
// are not drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Telerik.Windows.Documents.Flow.FormatProviders.Docx;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Shapes;

namespace Telerik.Windows.Documents.Flow.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        private const double PointsPerDip = 0.75;
        private const string FontName = "Arial";

        static PdfFormatProvider()
        {
            try
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            }
            catch (InvalidOperationException)
            {
                // Fonts were resolved before; the setting already in force stays.
            }
        }

        public void Export(RadFlowDocument document, Stream output)
        {
            var pdf = new PdfDocument();
            foreach (var section in document.Sections)
                new SectionWriter(pdf, document, section).Write();
            if (pdf.PageCount == 0)
                pdf.AddPage();
            pdf.Save(output, false);
        }

        /// <summary>One piece of text in one font.</summary>
        private class Piece
        {
            public string Text;
            public XFont Font;
            public double Width;
            public XImage Image;
            public double Height;
        }

        private class Line
        {
            public readonly List<Piece> Pieces = new List<Piece>();
            public double Width;
            public double Height;
        }

        private class SectionWriter
        {
            private readonly PdfDocument _pdf;
            private readonly RadFlowDocument _document;
            private readonly Section _section;
            private readonly double _pageWidth, _pageHeight, _left, _right, _top, _bottom;
            private XGraphics _gfx;
            private double _y;

            public SectionWriter(PdfDocument pdf, RadFlowDocument document, Section section)
            {
                _pdf = pdf;
                _document = document;
                _section = section;
                _pageWidth = section.PageSize.Width * PointsPerDip;
                _pageHeight = section.PageSize.Height * PointsPerDip;
                _left = section.PageMargins.Left * PointsPerDip;
                _right = section.PageMargins.Right * PointsPerDip;
                _top = section.PageMargins.Top * PointsPerDip;
                _bottom = section.PageMargins.Bottom * PointsPerDip;
            }

            public void Write()
            {
                NewPage();
                foreach (var block in _section.Blocks)
                    WriteBlock(block, _left, _pageWidth - _left - _right);
                _gfx.Dispose();
            }

            private void NewPage()
            {
                _gfx?.Dispose();
                var page = _pdf.AddPage();
                page.Width = XUnit.FromPoint(_pageWidth);
                page.Height = XUnit.FromPoint(_pageHeight);
                _gfx = XGraphics.FromPdfPage(page);
                _y = _top;
            }

            private void Reserve(double height)
            {
                if (_y + height > _pageHeight - _bottom && _y > _top)
                    NewPage();
            }

            private void WriteBlock(BlockBase block, double x, double width)
            {
                if (block is Paragraph paragraph)
                {
                    var lines = Layout(paragraph, width);
                    var alignment = Alignment(paragraph);
                    foreach (var line in lines)
                    {
                        Reserve(line.Height);
                        DrawLine(line, x, width, alignment);
                        _y += line.Height;
                    }
                    _y += 4;
                }
                else if (block is Table table)
                {
                    WriteTable(table, x, width);
                    _y += 6;
                }
            }

            private void DrawLine(Line line, double x, double width, string alignment)
            {
                var at = x + (alignment == "center" ? (width - line.Width) / 2 : alignment == "right" || alignment == "end" ? width - line.Width : 0);
                foreach (var piece in line.Pieces)
                {
                    if (piece.Image != null)
                        _gfx.DrawImage(piece.Image, at, _y, piece.Width, piece.Height);
                    else
                        _gfx.DrawString(piece.Text, piece.Font, XBrushes.Black, at, _y + piece.Font.GetHeight() * 0.8);
                    at += piece.Width;
                }
            }

            private void WriteTable(Table table, double x, double width)
            {
                var columns = table.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(0).Max();
                if (columns == 0)
                    return;
                foreach (var row in table.Rows)
                {
                    // Widths come from the cells' preferred widths, shrunk to the space there is; equal shares otherwise.
                    var widths = row.Cells.Select(c => c.PreferredWidth.Value * PointsPerDip).ToList();
                    if (widths.Any(w => w <= 0))
                        widths = row.Cells.Select(c => width / Math.Max(1, row.Cells.Count)).ToList();
                    var scale = Math.Min(1, width / Math.Max(1, widths.Sum()));
                    widths = widths.Select(w => w * scale).ToList();

                    var layouts = row.Cells.Select((cell, i) => cell.Blocks.OfType<Paragraph>()
                        .Select(p => new { p, lines = Layout(p, Math.Max(10, widths[i] - (cell.Padding.Left + cell.Padding.Right) * PointsPerDip)) })
                        .ToList()).ToList();
                    var height = layouts.Select(l => l.Sum(p => p.lines.Sum(line => line.Height) + 2)).DefaultIfEmpty(0).Max() + 4;
                    Reserve(height);
                    var cellX = x;
                    for (var i = 0; i < row.Cells.Count; i++)
                    {
                        var cell = row.Cells[i];
                        _gfx.DrawRectangle(XPens.Black, cellX, _y, widths[i], height);
                        var saved = _y;
                        _y += 2;
                        var inner = cellX + cell.Padding.Left * PointsPerDip;
                        var innerWidth = widths[i] - (cell.Padding.Left + cell.Padding.Right) * PointsPerDip;
                        foreach (var entry in layouts[i])
                        {
                            var alignment = Alignment(entry.p);
                            foreach (var line in entry.lines)
                            {
                                DrawLine(line, inner, innerWidth, alignment);
                                _y += line.Height;
                            }
                            _y += 2;
                        }
                        _y = saved;
                        cellX += widths[i];
                    }
                    _y += height;
                }
            }

            private static string Alignment(Paragraph paragraph)
            {
                var pPr = paragraph.PropertiesXml != null ? XElement.Parse(paragraph.PropertiesXml) : null;
                return (string)pPr?.Element(DocxFormatProvider.W + "jc")?.Attribute(DocxFormatProvider.W + "val") ?? "left";
            }

            /// <summary>Bold, italic and size of a run: its own properties, then its paragraph's style, then 11 pt.</summary>
            private XFont Font(Run run, Paragraph paragraph)
            {
                var sources = new[]
                {
                    run.PropertiesXml,
                    paragraph.StyleId != null ? _document.StyleRepository.GetStyle(paragraph.StyleId)?.Xml : null
                }.Where(x => x != null).Select(x => XElement.Parse(x)).Select(e => e.Name.LocalName == "rPr" ? e : e.Element(DocxFormatProvider.W + "rPr")).Where(e => e != null).ToList();

                bool Flag(string name)
                {
                    var element = sources.Select(s => s.Element(DocxFormatProvider.W + name)).FirstOrDefault(e => e != null);
                    var value = (string)element?.Attribute(DocxFormatProvider.W + "val");
                    return element != null && value != "0" && value != "false";
                }

                var size = sources.Select(s => (string)s.Element(DocxFormatProvider.W + "sz")?.Attribute(DocxFormatProvider.W + "val")).FirstOrDefault(v => v != null);
                var points = double.TryParse(size, NumberStyles.Float, CultureInfo.InvariantCulture, out var halfPoints) ? halfPoints / 2 : 11;
                var style = (Flag("b") ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (Flag("i") ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                return new XFont(FontName, points, style);
            }

            /// <summary>Breaks a paragraph into lines that fit the width, word by word; a newline in a run ends a line.</summary>
            private List<Line> Layout(Paragraph paragraph, double width)
            {
                var lines = new List<Line> { new Line() };
                var defaultFont = new XFont(FontName, 11);

                void Add(Piece piece)
                {
                    var line = lines[lines.Count - 1];
                    if (line.Pieces.Count > 0 && line.Width + piece.Width > width)
                    {
                        line = new Line();
                        lines.Add(line);
                        if (piece.Image == null)
                        {
                            piece.Text = piece.Text.TrimStart();
                            piece.Width = _gfx.MeasureString(piece.Text, piece.Font).Width;
                        }
                    }
                    line.Pieces.Add(piece);
                    line.Width += piece.Width;
                    line.Height = Math.Max(line.Height, piece.Height);
                }

                foreach (var inline in paragraph.Inlines)
                {
                    if (inline is Run run)
                    {
                        var font = Font(run, paragraph);
                        var parts = (run.Text ?? "").Replace("\t", "    ").Replace("\r", "").Split('\n');
                        for (var p = 0; p < parts.Length; p++)
                        {
                            if (p > 0)
                                lines.Add(new Line { Height = font.GetHeight() });
                            foreach (var word in SplitWords(parts[p]))
                                Add(new Piece { Text = word, Font = font, Width = _gfx.MeasureString(word, font).Width, Height = font.GetHeight() });
                        }
                    }
                    else if (inline is RawInline raw)
                    {
                        // Content kept as read gives its visible text (a link's words, a field's last result).
                        var text = string.Concat(XElement.Parse(raw.PropertiesXml).Descendants(DocxFormatProvider.W + "t").Select(t => t.Value));
                        foreach (var word in SplitWords(text))
                            Add(new Piece { Text = word, Font = defaultFont, Width = _gfx.MeasureString(word, defaultFont).Width, Height = defaultFont.GetHeight() });
                    }
                    else if (inline is ImageInline image && image.Image.ImageSource?.Data != null)
                    {
                        XImage picture;
                        try
                        {
                            picture = XImage.FromStream(new MemoryStream(image.Image.ImageSource.Data));
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        var w = image.Image.Size.Width > 0 ? image.Image.Size.Width * PointsPerDip : picture.PointWidth;
                        var h = image.Image.Size.Height > 0 ? image.Image.Size.Height * PointsPerDip : picture.PointHeight;
                        if (w > width)
                        {
                            h *= width / w;
                            w = width;
                        }
                        Add(new Piece { Image = picture, Width = w, Height = h });
                    }
                }
                foreach (var line in lines.Where(l => l.Height == 0))
                    line.Height = defaultFont.GetHeight();
                return lines;
            }

            /// <summary>Words with the spaces before them, so that joined pieces give the text back.</summary>
            private static IEnumerable<string> SplitWords(string text)
            {
                var start = 0;
                for (var i = 1; i <= text.Length; i++)
                {
                    if (i == text.Length || (text[i] == ' ' && text[i - 1] != ' '))
                    {
                        if (i > start)
                            yield return text.Substring(start, i - start);
                        start = i;
                    }
                }
            }
        }
    }
}
