// Stands in for the Alternet WPF code editor control (Alternet.Editor.Wpf.TextEditor) that 016's .fre
// card editor hosts: a plain text editor that holds and edits its lines through its TextSource
// (typing, deleting, line breaks, tabs, undo/redo, selection, clipboard, scrolling), colours each
// line with its lexer's styles, draws line styles, line numbers and a margin with the parser's error
// marks and outline ranges, and asks the parser for code completion (a list on a typed character or
// Ctrl+Space, quick info under the mouse). Called members only, with a plain look.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Alternet.Syntax;
using Alternet.Syntax.CodeCompletion;
using Alternet.Syntax.Lexer;
using DPoint = System.Drawing.Point;

namespace Alternet.Editor.Wpf
{
    /// <summary>The lane beside the text where error marks and outline ranges show.</summary>
    public class EditMargin
    {
        private readonly TextEditor editor;
        private bool visible;

        internal EditMargin(TextEditor editor)
        {
            this.editor = editor;
        }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                editor.Invalidate();
            }
        }
    }

    public class TextEditor : ContentControl
    {
        private const double MarginWidth = 12;
        private readonly TextView view;
        private readonly ScrollBar vertical = new ScrollBar { Orientation = Orientation.Vertical, Focusable = false };
        private readonly ScrollBar horizontal = new ScrollBar { Orientation = Orientation.Horizontal, Focusable = false };
        private readonly DispatcherTimer parseTimer;
        private readonly List<ISyntaxError> errors = new List<ISyntaxError>();
        private readonly List<Alternet.Common.IRange> ranges = new List<Alternet.Common.IRange>();
        private readonly Popup listPopup = new Popup { StaysOpen = false, Placement = PlacementMode.Relative };
        private readonly ListBox listBox = new ListBox { MaxHeight = 200, MinWidth = 200, Focusable = false };
        private readonly Popup tipPopup = new Popup { Placement = PlacementMode.Relative, AllowsTransparency = true };
        private readonly TextBlock tipText = new TextBlock { Padding = new Thickness(4), TextWrapping = TextWrapping.Wrap, MaxWidth = 500 };
        private List<IListMember> listMembers = new List<IListMember>();
        private ILexer lexer;
        private bool lineNumbersVisible;
        private bool dragging;
        private int firstLine;
        private double offsetX;
        private int desiredColumn = -1;
        private double charWidth;
        private double lineHeight;
        private Typeface typeface;

        public TextEditor()
        {
            Source = new TextSource();
            Selection = new TextSelection(this);
            EditMargin = new EditMargin(this);
            LineStyles = new LineStyles();
            Focusable = true;
            FocusVisualStyle = null;
            Background = Brushes.White;
            Foreground = Brushes.Black;
            FontFamily = new FontFamily("Consolas, Courier New");
            view = new TextView(this) { Cursor = Cursors.IBeam };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(view);
            Grid.SetColumn(vertical, 1);
            grid.Children.Add(vertical);
            Grid.SetRow(horizontal, 1);
            grid.Children.Add(horizontal);
            Content = grid;

            vertical.ValueChanged += (s, e) => { firstLine = (int)Math.Round(e.NewValue); view.InvalidateVisual(); };
            horizontal.ValueChanged += (s, e) => { offsetX = e.NewValue; view.InvalidateVisual(); };
            view.SizeChanged += (s, e) => UpdateScrollBars();

            listBox.MouseDoubleClick += (s, e) => CommitList();
            listPopup.Child = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = listBox };
            listPopup.PlacementTarget = view;
            tipPopup.Child = new Border { Background = Brushes.LightYellow, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = tipText };
            tipPopup.PlacementTarget = view;

            parseTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
            parseTimer.Tick += (s, e) => { parseTimer.Stop(); Reparse(); };

            Source.Changed += (s, e) => OnTextChanged();
            Source.PositionChanged += (s, e) => { EnsureVisible(Source.Position); view.InvalidateVisual(); };
            Source.LineStyles.Changed += (s, e) => view.InvalidateVisual();
        }

        public TextSource Source { get; }
        public TextLines Lines => Source.Lines;
        public IList<string> Strings => Source.Lines;
        public TextSelection Selection { get; }
        public LineStyles LineStyles { get; }
        public EditMargin EditMargin { get; }

        /// <summary>Colours the text and answers errors, outlining and code completion.</summary>
        public ILexer Lexer
        {
            get => lexer;
            set
            {
                lexer = value;
                if (lexer != null)
                    lexer.Strings = Source.Lines;
                Reparse();
            }
        }

        public DPoint Position
        {
            get => Source.Position;
            set => Source.Position = value;
        }

        public bool LineNumbersVisible
        {
            get => lineNumbersVisible;
            set
            {
                lineNumbersVisible = value;
                UpdateScrollBars();
                Invalidate();
            }
        }

        public void Invalidate()
        {
            view.InvalidateVisual();
        }

        /// <summary>The text position (X column, Y line) of the character under a point given in this
        /// control's coordinates; past the end of a line it is the line's length.</summary>
        public DPoint ScreenToText(Point point)
        {
            return HitTest(point, false);
        }

        /// <summary>The character under the point, or with nearestGap the caret place nearest to it.</summary>
        private DPoint HitTest(Point point, bool nearestGap)
        {
            Point p = TranslatePoint(point, view);
            EnsureMetrics();
            int line = firstLine + (int)Math.Floor(p.Y / lineHeight);
            double column = (p.X - TextLeft + offsetX) / charWidth;
            return Source.Clamp(new DPoint((int)(nearestGap ? Math.Round(column) : Math.Floor(column)), line));
        }

        private double TextLeft
        {
            get
            {
                EnsureMetrics();
                double left = 4;
                if (lineNumbersVisible)
                    left += Math.Max(3, Lines.Count.ToString(CultureInfo.InvariantCulture).Length) * charWidth + 8;
                if (EditMargin.Visible)
                    left += MarginWidth;
                return left;
            }
        }

        private int VisibleLines => Math.Max(1, (int)Math.Floor(view.ActualHeight / Math.Max(1, lineHeight)));

        private void EnsureMetrics()
        {
            if (typeface != null)
                return;
            typeface = new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            var text = Format("M", Brushes.Black);
            charWidth = text.WidthIncludingTrailingWhitespace;
            lineHeight = text.Height;
        }

        internal FormattedText Format(string text, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                typeface, FontSize, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FontSizeProperty || e.Property == FontFamilyProperty)
            {
                typeface = null;
                UpdateScrollBars();
                view?.InvalidateVisual();
            }
        }

        private void OnTextChanged()
        {
            Selection.Anchor = Source.Clamp(Selection.Anchor);
            Selection.Active = Source.Clamp(Selection.Active);
            UpdateScrollBars();
            view.InvalidateVisual();
            parseTimer.Stop();
            parseTimer.Start();
        }

        /// <summary>Asks the parser for the errors and outline ranges of the whole text.</summary>
        private void Reparse()
        {
            errors.Clear();
            ranges.Clear();
            if (lexer is SyntaxParser parser)
            {
                parser.GetSyntaxErrors(errors);
                parser.Outline(ranges);
            }
            view.InvalidateVisual();
        }

        private void UpdateScrollBars()
        {
            if (view == null)
                return;
            EnsureMetrics();
            int visible = VisibleLines;
            vertical.Maximum = Math.Max(0, Lines.Count - visible);
            vertical.ViewportSize = visible;
            vertical.LargeChange = visible;
            vertical.SmallChange = 1;
            double textWidth = Math.Max(0, view.ActualWidth - TextLeft);
            int longest = Lines.Count == 0 ? 0 : Lines.Max(l => l.Length);
            horizontal.Maximum = Math.Max(0, (longest + 1) * charWidth - textWidth);
            horizontal.ViewportSize = textWidth;
            horizontal.LargeChange = textWidth;
            horizontal.SmallChange = charWidth;
        }

        private void EnsureVisible(DPoint p)
        {
            EnsureMetrics();
            int visible = VisibleLines;
            if (p.Y < firstLine)
                vertical.Value = p.Y;
            else if (p.Y >= firstLine + visible)
                vertical.Value = Math.Min(vertical.Maximum, p.Y - visible + 1);
            double x = p.X * charWidth;
            double textWidth = Math.Max(charWidth, view.ActualWidth - TextLeft);
            if (x < offsetX)
                horizontal.Value = x;
            else if (x > offsetX + textWidth - charWidth)
                horizontal.Value = Math.Min(horizontal.Maximum, x - textWidth + charWidth);
        }

        /// <summary>Puts the caret at p; with extend, the selection runs from its anchor to p.</summary>
        private void MoveTo(DPoint p, bool extend)
        {
            p = Source.Clamp(p);
            Selection.Active = p;
            if (!extend)
                Selection.Anchor = p;
            Source.Position = p;
        }

        /// <summary>Replaces the selection (or inserts at the caret) with text, as one undo step.</summary>
        internal void ReplaceSelection(string text)
        {
            Source.BeginUndoUpdate();
            DPoint at = Source.Position;
            if (!Selection.IsEmpty)
            {
                at = Selection.First;
                Source.DeleteText(Selection.First, Selection.Last);
            }
            DPoint end = text.Length > 0 ? Source.InsertText(at, text) : at;
            Source.EndUndoUpdate();
            MoveTo(end, false);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Ctrl with a key is a shortcut, not text (Ctrl+Alt is AltGr, which types text).
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == ModifierKeys.Control)
                return;
            string text = new string(e.Text.Where(c => !char.IsControl(c)).ToArray());
            if (text.Length == 0)
                return;
            ReplaceSelection(text);
            e.Handled = true;
            if (lexer is SyntaxParser parser)
            {
                var type = parser.GetCompletionType(text[text.Length - 1]);
                if (type != CodeCompletionType.None)
                    Complete(type, Source.Position, false);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            HideTip();
            if (listPopup.IsOpen)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        listBox.SelectedIndex = Math.Max(0, listBox.SelectedIndex - 1);
                        listBox.ScrollIntoView(listBox.SelectedItem);
                        e.Handled = true;
                        return;
                    case Key.Down:
                        listBox.SelectedIndex = Math.Min(listBox.Items.Count - 1, listBox.SelectedIndex + 1);
                        listBox.ScrollIntoView(listBox.SelectedItem);
                        e.Handled = true;
                        return;
                    case Key.Enter:
                    case Key.Tab:
                        CommitList();
                        e.Handled = true;
                        return;
                    default:
                        listPopup.IsOpen = false;
                        if (e.Key == Key.Escape)
                        {
                            e.Handled = true;
                            return;
                        }
                        break;
                }
            }
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            DPoint p = Source.Position;
            bool verticalMove = false;
            switch (e.Key)
            {
                case Key.Left:
                    MoveTo(!shift && !Selection.IsEmpty ? Selection.First : Source.Previous(p), shift);
                    break;
                case Key.Right:
                    MoveTo(!shift && !Selection.IsEmpty ? Selection.Last : Source.Next(p), shift);
                    break;
                case Key.Up:
                case Key.Down:
                case Key.PageUp:
                case Key.PageDown:
                    verticalMove = true;
                    if (desiredColumn < 0)
                        desiredColumn = p.X;
                    int step = e.Key == Key.Up ? -1 : e.Key == Key.Down ? 1 : e.Key == Key.PageUp ? -VisibleLines : VisibleLines;
                    MoveTo(new DPoint(desiredColumn, Math.Max(0, p.Y + step)), shift);
                    break;
                case Key.Home:
                    MoveTo(ctrl ? DPoint.Empty : new DPoint(0, p.Y), shift);
                    break;
                case Key.End:
                    MoveTo(ctrl ? new DPoint(int.MaxValue, int.MaxValue) : new DPoint(int.MaxValue, p.Y), shift);
                    break;
                case Key.Back:
                    if (Selection.IsEmpty)
                        Selection.Anchor = Source.Previous(p);
                    ReplaceSelection("");
                    break;
                case Key.Delete:
                    if (Selection.IsEmpty)
                        Selection.Anchor = Source.Next(p);
                    ReplaceSelection("");
                    break;
                case Key.Enter:
                    ReplaceSelection("\n");
                    break;
                case Key.Tab:
                    int size = Math.Max(1, Lines.TabSize);
                    ReplaceSelection(Lines.UseSpaces ? new string(' ', size - p.X % size) : "\t");
                    break;
                case Key.Z when ctrl:
                    Source.Undo();
                    MoveTo(Source.Position, false);
                    break;
                case Key.Y when ctrl:
                    Source.Redo();
                    MoveTo(Source.Position, false);
                    break;
                case Key.A when ctrl:
                    Selection.Anchor = DPoint.Empty;
                    MoveTo(new DPoint(int.MaxValue, int.MaxValue), true);
                    break;
                case Key.Space when ctrl:
                    Complete(CodeCompletionType.ListMembers, p, false);
                    break;
                default:
                    return;
            }
            if (!verticalMove)
                desiredColumn = -1;
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            Invalidate();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Invalidate();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            listPopup.IsOpen = false;
            DPoint p = HitTest(e.GetPosition(this), true);
            if (e.ClickCount == 2 && Lines.Count > 0)
            {
                // A double click selects the word under the mouse.
                string line = Lines[p.Y];
                int start = p.X, end = p.X;
                while (start > 0 && char.IsLetterOrDigit(line[start - 1]))
                    start--;
                while (end < line.Length && char.IsLetterOrDigit(line[end]))
                    end++;
                Selection.Anchor = new DPoint(start, p.Y);
                MoveTo(new DPoint(end, p.Y), true);
            }
            else
            {
                MoveTo(p, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
                dragging = CaptureMouse();
            }
            desiredColumn = -1;
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                MoveTo(HitTest(e.GetPosition(this), true), true);
                return;
            }
            Complete(CodeCompletionType.QuickInfo, ScreenToText(e.GetPosition(this)), true);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (dragging)
                ReleaseMouseCapture();
            dragging = false;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            HideTip();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            vertical.Value = Math.Max(0, Math.Min(vertical.Maximum, vertical.Value - Math.Sign(e.Delta) * 3));
            e.Handled = true;
        }

        /// <summary>Asks the parser for completion at a text position and shows its answer.</summary>
        private void Complete(CodeCompletionType type, DPoint position, bool fromMouse)
        {
            if (!(lexer is SyntaxParser parser) || Lines.Count == 0)
                return;
            string line = Lines[position.Y];
            var args = new CodeCompletionArgs { CompletionType = type };
            parser.CodeCompletion(line, parser.ParseText(line), position, args);
            if (!args.NeedShow || args.Provider == null)
            {
                if (fromMouse)
                    HideTip();
                return;
            }
            Point at = fromMouse ? Mouse.GetPosition(view) : CaretPoint();
            if (args.Provider is QuickInfo info)
            {
                tipText.Text = info.Text;
                tipPopup.HorizontalOffset = at.X + 12;
                tipPopup.VerticalOffset = at.Y + lineHeight;
                tipPopup.IsOpen = true;
            }
            else if (args.Provider is IListMembers members)
            {
                listMembers = Enumerable.Range(0, members.Count).Select(i => members[i]).ToList();
                if (members.NeedSort)
                    listMembers = listMembers.OrderBy(m => m.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
                listBox.ItemsSource = listMembers.Select(m => m.Name).ToList();
                listBox.SelectedIndex = 0;
                listPopup.HorizontalOffset = at.X;
                listPopup.VerticalOffset = at.Y + lineHeight;
                listPopup.IsOpen = true;
            }
        }

        private void CommitList()
        {
            int index = listBox.SelectedIndex;
            listPopup.IsOpen = false;
            if (index >= 0 && index < listMembers.Count)
                ReplaceSelection(listMembers[index].InsertText ?? "");
            Focus();
        }

        private void HideTip()
        {
            tipPopup.IsOpen = false;
        }

        private Point CaretPoint()
        {
            DPoint p = Source.Position;
            return new Point(TextLeft + p.X * charWidth - offsetX, (p.Y - firstLine) * lineHeight);
        }

        private static Color ToColor(System.Drawing.Color c) => Color.FromArgb(c.A, c.R, c.G, c.B);

        private static Brush ToBrush(System.Drawing.Color c) => c.A == 0 ? null : new SolidColorBrush(ToColor(c));

        /// <summary>Draws the visible lines, their styles, the selection, errors, margins and caret.</summary>
        internal void Render(DrawingContext dc, Size size)
        {
            EnsureMetrics();
            dc.DrawRectangle(Background ?? Brushes.White, null, new Rect(size));
            double left = TextLeft;
            int visible = VisibleLines + 1;
            int last = Math.Min(Lines.Count, firstLine + visible);
            var selectionBrush = new SolidColorBrush(Color.FromArgb(90, 51, 153, 255));
            var errorPen = new Pen(Brushes.Red, 1);

            dc.PushClip(new RectangleGeometry(new Rect(left, 0, Math.Max(0, size.Width - left), size.Height)));
            for (int i = firstLine; i < last; i++)
            {
                string line = Lines[i];
                double y = (i - firstLine) * lineHeight;
                double x0 = left - offsetX;
                Brush lineFore = null;
                foreach (int s in Source.LineStyles.StylesOf(i))
                {
                    if (s < 0 || s >= LineStyles.Count)
                        continue;
                    LineStyle style = LineStyles[s];
                    double width = (style.Options & LineStyleOptions.BeyondEol) != 0
                        ? size.Width - x0 : line.Length * charWidth;
                    var frame = style.FrameColor.A == 0 ? null : new Pen(ToBrush(style.FrameColor), 1);
                    dc.DrawRectangle(ToBrush(style.BackColor), frame, new Rect(x0, y, Math.Max(0, width), lineHeight));
                    lineFore = ToBrush(style.ForeColor) ?? lineFore;
                }

                if (!Selection.IsEmpty && i >= Selection.First.Y && i <= Selection.Last.Y)
                {
                    int from = i == Selection.First.Y ? Selection.First.X : 0;
                    double to = i == Selection.Last.Y ? Selection.Last.X : line.Length + 1;
                    dc.DrawRectangle(selectionBrush, null, new Rect(x0 + from * charWidth, y, Math.Max(0, (to - from) * charWidth), lineHeight));
                }

                DrawLine(dc, line, x0, y, lineFore);

                foreach (var error in errors.Where(er => er.Position.Y == i))
                {
                    double ex = x0 + Math.Min(error.Position.X, line.Length) * charWidth;
                    double ew = Math.Max(1, line.Length - error.Position.X) * charWidth;
                    dc.DrawLine(errorPen, new Point(ex, y + lineHeight - 1), new Point(ex + ew, y + lineHeight - 1));
                }
            }
            if (IsKeyboardFocused)
            {
                Point caret = CaretPoint();
                dc.DrawLine(new Pen(Foreground, 1), caret, new Point(caret.X, caret.Y + lineHeight));
            }
            dc.Pop();

            DrawGutter(dc, size, last);
        }

        private void DrawLine(DrawingContext dc, string line, double x0, double y, Brush lineFore)
        {
            if (line.Length == 0)
                return;
            StringItemInfo[] info = lexer?.ParseText(line);
            int start = 0;
            while (start < line.Length)
            {
                int style = info != null && start < info.Length ? info[start].TextStyle : -1;
                int end = start + 1;
                while (end < line.Length && (info != null && end < info.Length ? info[end].TextStyle : -1) == style)
                    end++;
                LexStyle lexStyle = style >= 0 && lexer != null && style < lexer.Styles.Count ? lexer.Styles[style] : null;
                Brush brush = lineFore ?? (lexStyle != null ? ToBrush(lexStyle.ForeColor) : null) ?? Foreground;
                var text = Format(line.Substring(start, end - start).Replace('\t', ' '), brush);
                if (lexStyle != null)
                {
                    if ((lexStyle.FontStyle & System.Drawing.FontStyle.Bold) != 0)
                        text.SetFontWeight(FontWeights.Bold);
                    if ((lexStyle.FontStyle & System.Drawing.FontStyle.Italic) != 0)
                        text.SetFontStyle(FontStyles.Italic);
                    if ((lexStyle.FontStyle & System.Drawing.FontStyle.Underline) != 0)
                        text.SetTextDecorations(TextDecorations.Underline);
                }
                dc.DrawText(text, new Point(x0 + start * charWidth, y));
                start = end;
            }
        }

        private void DrawGutter(DrawingContext dc, Size size, int last)
        {
            double left = TextLeft;
            dc.DrawRectangle(Brushes.WhiteSmoke, null, new Rect(0, 0, left - 2, size.Height));
            double marginX = left - 2 - (EditMargin.Visible ? MarginWidth : 0);
            for (int i = firstLine; i < last; i++)
            {
                double y = (i - firstLine) * lineHeight;
                if (lineNumbersVisible)
                {
                    var number = Format((i + 1).ToString(CultureInfo.InvariantCulture), Brushes.Gray);
                    dc.DrawText(number, new Point(marginX - 4 - number.Width, y));
                }
                if (EditMargin.Visible && errors.Any(er => er.Position.Y == i))
                    dc.DrawRectangle(Brushes.Red, null, new Rect(marginX + 2, y + lineHeight / 2 - 3, 6, 6));
            }
            if (!EditMargin.Visible)
                return;
            // Each outline range shows as a bracket from its first to its last line.
            var pen = new Pen(Brushes.Gray, 1);
            double bx = marginX + MarginWidth / 2;
            foreach (var range in ranges)
            {
                double top = (range.StartPoint.Y - firstLine) * lineHeight + lineHeight / 2;
                double bottom = (range.EndPoint.Y - firstLine) * lineHeight + lineHeight / 2;
                if (bottom < 0 || top > size.Height)
                    continue;
                dc.DrawLine(pen, new Point(bx, top), new Point(bx, bottom));
                dc.DrawLine(pen, new Point(bx, top), new Point(bx + 4, top));
                dc.DrawLine(pen, new Point(bx, bottom), new Point(bx + 4, bottom));
            }
        }

        /// <summary>The drawing surface of the editor.</summary>
        private sealed class TextView : FrameworkElement
        {
            private readonly TextEditor editor;

            public TextView(TextEditor editor)
            {
                this.editor = editor;
                ClipToBounds = true;
            }

            protected override void OnRender(DrawingContext dc)
            {
                editor.Render(dc, new Size(ActualWidth, ActualHeight));
            }
        }
    }
}
