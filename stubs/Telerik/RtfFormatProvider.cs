// Stands in for Telerik's RTF and DOC format providers. No served package reads or writes RTF or the binary
// Word 97-2003 .doc format into a document model, so: RTF is read through WPF's own RTF reader (a FlowDocument
// on an STA thread) and turned into the flow model; RTF is written by a small writer here (paragraphs, bold,
// italic, size, alignment, tables, images). A .doc is written as RTF, which Word opens; a .doc that is really
// RTF or .docx is read as such, and a binary Word 97-2003 file is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Telerik.Windows.Documents.Flow.FormatProviders.Docx;
using Telerik.Windows.Documents.Flow.FormatProviders.Rtf;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Shapes;
using Wpf = System.Windows.Documents;

namespace Telerik.Windows.Documents.Flow.FormatProviders.Rtf
{
    public class RtfFormatProvider
    {
        private static readonly XNamespace W = DocxFormatProvider.W;

        public RadFlowDocument Import(Stream input)
        {
            var bytes = new MemoryStream();
            input.CopyTo(bytes);
            bytes.Position = 0;
            RadFlowDocument result = null;
            Exception error = null;

            void Read()
            {
                try
                {
                    var flow = new Wpf.FlowDocument();
                    new Wpf.TextRange(flow.ContentStart, flow.ContentEnd).Load(bytes, DataFormats.Rtf);
                    result = new RadFlowDocument();
                    var section = new Section(result) { PageSize = new Size(flow.PageWidth > 0 ? flow.PageWidth : 793.7, flow.PageHeight > 0 ? flow.PageHeight : 1122.5) };
                    result.Sections.Add(section);
                    foreach (var block in flow.Blocks)
                        AddBlocks(result, section.Blocks, block);
                }
                catch (Exception e)
                {
                    error = e;
                }
            }

            // WPF's document classes need a single-threaded apartment.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                Read();
            else
            {
                var thread = new Thread(Read);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            if (error != null)
                throw new InvalidDataException("The RTF could not be read: " + error.Message, error);
            return result;
        }

        public void Export(RadFlowDocument document, Stream output)
        {
            var bytes = Encoding.ASCII.GetBytes(new RtfWriter(document).Write());
            output.Write(bytes, 0, bytes.Length);
        }

        private static void AddBlocks(RadFlowDocument document, IList<BlockBase> target, Wpf.Block block)
        {
            switch (block)
            {
                case Wpf.Paragraph paragraph:
                    target.Add(ReadParagraph(document, paragraph.Inlines, paragraph.TextAlignment, null));
                    break;
                case Wpf.List list:
                    var number = list.StartIndex;
                    foreach (var item in list.ListItems)
                    {
                        var prefix = list.MarkerStyle == System.Windows.TextMarkerStyle.Decimal ? (number++).ToString(CultureInfo.InvariantCulture) + ". " : "\u2022 ";
                        foreach (var inner in item.Blocks)
                        {
                            if (inner is Wpf.Paragraph p)
                            {
                                target.Add(ReadParagraph(document, p.Inlines, p.TextAlignment, prefix));
                                prefix = null;
                            }
                            else
                                AddBlocks(document, target, inner);
                        }
                    }
                    break;
                case Wpf.Section section:
                    foreach (var inner in section.Blocks)
                        AddBlocks(document, target, inner);
                    break;
                case Wpf.Table table:
                    var result = new Table(document);
                    target.Add(result);
                    foreach (var row in table.RowGroups.SelectMany(g => g.Rows))
                    {
                        var tableRow = new TableRow(document);
                        result.Rows.Add(tableRow);
                        var column = 0;
                        foreach (var cell in row.Cells)
                        {
                            var width = Enumerable.Range(column, cell.ColumnSpan)
                                .Where(i => i < table.Columns.Count && table.Columns[i].Width.IsAbsolute)
                                .Sum(i => table.Columns[i].Width.Value);
                            column += cell.ColumnSpan;
                            var tableCell = new TableCell(document) { PreferredWidth = new TableWidthUnit(width) };
                            tableRow.Cells.Add(tableCell);
                            foreach (var inner in cell.Blocks)
                                AddBlocks(document, tableCell.Blocks, inner);
                        }
                    }
                    break;
            }
        }

        private static Paragraph ReadParagraph(RadFlowDocument document, Wpf.InlineCollection inlines, TextAlignment alignment, string prefix)
        {
            var paragraph = new Paragraph(document);
            var jc = alignment == TextAlignment.Center ? "center" : alignment == TextAlignment.Right ? "right" : alignment == TextAlignment.Justify ? "both" : null;
            if (jc != null)
                paragraph.PropertiesXml = new XElement(W + "pPr", new XElement(W + "jc", new XAttribute(W + "val", jc))).ToString(SaveOptions.DisableFormatting);
            if (prefix != null)
                paragraph.Inlines.Add(new Run(document) { Text = prefix });
            AddInlines(document, paragraph, inlines);
            return paragraph;
        }

        private static void AddInlines(RadFlowDocument document, Paragraph paragraph, IEnumerable<Wpf.Inline> inlines)
        {
            foreach (var inline in inlines)
            {
                switch (inline)
                {
                    case Wpf.Run run:
                        paragraph.Inlines.Add(new Run(document) { Text = run.Text, PropertiesXml = RunProperties(run) });
                        break;
                    case Wpf.LineBreak _:
                        paragraph.Inlines.Add(new Run(document) { Text = "\n" });
                        break;
                    case Wpf.Span span:
                        AddInlines(document, paragraph, span.Inlines);
                        break;
                }
            }
        }

        private static string RunProperties(Wpf.TextElement run)
        {
            var rPr = new XElement(W + "rPr");
            if (run.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight())
                rPr.Add(new XElement(W + "b"));
            if (run.FontStyle == FontStyles.Italic)
                rPr.Add(new XElement(W + "i"));
            // DIPs to half-points.
            rPr.Add(new XElement(W + "sz", new XAttribute(W + "val", ((int)Math.Round(run.FontSize * 1.5)).ToString(CultureInfo.InvariantCulture))));
            return rPr.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>Writes the flow model as RTF.</summary>
    internal class RtfWriter
    {
        private static readonly XNamespace W = DocxFormatProvider.W;
        private readonly RadFlowDocument _document;
        private readonly StringBuilder _rtf = new StringBuilder();

        public RtfWriter(RadFlowDocument document)
        {
            _document = document;
        }

        private static string Twips(double dip) => ((int)Math.Round(dip * 15)).ToString(CultureInfo.InvariantCulture);

        public string Write()
        {
            _rtf.Append(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}");
            var sections = _document.Sections.ToList();
            for (var i = 0; i < sections.Count; i++)
            {
                var s = sections[i];
                if (i > 0)
                    _rtf.Append(@"\sect\sectd");
                _rtf.Append(@"\paperw").Append(Twips(s.PageSize.Width)).Append(@"\paperh").Append(Twips(s.PageSize.Height))
                    .Append(@"\margl").Append(Twips(s.PageMargins.Left)).Append(@"\margr").Append(Twips(s.PageMargins.Right))
                    .Append(@"\margt").Append(Twips(s.PageMargins.Top)).Append(@"\margb").Append(Twips(s.PageMargins.Bottom)).Append('\n');
                foreach (var block in s.Blocks)
                    Block(block, false);
            }
            _rtf.Append('}');
            return _rtf.ToString();
        }

        private void Block(BlockBase block, bool inTable)
        {
            if (block is Paragraph paragraph)
            {
                Paragraph(paragraph, inTable);
                _rtf.Append(inTable ? " " : "\\par\n");
            }
            else if (block is Table table)
            {
                foreach (var row in table.Rows)
                {
                    _rtf.Append(@"\trowd\trgaph108");
                    double right = 0;
                    foreach (var cell in row.Cells)
                    {
                        right += cell.PreferredWidth.Value > 0 ? cell.PreferredWidth.Value : 120;
                        _rtf.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(Twips(right));
                    }
                    _rtf.Append('\n');
                    foreach (var cell in row.Cells)
                    {
                        var blocks = cell.Blocks.ToList();
                        for (var i = 0; i < blocks.Count; i++)
                        {
                            // Paragraphs of one cell are joined by line breaks; a table in a cell gives its text.
                            if (i > 0)
                                _rtf.Append(@"\line ");
                            if (blocks[i] is Paragraph p)
                                Paragraph(p, true);
                            else if (blocks[i] is Table inner)
                                foreach (var text in inner.Rows.SelectMany(r => r.Cells).SelectMany(c => c.Blocks.OfType<Paragraph>()))
                                    Text(text.Text + " ");
                        }
                        _rtf.Append(@"\cell ");
                    }
                    _rtf.Append("\\row\n");
                }
                _rtf.Append(@"\pard\par").Append('\n');
            }
        }

        private void Paragraph(Paragraph paragraph, bool inTable)
        {
            _rtf.Append(@"\pard").Append(inTable ? @"\intbl" : "");
            var pPr = paragraph.PropertiesXml != null ? XElement.Parse(paragraph.PropertiesXml) : null;
            switch ((string)pPr?.Element(W + "jc")?.Attribute(W + "val"))
            {
                case "center":
                    _rtf.Append(@"\qc");
                    break;
                case "right":
                case "end":
                    _rtf.Append(@"\qr");
                    break;
                case "both":
                    _rtf.Append(@"\qj");
                    break;
            }
            _rtf.Append(' ');
            foreach (var inline in paragraph.Inlines)
            {
                if (inline is Run run)
                {
                    var rPr = run.PropertiesXml != null ? XElement.Parse(run.PropertiesXml) : null;
                    _rtf.Append('{');
                    if (rPr?.Element(W + "b") != null)
                        _rtf.Append(@"\b");
                    if (rPr?.Element(W + "i") != null)
                        _rtf.Append(@"\i");
                    var size = (string)rPr?.Element(W + "sz")?.Attribute(W + "val");
                    if (size != null)
                        _rtf.Append(@"\fs").Append(size);
                    if (_rtf[_rtf.Length - 1] != '{')
                        _rtf.Append(' ');
                    Text(run.Text);
                    _rtf.Append('}');
                }
                else if (inline is ImageInline image && image.Image.ImageSource?.Data != null)
                {
                    var data = image.Image.ImageSource.Data;
                    var png = data.Length > 1 && data[0] == 0x89 && data[1] == 0x50;
                    _rtf.Append(@"{\pict").Append(png ? @"\pngblip" : @"\jpegblip")
                        .Append(@"\picwgoal").Append(Twips(image.Image.Size.Width)).Append(@"\pichgoal").Append(Twips(image.Image.Size.Height)).Append('\n');
                    for (var i = 0; i < data.Length; i++)
                    {
                        _rtf.Append(data[i].ToString("x2"));
                        if (i % 64 == 63)
                            _rtf.Append('\n');
                    }
                    _rtf.Append('}');
                }
            }
        }

        private void Text(string text)
        {
            foreach (var c in text ?? "")
            {
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        _rtf.Append('\\').Append(c);
                        break;
                    case '\t':
                        _rtf.Append(@"\tab ");
                        break;
                    case '\n':
                    case '\v':
                        _rtf.Append(@"\line ");
                        break;
                    case '\r':
                        break;
                    default:
                        if (c < 128)
                            _rtf.Append(c);
                        else
                            _rtf.Append(@"\u").Append(((int)(short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        break;
                }
            }
        }
    }
}

namespace Telerik.Windows.Documents.Flow.FormatProviders.Doc
{
    public class DocFormatProvider
    {
        /// <summary>Reads a .doc that holds RTF or .docx content; a binary Word 97-2003 file can't be read here.</summary>
        public RadFlowDocument Import(Stream input)
        {
            var bytes = new MemoryStream();
            input.CopyTo(bytes);
            var data = bytes.ToArray();
            if (data.Length > 4 && data[0] == (byte)'{' && data[1] == (byte)'\\' && data[2] == (byte)'r')
                return new RtfFormatProvider().Import(new MemoryStream(data));
            if (data.Length > 2 && data[0] == (byte)'P' && data[1] == (byte)'K')
                return new DocxFormatProvider().Import(new MemoryStream(data));
            throw new NotSupportedException("Binary Word 97-2003 documents can't be read; save the file as .docx or .rtf.");
        }

        /// <summary>Writes the document as RTF, which Word opens as a .doc.</summary>
        public void Export(RadFlowDocument document, Stream output)
        {
            new RtfFormatProvider().Export(document, output);
        }
    }
}
