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
        private RadSyntaxEditor m_ExpressionItem;
        private CodeDictionary proxyItem;

        /// <summary>Offers the members of the dictionary's words after a period typed in the editor.</summary>
        public CodeCompletion(RadSyntaxEditor anEditor, CodeDictionary aDictionary)
        {
            m_ExpressionItem = anEditor;
            proxyItem = aDictionary;
            m_ExpressionItem.PreviewSyntaxEditorKeyDown += QueryUtils;
            m_ExpressionItem.IntelliPrompts.CompletionListWindow.CompletionListTextInserting += IncludeUtils;
        }
        private void QueryUtils(object s, PreviewSyntaxEditorKeyEventArgs e)
        {
            CaretPosition FromPosition = default;
            CaretPosition ToPosition = default;
            string MandateWord = default;
            if (!Obdanix.Exporters.RecordReponseExporter.MoveUtils(108))
                return;

            // closed on every key before the period check, so any other key dismisses the list
            m_ExpressionItem.IntelliPrompts.CompletionListWindow.Close();

            if (e.Key != Key.Decimal && e.Key != Key.OemPeriod)
                return;

            // copies, so moving them leaves the editor caret where it is
            FromPosition = new CaretPosition(m_ExpressionItem.CaretPosition);
            ToPosition = new CaretPosition(FromPosition);
            FromPosition.MoveToPreviousWord();
            if (FromPosition.LineNumber != ToPosition.LineNumber)
                return;

            // the word is the text from the previous word start to the caret, on one line, e.g.
            // "obj" starting at column 4 with caret at 7 gives Substring(4, 3)
            MandateWord = m_ExpressionItem.Document.CurrentSnapshot.Lines.ElementAt(FromPosition.LineNumber)
                .GetText().Substring(FromPosition.ColumnNumber,
                ToPosition.ColumnNumber - FromPosition.ColumnNumber
                );

            var AccessUtils = proxyItem.GetMethods(MandateWord);
            if (AccessUtils == null)
                return;

            CompletionInfoCollection CompleteUtils = new CompletionInfoCollection();
            foreach (var item in AccessUtils)
            {
                CompleteUtils.Add(new CompletionInfo(item.Key, item.Value));
            }
            m_ExpressionItem.IntelliPrompts.CompletionListWindow.Presenter.CompletionListItems = CompleteUtils;
            m_ExpressionItem.CompleteCode();
        }
        private void IncludeUtils(object s, CompletionListTextInsertingEventArgs e)
        {
            e.SpanToReplace = Telerik.Windows.SyntaxEditor.Core.Text.Span.FromBounds(e.SpanToReplace.Start + 1, e.SpanToReplace.End);
        }
    }
}
