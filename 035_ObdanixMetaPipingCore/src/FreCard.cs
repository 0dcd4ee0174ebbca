using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// One field of a PIPESTRESS input card: a keyword and its value as written in the file
    /// ("KW=value"). Fields named "" hold comment lines met inside the card and "#" the comment that
    /// ends a line.
    /// </summary>
    public class FreField
    {
        public string Name;
        public string Value;
        /// <summary>Line of the file the field was read from; -1 for a field added by the program.</summary>
        public int Line;
        /// <summary>Column where the field starts in its line.</summary>
        public int Index;

        public FreField(string aName, string aValue, int aLine = -1, int aIndex = -1)
        {
            Name = aName;
            Value = aValue;
            Line = aLine;
            Index = aIndex;
        }
    }

    /// <summary>
    /// An error found in an input file: where (column, line), the text concerned, what is wrong,
    /// and its kind ('e' for an error).
    /// </summary>
    public class FreError
    {
        public System.Drawing.Point Position;
        public string Name;
        public string Description;
        public char Type;

        public FreError(System.Drawing.Point aPosition, string aName, string aDescription, char aType)
        {
            Position = aPosition;
            Name = aName;
            Description = aDescription;
            Type = aType;
        }
    }

    /// <summary>
    /// A PIPESTRESS input card: its four-letter name, the comment lines written before it and its
    /// fields, with the line it was read from (BaseLine, or the FILE line when it came from an
    /// included file, whose own line is INCLLine). Numbers are written with a '.' decimal point.
    /// </summary>
    public class FreCard
    {
        /// <summary>Width of a written line; longer cards continue on "*   " lines.</summary>
        public const int LineWidth = 80;

        public string Name = "";
        public int BaseLine = -1;
        public int INCLLine = -1;
        public bool Unsupported;
        public List<string> Titles = new List<string>();
        public List<FreField> Fields = new List<FreField>();

        public FreCard()
        {
        }

        public FreCard(string aName, int aLine)
        {
            Name = aName;
            BaseLine = aLine;
        }

        public FreCard(string aName, int aBaseLine, int aINCLLine)
        {
            Name = aName;
            BaseLine = aBaseLine;
            INCLLine = aINCLLine;
        }

        public FreCard DeepClone()
        {
            FreCard card = new FreCard(Name, BaseLine, INCLLine) { Unsupported = Unsupported, Titles = new List<string>(Titles) };
            card.Fields = Fields.Select(f => new FreField(f.Name, f.Value, f.Line, f.Index)).ToList();
            return card;
        }

        public void AddField(string aName, string aValue, int aLine, int aIndex)
        {
            Fields.Add(new FreField(aName, aValue, aLine, aIndex));
        }

        public void AddField(string aName, string aValue)
        {
            Fields.Add(new FreField(aName, aValue));
        }

        public void InsertField(int aIndex, string aName, string aValue)
        {
            Fields.Insert(Math.Max(0, Math.Min(aIndex, Fields.Count)), new FreField(aName, aValue));
        }

        FreField Find(string aName)
        {
            return Fields.Find(f => f.Name == aName);
        }

        /// <summary>
        /// Sets a field, adding it at the end when the card has none of that name. An empty value
        /// removes the field unless aKeepEmpty is set.
        /// </summary>
        public void SetFieldValue(string aName, object aValue, bool aKeepEmpty)
        {
            string value = Convert.ToString(aValue, CultureInfo.InvariantCulture) ?? "";
            FreField field = Find(aName);
            if (value == "" && !aKeepEmpty)
            {
                if (field != null)
                    Fields.Remove(field);
                return;
            }
            if (field == null)
                AddField(aName, value);
            else
                field.Value = value;
        }

        /// <summary>Sets a text field written between two aDelimiter characters.</summary>
        public void SetFieldValue(string aName, string aValue, char aDelimiter)
        {
            SetFieldValue(aName, aDelimiter.ToString() + aValue + aDelimiter.ToString(), false);
        }

        /// <summary>
        /// Sets a number field to aValue / aFactor (a stored value in the unit whose MKS value is
        /// aFactor), in at most aMaxLength characters, in feet and inches when aImperial. A zero
        /// removes the field unless aWriteZero is set.
        /// </summary>
        public void SetFieldValue(string aName, double aValue, double aFactor, int aMaxLength, bool aImperial, bool aWriteZero = false)
        {
            double value = aValue / aFactor;
            if (value == 0.0 && !aWriteZero)
            {
                SetFieldValue(aName, "", false);
                return;
            }
            SetFieldValue(aName, aImperial ? StrUtils.WriteImperialLength(value, 1.0, 4) : FormatNumber(value, aMaxLength), false);
        }

        /// <summary>Sets a number field, or removes it when the value is the field's default.</summary>
        public void SetFieldValueWithDefault(string aName, double aValue, double aDefault, double aFactor, int aMaxLength)
        {
            if (aValue == aDefault)
                SetFieldValue(aName, "", false);
            else
                SetFieldValue(aName, aValue, aFactor, aMaxLength, false, true);
        }

        /// <summary>The number in at most aMaxLength characters, dropping decimals, then in E notation.</summary>
        public static string FormatNumber(double aValue, int aMaxLength)
        {
            for (int decimals = 15; decimals >= 0; decimals--)
            {
                string text = StrUtils.SmartFormat(aValue, decimals);
                if (text.Length <= aMaxLength)
                    return text;
            }
            for (int digits = Math.Max(aMaxLength - 6, 0); digits >= 0; digits--)
            {
                string text = aValue.ToString("0." + new string('#', digits) + "E+0", CultureInfo.InvariantCulture);
                if (text.Length <= aMaxLength || digits == 0)
                    return text;
            }
            return aValue.ToString("R", CultureInfo.InvariantCulture);
        }

        public string GetString(string aName, string aDefault = "")
        {
            FreField field = Find(aName);
            return field != null ? field.Value : aDefault;
        }

        public char GetChar(string aName, char aDefault)
        {
            string value = GetString(aName, "").Trim();
            return value.Length > 0 ? value[0] : aDefault;
        }

        /// <summary>The field as an integer ("3.0" reads as 3); aDefault when missing or not a number.</summary>
        public int GetInteger(string aName, int aDefault)
        {
            string value = GetString(aName, "").Trim();
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                return result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double real) && real == Math.Truncate(real))
                return (int)real;
            return aDefault;
        }

        /// <summary>
        /// The field read as a number (in feet and inches when aImperial) times aFactor; aDefault
        /// when missing or not a number.
        /// </summary>
        public double GetReal(string aName, double aDefault = 0.0, double aFactor = 1.0, bool aImperial = false)
        {
            string value = GetString(aName, "").Trim();
            double result = 0.0;
            bool valid = aImperial ? StrUtils.ReadImperialLength(value, ref result)
                : double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return valid ? result * aFactor : aDefault;
        }

        /// <summary>
        /// Writes the card as file lines: its comment lines, then the name and the fields, going on
        /// to "*   " lines at LineWidth; aLineCount counts the lines written.
        /// </summary>
        public void OutputText(List<string> aLines, ref int aLineCount)
        {
            foreach (string title in Titles)
            {
                aLines.Add(title);
                aLineCount++;
            }
            string line = Name.PadRight(4);
            // The name line is always written; a continuation line only when it holds a field.
            bool worthWriting = true;
            foreach (FreField field in Fields)
            {
                if (field.Name == "")
                {
                    if (worthWriting)
                    {
                        aLines.Add(line);
                        aLineCount++;
                    }
                    aLines.Add(field.Value);
                    aLineCount++;
                    line = "*   ";
                    worthWriting = false;
                    continue;
                }
                string text = field.Name == "#" ? "*" + field.Value
                    : field.Value == "" ? field.Name : field.Name + "=" + field.Value;
                if (line.Length > 4 && line.Length + 1 + text.Length > LineWidth)
                {
                    aLines.Add(line);
                    aLineCount++;
                    line = "*   ";
                }
                line += " " + text;
                worthWriting = true;
                if (field.Name == "#")
                {
                    aLines.Add(line);
                    aLineCount++;
                    line = "*   ";
                    worthWriting = false;
                }
            }
            if (worthWriting)
            {
                aLines.Add(line);
                aLineCount++;
            }
        }
    }
}
