/*
 * Reads a line-oriented library text file into two static dictionaries: named functions, each
 * holding a list of value and description pairs, and cards, each holding typed fields. It also
 * opens context help for a card and field pair. Initialize must run before PSFunctions or PSCards
 * is read, and each call replaces both dictionaries. Parsing carries state from line to line: the
 * current function, the current card and the current card type all persist, so the order of lines
 * in the file decides where each entry lands. SetHelpFile must be called before ShowHelp, which
 * builds a topic string and opens it through Windows Forms Help.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


using System.IO;
using System.Windows;



using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Values and Descriptions are parallel lists: Initialize appends to both together, so index i
    /// of one always pairs with index i of the other.
    /// </summary>
    public class PSFunction
    {
        public List<String> Values = new List<String>();
        public List<String> Descriptions = new List<String>();

        internal static bool DestroyTokenizer()
        {
            return true;
        }
        internal static bool CompareTokenizer()
        {
            return false;
        }
    }

    /// <summary>
    /// Built from one field line; Type is the single character right after '=', Function stays null
    /// unless an 'f' segment is present, and Units stays null unless a 'u' segment is present.
    /// </summary>
    public class PSField
    {
        public String Description;
        public String Function;
        public Char Type;
        public String[] Units;

        internal static bool AwakeTokenizer()
        {
            return true;
        }
        internal static bool InterruptTokenizer()
        {
            return false;
        }
    }
    public class PSCard
    {
        public String Description;
        public CardType Type;
        /// <summary>
        /// Keyed by the two characters just before '=' on each field line, so a repeated key on the
        /// same card overwrites the earlier field.
        /// </summary>
        public Dictionary<String, PSField> PSFields = new Dictionary<String, PSField>();

        internal static bool MapTokenizer()
        {
            return true;
        }
        internal static bool UpdateTokenizer()
        {
            return false;
        }
    }
    public static class PSLibrary
    {
        /// <summary>
        /// Both stay null until Initialize runs.
        /// </summary>
        public static Dictionary<String, PSFunction> PSFunctions;
        public static Dictionary<String, PSCard> PSCards;

        /// <summary>
        /// Holds the help file path given to SetHelpFile; ShowHelp stops while it is null or empty.
        /// </summary>
        private static String templateContainer;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Initialize(String aPIPESTRESS_lib_Filename)
        {
            StreamReader lText = null;
            String lLine;
            String lCard;

            PSCard lPSCard = null;
            int lCode;
            int lStartCode;
            int lEndCode;
            String[] lWords;
            int lIndex;
            PSFunction lPSFunction = null;
            String lFunctionName;
            String lValue;
            PSField lField;
            String[] lUnits;
            int lUnitsIndex;
            CardType lCardType = CardType.General;

            // New dictionaries on every call, so reinitialising drops all earlier entries.
            PSFunctions = new Dictionary<string, PSFunction>();
            PSCards = new Dictionary<string, PSCard>();
            lText = new StreamReader(aPIPESTRESS_lib_Filename);
            lLine = lText.ReadLine();
            while (lLine != null)
            {
                if (lLine != "")
                {
                    // A "(name)" line opens a function section. For "(AB) x", ')' is found at
                    // index 3, so the name is Substring(1, 2) = "AB"; the search starts at index
                    // 2, so the name has at least one character.
                    if (lLine[0] == '(')
                    {
                        lFunctionName = lLine.Substring(1, lLine.IndexOf(')', 2)-1);
                        // ST and RE end function mode, so the bracket lines that follow define
                        // cards instead of function entries.
                        if (lFunctionName == "ST" || lFunctionName == "RE")
                            lPSFunction = null;
                        else
                        {
                            lPSFunction = new PSFunction();
                            PSFunctions[lFunctionName] = lPSFunction;
                        }
                    }
                    else if (lLine[0] == '[') 
                    {
                        // lCard is the text between the leading '[' and the first ']'.
                        lStartCode = lLine.IndexOf(']');
                        lCard = lLine.Substring(1, lStartCode - 1);
                        if (lPSFunction != null)
                        {
                            // In function mode the value is the text between the first '{' and '}'
                            // after ']'; "{}" gives an empty string.
                            lStartCode = lLine.IndexOf('{', lStartCode + 1);
                            lEndCode = lLine.IndexOf('}', lStartCode + 1);
                            if (lEndCode - lStartCode - 1 > 0)
                                lValue = lLine.Substring(lStartCode + 1, lEndCode - lStartCode - 1);
                            else
                                lValue = "";

                            lPSFunction.Values.Add(lValue);
                            lPSFunction.Descriptions.Add(lCard);
                        }
                        else if (lCard != "")
                        {
                            // A "[#...]{n}" line sets the type for every card that follows until
                            // the next such line; if n does not parse, TryParse leaves 0, so the
                            // type becomes (CardType)0.
                            if (lCard[0] == '#')
                            {
                                lStartCode = lLine.IndexOf('{', lStartCode + 1);
                                lEndCode = lLine.IndexOf('}', lStartCode + 1);
                                int.TryParse(lLine.Substring(lStartCode + 1, lEndCode - lStartCode - 1), out lCode);
                                lCardType = (CardType)lCode;
                            }
                            else if (lCard[0] != ' ' && lCard[0] != '-')
                            {
                                lPSCard = new PSCard();
                                lPSCard.Type = lCardType;
                                lPSCard.Description = lCard.Substring(5).TrimStart();
                                PSCards[lCard.Substring(0, 4)] = lPSCard;
                            }
                        }
                    }
                    else if (lLine[0] == '{')
                    {
                        // A "{" line lists space-separated alias keys that all map to the most
                        // recent card object, so they share its fields.
                        lWords = lLine.Substring(1).Split(' ');
                        for (lIndex = 0; lIndex < lWords.Length; lIndex += 1)
                            PSCards[lWords[lIndex]] = lPSCard;
                    }
                    else if (lLine[0] != '}')
                    {
                        // A field line is split on backslashes; the first segment holds the key,
                        // '=' and the type character. lStartCode > 0 skips lines with no '=' or
                        // with '=' in first place.
                        lWords = lLine.Split('\\');
                        lStartCode = lWords[0].IndexOf('=');
                        if (lStartCode > 0)
                        {
                            lField = new PSField();
                            // The field is attached to whichever card was defined last.
                            lPSCard.PSFields[lWords[0].Substring(lStartCode - 2, 2)] = lField;
                            lField.Type = lWords[0][lStartCode + 1];
                            lField.Description = "";
                            lField.Function = null;
                            // Substring(2) drops the tag letter and the character after it. For
                            // example, "u in|mm " becomes units {"in", "mm"}, and "f XY " sets
                            // Function to "XY".
                            for (lUnitsIndex = 1; lUnitsIndex < lWords.Length; lUnitsIndex += 1)
                                if (lWords[lUnitsIndex][0] == 't')
                                {
                                    lField.Description = lWords[lUnitsIndex].Substring(2);
                                }
                                else if (lWords[lUnitsIndex][0] == 'f')
                                {
                                    lField.Function = lWords[lUnitsIndex].Substring(2).TrimEnd();
                                }
                                else if (lWords[lUnitsIndex][0] == 'u')
                                {
                                    lUnits = lWords[lUnitsIndex].Substring(2).TrimEnd().Split('|');
                                    lField.Units = new String[lUnits.Length];
                                    for (int lIndex2 = 0; lIndex2 < lUnits.Length; lIndex2 += 1)
                                        lField.Units[lIndex2] = lUnits[lIndex2].TrimEnd();
                                }
                        }
                    }
                }

                lLine = lText.ReadLine();
            }

            // The reader is closed only after the whole file has been read.
            lText.Close();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void SetHelpFile(String aHelpFile)
        {
            templateContainer = aHelpFile;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void ShowHelp(String card, String field)
        {
            int lStart;
            String lCard;
            String lTemplate;
            Char c;

            if (String.IsNullOrEmpty(templateContainer))
            {
                // Shown when SetHelpFile has not supplied a help file.
                System.Windows.MessageBox.Show("Unable to obtain template for ");
                return;
            }

            // The card must sit at a multiple of 5 in the lookup string. Not found gives -1, and
            // -1 % 5 is -1, so the method returns silently; a match at 0 passes.
            lStart = AnnotationInterpreter.HiddenString(8912).IndexOf(card);
            if (lStart % 5 != 0)
                return;
            // Converts the character offset into an entry index; for example, offset 100 becomes
            // index 20.
            lStart /= 5;

            lCard = card;
            // Entries at index 20 and above use a different topic prefix, and some of their card
            // codes are first replaced by a shared code.
            if (lStart >= 20)
            {
                lTemplate = AnnotationInterpreter.HiddenString(8920);
                if (lCard == AnnotationInterpreter.HiddenString(2116))
                    lCard = AnnotationInterpreter.HiddenString(2120);
                else if (lCard == AnnotationInterpreter.HiddenString(2216))
                    lCard = AnnotationInterpreter.HiddenString(2212);
                else if (lCard == AnnotationInterpreter.HiddenString(2136))
                    lCard = AnnotationInterpreter.HiddenString(2132);
                else if (lCard == AnnotationInterpreter.HiddenString(2200)
                    || lCard == AnnotationInterpreter.HiddenString(2204)
                    || lCard == AnnotationInterpreter.HiddenString(2208))
                    lCard = AnnotationInterpreter.HiddenString(2196);
                else if (lCard == AnnotationInterpreter.HiddenString(8924))
                    lCard = AnnotationInterpreter.HiddenString(8928);
                else if (lCard == AnnotationInterpreter.HiddenString(2160))
                    lCard = AnnotationInterpreter.HiddenString(2164);
                else if (lCard == AnnotationInterpreter.HiddenString(2176))
                    lCard = AnnotationInterpreter.HiddenString(2180);
                else if (lCard == AnnotationInterpreter.HiddenString(2064)
                    || lCard == AnnotationInterpreter.HiddenString(2068))
                    lCard = AnnotationInterpreter.HiddenString(2060);
                else if (lCard == AnnotationInterpreter.HiddenString(2080)
                    || lCard == AnnotationInterpreter.HiddenString(2084)
                    || lCard == AnnotationInterpreter.HiddenString(2088))
                    lCard = AnnotationInterpreter.HiddenString(2076);
                else if (lCard == AnnotationInterpreter.HiddenString(1904)
                    || lCard == AnnotationInterpreter.HiddenString(1908)
                    || lCard == AnnotationInterpreter.HiddenString(1912)
                    || lCard == AnnotationInterpreter.HiddenString(1916))
                    lCard = AnnotationInterpreter.HiddenString(8932);
                else if (lCard == AnnotationInterpreter.HiddenString(8936))
                    lCard = AnnotationInterpreter.HiddenString(8940);
                else if (lCard == AnnotationInterpreter.HiddenString(1924))
                    lCard = AnnotationInterpreter.HiddenString(1920);
            }
            else
                lTemplate = AnnotationInterpreter.HiddenString(8916);

            // The topic is built as prefix, then card, then a fixed separator; the field part is
            // appended after it when a field is given.
            lTemplate += lCard + AnnotationInterpreter.HiddenString(8944);

            if (field != "")
            {
                // A '*' in the first or second position is replaced by a fixed piece, and the
                // other character stays on its side.
                if (field[0] == '*')
                {
                    c = field[1];
                    field = AnnotationInterpreter.HiddenString(912) + c.ToString();
                }
                else if (field[1] == '*')
                {
                    c = field[0];
                    field = c.ToString() + AnnotationInterpreter.HiddenString(912);
                }
                lTemplate += AnnotationInterpreter.HiddenString(8948) + field;
            }

            // Opens the help file with no parent control, using the built string as the topic.
            Help.ShowHelp(null, templateContainer, lTemplate);
        }

        internal static bool GetTokenizer()
        {
            return true;
        }

        internal static bool ResetTokenizer()
        {
            return false;
        }
    }
}
