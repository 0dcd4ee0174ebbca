/*
 * Shows a completion list of a word's methods when a period is typed after that word in a syntax
 * editor. The key handler reads the word before the caret and looks it up in the shared
 * CodeDictionary. If the word is found, the handler fills the completion list and opens it. The
 * inserting handler then narrows the span that the chosen item replaces.
 */
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.SyntaxEditor;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Telerik.Windows.Controls.SyntaxEditor.UI.IntelliPrompt.Completion;

namespace Obdanix.Script
{
    public class CodeCompletion
    {
        private RadSyntaxEditor m_Editor;
        private CodeDictionary m_Dictionary;

        /// <summary>Offers the members of the dictionary's words after a period typed in the editor.</summary>
        public CodeCompletion(RadSyntaxEditor anEditor, CodeDictionary aDictionary)
        {
            m_Editor = anEditor;
            m_Dictionary = aDictionary;
            // The preview event fires before the key is applied, so the period is not yet in the
            // text when the word is read.
            m_Editor.PreviewSyntaxEditorKeyDown += OnEditorPreviewKeyDown;
            m_Editor.IntelliPrompts.CompletionListWindow.CompletionListTextInserting += OnCompletionListTextInserting;
        }
        private void OnEditorPreviewKeyDown(object sender, PreviewSyntaxEditorKeyEventArgs e)
        {
            CaretPosition FromPosition = default;
            CaretPosition ToPosition = default;
            string CurrentWord = default;
            // When this call returns false, the key is ignored and any open list stays open.
            if (!Obdanix.Exporters.RecordReponseExporter.MoveUtils(108))
                return;

            m_Editor.IntelliPrompts.CompletionListWindow.Close();

            if (e.Key != Key.Decimal && e.Key != Key.OemPeriod)
                return;

            FromPosition = new CaretPosition(m_Editor.CaretPosition);
            ToPosition = new CaretPosition(FromPosition);
            FromPosition.MoveToPreviousWord();
            // A word is read only from the caret's own line, so nothing is offered at the start of
            // a line.
            if (FromPosition.LineNumber != ToPosition.LineNumber)
                return;

            // With line text "obd" and the caret at column 3, the start moves to column 0, and
            // Substring(0, 3) gives "obd".
            CurrentWord = m_Editor.Document.CurrentSnapshot.Lines.ElementAt(FromPosition.LineNumber)
                .GetText().Substring(FromPosition.ColumnNumber,
                ToPosition.ColumnNumber - FromPosition.ColumnNumber
                );

            var Methods = m_Dictionary.GetMethods(CurrentWord);
            // Words never added to the dictionary give null, and no list is shown.
            if (Methods == null)
                return;

            CompletionInfoCollection Completions = new CompletionInfoCollection();
            foreach (var item in Methods)
            {
                Completions.Add(new CompletionInfo(item.Key, item.Value));
            }
            m_Editor.IntelliPrompts.CompletionListWindow.Presenter.CompletionListItems = Completions;
            m_Editor.CompleteCode();
        }
        private void OnCompletionListTextInserting(object sender, CompletionListTextInsertingEventArgs e)
        {
            // Moving the start one character later keeps the span's first character from being
            // overwritten.
            e.SpanToReplace = Telerik.Windows.SyntaxEditor.Core.Text.Span.FromBounds(e.SpanToReplace.Start + 1, e.SpanToReplace.End);
        }
    }
}
