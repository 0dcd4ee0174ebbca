// Stands in for the Alternet syntax types (Alternet.Common, Alternet.Syntax, Alternet.Syntax.Lexer)
// that 016's FreParser and the .fre card editor use: ranges, syntax errors, outline ranges, per-char
// lexing data and the lexer contract the editor calls. Called members only.
using System.Collections.Generic;
using System.Drawing;

namespace Alternet.Common
{
    /// <summary>A text range from a start to an end position (X column, Y line).</summary>
    public interface IRange
    {
        Point StartPoint { get; }
        Point EndPoint { get; }
    }
}

namespace Alternet.Syntax
{
    /// <summary>An error the parser found at a text position.</summary>
    public interface ISyntaxError
    {
        Point Position { get; }
        string Name { get; }
    }

    public class SyntaxError : ISyntaxError
    {
        public SyntaxError(Point position, string name, string description)
        {
            Position = position;
            Name = name;
            Description = description;
        }

        public Point Position { get; }
        public string Name { get; }
        public string Description { get; }
    }

    /// <summary>A foldable range of lines, with its level and the text shown when folded.</summary>
    public class OutlineRange : Alternet.Common.IRange
    {
        public OutlineRange(Point startPoint, Point endPoint, int level, string outlineText)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Level = level;
            OutlineText = outlineText;
        }

        public Point StartPoint { get; }
        public Point EndPoint { get; }
        public int Level { get; }
        public string OutlineText { get; }
    }

    /// <summary>What the lexer found for one character of a line: the index of its style.</summary>
    public struct StringItemInfo
    {
        public int TextStyle;
    }

    /// <summary>A named text style the lexer gives its tokens.</summary>
    public class LexStyle
    {
        public string Name { get; set; }
        public Color ForeColor { get; set; }
        public FontStyle FontStyle { get; set; }
        /// <summary>Text in this style is no code (comments, strings).</summary>
        public bool PlainText { get; set; }
    }
}

namespace Alternet.Syntax.Lexer
{
    /// <summary>Lexes one token from the current position and returns its style index.</summary>
    public delegate int LexerProc();

    /// <summary>What the editor asks of its lexer.</summary>
    public interface ILexer
    {
        IList<string> Strings { get; set; }
        IList<Alternet.Syntax.LexStyle> Styles { get; }
        /// <summary>The style index of each character of a line.</summary>
        Alternet.Syntax.StringItemInfo[] ParseText(string text);
    }
}
