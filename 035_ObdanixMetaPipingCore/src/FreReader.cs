/*
 * Parses card-based input text. Each card starts with a four-character name and may continue on
 * lines that start with four blanks, and '*' starts comment text. ReadIDEN and ReadInfo scan only
 * the leading IDEN and INFO cards for settings such as units, delimiter, vertical axis, code and
 * edition. ReadCards is the main pass: it takes settings from ReadIDEN, checks each card against
 * PSLibrary.PSCards and each field against its type, and fills a card list, an error list or both.
 * CheckCards and ReadCurrentCard are thin wrappers over ReadCards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// FreReader
    /// </summary>
    public static class FreReader
    {
        /// <summary>
        /// Removes the comment part of a line
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string RemoveComment(string line)
        {
            // Everything from the first '*' to the end of the line is comment text, and trailing
            // blanks are trimmed. Leading blanks stay, so a continuation line still starts with
            // four blanks.
            var index = line.IndexOf('*');
            if (index > -1)
            {
                // A line that is all comment becomes empty, which every caller treats as a blank
                // line to skip.
                if (index == 0)
                {
                    return "";
                }

                line = line.Substring(0, index);
            }

            // Trimming the end also turns a line of only blanks into an empty string.
            return line.TrimEnd();
        }

        /// <summary>
        /// Gets the value of a parameter
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetParameterValue(string text, string key, bool quoted = false)
        {
            // The match ignores case and has no word boundary, so "CODE" also matches inside a
            // longer key ending in CODE. The value begins just after the '=' and, when quoted,
            // the opening quote sits there.
            var index = text.IndexOf(key + "=", System.StringComparison.InvariantCultureIgnoreCase);
            if (index == -1)
            {
                // A missing key gives an empty string, which callers read as a value that was not
                // given.
                return "";
            }
            // From here index + 3 is the first character after the '='.
            index += key.Length - 2;
            // In quoted mode, the character after the '=' is taken as the quote, whatever it is,
            // and the value is the text up to its next occurrence, with the quotes excluded; for
            // text PLANT='Unit 1' X=2 and key PLANT, the match is at 0 and index becomes 3. The
            // quote is then text[6], the closing quote is at 13, and Substring(7, 6) gives Unit 1.
            if (quoted)
            {
                if (index < text.Length - 4)
                {
                    var valueEnd = text.IndexOf(text[index + 3], index + 4);
                    if (valueEnd == -1)
                    {
                        // An unterminated quote yields an empty string rather than the rest of the
                        // text.
                        return "";
                    }

                    return text.Substring(index + 4, valueEnd - index - 4);
                }

                return "";
            }
            else if (index < text.Length - 3)
            {
                // An unquoted value runs to the next blank or to the end of the text; for CODE=E
                // EDITION=2 with key CODE, index becomes 2, the value starts at 5 and ends before
                // the blank at 6, giving E.
                var valueEnd = text.IndexOf(' ', index + 3);
                if (valueEnd == -1)
                {
                    return text.Substring(index + 3);
                }

                return text.Substring(index + 3, valueEnd - index - 3);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Read IDEN card
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadIDEN(IList<string> lines, out int units, out char delimitor, out bool zVertical)
        {
            // These defaults stand when no IDEN card leads the input; the blank axis later falls
            // back to the units-based choice of vertical axis.
            units = 0;
            delimitor = '?';
            var axis = ' ';
            var idenFound = false;
            for (int i = 0, ii = lines.Count; i < ii; i++)
            {
                var text = RemoveComment(lines[i]);
                if (text.Length == 0)
                {
                    continue;
                }
                else if (text.Length < 4)
                {
                    // A non-empty line shorter than four characters cannot hold a card name, so it
                    // ends the scan.
                    break;
                }
                else
                {
                    var cardName = text.Substring(0, 4).ToUpper();
                    if (idenFound)
                    {
                        // Only continuation lines, which start with four blanks, belong to the
                        // IDEN card, and any other line ends the loop.
                        if (cardName != "    ")
                        {
                            break;
                        }
                    }
                    else if (cardName == "IDEN")
                    {
                        idenFound = true;
                    }
                    else
                    {
                        // Any other card as the first non-blank line means the input has no
                        // leading IDEN card, so the defaults are returned.
                        break;
                    }
                }
                // Each value is the character just after the keyword and its '='; the index is
                // moved so that the offsets below land there.
                var index = text.IndexOf("DELIM=", System.StringComparison.InvariantCultureIgnoreCase);
                if (index > -1) index += 3;
                if (index > -1 && index < text.Length - 3)
                {
                    delimitor = text[index + 3];
                }
                index = text.IndexOf("SYS_UNITS=", System.StringComparison.InvariantCultureIgnoreCase);
                // SYS_UNITS= is ten characters long, so 7 here plus the 3 used below lands just
                // after the '='.
                if (index > -1) index += 7;
                if (index > -1 && index < text.Length - 3)
                {
                    // Only '1' and '2' are recognised, and any other character gives 0; every IDEN
                    // line is searched, so a value on a later line overrides an earlier one.
                    units = (text[index + 3] == '0' ? 0 : (text[index + 3] == '1' ? 1 : (text[index + 3] == '2' ? 2 : 0)));
                }
                index = text.IndexOf("Z_AXIS=", System.StringComparison.InvariantCultureIgnoreCase);
                // Z_AXIS= is seven characters long: 3 here plus the 4 used below.
                if (index > -1) index += 3;
                if (index > -1 && index < text.Length - 4)
                {
                    axis = text[index + 4];
                }
            }

            // An explicit Z or z makes Z vertical; with no Z_AXIS value found, Z is vertical only
            // for units 0, and any other axis letter gives false.
            zVertical = (axis == 'Z' || axis == 'z' ? true : (axis == ' ' ? units == 0 : false));
        }

        /// <summary>
        /// Read INFO card
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadInfo(IList<string> lines, out char code, out int edition, out int units, out bool zVertical, out string plant, out string engineer)
        {
            // section records which card the continuation lines belong to: -1 before any IDEN or
            // INFO card, 0 for IDEN and 1 for INFO.
            var section = -1;
            var idenText = "";
            var infoText = "";
            for (int i = 0, ii = lines.Count; i < ii; i++)
            {
                var text = RemoveComment(lines[i]);
                if (text.Length == 0)
                {
                    continue;
                }
                else if (text.Length < 4)
                {
                    break;
                }

                var cardName = text.Substring(0, 4).ToUpper();
                if (cardName == "IDEN")
                {
                    section = 0;
                    if (text.Length > 5)
                    {
                        // The text after the card name and its separating blank is kept for the
                        // parameter searches below; a second IDEN card replaces the gathered text
                        // instead of extending it.
                        idenText = text.Substring(5);
                    }
                }
                else if (cardName == "INFO")
                {
                    section = 1;
                    if (text.Length > 5)
                    {
                        infoText = text.Substring(5);
                    }
                }
                else if (cardName == "    ")
                {
                    if (section == 0)
                    {
                        // The continuation text, minus its four leading blanks, is appended
                        // directly with no separator.
                        idenText += text.Substring(4);
                    }
                    else if (section == 1)
                    {
                        infoText += text.Substring(4);
                    }
                    else
                    {
                        // A continuation line met before any IDEN or INFO card ends the header
                        // scan.
                        break;
                    }
                }
                else
                {
                    // Any other card ends the header scan, so only leading IDEN and INFO cards are
                    // read.
                    break;
                }
            }

            var value = GetParameterValue(idenText, "CODE");
            // An absent CODE gives '0'; otherwise only the first character of its value is kept.
            code = (value == "" ? '0' : value[0]);
            value = GetParameterValue(infoText, "EDITION");
            // int.TryParse leaves edition at 0 on failure; with code 'E', a missing or unreadable
            // edition becomes 1 instead.
            if (!int.TryParse(value, out edition) && code == 'E')
            {
                edition = 1;
            }
            value = GetParameterValue(idenText, "SYS_UNITS");
            // Units stay 0 when SYS_UNITS is missing or is not an integer.
            int.TryParse(value, out units);
            value = GetParameterValue(idenText, "Z-AXIS");
            // Only True or true turns the Z axis on explicitly; a missing value falls back to
            // units 0, and any other text gives false.
            zVertical = (value == "" ? units == 0 : (value == "True" || value == "true" ? true : false));
            // PLANT and ENGINEER are read in quoted mode, so their values may contain blanks.
            plant = GetParameterValue(idenText, "PLANT", true);
            engineer = GetParameterValue(idenText, "ENGINEER", true);
        }

        /// <summary>
        /// Read current card
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadCurrentCard(int line, IList<string> lines, out FreCard card, out int units, out char delimitor, out bool zVertical, out int start, out int end)
        {
            // These defaults, with a null card, are returned whenever no single card can be
            // isolated around the line.
            units = 0;
            delimitor = '?';
            zVertical = true;
            card = null;
            start = 0;
            end = line;
            // Above the first line there is no card; an end of -1 would make ReadCards read the
            // whole file.
            if (line < 0)
            {
                return;
            }
            var lineFound = false;
            // The backward scan finds the card header: blank lines are passed over, the first
            // non-blank line met caps end, and the first line not starting with four blanks
            // becomes start; if only continuation lines lie above, start stays 0.
            for (int i = line; i >= 0; i--)
            {
                var text = RemoveComment(lines[i]);
                if (text.Length == 0)
                {
                    continue;
                }
                else if (text.Length < 4)
                {
                    // A short non-blank line on the way up means the line is not inside a readable
                    // card, so card stays null.
                    return;
                }

                if (!lineFound)
                {
                    lineFound = true;
                    end = i;
                }
                if (text.Substring(0, 4) != "    ")
                {
                    start = i;
                    break;
                }
            }
            // The forward scan extends end over the following continuation lines, stepping over
            // blank lines and stopping at the next header or short line.
            for (int i = line + 1, ii = lines.Count; i < ii; i++)
            {
                var text = RemoveComment(lines[i]);
                if (text.Length == 0)
                {
                    continue;
                }
                else if (text.Length < 4 || text.Substring(0, 4) != "    ")
                {
                    break;
                }

                end = i;
            }
            var foundCards = new List<FreCard>();
            // ReadCards reads just start..end and gets no input file, so a FILE card is recorded
            // but never opened; units, delimiter and axis still come from the leading IDEN card,
            // because ReadIDEN scans from the first line.
            ReadCards("", lines, foundCards, null, out units, out delimitor, out zVertical, start, end);

            // Any other count, as for an unsupported card name or a range holding only comments,
            // leaves card null.
            if (foundCards.Count == 1)
            {
                card = foundCards[0];
            }
        }

        /// <summary>
        /// Check cards
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckCards(IList<string> lines, IList<FreError> errors, out int units, out char delimitor)
        {
            // With no card list, ReadCards only validates, and it returns before opening any FILE
            // card; the vertical-axis result is discarded.
            ReadCards("", lines, null, errors, out units, out delimitor, out var zVertical);
        }

        /// <summary>
        /// Read cards
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadCards(string inputFile, IList<string> lines, IList<FreCard> cards, IList<FreError> errors, out int units, out char delimitor, out bool zVertical, int start = 0, int end = -1)
        {
            // Either list may be null, which turns off card building or error reporting; any list
            // that is given is cleared first.
            var hasCards = (cards != null);
            var hasErrors = (errors != null);
            if (hasCards)
            {
                cards.Clear();
            }
            if (hasErrors)
            {
                errors.Clear();
            }
            units = 0;
            delimitor = '?';
            zVertical = true;
            if (lines.Count == 0)
            {
                return;
            }
            var usedKeywords = new HashSet<string>();
            var titles = new List<string>();
            // The IDEN settings always come from the leading lines, even when only start..end is
            // read; non-zero units make length fields use the imperial reader.
            ReadIDEN(lines, out units, out delimitor, out zVertical);
            double number = 0;
            var imperial = (units != 0);
            FreCard card = null;
            PSCard psCard = null;
            var cardName = "";
            var skip = false;
            // angleMode applies only inside an ANGL card: 0 before ANG or ANP, 1 after ANG, and 2
            // after ANP, where value pairs with '/' are accepted.
            var angleMode = 0;
            // source is the list being read: either the input lines or the lines of a file opened
            // by a FILE card. fileLine keeps the FILE card's index, so reading resumes after that
            // card and errors in the included file point at it.
            IList<string> source = lines;
            var inFile = false;
            var fileLine = -1;
            var index = start - 1;
            int lineNumber;
            // An end of -1 means read to the last line.
            if (end == -1)
            {
                end = lines.Count - 1;
            }

            while (true)
            {
                index++;
                if (inFile)
                {
                    // At the end of an included file, reading switches back to the main lines, and
                    // the continue advances index from fileLine to the line after the FILE card;
                    // the end limit applies only to main lines.
                    if (index == source.Count)
                    {
                        inFile = false;
                        source = lines;
                        index = fileLine;
                        continue;
                    }
                    else
                    {
                        lineNumber = fileLine;
                    }
                }
                else
                {
                    if (index > end)
                    {
                        break;
                    }
                    else
                    {
                        lineNumber = index;
                    }
                }

                var text = source[index].TrimEnd();
                int length = text.Length;
                // Blank lines and lines whose first non-blank character is '*' are gathered as
                // titles when cards are built; they become either the Titles of the next card or
                // raw fields of the current card.
                if (length == 0 || text.TrimStart()[0] == '*')
                {
                    if (hasCards)
                    {
                        titles.Add(text);
                    }
                    continue;
                }
                else if (length < 4)
                {
                    if (hasErrors)
                    {
                        errors.Add(new FreError(new Point(0, lineNumber), text, "Invalid card.", 'e'));
                    }
                    // The short text becomes the card name with skip set, so its continuation
                    // lines are ignored without further errors.
                    cardName = text;
                    skip = true;
                    continue;
                }

                var name = text.Substring(0, 4).Trim().ToUpper();
                // A blank name marks a continuation line of the current card.
                if (name.Length == 0)
                {
                    if (skip)
                    {
                        continue;
                    }
                    else if (cardName == "")
                    {
                        if (hasErrors)
                        {
                            errors.Add(new FreError(new Point(0, lineNumber), "*   ", "No card specfied.", 'e'));
                        }
                        skip = true;
                        continue;
                    }
                    else if (titles.Count > 0)
                    {
                        for (int count = titles.Count, titleIndex = 0; titleIndex < count; titleIndex++)
                        {
                            card.AddField("", titles[titleIndex], index + titleIndex - count, 0);
                        }
                        titles.Clear();
                    }
                }
                else
                {
                    // Trim removes blanks, so a name shorter than four characters, such as AB from
                    // a field of AB and two blanks, is rejected.
                    if (name.Length != 4)
                    {
                        if (hasErrors)
                        {
                            errors.Add(new FreError(new Point(0, lineNumber), name, "Invalid card.", 'e'));
                        }
                        skip = true;
                        continue;
                    }
                    else if (length > 4 && text[4] != ' ')
                    {
                        if (hasErrors)
                        {
                            // Parameters must start after a blank in the fifth column.
                            errors.Add(new FreError(new Point(0, lineNumber), name, "Card and parameters must be seperated by space.", 'e'));
                        }
                        skip = true;
                        continue;
                    }
                    else if (PSLibrary.PSCards.TryGetValue(name, out psCard))
                    {
                        cardName = name;
                        if (hasCards)
                        {
                            // A card from an included file keeps both the FILE card's line and its
                            // own line in that file.
                            card = (inFile ? new FreCard(name, fileLine, index) : new FreCard(name, index));
                            cards.Add(card);
                            if (titles.Count > 0)
                            {
                                // Pending titles move to the new card, and a fresh list is started
                                // so that the card keeps its own.
                                card.Titles = titles;
                                titles = new List<string>();
                            }
                        }
                        // Repeated keywords are checked per card, so the set starts over here.
                        usedKeywords.Clear();
                        skip = false;
                        angleMode = 0;
                    }
                    else
                    {
                        if (hasErrors)
                        {
                            errors.Add(new FreError(new Point(0, lineNumber), name, "Unsupported card.", 'e'));
                        }
                        skip = true;
                        continue;
                    }

                    // CSTA ends the whole read: when cards are built, every later line of the
                    // current source is added to this card as raw text, and nothing after it is
                    // checked.
                    if (cardName == "CSTA")
                    {
                        if (!hasCards)
                        {
                            break;
                        }
                        for (int rest = index + 1, restCount = source.Count; rest < restCount; rest++)
                        {
                            card.AddField("", source[rest], rest, 0);
                        }
                        break;
                    }
                    else if (cardName == "BEND")
                    {
                        // BEND cards are accepted by name, but their parameters and continuation
                        // lines are passed over unchecked.
                        skip = true;
                        continue;
                    }
                    else if (cardName == "FILE")
                    {
                        // Only one level of inclusion is read; a FILE card inside an included file
                        // is reported and ignored.
                        if (inFile)
                        {
                            if (hasErrors)
                            {
                                errors.Add(new FreError(new Point(0, lineNumber), name, "Recursive file referencing.", 'e'));
                            }
                            continue;
                        }
                        var fileSpec = (length > 4 ? text.Substring(5).Trim() : "");
                        // The file part must begin with PCF in any case and hold at least one more
                        // character; for PCFpipe.pcf the file name becomes pipe.pcf.
                        if (fileSpec == "" || fileSpec.Length < 4 || fileSpec.Substring(0, 3).ToUpper() != "PCF")
                        {
                            if (hasErrors)
                            {
                                errors.Add(new FreError(new Point(0, lineNumber), name, "Unsupported file type.", 'e'));
                            }
                            continue;
                        }
                        else if (!hasCards)
                        {
                            // Without a card list nothing is opened, so validation never reads
                            // included files.
                            continue;
                        }
                        var fileName = fileSpec.Substring(3);
                        card.AddField("FileName", fileName, index, 5);
                        if (inputFile == "")
                        {
                            // With no input file, the name is recorded but no file is opened.
                            continue;
                        }
                        // A name that does not start with a drive letter, colon and backslash is
                        // taken relative to the input file's folder, so pipe.pcf next to
                        // C:\jobs\a.fre becomes C:\jobs\pipe.pcf.
                        if (fileName.Length <= 3 || fileName[1] != ':' || fileName[2] != '\\')
                        {
                            fileName = Path.GetDirectoryName(inputFile) + "\\" + fileName;
                        }
                        if (File.Exists(fileName))
                        {
                            source = File.ReadAllLines(fileName, Encoding.GetEncoding(1252));
                            inFile = true;
                            cardName = "";
                            fileLine = index;
                            index = -1;
                        }
                        else
                        {
                            if (hasErrors)
                            {
                                errors.Add(new FreError(new Point(0, lineNumber), name, "Not found.", 'e'));
                            }
                        }
                        continue;
                    }
                }

                // Fields are scanned from the fifth column; each one is a two-character keyword,
                // an '=' and a value, separated by blanks, and a '*' stores the rest of the line
                // as a comment field named #.
                for (int pos = 4; pos < length;)
                {
                    if (text[pos] == '*')
                    {
                        if (!hasCards)
                        {
                            break;
                        }
                        card.AddField("#", text.Substring(pos + 1), index, pos);
                        break;
                    }
                    else if (text[pos] == ' ')
                    {
                        pos++;
                        continue;
                    }

                    var fieldStart = pos;
                    var keyword = (pos == length - 1 ? text[pos].ToString() : text.Substring(pos, 2)).ToUpper();
                    // Fewer than three characters left, or exactly three ending in '=', leave no
                    // room for a value, so the rest of the line is dropped.
                    if (pos > length - 3 || (pos > length - 4 && text[pos + 2] == '='))
                    {
                        if (hasErrors)
                        {
                            errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid parameter.", 'e'));
                        }
                        break;
                    }
                    else if (text[pos + 1] == ' ')
                    {
                        if (hasErrors)
                        {
                            errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "= not found.", 'e'));
                        }
                        break;
                    }
                    else if (text[pos + 2] != '=')
                    {
                        // A token without '=' as its third character is read as a value pair only
                        // in ANP mode or in ANGL and RTNP cards; anywhere else it is invalid
                        // usage, and the rest of the card is skipped.
                        if (angleMode == 2)
                        {
                            var slash = -1;
                            var pairEnd = pos + 1;
                            // The pair runs to the next blank and the last '/' splits it, with
                            // both sides required to parse as numbers, as in 12.5/30; the whole
                            // token is stored as the keyword with an empty value, even when a
                            // number is reported as bad.
                            for (; pairEnd < length; pairEnd++)
                            {
                                if (text[pairEnd] == ' ')
                                {
                                    break;
                                }
                                else if (text[pairEnd] == '/')
                                {
                                    slash = pairEnd;
                                }
                            }
                            keyword = text.Substring(pos, pairEnd - pos);
                            if (slash == -1)
                            {
                                if (hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), name, "Invalid usage.", 'e'));
                                }
                                // Without a slash, the rest of the card is skipped.
                                skip = true;
                                break;
                            }
                            else if (!double.TryParse(text.Substring(pos, slash - pos), out number) || !double.TryParse(text.Substring(slash + 1, pairEnd - slash - 1), out number))
                            {
                                if (hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid value pair.", 'e'));
                                }
                            }
                            if (hasCards)
                            {
                                card.AddField(keyword, "", index, fieldStart);
                            }
                            pos = pairEnd + 1;
                            continue;
                        }
                        else if (cardName == "ANGL" || cardName == "RTNP")
                        {
                            // Here the last '-' splits the token, and both sides must be integers,
                            // as in 10-20; as with the '/' pairs, the token is stored whole as the
                            // keyword.
                            var dash = -1;
                            var pairEnd = pos + 1;
                            for (; pairEnd < length; pairEnd++)
                            {
                                if (text[pairEnd] == ' ')
                                {
                                    break;
                                }
                                else if (text[pairEnd] == '-')
                                {
                                    dash = pairEnd;
                                }
                            }
                            keyword = text.Substring(pos, pairEnd - pos);
                            if (dash == -1)
                            {
                                if (hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid usage.", 'e'));
                                }
                                skip = true;
                                break;
                            }
                            else if (!int.TryParse(text.Substring(pos, dash - pos), out var pairValue) || !int.TryParse(text.Substring(dash + 1, pairEnd - dash - 1), out pairValue))
                            {
                                if (hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid value pair.", 'e'));
                                }
                            }
                            if (hasCards)
                            {
                                card.AddField(keyword, "", index, fieldStart);
                            }
                            pos = pairEnd + 1;
                            continue;
                        }
                        else
                        {
                            if (hasErrors)
                            {
                                errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid usage.", 'e'));
                            }
                            skip = true;
                            break;
                        }
                    }

                    // valueStart is the first character after the '='.
                    var valueStart = pos + 3;
                    string value;
                    if (cardName == "IDEN" && keyword == "FIL")
                    {
                        value = text.Substring(valueStart, 1);
                        if (valueStart < length - 1 && text[valueStart + 1] != ' ')
                        {
                            if (hasErrors)
                            {
                                errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid usage.", 'e'));
                            }
                            break;
                        }
                        pos = valueStart + 2;
                    }
                    else
                    {
                        var valueEnd = valueStart;
                        var quote = ' ';
                        // A value starting with '/' or with the IDEN delimiter runs to the next
                        // occurrence of the same character and keeps both quote marks, so with
                        // delimiter ' the text PT='A B' gives the value 'A B'; other values run to
                        // the next blank.
                        if (text[valueStart] == '/' || text[valueStart] == delimitor)
                        {
                            quote = text[valueStart];
                            valueEnd++;
                        }
                        for (; valueEnd < length; valueEnd++)
                        {
                            if (text[valueEnd] == quote)
                            {
                                break;
                            }
                        }
                        if (quote != ' ')
                        {
                            // An unterminated quoted value takes the rest of the line and gets a
                            // closing quote added; after a closed quote, pos skips the quote and
                            // one separator.
                            value = (valueEnd < length ? text.Substring(valueStart, valueEnd - valueStart + 1) : text.Substring(valueStart, length - valueStart) + quote.ToString());
                            pos = valueEnd + 2;
                        }
                        else
                        {
                            value = text.Substring(valueStart, valueEnd - valueStart);
                            pos = valueEnd + 1;
                        }
                    }

                    if (hasCards)
                    {
                        card.AddField(keyword, value, index, fieldStart);
                    }
                    // A keyword the card does not define is tried again with '#' in place of an
                    // axis letter in its first or second place, so DX can match D# and XL can
                    // match #L.
                    if (!psCard.PSFields.TryGetValue(keyword, out var field))
                    {
                        for (int axisIndex = 0; axisIndex < 2; axisIndex++)
                        {
                            if (keyword[axisIndex] == 'X' || keyword[axisIndex] == 'Y' || keyword[axisIndex] == 'Z')
                            {
                                var genericKeyword = "";
                                if (axisIndex == 0)
                                {
                                    genericKeyword = "#" + keyword.Substring(1);
                                }
                                else
                                {
                                    genericKeyword = keyword.Substring(0, 1) + "#";
                                }
                                if (psCard.PSFields.TryGetValue(genericKeyword, out field))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (field == null)
                    {
                        if (hasErrors)
                        {
                            errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid keyword.", 'e'));
                        }
                    }
                    else
                    {
                        if (cardName == "ANGL")
                        {
                            // In ANGL, ANG and ANP switch the mode and restart the repeat checks.
                            // The keywords allowed in each mode, and the names rejected before
                            // either mode, are tested by substring search in a comma-joined list,
                            // so a keyword found inside any entry counts as listed.
                            if (keyword == "ANG")
                            {
                                angleMode = 1;
                                usedKeywords.Clear();
                            }
                            else if (keyword == "ANP")
                            {
                                angleMode = 2;
                                usedKeywords.Clear();
                            }
                            else if (angleMode == 1)
                            {
                                if (("AT1,AT2,LG1,LG2,LL1,LL2").IndexOf(keyword) == -1 & hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid keyword.", 'e'));
                                }
                            }
                            else if (angleMode == 2)
                            {
                                if (("P1,P2,LG1,LG2,LL1,LL2").IndexOf(keyword) == -1 & hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid keyword.", 'e'));
                                }
                            }
                            else
                            {
                                if (("GATE,GLOBE,BUTTERLY,CHECK,CONTROL,DIAPHRAGM,DBB,BMV,GLV,PG,SOLENOID,PLUG,BALL,DISPERSION,PBF,PBR,SQUEEZE,APV,AND,OR ").IndexOf(keyword) != -1 & hasErrors)
                                {
                                    errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Invalid keyword.", 'e'));
                                }
                            }
                        }

                        // Repeats are reported per card, except in ANP mode.
                        if (usedKeywords.Contains(keyword) && angleMode != 2)
                        {
                            if (hasErrors)
                            {
                                errors.Add(new FreError(new Point(fieldStart, lineNumber), keyword, "Cannot repeat usage.", 'e'));
                            }
                        }
                        usedKeywords.Add(keyword);
                        bool valid = true;
                        int integerValue;
                        // The value is checked against the field type: 'i' integer, 'r' real, 'l'
                        // length read as imperial when units are not 0, 'b' true only for t or T,
                        // 's' anything, and 'I' an integer or a whole real such as 3.0 but not
                        // 3.5; any other type passes.
                        if (field.Type == 'i')
                        {
                            valid = int.TryParse(value, out integerValue);
                        }
                        else if (field.Type == 'r')
                        {
                            valid = double.TryParse(value, out number);
                        }
                        else if (field.Type == 'l')
                        {
                            valid = (imperial ? StrUtils.ReadImperialLength(value, ref number) : double.TryParse(value, out number));
                        }
                        else if (field.Type == 'b')
                        {
                            valid = (value == "t" || value == "T");
                        }
                        else if (field.Type == 's')
                        {
                            valid = true;
                        }
                        else if (field.Type == 'I')
                        {
                            valid = int.TryParse(value, out integerValue) || (double.TryParse(value, out var realValue) && realValue == Math.Truncate(realValue));
                        }

                        if (!valid & hasErrors)
                        {
                            // Value errors point at the value's column rather than the keyword's.
                            errors.Add(new FreError(new Point(valueStart, lineNumber), value, "Invalid value.", 'e'));
                        }
                    }
                }
            }
            if (hasCards)
            {
                // Cards whose name is found in the list DEFA,BM3B are kept but marked Unsupported.
                for (int cardIndex = 0, cardCount = cards.Count; cardIndex < cardCount; cardIndex++)
                {
                    cards[cardIndex].Unsupported = ("DEFA,BM3B").IndexOf(cards[cardIndex].Name) != -1;
                }
            }
        }
    }
}
