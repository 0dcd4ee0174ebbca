// Stands in for Telerik's flow document model (RadFlowDocument and its sections, paragraphs, runs, tables,
// images and styles, with the editor's find and the element importer): a plain tree of elements that keeps
// each element's Word formatting as the DOCX provider read it, so that a filled template is written back
// with its look.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Telerik.Windows.Documents.Flow.Model.Shapes;
using Telerik.Windows.Documents.Flow.Model.Styles;
using Telerik.Windows.Documents.Flow.Model.TextRanges;

namespace Telerik.Windows.Documents.Flow.Model
{
    public enum ConflictingStylesResolutionMode
    {
        UseTargetStyle,
        RenameSourceStyle
    }

    public abstract class DocumentElementBase
    {
        private RadFlowDocument _document;

        protected DocumentElementBase(RadFlowDocument document)
        {
            _document = document;
        }

        public DocumentElementBase Parent { get; internal set; }

        public virtual RadFlowDocument Document => Parent?.Document ?? _document;

        /// <summary>The element's own Word properties (pPr, rPr, tblPr, trPr, tcPr, sectPr) as read, or null.</summary>
        internal string PropertiesXml { get; set; }

        internal abstract DocumentElementBase CloneTo(RadFlowDocument document);
    }

    /// <summary>Children of one element; adding sets their Parent, removing clears it.</summary>
    public class DocumentElementCollection<T> : Collection<T> where T : DocumentElementBase
    {
        private readonly DocumentElementBase _owner;

        internal DocumentElementCollection(DocumentElementBase owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Parent = null;
            item.Parent = _owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
        }
    }

    public abstract class BlockBase : DocumentElementBase
    {
        protected BlockBase(RadFlowDocument document) : base(document)
        {
        }
    }

    public abstract class InlineBase : DocumentElementBase
    {
        protected InlineBase(RadFlowDocument document) : base(document)
        {
        }

        public Paragraph Paragraph => Parent as Paragraph;
    }

    public abstract class BlockContainerBase : DocumentElementBase
    {
        protected BlockContainerBase(RadFlowDocument document) : base(document)
        {
            Blocks = new DocumentElementCollection<BlockBase>(this);
        }

        public DocumentElementCollection<BlockBase> Blocks { get; }

        protected void CloneBlocksTo(BlockContainerBase target, RadFlowDocument document)
        {
            foreach (var block in Blocks)
                target.Blocks.Add((BlockBase)block.CloneTo(document));
        }
    }

    public class RadFlowDocument : DocumentElementBase
    {
        public RadFlowDocument() : base(null)
        {
            Sections = new DocumentElementCollection<Section>(this);
        }

        public override RadFlowDocument Document => this;

        public DocumentElementCollection<Section> Sections { get; }

        public StyleRepository StyleRepository { get; } = new StyleRepository();

        /// <summary>The .docx package this document was read from; its other parts (headers, numbering, theme) are kept on export.</summary>
        internal byte[] SourcePackage { get; set; }

        internal override DocumentElementBase CloneTo(RadFlowDocument document) => throw new NotSupportedException();

        /// <summary>Every paragraph of the document, in reading order, table cells included.</summary>
        internal IEnumerable<Paragraph> EnumerateParagraphs()
        {
            return Sections.SelectMany(s => Paragraphs(s.Blocks));
        }

        private static IEnumerable<Paragraph> Paragraphs(IEnumerable<BlockBase> blocks)
        {
            foreach (var block in blocks)
            {
                if (block is Paragraph paragraph)
                    yield return paragraph;
                else if (block is Table table)
                    foreach (var inner in table.Rows.SelectMany(r => r.Cells).SelectMany(c => Paragraphs(c.Blocks)))
                        yield return inner;
            }
        }
    }

    public class Padding
    {
        public Padding(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public class Section : BlockContainerBase
    {
        public Section(RadFlowDocument document) : base(document)
        {
        }

        /// <summary>Page size in device-independent pixels (1/96 inch); A4 unless read otherwise.</summary>
        public Size PageSize { get; set; } = new Size(793.7, 1122.5);

        public Padding PageMargins { get; set; } = new Padding(96, 96, 96, 96);

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            var clone = new Section(document) { PageSize = PageSize, PageMargins = PageMargins, PropertiesXml = PropertiesXml };
            CloneBlocksTo(clone, document);
            return clone;
        }
    }

    public class Paragraph : BlockBase
    {
        public Paragraph(RadFlowDocument document) : base(document)
        {
            Inlines = new DocumentElementCollection<InlineBase>(this);
        }

        public DocumentElementCollection<InlineBase> Inlines { get; }

        public string StyleId { get; set; }

        public Paragraph Clone() => (Paragraph)CloneTo(Document);

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            var clone = new Paragraph(document) { StyleId = StyleId, PropertiesXml = PropertiesXml };
            foreach (var inline in Inlines)
                clone.Inlines.Add((InlineBase)inline.CloneTo(document));
            return clone;
        }

        internal string Text => string.Concat(Inlines.OfType<Run>().Select(r => r.Text));
    }

    public class Run : InlineBase
    {
        public Run(RadFlowDocument document) : base(document)
        {
        }

        public string Text { get; set; } = "";

        public string StyleId { get; set; }

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            return new Run(document) { Text = Text, StyleId = StyleId, PropertiesXml = PropertiesXml };
        }
    }

    /// <summary>Inline content read from a .docx that this model does not take apart (fields, drawings, breaks); written back as read.</summary>
    internal class RawInline : InlineBase
    {
        public RawInline(RadFlowDocument document, string xml) : base(document)
        {
            PropertiesXml = xml;
        }

        /// <summary>The document whose package the content was read from; relationship ids in it point there.</summary>
        public RadFlowDocument Origin { get; set; }

        internal override DocumentElementBase CloneTo(RadFlowDocument document) => new RawInline(document, PropertiesXml) { Origin = Origin };
    }

    public class TableWidthUnit
    {
        public TableWidthUnit(double value)
        {
            Value = value;
        }

        /// <summary>Width in device-independent pixels.</summary>
        public double Value { get; }
    }

    public class Table : BlockBase
    {
        public Table(RadFlowDocument document) : base(document)
        {
            Rows = new DocumentElementCollection<TableRow>(this);
        }

        public DocumentElementCollection<TableRow> Rows { get; }

        public string StyleId { get; set; }

        /// <summary>The column grid (tblGrid) as read, or null.</summary>
        internal string GridXml { get; set; }

        public Table Clone() => (Table)CloneTo(Document);

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            var clone = new Table(document) { StyleId = StyleId, PropertiesXml = PropertiesXml, GridXml = GridXml };
            foreach (var row in Rows)
                clone.Rows.Add((TableRow)row.CloneTo(document));
            return clone;
        }
    }

    public class TableRow : DocumentElementBase
    {
        public TableRow(RadFlowDocument document) : base(document)
        {
            Cells = new DocumentElementCollection<TableCell>(this);
        }

        public DocumentElementCollection<TableCell> Cells { get; }

        public Table Table => Parent as Table;

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            var clone = new TableRow(document) { PropertiesXml = PropertiesXml };
            foreach (var cell in Cells)
                clone.Cells.Add((TableCell)cell.CloneTo(document));
            return clone;
        }
    }

    public class TableCell : BlockContainerBase
    {
        public TableCell(RadFlowDocument document) : base(document)
        {
        }

        public TableRow Row => Parent as TableRow;

        public Table Table => Row?.Table;

        public TableWidthUnit PreferredWidth { get; set; } = new TableWidthUnit(0);

        /// <summary>Cell margins in device-independent pixels; Word's default is 0.075 inch at the sides.</summary>
        public Padding Padding { get; set; } = new Padding(7.2, 0, 7.2, 0);

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            var clone = new TableCell(document) { PreferredWidth = PreferredWidth, Padding = Padding, PropertiesXml = PropertiesXml };
            CloneBlocksTo(clone, document);
            return clone;
        }
    }

    /// <summary>Copies elements of one document into another, with the styles they name.</summary>
    public class DocumentElementImporter
    {
        private readonly RadFlowDocument _target;
        private readonly RadFlowDocument _source;
        private readonly ConflictingStylesResolutionMode _mode;
        private readonly Dictionary<string, string> _renamed = new Dictionary<string, string>();

        public DocumentElementImporter(RadFlowDocument targetDocument, RadFlowDocument sourceDocument, ConflictingStylesResolutionMode mode)
        {
            _target = targetDocument;
            _source = sourceDocument;
            _mode = mode;
        }

        public T Import<T>(T element) where T : DocumentElementBase
        {
            var clone = (T)element.CloneTo(_target);
            Visit(clone);
            return clone;
        }

        private void Visit(DocumentElementBase element)
        {
            switch (element)
            {
                case Paragraph p:
                    p.StyleId = ImportStyle(p.StyleId);
                    foreach (var inline in p.Inlines)
                        Visit(inline);
                    break;
                case Run r:
                    r.StyleId = ImportStyle(r.StyleId);
                    break;
                case Table t:
                    t.StyleId = ImportStyle(t.StyleId);
                    foreach (var cell in t.Rows.SelectMany(row => row.Cells))
                        foreach (var block in cell.Blocks)
                            Visit(block);
                    break;
            }
        }

        /// <summary>Brings the named source style into the target; a different target style of the same id keeps its id
        /// and the source one is renamed (RenameSourceStyle) or dropped for the target's (UseTargetStyle).</summary>
        private string ImportStyle(string styleId)
        {
            if (styleId == null)
                return null;
            if (_renamed.TryGetValue(styleId, out var renamed))
                return renamed;
            var style = _source.StyleRepository.GetStyle(styleId);
            if (style == null)
                return styleId;
            var existing = _target.StyleRepository.GetStyle(styleId);
            if (existing == null)
            {
                _target.StyleRepository.Add(style.Clone());
                return styleId;
            }
            if (existing.Xml == style.Xml || _mode == ConflictingStylesResolutionMode.UseTargetStyle)
                return styleId;
            var newId = styleId + "_1";
            for (var i = 2; _target.StyleRepository.Contains(newId); i++)
                newId = styleId + "_" + i;
            var copy = style.Clone();
            copy.Id = newId;
            _target.StyleRepository.Add(copy);
            _renamed[styleId] = newId;
            return newId;
        }
    }
}

namespace Telerik.Windows.Documents.Flow.Model.Styles
{
    /// <summary>A named style; its Word definition is kept as read.</summary>
    public class Style
    {
        public Style(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        /// <summary>The w:style element as read from the .docx, or null.</summary>
        internal string Xml { get; set; }

        public Style Clone() => new Style(Id) { Xml = Xml };
    }

    public class StyleRepository
    {
        private readonly List<Style> _styles = new List<Style>();

        public IEnumerable<Style> Styles => _styles.ToList();

        public bool Contains(string styleId) => GetStyle(styleId) != null;

        public Style GetStyle(string styleId) => _styles.FirstOrDefault(s => s.Id == styleId);

        public void Add(Style style)
        {
            if (Contains(style.Id))
                throw new InvalidOperationException("A style with id '" + style.Id + "' is already in the repository.");
            _styles.Add(style);
        }

        public bool Remove(string styleId) => _styles.RemoveAll(s => s.Id == styleId) > 0;
    }
}

namespace Telerik.Windows.Documents.Flow.Model.TextRanges
{
    /// <summary>One match of a find: the matched text and the runs it lies in.</summary>
    public class FindResult
    {
        internal FindResult(string fullMatchText, IList<Run> runs)
        {
            FullMatchText = fullMatchText;
            Runs = new ReadOnlyCollection<Run>(runs);
        }

        public string FullMatchText { get; }
        public IList<Run> Runs { get; }
    }
}

namespace Telerik.Windows.Documents.Flow.Model.Editing
{
    public class RadFlowDocumentEditor
    {
        public RadFlowDocumentEditor(RadFlowDocument document)
        {
            Document = document;
        }

        public RadFlowDocument Document { get; }

        public IList<FindResult> FindAll(string searchText, bool matchCase, bool matchWholeWord)
        {
            var pattern = Regex.Escape(searchText ?? "");
            if (matchWholeWord)
                pattern = @"\b" + pattern + @"\b";
            return FindAll(new Regex(pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase));
        }

        /// <summary>Matches each paragraph's text (its runs joined) and gives the runs every match touches.</summary>
        public IList<FindResult> FindAll(Regex regex)
        {
            var results = new List<FindResult>();
            foreach (var paragraph in Document.EnumerateParagraphs().ToList())
            {
                var runs = paragraph.Inlines.OfType<Run>().ToList();
                var text = string.Concat(runs.Select(r => r.Text));
                foreach (Match match in regex.Matches(text))
                {
                    if (match.Length == 0)
                        continue;
                    var touched = new List<Run>();
                    var start = 0;
                    foreach (var run in runs)
                    {
                        var end = start + run.Text.Length;
                        if (end > match.Index && start < match.Index + match.Length)
                            touched.Add(run);
                        start = end;
                    }
                    results.Add(new FindResult(match.Value, touched));
                }
            }
            return results;
        }
    }
}

namespace Telerik.Windows.Documents.Media
{
    public class ImageSource
    {
        public ImageSource(Stream stream, string extension)
        {
            using (var copy = new MemoryStream())
            {
                if (stream.CanSeek)
                    stream.Position = 0;
                stream.CopyTo(copy);
                Data = copy.ToArray();
            }
            Extension = (extension ?? "").TrimStart('.').ToLowerInvariant();
        }

        public byte[] Data { get; }
        public string Extension { get; }
    }
}

namespace Telerik.Windows.Documents.Flow.Model.Shapes
{
    public class Image
    {
        public Telerik.Windows.Documents.Media.ImageSource ImageSource { get; set; }

        /// <summary>Shown size in device-independent pixels.</summary>
        public Size Size { get; set; }
    }

    public class ImageInline : InlineBase
    {
        public ImageInline(RadFlowDocument document) : base(document)
        {
        }

        public Image Image { get; } = new Image();

        internal override DocumentElementBase CloneTo(RadFlowDocument document)
        {
            var clone = new ImageInline(document) { PropertiesXml = PropertiesXml };
            clone.Image.ImageSource = Image.ImageSource;
            clone.Image.Size = Image.Size;
            return clone;
        }
    }
}
