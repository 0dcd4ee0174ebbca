// Stands in for the Alternet editor's selection (Alternet.Editor.Wpf): the selected stretch of text
// between an anchor and the caret, with cut, copy and paste through the clipboard, as 016's .fre
// editor's commands call them. Called members only.
using System.Drawing;

namespace Alternet.Editor.Wpf
{
    public class TextSelection
    {
        private readonly TextEditor editor;

        internal TextSelection(TextEditor editor)
        {
            this.editor = editor;
        }

        /// <summary>Where the selection was started.</summary>
        internal Point Anchor { get; set; }

        /// <summary>Where it ends, at the caret.</summary>
        internal Point Active { get; set; }

        public bool IsEmpty => Anchor == Active;

        internal Point First => TextSource.Before(Active, Anchor) ? Active : Anchor;
        internal Point Last => TextSource.Before(Active, Anchor) ? Anchor : Active;

        /// <summary>From (Left, Top) at the selection's first position to (Right, Bottom) at its last.</summary>
        public Rectangle SelectionRect => new Rectangle(First.X, First.Y, Last.X - First.X, Last.Y - First.Y);

        internal string Text => editor.Source.GetText(First, Last);

        public void Cut()
        {
            if (IsEmpty)
                return;
            Copy();
            editor.ReplaceSelection("");
        }

        public void Copy()
        {
            if (!IsEmpty)
                System.Windows.Clipboard.SetText(Text);
        }

        public void Paste()
        {
            if (System.Windows.Clipboard.ContainsText())
                editor.ReplaceSelection(System.Windows.Clipboard.GetText());
        }
    }
}
