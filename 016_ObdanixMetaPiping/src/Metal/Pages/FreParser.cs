/*
 * Provides syntax coloring, an error list, outlining and code completion for FRE card files in an
 * Alternet editor. Each line is lexed on its own: an identifier at column 0 is a card tag cut to
 * four characters and colored by whether PSLibrary knows it, a name followed by '=' is a field,
 * '*' starts a comment running to the end of the line, and text after '=' that opens with '/' or
 * the string delimiter is a string. GetSyntaxErrors runs FreReader.CheckCards and registers the
 * string proc again with the delimiter it reports, which LexString also reads. Outline folds each
 * card line together with its indented continuation lines. Completion and quick info find the card
 * tag and field around the caret through TryGetFieldAt and GetCardTag, then look up descriptions
 * and value lists in PSLibrary.
 */
#pragma warning disable 414 // CS0414 Private field assigned but never used
#pragma warning disable 649 // CS0649 Field is never assigned to
#pragma warning disable 219 // CS0219 Variable assigned but never used

#nullable disable

using System;
using System.Collections.Generic;
using System.Drawing;
using Alternet.Syntax;
using Alternet.Syntax.CodeCompletion;
using Alternet.Syntax.Lexer;
using System.Windows.Input;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Metal.Pages;

/// <summary>
/// Syntax parser for FRE input files.
/// </summary>
public class FreParser : SyntaxParser
{
    private const int DefaultState = 0; // Lexer state number

    /// <summary>
    /// Plain text style number.
    /// </summary>
    private const int PlainTextStyle = 0;

    /// <summary>
    /// Comment style number.
    /// </summary>
    private const int CommentStyle = 1;

    /// <summary>
    /// Known card style number.
    /// </summary>
    private const int CardStyle = 2;

    /// <summary>
    /// Field name style number.
    /// </summary>
    private const int FieldStyle = 3;

    /// <summary>
    /// String style number.
    /// </summary>
    private const int StringStyle = 4;

    /// <summary>
    /// Symbol style number.
    /// </summary>
    private const int SymbolStyle = 5;

    /// <summary>
    /// Unknown card style number.
    /// </summary>
    private const int UnknownCardStyle = 6;

    /// <summary>
    /// Lexer process for lexing white space.
    /// </summary>
    protected LexerProc lexWhiteSpaceProc;

    /// <summary>
    /// Lexer process for lexing symbols.
    /// </summary>
    protected LexerProc lexSymbolProc;

    /// <summary>
    /// Lexer process for lexing comment block.
    /// </summary>
    protected LexerProc lexCommentProc;

    /// <summary>
    /// Lexer process for lexing std identifier.
    /// </summary>
    protected LexerProc lexIdentifierProc;

    /// <summary>
    /// Lexer process for lexing strings.
    /// </summary>
    protected LexerProc lexStringProc;

    private int cardCheckState;

    /// <summary>
    /// Delimiter reported by FreReader.CheckCards; until GetSyntaxErrors has run it holds the
    /// default value. LexString ends a string at it as well as at '/'.
    /// </summary>
    private char stringDelimiter;

    /// <inheritdoc/>
    public override int GetSyntaxErrors(IList<ISyntaxError> errors)
    {
        List<FreError> freErrors = new List<FreError>();
        // The error check runs first because it also yields the string delimiter; the string proc
        // is then registered for '/' and that delimiter, so coloring follows the delimiter the
        // file uses.
        FreReader.CheckCards(Strings, freErrors, out cardCheckState, out
            stringDelimiter);
        RegisterLexerProc(DefaultState, new char[] { '/', stringDelimiter },
            lexStringProc);
        // The list is cleared and refilled on each call, so the returned count covers only the
        // errors from this pass.
        errors.Clear();
        foreach (var freError in freErrors)
        {
            errors.Add(new SyntaxError(freError.Position, freError.Name,
                freError.Description));
        }

        return errors.Count;
    }

    /// <inheritdoc/>
    public override int Outline(IList<Alternet.Common.IRange> ranges)
    {
        ranges.Clear();

        // n advances in both loops; when the inner loop breaks on the next card line, n is left on
        // that line so the outer loop starts a new card there.
        int n = 0;
        while (n < Strings.Count)
        {
            int startLine = n;
            int lastNonTowithFirstSurroundLine = n;

            string line = Strings[n].TrimEnd();
            // Only lines longer than four characters carry a tag. A blank or '*'-led tag means a
            // continuation or comment line, and such a line starts no fold.
            string tag = line.Length > 4
                ? line.Substring(0, 4).ToUpper()
                : string.Empty;
            n++;
            if(string.IsNullOrWhiteSpace(tag)||tag.TrimStart()[0]=='*')
                continue;

            // Collect the continuation lines of the card, skipping comment lines
            for (; n < Strings.Count; n++)
            {
                line = Strings[n].TrimEnd();
                // Short lines and '*' comments are stepped over without ending the card; because
                // of TrimEnd, a line of four or more characters still has a character after
                // TrimStart.
                if (line.Length < 4 || line.TrimStart()[0] == '*')
                    continue;
                // Blank first four columns mark a continuation line and extend the fold; any other
                // line ends the card.
                if (string.IsNullOrWhiteSpace(line.Substring(0, 4)))
                    lastNonTowithFirstSurroundLine = n;

                else break;
            }


            if (lastNonTowithFirstSurroundLine > startLine)
            {
                ranges.Add(new OutlineRange(
                    new Point(Strings[startLine].Length, startLine),
                    new Point(Strings[lastNonTowithFirstSurroundLine].Length,
                        lastNonTowithFirstSurroundLine), 1, "Comment"));
            }
        }

        return base.Outline(ranges);
    }

    /// <inheritdoc/>
    public override void CodeCompletion(string text, StringItemInfo[] textData,
        Point position, CodeCompletionArgs e)
    {
        var t = GetCompletionType(e, textData, position);

        switch (t)
        {
            case CodeCompletionType.ListMembers:
            {
                // The card list is offered only at column 0, where a card tag begins.
                if (position.X != 0)
                    return;
                var members = CreateListMembers();
                // Items keep the PSCards enumeration order because MyListMembers turns sorting
                // off.
                foreach (var pair in PSLibrary.PSCards)
                {
                    var member = members.CreateListMember();
                    member.Description = pair.Value.Description;
                    member.InsertText = pair.Key;
                    member.Name = pair.Key + " - " + pair.Value.Description;
                    members.Add(member);
                }

                e.Provider = members;
                e.NeedShow = members.Count > 0;
                return;
            }
            case CodeCompletionType.CompleteWord:
            {
                string tag;
                string leftString;
                string fieldText;

                text = RemovePlainText(text, textData);
                // This case is triggered by typing '=', so the caret sits just after it; X - 1
                // points TryGetFieldAt at the '=' itself in findEquity mode.
                if (!TryGetFieldAt(text, position.Y, position.X - 1, out tag,
                        out leftString, out fieldText, true))
                    return;

                PSCard currentCard;
                // A miss in the card, field or function lookup returns without showing a list.
                if (!PSLibrary.PSCards.TryGetValue(tag, out currentCard))
                    return;

                PSField toFindField;
                if (!currentCard.PSFields.TryGetValue(leftString, out toFindField))
                    return;

                if (toFindField.Function == null ||
                    !PSLibrary.PSFunctions.ContainsKey(toFindField.Function))
                    return;

                var providerList = CreateListMembers();
                PSFunction function = PSLibrary.PSFunctions[toFindField.Function];
                for (int i = 0; i < function.Values.Count; i++)
                {
                    var member = providerList.CreateListMember();
                    // An empty value gives a name made of its description alone; otherwise the
                    // name is 'value - description'.
                    member.Name = (function.Values[i] == ""
                        ? ""
                        : function.Values[i] + " - ") + function.Descriptions[i];
                    member.Description = function.Descriptions[i];
                    member.InsertText = function.Values[i];
                    providerList.Add(member);
                }

                e.Provider = providerList;
                e.NeedShow = providerList.Count > 0;
                return;
            }
            case CodeCompletionType.QuickInfo:
            {
                // Hover info is shown only while left Ctrl is held.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl))
                    return;

                string tag;
                string leftString;
                string fieldText;

                text = RemovePlainText(text, textData);
                // The caret column is used as is; with findEquity false, TryGetFieldAt also
                // accepts the caret on the tag or anywhere in a field name.
                if (!TryGetFieldAt(text, position.Y, position.X, out tag,
                        out leftString, out fieldText, false))
                    return;

                PSCard toFindCard;
                if (!PSLibrary.PSCards.TryGetValue(tag, out toFindCard))
                    return;

                // An empty field name means the caret was on the card tag, so the card's
                // description is shown.
                if (string.IsNullOrEmpty(leftString))
                {
                    var cardInfo = new QuickInfo();
                    cardInfo.Text = toFindCard.Description;
                    e.Provider = cardInfo;
                    e.NeedShow = true;
                    e.ToolTip = true;
                    return;
                }

                PSField toFindField;
                toFindCard.PSFields.TryGetValue(leftString, out toFindField);

                if (toFindField == null)
                {
                    // Fallback for names that are not listed: find the first X, Y or Z; if it is
                    // the first character, look up the second, otherwise look up the first. So
                    // 'XA' and 'AX' both try 'A', and 'A1Y' tries 'A'.
                    int descriptionLine = leftString.IndexOfAny(new[]{'X', 'Y', 'Z'});
                    if (descriptionLine == -1 || leftString.Length < 2)
                        return;

                    string fieldTag;
                    if( descriptionLine==0)
                        fieldTag="" + leftString[1];
                    else
                        fieldTag=leftString[0] + "";
                    toFindCard.PSFields.TryGetValue(fieldTag, out toFindField);
                }

                if (toFindField == null || string.IsNullOrEmpty(toFindField.Description))
                    return;

                var fieldInfo = new QuickInfo();
                fieldInfo.Text = toFindField.Description;

                PSFunction function;
                if (toFindField.Function != null &&
                    PSLibrary.PSFunctions.TryGetValue(toFindField.Function, out function))
                {
                    // If the hovered value equals one of the function's values, that value's
                    // description is appended directly to the field description; the first match
                    // wins.
                    for (int i = 0; i < function.Values.Count; i++)
                    {
                        if (function.Values[i] == fieldText)
                        {
                            fieldInfo.Text = fieldInfo.Text + "" + function.Descriptions[i];
                            break;
                        }
                    }
                }

                e.Provider = fieldInfo;
                e.NeedShow = true;
                e.ToolTip = true;
                return;
            }
            default:
                return;
        }
    }

    /// <inheritdoc />
    public override CodeCompletionType GetCompletionType(char ch)
    {
        // Typing '=' after a field name opens the value list in the CompleteWord case of
        // CodeCompletion.
        if (ch == '=')
            return CodeCompletionType.CompleteWord;

        return CodeCompletionType.None;
    }

    /// <inheritdoc />
    protected override IListMembers CreateListMembers()
    {
        // Sorting is turned off in MyListMembers, so items appear in the order they are added.
        return new FreParser.MyListMembers();
    }

    /// <inheritdoc/>
    protected override void InitStyles()
    {
        // Styles are added in the order of the style number constants, PlainText 0 through
        // Invocation 6, so CardStyle shows as Keyword and UnknownCardStyle as Invocation.
        AddStyle("PlainText", Color.Black, FontStyle.Regular);

        AddStyle("Comment", Color.Navy, FontStyle.Italic, true);

        AddStyle("Keyword", Color.Black, FontStyle.Bold);

        AddStyle("Identifier", Color.DarkRed, FontStyle.Regular);

        AddStyle("String", Color.Blue, FontStyle.Regular, true);

        AddStyle("Symbols", Color.Black, FontStyle.Regular);

        AddStyle("Invocation", Color.Black, FontStyle.Italic);
    }

    /// <inheritdoc/>
    protected override void InitLexer()
    {
        base.InitLexer();

        lexWhiteSpaceProc =
            new LexerProc(LexWhiteSpace);

        lexSymbolProc =
            new LexerProc(LexSymbol);

        lexCommentProc =
            new LexerProc(LexComment);

        lexIdentifierProc =
            new LexerProc(LexIdentifier);

        lexStringProc =
            new LexerProc(LexString);

        RegisterLexerProc(DefaultState, lexWhiteSpaceProc);
        // Printable characters 33 to 255 default to the symbol proc; the narrower registrations
        // after it give '*', letters, digits, '_' and the string openers their own procs.
        RegisterLexerProc(DefaultState, (char)33, (char)255, lexSymbolProc);
        // A '*' anywhere in the line starts a comment that LexComment runs to the end of source.
        RegisterLexerProc(DefaultState, '*', lexCommentProc);

        RegisterLexerProc(DefaultState, 'a', 'z', lexIdentifierProc);
        RegisterLexerProc(DefaultState, 'A', 'Z', lexIdentifierProc);
        RegisterLexerProc(DefaultState, '0', '9', lexIdentifierProc);
        RegisterLexerProc(DefaultState, '_', lexIdentifierProc);

        // These are the first string openers; GetSyntaxErrors registers '/' again together with
        // the delimiter it finds.
        RegisterLexerProc(DefaultState, new char[] { '/', '?' }, lexStringProc);
    }

    /// <inheritdoc/>
    protected virtual int LexWhiteSpace()
    {
        LexSpace();
        return PlainTextStyle;
    }

    /// <summary>
    /// Used to lex symbol information.
    /// </summary>
    /// <returns>Used to lex symbol information.</returns>
    protected virtual int LexSymbol()
    {
        // Each symbol token is exactly one character.
        currentPos++;
        return SymbolStyle;
    }

    /// <summary>
    /// Lexes a block comment.
    /// </summary>
    /// <returns>Lexes a block comment.</returns>
    protected virtual int LexComment()
    {
        currentPos = source.Length;
        return CommentStyle;
    }

    /// <summary>
    /// Lexes a string.
    /// </summary>
    /// <returns>Lexes a string.</returns>
    protected virtual int LexString()
    {
        int endPos;
        char ch;

        // Only a '/' or delimiter right after '=' opens a value string; LexIdentifier already took
        // that '=' into the field token. Anywhere else the character is a one-character symbol.
        if (currentPos == 0 || source[currentPos - 1] != '=')
        {
            currentPos++;
            return SymbolStyle;
        }

        endPos = source.Length;
        currentPos++;

        // The string includes its opening character and runs through the next '/' or delimiter, or
        // to the end of source if there is none; in A=/abc/ B=1 the token is /abc/.
        while (currentPos < endPos)
        {
            ch = source[currentPos];

            if (ch == '/' || ch == stringDelimiter)
            {
                currentPos++;
                break;
            }

            currentPos++;
        }

        return StringStyle;
    }

    /// <summary>
    /// Lexes an identifier.
    /// </summary>
    /// <returns>A identifier.</returns>
    protected virtual int LexIdentifier()
    {
        bool isFirstPos = currentPos == 0;
        LexIdent();
        // A token starting at column 0 is cut to four characters, the width of a card tag, so in
        // GRIDX only GRID is looked up and X is lexed as the next token.
        if (isFirstPos && currentPos > 4)
            currentPos = 4;

        if (isFirstPos)
        {
            // Known tags get the card style; any other tag gets the unknown card style.
            if (PSLibrary.PSCards.TryGetValue(TokenString.ToUpper(),
                    out var toFindCard))
                return CardStyle;

            return UnknownCardStyle;
        }

        // Away from column 0, a name directly followed by '=' is a field and takes the '=' into
        // its token; other words, values included, are symbols.
        if (currentPos < source.Length && source[currentPos] == '=')
        {
            currentPos++;
            return FieldStyle;
        }

        return SymbolStyle;
    }

    private string GetCardTag(string left, int tagHeadNumber)
    {
        string result;
        if (left.Length > 4)
            result = left.Substring(0, 4);
        else result = string.Empty;

        for (; tagHeadNumber > 0; tagHeadNumber--)
        {
            if (!string.IsNullOrWhiteSpace(result))
                break;
            left = Strings[tagHeadNumber - 1];
            if (left.Length > 4)
                result = left.Substring(0, 4);
            else result = string.Empty;
        }

        return result.ToUpper();
    }

    /// <summary>
    /// Finds the card tag, the uppercased field name and, when hovering, the value around column
    /// startIndex. With findEquity true, startIndex must be on an '='. With it false, the caret may
    /// be on the tag or on a field name. Returns false for an out-of-range column, a line shorter
    /// than four, a missing '=' or a missing name.
    /// </summary>
    private bool TryGetFieldAt(string line, int lineNumber, int startIndex, out string tag,
        out string leftText, out string fieldText, bool findEquity)
    {
        int lastSlashLive;
        leftText = string.Empty;
        fieldText = string.Empty;
        tag = string.Empty;

        if(startIndex<0)
            return false;
        if (startIndex > line.Length)
            return false;
        if(line.Length<4)
            return false;

        if (!findEquity)
        {
            if (startIndex < 4)
            {
                // Caret on the tag: accepted only when the line is exactly four characters long or
                // its fifth character is a space. leftText stays empty, which tells the caller to
                // show the card.
                if (line.Length != 4 && line[4] != ' ')
                    return false;

                tag = line.Substring(0, 4);
                return true;
            }

            // Skips right over the rest of the name; in 'GRID ID=5 XA=1' with the caret on X at
            // column 10, it stops at the '=' in column 12.
            while (startIndex < line.Length && char.IsLetterOrDigit(line[startIndex]))
                startIndex++;

            if (startIndex == line.Length)
                return false;
        }

        if (line[startIndex] != '=')
            return false;

        lastSlashLive = startIndex;
        startIndex--;
        // At least one letter or digit must come before '='; the scan left collects the whole
        // name, 'XA' in the example.
        if (startIndex < 0 || !char.IsLetterOrDigit(line[startIndex]))
            return false;

        int lastNonDigitOrLetterStartIndex = startIndex;
        startIndex--;
        while (startIndex >= 0 && char.IsLetterOrDigit(line[startIndex]))
        {
            startIndex--;
        }

        leftText = line.Substring(startIndex + 1,
            lastNonDigitOrLetterStartIndex - startIndex).ToUpper();

        startIndex = lastSlashLive + 1;
        // The value is read only when hovering and only if it starts with a letter or digit; it
        // runs to the next space or the line end, giving '1' in the example.
        if (!findEquity && startIndex < line.Length &&
            char.IsLetterOrDigit(line[startIndex]))
        {
            startIndex++;
            while (startIndex < line.Length && line[startIndex] != ' ')
                startIndex++;

            fieldText = line.Substring(lastSlashLive + 1, startIndex - lastSlashLive - 1);
        }

        // Continuation lines get the tag of the card line above them.
        tag = GetCardTag(line, lineNumber).ToUpper();
        if (string.IsNullOrWhiteSpace(tag))
            return false;

        return !string.IsNullOrWhiteSpace(leftText);
    }

    /// <inheritdoc />
    public class MyListMembers : ListMembers
    {
        /// <inheritdoc />
        public override bool NeedSort => false;
    }
}
