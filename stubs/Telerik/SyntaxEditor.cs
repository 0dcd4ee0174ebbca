// Stands in for Telerik's WPF syntax editor (RadSyntaxEditor): a plain TextBox underneath, with the document,
// caret, selection, find, zoom, text-change and key events, tagger registry and completion list that the
// callers use. Taggers and text format definitions are kept and run, but a TextBox shows no colours.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Telerik.Windows.Controls.SyntaxEditor.UI.IntelliPrompt.Completion;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace Telerik.Windows.SyntaxEditor.Core.Text
{
    public struct Span
    {
        public Span(int start, int length)
        {
            Start = start;
            Length = length;
        }

        public int Start { get; }
        public int Length { get; }
        public int End => Start + Length;

        public static Span FromBounds(int start, int end) => new Span(start, end - start);
    }

    public class TextContentChangedEventArgs : EventArgs
    {
        public TextContentChangedEventArgs(TextSnapshot before, TextSnapshot after)
        {
            Before = before;
            After = after;
        }

        public TextSnapshot Before { get; }
        public TextSnapshot After { get; }
    }

    public class TextSnapshotLine
    {
        private readonly string _text;

        internal TextSnapshotLine(int lineNumber, int start, string text)
        {
            LineNumber = lineNumber;
            Start = start;
            _text = text;
        }

        public int LineNumber { get; }
        public int Start { get; }

        public string GetText() => _text;
    }

    /// <summary>An unchanging view of the document's text.</summary>
    public class TextSnapshot
    {
        public TextSnapshot(string text)
        {
            Text = text ?? "";
            var lines = new List<TextSnapshotLine>();
            var start = 0;
            var parts = Text.Split('\n');
            for (var i = 0; i < parts.Length; i++)
            {
                lines.Add(new TextSnapshotLine(i, start, parts[i].TrimEnd('\r')));
                start += parts[i].Length + 1;
            }
            Lines = lines.AsReadOnly();
        }

        public string Text { get; }
        public IEnumerable<TextSnapshotLine> Lines { get; }
    }

    public class TextDocument
    {
        private string _text;

        public TextDocument() : this("")
        {
        }

        public TextDocument(string text)
        {
            _text = text ?? "";
        }

        public TextDocument(TextReader reader) : this(reader.ReadToEnd())
        {
        }

        public event EventHandler<TextContentChangedEventArgs> TextContentChanged;

        public TextSnapshot CurrentSnapshot => new TextSnapshot(_text);

        internal string Text
        {
            get => _text;
            set
            {
                if (value == _text)
                    return;
                var before = CurrentSnapshot;
                _text = value ?? "";
                TextContentChanged?.Invoke(this, new TextContentChangedEventArgs(before, CurrentSnapshot));
            }
        }
    }
}

namespace Telerik.Windows.SyntaxEditor.Core.Tagging
{
    public class ClassificationType
    {
        public ClassificationType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public static class ClassificationTypes
    {
        public static readonly ClassificationType NumberLiteral = new ClassificationType("NumberLiteral");
        public static readonly ClassificationType Operator = new ClassificationType("Operator");
    }

    public interface ITag
    {
    }

    public class ClassificationTag : ITag
    {
        public ClassificationTag(ClassificationType classificationType)
        {
            ClassificationType = classificationType;
        }

        public ClassificationType ClassificationType { get; }
    }

    public class TagSpan<T> where T : ITag
    {
        public TagSpan(Span span, T tag)
        {
            Span = span;
            Tag = tag;
        }

        public Span Span { get; }
        public T Tag { get; }
    }

    public interface ITagger<T> where T : ITag
    {
    }

    /// <summary>Base of a tagger bound to one editor.</summary>
    public abstract class TaggerBase<T> : ITagger<T> where T : ITag
    {
        protected TaggerBase(Telerik.Windows.Controls.RadSyntaxEditor editor)
        {
            Editor = editor;
        }

        public Telerik.Windows.Controls.RadSyntaxEditor Editor { get; }

        public abstract IEnumerable<TagSpan<T>> GetTags(TextSnapshot snapshot);
    }

    /// <summary>Classifies whole words of the text by a word list.</summary>
    public class WordTaggerBase : TaggerBase<ClassificationTag>
    {
        private readonly Dictionary<string, ClassificationType> _words = new Dictionary<string, ClassificationType>();

        public WordTaggerBase(Telerik.Windows.Controls.RadSyntaxEditor editor) : base(editor)
        {
        }

        public void AddWord(string word, ClassificationType classificationType)
        {
            _words[word] = classificationType;
        }

        public override IEnumerable<TagSpan<ClassificationTag>> GetTags(TextSnapshot snapshot)
        {
            var text = snapshot.Text;
            var i = 0;
            while (i < text.Length)
            {
                if (!char.IsLetterOrDigit(text[i]) && text[i] != '_')
                {
                    i++;
                    continue;
                }
                var start = i;
                while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    i++;
                if (_words.TryGetValue(text.Substring(start, i - start), out var type))
                    yield return new TagSpan<ClassificationTag>(Span.FromBounds(start, i), new ClassificationTag(type));
            }
        }
    }

    public class TaggersRegistry
    {
        private readonly List<object> _taggers = new List<object>();

        public bool IsTaggerRegistered<T>(ITagger<T> tagger) where T : ITag => _taggers.Contains(tagger);

        public void RegisterTagger<T>(ITagger<T> tagger) where T : ITag
        {
            if (!_taggers.Contains(tagger))
                _taggers.Add(tagger);
        }
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.UI
{
    public class TextSearchedEventArgs : EventArgs
    {
        public TextSearchedEventArgs(string searchText, Span? foundSpan, bool searchForward)
        {
            SearchText = searchText;
            FoundSpan = foundSpan;
            SearchForward = searchForward;
        }

        public string SearchText { get; }
        public Span? FoundSpan { get; }
        public bool SearchForward { get; }
    }

    public class PreviewSyntaxEditorKeyEventArgs : EventArgs
    {
        public PreviewSyntaxEditorKeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
        public bool Handled { get; set; }
    }

    public class TextFormatDefinition
    {
        public TextFormatDefinition(Brush foreground)
        {
            Foreground = foreground;
        }

        public Brush Foreground { get; }
    }

    public class TextFormatDefinitionCollection
    {
        private readonly List<KeyValuePair<ClassificationType, TextFormatDefinition>> _definitions = new List<KeyValuePair<ClassificationType, TextFormatDefinition>>();

        public void AddLast(ClassificationType classificationType, TextFormatDefinition definition)
        {
            _definitions.Add(new KeyValuePair<ClassificationType, TextFormatDefinition>(classificationType, definition));
        }
    }

    /// <summary>A line and column in a document, zero-based.</summary>
    public class CaretPosition
    {
        private readonly TextDocument _document;

        public CaretPosition(TextDocument document, int lineNumber, int columnNumber)
        {
            _document = document;
            LineNumber = lineNumber;
            ColumnNumber = columnNumber;
        }

        public CaretPosition(CaretPosition other) : this(other._document, other.LineNumber, other.ColumnNumber)
        {
        }

        public int LineNumber { get; private set; }
        public int ColumnNumber { get; private set; }

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        /// <summary>Moves to the start of the word before the position on the same line.</summary>
        public void MoveToPreviousWord()
        {
            var line = _document.CurrentSnapshot.Lines.ElementAt(LineNumber).GetText();
            var column = Math.Min(ColumnNumber, line.Length);
            while (column > 0 && !IsWordChar(line[column - 1]))
                column--;
            while (column > 0 && IsWordChar(line[column - 1]))
                column--;
            ColumnNumber = column;
        }
    }

    public class SyntaxEditorSelection
    {
        private readonly TextBox _box;

        internal SyntaxEditorSelection(TextBox box)
        {
            _box = box;
        }

        public string GetSelectedText() => _box.SelectedText;

        public void Clear() => _box.Select(_box.CaretIndex, 0);
    }

    public class IntelliPrompts
    {
        internal IntelliPrompts(Telerik.Windows.Controls.RadSyntaxEditor editor)
        {
            CompletionListWindow = new CompletionListWindow(editor);
        }

        public CompletionListWindow CompletionListWindow { get; }
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.UI.IntelliPrompt.Completion
{
    public class CompletionInfo
    {
        public CompletionInfo(string text, string description)
        {
            Text = text;
            Description = description;
        }

        public string Text { get; }
        public string Description { get; }

        public override string ToString() => Text;
    }

    public class CompletionInfoCollection : ObservableCollection<CompletionInfo>
    {
    }

    public class CompletionListTextInsertingEventArgs : EventArgs
    {
        public CompletionListTextInsertingEventArgs(CompletionInfo item, Span spanToReplace)
        {
            Item = item;
            SpanToReplace = spanToReplace;
        }

        public CompletionInfo Item { get; }
        public Span SpanToReplace { get; set; }
    }

    public class CompletionListPresenter
    {
        public CompletionInfoCollection CompletionListItems { get; set; } = new CompletionInfoCollection();
    }

    /// <summary>The completion popup: a list under the caret; Enter or Tab inserts the chosen item.</summary>
    public class CompletionListWindow
    {
        private readonly Telerik.Windows.Controls.RadSyntaxEditor _editor;
        private readonly Popup _popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly ListBox _list = new ListBox { MaxHeight = 200, MinWidth = 160 };
        private int _anchor;

        internal CompletionListWindow(Telerik.Windows.Controls.RadSyntaxEditor editor)
        {
            _editor = editor;
            _popup.Child = _list;
            _list.MouseDoubleClick += (s, e) => Commit();
        }

        public event EventHandler<CompletionListTextInsertingEventArgs> CompletionListTextInserting;

        public CompletionListPresenter Presenter { get; } = new CompletionListPresenter();

        public void Close() => _popup.IsOpen = false;

        internal void Open(TextBox box)
        {
            _anchor = box.CaretIndex;
            _list.ItemsSource = Presenter.CompletionListItems;
            _list.SelectedIndex = _list.Items.Count > 0 ? 0 : -1;
            _popup.PlacementTarget = box;
            _popup.PlacementRectangle = box.GetRectFromCharacterIndex(box.CaretIndex);
            _popup.IsOpen = _list.Items.Count > 0;
        }

        /// <summary>Handles the list keys while the popup is open; true when the key was used.</summary>
        internal bool HandleKey(Key key)
        {
            if (!_popup.IsOpen)
                return false;
            switch (key)
            {
                case Key.Down:
                    _list.SelectedIndex = Math.Min(_list.Items.Count - 1, _list.SelectedIndex + 1);
                    return true;
                case Key.Up:
                    _list.SelectedIndex = Math.Max(0, _list.SelectedIndex - 1);
                    return true;
                case Key.Enter:
                case Key.Tab:
                    Commit();
                    return true;
                case Key.Escape:
                    Close();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Replaces the text typed since the list opened by the chosen item.</summary>
        private void Commit()
        {
            var item = _list.SelectedItem as CompletionInfo;
            Close();
            if (item == null)
                return;
            var box = _editor.TextBox;
            var args = new CompletionListTextInsertingEventArgs(item, Span.FromBounds(_anchor, Math.Max(_anchor, box.CaretIndex)));
            CompletionListTextInserting?.Invoke(this, args);
            var span = args.SpanToReplace;
            box.Select(span.Start, Math.Max(0, Math.Min(span.Length, box.Text.Length - span.Start)));
            box.SelectedText = item.Text;
            box.CaretIndex = span.Start + item.Text.Length;
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadSyntaxEditor : Control
    {
        private readonly DockPanel _root = new DockPanel();
        private readonly TextBox _searchBox = new TextBox { Visibility = Visibility.Collapsed };
        private TextDocument _document = new TextDocument();
        private bool _syncing;

        public RadSyntaxEditor()
        {
            TextBox = new TextBox
            {
                AcceptsReturn = true,
                AcceptsTab = true,
                FontFamily = new FontFamily("Consolas"),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                TextWrapping = TextWrapping.NoWrap
            };
            DockPanel.SetDock(_searchBox, Dock.Top);
            _root.Children.Add(_searchBox);
            _root.Children.Add(TextBox);
            AddVisualChild(_root);
            TextBox.SetBinding(Control.FontSizeProperty, new System.Windows.Data.Binding(nameof(FontSize)) { Source = this });
            TextBox.TextChanged += OnTextChanged;
            TextBox.PreviewKeyDown += OnPreviewKeyDown;
            _searchBox.KeyDown += OnSearchKeyDown;
            Selection = new SyntaxEditorSelection(TextBox);
            IntelliPrompts = new IntelliPrompts(this);
            _document.TextContentChanged += OnDocumentTextChanged;
        }

        public event EventHandler<TextContentChangedEventArgs> DocumentContentChanged;
        public event EventHandler<TextSearchedEventArgs> TextSearched;
        public event EventHandler<PreviewSyntaxEditorKeyEventArgs> PreviewSyntaxEditorKeyDown;

        internal TextBox TextBox { get; }

        public SyntaxEditorSelection Selection { get; }
        public IntelliPrompts IntelliPrompts { get; }
        public TaggersRegistry TaggersRegistry { get; } = new TaggersRegistry();
        public TextFormatDefinitionCollection TextFormatDefinitions { get; } = new TextFormatDefinitionCollection();

        /// <summary>The shown document; replacing it does not raise DocumentContentChanged.</summary>
        public TextDocument Document
        {
            get => _document;
            set
            {
                _document.TextContentChanged -= OnDocumentTextChanged;
                _document = value ?? new TextDocument();
                _document.TextContentChanged += OnDocumentTextChanged;
                _syncing = true;
                TextBox.Text = _document.Text;
                TextBox.CaretIndex = 0;
                _syncing = false;
            }
        }

        public CaretPosition CaretPosition
        {
            get
            {
                var text = TextBox.Text;
                var index = Math.Min(TextBox.CaretIndex, text.Length);
                var line = text.Take(index).Count(c => c == '\n');
                var lineStart = text.LastIndexOf('\n', Math.Max(0, index - 1)) + 1;
                if (index == 0)
                    lineStart = 0;
                return new CaretPosition(_document, line, index - lineStart);
            }
        }

        public void SelectAll() => TextBox.SelectAll();

        public void ZoomTo(double zoomLevel)
        {
            if (zoomLevel > 0)
                TextBox.LayoutTransform = new ScaleTransform(zoomLevel, zoomLevel);
        }

        public void MoveCurrentLineToTop()
        {
            TextBox.ScrollToLine(CaretPosition.LineNumber);
        }

        /// <summary>Finds the text (case-insensitive) from the start index, selects it and returns its span; null when absent.</summary>
        public Span? Find(string searchText, int startIndex)
        {
            if (string.IsNullOrEmpty(searchText))
                return null;
            var text = TextBox.Text;
            var index = startIndex >= 0 && startIndex <= text.Length ? text.IndexOf(searchText, startIndex, StringComparison.OrdinalIgnoreCase) : -1;
            if (index < 0)
                return null;
            TextBox.Focus();
            TextBox.Select(index, searchText.Length);
            TextBox.ScrollToLine(TextBox.GetLineIndexFromCharacterIndex(index));
            return new Span(index, searchText.Length);
        }

        /// <summary>Opens the completion list with the presenter's items at the caret.</summary>
        public void CompleteCode() => IntelliPrompts.CompletionListWindow.Open(TextBox);

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_syncing)
                _document.Text = TextBox.Text;
        }

        private void OnDocumentTextChanged(object sender, TextContentChangedEventArgs e)
        {
            if (TextBox.Text != _document.Text)
            {
                _syncing = true;
                TextBox.Text = _document.Text;
                _syncing = false;
            }
            DocumentContentChanged?.Invoke(this, e);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IntelliPrompts.CompletionListWindow.HandleKey(e.Key))
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.F && Keyboard.Modifiers == ModifierKeys.Control)
            {
                _searchBox.Visibility = Visibility.Visible;
                _searchBox.Focus();
                _searchBox.SelectAll();
                e.Handled = true;
                return;
            }
            var args = new PreviewSyntaxEditorKeyEventArgs(e.Key);
            PreviewSyntaxEditorKeyDown?.Invoke(this, args);
            e.Handled = args.Handled;
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _searchBox.Visibility = Visibility.Collapsed;
                TextBox.Focus();
            }
            else if (e.Key == Key.Enter)
            {
                // Searches on from the current selection; the handler is told whether it was found.
                var span = Find(_searchBox.Text, TextBox.SelectionStart + TextBox.SelectionLength);
                TextSearched?.Invoke(this, new TextSearchedEventArgs(_searchBox.Text, span, true));
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
