// Stands in for Telerik's DOCX format provider: reads and writes real .docx files through the Open XML SDK
// (DocumentFormat.OpenXml). Paragraphs, runs, tables and sections become model elements that keep their Word
// properties; other inline content (fields, drawings, links) is kept as read. On export, a document read from
// a .docx is written into a copy of its own package, so headers, footers, numbering and theme stay.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Shapes;


namespace Telerik.Windows.Documents.Flow.FormatProviders.Docx
{
    public class DocxFormatProvider
    {
        internal static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>Twips (1/1440 inch) to device-independent pixels (1/96 inch).</summary>
        private const double TwipsPerDip = 15;

        public RadFlowDocument Import(Stream input)
        {
            var bytes = ReadAll(input);
            var document = new RadFlowDocument { SourcePackage = bytes };
            using (var package = WordprocessingDocument.Open(new MemoryStream(bytes), false))
            {
                var main = package.MainDocumentPart;
                if (main.StyleDefinitionsPart != null)
                {
                    var styles = Load(main.StyleDefinitionsPart);
                    foreach (var style in styles.Root.Elements(W + "style"))
                    {
                        var id = (string)style.Attribute(W + "styleId");
                        if (id != null && !document.StyleRepository.Contains(id))
                            document.StyleRepository.Add(new Telerik.Windows.Documents.Flow.Model.Styles.Style(id) { Xml = Xml(style) });
                    }
                }
                var body = Load(main).Root.Element(W + "body");
                var section = new Section(document);
                document.Sections.Add(section);
                foreach (var element in body.Elements())
                {
                    if (element.Name == W + "sectPr")
                    {
                        ApplySection(section, element);
                        continue;
                    }
                    var blocks = ReadBlocks(document, element).ToList();
                    if (blocks.Count == 0)
                        continue;
                    foreach (var block in blocks)
                        section.Blocks.Add(block);
                    // A paragraph carrying section properties ends its section.
                    var sectPr = element.Element(W + "pPr")?.Element(W + "sectPr");
                    if (sectPr != null)
                    {
                        ApplySection(section, sectPr);
                        section = new Section(document);
                        document.Sections.Add(section);
                    }
                }
            }
            return document;
        }

        public void Export(RadFlowDocument document, Stream output)
        {
            var buffer = new MemoryStream();
            if (document.SourcePackage != null)
                buffer.Write(document.SourcePackage, 0, document.SourcePackage.Length);
            else
                CreateEmptyPackage(buffer);
            buffer.Position = 0;
            using (var package = WordprocessingDocument.Open(buffer, true))
            using (var writer = new BodyWriter(document, package.MainDocumentPart))
            {
                var main = package.MainDocumentPart;
                var xml = Load(main);
                var body = xml.Root.Element(W + "body");
                body.RemoveNodes();
                var sections = document.Sections.ToList();
                for (var i = 0; i < sections.Count; i++)
                {
                    foreach (var block in sections[i].Blocks)
                        body.Add(writer.Block(block));
                    var sectPr = sections[i].PropertiesXml != null ? XElement.Parse(sections[i].PropertiesXml) : SectionXml(sections[i]);
                    if (i == sections.Count - 1)
                    {
                        body.Add(sectPr);
                        continue;
                    }
                    // A section before the last ends with a paragraph that carries its properties.
                    var end = body.Elements().LastOrDefault();
                    if (end == null || end.Name != W + "p")
                        body.Add(end = new XElement(W + "p"));
                    var pPr = end.Element(W + "pPr");
                    if (pPr == null)
                        end.AddFirst(pPr = new XElement(W + "pPr"));
                    pPr.Add(sectPr);
                }
                if (sections.Count == 0)
                    body.Add(SectionXml(null));
                Save(main, xml);
                WriteStyles(document, main);
            }
            buffer.Position = 0;
            buffer.CopyTo(output);
        }

        private static byte[] ReadAll(Stream input)
        {
            using (var copy = new MemoryStream())
            {
                input.CopyTo(copy);
                return copy.ToArray();
            }
        }

        internal static XDocument Load(OpenXmlPart part)
        {
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                return XDocument.Load(stream);
        }

        private static void Save(OpenXmlPart part, XDocument xml)
        {
            using (var stream = part.GetStream(FileMode.Create, FileAccess.Write))
                xml.Save(stream, SaveOptions.DisableFormatting);
        }

        internal static string Xml(XElement element) => element?.ToString(SaveOptions.DisableFormatting);

        private static void CreateEmptyPackage(Stream stream)
        {
            using (var package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                var main = package.AddMainDocumentPart();
                Save(main, new XDocument(new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "r", RelNs), new XElement(W + "body"))));
                var styles = main.AddNewPart<StyleDefinitionsPart>();
                Save(styles, new XDocument(new XElement(W + "styles", new XAttribute(XNamespace.Xmlns + "w", W.NamespaceName))));
            }
        }

        private static void WriteStyles(RadFlowDocument document, MainDocumentPart main)
        {
            var part = main.StyleDefinitionsPart ?? main.AddNewPart<StyleDefinitionsPart>();
            XDocument xml;
            try
            {
                xml = Load(part);
            }
            catch (System.Xml.XmlException)
            {
                xml = new XDocument(new XElement(W + "styles", new XAttribute(XNamespace.Xmlns + "w", W.NamespaceName)));
            }
            xml.Root.Elements(W + "style").Remove();
            foreach (var style in document.StyleRepository.Styles)
            {
                var element = style.Xml != null
                    ? XElement.Parse(style.Xml)
                    : new XElement(W + "style", new XAttribute(W + "type", "paragraph"), new XElement(W + "name", new XAttribute(W + "val", style.Id)));
                element.SetAttributeValue(W + "styleId", style.Id);
                xml.Root.Add(element);
            }
            Save(part, xml);
        }

        private static double Twips(XElement element, string attribute, double fallback)
        {
            var value = (string)element?.Attribute(W + attribute);
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var twips) ? twips / TwipsPerDip : fallback;
        }

        private static void ApplySection(Section section, XElement sectPr)
        {
            section.PropertiesXml = Xml(sectPr);
            var size = sectPr.Element(W + "pgSz");
            section.PageSize = new Size(Twips(size, "w", section.PageSize.Width), Twips(size, "h", section.PageSize.Height));
            var margins = sectPr.Element(W + "pgMar");
            var old = section.PageMargins;
            section.PageMargins = new Padding(Twips(margins, "left", old.Left), Twips(margins, "top", old.Top),
                Twips(margins, "right", old.Right), Twips(margins, "bottom", old.Bottom));
        }

        private static XElement SectionXml(Section section)
        {
            var size = section?.PageSize ?? new Size(793.7, 1122.5);
            var margins = section?.PageMargins ?? new Padding(96, 96, 96, 96);
            string T(double dip) => ((int)Math.Round(dip * TwipsPerDip)).ToString(CultureInfo.InvariantCulture);
            return new XElement(W + "sectPr",
                new XElement(W + "pgSz", new XAttribute(W + "w", T(size.Width)), new XAttribute(W + "h", T(size.Height))),
                new XElement(W + "pgMar", new XAttribute(W + "top", T(margins.Top)), new XAttribute(W + "right", T(margins.Right)),
                    new XAttribute(W + "bottom", T(margins.Bottom)), new XAttribute(W + "left", T(margins.Left)),
                    new XAttribute(W + "header", "708"), new XAttribute(W + "footer", "708"), new XAttribute(W + "gutter", "0")));
        }

        /// <summary>A paragraph or a table, or the blocks inside a content control; other body content (bookmarks) is skipped.</summary>
        private static IEnumerable<BlockBase> ReadBlocks(RadFlowDocument document, XElement element)
        {
            if (element.Name == W + "p")
                return new BlockBase[] { ReadParagraph(document, element) };
            if (element.Name == W + "tbl")
                return new BlockBase[] { ReadTable(document, element) };
            if (element.Name == W + "sdt")
                return (element.Element(W + "sdtContent")?.Elements() ?? Enumerable.Empty<XElement>()).SelectMany(e => ReadBlocks(document, e));
            return Enumerable.Empty<BlockBase>();
        }

        private static Paragraph ReadParagraph(RadFlowDocument document, XElement p)
        {
            var paragraph = new Paragraph(document);
            var pPr = p.Element(W + "pPr");
            // Section properties belong to the section, not to the paragraph that ends it.
            var own = pPr == null ? null : new XElement(pPr);
            own?.Elements(W + "sectPr").Remove();
            paragraph.PropertiesXml = own != null && (own.HasElements || own.HasAttributes) ? Xml(own) : null;
            paragraph.StyleId = (string)pPr?.Element(W + "pStyle")?.Attribute(W + "val");
            foreach (var child in p.Elements())
            {
                if (child.Name == W + "pPr" || child.Name == W + "proofErr")
                    continue;
                if (child.Name == W + "r")
                    ReadRun(document, paragraph, child);
                else
                    paragraph.Inlines.Add(new RawInline(document, Xml(child)) { Origin = document });
            }
            return paragraph;
        }

        /// <summary>Text, tabs and breaks make Runs; any other run content (drawing, field mark) stays a raw run of its own.</summary>
        private static void ReadRun(RadFlowDocument document, Paragraph paragraph, XElement r)
        {
            var rPr = r.Element(W + "rPr");
            var styleId = (string)rPr?.Element(W + "rStyle")?.Attribute(W + "val");
            var text = new StringBuilder();

            void Flush()
            {
                if (text.Length == 0)
                    return;
                paragraph.Inlines.Add(new Run(document) { Text = text.ToString(), StyleId = styleId, PropertiesXml = Xml(rPr) });
                text.Clear();
            }

            foreach (var child in r.Elements())
            {
                var name = child.Name;
                if (name == W + "rPr")
                    continue;
                if (name == W + "t")
                    text.Append(child.Value);
                else if (name == W + "tab")
                    text.Append('\t');
                else if ((name == W + "br" && child.Attribute(W + "type") == null) || name == W + "cr")
                    text.Append('\n');
                else if (name == W + "noBreakHyphen")
                    text.Append('-');
                else
                {
                    Flush();
                    paragraph.Inlines.Add(new RawInline(document, Xml(new XElement(W + "r", rPr, child))) { Origin = document });
                }
            }
            Flush();
        }

        private static Table ReadTable(RadFlowDocument document, XElement tbl)
        {
            var table = new Table(document);
            var tblPr = tbl.Element(W + "tblPr");
            table.PropertiesXml = Xml(tblPr);
            table.GridXml = Xml(tbl.Element(W + "tblGrid"));
            table.StyleId = (string)tblPr?.Element(W + "tblStyle")?.Attribute(W + "val");
            var grid = tbl.Element(W + "tblGrid")?.Elements(W + "gridCol").Select(c => Twips(c, "w", 0)).ToList() ?? new List<double>();
            var defaults = tblPr?.Element(W + "tblCellMar");
            var defaultPadding = new Padding(Twips(defaults?.Element(W + "left") ?? defaults?.Element(W + "start"), "w", 7.2), 0,
                Twips(defaults?.Element(W + "right") ?? defaults?.Element(W + "end"), "w", 7.2), 0);
            foreach (var tr in tbl.Elements(W + "tr"))
            {
                var row = new TableRow(document) { PropertiesXml = Xml(tr.Element(W + "trPr")) };
                table.Rows.Add(row);
                var column = (int?)tr.Element(W + "trPr")?.Element(W + "gridBefore")?.Attribute(W + "val") ?? 0;
                foreach (var tc in tr.Elements(W + "tc"))
                {
                    var tcPr = tc.Element(W + "tcPr");
                    var span = (int?)tcPr?.Element(W + "gridSpan")?.Attribute(W + "val") ?? 1;
                    var width = tcPr?.Element(W + "tcW");
                    var gridWidth = grid.Skip(column).Take(span).Sum();
                    var margins = tcPr?.Element(W + "tcMar");
                    var cell = new TableCell(document)
                    {
                        PropertiesXml = Xml(tcPr),
                        PreferredWidth = new TableWidthUnit((string)width?.Attribute(W + "type") == "dxa" ? Twips(width, "w", gridWidth) : gridWidth),
                        Padding = new Padding(Twips(margins?.Element(W + "left") ?? margins?.Element(W + "start"), "w", defaultPadding.Left), 0,
                            Twips(margins?.Element(W + "right") ?? margins?.Element(W + "end"), "w", defaultPadding.Right), 0)
                    };
                    row.Cells.Add(cell);
                    foreach (var block in tc.Elements().SelectMany(child => ReadBlocks(document, child)).ToList())
                        cell.Blocks.Add(block);
                    column += span;
                }
            }
            return table;
        }

        /// <summary>Writes model elements as WordprocessingML into one package, adding the image parts they need.</summary>
        private class BodyWriter : IDisposable
        {
            private readonly RadFlowDocument _document;
            private readonly MainDocumentPart _main;
            private readonly Dictionary<RadFlowDocument, WordprocessingDocument> _origins = new Dictionary<RadFlowDocument, WordprocessingDocument>();
            private int _drawingId = 1000;

            public BodyWriter(RadFlowDocument document, MainDocumentPart main)
            {
                _document = document;
                _main = main;
            }

            public void Dispose()
            {
                foreach (var package in _origins.Values)
                    package.Dispose();
            }

            public XElement Block(BlockBase block)
            {
                switch (block)
                {
                    case Paragraph paragraph:
                        return Paragraph(paragraph);
                    case Table table:
                        return Table(table);
                    default:
                        return new XElement(W + "p");
                }
            }

            private static XElement Properties(string xml, XName name) => xml != null ? XElement.Parse(xml) : new XElement(name);

            /// <summary>Sets (or clears) the style reference inside a properties element; Word wants it first.</summary>
            private static XElement WithStyle(XElement properties, XName styleName, string styleId)
            {
                properties.Elements(styleName).Remove();
                if (styleId != null)
                    properties.AddFirst(new XElement(styleName, new XAttribute(W + "val", styleId)));
                return properties;
            }

            private XElement Paragraph(Paragraph paragraph)
            {
                var p = new XElement(W + "p");
                var pPr = WithStyle(Properties(paragraph.PropertiesXml, W + "pPr"), W + "pStyle", paragraph.StyleId);
                if (pPr.HasElements || pPr.HasAttributes)
                    p.Add(pPr);
                foreach (var inline in paragraph.Inlines)
                {
                    switch (inline)
                    {
                        case Run run:
                            p.Add(Run(run));
                            break;
                        case ImageInline image:
                            var drawing = Image(image);
                            if (drawing != null)
                                p.Add(drawing);
                            break;
                        case RawInline raw:
                            var element = Raw(raw);
                            if (element != null)
                                p.Add(element);
                            break;
                    }
                }
                return p;
            }

            private static XElement Run(Run run)
            {
                var r = new XElement(W + "r");
                var rPr = WithStyle(Properties(run.PropertiesXml, W + "rPr"), W + "rStyle", run.StyleId);
                if (rPr.HasElements)
                    r.Add(rPr);
                var text = new StringBuilder();

                void Flush()
                {
                    if (text.Length == 0)
                        return;
                    r.Add(new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text.ToString()));
                    text.Clear();
                }

                foreach (var c in run.Text ?? "")
                {
                    if (c == '\t')
                    {
                        Flush();
                        r.Add(new XElement(W + "tab"));
                    }
                    else if (c == '\n' || c == '\v')
                    {
                        Flush();
                        r.Add(new XElement(W + "br"));
                    }
                    else if (c != '\r')
                        text.Append(c);
                }
                Flush();
                return r;
            }

            private XElement Table(Table table)
            {
                var tbl = new XElement(W + "tbl");
                var tblPr = WithStyle(Properties(table.PropertiesXml, W + "tblPr"), W + "tblStyle", table.StyleId);
                if (!tblPr.HasElements)
                    tblPr.Add(new XElement(W + "tblW", new XAttribute(W + "w", "0"), new XAttribute(W + "type", "auto")));
                tbl.Add(tblPr);
                if (table.GridXml != null)
                    tbl.Add(XElement.Parse(table.GridXml));
                else
                {
                    var first = table.Rows.FirstOrDefault();
                    tbl.Add(new XElement(W + "tblGrid", (first?.Cells ?? Enumerable.Empty<TableCell>()).Select(c =>
                        new XElement(W + "gridCol", new XAttribute(W + "w", ((int)(c.PreferredWidth.Value > 0 ? c.PreferredWidth.Value * TwipsPerDip : 2000)).ToString(CultureInfo.InvariantCulture))))));
                }
                foreach (var row in table.Rows)
                {
                    var tr = new XElement(W + "tr");
                    if (row.PropertiesXml != null)
                        tr.Add(XElement.Parse(row.PropertiesXml));
                    foreach (var cell in row.Cells)
                    {
                        var tc = new XElement(W + "tc");
                        if (cell.PropertiesXml != null)
                            tc.Add(XElement.Parse(cell.PropertiesXml));
                        foreach (var block in cell.Blocks)
                            tc.Add(Block(block));
                        // A cell must end with a paragraph.
                        if (!(cell.Blocks.LastOrDefault() is Paragraph))
                            tc.Add(new XElement(W + "p"));
                        tr.Add(tc);
                    }
                    tbl.Add(tr);
                }
                return tbl;
            }

            private XElement Image(ImageInline image)
            {
                var data = image.Image.ImageSource?.Data;
                if (data == null || data.Length == 0)
                    return null;
                var part = _main.AddImagePart(ImageType(data));
                using (var stream = new MemoryStream(data))
                    part.FeedData(stream);
                var relationshipId = _main.GetIdOfPart(part);
                var size = image.Image.Size.IsEmpty || image.Image.Size.Width <= 0 ? new Size(400, 300) : image.Image.Size;
                var cx = ((long)(size.Width * 9525)).ToString(CultureInfo.InvariantCulture);
                var cy = ((long)(size.Height * 9525)).ToString(CultureInfo.InvariantCulture);
                var id = (++_drawingId).ToString(CultureInfo.InvariantCulture);
                XNamespace wp = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
                XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
                XNamespace pic = "http://schemas.openxmlformats.org/drawingml/2006/picture";
                XNamespace rel = RelNs;
                return new XElement(W + "r", new XElement(W + "drawing",
                    new XElement(wp + "inline", new XAttribute("distT", 0), new XAttribute("distB", 0), new XAttribute("distL", 0), new XAttribute("distR", 0),
                        new XElement(wp + "extent", new XAttribute("cx", cx), new XAttribute("cy", cy)),
                        new XElement(wp + "docPr", new XAttribute("id", id), new XAttribute("name", "Picture " + id)),
                        new XElement(a + "graphic",
                            new XElement(a + "graphicData", new XAttribute("uri", pic.NamespaceName),
                                new XElement(pic + "pic",
                                    new XElement(pic + "nvPicPr",
                                        new XElement(pic + "cNvPr", new XAttribute("id", 0), new XAttribute("name", "image" + id)),
                                        new XElement(pic + "cNvPicPr")),
                                    new XElement(pic + "blipFill",
                                        new XElement(a + "blip", new XAttribute(rel + "embed", relationshipId)),
                                        new XElement(a + "stretch", new XElement(a + "fillRect"))),
                                    new XElement(pic + "spPr",
                                        new XElement(a + "xfrm",
                                            new XElement(a + "off", new XAttribute("x", 0), new XAttribute("y", 0)),
                                            new XElement(a + "ext", new XAttribute("cx", cx), new XAttribute("cy", cy))),
                                        new XElement(a + "prstGeom", new XAttribute("prst", "rect"), new XElement(a + "avLst")))))))));
            }

            private static PartTypeInfo ImageType(byte[] data)
            {
                if (data.Length > 3 && data[0] == 0x89 && data[1] == 0x50)
                    return ImagePartType.Png;
                if (data.Length > 3 && data[0] == 0x47 && data[1] == 0x49)
                    return ImagePartType.Gif;
                if (data.Length > 3 && data[0] == 0x42 && data[1] == 0x4D)
                    return ImagePartType.Bmp;
                return ImagePartType.Jpeg;
            }

            /// <summary>Raw content comes back as read. When it came from another package, the images it names are
            /// copied into this one; other relationships can't follow it, and such content is left out.</summary>
            private XElement Raw(RawInline raw)
            {
                var element = XElement.Parse(raw.PropertiesXml);
                var origin = raw.Origin;
                if (origin == null || origin == _document || origin.SourcePackage == _document.SourcePackage)
                    return element;
                XNamespace rel = RelNs;
                foreach (var attribute in element.DescendantsAndSelf().Attributes().Where(x => x.Name.Namespace == rel).ToList())
                {
                    if (attribute.Name.LocalName != "embed" || origin.SourcePackage == null)
                        return null;
                    if (!_origins.TryGetValue(origin, out var package))
                        _origins[origin] = package = WordprocessingDocument.Open(new MemoryStream(origin.SourcePackage), false);
                    if (!package.MainDocumentPart.TryGetPartById(attribute.Value, out var found) || !(found is ImagePart source))
                        return null;
                    var part = _main.AddImagePart(source.ContentType);
                    using (var stream = source.GetStream(FileMode.Open, FileAccess.Read))
                        part.FeedData(stream);
                    attribute.Value = _main.GetIdOfPart(part);
                }
                return element;
            }
        }
    }
}
