using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Obdanix.Helper
{
    /// <summary>
    /// Number formatting for reports and input files (always with a '.' decimal point) and the
    /// feet-and-inches notation of imperial lengths: 3'-4.5" (3 feet 4.5 inches), 40.5" or
    /// 40.5 (inches), 2' (feet), and inches may hold a fraction (3'-4 1/2").
    /// </summary>
    public static class StrUtils
    {
        static readonly Regex ImperialLength = new Regex(
            @"^(?<sign>[-+])?\s*(?:(?<feet>\d+(?:\.\d*)?)\s*'\s*-?\s*)?(?:(?<inches>\d+(?:\.\d*)?|\.\d+)?(?:\s*[- ]\s*(?<num>\d+)\s*/\s*(?<den>\d+)|(?<onum>\d+)\s*/\s*(?<oden>\d+))?\s*(?:""|in)?)?$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>aValue times aFactor with exactly aDecimals decimals.</summary>
        public static string Format(double aValue, double aFactor, int aDecimals)
        {
            return (aValue * aFactor).ToString("F" + Math.Max(0, Math.Min(aDecimals, 15)), CultureInfo.InvariantCulture);
        }

        /// <summary>aValue rounded to aDecimals decimals (at most 15), without trailing zeros.</summary>
        public static string SmartFormat(double aValue, int aDecimals = 20)
        {
            double rounded = Math.Round(aValue, Math.Max(0, Math.Min(aDecimals, 15)));
            if (rounded == 0.0)
                rounded = 0.0; // no "-0"
            return rounded.ToString("0.###############", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an imperial length; the result is in inches times aFactor. Returns false, leaving
        /// aValue as it was, when the text is not such a length.
        /// </summary>
        public static bool ReadImperialLength(string aText, ref double aValue, double aFactor = 1.0)
        {
            if (string.IsNullOrWhiteSpace(aText))
                return false;
            Match m = ImperialLength.Match(aText.Trim());
            if (!m.Success || (!m.Groups["feet"].Success && !m.Groups["inches"].Success && !m.Groups["onum"].Success))
                return false;
            double inches = 0.0;
            if (m.Groups["feet"].Success)
                inches += 12.0 * double.Parse(m.Groups["feet"].Value, CultureInfo.InvariantCulture);
            if (m.Groups["inches"].Success)
                inches += double.Parse(m.Groups["inches"].Value, CultureInfo.InvariantCulture);
            string num = m.Groups["num"].Success ? m.Groups["num"].Value : m.Groups["onum"].Value;
            string den = m.Groups["den"].Success ? m.Groups["den"].Value : m.Groups["oden"].Value;
            if (num != "")
            {
                double denominator = double.Parse(den, CultureInfo.InvariantCulture);
                if (denominator == 0.0)
                    return false;
                inches += double.Parse(num, CultureInfo.InvariantCulture) / denominator;
            }
            aValue = (m.Groups["sign"].Value == "-" ? -inches : inches) * aFactor;
            return true;
        }

        /// <summary>
        /// Writes aValue / aFactor inches in feet-and-inches notation (3'-4.5"), or as inches
        /// alone below one foot, the inches rounded to aDecimals decimals.
        /// </summary>
        public static string WriteImperialLength(double aValue, double aFactor, int aDecimals)
        {
            double inches = Math.Round(Math.Abs(aValue / aFactor), Math.Max(0, Math.Min(aDecimals, 15)));
            string sign = aValue < 0.0 && inches != 0.0 ? "-" : "";
            double feet = Math.Floor(inches / 12.0);
            double rest = Math.Round(inches - 12.0 * feet, Math.Max(0, Math.Min(aDecimals, 15)));
            if (rest >= 12.0)
            {
                feet += 1.0;
                rest -= 12.0;
            }
            string restText = rest.ToString("0.###############", CultureInfo.InvariantCulture) + "\"";
            return feet == 0.0 ? sign + restText : sign + feet.ToString("0", CultureInfo.InvariantCulture) + "'-" + restText;
        }
    }
}
