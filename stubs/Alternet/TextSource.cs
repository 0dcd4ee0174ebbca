// Stands in for the Alternet editor's text source (Alternet.Editor.Wpf): the edit model under the
// text editor, holding the lines, the caret position, the modified flag, per-line styles and an
// undo history whose edits can be grouped (BeginUndoUpdate/EndUndoUpdate) so that one undo takes
// back a whole group. Called members only, plus what the editor's keys and mouse need.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Alternet.Editor.Wpf
{
    public class TextSource
    {
        private sealed class Edit
        {
            public bool Insert;
            public Point Start;
            public string Text;
        }

        private readonly List<List<Edit>> undo = new List<List<Edit>>();
        private readonly List<List<Edit>> redo = new List<List<Edit>>();
        private List<Edit> group;
        private int groupDepth;
        private bool replaying;
        private Point position;

        public TextSource()
        {
            Lines = new TextLines(this);
            LineStyles = new LineStyleMarks();
        }

        public TextLines Lines { get; }

        /// <summary>The line styles set on lines (see <see cref="LineStyles"/> of the editor for the styles themselves).</summary>
        public LineStyleMarks LineStyles { get; }

        public bool Modified { get; set; }

        /// <summary>The caret: X column, Y line; kept inside the text.</summary>
        public Point Position
        {
            get => position;
            set
            {
                position = Clamp(value);
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Changed;
        public event EventHandler PositionChanged;

        public Point Clamp(Point p)
        {
            if (Lines.Items.Count == 0)
                return Point.Empty;
            int y = Math.Max(0, Math.Min(p.Y, Lines.Items.Count - 1));
            int x = Math.Max(0, Math.Min(p.X, Lines.Items[y].Length));
            return new Point(x, y);
        }

        /// <summary>Starts a group of edits that one undo takes back; groups nest.</summary>
        public void BeginUndoUpdate()
        {
            if (groupDepth++ == 0)
                group = new List<Edit>();
        }

        public void EndUndoUpdate()
        {
            if (groupDepth == 0 || --groupDepth > 0)
                return;
            if (group.Count > 0)
            {
                undo.Add(group);
                redo.Clear();
            }
            group = null;
        }

        /// <summary>Inserts the lines as a block at the caret, joined by line breaks, and moves the caret after it.</summary>
        public void InsertBlock(string[] lines, bool undoable)
        {
            InsertBlock(string.Join("\n", lines), undoable);
        }

        public void InsertBlock(string text, bool undoable)
        {
            Point end = InsertText(Position, text, undoable);
            Position = end;
        }

        /// <summary>Deletes the text from (Left, Top) to (Right, Bottom) and puts the caret at its start.</summary>
        public void DeleteBlock(Rectangle rect, bool undoable)
        {
            Point start = new Point(rect.Left, rect.Top);
            DeleteText(start, new Point(rect.Right, rect.Bottom), undoable);
            Position = start;
        }

        /// <summary>Deletes count characters right of the caret; a line break counts as one.</summary>
        public void DeleteRight(int count, bool undoable)
        {
            Point start = Clamp(Position);
            Point end = start;
            for (int i = 0; i < count; i++)
                end = Next(end);
            DeleteText(start, end, undoable);
        }

        /// <summary>The position one character further, across a line break.</summary>
        public Point Next(Point p)
        {
            p = Clamp(p);
            if (Lines.Items.Count == 0)
                return p;
            if (p.X < Lines.Items[p.Y].Length)
                return new Point(p.X + 1, p.Y);
            return p.Y + 1 < Lines.Items.Count ? new Point(0, p.Y + 1) : p;
        }

        /// <summary>The position one character back, across a line break.</summary>
        public Point Previous(Point p)
        {
            p = Clamp(p);
            if (p.X > 0)
                return new Point(p.X - 1, p.Y);
            return p.Y > 0 ? new Point(Lines.Items[p.Y - 1].Length, p.Y - 1) : p;
        }

        public static bool Before(Point a, Point b) => a.Y < b.Y || (a.Y == b.Y && a.X < b.X);

        public string GetText(Point start, Point end)
        {
            start = Clamp(start);
            end = Clamp(end);
            if (Before(end, start))
                (start, end) = (end, start);
            if (Lines.Items.Count == 0)
                return "";
            if (start.Y == end.Y)
                return Lines.Items[start.Y].Substring(start.X, end.X - start.X);
            var parts = new List<string> { Lines.Items[start.Y].Substring(start.X) };
            for (int y = start.Y + 1; y < end.Y; y++)
                parts.Add(Lines.Items[y]);
            parts.Add(Lines.Items[end.Y].Substring(0, end.X));
            return string.Join(Environment.NewLine, parts);
        }

        /// <summary>Inserts text (line breaks split lines) and returns the position after it.</summary>
        public Point InsertText(Point at, string text, bool undoable = true)
        {
            if (Lines.Items.Count == 0)
                Lines.Items.Add("");
            at = Clamp(at);
            string[] parts = (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            string line = Lines.Items[at.Y];
            string tail = line.Substring(at.X);
            Lines.Items[at.Y] = line.Substring(0, at.X) + parts[0];
            for (int i = 1; i < parts.Length; i++)
                Lines.Items.Insert(at.Y + i, parts[i]);
            int lastY = at.Y + parts.Length - 1;
            Point end = new Point(Lines.Items[lastY].Length, lastY);
            Lines.Items[lastY] += tail;
            // Lines pushed down by the insert keep their styles; a block inserted at the start of a
            // line pushes that line down too.
            if (parts.Length > 1)
                LineStyles.Shift(at.X == 0 ? at.Y : at.Y + 1, parts.Length - 1);
            Record(new Edit { Insert = true, Start = at, Text = string.Join("\n", parts) }, undoable);
            return end;
        }

        /// <summary>Deletes the text between two positions and returns it.</summary>
        public string DeleteText(Point start, Point end, bool undoable = true)
        {
            start = Clamp(start);
            end = Clamp(end);
            if (Before(end, start))
                (start, end) = (end, start);
            if (start == end)
                return "";
            string text = GetText(start, end).Replace(Environment.NewLine, "\n");
            Lines.Items[start.Y] = Lines.Items[start.Y].Substring(0, start.X) + Lines.Items[end.Y].Substring(end.X);
            Lines.Items.RemoveRange(start.Y + 1, end.Y - start.Y);
            if (end.Y > start.Y)
                LineStyles.Remove(start.Y + 1, end.Y - start.Y);
            Record(new Edit { Insert = false, Start = start, Text = text }, undoable);
            return text;
        }

        private void Record(Edit edit, bool undoable)
        {
            Modified = true;
            if (!replaying)
            {
                if (!undoable)
                {
                    // An edit left out of the history would make the older entries wrong.
                    undo.Clear();
                    redo.Clear();
                }
                else if (group != null)
                    group.Add(edit);
                else
                {
                    undo.Add(new List<Edit> { edit });
                    redo.Clear();
                }
            }
            position = Clamp(position);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Takes back the last edit or group of edits.</summary>
        public void Undo()
        {
            if (undo.Count == 0)
                return;
            var last = undo[undo.Count - 1];
            undo.RemoveAt(undo.Count - 1);
            Replay(last.AsEnumerable().Reverse(), true);
            redo.Add(last);
        }

        public void Redo()
        {
            if (redo.Count == 0)
                return;
            var last = redo[redo.Count - 1];
            redo.RemoveAt(redo.Count - 1);
            Replay(last, false);
            undo.Add(last);
        }

        private void Replay(IEnumerable<Edit> edits, bool inverse)
        {
            replaying = true;
            try
            {
                foreach (var edit in edits)
                {
                    if (edit.Insert != inverse)
                        Position = InsertText(edit.Start, edit.Text);
                    else
                    {
                        DeleteText(edit.Start, EndOf(edit.Start, edit.Text));
                        Position = edit.Start;
                    }
                }
            }
            finally
            {
                replaying = false;
            }
        }

        private static Point EndOf(Point start, string text)
        {
            string[] parts = text.Split('\n');
            return parts.Length == 1
                ? new Point(start.X + text.Length, start.Y)
                : new Point(parts[parts.Length - 1].Length, start.Y + parts.Length - 1);
        }

        /// <summary>After the lines were loaded or cleared: no history, no line styles, not modified.</summary>
        internal void Reset()
        {
            undo.Clear();
            redo.Clear();
            LineStyles.Clear();
            Modified = false;
            position = Point.Empty;
            Changed?.Invoke(this, EventArgs.Empty);
            PositionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>After a change made through the line list: the history no longer fits.</summary>
        internal void ExternalChange()
        {
            undo.Clear();
            redo.Clear();
            position = Clamp(position);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
