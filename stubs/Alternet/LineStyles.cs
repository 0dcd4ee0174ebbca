// Stands in for the Alternet editor's line styles (Alternet.Editor.Wpf): the styles an editor
// defines (colours for text, background and frame of a whole line) and the marks that set them on
// lines of its text source, as 016's .fre editor highlights the card it edits. Called members only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Alternet.Editor.Wpf
{
    [Flags]
    public enum LineStyleOptions
    {
        /// <summary>The background fills the line past its end.</summary>
        BeyondEol = 1,
    }

    public class LineStyle
    {
        public string Name { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color FrameColor { get; set; }
        public int ImageIndex { get; set; }
        public LineStyleOptions Options { get; set; }
    }

    /// <summary>The line styles an editor defines; a style is named by its index.</summary>
    public class LineStyles : List<LineStyle>
    {
        public int AddLineStyle(string name, Color foreColor, Color backColor, Color frameColor, int imageIndex, LineStyleOptions options)
        {
            Add(new LineStyle
            {
                Name = name, ForeColor = foreColor, BackColor = backColor, FrameColor = frameColor,
                ImageIndex = imageIndex, Options = options,
            });
            return Count - 1;
        }
    }

    /// <summary>Which line styles are set on which lines; marks move with their lines on edits.</summary>
    public class LineStyleMarks
    {
        private readonly Dictionary<int, List<int>> marks = new Dictionary<int, List<int>>();

        public event EventHandler Changed;

        public void Clear()
        {
            marks.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Sets the style on count lines from line on where it is not set, and takes it off where it is.</summary>
        public void ToggleLineStyle(int line, int count, int style)
        {
            for (int y = line; y < line + count; y++)
            {
                if (!marks.TryGetValue(y, out var styles))
                    marks[y] = styles = new List<int>();
                if (!styles.Remove(style))
                    styles.Add(style);
                if (styles.Count == 0)
                    marks.Remove(y);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The styles set on a line, last set last.</summary>
        public IList<int> StylesOf(int line)
        {
            return marks.TryGetValue(line, out var styles) ? styles : (IList<int>)Array.Empty<int>();
        }

        /// <summary>Moves the marks of lines from `from` on by delta lines.</summary>
        internal void Shift(int from, int delta)
        {
            var moved = marks.Where(m => m.Key >= from).ToList();
            foreach (var m in moved)
                marks.Remove(m.Key);
            foreach (var m in moved)
                marks[m.Key + delta] = m.Value;
        }

        /// <summary>Drops the marks of count lines from `from` on and moves the later ones up.</summary>
        internal void Remove(int from, int count)
        {
            for (int y = from; y < from + count; y++)
                marks.Remove(y);
            Shift(from + count, -count);
        }
    }
}
