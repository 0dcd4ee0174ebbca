using Telerik.Windows.Controls;
using Telerik.Windows.SyntaxEditor.Core.Tagging;

namespace Obdanix.Script
{
    /// <summary>
    /// Classifies the Python keywords of a script editor's text, for their own colour.
    /// </summary>
    public class PythonTagger : WordTaggerBase
    {
        public static readonly ClassificationType FruitsClassificationType = new ClassificationType("Keywords");

        private static readonly string[] Keywords =
        {
            "False", "None", "True", "and", "as", "assert", "async", "await", "break", "class", "continue",
            "def", "del", "elif", "else", "except", "finally", "for", "from", "global", "if", "import",
            "in", "is", "lambda", "nonlocal", "not", "or", "pass", "raise", "return", "try", "while",
            "with", "yield"
        };

        public PythonTagger(RadSyntaxEditor editor) : base(editor)
        {
            foreach (string keyword in Keywords)
            {
                AddWord(keyword, FruitsClassificationType);
            }
        }
    }
}
