// Stands in for Alternet's SyntaxParser (Alternet.Syntax), the base of 016's FreParser: a table
// lexer (procs registered per state and character, each lexing one token from `source` at
// `currentPos` and returning a style index), the style list, and the virtual hooks the stand-in
// editor calls for errors, outlining and code completion. Called members only.
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Alternet.Syntax.CodeCompletion;
using Alternet.Syntax.Lexer;

namespace Alternet.Syntax
{
    public class SyntaxParser : ILexer
    {
        private readonly Dictionary<int, LexerProc[]> procs = new Dictionary<int, LexerProc[]>();
        private readonly Dictionary<int, LexerProc> defaultProcs = new Dictionary<int, LexerProc>();
        private readonly List<LexStyle> styles = new List<LexStyle>();
        private int tokenStart;

        /// <summary>The line being lexed.</summary>
        protected string source = "";

        /// <summary>Where the current token ends; a lexer proc moves it past its token.</summary>
        protected int currentPos;

        /// <summary>The lexer state the next token is read in.</summary>
        protected int state;

        public SyntaxParser()
        {
            InitStyles();
            InitLexer();
        }

        /// <summary>The editor's lines.</summary>
        public IList<string> Strings { get; set; } = new List<string>();

        public IList<LexStyle> Styles => styles;

        /// <summary>The text of the token lexed so far.</summary>
        protected string TokenString => source.Substring(tokenStart, currentPos - tokenStart);

        public StringItemInfo[] ParseText(string text)
        {
            source = text ?? "";
            state = 0;
            var result = new StringItemInfo[source.Length];
            currentPos = 0;
            while (currentPos < source.Length)
            {
                tokenStart = currentPos;
                LexerProc proc = GetProc(state, source[currentPos]);
                int style = proc != null ? proc() : 0;
                // A proc that takes nothing still moves on one character, so lexing always ends.
                if (currentPos <= tokenStart)
                    currentPos = tokenStart + 1;
                if (currentPos > source.Length)
                    currentPos = source.Length;
                for (int i = tokenStart; i < currentPos; i++)
                    result[i].TextStyle = style;
            }
            return result;
        }

        private LexerProc GetProc(int lexState, char ch)
        {
            if (ch < 256 && procs.TryGetValue(lexState, out var table))
                return table[ch];
            defaultProcs.TryGetValue(lexState, out var proc);
            return proc;
        }

        private LexerProc[] Table(int lexState)
        {
            if (!procs.TryGetValue(lexState, out var table))
                procs[lexState] = table = new LexerProc[256];
            return table;
        }

        /// <summary>Sets the proc for every character in that state; later registrations of
        /// single characters or ranges take those over.</summary>
        protected void RegisterLexerProc(int lexState, LexerProc proc)
        {
            var table = Table(lexState);
            for (int i = 0; i < table.Length; i++)
                table[i] = proc;
            defaultProcs[lexState] = proc;
        }

        protected void RegisterLexerProc(int lexState, char ch, LexerProc proc)
        {
            RegisterLexerProc(lexState, ch, ch, proc);
        }

        protected void RegisterLexerProc(int lexState, char from, char to, LexerProc proc)
        {
            var table = Table(lexState);
            for (int i = from; i <= to && i < table.Length; i++)
                table[i] = proc;
        }

        protected void RegisterLexerProc(int lexState, char[] chars, LexerProc proc)
        {
            foreach (char ch in chars)
                RegisterLexerProc(lexState, ch, ch, proc);
        }

        /// <summary>Moves past white space.</summary>
        protected void LexSpace()
        {
            while (currentPos < source.Length && char.IsWhiteSpace(source[currentPos]))
                currentPos++;
        }

        /// <summary>Moves past letters, digits and underscores.</summary>
        protected void LexIdent()
        {
            while (currentPos < source.Length &&
                   (char.IsLetterOrDigit(source[currentPos]) || source[currentPos] == '_'))
                currentPos++;
        }

        /// <summary>Adds a style; its index is the number of styles added before it.</summary>
        protected int AddStyle(string name, Color foreColor, FontStyle fontStyle, bool plainText = false)
        {
            styles.Add(new LexStyle { Name = name, ForeColor = foreColor, FontStyle = fontStyle, PlainText = plainText });
            return styles.Count - 1;
        }

        /// <summary>The text with every character of a plain-text style (comment, string) blanked.</summary>
        protected string RemovePlainText(string text, StringItemInfo[] textData)
        {
            var result = new StringBuilder(text);
            for (int i = 0; i < result.Length && i < textData.Length; i++)
            {
                int style = textData[i].TextStyle;
                if (style >= 0 && style < styles.Count && styles[style].PlainText)
                    result[i] = ' ';
            }
            return result.ToString();
        }

        protected CodeCompletionType GetCompletionType(CodeCompletionArgs e, StringItemInfo[] textData, Point position)
        {
            return e.CompletionType;
        }

        protected virtual void InitStyles()
        {
        }

        protected virtual void InitLexer()
        {
            procs.Clear();
            defaultProcs.Clear();
        }

        /// <summary>Fills the list with the errors of the whole text and returns their count.</summary>
        public virtual int GetSyntaxErrors(IList<ISyntaxError> errors)
        {
            errors.Clear();
            return 0;
        }

        /// <summary>Fills the list with the foldable ranges and returns their count.</summary>
        public virtual int Outline(IList<Alternet.Common.IRange> ranges)
        {
            return ranges.Count;
        }

        /// <summary>Which completion a typed character asks for.</summary>
        public virtual CodeCompletionType GetCompletionType(char ch)
        {
            return CodeCompletionType.None;
        }

        /// <summary>Answers a completion request for the line text at a position.</summary>
        public virtual void CodeCompletion(string text, StringItemInfo[] textData, Point position, CodeCompletionArgs e)
        {
        }

        protected virtual IListMembers CreateListMembers()
        {
            return new ListMembers();
        }
    }
}
